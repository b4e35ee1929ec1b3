/*
 * Configures the reader client connection from a Gate_ReaderClientParameter and reads back a
 * one-byte result. Both branches build a seven-byte body. When enabled it holds 0x01, four address
 * octets and the port; when disabled it holds 2 followed by six zero bytes.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_ReaderClientConfig : BaseMessage
    {
        public Gate_ReaderClientConfig(Gate_ReaderClientParameter param)
        {
            if (param.IsEnable)
            {
                msgBody = new byte[7];
                int index = 0;
                msgBody[index] = 0x01;
                index++;
                // Each dot-separated part is parsed with byte.Parse, which throws FormatException
                // or OverflowException for a part that is not a number from 0 to 255.
                string[] strIP = param.IP.Split('.');
                foreach (string str in strIP)
                {
                    msgBody[index] = byte.Parse(str);
                    index++;
                }
                // The port is written big-endian, so 5000 goes out as 0x13 0x88.
                msgBody[index] = Convert.ToByte(param.Port >> 8);
                index++;
                msgBody[index] = Convert.ToByte(param.Port & 0xFF);
            }
            else
            {
                msgBody = new byte[7];
                msgBody[0] = 2;
            }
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
                    // An empty reply gives 0.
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
