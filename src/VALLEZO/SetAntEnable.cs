/*
 * Sends the given bytes as an antenna-enable request and reads the reply's first payload byte as
 * the result, which must be zero for Success.
 */
namespace ReaderAPI.Protocol.VALLEZO {
    class SetAntEnable : BaseMessage {
        public SetAntEnable() {
        }
        public SetAntEnable(byte[] ant) {
            // The array is stored by reference, so changes the caller makes to it before sending
            // show up in the body.
            msgBody = ant;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Without reply data this returns Timeout; with data but no payload,
                // ReceivedMessage is null and the result is Failed.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }

            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Reader response messages|读写器响应的报文
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 设置参数结果.0x00=成功;0x01=失败/不支持指令
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // An empty payload reads as 0, which counts as Success.
                    byte v = 0;
                    if (buff.Length >= 1)
                    {
                        v = buff[0];
                    }
                    return v;
                }
            }
        }

    }
}
