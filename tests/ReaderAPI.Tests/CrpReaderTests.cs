/*
 * Drives CommonReader in the CRP protocol against a DeviceStandIn over loopback TCP, and in two
 * tests over a serial link whose helper process TestEnv.SerialReader starts. Frame encodes
 * requests and replies, and each rule pairs the exact request the library must send with a canned
 * reply. A request that matches no rule goes unanswered, so an encoding mistake shows up as a
 * timeout rather than a wrong value. Tag reports are sent concatenated after the status reply, so
 * the library must split them and raise one event per tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ReaderAPI;
using ReaderAPI.EntityClass;
using ReaderDevice;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP 以 CRP 协议对设备替代品
    /// </summary>
    public class CrpReaderTests
    {
        /// <summary>
        /// CRP 帧: AA, 类型(2), [RS485 地址], 长度(2), 消息体, CRC(2); 有地址时控制字带 0x20
        /// </summary>
        internal static string Frame(ushort type, string bodyHex = "", int address = -1)
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            // a is 1 when an RS485 address is given; it both inserts the address byte and sets
            // 0x20 in the control byte.
            int a = address >= 0 ? 1 : 0;
            // 7 = 0xAA + type(2) + length(2) + CRC(2), plus one byte for the address.
            byte[] f = new byte[7 + a + body.Length];
            // For example, type 0x0210 with address 5 gives bytes 22 10 05, and without an address
            // 02 10.
            f[0] = 0xAA; f[1] = (byte)((type >> 8) | (a << 5)); f[2] = (byte)type;
            if (a == 1) f[3] = (byte)address;
            // The length counts only the body, high byte first.
            f[3 + a] = (byte)(body.Length >> 8); f[4 + a] = (byte)body.Length;
            Array.Copy(body, 0, f, 5 + a, body.Length);
            // The CRC covers everything between 0xAA and the CRC itself, f.Length - 3 bytes from
            // index 1. For Frame(0x0100) these are the four bytes 01 00 00 00.
            byte[] crc = ReaderAPI.Protocol.CRP.Checksum.ComputeCRC(f.Skip(1).Take(f.Length - 3).ToArray(), f.Length - 3);
            f[f.Length - 2] = crc[0]; f[f.Length - 1] = crc[1];
            return TestEnv.Hex(f);
        }

        internal static string InfoReply(int address = -1)
        {
            // Connect_Reconnect expects this body back as name R100 and version 1020.0.3.4; 0004
            // is the byte length of the ASCII name that follows it.
            return Frame(0x0100, "01020034" + "0004" + TestEnv.Hex(Encoding.ASCII.GetBytes("R100")) + "00000010", address);
        }

        /// <summary>
        /// EPC 标签上报 0x1200: EPC长度(2), EPC, PC(2), 天线, 01 RSSI [, 03 TID长度(2) TID]
        /// </summary>
        static string Tag(string epc, string tid = null, int address = -1)
        {
            // The EPC length is the byte count as four hex digits (24 hex characters give 000C),
            // and 0152 is optional parameter 01 carrying RSSI 0x52.
            string body = (epc.Length / 2).ToString("X4") + epc + "3000" + "01" + "0152";
            // The TID is appended as optional parameter 03 with a two-byte length: "A1A2A3A4A5A6"
            // becomes 03 0006 A1A2A3A4A5A6.
            if (tid != null) body += "03" + (tid.Length / 2).ToString("X4") + tid;
            return Frame(0x1200, body, address);
        }

        static string R(string request, string reply)
        {
            return request + " => " + reply;
        }

        /// <summary>
        /// 启动设备替代品 (另加读写器信息应答) 并连接
        /// </summary>
        static CommonReader Open(out DeviceStandIn device, params string[] rules)
        {
            device = TestEnv.Device(rules.Concat(new[] { R(Frame(0x0100), InfoReply()) }).ToArray());
            CommonReader reader = TestEnv.Reader(device, "CRP");
            string err;
            Assert.True(reader.Connect(out err), err);
            return reader;
        }

        static bool Sent(DeviceStandIn device, string frame)
        {
            // Hex substring search, so the frame is found even when it arrived in the same chunk
            // as other frames.
            return device.Received.Any(c => TestEnv.Hex(c).Contains(frame));
        }

        [Fact]
        public void Rs232_ConnectAndReaderInfo()
        {
            string epc1 = "E20000000000000000000001", epc2 = "E20000000000000000000002";
            using (var device = TestEnv.Device(Frame(0x0100) + " => " + InfoReply(),
                R(Frame(0x0210, "0101"), Frame(0x0210, "00") + Tag(epc1) + Tag(epc2))))
            {
                System.Diagnostics.Process socat;
                // The serial link runs through the returned helper process, which the finally
                // block kills so it does not outlive the test.
                CommonReader reader = TestEnv.SerialReader(device, "CRP", out socat);
                try
                {
                    string err;
                    List<RxdTagData> tags = new List<RxdTagData>();
                    // Events can fire on another thread, hence the lock around the shared list
                    // here and in the asserts.
                    reader.OnTagDataReceived += (name, t) => { lock (tags) tags.Add(t); };
                    Assert.True(reader.Connect(out err), err);
                    Assert.Equal("R100", reader.ReaderInfoQuery(out err).Name);
                    Assert.True(reader.ScanEPC(1, true, out err), err);
                    Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                    // The events must follow the order of the tags in the reply.
                    lock (tags) Assert.Equal(new[] { epc1, epc2 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                    reader.Disconnect(out err);
                }
                finally
                {
                    socat.Kill();
                }
            }
        }

        // Job 1
        [Fact]
        public void Connect_Reconnect_ProbeUnknown_Failures()
        {
            string err;
            DeviceStandIn device;
            CommonReader reader = Open(out device);
            using (device)
            {
                reader.Disconnect(out err);
                Assert.False(reader.IsConnected);
                Assert.True(reader.Connect(out err), err);
                ReaderInfo info = reader.ReaderInfoQuery(out err);
                Assert.Equal("R100", info.Name);
                // Only the 0x0100 rule exists, so FirmwareVersionQuery must obtain its version
                // from the same info frame, or it would time out.
                Assert.Equal("1020.0.3.4", info.Version);
                Assert.Equal("1020.0.3.4", reader.FirmwareVersionQuery(out err).Version);
                reader.Disconnect(out err);

                // Unknown: 按枚举顺序试, CRP 第一个
                CommonReader probed = new CommonReader(TestEnv.AddReader("Unknown", "127.0.0.1:" + device.Port));
                Assert.True(probed.Connect(out err), err);
                Assert.Equal(ProtocolVersion.CRP, probed.Protocol);
                probed.Disconnect(out err);
            }

            // Binding to port 0 and releasing it yields a port nobody listens on, so the
            // connection is refused.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int freePort = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            CommonReader none = new CommonReader(TestEnv.AddReader("CRP", "127.0.0.1:" + freePort));
            Assert.False(none.Connect(out err));
            Assert.False(string.IsNullOrEmpty(err));

            // A name missing from the configuration file surfaces as a NullReferenceException from
            // the constructor, and the test pins that behaviour.
            Assert.Throws<NullReferenceException>(() => new CommonReader("NoSuchReader"));
        }

        // Job 3
        [Fact]
        public void CommunicationSettings()
        {
            IpParameter ip = new IpParameter { IP = "127.0.0.1", Subnet = "255.255.255.0", Gateway = "127.0.0.254" };
            string ipHex = "7F000001" + "FFFFFF00" + "7F0000FE";
            DeviceStandIn device;
            // The pairs are get/set IP (0x0105/0x0104), serial baud (0x0103/0x0102) and RS485
            // (0x0116/0x0115). Each set request must carry exactly the body shown, or it goes
            // unanswered.
            CommonReader reader = Open(out device,
                R(Frame(0x0105), Frame(0x0105, ipHex)), R(Frame(0x0104, ipHex), Frame(0x0104, "00")),
                R(Frame(0x0103), Frame(0x0103, "04")), R(Frame(0x0102, "00"), Frame(0x0102, "00")),
                R(Frame(0x0116), Frame(0x0116, "0501")), R(Frame(0x0115, "070102"), Frame(0x0115, "00")));
            using (device)
            {
                string err;
                IpParameter got = reader.GetIpParameter(out err);
                Assert.Equal(new[] { ip.IP, ip.Subnet, ip.Gateway }, new[] { got.IP, got.Subnet, got.Gateway });
                Assert.True(reader.SetIpParameter(ip, out err), err);
                // The reply byte 04 is read as R460800, while R9600 has to go out as 00 to match
                // the set rule.
                Assert.Equal(BaudRate.R460800, reader.GetComParameter(out err));
                Assert.True(reader.SetComParameter(BaudRate.R9600, out err), err);
                RS485Parameter p = reader.GetRS485Parameter(out err);
                // The reply body 0501 is read as address 5 and R19200.
                Assert.Equal(5, p.Address);
                Assert.Equal(BaudRate.R19200, p.BaudRate);
                Assert.True(reader.SetRS485Parameter(new RS485Parameter { Address = 7, BaudRate = BaudRate.R115200 }, out err), err);
            }
        }

        // Job 4
        [Fact]
        public void PowerList()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device,
                R(Frame(0x0202), Frame(0x0202, "011E021A")), R(Frame(0x0201, "011E021A"), Frame(0x0201, "00")));
            using (device)
            {
                string err;
                Dictionary<byte, byte> power = reader.GetPowerList(out err);
                Assert.Equal(30, power[1]);
                Assert.Equal(26, power[2]);
                Assert.True(reader.SetPowerList(power, out err), err);
            }
        }

        // 频段与频点: 查询所得 (FCC, 手动频点 1、2) 原样设回
        [Fact]
        public void Frequency()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device,
                R(Frame(0x0204), Frame(0x0204, "03")), R(Frame(0x0206), Frame(0x0206, "000102")),
                R(Frame(0x0203, "03"), Frame(0x0203, "00")), R(Frame(0x0205, "000102"), Frame(0x0205, "00")));
            using (device)
            {
                string err;
                FrequencyParameter f = reader.GetFrequency(out err);
                Assert.Equal(new byte[] { 1, 2 }, f.FrequencyList);
                Assert.True(reader.SetFrequency(f, out err), err);
            }
        }

        // 基带参数: 查询所得的速率, Q, Session, Flag 以参数号 1-4 原样设回
        [Fact]
        public void EpcBasebandParameter()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device,
                R(Frame(0x020C), Frame(0x020C, "01040201")), R(Frame(0x020B, "0101" + "0204" + "0302" + "0401"), Frame(0x020B, "00")));
            using (device)
            {
                string err;
                Dictionary<EpcBasebandParam, byte> p = reader.GetEpcBasebandParameter(out err);
                Assert.Equal(new byte[] { 1, 4, 2, 1 }, new[] { p[EpcBasebandParam.BasebandRate], p[EpcBasebandParam.Q], p[EpcBasebandParam.Session], p[EpcBasebandParam.Flag] });
                Assert.True(reader.SetEpcBasebandParameter(p, out err), err);
            }
        }

        // Job 5
        [Fact]
        public void KeepAlive_Capability_AnswersReaderKeepAlive()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device,
                R(Frame(0x0112, "00000007"), Frame(0x0112, "00000007")),
                R(Frame(0x0112, "00000009"), Frame(0x0112, "00000009")),
                R(Frame(0x0200), Frame(0x0200, "00" + "21" + "04" + "0002" + "0102" + "0001" + "01")));
            using (device)
            {
                string err;
                Assert.True(reader.KeepAlive(7, out err), err);
                RfidCapabilityQueryResponse cap = reader.GetRfidCapability(out err);
                // After a leading 00, the reply gives 21 as the maximum power and 04 as the
                // antenna count, followed by two length-prefixed lists: 0002 01 02 for frequencies
                // and 0001 01 for protocols.
                Assert.Equal(0x21, cap.MaxPower);
                Assert.Equal(4, cap.AntennaCount);
                Assert.Equal(new byte[] { 1, 2 }, cap.FreqList);
                Assert.Equal(new byte[] { 1 }, cap.RfidProtocolList);

                // The device sends keep-alive 0x1112 with serial 9 on its own, and the reader must
                // answer with 0x0112 carrying the same serial.
                device.Send(TestEnv.Bytes(Frame(0x1112, "00000009")));
                Assert.True(TestEnv.WaitFor(() => Sent(device, Frame(0x0112, "00000009"))));
            }
        }

        // Job 6
        [Fact]
        public void Scans_RaiseOneEventPerTag_ThenStop()
        {
            string epc1 = "E20000000000000000000001", epc2 = "E20000000000000000000002", id6b = "0102030405060708";
            DeviceStandIn device;
            CommonReader reader = Open(out device,
                R(Frame(0x0210, "0101"), Frame(0x0210, "00") + Tag(epc1) + Tag(epc2)),
                R(Frame(0x0210, "0101020006"), Frame(0x0210, "00") + Tag(epc1, "A1A2A3A4A5A6")),
                R(Frame(0x0210, "010103000004"), Frame(0x0210, "00")),
                R(Frame(0x0210, "0100020008"), Frame(0x0210, "00")),
                R(Frame(0x0240, "010100"), Frame(0x0240, "00") + Frame(0x1220, id6b + "01" + "0152")));
            using (device)
            {
                string err;
                List<RxdTagData> tags = new List<RxdTagData>();
                reader.OnTagDataReceived += (name, t) => { lock (tags) tags.Add(t); };

                Assert.True(reader.ScanEPC(1, true, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.ScanTID(1, true, 6, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 3));
                // These two replies carry no tags, so the count stays at 3 until the 6B reply's
                // tag arrives.
                Assert.True(reader.ScanUserData(1, true, 4, out err), err);
                Assert.True(reader.TagInventory(new ScanTagParameter { Antenna = 1, IsLoop = false, TidParameter = new byte[] { 0, 8 } }, out err), err);
                Assert.True(reader.Inventory6BTag(new ScanTagParameter { Antenna = 1 }, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 4));
                // No rule answers 0x02FF, so Stop returning true shows it does not depend on a
                // reply, and Sent checks the empty-bodied stop frame was actually transmitted.
                Assert.True(reader.Stop(out err), err);
                Assert.True(TestEnv.WaitFor(() => Sent(device, Frame(0x02FF))));

                lock (tags)
                {
                    Assert.Equal(4, tags.Count);
                    Assert.Equal(new[] { epc1, epc2, epc1 }, tags.Take(3).Select(t => TestEnv.Hex(t.EPC)));
                    Assert.Equal("A1A2A3A4A5A6", TestEnv.Hex(tags[2].TID));
                    // A 6B tag has no EPC, and its eight-byte ID is delivered in TID.
                    Assert.Null(tags[3].EPC);
                    Assert.Equal(id6b, TestEnv.Hex(tags[3].TID));
                }
            }
        }

        // Job 7
        [Fact]
        public void TagAccess()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device,
                R(Frame(0x0210, "0100020004"), Frame(0x0210, "00") + Tag("E200000000000000000000AA", "11223344")),
                R(Frame(0x0211, "0103000000021122" + "0300"), Frame(0x0211, "00")),
                R(Frame(0x0212, "010201"), Frame(0x0212, "00")),
                R(Frame(0x0213, "0101020304"), Frame(0x0213, "00")),
                R(Frame(0x0213, "0201020304" + "020001"), Frame(0x0213, "00")));
            using (device)
            {
                string err;
                int events = 0;
                reader.OnTagDataReceived += (name, t) => events++;
                // No rule answers EpcMatch, so its true result does not come from a device reply.
                Assert.True(reader.EpcMatch(TestEnv.Bytes("E200000000000000000000AA"), out err), err);
                RxdTagData read = reader.ReadTag(new ReadTagParameter { Antenna = 1, MemoryBank = MemoryBank.TIDMemory, MemoryBankLen = 4 }, out err);
                Assert.NotNull(read);
                Assert.Equal("11223344", TestEnv.Hex(read.TID));
                // The tag returned by ReadTag must not also be raised as an event.
                Assert.Equal(0, events);
                Assert.True(reader.WriteTag(new WriteTagParameter { Antenna = 1, MemoryBank = MemoryBank.UserMemory, WriteData = new byte[] { 0x11, 0x22 } }, out err), err);
                Assert.True(reader.LockTag(new LockTagParameter { Antenna = 1, LockMemory = LockMemory.EPC, LockType = LockType.Lock }, out err), err);
                Assert.True(reader.KillTag(new KillTagParameter { Antenna = 1, KillPassword = new byte[] { 1, 2, 3, 4 } }, out err), err);
                // 天线号大于 255: 高位经扩展天线字段 (2, 高字节) 发出
                Assert.True(reader.KillTag(new KillTagParameter { Antenna = 0x0102, KillPassword = new byte[] { 1, 2, 3, 4 } }, out err), err);
            }
        }

        // 不应答 (超时文本 FFF00) 与失败状态 ("CRP"+类型+结果码)
        [Fact]
        public void Timeout_And_FailureStatus()
        {
            DeviceStandIn device;
            // Only the request for antenna 1 at power 30 is answered, and that answer carries
            // result byte 01.
            CommonReader reader = Open(out device, R(Frame(0x0201, "011E"), Frame(0x0201, "01")));
            using (device)
            {
                string err;
                Assert.False(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 30 } }, out err));
                // The text is the raw key: CRP, then message type 0201, then result byte 01.
                Assert.Equal("CRP020101", err);
                // Antenna 2 produces a different frame that no rule matches, so the call waits out
                // its timeout and err carries the FFF00 text.
                Assert.False(reader.SetPowerList(new Dictionary<byte, byte> { { 2, 30 } }, out err));
                Assert.Equal("The reader did not answer in time.", err);
                // Only err is checked here; GetIpParameter's return value is ignored.
                reader.GetIpParameter(out err);
                Assert.Equal("The reader did not answer in time.", err);
            }
        }

        // Issue #4: RS485, 地址 5
        [Fact]
        public void Rs485_OwnAddressTaken_OtherAddressDropped()
        {
            string mine = "E20000000000000000000005", other = "E20000000000000000000006";
            // Every rule carries address 5. The scan reply holds a tag from address 6 before one
            // from address 5, and only the address-5 tag may reach the event.
            using (var device = TestEnv.Device(
                R(Frame(0x0100, "", 5), InfoReply(5)),
                R(Frame(0x0210, "0101", 5), Frame(0x0210, "00", 5) + Tag(other, null, 6) + Tag(mine, null, 5)),
                R(Frame(0x0112, "00000003", 5), Frame(0x0112, "00000003", 5))))
            {
                System.Diagnostics.Process socat;
                CommonReader reader = TestEnv.SerialReader(device, "CRP", out socat, rs485Address: "5");
                try
                {
                    string err;
                    List<RxdTagData> tags = new List<RxdTagData>();
                    reader.OnTagDataReceived += (name, t) => { lock (tags) tags.Add(t); };
                    Assert.True(reader.Connect(out err), err);
                    Assert.Equal("R100", reader.ReaderInfoQuery(out err).Name);
                    Assert.True(reader.ScanEPC(1, true, out err), err);
                    Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                    // The device's own keep-alive also carries address 5, and the reader's answer
                    // must be addressed to 5 as well.
                    device.Send(TestEnv.Bytes(Frame(0x1112, "00000003", 5)));
                    Assert.True(TestEnv.WaitFor(() => Sent(device, Frame(0x0112, "00000003", 5))));
                    lock (tags)
                    {
                        // Exactly one tag proves the address-6 report was dropped, not just placed
                        // later in the list.
                        Assert.Single(tags);
                        Assert.Equal(mine, TestEnv.Hex(tags[0].EPC));
                    }
                    reader.Disconnect(out err);
                }
                finally
                {
                    socat.Kill();
                }
            }
        }
    }
}
