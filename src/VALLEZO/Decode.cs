/*
 * Splits incoming bytes into checksummed frames, reads a frame's message ID and payload, and turns
 * a frame into a notification object. A frame starts with 0x55 and has a big-endian length at
 * bytes 1 and 2 equal to the total size minus 5. It has a big-endian ID at bytes 5 and 6 and ends
 * with two CRC bytes checked by CRCClass.ValidateCRC. Parse keeps an incomplete tail in recvbuff
 * between calls, so one instance must get the bytes in arrival order. The static ID and payload
 * readers are also used by the message classes to decode replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReaderAPI.Core;
using System.Reflection;

namespace ReaderAPI.Protocol.VALLEZO
{
    class Decode : IProcess
    {
        /// <summary>
        /// Unconsumed bytes carried from one Parse call to the next; null when nothing is pending.
        /// </summary>
        byte[] recvbuff;//接收buff
        List<byte> buffList = new List<byte>();

        /// <summary>
        /// 连接消息
        /// </summary>
        public IMessage ConnectMessage
        {
            get
            {
                return new GetPortNumber();
            }
        }

        /// <summary>
        /// 断开消息
        /// </summary>
        public IMessage DisconnectMessage
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 解析收到的消息(MessageAnalysis)
        /// </summary>
        /// <param name="recvMsg"></param>
        /// <returns></returns>
        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification notification = null;
            // An ID missing from MessageType.msgType leaves the result null. A mapped name is
            // looked up in this class's namespace, and because throwOnError is set, a name with no
            // matching type throws.
            uint msgType = getRxMessageID(recvMsg);
            if (MessageType.msgType.ContainsKey(msgType))
            {
                Type type = Type.GetType(MethodBase.GetCurrentMethod().DeclaringType.Namespace + "." + MessageType.msgType[msgType], true);
                notification = (IMessageNotification)Activator.CreateInstance(type);
                notification.ReceivedData = recvMsg;
            }
            return notification;
        }

        #region IProcess 成员

        /// <summary>
        /// Splits the buffered bytes and the new bytes into frames that pass the checksum. A
        /// trailing partial frame is kept for the next call. Any 0x55 byte inside a payload also
        /// counts as a possible frame start; while the frame collected so far is shorter than its
        /// length field says, that 0x55 is kept as part of it.
        /// </summary>
        void IProcess.Parse(byte[] buff, out List<byte[]> msgAry)
        {
            msgAry = new List<byte[]>();
            if (buff == null)
                return;
            byte[] msgPart=null;
            if (recvbuff == null)
            {
                recvbuff = buff;
            }
            else
            {
                byte[] tmpbuf = new byte[buff.Length + recvbuff.Length];
                Array.Copy(recvbuff, 0, tmpbuf, 0, recvbuff.Length);
                Array.Copy(buff, 0, tmpbuf, recvbuff.Length, buff.Length);
                recvbuff = tmpbuf;
            }
            // With fewer than 5 bytes, the method returns before recvbuff is cleared, so those
            // bytes wait for the next call.
            if (recvbuff.Length < 5)
                return;
            
            msgPart = recvbuff;
            // Cleared here so that only the tail chosen at the end of this call is carried over.
            recvbuff = null;
         
            List<byte> buffList = new List<byte>();//缓存消息的数据buffer
            foreach (byte dat in msgPart)
            {
                if (dat == 0x55 && buffList.Count > 0)//收到头并且List中有数据，那么说明上一条命令可能收完了
                {
                    #region 新命令帧
                    // Bytes collected before any 0x55 cannot start a frame and are dropped.
                    if (buffList[0] != 0x55)
                    {
                        buffList.Clear();
                    }
                    else
                    {
                        if (checkData(buffList.ToArray()))//检查是否有完整一帧命令了
                        {
                            msgAry.Add(buffList.ToArray());
                            buffList.Clear();
                        }
                        else
                        {
                            // Not yet valid. A lone head is replaced by the new one, and a list
                            // already as long as its length field demands but failing the check is
                            // dropped. Otherwise this 0x55 counts as payload: with length 4, only
                            // 8 of the 9 bytes are in yet.
                            if (buffList.Count <= 1)//连头都没收全，重新新建一个list
                            {
                                buffList.Clear();
                            }
                            else if (buffList.Count > 2 && (buffList[1] << 8) + buffList[2] + 5 <= buffList.Count)//已收够长度仍校验不过
                            {
                                buffList.Clear();
                            }
                        }
                    }
                    #endregion
                }
                // Every byte is appended, including a 0x55 that just closed or cleared a list, so
                // that head begins the next frame.
                buffList.Add(dat);
            }
            if (buffList.Count > 0 && buffList[0] == 0x55)//验证是否有完整帧
            {
                if (buffList.Count > 2)
                {
                    int length = (buffList[1] << 8) + buffList[2];
                    byte[] result = null;
                    // Example: length 4 with 11 bytes held gives 4 <= 6, so the first 9 bytes are
                    // checked and the 2 extra bytes go with the clear. A shorter list stays as the
                    // pending tail.
                    if (length <= buffList.Count - 5)
                    {
                        result = new byte[length + 5];
                        byte[] msg = buffList.ToArray();
                        Array.Copy(msg, 0, result, 0, result.Length);
                        if (checkData(result))
                        {
                            msgAry.Add(result);
                        }
                        buffList.Clear();
                    }
                }
                
            }
            else
            {
                // A tail that does not start with 0x55 is never carried over.
                buffList.Clear();
            }
            if (buffList.Count > 0)
                recvbuff = buffList.ToArray();
        }

        /// <summary>
        /// 验证数据包完整性
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool checkData(byte[] msg)
        {
            bool rslt = false;
            if (msg != null)
            {
                if (msg.Length >= 7)
                {
                    if (msg[0] == 0x55)
                    {
                        // The length field leaves out the head, its own two bytes and the two CRC
                        // bytes, so a 9-byte frame carries 0x00 0x04.
                        int len = (msg[1] << 8) + msg[2];
                        if (len == msg.Length - 5)
                        {
                            if (CRCClass.ValidateCRC(msg))
                            {
                                rslt = true;
                            }
                        }
                    }
                }
            }
            return rslt;
        }

        uint IProcess.GetMessageID(byte[] rxMsg)
        {
            return Decode.getRxMessageID(rxMsg);
        }

        internal static uint getRxMessageID(byte[] msg)
        {
            uint msgIDInt = 0;
            if (msg != null && msg.Length >= 7)
            {
                // Example: bytes 5 and 6 of 0x01 0x02 give 0x0102, which is 258. Frames under 7
                // bytes give 0.
                msgIDInt = (uint)(msg[5] << 8) + msg[6];
            }
            return msgIDInt;
        }

        internal static byte[] getRxMessageData(byte[] msg)
        {
            // A frame shorter than 9 bytes has no room for the checksum after the ID and gives null.
            if (msg == null || msg.Length < 9)
                return null;
            // The payload lies between the ID and the two CRC bytes, so a 12-byte frame yields the
            // 3 bytes at offsets 7 to 9.
            byte[] data = new byte[msg.Length - 9];
            Array.Copy(msg, 7, data, 0, data.Length);
            return data;
        }
        #endregion
    }
}
