/*
 * Starts a single inventory round with a 2-byte big-endian timeout and parses tag reports laid out
 * exactly as MsgTagInventory parses them. Unlike that message it leaves isReturn unchanged.
 */
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    /// <summary>
    /// 单次盘存
    /// </summary>
    internal class MsgTagInventory_Single : BaseMessage {
        public MsgTagInventory_Single() {
            // Same body as passing 1000 to the other constructor, since 0x03E8 is 1000.
            msgBody = new byte[] { 0x03, 0xE8 };
        }

        public MsgTagInventory_Single(ushort timeout) {
            msgBody = new byte[2];
            msgBody[0] = (byte)((timeout >> 8) & 0xFF);
            msgBody[1] = (byte)(timeout & 0xFF);
        }

        public ReceivedInfo ReceivedMessage {
            get {
                if(msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            private int epcLen = 0;

            public ReceivedInfo(byte[] buff) : base(buff) {
                // A first byte of 0x20 gives 4 words, an 8-byte EPC.
                if(buff.Length >= 2)
                    epcLen = (buff[0] >> 3) << 1;
            }

            /// <summary>
            /// EPC
            /// </summary>
            public byte[] EPC {
                get {
                    byte[] data = new byte[epcLen];
                    // If the report is shorter than 2 + epcLen, the zeroed array is returned as it
                    // is.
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
                    // Null when no bytes sit between the EPC and the trailing RSSI and antenna
                    // bytes: an 8-byte EPC in a 13-byte report leaves 13 - 8 - 5 = 0.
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
                        // A positive case: 0x03 then 0xE8 in these positions reads as 1000 tenths,
                        // 100.0.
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
                    // The last byte is the antenna; an empty report gives 0.
                    if(buff.Length >= 1)
                        ret = buff[buff.Length - 1];
                    return ret;
                }
            }
        }
    }
}
