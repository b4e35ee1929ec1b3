/*
 * Lays out a lock command body: the access password, the select header and data, then a 3-byte
 * lock payload built from one memory area and one lock action. The reply is read like the kill
 * command's, with a success byte and an error byte feeding StatusCode.
 */
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgLockTag : BaseMessage {
        public MsgLockTag(LockTagParameter param, TagFilterParameter filter) {
            // 12 bytes is the password, a 5-byte select header and a 3-byte lock payload; the
            // filter data goes between the select header and the payload. With no filter the
            // select header is 5 zero bytes.
            int bodyLength = 12;
            if(filter != null && filter.FilterData != null)
                bodyLength += filter.FilterData.Length;
            int location = 0;
            msgBody = new byte[bodyLength];
            // The 12-byte base assumes a 4-byte AccessPassword, while the copy takes whatever
            // length the array has.
            Array.Copy(param.AccessPassword, 0, msgBody, location, param.AccessPassword.Length);
            location += param.AccessPassword.Length;

            // The select header is the bank, a 2-byte pointer and a 2-byte length, as in MsgKillTag.
            location = CopyFilter(filter, location);

            // lockParam is a 2-bit action: the higher bit sets password protection and the lower
            // bit makes the state permanent, so PermanentLock sets both (0x03).
            int lockPayload = 0;
            byte lockParam = 0x00;
            // An unknown LockType leaves 0x00, the same action as UnLock.
            switch(param.LockType) {
            case LockType.UnLock:
                lockParam = 0x00;
                break;
            case LockType.Lock:
                lockParam = 0x02;
                break;
            case LockType.PermanentUnLock:
                lockParam = 0x01;
                break;
            case LockType.PermanentLock:
                lockParam = 0x03;
                break;
            default:
                break;
            }

            // The payload is 20 bits: the upper ten are a mask with two bits per area and the
            // lower ten the matching action, each area's action pair sitting ten bits below its
            // mask pair. Example, EPC with Lock: 3<<14 is 0xC000 and 2<<4 is 0x20, giving
            // 0x00C020. Only one area is set per message, and an unknown area leaves the payload
            // zero.
            switch(param.LockMemory) {
            case LockMemory.KillPassword:
                lockPayload += (3 << 18);
                lockPayload += (lockParam << 8);
                break;
            case LockMemory.AccessPassword:
                lockPayload += (3 << 16);
                lockPayload += (lockParam << 6);
                break;
            case LockMemory.EPC:
                lockPayload += (3 << 14);
                lockPayload += (lockParam << 4);
                break;
            case LockMemory.TID:
                lockPayload += (3 << 12);
                lockPayload += (lockParam << 2);
                break;
            case LockMemory.User:
                lockPayload += (3 << 10);
                lockPayload += (lockParam << 0);
                break;
            default:
                break;
            }

            // The three bytes go out big-endian, so 0x00C020 is sent as 0x00, 0xC0, 0x20.
            msgBody[location] = (byte)((lockPayload >> 16) & 0xFF);
            location += 1;
            msgBody[location] = (byte)((lockPayload >> 8) & 0xFF);
            location += 1;
            msgBody[location] = (byte)(lockPayload & 0xFF);
            location += 1;
        }

        public override MsgStatusCode StatusCode {
            get {
                // With no reply the body is not parsed at all.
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
