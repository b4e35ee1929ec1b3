/*
 * Forms the base for messages decoded from the reader's frames. It suits
 * Decode.ParseMessageNotification, which builds such types through their parameterless constructor
 * and then fills ReceivedData and the address. The constructor maps the short class name to
 * msgType the same way BaseMessage does. StatusCode and ErrInfo judge the stored reply, and Clone
 * resets that state on the same instance.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    internal abstract class BaseMessageNotification : MessageFrame, IMessageNotification
    {
        protected event EventHandler OnExecuting;
        protected event EventHandler OnExecuted;

        /// <summary>
        /// Returned by MessageID as stored; the code here never gives it a value, so it stays 0
        /// unless a subclass sets it.
        /// </summary>
        protected uint msgID;
        protected byte[] rxData = null;
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        /// <summary>
        /// Starts empty rather than null, so ErrInfo after a successful reply returns an empty
        /// string.
        /// </summary>
        protected string errInfo = "";

        public BaseMessageNotification()
        {
            string mType = GetMessageType();
            mType = mType.Substring(mType.LastIndexOf('.') + 1);

            if (MessageType.msgClass.ContainsKey(mType))
            {
                this.msgType = MessageType.msgClass[mType];
            }
        }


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
                return msgID;
            }
        }

        ///<summary>
        ///Message process status
        ///</summary>
        public virtual MsgStatusCode StatusCode
        {
            get
            {
                if (rxData != null && rxData.Length >= 7)
                {
                    // Same rules as BaseMessage.StatusCode, except that the long general reply is
                    // type 0xA2 rather than 0xA1 and types 0x6A and 0xA3 also count as success.
                    if (rxData[5] == 0x00) statusCode = MsgStatusCode.Success;

                    if ((rxData[4] == 0xA2) && rxData.Length > 10) statusCode = MsgStatusCode.Success;//general response

                    if ((rxData[4] == 0x5A || rxData[4] == 0x5B || rxData[4] == 0x60 || rxData[4] == 0x67 || rxData[4] == 0x6A || rxData[4] == 0xA3) && rxData.Length > 6) statusCode = MsgStatusCode.Success;

                    // Only a status still at Timeout falls to Failed, so a Success found earlier
                    // is kept until Clone or the setter resets it.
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
                // The getter sets Failed only for rxData of at least 7 bytes; a Failed assigned
                // through the setter may come with no reply, and then has no code to look up.
                if (StatusCode == MsgStatusCode.Failed && rxData != null)
                {
                    // E.g. byte 5 = 0x03 gives key GRP03; without a table entry the key itself is
                    // returned.
                    string errCode = "GRP" + rxData[5].ToString("X2");

                    if (ErrInfoList.ErrDictionary.ContainsKey(errCode))
                        errInfo = ErrInfoList.ErrDictionary[errCode];
                    else
                        errInfo = errCode;

                }
                else if (StatusCode == MsgStatusCode.Timeout)
                {
                    // Timeout means no reply of at least 7 bytes has been judged, so the fixed key
                    // GRP00 is used.
                    string errCode = "GRP" + "00";

                    if (ErrInfoList.ErrDictionary.ContainsKey(errCode))
                        errInfo = ErrInfoList.ErrDictionary[errCode];
                    else
                        errInfo = errCode;
                }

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

        public IMessageNotification Clone()
        {
            // Resets this instance and returns it, so it shares all state with the caller's
            // original.
            this.statusCode = MsgStatusCode.Timeout;
            this.rxData = null;

            return this;
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Always null; a subclass can hide it with its own parsed view.
                return null;
            }
        }

        #endregion
    }
}
