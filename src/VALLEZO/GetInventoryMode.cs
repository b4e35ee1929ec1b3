/*
 * Interprets a reply whose payload is a result byte followed by a mode byte. A result of 0 means
 * Success, and inventoryMode exposes the byte after it as an int.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetInventoryMode: BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetInventoryMode() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply means Timeout. A result byte of 0 means Success. A reply too short to
                // hold a payload is Failed.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // ReceivedMessage is rebuilt from rxData on each of these reads.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;

            }
            set { statusCode = value; }
        }

        /// <summary>
        /// 收到的数据
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] msg = Decode.getRxMessageData(rxData);
                if (msg == null)
                    return null;
                return new ReceivedInfo(msg);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            /// <summary>
            /// 设置结果
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte s = 0;
                    if (buff.Length < 1)
                        return s;
                    // The result byte; an empty payload also yields 0.
                    s = buff[0];
                    return s;
                }
            }

            public int inventoryMode
            {
                get
                {
                    int value = 0;
                    if (buff.Length > 1)
                    {
                        // Payload 0x00 0x02 gives 2. Without a second byte the value is 0, which
                        // looks the same as a reported 0.
                        value = buff[1];
                    }
                    return value;
                }
            }
        }
    }
}
