/*
 * Builds outgoing DRP frames and holds the device's error-code texts. getMsgBuff writes the 0xAA
 * header, a length byte, the type byte and the body, which is the layout Decode.Parse reads back.
 * The static constructor fills the error table once.
 */
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DRP
{
    public abstract class MessageFrame
    {
        protected int msgType;
        protected byte[] msgHeader = new byte[] { 0xAA };

        protected byte address;
        protected byte[] msgBody = new byte[]{};
        protected short bodyLength;
        protected short crc;
        public bool isRS485;
        public byte[] getMsgBuff()
        {
           
            int msglen = 3 + this.msgBody.Length;
            if (this.isRS485)
            {
                msglen++;
            }
            byte[] msgbuf = new byte[msglen];

            int offset = 0;

            msgbuf[offset] = this.msgHeader[0];
            offset++;
            // The length counts the type byte plus the body: ReadTag's 2-byte body gives length 3
            // and the frame AA 03 91 00 04.
            msgbuf[offset] = (byte)(msgBody.Length + 1);    //长度 自身发出 加1
            offset++;
            // The type's low byte, plus 0x20 as the RS485 flag.
            msgbuf[offset] = (byte)((msgType & 0xFF) + (isRS485 ?0x20:0x00));
            offset++;
            Array.Copy (msgBody,0, msgbuf, offset, msgBody.Length);
            return msgbuf;
        }

        static public Dictionary<byte, string> eRROR_DICTIONARY = new Dictionary<byte, string>();
        static MessageFrame()
        {
            // Dictionary.Add throws on a repeated key, so each code added here must stay distinct.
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
    }
}
