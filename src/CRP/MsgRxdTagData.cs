/*
 * Parses a tag report that starts with a two-byte big-endian EPC length followed by the EPC bytes;
 * the antenna sits at epcLen + 4 and the tag-value fields begin at epcLen + 5. The constructor
 * walks those fields once, filling RSSI, read result, TID, user data and reserved bytes. EPC and
 * Antenna are instead recomputed from the buffer on each read. For an EPC length of 12, the EPC
 * occupies bytes 2 to 13, the antenna is byte 16 and the fields start at byte 17.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgRxdTagData : BaseMessageNotification
    {
        public MsgRxdTagData()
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
                if (this.buff.Length >= 2)
                {
                    int epcLen = (this.buff[0] << 8) + this.buff[1];
                    // Fields are walked only when at least one byte exists past the antenna;
                    // otherwise every field keeps its default.
                    if (this.buff.Length > epcLen + 5)
                    {
                        process(epcLen + 5);
                    }
                }
            }

            private void process(int p)
            {
                // Each pass reads a tag byte, and unknown tags consume only that byte. A value
                // that would run past the end of the buffer stops parsing, keeping the fields
                // already set.
                do
                {
                    byte tag = buff[p];
                    p++;
                    switch (tag)
                    {
                        // Tags 0x01 and 0x02 carry a single value byte.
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
                        // Tags 0x03, 0x04 and 0x05 carry a two-byte big-endian length followed by
                        // that many bytes; for example, 03 00 02 AA BB gives the TID AA BB.
                        case 0x03:
                            if (p + 1 >= buff.Length) return;
                            int tidLen = (buff[p] << 8) + buff[p + 1];
                            p = p + 2;
                            // The length is checked against the bytes left, so Array.Copy never
                            // reads past the end.
                            if (tidLen > buff.Length - p) return;
                            tid = new byte[tidLen];
                            Array.Copy(buff, p, tid, 0, tidLen);
                            p = p + tidLen;
                            break;
                        case 0x04:
                            if (p + 1 >= buff.Length) return;
                            int userLen = (buff[p] << 8) + buff[p + 1];
                            p = p + 2;
                            if (userLen > buff.Length - p) return;
                            user = new byte[userLen];
                            Array.Copy(buff, p, user, 0, userLen);
                            p = p + userLen;
                            break;
                        case 0x05:
                            if (p + 1 >= buff.Length) return;
                            int reservedLen = (buff[p] << 8) + buff[p + 1];
                            p = p + 2;
                            if (reservedLen > buff.Length - p) return;
                            reserved = new byte[reservedLen];
                            Array.Copy(buff, p, reserved, 0, reservedLen);
                            p = p + reservedLen;
                            break;
                    }
                } while (p < buff.Length);
            }

            public byte[] EPC
            {
                get
                {
                    byte[] result = null;
                    if (this.buff.Length >= 2)
                    {
                        int epcLen = (this.buff[0] << 8) + this.buff[1];
                        // The whole EPC must be present: a short buffer gives null, and a length
                        // of 0 gives an empty array.
                        if(this.buff.Length>=epcLen+2)
                        {
                            result = new byte[epcLen];
                            Array.Copy(this.buff, 2, result, 0, epcLen);
                        }
                    }
                    return result;
                }
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >= 2)
                    {
                        int epcLen = (this.buff[0] << 8) + this.buff[1];
                        // The antenna byte is read at epcLen + 4, and 0 is returned when the
                        // buffer stops before it.
                        if (this.buff.Length >= epcLen + 5)
                        {
                            result = this.buff[epcLen + 4];
                        }
                    }
                    return result;
                }
            }

            public double RSSI
            {
                get
                {
                    // The low three bits are the mantissa and the rest the exponent, so 0x2A gives
                    // 20 * log10(2^5 * 1.25) - 110, about -77.96.
                    int RN = rssi[0] & 0x07;
                    int RE = rssi[0] >> 3;
                    double result = 20 * Math.Log10((Math.Pow(2, RE) * (1 + (RN / Math.Pow(2, 3)))))-110;
                    return result;
                }
            }

            public byte[] TID
            {
                get
                {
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
