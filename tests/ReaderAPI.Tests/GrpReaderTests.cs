using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ReaderAPI;
using ReaderAPI.EntityClass;
using ReaderDevice;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP (及 RS485) 以 GRP 协议对设备替代品; 子协议多为 GRP 本身, 透传测试用 CRP 与 LRP
    /// </summary>
    public class GrpReaderTests
    {
        /// <summary>
        /// GRP 帧: EA, 长度(2, 其后字节数减一), 地址, 类型, 消息体, 校验 (前面各字节和的补码)
        /// </summary>
        internal static string Frame(byte type, string bodyHex = "", byte addr = 0xFF)
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            byte[] f = new byte[6 + body.Length];
            // The length field is body length + 3, split into high and low bytes. An empty body
            // gives 00 03, and the 19-byte body of the 0x52 frame gives 00 16.
            f[0] = 0xEA; f[1] = (byte)((body.Length + 3) >> 8); f[2] = (byte)(body.Length + 3);
            f[3] = addr; f[4] = type;
            Array.Copy(body, 0, f, 5, body.Length);
            // The checksum is computed over every byte before the last slot, so it must be written
            // after the body is copied in. An empty-body frame is still 6 bytes.
            f[f.Length - 1] = ReaderAPI.Protocol.GRP.CRCClass.GetCRC(f.Take(f.Length - 1).ToArray());
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// LRP 帧 (透传内层): A0, 长度, 地址, 命令, 数据, 校验
        /// </summary>
        static string LrpFrame(byte cmd, string bodyHex = "")
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            byte[] f = new byte[5 + body.Length];
            // LRP has a one-byte length (body + 3) and the address is fixed at 1, so bodies longer
            // than 252 bytes would overflow the length byte.
            f[0] = 0xA0; f[1] = (byte)(body.Length + 3); f[2] = 1; f[3] = cmd;
            Array.Copy(body, 0, f, 4, body.Length);
            f[f.Length - 1] = ReaderAPI.Protocol.LRP.CRCClass.GetCRC(f.Take(f.Length - 1).ToArray());
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// 透传帧 0xA1: 子协议号(1 CRP, 2 LRP), 地址 1, 00 00, 内层帧
        /// </summary>
        static string Pass(int sub, string innerHex, byte addr = 0xFF)
        {
            // The sub-protocol number becomes two hex digits, so Pass(2, x) yields a 0xA1 body of
            // 02 01 00 00 followed by x.
            return Frame(0xA1, sub.ToString("X2") + "010000" + innerHex, addr);
        }

        /// <summary>
        /// 标签上报 0xA3: EPC长度(2), EPC, PC(2), 天线, RSSI(2, 0.1dBm), 标签类型
        /// </summary>
        static string Tag(string epc, byte addr = 0xFF)
        {
            // The EPC length is the byte count as four hex digits: 24 hex chars become 000C. FF9C
            // is -100 in 0.1 dBm, which the reader reports as -10.0, as asserted in the scan test.
            return Frame(0xA3, (epc.Length / 2).ToString("X4") + epc + "3000" + "01" + "FF9C" + "00", addr);
        }

        /// <summary>
        /// Two 12-byte EPCs that differ only in their last byte, so the order of events can be
        /// checked.
        /// </summary>
        const string Epc1 = "E20000112233445566778899";
        const string Epc2 = "E200001122334455667788AA";

        static string R(string request, string reply)
        {
            // Joins request and reply with " => " in the rule format that TestEnv.Device is given.
            return request + " => " + reply;
        }

        // 连接/断开时的链路确认 (0xF3) 及连接后的 SetProtocol (0xF9, 子协议号)
        static string[] ConnectRules(int sub, byte addr = 0xFF)
        {
            // Both rules answer at the chosen address. The 0xF3 link check is echoed unchanged,
            // and the 0xF9 set-protocol request is answered with result 00. Open and the RS485
            // test both rely on these being present before any test rule.
            return new[]
            {
                R(Frame(0xF3, "00000000", addr), Frame(0xF3, "00000000", addr)),
                R(Frame(0xF9, sub.ToString("X2"), addr), Frame(0xF9, "00", addr))
            };
        }

        static bool Sent(DeviceStandIn device, string frameHex)
        {
            // All received chunks are joined into one hex string before searching, so a frame
            // split across reads is still found.
            return string.Concat(device.Received.Select(TestEnv.Hex)).Contains(frameHex);
        }

        /// <summary>
        /// 启动设备替代品 (含连接规则) 并以 GRP 连接, 子协议 sub
        /// </summary>
        static CommonReader Open(out DeviceStandIn device, string sub, params string[] rules)
        {
            // The sub-protocol name is parsed to its enum value, which is the number sent in 0xF9:
            // GRP gives 04 and CRP gives 01, as the tests assert.
            int code = (int)Enum.Parse(typeof(ProtocolVersion), sub);
            device = TestEnv.Device(ConnectRules(code).Concat(rules).ToArray());
            CommonReader reader = TestEnv.Reader(device, "GRP", sub);
            string err;
            // err is passed as the assertion message so a failed connect shows the reader's
            // reason.
            Assert.True(reader.Connect(out err), err);
            return reader;
        }

        [Fact]
        public void ConnectSetsSubProtocol_InfoAndVersion_Disconnect()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x7F, "01"), Frame(0x7F, "00" + TestEnv.Hex(Encoding.ASCII.GetBytes("B1.2")))),
                R(Frame(0xFE, "01"), Frame(0xFE, "00" + TestEnv.Hex(Encoding.ASCII.GetBytes("C3.4")))));
            using (device)
            {
                string err;
                // Both handshake frames must already have been sent by the time Connect returns,
                // since no wait is used here.
                Assert.True(Sent(device, Frame(0xF3, "00000000")));
                Assert.True(Sent(device, Frame(0xF9, "04")));
                Assert.Equal("B1.2", reader.ReaderInfoQuery(out err).Version);
                Assert.Equal("C3.4", reader.FirmwareVersionQuery(out err).Version);
                reader.Disconnect(out err);
                Assert.True(reader.Connect(out err), err);
                reader.Disconnect(out err);
            }

            int port;
            using (var closed = TestEnv.Device()) port = closed.Port;
            CommonReader none = new CommonReader(TestEnv.AddReader("GRP", "127.0.0.1:" + port, "GRP"));
            string err2;
            Assert.False(none.Connect(out err2));
            Assert.False(string.IsNullOrEmpty(err2));
        }

        [Fact]
        public void GetAndSetPowerList()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x41, "01"), Frame(0x41, "01" + "1E1E1E1E")),
                R(Frame(0x40, "0104" + "14151617"), Frame(0x40, "00")));
            using (device)
            {
                string err;
                Dictionary<byte, byte> power = reader.GetPowerList(out err);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, power.Keys.ToArray());
                // The 0x41 reply carries four bytes of 0x1E, so four antennas keyed 1 to 4, each
                // with 30, are expected.
                Assert.All(power.Values, p => Assert.Equal(30, p));
                // 非8项的列表与查询到的功率合并后整表下发
                Assert.True(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 20 }, { 2, 21 }, { 3, 22 }, { 4, 23 } }, out err), err);
                Assert.True(Sent(device, Frame(0x40, "0104" + "14151617")));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void PassThrough_LrpSetPowerListFlagsWorkReader()
        {
            DeviceStandIn device;
            // 工作读写器标志: 字节1,2 读写器使能; 天线1-4 在字节3-6, 天线5-8 在字节11-14
            CommonReader reader = Open(out device, "LRP",
                R(Pass(2, LrpFrame(0x77)), Pass(2, LrpFrame(0x77, "1E1E1E1E1E1E1E1E"))),
                R(Pass(2, LrpFrame(0x76, "1E1E1E1E141E1E1E")), Pass(2, LrpFrame(0x76, "10"))),
                R("EA0016FF52", Frame(0x52, "00")));
            using (device)
            {
                string err;
                Assert.True(reader.SetPowerList(new Dictionary<byte, byte> { { 5, 20 } }, out err), err);
                // Antenna 5 sets byte 11 of the body (counting from 0) to 01. The antenna 1-4
                // bytes stay 00, and bytes 1 and 2 carry the reader enable flags 01 01.
                Assert.True(Sent(device, Frame(0x52, "000101" + "00000000" + "00000000" + "01000000" + "00000000")));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SetFrequencyBand_CustomStartFrequency()
        {
            DeviceStandIn device;
            // 自定义频点: 01, 04, 00 00, 步进, 个数, 起始频点(3 字节, 高字节在前)
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x43, "0104" + "0000" + "FA" + "10" + "0E0A3D"), Frame(0x43, "00")));
            using (device)
            {
                string err;
                var freq = new FrequencyParameter { FreqType = 3, StartFreq = 920125, FreqSpace = 250, FreqCount = 16, FrequencyList = new byte[0] };
                Assert.True(reader.SetFrequencyBand(freq, out err), err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SetReaderAddress_ReplyWithoutResultFails()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x80, "05"), Frame(0x80, "10")),
                R(Frame(0x80, "06"), Frame(0x80)));
            using (device)
            {
                string err;
                // A reply whose result byte is 0x10 is accepted as success here.
                Assert.True(reader.SetReaderAddress(5, out err), err);
                Assert.False(reader.SetReaderAddress(6, out err));
                Assert.False(string.IsNullOrEmpty(err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanEpc_TwoTagReportsRaiseOneEventEach_ThenStop()
        {
            DeviceStandIn device;
            // 盘点开始帧: 开始, 天线掩码(4), 循环
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x57, "01" + "00000001" + "01"), Tag(Epc1) + Tag(Epc2)),
                R(Frame(0x57, "00"), Frame(0x57, "00")));
            using (device)
            {
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                Assert.True(reader.ScanEPC(1, true, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                // Stop sends 0x57 with 00. Two tags are checked only after it returns, so no third
                // event has slipped in.
                Assert.True(reader.Stop(out err), err);
                Assert.Equal(2, tags.Count);
                Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                Assert.All(tags, t => { Assert.Equal(1, t.Antenna); Assert.Equal(-10.0, t.RSSI); });
                // 单次扫描: 循环标志为 0
                Assert.True(reader.ScanEPC(1, false, out err), err);
                // The single-scan request is checked by waiting for it on the wire, because its
                // rule is not scripted and no reply comes.
                Assert.True(TestEnv.WaitFor(() => Sent(device, Frame(0x57, "01" + "00000001" + "00"))));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void WriteTag_ResultByteDecides()
        {
            DeviceStandIn device;
            // 写标签: 信道数, 天线(4), 存储区, 起始地址(2), 长度(2), 数据
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x45, "01" + "00000001" + "03" + "0000" + "0002" + "1122"), Frame(0x45, "00")),
                R(Frame(0x45, "01" + "00000001" + "03" + "0000" + "0002" + "3344"), Frame(0x45, "05")));
            using (device)
            {
                string err;
                Assert.True(reader.WriteTag(new WriteTagParameter { Antenna = 1, MemoryBank = MemoryBank.UserMemory, WriteData = new byte[] { 0x11, 0x22 } }, out err), err);
                Assert.False(reader.WriteTag(new WriteTagParameter { Antenna = 1, MemoryBank = MemoryBank.UserMemory, WriteData = new byte[] { 0x33, 0x44 } }, out err));
                Assert.False(string.IsNullOrEmpty(err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void PassThrough_CrpScanTagReportsComeBackWrapped()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device, "CRP",
                R(Pass(1, CrpReaderTests.Frame(0x0210, "0101")),
                  Pass(1, CrpReaderTests.Frame(0x0210, "00"))
                  + Pass(1, CrpReaderTests.Frame(0x1200, "000C" + Epc1 + "3000" + "02" + "0152"))
                  + Pass(1, CrpReaderTests.Frame(0x1200, "000C" + Epc2 + "3000" + "02" + "0152"))),
                R(Pass(1, CrpReaderTests.Frame(0x02FF)), Pass(1, CrpReaderTests.Frame(0x02FF, "00"))),
                // 16 口读写器: 功率表 16 项; 天线 9 走扩展天线掩码 (0A, 2 字节)
                R(Pass(1, CrpReaderTests.Frame(0x0202)), Pass(1, CrpReaderTests.Frame(0x0202, string.Concat(Enumerable.Range(1, 16).Select(a => a.ToString("X2") + "1E"))))),
                R(Pass(1, CrpReaderTests.Frame(0x0210, "0000" + "0A0001")), Pass(1, CrpReaderTests.Frame(0x0210, "00"))));
            using (device)
            {
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                // In CRP mode the connect handshake sends sub-protocol 01 rather than GRP's 04.
                Assert.True(Sent(device, Frame(0xF9, "01")));
                Assert.True(reader.ScanEPC(1, true, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.Stop(out err), err);
                Assert.Equal(2, tags.Count);
                Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                // Both reports carry antenna byte 02 and the events show antenna 2, so CRP reports
                // give the antenna number unchanged.
                Assert.All(tags, t => Assert.Equal(2, t.Antenna));
                Assert.Equal(16, reader.GetPowerList(out err).Count);
                // Mask 0x100 selects antenna 9. It follows the 16-entry power query and is
                // expected as the extended mask parameter 0A with value 0001.
                Assert.True(reader.ScanEPC(0x100, false, out err), err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void PassThrough_CrpReadTagAndWriteTag()
        {
            DeviceStandIn device;
            // 读 TID: 单次盘点 (天线1, 不循环, TID 长度) 的确认之后是带 TID 的标签上报; 长度 2 时无标签上报
            CommonReader reader = Open(out device, "CRP",
                R(Pass(1, CrpReaderTests.Frame(0x0210, "0100020004")),
                  Pass(1, CrpReaderTests.Frame(0x0210, "00"))
                  + Pass(1, CrpReaderTests.Frame(0x1200, "000C" + Epc1 + "3000" + "01" + "0152" + "03000411223344"))),
                R(Pass(1, CrpReaderTests.Frame(0x0210, "0100020002")), Pass(1, CrpReaderTests.Frame(0x0210, "00"))),
                R(Pass(1, CrpReaderTests.Frame(0x0211, "0103000000021122" + "0300")), Pass(1, CrpReaderTests.Frame(0x0211, "00"))),
                R(Pass(1, CrpReaderTests.Frame(0x0211, "0103000000023344" + "0300")), Pass(1, CrpReaderTests.Frame(0x0211, "05"))));
            using (device)
            {
                string err;
                RxdTagData tag = reader.ReadTag(new ReadTagParameter { Antenna = 1, MemoryBank = MemoryBank.TIDMemory, MemoryBankLen = 4 }, out err);
                Assert.NotNull(tag);
                Assert.Equal("11223344", TestEnv.Hex(tag.TID));
                Assert.Null(reader.ReadTag(new ReadTagParameter { Antenna = 1, MemoryBank = MemoryBank.TIDMemory, MemoryBankLen = 2 }, out err));
                Assert.False(string.IsNullOrEmpty(err));

                Assert.True(reader.WriteTag(new WriteTagParameter { Antenna = 1, MemoryBank = MemoryBank.UserMemory, WriteData = new byte[] { 0x11, 0x22 } }, out err), err);
                Assert.False(reader.WriteTag(new WriteTagParameter { Antenna = 1, MemoryBank = MemoryBank.UserMemory, WriteData = new byte[] { 0x33, 0x44 } }, out err));
                Assert.False(string.IsNullOrEmpty(err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void PassThrough_CrpSetRFCarrier_ResultByteDecides()
        {
            DeviceStandIn device;
            // 载波: 天线, 频点
            CommonReader reader = Open(out device, "CRP",
                R(Pass(1, CrpReaderTests.Frame(0x0500, "0105")), Pass(1, CrpReaderTests.Frame(0x0500, "00"))),
                R(Pass(1, CrpReaderTests.Frame(0x0500, "0106")), Pass(1, CrpReaderTests.Frame(0x0500, "01"))));
            using (device)
            {
                string err;
                Assert.True(reader.SetRFCarrier(1, 5, out err), err);
                Assert.False(reader.SetRFCarrier(1, 6, out err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void PassThrough_LrpRealTimeInventoryRaisesTagEvents()
        {
            DeviceStandIn device;
            // LRP 实时盘存上报 0x89: 天线, PC(2), EPC, RSSI; 天线 0 上报为 1
            CommonReader reader = Open(out device, "LRP",
                R(Frame(0x57, "01"), Pass(2, LrpFrame(0x89, "00" + "3000" + Epc1 + "50"))
                                     + Pass(2, LrpFrame(0x89, "01" + "3000" + Epc2 + "50"))),
                R(Frame(0x57, "00"), Frame(0x57, "00")));
            using (device)
            {
                var tags = new ConcurrentQueue<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                string err;
                Assert.True(reader.ScanEPC(1, true, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.Stop(out err), err);
                Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => TestEnv.Hex(t.EPC)));
                // The 0x89 antenna bytes 00 and 01 become antennas 1 and 2, one higher than the
                // wire value.
                Assert.Equal(new byte[] { 1, 2 }, tags.Select(t => t.Antenna));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void TriggerFrame_SetAndGet_IrAndTriggerDataEvents()
        {
            // 触发帧的内容为 GRP 手动盘点帧 (开始, 天线 1, 循环); 地址2存于协议号12
            string inventory = Frame(0x57, "01" + "00000001" + "01");
            DeviceStandIn device;
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x68, "0C" + inventory), Frame(0x68, "00")),
                R(Frame(0x69, "0C"), Frame(0x69, "00" + "0C" + inventory)));
            using (device)
            {
                string err;
                var scan = new ScanTagParameter { Antenna = 1, IsLoop = true };
                Assert.True(reader.Gate_SetTriggerFrame(new TriggerFrameParameter { Protocol = ProtocolVersion.GRP, Address = 2, ScanParam = scan }, out err), err);
                // Reading back decodes 0x0C into protocol GRP and address 2, then parses the
                // embedded 0x57 frame back into antenna 1 with loop on.
                TriggerFrameParameter got = reader.Gate_GetTriggerFrame(0x0C, out err);
                Assert.Equal(ProtocolVersion.GRP, got.Protocol);
                Assert.Equal(2, got.Address);
                Assert.Equal(1u, got.ScanParam.Antenna);
                Assert.True(got.ScanParam.IsLoop);

                var ir = new ConcurrentQueue<Dictionary<byte, bool>>();
                var state = new ConcurrentQueue<Gate_TriggerRxdDataStateParameter>();
                reader.OnRxdIrTriggerState += (name, s) => ir.Enqueue(s);
                reader.OnTriggerRxdDataState += (name, s) => state.Enqueue(s);
                device.Send(TestEnv.Bytes(Frame(0x5A, "0100")));
                device.Send(TestEnv.Bytes(Frame(0x6A, "0200")));
                Assert.True(TestEnv.WaitFor(() => ir.Count == 1 && state.Count == 1));
                Dictionary<byte, bool> irState = ir.Single();
                Assert.True(irState[1]);
                Assert.False(irState[2]);
                Assert.Equal(2, state.Single().Channel);
                Assert.True(state.Single().IsStart);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SetAndGetInventoryMode()
        {
            DeviceStandIn device;
            // 地址, 模式, session, target, 重复次数, Q, 波特率
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x58, "01" + "01" + "02" + "01" + "03" + "04" + "05"), Frame(0x58, "00")),
                R(Frame(0x59, "01"), Frame(0x59, "00" + "01" + "01" + "02" + "01" + "03" + "04" + "05")));
            using (device)
            {
                string err;
                var mode = new GateInventoryModeParameter { Address = 1, Mode = 1, Session = 2, Target = 1, Repeat = 3, Q = 4, BandRate = 5 };
                Assert.True(reader.SetInventoryMode(mode, out err), err);
                GateInventoryModeParameter got = reader.GetInventoryMode(out err);
                Assert.Equal(new byte[] { 1, 1, 2, 1, 3, 4, 5 }, new[] { got.Address, got.Mode, got.Session, got.Target, got.Repeat, got.Q, got.BandRate });
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void SetReaderPortNum()
        {
            DeviceStandIn device;
            CommonReader reader = Open(out device, "GRP",
                R(Frame(0x4C, "08"), Frame(0x4C, "00")),
                R(Frame(0x4C, "10"), Frame(0x4C, "01")));
            using (device)
            {
                string err;
                Assert.True(reader.SetReaderPortNum(8, out err), err);
                Assert.False(reader.SetReaderPortNum(16, out err));
                Assert.False(string.IsNullOrEmpty(err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void Rs485_OwnAddressTaken_OtherAddressDropped()
        {
            const byte mine = 5, other = 6;
            // Every scripted frame is addressed 5. The scan reply puts a tag report from address 6
            // before the one from address 5, so the reader must filter by address and not just
            // take the first report.
            using (var device = TestEnv.Device(ConnectRules(4, mine).Concat(new[]
            {
                R(Frame(0x7F, "01", mine), Frame(0x7F, "00" + TestEnv.Hex(Encoding.ASCII.GetBytes("B1.2")), mine)),
                R(Frame(0x57, "01" + "00000001" + "01", mine), Tag(Epc1, other) + Tag(Epc2, mine)),
                R(Frame(0x57, "00", mine), Frame(0x57, "00", mine))
            }).ToArray()))
            {
                System.Diagnostics.Process socat;
                CommonReader reader = TestEnv.SerialReader(device, "GRP", out socat, rs485Address: "5", subProtocol: "GRP");
                try
                {
                    var tags = new ConcurrentQueue<RxdTagData>();
                    reader.OnTagDataReceived += (name, tag) => tags.Enqueue(tag);
                    string err;
                    Assert.True(reader.Connect(out err), err);
                    // Over RS485 the handshake uses the configured address 5 instead of the
                    // broadcast FF used over TCP.
                    Assert.True(Sent(device, Frame(0xF9, "04", mine)));
                    Assert.Equal("B1.2", reader.ReaderInfoQuery(out err).Version);
                    Assert.True(reader.ScanEPC(1, true, out err), err);
                    Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                    Assert.True(reader.Stop(out err), err);
                    // Single also proves that exactly one tag was raised, so the address-6 report
                    // was dropped.
                    Assert.Equal(Epc2, TestEnv.Hex(tags.Single().EPC));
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
