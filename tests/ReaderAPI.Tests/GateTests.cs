/*
 * Checks CommonGate, which talks GRP over TCP, against a TestEnv device answering "request =>
 * reply" rules. Frame builds GRP frames, and Rule pairs a request with a reply of the same type.
 * Pass wraps a reader-protocol subframe into a 0xA1 pass-through frame addressed to one reader,
 * and that subframe is built by Dormezo, Lrp or CrpReaderTests.Frame. Device always puts the three
 * rules that Connect needs ahead of a test's own rules: link confirm 0xF3, work reader 0x53 and
 * module type 0xFA. The module type reply sets the gate's ReaderProtocol, and that decides which
 * pass-through protocol the gate uses. Sent waits until a given frame appears anywhere in what the
 * device received.
 */
using System;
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
    /// CommonGate (GRP 门禁, TCP) 对设备替代品
    /// </summary>
    public class GateTests
    {
        /// <summary>
        /// This 12-byte EPC appears in tag, EAS and buffered-data frames, and is compared as
        /// uppercase hex.
        /// </summary>
        const string Epc = "E20000112233445566778899";

        /// <summary>
        /// GRP 帧: EA, 长度(2), 地址 FF, 类型, 消息体, 校验
        /// </summary>
        internal static string Frame(byte type, string bodyHex = "")
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            // Size is the body plus six bytes: EA, two length bytes, address, type and checksum.
            byte[] f = new byte[6 + body.Length];
            // The length excludes EA and the length field itself, so an empty body gives 0003 in a
            // 6-byte frame.
            f[0] = 0xEA; f[1] = (byte)((f.Length - 3) >> 8); f[2] = (byte)(f.Length - 3);
            f[3] = 0xFF; f[4] = type;
            Array.Copy(body, 0, f, 5, body.Length);
            // The checksum is taken over every byte except the final slot it fills.
            f[f.Length - 1] = ReaderAPI.Protocol.GRP.CRCClass.GetCRC(f.Take(f.Length - 1).ToArray());
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// 请求 => 应答 (同一类型)
        /// </summary>
        static string Rule(byte type, string reqBody, string replyBody)
        {
            // A reply has the same type byte as its request; most reply bodies begin with a status
            // byte, where 00 marks success.
            return Frame(type, reqBody) + " => " + Frame(type, replyBody);
        }

        /// <summary>
        /// 透传帧 (A1): 协议(1 CRP, 2 LRP, 3 DORMEZO), 读写器地址, 00 00, 子帧
        /// </summary>
        static string Pass(int protocol, int address, string subFrame)
        {
            // The layout is one byte for protocol, one for reader address, the two fixed bytes
            // 0000 and then the whole subframe, checksum and all.
            return Frame(0xA1, protocol.ToString("X2") + address.ToString("X2") + "0000" + subFrame);
        }

        /// <summary>
        /// DORMEZO 帧: A5 5A, 总长(2), 类型, 消息体, 异或校验, 0D 0A
        /// </summary>
        static string Dormezo(byte type, string bodyHex = "")
        {
            // The same layout as DormezoReaderTests.Frame is built here, so pass-through subframes
            // match what the gate sends to a reader.
            byte[] body = TestEnv.Bytes(bodyHex);
            byte[] f = new byte[8 + body.Length];
            f[0] = 0xA5; f[1] = 0x5A; f[2] = (byte)(f.Length >> 8); f[3] = (byte)f.Length; f[4] = type;
            Array.Copy(body, 0, f, 5, body.Length);
            f[f.Length - 3] = ReaderAPI.Protocol.DORMEZO.Checksum.ComputeCRC(f, f.Length - 3);
            f[f.Length - 2] = 0x0D; f[f.Length - 1] = 0x0A;
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// LRP 帧: A0, 长度, 地址 01, 命令, 数据, 校验
        /// </summary>
        static string Lrp(byte cmd, string dataHex)
        {
            byte[] data = TestEnv.Bytes(dataHex);
            // Five fixed bytes surround the data: A0, length, address, command and checksum.
            byte[] f = new byte[5 + data.Length];
            // The length byte counts from the address through the checksum, so empty data gives
            // 03.
            f[0] = 0xA0; f[1] = (byte)(f.Length - 2); f[2] = 0x01; f[3] = cmd;
            Array.Copy(data, 0, f, 4, data.Length);
            f[f.Length - 1] = ReaderAPI.Protocol.LRP.CRCClass.GetCRC(f.Take(f.Length - 1).ToArray());
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// 工作读写器 (应答去掉结果字节): 读写器1启用, 读写器2关闭, 读写器1天线槽 0,1
        /// </summary>
        const string WorkReader = "000100" + "0001FFFF" + "FFFFFFFF";

        /// <summary>
        /// 设备替代品: 连接所需的应答 (链路确认, 工作读写器, 模块类型) 加上测试的规则
        /// </summary>
        static DeviceStandIn Device(string moduleType, params string[] rules)
        {
            // Link confirm echoes its four bytes, and the work-reader reply is status 00 followed
            // by WorkReader. The module type reply is status 00 followed by the module byte the
            // test chooses.
            string[] connect = {
                Rule(0xF3, "00000000", "00000000"),
                Rule(0x53, "", "00" + WorkReader),
                Rule(0xFA, "", "00" + moduleType),
            };
            // The connect rules come first and the test rules after them, in the order given.
            return TestEnv.Device(connect.Concat(rules).ToArray());
        }

        static CommonGate Connect(DeviceStandIn device)
        {
            // The gate is registered as a GRP reader at the local port the device listens on.
            CommonGate gate = new CommonGate(TestEnv.AddReader("GRP", "127.0.0.1:" + device.Port));
            Assert.True(gate.Connect());
            return gate;
        }

        static bool Sent(DeviceStandIn device, string frame)
        {
            // Contains instead of equality lets the frame share one received chunk with other
            // bytes.
            return TestEnv.WaitFor(() => device.Received.Any(c => TestEnv.Hex(c).Contains(frame)));
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            using (var device = Device("01"))
            {
                CommonGate gate = Connect(device);
                Assert.True(gate.IsConnected);
                // Reader1Enable, Reader2Enable and the CRP protocol come from the work-reader and
                // module-type replies ("01") answered during Connect.
                Assert.True(gate.Reader1Enable);
                Assert.False(gate.Reader2Enable);
                Assert.Equal(ProtocolVersion.CRP, gate.ReaderProtocol);
                gate.Disconnect();
                Assert.False(gate.IsConnected);
            }
        }

        [Fact]
        public void Controller()
        {
            DateTime utc = new DateTime(2024, 1, 2, 3, 4, 5);
            // Seconds since 1970 are written as 8 hex digits, followed by eight zero digits.
            // 2024-01-02 03:04:05 is 1704164645 seconds, which is 65937D25.
            string time = ((int)(utc - new DateTime(1970, 1, 1)).TotalSeconds).ToString("X8") + "00000000";
            string ip = "C0A8000A" + "FFFFFF00" + "C0A80001" + "2382";
            using (var device = Device("01",
                Rule(0xF0, "", "00"),
                Rule(0xF1, time, "00"),
                Rule(0xF2, "", "00" + time),
                Rule(0xF4, "0011223344AA", "00"),
                Rule(0xF5, "", "00" + "0011223344AA"),
                Rule(0xF6, ip, "00"),
                Rule(0xF7, "", "00" + ip),
                Rule(0xF8, "", "00"),
                Rule(0xF9, "02", "00"),
                Rule(0xFB, "00000007" + "CAFE", "00" + "00000007" + "00"),
                Rule(0xFE, "01", "00" + TestEnv.Hex(Encoding.ASCII.GetBytes("G1.2")))))
            {
                CommonGate gate = Connect(device);
                string err;
                Assert.True(gate.Gate_Ctrb_Restart(out err), err);
                Assert.True(gate.Gate_Ctrb_SetUtcTime(utc, out err), err);
                // The reply time is read back from the seconds field, so it must equal the
                // DateTime that was set.
                Assert.Equal(utc, gate.Gate_Ctrb_GetUtcTime(out err));
                Assert.True(gate.Gate_Ctrb_LinkConfirm(out err), err);
                Assert.True(gate.Gate_Ctrb_SetMac(TestEnv.Bytes("0011223344AA"), out err), err);
                Assert.Equal("0011223344AA", TestEnv.Hex(gate.Gate_Ctrb_GetMac(out err)));
                Gate_IpParameter ipParam = new Gate_IpParameter { IP = "192.168.0.10", Subnet = "255.255.255.0", Gateway = "192.168.0.1", Port = 9090 };
                Assert.True(gate.Gate_Ctrb_SetIP(ipParam, out err), err);
                // 不能解析的地址段: 抛出, 不发出半填零的地址
                Assert.Throws<FormatException>(() => gate.Gate_Ctrb_SetIP(new Gate_IpParameter { IP = "192.168.0.x", Subnet = "255.255.255.0", Gateway = "192.168.0.1", Port = 9090 }, out err));
                Gate_IpParameter ipRead = gate.Gate_Ctrb_GetIP(out err);
                Assert.Equal(new[] { "192.168.0.10", "255.255.255.0", "192.168.0.1", "9090" }, new[] { ipRead.IP, ipRead.Subnet, ipRead.Gateway, ipRead.Port.ToString() });
                Assert.True(gate.Gate_Ctrb_DefaultParam(out err), err);
                Assert.True(gate.Gate_Ctrb_SetModuleType(ProtocolVersion.LRP, out err), err);
                // SetModuleType changes ReaderProtocol locally as soon as the device accepts it.
                Assert.Equal(ProtocolVersion.LRP, gate.ReaderProtocol);
                // GetModuleType reads the device again, which still answers 01, so it reports CRP
                // while ReaderProtocol stays LRP.
                Assert.Equal(ProtocolVersion.CRP, gate.Gate_Ctrb_GetModuleType(out err));
                // The serial number 7 is sent as 00000007 ahead of the package bytes, and the
                // reply must echo that serial.
                Assert.True(gate.Gate_Ctrb_UpdataApp(new Gate_CtrbUpdataAppPackage { SerialNumber = 7, UpdataPackage = TestEnv.Bytes("CAFE") }, out err), err);
                // The reply after its status byte is read as ASCII text.
                Assert.Equal("G1.2", gate.Gate_Ctrb_VersionQuery(out err));
                gate.Disconnect();
            }
        }

        [Fact]
        public void EasWorkReaderAndIrDelay()
        {
            string mask = "FFFFFFFFFFFFFFFFFFFFFFFF";
            using (var device = Device("01",
                Rule(0x50, "0105" + Epc + mask, "00"),
                Rule(0x51, "", "00" + "0105" + Epc + mask),
                Rule(0x52, "000101" + WorkReader.Substring(6), "00"),
                Rule(0x55, "03", "00"),
                Rule(0x56, "", "0003")))
            {
                CommonGate gate = Connect(device);
                string err;
                EasParameter eas = new EasParameter { Enable = true, Time = 5, EPC = TestEnv.Bytes(Epc), Mask = TestEnv.Bytes(mask) };
                Assert.True(gate.Gate_SetEas(eas, out err), err);
                EasParameter easRead = gate.Gate_GetEas(out err);
                Assert.True(easRead.Enable);
                Assert.Equal(5, easRead.Time);
                Assert.Equal(Epc, TestEnv.Hex(easRead.EPC));
                byte[] work = gate.Gate_GetWorkReader(out err);
                Assert.Equal(WorkReader, TestEnv.Hex(work));
                work[2] = 1;
                Assert.True(gate.Gate_SetWorkReader(work, out err), err);
                Assert.True(gate.Gate_SetIrDelay(3, out err), err);
                Assert.Equal(3, gate.Gate_GetIrDelay(out err));
                gate.Disconnect();
            }
        }

        [Fact]
        public void Inventory()
        {
            string crpOk = CrpReaderTests.Frame(0x0210, "00");
            string dormezoTag = "3000" + Epc + "FF38" + "01";
            using (var device = Device("01",
                Rule(0xF9, "02", "00"),
                Rule(0xF9, "03", "00"),
                // CRP: 盘点 (天线1, 循环), 停止
                Pass(1, 1, CrpReaderTests.Frame(0x0210, "0101")) + " => " + Pass(1, 1, crpOk),
                Pass(1, 1, CrpReaderTests.Frame(0x02FF)) + " => " + Pass(1, 1, CrpReaderTests.Frame(0x02FF, "00")),
                // DORMEZO: TID 配置, 天线配置, 单次盘点 (应答带标签), 循环盘点, 停止
                Pass(3, 1, Dormezo(0x70, "0000")) + " => " + Pass(3, 1, Dormezo(0x71, "01")),
                Pass(3, 1, Dormezo(0x28, "000001")) + " => " + Pass(3, 1, Dormezo(0x29, "01")),
                Pass(3, 1, Dormezo(0x80, "03E8")) + " => " + Pass(3, 1, Dormezo(0x81, dormezoTag)),
                Pass(3, 1, Dormezo(0x82, "0000")) + " => " + Pass(3, 1, Dormezo(0x83)),
                Pass(3, 1, Dormezo(0x8C)) + " => " + Pass(3, 1, Dormezo(0x8D, "01")),
                Rule(0x58, "01000102030405", "00"),
                Rule(0x59, "02", "00" + "02000102030405")))
            {
                CommonGate gate = Connect(device);
                List<RxdTagData> tags = new List<RxdTagData>();
                gate.OnTagDataReceived += (name, tag) => tags.Add(tag);
                string err;
                // Manual inventory on must send 0x57 with body 01.
                Assert.True(gate.Gate_ManualInventory(true, out err), err);
                Assert.True(Sent(device, Frame(0x57, "01")));

                ScanTagParameter scan = new ScanTagParameter { Antenna = 1, IsLoop = true };
                // The module type 01 from connect makes this a CRP pass-through to reader 1, sent
                // as a 0x0210 frame with body 0101 for antenna 1 in loop mode.
                Assert.True(gate.Gate_Inventory(scan, 1, out err), err);
                Assert.True(gate.Gate_StopInventory(out err), err);

                // Switching to LRP sends 0xF9 with body 02; the test then waits for a 0x57 frame
                // with body 00 after the LRP run.
                Assert.True(gate.Gate_Ctrb_SetModuleType(ProtocolVersion.LRP, out err), err);
                Assert.True(gate.Gate_Inventory(scan, 1, out err), err);
                Assert.True(gate.Gate_StopInventory(out err), err);
                Assert.True(Sent(device, Frame(0x57, "00")));

                Assert.True(gate.Gate_Ctrb_SetModuleType(ProtocolVersion.DORMEZO, out err), err);
                // A single DORMEZO inventory sends the 0x70 and 0x28 configuration first, then
                // 0x80. The tag in the 0x81 reply is raised as an event before the call returns.
                Assert.True(gate.Gate_Inventory(new ScanTagParameter { Antenna = 1, IsLoop = false }, 1, out err), err);
                RxdTagData single = Assert.Single(tags);
                Assert.Equal(Epc, TestEnv.Hex(single.EPC));
                // The RSSI FF38 in the reply is -200 tenths, which is -20.0.
                Assert.Equal(-20.0, single.RSSI);
                Assert.Equal(1, single.Antenna);
                // Loop inventory on DORMEZO sends 0x82, and an empty 0x83 reply is enough for it
                // to succeed.
                Assert.True(gate.DormezoTagInventory(scan, 1, out err), err);
                Assert.True(gate.Gate_StopInventory(out err), err);

                // The fields go out in declared order as seven bytes, 01000102030405.
                Assert.True(gate.Gate_SetInventoryMode(new GateInventoryModeParameter { Address = 1, Mode = 0, Session = 1, Target = 2, Repeat = 3, Q = 4, BandRate = 5 }, out err), err);
                // The query sends only the address; the reply echoes address 2, and the test
                // expects that value in Address.
                GateInventoryModeParameter mode = gate.Gate_GetInventoryMode(2, out err);
                Assert.Equal(new byte[] { 2, 0, 1, 2, 3, 4, 5 }, new[] { mode.Address, mode.Mode, mode.Session, mode.Target, mode.Repeat, mode.Q, mode.BandRate });
                gate.Disconnect();
            }
        }

        [Fact]
        public void PeopleCountBufModeAndReaderClient()
        {
            using (var device = Device("01",
                Rule(0x5C, "01" + "0000000A" + "01" + "00000014" + "01" + "0000001E" + "01" + "01", "00"),
                Rule(0x5D, "", "00" + "0000000A" + "00000014" + "0000001E" + "01"),
                Rule(0x5E, "0101", "00"),
                Rule(0x5F, "", "00" + "01" + "012C"),
                Rule(0x61, "01" + "0A000005" + "1F90", "00"),
                Rule(0x62, "", "00" + "01" + "0A000005" + "1F90")))
            {
                CommonGate gate = Connect(device);
                string err;
                Assert.True(gate.Gate_SetPeopleCount(new Gate_PeopleCountParameter { Inter = 10, In = 20, Out = 30, DisplayMode = 1 }, out err), err);
                Gate_PeopleCountParameter count = gate.Gate_GetPeopleCount(out err);
                Assert.Equal(new[] { 10, 20, 30, 1 }, new[] { count.Inter, count.In, count.Out, count.DisplayMode });
                Assert.True(gate.Gate_SetBufMode(new Gate_BufModeInfo { IsEnable = true }, out err), err);
                Gate_BufModeInfo buf = gate.Gate_GetBufMode(out err);
                Assert.True(buf.IsEnable);
                Assert.Equal(300, buf.OffLineDataCount);
                Assert.True(gate.Gate_SetReaderClient(new Gate_ReaderClientParameter { IsEnable = true, IP = "10.0.0.5", Port = 8080 }, out err), err);
                Gate_ReaderClientParameter client = gate.Gate_GetReaderClient(out err);
                Assert.True(client.IsEnable);
                Assert.Equal("10.0.0.5:8080", client.IP + ":" + client.Port);
                gate.Disconnect();
            }
        }

        [Fact]
        public void GpioAndTriggerFrame()
        {
            string crpFrame = CrpReaderTests.Frame(0x0210, "0301" + "020006");
            using (var device = Device("01",
                Rule(0x63, "0101", "00"),
                Rule(0x64, "02", "00" + "0201"),
                Rule(0x65, "01" + "0102" + "01F4", "00"),
                Rule(0x66, "01", "00" + "01" + "0102" + "01F4"),
                Rule(0x68, "01" + crpFrame, "00"),
                Rule(0x69, "01", "00" + "01" + crpFrame),
                // CRP 读写器2 的触发帧带一个未知字段 (04)
                Rule(0x69, "02", "00" + "02" + CrpReaderTests.Frame(0x0210, "0201" + "0400")),
                // DORMEZO 读写器2: 天线与 TID 配置透传到地址 2, 触发帧存于协议号 06
                Pass(3, 2, Dormezo(0x28, "000001")) + " => " + Pass(3, 2, Dormezo(0x29, "01")),
                Pass(3, 2, Dormezo(0x70, "0001")) + " => " + Pass(3, 2, Dormezo(0x71, "01")),
                Rule(0x68, "06" + Dormezo(0x80, "03E8"), "00"),
                // LRP 读写器1: 工作读写器 (天线槽不变), TID 配置透传到地址 1
                Rule(0x52, WorkReader, "00"),
                Pass(2, 1, Lrp(0x8D, "00")) + " => " + Pass(2, 1, Lrp(0x8D, "10")),
                // LRP 读写器1 的触发帧: 天线取自工作读写器, TID 状态 (8D 开) 经透传查询
                Rule(0x69, "03", "00" + "03" + Frame(0x52, "01")),
                Pass(2, 1, Lrp(0x8E, "")) + " => " + Pass(2, 1, Lrp(0x8E, "8D"))))
            {
                CommonGate gate = Connect(device);
                string err;
                Assert.True(gate.Gate_SetGpo(1, 1, out err), err);
                // The GPI reply echoes port 02 and level 01, and both go into the dictionary.
                Assert.Equal(new Dictionary<byte, byte> { { 2, 1 } }, gate.Gate_GetGpi(2, out err));
                // Delay 500 is sent as 01F4 after port 1, start 1 and stop 2.
                Assert.True(gate.Gate_SetGpiTrigger(new Gate_GpiTriggerParameter { Port = 1, Start = 1, Stop = 2, Delay = 500 }, out err), err);
                Gate_GpiTriggerParameter trigger = gate.Gate_GetGpiTrigger(1, out err);
                Assert.Equal(new[] { 1, 1, 2, 500 }, new[] { trigger.Port, trigger.Start, trigger.Stop, (int)trigger.Delay });

                ScanTagParameter scan = new ScanTagParameter { Antenna = 3, IsLoop = true, TidParameter = new byte[] { 0, 6 } };
                Assert.True(gate.Gate_SetTriggerFrame(new TriggerFrameParameter { Protocol = ProtocolVersion.CRP, Address = 1, ScanParam = scan }, out err), err);
                TriggerFrameParameter frame = gate.Gate_GetTriggerFrame(1, out err);
                Assert.Equal(ProtocolVersion.CRP, frame.Protocol);
                Assert.Equal(1, frame.Address);
                Assert.Equal(3u, frame.ScanParam.Antenna);
                Assert.True(frame.ScanParam.IsLoop);
                Assert.Equal(new byte[] { 0, 6 }, frame.ScanParam.TidParameter);
                // The stored trigger frame is returned unchanged as bytes, apart from the port
                // prefix.
                Assert.Equal(crpFrame, TestEnv.Hex(gate.Gate_GetTriggerFrameBuff(1, out err)));
                // 未知字段结束解析, 不会卡住
                TriggerFrameParameter unknown = null;
                // The query runs on a background thread with a 5-second Join, so a parse that
                // never ends fails the test instead of blocking the run.
                var query = new System.Threading.Thread(() => unknown = gate.Gate_GetTriggerFrame(2, out err)) { IsBackground = true };
                query.Start();
                Assert.True(query.Join(5000));
                Assert.Equal(2, unknown.Address);
                // The parsed values from before the unknown field are kept: address 2 and antenna
                // 2.
                Assert.Equal(2u, unknown.ScanParam.Antenna);

                ScanTagParameter tid = new ScanTagParameter { Antenna = 1, IsLoop = false, TidParameter = new byte[] { 0, 6 } };
                // For DORMEZO at address 2, the gate first configures reader 2 through
                // pass-through, then stores its 0x80 frame under protocol byte 06.
                Assert.True(gate.Gate_SetTriggerFrame(new TriggerFrameParameter { Protocol = ProtocolVersion.DORMEZO, Address = 2, ScanParam = tid }, out err), err);
                // The same parameter object is changed after the DORMEZO call, so the LRP call
                // sends antenna 3.
                tid.Antenna = 3;
                // For LRP, the gate writes back the unchanged work-reader bytes and sends the 0x8D
                // TID setting to reader 1 by pass-through.
                Assert.True(gate.Gate_SetTriggerFrame(new TriggerFrameParameter { Protocol = ProtocolVersion.LRP, Address = 1, ScanParam = tid }, out err), err);
                Assert.True(Sent(device, Pass(2, 1, Lrp(0x8D, "00"))));
                // This stored frame is only a GRP 0x52 frame, so the gate has to ask reader 1 with
                // 0x8E to rebuild the TID setting. The test expects antenna 3 and TID {0, 6}.
                TriggerFrameParameter lrp = gate.Gate_GetTriggerFrame(3, out err);
                Assert.Equal(new object[] { ProtocolVersion.LRP, (byte)1, 3u }, new object[] { lrp.Protocol, lrp.Address, lrp.ScanParam.Antenna });
                Assert.Equal(new byte[] { 0, 6 }, lrp.ScanParam.TidParameter);
                gate.Disconnect();
            }
        }

        [Fact]
        public void PowerListsOfBothReaders()
        {
            using (var device = Device("01",
                Rule(0x41, "01", "01" + "1E1E1E1E"),
                Rule(0x41, "02", "02" + "1414"),
                Rule(0x40, "01" + "02" + "1E19", "00"),
                Rule(0x40, "02" + "01" + "14", "00")))
            {
                CommonGate gate = Connect(device);
                string err;
                var powers = gate.Gate_GetPowerList(out err);
                Assert.Equal(new byte[] { 30, 30, 30, 30 }, powers[1].Values);
                Assert.Equal(new byte[] { 20, 20 }, powers[2].Values);
                Assert.Equal(new byte[] { 1, 2 }, powers[2].Keys);
                var set = new Dictionary<byte, Dictionary<byte, byte>> {
                    { 1, new Dictionary<byte, byte> { { 1, 30 }, { 2, 25 } } },
                    { 2, new Dictionary<byte, byte> { { 1, 20 } } } };
                // Each reader gets its own 0x40 frame: reader number, entry count, then one power
                // byte per entry. Reader 1 becomes 01 02 1E19, since 0x19 is 25.
                Assert.True(gate.Gate_SetPowerList(set, out err), err);
                Assert.True(Sent(device, Frame(0x40, "02" + "01" + "14")));
                gate.Disconnect();
            }
        }

        [Fact]
        public void EventsFromFramesTheGateSends()
        {
            using (var device = Device("01"))
            {
                CommonGate gate = Connect(device);
                List<RxdTagData> tags = new List<RxdTagData>();
                List<Dictionary<byte, bool>> irs = new List<Dictionary<byte, bool>>();
                List<Gate_InOutStateParameter> inOuts = new List<Gate_InOutStateParameter>();
                List<Gate_GpiTriggerStateParameter> gpis = new List<Gate_GpiTriggerStateParameter>();
                List<Gate_RxdBuffData> bufs = new List<Gate_RxdBuffData>();
                List<Gate_TriggerRxdDataStateParameter> triggers = new List<Gate_TriggerRxdDataStateParameter>();
                gate.OnTagDataReceived += (n, t) => tags.Add(t);
                gate.OnRxdIrTriggerState += (n, s) => irs.Add(s);
                gate.OnRxdInOutState += (n, s) => inOuts.Add(s);
                gate.OnRxdGpiTriggerState += (n, s) => gpis.Add(s);
                gate.OnGateBuffTagDataReceived += (n, d) => bufs.Add(d);
                gate.OnTriggerRxdDataState += (n, s) => triggers.Add(s);

                // All these frames arrive in one send, so the gate must split them itself; the
                // four tag frames use four different paths.
                string frames =
                    Frame(0xA3, "000C" + Epc + "3000" + "02" + "FF9C" + "00")
                    + Pass(1, 1, CrpReaderTests.Frame(0x1200, "000C" + Epc + "300003" + "0152"))
                    + Pass(2, 1, Lrp(0x89, "01" + "3000" + Epc + "50"))
                    + Pass(3, 1, Dormezo(0x83, "3000" + Epc + "FF38" + "04"))
                    + Frame(0x5A, "0100")
                    + Frame(0x5B, "00000005" + "00000003" + "00000001" + "01")
                    + Frame(0x67, "02" + "04" + "01" + "00000000" + "00000000")
                    + Frame(0x60, "0001" + "00000000" + "01" + "02" + "000C" + Epc + "3000" + "01" + "FF9C" + "0003" + "0002" + "E280")
                    + Frame(0x6A, "0200")
                    // 链路确认最后: 它的回应说明之前的帧都已上报
                    + Frame(0xF3, "12345678");
                device.Send(TestEnv.Bytes(frames));
                // The gate answers the link confirm by echoing it, which the test uses as the sign
                // that processing is complete.
                Assert.True(Sent(device, Frame(0xF3, "12345678")));

                // Tags are expected in arrival order, and their antennas must be read through each
                // protocol's own layout.
                Assert.Equal(new byte[] { 2, 3, 2, 4 }, tags.Select(t => t.Antenna));
                Assert.All(tags, t => Assert.Equal(Epc, TestEnv.Hex(t.EPC)));
                // RSSI FF9C is -100 tenths, which is -10.0, for the A3 frame; the DORMEZO FF38
                // gives -20.0.
                Assert.Equal(new[] { -10.0, -50.0, -20.0 }, new[] { tags[0].RSSI, tags[2].RSSI, tags[3].RSSI });
                Assert.Equal(new Dictionary<byte, bool> { { 1, true }, { 2, false } }, Assert.Single(irs));
                Gate_InOutStateParameter inOut = Assert.Single(inOuts);
                Assert.Equal(new[] { 5, 3, 1, 1 }, new[] { inOut.Inter, inOut.In, inOut.Out, inOut.State });
                Gate_GpiTriggerStateParameter gpi = Assert.Single(gpis);
                Assert.Equal(new byte[] { 2, 4, 1 }, new[] { gpi.Port, gpi.Trigger, gpi.Level });
                // A zero time field becomes the Unix epoch.
                Assert.Equal(new DateTime(1970, 1, 1), gpi.Time);
                Gate_RxdBuffData buf = Assert.Single(bufs);
                Assert.Equal(Epc, TestEnv.Hex(buf.EPC));
                Assert.Equal(new ushort[] { 1, 1, 2, 1 }, new[] { buf.TagNUM, buf.Chanel, buf.InOutState, buf.Antenna });
                Assert.Equal("E280", TestEnv.Hex(buf.TID));
                Assert.Equal(-10.0, buf.RSSI);
                // After a buffered-tag frame, the gate must send 0x60 with body 000001 back to the
                // device.
                Assert.True(Sent(device, Frame(0x60, "000001")));
                Gate_TriggerRxdDataStateParameter trigger = Assert.Single(triggers);
                Assert.Equal(2, trigger.Channel);
                Assert.True(trigger.IsStart);
                gate.Disconnect();
            }
        }

        /// <summary>
        /// 门禁不应答: false 与超时文字 (此处为 DORMEZO 单次盘点); 失败状态: 其错误文字
        /// </summary>
        [Fact]
        public void SilentGateAndFailureStatus()
        {
            // Module type 03 makes the gate use DORMEZO pass-through. The single inventory's
            // configuration is answered, but the 0x80 frame that follows gets no answer.
            using (var device = Device("03",
                Pass(3, 1, Dormezo(0x70, "0000")) + " => " + Pass(3, 1, Dormezo(0x71, "01")),
                Pass(3, 1, Dormezo(0x28, "000001")) + " => " + Pass(3, 1, Dormezo(0x29, "01")),
                Rule(0x55, "03", "1F")))
            {
                CommonGate gate = Connect(device);
                int tags = 0;
                gate.OnTagDataReceived += (n, t) => tags++;
                string err;
                Assert.False(gate.Gate_Inventory(new ScanTagParameter { Antenna = 1, IsLoop = false }, 1, out err));
                Assert.Equal("The gate did not answer in time.", err);
                Assert.Equal(0, tags);
                Assert.False(gate.Gate_SetIrDelay(3, out err));
                // A reply status of 1F becomes the error text "GRP" followed by that byte in hex.
                Assert.Equal("GRP1F", err);
                gate.Disconnect();
            }
        }
    }
}
