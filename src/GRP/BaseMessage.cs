/*
 * Serves as the common base for request messages of this protocol. The constructor maps the
 * concrete class's short name to a message type code. TransmitterData packs the inherited frame
 * fields into bytes, ending with a checksum. Once a reply is stored in ReceivedData, StatusCode
 * and ErrInfo judge it. The explicit IMessage trigger methods raise OnExecuting and OnExecuted
 * with whatever sender the caller passes. Clone resets the status to Timeout and drops the reply,
 * so the same instance can be sent again.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal abstract class BaseMessage : MessageFrame, IMessage, IMessageNotification
    {
        protected event EventHandler OnExecuting;
        protected event EventHandler OnExecuted;

        protected bool isReturn = true;
        protected int timeout = 2000;
        protected byte[] rxData = null;//response's message is null.
        /// <summary>
        /// Starts at Timeout, so the message reads as timed out until StatusCode sees a reply of at
        /// least 7 bytes; ErrInfo then reports the GRP00 entry.
        /// </summary>
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected string errInfo;
        /// <summary>
        /// Rebuilt from the frame fields on every read of TransmitterData, so a value stored
        /// through the setter is replaced at the next read.
        /// </summary>
        protected byte[] txData = null;

        public BaseMessage()
        {
            // Keeps only the text after the last dot of the full type name, e.g.
            // ReaderAPI.Protocol.GRP.Gate_CtrbRestart becomes Gate_CtrbRestart, which is the key
            // into MessageType.msgClass; a class without an entry keeps msgType at its default.
            string mType = GetMessageType();
            mType = mType.Substring(mType.LastIndexOf('.') + 1);

            if (MessageType.msgClass.ContainsKey(mType))
            {
                this.msgType = MessageType.msgClass[mType];
            }
        }

        #region IMessage Members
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

        public byte[] TransmitterData//{head}{Length}{MType}{MAdd}{MBody}{Crc}
        {
            get
            {
                // Six fixed bytes: head, two length bytes, address, type and checksum; the body
                // adds to this.
                int len = 6;//The length of msgFrame.

                if (msgBody != null) len += msgBody.Length;
                // The length field leaves out the head and itself, counting address, type, body
                // and checksum; e.g. a 4-byte body gives len 10 and a length field of 7, sent high
                // byte first.
                msgLength = (UInt16)(len - 3);

                //bulid the data need to tranmit.
                txData = new byte[len];
                int index = 0;

                txData[index] = head;
                index++;

                txData[index] = (byte)(msgLength >> 8);
                index++;

                txData[index] = (byte)(msgLength & 0xFF);
                index++;

                txData[index] = address;
                index++;

                txData[index] = (byte)msgType;
                index++;

                if (msgBody != null)
                {
                    Array.Copy(msgBody, 0, txData, index, msgBody.Length);
                    index = index + msgBody.Length;
                }

                // The checksum covers every byte before it, head included, so it is computed over
                // a copy of the first len-1 bytes.
                byte[] msg = new byte[len - 1];
                Array.Copy(txData, 0, msg, 0, msg.Length);
                crc = CRCClass.GetCRC(msg);

                txData[index] = crc;
                index++;

                return txData;
            }
            set
            {
                txData = value;
            }
        }//传输的数据

        public virtual byte[] FromXml(string xmlStr)
        {
            return null;
        }

        /// <summary>
        /// Trig message OnExecuting event
        /// </summary>
        void IMessage.TrigerOnExecuting(object obj)
        {
            // The sender is the object passed in, not this message; the Gate_PassingMessages
            // handlers cast it to Reader.
            if (OnExecuting != null)
                OnExecuting(obj, EventArgs.Empty);
        }

        /// <summary>
        /// Trig message OnExecuted event
        /// </summary>
        void IMessage.TrigerOnExecuted(object obj)
        {
            if (OnExecuted != null)
                OnExecuted(obj, EventArgs.Empty);
        }
        #endregion

        #region IMessageNotification Members
        /// <summary>
        /// Receive data from response
        /// </summary>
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

        /// <summary>
        /// Message format type
        /// </summary>
        public uint MessageID
        {
            get
            {
                // A type of 0xA2 reports 0xA1, the same mapping Decode.getRxMessageID applies to
                // incoming frames, so outgoing and incoming IDs agree.
                uint MID = msgType;

                if (msgType == 0xA2)
                {
                    MID = 0xA1;
                }

                return MID;
            }
        }

        ///<summary>
        ///Message process status
        ///</summary>
        public virtual MsgStatusCode StatusCode
        {
            get
            {
                // Byte 4 is the type and byte 5 the first body byte. The checks only ever set
                // Success, and Failed is chosen only from Timeout, so once Success is reached the
                // getter keeps it until Clone or the setter resets it.
                if (rxData != null && rxData.Length >= 7)
                {
                    if (rxData[5] == 0x00) statusCode = MsgStatusCode.Success;

                    // A type 0xA1 reply longer than 10 bytes counts as successful whatever byte 5
                    // holds.
                    if ((rxData[4] == 0xA1) && rxData.Length > 10) statusCode = MsgStatusCode.Success;

                    if ((rxData[4] == 0x5A || rxData[4] == 0x5B || rxData[4] == 0x60 || rxData[4] == 0x67) && rxData.Length > 6) statusCode = MsgStatusCode.Success;

                    // When no rule matched, the reply becomes Failed and errInfo takes the table
                    // text for GRP plus byte 5 in two hex digits, e.g. 0x1F gives GRP1F.
                    if (statusCode == MsgStatusCode.Timeout)
                    {
                        statusCode = MsgStatusCode.Failed;
                        if (ErrInfoList.ErrDictionary.ContainsKey("GRP" + rxData[5].ToString("X2"))) errInfo = ErrInfoList.ErrDictionary["GRP" + rxData[5].ToString("X2")];
                    }
                }

                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }//状态码

        ///<summary>
        ///Message process error information description
        ///</summary>
        public virtual string ErrInfo
        {
            get
            {
                // Reads StatusCode first, which may itself update statusCode and errInfo from the
                // reply.
                Log.Debug(StatusCode.ToString());
                if (StatusCode == MsgStatusCode.Failed && rxData != null)
                {
                    // Unlike the StatusCode getter, this falls back to the raw key, e.g. GRP1F,
                    // when the table has no entry.
                    string errCode = "GRP" + rxData[5].ToString("X2");

                    if (ErrInfoList.ErrDictionary.ContainsKey(errCode))
                        errInfo = ErrInfoList.ErrDictionary[errCode];
                    else
                        errInfo = errCode;
                }
                else if (StatusCode == MsgStatusCode.Timeout)
                {
                    // With no judged reply the lookup uses the fixed key GRP00.
                    string errCode = "GRP" + "00";

                    if (ErrInfoList.ErrDictionary.ContainsKey(errCode))
                        errInfo = ErrInfoList.ErrDictionary[errCode];
                    else
                        errInfo = errCode;
                }

                Log.Debug("errInfo:" + errInfo);
                // On Success errInfo is returned unchanged, which is null unless something set it
                // earlier.
                return errInfo;
            }
        }

        /// <summary>
        /// Get message full name(Nameapaces + class name).
        /// </summary>
        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        public virtual string ToXml()
        {
            return "";
        }

        public IMessageNotification Clone()
        {
            // Returns this same instance, not a copy, after clearing the reply and status, so
            // every holder of the reference sees the reset.
            this.statusCode = MsgStatusCode.Timeout;
            this.rxData = null;

            return this;
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Always null here; the Gate_ classes hide it with their own new property, which
                // is reached only through a reference of the derived type.
                return null;
            }
        }

        #endregion
    }
}
