/*
 * Starts a tag inventory with a 2-byte big-endian count and parses each tag report: a 2-byte word
 * whose top five bits give the EPC length in words, the EPC, an optional TID, then RSSI and
 * antenna bytes at the end.
 */
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgTagInventory : BaseMessage {
        /// <summary>
        /// 连续盘存
        /// </summary>
        public MsgTagInventory() {
            msgBody = new byte[2];
            msgBody[0] = 0x00;
            msgBody[1] = 0x00;
            isReturn = false;
        }

        /// <summary>
        /// The count goes out big-endian: 300 is sent as 0x01, 0x2C. Zero gives the same body as
        /// the parameterless constructor.
        /// </summary>
        public MsgTagInventory(ushort inventoryCount) {
            msgBody = new byte[2];
            msgBody[0] = (byte)((inventoryCount >> 8) & 0xFF);
            msgBody[1] = (byte)(inventoryCount & 0xFF);
            isReturn = false;
        }

        public ReceivedInfo ReceivedMessage {
            get {
                if(msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : Core.ReceivedInfo {
            private int epcLen = 0;

            public ReceivedInfo(byte[] buff) : base(buff) {
                // The top five bits of the first byte count 16-bit words, so 0x30 gives 6 words, a
                // 12-byte EPC; a body under two bytes leaves it at zero.
                if(buff.Length >= 2)
                    epcLen = (buff[0] >> 3) << 1;
            }

            /// <summary>
            /// EPC
            /// </summary>
            public byte[] EPC {
                get {
                    byte[] data = new byte[epcLen];
                    // A report too short for the EPC yields a zeroed array of epcLen bytes, not
                    // null.
                    if(buff.Length >= 2 + epcLen)
                        System.Array.Copy(buff, 2, data, 0, epcLen);
                    return data;
                }
            }

            /// <summary>
            /// TID
            /// </summary>
            public byte[] TID {
                get {
                    byte[] data = null;
                    // The TID is whatever lies between the EPC and the 3 trailing bytes: a 12-byte
                    // EPC in a 29-byte report gives 29 - 12 - 5 = 12 bytes.
                    if(epcLen + 5 < buff.Length) {
                        data = new byte[buff.Length - epcLen - 5];
                        System.Array.Copy(buff, 2 + epcLen, data, 0, data.Length);
                    }
                    return data;
                }
            }

            /// <summary>
            /// RSSI(Received signal strength indication)
            /// </summary>
            public double RSSI {
                get {
                    double ret = 0;
                    byte[] rssiBytes = null;
                    if(buff.Length >= 3) {
                        rssiBytes = new byte[2];
                        // The byte three from the end is the high byte and the next one the low
                        // byte, read as signed tenths on a little-endian machine: 0xFC, 0x18 is
                        // -1000, giving -100.0.
                        rssiBytes[0] = buff[buff.Length - 2];
                        rssiBytes[1] = buff[buff.Length - 3];
                        short tenths = BitConverter.ToInt16(rssiBytes, 0);
                        ret = tenths / 10d;
                    }
                    return ret;
                }
            }

            /// <summary>
            /// Antenna
            /// </summary>
            public byte Antenna {
                get {
                    byte ret = 0;
                    if(buff.Length >= 1)
                        ret = buff[buff.Length - 1];
                    return ret;
                }
            }
        }
    }
}
