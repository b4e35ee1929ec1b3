/*
 * Sends a single group byte to the reader and checks the acknowledgement. The byte is sent
 * unchanged, with no range check. StatusCode gives Timeout when rxData is null. Otherwise it
 * decodes the reply through ReceivedMessage and gives Success only when the first data byte is
 * 0x10. GroupQuery reads the value back.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.LRP
{
    class GroupConfig : BaseMessage
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="group"></param>
        public GroupConfig(byte group)
        {
            // Any byte value from 0 to 255 is accepted and sent as it is.
            msgBody = new byte[] { group };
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
                    // Each read of ReceivedMessage decodes rxData and creates a new ReceivedInfo,
                    // so the two reads here decode the same reply twice.
                    if (this.ReceivedMessage != null && this.ReceivedMessage.ConfigResult == 0x10)
                    {
                        this.statusCode = MsgStatusCode.Success;
                    }
                    else
                    {
                        this.statusCode = MsgStatusCode.Failed;
                    }

                    // The computed result is also stored in statusCode before it is returned.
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
                    // An empty reply gives 0x00 and so reports Failed.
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
