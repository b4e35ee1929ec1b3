/*
 * Defines a port and level pair for general-purpose I/O and builds the command that sets output
 * levels. MsgGpoConfig writes two bytes per GpioParameter into msgBody. StatusCode reports Timeout
 * without rxData, and otherwise Success when ReceivedMessage.ConfigResult is 0.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// GPIO
    /// </summary>
    public class GpioParameter
    {
        /// <summary>
        /// The port ordinals run from 0 to 3, but the wire code depends on the message.
        /// MsgGpoConfig and MsgGpiQuery use the ordinal plus one, while the trigger notifications
        /// use the ordinal itself.
        /// </summary>
        public enum GpioPort
        {
            Port1,
            Port2,
            Port3,
            Port4
        }

        /// <summary>
        /// Low is 0 and High is 1, and the level byte is sent and read with these same values.
        /// </summary>
        public enum GpioLevel
        {
            Low,
            High
        }

        public GpioParameter.GpioPort Port;

        public GpioParameter.GpioLevel Level;
    }

    /// <summary>
    /// 设置通用输出口参数指令
    /// </summary>
    class MsgGpoConfig : BaseMessage
    {
        /// <summary>
        /// 构造设置通用输出口参数指令
        /// </summary>
        /// <param name="gpioParam"></param>
        public MsgGpoConfig(List<GpioParameter> gpioParam)
        {
            // Each entry takes two bytes in list order: the port number starting at 1, then the
            // level. Example: Port2 High and Port4 Low give 02 01 04 00. An empty list gives an
            // empty body.
            msgBody = new byte[gpioParam.Count * 2];
            int j = 0;
            foreach (GpioParameter param in gpioParam)
            {
                msgBody[j] = (byte)(param.Port + 1);
                j++;
                msgBody[j] = (byte)(param.Level);
                j++;
            }
        }

        /// <summary>
        /// 获取指令执行状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                // With no reply the status is Timeout; a reply is judged by its first byte alone.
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
                    byte res = 0;
                    // An empty buffer yields 0, which is read as Success.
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
