/*
 * Builds, checks and splits the frames of a binary reader protocol in which each frame is 0x5A,
 * two more bytes, a 13-bit message type whose high byte can carry an RS485 flag 0x20 followed by
 * an address byte, a 16-bit big-endian body length, the body and a CRC-16 (polynomial 0x1021,
 * initial 0) over everything but the header. Outgoing messages derive from BaseMessage and put
 * their parameters in msgBody, and MessageFrame.GetMsgBuff wraps that body into a frame. Incoming
 * bytes go through Decode.Parse, which keeps unconsumed bytes between calls and returns just the
 * frames whose CRC matches; ParseMessageNotification can then map a frame's type to a class by
 * name and hand it the frame. ReceivedData checks a frame with Common.Validate and, when its type
 * matches, replaces msgBody with the reply body, which each message's nested ReceivedInfo reads
 * field by field. Every message class gets its type at construction by looking up its class name
 * in MessageType.msgClass.
 */
using System;
using System.Text;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol
{
    namespace GXP
    {
        /// <summary>
        /// 消息基类
        /// 报文为：收发方向为发出的
        /// </summary>
        internal abstract class BaseMessage : MessageFrame, IMessage, IMessageNotification
        {
            /// <summary>
            /// Raised by the explicit IMessage.TrigerOnExecuting and TrigerOnExecuted
            /// implementations below, with the object they are given as sender and empty event
            /// arguments; with no handler attached nothing happens.
            /// </summary>
            protected event EventHandler OnExecuting;
            protected event EventHandler OnExecuted;
            /// <summary>
            /// 处理者，该消息是否需要接收响应报文
            /// </summary>
            protected bool isReturn = true;

            /// <summary>
            /// 响应超时
            /// </summary>
            protected int timeout = 1000;
            /// <summary>
            /// Raw reply frame as last set through ReceivedData; the StatusCode getter treats any
            /// non-null value as a received reply, and Clone sets it back to null.
            /// </summary>
            protected byte[] rxData = null;

            /// <summary>
            /// 接收状态
            /// </summary>
            protected MsgStatusCode statusCode = MsgStatusCode.Timeout;

            /// <summary>
            /// 发送的原始数据
            /// </summary>
            protected byte[] txData = null;

            /// <summary>
            /// 错误信息
            /// </summary>
            protected string errInfo;

            /// <summary>
            /// 根据类名确定消息类型
            /// </summary>
            public BaseMessage()
            {
                // The full type name, such as ReaderAPI.Protocol.GXP.MsgKeepAlive, is cut after
                // its last dot to MsgKeepAlive and looked up in MessageType.msgClass; a class with
                // no entry keeps msgType at its default 0, which then goes into every frame it
                // builds and into the type check in ReceivedData.
                string className = this.GetMessageType();
                className = className.Substring(className.LastIndexOf('.') + 1);
                if (MessageType.msgClass.ContainsKey(className))
                {
                    msgType = MessageType.msgClass[className];
                }
            }

            /// <summary>
            /// 处理者，该消息是否需要接收响应报文
            /// 作为请求消息
            /// 默认处理者需要响应报文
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

            /// <summary>
            /// 响应超时
            /// </summary>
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
            /// Each read rebuilds the frame from the current msgBody, msgType, IsRS485 and address
            /// through GetMsgBuff and caches it in txData, so a value assigned through the setter
            /// is replaced by the next read.
            /// </summary>
            public byte[] TransmitterData
            {
                get
                {
                    txData = GetMsgBuff();
                    return txData;
                }
                set
                {
                    txData = value;
                }
            }

            /// <summary>
            /// No XML support at this level: FromXml returns null and ToXml an empty string unless
            /// a derived class overrides them.
            /// </summary>
            public virtual byte[] FromXml(string xmlStr)
            {
                return null;
            }

            /// <summary>
            /// Explicit interface implementations, so they are reachable only through an IMessage
            /// reference; each raises its event when a handler is attached.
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
                    // The raw bytes are stored before any check, so rxData and with it StatusCode
                    // reflect them even when the frame fails Validate or carries another type;
                    // only the parsed fields below depend on the checks.
                    rxData = value;
                    if (Common.Validate(value))
                    {
                        IsRS485 = Common.IsRS485(value);
                        // On RS485 the identifier carries the address in its low byte.
                        if ((Common.GetMessageID(value) >> (IsRS485 ? 8 : 0)) == msgType)
                        {
                            if (IsRS485)
                                address = value[5];
                            // Without RS485 the layout is header, two bytes, type high, type low,
                            // length high, length low, so the body starts at index 7; the address
                            // at index 5 pushes it to 8. The length comes from the two bytes right
                            // before bodyStart: bytes 5 and 6 holding 00 04 give a 4-byte body at
                            // indices 7 to 10.
                            int bodyStart = 7 + (IsRS485 ? 1 : 0);
                            bodyLength = (ushort)((value[bodyStart - 2] << 8) + value[bodyStart - 1]);
                            msgBody = new byte[bodyLength];
                            // msgBody, which held the request parameters, is replaced here by the
                            // reply body, so the derived ReceivedMessage properties read the reply
                            // from now on, and a later TransmitterData read would frame the reply
                            // body.
                            Array.Copy(value, bodyStart, msgBody, 0, bodyLength);
                            // The last two bytes, big-endian, are kept as crc; Validate has
                            // already compared them with the computed CRC.
                            crc = (ushort)((value[value.Length - 2] << 8) + value[value.Length - 1]);
                        }
                    }
                }
            }

            /// <summary>
            /// 返回消息ID
            /// </summary>
            public uint MessageID
            {
                get { 
                    // Built in the same form as Common.GetMessageID gives for a received frame:
                    // the plain type without RS485, otherwise the type shifted left one byte plus
                    // the address, so type 0x0112 at address 0x03 gives 0x011203.
                    uint id = msgType;
                    if (IsRS485)
                        id = (msgType << 8) + (uint)address;
                    return id;
                }
            }

            /// <summary>
            /// 接收状态
            /// </summary>
            public virtual MsgStatusCode StatusCode
            {
                get
                {
                    // The field is overwritten with Success once any reply bytes are present, so a
                    // value set through the setter is lost on the next read while rxData is
                    // non-null.
                    if (rxData != null)
                    {
                        // 接收到响应报文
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
            /// 当前消息错误信息
            /// </summary>
            public virtual string ErrInfo
            {
                get
                {
                    // A timed-out message reports the text stored under the key FFF00 in
                    // ErrInfoList.ErrDictionary, or the key itself when there is no entry; any
                    // other status returns whatever errInfo was last set, null if nothing set it.
                    if (StatusCode == MsgStatusCode.Timeout)
                    {
                        string s = "FFF00";// 消息超时
                        if (ErrInfoList.ErrDictionary.ContainsKey(s))
                            errInfo = ErrInfoList.ErrDictionary[s];
                        else
                            errInfo = s;
                    }
                    // Every read also writes the text to the debug log.
                    Log.Debug("errInfo:" + errInfo);
                    return errInfo;
                }
            }

            protected internal void getErrInfo(string errCode)
            {
                // The key joins CRP, the message type as four uppercase hex digits and the code
                // given, so type 0x0112 with code 01 looks up CRP011201; an unknown key is stored
                // as the error text itself.
                string s = "CRP" + msgType.ToString("X4") + errCode;
                if (ErrInfoList.ErrDictionary.ContainsKey(s))
                    errInfo = ErrInfoList.ErrDictionary[s];
                else
                    errInfo = s;
            }

            /// <summary>
            /// 返回类型
            /// </summary>
            /// <returns></returns>
            public string GetMessageType()
            {
                // GetType().ToString() yields the namespace-qualified name; the constructor keeps
                // only the part after the last dot.
                return this.GetType().ToString();
            }

            public virtual string ToXml()
            {
                return "";
            }

            /// <summary>
            /// Resets the reply state so the message can be sent again and returns this same
            /// instance, not a copy; msgBody is left as is, so after a reply it still holds the
            /// reply body.
            /// </summary>
            public IMessageNotification Clone()
            {
                statusCode = MsgStatusCode.Timeout;
                rxData = null;

                return this;
            }

            /// <summary>
            /// Always null here; each derived message declares its own ReceivedMessage with a
            /// nested type, which hides this one, so a reference typed as the derived class reaches
            /// the parsed reply while a BaseMessage reference gets null.
            /// </summary>
            public ReaderAPI.Core.ReceivedInfo ReceivedMessage
            {
                get { return null; }
            }
        }

        /// <summary>
        /// 消息基类
        /// 报文为：收发方向为收到的
        /// </summary>
        internal abstract class BaseMessageNotification : MessageFrame, IMessageNotification
        {
            protected event EventHandler OnExecuting;
            protected event EventHandler OnExecuted;
            /// <summary>
            /// Returned as MessageID; unlike BaseMessage, this class does not derive the identifier
            /// from msgType and address.
            /// </summary>
            protected uint msgID;
            protected byte[] rxData = null;

            /// <summary>
            /// 接收状态
            /// </summary>
            protected MsgStatusCode statusCode = MsgStatusCode.Timeout;

            protected string errInfo = "";

            /// <summary>
            /// 根据类名确定消息类型
            /// </summary>
            public BaseMessageNotification()
            {
                // Same class-name lookup as in BaseMessage: the text after the last dot selects
                // msgType from MessageType.msgClass, and msgType stays 0 when the name is missing.
                string className = this.GetMessageType();
                className = className.Substring(className.LastIndexOf('.') + 1);
                if (MessageType.msgClass.ContainsKey(className))
                {
                    msgType = MessageType.msgClass[className];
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
                    // Parses a frame just as BaseMessage.ReceivedData does: stores the bytes,
                    // then, only if Validate passes and the type matches, reads address, body
                    // length, body and CRC into the MessageFrame fields.
                    rxData = value;
                    if (Common.Validate(value))
                    {
                        IsRS485 = Common.IsRS485(value);
                        if ((Common.GetMessageID(value) >> (IsRS485 ? 8 : 0)) == msgType)
                        {
                            if (IsRS485)
                                address = value[5];
                            int bodyStart = 7 + (IsRS485 ? 1 : 0);
                            bodyLength = (ushort)((value[bodyStart - 2] << 8) + value[bodyStart - 1]);
                            msgBody = new byte[bodyLength];
                            Array.Copy(value, bodyStart, msgBody, 0, bodyLength);
                            crc = (ushort)((value[value.Length - 2] << 8) + value[value.Length - 1]);
                        }
                    }
                }
            }

            public uint MessageID
            {
                get { return msgID; }
            }

            /// <summary>
            /// 接收状态
            /// </summary>
            public virtual MsgStatusCode StatusCode
            {
                get
                {
                    // As in BaseMessage, any stored reply bytes turn the status into Success and
                    // overwrite the field.
                    if (rxData != null)
                    {
                        // 接收到响应报文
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
                get {
                    // Returns the stored text, empty unless a derived class sets errInfo; there is
                    // no timeout lookup here as in BaseMessage.
                    return this.errInfo;
                }
            }

            /// <summary>
            /// 返回类型
            /// </summary>
            /// <returns></returns>
            public string GetMessageType()
            {
                return this.GetType().ToString();
            }

            /// <summary>
            /// Not virtual here, unlike BaseMessage.ToXml, and returns an empty string.
            /// </summary>
            public string ToXml()
            {
                return "";
            }

            public IMessageNotification Clone()
            {
                // Resets status and reply bytes on this same instance and returns it, as
                // BaseMessage.Clone does.
                statusCode = MsgStatusCode.Timeout;
                rxData = null;

                return this;
            }

            public ReaderAPI.Core.ReceivedInfo ReceivedMessage
            {
                get { return null; }
            }
        }

        /// <summary>
        /// Checksum循环冗余校验
        /// </summary>
        internal class Checksum
        {
            /// <summary>
            /// CRC效验
            /// @param msgBuff
            /// @return
            /// </summary>
            public static bool CheckCRC(byte[] msgBuff)
            {
                // Needs more than the two CRC bytes, so null or a buffer of two bytes or fewer
                // fails. The CRC covers every byte between the header and the last two, and the
                // first byte is skipped only when it is 0x5A, so a buffer without header is
                // checked over all bytes but the CRC.
                if (msgBuff != null && msgBuff.Length > 2)
                {
                    int len = msgBuff.Length - 2;
                    int index = 0;
                    if (msgBuff[0] == MessageFrame.MsgHeader)
                    {
                        index++;
                        len--;
                    }
                    byte[] buff = new byte[len];
                    Array.Copy(msgBuff, index, buff, 0, len);
                    
                    byte[] crcBuff = new byte[2];
                    Array.Copy(msgBuff, msgBuff.Length - 2, crcBuff, 0, 2);

                    // PC计算CRC码
                    byte[] pcCrcBuff = new byte[2];
                    // The computed CRC is split high byte first, the same order GetMsgBuff writes
                    // it, before comparing with the received pair.
                    short pcCrc = CRC_XModem(buff);
                    pcCrcBuff[0] = (byte)((pcCrc >> 8) & 0xFF);
                    pcCrcBuff[1] = (byte)((pcCrc & 0xFF));

                    // PC计算出的CRC效验码与接收的CRC校验码比较，如果相等，则通过
                    if (EqualsByteArray(pcCrcBuff, crcBuff))
                    {
                        return true;
                    }

                }
                return false;
            }

            // 效验码是否相等，相等返回true
            public static bool EqualsByteArray(byte[] source, byte[] target)
            {
                // Compares the arrays through their hyphenated hex text from
                // BitConverter.ToString, so both length and every byte in order must match; a null
                // argument throws ArgumentNullException.
                if (BitConverter.ToString(source).Equals(BitConverter.ToString(target)))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Bitwise CRC-16 with polynomial 0x1021 and initial value 0, feeding each byte most
            /// significant bit first: for each bit the top CRC bit is XORed with the data bit, the
            /// CRC shifts left and the polynomial is applied when that XOR is 1. An empty array
            /// returns 0.
            /// </summary>
            public static short CRC_XModem(byte[] bytes)
            {
                short crc = 0x00;          // initial value 
                short polynomial = 0x1021;   // poly value 
                for (int index = 0; index < bytes.Length; index++)
                {
                    byte b = bytes[index];
                    for (int i = 0; i < 8; i++)
                    {
                        bool bit = ((b >> (7 - i) & 1) == 1);
                        // crc is a short, so the right shift sign-extends; masking with 1 keeps
                        // only bit 15, which makes that harmless.
                        bool c15 = ((crc >> 15 & 1) == 1);
                        crc <<= 1;
                        if (c15 ^ bit)
                        {
                            crc ^= polynomial;
                        }
                    }
                }
                // The mask and cast leave the 16-bit value unchanged; callers split it into high
                // and low bytes.
                crc = (short)(crc & 0xffff);
                return crc;
            }

        }

        internal class Common
        {
            // 64CD 0135
            internal static uint GetMessageID(byte[] recvMsg)
            {
                // Gives uint.MaxValue for a frame shorter than 5 bytes; otherwise the low 5 bits
                // of byte 3 and all of byte 4 form a 13-bit type with the RS485 flag 0x20 masked
                // off, so bytes 21 12 give 0x0112.
                uint msgType = uint.MaxValue;
                if (recvMsg.Length >= 5)
                    msgType = ((uint)(recvMsg[3] & 0x1F) << 8) + recvMsg[4];
                // For RS485 frames, the address at byte 5 is appended as a low byte, giving a
                // 21-bit identifier.
                if (IsRS485(recvMsg))
                    msgType = (msgType << 8) + recvMsg[5];
                return msgType;
            }

            internal static bool IsRS485(byte[] recvMsg)
            {
                // A buffer too short to hold byte 3 counts as not RS485; otherwise bit 0x20 of
                // byte 3, the high type byte, is the flag GetMsgBuff sets.
                if (recvMsg.Length < 4)
                    return false;
                return (recvMsg[3] & 0x20) > 0;
            }

            internal static bool Validate(byte[] msgbuff)
            {
                // Checks a whole frame: the 0x5A header at index 0, a length field whose value
                // fits the frame size, and the CRC through Checksum.CheckCRC; any failure returns
                // false.
                int offset = 0;
                if (msgbuff.Length >= 1)
                {
                    if (msgbuff[offset] != MessageFrame.MsgHeader)
                        return false;
                    offset++;
                }
                if (msgbuff.Length >= 5)
                {
                    // offset goes from 1 to 3, the high type byte; the +2 then passes both type
                    // bytes and the extra 1 the address when bit 0x20 is set, so the length field
                    // is read at 5, or at 6 for RS485.
                    offset += 2;
                    if ((msgbuff[offset] & 0x20) > 0)
                        offset += 1;
                    offset += 2;
                }

                int contLen = 0;
                if (msgbuff.Length >= (offset + 2))
                {
                    // The frame must be exactly offset, the 2 length bytes, the body and the 2 CRC
                    // bytes long: a 4-byte body without address needs 5 + 4 + 4 = 13 bytes, and
                    // any other size is rejected.
                    contLen = (msgbuff[offset] << 8) + (msgbuff[offset + 1]);
                    if (contLen + offset + 4 != msgbuff.Length)
                        return false;
                }
                // When the buffer is too short to hold a length field the size check is skipped
                // and CheckCRC alone decides.
                if (!Checksum.CheckCRC(msgbuff))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// 将字节流解码为消息
        /// 只用于接收到的响应数据和读写器通知数据的解码
        /// </summary>
        internal class Decode : IProcess
        {
            /// <summary>
            /// Holds bytes received but not yet consumed across Parse calls, so a frame split over
            /// several reads is completed later; every scan starts at index 0 of this list.
            /// </summary>
            private List<byte> buffList = new List<byte>();
            private byte[] recvbuff;

            /// <summary>
            /// The connect and the disconnect message are each a new MsgReaderInfoQuery, a request
            /// with an empty body.
            /// </summary>
            public IMessage ConnectMessage
            {
                get
                {
                    return new MsgReaderInfoQuery();
                }
            }
            public IMessage DisconnectMessage
            {
                get
                {
                    return new MsgReaderInfoQuery();
                }
            }

            /// <summary>
            /// Appends the new bytes, then repeatedly drops bytes until a 0x5A header is at the
            /// front, reads the body length to size the frame, and moves each complete frame whose
            /// CRC matches into msgAry; msgAry is a new list on every call, empty when buff is null
            /// or no frame is complete.
            /// </summary>
            void IProcess.Parse(byte[] buff, out List<byte[]> msgAry)
            {
                msgAry = new List<byte[]>();
                if (buff == null)
                    return;
                for (int i = 0; i < buff.Length; i++)
                {
                    buffList.Add(buff[i]);
                }
                // MsgMinLen is 9, the size of a frame with an empty body and no address, so fewer
                // buffered bytes cannot hold a frame.
                if (buffList.Count < MessageFrame.MsgMinLen)
                    return;
                int len = 0;
                while (buffList.Count > 0)
                {
                    // Bytes before a header are discarded for good, as they cannot start a frame.
                    while (buffList.Count > 0 && buffList[0] != MessageFrame.MsgHeader)
                    {
                        buffList.RemoveAt(0);
                    }
                    if (buffList.Count < MessageFrame.MsgMinLen)// 检测长度是否小于最短的帧长
                        break;

                    if (buffList[0] == MessageFrame.MsgHeader)
                    {
                        // The body length is read from bytes 5 and 6, or from 6 and 7 when the
                        // RS485 flag (0x20 in byte 3) says an address byte follows the type.
                        int offset = 5 + ((buffList[3] & 0x20) > 0 ? 1 : 0);
                        if (buffList.Count >= MessageFrame.MsgMinLen)
                        {
                            // len is the body length plus one when an address byte is present: a
                            // non-RS485 frame with 00 03 at bytes 5 and 6 gives len 3 and a
                            // 12-byte frame, while an RS485 frame with 00 03 at bytes 6 and 7
                            // gives len 4 and a 13-byte frame.
                            len = (Convert.ToInt32(buffList[offset]) << 8) + Convert.ToInt32(buffList[offset + 1]) + offset - 5;
                        }
                        else
                            break;
                        // A frame is the body length plus 9 bytes of overhead (len above already
                        // counts an address byte). When the frame is not fully buffered yet,
                        // parsing stops and the bytes are kept for the next call.
                        if (len + MessageFrame.MsgMinLen <= buffList.Count)
                        {
                            byte[] buffer = new byte[len + MessageFrame.MsgMinLen];
                            Array.Copy(buffList.ToArray(), 0, buffer, 0, buffer.Length);

                            // On a CRC mismatch only the leading 0x5A is dropped, so the scan
                            // resumes at the next header byte inside the rejected bytes instead of
                            // losing a frame that may start there.
                            if (Checksum.CheckCRC(buffer))
                            {
                                msgAry.Add(buffer);
                                // Removing the frame leaves the next frame, or the start of one,
                                // at the front for the next pass.
                                buffList.RemoveRange(0, buffer.Length);
                            }
                            else
                            {
                                buffList.RemoveAt(0);
                            }
                        }
                        else
                            break;
                    }
                }
            }

            /// <summary>
            /// Looks up the 13-bit type, without any RS485 address, in MessageType.msgType to get a
            /// class name, creates that class in the ReaderAPI.Protocol.GXP namespace through its
            /// parameterless constructor and hands it the frame; an unknown type returns null.
            /// </summary>
            public IMessageNotification ParseMessageNotification(byte[] recvMsg)
            {
                IMessageNotification notification = null;
                // GetMessageType returns at most 13 bits, so the cast to ushort keeps the value;
                // the type is also written to the console in decimal.
                uint msgtype = (ushort)GetMessageType(recvMsg);
                Console.WriteLine(msgtype.ToString());
                if (MessageType.msgType.ContainsKey(msgtype))
                {
                    // throwOnError is true, so a name in the table without a matching class throws
                    // TypeLoadException here rather than giving null.
                    Type notificationClass = Type.GetType("ReaderAPI.Protocol.GXP." + MessageType.msgType[msgtype], true);
                    notification = (IMessageNotification)(Activator.CreateInstance(notificationClass, null));
                    try
                    {
                        // Any exception while parsing the frame is swallowed, and the notification
                        // is still returned with whatever fields were set before it.
                        notification.ReceivedData = recvMsg;
                    }
                    catch (Exception) { }
                }
                return notification;
            }

            /// <summary>
            /// Unlike Common.GetMessageID, gives 0 rather than uint.MaxValue for a frame under 5
            /// bytes and never appends the RS485 address: bytes 21 12 at indices 3 and 4 give
            /// 0x0112.
            /// </summary>
            public uint GetMessageType(byte[] msg)
            {
                uint msgType = 0;
                if (msg.Length >= 5)
                    msgType = (ushort)(((msg[3] & 0x1F) << 8) + msg[4]);
                return msgType;
            }

            public uint GetMessageID(byte[] msg)
            {
                return Common.GetMessageID(msg);
            }
        }

        /// <summary>
        /// Holds the parts of one frame and builds its bytes; both message base classes derive from
        /// it, reading replies into these fields and writing requests from them.
        /// </summary>
        internal abstract class MessageFrame
        {
            /// 帧头0x5A
            protected static byte msgHeader = 0x5A;
            /// 最小消息帧长度
            protected static byte msgMinLen = 9;
            /// <summary>
            /// 消息及类型
            /// </summary>
            protected uint msgType;
            /// <summary>
            /// Request parameters before sending, replaced by the body of a matching reply in
            /// ReceivedData; GetMsgBuff turns a null body into an empty array.
            /// </summary>
            protected byte[] msgBody;
            /// <summary>
            /// CRC of the last matching reply, taken big-endian from its final two bytes.
            /// </summary>
            protected ushort crc;
            /// <summary>
            /// true-485 false-232
            /// </summary>
            public bool IsRS485 = false;
            /// <summary>
            /// Body length read from a reply's length field; GetMsgBuff uses msgBody.Length
            /// instead.
            /// </summary>
            protected ushort bodyLength;
            /// <summary>
            /// Written after the type bytes when IsRS485 is set, and read from byte 5 of an RS485
            /// reply.
            /// </summary>
            protected internal byte address;
            /// <summary>
            /// 错误码
            /// </summary>
            public static Dictionary<byte, string> ERROR_DICTIONARY = new Dictionary<byte, string>()
            {
                {0x00,"错误的类型号"},{0x01,"CRC校验错误"},{0x02,"错误的MID"},
                {0x03,"协议控制字其他错误"},
                {0x04,"当前状态无法执行该指令"},
                {0x05,"指令队列已满"},
                {0x06,"消息参数不完整"},
                {0x07,"帧长度超过限制"},
                {0x08,"其他错误"}
            };

            public static byte MsgHeader
            {
                get
                {
                    return msgHeader;
                }
            }

            /// <summary>
            /// 9 bytes: header, the two bytes after it, two type bytes, two length bytes and two
            /// CRC bytes; an RS485 frame adds one address byte.
            /// </summary>
            public static byte MsgMinLen
            {
                get
                {
                    return msgMinLen;
                }
            }

            /// <summary>
            /// Assembles 0x5A, bytes 00 01, the type's high byte with 0x20 added for RS485, its low
            /// byte, the address for RS485, the big-endian body length, the body and the CRC high
            /// byte first.
            /// </summary>
            public byte[] GetMsgBuff()
            {
                if (msgBody == null)
                    msgBody = new byte[] { };
                // An empty body without address gives 9 bytes; a 4-byte body on RS485 gives 1 + 2
                // + 2 + 2 + 4 + 2 + 1 = 14.
                int size = 1 + 2 + 2 + 2 + msgBody.Length + 2;
                if (IsRS485)
                    size += 1;
                byte[] msgBuff = new byte[size];
                int offset = 0;
                msgBuff[offset++] = msgHeader;
                msgBuff[offset++] = 0x00;
                msgBuff[offset++] = 0x01;
                msgBuff[offset++] = (byte)(((msgType & 0xFF00) >> 8) + (IsRS485 ? 0x20 : 0x00)); //0x20-485标识
                msgBuff[offset++] = (byte)(msgType & 0xFF);
                if (IsRS485)
                {
                    msgBuff[offset++] = address;
                }
                msgBuff[offset++] = (byte)((msgBody.Length & 0xFF00) >> 8);
                msgBuff[offset++] = (byte)(msgBody.Length & 0x00FF);
                Array.Copy(msgBody, 0, msgBuff, offset, msgBody.Length);
                offset += msgBody.Length;
                //CRC不包含头部字节
                byte[] crcBuff = new byte[size - 3];
                Array.Copy(msgBuff, 1, crcBuff, 0, crcBuff.Length);
                short frameCrc = Checksum.CRC_XModem(crcBuff);

                msgBuff[offset++] = (byte)((frameCrc >> 8) & 0xFF);
                msgBuff[offset++] = (byte)(frameCrc & 0xFF);

                return msgBuff;
            }
        }

        /// <summary>
        /// Request without parameters; its reply holds a version, a length-prefixed name and a
        /// power-on time, read by the nested ReceivedInfo.
        /// </summary>
        internal class MsgReaderInfoQuery : BaseMessage
        {
            /// <summary>
            /// Builds a new ReceivedInfo over msgBody on every read. msgBody is null until a frame
            /// is built or a reply arrives, giving null; after GetMsgBuff it is an empty array,
            /// giving a ReceivedInfo whose properties return their defaults.
            /// </summary>
            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }
                public string Version
                {
                    get
                    {
                        string version = "";
                        if (buff.Length >= 4)
                        {
                            // Bytes 0 and 1 become hex without padding, then each of the four hex
                            // digits of bytes 2 and 3 is followed by a dot and the final dot is
                            // trimmed: 00 01 02 03 gives 1 plus 0.2.0.3., so 10.2.0.3. Fewer than
                            // 4 bytes give an empty string.
                            version = ((buff[0] << 8) + buff[1]).ToString("X");
                            string subVersion = ((buff[2] << 8) + buff[3]).ToString("X4");
                            for (int i = 0; i < subVersion.Length; i++)
                            {
                                version += subVersion.Substring(i, 1) + ".";
                            }
                            version = version.Trim(new char[] { '.' });
                        }
                        return version;
                    }
                }
                public string Name
                {
                    get
                    {
                        string name = "";
                        if (buff.Length >= 6)
                        {
                            // Bytes 4 and 5 give the name length; the name, read as ASCII from
                            // index 6, is returned only when the buffer holds all of it, otherwise
                            // an empty string.
                            int len = (buff[4] << 8) + buff[5];
                            if (buff.Length >= (len + 6))
                            {
                                byte[] nameBytes = new byte[len];
                                Array.Copy(buff, 6, nameBytes, 0, len);
                                name = Encoding.ASCII.GetString(nameBytes);
                            }
                        }
                        return name;
                    }
                }
                /// <summary>
                /// 读写器本次开机运行时间
                /// </summary>
                public int PoweredOnTime
                {
                    get
                    {
                        int value = 0;
                        if (buff.Length >= 6)
                        {
                            int len = (buff[4] << 8) + buff[5];
                            if (buff.Length >= len + 10)
                            {
                                // The time is the big-endian 32-bit value right after the name, at
                                // 6 plus the name length; with a 5-byte name it spans indices 11
                                // to 14, and a shorter buffer gives 0.
                                int i = len + 6;
                                value = (buff[i] << 24) + (buff[i + 1] << 16) + (buff[i + 2] << 8) + buff[i + 3];
                            }
                        }
                        return value;
                    }
                }
            }
        }

        internal class MsgKeepAlive : BaseMessage
        {
            public MsgKeepAlive()
            {
            }
            /// <summary>
            /// The body is the serial number as 4 big-endian bytes, so 258 becomes 00 00 01 02; the
            /// parameterless constructor leaves the body null, which GetMsgBuff frames as empty.
            /// </summary>
            public MsgKeepAlive(int msgSerialNumber)
            {
                msgBody = new byte[4];
                msgBody[0] = (byte)(msgSerialNumber >> 24);
                msgBody[1] = (byte)(msgSerialNumber >> 16 & 0xFF);
                msgBody[2] = (byte)(msgSerialNumber >> 8 & 0xFF);
                msgBody[3] = (byte)(msgSerialNumber & 0xFF);
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public int MsgSerialNumber
                {
                    get
                    {
                        int value = 0;
                        if (buff.Length >= 4)
                        {
                            // Reads the 4 big-endian bytes back, the inverse of the constructor;
                            // fewer than 4 bytes give 0.
                            value = (buff[0] << 24) + (buff[1] << 16) + (buff[2] << 8) + buff[3];
                        }
                        return value;
                    }
                }
            }
        }

        /// <summary>
        /// Same body layout and reply parsing as MsgKeepAlive, under the type mapped to this class
        /// name.
        /// </summary>
        internal class MsgRxdKeepAlive : BaseMessage
        {
            public MsgRxdKeepAlive()
            {
            }
            public MsgRxdKeepAlive(int msgSerialNumber)
            {
                msgBody = new byte[4];
                msgBody[0] = (byte)(msgSerialNumber >> 24);
                msgBody[1] = (byte)(msgSerialNumber >> 16 & 0xFF);
                msgBody[2] = (byte)(msgSerialNumber >> 8 & 0xFF);
                msgBody[3] = (byte)(msgSerialNumber & 0xFF);
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public int MsgSerialNumber
                {
                    get
                    {
                        int value = 0;
                        if (buff.Length >= 4)
                        {
                            value = (buff[0] << 24) + (buff[1] << 16) + (buff[2] << 8) + buff[3];
                        }
                        return value;
                    }
                }
            }
        }

        /// <summary>
        /// Incoming tag report: its bytes arrive through ReceivedData, and ReceivedMessage parses
        /// the body into EPC, antenna and optional subfields.
        /// </summary>
        internal class MsgRxdTagData : BaseMessageNotification
        {
            public MsgRxdTagData()
            {
            }

            /// <summary>
            /// A new ReceivedInfo is built on each read, which reruns the subfield parse; null
            /// until a matching frame has set msgBody.
            /// </summary>
            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }

            }

            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                private byte[] rssi = null;
                private byte tagReadResult = 0x00;
                private byte[] tid = null;
                private byte[] user = null;
                private byte[] reserved = null;

                /// <summary>
                /// Body layout: a 2-byte EPC length L, the EPC at 2 to L+1, two bytes at L+2 and
                /// L+3 that nothing here reads, the antenna at L+4 and tagged subfields from L+5.
                /// The subfield parse runs only when a byte exists at L+5.
                /// </summary>
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                    if (this.buff.Length >= 2)
                    {
                        // For example 00 02 E1 E2 00 00 01 01 50 gives L = 2, antenna 01 at index
                        // 6 and, from index 7, subfield 01 with RSSI byte 0x50.
                        int offset = ((this.buff[0] << 8) + this.buff[1]);
                        if (this.buff.Length > (offset + 5))
                        {
                            process(offset + 5);
                        }
                    }
                }

                /// <summary>
                /// Each subfield starts with a subtype byte; 0x01 and 0x02 carry one byte, 0x03 to
                /// 0x05 a 2-byte big-endian length and that many bytes. A subfield cut short by the
                /// end of the buffer stops the walk and keeps what was parsed before it.
                /// </summary>
                void process(int offset)
                {
                    do
                    {
                        // An unknown subtype has no case, so only its subtype byte is consumed and
                        // the next byte is read as a new subtype; a repeated subtype overwrites
                        // the earlier value.
                        byte subtype = buff[offset];
                        offset++;
                        switch (subtype)
                        {
                            case 0x01:
                                if (offset >= buff.Length)
                                    return;
                                rssi = new byte[] { buff[offset] };
                                offset += 1;
                                break;
                            case 0x02:
                                if (offset >= buff.Length)
                                    return;
                                tagReadResult = buff[offset];
                                offset += 1;
                                break;
                            case 0x03:
                                if (offset + 2 > buff.Length)
                                    return;
                                // For example 03 00 02 AA BB sets TID to AA BB and moves past all
                                // five bytes; a length larger than the bytes left returns without
                                // setting TID.
                                int tidLen = (buff[offset] << 8) + buff[offset + 1];
                                offset += 2;
                                if (tidLen > buff.Length - offset)
                                    return;
                                tid = new byte[tidLen];
                                Array.Copy(buff, offset, tid, 0, tidLen);
                                offset += tidLen;
                                break;
                            case 0x04:
                                if (offset + 2 > buff.Length)
                                    return;
                                int userLen = (buff[offset] << 8) + buff[offset + 1];
                                offset += 2;
                                if (userLen > buff.Length - offset)
                                    return;
                                user = new byte[userLen];
                                Array.Copy(buff, offset, user, 0, userLen);
                                offset += userLen;
                                break;
                            case 0x05:
                                if (offset + 2 > buff.Length)
                                    return;
                                int reservedLen = (buff[offset] << 8) + buff[offset + 1];
                                offset += 2;
                                if (reservedLen > buff.Length - offset)
                                    return;
                                reserved = new byte[reservedLen];
                                Array.Copy(buff, offset, reserved, 0, reservedLen);
                                offset += reservedLen;
                                break;
                        }
                    } while (offset < buff.Length);
                }

                public byte[] EPC
                {
                    get
                    {
                        byte[] value = null;
                        if (buff.Length >= 2)
                        {
                            // The EPC is the L bytes after the 2-byte length, copied into a new
                            // array on each read; a buffer shorter than L+2 gives null.
                            int len = (buff[0] << 8) + buff[1];
                            if (buff.Length >= len + 2)
                            {
                                value = new byte[len];
                                Array.Copy(buff, 2, value, 0, len);
                            }
                        }
                        return value;
                    }
                }
                public byte Antenna
                {
                    get
                    {
                        byte value = 0x00;
                        if (buff.Length >= 2)
                        {
                            // The antenna sits at index L+4, after the EPC and two unread bytes; a
                            // buffer not reaching it gives 0.
                            int len = (buff[0] << 8) + buff[1];
                            if (buff.Length >= len + 5)
                            {
                                value = buff[len + 4];
                            }
                        }
                        return value;
                    }
                }
                public double RSSI
                {
                    get
                    {
                        // The low 3 bits are a mantissa and the high 5 bits are an exponent: value
                        // = 2^e × (1 + p/8), reported as 20·log10(value) − 110. For example, 0x50
                        // gives e = 10, p = 0, so 20·log10(1024) − 110 ≈ −49.8. A report without the
                        // RSSI subfield gives 0, as a new RxdTagData holds.
                        if (rssi == null)
                            return 0;
                        // The division by Math.Pow(2, 3) is done in double, so the fraction is
                        // kept: 0x53 gives e = 10, p = 3, 1024 × 1.375 = 1408 and about −47.0.
                        int p = rssi[0] & 0x07;
                        int e = rssi[0] >> 3;
                        return 20 * Math.Log10(Math.Pow(2, e) * (1 + p / Math.Pow(2, 3))) - 110;
                    }
                }

                /// <summary>
                /// TID, UserData, TagReadResult and Reserved are null or 0 when their subfield is
                /// absent; since ReceivedMessage builds a new ReceivedInfo on each read, a value
                /// set through these setters is not seen through a later ReceivedMessage.
                /// </summary>
                public byte[] TID
                {
                    get
                    {
                        return tid;
                    }
                    set
                    {
                        tid = value;
                    }
                }
                public byte[] UserData
                {
                    get
                    {
                        return user;
                    }
                    set
                    {
                        user = value;
                    }
                }
                public byte TagReadResult
                {
                    get
                    {
                        return tagReadResult;
                    }
                    set
                    {
                        tagReadResult = value;
                    }
                }
                public byte[] Reserved
                {
                    get
                    {
                        return reserved;
                    }
                    set
                    {
                        reserved = value;
                    }
                }
            }
        }

        internal class MsgAntennaConfig : BaseMessage
        {
            /// <summary>
            /// The body is the single antenna byte given; the reply's first byte decides the
            /// status.
            /// </summary>
            public MsgAntennaConfig(byte antenna)
            {
                msgBody = new byte[] { antenna };
            }

            public override MsgStatusCode StatusCode
            {
                get
                {
                    // No reply gives Timeout without touching the field; with a reply, a first
                    // body byte of 0 gives Success and any other value Failed, and the result is
                    // also stored.
                    if (rxData == null)
                        return MsgStatusCode.Timeout;
                    else
                    {
                        if (ReceivedMessage.ConfigResult == 0x00)
                            statusCode = MsgStatusCode.Success;
                        else
                            statusCode = MsgStatusCode.Failed;
                        return statusCode;
                    }
                }
                set
                {
                    statusCode = value;
                }
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                /// <summary>
                /// First byte of the buffer, 0 when it is empty, which StatusCode then counts as
                /// Success.
                /// </summary>
                public byte ConfigResult
                {
                    get
                    {
                        byte value = 0x00;
                        if (buff.Length >= 1)
                        {
                            value = buff[0];
                        }
                        return value;
                    }
                }
            }
        }

        internal class MsgTagReportParamConfig : BaseMessage
        {
            /// <summary>
            /// The body uses tagged fields: 0x01 followed by the 16-bit time high byte first, then
            /// 0x02 followed by the rssi byte; time 300 and rssi 0x50 give 01 01 2C 02 50.
            /// </summary>
            public MsgTagReportParamConfig(ushort time, byte rssi)
            {
                msgBody = new byte[5];
                msgBody[0] = 0x01;
                msgBody[1] = (byte)((time >> 8) & 0xFF);
                msgBody[2] = (byte)(time & 0xFF);
                msgBody[3] = 0x02;
                msgBody[4] = rssi;
            }

            /// <summary>
            /// Same mapping as MsgAntennaConfig: Timeout with no reply, otherwise Success only for
            /// a first reply byte of 0.
            /// </summary>
            public override MsgStatusCode StatusCode
            {
                get
                {
                    if (rxData == null)
                        return MsgStatusCode.Timeout;
                    else
                    {
                        if (ReceivedMessage.ConfigResult == 0x00)
                            statusCode = MsgStatusCode.Success;
                        else
                            statusCode = MsgStatusCode.Failed;
                        return statusCode;
                    }
                }
                set
                {
                    statusCode = value;
                }
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public byte ConfigResult
                {
                    get
                    {
                        byte value = 0x00;
                        if (buff.Length >= 1)
                        {
                            value = buff[0];
                        }
                        return value;
                    }
                }
            }
        }

        /// <summary>
        /// Request without parameters; the reply is read untagged, as a 16-bit repeat time at bytes
        /// 0 and 1 and an rssi byte at 2.
        /// </summary>
        internal class MsgTagReportParamQuery : BaseMessage
        {
            public MsgTagReportParamQuery()
            {
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public ushort repeatTime
                {
                    get
                    {
                        // Both values need at least 3 bytes, so a 2-byte reply gives 0 for the
                        // time as well; 01 2C 50 gives 300 and 0x50.
                        ushort value = 0x00;
                        if (buff.Length >= 3)
                        {
                            value = (ushort)(buff[0] << 8 | buff[1]);
                        }
                        return value;
                    }
                }

                public byte rssi
                {
                    get
                    {
                        byte value = 0x00;
                        if (buff.Length >= 3)
                        {
                            value = buff[2];
                        }
                        return value;
                    }
                }
            }
        }

        internal class MsgTagInventory : BaseMessage
        {
            /// <summary>
            /// Default body: antenna bytes 00 00 00 01 and flag 01, the layout the ScanTagParameter
            /// constructor writes for Antenna 1 with IsLoop set and no optional fields.
            /// </summary>
            public MsgTagInventory()
            {
                msgBody = new byte[5];
                msgBody[0] = 0x00;
                msgBody[1] = 0x00;
                msgBody[2] = 0x00;
                msgBody[3] = 0x01;
                msgBody[4] = 0x01;
            }

            public MsgTagInventory(ScanTagParameter param)
            {
                // The size is found first: 5 fixed bytes, plus tag, 2-byte length and data for a
                // select filter, 3 for the TID field and 4 for the user field; a 4-byte filter
                // with TID gives 5 + 7 + 3 = 15.
                int len = 5;
                if (param.SelectTagParameter != null)
                {
                    len += 1 + 2 + param.SelectTagParameter.Length;
                }
                if (param.TidParameter != null)
                    len += 3;
                if (param.UserDataParameter != null)
                    len += 4;
                msgBody = new byte[len];
                // Antenna is written as four bytes, most significant first, then the loop flag as
                // 1 or 0.
                msgBody[0] = (byte)(param.Antenna >> 24);
                msgBody[1] = (byte)(param.Antenna >> 16);
                msgBody[2] = (byte)(param.Antenna >> 8);
                msgBody[3] = (byte)(param.Antenna);
                msgBody[4] = (byte)(param.IsLoop ? 0x01 : 0x00);
                int offset = 5;

                if (param.SelectTagParameter != null)
                {
                    msgBody[offset] = 0x01;
                    offset++;
                    msgBody[offset] = (byte)((param.SelectTagParameter.Length >> 8) & 0xFF);
                    offset++;
                    msgBody[offset] = (byte)((param.SelectTagParameter.Length) & 0xFF);
                    offset++;
                    Array.Copy(param.SelectTagParameter, 0, msgBody, offset, param.SelectTagParameter.Length);
                    offset += param.SelectTagParameter.Length;
                }

                if (param.TidParameter != null)
                {
                    msgBody[offset] = 0x02;
                    offset++;
                    // Exactly 2 TID bytes are copied, so TidParameter must hold at least 2; a
                    // shorter array makes Array.Copy throw ArgumentException.
                    Array.Copy(param.TidParameter, 0, msgBody, offset, 2);
                    offset += 2;
                }

                if (param.UserDataParameter != null)
                {
                    msgBody[offset] = 0x03;
                    offset++;
                    // Likewise exactly 3 user-data bytes, so UserDataParameter needs at least 3.
                    Array.Copy(param.UserDataParameter, 0, msgBody, offset, 3);
                    offset += 3;
                }
            }

            public MsgTagInventory(ScanTagParameter param, ushort exAnts)
            {
                int len = 5;
                if (param.SelectTagParameter != null)
                {
                    len += 1 + 2 + param.SelectTagParameter.Length;
                }
                if (param.TidParameter != null)
                    len += 3;
                if (param.UserDataParameter != null)
                    len += 4;
                msgBody = new byte[len];
                // Same layout as the constructor above, except that only the low byte of Antenna
                // is written, at index 3, and bytes 0 to 2 stay 0.
                msgBody[3] = (byte)(param.Antenna);
                msgBody[4] = (byte)(param.IsLoop ? 0x01 : 0x00);
                int offset = 5;

                if (param.SelectTagParameter != null)
                {
                    msgBody[offset] = 0x01;
                    offset++;
                    msgBody[offset] = (byte)((param.SelectTagParameter.Length >> 8) & 0xFF);
                    offset++;
                    msgBody[offset] = (byte)((param.SelectTagParameter.Length) & 0xFF);
                    offset++;
                    Array.Copy(param.SelectTagParameter, 0, msgBody, offset, param.SelectTagParameter.Length);
                    offset += param.SelectTagParameter.Length;
                }

                if (param.TidParameter != null)
                {
                    msgBody[offset] = 0x02;
                    offset++;
                    Array.Copy(param.TidParameter, 0, msgBody, offset, 2);
                    offset += 2;
                }

                if (param.UserDataParameter != null)
                {
                    msgBody[offset] = 0x03;
                    offset++;
                    Array.Copy(param.UserDataParameter, 0, msgBody, offset, 3);
                    offset += 3;
                }
            }

            /// <summary>
            /// With a reply, a first body byte of 0 gives Success and any other value Failed;
            /// without one the stored status is returned, Timeout unless set otherwise.
            /// </summary>
            public override MsgStatusCode StatusCode
            {
                get
                {
                    if (rxData != null)
                    {
                        if (ReceivedMessage.ConfigResult == 0x00)
                            statusCode = MsgStatusCode.Success;
                        else
                            statusCode = MsgStatusCode.Failed;
                    }
                    return statusCode;
                }
                set
                {
                    statusCode = value;
                }
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public byte ConfigResult
                {
                    get
                    {
                        // buff[0] is read with no length check, so an empty buff throws
                        // IndexOutOfRangeException where the other ConfigResult properties return
                        // 0.
                        return buff[0];
                    }
                }
            }
        }

        internal class MsgPowerConfig : BaseMessage
        {
            /// <summary>
            /// One key byte and one value byte per entry, in the order the dictionary enumerates
            /// its keys: entries 1 → 30 and 2 → 25 give 01 1E 02 19; an empty dictionary gives an
            /// empty body.
            /// </summary>
            public MsgPowerConfig(Dictionary<byte, byte> powerList)
            {
                msgBody = new byte[(powerList.Count) * 2];
                int i = 0;
                foreach (byte index in powerList.Keys)
                {
                    msgBody[i++] = index;
                    msgBody[i++] = powerList[index];
                }
            }

            /// <summary>
            /// Same mapping as MsgAntennaConfig: Timeout with no reply, otherwise Success only for
            /// a first reply byte of 0.
            /// </summary>
            public override MsgStatusCode StatusCode
            {
                get
                {
                    if (rxData == null)
                        return MsgStatusCode.Timeout;
                    else
                    {
                        if (ReceivedMessage.ConfigResult == 0x00)
                            statusCode = MsgStatusCode.Success;
                        else
                            statusCode = MsgStatusCode.Failed;
                        return statusCode;
                    }
                }
                set
                {
                    statusCode = value;
                }
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }

            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public byte ConfigResult
                {
                    get
                    {
                        byte value = 0x00;
                        if (buff.Length >= 1)
                        {
                            value = buff[0];
                        }
                        return value;
                    }
                }
            }
        }

        internal class MsgPowerQuery : BaseMessage
        {
            public MsgPowerQuery()
            {
            }

            public ReceivedInfo ReceivedMessage
            {
                get
                {
                    if (msgBody == null)
                        return null;
                    else
                        return new ReceivedInfo(msgBody);
                }
            }
            /// <summary>
            /// 处理通知数据
            /// </summary>
            public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
            {
                public ReceivedInfo(byte[] buff)
                    : base(buff)
                {
                }

                public Dictionary<byte, byte> PowerList
                {
                    get
                    {
                        Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
                        // Reads the body back as key and value byte pairs into a new dictionary;
                        // an odd length makes the last buff[i + 1] throw IndexOutOfRangeException,
                        // and a repeated key makes Dictionary.Add throw ArgumentException.
                        for (int i = 0; i < buff.Length; i += 2)
                        {
                            dictionary.Add(buff[i], buff[i + 1]);
                        }
                        return dictionary;
                    }
                }
            }
        }
    }
}
