/*
 * Query whose constructor leaves msgBody as the base classes set it. Its ReceivedInfo reads
 * Antenna as a big-endian 16-bit value from the first two bytes and logs it in hex.
 */
using ReaderAPI;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgAntennaQuery : BaseMessage
    {
        public MsgAntennaQuery()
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

            public ushort Antenna
            {
                get
                {
                    ushort res = 0;
                    if (buff.Length < 2) return res;
                    // Bytes 0x01, 0x03 give 0x0103; fewer than two bytes give 0.
                    res = (ushort)((buff[0] << 8) + buff[1]);
                    Log.Debug("Antenna:" + res.ToString("X2"));
                    return res;
                }
            }
        }
    }
}
