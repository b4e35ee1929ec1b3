/*
 * Builds the request that sets or clears an EPC match filter on the reader, and reads the reader's
 * one-byte reply. The body holds a mode byte, a length byte and the EPC. The tag-operation
 * messages send it with mode 0x00 and an EPC before their command, and with mode 0x01 and no EPC
 * afterwards. StatusCode decodes rxData through ReceivedMessage and treats a first data byte of
 * 0x10 as success.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    class EpcMatchConfig : BaseMessage
    {
        /// <param name="mode"></param>
        /// <param name="epc"></param>
        public EpcMatchConfig(byte mode, byte[] epc)
        {
            // Two header bytes, the mode and the EPC length, come before the EPC. With mode 0x00
            // and a 12-byte EPC the body is 14 bytes: 0x00, 0x0C, then the EPC.
            int length = 2;
            if (epc != null)
                length += epc.Length;

            msgBody = new byte[length];
            msgBody[0] = mode;
            // With a null EPC the body stays two bytes long and the length byte keeps its default
            // of zero.
            if (epc != null)
            {
                // The cast keeps only the low eight bits, so the length byte matches the EPC only
                // for EPCs of up to 255 bytes.
                msgBody[1] = (byte)epc.Length;
                Array.Copy(epc, 0, msgBody, 2, epc.Length);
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
                    // ReceivedMessage decodes rxData again on every get, so this check decodes the
                    // reply twice. A decode result of null falls through to Failed.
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
                    byte result = 0x00;
                    // An empty data buffer gives 0x00, which StatusCode treats as a failure.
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
