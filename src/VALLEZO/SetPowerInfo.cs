/*
 * Sends a port number and a power value as a two-byte request and reads the first byte of the
 * reply payload as the result, with zero meaning Success.
 */
namespace ReaderAPI.Protocol.VALLEZO {
    internal class SetPowerInfo : BaseMessage {
        public SetPowerInfo() {
        }
        public SetPowerInfo(byte portnum,byte power) {
            // Port comes first, then power; this is the byte order of the body.
            msgBody = new byte[] {
                portnum,
                power
            };
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // The getter recomputes from rxData on every read, so a value given to the setter
                // is replaced as soon as the status is read.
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
                // Null when no payload could be extracted; StatusCode then gives Failed.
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
                    // An empty payload reads as 0, the same as a success code.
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
