/*
 * Builds the command that selects the reader's frequency band and reports whether the reader
 * accepted it. The constructor writes one band code into msgBody. StatusCode returns Timeout when
 * no rxData arrived; otherwise it reads ConfigResult through ReceivedMessage and treats 0 as
 * success. MsgFrequencyBandQuery decodes the same code table.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 设置读写器频段指令类
    /// </summary>
    class MsgFrequencyBandConfig : BaseMessage
    {
        /// <summary>
        /// 构造设置读写器频段指令
        /// </summary>
        /// <param name="frequencyBand"></param>
        public MsgFrequencyBandConfig(FrequencyArea frequencyBand)
        {
            // Codes 0 to 4 are CN1, CN2, CN3, FCC and ETSI in that order, and CUSTOM jumps to 9,
            // so the codes are not contiguous.
            msgBody = new byte[1];
            switch (frequencyBand)
            {
                case FrequencyArea.CN1:
                    msgBody[0] = 0;
                    break;
                case FrequencyArea.CN2:
                    msgBody[0] = 1;
                    break;
                case FrequencyArea.CN3:
                    msgBody[0] = 2;
                    break;
                case FrequencyArea.FCC:
                    msgBody[0] = 3;
                    break;
                case FrequencyArea.ETSI:
                    msgBody[0] = 4;
                    break;
                case FrequencyArea.CUSTOM:
                    msgBody[0] = 9;
                    break;
                // An unlisted FrequencyArea is sent as 3, the FCC code.
                default:
                    msgBody[0] = 3;
                    break;
            }
        }

        /// <summary>
        /// 获取指令执行状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // ReceivedMessage is built fresh from msgBody here, so the status is recomputed on
                // every read and also stored in statusCode.
                if (ReceivedMessage.ConfigResult == 0)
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
            /// 配置结果，为0表示配置是成功的，为非0表示配置失败
            /// </summary>
            public byte ConfigResult 
            {
                get
                {
                    // With an empty buffer the result stays 0 and counts as success.
                    byte res = 0;
                    if (buff.Length >= 1)
                    {
                        res = buff[0];
                    }
                    return res;
                }
            }
        }
    }

}
