/*
 * Computes a 16-bit CRC bit by bit, least significant bit first. The register starts at 0xFFFF and
 * uses 0x8408, the bit-reversed form of 0x1021. It covers len bytes from start.
 */
namespace ReaderAPI.Protocol.PRP
{
    public class CheckSum
    {
        private static readonly int POLYNOMIAL = 0x8408;
        private static readonly int PRESET_VALUE = 0xFFFF;
        public static int calCrc(byte[] frame, int start, int len)
        {
            int crc = 0;
            int i = 0;
            int j = 0;
            int byteValue = 0;
            crc = PRESET_VALUE;
            for (i = 0; i < len; i++)
            {
                byteValue = frame[i + start] & 0xff;
                crc = crc ^ byteValue;
                for (j = 0; j < 8; j++)
                {
                    if ((crc & 0x01) == 1)
                    {
                        crc = (crc >> 1) ^ POLYNOMIAL;
                    }
                    else
                    {
                        crc = crc >> 1;
                    }
                }
            }
            // The final inversion, masked to 16 bits, is the value returned.
            crc = ~crc;
            return (crc & 0xffff);
        }
    }
}
