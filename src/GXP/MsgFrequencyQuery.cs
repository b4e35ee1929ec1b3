/*
 * Queries the RF working frequencies and rebuilds a FrequencyParameter from the reply held in
 * msgBody. Each read of ReceivedMessage makes a fresh ReceivedInfo.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 查询射频器件工作频率指令类
    /// </summary>
    class MsgFrequencyQuery : BaseMessage
    {
        /// <summary>
        /// 构造查询射频器件工作频率指令
        /// </summary>
        public MsgFrequencyQuery()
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
            /// 工作频率参数
            /// </summary>
            public FrequencyParameter FrequencyParam
            {
                get
                {
                    FrequencyParameter result = new FrequencyParameter();
                    if (buff.Length >= 1)
                    {
                        // A byte 0 equal to 1 means automatic selection; any other value,
                        // including 0, means manual.
                        result.IsAutoSet = buff[0] == 1;
                    }
                    // Any body longer than one byte is read as a two-byte big-endian count at
                    // bytes 1 and 2, followed by the list from byte 3. Example: 00 00 02 1A 1B
                    // gives manual mode with the list 1A 1B.
                    if (buff.Length > 1)
                    {
                        int len = (buff[1] << 8) + buff[2];
                        result.FrequencyList = new byte[len];
                        Array.Copy(buff, 3, result.FrequencyList, 0, result.FrequencyList.Length);
                    }
                    return result;
                }
            }
        }
    }

}
