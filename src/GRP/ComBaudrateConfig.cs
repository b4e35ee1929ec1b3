/*
 * Builds the one-byte request that switches the serial link's baud rate, and judges the reader's
 * reply. The constructor maps the chosen rate to a code byte in msgBody. After the exchange,
 * StatusCode decodes rxData through ReceivedMessage and reports success only when the reply's
 * first payload byte is 0x10.
 */
namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 串口波特率配置
    /// </summary>
    internal class ComBaudrateConfig : BaseMessage
    {
        public ComBaudrateConfig(BaudRate baudRate)
            : base()
        {
            msgBody = new byte[1];
            // Only 38400 and 115200 have codes here (0x03 and 0x04); any other BaudRate falls to
            // default and leaves the byte at its initial 0.
            switch (baudRate)
            {
                case BaudRate.R38400:
                    msgBody[0] = 0x03;
                    break;
                case BaudRate.R115200:
                    msgBody[0] = 0x04;
                    break;
                default:
                    break;
            }
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                // A null rxData means no reply frame was stored, so this reports Timeout without
                // decoding anything.
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // ReceivedMessage decodes rxData afresh on each access; an empty payload reads as
                // ConfigResult 0, which counts as Failed.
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
