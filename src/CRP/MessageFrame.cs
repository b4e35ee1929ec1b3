/*
 * Builds outgoing CRP frames from a message's type, optional RS485 address and body, and lists the
 * device's error codes with their Chinese descriptions. GetMsgBuff writes the same layout that
 * Common.Validate and Decode.Parse read back. The frame ends with a CRC over every byte between
 * the header and the CRC itself.
 */
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.CRP
{
    internal abstract class MessageFrame
    {
        protected ushort msgType;
        protected static byte msgHeader = 0xAA;
        /// <summary>
        /// Seven bytes is a frame with an empty body: header, control, type, two length bytes and
        /// two CRC bytes.
        /// </summary>
        protected static byte msgMinLen = 0x07;
        protected internal byte address;
        protected byte[] msgBody = new byte[]{};
        protected ushort bodyLength;
        protected ushort crc;
        public bool IsRS485;

        public static byte MsgHeader
        {
            get
            {
                return msgHeader;
            }
        }
        public static byte MsgMinLen
        {
            get
            {
                return msgMinLen;
            }
        }

        public byte[] GetMsgBuff()
        {
            int msglen = msgMinLen + this.msgBody.Length;
            if (IsRS485)
                msglen++;
            byte[] msgbuf = new byte[msglen];

            int offset = 0;

            msgbuf[offset] = msgHeader;
            offset++;
            // The decoder keeps only the low five bits of this byte as type, so types up to 0x1FFF
            // round-trip.
            msgbuf[offset] = (byte)(((msgType & 0xFF00) >> 8) + (IsRS485? 0x20 : 0x00));
            offset++;
            msgbuf[offset] = (byte)(msgType & 0xFF);
            offset++;

            if (IsRS485)
            {
                msgbuf[offset] = address;
                offset++;
            }

            msgbuf[offset] = (byte)((msgBody.Length & 0xFF00) >> 8);
            offset++;
            msgbuf[offset] = (byte)(msgBody.Length & 0xFF);
            offset++;

            Array.Copy(msgBody, 0, msgbuf, offset, msgBody.Length);
            offset += msgBody.Length;

            // Example: type 0x0105 with a 2-byte body and no RS485 gives a 9-byte frame, AA 01 05
            // 00 02 then the body then the CRC. The CRC is taken over the 6 bytes starting at
            // index 1.
            byte[] calCrcBuf = new byte[msglen - 3];
            Array.Copy(msgbuf, 1, calCrcBuf, 0, calCrcBuf.Length);
            byte[] crcBuf = Checksum.ComputeCRC(calCrcBuf, calCrcBuf.Length);
            Array.Copy(crcBuf, 0, msgbuf, offset, 2);
            return msgbuf;
        }

        public static Dictionary<byte, String> ERROR_DICTIONARY = new Dictionary<byte, String>()
        {
            {0x00,"错误的类型号"},
            {0x01,"CRC校验错误"},
            {0x02,"错误的MID"},
            {0x03,"协议控制字其他错误"},
            {0x04,"当前状态无法执行该指令"},
            {0x05,"指令队列已满"},
            {0x06,"消息参数不完整"},
            {0x07,"帧长度超过限制"},
            {0x08,"其他错误"},
        };
    }
}
