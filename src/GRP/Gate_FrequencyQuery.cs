/*
 * Asks the reader for its current frequency plan and unpacks whichever reply layout comes back.
 * The body is a single address byte, 0x01 by default. Reply byte 1 selects the layout. A value of
 * 1 means a hop list, with an auto flag in byte 3, a count in byte 5 and entries from byte 6. A
 * value of 2 means a start/end index pair in bytes 3 and 4, or, when the band in byte 2 is 4, a
 * custom plan with step, count and a three-byte start frequency. Each property checks the length
 * and layout it needs and otherwise returns a fixed default.
 */
using System.Collections.Generic;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 频率查询
    /// </summary>
    internal class Gate_FrequencyQuery : BaseMessage
    {
        public Gate_FrequencyQuery()
            : base()
        {
            msgBody = new byte[] { 0x01 };
        }
        public Gate_FrequencyQuery(byte address)
            : base()
        {
            msgBody = new byte[] { address };
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // Any stored reply counts as Success because the payload is not checked; callers
                // read the properties to see what came back.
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
            /// 获取 跳频指令代码参数值    
            /// </summary>
            public byte FrequencyType
            {
                get
                {
                    // Returns 0 when the payload has fewer than two bytes; no property here reads
                    // byte 0.
                    byte result = 0;
                    if (buff != null && buff.Length > 1)
                        result = buff[1];

                    return result;
                }
            }
            /// <summary>
            /// 获取 频段索引    
            /// </summary>
            public byte FrequencyBand
            {
                get
                {
                    // The fallback is 4, the same band value that StartFreqIndex and the
                    // custom-plan properties test against, so a too-short reply reads as band 4.
                    byte result = 4;
                    if (buff != null && buff.Length > 2)
                        result = buff[2];

                    return result;
                }
            }

            /// <summary>
            /// 当前启用跳频还是固定频点 
            /// </summary>
            public bool isAuto
            {
                get
                {
                    // Defaults to true for short replies and for any layout other than 1; only a
                    // hop-list reply (byte 1 == 1) with byte 3 equal to 0 yields false.
                    bool result = true;
                    if (buff != null && buff.Length > 3)
                    {
                        if (buff[1] == 1)
                        {
                            result = buff[3] != 0;
                        }
                    }

                    return result;
                }
            }
            /// <summary>
            /// 跳频指令代码,跳频频段内用户可用频率的个数。
            /// </summary>
            public int FreqCount
            {
                get
                {
                    int result = 0;
                    if (buff != null && buff.Length > 5)
                    {
                        if (buff[1] == 1)
                        {
                            result = buff[5];
                        }
                    }

                    return result;
                }
            }
            public List<byte> FreqList
            {
                get
                {
                    var result = new List<byte>();
                    if (buff != null && buff.Length > 6)
                    {
                        if (buff[1] == 1)
                        {
                            // Byte 5 gives the entry count, and the list is filled only if that
                            // many bytes follow offset 5. For example, count 3 needs at least 9
                            // bytes and yields buff[6], buff[7], buff[8]; otherwise the list comes
                            // back empty.
                            int length = buff[5];
                            if (buff.Length > 5 + length)
                            {
                                for (int i = 0; i < length; i++)
                                {
                                    result.Add(buff[6 + i]);
                                }
                            }
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// 获取 起始频点索引    
            /// </summary>
            public byte StartFreqIndex
            {
                get
                {
                    // 0xFF marks "not available". It is returned unless the reply has at least
                    // five bytes and is layout 2 with a band other than 4.
                    byte result = 0xFF;
                    if (buff != null && buff.Length >= 5)
                    {
                        if (buff[2] != 4)
                        {
                            if (buff[1] == 2)
                            {
                                result = buff[3];
                            }
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// 获取 终止频点索引    
            /// </summary>
            public int EndFreqIndex
            {
                get
                {
                    // Follows the same rule as StartFreqIndex; the byte 0xFF widens to the int 255
                    // when not available.
                    byte result = 0xFF;
                    if (buff != null && buff.Length >= 5)
                    {
                        if (buff[2] != 4)
                        {
                            if (buff[1] == 2)
                            {
                                result = buff[4];
                            }
                        }
                    }

                    return result;
                }
            }
            /// <summary>
            /// 获取 步进频点    
            /// </summary>
            public byte FreqSpace
            {
                get
                {
                    // In the custom plan (layout 2, band 4), bytes 3 and 4 carry step and count
                    // instead of start and end indexes, so which pair is valid depends on byte 2.
                    byte result = 0x0;
                    if (buff != null && buff.Length > 5)
                    {
                        if (buff[2] == 4)
                        {
                            if (buff[1] == 2)
                            {
                                result = buff[3];
                            }
                        }
                    }

                    return result;
                }
            }
            /// <summary>
            /// 获取 频点个数    
            /// </summary>
            public byte FreqQuantity
            {
                get
                {
                    byte result = 0x0;
                    if (buff != null && buff.Length > 6)
                    {
                        if (buff[2] == 4)
                        {
                            if (buff[1] == 2)
                            {
                                result = buff[4];
                            }
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// 获取 起始频点    
            /// </summary>
            public int StartFreq
            {
                get
                {
                    int result = 0x0;
                    if (buff != null && buff.Length >= 8)
                    {
                        if (buff[2] == 4)
                        {
                            if (buff[1] == 2)
                            {
                                // Reads three big-endian bytes from offset 5; for example, 0x0E,
                                // 0x0A, 0x3D give 920125. Returns 0 outside the custom plan or
                                // when the payload has fewer than eight bytes.
                                result = (buff[5] << 16) + (buff[6] << 8) + buff[7];
                            }
                        }
                    }

                    return result;
                }
            }
        }
    }
}
