/*
 * Reassembles complete PRP frames from a byte stream that arrives in chunks of any size, and turns
 * each frame into a message object. Parse appends every chunk to buffList, which persists between
 * calls, and scans it for the 0x7E 0x55 header. It checks each candidate frame's length and CRC,
 * returns the valid frames and keeps the unconsumed tail for the next call. getMessageID reads a
 * frame's 16-bit ID, and ParseMessageNotification looks that ID up in MessageType and creates the
 * named class by reflection.
 */
using System;
using System.Collections.Generic;

using ReaderAPI.Core;

namespace ReaderAPI.Protocol.PRP
{
    class Decode : IProcess
    {
        /// <summary>
        /// Received frames carry the message ID little-endian in bytes 8 and 9. The low byte alone
        /// also selects the length rule in Parse.
        /// </summary>
        private const int MSG_ID_OFFSET = 8;

        private byte[] recvbuff;

        /// <summary>
        /// Holds bytes received but not yet consumed as a whole frame. It survives between Parse
        /// calls, so a frame split over several reads can be completed.
        /// </summary>
        List<byte> buffList = new List<byte>();
        bool start = false;

        #region IProcess 成员

        /// <summary>
        /// Both properties return null, so no connect or disconnect message object is defined here.
        /// </summary>
        public IMessage ConnectMessage
        {
            get { return null; }
        }

        public IMessage DisconnectMessage
        {
            get { return null; }
        }

        /// <summary>
        /// 得到消息ID
        /// </summary>
        /// <param name="msg">接收消息</param>
        /// <returns>消息ID</returns>
        public uint GetMessageID(byte[] msg)
        {
            return Convert.ToUInt32(getMessageID(msg));
        }

        /// <summary>
        /// 解析出来的所有整包消息
        /// </summary>
        /// <param name="buff">Read Buff</param>
        /// <param name="msgs">整包的消息</param>
        public void Parse(byte[] buff, out List<byte[]> msgs)
        {
            String recStr = Util.ConvertByteArrayToHexString(buff);
            Console.WriteLine("收到的字节码:" + recStr);
            List<byte[]> successMsgs = new List<byte[]>();

            for (int i = 0; i < buff.Length; i++)
            {
                buffList.Add(buff[i]);
            }

            Console.WriteLine("数据长度" + buff.Length);


            // With fewer than 12 buffered bytes nothing is scanned or trimmed; the bytes wait for
            // more data. Twelve bytes are needed to cover the header and the 16-bit payload length
            // at offsets 10 and 11.
            if (buffList.Count > 11)//长度大于一个数据最小长度
            {
                int startIndex = 0;//头部起始位置
                int j = 0;
                // The scan stops two bytes short of the end so buffList[j + 1] stays in range.
                // After a frame is accepted, j is set to its last byte, so the loop increment
                // lands on the next byte. After the loop, j marks where the kept tail starts.
                for (; j < buffList.Count -2; j++)
                {
                    byte A = buffList[j];
                    byte B = buffList[j + 1];
                    if (0x7E == A && 0x55 == B)//找到了头部
                    {
                        Console.WriteLine("找到头部：" + startIndex + ",数据总长：" + buffList.Count);
                        startIndex = j;

                        // At least 12 bytes from the header are needed before any field can be
                        // read. Otherwise the scan breaks with j on the header, and the tail kept
                        // below begins there.
                        if (startIndex == buffList.Count - 1 || buffList.Count <= startIndex + 11)
                        {
                            Console.WriteLine("数据不够，继续接收数据");
                            break;
                        }

                        // Byte 2 counts the frame bytes that follow it, so the whole frame is
                        // dataSize + 3 bytes. For example, 0x0C gives a 15-byte frame.
                        int dataSize = buffList[startIndex + 2];

                        byte msgIdLow = buffList[startIndex + MSG_ID_OFFSET];
                        // For IDs with low byte 0x3F or 0x41, the length comes from a 16-bit
                        // little-endian payload length at offsets 10 and 11, plus the 12-byte lead
                        // and the 2-byte CRC. For example, payload 0x0030 (48) gives dataSize 59
                        // and a 62-byte frame.
                        if (msgIdLow == 0x3f || msgIdLow == 0x41)
                        {
                            byte lowByte = buffList[startIndex + 10];
                            int lowValue = lowByte & 0xFF;

                            byte highByte = buffList[startIndex + 11];
                            int highValue = (highByte & 0xFF) << 8;
                            int payloadLength = lowValue + highValue;
                            dataSize = payloadLength + 11;
                        }

                        // A zero length byte skips this header, and scanning resumes at the next
                        // byte.
                        if (dataSize > 0)
                        {
                            // An incomplete frame stops the scan with j on its header, so the
                            // frame is tried again once more bytes arrive.
                            if (buffList.Count - startIndex < dataSize + 3)//所有数据长小于时，不正常
                            {
                                break;
                            }
                            else
                            {
                                byte[] bytes = new byte[dataSize + 3];
                                for (int k = startIndex; k < startIndex + bytes.Length; k++)
                                {
                                    int index = k - startIndex;
                                    bytes[index] = buffList[k];
                                }
                                bool checkCrc = false;
                                // The CRC covers everything between the header and the two
                                // trailing CRC bytes; for a 15-byte frame that is bytes 2 to 12.
                                // The first two bytes from Util.Int32ToBytesUnReverse must equal
                                // the last two frame bytes, in that order.
                                byte[] crcValues = new byte[bytes.Length - 4];
                                Array.Copy(bytes, 2, crcValues, 0, crcValues.Length);
                                int crcValue = CheckSum.calCrc(crcValues, 0, crcValues.Length);//初始值FFFF
                                byte[] buffCRC = Util.Int32ToBytesUnReverse(crcValue);

                                if (buffCRC[0] == bytes[bytes.Length - 2] && buffCRC[1] == bytes[bytes.Length - 1])
                                {
                                    checkCrc = true;
                                }

                                // A frame that fails the CRC is not returned, and scanning
                                // continues from the byte after its header. A false header inside
                                // data therefore does not block a real frame behind it.
                                if (checkCrc)
                                {
                                    successMsgs.Add(bytes);
                                    j = startIndex + bytes.Length - 1;
                                }
                            }
                        }
                    }

                  

                }


                // Everything from j on is kept for the next call. After a full scan with no break,
                // that is the last two bytes, which may hold the start of a header.
                List<byte> tmpList = new List<byte>();
                for (; j < buffList.Count; j++)
                {
                    tmpList.Add(buffList[j]);
                }
                buffList = tmpList;
            }

            msgs = successMsgs;
        }

        /// <summary>
        /// 分析接收的信息，根据命令得到相应的消息对象
        /// </summary>
        /// <param name="recvMsg"></param>
        /// <returns></returns>
        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification iMsgNotify = null;
            // Returns null when the ID is not in MessageType.msgType or when the class cannot be
            // found or created. Creation failures are only written to the console.
            int msgID = getMessageID(recvMsg);

            //判断消息ID是否在字典中
            if (MessageType.msgType.ContainsKey(Convert.ToUInt32(msgID)))
            {
                try
                {
                    //创建消息对象
                    Type msgClass = Type.GetType(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace + "." + MessageType.msgType[Convert.ToUInt32(msgID)], true);
                    iMsgNotify = (IMessageNotification)Activator.CreateInstance(msgClass);
                    iMsgNotify.ReceivedData = recvMsg;//封装成IMessageNotification
                }
                catch (Exception exInfo)
                {
                    Console.WriteLine("error");
                    Console.WriteLine(exInfo.Message);
                }
            }

            return iMsgNotify;
        }

        #endregion

        /// <summary>
        /// 获取消息ID
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int getMessageID(byte[] msg)
        {
            // A result of -1 means the frame is shorter than 10 bytes and has no ID. Otherwise
            // byte 9 is the high byte, so bytes 0x3F 0x00 give 0x003F.
            int msgID = -1;
            if (msg.Length >= MSG_ID_OFFSET + 2)
            {
                msgID = ((msg[MSG_ID_OFFSET + 1] & 0xFF) << 8) + (msg[MSG_ID_OFFSET] & 0xFF);
            }

            return msgID;
        }

    }
}
