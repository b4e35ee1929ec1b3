/*
 * Builds a frequency-list request: a count byte followed by each frequency packed into three
 * big-endian bytes. StatusCode comes from the Result flag of ReceivedInfo.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgFreqConfig : BaseMessage
    {
        public MsgFreqConfig(int[] freqs)
            : base()
        {
            // The body is one count byte plus three bytes per frequency, so two frequencies give 7
            // bytes. A null array yields a one-byte body holding a count of 0.
            int bodyLength = 1;
            if (freqs != null)
                bodyLength += freqs.Length * 3;
            msgBody = new byte[bodyLength];
            // The count is stored as a single byte, so it is meaningful for up to 255 entries.
            msgBody[0] = (byte)(freqs != null ? freqs.Length : 0);
            if (freqs != null)
            {
                for (int i = 0; i < freqs.Length; i++)
                {
                    // Only the low 24 bits of each value are kept. For example, 915250 (0x0DF732)
                    // becomes 0x0D, 0xF7, 0x32 at offsets 3i+1 to 3i+3.
                    msgBody[3 * i + 1] = (byte)((freqs[i] >> 16) & 0XFF);
                    msgBody[3 * i + 2] = (byte)((freqs[i] >> 8) & 0XFF);
                    msgBody[3 * i + 3] = (byte)((freqs[i]) & 0XFF);
                }
            }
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
