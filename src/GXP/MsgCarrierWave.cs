/*
 * Builds a 5-byte request: an antenna value as 4 big-endian bytes, then a one-byte frequency
 * setting. The first reply byte is exposed as Result.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgCarrierWave : BaseMessage
    {
        public MsgCarrierWave(uint ant,byte freq)
        {
            msgBody = new byte[5];
            msgBody[0] = (byte)(ant >> 24);
            msgBody[1] = (byte)(ant >> 16);
            msgBody[2] = (byte)(ant >> 8);
            msgBody[3] = (byte)ant;
            msgBody[4] = freq;
        }
        
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null)
                    return null;

                return new ReceivedInfo(this.msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {

            }

            public ushort Result
            {
                get
                {
                    // Widens byte 0 to ushort, so Result ranges from 0 to 255. There is no length
                    // check, so an empty buffer throws IndexOutOfRangeException.
                    return buff[0];
                }               
            }       
        }
    }
}
