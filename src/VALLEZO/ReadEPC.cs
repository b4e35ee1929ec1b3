using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO {
    /// <summary>
    /// Starts an EPC read; any reply at all counts as Success because the payload carries no result
    /// byte here. 标签上报与 GeneralRead 同格式, 由 Reader 作为 GeneralRead 交给 OnTagDataReceived.
    /// </summary>
    class ReadEPC : GeneralRead {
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

    }

}
