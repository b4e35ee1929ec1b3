/*
 * Requests a standing-wave reading for one antenna at one frequency, and exposes the forward,
 * backward and CalcType bytes of the reply.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgSWRQuery:BaseMessage
    {
        /// <summary>
        /// SWR信息
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            //前向功率
            public ushort Forward
            {
                get
                {
                    // Byte 0 of the reply is not exposed. Each property reads one later byte and
                    // returns 0 when the payload is too short; for example, a 2-byte payload gives
                    // Forward and 0 for Backward and CalcType.
                    if (buff.Length > 1)
                    { return buff[1]; }
                    else
                        return 0;
                }
            }
            //反向功率
            public ushort Backward
            {
                get
                {
                    if (buff.Length > 2)
                    { return buff[2]; }
                    else
                        return 0;
                }
            }
            //天线驻波值
            public byte CalcType
            {
                get
                {
                    if (buff.Length > 3)
                    { return buff[3]; }
                    else
                        return 0;
                }
            }
        }

        public MsgSWRQuery(uint ant, byte freq)
        {
            // The body is six bytes: 1, the antenna as 4 big-endian bytes, then the frequency.
            msgBody = new byte[6];
            msgBody[0] = 1;
            msgBody[1] = (byte)(ant >> 24);
            msgBody[2] = (byte)(ant >> 16);
            msgBody[3] = (byte)(ant >> 8);
            msgBody[4] = (byte)(ant);
            msgBody[5] = freq;
        }

        public MsgSWRQuery(byte address,uint ant, byte freq)
        {
            // The layout matches the other constructor, except that byte 0 is the caller's address
            // instead of the fixed 1.
            msgBody = new byte[6];
            msgBody[0] = address;
            msgBody[1] = (byte)(ant >> 24);
            msgBody[2] = (byte)(ant >> 16);
            msgBody[3] = (byte)(ant >> 8);
            msgBody[4] = (byte)(ant);
            msgBody[5] = freq;
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }

        }
    }
}
