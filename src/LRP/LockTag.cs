/*
 * Sends a lock-tag command built from the access password, a memory-area code and a lock type.
 * Reader setup runs before it and teardown after it, attached to the OnExecuting and OnExecuted
 * events. Setup selects the work antenna and, if the selection parameters hold EPC bytes, sets an
 * EPC match filter with EpcMatchConfig mode 0x00. Teardown clears the filter with mode 0x01. The
 * status byte is read from the decoded reply by its position, and 0x10 counts as success.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class LockTag : BaseMessage
    {
        private LockTagParameter lockParam;

        /// <summary>
        /// Leaves lockParam null and attaches no handlers, so this instance carries no body.
        /// </summary>
        public LockTag()
        {

        }

        /// <param name="lockParam"></param>
        public LockTag(LockTagParameter lockParam)
        {
            this.lockParam = lockParam;

            // Two fixed bytes follow the password: the memory code and the lock type. With a
            // 4-byte password the body is 6 bytes: the password at 0 to 3, the memory code at 4
            // and the lock type at 5.
            int length = 2;
            if (lockParam.AccessPassword != null)
                length += lockParam.AccessPassword.Length;

            int index = 0;
            msgBody = new byte[length];
            if (lockParam.AccessPassword != null)
            {
                Array.Copy(lockParam.AccessPassword, 0, msgBody, index, lockParam.AccessPassword.Length);
                index += lockParam.AccessPassword.Length;
            }
            // The memory code is 5 minus the enum's integer value. An enum value of 1 is sent as
            // 4, and values above 5 wrap around in the byte cast, so 6 gives 0xFF.
            msgBody[index] = (byte)(5 - (int)lockParam.LockMemory);
            index++;
            msgBody[index] = (byte)(lockParam.LockType);
            index++;

            OnExecuting += new EventHandler(LockTag_OnExecuting);
            OnExecuted += new EventHandler(LockTag_OnExecuted);
        }

        /// <summary>
        /// 锁标签开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LockTag_OnExecuting(object sender, EventArgs e)
        {
            Reader reader = (Reader)sender;

            // Antenna is counted from one here and sent counted from zero. Nothing more is sent if
            // this Send returns false.
            if (reader.Send(new WorkAntennaConfig((byte)(lockParam.Antenna - 1))))
            {
                //执行 EPC匹配
                byte[] epc = new byte[lockParam.SelectTagParameter.Length - 4];
                // The EPC is SelectTagParameter without its first 4 bytes. A 4-byte parameter
                // gives an empty array and no filter. A parameter shorter than 4 bytes throws
                // OverflowException because the array size is negative.
                if (epc.Length != 0)
                {
                    Array.Copy(lockParam.SelectTagParameter, 4, epc, 0, epc.Length);
                    EpcMatchConfig msg = new EpcMatchConfig(0x00, epc);
                    reader.Send(msg); 

                }

            }
        }

        /// <summary>
        /// 锁标签结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LockTag_OnExecuted(object sender, EventArgs e)
        {
            Reader reader = (Reader)sender;
            // Clears the filter with mode 0x01 and no EPC, whatever the result of the lock.
            EpcMatchConfig msg = new EpcMatchConfig(0x01, null);
            reader.Send(msg);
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
                    // A one-byte reply is the status itself. A reply longer than three bytes holds
                    // it third from the end, for example index 9 of a 12-byte reply. Replies of
                    // two or three bytes keep the 0x10 default and count as success.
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
