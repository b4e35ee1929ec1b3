/*
 * Decodes a reply payload into an antenna byte, a 16-bit rate and a 32-bit count, each read
 * big-endian.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO {
    class WriteEPC : BaseMessage {
        public WriteEPC() { }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            public byte Antenna {
                get {
                    // An empty payload gives antenna 0.
                    byte v = 0;
                    if (buff.Length >= 1)
                        v = buff[0];
                    return v;
                }
            }

            public ushort ReadRate
            {
                get
                {
                    // Reads bytes 1 and 2, high byte first, so 0x01 then 0x2C give 300. Shorter
                    // payloads give 0.
                    ushort v = 0;
                    if (buff.Length >= 3)
                    {
                        v = (ushort)((buff[1] << 8) + buff[2]);
                    }
                    return v;
                }
            }

            public uint TotalRead
            {
                get
                {
                    // Reads bytes 3 to 6, high byte first, so 00 00 01 00 give 256. Shorter
                    // payloads give 0.
                    uint v = 0;
                    if (buff.Length >= 7)
                    {
                        v = (uint)((buff[3]<< 24) + (buff[4]<< 16) + (buff[5]<< 8) + buff[6]);
                    }
                    return v;
                }
            }

        }


    }
}
