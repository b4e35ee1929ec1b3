/*
 * Base classes for DORMEZO frames: BaseMessage for commands sent to the reader, and
 * BaseMessageNotification for frames that only arrive. Each constructor trims its runtime type
 * name to the part after the last dot and looks that up in MessageType.msgClass. It takes the
 * RequestID or the ResponseID as the frame type. Assigning ReceivedData splits a received frame
 * into msgLength, msgType, msgBody and crc, and from then on StatusCode reports Success. ErrInfo
 * turns a failed or timed-out status into text through ErrInfoList, and Clone resets status and
 * received data on the same instance so it can wait for a new reply.
 */
using ReaderAPI.Core;
using System;
using System.Threading;

namespace ReaderAPI.Protocol.DORMEZO
{
    /// <summary>
    /// 向读写器发送指令帧
    /// </summary>
    abstract class BaseMessage : MessageFrame, IMessage, IMessageNotification
    {
        /// <summary>
        /// Holds the text last produced by ErrInfo; it starts as null and keeps its previous value
        /// when the status is neither Failed with data nor Timeout.
        /// </summary>
        protected string errInfo;//错误信息
        /// <summary>
        /// 消息执行开始和执行结束事件
        /// </summary>
        protected event EventHandler OnExecuting;
        protected event EventHandler OnExecuted;
        protected bool isReturn = true;//true=同步返回;false=异步返回
        protected int timeout = 100;//默认超时时间
        protected byte[] rxData = null;//接收的数据
        /// <summary>
        /// Starting at Timeout means a message that never gets a reply reports Timeout; the
        /// StatusCode getter replaces it with Success once rxData is set.
        /// </summary>
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;//指令的返回状态
        protected byte[] txData = null;

        public BaseMessage()
        {
            // GetType returns the runtime type even inside this base constructor, so a full name
            // such as "ReaderAPI.Protocol.DORMEZO.MsgFirmwareVersionQuery" is trimmed by the next
            // line to "MsgFirmwareVersionQuery"; with no dot, LastIndexOf gives -1 and the whole
            // name is kept.
            string typeName = GetMessageType();
            typeName = typeName.Substring(typeName.LastIndexOf('.') + 1);
            // An unregistered name leaves msgType unchanged rather than throwing.
            if (MessageType.msgClass.ContainsKey(typeName))
            {
                msgType = MessageType.msgClass[typeName].RequestID;
            }
        }

        /// <summary>
        /// 在 location 处写选择头 (存储区, 指针(2), 长度(2)) 及其后的过滤数据, 返回其后的位置;
        /// 无过滤时选择头为 5 个 0
        /// </summary>
        protected int CopyFilter(TagFilterParameter filter, int location)
        {
            // With no filter nothing is written: the five-byte zero header relies on those msgBody
            // bytes already being 0, and the returned position still moves past them.
            if (filter == null)
                return location + 5;
            msgBody[location] = (byte)filter.MB;
            // Ptr and Length go out big-endian in two bytes each, high byte first; a Ptr of 0x0120
            // becomes 0x01, 0x20, and bits above 16 are dropped.
            msgBody[location + 1] = (byte)((filter.Ptr >> 8) & 0xFF);
            msgBody[location + 2] = (byte)(filter.Ptr & 0xFF);
            msgBody[location + 3] = (byte)((filter.Length >> 8) & 0xFF);
            msgBody[location + 4] = (byte)(filter.Length & 0xFF);
            location += 5;
            // The position advances by the actual FilterData byte count, not by the Length written
            // in the header; msgBody must have room for header plus data or Array.Copy throws.
            if (filter.FilterData != null)
            {
                Array.Copy(filter.FilterData, 0, msgBody, location, filter.FilterData.Length);
                location += filter.FilterData.Length;
            }
            return location;
        }

        #region IMessage 成员

        /// <summary>
        /// true：发送指令后同步等待服务，然后返回数据
        /// false：发送指令后直接返回布数据
        /// </summary>
        public bool IsReturn
        {
            get
            {
                return isReturn;
            }
            set
            {
                isReturn = value;
            }
        }

        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }

        public byte[] TransmitterData
        {
            get
            {
                // txData is rebuilt from GetMsgBuff on every read, so a value stored through the
                // setter lasts only until the next read.
                txData = GetMsgBuff();
                return txData;
            }
            set
            {
                txData = value;
            }
        }

        /// <summary>
        /// XMl转换成MessageFrame
        /// </summary>
        /// <param name="xmlStr"></param>
        /// <returns>底层数据</returns>
        public virtual byte[] FromXml(string xmlStr)
        {
            // Returns null unless a derived message overrides it.
            return null;
        }

        /// <summary>
        /// The events are raised only through these explicit IMessage calls, with the caller's obj
        /// as sender and EventArgs.Empty; with no handler attached nothing happens.
        /// </summary>
        void IMessage.TrigerOnExecuting(object obj)
        {
            if (OnExecuting != null)
                OnExecuting(obj, EventArgs.Empty);
        }

        void IMessage.TrigerOnExecuted(object obj)
        {
            if (OnExecuted != null)
                OnExecuted(obj, EventArgs.Empty);
        }

        #endregion

        #region IMessageNotification 成员

        public byte[] ReceivedData
        {
            get
            {
                return rxData;
            }
            set
            {
                // Frame layout read here: bytes 0-1 sync, bytes 2-3 big-endian total length, byte
                // 4 type, then the body, one checksum byte and a two-byte terminator, so the body
                // is msgLength - 8 bytes. A 10-byte frame gives a body at bytes 5-6 and the
                // checksum at byte 7. A length field under 8 makes the array size negative and
                // throws.
                rxData = value;
                msgLength = (ushort)((rxData[2] << 8) + rxData[3]);
                msgType = rxData[4];
                msgBody = new byte[msgLength - 8];
                Array.Copy(rxData, 5, msgBody, 0, msgBody.Length);
                // The checksum position comes from the array length, while the body size comes
                // from the length field; the two agree for frames that pass
                // Common.ValidateMessage.
                crc = rxData[rxData.Length - 3];
            }
        }

        public uint MessageID
        {
            // Returns the RequestID set in the constructor until ReceivedData is assigned; after
            // that it is the raw type byte of the received frame.
            get { return msgType; }
        }

        public virtual MsgStatusCode StatusCode
        {
            get
            {
                // Any non-null rxData forces Success, so a status stored through the setter lasts
                // only while no data has been received; ErrInfo reads this virtual getter, so an
                // override decides which error branch applies.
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

        public virtual String ErrInfo
        {
            get
            {
                if (StatusCode == MsgStatusCode.Failed && rxData!=null)
                {
                    // On failure the reader's error code is expected as the first body byte and is
                    // looked up as "DORMEZO" plus two hex digits, falling back to the raw key.
                    string index = "DORMEZO" + rxData[5].ToString("X2");
                    if (ErrInfoList.ErrDictionary.ContainsKey(index))
                        errInfo = ErrInfoList.ErrDictionary[index];
                    else
                        errInfo = index;
                }
                else if (StatusCode == MsgStatusCode.Timeout)
                {
                    // A timeout uses the fixed key "FFF00"; as in the failure branch, a missing
                    // entry returns the key itself.
                    string index = "FFF00";
                    if (ErrInfoList.ErrDictionary.ContainsKey(index))
                        errInfo = ErrInfoList.ErrDictionary[index];
                    else
                        errInfo = index;
                }

                // Every read logs the text, including the previous value when no branch above
                // applied.
                Log.Debug("errInfo:" + errInfo);

                return errInfo;
            }
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        public virtual String ToXml()
        {
            // Empty string unless a derived message overrides it.
            return "";
        }

        public IMessageNotification Clone()
        {
            // Resets in place and returns this same object, not a copy, so the caller and the
            // returned reference share msgBody, events and settings.
            statusCode = MsgStatusCode.Timeout;
            rxData = null;

            return this;
        }

        #endregion
        #region IMessageNotification 成员


        public ReceivedInfo ReceivedMessage
        {
            // Always null here and not virtual, so a derived class cannot override it.
            get { return null; }
        }

        #endregion
    }

    /// <summary>
    /// Receive-only counterpart of BaseMessage: same ReceivedData parsing, StatusCode and ErrInfo
    /// rules and in-place Clone, but its constructor takes ResponseID and it has no transmit data,
    /// timeout or event-raising members.
    /// </summary>
    abstract class BaseMessageNotification:MessageFrame,IMessageNotification
    {
         /// <summary>
         /// MessageID returns this field rather than msgType; no member of this class assigns it,
         /// so it stays 0 unless a derived class sets it.
         /// </summary>
         protected uint msgID;
        /// <summary>
        /// 消息执行开始和执行结束事件
        /// </summary>
         protected event EventHandler OnExecuting;
         protected event EventHandler OnExecuted;

         protected byte[] rxData = null;//接收的数据
         protected MsgStatusCode statusCode = MsgStatusCode.Timeout;//指令的返回状态
         /// <summary>
         /// Starts as an empty string, unlike BaseMessage, so ErrInfo returns "" rather than null
         /// when neither branch applies.
         /// </summary>
         protected string errInfo = "";
        public BaseMessageNotification()
        {
            string typeName = GetMessageType();
            typeName = typeName.Substring(typeName.LastIndexOf('.')+1);
            if(MessageType.msgClass.ContainsKey(typeName))
            {
                // ResponseID rather than RequestID is taken from the same msgClass entry.
                msgType=MessageType.msgClass[typeName].ResponseID;
            }
            
        }

        public byte[] ReceivedData
        {
            get { return rxData; }
            set
            {
                // Same layout as BaseMessage.ReceivedData: the body is msgLength - 8 bytes
                // starting at byte 5.
                rxData = value;
                msgLength = (UInt16)((rxData[2] << 8) + rxData[3]);
                msgType = rxData[4];
                msgBody = new byte[msgLength - 8];
                Array.Copy(rxData, 5, msgBody, 0, msgBody.Length);
                crc = rxData[rxData.Length - 3];

            }
        }

        public uint MessageID
        {
            get { return msgID; }
        }

        public virtual MsgStatusCode StatusCode
        {
            get
            {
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

        public virtual string ErrInfo
        {
            get 
            {
                if (StatusCode == MsgStatusCode.Failed && rxData != null)
                {
                    string index = "DORMEZO" + rxData[5].ToString("X2");
                    if (ErrInfoList.ErrDictionary.ContainsKey(index))
                        errInfo = ErrInfoList.ErrDictionary[index];
                    else
                        errInfo = index;
                }
                else if (StatusCode == MsgStatusCode.Timeout)
                {
                    string index = "FFF00";
                    if (ErrInfoList.ErrDictionary.ContainsKey(index))
                        errInfo = ErrInfoList.ErrDictionary[index];
                    else
                        errInfo = index;
                }

                Log.Debug("errInfo:" + errInfo);

                return errInfo;
            }
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        public IMessageNotification Clone()
        {
            // Resets in place and returns the same instance, as BaseMessage.Clone does.
            statusCode = MsgStatusCode.Timeout;
            rxData = null;

            return this;
        }

        public ReceivedInfo ReceivedMessage
        {
            get { return null; }
        }
    }
}
