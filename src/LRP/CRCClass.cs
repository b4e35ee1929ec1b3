/*
 * Computes the checksum byte that ends each frame; ValidateCRC recomputes it over all bytes but
 * the last and compares the result with that last byte.
 */
using System;

namespace ReaderAPI.Protocol.LRP
{
    class CRCClass
    {
        public static byte GetCRC(byte[] buff)
        {
            uint CRCSUM = 0;
            byte lowByte;

            foreach (byte item in buff)
            {
                CRCSUM += item;
            }
            lowByte = (byte)(CRCSUM & 0xFF);
            // Two's complement of the low sum byte: A0 03 01 sums to 0xA4, giving 0x5C.
            return (byte)(~lowByte + 1);
        }

        public static bool ValidateCRC(byte[] msgBuff)
        {
            if (msgBuff.Length < MessageFrame.MsgMinLen)
                return false;

            byte[] tempBuff = new byte[msgBuff.Length - 1];
            Array.Copy(msgBuff, 0, tempBuff, 0, tempBuff.Length);

            byte resultCRC = GetCRC(tempBuff);

            if (resultCRC == msgBuff[msgBuff.Length - 1])
                return true;

            return false;
        }
    }
}
