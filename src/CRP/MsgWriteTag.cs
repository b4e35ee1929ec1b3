/*
 * Builds a request body for writing data into a tag memory bank and reads the write result. The
 * body holds antenna, memory bank, a two-byte pointer, a two-byte length and the data. Optional
 * blocks follow, each introduced by a tag byte: 1 for a length-prefixed tag selection, 2 for the
 * access password, 3 for the block-write parameter, which is always present, and 4 for a two-byte
 * antenna value in the second constructor. For the EPC bank, the pointer and length are adjusted
 * and two extra bytes go before the data.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgWriteTag : BaseMessage 
    {
        public MsgWriteTag() 
        {
        }

        public MsgWriteTag(WriteTagParameter param)
        {
            // Six bytes for antenna, bank, pointer and length, plus the data. The EPC bank adds 2,
            // a selection adds its length plus 3, a password adds 5, and the final 2 is the tag-3
            // block. For example, 4 data bytes to a non-EPC bank with no selection or password
            // give 6 + 4 + 2 = 12 bytes.
            int msgLen = 6;
            if (param.WriteData != null) msgLen += param.WriteData.Length;
            if (param.MemoryBank == MemoryBank.EPCMemory)
            {
                msgLen += 2;
            }
            if (param.SelectTagParameter!=null)
            {
                msgLen += 3 + param.SelectTagParameter.Length;
            }
            if (param.AccessPassword != null) msgLen += 5;
            msgLen += 2;
            
            int i = 0;
            msgBody = new byte[msgLen];
            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)(param.MemoryBank);
            // Written here for every bank; the EPC branch below overwrites both bytes with the
            // adjusted pointer.
            msgBody[2] = (byte)(param.MemoryBankPtr >> 8);
            msgBody[3] = (byte)(param.MemoryBankPtr & 0xff);
            i = 4;
            if (param.WriteData != null)
            {
                int writeLen = param.WriteData.Length;
                // For the EPC bank, the pointer is moved up by one and two bytes at offsets 6–7
                // are inserted before the data and counted in the length. Byte 6 carries the data
                // length in two-byte words, shifted into its top five bits, and byte 7 stays 0.
                // Example: 12 data bytes at pointer 1 give pointer 2, byte 6 = 6 << 3 = 0x30,
                // length 14, and data starting at offset 8.
                if (param.MemoryBank == MemoryBank.EPCMemory)
                {
                    int ptr = param.MemoryBankPtr + 1;
                    msgBody[2] = (byte)(ptr >> 8);
                    msgBody[3] = (byte)(ptr & 0xff);
                    msgBody[6] = (byte)((param.WriteData.Length / 2) << 3);
                    i += 2;
                    writeLen += 2;
                }
                // The length goes to offsets 4–5, but in the EPC case i has already passed the two
                // inserted bytes, so the data copy starts at 8 instead of 6.
                msgBody[4] = (byte)(writeLen >> 8);
                i++;
                msgBody[5] = (byte)(writeLen & 0xff);
                i++;

                Array.Copy(param.WriteData, 0, msgBody, i, param.WriteData.Length);
                i += param.WriteData.Length;
            }
            if (param.SelectTagParameter!=null)
            {
                msgBody[i] = 1;
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                i++;
                msgBody[i] = (byte)(param.SelectTagParameter.Length &0xff);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }
            if (param.AccessPassword != null)
            {
                msgBody[i] = 2;
                i++;
                Array.Copy(param.AccessPassword, 0, msgBody, i, param.AccessPassword.Length);
                i += param.AccessPassword.Length;
            }
            // The block-write tag and its one-byte value are written unconditionally, last in this
            // constructor.
            msgBody[i] = 3;
            i++;
            msgBody[i] = param.BlockWriteParameter;
            i++;
        }

        public MsgWriteTag(WriteTagParameter param, UInt16 exAnts)
        {
            // Three bytes more than the first constructor, for the trailing tag-4 antenna block.
            int msgLen = 9;
            if (param.WriteData != null) msgLen += param.WriteData.Length;
            if (param.MemoryBank == MemoryBank.EPCMemory)
            {
                msgLen += 2;
            }
            if (param.SelectTagParameter != null)
            {
                msgLen += 3 + param.SelectTagParameter.Length;
            }
            if (param.AccessPassword != null) msgLen += 5;
            msgLen += 2;

            int i = 0;
            msgBody = new byte[msgLen];
            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)(param.MemoryBank);
            msgBody[2] = (byte)(param.MemoryBankPtr >> 8);
            msgBody[3] = (byte)(param.MemoryBankPtr & 0xff);
            i = 4;
            if (param.WriteData != null)
            {
                int writeLen = param.WriteData.Length;
                if (param.MemoryBank == MemoryBank.EPCMemory)
                {
                    int ptr = param.MemoryBankPtr + 1;
                    msgBody[2] = (byte)(ptr >> 8);
                    msgBody[3] = (byte)(ptr & 0xff);
                    msgBody[6] = (byte)((param.WriteData.Length / 2) << 3);
                    i += 2;
                    writeLen += 2;
                }
                msgBody[4] = (byte)(writeLen >> 8);
                i++;
                msgBody[5] = (byte)(writeLen & 0xff);
                i++;

                Array.Copy(param.WriteData, 0, msgBody, i, param.WriteData.Length);
                i += param.WriteData.Length;
            }
            if (param.SelectTagParameter != null)
            {
                msgBody[i] = 1;
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                i++;
                msgBody[i] = (byte)(param.SelectTagParameter.Length & 0xff);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }
            if (param.AccessPassword != null)
            {
                msgBody[i] = 2;
                i++;
                Array.Copy(param.AccessPassword, 0, msgBody, i, param.AccessPassword.Length);
                i += param.AccessPassword.Length;
            }
            msgBody[i] = 3;
            i++;
            msgBody[i] = param.BlockWriteParameter;
            i++;
            // exAnts follows the block-write block as tag 4 with two big-endian bytes; 0x000F goes
            // out as 04 00 0F.
            msgBody[i++] = 4;
            msgBody[i++] = (byte)((exAnts >> 8) & 0xff);
            msgBody[i] = (byte)(exAnts & 0xff);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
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
        /// Builds a new wrapper over msgBody on every access, and returns null when msgBody is
        /// null.
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff)
            {
            }

            public byte WriteResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length<1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }

            public ushort WriteFailedAddress
            {
                get
                {
                    ushort result = 0;
                    if (buff.Length < 4)
                        return result;
                    // Only read when byte 1 is 0x01; bytes 2–3 then form a big-endian address, so
                    // 01 01 00 10 gives 16. In every other case, including replies of fewer than
                    // four bytes, the result is 0.
                    if (buff[1] == 0x01)
                    {
                        result = (ushort)((buff[2] << 8) + buff[3]);
                    }
                    return result;
                }
            }
        }
    }
}
