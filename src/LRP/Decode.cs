/*
 * Splits received bytes into checked frames and reads IDs and payloads out of them. Parse appends
 * each chunk to buffList, which persists between calls, so a frame split across reads is finished
 * on a later call. Frames that pass the length and checksum tests are returned and removed from
 * the buffer. ParseMessageNotification maps a frame's command byte through MessageType.msgType to
 * a class in this namespace and creates it by reflection. The message classes use the static
 * getRxMessageID and getRxMessageData helpers to read their replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    class Decode : IProcess
    {
        private List<byte> buffList = new List<byte>();

        public IMessage ConnectMessage
        {
            // Connect Message is to get Work Antenna or else
            get { return new WorkAntennaQuery(); }
        }

        public IMessage DisconnectMessage
        {
            get { return new WorkAntennaQuery(); }
        }

        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification notifyMsg = null;

            // getRxMessageID puts byte 3 high and byte 2 low, so shifting by 8 leaves the command
            // byte: frame A0 04 01 12 ... gives 0x1201, then 0x12.
            uint MsgID = getRxMessageID(recvMsg) >> 8;

            if (MessageType.msgType.ContainsKey(MsgID))
            {
                // Passing true makes GetType throw if the mapped name has no type here, instead of
                // returning null.
                Type type = Type.GetType(MethodInfo.GetCurrentMethod().DeclaringType.Namespace + "." + MessageType.msgType[MsgID], true);
                notifyMsg = (IMessageNotification)System.Activator.CreateInstance(type);
                notifyMsg.ReceivedData = recvMsg;
                // 帧中的地址 (索引2) 交给消息, RS485 时据此丢弃其他读写器的帧
                ((MessageFrame)notifyMsg).address = recvMsg[2];
            }

            return notifyMsg;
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
            {
                return;
            }

            int msgLength = 0;
            while (buffList.Count > 0)
            {
                // Dropping bytes before the next header is how parsing resynchronises after noise
                // or a rejected frame.
                while (buffList.Count > 0 && !(buffList[0] == MessageFrame.MsgHeader))
                {
                    buffList.RemoveAt(0);
                }

                if (buffList.Count < MessageFrame.MsgMinLen)
                {
                    return;
                }

                if (buffList[0] == MessageFrame.MsgHeader)
                {

                    if (0 > buffList.Count - MessageFrame.MsgMinLen)
                    {
                        return;
                    }
                    else
                    {
                        // Two header bytes in a row: drop the first and retry with the second as
                        // the start.
                        if (buffList[1] == MessageFrame.MsgHeader)
                        {
                            buffList.RemoveAt(0);
                            continue;
                        }
                        // The length byte counts the bytes after itself, so a whole frame is
                        // msgLength + 2 bytes.
                        msgLength = buffList[1];
                    }

                    // Incomplete frame: keep it buffered for the next call.
                    if (msgLength + 2 > buffList.Count)
                    {
                        return;
                    }
                    else
                    {
                        byte[] check = new byte[msgLength + 2];
                        Array.Copy(buffList.ToArray(), 0, check, 0, check.Length);

                        if (checkData(check))
                        {
                            msgAry.Add(check);
                            buffList.RemoveRange(0, check.Length);
                        }
                        else
                        {
                            // Only the header byte is dropped, so a real frame starting inside the
                            // rejected bytes can still be found.
                            buffList.RemoveAt(0);
                        }
                    }
                }
                else
                {
                    continue;
                }
            }
        }

        private bool checkData(byte[] msg)
        {
            bool valid = false;
            if (msg != null)
            {
                if (msg.Length >= MessageFrame.MsgMinLen)
                {
                    if (msg[0] == MessageFrame.MsgHeader)
                    {
                        if (msg[1] == msg.Length - 2)
                        {
                            if (CRCClass.ValidateCRC(msg))
                            {
                                valid = true;
                            }
                        }
                    }

                }
            }
            return valid;
        }

        uint IProcess.GetMessageID(byte[] rxMsg)
        {
            return getRxMessageID(rxMsg);
        }

        internal static uint getRxMessageID(byte[] msg)
        {
            uint messageID = 0;
            if (msg != null)
            {
                if (msg.Length >= 4)
                {
                    messageID = msg[3];
                }
            }
            messageID = (messageID << 8) + msg[2];
            return messageID;
        }

        /// <summary>
        /// Returns the bytes between the command byte at index 3 and the checksum, n - 5 of them
        /// for an n-byte frame, e.g. bytes 4 to 6 of an 8-byte frame; frames of MsgMinLen bytes or
        /// fewer give null.
        /// </summary>
        internal static byte[] getRxMessageData(byte[] msg)
        {
            if (msg != null)
            {
                if (msg.Length > MessageFrame.MsgMinLen)
                {
                    byte[] tempBuff = new byte[msg.Length - MessageFrame.MsgMinLen];
                    Array.Copy(msg, 4, tempBuff, 0, tempBuff.Length);
                    return tempBuff;
                }
            }
            return null;
        }
    }
}
