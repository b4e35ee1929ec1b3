/*
 * Builds a write-tag request from the access password, the memory bank, the start pointer, a word
 * count and the data. Reader setup and teardown wrap it, attached to OnExecuting and OnExecuted.
 * Setup runs only when the reader uses the LRP protocol. It picks one work antenna from the
 * Antenna bitmask, then sets an EPC match filter from the selection parameters and queries it.
 * Teardown clears the filter with EpcMatchConfig mode 0x01. The reply's status byte is read by its
 * position, and 0x10 means success.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class WriteTag : BaseMessage
    {
        public WriteTagParameter writeParam;

        /// <summary>
        /// Leaves writeParam null and registers no handlers, so no body is built.
        /// </summary>
        public WriteTag()
        {

        }

        /// <param name="writeParam"></param>
        public WriteTag(WriteTagParameter writeParam)
        {
            this.writeParam = writeParam;

            // Three bytes (the bank, the pointer and the word count) join the password and the
            // data. A 4-byte password and 6 data bytes give a 13-byte body: the password at 0 to
            // 3, the bank at 4, the pointer at 5, the count of 3 at 6 and the data at 7 to 12.
            int length = 3;
            if (writeParam.AccessPassword != null)
                length += writeParam.AccessPassword.Length;
            if (writeParam.WriteData != null)
                length += writeParam.WriteData.Length;

            int index = 0;
            msgBody = new byte[length];
            if (writeParam.AccessPassword != null)
            {
                Array.Copy(writeParam.AccessPassword, 0, msgBody, index, writeParam.AccessPassword.Length);
                index += writeParam.AccessPassword.Length;
            }
            msgBody[index] = (byte)writeParam.MemoryBank;
            index++;
            msgBody[index] = (byte)(writeParam.MemoryBankPtr);
            // For the EPC bank the pointer is raised by 2, so a pointer of 0 is sent as 2. The
            // byte addition wraps, so 0xFF becomes 0x01.
            if (writeParam.MemoryBank == MemoryBank.EPCMemory)
                msgBody[index] += 0x02;
            index++;
            // With null data the body ends after the pointer plus one byte, and that count byte
            // stays zero.
            if (writeParam.WriteData != null)
            {
                // The count is the data length divided by two, rounded down. With 5 data bytes the
                // count is 2 and only 4 bytes are copied, so the last body byte stays zero.
                msgBody[index] = (byte)(writeParam.WriteData.Length / 2);
                index++;
                int copyLength = writeParam.WriteData.Length;
                if (copyLength % 2 == 1)
                    copyLength--;
                Array.Copy(writeParam.WriteData, 0, msgBody, index, copyLength);
            }

            OnExecuting += new EventHandler(WriteTag_OnExecuting);
            OnExecuted += new EventHandler(WriteTag_OnExecuted);
        }

        /// <summary>
        /// 写标签开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WriteTag_OnExecuting(object sender, EventArgs e)
        {
            BaseReader reader = (BaseReader)sender;

            //设置天线
            byte antenna = 0;
            // When several bits are set, the last test that matches wins, so the highest set bit
            // picks the antenna. A mask of 0x05 gives 2, 0x80 gives 7, and 0 leaves antenna 0.
            if ((writeParam.Antenna & 0x01) != 0)
                antenna = 0;
            if ((writeParam.Antenna & 0x02) != 0)
                antenna = 1;
            if ((writeParam.Antenna & 0x04) != 0)
                antenna = 2;
            if ((writeParam.Antenna & 0x08) != 0)
                antenna = 3;
            if ((writeParam.Antenna & 0x10) != 0)
                antenna = 4;
            if ((writeParam.Antenna & 0x20) != 0)
                antenna = 5;
            if ((writeParam.Antenna & 0x40) != 0)
                antenna = 6;
            if ((writeParam.Antenna & 0x80) != 0)
                antenna = 7;

            // Setup runs only for LRP readers. For any other protocol nothing is sent before the
            // write.
            if (reader.ProtocolVer == ProtocolVersion.LRP)
            {
                if (reader.Send(new WorkAntennaConfig(antenna)))
                {
                    //执行 EPC通讯连接检测配置
                    byte[] epc = new byte[writeParam.SelectTagParameter.Length - 4];
                    // The EPC is SelectTagParameter from index 4 onward. With exactly 4 bytes no
                    // filter is set. With fewer, the negative array size throws OverflowException.
                    if (epc.Length != 0)
                    {

                        //20131010 EPC匹配指令修改
                        Array.Copy(writeParam.SelectTagParameter, 4, epc, 0, epc.Length);
                        EpcMatchConfig matchConfig = new EpcMatchConfig(0x00, epc);
                        if (reader.Send(matchConfig))
                        {
                            //执行 EPC 匹配 询值
                            EpcMatchQuery matchQuery = new EpcMatchQuery();
                            // The query is sent only after the filter was accepted, and its reply
                            // is not examined.
                            if (reader.Send(matchQuery))
                            {

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 写标签结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WriteTag_OnExecuted(object sender, EventArgs e)
        {
            BaseReader reader = (BaseReader)sender;
            //执行 EPC 匹配配置
            if (reader.ProtocolVer == ProtocolVersion.LRP)
            {
                // Teardown also runs only for LRP readers and sends mode 0x01 with no EPC.
                EpcMatchConfig msg = new EpcMatchConfig(0x01, null);
                reader.Send(msg);
            }
        }

        #region 发送属性

        /// <summary>
        /// 操作状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (this.rxData == null)
                {
                    return MsgStatusCode.Timeout;
                }
                else
                {
                    if (this.ReceivedMessage != null && this.ReceivedMessage.ConfigResult == 0x10)
                    {
                        this.statusCode = MsgStatusCode.Success;
                    }
                    else
                    {
                        this.statusCode = MsgStatusCode.Failed;
                    }

                    return statusCode;
                }
            }
            set
            {
                this.statusCode = value;
            }
        }


        /// <summary>
        /// 接收内容
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(this.rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
        #endregion

        /// <summary>
        /// 接收内容
        /// </summary>
        public class ReceivedInfo : Core.ReceivedInfo
        {
            private MemoryBank memoryBank;

            internal RxdTagData TagData;


            /// <summary>
            /// TAG数量
            /// </summary>
            int tagCount = 0;
            /// <summary>
            /// 读取次数
            /// </summary>
            int readCount = 0;
            List<RxdTagData> lst = new List<RxdTagData>();

            /// <summary>
            /// 构造
            /// </summary>
            /// <param name="buff"></param>
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 读到数据标记
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // A one-byte reply is the status itself, and a reply longer than three bytes
                    // holds it third from the end. Replies of two or three bytes keep the 0x10
                    // default and count as success.
                    byte result = 0x10;
                    if (buff.Length == 1)
                    {
                        result = buff[0];
                    }
                    else if (buff.Length > 3)
                    {
                        result = buff[buff.Length - 3];
                    }
                    return result;
                }
            }
        }
    }
}
