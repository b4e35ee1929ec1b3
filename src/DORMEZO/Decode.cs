/*
 * Turns the reader's byte stream into DORMEZO frames and notification objects. Parse prepends
 * bytes left over from the previous call, scans for A5 5A sync pairs, reads each big-endian length
 * and passes complete spans through Common.ValidateMessage. Accepted frames go into msgAry, a
 * trailing partial frame is kept in recvbuff for the next call, and skipped bytes are logged.
 * ParseMessageNotification maps a frame's type through MessageType.msgType to a class in the
 * DORMEZO namespace, creates it by reflection and feeds it the frame. Because recvbuff carries
 * state between calls, one instance must receive one stream's chunks in arrival order.
 */
using ReaderAPI.Core;
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DORMEZO
{
    /// <summary>
    /// Rusty RFID Protocol (DORMEZO)数据类型解析
    /// </summary>
    internal class Decode : IProcess
    {
        /// <summary>
        /// Bytes from earlier calls still waiting to complete a frame; null when nothing is
        /// pending.
        /// </summary>
        private byte[] recvbuff;

        /// <summary>
        /// 获取由接收字节数组解析出来的消息
        /// </summary>
        public IMessage ConnectMessage
        {
            get
            {
                // Connect and Disconnect both hand back a fresh MsgFirmwareVersionQuery on every
                // access.
                return new MsgFirmwareVersionQuery();
            }
        }
        public IMessage DisconnectMessage
        {
            get
            {
                return new MsgFirmwareVersionQuery();
            }
        }

        void IProcess.Parse(byte[] buff, out List<byte[]> msgAry)
        {
            msgAry = new List<byte[]>();
            if (buff == null)
                return;
            byte[] m_buff = null;
            byte[] newBuff;
            // Leftover bytes come first and the new chunk after them, keeping stream order.
            if (recvbuff == null)
            {
                recvbuff = buff;
            }
            else
            {
                newBuff = new byte[buff.Length + recvbuff.Length];
                Array.Copy(recvbuff, 0, newBuff, 0, recvbuff.Length);
                Array.Copy(buff, 0, newBuff, recvbuff.Length, buff.Length);
                recvbuff = newBuff;
            }

            // Under 8 bytes nothing is scanned and everything stays in recvbuff; a 3-byte chunk
            // followed by a 6-byte chunk is scanned as 9 bytes on the second call.
            if (recvbuff.Length < 8)
                return;

            // recvbuff is emptied here, so only the branches below that save a tail keep bytes for
            // the next call; all other bytes are emitted in frames or logged as dropped.
            m_buff = recvbuff;
            recvbuff = null;

            int i = 0;
            int frameLength = 0;
            // lastBegin marks the first byte not yet emitted in a frame or logged as dropped.
            int lastBegin = 0;
            while (i < m_buff.Length - 1)
            {
                if (m_buff[i] == 0xA5 && m_buff[i + 1] == 0x5A)
                {
                    // At least 9 bytes from the sync pair are needed to read a length. Otherwise,
                    // as with a sync at offset 12 of a 20-byte buffer, the last 8 bytes are saved
                    // for the next call and scanning ends.
                    if (i < m_buff.Length - 8)
                    {
                        frameLength = (m_buff[i + 2] << 8) + m_buff[i + 3];
                    }
                    else
                    {
                        recvbuff = new byte[m_buff.Length - i];
                        Array.Copy(m_buff, i, recvbuff, 0, recvbuff.Length);
                        if (i != lastBegin)
                        {
                            byte[] dropped = new byte[i - lastBegin];
                            Array.Copy(m_buff, lastBegin, dropped, 0, dropped.Length);
                            Log.Debug("丢失的数据2：" + Util.ConvertByteArrayToHexString(dropped));
                        }
                        return;
                    }
                    //判断最大011B
                    if (frameLength > 500 || frameLength <= 8)
                    {
                        // A length of 8 or less, or over 500, is taken as a false sync pair, and
                        // the scan moves one byte on.
                        i++;
                    }
                    else if (frameLength <= m_buff.Length - i)
                    {
                        // The whole declared frame is already buffered, so it is copied out and
                        // checked.
                        byte[] frame = new byte[frameLength];
                        Array.Copy(m_buff, i, frame, 0, frame.Length);
                        if (Common.ValidateMessage(frame))
                        {
                            msgAry.Add(frame);
                            // After an accepted frame the scan continues at the first byte past
                            // it.
                            i += frame.Length;
                            lastBegin = i;
                        }
                        else
                        {
                            bool resynced = false;
                            // On a bad checksum, scanning restarts at the next sync pair inside
                            // the rejected span (an 0xA5 that is the buffer's last byte counts, as
                            // its 0x5A may come with the next read); if none is found, the whole
                            // span is dropped and skipped.
                            for (int k = i + 1; k < frameLength + i; k++)
                            {
                                if (m_buff[k] == 0xA5 && (k + 1 == m_buff.Length || m_buff[k + 1] == 0x5A))
                                {
                                    resynced = true;
                                    byte[] dropped = new byte[k - lastBegin];
                                    Array.Copy(m_buff, lastBegin, dropped, 0, dropped.Length);
                                    Log.Debug("丢失的数据3：" + Util.ConvertByteArrayToHexString(dropped));
                                    i = k; lastBegin = k;
                                    break;
                                }
                            }
                            if (!resynced)
                            {
                                // The logged bytes run from lastBegin to the end of the buffer,
                                // while scanning resumes just past the rejected span.
                                byte[] dropped = new byte[m_buff.Length - lastBegin];
                                Array.Copy(m_buff, lastBegin, dropped, 0, dropped.Length);
                                Log.Debug("丢失的数据4：" + Util.ConvertByteArrayToHexString(dropped));
                                lastBegin = i = frameLength + i;
                            }
                        }
                    }
                    else
                    {
                        // The declared frame runs past the buffer, so the tail from the sync pair
                        // is kept for later data to complete.
                        recvbuff = new byte[m_buff.Length - i];
                        Array.Copy(m_buff, i, recvbuff, 0, recvbuff.Length);
                        // For a declared length over 50 with more than 10 bytes buffered, the tail
                        // is searched for a later complete, valid frame. On success that frame is
                        // emitted, the bytes before it are logged, recvbuff is cleared and the
                        // outer scan continues.
                        if (frameLength > 50 && recvbuff.Length > 10)
                        {
                            bool resynced = false;
                            for (int j = 1; j < recvbuff.Length - 1; j++)
                            {
                                if (recvbuff[j] == 0xA5 && recvbuff[j + 1] == 0x5A)
                                {
                                    int candidateLength = 0;
                                    if (j <= recvbuff.Length - 8)
                                    {
                                        candidateLength = (recvbuff[j + 2] << 8) + recvbuff[j + 3];
                                    }
                                    // When j is within the last 8 bytes candidateLength stays 0,
                                    // and the zero-length candidate then fails validation.
                                    if (candidateLength <= recvbuff.Length - j)
                                    {
                                        byte[] frame = new byte[candidateLength];
                                        Array.Copy(recvbuff, j, frame, 0, frame.Length);
                                        if (Common.ValidateMessage(frame))
                                        {
                                            msgAry.Add(frame);
                                            // i moves past the found frame relative to the whole
                                            // buffer: with i = 4, j = 12 and a 20-byte frame,
                                            // scanning resumes at 36.
                                            i = i + j + frame.Length;
                                            lastBegin = i;
                                            byte[] dropped = new byte[j];
                                            Array.Copy(recvbuff, 0, dropped, 0, dropped.Length);
                                            Log.Debug("丢失的数据5：" + Util.ConvertByteArrayToHexString(dropped));
                                            resynced = true;
                                            recvbuff = null;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (resynced)
                            {
                                continue;
                            }
                        }
                        // No later frame was found: stop here and leave the tail in recvbuff.
                        return;
                    }
                }
                else
                {
                    if (i == m_buff.Length - 1)
                    {
                        byte[] dropped = new byte[m_buff.Length - lastBegin];
                        Array.Copy(m_buff, lastBegin, dropped, 0, dropped.Length);
                        Log.Debug("丢失的数据1：" + Util.ConvertByteArrayToHexString(dropped));
                    }
                    i++;
                }
            }
            // 末尾只剩下一帧的首字节 0xA5 时, 留到下次与后续数据拼接
            if (i == m_buff.Length - 1 && m_buff[i] == 0xA5)
                recvbuff = new byte[] { 0xA5 };
        }

        /// <summary>
        /// 消息通知帧解析
        /// </summary>
        /// <param name="recvMsg"></param>
        /// <returns></returns>
        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification msg = null;

            // The key checked next is the RequestID that getMessageID maps the type byte to, cast
            // to a byte, not the raw type byte.
            uint msgType = getMessageID(recvMsg);
            if (MessageType.msgType.ContainsKey((byte)msgType))
            {
                // Type.GetType is called with throwOnError true, so a registered name without a
                // matching class throws; CreateInstance with null arguments needs a parameterless
                // constructor.
                Type cmd = Type.GetType("ReaderAPI.Protocol.DORMEZO" + "." + MessageType.msgType[(byte)msgType].Name, true);
                msg = (IMessageNotification)Activator.CreateInstance(cmd, null);
                // Assigning ReceivedData parses the frame into the new object's fields.
                msg.ReceivedData = recvMsg;
            }

            // null when the key is not registered.
            return msg;
        }

        public uint GetMessageID(byte[] msg)
        {
            return getMessageID(msg);
        }
        internal uint getMessageID(byte[] recvMsg)
        {
            // Frames shorter than 5 bytes give UInt32.MaxValue, which the byte cast below turns
            // into 0xFF in the default unchecked context; an unregistered type byte is returned as
            // is.
            uint rt = UInt32.MaxValue;
            if (recvMsg.Length >= 5)
                rt = recvMsg[4];
            if (MessageType.msgType.ContainsKey((byte)rt))
            {
                rt = MessageType.msgType[(byte)rt].RequestID;
            }

            return rt;
        }
    }
}
