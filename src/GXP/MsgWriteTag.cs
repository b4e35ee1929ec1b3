/*
 * Builds the command that writes data into a tag memory bank and reports the reader's write
 * result. The single-argument constructor writes a 4-byte antenna field followed by the bank,
 * address, length and data. The two-argument constructor uses a 1-byte antenna and appends tagged
 * fields: 0x01 for selection, 0x02 for the password, 0x03 for the write mode and 0x04 for exAnts.
 * For EPCMemory both layouts send MemoryBankPtr+1 as the address, grow the length by 2 and add a
 * word-count byte. StatusCode reads WriteResult, where 0 means success.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 写标签指令类 
    /// </summary>
    class MsgWriteTag : BaseMessage
    {
        /// <summary>
        /// Creates the command with no body. ReceivedMessage returns null while msgBody stays null.
        /// </summary>
        public MsgWriteTag()
        {
        }

        /// <summary>
        /// 构造写G2标签的指令
        /// </summary>
        public MsgWriteTag(WriteTagParameter param)
        {
            // The base size of 9 covers the antenna (4 bytes), bank (1), address (2) and length
            // (2). EPC adds 2 for the word-count byte and a spare byte, and a selection adds its
            // 3-byte tag and length header. Example: EPC with 4 data bytes and no selection gives
            // 15 bytes.
            int len = 9;

            if (param.WriteData != null)
                len += param.WriteData.Length;
            if (param.MemoryBank == MemoryBank.EPCMemory)
            {
                len += 2;
            }
            if (param.SelectTagParameter != null)
            {
                len += (3 + param.SelectTagParameter.Length);
            }

            int i = 0;
            msgBody = new byte[len];
            //ant编号 4B
            msgBody[i++] = (byte)(param.Antenna >> 24);
            msgBody[i++] = (byte)(param.Antenna >> 16);
            msgBody[i++] = (byte)(param.Antenna >> 8);
            msgBody[i++] = (byte)(param.Antenna);

            //存储区编号 1B
            msgBody[i++] = (byte)(param.MemoryBank);

            //起始地址 2B
            msgBody[i++] = (byte)(param.MemoryBankPtr >> 8);
            msgBody[i++] = (byte)(param.MemoryBankPtr & 0xFF);

            // For non-EPC banks the length field sits at 7 and 8, so the data starts at index 9.
            i = 7;
            if (param.WriteData != null)
            {
                int dataLen = param.WriteData.Length;
                if (param.MemoryBank == MemoryBank.EPCMemory)
                {
                    // For EPC the index is rewound to 5, so the address just written is
                    // overwritten with MemoryBankPtr + 1.
                    i = 5;
                    int nBlock = param.MemoryBankPtr + 1;
                    msgBody[i++] = (byte)(nBlock >> 8);
                    msgBody[i++] = (byte)(nBlock & 0xFF);

                    dataLen += 2;
                    msgBody[i++] = (byte)(dataLen >> 8);
                    msgBody[i++] = (byte)(dataLen & 0xFF);

                    // The word-count byte at index 9 is half the data length shifted left 3 bits;
                    // for example, 4 bytes give 2 << 3 = 0x10.
                    msgBody[i++] = (byte)((param.WriteData.Length / 2) << 3);

                    // Index 10 is skipped and stays zero, so EPC data starts at 11. Example with
                    // antenna 1, MemoryBankPtr 2 and 4 data bytes: 00 00 00 01, bank, 00 03, 00
                    // 06, 10, 00, then the 4 data bytes.
                    i++;
                }
                else
                {
                    //写入数据长度 2B
                    msgBody[i++] = (byte)(param.WriteData.Length >> 8);
                    msgBody[i++] = (byte)(param.WriteData.Length & 0xFF);
                }

                //写入数据
                Array.Copy(param.WriteData, 0, msgBody, i, param.WriteData.Length);
                i += param.WriteData.Length;
            }

            // The selection block goes right after the data, at whatever index i has reached.
            if (param.SelectTagParameter != null)
            {
                //5.开锁标签选择 0x01 2B素材长度+素材
                msgBody[i++] = 0x01;

                msgBody[i++] = (byte)((param.SelectTagParameter.Length >> 8) & 0xFF);

                msgBody[i++] = (byte)(param.SelectTagParameter.Length & 0xFF);

                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }

        }

        /// <summary>
        /// 构造写G2标签的指令
        /// </summary>
        public MsgWriteTag(WriteTagParameter param, UInt16 exAnts)
        {
            // A size of 9 plus 2 covers the antenna, bank, address, length, the 0x03 mode pair and
            // the 0x04 tag with its 2 bytes. Data, the EPC extras, the selection and the password
            // are added on top. Example: 2 non-EPC data bytes with no selection or password give
            // 13 bytes.
            int len = 9;

            if (param.WriteData != null)
                len += param.WriteData.Length;
            if (param.MemoryBank == MemoryBank.EPCMemory)
            {
                len += 2;
            }
            if (param.SelectTagParameter != null)
            {
                len += (3 + param.SelectTagParameter.Length);
            }
            // Five bytes are reserved for the password field, the tag plus four, so the layout
            // assumes a 4-byte AccessPassword.
            if (param.AccessPassword != null)
                len += 5;
            len += 2;
            int i = 0;
            msgBody = new byte[len];

            //ant编号 1B
            msgBody[0] = (byte)(param.Antenna);

            //存储区编号 1B
            msgBody[1] = (byte)(param.MemoryBank);

            //起始地址 2B
            msgBody[2] = (byte)(param.MemoryBankPtr >> 8);
            msgBody[3] = (byte)(param.MemoryBankPtr & 0xFF);

            // The data length goes at bytes 4 and 5, and non-EPC data follows from index 6.
            i = 4;
            if (param.WriteData != null)
            {
                //写入数据长度 2B
                int dataLen = param.WriteData.Length;

                if (param.MemoryBank == MemoryBank.EPCMemory)
                {
                    //EPC需对数据加2B的CRC校验值，数据长度必须加2
                    int nBlock = param.MemoryBankPtr + 1;
                    // EPC writes replace the address at bytes 2 and 3 with MemoryBankPtr + 1 and
                    // put the word-count byte at 6, leaving byte 7 zero, so EPC data starts at
                    // index 8.
                    msgBody[2] = (byte)(nBlock >> 8);
                    msgBody[3] = (byte)(nBlock & 0xFF);
                    
                    //4.WordCount标志 1B
                    msgBody[6] = (byte)((param.WriteData.Length / 2) << 3);
                    i += 2;
                    dataLen += 2;
                }
                //写入数据长度 2B
                msgBody[4] = (byte)(dataLen >> 8);
                i++;
                msgBody[5] = (byte)(dataLen & 0xFF);
                i++;
                //写入数据
                Array.Copy(param.WriteData, 0, msgBody, i, param.WriteData.Length);
                i += param.WriteData.Length;
            }

            if (param.SelectTagParameter != null)
            {
                //5.开锁标签选择 0x01 2B素材长度+素材
                msgBody[i] = 0x01;
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length >> 8) & 0xFF);
                i++;
                msgBody[i] = (byte)(param.SelectTagParameter.Length & 0xFF);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }
            // The password field is tag 0x02 followed by the password bytes exactly as given.
            if (param.AccessPassword != null)
            {
                msgBody[i] = 0x02;
                i++;
                Array.Copy(param.AccessPassword, 0, msgBody, i, param.AccessPassword.Length);
                i += param.AccessPassword.Length;
            }

            //写模式
            msgBody[i] = 0x03;
            i++;
            // BlockWriteParameter is sent unchanged after the 0x03 tag. This pair and the 0x04
            // field are always present, even with no data.
            msgBody[i] = param.BlockWriteParameter;
            i++;

            // The exAnts value closes the body as tag 0x04 and two big-endian bytes; for example,
            // 0x0003 gives 04 00 03. Example with antenna 2, MemoryBankPtr 0 and non-EPC data d0
            // d1: 02, bank, 00 00, 00 02, d0 d1, 03, mode, 04 00 03.
            msgBody[i++] = 0x04;
            msgBody[i++] = Convert.ToByte(exAnts >> 8 & 0xFF);
            msgBody[i++] = Convert.ToByte(exAnts & 0xFF);
        }

        /// <summary>
        /// 获取指令执行状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // Any non-zero WriteResult maps to Failed, and the failed address can then be read
                // from WriteFailedAddress.
                if (ReceivedMessage.WriteResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// 对返回信息进行解析
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        /// <summary>
        /// 返回信息解析类
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {

            }

            /// <summary>
            /// 返回0表示写取成功，否则返回错误值，当0x90时，需调用ComErrorCode获取详细的错误码
            /// </summary>
            public byte WriteResult
            {
                get
                {
                    // An empty buffer gives 0, which StatusCode reads as success.
                    byte res = 0;
                    if (buff.Length >= 1)
                    {
                        res = buff[0];
                    }
                    return res;
                }
            }

            /// <summary>
            /// 返回ErrorCode为0x90时，写失败的地址
            /// </summary>
            public UInt16 WriteFailedAddress
            {
                get
                {
                    UInt16 res = 0;
                    if (buff.Length >= 4)
                    {
                        // The address is taken only when the buffer has at least 4 bytes and byte
                        // 1 is 0x01. In every other case 0 is returned, which looks the same as a
                        // failure at address 0.
                        if (buff[1] == 0x01)
                        {
                            res = (UInt16)((buff[2] << 8) + buff[3]);
                        }
                    }
                    return res;
                }
            }
        } //end response
    }
}
