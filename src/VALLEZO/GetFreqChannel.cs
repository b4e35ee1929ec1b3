/*
 * Reads a reply whose payload is a result byte followed by ASCII text. StatusCode is not
 * overridden here, so it comes from BaseMessage.
 */
using System.Text;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetFreqChannel: BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetFreqChannel() { }

        /// <summary>
        /// 收到的数据
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Null for frames under 9 bytes; otherwise a fresh payload copy.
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
                    s = buff[0];
                    return s;
                }
            }

            public string channel
            {
                get
                {
                    string s = "";
                    if (buff.Length > 1)
                    {
                        // Skips the result byte, so payload 0x00 0x41 0x42 gives "AB". A payload
                        // holding only the result byte gives an empty string.
                        s = Encoding.ASCII.GetString(buff, 1, buff.Length - 1);
                    }
                    return s;
                }
            }
        }
    }
}
