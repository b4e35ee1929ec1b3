/*
 * Requests tag data with a two-byte body of address and count, each cut to its low byte, and
 * exposes the reply's data bytes.
 */
using System;

namespace ReaderAPI.Protocol.DRP
{
    class ReadTag : BaseMessage
    {
        public ReadTag()
        {

        }

        public ReadTag(int addr, int count)
        {
            this.msgBody = new byte[] { (byte)addr, (byte)count };
        }

        public byte[] UserData
        {
            get
            {
                Console.WriteLine("ReadTag接收字节码:" + Util.ConvertByteArrayToHexString(this.rxData));
                byte[] userData = new byte[16];
                // Copies up to 16 bytes from offset 4 of the reply; a 10-byte reply fills 6 of
                // them and leaves the rest zero.
                int copyLen = Math.Min(userData.Length, this.rxData.Length - 4);
                if (copyLen > 0)
                {
                    Array.Copy(this.rxData, 4, userData, 0, copyLen);
                }

                return userData;
            }
        }
    }
}
