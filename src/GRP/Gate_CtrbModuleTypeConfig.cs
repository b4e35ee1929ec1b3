/*
 * Sends one protocol code as the request body and reads back the reader's one-byte configuration
 * result.
 */
namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbModuleTypeConfig:BaseMessage
    {
        public Gate_CtrbModuleTypeConfig(ProtocolVersion protocol)
        {
            msgBody = new byte[1];

            // The body byte is the enum's numeric value cast to byte, so it depends on how
            // ProtocolVersion numbers its members; only the low 8 bits are kept.
            msgBody[0] = (byte)protocol;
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

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 读写器配置结果，0x00成功，0xXX失败
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result=0;
                    if (buff.Length < 1)
                    {
                    }
                    else
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
