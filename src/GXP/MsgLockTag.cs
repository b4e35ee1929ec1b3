/*
 * Builds lock-tag requests from three fixed bytes: antenna, memory bank and lock type. Optional
 * sub-parameters follow in a fixed order. First comes a select filter tagged 0x01 with a 2-byte
 * big-endian length. Next comes an access password tagged 0x02. In the exAnts overload, that value
 * comes last, tagged 0x03, as two big-endian bytes. The reply is read through
 * MsgWriteTag.ReceivedInfo, and StatusCode maps its WriteResult of 0 to Success.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgLockTag : BaseMessage
    {
        #region Constructors

        public MsgLockTag() { }

        public MsgLockTag(EntityClass.LockTagParameter param)
        {
            int len = 3;//天线号 bank 模式
            if(param.SelectTagParameter != null)
            {
                len += param.SelectTagParameter.Length + 3;//子参数类型、长度+数据
            }

            // Reserves room for the 0x02 tag plus a 4-byte password. The copy below uses the
            // array's actual length, so the password must be exactly four bytes.
            if (param.AccessPassword != null) len += 5;
            int iStartIndex = 0;
            msgBody = new byte[len];

            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)param.LockMemory;
            msgBody[2] = (byte)param.LockType;

            // Sub-parameters start directly after the three fixed bytes and are packed without
            // gaps. Each offset therefore depends on which earlier sub-parameters are present.
            iStartIndex = 3;
            if (param.SelectTagParameter != null)
            {
                msgBody[iStartIndex] = 0x01;
                iStartIndex++;
                msgBody[iStartIndex] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                iStartIndex++;
                msgBody[iStartIndex] = (byte)(param.SelectTagParameter.Length & 0xff);
                iStartIndex++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, iStartIndex, param.SelectTagParameter.Length);
                iStartIndex += param.SelectTagParameter.Length;
            }

            if (param.AccessPassword != null)
            {
                // Here 0x02 tags the access password, whereas MsgKillTag uses 0x02 for the exAnts
                // value.
                msgBody[iStartIndex] = 0x02;
                iStartIndex++;
                Array.Copy(param.AccessPassword, 0, msgBody, iStartIndex, param.AccessPassword.Length);
                iStartIndex += param.AccessPassword.Length;
            }
        }

        public MsgLockTag(EntityClass.LockTagParameter param, ushort exAnts)
        {
            // Three fixed bytes plus three for the 0x03 exAnts trailer. A 6-byte filter and a
            // password give 6 + 9 + 5 = 20 bytes.
            int len = 6;//天线号 bank 模式

            if (param.SelectTagParameter != null)
            {
                len += param.SelectTagParameter.Length + 3;//子参数类型、长度+数据
            }

            if (param.AccessPassword != null) len += 5;
            int iStartIndex = 0;
            msgBody = new byte[len];

            msgBody[0] = (byte)param.Antenna;
            msgBody[1] = (byte)param.LockMemory;
            msgBody[2] = (byte)param.LockType;

            iStartIndex = 3;
            if (param.SelectTagParameter != null)
            {
                msgBody[iStartIndex] = 0x01;
                iStartIndex++;
                msgBody[iStartIndex] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                iStartIndex++;
                msgBody[iStartIndex] = (byte)(param.SelectTagParameter.Length & 0xff);
                iStartIndex++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, iStartIndex, param.SelectTagParameter.Length);
                iStartIndex += param.SelectTagParameter.Length;
            }

            if (param.AccessPassword != null)
            {
                msgBody[iStartIndex] = 0x02;
                iStartIndex++;
                Array.Copy(param.AccessPassword, 0, msgBody, iStartIndex, param.AccessPassword.Length);
                iStartIndex += param.AccessPassword.Length;
            }

            // Always written last; with no filter and no password it sits at offset 3.
            msgBody[iStartIndex++] = 0x03;
            msgBody[iStartIndex++] = (byte)((exAnts >> 8) & 0xff);
            msgBody[iStartIndex] = (byte)(exAnts & 0xff);
        }

        #endregion

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;

                // The reply is judged by MsgWriteTag.ReceivedInfo, so changing that class's
                // WriteResult changes how a lock reply is judged.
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

        public MsgWriteTag.ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null)
                    return null;

                return new MsgWriteTag.ReceivedInfo(this.msgBody);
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
                    // Returns the first byte, or 0 when the buffer is empty.
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
