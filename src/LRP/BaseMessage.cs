/*
 * Base class for outgoing LRP commands. The constructor finds the subclass's type code by looking
 * up its class name in MessageType.msgClass. TransmitterData then builds the wire frame from that
 * code, the address and msgBody, and closes it with a CRC. A reply is stored through ReceivedData;
 * StatusCode then classifies it, and ErrInfo turns a failure code or a timeout into text from
 * ErrInfoList. Clone resets the reply state on this same instance so it can be sent again, and the
 * two IMessage trigger methods raise OnExecuting and OnExecuted for subclasses that subscribe.
 */
using ReaderAPI.Core;
using System;

namespace ReaderAPI.Protocol.LRP
{
    abstract class BaseMessage : MessageFrame, IMessage, IMessageNotification
    {
        protected string errInfo;
        protected event EventHandler OnExecuting;
        protected event EventHandler OnExecuted;
        /// <summary>
        /// Both values are only starting defaults, read and written through IsReturn and Timeout;
        /// nothing in this class acts on them.
        /// </summary>
        protected bool isReturn = true;
        protected int timeout = 1000;
        protected byte[] rxData = null;
        /// <summary>
        /// Starts as Timeout, so a message with no stored reply reports a timeout through
        /// StatusCode and ErrInfo.
        /// </summary>
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected byte[] txData = null;

        public BaseMessage()
        {
            // GetType().ToString() gives the namespace-qualified name, so the text after the last
            // dot is the bare class name; ReaderAPI.Protocol.LRP.PowerConfig gives PowerConfig,
            // which maps to 0x76. A class with no entry keeps whatever msgType it already had.
            string msgName = this.GetMessageType();

            msgName = msgName.Substring(msgName.LastIndexOf('.') + 1);

            if (MessageType.msgClass.ContainsKey(msgName))
            {
                msgType = MessageType.msgClass[msgName];
            }

        }
        #region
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

        /// <summary>
        /// Overridable hooks; the base versions return null and an empty string.
        /// </summary>
        public virtual byte[] FromXml(string xmlStr)
        {
            return null;
        }

        /// <summary>
        /// Explicit interface implementations, reachable only through IMessage; they pass obj as
        /// the sender and do nothing when no handler is attached.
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
                // mtype+adr
                uint id = msgType;

                // The type code goes above the low byte and the address fills the low byte: type
                // 0x76 with address 0x01 gives 0x7601.
                id = (id << 8) + address;
                return id;
            }
          
        }

        public byte[] TransmitterData
        {
            get
            {
                // The frame is head, length, address, type, body, CRC. The getter rebuilds it on
                // every read and overwrites txData, replacing anything stored through the setter.
                int length = msgMinLen;
                if (msgBody != null)
                    length += msgBody.Length;

                // msgLength is written through the MessageFrame type, so it is shared state
                // rewritten by every frame built; it holds the frame length minus two, cut to one
                // byte by the cast.
                MessageFrame.msgLength = (byte)(length - 2);

                txData = new byte[length];

                int i = 0;
                txData[i] = MessageFrame.head;
                i++;
                txData[i] = MessageFrame.msgLength;
                i++;
                txData[i] = address;
                i++;
                // Only the low byte of msgType goes into the frame.
                txData[i] = (byte)msgType;
                i++;

                if (msgBody != null)
                {
                    Array.Copy(msgBody, 0, txData, i, msgBody.Length);
                    i += msgBody.Length;
                }

                //crc计算
                byte[] temp = new byte[length - 1];
                // The CRC is computed over the first length - 1 bytes and written right after the
                // body; with a three-byte body the header fills indices 0–3, the body 4–6 and the
                // CRC 7.
                Array.Copy(txData, 0, temp, 0, temp.Length);

                crc = CRCClass.GetCRC(temp);

                txData[i] = crc;
                i++;

                return txData;

            }
            set
            {
                txData = value;
            }

        }

        public virtual MsgStatusCode StatusCode
        {
            get
            {
                // A six-byte reply carries only a status byte at index 4: 0x10 there counts as
                // success, any other code as failure. A longer reply always counts as success. For
                // anything else statusCode stays as it was, Timeout until something sets it.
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
                // Reading StatusCode here re-derives it from rxData first. A failure becomes the
                // key LRP plus the status byte as two hex digits (0x41 gives LRP41), and a timeout
                // uses FFF00. Either key is returned as is when ErrInfoList has no text for it. On
                // Success, errInfo keeps its previous value.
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

        public virtual string ToXml()
        {
            return "";
        }

        #endregion

        #region IMessageNotification
        public IMessageNotification Clone()
        {
            // Returns this same object, not a copy; clearing the reply and resetting to Timeout
            // lets the instance be reused for another exchange.
            statusCode = MsgStatusCode.Timeout;
            rxData = null;
            return this;
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Always null in this base class.
                return null;
            }
        }
        #endregion

    }


}
