/*
 * Passes a raw command through to the device: the body is buffer's length byte, the buffer itself,
 * then 0x20, 0x4E and 0x00, so an 11-byte buffer gives a 15-byte body.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.PRP
{
    class PassMessage : BaseMessage, IMessageNotification
    {
        public PassMessage()
        {
            
        }

        public PassMessage(byte[] buffer)
        {

            // The four extra bytes are the leading count and the three trailing bytes.
            msgBody = new byte[buffer.Length + 4];

            int index = 0;

            msgBody[index] = (byte)buffer.Length;//长度
            index++;

            Array.Copy(buffer, 0, msgBody, index, buffer.Length);
            index += buffer.Length;

            msgBody[index] = 0x20;//地址
            index++;
            msgBody[index] = 0x4E;//长度
            index++;
            msgBody[index] = 0x00;//长度
        }
    }
}
