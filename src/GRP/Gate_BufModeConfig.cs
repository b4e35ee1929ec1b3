/*
 * Builds the request that switches a buffer mode on or off, and reads back the one-byte result.
 * The constructor fills the inherited msgBody from a Gate_BufModeInfo. ReceivedMessage parses
 * rxData and returns null when Decode.getRxMessageData yields null.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_BufModeConfig : BaseMessage
    {
        public Gate_BufModeConfig(Gate_BufModeInfo bufMode)
        {
            msgBody = new byte[2];
            // Enabled is sent as 1 and disabled as 2, not 0.
            msgBody[0] = bufMode.IsEnable ? (byte)1 : (byte)2;
            // This byte is 1 only when OffLineDataCount is 0, and 0 for any other count. The count
            // itself is not sent.
            msgBody[1] = (byte)(bufMode.OffLineDataCount == 0 ? 1 : 0);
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
                    // An empty reply gives 0.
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
