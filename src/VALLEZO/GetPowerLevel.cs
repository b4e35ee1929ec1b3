/*
 * Interprets a reply whose payload is a result byte followed by raw bytes. A result of 0 means
 * Success, and the bytes after it are returned through powerLevel.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetPowerLevel: BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetPowerLevel() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No stored reply is reported as Timeout.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // A reply too short to hold a payload (null ReceivedMessage) is Failed.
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
                // The payload is copied out of rxData on every read.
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

            public byte ConfigResult
            {
                get
                {
                    byte s = 0;
                    if (buff.Length < 1)
                        return s;
                    // The result byte; an empty payload also gives 0.
                    s = buff[0];
                    return s;
                }
            }

            public byte[] powerLevel
            {
                get
                {
                    byte[] value = null;
                    if (buff.Length > 1)
                    {
                        value = new byte[buff.Length - 1];
                        // Copies the bytes after the result, so a 3-byte payload gives 2. With
                        // only the result byte present, powerLevel is null instead of empty.
                        Array.Copy(buff, 1, value, 0, value.Length);
                    }
                    return value;
                }
            }
        }
    }
}
