/*
 * Sends one block of an application update. The body is the block's 4-byte serial number, high
 * byte first, followed by the block data. The reply body carries a result byte, the echoed serial
 * number and a per-block outcome. Each is read by a ReceivedInfo property that falls back to a
 * default when the body is too short.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbUpdataApp:BaseMessage
    {
        public Gate_CtrbUpdataApp(Gate_CtrbUpdataAppPackage package)
        {
            int length=4;

            // A null package gives a 4-byte body holding only the serial number.
            if (package.UpdataPackage != null) length += package.UpdataPackage.Length;

            msgBody = new byte[length];
            // E.g. serial 7 gives 00 00 00 07 ahead of the block data.
            msgBody[0] = (byte)((package.SerialNumber >> 24) & 0xFF);
            msgBody[1] = (byte)((package.SerialNumber >> 16) & 0xFF);
            msgBody[2] = (byte)((package.SerialNumber >> 8) & 0xFF);
            msgBody[3] = (byte)(package.SerialNumber & 0xFF);

            if (package.UpdataPackage != null) Array.Copy(package.UpdataPackage, 0, msgBody, 4, package.UpdataPackage.Length);
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);

                if (buff == null) return null;

                return new ReceivedInfo(buff);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 读写器配置结果，0x00成功，0xXX失败
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length < 1)
                    {
                    }
                    else
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }

            /// <summary>
            /// 2	应用程序分块升级包序列号	
            /// </summary>
            public uint SerialNumber
            {
                get
                {
                    uint result = 0;
                    // Reads bytes 1 to 4, high byte first; e.g. a body 00 00 00 00 07 00 gives 7,
                    // and IsSucceeded reads true from its byte 5.
                    if (buff.Length >= 5)
                    {
                        result = (uint)((buff[1] << 24) + (buff[2] << 16) + (buff[3] << 8) + buff[4]);
                    }

                    return result;
                }
            }

            /// <summary>
            /// 3	应用程序分块升级结果	0成功,非0失败	0x00 -- 0xff
            /// </summary>
            public bool IsSucceeded
            {
                get
                {
                    bool result = false;
                    // A body shorter than 6 bytes reads as failed.
                    if (buff.Length >= 6)
                    {
                        result = buff[5] == 0x00;
                    }

                    return result;
                }
            }
        }
    }
}
