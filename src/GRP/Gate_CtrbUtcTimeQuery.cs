/*
 * Sends a time query with an empty body and reads the reader's time from the reply.
 */
using System;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbUtcTimeQuery:BaseMessage
    {

        public Gate_CtrbUtcTimeQuery()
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

            /// UTC 时间
            public DateTime UTC
            {
                get
                {
                    DateTime result=DateTime.MinValue;
                    // Only a 9-byte body is read: byte 0 is skipped and the next 8 go to
                    // Util.GetUTC. Other lengths give DateTime.MinValue.
                    if (buff.Length == 9)
                    {
                        byte[] time = new byte[8];
                        Array.Copy(buff, 1, time, 0, 8);

                        result = Util.GetUTC(time);
                    }

                    return result;
                }
            }
        }
    }
}
