/*
 * Sends a MAC query with an empty body and extracts a six-byte MAC from the reply body.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbMacQuery : BaseMessage
    {
        public Gate_CtrbMacQuery()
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
            /// Mac information.
            /// </summary>
            public byte[] MAC
            {
                get
                {
                    byte[] result = null;
                    // Only a body of exactly 7 bytes is read: byte 0 is skipped and bytes 1 to 6
                    // are the MAC. Any other length gives null.
                    if (buff.Length == 7)
                    {
                        result = new byte[6];
                        Array.Copy(buff, 1, result, 0, 6);
                    }

                    return result;
                }
            }
        }
    }
}
