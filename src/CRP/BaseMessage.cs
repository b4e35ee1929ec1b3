using System;
using System.Collections.Generic;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    /// <summary>
    /// message base class;
    /// Procedure to add new message:
    /// 1. create new sub class;
    /// 2. add new sub class's Type to MessageType.cs Dictionary<string, uint> msgClass;
    /// 3. add new message this sub class's properities;
    /// 4. add new message Frame Constructor method
    /// </summary>
    internal abstract class BaseMessage:MessageFrame, IMessage,IMessageNotification
    {
        /// <summary>
        /// The message type is looked up by the class name without its namespace, e.g.
        /// MsgPowerConfig gives 0x0201. A name missing from MessageType.msgClass leaves msgType
        /// unchanged.
        /// </summary>
        public BaseMessage()
        {
            string className = GetMessageType();
            className = className.Substring(className.LastIndexOf('.') + 1);
            if (MessageType.msgClass.ContainsKey(className))
            {
                msgType = MessageType.msgClass[className];
            }
        }

        #region IMessage implement

        protected bool isReturn = true;
        protected int timeout = 2000; //two second;
        protected byte[] rxData = null;
        /// <summary>
        /// Starts as Timeout. The StatusCode getter turns it to Success once a decoded reply is
        /// stored.
        /// </summary>
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected byte[] txData = null;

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
                // Rebuilt from GetMsgBuff on every read, so a value set through the setter is
                // replaced on the next get.
                txData = GetMsgBuff();
                return txData;
            }
            set
            {
                txData = value;
            }
        }

        protected event EventHandler OnExecuting;

        public virtual byte[] FromXml(string xmlStr)
        {
            return null;
        }

        protected event EventHandler OnExecuted;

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
            get
            {
                return rxData;
            }
            set
            {
                // Only a reply that is decoded into msgBody is stored; one that fails validation,
                // carries another message ID or is too short leaves rxData null (no reply), since
                // msgBody then still holds the request.
                if (Common.Validate(value))
                {
                    IsRS485 = Common.IsRS485(value);
                    if ((Common.GetMessageID(value) >> (IsRS485 ? 8 : 0)) == msgType)   // RS485 的消息ID带地址, 只比较类型
                    {
                        if (IsRS485)
                            address = value[3];
                        //Decode for header
                        int positionIndex = 5 + (IsRS485 ? 1 : 0);
                        ushort length = (ushort)((value[positionIndex - 2] << 8) + value[positionIndex - 1]);
                        // The frame must hold header, body and 2 CRC bytes. For length 3 without
                        // RS-485 that is at least 10 bytes. Shorter frames leave the body
                        // undecoded.
                        if (positionIndex + length + 2 > value.Length)
                        {
                            return;
                        }
                        bodyLength = length;
                        rxData = value;

                        msgBody = new byte[bodyLength];

                        Array.Copy(value, positionIndex, msgBody, 0, bodyLength);

                        // The CRC is read from the last two bytes of the whole array, not from the
                        // bytes directly after the body.
                        crc = (ushort)((value[value.Length - 2] << 8) + value[value.Length - 1]);
                    }
                }
            }
        }

        public uint MessageID
        {
            get
            {

                uint id = msgType;
                if (IsRS485)
                    id = (((uint)msgType) << 8) + address;
                return id;
            }
        }

        public virtual MsgStatusCode StatusCode
        {
            get 
            {
                // A stored (decoded) reply reports Success, and this overrides a value set earlier.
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

        protected string errInfo;

        public virtual string ErrInfo
        {
            get
            {
                if (StatusCode == MsgStatusCode.Timeout)
                {
                    string errcode = "FFF00";
                    if (ErrInfoList.ErrDictionary.ContainsKey(errcode))
                        errInfo = ErrInfoList.ErrDictionary[errcode];
                    else
                        errInfo = errcode;
                }
                Log.Debug("errInfo:" + errInfo);
                return errInfo;
            }
        }


        protected internal void getErrInfo(string errCode)
        {
            // The key is "CRP" plus four hex digits of msgType plus the code, e.g. 0x0201 with
            // "01" gives "CRP020101". An unknown key is used as the text itself.
            string errcode = "CRP" + msgType.ToString("X4") + errCode;
            if (ErrInfoList.ErrDictionary.ContainsKey(errcode))
                errInfo = ErrInfoList.ErrDictionary[errcode];
            else
                errInfo = errcode;
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }


        public virtual string ToXml()
        {
            return "";
        }

        /// <summary>
        /// Returns this same instance after resetting its reply state, not a copy. All holders see
        /// the reset.
        /// </summary>
        public IMessageNotification Clone()
        {
            statusCode = MsgStatusCode.Timeout;
            rxData = null;
            return this;

        }

        public ReceivedInfo ReceivedMessage
        {
            get { return null; }
        }
        #endregion
    }
}
