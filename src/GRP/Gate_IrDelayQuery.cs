/*
 * Reads the IR delay back, leaving msgBody as the base class set it. Time comes from reply byte 1,
 * with byte 0 skipped. It is 0 when the reply has fewer than two bytes, so a short reply cannot be
 * told apart from a delay of 0.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_IrDelayQuery : BaseMessage
    {
        public Gate_IrDelayQuery()
        {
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
            public byte Time
            {
                get
                {
                    byte value = 0;
                    if (buff.Length >= 2)
                    {
                        value = buff[1];
                    }
                    return value;
                }
            }
        }
    }
}
