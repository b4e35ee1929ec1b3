/*
 * Sends a two-byte frequency-band setting and turns the reply into a status. The body is the fixed
 * byte 0x01 followed by the caller's region byte, and StatusCode treats a first reply byte of 0x00
 * as success.
 */
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 频段配置
    /// </summary>
    internal class Gate_FrequencyBandConfig : BaseMessage
    {
        public Gate_FrequencyBandConfig(byte region)
            : base()
        {
            msgBody = new byte[2];
            // Byte 0 is fixed at 0x01; only the region in byte 1 varies between calls.
            msgBody[0] = 0x01;
            msgBody[1] = region;
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // Success here is 0x00, not 0x10. ConfigResult falls back to 0 on an empty
                // payload, so a decoded but empty reply also counts as Success.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x00)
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

                // Each access builds a new ReceivedInfo over the decoded payload, so the two reads
                // in StatusCode decode rxData twice.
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
