/*
 * Interprets a reply whose payload is a result byte followed by further bytes. A result of 0 gives
 * Success, and the remaining bytes are handed back unchanged through Ants.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetAntEnable : BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetAntEnable() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply means Timeout. A reply too short to hold a payload (null ReceivedMessage)
                // is Failed.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // Each read of ReceivedMessage decodes rxData anew. A nonzero result is Failed.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;

            }
            set { statusCode = value; }
        }

        /// <summary>
        /// 收到的数据
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Null for frames shorter than 9 bytes; otherwise a new copy of the payload.
                byte[] msg = Decode.getRxMessageData(rxData);
                if (msg == null)
                    return null;
                return new ReceivedInfo(msg);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            /// <summary>
            /// 设置结果
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte s = 0;
                    // An empty payload yields 0, the same value as a success result.
                    if (buff.Length < 1)
                        return s;
                    s = buff[0];
                    return s;
                }
            }

            /// <summary>
            /// 天线
            /// </summary>
            public byte[] Ants
            {
                get
                {
                    byte[] value = null;
                    if (buff.Length > 1)
                    {
                        // Copies everything after the result byte, so a 5-byte payload gives 4
                        // bytes. With only the result byte present, Ants is null rather than
                        // empty.
                        value = new byte[buff.Length - 1];
                        Array.Copy(buff, 1, value, 0, value.Length);
                    }
                    return value;
                }
            }
        }
    }
}
