/*
 * RF parameter query with a two-byte zero body. Its ReceivedInfo offers Result from byte 0 and
 * RFParam from byte 2.
 */
using ReaderAPI;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgRfParamQuery : BaseMessage
    {
        public MsgRfParamQuery()
            : base()
        {
            // The two body bytes are left at 0.
            msgBody = new byte[2];
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public bool Result
            {
                get
                {
                    bool res = false;
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }

            public byte RFParam
            {
                get
                {
                    byte res = 0;
                    // A null buffer, or one under three bytes, gives 0, which cannot be told apart
                    // from a real parameter value of 0.
                    if (buff != null && buff.Length >= 3)
                    {
                        res = buff[2];
                    }
                    return res;
                }
            }
        }
    }
}
