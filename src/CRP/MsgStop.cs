/*
 * Defines a message with no body of its own that clears the inherited isReturn flag, yet still
 * interprets a reply when one arrives. A first reply byte of 0 is Success, any other value is
 * Failed, and no received data is Timeout.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgStop : BaseMessage
    {
        public MsgStop() 
        {
            isReturn = false;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout is not cached in statusCode, and every read after data arrives
                // recomputes the status, replacing any value given to the setter.
                if (rxData == null) return MsgStatusCode.Timeout;
                if(ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;               
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff)
            {
            }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length < 1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }
        }
    }
}
