/*
 * Builds a one-byte request body holding an antenna value and turns the reply into a status.
 * StatusCode reports Timeout while rxData is null. Otherwise it reports Success when ConfigResult
 * is 0x00 and Failed for any other byte, and caches that outcome in statusCode.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgAntennaConfig:BaseMessage
    {
        public MsgAntennaConfig(byte antenna)
        {
            // The body is just the antenna byte, passed through unchanged.
            msgBody=new byte[1]{antenna};
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (this.ReceivedMessage.ConfigResult == 0x00)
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
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // An empty buffer yields 0, which StatusCode reads as Success.
                    if (this.buff.Length >= 1)
                    {
                        result = this.buff[0];
                    }
                    return result;
                }
            }
        }
    }
}
