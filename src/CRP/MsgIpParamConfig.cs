/*
 * Sends whatever IpParameter.getData returns as the request body, unchanged. The first reply byte
 * becomes the status: 0 is Success, anything else is Failed, and no received data is Timeout.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgIpParamConfig : BaseMessage
    {
        public MsgIpParamConfig(IpParameter ipParam)
        {
            msgBody = ipParam.getData();
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout is returned without being stored, and once data has arrived every read
                // recomputes statusCode, replacing a value given to the setter.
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
                    // An empty reply counts as result 0.
                    if (buff.Length < 1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }
        }
    }
}
