/*
 * Queries the reader's RFID capabilities and exposes the fields of the reply. Bytes 0 to 2 hold
 * the minimum power, maximum power and antenna count. Next come a two-byte big-endian frequency
 * count at bytes 3 and 4 with that many bytes, then a two-byte protocol count with its bytes.
 * ReceivedMessage wraps msgBody, and each property parses the buffer on its own.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 获取 RFID 基础信息
    /// </summary>
    class MsgRfidCapabilityQuery : BaseMessage
    {
        /// <summary>
        /// 构造 RFID 基础信息指令
        /// </summary>
        public MsgRfidCapabilityQuery()
        {
           
        }

        /// <summary>
        /// 对返回信息进行解析
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        /// <summary>
        /// 返回信息解析类 
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// Each single-byte field returns 0 when the buffer does not reach it.
            /// </summary>
            public byte MinPower
            {
                get 
                { 
                    byte res = 0;
                    if (buff.Length >= 1) 
                        res = buff[0];
                    return res;
                }
            }

            public byte MaxPower
            {
                get 
                {
                    byte res = 0; 
                    if (buff.Length >= 2) 
                        res = buff[1];
                    return res;
                }
            }

            public byte AntennaCount
            {
                get
                {
                    byte res = 0;
                    if (buff.Length >= 3)
                        res = buff[2];
                    return res;
                }
            }

            public byte[] FreqList
            {
                get
                {
                    byte[] res = null;
                    if (buff.Length >= 5)
                    {
                        // If the buffer is shorter than 5 + len, the array is still returned at
                        // full size but left all zero. Example: bytes 3 and 4 of 00 04 with nine
                        // or more bytes copy indexes 5 to 8.
                        int len = (buff[3] << 8) + buff[4];
                        res = new byte[len];
                        if (buff.Length >= len + 5)
                        {
                            Array.Copy(buff, 5, res, 0, len);
                        }
                    }
                    return res;
                }
            }

            public byte[] RfidProtocolList
            {
                get
                {
                    byte[] res = null;
                    if (buff.Length >= 5)
                    {
                        // The protocol count sits right after the frequency list, at freqLen+5 and
                        // freqLen+6, and its data starts at freqLen+7. Example: with freqLen 4,
                        // the count is at bytes 9 and 10 and the data starts at 11.
                        int freqLen = (buff[3] << 8) + buff[4];
                        res = new byte[freqLen];
                        if (buff.Length >= freqLen + 7)
                        {
                            int protocolLen = (buff[freqLen + 5] << 8) + buff[freqLen + 6];
                            res = new byte[protocolLen];
                            // If only the frequency part fits, the result is a zero-filled array
                            // sized by the frequency count. If the protocol count fits but its
                            // data does not, the array is zero-filled at the protocol count.
                            if (buff.Length >= protocolLen + freqLen + 7)
                            {
                                Array.Copy(buff, freqLen + 7, res, 0, protocolLen);
                            }
                        }
                    }
                    return res;
                }
            }
        }
    }
}
