/*
 * Drives one GPO port to a level. The two-byte body is the port followed by the level, both passed
 * through unchanged. ConfigResult is the reply's first byte, or 0 for an empty reply, and
 * ReceivedMessage is null when Decode.getRxMessageData yields null.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_GpoConfig : BaseMessage
    {
        public Gate_GpoConfig(byte port, byte level)
        {
            msgBody = new byte[2];
            msgBody[0] = port;
            msgBody[1] = level;
        }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);
                if (data == null)
                    return null;
                else
                    return new ReceivedInfo(data);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }
            public byte ConfigResult
            {
                get
                {
                    byte value = 0;
                    if (buff.Length >= 1)
                    {
                        value = buff[0];
                    }
                    return value;
                }
            }
        }
    }
}
