/*
 * Defines a request with no body whose reply is decoded entirely by IpParameter.setData.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgIpParamQuery : BaseMessage
    {
        public MsgIpParamQuery()
        {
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

            public IpParameter IpParam
            {
                get
                {
                    // A new IpParameter is built on every read, so changing a returned object does
                    // not affect later reads.
                    IpParameter param = new IpParameter();
                    param.setData(buff);
                    return param;
                }
            }
        }
    }
}
