/*
 * Asks the reader for its current EPC match state and splits the reply into a status byte and the
 * EPC. The request has no body of its own. ReceivedMessage decodes rxData on each get and wraps
 * the data bytes in ReceivedInfo.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    class EpcMatchQuery : BaseMessage
    {        
        /// <summary>
        /// 构造
        /// </summary>
        public EpcMatchQuery()
        {
        }

        #region 发送属性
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
            /// 匹配标记
            /// </summary>
            public byte Status
            {
                get
                {
                    // A reply with no data bytes reports 0x01.
                    byte result = 0x01;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }

            /// <summary>
            /// 返回EPC
            /// </summary>
            public byte[] EPC
            {
                get
                {
                    byte[] epc = null;
                    // The EPC starts at index 2, so byte 1 is skipped. A two-byte reply gives an
                    // empty array and a shorter one gives null. For a 14-byte reply the EPC is
                    // bytes 2 to 13, which is 12 bytes.
                    if (buff.Length >= 2)
                    {
                        epc = new byte[buff.Length - 2];
                        Array.Copy(buff, 2, epc, 0, epc.Length);
                    }
                    return epc;
                }
            }
        }
    }
}
