/*
 * Interprets a reply whose payload is a result byte, a flag byte and a two-byte value. A result of
 * 0 means Success, and isEnable and RSSI read the later bytes at fixed offsets.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    class GetRSSISwitch : BaseMessage
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GetRSSISwitch() { }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply means Timeout. A result byte of 0 means Success and other values mean
                // Failed. A reply too short to hold a payload is Failed too.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;

            }
            set { statusCode = value; }
        }

        /// <summary>
        /// 收到的数据
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // A fresh payload copy on each read; null for frames under 9 bytes.
                byte[] msg = Decode.getRxMessageData(rxData);
                if (msg == null)
                    return null;
                return new ReceivedInfo(msg);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            /// <summary>
            /// 设置结果
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte s = 0;
                    if (buff.Length < 1)
                        return s;
                    // Payload byte 0. An empty payload also reads as 0.
                    s = buff[0];
                    return s;
                }
            }

            public bool isEnable
            {
                get
                {
                    bool value = false;
                    if (buff.Length > 1)
                    {
                        // Only the exact value 0x01 counts as true; any other byte, or a missing
                        // one, gives false.
                        value = buff[1] == 0x01;
                    }
                    return value;
                }
            }

            public ushort RSSI
            {
                get
                {
                    ushort value = 0;
                    if (buff.Length > 3)
                    {
                        // Big-endian over bytes 2 and 3, so 0x01 0x2C gives 300. Payloads under 4
                        // bytes give 0.
                        value = (ushort)((buff[2] << 8) + buff[3]);
                    }
                    return value;
                }
            }
        }
    }
}
