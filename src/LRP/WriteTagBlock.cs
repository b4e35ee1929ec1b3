/*
 * Builds a tag write request with the same body layout as WriteTag: the password, the bank, the
 * start pointer, the word count and the data. It runs the same LRP-only setup and teardown through
 * OnExecuting and OnExecuted. Setup selects one antenna from the bitmask, sets an EPC match filter
 * from the selection parameters and then queries it. Teardown clears the filter. The reply status
 * is read by its position, with 0x10 as success.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class WriteTagBlock : BaseMessage
    {
        public WriteTagParameter writeParam;

        /// <summary>
        /// Builds no body and registers no handlers, and writeParam stays null.
        /// </summary>
        public WriteTagBlock()
        {

        }

        /// <param name="writeParam"></param>
        public WriteTagBlock(WriteTagParameter writeParam)
        {

            this.writeParam = writeParam;

            // The three fixed bytes are the bank, the pointer and the word count. With no password
            // and 8 data bytes the body is 11 bytes: the bank at 0, the pointer at 1, the count of
            // 4 at 2 and the data at 3 to 10.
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
            // The EPC bank's pointer is moved up by 2, so 1 is sent as 3. The byte addition wraps
            // above 0xFF.
            if (writeParam.MemoryBank == MemoryBank.EPCMemory)
                msgBody[index] += 0x02;
            index++;
            // With null data the count slot stays zero.
            if (writeParam.WriteData != null)
            {
                // The word count is the data length halved and rounded down. An odd length, such
                // as 7, gives a count of 3, copies 6 bytes and leaves the final body byte zero.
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
            // Each set bit overwrites the earlier choice, so the highest set bit decides. A mask
            // of 0x06 gives antenna 2, 0x01 gives 0, and an empty mask also gives 0.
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

            // For any protocol other than LRP this handler sends nothing.
            if (reader.ProtocolVer == ProtocolVersion.LRP)
            {
                if (reader.Send(new WorkAntennaConfig(antenna)))
                {
                    //执行 EPC通讯连接检测配置
                    byte[] epc = new byte[writeParam.SelectTagParameter.Length - 4];
                    // The EPC comes from SelectTagParameter after its first 4 bytes. A parameter
                    // of exactly 4 bytes skips the filter, and a shorter one throws
                    // OverflowException from the negative size.
                    if (epc.Length != 0)
                    {

                        //20131010 EPC匹配指令修改
                        Array.Copy(writeParam.SelectTagParameter, 4, epc, 0, epc.Length);
                        EpcMatchConfig matchConfig = new EpcMatchConfig(0x00, epc);
                        if (reader.Send(matchConfig))
                        {
                            //执行 EPC 匹配 询值
                            EpcMatchQuery matchQuery = new EpcMatchQuery();
                            // The query follows only if the filter Send returned true, and its
                            // result is not used.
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
                // Clears the filter with mode 0x01 and a null EPC, again only for LRP readers.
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
                    // Starts at 0x10, so two- or three-byte replies report success. A single byte
                    // is taken as the status. A reply longer than three bytes uses the third byte
                    // from the end, for example buff[5] of an 8-byte reply.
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
