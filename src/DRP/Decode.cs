/*
 * Splits the DRP byte stream into frames and turns each frame into a message object chosen by its
 * type byte. A DRP frame is the 0xAA header, a length byte counting the type byte and body, the
 * type byte, and the body; no CRC is checked here. Parse keeps leftover bytes in buffList across
 * calls. ParseMessageNotification maps a frame's type byte through MessageType.msgType to a class
 * created by reflection.
 */
using ReaderAPI.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReaderAPI.Protocol.DRP
{
    class Decode : IProcess
    {
        List<byte> buffList = new List<byte>();
        byte[] recvbuff;  //消息集合
        bool start = false;

        /// <summary>
        /// No connect or disconnect message is defined; both return null.
        /// </summary>
        public IMessage ConnectMessage
        {
            get
            {
                return null;
            }
        }

        public IMessage DisconnectMessage
        {
            get
            {
                return null;
            }
        }

        public uint GetMessageID(byte[] msg)
        {
            uint messageId = 0xFFFFFFFF;
            if (msg.Length >= 3)
            {
                // The identifier is just the type byte, so an RS485 frame's 0x20 flag stays in it;
                // frames shorter than three bytes give 0xFFFFFFFF.
                messageId = msg[2] & 0xFFu;
            }
            return messageId;
        }

        void IProcess.Parse(byte[] recvbuff, out List<byte[]> msgAry)
        {
            msgAry = new List<byte[]>();
            //拆解数据开始
            string receivedString = Util.ConvertByteArrayToHexString(recvbuff);
            Console.WriteLine("收到字节码：" + receivedString);
            #region 正常字节流接收逻辑

            //将待处理字节流放入缓存区
            for (int k = 0; k < recvbuff.Length; k++)
            {
                buffList.Add(recvbuff[k]);
            }
            //检测有效字节的长度 不满足则继续保存继续拆包
            //判断拆包条件 1.len小于3
            if (buffList.Count() < 3)
            {
                //不足于一行，不做处理
                return;
            }
            int frameStart = 0;//算下一次偏移量起始位置
                              //开始遍历拆包
            int i = 0;
            // The loop stops one byte short of the end because a header needs at least its length
            // byte after it; i also marks where the kept data starts.
            for (; i < buffList.Count - 1; i++)
            {
                byte current = buffList[i];
                if (current == 0xAA)
                {
                    Console.WriteLine("找到头部：" + frameStart + ",数据总长：" + buffList.Count);
                    //标记起始位置
                    frameStart = i;
                    //查头部
                    if (frameStart >= buffList.Count - 2)
                    {
                        //没有足够数据了,退出循环，待接收
                        Console.WriteLine("数据不够，继续接收数据");
                        break;
                    }
                    //长度
                    int length = buffList[frameStart + 1];
                    byte mtid = buffList[frameStart + 2];
                    if ((mtid == 0x01)//输入
                     || (mtid == 0xE1)//通用反馈
                     || (mtid == 0x90)//寻标签
                     || (mtid == 0xEA)
                     || (mtid == 0x91) && length > 0 && length <= 100)
                    {
                        //mtid合法
                        //检测长度是否足够， 足够则截取
                        if (buffList.Count - frameStart >= length + 2)
                        {
                            byte[] line = new byte[length + 2];
                            for (int j = frameStart; j < frameStart + line.Length; j++)
                            {
                                int p = j - frameStart;
                                line[p] = buffList[j];
                            }
                            msgAry.Add(line);
                            //下一次偏移量
                            i = frameStart + line.Length - 1;
                        }
                        else
                        {
                            //出去循环 待接收
                            break;
                        }
                    }
                }
            }

            //始将未拆出的数据回填回集合
            List<byte> remaining = new List<byte>();
            // Bytes from i onward are kept for the next call. After a break they start at the
            // waiting header; otherwise they are whatever the loop did not reach, which is at most
            // the last byte.
            for (int j = i; j < buffList.Count; j++)
            {
                remaining.Add(buffList[j]);

            }
            buffList = remaining;
            #endregion
        }

        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification imsg = null;
            // Casting to byte turns the 0xFFFFFFFF of a short frame into 0xFF, which no entry
            // maps, so null is returned.
            byte msgid = (byte)this.GetMessageID(recvMsg);
            if (MessageType.msgType.ContainsKey(msgid))
            {

                Type type = Type.GetType("ReaderAPI.Protocol.DRP." + MessageType.msgType[msgid], true);

                imsg = (IMessageNotification)Activator.CreateInstance(type, null);
                imsg.ReceivedData = recvMsg;
            }
            return imsg;
        }
    }

    
}
