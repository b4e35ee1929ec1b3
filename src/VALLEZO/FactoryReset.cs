/*
 * Interprets the reply to a request that has no body. The payload after the message ID is wrapped
 * in ReceivedInfo, and its first byte decides the status.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class FactoryReset : BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FactoryReset() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply means Timeout. A reply too short to hold a payload (null ReceivedMessage)
                // is Failed.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // ReceivedMessage builds a fresh ReceivedInfo on every read, so the reply is
                // decoded twice here. Any nonzero first byte is Failed.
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
                // rxData is the whole frame; getRxMessageData keeps only the bytes between the ID
                // and the CRC.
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
            /// First payload byte. An empty payload also reads as 0.
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte s = 0;
                    if (buff.Length < 1)
                        return s;
                    s = buff[0];
                    return s;
                }
            }
        }
    }
}
