/*
 * Queries the per-antenna power list from the reader at address 0x01 or at a given address. Any
 * stored reply counts as Success, and PowerList drops the reply's first byte and returns the rest
 * as the power values.
 */
using System;


namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 功率序列查询
    /// </summary>
    internal class Gate_PowerListQuery : BaseMessage
    {
        public Gate_PowerListQuery():base()
        {
            msgBody = new byte[] { 0x01};
        }

        /// <summary>
        /// 指定读写器地址(门禁的读写器1或2)
        /// </summary>
        public Gate_PowerListQuery(byte address):base()
        {
            msgBody = new byte[] { address };
        }

        #region 属性
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // Success is reported whenever a reply frame exists, so a reply carrying no list
                // shows up only as an empty PowerList.
                statusCode = MsgStatusCode.Success;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// 获取返回的消息
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                var buff = Protocol.GRP.Decode.getRxMessageData(rxData);
                if (buff == null)
                {
                    return null;
                }

                return new ReceivedInfo(buff);
            }
        }
        #endregion

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 查询到的各天线功率列表
            /// </summary>
            public byte[] PowerList
            {
                get
                {
                    // For example, a payload {1, 30, 30, 25} gives {30, 30, 25}. A payload of one
                    // byte or none gives an empty array, never null.
                    if(buff.Length > 1)
                    {
                        byte[] result = new byte[buff.Length - 1];
                        Array.Copy(buff, 1, result, 0, result.Length);

                        return result;
                    }

                    return new byte[0];
                }
            }
        }
    }
}
