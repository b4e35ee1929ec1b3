/*
 * Builds a request body for locking a tag. The body starts with antenna, lock memory and lock type
 * bytes, followed by optional blocks each introduced by a one-byte tag: 1 for a length-prefixed
 * tag selection, 2 for the access password, and, in the second constructor, 3 for a two-byte
 * antenna value. The reply is read through MsgWriteTag.ReceivedInfo, so StatusCode uses its
 * WriteResult byte: 0 gives Success, other values Failed, and no reply Timeout. The nested
 * ReceivedInfo here exposes the same first byte as LockResult.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgLockTag : BaseMessage
    {
        public MsgLockTag()
        {
        }

        public MsgLockTag(LockTagParameter param)
        {
            // Three fixed bytes. A selection adds its length plus 3 and a password adds 5, so a
            // 12-byte selection with a password gives 3 + 15 + 5 = 23 bytes.
            int msgLen = 3;

            if (param.SelectTagParameter != null)
            {
                msgLen += 3 + param.SelectTagParameter.Length;
            }
            // The 5 covers the tag byte and a four-byte password; the copy below uses the
            // password's actual length.
            if (param.AccessPassword != null) msgLen += 5;

            int i = 0;
            msgBody = new byte[msgLen];
            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)param.LockMemory;
            msgBody[2] = (byte)param.LockType;
            i = 3;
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
            // Written after the selection block, so tag 1 always comes before tag 2 in the body.
            if (param.AccessPassword != null)
            {
                msgBody[i] = 2;
                i++;
                Array.Copy(param.AccessPassword, 0, msgBody, i, param.AccessPassword.Length);
                i += param.AccessPassword.Length;
            }
        }

        public MsgLockTag(LockTagParameter param, UInt16 exAnts)
        {
            // Three more bytes than the first constructor, for the trailing tag-3 block.
            int msgLen = 6;

            if (param.SelectTagParameter != null)
            {
                msgLen += 3 + param.SelectTagParameter.Length;
            }
            if (param.AccessPassword != null) msgLen += 5;

            int i = 0;
            msgBody = new byte[msgLen];
            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)param.LockMemory;
            msgBody[2] = (byte)param.LockType;
            i = 3;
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

            // Always the last block. The antenna block is tag 3 in this message, tag 2 in
            // MsgKillTag and tag 4 in MsgWriteTag.
            msgBody[i++] = 3;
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
        /// Returns MsgWriteTag's reply type rather than the nested one below; both read byte 0 as
        /// the result and build a new wrapper on each access.
        /// </summary>
        public MsgWriteTag.ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null) return null;
                return new MsgWriteTag.ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff)
            {
            }

            public byte LockResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length < 1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }
        }
    }
}
