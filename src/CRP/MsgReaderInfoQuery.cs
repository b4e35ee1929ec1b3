/*
 * Queries the reader's identity and decodes the reply: a two-byte major version, a two-byte
 * sub-version, a length-prefixed ASCII name and a four-byte powered-on time, all big-endian.
 * Decode uses this query as both its connect and its disconnect message. Each property reparses
 * the buffer when read and returns an empty or zero value when the buffer is too short.
 */
using ReaderAPI.Core;
using System;
using System.Text;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgReaderInfoQuery : BaseMessage
    {
        public MsgReaderInfoQuery()
        {
        }


        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null)
                    return null;
                else
                    return new ReceivedInfo(this.msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }

            public string Version
            {
                get
                {
                    String version = "";
                    if (buff.Length >= 4)
                    {
                        version = ((buff[0] << 8) + (buff[1])).ToString("X");
                        String subVersion = ((buff[2] << 8) + (buff[3])).ToString("X4");
                        for (int i = 0; i < subVersion.Length; i++)
			            {
                            version = version + subVersion.Substring(i, 1) + ".";
			            }
                        version = version.Trim(new char[]{'.'});
                    }
                    return version;
                }
            }

            public string Name
            {
                get
                {
                    String name = "";
                    if (buff.Length >= 6)
                    {
                        int nameLen = (buff[4] << 8) + (buff[5]);
                        // The name runs from index 6 for nameLen bytes; if fewer bytes are
                        // present, the name is left empty.
                        if ((buff.Length >= nameLen + 6))
                        {
                            byte[] nameBytes = new byte[nameLen];
                            Array.Copy(buff, 6, nameBytes, 0, nameLen);
                            name = System.Text.Encoding.ASCII.GetString(nameBytes);
                        }
                    }
                    return name;
                }
            }

            public int PoweredOnTime
            {
                get
                {
                    int poweredOnTime = 0;
                    if (buff.Length >= 6)
                    {
                        int nameLen = (buff[4] << 8) + (buff[5]);
                        if ((buff.Length >= nameLen + 6 + 4))
                        {
                            int startidx = nameLen + 6;
                            // The value is read as a signed int, so a value with the top bit set
                            // comes out negative.
                            poweredOnTime = (buff[startidx] << 24) + (buff[startidx + 1] << 16) + (buff[startidx + 2] << 8) + (buff[startidx + 3]);
                        }
                    }
                    return poweredOnTime;
                }
            }
        }
    }
}
