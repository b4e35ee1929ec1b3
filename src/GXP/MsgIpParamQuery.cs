/*
 * Queries the reader's IP parameters with an empty body. The whole reply body is handed to
 * IpParameter.setData for decoding, the counterpart of the getData call used by MsgIpParamConfig.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    class MsgIpParamQuery : BaseMessage
    {
        /// <summary>
        /// 构造IP参数查询指令
        /// </summary>
        public MsgIpParamQuery()
        {
        }

        /// <summary>
        /// 对返回信息进行解析
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        /// <summary>
        /// 返回信息解析类 
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// Ip参数
            /// </summary>
            public IpParameter IpParam
            {
                get
                {
                    // A new IpParameter is built and filled on every read of this property.
                    IpParameter result = new IpParameter();
                    result.setData(buff);
                    return result;
                }
            }
        }
    }
}
