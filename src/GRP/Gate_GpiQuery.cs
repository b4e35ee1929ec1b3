/*
 * Asks for the level of one GPI port, sending the port number as the only body byte. The reply is
 * read by position: byte 0 is skipped, byte 1 is the port and byte 2 is the level. Each property
 * returns 0 when the reply is too short to hold its byte.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_GpiQuery : BaseMessage
    {
        public Gate_GpiQuery(byte port)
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
            public byte Port
            {
                get
                {
                    byte value = 0;
                    // A returned 0 can mean either port 0 or a reply shorter than two bytes.
                    if (buff.Length >= 2)
                        value = buff[1];
                    return value;
                }
            }
            public byte Level
            {
                get
                {
                    byte value = 0;
                    // Level is read separately from Port, so a two-byte reply gives the real port
                    // together with level 0.
                    if (buff.Length >= 3)
                        value = buff[2];
                    return value;
                }
            }
        }
    }
}
