/*
 * Encodes a time as seconds and microseconds since the Unix epoch, each as 4 bytes high byte
 * first, and reads back a one-byte configuration result.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    internal class Gate_CtrbUtcTimeConfig : BaseMessage
    {
        public Gate_CtrbUtcTimeConfig(DateTime utc)
        {
            msgBody = new byte[8];

            // The epoch has unspecified DateTimeKind and Subtract ignores Kind, so utc is measured
            // as given, without any conversion.
            DateTime epoch = new DateTime(1970, 1, 1);
            TimeSpan ts = utc.Subtract(epoch);
            double totalMs = ts.TotalMilliseconds;

            int sec = (int)(totalMs / 1000);
            // Only whole milliseconds survive, scaled to microseconds; e.g. 1.250 s after the
            // epoch gives sec 1 and usec 250000, sent as 00 00 00 01 00 03 D0 90.
            int usec = (int)(totalMs % 1000) * 1000;

            msgBody[0] = (byte)((sec >> 24) & 0xFF);
            msgBody[1] = (byte)((sec >> 16) & 0xFF);
            msgBody[2] = (byte)((sec >> 8) & 0xFF);
            msgBody[3] = (byte)(sec & 0xFF);

            msgBody[4] = (byte)((usec >> 24) & 0xFF);
            msgBody[5] = (byte)((usec >> 16) & 0xFF);
            msgBody[6] = (byte)((usec >> 8) & 0xFF);

            msgBody[7] = (byte)(usec & 0xFF);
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
        }
    }
}
