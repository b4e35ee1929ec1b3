/*
 * Reads the people counter back into a Gate_PeopleCountParameter, leaving the request body as the
 * base class sets it. The reply layout differs from the config body: it has no flag bytes, just
 * three 4-byte values and the display mode.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_PeopleCountQuery : BaseMessage
    {
        public Gate_PeopleCountQuery()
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
            public ReaderAPI.EntityClass.Gate_PeopleCountParameter Gate_PeopleCountParam
            {
                get
                {
                    Gate_PeopleCountParameter param = null;
                    // The reply needs at least 14 bytes; shorter replies give null. Byte 0 is
                    // skipped. Inter is at 1, In at 5 and Out at 9, each decoded by
                    // Util.BytesToInt32, and DisplayMode is at 13.
                    if (buff.Length >= 14)
                    {
                        param = new Gate_PeopleCountParameter();
                        param.Inter = Util.BytesToInt32(buff, 1);
                        param.In = Util.BytesToInt32(buff, 5);
                        param.Out = Util.BytesToInt32(buff, 9);
                        param.DisplayMode = buff[13];
                    }
                    return param;
                }
            }
        }
    }
}
