/*
 * Abstract holder for a received buffer. The array reference is stored, not copied.
 */
namespace ReaderAPI.Core
{
    internal abstract class ReceivedInfo
    {
        protected byte[] buff;

        public ReceivedInfo(byte[] buff)
        {
            this.buff = buff;
        }
    }
}
