/*
 * Carries one chunk of a firmware package to the reader and interprets the reply. The request body
 * is the package's SerialNumber as four big-endian bytes, followed by the package bytes when there
 * are any. The reply holds the same serial at bytes 0–3 and a result byte at offset 4. StatusCode
 * gives Timeout while rxData is null; otherwise a result of 0 means Success and any other value
 * means Failed.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgFirmwareUpgrade : BaseMessage
    {
        public MsgFirmwareUpgrade(Gate_CtrbUpdataAppPackage package) 
        {
            // Body length is 4 plus the package length, e.g. 1024 package bytes give 1028; a null
            // package leaves only the serial.
            int len = 4;
            if (package.UpdataPackage != null) len += package.UpdataPackage.Length;
            msgBody = new byte[len];
            // Serial 0x0000ABCD is written as 00 00 AB CD.
            msgBody[0] = (byte)((package.SerialNumber >> 24) & 0xff);
            msgBody[1] = (byte)((package.SerialNumber >> 16) & 0xff);
            msgBody[2] = (byte)((package.SerialNumber >> 8) & 0xff);
            msgBody[3] = (byte)(package.SerialNumber & 0xff);
            if (package.UpdataPackage!=null)
                Array.Copy(package.UpdataPackage, 0, msgBody, 4, package.UpdataPackage.Length);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff)
            {
            }

            public uint SerialNumber
            {
                get
                {
                    uint result = 0;
                    // Fewer than four bytes give serial 0.
                    if (buff.Length < 4)
                        return result;
                    result = (((uint)buff[0] << 24) + ((uint)buff[1] << 16) + ((uint)buff[2] << 8) + buff[3]);
                    return result;
                }
            }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // The result sits right after the serial; a reply of four bytes or fewer reads
                    // as 0, the Success value.
                    if (buff.Length < 5)
                        return result;
                    result = buff[4];
                    return result;
                }
            }
        }
    }
}
