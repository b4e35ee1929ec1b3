/*
 * User-data write command. The three-argument constructor lays out a fixed 34-byte body, and
 * TransmitterData rebuilds the outgoing frame from that body on every read. It does so through
 * getMsgBuff, which repeats MessageFrame's frame layout.
 */
using System;

using ReaderAPI.Core;

namespace ReaderAPI.Protocol.PRP
{
    class WriteUserData : BaseMessage, IMessageNotification
    {
        public WriteUserData()
        {
          

        }

        /// <summary>
        /// Each get rebuilds txData, so the frame always reflects the current msgBody. A value set
        /// here is replaced on the next get.
        /// </summary>
        public override byte[] TransmitterData
        {
            get
            {
                txData = getMsgBuff();
                return txData;
            }
            set
            {
                txData = value;
            }
        }

        public WriteUserData(int antenna, byte[] uid, byte[] content)
        {
           

            // Nine fixed bytes come first, then the UID, then the content. Together they must fit
            // in 34 bytes or Array.Copy throws, and any unused bytes stay zero. An 8-byte UID with
            // 16 content bytes fills 33, leaving the last byte 0.
            msgBody = new byte[34];
            int index = 0;

            msgBody[index] = 0x20;//长度
            index++;
            msgBody[index] = 0x00;
            index++;

            // The antenna number is stored minus one, so 1 becomes 0 and 0 wraps to 0xFF.
            msgBody[index] = (byte)(antenna - 1);//ANT
            index++;

            msgBody[index] = 0x04;//长度
            index++;

            msgBody[index] = 0x00;//地址
            index++;
            msgBody[index] = 0x01;//数据块
            index++;
            msgBody[index] = 0x02;//数据块长度
            index++;
            msgBody[index] = 0x03;//长度
            index++;

            msgBody[index] = 0x01;//操作类型
            index++;

            Array.Copy(uid, 0, msgBody, index, uid.Length);
            index += uid.Length;

            Array.Copy(content, 0, msgBody, index, content.Length); //Index不用加了，更易扩展
            
        }

        /// <summary>
        /// Uses the same layout and CRC rule as MessageFrame.getMsgBuff. For the 34-byte body the
        /// frame is 45 bytes and the length byte 42. The CRC is computed over bytes 2 to 42 and
        /// written at bytes 43 and 44.
        /// </summary>
        public byte[] getMsgBuff()
        {
            int bufLen = 2 + 1 + 1 + 1 + 1 + 1 + sizeof(UInt16) + msgBody.Length + sizeof(UInt16);

            if (isRS485 == true)
            {
                bufLen++;
            }

            byte[] buff = new byte[bufLen];

            int index = 0;

            //帧头2byte
            buff[index] = msgHeader[0]; ++index;
            buff[index] = msgHeader[1]; ++index;

            //总长度
            buff[index] = (byte)(bufLen - 3); ++index;

            //目的地址
            buff[index] = 0x00; ++index;

            //源地址
            buff[index] = 0x00; ++index;

            //消息类型：来自上位机固定为0x01
            buff[index] = 0x01; ++index;

            //消息控制
            buff[index] = 0x00; ++index;

            //消息ID
            buff[index] = (byte)((msgType & 0x00FF) + (isRS485 ? 0x20 : 0x00)); ++index;

            buff[index] = (byte)((msgType & 0xFF00) >> 8); ++index;

            //消息体
            Array.Copy(msgBody, 0, buff, index, msgBody.Length);
            index += msgBody.Length;

            byte[] checkBuff = new byte[bufLen - 4];


            Array.Copy(buff, 2, checkBuff, 0, checkBuff.Length);

            int crcValue = CheckSum.calCrc(checkBuff, 0, checkBuff.Length);//初始值FFFF
            byte[] buffCRC = Util.Int32ToBytesUnReverse(crcValue);

            Array.Copy(buffCRC, 0, buff, index, 2);



            return buff;
        }
    }
}
