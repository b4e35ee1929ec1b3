/*
 * Sends a read request for TID and user data and unpacks the tag record from the reply payload.
 * The payload is a chain of length-prefixed fields: byte 2 gives the EPC length, the byte after
 * the EPC gives the TID length, and the byte after the TID gives the user length. Each getter
 * therefore walks the earlier prefixes to find its own field. Any reply counts as Success, and a
 * getter returns null when the payload is too short for its field.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO {
    class GeneralRead:BaseMessage {
        public GeneralRead() { }
        /// <summary>
        /// The body is four zero bytes, then the TID length, a two-byte user address and the user
        /// length; useraddr must hold at least two bytes.
        /// </summary>
        public GeneralRead(byte tidlen, byte[] useraddr, byte userlen) {
            msgBody = new byte[] {
                0, 0, 0, 0,
                tidlen,
                useraddr[0],
                useraddr[1],
                userlen
            };
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                statusCode = MsgStatusCode.Success;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            public byte Antenna {
                get {
                    byte v = 0;
                    // Byte 1 carries the antenna; byte 0 is not read by any getter here.
                    if (buff.Length >= 2)
                        v = buff[1];
                    return v;
                }
            }
            public byte[] EPC {
                get {
                    byte[] bts = null;
                    // Needs more than four bytes even though the length byte is at index 2; the
                    // EPC itself starts at index 3.
                    if (buff.Length > 4) {
                        int len = buff[2];
                        if (3 + len <= buff.Length) {
                            bts =new byte[len];
                            Array.Copy(buff, 3, bts, 0, len);
                        }
                    }
                    return bts;
                }
            }

            public byte[] TID {
                get {
                    byte[] bts = null;
                    // With an EPC length L, the TID length sits at 3 + L and the TID starts at 4 +
                    // L. For example, L = 12 and a TID length of 12 put the TID at indices 16 to
                    // 27.
                    if (buff.Length > 3 && buff.Length > (3 + buff[2])) {
                        int len = buff[(buff[2] + 3)];
                        if (4 + buff[2] + len <= buff.Length) {
                            bts = new byte[len];
                            Array.Copy(buff, (4 + buff[2]), bts, 0, len);
                        }
                    }
                    return bts;
                }
            }

            public byte[] USER {
                get {
                    byte[] bts = null;
                    // The user length comes after both earlier fields, at 4 + L + T, and the data
                    // starts at 5 + L + T. Continuing the example, the length is at 28 and the
                    // data starts at 29.
                    if (buff.Length > 3 && buff.Length > (3 + buff[2])
                        && buff.Length > (4 + buff[2] + buff[(buff[2] + 3)])) {
                        int len = buff[(4 + buff[2] + buff[(buff[2] + 3)])];
                        if (5 + buff[2] + buff[(buff[2] + 3)] + len <= buff.Length) {
                            bts = new byte[len];
                            Array.Copy(buff, (5 + buff[2] + buff[(buff[2] + 3)]), bts, 0, len);
                        }
                    }
                    return bts;
                }
            }
          
        }


    }
}
