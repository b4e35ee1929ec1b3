using System;
using System.Linq;
using System.Text;
using ReaderAPI;
using ReaderAPI.EntityClass;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// CommonReader 经 TCP 以 CRP 协议对设备替代品
    /// </summary>
    public class CrpReaderTests
    {
        /// <summary>
        /// CRP 帧: AA, 类型(2), 长度(2), 消息体, CRC(2)
        /// </summary>
        internal static string Frame(ushort type, string bodyHex = "")
        {
            byte[] body = TestEnv.Bytes(bodyHex);
            byte[] f = new byte[7 + body.Length];
            f[0] = 0xAA; f[1] = (byte)(type >> 8); f[2] = (byte)type;
            f[3] = (byte)(body.Length >> 8); f[4] = (byte)body.Length;
            Array.Copy(body, 0, f, 5, body.Length);
            byte[] crc = ReaderAPI.Protocol.CRP.Checksum.ComputeCRC(f.Skip(1).Take(f.Length - 3).ToArray(), f.Length - 3);
            f[f.Length - 2] = crc[0]; f[f.Length - 1] = crc[1];
            return TestEnv.Hex(f);
        }

        internal static string InfoReply()
        {
            return Frame(0x0100, "01020034" + "0004" + TestEnv.Hex(Encoding.ASCII.GetBytes("R100")) + "00000010");
        }

        [Fact]
        public void ConnectAndReaderInfo()
        {
            using (var device = TestEnv.Device(Frame(0x0100) + " => " + InfoReply()))
            {
                CommonReader reader = TestEnv.Reader(device, "CRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                ReaderInfo info = reader.ReaderInfoQuery(out err);
                Assert.Equal("R100", info.Name);
                Assert.Equal("1020.0.3.4", info.Version);
                reader.Disconnect(out err);
            }
        }
            [Fact]
        public void Rs232_ConnectAndReaderInfo()
        {
            using (var device = TestEnv.Device(Frame(0x0100) + " => " + InfoReply()))
            {
                System.Diagnostics.Process socat;
                CommonReader reader = TestEnv.SerialReader(device, "CRP", out socat);
                try
                {
                    string err;
                    Assert.True(reader.Connect(out err), err);
                    Assert.Equal("R100", reader.ReaderInfoQuery(out err).Name);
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
