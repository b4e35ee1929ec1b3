/*
 * Builds a request that starts or stops a manual inventory. Unlike the other GRP messages here, it
 * has no ReceivedMessage parser, and every constructor sets the inherited isReturn to false. The
 * parameterless form sends a single zero byte, the same body as passing false. The fullest form
 * adds the antenna mask, a loop flag and optional tagged blocks taken from a ScanTagParameter.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_ManualInventory : BaseMessage
    {
        public Gate_ManualInventory()
        {
            msgBody = new byte[1];
            isReturn = false;
        }
        public Gate_ManualInventory(bool isStart)
        {
            msgBody = new byte[]
            {
                isStart ? (byte)1 : (byte)0
            };
            isReturn = false;
        }
        public Gate_ManualInventory(bool isStart, ScanTagParameter param)
        {
            // The length is six fixed bytes plus each block that is present. The select block is a
            // 0x01 tag, a two-byte length and the data. TID is a tag plus 2 bytes, and user data
            // and reserve are each a tag plus 3 bytes. For example, 4 select bytes plus TID gives
            // 6 + 7 + 3 = 16.
            int len = 6;
            if (param.SelectTagParameter != null)
            {
                len += 3 + param.SelectTagParameter.Length;
            }
            if (param.TidParameter != null)
                len += 3;
            if (param.UserDataParameter != null)
                len += 4;
            if (param.ReserveParameter != null)
                len += 4;
            msgBody = new byte[len];
            msgBody[0] = isStart ? (byte)1 : (byte)0;
            // Antenna goes out as four big-endian bytes, so 3 is sent as 00 00 00 03.
            msgBody[1] = (byte)(param.Antenna >> 24);
            msgBody[2] = (byte)(param.Antenna >> 16);
            msgBody[3] = (byte)(param.Antenna >> 8);
            msgBody[4] = (byte)param.Antenna;
            msgBody[5] = param.IsLoop ? (byte)1 : (byte)0;
            int index = 6;
            // Blocks are written in the fixed order 0x01, 0x02, 0x03, 0x04. Absent blocks are
            // skipped without any placeholder.
            if (param.SelectTagParameter != null)
            {
                msgBody[index] = 0x01;
                index++;
                msgBody[index] = (byte)(param.SelectTagParameter.Length >> 8);
                index++;
                msgBody[index] = (byte)(param.SelectTagParameter.Length);
                index++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, index, param.SelectTagParameter.Length);
                index += param.SelectTagParameter.Length;
            }
            if (param.TidParameter != null)
            {
                msgBody[index] = 0x02;
                index++;
                // Only the first 2 TID bytes are copied, and only the first 3 user-data or reserve
                // bytes, matching the space sized above. A shorter source array makes Array.Copy
                // throw ArgumentException.
                Array.Copy(param.TidParameter, 0, msgBody, index, 2);
                index += 2;
            }
            if (param.UserDataParameter != null)
            {
                msgBody[index] = 0x03;
                index++;
                Array.Copy(param.UserDataParameter, 0, msgBody, index, 3);
                index += 3;
            }
            if (param.ReserveParameter != null)
            {
                msgBody[index] = 0x04;
                index++;
                Array.Copy(param.ReserveParameter, 0, msgBody, index, 3);
                index += 3;
            }
            isReturn = false;
        }
    }
}
