/*
 * Sets the IR delay with a one-byte body, the time passed in unchanged, and reads back a one-byte
 * result. ConfigResult is the reply's first byte, or 0 for an empty reply. A null from
 * Decode.getRxMessageData makes ReceivedMessage null.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_IrDelayConfig : BaseMessage
    {
        public Gate_IrDelayConfig(byte time)
        {
            msgBody = new byte[] {
                time };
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
