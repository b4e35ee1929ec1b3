/*
 * Writes a list of per-antenna power values to the reader. The body is an address byte (0x01
 * unless given), a count byte, then the powers. Any stored reply counts as Success, and the reply
 * payload is handed back unparsed as Power.
 */
using System;


namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 功率序列配置
    /// </summary>
    internal class Gate_PowerListConfig : BaseMessage
    {
        public Gate_PowerListConfig(byte[] powerlist):base()
        {
            // The body is two header bytes plus one per power; a null powerlist throws at this
            // Length read.
            msgBody = new byte[2 + powerlist.Length];
            msgBody[0] = 0x01;
            // For example, {30, 30, 25} gives the body 0x01, 3, 30, 30, 25.
            msgBody[1] = (byte)powerlist.Length;
            Array.Copy(powerlist, 0, msgBody, 2, powerlist.Length);
        }

        /// <summary>
        /// 指定读写器地址(门禁的读写器1或2), 取代首字节 0x01
        /// </summary>
        public Gate_PowerListConfig(byte address, byte[] powerlist) : this(powerlist)
        {
            // Runs after the chained constructor has built the whole body, so only byte 0 changes.
            msgBody[0] = address;
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                statusCode = MsgStatusCode.Success;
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
            /// 返回的数据
            /// </summary>
            public byte[] Power
            {
                get
                {
                    // Returns the whole decoded payload without interpreting any of it.
                    return buff;
                }
            }
        }
    }
}
