using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO {
    /// <summary>
    /// Starts an EPC read; any reply at all counts as Success because the payload carries no result
    /// byte here.
    /// </summary>
    class ReadEPC : BaseMessage {
        public ReadEPC() {
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                // Receiving a reply is the only test of success.
                statusCode = MsgStatusCode.Success;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // The wrapper adds no fields, so only the raw payload from the base class is
                // available.
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                ReceivedInfo mRxd = new ReceivedInfo(buff);  
                return mRxd;
            }
        }

   

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
           

        }


    }

}
