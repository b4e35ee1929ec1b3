/*
 * Reset request with no body of its own. StatusCode reports Timeout without rxData, and otherwise
 * Success or Failed from the first byte that ReceivedInfo sees.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgReaderReset : BaseMessage
    {
        public MsgReaderReset()
            : base()
        {
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                // The getter overwrites statusCode each time a reply is present, so a value set
                // through the setter lasts only until then. Timeout is returned but not stored.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage.Result)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                this.statusCode = value;
            }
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
                    // An empty buffer gives false.
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
