namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// GPI查询    
    /// </summary>
    internal class GpiQuery : BaseMessage
    {
        public GpiQuery()
            : base()
        {
            // The code table knows this command only by its prefixed name, Gate_GpiQuery (0x64).
            this.msgType = MessageType.msgClass["Gate_GpiQuery"];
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
            /// 获取 GPI每个通道的输入电平状态    
            /// </summary>
            public byte[] GpiLevels
            {
                get
                {
                    // The payload is returned as is, one byte per GPI channel.
                    return buff;
                }
            }
        }
    }
}
