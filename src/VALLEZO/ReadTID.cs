using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.VALLEZO {
    /// <summary>
    /// Starts a TID read; success means only that a reply arrived.
    /// </summary>
    class ReadTID : BaseMessage {
        public ReadTID() {
        }
        public override MsgStatusCode StatusCode {
            get {
                if (rxData == null) return MsgStatusCode.Timeout;
                // The payload content is not checked.
                statusCode = MsgStatusCode.Success;
                return statusCode;
            }
            set {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage {
            get {
                // Null when the reply holds no payload.
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                ReceivedInfo mRxd = new ReceivedInfo(buff);
                return mRxd;
            }
        }



        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }
           

        }


    }
}
