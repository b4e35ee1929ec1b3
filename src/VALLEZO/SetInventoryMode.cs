/*
 * Sends a one-byte inventory mode and judges the reply by its first payload byte. It gives Timeout
 * without reply data, Success when that byte is zero, and Failed otherwise.
 */
namespace ReaderAPI.Protocol.VALLEZO {
    class SetInventoryMode : BaseMessage {
        public SetInventoryMode() {
        }
        public SetInventoryMode(byte mode) {
            // The body is exactly the mode byte; the parameterless constructor sets no body.
            msgBody = new byte[] {
                mode
            };
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // The getter recomputes on every read and ignores any value given to the setter.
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
                    // An empty payload reads as 0 and so as Success, like a zero result byte.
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
