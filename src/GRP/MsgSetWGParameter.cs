/*
 * Writes the reader's WG settings as a three-byte body and reads back a one-byte result.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgSetWGParameter:BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 配置结果
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // An empty payload gives 0, the same as a reply byte of 0.
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }

        public MsgSetWGParameter(Gate_WGParameter param)
        {
            // The order is enable, format, transmitted content, with each enum cast to one byte.
            // MsgGetWGParameter reads these three fields at reply bytes 1 to 3.
            msgBody = new byte[3];
            msgBody[0] = (byte)param.isenable;
            msgBody[1] = (byte)param.format;
            msgBody[2]=(byte)param.transcontent;
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
    }
}
