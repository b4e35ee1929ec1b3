/*
 * Reads the reader client setting back into a Gate_ReaderClientParameter. The reply length decides
 * how much is parsed. Exactly two bytes give only the enable flag, eight or more add the address
 * and port, and any other length gives null.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_ReaderClientQuery : BaseMessage
    {
        public Gate_ReaderClientQuery()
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
            public ReaderAPI.EntityClass.Gate_ReaderClientParameter Gate_ReaderClientParam
            {
                get
                {
                    Gate_ReaderClientParameter param = null;
                    // The two-byte short form carries only the flag, in byte 1, and only the value
                    // 1 reads as enabled.
                    if (buff.Length == 2)
                    {
                        param = new Gate_ReaderClientParameter();
                        param.IsEnable = buff[1] == 1;
                    }
                    else if (buff.Length >= 8)
                    {
                        param = new Gate_ReaderClientParameter();
                        param.IsEnable = buff[1] == 1;
                        // Bytes 2–5 are joined as dotted decimal, the reverse of the split in
                        // Gate_ReaderClientConfig. Bytes 6–7 form the port big-endian, so 0x13
                        // 0x88 reads as 5000.
                        param.IP = buff[2].ToString() + "."
                                                        + buff[3].ToString() + "."
                                                        + buff[4].ToString() + "."
                                                        + buff[5].ToString();
                        param.Port = Convert.ToUInt16((buff[6] << 8) + buff[7]);
                    }
                    return param;
                }
            }
        }
    }
}
