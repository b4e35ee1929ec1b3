/*
 * Builds the command that sets the communication baud rate and reads back the reader's one-byte
 * result. The constructor turns a BaudRate into a code byte held in msgBody. StatusCode then
 * checks rxData for a reply and, if there is one, asks ReceivedMessage for ConfigResult;
 * ReceivedMessage wraps msgBody in a fresh ReceivedInfo on each read. A zero result counts as
 * success and any other value as failure.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 配置通信参数指令类
    /// </summary>
    class MsgComParamConfig : BaseMessage
    {
        /// <summary>
        /// 构造配置通信参数指令
        /// </summary>
        /// <param name="baudRate"></param>
        public MsgComParamConfig(BaudRate baudRate)
        {
            // The body is a single code byte. Codes 0 to 4 follow the enum order from R9600 to
            // R460800, the same table that MsgComParamQuery and MsgRS485ParamConfig use.
            msgBody = new byte[1];
            switch (baudRate)
            {
                case BaudRate.R9600:
                    msgBody[0] = 0;
                    break;
                case BaudRate.R19200:
                    msgBody[0] = 1;
                    break;
                case BaudRate.R115200:
                    msgBody[0] = 2;
                    break;
                case BaudRate.R230400:
                    msgBody[0] = 3;
                    break;
                case BaudRate.R460800:
                    msgBody[0] = 4;
                    break;
                // Any other BaudRate value falls back to code 2, the same byte as R115200.
                default:
                    msgBody[0] = 2;
                    break;
            }
        }

        /// <summary>
        /// 获取指令执行状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                // When there is no reply data the command counts as timed out, and ConfigResult is
                // not read.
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
                    // An empty buffer leaves the result at 0, which StatusCode reports as Success.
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
