/*
 * Drives CommonReader over the LRP protocol against a scripted test device and checks the frames
 * it sends and the results or errors it reports. Frame builds the byte frames and TagReply builds
 * the 0x81 tag reports. ConnectRule answers the antenna query that Connect sends. SentFrame checks
 * that an exact frame arrived as one received chunk. The scan tests push tag reports from the
 * device side and collect events in a ConcurrentQueue, because they are raised on another thread.
 * The RS485 test checks that replies carrying another address are ignored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ReaderAPI;
using ReaderAPI.EntityClass;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP (及 RS485) 以 LRP 协议对设备替代品
    /// </summary>
    public class LrpReaderTests
    {
        /// <summary>
        /// LRP 帧: A0, 长度(其后字节数), 地址, 命令, 数据, 校验
        /// </summary>
        internal static string Frame(byte cmd, string bodyHex = "", byte addr = 1)
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            byte[] f = new byte[5 + body.Length];
            // The length byte counts everything after itself (address, command, body and
            // checksum), so an empty-body frame has length 03.
            f[0] = 0xA0; f[1] = (byte)(body.Length + 3); f[2] = addr; f[3] = cmd;
            Array.Copy(body, 0, f, 4, body.Length);
            // The checksum is computed over every preceding byte, including the leading A0, and
            // fills the last byte.
            f[f.Length - 1] = ReaderAPI.Protocol.LRP.CRCClass.GetCRC(f.Take(f.Length - 1).ToArray());
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// 读标签应答 (0x81): 标签数(2), 数据长度, 数据, 读出长度, 天线, 读次数
        /// </summary>
        internal static string TagReply(int tagCount, string dataHex, byte ant = 0, byte addr = 1)
        {
            // The data length is written twice, before the data and again as the read length. Epc1
            // gives 08 at both places.
            string len = (dataHex.Length / 2).ToString("X2");
            // Example: TagReply(2, Epc1) yields the body 0002 08 <EPC> 08 00 01. The antenna byte
            // is zero-based, and the scan tests expect antenna 0 to be raised as Antenna 1.
            return Frame(0x81, tagCount.ToString("X4") + len + dataHex + len + ant.ToString("X2") + "01", addr);
        }

        const string Epc1 = "E200001122334455";
        const string Epc2 = "E2000011223344AA";

        // 连接/断开时发送的工作天线查询 (0x75) 及其应答
        static string ConnectRule(byte addr = 1)
        {
            return Frame(0x75, "", addr) + " => " + Frame(0x75, "00", addr);
        }

        static bool SentFrame(ReaderDevice.DeviceStandIn device, string frameHex)
        {
            return device.Received.Any(c => TestEnv.Hex(c) == frameHex);
        }

        [Fact]
        public void ConnectDisconnectAndInfo()
        {
            using (var device = TestEnv.Device(ConnectRule()))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                // Connect must send the antenna query frame itself. The test checks the exact
                // frame, not just that some frame was sent.
                Assert.True(SentFrame(device, Frame(0x75)));
                // LRP 无读写器信息查询, 以 "不支持" 作答
                Assert.Null(reader.ReaderInfoQuery(out err));
                Assert.Equal("不支持！", err);
                reader.Disconnect(out err);
                Assert.True(reader.Connect(out err), err);
                reader.Disconnect(out err);
            }

            int port;
            // The device is disposed at once only to obtain a local port with nothing listening on
            // it.
            using (var closed = TestEnv.Device()) port = closed.Port;
            CommonReader none = new CommonReader(TestEnv.AddReader("LRP", "127.0.0.1:" + port));
            string err2;
            Assert.False(none.Connect(out err2));
            Assert.False(string.IsNullOrEmpty(err2));
        }

        [Fact]
        public void GetAndSetPowerList()
        {
            using (var device = TestEnv.Device(ConnectRule(),
                Frame(0x97) + " => " + Frame(0x97, "1415161718191A1B"),
                "A00B0176 => " + Frame(0x76, "10")))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                Dictionary<byte, byte> powers = reader.GetPowerList(out err);
                Assert.Equal(8, powers.Count);
                Assert.Equal(0x14, powers[1]);
                Assert.Equal(0x1B, powers[8]);

                // 未给出的天线保持原功率
                Assert.True(reader.SetPowerList(new Dictionary<byte, byte> { { 2, 0x1E } }, out err), err);
                // The set frame still carries all eight powers from the 0x97 reply, with only
                // antenna 2 replaced by 1E.
                Assert.True(SentFrame(device, Frame(0x76, "141E161718191A1B")));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanEpc_TwoTagReports_EachRaisedOnceThenStop()
        {
            using (var device = TestEnv.Device(ConnectRule(), Frame(0x74, "00") + " => " + Frame(0x74, "10")))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);

                // 循环扫描: 选天线 0, 读 EPC 区 (字 2 起 4 字); 读写器随后上报两个标签
                Assert.True(reader.ScanEPC(0x01, true, out err), err);
                // The read command is sent only after the 0x74 select for antenna 0 has been
                // answered with status 10.
                Assert.True(TestEnv.WaitFor(() => SentFrame(device, Frame(0x81, "010204"))));
                // Both reports come in one write, so the reader must split consecutive frames out
                // of a single chunk.
                device.Send(TestEnv.Bytes(TagReply(2, Epc1) + TagReply(2, Epc2, 1)));
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                // Both events must already have been raised before Stop, and no duplicates may
                // follow it.
                Assert.True(reader.Stop(out err));
                Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                Assert.Equal(new byte[] { 1, 2 }, tags.Select(t => t.Antenna));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanEpc_NotLoop_RunsOneRoundOverTheMask()
        {
            using (var device = TestEnv.Device(ConnectRule(),
                Frame(0x74, "00") + " => " + Frame(0x74, "10"),
                Frame(0x74, "01") + " => " + Frame(0x74, "10")))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                // Counts how often a frame's hex occurs across all received chunks joined
                // together, so frames split or merged by TCP still count. Removing every
                // occurrence shortens the string by occurrences × length; for example, two
                // 10-character matches remove 20 characters, giving 2.
                Func<string, int> count = f => (string.Concat(device.Received.Select(TestEnv.Hex)).Length
                    - string.Concat(device.Received.Select(TestEnv.Hex)).Replace(f, "").Length) / f.Length;

                // 天线掩码 0x03: 天线 0 与 1 各选一次, 各读一次 EPC, 然后不再发送
                Assert.True(reader.ScanEPC(0x03, false, out err), err);
                // 每次读 EPC 由读写器以一个标签作答 (天线 0, 然后天线 1)
                Assert.True(TestEnv.WaitFor(() => count(Frame(0x81, "010204")) >= 1));
                device.Send(TestEnv.Bytes(TagReply(1, Epc1, 0)));
                Assert.True(TestEnv.WaitFor(() => count(Frame(0x81, "010204")) >= 2));
                device.Send(TestEnv.Bytes(TagReply(1, Epc2, 1)));
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                // The pause gives a non-looping scan time to send any extra frames, so the counts
                // below prove it stopped after one round.
                System.Threading.Thread.Sleep(500);
                // Mask 0x03 must produce exactly one select for antenna 0, one select for antenna
                // 1 and two EPC reads.
                Assert.Equal(new[] { 1, 1, 2 }, new[] { count(Frame(0x74, "00")), count(Frame(0x74, "01")), count(Frame(0x81, "010204")) });
                Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                Assert.Equal(new byte[] { 1, 2 }, tags.Select(t => t.Antenna));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void TagInventory_FastInventoryDisablesUnusedSlots_EmptyMaskScansEndQuietly()
        {
            using (var device = TestEnv.Device(ConnectRule()))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                // 天线掩码 0: 扫描线程即止, 不以异常终止进程
                Assert.True(reader.ScanTID(0, false, 6, out err), err);
                Assert.True(reader.ScanUserData(0, false, 2, out err), err);
                // With mask 0 these scans select no antenna and return true. None of them sends a
                // frame or throws on its thread.
                Assert.True(reader.TagInventory(new ScanTagParameter { Antenna = 0, IsLoop = false }, out err), err);

                // 快速盘存 (模式 1), 天线 0 与 1: 其余六个槽为 FF 00 (不用)
                Assert.True(reader.TagInventory(new ScanTagParameter { Antenna = 0x03, IsLoop = false }, out err), err);
                // 0x20 gives a 29-byte body. The prefix covers the mode 0001, the slot 0101 and
                // six unused slots FF00, and leaves the remaining bytes unchecked.
                string slots = "A020018A" + "0001" + "0101" + string.Concat(Enumerable.Repeat("FF00", 6));
                Assert.True(TestEnv.WaitFor(() => device.Received.Any(c => TestEnv.Hex(c).StartsWith(slots))));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ReadTag()
        {
            using (var device = TestEnv.Device(ConnectRule(),
                Frame(0x81, "010204") + " => " + TagReply(1, Epc1),
                Frame(0x81, "010304") + " => " + Frame(0x81)))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                // Antenna is left unset, so the rule must match a read frame without a preceding
                // select.
                var param = new ReadTagParameter { MemoryBank = MemoryBank.EPCMemory, MemoryBankPtr = 2, MemoryBankLen = 4 };
                RxdTagData tag = reader.ReadTag(param, out err);
                Assert.Equal(Epc1, TestEnv.Hex(tag.EPC));
                Assert.Equal(1, tag.Antenna);

                // 无数据的应答: 读失败, 不抛异常
                param.MemoryBankPtr = 3;
                Assert.Null(reader.ReadTag(param, out err));
                Assert.False(string.IsNullOrEmpty(err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void FailedReplies_ReportFailure()
        {
            using (var device = TestEnv.Device(ConnectRule(),
                Frame(0x60) + " => " + Frame(0x60, "11"),
                Frame(0x71, "04") + " => " + Frame(0x71),
                Frame(0x74, "00") + " => " + Frame(0x74, "10"),
                Frame(0x94, "0102011122") + " => " + Frame(0x94),
                Frame(0x85, "0100") + " => " + Frame(0x85, "10")))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                // 设备的错误码 (0x11) 而非超时
                Assert.Null(reader.GetGpiLevel(out err));
                Assert.Equal("LRP11", err);

                // 无数据的应答: 失败, 不抛异常
                Assert.False(reader.SetComParameter(BaudRate.R115200, out err));
                Assert.False(string.IsNullOrEmpty(err));
                // SelectTagParameter is four zero bytes and the data is 1122. The empty 0x94 reply
                // below must make WriteTag return false with an error.
                var write = new WriteTagParameter { WriteData = TestEnv.Bytes("1122"), SelectTagParameter = new byte[4] };
                Assert.False(reader.WriteTag(write, out err));
                Assert.False(string.IsNullOrEmpty(err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SwitchModuleGroup()
        {
            using (var device = TestEnv.Device(ConnectRule(),
                Frame(0x6C, "01") + " => " + Frame(0x6C, "10"),
                Frame(0x6C, "00") + " => " + Frame(0x6C, "11")))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(reader.SwitchModuleGroup(1, out err), err);
                // Group is updated only after the device answers 10.
                Assert.Equal(1, reader.Group);

                // 切换失败: 返回 false 及错误码, 仍记为原组
                Assert.False(reader.SwitchModuleGroup(0, out err));
                Assert.Equal("LRP11", err);
                // After the 11 reply, Group still reads 1, so a failed switch leaves the recorded
                // group unchanged.
                Assert.Equal(1, reader.Group);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SetReaderAddress()
        {
            using (var device = TestEnv.Device(ConnectRule(), Frame(0x73, "03") + " => " + Frame(0x73, "10")))
            {
                CommonReader reader = TestEnv.Reader(device, "LRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(reader.SetReaderAddress(3, out err), err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void Rs485_OwnAddressTakenOtherAddressIgnored()
        {
            using (var device = TestEnv.Device(ConnectRule(5),
                // 先有地址 6 的读写器应答, 再是本机 (地址 5)
                Frame(0x97, "", 5) + " => " + Frame(0x97, "0A0A0A0A0A0A0A0A", 6) + Frame(0x97, "1E1E1E1E1E1E1E1E", 5),
                Frame(0x74, "00", 5) + " => " + Frame(0x74, "10", 5),
                Frame(0x81, "010204", 5) + " => " + TagReply(1, Epc2, 0, 6) + TagReply(1, Epc1, 0, 5)))
            {
                System.Diagnostics.Process socat;
                CommonReader reader = TestEnv.SerialReader(device, "LRP", out socat, rs485Address: "5");
                try
                {
                    string err;
                    Assert.True(reader.Connect(out err), err);
                    Assert.Equal(0x1E, reader.GetPowerList(out err)[1]);

                    var tags = new ConcurrentQueue<RxdTagData>();
                    reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                    // This non-looping scan with mask 0x01 selects antenna 0 and reads once. Both
                    // frames carry address 5, matching the rules.
                    Assert.True(reader.ScanEPC(0x01, false, out err), err);
                    Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                    reader.Stop(out err);
                    Assert.Equal(new[] { Epc1 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                    reader.Disconnect(out err);
                }
                finally
                {
                    // The process handed back by SerialReader is killed even when an assertion
                    // fails, so it does not outlive the test.
                    socat.Kill();
                }
            }
        }
    }
}
