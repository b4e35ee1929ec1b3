/*
 * Interprets the reply to a request with no body. The first payload byte is exposed as
 * ConfigResult, and status handling is left to BaseMessage.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    /// <summary>
    /// 终止单次标签读写 
    /// </summary>
    class StopRead:BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StopRead() { }

        /// <summary>
        /// 收到的数据
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // The payload is copied out of rxData anew on each read.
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

            public byte ConfigResult
            {
                get
                {
                    // An empty payload also yields 0.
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
