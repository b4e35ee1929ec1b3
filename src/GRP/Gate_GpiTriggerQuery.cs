/*
 * Reads one GPI port's trigger rule, sending the port number as the only body byte. A reply of at
 * least six bytes becomes a Gate_GpiTriggerParameter; anything shorter gives null.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_GpiTriggerQuery : BaseMessage
    {
        public Gate_GpiTriggerQuery(byte port)
        {
            msgBody = new byte[1];
            msgBody[0] = port;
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
            public ReaderAPI.EntityClass.Gate_GpiTriggerParameter Gate_GpiTriggerParam
            {
                get
                {
                    Gate_GpiTriggerParameter param = null;
                    if (buff.Length >= 6)
                    {
                        param = new Gate_GpiTriggerParameter() ;
                        // Byte 0 is skipped. Bytes 1–5 follow the config body's order: port,
                        // start, stop, then the delay big-endian, so 0x01 0x2C reads back as 300.
                        param.Port = buff[1];
                        param.Start = buff[2];
                        param.Stop = buff[3];
                        param.Delay = Convert.ToUInt16((buff[4]<<8)+buff[5]);
                    }
                    return param;
                }
            }
        }
    }
}
