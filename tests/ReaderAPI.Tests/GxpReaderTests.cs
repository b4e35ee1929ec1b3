/*
 * Drives CommonReader over the GXP protocol against a scripted test device and checks both the
 * results it returns and the exact frames it sends. Frame and Tag build the hex for frames and
 * tag-report bodies. Each device rule pairs one request frame with the reply frames written after
 * " => ". Tag reports reach the test on another thread through OnTagDataReceived, so the tests
 * collect them under a lock and poll with TestEnv.WaitFor. The last test repeats several exchanges
 * over an RS485 serial link, where every frame carries a one-byte address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ReaderAPI;
using ReaderAPI.EntityClass;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP (及 RS485 串口) 以 GXP 协议对设备替代品
    /// </summary>
    public class GxpReaderTests
    {
        /// <summary>
        /// GXP 帧: 5A, 00 01, 类型(2, RS485 时高字节或 0x20), [地址], 长度(2), 消息体, CRC(2)
        /// </summary>
        internal static string Frame(ushort type, string bodyHex = "", int address = -1)
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            // a is 1 only when an RS485 address is given, and it shifts every later offset
            // (length, body and CRC positions) by one byte.
            int a = address >= 0 ? 1 : 0;
            // The 9 fixed bytes are header 1, 00 01 2, type 2, length 2 and CRC 2. For example, a
            // 4-byte body with address 5 gives 9 + 1 + 4 = 14 bytes.
            byte[] f = new byte[9 + a + body.Length];
            f[0] = 0x5A; f[1] = 0x00; f[2] = 0x01;
            // The 0x20 bit on the type's high byte marks an addressed frame, so type 0x0202 sent
            // to address 5 starts 5A 00 01 22 02 05.
            f[3] = (byte)((type >> 8) | (a == 1 ? 0x20 : 0x00)); f[4] = (byte)type;
            if (a == 1) f[5] = (byte)address;
            // The length is big-endian and counts only the message body, not the header, address
            // or CRC.
            f[5 + a] = (byte)(body.Length >> 8); f[6 + a] = (byte)body.Length;
            Array.Copy(body, 0, f, 7 + a, body.Length);
            // The CRC covers everything between the leading 5A and the CRC itself. Skip(1) drops
            // the 5A and Take(Length - 3) stops before the last two bytes, so a 9-byte empty frame
            // hashes bytes 1 to 6.
            short crc = ReaderAPI.Protocol.GXP.Checksum.CRC_XModem(f.Skip(1).Take(f.Length - 3).ToArray());
            // The CRC is written high byte first, matching the big-endian length field.
            f[f.Length - 2] = (byte)(crc >> 8); f[f.Length - 1] = (byte)crc;
            return TestEnv.Hex(f);
        }

        /// <summary>
        /// 标签上报消息体: EPC长度(2), EPC, PC(2), 天线, 01 RSSI, 其后可选字段
        /// </summary>
        internal static string Tag(string epcHex, byte antenna, string extraHex = "")
        {
            // Example: Tag("E20011112222", 1) gives 0006 + EPC + PC 3000 + antenna 01 + RSSI
            // subfield 01 50. extraHex appends further subfields after the RSSI.
            return (epcHex.Length / 2).ToString("X4") + epcHex + "3000" + antenna.ToString("X2") + "0150" + extraHex;
        }

        internal static string InfoRule(int address = -1)
        {
            // The info reply body is the bytes 01020034, then a two-byte count 0004 with the four
            // ASCII bytes "G100", then 00000010. ConnectDisconnectAndReaderInfo expects the
            // firmware version "1020.0.3.4" from this reply. The address is passed to both frames
            // so the same rule serves the RS485 test.
            return Frame(0x0100, "", address) + " => " + Frame(0x0100, "01020034" + "0004" + TestEnv.Hex(Encoding.ASCII.GetBytes("G100")) + "00000010", address);
        }

        /// <summary>
        /// Returns a reader on which Connect has already succeeded. A failed connect ends the test
        /// with the reader's own error text as the assertion message.
        /// </summary>
        private static CommonReader Connected(ReaderDevice.DeviceStandIn device)
        {
            CommonReader reader = TestEnv.Reader(device, "GXP");
            string err;
            Assert.True(reader.Connect(out err), err);
            return reader;
        }

        [Fact]
        public void ConnectDisconnectAndReaderInfo()
        {
            using (var device = TestEnv.Device(InfoRule()))
            {
                CommonReader reader = Connected(device);
                string err;
                // GXP 的读写器信息查询回答 "不支持", 版本由读写器信息查询 (0x0100) 的应答得到
                Assert.Null(reader.ReaderInfoQuery(out err));
                Assert.StartsWith("不支持", err);
                Assert.Equal("1020.0.3.4", reader.FirmwareVersionQuery(out err).Version);
                reader.Disconnect(out err);
                Assert.False(reader.IsConnected);
                // The same CommonReader instance must be able to connect again after Disconnect.
                Assert.True(reader.Connect(out err), err);
                reader.Disconnect(out err);
            }
            // 不应答的读写器: null 与超时文本
            using (var silent = TestEnv.Device())
            {
                string e0;
                // Connect succeeds even though this device never answers, so connecting does not
                // wait for a reply. Only the query times out, returning null with the timeout
                // text.
                Assert.Null(Connected(silent).FirmwareVersionQuery(out e0));
                Assert.Equal("The reader did not answer in time.", e0);
            }
            // The device is disposed before Connect, so its port no longer accepts the connection
            // and Connect must fail with a non-empty error.
            var gone = TestEnv.Device();
            CommonReader idle = TestEnv.Reader(gone, "GXP");
            gone.Dispose();
            string e;
            Assert.False(idle.Connect(out e));
            Assert.False(string.IsNullOrEmpty(e));
        }

        [Fact]
        public void PowerList()
        {
            // In the query reply, 011E0214 is read as antenna/power pairs (1 → 0x1E, 2 → 0x14).
            // SetPowerList must encode its dictionary the same way, as 01 19 02 1A.
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x0202) + " => " + Frame(0x0202, "011E0214"),
                Frame(0x0201, "0119021A") + " => " + Frame(0x0201, "00")))
            {
                CommonReader reader = Connected(device);
                string err;
                Dictionary<byte, byte> powers = reader.GetPowerList(out err);
                Assert.Equal(new Dictionary<byte, byte> { { 1, 0x1E }, { 2, 0x14 } }, powers);
                Assert.True(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 0x19 }, { 2, 0x1A } }, out err), err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void PowerList_RejectedAndUnanswered()
        {
            // A status byte 01 instead of 00 makes SetPowerList fail. There is no rule for the
            // 0x0202 query, so that call times out.
            using (var device = TestEnv.Device(InfoRule(), Frame(0x0201, "0121") + " => " + Frame(0x0201, "01")))
            {
                CommonReader reader = Connected(device);
                string err;
                Assert.False(reader.SetPowerList(new Dictionary<byte, byte> { { 1, 0x21 } }, out err));
                Assert.False(string.IsNullOrEmpty(err));
                // An unanswered power query yields an empty dictionary rather than null, with the
                // timeout text in err.
                Assert.Empty(reader.GetPowerList(out err));
                Assert.Equal("The reader did not answer in time.", err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanEpcRaisesEachTagOnceThenStop()
        {
            // 第二个上报不带 RSSI 子字段 (EPC长度, EPC, PC, 天线)
            string reply = Frame(0x0210, "00") + Frame(0x1200, Tag("E20011112222", 1)) + Frame(0x1200, "0006E20033334444" + "3000" + "02");
            // One request is answered by the 00 acknowledgement followed by both tag reports in
            // the same write. Per this test, the true loop flag is the 01 after the four-byte
            // antenna mask.
            using (var device = TestEnv.Device(InfoRule(), Frame(0x0210, "0000000101") + " => " + reply))
            {
                CommonReader reader = Connected(device);
                var tags = new List<RxdTagData>();
                // The handler runs on the reader's receive thread, so the list is locked against
                // the reads in the test thread.
                reader.OnTagDataReceived += (name, tag) => { lock (tags) tags.Add(tag); };
                string err;
                Assert.True(reader.ScanEPC(1, true, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                Assert.True(reader.Stop(out err), err);
                // StartsWith is used because the stop frame may arrive in the same received chunk
                // as other bytes. Waiting for it ensures no further report can follow before the
                // count check.
                Assert.True(TestEnv.WaitFor(() => device.Received.Any(c => TestEnv.Hex(c).StartsWith(Frame(0x02FF)))));
                Assert.Equal(2, tags.Count);
                Assert.Equal("E20011112222", TestEnv.Hex(tags[0].EPC));
                Assert.Equal(1, tags[0].Antenna);
                Assert.Equal("E20033334444", TestEnv.Hex(tags[1].EPC));
                Assert.Equal(2, tags[1].Antenna);
                // A report without the 01 RSSI subfield leaves RSSI at 0 instead of failing the
                // parse.
                Assert.Equal(0, tags[1].RSSI);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ScanUserDataRaisesUserDataOfEachTag()
        {
            // Each extra subfield is an id byte, a two-byte length and the data. Here 04 0004
            // 11223344 must end up in UserData.
            string reply = Frame(0x0210, "00") + Frame(0x1200, Tag("E20011112222", 1, "04000411223344")) + Frame(0x1200, Tag("E20033334444", 2, "040004AABBCCDD"));
            // The trailing 03000004 in the request carries the length argument 4 passed to
            // ScanUserData.
            using (var device = TestEnv.Device(InfoRule(), Frame(0x0210, "00000001" + "01" + "03000004") + " => " + reply))
            {
                CommonReader reader = Connected(device);
                var tags = new List<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => { lock (tags) tags.Add(tag); };
                string err;
                Assert.True(reader.ScanUserData(1, true, 4, out err), err);
                Assert.True(TestEnv.WaitFor(() => tags.Count >= 2));
                // The order must match the order in which the reports were written, since both
                // arrive in one reply.
                lock (tags) Assert.Equal(new[] { "11223344", "AABBCCDD" }, tags.Select(t => TestEnv.Hex(t.UserData)));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ReadTagReturnsTid()
        {
            // The TID comes from the subfield 03 0004 A1B2C3D4. ReadTag returns that single report
            // instead of raising an event.
            string reply = Frame(0x0210, "00") + Frame(0x1200, Tag("E20011112222", 1, "030004A1B2C3D4"));
            // ReadTag sends 00 where the looping scans send 01, followed by the TID request for
            // two words.
            using (var device = TestEnv.Device(InfoRule(), Frame(0x0210, "00000001" + "00" + "020002") + " => " + reply))
            {
                CommonReader reader = Connected(device);
                string err;
                RxdTagData tag = reader.ReadTag(new ReadTagParameter { Antenna = 1, MemoryBank = MemoryBank.TIDMemory, MemoryBankLen = 2 }, out err);
                Assert.NotNull(tag);
                Assert.Equal("E20011112222", TestEnv.Hex(tag.EPC));
                Assert.Equal("A1B2C3D4", TestEnv.Hex(tag.TID));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ReaderKeepAliveIsAnswered()
        {
            using (var device = TestEnv.Device(InfoRule()))
            {
                CommonReader reader = Connected(device);
                string keepAlive = Frame(0x1112, "0000002A");
                // The device starts this exchange itself. The reader must send back a
                // byte-for-byte copy of the keep-alive, which the equality check below requires.
                device.Send(TestEnv.Bytes(keepAlive));
                Assert.True(TestEnv.WaitFor(() => device.Received.Any(c => TestEnv.Hex(c) == keepAlive)));
                string err;
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void EpcBasebandParameter()
        {
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x020C) + " => " + Frame(0x020C, "01040201"),
                Frame(0x020B, "02050300") + " => " + Frame(0x020B, "00")))
            {
                CommonReader reader = Connected(device);
                string err;
                // The four reply bytes 01 04 02 01 map in order to baseband rate, Q, Session and
                // Flag.
                Dictionary<EpcBasebandParam, byte> p = reader.GetEpcBasebandParameter(out err);
                Assert.Equal(1, p[EpcBasebandParam.BasebandRate]);
                Assert.Equal(4, p[EpcBasebandParam.Q]);
                Assert.Equal(2, p[EpcBasebandParam.Session]);
                Assert.Equal(1, p[EpcBasebandParam.Flag]);
                Assert.True(reader.SetEpcBasebandParameter(new Dictionary<EpcBasebandParam, byte> { { EpcBasebandParam.Q, 5 }, { EpcBasebandParam.Session, 0 } }, out err), err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void GpioAndTriggers()
        {
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x010A) + " => " + Frame(0x010A, "01010200"),
                Frame(0x0109, "0201") + " => " + Frame(0x0109, "00")))
            {
                CommonReader reader = Connected(device);
                string err;
                // The reply 01010200 is read as pin/level pairs (1 → 1, 2 → 0). The GPO set below
                // uses the same pair layout, 02 01.
                Assert.Equal(new Dictionary<byte, byte> { { 1, 1 }, { 2, 0 } }, reader.GetGpiLevel(out err));
                Assert.True(reader.SetGpoLevel(new Dictionary<byte, byte> { { 2, 1 } }, out err), err);
                // GXP 读写器不做 GPI 触发配置与查询
                Assert.False(reader.GpiTriggerConfig(new Gate_GpiTriggerParameter(), out err));
                Assert.Null(reader.GpiTriggerQuery(1, out err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void Frequency()
        {
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x0204) + " => " + Frame(0x0204, "04"),
                Frame(0x0206) + " => " + Frame(0x0206, "00" + "0003" + "010203"),
                Frame(0x0203, "01") + " => " + Frame(0x0203, "00"),
                Frame(0x0203, "03") + " => " + Frame(0x0203, "00"),
                Frame(0x0205, "00" + "01" + "0002" + "0506") + " => " + Frame(0x0205, "00")))
            {
                CommonReader reader = Connected(device);
                string err;
                FrequencyParameter f = reader.GetFrequency(out err);
                Assert.Equal(FrequencyArea.ETSI, f.FrequencyBand);
                Assert.False(f.IsAutoSet);
                Assert.Equal(new byte[] { 1, 2, 3 }, f.FrequencyList);
                Assert.True(reader.SetFrequencyBand(new FrequencyParameter { FrequencyBand = FrequencyArea.CN2 }, out err), err);
                Assert.True(reader.SetFrequency(new FrequencyParameter { FrequencyBand = FrequencyArea.FCC, FrequencyList = new byte[] { 5, 6 } }, out err), err);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void UpgradeAndReset()
        {
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x0400, "00000001AABB") + " => " + Frame(0x0400, "0000000100"),
                Frame(0x0401, "00000002CCDD") + " => " + Frame(0x0401, "0000000200")))
            {
                CommonReader reader = Connected(device);
                string err;
                Assert.True(reader.FirmwareUpgrade(new Gate_CtrbUpdataAppPackage { SerialNumber = 1, UpdataPackage = new byte[] { 0xAA, 0xBB } }, out err), err);
                Assert.True(reader.BasebandUpgrade(new Gate_CtrbUpdataAppPackage { SerialNumber = 2, UpdataPackage = new byte[] { 0xCC, 0xDD } }, out err), err);
                // No rule answers the reset frame 0x010F, yet ReaderReset must still return true.
                // The test then only checks that the empty-body frame was sent.
                Assert.True(reader.ReaderReset(out err), err);
                Assert.True(TestEnv.WaitFor(() => device.Received.Any(c => TestEnv.Hex(c) == Frame(0x010F))));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void WiegandAndTagReportParameters()
        {
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x010D, "010101") + " => " + Frame(0x010D, "00"),
                Frame(0x010E) + " => " + Frame(0x010E, "010200"),
                Frame(0x0209, "01012C0205") + " => " + Frame(0x0209, "00"),
                Frame(0x020A) + " => " + Frame(0x020A, "00C803")))
            {
                CommonReader reader = Connected(device);
                string err;
                var wg = new Gate_WGParameter { isenable = Gate_WGParameter.WGEnable.enable, format = Gate_WGParameter.WGConnFormat.WG_34, transcontent = Gate_WGParameter.TransContent.TID_Tail };
                Assert.True(reader.SetWGParameter(wg, out err), err);
                wg = reader.GetWGParameter(out err);
                Assert.Equal(Gate_WGParameter.WGEnable.enable, wg.isenable);
                Assert.Equal(Gate_WGParameter.WGConnFormat.WG_66, wg.format);
                Assert.Equal(Gate_WGParameter.TransContent.EPC_Tail, wg.transcontent);
                Assert.True(reader.SetTagReportParamter(300, 5, out err), err);
                TagReportParameter tr = reader.GetTagReportParamter(out err);
                Assert.Equal(200, tr.repeatTime);
                Assert.Equal(3, tr.rssi);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void RfCarrierAndStandingWave()
        {
            using (var device = TestEnv.Device(InfoRule(),
                Frame(0x0500, "0000000105") + " => " + Frame(0x0500, "00"),
                Frame(0x0505) + " => " + Frame(0x0505, "0A02")))
            {
                CommonReader reader = Connected(device);
                string err;
                Assert.True(reader.SetRFCarrier(1, 5, out err), err);
                SWRParameter swr = reader.GetSWRParameter(1, 5, out err);
                Assert.Equal(10, swr.Forward);
                Assert.Equal(2, swr.Backward);
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void Rs485_AddressedRepliesAndTagReports()
        {
            // The tag report from address 6 comes between two frames from address 5 and must be
            // dropped. Only E200BBBB, from the reader's own address 5, may be raised.
            string scanReply = Frame(0x0210, "00", 5) + Frame(0x1200, Tag("E200AAAA", 1), 6) + Frame(0x1200, Tag("E200BBBB", 2), 5);
            using (var device = TestEnv.Device(InfoRule(5),
                Frame(0x0202, "", 5) + " => " + Frame(0x0202, "011E", 5),
                Frame(0x0210, "0000000101", 5) + " => " + scanReply))
            {
                System.Diagnostics.Process socat;
                // Address "5" must match the 5 used in every device rule, or no request would
                // match.
                CommonReader reader = TestEnv.SerialReader(device, "GXP", out socat, rs485Address: "5");
                try
                {
                    string err;
                    Assert.True(reader.Connect(out err), err);
                    Assert.Equal(new Dictionary<byte, byte> { { 1, 0x1E } }, reader.GetPowerList(out err));
                    var tags = new List<RxdTagData>();
                    reader.OnTagDataReceived += (name, tag) => { lock (tags) tags.Add(tag); };
                    Assert.True(reader.ScanEPC(1, true, out err), err);
                    Assert.True(TestEnv.WaitFor(() => tags.Count >= 1));
                    // Single proves the report from address 6 was not raised, since it was written
                    // before the accepted one.
                    Assert.Single(tags);
                    Assert.Equal("E200BBBB", TestEnv.Hex(tags[0].EPC));
                    // 读写器主动保活帧的应答带同一地址
                    string keepAlive = Frame(0x1112, "0000002A", 5);
                    device.Send(TestEnv.Bytes(keepAlive));
                    Assert.True(TestEnv.WaitFor(() => device.Received.Any(c => TestEnv.Hex(c) == keepAlive)));
                    reader.Disconnect(out err);
                }
                finally
                {
                    // The process handed back by SerialReader is killed even when an assertion
                    // throws, so it does not outlive the test.
                    socat.Kill();
                }
            }
        }
    }
}
