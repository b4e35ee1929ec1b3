/*
 * Sends an IP query with an empty body; in the reply body, one leading byte comes before fourteen
 * parameter bytes that ReceivedInfo hands to Gate_IpParameter.setData.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbIPQuery : BaseMessage
    {
        public Gate_CtrbIPQuery()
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
            /// IP information.
            /// </summary>
            public Gate_IpParameter IPParam
            {
                get
                {
                    Gate_IpParameter result = null;
                    // Needs at least 15 bytes: byte 0 is skipped and bytes 1 to 14 form the
                    // parameter. A shorter body gives null, and bytes after the fifteenth are
                    // ignored.
                    if (buff.Length >= 15)//~e~ 0070 A2 5A 00 C0A8001A FFFFFF00 C0A80001 17B8 01 07B8 AD
                    {
                        byte[] param = new byte[14];
                        Array.Copy(buff, 1, param, 0, 14);

                        result = new Gate_IpParameter();
                        result.setData(param);
                    }

                    return result;
                }
            }
        }
    }
}
