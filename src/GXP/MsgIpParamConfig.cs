/*
 * Builds the command that sets the reader's IP parameters and reports whether the reader accepted
 * them. The body is whatever IpParameter.getData returns, and MsgIpParamQuery decodes a reply
 * through IpParameter.setData. StatusCode gives Timeout when rxData is null, otherwise Success for
 * a zero ConfigResult and Failed for any other value.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 设置IP参数指令类
    /// </summary>
    class MsgIpParamConfig : BaseMessage
    {
        /// <param name="ipParam"></param>
        public MsgIpParamConfig(IpParameter ipParam)
        {
            // The encoding lives in IpParameter, so this class adds no bytes of its own.
            msgBody = ipParam.getData();
        }

        /// <summary>
        /// 获取指令执行状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                if (ReceivedMessage.ConfigResult == 0)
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
            /// 配置结果，为0表示配置是成功的，为非0表示配置失败
            /// </summary>
            public byte ConfigResult 
            {
                get
                {
                    // Only the first byte is read. An empty buffer gives 0, which counts as
                    // success.
                    byte res = 0;
                    if (buff.Length >= 1)
                    {
                        res = buff[0];
                    }
                    return res;
                }
            }
        }
    }
}
