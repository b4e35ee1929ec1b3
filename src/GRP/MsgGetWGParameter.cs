/*
 * Reads back the reader's WG settings. The request carries no parameters, and the reply is parsed
 * into a Gate_WGParameter.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgGetWGParameter:BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// WG参数对象
            /// </summary>
            public Gate_WGParameter WGParam
            {
                get
                {
                    Gate_WGParameter wgpara = null;
                    // Byte 0 is skipped, and bytes 1 to 3 hold enable, format and transmitted
                    // content. MsgSetWGParameter sends the same three fields in this order.
                    // Payloads shorter than 4 bytes give null.
                    if (buff.Length >= 4)
                    {
                        wgpara = new Gate_WGParameter();
                        wgpara.isenable = (Gate_WGParameter.WGEnable)buff[1];
                        wgpara.format = (Gate_WGParameter.WGConnFormat)buff[2];
                        wgpara.transcontent = (Gate_WGParameter.TransContent)buff[3];
                    }
                    return wgpara;
                }
            }
        }

        public MsgGetWGParameter() { }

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
