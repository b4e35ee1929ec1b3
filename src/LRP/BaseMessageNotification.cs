/*
 * Base class for messages received from the reader. It shares BaseMessage's reply handling but has
 * no transmit frame, timeout or reply flag. The constructor resolves msgType from the class name
 * through MessageType.msgClass. Incoming bytes are stored through ReceivedData, StatusCode judges
 * them, and ErrInfo maps a failure byte or a timeout to text from ErrInfoList. MessageID returns
 * the stored msgID field instead of combining type and address, and Clone clears the reply state
 * on the same instance.
 */
using ReaderAPI.Core;
using System;

namespace ReaderAPI.Protocol.LRP
{
    abstract class BaseMessageNotification : MessageFrame, IMessageNotification
    {
        protected event EventHandler OnExecuting;
        protected event EventHandler OnExecuted;
        protected uint msgID;
        protected byte[] rxData = null;
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        /// <summary>
        /// Starts empty, so ErrInfo on a successful message returns an empty string rather than
        /// null.
        /// </summary>
        protected string errInfo = "";

        public BaseMessageNotification()
        {
            string msgName = this.GetMessageType();

            // Keeps the text after the last dot of the full type name; a name not found in
            // msgClass leaves msgType unchanged.
            msgName = msgName.Substring(msgName.LastIndexOf('.') + 1);

            if (MessageType.msgClass.ContainsKey(msgName))
            {
                msgType = MessageType.msgClass[msgName];
            }

        }

        public byte[] ReceivedData
        {
            get
            {
                return rxData;
            }
            set
            {
                rxData = value;
            }
        }

        public uint MessageID
        {
            get
            {
                // Returned as stored; unlike BaseMessage, nothing here derives it from msgType and
                // address.
                return msgID;
            }
           
        }

        public virtual MsgStatusCode StatusCode
        {
            get
            {
                // Same rule as BaseMessage: a six-byte reply succeeds only with 0x10 at index 4 and
                // fails with any other code, and any longer reply succeeds.
                if (rxData != null && rxData.Length == 6)
                {
                    if (rxData[4] == 0X10)
                        statusCode = MsgStatusCode.Success;
                    else
                        statusCode = MsgStatusCode.Failed;
                }
                else if (rxData != null && rxData.Length > 6)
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
                // StatusCode is re-evaluated from rxData before the checks. A failure key is LRP
                // plus the hex status byte, a timeout uses FFF00, and a key missing from
                // ErrInfoList is returned as is.
                if (StatusCode == MsgStatusCode.Failed)
                {
                    string key = "LRP" + rxData[4].ToString("X2");
                    if (ErrInfoList.ErrDictionary.ContainsKey(key))
                        errInfo = ErrInfoList.ErrDictionary[key];
                    else
                        errInfo = key;
                }
                else if (StatusCode == MsgStatusCode.Timeout)
                {
                    string key = "FFF00";
                    if (ErrInfoList.ErrDictionary.ContainsKey(key))
                        errInfo = ErrInfoList.ErrDictionary[key];
                    else
                        errInfo = key;
                }

                return errInfo;
            }
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        public string ToXml()
        {
            return "";
        }

        /// <summary>
        /// Hands back this instance after resetting it to Timeout with no reply; no copy is made.
        /// </summary>
        public IMessageNotification Clone()
        {
            statusCode = MsgStatusCode.Timeout;
            rxData = null;
            return this;
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                return null;
            }
        }
    }
}
