/*
 * Decodes the reader's capability reply. Minimum power, maximum power and antenna count occupy the
 * first three bytes, followed by a frequency list and a protocol list, each led by a two-byte
 * big-endian length. The request has no body. With a frequency length of 3, the channels sit at
 * bytes 5 to 7, the protocol length at bytes 8 and 9, and the protocols start at byte 10.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgRfidCapabilityQuery:BaseMessage
    {
        public MsgRfidCapabilityQuery()
        { }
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

            public byte MinPower
            {
                get
                {
                    byte result = 0;
                    // Each single-byte field returns 0 when the buffer is too short to hold it.
                    if (this.buff.Length >= 1)
                        result = this.buff[0];
                    return result;
                }
            }

            public byte MaxPower
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >= 2)
                        result = this.buff[1];
                    return result;
                }
            }

            public byte AntennaCount
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >= 3)
                        result = this.buff[2];
                    return result;
                }
            }

            public byte[] FreqList
            {
                get
                {
                    byte[] result = null;
                    // With fewer than five bytes there is no length field and the result is null.
                    // A declared length longer than the bytes that follow still returns an array
                    // of that length, left all zero.
                    if (this.buff.Length >= 5)
                    {
                        int freqListLen = (this.buff[3] << 8) + this.buff[4];
                        result = new byte[freqListLen];
                        if(this.buff.Length>=freqListLen+5)
                            Array.Copy(this.buff, 5, result, 0, freqListLen);
                    }
                    return result;
                }
            }

            public byte[] RfidProtocolList
            {
                get
                {
                    byte[] result = null;
                    if (this.buff.Length >= 5)
                    {
                        int freqListLen = (this.buff[3] << 8) + this.buff[4];
                        // No protocol list length field after the frequency list: an empty list.
                        result = new byte[0];

                        // The protocol length sits right after the frequency list, at freqListLen
                        // + 5 and + 6, and its data starts at freqListLen + 7. A short buffer
                        // gives a zero-filled array of the declared length.
                        if (this.buff.Length >= freqListLen + 7)
                        {
                            int rfidProtocolListLen = (this.buff[freqListLen + 5] << 8) + this.buff[freqListLen + 6];
                            result = new byte[rfidProtocolListLen];
                            if (this.buff.Length >= rfidProtocolListLen + freqListLen + 7)
                            {
                                Array.Copy(this.buff, freqListLen + 7, result, 0, rfidProtocolListLen);
                            }
                        }
                    }
                    return result;
                }
            }
        }
    }
}
