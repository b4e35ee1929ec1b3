/*
 * Builds a lock request from a LockTagParameter: the access password, then a memory code derived
 * from LockMemory, then the LockType byte. The constructor hooks OnExecuting and OnExecuted
 * handlers that read the parameter's Antenna mask. StatusCode gives Success only when the first
 * payload byte is zero.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class LockTag : BaseMessage {
        LockTagParameter lockParam;

        public LockTag() {
        }

        public LockTag(LockTagParameter lockParam)
        {
            this.lockParam = lockParam;
            // Two bytes for the memory and lock-type codes plus the password. A 4-byte password
            // gives a 6-byte body, and a null password puts the two codes at indices 0 and 1.
            int dataLen = 2;
            if (lockParam.AccessPassword != null) dataLen += lockParam.AccessPassword.Length;
            int p = 0;
            this.msgBody = new byte[dataLen];
            if (lockParam.AccessPassword != null)
            {
                Array.Copy(lockParam.AccessPassword, 0, msgBody, p, lockParam.AccessPassword.Length);
                p += lockParam.AccessPassword.Length;
            }
            // The enum value is subtracted from 5, so a LockMemory of 1 gives 4. A value above 5
            // wraps to a high byte in an unchecked context; for example, 6 gives 0xFF.
            msgBody[p] = (byte)(5 - (byte)lockParam.LockMemory);
            p++;
            msgBody[p] = (byte)lockParam.LockType;
            p++;
            OnExecuting += new EventHandler(LockTag_OnExecuting);
            OnExecuted += new EventHandler(LockTag_OnExecuted);

        }
        void LockTag_OnExecuting(object sender, EventArgs e)
        {
            Reader mReader = (Reader)sender;
            // Later tests overwrite earlier ones, so the highest set bit wins; a mask of 0x81
            // gives 7.
            byte ref_id = 0;
            if ((lockParam.Antenna & 0x01) > 0) ref_id = 0;
            if ((lockParam.Antenna & 0x02) > 0) ref_id = 1;
            if ((lockParam.Antenna & 0x04) > 0) ref_id = 2;
            if ((lockParam.Antenna & 0x08) > 0) ref_id = 3;
            if ((lockParam.Antenna & 0x10) > 0) ref_id = 4;
            if ((lockParam.Antenna & 0x20) > 0) ref_id = 5;
            if ((lockParam.Antenna & 0x40) > 0) ref_id = 6;
            if ((lockParam.Antenna & 0x80) > 0) ref_id = 7;
         }

        void LockTag_OnExecuted(object sender, EventArgs e)
        {
         }


        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0)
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
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            MemoryBank memoryBank;
            internal RxdTagData TagData;

            int tagCount = 0;
            int readCount = 0;

            List<RxdTagData> lst = new List<RxdTagData>();


            public ReceivedInfo(byte[] buff) : base(buff){}
           

            /// <summary>
            /// 操作结果.0x00操作成功;0x01不支持指令/密码错误/参数错误或参数不支持;0x02操作失败
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // An empty payload reads as 0 and so as Success.
                    byte v = 0;
                    if (buff.Length >= 1)
                    {
                        v = buff[0];
                    }
                    return v;
                }
            }

        }

    }

}
