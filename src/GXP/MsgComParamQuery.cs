/*
 * Sends a query for the communication baud rate with an empty body and decodes the one-byte code
 * in the reply. ReceivedMessage wraps msgBody in a new ReceivedInfo on each read. Its BaudRate
 * property maps the first byte back through the same 0 to 4 table that MsgComParamConfig writes.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 查询通信参数指令类
    /// </summary>
    class MsgComParamQuery : BaseMessage
    {
        /// <summary>
        /// 构造查询通信参数指令
        /// </summary>
        public MsgComParamQuery()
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
            /// 波特率
            /// </summary>
            public BaudRate BaudRate
            {
                get
                {
                    // R115200 is returned when the buffer is null or empty, and also when the
                    // first byte is outside 0 to 4, because no switch case changes it then.
                    BaudRate result = BaudRate.R115200;
                    if (buff != null && buff.Length >= 1)
                    {
                        // Only the first byte is read. Example: a reply byte of 3 gives R230400,
                        // while a byte of 7 keeps R115200.
                        switch (buff[0])
                        {
                            case 0:
                                result = BaudRate.R9600;
                                break;
                            case 1:
                                result = BaudRate.R19200;
                                break;
                            case 2:
                                result = BaudRate.R115200;
                                break;
                            case 3:
                                result = BaudRate.R230400;
                                break;
                            case 4:
                                result = BaudRate.R460800;
                                break;
                        }
                    }
                    return result;
                }
            }
        }
    }
}
