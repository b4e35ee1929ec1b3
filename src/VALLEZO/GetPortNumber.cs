/*
 * Asks the reader for its port count and reads the reply; this class sets no request body of its
 * own. Byte 0 of the reply is the result code, which StatusCode needs to be zero for Success, and
 * byte 1 is the port number.
 */
namespace ReaderAPI.Protocol.VALLEZO {
    class GetPortNumber:BaseMessage {
        public GetPortNumber() {
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout is returned without being stored, and every other read recomputes the
                // result, so a value given to the setter is not what this getter returns.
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
                    // An empty payload yields 0 and so counts as Success.
                    byte v = 0;
                    if (buff.Length >= 1)
                    {
                        v = buff[0];
                    }
                    return v;
                }
            }
            public int portNum
            {
                get
                {
                    // Returns 0 when the payload holds only the result byte.
                    int v = 0;
                    if (buff.Length > 1)
                    {
                        v = buff[1];
                    }
                    return v;
                }
            }
        }


    }

}
