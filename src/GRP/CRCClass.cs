/*
 * Computes and checks the frame checksum: the two's complement of the low byte of the byte sum, so
 * all frame bytes including the checksum add up to zero modulo 256.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    class CRCClass
    {
        public static byte GetCRC(byte[] buff)
        {
            uint sum = 0;
            foreach (byte data in buff)
            {
                sum += data;
            }
            byte b = (byte)(sum & 0xFF); //取低八位  
            // E.g. EA 00 05 FF 01 sums to 0x1EF, whose low byte 0xEF gives 0x11.
            b = (byte)(~b + 1);
            return b;//返回校验码
        }

        public static bool ValidateCRC(byte[] msgBuff)
        {
            if (msgBuff.Length < 5) return false;

            byte[] msg = new byte[msgBuff.Length - 1];
            Array.Copy(msgBuff, 0, msg, 0, msg.Length);
            byte crc = GetCRC(msg);

            return crc == msgBuff[msgBuff.Length - 1];
        }
    }
}
