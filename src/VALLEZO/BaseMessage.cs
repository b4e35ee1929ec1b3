/*
 * Base class for VALLEZO messages, each object serving both as the request to send (IMessage) and
 * as the holder of its reply (IMessageNotification). The constructor looks up the message ID from
 * the short class name. GetMsgBuff builds the frame from msgBody and that ID each time
 * TransmitterData is read. The reply bytes are stored in ReceivedData, and StatusCode and ErrInfo
 * are derived from them. Clone clears the reply state on the same instance, so the object can be
 * sent again.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO
{
    /// <summary>
    /// message base class;
    /// 帧格式: 0x55, 长度(2), 类型, 版本, 消息ID(2), 消息体, 校验(2).
    /// 长度为帧长减5; 校验覆盖帧头之后、校验码之前的字节 (CRCClass).
    /// 消息ID 由类名在 MessageType.msgClass 中查得.
    /// </summary>
    internal abstract class BaseMessage : MessageFrame, IMessage, IMessageNotification
    {
        public BaseMessage()
        {
            string className = GetMessageType();
            // GetType().ToString() gives the full name, such as ReaderAPI.Protocol.VALLEZO.Foo,
            // and only the part after the last dot (Foo) is looked up. A class missing from the
            // table keeps whatever msgType MessageFrame starts with.
            className = className.Substring(className.LastIndexOf('.') + 1);
            if (MessageType.msgClass.ContainsKey(className))
            {
                msgType = MessageType.msgClass[className];
            }
        }

        /// <summary>
        /// 组帧
        /// </summary>
        public byte[] GetMsgBuff()
        {
            byte[] body = msgBody ?? new byte[0];
            // The length field counts type, version and the two ID bytes plus the body, which is
            // the frame length minus 5 (head, the two length bytes and the two CRC bytes).
            msgLength = (ushort)(body.Length + 4);
            // 9 = head + length(2) + type + version + ID(2) + CRC(2); an empty body gives a 9-byte
            // frame with length field 4.
            byte[] buff = new byte[body.Length + 9];
            buff[0] = head;
            buff[1] = (byte)(msgLength >> 8);
            buff[2] = (byte)(msgLength & 0xFF);
            buff[3] = type;
            buff[4] = version;
            buff[5] = (byte)((msgType >> 8) & 0xFF);
            buff[6] = (byte)(msgType & 0xFF);
            Array.Copy(body, 0, buff, 7, body.Length);
            // The checked bytes run from index 1 up to, but not including, the CRC: buff.Length -
            // 3 bytes. With an empty body, that is the 6 bytes after the head.
            byte[] checkBuff = new byte[buff.Length - 3];
            Array.Copy(buff, 1, checkBuff, 0, checkBuff.Length);
            crc = CRCClass.GetCRC(checkBuff);
            // The CRC is stored high byte first, like the length and the ID.
            buff[buff.Length - 2] = (byte)(crc >> 8);
            buff[buff.Length - 1] = (byte)(crc & 0xFF);
            return buff;
        }

        #region IMessage implement

        protected bool isReturn = true;
        protected int timeout = 2000;
        protected byte[] rxData = null;
        /// <summary>
        /// Starts as Timeout, so a message that never receives a reply reports Timeout without
        /// anyone setting it.
        /// </summary>
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected byte[] txData = null;
        protected string errInfo = "";

        public bool IsReturn
        {
            get { return isReturn; }
            set { isReturn = value; }
        }

        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        public byte[] TransmitterData
        {
            get
            {
                // The frame is rebuilt on every read, so a value assigned through the setter is
                // replaced the next time the property is read.
                txData = GetMsgBuff();
                return txData;
            }
            set
            {
                txData = value;
            }
        }

        protected event EventHandler OnExecuting;

        protected event EventHandler OnExecuted;

        public virtual byte[] FromXml(string xmlStr)
        {
            return null;
        }

        void IMessage.TrigerOnExecuting(object obj)
        {
            if (OnExecuting != null)
            {
                OnExecuting(obj, EventArgs.Empty);
            }
        }

        void IMessage.TrigerOnExecuted(object obj)
        {
            if (OnExecuted != null)
            {
                OnExecuted(obj, EventArgs.Empty);
            }
        }

        #endregion

        #region IMessageNotification implement

        public byte[] ReceivedData
        {
            get { return rxData; }
            set { rxData = value; }
        }

        public uint MessageID
        {
            get { return msgType; }
        }

        /// <summary>
        /// 收到应答即为成功; 需看结果字节的消息自行重写
        /// </summary>
        public virtual MsgStatusCode StatusCode
        {
            get
            {
                // In this base getter, storing any reply turns the status into Success, even after
                // Failed was set through the setter. Messages that must inspect the result byte
                // therefore override this property.
                if (rxData != null)
                {
                    statusCode = MsgStatusCode.Success;
                }
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// 超时取 FFF00 的文字; 失败取 "VALLEZO" + 消息ID + 结果字节 的文字, 表中没有时即为该键
        /// </summary>
        public virtual string ErrInfo
        {
            get
            {
                string errcode = null;
                // The virtual StatusCode is consulted, so a subclass's own success rule decides
                // which text is produced.
                if (StatusCode == MsgStatusCode.Timeout)
                {
                    errcode = "FFF00";
                }
                else if (StatusCode == MsgStatusCode.Failed && rxData != null && rxData.Length > 7)
                {
                    errcode = "VALLEZO" + msgType.ToString("X4") + rxData[7].ToString("X2");
                }
                // On Success no key is set, and errInfo keeps whatever text it last held ("" at
                // first).
                if (errcode != null)
                {
                    errInfo = ErrInfoList.ErrDictionary.ContainsKey(errcode) ? ErrInfoList.ErrDictionary[errcode] : errcode;
                }
                Log.Debug("errInfo:" + errInfo);
                return errInfo;
            }
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        /// <summary>
        /// 重置应答状态并返回本实例
        /// </summary>
        public IMessageNotification Clone()
        {
            // Returns this same instance, not a copy: anyone still holding it sees the reply
            // cleared and the status back at Timeout.
            statusCode = MsgStatusCode.Timeout;
            rxData = null;
            return this;
        }

        #endregion
    }

    /// <summary>
    /// 搜索模块一类的问候消息, 帧格式同 BaseMessage
    /// </summary>
    internal abstract class GreetMessage : BaseMessage
    {
    }
}
