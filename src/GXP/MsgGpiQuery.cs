/*
 * Queries the general-purpose inputs and decodes the reply as a list of port and level pairs.
 * ReceivedMessage wraps msgBody, and GpiParams walks that body two bytes at a time.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 查询通用输入参数指令类
    /// </summary>
    class MsgGpiQuery : BaseMessage
    {
        /// <summary>
        /// 构造通用输入参数查询指令
        /// </summary>
        public MsgGpiQuery()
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
            /// Each pair is a port number starting at 1 followed by a level byte. An empty buffer
            /// gives an empty list.
            /// </summary>
            public List<GpioParameter> GpiParams
            {
                get
                {
                    List<GpioParameter> result = new List<GpioParameter>();
                    for (int i = 0; i < buff.Length; i++)
                    {
                        GpioParameter param = new GpioParameter();
                        // The port byte is shifted down by one to fit GpioPort, so the bytes 01 01
                        // 03 00 give Port1 High and Port3 Low. The index also advances once inside
                        // the loop body, so each pass consumes two bytes.
                        param.Port = (GpioParameter.GpioPort)(buff[i] - 1);
                        i++;
                        param.Level = (GpioParameter.GpioLevel)buff[i];
                        result.Add(param);
                    }
                    return result;
                }
            }
        }
    }

}
