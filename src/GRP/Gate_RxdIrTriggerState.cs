/*
 * Turns an unsolicited infrared trigger notification into a map from sensor number to on/off.
 * Payload byte i becomes key i+1, for up to eight bytes, and a key is true only when its byte is
 * exactly 1.
 */
namespace ReaderAPI.Protocol.GRP
{
    using System.Collections.Generic;

    using ReaderAPI.Core;

    internal class Gate_RxdIrTriggerState : BaseMessageNotification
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
            /// 获取 Io状态    
            /// </summary>
            public Dictionary<byte, bool> IrState
            {
                get
                {
                    // An empty payload gives null rather than an empty dictionary. More than eight
                    // bytes still gives only keys 1 to 8.
                    Dictionary<byte, bool> result = null;

                    // The dictionary is created only when at least one byte arrived, so key 1 is
                    // present in every non-null result.
                    if (buff.Length >= 1)
                    {
                        result = new Dictionary<byte, bool>();

                        if (buff.Length >= 1)
                        {
                            // Any value other than 1, including 2 or 0xFF, maps to false. For
                            // example, the payload {1, 0, 2} gives {1: true, 2: false, 3: false}.
                            result.Add(1, buff[0] == 1);
                        }

                        if (buff.Length >= 2)
                        {
                            result.Add(2, buff[1] == 1);
                        }

                        if (buff.Length >= 3)
                        {
                            result.Add(3, buff[2] == 1);
                        }

                        if (buff.Length >= 4)
                        {
                            result.Add(4, buff[3] == 1);
                        }

                        if (buff.Length >= 5)
                        {
                            result.Add(5, buff[4] == 1);
                        }

                        if (buff.Length >= 6)
                        {
                            result.Add(6, buff[5] == 1);
                        }

                        if (buff.Length >= 7)
                        {
                            result.Add(7, buff[6] == 1);
                        }

                        if (buff.Length >= 8)
                        {
                            result.Add(8, buff[7] == 1);
                        }
                    }

                    return result;
                }
            }
        }
    }
}
