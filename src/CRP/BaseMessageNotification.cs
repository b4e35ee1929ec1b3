/*
 * Base for messages that arrive from the reader. The constructor takes the class name without its
 * namespace and looks up its code in MessageType.msgClass to set msgType. The ReceivedData setter
 * keeps the raw frame. It then decodes address, bodyLength, msgBody and crc into inherited fields
 * only when the frame validates and its type equals msgType. StatusCode reports Success while a
 * frame is held, and Clone clears that back to Timeout.
 */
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
    internal abstract class BaseMessageNotification : MessageFrame,IMessageNotification
    {
        public BaseMessageNotification()
        {
            string className = GetMessageType();
            className = className.Substring(className.LastIndexOf('.') + 1);
            if (MessageType.msgClass.ContainsKey(className))
            {
                msgType = MessageType.msgClass[className];
            }
        }

        #region message implement

        protected uint msgID;
        protected byte[] rxData = null;
        protected MsgStatusCode statusCode = MsgStatusCode.Timeout;
        protected string errInfo = "";

        protected event EventHandler OnExecuting;

        protected event EventHandler OnExecuted;

        public byte[] ReceivedData
        {
            get { return rxData; }
            set
            {
                // The frame is stored before any check, so StatusCode reports Success for any
                // non-null value, even one that fails validation or has another type.
                rxData = value;

                if (Common.Validate(value))
                {
                    IsRS485 = Common.IsRS485(value);
                    // Example: an RS485 frame for type 0x1200 at address 0x03 carries ID 0x120003,
                    // and shifting it right by 8 leaves 0x1200.
                    if ((Common.GetMessageID(value) >> (IsRS485 ? 8 : 0)) == msgType)   // RS485 的消息ID带地址, 只比较类型
                    {
                        if (IsRS485)
                            address = value[3];
                        //Decode for header
                        int positionIndex = 5 + (IsRS485 ? 1 : 0);
                        // The body length is the big-endian 16-bit value in the two bytes just
                        // before the body. For example, 0x00 0x0A means 10, with the body at index
                        // 5, or 6 on RS485.
                        ushort length = (ushort)((value[positionIndex - 2] << 8) + value[positionIndex - 1]);
                        // The frame must hold the whole body plus two CRC bytes. If it is shorter,
                        // decoding stops, but rxData has already been kept.
                        if (positionIndex + length + 2 > value.Length)
                        {
                            return;
                        }
                        bodyLength = length;

                        msgBody = new byte[bodyLength];

                        Array.Copy(value, positionIndex, msgBody, 0, bodyLength);

                        // The CRC is read from the last two bytes of the frame, big-endian.
                        crc = (ushort)((value[value.Length - 2] << 8) + value[value.Length - 1]);
                    }
                }
            }
        }

        public uint MessageID
        {
            // msgID is never assigned in this class, so this reads 0 unless a subclass sets it.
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
            { statusCode = value; }
        }

        public virtual string ErrInfo
        {
            get
            {
                return errInfo;
            }
        }

        public string GetMessageType()
        {
            return this.GetType().ToString();
        }

        /// <summary>
        /// Returns this same instance, not a copy. Only status and rxData are reset, and the
        /// decoded body fields keep their values.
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
        #endregion
    }
}
