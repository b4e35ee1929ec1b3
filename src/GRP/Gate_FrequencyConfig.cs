/*
 * Builds frequency-plan requests in three layouts and reads the reply's first byte as the outcome.
 * The three layouts are a region with start and end indexes, a custom plan given as start
 * frequency, step and count, and a hop list with an auto flag. Each produces a differently sized
 * msgBody that begins with 0x01. StatusCode then reports success when the reply's first payload
 * byte is 0x00.
 */
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 频率配置
    /// </summary>
    internal class Gate_FrequencyConfig : BaseMessage
    {
        /// <summary>
        /// 自定义频谱起始索引和终止索引
        /// </summary>
        /// <param name="region"></param>
        /// <param name="startFreq"></param>
        /// <param name="endFreq"></param>
        public Gate_FrequencyConfig(byte region, byte startFreq, byte endFreq)
            : base()
        {
            // The body is six bytes: 0x01, the region, two bytes left at 0, then the start and end
            // indexes in bytes 4 and 5.
            msgBody = new byte[6];
            msgBody[0] = 0x01;
            msgBody[1] = region;

            msgBody[4] = startFreq;
            msgBody[5] = endFreq;
        }

        /// <summary>
        /// 自定义频谱起始频点及步进和个数，起始频点格式为：高字节在前，低字节在后，步进频点格式为：1byte
        /// </summary>
        /// <param name="startFreq"></param>
        /// <param name="FreqSpace"></param>
        /// <param name="FreqQuantity"></param>
        public Gate_FrequencyConfig(int startFreq, byte FreqSpace, int FreqQuantity)
            : base()
        {
            // The body is nine bytes: 0x01, the 0x04 custom-plan code, two zero bytes, step,
            // count, then the start frequency in three big-endian bytes.
            msgBody = new byte[9];
            msgBody[0] = 0x01;
            msgBody[1] = 0x04;//Custom_Freq

            msgBody[4] = FreqSpace;//Freq_Space
            // Only the low 8 bits of FreqQuantity survive the cast, so values above 255 wrap.
            msgBody[5] = (byte)FreqQuantity;//Freq_Quantity
            // Only the low 24 bits of startFreq are written; for example, 920125 is 0x0E0A3D and
            // goes out as 0x0E, 0x0A, 0x3D.
            msgBody[6] = (byte)((startFreq >> 16) & 0xff);
            msgBody[7] = (byte)((startFreq >> 8) & 0xff);
            msgBody[8] = (byte)(startFreq & 0xff);
        }
        /// <summary>
        /// 跳频配置
        /// </summary>
        /// <param name="region"></param>
        /// <param name="isAuto"></param>
        /// <param name="FreqList"></param>
        public Gate_FrequencyConfig(byte region, bool isAuto, byte[] FreqList)
            : base()
        {
            // The body is five header bytes plus one per list entry; a null FreqList throws
            // NullReferenceException at this Length read.
            msgBody = new byte[5 + FreqList.Length];
            msgBody[0] = 0x01;
            msgBody[1] = region;
            msgBody[2] = (byte)(isAuto ? 1 : 0);
            // Byte 3 is always 0 in the hop-list layout.
            msgBody[3] = 0x00;
            msgBody[4] = (byte)FreqList.Length; //跳频指令代码,跳频频段内用户可用频率的个数。

            // Entries are copied in order from body offset 5. For example, the list {3, 7} gives
            // bytes 5 and 6 = 3, 7, with byte 4 = 2.
            for (int i = 0; i < FreqList.Length; i++)
            {
                msgBody[5 + i] = FreqList[i];
            }
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x00)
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
            /// 获取 配置结果    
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
