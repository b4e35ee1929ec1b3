/*
 * Sets the report repeat time and an rssi value as two tagged sub-parameters, and maps the
 * one-byte reply to a status code.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 设置关键事件上报值
    /// </summary>
    internal class MsgTagReportParamConfig : BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 配置结果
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

        /// <summary>
        /// 配置时间跟rssi值
        /// </summary>
        public MsgTagReportParamConfig(UInt16 time, byte rssi)
        {
            // Each value is preceded by its tag: 0x01 then the time big-endian, and 0x02 then the
            // rssi. For time 1000 (0x03E8) the body is 01 03 E8 02 followed by the rssi byte.
            msgBody = new byte[5];
            //时间参数
            msgBody[0] = 0x01;
            msgBody[1] = (byte)((time >> 8 & 0xff));
            msgBody[2] = (byte)(time & 0xff);
            //rssi参数
            msgBody[3] = 0x02;
            msgBody[4] = rssi;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // It returns Timeout while rxData is null. Otherwise the result is Success only
                // when a payload decodes and its first byte is 0, and an empty payload also reads
                // as 0.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x00)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set { statusCode = value; }
        }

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
