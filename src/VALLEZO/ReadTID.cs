using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.VALLEZO {
    /// <summary>
    /// Starts a TID read; success means only that a reply arrived.
    /// 标签上报与 GeneralRead 同格式, 由 Reader 作为 GeneralRead 交给 OnTagDataReceived.
    /// </summary>
    class ReadTID : GeneralRead {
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

    }
}
