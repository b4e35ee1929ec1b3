/*
 * Builds the command that sets the RS485 address and baud rate, and reads back a one-byte result.
 * The constructor lays out a three-byte body from an RS485Parameter. StatusCode returns Timeout
 * without rxData, and otherwise Success when ReceivedMessage.ConfigResult is 0. MsgRS485ParamQuery
 * reads these settings back.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 配置RS485参数指令类
    /// </summary>
    class MsgRS485ParamConfig : BaseMessage
    {
        /// <summary>
        /// 构造配置RS485参数指令
        /// </summary>
        /// <param name="param"></param>
        public MsgRS485ParamConfig(RS485Parameter param)
        {
            // The body is the address byte, a constant 1, and then the baud-rate code. Example:
            // address 5 at R19200 gives 05 01 01.
            msgBody = new byte[3];
            msgBody[0] = param.Address;
            msgBody[1] = 1;

            // The baud-rate codes 0 to 4 run from R9600 to R460800, the table that
            // MsgComParamConfig also uses.
            switch (param.BaudRate)
            {
                case BaudRate.R9600:
                    msgBody[2] = 0;
                    break;
                case BaudRate.R19200:
                    msgBody[2] = 1;
                    break;
                case BaudRate.R115200:
                    msgBody[2] = 2;
                    break;
                case BaudRate.R230400:
                    msgBody[2] = 3;
                    break;
                case BaudRate.R460800:
                    msgBody[2] = 4;
                    break;
                // Unlisted rates are sent as 2, the R115200 code.
                default:
                    msgBody[2] = 2;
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
                    // An empty buffer yields 0, which is read as Success.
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
