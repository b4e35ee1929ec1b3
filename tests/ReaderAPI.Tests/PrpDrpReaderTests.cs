/*
 * Drives CommonReader over TCP against a scripted in-process device (DeviceStandIn) for the "PRP"
 * and "DRP" protocols. PrpFrame and DrpFrame build exact hex frames. Each device rule pairs the
 * request the SDK must send with the reply the device returns. A test therefore passes only when
 * the SDK's bytes match and it decodes the reply into the expected RxdTagData or result. Every PRP
 * rule list starts with RfReset, because Connect sends that request first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReaderAPI;
using ReaderAPI.EntityClass;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP 以 PRP (高频) 与 DRP 协议对设备替代品
    /// </summary>
    public class PrpDrpReaderTests
    {
        /// <summary>
        /// PRP 帧: 7E 55, 长度, 目的, 源, 类型, 控制, (应答多一字节), 消息ID(2, 低字节在前), 消息体, CRC(2, 低字节在前).
        /// CRC 自长度字节起, 不含 CRC 本身.
        /// </summary>
        static string PrpFrame(string headHex, byte id, string bodyHex)
        {
            byte[] head = TestEnv.Bytes(headHex);
            byte[] body = TestEnv.Bytes(bodyHex);
            // The length byte is left as 0 and filled in once the frame size is known. The two CRC
            // bytes at the end are reserved the same way.
            List<byte> f = new List<byte> { 0x7E, 0x55, 0x00 };
            f.AddRange(head);
            // The message ID is written low byte first with a zero high byte, so this helper only
            // covers IDs up to 0xFF.
            f.Add(id); f.Add(0x00);
            f.AddRange(body);
            f.Add(0); f.Add(0);
            byte[] a = f.ToArray();
            // The length counts everything after the length byte, CRC included. For
            // PrpRequest(0xF0, "0200") the frame is 13 bytes (7E 55, length, 4 head, 2 ID, 2 body,
            // 2 CRC), so the byte is 10.
            a[2] = (byte)(a.Length - 3);
            // The CRC runs from offset 2 over Length - 4 bytes, that is from the length byte to
            // the end of the body, leaving out 7E 55 and the two CRC slots. In the 13-byte example
            // that is 9 bytes, indexes 2 to 10.
            int crc = ReaderAPI.Protocol.PRP.CheckSum.calCrc(a, 2, a.Length - 4);
            // The CRC is stored low byte first, the same order as the message ID.
            a[a.Length - 2] = (byte)crc; a[a.Length - 1] = (byte)(crc >> 8);
            return TestEnv.Hex(a);
        }

        /// <summary>SDK 发出的请求 (类型 01 = 来自上位机)</summary>
        static string PrpRequest(byte id, string bodyHex) { return PrpFrame("00000100", id, bodyHex); }

        /// <summary>读写器的应答: 消息ID在偏移 8, 消息体自偏移 10</summary>
        static string PrpReply(byte id, string bodyHex) { return PrpFrame("0000020000", id, bodyHex); }

        /// <summary>射频复位 (RFControll 0x02) 与成功应答</summary>
        static readonly string RfReset = PrpRequest(0xF0, "0200") + " => " + PrpReply(0xF0, "00");

        /// <summary>DRP 帧: AA, 长度 (类型 + 消息体), 类型, 消息体; 无校验</summary>
        static string DrpFrame(byte type, string bodyHex)
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            // The length byte counts the type byte plus the body, so DrpFrame(0x91, "0004") gives
            // AA 03 91 0004; no checksum follows.
            return TestEnv.Hex(new byte[] { 0xAA, (byte)(body.Length + 1), type }) + bodyHex;
        }

        /// <summary>
        /// Connect must succeed with only the RF reset rule present, and the first chunk the device
        /// received must be exactly that reset request.
        /// </summary>
        [Fact]
        public void Prp_ConnectResetsRf()
        {
            using (var device = TestEnv.Device(RfReset))
            {
                CommonReader reader = TestEnv.Reader(device, "PRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.Equal(PrpRequest(0xF0, "0200"), TestEnv.Hex(device.Received[0]));
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// Two inventory replies with two tags each must raise four OnTagDataReceived events in
        /// order. The list is locked on both sides because the handler and the assertions may run
        /// on different threads.
        /// </summary>
        [Fact]
        public void Prp_TagInventoryRaisesEachTag()
        {
            // 标志, 协议, UII 长 4, UII, 标签数 2, EPC 2x8, 用户数据长 2x1, TID 2x16, 天线 2x1
            string payload = "0000" + "04" + "00000000" + "02"
                + "E004000000000001" + "E004000000000002" + "0000"
                + string.Concat(Enumerable.Repeat("11", 16)) + string.Concat(Enumerable.Repeat("22", 16))
                + "0102";
            // UII 长 5: 每个标签的 TID 块为 4 x 5 = 20 字节
            string payload5 = "0000" + "05" + "0000000000" + "02"
                + "E004000000000003" + "E004000000000004" + "0000"
                + string.Concat(Enumerable.Repeat("11", 20)) + string.Concat(Enumerable.Repeat("22", 20))
                + "0102";
            // Each reply body starts with the payload length, low byte first. The first payload is
            // 2+1+4+1+16+2+32+2 = 60 bytes (3C 00). The second, with a 5-byte UII and 20-byte TID
            // blocks, is 2+1+5+1+16+2+40+2 = 69 bytes (45 00).
            string inventory = PrpReply(0x3F, "3C00" + payload) + PrpReply(0x3F, "4500" + payload5);
            using (var device = TestEnv.Device(RfReset, PrpRequest(0x3F, "00C30400010203") + " => " + inventory))
            {
                CommonReader reader = TestEnv.Reader(device, "PRP");
                List<RxdTagData> tags = new List<RxdTagData>();
                reader.OnTagDataReceived += (name, tag) => { lock (tags) tags.Add(tag); };
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.True(reader.TagInventory(new ScanTagParameter { Antenna = 1 }, out err), err);
                Assert.True(TestEnv.WaitFor(() => { lock (tags) return tags.Count >= 4; }));
                reader.Stop(out err);
                lock (tags)
                {
                    Assert.Equal("E004000000000001", TestEnv.Hex(tags[0].EPC));
                    Assert.Equal("E004000000000002", TestEnv.Hex(tags[1].EPC));
                    // The trailing "0102" holds one antenna byte per tag, so the second tag
                    // reports antenna 2.
                    Assert.Equal(2, tags[1].Antenna);
                    Assert.Equal(string.Concat(Enumerable.Repeat("22", 16)), TestEnv.Hex(tags[1].UserData));
                    // The fourth tag comes from the second reply; with its 20-byte blocks, the
                    // expectation is still 16 bytes of 0x22 as UserData.
                    Assert.Equal("E004000000000004", TestEnv.Hex(tags[3].EPC));
                    Assert.Equal(string.Concat(Enumerable.Repeat("22", 16)), TestEnv.Hex(tags[3].UserData));
                }
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// ReadTag on the TID bank must send message 0x11 with body 00, and the whole 8-byte reply
        /// body must come back unchanged as tag.TID.
        /// </summary>
        [Fact]
        public void Prp_ReadUid()
        {
            using (var device = TestEnv.Device(RfReset, PrpRequest(0x11, "00") + " => " + PrpReply(0x11, "E00401020304A5B6")))
            {
                CommonReader reader = TestEnv.Reader(device, "PRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                RxdTagData tag = reader.ReadTag(new ReadTagParameter { MemoryBank = MemoryBank.TIDMemory }, out err);
                Assert.NotNull(tag);
                Assert.Equal("E00401020304A5B6", TestEnv.Hex(tag.TID));
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// WriteTag must send exactly this body: 9 head bytes + 8 UID + 16 data + 1 trailing zero =
        /// 34 bytes. Otherwise no rule answers and the write cannot report success.
        /// </summary>
        [Fact]
        public void Prp_WriteUserData()
        {
            string uid = "E00401020304A5B6";
            string data = "00112233445566778899AABBCCDDEEFF";
            // 消息体 34 字节: 9 字节固定头, UID, 数据, 末尾补 0
            string body = "200000040001020301" + uid + data + "00";
            using (var device = TestEnv.Device(RfReset, PrpRequest(0x41, body) + " => " + PrpReply(0x41, "0100" + "00")))
            {
                CommonReader reader = TestEnv.Reader(device, "PRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                // The UID is passed as SelectTagParameter and appears in the request right after
                // the 9-byte head.
                Assert.True(reader.WriteTag(new WriteTagParameter { MemoryBank = MemoryBank.UserMemory, Antenna = 1,
                    SelectTagParameter = TestEnv.Bytes(uid), WriteData = TestEnv.Bytes(data) }, out err), err);
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// The only rule is the read request, so DRP Connect is expected to succeed with no device
        /// reply. ReadTag with default parameters must send AA 03 91 00 04, and the reply body
        /// after its first byte becomes UserData.
        /// </summary>
        [Fact]
        public void Drp_ConnectAndReadTag()
        {
            string userData = "00112233445566778899AABBCCDDEEFF";
            // The reply body is 1 + 16 = 17 bytes, so its length byte is 0x12 (17 plus the type
            // byte).
            using (var device = TestEnv.Device(DrpFrame(0x91, "0004") + " => " + DrpFrame(0x91, "00" + userData)))
            {
                CommonReader reader = TestEnv.Reader(device, "DRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                RxdTagData tag = reader.ReadTag(new ReadTagParameter(), out err);
                Assert.NotNull(tag);
                Assert.Equal(userData, TestEnv.Hex(tag.UserData));
                reader.Disconnect(out err);
            }
        }

        /// <summary>
        /// The device pushes an unsolicited type-01 frame, and the 8 bytes after its first body
        /// byte must arrive as the event's TID.
        /// </summary>
        [Fact]
        public void Drp_TagReportRaisesTagData()
        {
            using (var device = TestEnv.Device())
            {
                CommonReader reader = TestEnv.Reader(device, "DRP");
                RxdTagData got = null;
                reader.OnTagDataReceived += (name, tag) => got = tag;
                string err;
                Assert.True(reader.Connect(out err), err);
                // The frame is re-sent every 200 ms for up to the outer 3 s. This way, a frame
                // that reaches the reader before it is processing input does not fail the test.
                Assert.True(TestEnv.WaitFor(() => { device.Send(TestEnv.Bytes(DrpFrame(0x01, "00" + "E0040A0B0C0D0E0F"))); return TestEnv.WaitFor(() => got != null, 200); }));
                Assert.Equal("E0040A0B0C0D0E0F", TestEnv.Hex(got.TID));
                // Stop 断开连接, 断开后返回 true
                Assert.True(reader.Stop(out err), err);
            }
        }

        /// <summary>
        /// Under DRP, TagInventory must return false and put exactly the text checked below into
        /// err.
        /// </summary>
        [Fact]
        public void Drp_UnsupportedCallGivesText()
        {
            using (var device = TestEnv.Device())
            {
                CommonReader reader = TestEnv.Reader(device, "DRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                Assert.False(reader.TagInventory(new ScanTagParameter(), out err));
                Assert.Equal("不支持的指令", err);
                reader.Disconnect(out err);
            }
        }
    }
}
