/*
 * Builds a GPIO read request whose first body byte is a mask of the requested ports, with port n
 * on bit n-1. ReceivedInfo exposes the reply as Result plus a port-to-level map.
 */
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgGpioQuery : BaseMessage
    {
        public MsgGpioQuery(byte[] gpioPorts)
            : base()
        {
            // Byte 1 is never set and stays 0.
            msgBody = new byte[2];
            // Values are added, not OR-ed, so listing port 1 twice gives 0x02, which is the bit of
            // port 2.
            foreach (byte port in gpioPorts)
            {
                switch (port)
                {
                    case 1:
                        msgBody[0] += (byte)(0X01);
                        break;
                    case 2:
                        msgBody[0] += (byte)(0X02);
                        break;
                    case 3:
                        msgBody[0] += (byte)(0X04);
                        break;
                    case 4:
                        msgBody[0] += (byte)(0X08);
                        break;
                    case 5:
                        msgBody[0] += (byte)(0X10);
                        break;
                    case 6:
                        msgBody[0] += (byte)(0X20);
                        break;
                    case 7:
                        msgBody[0] += (byte)(0X40);
                        break;
                    case 8:
                        msgBody[0] += (byte)(0X80);
                        break;
                    // Port numbers outside 1-8 are skipped.
                    default:
                        break;
                }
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
                    // Only a byte 0 of exactly 1 means true; an empty buffer gives false.
                    res = (buff[0] == 1);
                    return res;
                }
            }

            public Dictionary<byte,bool> GpioInfo
            {
                get
                {
                    Dictionary<byte, bool> res = null;
                    // Here byte 1 is the mask of reported ports and byte 2 holds their levels,
                    // again with port n on bit n-1. A null buffer, or one of a single byte, gives
                    // null.
                    if (buff != null && buff.Length > 1)
                    {
                        res = new Dictionary<byte, bool>();
                        // For example, mask 0x05 with levels 0x04 gives {1: false, 3: true}. Ports
                        // absent from the mask get no entry.
                        if ((buff[1] & 0X01)>0)
                            res.Add(1, ((buff[2] & 0X01) > 0));
                        if ((buff[1] & 0X02) > 0)
                            res.Add(2, ((buff[2] & 0X02) > 0));
                        if ((buff[1] & 0X04) > 0)
                            res.Add(3, ((buff[2] & 0X04) > 0));
                        if ((buff[1] & 0X08) > 0)
                            res.Add(4, ((buff[2] & 0X08) > 0));
                        if ((buff[1] & 0X10) > 0)
                            res.Add(5, ((buff[2] & 0X10) > 0));
                        if ((buff[1] & 0X20) > 0)
                            res.Add(6, ((buff[2] & 0X20) > 0));
                        if ((buff[1] & 0X40) > 0)
                            res.Add(7, ((buff[2] & 0X40) > 0));
                        if ((buff[1] & 0X80) > 0)
                            res.Add(8, ((buff[2] & 0X80) > 0));
                    }
                    return res;
                }
            }
        }
    }
}
