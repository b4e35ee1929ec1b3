/*
 * Drives CommonReader with the "YWG" protocol against scripted devices, over TCP and, in one test,
 * through an RS485 serial config over socat. Frame builds both requests and replies. Each device
 * rule answers one request frame with reply frames, and Has checks what the SDK actually sent.
 * Every device gets the Connect rule, because Connect sends message 0x1208. A non-zero result byte
 * must become false, with an error text of "VALLEZO", the message ID and the result byte.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ReaderAPI;
using ReaderAPI.EntityClass;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP (及 RS485) 以 YWG 协议 (src/VALLEZO) 对设备替代品
    /// </summary>
    public class YwgReaderTests
    {
        /// <summary>
        /// YWG 帧: 55, 长度(2)=帧长-5, 类型 01, 版本 20, 消息ID(2), 消息体, CRC(2) (覆盖字节 1..n-3).
        /// </summary>
        internal static string Frame(ushort id, string bodyHex = "")
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            // Nine bytes of overhead: header, 2 length, type, version, 2 ID and 2 CRC.
            byte[] f = new byte[9 + body.Length];
            // The length field is big-endian and equals body + 4, which is frame length − 5. An
            // empty-body Frame(0x1208) is 9 bytes with length 00 04.
            f[0] = 0x55; f[1] = (byte)((body.Length + 4) >> 8); f[2] = (byte)(body.Length + 4);
            // The message ID is big-endian here, unlike the PRP frame helper.
            f[3] = 0x01; f[4] = 0x20; f[5] = (byte)(id >> 8); f[6] = (byte)id;
            Array.Copy(body, 0, f, 7, body.Length);
            // The CRC covers bytes 1 to n−3, from the length field through the body, skipping the
            // 0x55 header and the CRC itself. For a 9-byte frame that is 6 bytes.
            ushort crc = ReaderAPI.Protocol.VALLEZO.CRCClass.GetCRC(f.Skip(1).Take(f.Length - 3).ToArray());
            // The CRC is stored high byte first.
            f[f.Length - 2] = (byte)(crc >> 8); f[f.Length - 1] = (byte)crc;
            return TestEnv.Hex(f);
        }

        const string Epc1 = "E20000000000000000000001";
        const string Epc2 = "E20000000000000000000002";
        const string Tid1 = "E2801100200000AA";

        /// <summary>
        /// 标签上报 (GeneralRead 的格式): 结果, 天线(从0起), EPC长度, EPC[, TID长度, TID]
        /// </summary>
        static string Tag(ushort id, byte antenna, string epc, string tid = null)
        {
            // The EPC length is in bytes, so a 24-digit EPC such as Epc1 gives 0C. The antenna is
            // written as given, counting from 0.
            string body = "00" + antenna.ToString("X2") + (epc.Length / 2).ToString("X2") + epc;
            if (tid != null) body += (tid.Length / 2).ToString("X2") + tid;
            return Frame(id, body);
        }

        static readonly string Connect = Frame(0x1208) + " => " + Frame(0x1208, "0004");
        /// <summary>
        /// Answers the 0x1101 frame that Stop must send; the EPC scan test checks that it was sent.
        /// </summary>
        static readonly string StopRule = Frame(0x1101) + " => " + Frame(0x1101, "00");

        static bool Has(ReaderDevice.DeviceStandIn device, string frame)
        {
            // A frame counts as sent when its hex appears inside any one chunk the device
            // received.
            return device.Received.Any(c => TestEnv.Hex(c).Contains(frame));
        }

        /// <summary>
        /// After Disconnect, IsConnected must be false, and a second Connect on the same
        /// CommonReader must succeed.
        /// </summary>
        [Fact]
        public void ConnectDisconnectAndReconnect()
        {
            using (var device = TestEnv.Device(Connect))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(Has(device, Frame(0x1208)));
                reader.Disconnect(out err);
                Assert.False(reader.IsConnected);
                Assert.True(reader.Connect(out err), err);
                reader.Disconnect(out err);
            }
            int port;
            // Opening and disposing a device leaves a port with nothing listening, so the Connect
            // below must fail with a non-empty message.
            using (var gone = TestEnv.Device()) port = gone.Port;
            CommonReader none = new CommonReader(TestEnv.AddReader("YWG", "127.0.0.1:" + port));
            string e;
            Assert.False(none.Connect(out e));
            Assert.False(string.IsNullOrEmpty(e));
        }

        /// <summary>
        /// The reply body is result byte 00 followed by the ASCII text, which must come back as
        /// ReaderInfo.Version.
        /// </summary>
        [Fact]
        public void FirmwareVersionQuery()
        {
            using (var device = TestEnv.Device(Connect,
                Frame(0x1004) + " => " + Frame(0x1004, "00" + TestEnv.Hex(Encoding.ASCII.GetBytes("V2.1.1")))))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                string err;
                Assert.True(reader.Connect(out err), err);
                ReaderInfo info = reader.FirmwareVersionQuery(out err);
                Assert.Equal("V2.1.1", info.Version);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void GetAndSetPowerList_ReaderErrorGivesFalse()
        {
            using (var device = TestEnv.Device(Connect,
                Frame(0x1204, "FF") + " => " + Frame(0x1204, "001E1A"),
                Frame(0x1304, "011E") + " => " + Frame(0x1304, "00"),
                Frame(0x1304, "021A") + " => " + Frame(0x1304, "00"),
                Frame(0x1304, "030A") + " => " + Frame(0x1304, "01")))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                string err;
                Assert.True(reader.Connect(out err), err);
                // The request is 0x1204 with body FF. After the result byte, each byte is one
                // antenna's power, starting from antenna 1: 1E = 30, 1A = 26.
                Dictionary<byte, byte> powers = reader.GetPowerList(out err);
                Assert.Equal(new Dictionary<byte, byte> { { 1, 30 }, { 2, 26 } }, powers);
                // Setting two antennas must send one 0x1304 frame per entry, antenna number then
                // power, as the Has check confirms.
                Assert.True(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 30 }, { 2, 26 } }, out err), err);
                Assert.True(Has(device, Frame(0x1304, "011E")) && Has(device, Frame(0x1304, "021A")));
                // Antenna 3 hits the rule that replies with result 01, so the call returns false
                // and err becomes "VALLEZO130401".
                Assert.False(reader.SetPowerList(new Dictionary<byte, byte> { { 3, 10 } }, out err));
                Assert.Equal("VALLEZO130401", err);
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// Both tag frames come in a single reply, so the receiver must split consecutive frames.
        /// The second EPC also carries a 0x55 byte inside its frame.
        /// </summary>
        [Fact]
        public void ScanEpc_TwoTagsRaiseOneEventEach_ThenStop()
        {
            // 第二个 EPC 中的 0x55 不是帧头
            const string epc55 = "E20000000000000000005502";
            using (var device = TestEnv.Device(Connect, StopRule,
                Frame(0x2001) + " => " + Tag(0x2001, 0, Epc1) + Tag(0x2001, 1, epc55)))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(reader.ScanEPC(1, true, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.Stop(out err), err);
                Assert.True(Has(device, Frame(0x1101)));
                Assert.Equal(new[] { Epc1, epc55 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                // Antennas 0 and 1 in the frames must come out as 1 and 2 in the events.
                Assert.Equal(new byte[] { 1, 2 }, tags.Select(t => t.Antenna));
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// One reply carrying both EPC and TID must fill both fields of a single event.
        /// </summary>
        [Fact]
        public void ScanTid_TagReportRaisesEventWithTid()
        {
            using (var device = TestEnv.Device(Connect, StopRule,
                Frame(0x2002) + " => " + Tag(0x2002, 0, Epc1, Tid1)))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(reader.ScanTID(1, false, 8, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                Assert.True(reader.Stop(out err), err);
                RxdTagData tag = Assert.Single(tags);
                Assert.Equal(Tid1, TestEnv.Hex(tag.TID));
                Assert.Equal(Epc1, TestEnv.Hex(tag.EPC));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanUserData_GeneralReadRaisesUserDataOfEachTag()
        {
            // 应答: 结果, 天线, EPC长度, EPC, TID长度 0, 用户区长度, 用户区
            using (var device = TestEnv.Device(Connect, StopRule,
                Frame(0x2003, "00000000" + "00" + "0000" + "04") + " => "
                + Frame(0x2003, "0000" + "0C" + Epc1 + "00" + "04" + "11223344") + Frame(0x2003, "0001" + "0C" + Epc2 + "00" + "04" + "AABBCCDD")))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(reader.ScanUserData(1, true, 4, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.Stop(out err), err);
                Assert.Equal(new[] { "11223344", "AABBCCDD" }, tags.Select(t => TestEnv.Hex(t.UserData)));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void LockTag_SuccessAndReaderError()
        {
            // The two rules differ only in the four password bytes, so each LockTag call gets its
            // reply by the password it sends. The "0301" tail is the same for both EPC + Lock
            // calls.
            using (var device = TestEnv.Device(Connect,
                Frame(0x2107, "00000000" + "0301") + " => " + Frame(0x2107, "00"),
                Frame(0x2107, "11223344" + "0301") + " => " + Frame(0x2107, "01")))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                string err;
                Assert.True(reader.Connect(out err), err);
                var param = new LockTagParameter { LockMemory = LockMemory.EPC, LockType = LockType.Lock, AccessPassword = new byte[4] };
                Assert.True(reader.LockTag(param, out err), err);
                param.AccessPassword = new byte[] { 0x11, 0x22, 0x33, 0x44 };
                Assert.False(reader.LockTag(param, out err));
                // Result 01 for message 0x2107 must yield "VALLEZO210701".
                Assert.Equal("VALLEZO210701", err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void KillTag_SuccessAndReaderError()
        {
            // Same pattern as LockTag, with message 0x2108 and only the 4-byte kill password as
            // body. The default KillTagParameter must match the first rule and the set password
            // the second.
            using (var device = TestEnv.Device(Connect,
                Frame(0x2108, "00000000") + " => " + Frame(0x2108, "00"),
                Frame(0x2108, "11223344") + " => " + Frame(0x2108, "01")))
            {
                CommonReader reader = TestEnv.Reader(device, "YWG");
                string err;
                Assert.True(reader.Connect(out err), err);
                var param = new KillTagParameter();
                Assert.True(reader.KillTag(param, out err), err);
                param.KillPassword = new byte[] { 0x11, 0x22, 0x33, 0x44 };
                Assert.False(reader.KillTag(param, out err));
                Assert.Equal("VALLEZO210801", err);
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// YWG 帧不带地址, 读写器不盖/不滤地址: 经 RS485 配置应答照收, 标签上报照常上报
        /// </summary>
        [Fact]
        public void Rs485_ReplyTakenAndTagReported()
        {
            using (var device = TestEnv.Device(Connect, StopRule,
                Frame(0x1204, "FF") + " => " + Frame(0x1204, "001E"),
                Frame(0x2001) + " => " + Tag(0x2001, 0, Epc1)))
            {
                System.Diagnostics.Process socat;
                // The address "5" marks the config as RS485. The rule frames carry no address
                // bytes, yet the replies must still be accepted.
                CommonReader reader = TestEnv.SerialReader(device, "YWG", out socat, rs485Address: "5");
                try
                {
                    var tags = new ConcurrentQueue<RxdTagData>();
                    reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                    string err;
                    Assert.True(reader.Connect(out err), err);
                    // The reply body 00 1E gives antenna 1 a power of 30.
                    Assert.Equal(30, reader.GetPowerList(out err)[1]);
                    Assert.True(reader.ScanEPC(1, true, out err), err);
                    Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                    Assert.True(reader.Stop(out err), err);
                    Assert.Equal(Epc1, TestEnv.Hex(Assert.Single(tags).EPC));
                    reader.Disconnect(out err);
                }
                finally
                {
                    // Killing socat in finally ends the pseudo-terminal process even when an
                    // assertion above throws.
                    socat.Kill();
                }
            }
        }
    }
}
