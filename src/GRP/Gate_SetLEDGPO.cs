/*
 * Switches one GPO output on or off. The body is the given address, the GPO number, then 1 for
 * open or 0 for closed, while the message's own address field is fixed at 0x01. The reply's first
 * byte is exposed as ConfigResult, and this class does not override StatusCode.
 */
namespace ReaderAPI.Protocol.GRP
{
    using ReaderAPI.Core;

    /// <summary>
    /// 设置LED接口
    /// </summary>
    internal class Gate_SetLEDGPO : BaseMessage
    {
        public Gate_SetLEDGPO(byte addr, byte gpo, bool isOpen):base()
        {
            // The inherited address field is always 0x01 here, separate from the addr byte placed
            // in the body.
            address = 0x01;
            msgBody = new byte[3];
            msgBody[0] = addr;
            msgBody[1] = gpo;
            msgBody[2] = isOpen == true ? (byte)1 : (byte)0;
        }

        #region 属性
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
                        // Returns 0 on an empty payload.
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
