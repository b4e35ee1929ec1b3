/*
 * Sends a query with no body and reads two reply bytes as forward and backward values.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgSWRQuery : BaseMessage
    {           
        public MsgSWRQuery()
        {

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

            public ushort Forward
            {
                get
                {
                    // Both getters read fixed offsets widened to ushort (0 to 255) and do no
                    // length check. A reply shorter than two bytes throws IndexOutOfRangeException
                    // when read.
                    return buff[0];
                }
            }

            public ushort Backward
            {
                get
                {
                    return buff[1];
                }
            }                       
        }
    }
}
