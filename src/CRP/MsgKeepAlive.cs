/*
 * Carries a 32-bit serial number as four big-endian bytes in both directions. MsgKeepAlive and
 * MsgRxdKeepAlive use the same encoding, and each ReceivedInfo rebuilds the number from the first
 * four body bytes. The parameterless constructors leave msgBody null, so ReceivedMessage returns
 * null until a body is set.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgKeepAlive : BaseMessage
    {
        public MsgKeepAlive()
        { }

        public MsgKeepAlive(int msgSerialNumber)
        {
            msgBody=new byte[4];
            // The most significant byte comes first, so 0x01020304 becomes 01 02 03 04. The casts
            // keep only the low eight bits, so negative numbers round-trip through their
            // two's-complement bytes.
            this.msgBody[0] = (byte)(msgSerialNumber >> 24);
            this.msgBody[1] = (byte)((msgSerialNumber >> 16) & 0xff);
            this.msgBody[2] = (byte)((msgSerialNumber >> 8) & 0xff);
            this.msgBody[3] = (byte)((msgSerialNumber & 0xff));
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public int MsgSerialNumber
            {
                get
                {
                    int result = 0;
                    // Fewer than four bytes gives 0. A first byte of 0x80 or more shifts into the
                    // sign bit, so the bytes FF FF FF FE decode to -2.
                    if (this.buff.Length >= 4)
                    {
                        result = (this.buff[0] << 24) + (this.buff[1] << 16) + (this.buff[2] << 8) + this.buff[3];
                    }
                    return result;
                }
            }
        }
    }

    class MsgRxdKeepAlive : BaseMessage
    {
        public MsgRxdKeepAlive()
        { }

        public MsgRxdKeepAlive(int msgSerialNumber)
        {
            msgBody = new byte[4];
            // Same big-endian layout as MsgKeepAlive, most significant byte first.
            this.msgBody[0] = (byte)(msgSerialNumber >> 24);
            this.msgBody[1] = (byte)((msgSerialNumber >> 16) & 0xff);
            this.msgBody[2] = (byte)((msgSerialNumber >> 8) & 0xff);
            this.msgBody[3] = (byte)((msgSerialNumber & 0xff));
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public int MsgSerialNumber
            {
                get
                {
                    int result = 0;
                    // Decoding mirrors MsgKeepAlive: four bytes are needed, otherwise the result
                    // is 0.
                    if (this.buff.Length >= 4)
                    {
                        result = (this.buff[0] << 24) + (this.buff[1] << 16) + (this.buff[2] << 8) + this.buff[3];
                    }
                    return result;
                }
            }
        }
    }
}
