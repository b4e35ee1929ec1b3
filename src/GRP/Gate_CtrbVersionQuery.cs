/*
 * Requests the controller's version string with a one-byte body of 0x01 and decodes the reply as
 * text. Everything after the reply's first byte is read as ASCII, so a reply of one byte or less
 * yields an empty string rather than null.
 */
using System;
using System.Text;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbVersionQuery : BaseMessage
    {
        public Gate_CtrbVersionQuery()
        {
            msgBody = new byte[] { 0x01 };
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
            public string Version
            {
                get
                {
                    string value = "";
                    if (buff.Length > 1)
                        value = Encoding.ASCII.GetString(buff, 1, buff.Length - 1);
                    return value;
                }
            }
        }
    }
}
