/*
 * Query whose ReceivedInfo formats every byte of its buffer as a dotted decimal version string.
 */
using System;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgFirmwareVersionQuery : BaseMessage
    {
        public MsgFirmwareVersionQuery()
            : base()
        { 
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            public string Version
            {
                get
                {
                    string res = "";
                    // Fewer than three bytes give an empty string. Otherwise each byte is printed
                    // in decimal, so bytes 1, 2, 10 become "V1.2.10".
                    if (buff.Length < 3) return res;
                    res = "V";
                    for (int i = 0; i < buff.Length ;i++)
                    { 
                        res = res + buff[i].ToString() + ".";
                    }
                    // Trim removes the trailing dot that the loop leaves after the last number.
                    res = res.Trim('.');
                    return res;
                }
            }
        }
    }
}
