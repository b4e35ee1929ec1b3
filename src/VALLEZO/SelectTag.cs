/*
 * Unpacks a selected-tag reply. The EPC sits between a three-byte header and a final byte, and
 * that final byte carries both the RSSI index and a high antenna bit.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO {
    class SelectTag : BaseMessage {
        public SelectTag() {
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

        

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            public byte[] EPC
            {
                get
                {
                    byte[] bts = null;
                    if (buff.Length > 4)
                    {
                        // Drops the three header bytes and the last byte; a 16-byte payload gives
                        // a 12-byte EPC from indices 3 to 14.
                        int len = buff.Length - 4;

                        bts = new byte[len];
                        Array.Copy(buff, 3, bts, 0, len);
                    }
                    return bts;
                }
            }
            /// <summary>
            /// Antestate of the single pass label.|单次通过标签的天线状态。
            /// </summary>
            public byte Antenna
            {
                get
                {
                    // The low two bits of byte 0 give 0 to 3, and bit 7 of the last byte adds 4.
                    // For example, byte 0 of 0x03 with a last byte of 0x85 gives 7.
                    byte v = 0;
                    if (buff.Length >= 1)
                        v =(byte)(buff[0]&0x03);
                    byte lastByte = buff[buff.Length - 1];
                    if ((lastByte & 0x80) > 0) v += 4;

                    return v;
                }
            }
            /// <summary>
            /// RSSI at the time of the tag. Need use RSSIDictionary转换|标签时的RSSI。需要使用RSSIDictionary转换
            /// </summary>
            public int RSSI
            {
                get
                {
                    // Bit 7 belongs to the antenna, so it is cleared before the lookup; 0x85 reads
                    // index 5 of RSSIDictionary.List.
                    byte v = buff[buff.Length - 1];
                    if ((v & 0x80) > 0) v = (byte)(v & 0x7F);
                    return RSSIDictionary.List[v];
                }
            }
           
        }


    }
}
