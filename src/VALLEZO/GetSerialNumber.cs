/*
 * Reads a reply whose payload is a result byte followed by ASCII text. A result of 0 means
 * Success, and serialNumber returns the text after it.
 */
using System.Text;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    /// <summary>
    /// 获取串号
    /// </summary>
    class GetSerialNumber : BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetSerialNumber() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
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
                // Decodes a new payload copy on each read.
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

            public string serialNumber
            {
                get
                {
                    string s = "";
                    if (buff.Length > 1)
                    {
                        // Starts after the result byte. With no further bytes, the result is an
                        // empty string.
                        s = Encoding.ASCII.GetString(buff, 1, buff.Length - 1);
                    }
                    return s;
                }
            }

            public byte ConfigResult
            {
                get
                {
                    byte s = 0;
                    // An empty payload gives 0, which StatusCode counts as Success.
                    if (buff.Length < 1)
                        return s;
                    s = buff[0];
                    return s;
                }
            }
        }
    }
}
