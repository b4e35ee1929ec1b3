/*
 * Builds a read-tag request for one memory bank and parses the reader's reply into a tag count, a
 * read count and a tag record. The constructor lays out the bank, the start pointer, the length
 * and the access password. ReceivedMessage decodes rxData and passes the requested bank to
 * ReceivedInfo. The ReceivedInfo constructor then decides which field of RxdTagData gets the bytes
 * that were read.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class ReadTag : BaseMessage
    {
        internal ReadTagParameter readParam;

        /// <summary>
        /// Leaves readParam null. ReceivedMessage uses readParam, so replies can be parsed only for
        /// instances built with a parameter.
        /// </summary>
        public ReadTag()
        {

        }

        public ReadTag(ReadTagParameter param)
        {
            readParam = param;

            // Three fixed bytes come first: the bank, the start pointer and the length, followed
            // by the password. With a 4-byte password the body is 7 bytes, with the password at 3
            // to 6.
            int length = 3;
            if (param.AccessPassword != null)
                length += param.AccessPassword.Length;
            msgBody = new byte[length];
            msgBody[0] = (byte)param.MemoryBank;
            // The pointer is cast to a byte, so only its low eight bits are sent.
            msgBody[1] = (byte)(param.MemoryBankPtr);
            msgBody[2] = param.MemoryBankLen;
            if (param.AccessPassword != null)
                Array.Copy(param.AccessPassword, 0, msgBody, 3, param.AccessPassword.Length);

        }

        /// <summary>
        /// 读标签结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReadTag_OnExecuted(object sender, EventArgs e)
        {
            Reader reader = (Reader)sender;
            EpcMatchConfig msg = new EpcMatchConfig(0x01, null);
            reader.Send(msg);
        }

        /// <summary>
        /// 读标签开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReadTag_OnExecuting(object sender, EventArgs e)
        {
            Reader reader = (Reader)sender;
            if (reader.Send(new WorkAntennaConfig((byte)(readParam.Antenna - 1))))
            {
                //执行 EPC匹配
                byte[] epc = new byte[readParam.SelectTagParameter.Length - 4];
                if (epc.Length != 0)
                {
                    Array.Copy(readParam.SelectTagParameter, 4, epc, 0, epc.Length);
                    EpcMatchConfig msg = new EpcMatchConfig(0x00, epc);
                    reader.Send(msg);
                }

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
                    // ConfigResult here reads 0x10 for any reply that is not exactly one byte
                    // long. So every multi-byte data reply counts as Success, and only a one-byte
                    // reply can report a failure code.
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
                // The bank from the request decides how ReceivedInfo splits the data bytes.
                return new ReceivedInfo(buff, readParam.MemoryBank);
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
            /// <param name="memoryBank"></param>
            public ReceivedInfo(byte[] buff, MemoryBank memoryBank)
                : base(buff)
            {
                // A one-byte reply is treated as a bare status: the counts stay zero and TagData
                // stays null. Otherwise the first two bytes give the tag count, high byte first,
                // so 0x01 0x02 is 258. The last byte gives the read count.
                if (buff.Length > 1)
                {
                    this.memoryBank = memoryBank;
                    tagCount = (buff[0] << 8) + buff[1];
                    readCount = buff[buff.Length - 1];

                    int epcLength = buff[2];
                    //Tag seq(2B) +  memory length(1B) +  数据(nB) + rssi(1B) +  status(1B) + read_count(1B)
                    if (epcLength + 6 == buff.Length)
                    {
                        // The byte third from the end gives the data length, and the data sits
                        // just before that byte. In a 30-byte reply with buff[2]=24 and
                        // buff[27]=12, the data is bytes 15 to 26.
                        byte dLength = buff[buff.Length - 3];
                        byte[] bytesData = new byte[dLength];
                        Array.Copy(buff, buff.Length - 3 - dLength, bytesData, 0, dLength);
                        RxdTagData td = new RxdTagData();
                        // The antenna is the low two bits of the second byte from the end, plus
                        // one, so it is always 1 to 4.
                        td.Antenna = (byte)((buff[buff.Length - 2] & 0x03) + 1);
                        // Any other bank sets only the antenna and leaves EPC, TID and UserData
                        // unset on the record.
                        switch (memoryBank)
                        {
                            case MemoryBank.EPCMemory:
                                td.EPC = bytesData;
                                break;
                            case MemoryBank.TIDMemory:
                                td.TID = bytesData;
                                // The EPC starts at index 5, and its length is the total minus 10
                                // minus the data length. In the 30-byte example that is 8 bytes,
                                // at indices 5 to 12.
                                td.EPC = new byte[buff.Length - 4 - 6 - dLength];
                                Array.Copy(buff, 2 + 3, td.EPC, 0, td.EPC.Length);
                                break;
                            case MemoryBank.UserMemory:
                                td.UserData = bytesData;
                                td.EPC = new byte[buff.Length - 4 - 6 - dLength];
                                Array.Copy(buff, 2 + 3, td.EPC, 0, td.EPC.Length);
                                break;
                        }
                        lst.Add(td);
                        TagData = td;

                    }
                }

            }
            /// <summary>
            /// 获取TAG数量
            /// </summary>
            public int TagCount
            {
                get { return tagCount; }
            }
            /// <summary>
            /// 获取读取次数
            /// </summary>
            public int ReadCount
            {
                get { return readCount; }
            }

            /// <summary>
            /// 返回标签数据对象
            /// </summary>
            public List<RxdTagData> TagDataList
            {
                get { return lst; }
            }

            /// <summary>
            /// Adds to the same list, so TagDataList can hold more records than the one parsed in
            /// the constructor.
            /// </summary>
            internal void SetTagData(RxdTagData tagData)
            {
                lst.Add(tagData);
            }

            /// <summary>
            /// 读到数据标记
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // Unlike the other tag messages, only a one-byte reply is read as a status
                    // code here.
                    byte result = 0x10;
                    if (buff.Length == 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }
    }
}
