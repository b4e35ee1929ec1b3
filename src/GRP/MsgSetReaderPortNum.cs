/*
 * Sends a reader port number as a one-byte body and reads back a one-byte configuration result.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgSetReaderPortNum : BaseMessage
        {
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff) : base(buff) { }
                /// <summary>
                /// 配置结果
                /// </summary>
                public byte ConfigResult
                {
                    get
                    {
                        byte result = 0;
                        // An empty payload reads as 0, so it cannot be told apart from a reply
                        // byte of 0.
                        if (buff.Length >= 1)
                        {
                            result = buff[0];
                        }
                        return result;
                    }
                }
            }

            public MsgSetReaderPortNum(byte portnum)
            {
                msgBody = new byte[] { portnum };
            }

            public new ReceivedInfo ReceivedMessage
            {
                get
                {
                    // rxData is decoded again on each access, and the result is null when no
                    // payload is decoded.
                    byte[] buff = Decode.getRxMessageData(rxData);
                    if (buff == null)
                        return null;
                    return new ReceivedInfo(buff);
                }

            }
        }
}
