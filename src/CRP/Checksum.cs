using System;

namespace ReaderAPI.Protocol.CRP
{
    /// <summary>
    /// CRP 帧校验: CRC-16/XMODEM, 覆盖帧头之后、校验码之前的字节 (与 GXP 相同)
    /// </summary>
    internal class Checksum
    {
        /// <summary>
        /// 校验整帧 (含帧头) 或去掉帧头的帧
        /// </summary>
        public static bool CheckCRC(byte[] msgBuff)
        {
            if (msgBuff == null || msgBuff.Length <= 2)
                return false;
            int index = (msgBuff[0] == MessageFrame.MsgHeader) ? 1 : 0;
            byte[] crc = ComputeCRC(msgBuff, index, msgBuff.Length - 2 - index);
            return crc[0] == msgBuff[msgBuff.Length - 2] && crc[1] == msgBuff[msgBuff.Length - 1];
        }

        /// <summary>
        /// 计算 buff 前 len 个字节的校验码, 高字节在前
        /// </summary>
        public static byte[] ComputeCRC(byte[] buff, int len)
        {
            return ComputeCRC(buff, 0, len);
        }

        private static byte[] ComputeCRC(byte[] buff, int offset, int len)
        {
            byte[] data = new byte[len];
            Array.Copy(buff, offset, data, 0, len);
            short crc = GXP.Checksum.CRC_XModem(data);
            return new byte[] { (byte)((crc >> 8) & 0xFF), (byte)(crc & 0xFF) };
        }
    }
}
