/*
 * Requests and parses buffered tag records. The three-byte body starts as zeros, and isReturn is
 * set to false. When OnExecuting fires, the handler copies two bytes from the frame currently held
 * in rxData into body bytes 1 and 2. ReceivedInfo reads a fixed header of tag count, time,
 * channel, direction and EPC length. It then reads EPC, PC, antenna, RSSI and an optional TID
 * block, all at offsets that shift by that EPC length.
 */
using ReaderAPI.Core;
using System;

namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 缓存数据通知
    /// </summary>
    internal class Gate_RxdBufData : BaseMessage
    {
        public Gate_RxdBufData() : base()
        {
            msgBody = new byte[] { 0x00, 0x00, 0x00 };
            isReturn = false;

            // The handler is attached once per instance, so each raise of OnExecuting refreshes
            // body bytes 1 and 2 from rxData.
            OnExecuting += new EventHandler(Gate_RxdBufData_OnExecuting);
        }

        void Gate_RxdBufData_OnExecuting(object sender, EventArgs e)
        {
            // With no held frame, body bytes 1 and 2 keep their zeros.
            if (rxData != null)
            {
                Array.Copy(rxData, 5, msgBody, 1, 2);
            }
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
            /// <summary>
            /// EPC length comes from payload bytes 8 and 9, big-endian. It stays 0 when the payload
            /// is shorter than 10 bytes, and every later offset is 10 plus this value.
            /// </summary>
            int epcLen;

            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
                if (buff.Length >= 10)
                {
                    epcLen = (buff[8] << 8) + buff[9];
                }
            }

            /// <summary>
            /// 获取 标签数量    
            /// </summary>
            public ushort TagNUM {
                get {
                    ushort tagNum = 0;

                    if (buff.Length >= 2)
                    {
                        // Tag count comes from bytes 0 and 1, big-endian; for example, 0x01, 0x2C
                        // give 300.
                        tagNum = (ushort)((buff[0] << 8) + buff[1]);
                    }

                    return tagNum;
                }
            }

            /// <summary>
            /// 获取 本地时间（UTC于1970年1月1日的便捷秒数）    
            /// </summary>
            public DateTime Time {
                get {
                    DateTime result = DateTime.MinValue;

                    byte[] time = null;
                    if (buff.Length >= 6)
                    {
                        time = new byte[4];
                        Array.Copy(buff, 2, time, 0, 4);
                        // Seconds are read as four big-endian bytes at offset 2 and added to the
                        // fixed epoch below. The resulting DateTime has Kind Unspecified, and a
                        // payload under six bytes gives DateTime.MinValue.
                        int seconds = (time[0] << 24) + (time[1] << 16) + (time[2] << 8) + time[3];
                        result = new DateTime(1970, 1, 1).AddSeconds(seconds);
                    }

                    return result;
                }
            }

            /// <summary>
            /// 获取 车辆进出通道号    
            /// </summary>
            public byte Chanel {
                get {
                    byte result = 0;
                    if (buff.Length >= 7)
                    {
                        result = buff[6];
                    }
                    return result;
                }
            }

            /// <summary>
            /// 获取 车辆进出方向    
            /// </summary>
            public byte InOutState {
                get {
                    byte result = 0;
                    if (buff.Length >= 8)
                    {
                        result = buff[7];
                    }
                    return result;
                }
            }
            /// <summary>
            /// 获取 EPC数据    
            /// </summary>
            public byte[] EPC {
                get {
                    byte[] result = null;
                    // For example, with epcLen 12 the EPC is bytes 10 to 21, PC is 22 and 23, the
                    // antenna is 24, RSSI is 25 and 26, and the TID block starts at 27.
                    if (buff.Length >= 10 + epcLen)
                    {
                        result = new byte[epcLen];
                        Array.Copy(buff, 10, result, 0, result.Length);
                    }
                    return result;
                }
            }

            /// <summary>
            /// 获取 PC    
            /// </summary>
            public byte[] PC {
                get {
                    byte[] result = null;
                    if (buff.Length >= 12 + epcLen)
                    {
                        result = new byte[2];
                        Array.Copy(buff, 10 + epcLen, result, 0, 2);
                    }
                    return result;
                }
            }

            /// <summary>
            /// 获取 天线号     
            /// </summary>
            public byte Antenna {
                get {
                    byte result = 0;
                    if (buff.Length >= 13 + epcLen)
                        result = buff[12 + epcLen];
                    return result;
                }
            }
            /// <summary>
            /// 获取 标签的RSSI
            /// </summary>
            public double RSSI {
                get {
                    double result = 0;
                    if (buff.Length >= 15 + epcLen)
                    {
                        byte[] rssi = new byte[2];
                        // The two RSSI bytes go into the array reversed, so on a little-endian
                        // host BitConverter.ToInt16 reads byte 13+epcLen as the high byte. For
                        // example, 0xFF, 0x38 gives -200, so RSSI is -20.0.
                        rssi[1] = buff[13 + epcLen];
                        rssi[0] = buff[14 + epcLen];
                        result = BitConverter.ToInt16(rssi, 0) / 10.0;
                    }

                    return result;
                }
            }

            public byte[] TID
            {
                get
                {
                    byte[] tid = null;
                    if (buff.Length >= 19 + epcLen)
                    { 
                        int start = 15 + epcLen;
                        // The TID is read only when a 0x00 byte is followed by 0x03, then a
                        // two-byte big-endian length, then the TID bytes. Any other marker, or a
                        // payload under 19+epcLen bytes, gives null.
                        if (buff[start] == 0x00)
                        {
                            start += 1;
                            if (buff[start] == 0x03)
                            {
                                tid = new byte[(buff[start + 1] << 8) + buff[start + 2]];
                                start += 3;
                                Array.Copy(buff, start, tid, 0, tid.Length);
                            }
                        }
                    }

                    return tid;
                }
            }
        }
    }
}
