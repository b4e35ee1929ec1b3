/*
 * Wraps one chunk of an upgrade package into a request body and reads the reader's answer to it.
 * The constructor writes the package's SerialNumber as four big-endian bytes and appends the
 * package bytes, if any, after them. The nested ReceivedInfo reads a reply as that same four-byte
 * serial followed by a one-byte result. StatusCode links the two: it reports Timeout while rxData
 * is null and otherwise maps the result byte to Success or Failed.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgBasebandUpgrade : BaseMessage
    {
        public MsgBasebandUpgrade(Gate_CtrbUpdataAppPackage package)
        {
            // Four serial bytes plus the package, so a 256-byte package gives a 260-byte body and
            // a null package gives a 4-byte body.
            int len = 4;
            if (package.UpdataPackage != null) len += package.UpdataPackage.Length;
            msgBody = new byte[len];
            // Most significant byte first: serial 0x01020304 is sent as 01 02 03 04, and
            // SerialNumber below reassembles it the same way.
            msgBody[0] = (byte)((package.SerialNumber >> 24) & 0xff);
            msgBody[1] = (byte)((package.SerialNumber >> 16) & 0xff);
            msgBody[2] = (byte)((package.SerialNumber >> 8) & 0xff);
            msgBody[3] = (byte)(package.SerialNumber & 0xff);
            if (package.UpdataPackage != null)
                Array.Copy(package.UpdataPackage, 0, msgBody, 4, package.UpdataPackage.Length);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout returns without storing anything. Once data has arrived, every read
                // recomputes statusCode, which replaces a value given to the setter.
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
                    // A reply of fewer than five bytes yields 0, which StatusCode reports as
                    // Success.
                    if (buff.Length < 5)
                        return result;
                    result = buff[4];
                    return result;
                }
            }
        }
    }
}
