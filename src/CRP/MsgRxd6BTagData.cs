/*
 * Parses a tag report in which the first eight bytes are the TID, byte 8 is the antenna, and a run
 * of tag-value fields starts at byte 9. The constructor walks those fields once and stores their
 * values. Field 0x01 is a one-byte RSSI code, 0x02 a one-byte read result, and 0x03 user data with
 * a one-byte length. Parsing stops quietly at a truncated field and keeps whatever was read before
 * it.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgRxd6BTagData : BaseMessageNotification
    {
        public MsgRxd6BTagData()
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
            byte[] rssi;
            byte tagReadResult;
            byte[] tid;
            byte[] user;
            byte[] reserved;

            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
                // At least 11 bytes are needed before the fields are walked; shorter reports leave
                // rssi, user and tagReadResult unset.
                if (this.buff.Length >= 11)
                {
                    process(9);
                }
            }

            private void process(int p)
            {
                // Each pass of the do loop reads one tag byte. A byte matching no case consumes
                // only itself, and the scan moves on to the next byte.
                do
                {
                    byte tag = buff[p];
                    p++;
                    switch (tag)
                    {
                        case 0x01:
                            if (p >= buff.Length) return;
                            rssi = new byte[] { buff[p] };
                            p++;
                            break;
                        case 0x02:
                            if (p >= buff.Length) return;
                            tagReadResult = buff[p];
                            p++;
                            break;
                        case 0x03:
                            if (p >= buff.Length) return;
                            int userLen = buff[p];
                            p++;
                            // A length larger than the bytes left ends the parse without copying.
                            if (userLen > buff.Length - p) return;
                            user = new byte[userLen];
                            Array.Copy(buff, p, user, 0, userLen);
                            p = p + userLen;
                            break;
                    }
                } while (p < buff.Length);
            }

            public byte[] EPC
            {
                get
                {
                    return null;
                }
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >=9)
                    {
                        result = this.buff[8];
                    }
                    return result;
                }
            }

            public double RSSI
            {
                get
                {
                    // The code byte holds a mantissa in its low three bits and an exponent above
                    // them. For 0x2A, RN is 2 and RE is 5, so 2^5 * 1.25 = 40; 20 * log10(40) is
                    // about 32.04, and the result is about -77.96.
                    int RN = rssi[0] & 0x07;
                    int RE = rssi[0] >> 3;
                    double result = 20 * Math.Log10((Math.Pow(2, RE) * (1 + (RN / Math.Pow(2, 3))))) - 110;
                    return result;
                }
            }

            public byte[] TID
            {
                get
                {
                    // Each read builds a fresh array from the first eight buffer bytes, left
                    // zero-filled if the buffer is shorter.
                    tid = new byte[8];
                    if (this.buff.Length >= 8)
                    {
                        Array.Copy(this.buff, 0, tid, 0, 8);
                    }
                    return this.tid;
                }
                set
                {
                    this.tid = value;
                }
            }

            public byte[] UserData
            {
                get
                {
                    return this.user;
                }
                set
                {
                    this.user = value;
                }
            }

            public byte TagReadResult
            {
                get
                {
                    return this.tagReadResult;
                }
                set
                {
                    this.tagReadResult = value;
                }
            }

            public byte[] Reserved
            {
                get
                {
                    return this.reserved;
                }
                set
                {
                    this.reserved = value;
                }
            }
        }
    }
}
