/*
 * Builds the kill-tag request from a KillTagParameter and maps the reply's first byte to a status
 * code, where 0 means success.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgKillTag : BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 销毁标签的结果，0成功
            /// </summary>
            public byte KillResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }

        public MsgKillTag() { }
        public MsgKillTag(KillTagParameter param)
        {
            //根据销毁标签参数来生成销毁消息内容
            int msgLength = 9;        //消息的总长度
            //确定选标签的长度
            if (param.SelectTagParameter != null)
            {
                // Select data adds its own length plus 3 bytes: a sub-parameter tag of 1 and a
                // 2-byte big-endian length. With 12 select bytes the body is 9 + 15 = 24 bytes.
                msgLength += param.SelectTagParameter.Length + 3;
            }
            int index = 0;
            msgBody = new byte[msgLength];
            // The fixed header is the count at byte 0, the antenna as 4 big-endian bytes at 1 to
            // 4, and the first 4 bytes of KillPassword at 5 to 8. A password array shorter than 4
            // bytes throws IndexOutOfRangeException.
            msgBody[0] = 1;     //标签信道数量
            //射频信道索引
            msgBody[1] = (byte)(param.Antenna >> 24);
            msgBody[2] = (byte)(param.Antenna >> 16);
            msgBody[3] = (byte)(param.Antenna >> 8);
            msgBody[4] = (byte)(param.Antenna);
            //销毁密码
            msgBody[5] = param.KillPassword[0];
            msgBody[6] = param.KillPassword[1];
            msgBody[7] = param.KillPassword[2];
            msgBody[8] = param.KillPassword[3];

            index = 9;
            //选标签数据
            if (param.SelectTagParameter != null)
            {
                msgBody[index++] = 1;
                msgBody[index++] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                msgBody[index++] = (byte)(param.SelectTagParameter.Length & 0xff);
                Array.Copy(param.SelectTagParameter, 0, msgBody, index, param.SelectTagParameter.Length);
            }
        }

        #region 参数

        public override MsgStatusCode StatusCode
        {
            get
            {
                // This getter never returns a value passed to the setter. It yields Timeout while
                // rxData is null, and otherwise recomputes statusCode from KillResult.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // A reply with no payload counts as Failed.
                if (ReceivedMessage != null && ReceivedMessage.KillResult == 0x00)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set { statusCode = value; }
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                // Each access decodes rxData again, so one StatusCode read decodes it twice.
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
        #endregion
    }
}
