/*
 * Lays out a read command body: a 4-byte access password, a 5-byte select header with optional
 * select data, and a 5-byte header naming the bank, word pointer and word count. The reply gives a
 * success byte, an error byte and the data read from index 4 on.
 */
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgReadTag : BaseMessage {
        /// <summary>
        /// Set from the request and handed to the reply wrapper; the parameterless constructor
        /// leaves it at EPCMemory and builds no body.
        /// </summary>
        private MemoryBank readBank = MemoryBank.EPCMemory;

        public MsgReadTag() {
        }

        public MsgReadTag(ReadTagParameter rtParam) {
            readBank = rtParam.MemoryBank;
            int bodyLength = 14;
            byte[] selectData = null;
            if(null != rtParam.SelectTagParameter) {
                // SelectTagParameter carries a 4-byte header before its data, so only bytes after
                // index 3 are select data; a header-only array gives none.
                int len = rtParam.SelectTagParameter.Length - 4;
                if(len>0) {
                    selectData = new byte[len];
                    Array.Copy(rtParam.SelectTagParameter, 4, selectData, 0, len);
                }
            }

            if(null != selectData) {
                bodyLength += selectData.Length;
            }
            int location = 0;
            msgBody = new byte[bodyLength];
            Array.Copy(rtParam.AccessPassword, 0, msgBody, location, rtParam.AccessPassword.Length);
            location += rtParam.AccessPassword.Length;

            if(null != rtParam.SelectTagParameter) {
                // The 4-byte header is widened to 5 by inserting a zero before byte 3, making a
                // 1-byte length two bytes: {0x01, 0x00, 0x20, 0x60, ...} becomes {0x01, 0x00,
                // 0x20, 0x00, 0x60, ...}. A non-null array needs at least 4 bytes.
                msgBody[location] = rtParam.SelectTagParameter[0];
                location += 1;
                msgBody[location] = rtParam.SelectTagParameter[1];
                location += 1;
                msgBody[location] = rtParam.SelectTagParameter[2];
                location += 1;
                msgBody[location] = 0x00;
                location += 1;
                msgBody[location] = rtParam.SelectTagParameter[3];
                location += 1;
                if(null != selectData) {
                    Array.Copy(selectData, 0, msgBody, location, selectData.Length);
                    location += selectData.Length;
                }
            }
            else
                location += 5;

            // For the EPC bank the pointer skips the two words that precede the EPC in that bank,
            // so pointer 0 is sent as 0x00, 0x02.
            int wordPtr = rtParam.MemoryBankPtr;
            if(rtParam.MemoryBank == MemoryBank.EPCMemory)
                wordPtr += 2;

            msgBody[location] = (byte)rtParam.MemoryBank;
            location += 1;
            msgBody[location] = (byte)((wordPtr >> 8) & 0xFF);
            location += 1;
            msgBody[location] = (byte)(wordPtr & 0xFF);
            location += 1;
            // The word count is two bytes with the high byte always zero, so at most 255 words can
            // be requested.
            msgBody[location] = 0x00;
            location += 1;
            msgBody[location] = rtParam.MemoryBankLen;
            location += 1;
        }

        public override MsgStatusCode StatusCode {
            get {
                if(rxData == null)
                    return MsgStatusCode.Timeout;
                statusCode = ReceivedMessage.Result ? MsgStatusCode.Success : MsgStatusCode.Failed;

                return statusCode;
            }

            set {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage {
            get {
                if(msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody, readBank);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            MemoryBank readBank = MemoryBank.EPCMemory;

            public ReceivedInfo(byte[] buff, MemoryBank readBank) : base(buff) {
                this.readBank = readBank;
            }

            /// <summary>
            /// 读取是否成功
            /// </summary>
            public bool Result {
                get {
                    bool ret = false;
                    if(buff.Length >= 1)
                        ret = buff[0] == 0x01;
                    return ret;
                }
            }

            /// <summary>
            /// 错误信息
            /// </summary>
            public byte Errflag {
                get {
                    byte ret = 0;
                    if(buff.Length >= 2)
                        ret = buff[1];
                    return ret;
                }
            }

            /// <summary>
            /// 读取的数据
            /// </summary>
            public byte[] Data {
                get {
                    byte[] data = null;
                    // Everything from index 4 on is data; a reply of four bytes or fewer gives
                    // null rather than an empty array.
                    if(buff.Length > 4) {
                        data = new byte[buff.Length - 4];
                        System.Array.Copy(buff, 4, data, 0, data.Length);
                    }
                    return data;
                }
            }
        }
    }
}
