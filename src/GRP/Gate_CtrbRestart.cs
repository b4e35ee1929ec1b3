/*
 * Sends a restart request with an empty body and reads the reader's one-byte configuration result
 * from the reply body.
 */
namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbRestart : BaseMessage
    {
        public Gate_CtrbRestart()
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
                    // A body from ReceivedMessage always has at least one byte, because
                    // getRxMessageData returns null for empty bodies; the 0 default matches the
                    // success value.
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
