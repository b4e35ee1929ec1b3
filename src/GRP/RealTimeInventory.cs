/*
 * Starts a real-time inventory with a one-byte repeat value and reads back a summary reply. The
 * antenna is in byte 0, a 16-bit round time in bytes 1 and 2, and a 32-bit total read count in
 * bytes 3 to 6, both big-endian.
 */
namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 标签实时盘存命令
    /// </summary>
    internal class RealTimeInventory : BaseMessage
    {
        public RealTimeInventory(byte repeat)
            : base()
        {
            msgBody = new byte[] { repeat };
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
            /// 获取 天线
            /// </summary>
            public byte Antenna
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                        result = buff[0];

                    return result;
                }
            }

            /// <summary>
            /// 获取 本轮盘存时间（毫秒）    
            /// </summary>
            public ushort ReadRate
            {
                get
                {
                    ushort result = 0;

                    if (buff.Length >= 3)
                    {
                        // For example, bytes 0x01, 0xF4 give 500. A payload under three bytes
                        // gives 0.
                        result = (ushort)((buff[1] << 8) + buff[2]);
                    }

                    return result;
                }
            }

            /// <summary>
            /// 获取 总盘存次数    
            /// </summary>
            public uint TotalRead
            {
                get
                {
                    uint result = 0;

                    if (buff.Length >= 7)
                    {
                        // When byte 3 is 0x80 or higher, the int sum turns negative, but the uint
                        // cast keeps the same 32 bits, so the count comes out right in the default
                        // unchecked context. A payload under seven bytes gives 0.
                        result = (uint)((buff[3] << 24) + (buff[4] << 16) + (buff[5] << 8) + buff[6]);
                    }

                    return result;
                }
            }
        }
    }
}
