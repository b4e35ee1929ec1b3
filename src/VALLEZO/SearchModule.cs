/*
 * Derives from GreetMessage rather than BaseMessage, and its reply wrapper adds no fields. The
 * payload can only be reached through the base ReceivedInfo.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class SearchModule:GreetMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SearchModule()
        {

        }

        /// <summary>
        /// 收到的消息
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Null for frames under 9 bytes; otherwise a fresh payload copy.
                byte[] msg = Decode.getRxMessageData(rxData);
                if (msg == null)
                    return null;
                return new ReceivedInfo(msg);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="buff"></param>
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }
        }
    }
}
