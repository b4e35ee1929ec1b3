/*
 * Splits a byte stream from the reader into CRP frames and turns each frame into a message object
 * chosen by its type. Parse keeps unconsumed bytes in buffList between calls, so a frame split
 * across reads is completed by a later call. ParseMessageNotification maps a frame's type through
 * MessageType.msgType to a class name in this namespace and creates that class by reflection.
 */
using ReaderAPI.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReaderAPI.Protocol.CRP
{
    class Decode : IProcess
    {
        /// <summary>
        /// Bytes received but not yet returned as a frame; they persist across Parse calls.
        /// </summary>
        List<byte> buffList = new List<byte>();
        byte[] recvbuff;  //消息集合

        /// <summary>
        /// The connect and disconnect messages are both a new reader-info query.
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

        void IProcess.Parse(byte[] buff, out List<byte[]> msgAry)
        {
            msgAry = new List<byte[]>();
            if (buff == null)
                return;
            for (int i = 0; i < buff.Length; i++)
            {
                buffList.Add(buff[i]);
            }
            if (buffList.Count < MessageFrame.MsgMinLen)
                return;
            int msglen = 0;
            // Each pass resyncs to a header and then does one of three things: emits one
            // CRC-checked frame, drops one header byte after a CRC failure, or returns to wait for
            // more data.
            while (buffList.Count > 0)
            {
                //消息头
                while (buffList.Count > 0 && (buffList[0] != MessageFrame.MsgHeader))
                {
                    buffList.RemoveAt(0);
                }
                if (buffList.Count < MessageFrame.MsgMinLen)
                    return;
                if (buffList[0] == MessageFrame.MsgHeader)
                {
                    // RS485 帧 (控制字带 0x20) 在类型后多一个地址字节, 长度因此在索引 4、5 而不是 3、4
                    int idx = ((buffList[1] & 0x20) > 0) ? 4 : 3;
                    if (0 <= buffList.Count - MessageFrame.MsgMinLen)
                    {
                        msglen = (Convert.ToInt32(buffList[idx]) << 8) +
                                        Convert.ToInt32(buffList[idx + 1]);
                    }
                    else
                    {
                        return;
                    }
                    //检查长度
                    if (msglen + MessageFrame.MsgMinLen + idx - 3 <= buffList.Count)
                    {
                        //检查校验
                        byte[] buf = new byte[msglen + MessageFrame.MsgMinLen + idx - 3];
                        Array.Copy(buffList.ToArray(), 0, buf, 0, buf.Length);
                        if (Checksum.CheckCRC(buf))
                        {
                            msgAry.Add(buf);
                            buffList.RemoveRange(0, buf.Length);
                        }
                        else
                        {
                            // Dropping only the header byte lets the next search find a real
                            // header that may start inside the rejected span.
                            buffList.RemoveAt(0);
                        }
                    }
                    else
                    {
                        //第一帧, 不是完整帧, 暂不处理
                        return;
                    }
                }

            }
        }

        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification imsg = null;
            ushort msgid = GetMessageType(recvMsg);
            if (MessageType.msgType.ContainsKey(msgid))
            {
                
                // The true argument makes GetType throw if the mapped class name does not exist in
                // this namespace; types with no entry return null instead.
                Type type = Type.GetType(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace + "." + MessageType.msgType[msgid], true);

                imsg = (IMessageNotification)Activator.CreateInstance(type, null);
                imsg.ReceivedData = recvMsg;
            }
            return imsg;
        }

        public ushort GetMessageType(byte[] msg)
        {
            ushort type = 0;
            // The type is the 13-bit value from the control byte's low five bits and the type
            // byte, without the RS485 address; input shorter than three bytes gives 0.
            if (msg.Length >= 3)
                type = (ushort)(((msg[1] & 0x1F) << 8) + msg[2]);
            return type;
        }

        public uint GetMessageID(byte[] msg)
        {
            return Common.GetMessageID(msg);
        }
    }


}
