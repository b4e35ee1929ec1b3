/*
 * Holds the fields of one frame, which BaseMessage.TransmitterData packs in order: head, length,
 * address, type, body and checksum.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    internal abstract class MessageFrame
    {
        protected byte head = 0xEA;
        protected internal byte address = 0xFF;
        protected UInt16 msgLength;
        protected UInt32 msgType;//if ==162, get a response
        protected byte[] msgBody;
        protected byte crc;
    }
}
