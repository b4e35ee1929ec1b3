/*
 * Builds the command that sets the RF working frequencies, either as automatic selection or as an
 * explicit list of frequency bytes. The constructor lays out the body from a FrequencyParameter.
 * StatusCode then reports Timeout without rxData, and otherwise Success when
 * ReceivedMessage.ConfigResult is 0.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 设置射频器件工作频率指令类
    /// </summary>
    class MsgFrequencyConfig : BaseMessage
    {
        /// <summary>
        /// 构造设置射频器件工作频率指令
        /// </summary>
        public MsgFrequencyConfig(FrequencyParameter freqParam)
        {
            // Automatic mode sends the single byte 1 and carries no list, even if FrequencyList is
            // set.
            if (freqParam.IsAutoSet)
            {
                msgBody = new Byte[] { 1 };
            }
            else
            {
                // In manual mode byte 0 is 0. Only when a list is given do a tag byte 1, a
                // two-byte big-endian count and the list itself follow, which is why 3 is added.
                // Example: a 5-entry list gives 1 + 5 + 3 = 9 bytes, 00 01 00 05 followed by the
                // five entries.
                int len = 1;
                if (freqParam.FrequencyList != null)
                    len += freqParam.FrequencyList.Length + 3;

                // With FrequencyList null, len stays 1 and the body is the single byte 0.
                Byte[] msg = new Byte[len];
                msg[0] = 0;

                if (freqParam.FrequencyList != null)
                {
                    int i = 1;
                    msg[i] = 1;
                    i++;
                    msg[i] = Convert.ToByte((freqParam.FrequencyList.Length >> 8) & 0xFF);
                    i++;
                    msg[i] = Convert.ToByte(freqParam.FrequencyList.Length & 0xFF);
                    i++;
                    Array.Copy(freqParam.FrequencyList, 0, msg, i, freqParam.FrequencyList.Length);
                }

                msgBody = msg;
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
                // A reply is judged only by its first byte: 0 means Success and anything else
                // means Failed.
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
                    // An empty buffer gives 0, which StatusCode reads as success.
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
