/*
 * Interprets a reply whose payload is a result byte followed by raw bytes. A result of 0 means
 * Success, and the bytes after it are returned through freqPoint.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetFreqPoint: BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetFreqPoint() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // rxData stays null until a reply is stored, which is read as Timeout.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // ReceivedMessage is null for a reply too short to hold a payload; that is Failed.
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
                // A new payload copy is decoded on every read.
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
                    // Byte 0 of the payload. An empty payload also reads as 0.
                    byte s = 0;
                    if (buff.Length < 1)
                        return s;
                    s = buff[0];
                    return s;
                }
            }

            public byte[] freqPoint
            {
                get
                {
                    byte[] value = null;
                    if (buff.Length > 1)
                    {
                        // Copies all bytes after the result byte; a 3-byte payload gives 2. With
                        // only the result byte present, freqPoint is null.
                        value = new byte[buff.Length - 1];
                        Array.Copy(buff, 1, value, 0, value.Length);
                    }
                    return value;
                }
            }
        }
    }
}
