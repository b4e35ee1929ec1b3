/*
 * Builds a carrier-wave request for one antenna and one frequency, and reads a one-byte result
 * from the reply.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgCarrierWave:BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            //结果
            public ushort Result
            {
                get { return buff[0]; }
            }
        }

        public MsgCarrierWave(uint ant, byte freq)
        {
            // The body is six bytes: a count of 1, the antenna as a 32-bit big-endian value, then
            // the frequency byte. For ant 2, bytes 1 to 4 are 0, 0, 0, 2.
            msgBody = new byte[6];
            msgBody[0] = 1;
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
