/*
 * Reads the inventory mode setting for one address. The body is a single address byte, which is 1
 * when the parameterless constructor is used. A reply of at least eight bytes becomes a
 * GateInventoryModeParameter; shorter replies give null.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;
using ReaderAPI.Protocol.GRP;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_InventoryModeQuery : BaseMessage
    {
        public Gate_InventoryModeQuery()
        {
            msgBody = new byte[1];
            msgBody[0] = 1;
        }
        public Gate_InventoryModeQuery(byte address)
        {
            msgBody = new byte[1];
            msgBody[0] = address;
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
            public GateInventoryModeParameter GateInventoryModeParam
            {
                get
                {
                    GateInventoryModeParameter param = null;
                    if (buff.Length >= 8)
                    {
                        param = new GateInventoryModeParameter();
                        // Byte 0 is skipped. Bytes 1–7 map to address, mode, session, target,
                        // repeat, Q and BandRate, the same order Gate_InventoryModeConfig sends. A
                        // parsed object can therefore be passed straight back to that class.
                        param.Address = buff[1];
                        param.Mode = buff[2];
                        param.Session = buff[3];
                        param.Target = buff[4];
                        param.Repeat = buff[5];
                        param.Q = buff[6];
                        param.BandRate = buff[7];
                    }
                    return param;
                }
            }
        }
    }
}
