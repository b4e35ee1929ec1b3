/*
 * Query whose ReceivedInfo reads the buffer two ways: Result from byte 0, and FreqArea decoded
 * from the region code in byte 1. The codes are the same ones MsgFreqAreaConfig writes.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgFreqAreaQuery : BaseMessage
    {
        public MsgFreqAreaQuery()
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

            public bool Result
            {
                get
                {
                    bool res = false;
                    if (buff.Length < 1) return res;
                    // Only a first byte of exactly 1 counts as true; an empty buffer gives false.
                    res = (buff[0] == 1);
                    return res;
                }
            }

            public ReaderAPI.EntityClass.FrequencyArea FreqArea
            {
                get
                {
                    // FCC is the fallback. It is returned for a null or one-byte buffer and for
                    // any code that no case matches.
                    ReaderAPI.EntityClass.FrequencyArea res = ReaderAPI.EntityClass.FrequencyArea.FCC;
                    if (buff != null && buff.Length > 1)
                    {
                        // For example, bytes 0x01, 0x04 give ETSI, and bytes 0x01, 0x32 give JP.
                        switch (buff[1])
                        {
                            case 0X02:
                                res = ReaderAPI.EntityClass.FrequencyArea.CN1;
                                break;
                            case 0X01:
                                res = ReaderAPI.EntityClass.FrequencyArea.CN2;
                                break;
                            case 0X04:
                                res = ReaderAPI.EntityClass.FrequencyArea.ETSI;
                                break;
                            case 0X08:
                                res = ReaderAPI.EntityClass.FrequencyArea.FCC;
                                break;
                            case 0x32:
                                res = ReaderAPI.EntityClass.FrequencyArea.JP;
                                break;
                            // Code 0x03 is matched but assigns nothing, so it also falls back to
                            // FCC.
                            case 0x03:
                                break;
                        }
                    }
                    return res;
                }
            }
        }
    }
}
