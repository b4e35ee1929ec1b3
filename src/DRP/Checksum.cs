/*
 * Holds the CRC polynomial and preset constants; calCrc returns zero for any arguments.
 */
namespace ReaderAPI.Protocol.DRP
{
    public class Checksum
    {
        static readonly int POLYNOMIAL = 0x8408;
        static readonly int PRESET_VALUE = 0xFFFF;

        public static int calCrc(byte[] frame, int start, int len)
        {
            return 0;
        }
    }
}
