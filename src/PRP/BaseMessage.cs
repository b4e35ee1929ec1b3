/*
 * Base for protocol commands. It finds the message type from the class name, rebuilds the outgoing
 * frame on each read of TransmitterData, and tracks the reply and status. Status starts at Timeout
 * and becomes Success once a non-null reply is stored. ErrInfo turns a timeout into a looked-up
 * text.
 */
using System;
using ReaderAPI.Core;
namespace ReaderAPI.Protocol.PRP
{
    internal abstract class BaseMessage :
        MessageFrame, IMessage
    {
        /// <summary>
        /// Defaults to true, so every message waits for a reply unless a subclass or caller clears
        /// it.
        /// </summary>
        protected bool isReturn = true;
        /// <summary>
        /// 是否需要等待返回数据
        /// </summary>
        public bool IsReturn { get { return isReturn; } set { isReturn = value; } }
        protected int timeout = 1000;
        /// <summary>
        /// 等待接收数据返回时间，单位位mSec
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }
        protected string errInfo;
        /// <summary>
        /// The lookup key is the class name without its namespace, e.g. "MsgStop". A class missing
        /// from MessageType.msgClass keeps the msgType set by the frame base.
        /// </summary>
        public BaseMessage()
            : base()
        {
            string msgTypeStr = GetMessageType();
            msgTypeStr = msgTypeStr.Substring(msgTypeStr.LastIndexOf('.') + 1);
            if (MessageType.msgClass.ContainsKey(msgTypeStr))
            {
                msgType = (int)MessageType.msgClass[msgTypeStr];
            }
        }
        protected byte[] rxData = null;
        /// <summary>
        /// Timeout is the starting state, so ErrInfo reports a timeout until ReceivedData is set to
        /// a non-null value.
        /// </summary>
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected byte[] txData = null;
        /// <summary>
        /// 命令发送的数据包
        /// </summary>
        public virtual byte[] TransmitterData
        {
            // The frame is rebuilt by getMsgBuff on each read, so property changes made before
            // sending are picked up, and a value set earlier is overwritten.
            get
            {
                txData = this.getMsgBuff();
                return txData;
            }
            set { txData = value; }
        }
        /// <summary>
        /// 返回的数据
        /// </summary>
        public byte[] ReceivedData
        {
            get { return rxData; }
            set
            {
                rxData = value;
                // Decode 已校验 CRC, 收到应答即成功 (a reply that passed the CRC check counts as success)
                if (rxData != null)
                {
                    statusCode = MsgStatusCode.Success;
                }
            }
        }
        /// <summary>
        /// 命令的标识符，同类命令标识符一样
        /// </summary>
        public uint MessageID
        {
            // Over RS485 the type moves up a byte and the address fills the low byte, e.g. msgType
            // 0x10 with address 3 gives 0x1003.
            get
            {
                int type = msgType;
                if (isRS485)
                {
                    type = (msgType << 8) + address;
                }
                return Convert.ToUInt32(type);
            }
        }
        /// <summary>
        /// 消息的状态码
        /// </summary>
        public MsgStatusCode StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }
        /// <summary>
        /// 转换XML格式的字符串
        /// </summary>
        /// <param name="xmlStr">XML格式的字符串</param>
        /// <returns></returns>
        public byte[] FromXml(string xmlStr)
        {
            return null;
        }
        /// <summary>
        /// 获取消息类型
        /// </summary>
        /// <returns>消息类型</returns>
        public string GetMessageType()
        {
            return this.GetType().ToString();
        }
        /// <summary>
        /// 转换XML格式的字符串
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            return "";
        }

        protected event EventHandler OnExecuting;

        protected event EventHandler OnExecuted;

        /// <summary>
        /// Returns this same instance, not a copy, after resetting status to Timeout and clearing
        /// the reply so it can be sent again.
        /// </summary>
        public ReaderAPI.Core.IMessageNotification Clone()
        {
            statusCode = MsgStatusCode.Timeout;
            rxData = null;
            return this;
        }


        public string ErrInfo
        {
            // On timeout the text is looked up under code "FFF00", falling back to the code
            // itself. Otherwise whatever a subclass stored in errInfo is returned, which may be
            // null.
            get
            {
                if (statusCode == MsgStatusCode.Timeout)
                {
                    string errCode = "FFF00";
                    if (ErrInfoList.ErrDictionary.ContainsKey(errCode))
                    {
                        errInfo = ErrInfoList.ErrDictionary[errCode];
                    }
                    else
                    {
                        errInfo = errCode;
                    }
                }
                return errInfo;
            }
        }
        public void TrigerOnExecuted(object obj)
        {
            if (OnExecuted != null)
                OnExecuted(obj, EventArgs.Empty);
        }

        public void TrigerOnExecuting(object obj)
        {
            if (OnExecuting != null)
                OnExecuting(obj, EventArgs.Empty);
        }

    }
}
