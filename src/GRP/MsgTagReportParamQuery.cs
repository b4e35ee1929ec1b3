/*
 * Queries the report repeat time and rssi value. The request has no parameters, and the reply is
 * read at fixed offsets.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 查询关键事件上报值
    /// </summary>
    internal class MsgTagReportParamQuery : BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            ///  重复上报时间;
            /// </summary>
            public UInt16 repeatTime
            {
                get
                {
                    UInt16 result = 0;
                    // Both values need at least 3 payload bytes, or they read as 0. The time is
                    // bytes 0 and 1 big-endian and the rssi is byte 2, so a payload 03 E8 50 gives
                    // 1000 and 0x50. Unlike the config request, the reply carries no tag bytes.
                    if (buff.Length >= 3)
                    {
                        result = (UInt16)((buff[0] << 8) | buff[1]);
                    }
                    return result;
                }
            }

            public byte rssi
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 3)
                    {
                        result = buff[2];
                    }
                    return result;
                }
            }
        }

        public MsgTagReportParamQuery() { }
 
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
    }
}
