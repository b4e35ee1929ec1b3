/*
 * Sends a kill-tag command whose body is the kill password. Reader setup and teardown run around
 * it through the OnExecuting and OnExecuted events. Before the command, the reader selects the
 * work antenna and, when the selection parameters carry EPC bytes, installs an EPC match filter
 * with EpcMatchConfig mode 0x00. Afterwards it sends mode 0x01 with no EPC. The reply's status
 * byte is found by its position in the decoded data, and 0x10 means success.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class KillTag : BaseMessage
    {
        private KillTagParameter killParam;

        /// <summary>
        /// Leaves killParam null and registers no event handlers. Only the constructor that takes a
        /// parameter builds a body.
        /// </summary>
        public KillTag()
        {

        }

        /// <param name="killParam"></param>
        public KillTag(KillTagParameter killParam)
        {
            this.killParam = killParam;

            // The body is only the password. With a null password, msgBody is an empty array.
            int length = 0;
            if (killParam.KillPassword != null)
                length += killParam.KillPassword.Length;

            msgBody = new byte[length];
            if (killParam.KillPassword != null)
                Array.Copy(killParam.KillPassword, 0, msgBody, 0, killParam.KillPassword.Length);

            // Both handlers cast the event sender to Reader, so this message must be run by a
            // Reader instance.
            OnExecuting += new EventHandler(KillTag_OnExecuting);
            OnExecuted += new EventHandler(KillTag_OnExecuted);
        }

        /// <summary>
        /// 销毁标签开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void KillTag_OnExecuting(object sender, EventArgs e)
        {
            Reader reader = (Reader)sender;

            // Antenna is counted from one and sent counted from zero, so Antenna 1 selects work
            // antenna 0. The filter is set only if this Send returns true.
            if (reader.Send(new WorkAntennaConfig((byte)(killParam.Antenna - 1))))
            {
                //执行 EPC匹配
                byte[] epc = new byte[killParam.SelectTagParameter.Length - 4];
                // The bytes from index 4 of SelectTagParameter form the EPC. A 16-byte parameter
                // gives a 12-byte EPC. Exactly 4 bytes gives none, and the filter is skipped.
                // Fewer than 4 makes the array size negative, which throws OverflowException.
                if (epc.Length != 0)
                {
                    Array.Copy(killParam.SelectTagParameter, 4, epc, 0, epc.Length);
                    EpcMatchConfig msg = new EpcMatchConfig(0x00, epc);
                    reader.Send(msg);

                }

            }
        }

        /// <summary>
        /// 销毁标签结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void KillTag_OnExecuted(object sender, EventArgs e)
        {
            Reader reader = (Reader)sender;
            // Mode 0x01 with a null EPC gives a two-byte body with a zero length byte. It is sent
            // whatever the result of the kill.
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
                    // The result defaults to 0x10, so a reply of two or three data bytes counts as
                    // success. A one-byte reply is the status itself. A longer reply takes the
                    // third byte from the end, for example buff[7] of a 10-byte reply.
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
