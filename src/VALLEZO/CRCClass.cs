using System;

namespace ReaderAPI.Protocol.VALLEZO
{
    /// <summary>
    /// Computes and checks the 16-bit frame checksum over the bytes between the 0x55 head and the
    /// trailing two checksum bytes.
    /// </summary>
    class CRCClass
    {
        /// <summary>
        /// 获取CRC校验和
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ushort GetCRC(Byte[] data) {
            // Bits are fed most significant first: mask walks from 0x80 down to 0x01, so each
            // byte takes eight shift steps.
            ushort mask = 0x80;
            uint crcValue = 0;
            for (int i = 0; i < data.Length;i++ )
            {
                mask = 0x80; 
                while (mask != 0) {
                    // The top bit is tested before the shift, because the shift pushes it out of
                    // the 16 bits that are kept in the result.
                    if(((crcValue & 0x8000)!=0))//判断最高位是不是位1
                    {
                        crcValue = ((crcValue << 1)) ^ (0x8005);
                    }
                    else
                    {
                        crcValue = (crcValue << 1);
                    }
                    // The data bit is folded in after the shift, using the same 0x8005 polynomial.
                    if ((data[i] & mask) != 0)
                        crcValue ^= 0x8005;
                    mask >>= 1; 
                }
            }
            // crcValue is a uint, so bits above 16 build up across the shifts; the cast keeps only
            // the low 16.
            return (ushort)crcValue;
        }

        /// <summary>
        /// 校验CRC数据
        /// </summary>
        /// <param name="msgBuff"></param>
        /// <returns></returns>
        public static bool ValidateCRC(byte[] msgBuff) {
            // Seven bytes is the shortest frame this code accepts: head, two length bytes, two ID
            // bytes and two checksum bytes.
            if (msgBuff.Length < 7)
                return false;
            // The checksum covers byte 1 up to, but not including, the last two bytes, so the head
            // is left out. For a 9-byte frame that is bytes 1 to 6.
            byte[] checkBuff = new byte[msgBuff.Length - 3];
            Array.Copy(msgBuff, 1, checkBuff, 0, checkBuff.Length);
            ushort crc = CRCClass.GetCRC(checkBuff);
            // The received checksum is big-endian, with the high byte sent first.
            ushort receivedCrc = (ushort)((msgBuff[msgBuff.Length - 2] << 8) + msgBuff[msgBuff.Length - 1]);
            return crc == receivedCrc;
        }
    }
}
