/*
 * Builds an antenna configuration request whose body is a save flag followed by a 16-bit antenna
 * value. StatusCode reports the outcome by reading Result from a fresh ReceivedInfo wrapped around
 * msgBody.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgAntennaConfig : BaseMessage
    {
        public MsgAntennaConfig(ushort antenna,bool isSave)
            : base()
        { 
            msgBody = new byte[3];
            msgBody[0] = (byte)(isSave ? 1 : 0);
            // The antenna value is sent high byte first, so 0x0103 becomes 0x01, 0x03.
            msgBody[1] = (byte)(antenna >> 8);
            msgBody[2] = (byte)(antenna & 0XFF);
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                // A null rxData counts as no reply and returns before any body is parsed.
                // Otherwise the status is recomputed and stored on every read.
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
                    // An empty buffer reads as false instead of throwing.
                    if (buff.Length < 1) return res;
                    res = buff[0] == 1;
                    return res;
                }
            }
        }
    }
}
