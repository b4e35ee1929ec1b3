/*
 * Reads back the smart-cabinet GPO port table with an empty request body. The reply holds the
 * per-port open time in byte 1 and 40 port bytes from byte 2, the same time-then-ports order that
 * Gate_InventoryPortConfig sends. Byte 0 of the reply is not read.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 查询智能柜安全巡检GPO端口    
    /// </summary>
    internal class Gate_InventoryPortQuery : BaseMessage
    {
        public Gate_InventoryPortQuery():base()
        {
            msgBody = new byte[0];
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
            /// 获取 智能柜安全巡检中，每个GPO口开启的时间    
            /// </summary>
            public byte InventoryTime
            {
                get
                {
                    byte result = 0;
                    // Returns 0 when the payload has fewer than two bytes.
                    if (buff != null && buff.Length >= 2)
                    {
                        result = buff[1];
                    }

                    return result;
                }
            }

            /// <summary>
            /// 获取 智能柜安全巡检ports    
            /// </summary>
            public byte[] InventoryPorts
            {
                get
                {
                    // A reply shorter than 42 bytes yields 40 zero bytes rather than null, so this
                    // property alone cannot tell a short reply from an all-zero table.
                    byte[] result = new byte[40];
                    if (buff != null && buff.Length >= 42)
                    {
                         Array.Copy(buff, 2, result, 0, 40);
                    }

                    return result;
                }
            }
        }
    }

}
