/*
 * Reads a reply whose payload is a result byte followed by ASCII text. A result of 0 means
 * Success, and the text after it is returned through productModel.
 */
using System.Text;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    /// <summary>
    /// 获取产品型号
    /// </summary>
    class GetProductModel: BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetProductModel() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // ReceivedMessage is null when the reply is too short to hold a payload; that is
                // Failed.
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
                // Each read makes a new payload copy; frames under 9 bytes give null.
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

            public string productModel
            {
                get
                {
                    string s = "";
                    if (buff.Length > 1)
                    {
                        // Decodes from index 1 to the end of the payload. A payload of only the
                        // result byte gives an empty string.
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
                    // An empty payload also returns 0, so it counts as Success in StatusCode.
                    if (buff.Length < 1)
                        return s;
                    s = buff[0];
                    return s;
                }
            }
        }
    }
}
