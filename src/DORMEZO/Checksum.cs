/*
 * Computes and checks the one-byte XOR checksum of DORMEZO frames: ComputeCRC XORs the first len
 * bytes, skipping a leading A5 5A sync pair, and CheckCRC compares that result over all but the
 * last three bytes with the byte at Length-3.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    /// <summary>
    /// DCS算法
    /// </summary>
    class Checksum
    {
        /// <summary>
        /// 求校验
        /// </summary>
        /// <param name="data">指令</param>
        /// <param name="len">指令长度</param>
        /// <returns></returns>
        public static byte ComputeCRC(byte[] data, int len)
        {
            byte crc8 = 0;
            int start = 0;
            if(data[0]==0xA5&&data[1]==0x5A)
            {
                start=2;
            }
            // Example: {A5, 5A, 01, 02, 03} with len 5 gives 01 ^ 02 ^ 03 = 00.
            for (int i = start; i < len; i++)
                crc8 ^= data[i];
            return crc8;
        }

        public static bool CheckCRC(byte[] msgBuff)
        {
            if (msgBuff != null && msgBuff.Length > 3)
            {
                byte crcCom = ComputeCRC(msgBuff, msgBuff.Length - 3);
                return (crcCom == msgBuff[msgBuff.Length - 3]);
            }
            else return false;
        }
    }
}
