/*
 * Parses an unsolicited vehicle in/out notification into a Gate_InOutStateParameter. Three 32-bit
 * values are decoded with Util.BytesToInt32 from offsets 0, 4 and 8, and byte 12 is the state.
 * Payloads under 13 bytes give null.
 */
namespace ReaderAPI.Protocol.GRP
{
    using ReaderAPI.Core;
    using ReaderAPI.EntityClass;

    internal class Gate_RxdInOutResult : BaseMessageNotification
    {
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
            /// 获取 天线进出车辆状态    
            /// </summary>
            public Gate_InOutStateParameter State
            {
                get
                {
                    Gate_InOutStateParameter result = null;
                    // Bytes past offset 12 are ignored, so longer payloads still parse.
                    if (buff.Length >= 13)
                    {
                        result = new Gate_InOutStateParameter();
                        // Offsets 0, 4 and 8 each take four bytes, in whatever byte order
                        // Util.BytesToInt32 uses.
                        result.Inter = Util.BytesToInt32(buff, 0);
                        result.In = Util.BytesToInt32(buff, 4);
                        result.Out = Util.BytesToInt32(buff, 8);
                        result.State = buff[12];
                    }

                    return result;
                }
            }
        }
    }
}
