/*
 * Sends the serial speed and address for the controller link, and reads back a one-byte result.
 * The constructor encodes the baud rate as a code from 1 to 5 in body byte 0 and puts the address
 * in byte 1. ReceivedMessage parses rxData and returns null when Decode.getRxMessageData yields
 * null.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbComParamConfig : BaseMessage
    {
        public Gate_CtrbComParamConfig(BaudRate baudrate,byte address)
        {
            msgBody = new byte[2];
            // These codes match the ones Gate_CtrbComParamQuery decodes. A BaudRate value not
            // listed here leaves byte 0 at 0.
            switch (baudrate)
            {
                case BaudRate.R19200:
                    msgBody[0] = 1;
                    break;
                case BaudRate.R38400:
                    msgBody[0] = 2;
                    break;
                case BaudRate.R115200:
                    msgBody[0] = 3;
                    break;
                case BaudRate.R230400:
                    msgBody[0] = 4;
                    break;
                case BaudRate.R460800:
                    msgBody[0] = 5;
                    break;
            }
            msgBody[1] = address;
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
                    // An empty reply gives 0; otherwise this is the reply's first byte.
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
