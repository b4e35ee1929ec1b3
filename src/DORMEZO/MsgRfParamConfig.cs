/*
 * Builds a three-byte RF parameter request, with the save flag in byte 0 and the parameter in byte
 * 2. StatusCode comes from the Result flag of ReceivedInfo.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgRfParamConfig : BaseMessage
    {
        public MsgRfParamConfig(byte param,bool isSave)
            : base()
        {
            // Byte 1 is never written and stays 0; byte 0 stays 0 unless isSave is true.
            msgBody = new byte[3];
            if(isSave)
                msgBody[0] = 1;
            // The parameter byte sits at offset 2, the same place
            // MsgRfParamQuery.ReceivedInfo.RFParam reads it from.
            msgBody[2] = param;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage.Result)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                this.statusCode = value;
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

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public bool Result
            {
                get
                {
                    bool res = false;
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
