/*
 * Query whose ReceivedInfo unpacks a frequency list laid out as one leading byte followed by
 * three-byte big-endian entries, the same packing MsgFreqConfig uses.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgFreqQuery : BaseMessage
    {
        public MsgFreqQuery()
            : base()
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

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            public int[] FreqList
            {
                get
                {
                    int[] freqs = null;
                    if (buff != null && buff.Length > 1)
                    {
                        // The leading byte is skipped, and entry i/3 comes from bytes i to i+2, so
                        // 1 + 3n bytes give n frequencies. A null or one-byte buffer returns null.
                        freqs = new int[(buff.Length - 1) / 3];
                        for (int i = 1; i < buff.Length; i = i + 3)
                            freqs[i / 3] = (buff[i] << 16) + (buff[i + 1] << 8) + buff[i + 2];
                    }
                    return freqs;
                }
            }
        }
    }
}
