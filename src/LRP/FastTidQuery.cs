/*
 * Queries the reader's fast TID setting. The request has no body. The reply's first data byte is
 * the setting itself, not a status code. So StatusCode reports Success for any reply and Timeout
 * only when rxData is null, and IsOpen interprets the byte.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    class FastTidQuery : BaseMessage
    {        
        /// <summary>
        /// 构造
        /// </summary>
        public FastTidQuery()
        {
        }

        #region 发送属性
        /// <summary>
        /// 操作状态: 应答的一个数据字节是TID 状态, 不是状态码, 有应答即成功
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (this.rxData == null)
                    return MsgStatusCode.Timeout;
                // The content of the reply is not checked here. Callers read
                // ReceivedMessage.IsOpen to get the value.
                this.statusCode = MsgStatusCode.Success;
                return statusCode;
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
            /// True only when the first data byte is 0x8D, the value FastTidConfig sends to turn
            /// the setting on. Any other byte, or an empty reply, reads as off.
            /// </summary>
            public bool IsOpen
            {
                get
                {
                    bool result = false;
                    if (buff.Length >= 1)
                    {
                        result = buff[0] == 0x8D;
                    }
                    return result;
                }
            }
        }
    }
}
