/*
 * Builds a request to set the frequency region, with a save flag in the first body byte and a
 * region code in the second. StatusCode comes from the Result flag of ReceivedInfo.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgFreqAreaConfig : BaseMessage
    {
        public MsgFreqAreaConfig(ReaderAPI.EntityClass.FrequencyArea freqArea,bool isSave)
            : base()
        {
            msgBody = new byte[2];
            msgBody[0] = (byte)(isSave ? 1 : 0);
            // These codes mirror the decoding in MsgFreqAreaQuery.ReceivedInfo.FreqArea. A
            // FrequencyArea value not listed here leaves byte 1 at 0, which that query reads back
            // as FCC.
            switch (freqArea)
            { 
                case ReaderAPI.EntityClass.FrequencyArea.CN1:
                    msgBody[1] = 0X02;
                    break;
                case ReaderAPI.EntityClass.FrequencyArea.CN2:
                    msgBody[1] = 0X01;
                    break;
                case ReaderAPI.EntityClass.FrequencyArea.ETSI:
                    msgBody[1] = 0X04;
                    break;
                case ReaderAPI.EntityClass.FrequencyArea.FCC:
                    msgBody[1] = 0X08;
                    break;
                case ReaderAPI.EntityClass.FrequencyArea.JP:
                    msgBody[1] = 0X32;
                    break;
            }
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                // Returns Timeout without touching the body when rxData is null. Otherwise it
                // returns Success or Failed from Result and caches the value in statusCode.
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
                    // An empty buffer gives false.
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
