/*
 * Carries a 4-byte serial number out in the request body and reads a serial number back from the
 * reply; Decode uses it with serial 0 as its connect and disconnect message.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbLinkConfirm : BaseMessage
    {
        public Gate_CtrbLinkConfirm()
        {
            // Four zero bytes, the same body as serial number 0.
            msgBody = new byte[4];
        }

        public Gate_CtrbLinkConfirm(uint serialNumber)
        {
            msgBody = new byte[4];
            // High byte first, e.g. 0x12345678 becomes 12 34 56 78.
            msgBody[0] = (byte)((serialNumber >> 24) & 0xFF);
            msgBody[1] = (byte)((serialNumber >> 16) & 0xFF);
            msgBody[2] = (byte)((serialNumber >> 8) & 0xFF);
            msgBody[3] = (byte)(serialNumber & 0xFF);
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);

                if (buff == null) return null;

                return new ReceivedInfo(buff);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// the serial number return by user, wrong num is 0.
            /// </summary>
            public uint SerialNumber
            {
                get
                {
                    uint result = 0;
                    // A 4-byte body is the serial alone, and a 5-byte body has one leading byte
                    // that is skipped. Any other length gives 0, which cannot be told from a real
                    // serial 0. The int sum is cast to uint, so a top byte of 0x80 or more still
                    // yields the full 32-bit value.
                    if (buff.Length == 4)
                    {
                        result = (uint)((buff[0] << 24) + (buff[1] << 16) + (buff[2] << 8) + buff[3]);
                    }
                    else if(buff.Length==5) 
                    {
                        result = (uint)((buff[1] << 24) + (buff[2] << 16) + (buff[3] << 8) + buff[4]);
                    }
                    return result;
                }
            }
        }
    }
}
