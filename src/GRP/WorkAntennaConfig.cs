/*
 * Selects the working antenna with a one-byte body: 0 from the parameterless constructor, or the
 * given antenna number. StatusCode reports Timeout when no reply is stored and otherwise judges
 * the first reply byte, exposed as ConfigResult.
 */
namespace ReaderAPI.Protocol.GRP
{
    internal class WorkAntennaConfig : BaseMessage
    {
        public WorkAntennaConfig():base()
        {
            // A new byte array is zero-filled, so this constructor selects antenna 0.
            msgBody = new byte[1];
        }

        public WorkAntennaConfig(byte antenna):base()
        {
            msgBody = new byte[] { antenna };
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // 0x10 is the only success code for this command; any other value, and a reply
                // with no payload, counts as failed.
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
                // A null from the decoder makes ReceivedMessage null, which StatusCode treats as
                // Failed even though a frame was received.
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
            /// 获取 天线配置结果    
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        // An empty payload gives 0, which is not the success code.
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
