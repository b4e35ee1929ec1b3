/*
 * Reads a reply whose payload is a result byte followed by ASCII text. The status is Success only
 * when that result is 0 and some text follows it.
 */
using System.Text;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetHardVersion:BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetHardVersion() { }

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
                // Decodes rxData afresh on each read; null for frames under 9 bytes.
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

            public string hardVersion
            {
                get
                {
                    string s = "";
                    if (buff.Length > 1)
                    {
                        // The text starts after the result byte and spans the rest of the payload.
                        s = Encoding.ASCII.GetString(buff, 1, buff.Length - 1);
                    }
                    return s;
                }
            }

            public byte ConfigResult
            {
                get
                {
                    // Defaults to 0x10 and reads byte 0 only when at least one text byte follows.
                    // So payload 0x00 alone gives 0x10, which StatusCode treats as Failed, while
                    // 0x00 0x41 gives 0 and Success.
                    byte s = 0x10;
                    if (buff.Length > 1)
                        s = buff[0];
                    return s;
                }
            }
        }
    }
}
