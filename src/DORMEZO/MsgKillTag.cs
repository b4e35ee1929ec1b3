/*
 * Lays out a kill command body as a 4-byte kill password, a 5-byte select header and the optional
 * select data, then reads back a success byte and an error byte. StatusCode turns a missing reply
 * into Timeout and the first reply byte into Success or Failed.
 */
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgKillTag : BaseMessage {
        public MsgKillTag(KillTagParameter param) {
            // Nine bytes assumes the password array is 4 bytes long, as KillTagParameter starts
            // it; only the select data adds length.
            int bodyLength = 9;
            if(param.TagFilterParame != null && param.TagFilterParame.FilterData!=null)
                bodyLength += param.TagFilterParame.FilterData.Length;
            int location = 0;
            msgBody = new byte[bodyLength];

            Array.Copy(param.KillPassword, 0, msgBody, location, param.KillPassword.Length);
            location += param.KillPassword.Length;

            // Without a filter the five header bytes stay zero, since a new array starts zeroed.
            if(param.TagFilterParame != null) {
                msgBody[location] = (byte)param.TagFilterParame.MB;
                location += 1;
                // Pointer and length are written big-endian, so Ptr 0x0020 becomes 0x00, 0x20. The
                // length field comes from Length, not from the size of FilterData.
                msgBody[location] = (byte)((param.TagFilterParame.Ptr >> 8) & 0xFF);
                location += 1;
                msgBody[location] = (byte)(param.TagFilterParame.Ptr & 0xFF);
                location += 1;
                msgBody[location] = (byte)((param.TagFilterParame.Length >> 8) & 0xFF);
                location += 1;
                msgBody[location] = (byte)(param.TagFilterParame.Length & 0xFF);
                location += 1;
                // A filter with null FilterData still gets its header written, with no data after
                // it.
                if(param.TagFilterParame.FilterData != null) {
                    Array.Copy(param.TagFilterParame.FilterData, 0, msgBody, location, param.TagFilterParame.FilterData.Length);
                    location += param.TagFilterParame.FilterData.Length;
                }
            }
            else
                location += 5;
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
                    // Zero when the reply has fewer than two bytes.
                    if(buff.Length >= 2)
                        ret = buff[1];
                    return ret;
                }
            }
        }
    }


    public class KillTagParameter {
        /// <summary>
        /// Defaults to four zero bytes; leaving TagFilterParame null sends the all-zero select
        /// header.
        /// </summary>
        public byte[] KillPassword = new byte[4];

        public TagFilterParameter TagFilterParame=null;
    }
}
