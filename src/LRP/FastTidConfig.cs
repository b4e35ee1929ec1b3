/*
 * Builds a one-byte request that turns the reader's fast TID setting on or off, and reads the
 * reader's acknowledgement. StatusCode returns Timeout when rxData holds no reply. Otherwise it
 * returns Success when the first decoded data byte is 0x10 and Failed in every other case, and it
 * stores the outcome in statusCode.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class FastTidConfig : BaseMessage
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="isOpen"></param>
        public FastTidConfig(bool isOpen)
        {
            // Turning the setting on sends 0x8D and turning it off sends 0x00. FastTidQuery.IsOpen
            // tests the reply byte against the same 0x8D.
            msgBody = new byte[] { (byte)(isOpen ? 0x8D : 0x00) };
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
                    // ReceivedMessage builds a new ReceivedInfo from rxData on each access, so
                    // this line decodes the reply twice. A null decode result falls through to
                    // Failed.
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
                    // With no data bytes the result stays 0x00, which never equals 0x10, so the
                    // status becomes Failed.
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
