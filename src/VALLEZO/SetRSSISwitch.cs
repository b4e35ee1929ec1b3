/*
 * Sends a one-byte RSSI switch value and reads the reply's first payload byte as the result.
 * StatusCode gives Timeout without reply data, Success when that byte is zero, and Failed
 * otherwise.
 */
namespace ReaderAPI.Protocol.VALLEZO {
    class SetRSSISwitch : BaseMessage {
        public SetRSSISwitch() {
        }
        public SetRSSISwitch(byte enable) {
            // The body holds the enable byte as given; no range check is made on it.
            msgBody = new byte[] {
                enable
            };
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                // ReceivedMessage is read twice here, parsing rxData into a fresh object each
                // time.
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
                // Null when the reply has no payload; StatusCode then gives Failed.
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
                    // A zero-length payload yields 0 and so counts as Success.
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
