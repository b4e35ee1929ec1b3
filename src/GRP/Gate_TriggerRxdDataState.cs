/*
 * Parses an unsolicited trigger notification into a Gate_TriggerRxdDataStateParameter holding a
 * channel and a start flag. Only a payload of exactly two bytes is parsed; any other length gives
 * null.
 */
namespace ReaderAPI.Protocol.GRP
{
    using ReaderAPI.Core;
    using ReaderAPI.EntityClass;

    internal class Gate_TriggerRxdDataState : BaseMessageNotification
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
            /// 获取 询空状态    
            /// </summary>
            public Gate_TriggerRxdDataStateParameter TriggerState
            {
                get
                {
                    Gate_TriggerRxdDataStateParameter result = null;
                    if (buff.Length == 2)
                    {
                        result = new Gate_TriggerRxdDataStateParameter();
                        result.Channel = buff[0];
                        // IsStart is true when byte 1 is 0 and false for any other value. For
                        // example, {2, 0} means channel 2 started and {2, 1} means it did not.
                        result.IsStart = buff[1] == 0;
                    }

                    return result;
                }
            }
        }
    }
}
