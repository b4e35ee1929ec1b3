/*
 * Sends a query with an empty body and reads the reader's protocol from the reply.
 */
namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbModuleTypeQuery : BaseMessage
    {
        public Gate_CtrbModuleTypeQuery()
        {
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);

                if (buff == null) return null;

                return new ReceivedInfo(buff);
            }
        }

        /// <summary>
        /// 报文数据对象
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 读写器支持的协议
            /// </summary>
            public ProtocolVersion Protocol
            {
                get
                {
                    ProtocolVersion result = ProtocolVersion.Unknown;
                    // Only a 2-byte body is read, its second byte cast to ProtocolVersion. Other
                    // lengths give Unknown, and a byte with no named enum value is still returned
                    // as that number.
                    if (buff.Length == 2)
                    {
                        result = (ProtocolVersion)buff[1];
                    }

                    return result;
                }
            }
        }
    }
}
