/*
 * Sends the given MAC bytes as the request body and reads the reader's one-byte configuration
 * result from the reply.
 */
namespace ReaderAPI.Protocol.GRP
{
    internal class Gate_CtrbMacConfig : BaseMessage
    {
        public Gate_CtrbMacConfig(byte[] mac)
        {
            // Keeps the caller's array rather than a copy, so changing it before TransmitterData
            // is read changes the frame sent; a null array gives an empty body.
            msgBody = mac;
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
                    byte result = 0;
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
