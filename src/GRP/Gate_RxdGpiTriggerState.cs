/*
 * Parses an unsolicited GPI trigger notification into a Gate_GpiTriggerStateParameter. The payload
 * must be exactly 11 bytes: port, trigger and level in bytes 0 to 2, then an eight-byte time
 * converted by Util.GetUTC.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// GPI触发状态    
    /// </summary>
    internal class Gate_RxdGpiTriggerState : BaseMessageNotification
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
            public ReceivedInfo(byte[] buff) : base(buff)
            {
            }

            /// <summary>
            /// 获取 GPI状态
            /// </summary>
            public Gate_GpiTriggerStateParameter GpiState
            {
                get
                {
                    Gate_GpiTriggerStateParameter result = null;
                    // Any other length, shorter or longer, yields null rather than a partly filled
                    // parameter.
                    if (buff.Length == 11)
                    {
                        result = new Gate_GpiTriggerStateParameter();
                        result.Port = buff[0];
                        result.Trigger = buff[1];
                        result.Level = buff[2];
                        var time = new byte[8];
                        // The time is bytes 3 to 10, copied out so that Util.GetUTC receives
                        // exactly eight bytes.
                        Array.Copy(buff, 3, time, 0, 8);
                        result.Time = Util.GetUTC(time);
                    }

                    return result;
                }
            }
        }
    }
}
