/*
 * Builds the four-byte start/stop command for smart-cabinet inventory: a start flag, a big-endian
 * port number and a loop count. A port or loop count of 0 is sent as 0xFFFF or 0xFF.
 */
namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 智能柜标签盘存操作命令    
    /// </summary>
    internal class Gate_SmartContainerInventory : BaseMessage
    {
        /// <summary>
        /// Sends four zero bytes written raw; unlike the other constructor, zero port and loop
        /// values are not mapped to 0xFF here.
        /// </summary>
        public Gate_SmartContainerInventory():base()
        {
            msgBody = new byte[4];
        }

        public Gate_SmartContainerInventory(bool isStart, ushort portNum, byte loopCount)
            : base()
        {
            msgBody = new byte[4];
            msgBody[0] = (byte)(isStart ? 1 : 0);

            if (portNum == 0)
            {
                msgBody[1] = 0xff;
                msgBody[2] = 0xff;
            }
            else
            {
                // For example, port 258 goes out as 0x01, 0x02.
                msgBody[1] = (byte)(portNum >> 8);
                msgBody[2] = (byte)(portNum & 0xff);
            }

            msgBody[3] = (byte)(loopCount != 0 ? loopCount : 0xff);
        }
    }
}
