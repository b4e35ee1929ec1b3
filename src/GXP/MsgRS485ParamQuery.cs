/*
 * Queries the RS485 settings and decodes the reply into an RS485Parameter. ReceivedMessage wraps
 * msgBody. RS485Param reads the address from byte 0 and a baud-rate code from byte 1, using the 0
 * to 4 table shared with the communication-parameter messages.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 查询RS485参数指令类
    /// </summary>
    class MsgRS485ParamQuery : BaseMessage
    {
        /// <summary>
        /// 构造查询RS485参数指令
        /// </summary>
        public MsgRS485ParamQuery()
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

            public RS485Parameter RS485Param
            {
                get
                {
                    // Returns null rather than a default object when the buffer is null or shorter
                    // than 2 bytes, so callers must check the result before use.
                    RS485Parameter result = null;
                    if (buff != null && buff.Length >= 2)
                    {
                        result = new RS485Parameter();
                        result.Address = buff[0];
                        // Example: 05 03 gives address 5 at R230400. A code outside 0 to 4 matches
                        // no case and leaves BaudRate at the value a new RS485Parameter holds.
                        switch (buff[1])
                        {
                            case 0:
                                result.BaudRate = BaudRate.R9600;
                                break;
                            case 1:
                                result.BaudRate = BaudRate.R19200;
                                break;
                            case 2:
                                result.BaudRate = BaudRate.R115200;
                                break;
                            case 3:
                                result.BaudRate = BaudRate.R230400;
                                break;
                            case 4:
                                result.BaudRate = BaudRate.R460800;
                                break;
                        }
                    }
                    return result;
                }
            }
        }
    }
}
