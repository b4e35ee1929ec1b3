/*
 * Builds write-tag requests in two body layouts, and reads the write result and a failed-word
 * address from the reply. The one-argument constructor uses a four-byte antenna header. The exAnts
 * constructor sends a one-byte antenna and adds block-write and transmit-antenna sub-parameters.
 * Both insert a PC word when writing the EPC bank and append the optional select and password
 * sub-parameters in the same order.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgWriteTag : BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff):base(buff)
            {
            }
            /// <summary>
            /// 写标签结果码
            /// </summary>
            public byte WriteResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
            /// <summary>
            /// 写失败的地址（仅在空中有一个标签回复写成功时才有效）
            /// </summary>
            public ushort WriteFailedAddress
            {
                get
                {
                    ushort result = 0;
                    // This needs at least 4 bytes and byte 1 equal to 1; bytes 2 and 3 then form
                    // the address big-endian, so 00 01 00 10 gives 16. Any other reply gives 0.
                    if (buff.Length >= 4)
                    {
                        if (buff[1] == 1)
                        {
                            result = (ushort)((buff[2] << 8) + buff[3]);
                        }
                    }
                    return result;
                }
            }
        }

        public MsgWriteTag() { }
        public MsgWriteTag(WriteTagParameter param)
        {
            //根据写标签参数来生成写消息内容
            int msgLength = 10;        //消息的总长度
            //确定写的数据的有效长度
            if (param.WriteData != null)
                msgLength += param.WriteData.Length;
            //如果写的是EPC区，则要加上2字节的PC
            if (param.MemoryBank == MemoryBank.EPCMemory)
            {
                // The extra 2 bytes hold the PC word built below.
                msgLength += 2;
            }
            //确定选标签的长度
            if (param.SelectTagParameter != null)
            {
                // Select costs its length plus 3 bytes: tag 1 and a 2-byte length.
                msgLength += param.SelectTagParameter.Length + 3;
            }
            //确定访问密码的长度
            if (param.AccessPassword != null)
            {
                // This is tag 2 plus room for exactly 4 password bytes.
                msgLength += 5;
            }

            // The header is the count, the antenna as 4 big-endian bytes, the memory bank and a
            // 2-byte start pointer. The 2-byte data length then goes at bytes 8 and 9.
            int index = 5;
            msgBody = new byte[msgLength];
            msgBody[0] = 1;                                                 //标签信道数量
            //射频信道索引
            msgBody[1] = (byte)(param.Antenna >> 24);
            msgBody[2] = (byte)(param.Antenna >> 16);
            msgBody[3] = (byte)(param.Antenna >> 8);
            msgBody[4] = (byte)(param.Antenna);
            //写内存区及起始地址
            msgBody[index++] = (byte)param.MemoryBank;
            msgBody[index++] = (byte)(param.MemoryBankPtr >> 8);
            msgBody[index++] = (byte)(param.MemoryBankPtr & 0xff);
            //3个信息子参数
            index = 8;
            if (param.WriteData != null)
            {
                int len = param.WriteData.Length;
                if (param.MemoryBank == MemoryBank.EPCMemory)       //写的是EPC区
                {
                    // For the EPC bank, bytes 6 and 7 are rewritten with the pointer plus 1 and
                    // the length grows by 2. The PC word fills bytes 10 and 11 ahead of the data.
                    // Writing 12 bytes at pointer 1 gives pointer 2, length 14, PC high byte
                    // (12/2)<<3 = 0x30, a low byte left at 0, and data starting at byte 12.
                    index = 6;
                    int ptr = param.MemoryBankPtr + 1;     //写EPC区是从第3个word开始（不包括CRC和PC）
                    msgBody[index++] = (byte)(ptr >> 8);
                    msgBody[index++] = (byte)(ptr & 0xff);
                    len = len + 2;
                    msgBody[index++] = (byte)(len >> 8);
                    msgBody[index++] = (byte)(len & 0xff);
                    // The word count sits in bits 3 to 7 of one byte, so counts above 31 words
                    // lose their high bits.
                    msgBody[index++] = (byte)((param.WriteData.Length / 2) << 3);     //低5位不用，长度会在透明处理时自动计算
                    index++;
                }
                else        //写的是其它区
                {
                    // For other banks, the length goes straight into bytes 8 and 9 and the data
                    // starts at byte 10.
                    msgBody[index++] = (byte)(param.WriteData.Length >> 8);
                    msgBody[index++] = (byte)(param.WriteData.Length & 0xff);
                }

                Array.Copy(param.WriteData, 0, msgBody, index, param.WriteData.Length);
                index += param.WriteData.Length;
            }
            //选标签数据
            if (param.SelectTagParameter != null)
            {
                // Sub-parameters follow the data in a fixed order, select then password, each
                // starting where the previous one ended.
                msgBody[index] = 1;
                index++;
                msgBody[index] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                index++;
                msgBody[index] = (byte)(param.SelectTagParameter.Length & 0xff);
                index++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, index, param.SelectTagParameter.Length);
                index += param.SelectTagParameter.Length;
            }
            //访问密码
            if (param.AccessPassword != null)
            {
                msgBody[index] = 2;
                index++;
                Array.Copy(param.AccessPassword, 0, msgBody, index, param.AccessPassword.Length);
                index += param.AccessPassword.Length;
            }
        }

        public MsgWriteTag(WriteTagParameter param, ushort exAnts)
        {
            //根据写标签参数来生成写消息内容
            int msgLength = 9;        //消息的总长度
            //确定写的数据的有效长度
            if (param.WriteData != null)
                msgLength += param.WriteData.Length;
            //如果写的是EPC区，则要加上2字节的PC
            if (param.MemoryBank == MemoryBank.EPCMemory)
            {
                msgLength += 2;
            }
            //确定选标签的长度
            if (param.SelectTagParameter != null)
            {
                msgLength += param.SelectTagParameter.Length + 3;
            }
            //确定访问密码的长度
            if (param.AccessPassword != null)
                msgLength += 5;
            // With the 3-byte transmit-antenna sub-parameter, the body is the 6-byte header, the
            // data, any PC word, select and password, then 5 trailing bytes.
            msgLength += 2;     //块写次数参数
            //无线信道打开时间不用

            int index = 0;
            msgBody = new byte[msgLength];

            // This layout has no count byte and sends only the low byte of Antenna. The bank is at
            // byte 1, the pointer at 2 and 3, and the data length at 4 and 5.
            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)(param.MemoryBank);
            msgBody[2] = (byte)(param.MemoryBankPtr >> 8);
            msgBody[3] = (byte)(param.MemoryBankPtr & 0xff);
            index = 4;
            if (param.WriteData != null)
            {
                int len = param.WriteData.Length;
                if (param.MemoryBank == MemoryBank.EPCMemory)       //写的是EPC区
                {
                    // An EPC write rewrites the pointer as the pointer plus 1, puts the PC high
                    // byte at byte 6, leaves byte 7 at 0 and moves the data to byte 8. With 4 data
                    // bytes the length is 6 and byte 6 is 0x10.
                    int ptr = param.MemoryBankPtr + 1;//写EPC区是从第3个word开始（不包括CRC和PC）
                    msgBody[2] = (byte)(ptr >> 8);
                    msgBody[3] = (byte)(ptr & 0xff);
                    msgBody[6] = (byte)((param.WriteData.Length / 2) << 3);     //低5位不用，长度会在透明处理时自动计算
                    index += 2;
                    len = len + 2;
                }

                msgBody[4] = (byte)(len >> 8);
                index++;
                msgBody[5] = (byte)(len & 0xff);
                index++;

                Array.Copy(param.WriteData, 0, msgBody, index, param.WriteData.Length);
                index += param.WriteData.Length;
            }
            //选标签数据
            if (param.SelectTagParameter != null)
            {

                msgBody[index] = 1;
                index++;
                msgBody[index] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                index++;
                msgBody[index] = (byte)(param.SelectTagParameter.Length & 0xff);
                index++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, index, param.SelectTagParameter.Length);
                index += param.SelectTagParameter.Length;
            }
            //访问密码
            if (param.AccessPassword != null)
            {
                msgBody[index] = 2;
                index++;
                Array.Copy(param.AccessPassword, 0, msgBody, index, param.AccessPassword.Length);
                index += param.AccessPassword.Length;
            }
            //块写参数
            msgBody[index] = 3;
            index++;
            // Tag 3 and the block-write byte come first, then tag 4 and exAnts big-endian. The
            // last write does not advance index because it fills the final byte of the body.
            msgBody[index] = param.BlockWriteParameter;
            index++;
            //发射天线参数
            msgBody[index++] = 4;
            msgBody[index++] = (byte)(exAnts >> 8 & 0xff);
            msgBody[index] = (byte)(exAnts & 0xff);
        }

        #region 参数

        public override MsgStatusCode StatusCode
        {
            get
            {
                // It returns Timeout while rxData is null, and otherwise recomputes statusCode
                // from WriteResult, so a value passed to the setter is never returned.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // A reply with no payload bytes counts as Failed.
                if (ReceivedMessage != null && ReceivedMessage.WriteResult == 0x00)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set { statusCode = value; }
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
        #endregion
    }
}
