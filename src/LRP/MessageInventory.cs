/*
 * Defines the inventory commands and the tag and summary replies they decode. Commands set msgBody
 * in their constructors, from a one-byte repeat count up to FastInventory's 29-byte antenna
 * schedule, and each nested ReceivedInfo reads the payload that Decode.getRxMessageData cuts from
 * rxData. Tag payloads keep antenna bits in byte 0, the EPC from byte 3 and an RSSI byte last,
 * mapped to a value through RSSIDictionary.List. Properties that test for a 7-byte payload read it
 * as counters instead. The Rxd classes set no body and only parse payloads.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    using EntityClass;
    /// <summary>
    /// Trigger RFID to query one chip
    /// </summary>
    class RealTimeInventory : BaseMessage
    {
        /// <summary>
        /// RealTimeInventory's Constructor
        /// </summary>
        public RealTimeInventory()
            : base()
        {
            // Body is one byte; the parameterless form uses 0x01 and the other constructor the
            // caller's value.
            msgBody = new byte[1] { 0x01 };
        }

        public RealTimeInventory(byte repeat)
            : base()
        {
            msgBody = new byte[1] { repeat };
        }

        /// <summary>
        /// Get RFID Chip Message
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] Data = Decode.getRxMessageData(rxData);
                // A reply with no payload, such as a frame of MsgMinLen bytes, gives null; the
                // properties below do not check for that themselves.
                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Received RealTimeInventory's RFID Chip Message Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;

                    // The low two bits of byte 0 give antennas 0 to 3, and the top bit of the last
                    // byte adds 4: byte 0 = 0x02 with last byte 0x85 gives 6.
                    if (buff.Length >= 1)
                        result = (byte)(buff[0] & 0x03);

                    if ((buff[buff.Length - 1] & 0x80) != 0) // 8 antenna
                        result += 0x04;
                    return result;
                }
            }

            public byte[] EPC
            {
                get
                {
                    byte[] data = null;

                    if (buff.Length > 4)
                    {
                        // The EPC runs from byte 3 up to but not including the last byte, skipping
                        // bytes 1 and 2: a 16-byte payload gives 12 EPC bytes.
                        int length = buff.Length - 4;
                        data = new byte[length];
                        Array.Copy(buff, 3, data, 0, length);
                    }
                    return data;
                }
            }

            public int RSSI
            {
                get
                {
                    // Masking with 0x7F drops the antenna flag bit, so a last byte of 0x85 looks
                    // up entry 5 of RSSIDictionary.List.
                    byte rssi = (byte)(buff[buff.Length - 1] & 0x7f);
                    return RSSIDictionary.List[rssi];
                }
            }

            public UInt16 ReadRate
            {
                get
                {
                    UInt16 result = 0;

                    // The 7-byte end-of-round summary carries a 16-bit big-endian rate in bytes 1
                    // and 2.
                    if (buff.Length == 7)
                    {
                        result = (UInt16)((buff[1] << 8) + buff[2]);
                    }
                    return result;
                }
            }

            public UInt32 TotalRead
            {
                get
                {
                    UInt32 result = 0;

                    if (buff.Length == 7)
                    {
                        // Bytes 3 to 6 form a 32-bit big-endian count: 00 00 01 2C gives 300.
                        result = (UInt32)((buff[3] << 24) + (buff[4] << 16) + (buff[5] << 8) + buff[6]);
                    }
                    return result;
                }
            }
        }
    }

    /// <summary>
    /// Send Trigger RFID quering chips
    /// </summary>
    class CustomizedSessionTargetInventory : BaseMessage
    {
        /// <summary>
        /// CustomizedSessionTargetInventory' Constructor
        /// </summary>
        public CustomizedSessionTargetInventory()
            : base()
        {
            // The parameterless form sends session, target and repeat all as 0.
            msgBody = new byte[3];
        }

        public CustomizedSessionTargetInventory(byte session, byte target, byte repeat)
            : base()
        {
            msgBody = new byte[3] { session, target, repeat };
        }

        /// <summary>
        /// Get RFID Chip Message
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] Data = Decode.getRxMessageData(rxData);
                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Received CustomizedSessionTargetInventory's RFID Chip Message Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff) 
            {
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;

                    if (buff.Length >= 1)
                        result = (byte)(buff[0] & 0x03);

                    // Same antenna rule as RealTimeInventory: 0 to 3 from byte 0, plus 4 when the
                    // last byte has 0x80 set.
                    if ((buff[buff.Length - 1] & 0x80) != 0) // 8 antenna
                        result += 0x04;
                    return result;
                }
            }
            public byte[] EPC
            {
                get
                {
                    byte[] data = null;

                    if (buff.Length > 5)
                    {
                        // Length comes from byte 1 as (byte1 / 8) * 2 with integer division, not
                        // from the payload size: 0x30 (48) gives 12 bytes copied from index 3, and
                        // 0x31 gives 12 as well.
                        int length = (buff[1] / 8) * 2;
                        data = new byte[length];
                        Array.Copy(buff, 3, data, 0, length);
                    }
                    return data;
                }
            }

            public int RSSI
            {
                get
                {
                    byte rssi = (byte)(buff[buff.Length - 1] & 0x7f);
                    return RSSIDictionary.List[rssi];
                }
            }

            public int ReadRate
            {
                get
                {
                    // -1 rather than 0 marks a payload that is not the 7-byte summary, unlike
                    // RealTimeInventory.
                    int result = -1;

                    if (buff.Length == 7)
                    {
                        result = (buff[1] << 8) + buff[2];
                    }
                    return result;
                }
            }

            public int TotalRead
            {
                get
                {
                    int result = -1;

                    if (buff.Length == 7)
                    {
                        // Computed in int, so a byte 3 of 0x80 or more gives a negative total.
                        result = (buff[3] << 24) + (buff[4] << 16) + (buff[5] << 8) + buff[6];
                    }
                    return result;
                }
            }
            public byte ErrCode
            {
                get
                {
                    // Starts at 0x10, so only a one-byte payload reports a code; any longer reply
                    // reads as 0x10.
                    byte result = 0x10;

                    if (buff.Length == 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }
    }

    /// <summary>
    /// Sets no body; its reply parsing differs from the other tag replies in that Antenna ignores
    /// the last byte's flag bit and RSSI indexes RSSIDictionary.List with the whole last byte.
    /// </summary>
    class RxdRealTimeInventory : BaseMessage
    {
        public RxdRealTimeInventory()
            : base()
        {
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] Data = Decode.getRxMessageData(rxData);
                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// EPC,Antenna ID,RSSI
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte[] EPC
            {
                get
                {
                    byte[] data = null;

                    if (buff.Length > 4)
                    {
                        // Same EPC slice as RealTimeInventory: from byte 3 to the byte before the
                        // last.
                        int length = buff.Length - 4;
                        data = new byte[length];
                        Array.Copy(buff, 3, data, 0, length);
                    }
                    return data;
                }
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;

                    // Only 0 to 3 are possible here, since there is no last-byte flag check.
                    if (buff.Length >= 1)
                        result = (byte)(buff[0] & 0x03);

                    return result;
                }
            }

            public int RSSI
            {
                get
                {
                    // No 0x7F mask here: a last byte of 0x85 looks up entry 0x85, not 5.
                    return RSSIDictionary.List[buff[buff.Length - 1]];
                }
            }
        }
    }

    class RxdRealTimeInventoryStat : BaseMessage
    {
        public RxdRealTimeInventoryStat()
            : base()
        {
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] Data = Decode.getRxMessageData(rxData);
                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;

                    // Byte 0 is returned whole, with no masking to two bits as in the tag replies.
                    if (buff.Length >= 1)
                        result = buff[0];
                    return result;
                }
            }

            public UInt16 ReadRate
            {
                get
                {
                    UInt16 result = 0;

                    // Needs only three bytes, unlike the exact 7-byte test of the inventory
                    // commands; bytes 1 and 2 are big-endian, so 01 F4 gives 500.
                    if (buff.Length >= 3)
                    {
                        result = (UInt16)((buff[1] << 8) + buff[2]);
                    }
                    return result;
                }
            }

            public UInt32 TotalRead
            {
                get
                {
                    UInt32 result = 0;

                    // Bytes 3 to 6 are a big-endian 32-bit count, read when at least seven bytes
                    // arrived.
                    if (buff.Length >= 7)
                    {
                        result = (UInt32)((buff[3] << 24) + (buff[4] << 16) + (buff[5] << 8) + buff[6]);
                    }
                    return result;
                }
            }
        }
    }

    class RxdRealTimeInventoryError : BaseMessage
    {
        public RxdRealTimeInventoryError()
            : base()
        {
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] Data = Decode.getRxMessageData(rxData);
                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Error Code
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte ErrCode
            {
                get
                {
                    byte result = 0;

                    // The first payload byte is the code; further bytes are ignored.
                    if (buff.Length >= 1)
                        result = buff[0];

                    return result;
                }
            }
        }
    }



    class FastInventory : BaseMessage
    {
        public FastInventory()
            : base()
        {
        }

        /// <summary>
        /// Builds a 29-byte body: bytes 0 to 15 are eight antenna and dwell pairs, 16 to 21 zero,
        /// 22 Session, 23 Target, 24 to 27 zero and 28 Repeat.
        /// </summary>
        public FastInventory(byte ants, GateInventoryModeParameter param)
            : base()
        {
            msgBody = new byte[29];

            int i = 0;
            // Ant && Time
            for (int j = 0; j < 8; j++)
            {
                // i is not reset per slot, so each slot takes the next set bit of ants after the
                // previous one: ants = 0x05 fills slot 0 with 00 01 and slot 1 with 02 01, and
                // slots 2 to 7 become FF 00.
                for (; i < 8;i++ )
                {
                    // ants has only bits 0 to 7, so at most eight slots are filled, and ants = 0
                    // leaves all eight as FF 00.
                    if ((ants   & (1 << i)) > 0)
                    {
                        msgBody[2 * j] = (byte)i;
                        msgBody[2 * j + 1] = 0x01;
                        // Dwell
                        i++;
                        break;
                    }
                }
                // A slot whose dwell is still zero found no further set bit, so it is marked
                // unused with 0xFF.
                if (msgBody[2 * j + 1] == 0x00)
                {
                    msgBody[2*j] = 0xFF;
                    msgBody[2*j+1] = 0x00;
                }

            }


            // The array starts zeroed, so these zero writes leave the bytes unchanged.
            msgBody[2 * 8] = 0x00;
            msgBody[2 * 8 + 1] = 0x00;
            msgBody[2 * 9] = 0x00;
            msgBody[2 * 9 + 1] = 0x00;

            // Select Ref
            msgBody[2 * 10] = 0x00;
            msgBody[2 * 10 + 1] = 0x00;
            msgBody[2 * 11] = 0x00;
            msgBody[2 * 11 + 1] = 0x00;

            // These replace the zeros just written to bytes 22 and 23.
            msgBody[2 * 10 + 2] = param.Session;
            msgBody[2 * 10 + 3] = param.Target;

            msgBody[2 * 11 + 2] = 0x00;
            msgBody[2 * 11 + 3] = 0x00;
            msgBody[2 * 11 + 4] = 0x00;
            msgBody[2 * 11 + 5] = 0x00;

            // Repeat goes in byte 28, the last of the body.
            msgBody[2 * 12 + 4] = param.Repeat;
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Tag payloads decode as in RealTimeInventory, but the 7-byte summary is split
        /// differently, into a 24-bit total and a 32-bit time.
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;

                    if (buff.Length >= 1)
                        result = (byte)(buff[0] & 0x03);

                    if ((buff[buff.Length - 1] & 0x80) != 0) // 8 antenna
                        result += 0x04;
                    return result;
                }
            }

            public byte[] EPC
            {
                get
                {
                    byte[] data = null;

                    if (buff.Length > 4)
                    {
                        int length = buff.Length - 4;
                        data = new byte[length];
                        Array.Copy(buff, 3, data, 0, length);
                    }
                    return data;
                }
            }

            public int RSSI
            {
                get
                {
                    byte rssi = (byte)(buff[buff.Length - 1] & 0x7f);
                    return RSSIDictionary.List[rssi];
                }
            }

            public uint ReadTime
            {
                get
                {
                    uint result = 0;

                    if (buff.Length == 7)
                    {
                        // Bytes 3 to 6, big-endian: 00 00 03 E8 gives 1000.
                        result = (UInt32)((buff[3] << 24) + (buff[4] << 16) + (buff[5] << 8) + (buff[6]));
                    }
                    return result;
                }
            }

            public uint TotalRead
            {
                get
                {
                    uint result = 0;

                    // The 7-byte end summary carries a 24-bit big-endian total in bytes 0 to 2,
                    // ahead of the time that ReadTime reads.
                    if (buff.Length == 7)
                    {
                        result = (UInt32)((buff[0] << 16) + (buff[1] << 8) + (buff[2]));
                    }
                    return result;
                }
            }
        }
    }
}
