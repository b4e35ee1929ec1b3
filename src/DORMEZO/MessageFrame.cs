/*
 * Serializes a message into a byte frame: a two-byte header, a big-endian total length, a type
 * byte, the body, a one-byte checksum and a two-byte terminator. GetMsgBuff reads msgType and
 * msgBody each time it runs, so they must be set before it is called.
 */
using System;

namespace ReaderAPI.Protocol.DORMEZO
{
    abstract class MessageFrame
    {
        protected byte[] msgHeader = new byte[2] { 0XA5, 0X5A };
        protected ushort msgLength = 0;
        protected byte msgType = 0X00;
        protected byte[] msgBody = new byte[0];
        protected byte[] msgEnd = new byte[2] { 0X0D, 0X0A };
        protected byte crc;

        protected MessageFrame()
        { 
        }

        public byte[] GetMsgBuff()
        {
            // The length counts eight fixed bytes (header 2, length 2, type 1, checksum 1,
            // terminator 2) plus the body. An empty body gives an 8-byte frame; a 3-byte body
            // gives 11 (0x000B).
            msgLength = (ushort)(8 + msgBody.Length);
            byte[] txBuff = new byte[msgLength];
            int index = 0;
            Array.Copy(msgHeader, 0, txBuff, 0, 2);
            index = index + 2;

            txBuff[index] = (byte)((msgLength >> 8));
            index = index + 1;
            txBuff[index] = (byte)(msgLength & 0XFF);
            index = index + 1;

            txBuff[index] = msgType;
            index = index + 1;

            Array.Copy(msgBody, 0, txBuff, index, msgBody.Length);
            index = index + msgBody.Length;

            // The count txBuff.Length - 3 covers the header through the body and leaves out the
            // checksum slot and terminator. The result is also kept in crc.
            crc = Checksum.ComputeCRC(txBuff, txBuff.Length - 3);
            txBuff[index] = crc;
            index = index + 1;

            Array.Copy(msgEnd, 0, txBuff, index, 2);

            return txBuff;
        }
    }
}
