/*
 * Sends the smart-cabinet GPO port table as a 41-byte body: one time byte followed by exactly 40
 * port bytes. The reply's first payload byte is exposed as ConfigResult, and this class does not
 * override StatusCode.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 智能柜安全巡检GPO端口设置    
    /// </summary>
    internal class Gate_InventoryPortConfig : BaseMessage
    {
        public Gate_InventoryPortConfig(byte time, byte[] ports)
            : base()
        {
            // A null array or any other length is rejected with ArgumentException before msgBody
            // is allocated, so the body is never partly filled.
            if (ports == null || ports.Length != 40)
                throw new ArgumentException("Invalid argument");

            msgBody = new byte[1 + 40];
            msgBody[0] = time;
            // The ports land at body offsets 1 to 40 in the caller's order.
            Array.Copy(ports, 0, msgBody, 1, 40);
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
            /// 获取 天线配置结果    
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
