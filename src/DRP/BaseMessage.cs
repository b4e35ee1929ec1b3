/*
 * Gives every DRP message its type code, frame bytes, reply storage and status. The constructor
 * looks up the runtime class name in MessageType.msgClass to set msgType. TransmitterData builds
 * the outgoing frame through getMsgBuff. The reply is kept in ReceivedData, which StatusCode and
 * the derived classes' parsers read, and Clone resets reply and status on the same instance.
 */
using ReaderAPI.Core;
using System;

namespace ReaderAPI.Protocol.DRP
{
    internal abstract class BaseMessage : MessageFrame, IMessage, IMessageNotification
    {
        protected event EventHandler OnExecuting;
        protected event EventHandler OnExecuted;
        protected string errInfo;
        protected bool isReturn = true;
        protected int timeout = 1000;
        protected byte[] rxData = null;
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected byte[] txData = null;

        public BaseMessage()
        {
            // GetType runs on the derived class, so a ReadTag instance yields
            // "ReaderAPI.Protocol.DRP.ReadTag", which is trimmed to "ReadTag" and mapped to 0x91.
            // A class missing from msgClass keeps type 0.
            String typeStr = this.GetMessageType();
            typeStr = typeStr.Substring(typeStr.LastIndexOf('.') + 1);
            if (MessageType.msgClass.ContainsKey(typeStr))
            {
                this.msgType = Convert.ToInt32(MessageType.msgClass[typeStr]);
            }

        }
        public bool IsReturn
        {
            get { return this.isReturn; }
            set { this.isReturn = value; }
        }

        public int Timeout
        {
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        public byte[] TransmitterData
        {
            get
            {
                // Each read rebuilds the frame from the current body, replacing any value assigned
                // through the setter.
                this.txData = this.getMsgBuff();
                return this.txData;
            }
            set { this.txData = value; }
        }

        public byte[] ReceivedData
        {
            get { return this.rxData; }
            set { this.rxData = value; }
        }

        public uint MessageID
        {
            get
            {
                int messageID = this.msgType;
                if (this.isRS485)
                {
                    // With RS485 the address fills the low byte; type 0x91 at address 5 gives
                    // 0x9105.
                    messageID = (this.msgType << 8) + this.address;
                }
                return (uint)messageID;
            }
        }

        public MsgStatusCode StatusCode
        {
            get
            {
                // Any stored reply counts as success and overwrites the stored status; without
                // one, the status stays as last set, which is Timeout by default.
                if (this.rxData != null)
                {
                    this.statusCode = MsgStatusCode.Success;
                }
                return this.statusCode;
            }
            set { this.statusCode = value; }
        }

        public string ErrInfo
        {
            get
            {
                if (this.StatusCode == MsgStatusCode.Timeout)
                {
                    // The timeout text is looked up under the key "FFF00"; if that key is absent,
                    // the key itself is returned as the message.
                    String statusCodeHexStr = "FFF00";
                    if (ErrInfoList.ErrDictionary.ContainsKey(statusCodeHexStr))
                    {
                        this.errInfo = ErrInfoList.ErrDictionary[statusCodeHexStr];
                    }
                    else
                    {
                        this.errInfo = statusCodeHexStr;
                    }

                }
                Console.WriteLine("errInfo:" + errInfo);
                return this.errInfo;
            }
        }

        public IMessageNotification Clone()
        {
            // Returns this same instance, not a copy, after clearing its reply and resetting its
            // status to Timeout.
            this.statusCode = MsgStatusCode.Timeout;
            this.rxData = null;
            return this;
        }

        public byte[] FromXml(string xmlStr)
        {
            return null;
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        public string ToXml()
        {
            return "";
        }

        public void TrigerOnExecuted(object obj)
        {
            if (this.OnExecuted != null) this.OnExecuted(obj, EventArgs.Empty);
        }

        public void TrigerOnExecuting(object obj)
        {
            if (this.OnExecuting != null) this.OnExecuting(obj, EventArgs.Empty);
        }
    }
}
