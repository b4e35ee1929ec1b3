/*
 * Abstract base for outgoing PRP frames: subclasses fill msgBody, and getMsgBuff wraps the body
 * with the fixed header, addressing bytes, little-endian message ID and CRC. A static table maps
 * device error codes 0x00 to 0x08 to descriptions.
 */
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.PRP
{
    public abstract class MessageFrame
    {
        /// <summary>
        /// These are the frame start bytes; Decode.Parse scans received data for the same pair.
        /// </summary>
        protected byte[] msgHeader = new byte[] { 0x7E, 0x55 };


        protected int msgType;
        protected byte address;
        protected short bodyLength;

        protected byte[] msgBody = new byte[0];
        protected short crc;

        protected bool isRS485 = false;

        /// <summary>
        /// Shared by all frames and filled once by the static constructor. Dictionary.Add would
        /// throw on a repeated code.
        /// </summary>
        public static Dictionary<byte, String> eRROR_DICTIONARY;
        static MessageFrame()
        {
            eRROR_DICTIONARY = new Dictionary<byte, string>();
            eRROR_DICTIONARY.Add(0x00, "错误的类型号");
            eRROR_DICTIONARY.Add(0x01, "CRC校验错误");
            eRROR_DICTIONARY.Add(0x02, "错误的MID");
            eRROR_DICTIONARY.Add(0x03, "协议控制字其他错误");
            eRROR_DICTIONARY.Add(0x04, "当前状态无法执行该命令");
            eRROR_DICTIONARY.Add(0x05, "指令队列已满");
            eRROR_DICTIONARY.Add(0x06, "消息参数不完整");
            eRROR_DICTIONARY.Add(0x07, "帧长度超过限制");
            eRROR_DICTIONARY.Add(0x08, "其他错误");

        }

        public byte[] getMsgBuff()
        {
            // The frame is eleven fixed bytes plus the body: header 2, length, destination,
            // source, type, control, a 2-byte ID and a 2-byte CRC. A 7-byte body gives 18 bytes
            // and a length byte of 15.
            int bufLen = 2 + 1 + 1 + 1 + 1 + 1 + sizeof(UInt16) + msgBody.Length + sizeof(UInt16);

            // RS485 framing adds one byte to the total, which also raises the length byte by one.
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

            // The high byte of the ID follows the low byte, the order Decode reads back. With
            // isRS485 set, the low byte is raised by 0x20.
            buff[index] = (byte)((msgType & 0xFF00) >> 8); ++index;

            //消息体
            Array.Copy(msgBody, 0, buff, index, msgBody.Length);
            index += msgBody.Length;

            // The CRC input skips the 2-byte header and the 2 CRC bytes. In the 18-byte example it
            // covers bytes 2 to 15, and the CRC lands at bytes 16 and 17.
            byte[] checkBuff = new byte[bufLen - 4];


            Array.Copy(buff, 2, checkBuff, 0, checkBuff.Length);

            int crcValue = CheckSum.calCrc(checkBuff, 0, checkBuff.Length);//初始值FFFF
            byte[] buffCRC = Util.Int32ToBytesUnReverse(crcValue);

            Array.Copy(buffCRC, 0, buff, index, 2);



            return buff;
        }

    }
}
