using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgWriteTag : BaseMessage {
        public MsgWriteTag(WriteTagParameter param, TagFilterParameter filter) {
            // 14 bytes is the password, a 5-byte select header, the bank, a 2-byte pointer and a
            // 2-byte word count; the filter data goes after the select header and the data after
            // the word count. With no filter the select header is 5 zero bytes.
            int bodyLength = 14;
            if(filter != null && filter.FilterData != null)
                bodyLength += filter.FilterData.Length;
            if(param.WriteData != null)
                bodyLength += param.WriteData.Length;
            int location = 0;
            msgBody = new byte[bodyLength];
            Array.Copy(param.AccessPassword, 0, msgBody, location, param.AccessPassword.Length);
            location += param.AccessPassword.Length;

            // The select header is the bank, a 2-byte pointer and a 2-byte length, as in MsgKillTag.
            location = CopyFilter(filter, location);

            msgBody[location] = (byte)param.MemoryBank;
            location += 1;
            msgBody[location] = (byte)((param.MemoryBankPtr >> 8) & 0xFF);
            location += 1;
            msgBody[location] = (byte)(param.MemoryBankPtr & 0xFF);
            location += 1;
            if(param.WriteData != null) {
                // The count is in 16-bit words, so WriteData should be of even length; 8 bytes
                // give 4 words.
                int wdLen = param.WriteData.Length / 2;
                msgBody[location] = (byte)((wdLen >> 8) & 0xFF);
                location += 1;
                msgBody[location] = (byte)(wdLen & 0xFF);
                location += 1;
                Array.Copy(param.WriteData, 0, msgBody, location, param.WriteData.Length);
            }
            else {
                // With no data, a word count of zero is sent.
                msgBody[location] = 0;
                location += 1;
                msgBody[location] = 0;
                location += 1;
            }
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
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }

            /// <summary>
            /// 是否成功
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
        }
    }
}
