/*
 * Builds a request whose body is an optional single byte, and interprets the reply. The reply
 * payload is a result byte followed by raw bytes returned through Powers, and a result of 0 means
 * Success.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetPowerInfo: BaseMessage
    {
        /// <summary>
        /// Leaves msgBody unset.
        /// </summary>
        public GetPowerInfo() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="portnum"></param>
        public GetPowerInfo(byte portnum)
        {
            // The body is exactly the one given byte.
            msgBody = new byte[] { portnum };
        }

         public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply means Timeout. A reply too short to hold a payload makes
                // ReceivedMessage null, which is Failed.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // Each ReceivedMessage read decodes rxData again; a nonzero result gives Failed.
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
                // Null when the frame is shorter than 9 bytes.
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
                    if (buff.Length < 1)
                        return s;
                    // Payload byte 0. An empty payload also yields 0.
                    s = buff[0];
                    return s;
                }
            }

            /// <summary>
            /// 功率
            /// </summary>
            public byte[] Powers
            {
                get
                {
                    byte[] value = null;
                    if (buff.Length > 1)
                    {
                        value = new byte[buff.Length - 1];
                        // Every byte after the result is copied; a 4-byte payload gives 3. With
                        // only the result byte, Powers is null.
                        Array.Copy(buff, 1, value, 0, value.Length);
                    }
                    return value;
                }
            }
        }
    }
}
