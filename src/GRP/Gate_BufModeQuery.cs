/*
 * Asks for the current buffer mode and turns the reply into a Gate_BufModeInfo. The constructor
 * leaves msgBody as the base class set it. The reply needs at least four bytes: byte 0 is skipped,
 * byte 1 is the enable flag and bytes 2–3 are the offline data count.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_BufModeQuery : BaseMessage
    {
        public Gate_BufModeQuery()
        {
        }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);
                if (data == null)
                    return null;
                else
                    return new ReceivedInfo(data);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }
            public ReaderAPI.EntityClass.Gate_BufModeInfo BufMode
            {
                get
                {
                    // A reply shorter than four bytes gives null.
                    Gate_BufModeInfo bufMode = null;
                    if (buff.Length >= 4)
                    {
                        bufMode = new Gate_BufModeInfo();
                        // Only the value 1 counts as enabled, so the 2 that Gate_BufModeConfig
                        // sends for disabled reads as false.
                        bufMode.IsEnable = buff[1] == 1;
                        // The count is big-endian, so bytes 0x01 0x00 give 256. The sum never
                        // exceeds 65535, so Convert.ToUInt16 cannot overflow.
                        bufMode.OffLineDataCount = Convert.ToUInt16((buff[2] << 8) + buff[3]);
                    }
                    return bufMode;
                }
            }
        }
    }
}
