/*
 * Checks on raw frame bytes: IsRS485 tests bit 0x20 of the second byte. ValidateMessage accepts a
 * buffer only when it starts with A5 5A and ends with 0D 0A, its big-endian length at bytes 2-3
 * equals the buffer length, and Checksum.CheckCRC matches.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    /// <summary>
    /// 系统公共方法类
    /// </summary>
    class Common
    {
        /// <summary>
        /// 判断是否RS485通讯
        /// </summary>
        /// <param name="recvMsg">16进制的通讯指令</param>
        /// <returns></returns>
        internal static bool IsRS485(byte[] recvMsg)
        {
            if (recvMsg.Length < 2)
                return false;
            return ((recvMsg[1] & 0x20) > 0);
        }

        /// <summary>
        /// 消息有效性判断
        /// </summary>
        /// <param name="msgBuff">发送的消息</param>
        /// <returns></returns>
        internal static bool ValidateMessage(byte[] msgBuff)
        {
            
            // Eight bytes are fixed overhead (sync, length, type, checksum, terminator), so
            // requiring more than 8 guarantees at least one body byte.
            if (msgBuff == null || msgBuff.Length <= 8)
                return false;

            if (msgBuff[0] == 0xA5 && msgBuff[1] == 0x5A &&
                msgBuff[msgBuff.Length - 2] == 0x0D && msgBuff[msgBuff.Length - 1] == 0x0A)
            {
                if (((msgBuff[2] << 8) + msgBuff[3]) == msgBuff.Length && Checksum.CheckCRC(msgBuff))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
