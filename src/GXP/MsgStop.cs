/*
 * Builds a stop request with no body and reads a one-byte result, where 0 means Success.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgStop : BaseMessage
    {
        public MsgStop()
        {
            // Clears the inherited isReturn flag, the only state this constructor sets.
            isReturn = false;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply gives Timeout. Otherwise ConfigResult decides, and an empty reply
                // counts as 0, and therefore as Success.
                if (rxData == null) return MsgStatusCode.Timeout;

                if (ReceivedMessage.ConfigResult == 0)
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
                if (this.msgBody == null)
                    return null;

                return new ReceivedInfo(this.msgBody);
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
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
