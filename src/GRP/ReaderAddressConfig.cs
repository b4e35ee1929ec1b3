/*
 * Sets the reader's address by sending the new address as a one-byte body. StatusCode reports
 * Timeout when there is no reply and Success when the reply's first payload byte is 0x10. Every
 * other case, including an empty payload, is Failed.
 */
namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 阅读器地址配置
    /// </summary>
    internal class ReaderAddressConfig : BaseMessage
    {
        public ReaderAddressConfig(byte address)
            : base()
        {
            msgBody = new byte[] { address };
        }

        #region 属性

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // ConfigResult falls back to 0 on an empty payload, so that case is Failed, as is
                // any nonzero code other than 0x10.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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
        /// 获取返回的消息
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // The reply is decoded again on each access. A null from the decoder makes
                // StatusCode report Failed rather than Timeout, since rxData itself was not null.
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
            /// 获取 配置结果    
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
