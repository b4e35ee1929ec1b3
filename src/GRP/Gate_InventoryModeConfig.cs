/*
 * Sends an inventory mode setting and reads back a one-byte result. The seven-byte body is copied
 * field by field from a GateInventoryModeParameter, with no range checks on any value.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;
using ReaderAPI.Protocol.GRP;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_InventoryModeConfig : BaseMessage
    {
        public Gate_InventoryModeConfig(GateInventoryModeParameter param)
        {
            // The order is address, mode, session, target, repeat, Q, BandRate.
            // Gate_InventoryModeQuery reads its reply in the same order, starting at byte 1.
            msgBody = new byte[7];
            msgBody[0] = param.Address;
            msgBody[1] = param.Mode;
            msgBody[2] = param.Session;
            msgBody[3] = param.Target;
            msgBody[4] = param.Repeat;
            msgBody[5] = param.Q;
            msgBody[6] = param.BandRate;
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
