/*
 * Parses one tag report from real-time inventory. The payload's last byte packs the antenna's high
 * bit (0x80) with a seven-bit RSSI index. The low two bits of byte 0 give the rest of the antenna
 * number, and the EPC sits between the first three bytes and that last byte.
 */
namespace ReaderAPI.Protocol.GRP
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 标签实时盘存通知命令
    /// </summary>
    internal class RxdRealTimeInventory : BaseMessage
    {
        public RxdRealTimeInventory()
            : base()
        {
        }

        #region 属性
        /// <summary>
        /// 获取返回的消息
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                var buff = Protocol.GRP.Decode.getRxMessageData(rxData);
                if (buff == null)
                {
                    return null;
                }

                return new ReceivedInfo(buff);
            }
        }
        #endregion

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 获取 读出的标签的EPC数据
            /// </summary>
            public byte[] EPC
            {
                get
                {
                    byte[] result = null;
                    if (buff.Length > 4)
                    {
                        // The EPC excludes the three leading bytes and the trailing byte. For
                        // example, a 10-byte payload gives a 6-byte EPC from offsets 3 to 8, and a
                        // payload of four bytes or fewer gives null.
                        int len = buff.Length - 4;
                        result = new byte[len];
                        Array.Copy(buff, 3, result, 0, len);
                    }

                    return result;
                }
            }

            /// <summary>
            /// 天线号
            /// </summary>
            public byte Antenna
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                        result = (byte)(buff[0] & 0x03);
                    byte rssi = buff[buff.Length - 1];
                    // For example, byte 0 = 0x02 with last byte 0x85 gives antenna 2 + 4 = 6; the
                    // full range is 0 to 7.
                    if ((rssi & 0x80) > 0)
                        result += 4;

                    return result;
                }
            }

            /// <summary>
            /// 该标签在该天线下的RSSI
            /// </summary>
            public int RSSI
            {
                get
                {
                    byte rssi = buff[buff.Length - 1];
                    // Only the high bit is cleared, so 0x85 becomes index 5 into
                    // LRP.RSSIDictionary.List, and the looked-up value is returned unchanged.
                    if ((rssi & 0x80) > 0)
                        rssi &= 0x7F;

                    return ReaderAPI.Protocol.LRP.RSSIDictionary.List[rssi];
                }
            }
        }
    }
}
