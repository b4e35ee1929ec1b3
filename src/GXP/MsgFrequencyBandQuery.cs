/*
 * Queries the reader's frequency band and turns the first reply byte back into a FrequencyArea.
 * ReceivedMessage creates a ReceivedInfo over msgBody on each read. FrequencyBand decodes it with
 * the table that MsgFrequencyBandConfig writes, in which codes 0 to 4 are CN1 through ETSI and 9
 * is CUSTOM.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 查询读写器频段指令类
    /// </summary>
    class MsgFrequencyBandQuery : BaseMessage
    {
        /// <summary>
        /// 构造查询读写器频段指令
        /// </summary>
        public MsgFrequencyBandQuery()
        {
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
            /// 读写器频段
            /// </summary>
            public FrequencyArea FrequencyBand
            {
                get
                {
                    // FCC is the fallback for an empty buffer and for any code other than 0 to 4
                    // and 9. For example, a byte of 5 yields FCC rather than an error.
                    FrequencyArea result = FrequencyArea.FCC;
                    if (buff.Length >= 1)
                    {
                        // Only the first byte is decoded; any further bytes in the reply are
                        // ignored.
                        switch (buff[0])
                        {
                            case 0:
                                result = FrequencyArea.CN1;
                                break;
                            case 1:
                                result = FrequencyArea.CN2;
                                break;
                            case 2:
                                result = FrequencyArea.CN3;
                                break;
                            case 3:
                                result = FrequencyArea.FCC;
                                break;
                            case 4:
                                result = FrequencyArea.ETSI;
                                break;
                            case 9:
                                result = FrequencyArea.CUSTOM;
                                break;
                        }
                    }
                    return result;
                }
            }
        }
    }

}
