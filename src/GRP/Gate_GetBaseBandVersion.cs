/*
 * Requests the baseband version with a one-byte body of 0x01 and returns the reply, minus its
 * first byte, as an ASCII string. A reply of one byte or less gives an empty string. A null from
 * Decode.getRxMessageData makes ReceivedMessage null.
 */
using System;
using System.Text;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_GetBaseBandVersion : BaseMessage
    {
        public Gate_GetBaseBandVersion()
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
