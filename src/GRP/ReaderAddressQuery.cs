/*
 * Queries the reader's address. The constructor sets no body, and the address is read from byte 1
 * of the reply payload.
 */
namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 阅读器地址查询
    /// </summary>
    internal class ReaderAddressQuery : BaseMessage
    {
        public ReaderAddressQuery()
            : base()
        {
        }
        #region 属性
        /// <summary>
        /// 获取返回的消息
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Returns null when the decoder yields nothing for rxData, so callers need a null
                // check before reading Address.
                var buff = Protocol.GRP.Decode.getRxMessageData(rxData);
                if (buff == null)
                {
                    return null;
                }

                return new ReceivedInfo(buff);
            }
        }
        #endregion

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 获取 阅读器地址    
            /// </summary>
            public byte Address
            {
                get
                {
                    byte result = 0;
                    // Byte 0 is skipped, and a payload under two bytes gives 0.
                    if (buff != null && buff.Length >= 2)
                    {
                        result = buff[1];
                    }

                    return result;
                }
            }
        }
    }
}
