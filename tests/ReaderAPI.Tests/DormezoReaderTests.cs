/*
 * Checks CommonReader over TCP against a TestEnv device that is given "request => reply" rules in
 * hex. Frame builds each DORMEZO frame, and TagReport wraps tag data into 0x83 frames that a test
 * pushes unasked with device.Send. Each test that talks to the reader connects through Connected,
 * and its device includes VersionRule, because Connect sends the 0x02 version query. Results are
 * checked either through the reader's return values and events or by searching device.Received for
 * the exact bytes the reader sent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ReaderAPI;
using ReaderAPI.EntityClass;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP 以 DORMEZO 协议对设备替代品
    /// </summary>
    public class DormezoReaderTests
    {
        /// <summary>
        /// DORMEZO 帧: A5 5A, 总长度(2), 类型(1), 消息体, 校验(1), 0D 0A
        /// </summary>
        internal static string Frame(byte type, string bodyHex = "")
        {
            // Total size is 8 plus the body: two header bytes, two length bytes, the type, the
            // checksum and the two tail bytes, so an empty body gives an 8-byte frame.
            byte[] body = TestEnv.Bytes(bodyHex);
            byte[] f = new byte[8 + body.Length];
            f[0] = 0xA5; f[1] = 0x5A;
            // The length is big-endian and counts the whole frame, header and tail included, so an
            // empty body gives 00 08.
            f[2] = (byte)(f.Length >> 8); f[3] = (byte)f.Length;
            f[4] = type;
            Array.Copy(body, 0, f, 5, body.Length);
            // The checksum covers every byte before its own slot, meaning header, length, type and
            // body, and it must be computed after the body is copied in.
            f[f.Length - 3] = ReaderAPI.Protocol.DORMEZO.Checksum.ComputeCRC(f, f.Length - 3);
            f[f.Length - 2] = 0x0D; f[f.Length - 1] = 0x0A;
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// 连接时发送的固件版本查询 (0x02) 及其应答 (0x03)
        /// </summary>
        private static readonly string VersionRule = Frame(0x02) + " => " + Frame(0x03, "020005");

        /// <summary>
        /// 标签上报 (0x83): PC(2), EPC, RSSI(2, 0.1), 天线
        /// </summary>
        private static string TagReport(string epcHex, short rssiTenths, byte antenna)
        {
            // The EPC length in 16-bit words is four hex characters per word, shifted left 3 into
            // the PC byte; a 24-character EPC is 6 words, giving 0x30 and the PC "3000".
            byte pc = (byte)((epcHex.Length / 4) << 3);
            // Casting the signed RSSI to ushort writes its two's complement: -655 becomes FD71.
            // The reader is expected to read it back as tenths, giving -65.5.
            return Frame(0x83, pc.ToString("X2") + "00" + epcHex + ((ushort)rssiTenths).ToString("X4") + antenna.ToString("X2"));
        }

        /// <summary>
        /// Connect's error text is passed as the assertion message, so a failed handshake shows why
        /// in the test output.
        /// </summary>
        private static CommonReader Connected(ReaderDevice.DeviceStandIn device)
        {
            CommonReader reader = TestEnv.Reader(device, "DORMEZO");
            string err;
            Assert.True(reader.Connect(out err), err);
            return reader;
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            using (var device = TestEnv.Device(VersionRule))
            {
                CommonReader reader = Connected(device);
                Assert.True(reader.IsConnected);
                string err;
                reader.Disconnect(out err);
                Assert.False(reader.IsConnected);
                // A second Connect on the same reader after Disconnect must succeed again, with
                // the version rule answered once more.
                Assert.True(reader.Connect(out err), err);
                reader.Disconnect(out err);
            }
            // 无设备监听: 返回 false 并给出错误文本, 不抛异常
            CommonReader absent;
            // The device is disposed before Connect is called, so the reader keeps a port that no
            // longer has a listener.
            using (var device = TestEnv.Device())
            {
                absent = TestEnv.Reader(device, "DORMEZO");
            }
            string err2;
            Assert.False(absent.Connect(out err2));
            Assert.False(string.IsNullOrEmpty(err2));
        }

        [Fact]
        public void FirmwareVersion()
        {
            using (var device = TestEnv.Device(VersionRule))
            {
                CommonReader reader = Connected(device);
                string err;
                ReaderInfo info = reader.FirmwareVersionQuery(out err);
                Assert.NotNull(info);
                // The 0x03 reply body 02 00 05 is expected to become the text "V2.0.5".
                Assert.Equal("V2.0.5", info.Version);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void GetAndSetPowerList()
        {
            // The 0x13 reply lists each antenna as a number and two 16-bit values: 0BB8 is 3000
            // and 0A28 is 2600, which GetPowerList must report as 30 and 26. Setting 26 must send
            // 0A28 twice, and setting 20 must send 07D0, which is 2000.
            using (var device = TestEnv.Device(VersionRule,
                Frame(0x12) + " => " + Frame(0x13, "00" + "010BB80BB8" + "020A280A28"),
                Frame(0x10, "0201" + "0A280A28") + " => " + Frame(0x11, "01"),
                Frame(0x10, "0201" + "07D007D0") + " => " + Frame(0x11, "00")))
            {
                CommonReader reader = Connected(device);
                string err;
                Dictionary<byte, byte> powers = reader.GetPowerList(out err);
                Assert.Equal(2, powers.Count);
                Assert.Equal(30, powers[1]);
                Assert.Equal(26, powers[2]);

                Assert.True(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 26 } }, out err), err);
                // 应答结果字节为 0: 失败, 错误文本为 DORMEZO + 错误码
                Assert.False(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 20 } }, out err));
                // The 0x11 result byte 00 is turned into the error text by adding its two-digit
                // hex to "DORMEZO".
                Assert.Equal("DORMEZO00", err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanEpcRaisesOneEventPerTagThenStop()
        {
            string epc1 = "E20000000000000000000001";
            string epc2 = "E20000000000000000000002";
            using (var device = TestEnv.Device(VersionRule,
                Frame(0x70, "0000") + " => " + Frame(0x71, "01"),
                Frame(0x28, "000001") + " => " + Frame(0x29, "01"),
                Frame(0x8C) + " => " + Frame(0x8D, "01")))
            {
                CommonReader reader = Connected(device);
                ConcurrentQueue<RxdTagData> tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                // Loop scanning sends the 0x70 and 0x28 configuration frames first, and each reply
                // must carry result 01 for ScanEPC to return true.
                Assert.True(reader.ScanEPC(1, true, out err), err);
                // 第一次读以下一帧的首字节 A5 结尾; 第二次读以一个末字节为 A5 的坏帧结尾
                device.Send(TestEnv.Bytes(TagReport(epc1, -655, 1) + "A5"));
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                // Substring(2) drops the A5 already sent at the end of the first chunk, so only
                // joining the two reads yields the second tag frame.
                device.Send(TestEnv.Bytes(TagReport(epc2, -700, 2).Substring(2) + "A55A00098300000DA5"));
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.Stop(out err), err);
                // Stop must put a 0x8C frame on the wire; the wait polls because the device
                // records it asynchronously.
                Assert.True(TestEnv.WaitFor(() => device.Received.Exists(c => TestEnv.Hex(c).StartsWith(Frame(0x8C)))));

                RxdTagData[] got = tags.ToArray();
                // Exactly two events show that the bad trailing frame raised no tag.
                Assert.Equal(2, got.Length);
                Assert.Equal(epc1, TestEnv.Hex(got[0].EPC));
                Assert.Equal(1, got[0].Antenna);
                Assert.Equal(-65.5, got[0].RSSI);
                Assert.Equal(epc2, TestEnv.Hex(got[1].EPC));
                Assert.Equal(2, got[1].Antenna);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SingleScanWithoutReplyRaisesNoTag()
        {
            // 单次盘存 (0x80) 无应答: 返回 false, 不上报标签
            using (var device = TestEnv.Device(VersionRule, Frame(0x28, "000001") + " => " + Frame(0x29, "01")))
            {
                CommonReader reader = Connected(device);
                int raised = 0;
                reader.OnTagDataReceived += (name, tag) => raised++;
                string err;
                // With only the antenna rule answered, ScanEPC, ScanTID and TagInventory in single
                // mode must each return false instead of hanging.
                Assert.False(reader.ScanEPC(1, false, out err));
                Assert.False(reader.ScanTID(1, false, 6, out err));
                Assert.False(reader.TagInventory(new ScanTagParameter { IsLoop = false }, out err));
                Assert.Equal(0, raised);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SetFrequencyBandSendsAreaConfigOnly()
        {
            // 频段配置 0x2C: 保存标志 01, 频段代码 (FCC 08, ETSI 04); 应答 0x2D 结果 01 成功
            using (var device = TestEnv.Device(VersionRule,
                Frame(0x2C, "0108") + " => " + Frame(0x2D, "01"),
                Frame(0x2C, "0104") + " => " + Frame(0x2D, "00")))
            {
                CommonReader reader = Connected(device);
                string err;
                Assert.True(reader.SetFrequencyBand(new FrequencyParameter { FrequencyBand = FrequencyArea.FCC }, out err), err);
                // The exact-match search shows the FCC request went out with save flag 01 and band
                // 08.
                Assert.True(device.Received.Exists(c => TestEnv.Hex(c) == Frame(0x2C, "0108")));
                Assert.False(reader.SetFrequencyBand(new FrequencyParameter { FrequencyBand = FrequencyArea.ETSI }, out err));
                Assert.Equal("DORMEZO00", err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ReadTagEpc()
        {
            string epc = "E20000000000000000000001";
            ReadTagParameter param = new ReadTagParameter();
            param.MemoryBank = MemoryBank.EPCMemory;
            param.MemoryBankPtr = 0;
            param.MemoryBankLen = 6;
            param.AccessPassword = new byte[4];
            // 请求: 密码(4), 空选择头(5), MB, 指针(EPC 区 +2), 长度(2)
            string request = Frame(0x84, "00000000" + "0000000000" + "01" + "0002" + "0006");
            using (var device = TestEnv.Device(VersionRule, request + " => " + Frame(0x85, "01000000" + epc)))
            {
                CommonReader reader = Connected(device);
                string err;
                RxdTagData data = reader.ReadTag(param, out err);
                Assert.NotNull(data);
                // The 0x85 reply begins 01000000, and only the bytes after those four are expected
                // as the EPC.
                Assert.Equal(epc, TestEnv.Hex(data.EPC));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void WriteAndLockTagCarryTheFilter()
        {
            string epc = "E20000000000000000000001";
            // 选择参数: MB 01, 指针 0020, 长度 60, 数据; 帧中的选择头为 MB, 指针(2), 长度(2), 其后是数据
            byte[] select = TestEnv.Bytes("01002060" + epc);
            // The single length byte 60 of the select parameter widens to the two bytes 0060 in
            // the frame header, while MB 01 and pointer 0020 are copied as they are.
            string filter = "0100200060" + epc;
            using (var device = TestEnv.Device(VersionRule,
                Frame(0x28, "000001") + " => " + Frame(0x29, "01"),
                // 写: 密码(4), 选择, MB 03, 指针 0000, 字数 0001, 数据
                Frame(0x86, "00000000" + filter + "0300000001" + "1234") + " => " + Frame(0x87, "01"),
                Frame(0x86, "00000000" + "0000000000" + "0300000001" + "5678") + " => " + Frame(0x87, "01"),
                // 锁: 密码(4), 选择, 锁定 EPC 区 00C020
                Frame(0x88, "00000000" + filter + "00C020") + " => " + Frame(0x89, "01")))
            {
                CommonReader reader = Connected(device);
                string err;
                // User memory is sent as MB 03, and the two data bytes 1234 are sent as a word
                // count of 0001.
                WriteTagParameter write = new WriteTagParameter { MemoryBank = MemoryBank.UserMemory, WriteData = TestEnv.Bytes("1234"), AccessPassword = new byte[4], SelectTagParameter = select };
                Assert.True(reader.WriteTag(write, out err), err);
                // 无选择参数: 选择头全 0
                write.SelectTagParameter = null;
                write.WriteData = TestEnv.Bytes("5678");
                Assert.True(reader.WriteTag(write, out err), err);
                // The lock frame reuses the same select header as the first write, so the filter
                // is built the same way for both commands.
                Assert.True(reader.LockTag(new LockTagParameter { LockMemory = LockMemory.EPC, LockType = LockType.Lock, AccessPassword = new byte[4], SelectTagParameter = select }, out err), err);
                reader.Disconnect(out err);
            }
        }
    }
}
