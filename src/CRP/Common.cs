/*
 * Reads the message identifier and RS485 flag from raw CRP frames, and checks a received frame's
 * header, declared length and CRC. A frame is laid out as follows: the header byte, then a control
 * byte whose low five bits are the type's high part and whose 0x20 bit marks RS485, then the
 * type's low byte, then an address byte for RS485 only, then a two-byte length, the body and a
 * two-byte CRC.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class Common
    {
        internal static uint GetMessageID(byte[] recvMsg)
        {
            uint messageID = 0xFFFFFFFF;
            if (recvMsg.Length >= 3)
                messageID = (uint)(((recvMsg[1] & 0x1F) << 8) + recvMsg[2]);
            if (IsRS485(recvMsg))
                messageID = (uint)((messageID << 8) + recvMsg[3]);
            return messageID;
        }

        internal static bool IsRS485(byte[] recvMsg)
        {
            if (recvMsg.Length <2)
            {
                return false;
            }
            return (recvMsg[1] & 0x20) > 0;
        }

        internal static bool Validate(byte[] msgbuff)
        {
            int offset = 0;
            if (msgbuff.Length >= 1)
            {
                if (msgbuff[offset] != MessageFrame.MsgHeader)    //消息头
                    return false;
                offset++;
            }
            if (msgbuff.Length >= 3)
            {
                if ((msgbuff[offset] & 0x20) > 0) //RS485
                    offset++;
                offset += 2;    //命令号 + 是否RS485
            }
            int bodylen = 0;
            if (msgbuff.Length >= offset + 2)    //长度
            { 
                bodylen = (msgbuff[offset] << 8) + msgbuff[offset + 1];
                // The extra four are the two length bytes and the two CRC bytes; a 2-byte body
                // with no RS485 puts offset at 3 and needs exactly 9 bytes.
                if (bodylen + offset + 4 != msgbuff.Length)
                    return false;
            }
            if (!Checksum.CheckCRC(msgbuff))
                return false;
            return true;
        }
    }
}
