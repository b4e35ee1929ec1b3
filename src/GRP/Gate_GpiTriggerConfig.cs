/*
 * Sets the trigger rule of one GPI port and reads back a one-byte result. The five-byte body holds
 * port, start, stop and then the delay as two big-endian bytes. Gate_GpiTriggerQuery reads them
 * back in the same order after its leading byte.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_GpiTriggerConfig : BaseMessage
    {
        public Gate_GpiTriggerConfig(Gate_GpiTriggerParameter param)
        {
            msgBody = new byte[5];
            msgBody[0] = param.Port;
            msgBody[1] = param.Start;
            msgBody[2] = param.Stop;
            // The high byte comes first, so a delay of 300 is sent as 0x01 0x2C. Convert.ToByte
            // throws OverflowException if the shifted value exceeds 255.
            msgBody[3] = Convert.ToByte(param.Delay >> 8);
            msgBody[4] = Convert.ToByte(param.Delay & 0xFF);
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
            public byte ConfigResult
            {
                get
                {
                    // An empty reply gives 0.
                    byte value = 0;
                    if (buff.Length >= 1)
                    {
                        value = buff[0];
                    }
                    return value;
                }
            }
        }
    }
}
