/*
 * Holds the frame fields that message classes fill in; head is preset to 0x55, the byte Decode
 * looks for at the start of each frame.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    abstract class MessageFrame
    {
        protected byte head = 0x55;
        protected byte type = 0x01;
        protected byte version = 0x20;
        protected ushort msgLength;
        protected uint msgType;
        protected byte[] msgBody;
        protected ushort crc;
        protected MessageFrame()
        {

        }
    }
}
