/*
 * Writes the people counter setting from a Gate_PeopleCountParameter and reads back a one-byte
 * result. Inter, In and Out each go out as a flag byte, 1 when the value is nonzero and 0
 * otherwise, followed by the value from Util.Int32ToBytes. DisplayMode ends the body as a flag
 * byte plus its own value.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_PeopleCountConfig : BaseMessage
    {
        public Gate_PeopleCountConfig(Gate_PeopleCountParameter param)
        {
            // 17 bytes is 3 × (1 + 4) + 2, which holds when each Util.Int32ToBytes result is 4
            // bytes long.
            msgBody = new byte[17];
            int index = 0;
            // A value of 0 is still written in full after its 0 flag.
            msgBody[index] = (byte)(param.Inter == 0 ? 0 : 1);
            index++;
            byte[] data = Util.Int32ToBytes(param.Inter);
            Array.Copy(data, 0, msgBody, index, data.Length);
            index += data.Length;
            msgBody[index] = (byte)(param.In == 0 ? 0 : 1);
            index++;
            data = Util.Int32ToBytes(param.In);
            Array.Copy(data, 0, msgBody, index, data.Length);
            index += data.Length;
            msgBody[index] = (byte)(param.Out == 0 ? 0 : 1);
            index++;
            data = Util.Int32ToBytes(param.Out);
            Array.Copy(data, 0, msgBody, index, data.Length);
            index += data.Length;
            msgBody[index] = (byte)(param.DisplayMode == 0 ? 0 : 1);
            index++;
            // DisplayMode 3 gives the last two bytes 0x01 0x03, and DisplayMode 0 gives 0x00 0x00.
            msgBody[index] = param.DisplayMode;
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
