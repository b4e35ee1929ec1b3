/*
 * Builds the lock-tag request from a LockTagParameter and maps the reply's first byte to a status
 * code, where 0 means success.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal class MsgLockTag : BaseMessage
    {
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 锁标签的结果，0成功
            /// </summary>
            public byte LockResult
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
        public MsgLockTag() { }
        public MsgLockTag(LockTagParameter param)
        {
            //根据锁标签参数来生成锁消息内容
            int msgLength = 7;        //消息的总长度
            //确定选标签的长度
            if (param.SelectTagParameter != null)
            {
                // Select data costs its length plus 3 bytes: tag 1 and a 2-byte length.
                msgLength += param.SelectTagParameter.Length + 3;
            }
            //确定访问密码的长度
            if (param.AccessPassword != null)
                msgLength += 5;
            // The 5 bytes reserved for a password are tag 2 plus exactly 4 password bytes. The
            // password is copied with no length prefix. With 8 select bytes and a password, the
            // body is 7 + 11 + 5 = 23 bytes.
            int index = 0;
            msgBody = new byte[msgLength];
            msgBody[0] = 1;     //标签信道数量
            //射频信道索引
            msgBody[1] = (byte)(param.Antenna >> 24);
            msgBody[2] = (byte)(param.Antenna >> 16);
            msgBody[3] = (byte)(param.Antenna >> 8);
            msgBody[4] = (byte)(param.Antenna);
            //锁标签内存区
            msgBody[5] = (byte)(param.LockMemory);
            msgBody[6] = (byte)(param.LockType);

            // Optional sub-parameters follow the 7-byte header in a fixed order, select first and
            // then password. index moves past each one, so the next starts right after it.
            index = 7;
            //选标签数据
            if (param.SelectTagParameter != null)
            {
                msgBody[index++] = 1;
                msgBody[index++] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                msgBody[index++] = (byte)(param.SelectTagParameter.Length & 0xff);
                Array.Copy(param.SelectTagParameter, 0, msgBody, index, param.SelectTagParameter.Length);
                index += param.SelectTagParameter.Length;
            }
            //访问密码
            if (param.AccessPassword != null)
            {
                msgBody[index] = 2;
                index++;
                Array.Copy(param.AccessPassword, 0, msgBody, index, param.AccessPassword.Length);
                index += param.AccessPassword.Length;
            }
        }

        #region 参数
        public override MsgStatusCode StatusCode
        {
            get
            {
                // It returns Timeout while rxData is null, and otherwise recomputes statusCode
                // from LockResult, so a value passed to the setter is not returned.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
                // As with writing, an empty reply counts as Failed.
                if (ReceivedMessage != null && ReceivedMessage.LockResult == 0x00)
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
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
        #endregion
    }
}
