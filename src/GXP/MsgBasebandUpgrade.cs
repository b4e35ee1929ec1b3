/*
 * Builds the outgoing body for one baseband upgrade block and reads the reader's reply to it. The
 * constructor writes a 4-byte big-endian serial number followed by the package bytes. The nested
 * ReceivedInfo reads those first four bytes back, plus a result byte at offset 4. StatusCode turns
 * that result byte into Success or Failed.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgBasebandUpgrade : BaseMessage
    {
        #region Constructors

        public MsgBasebandUpgrade(EntityClass.Gate_CtrbUpdataAppPackage package)
        {
            // Four bytes are reserved for the serial number, so a null package still gives a valid
            // 4-byte body. A 512-byte package gives a 516-byte body.
            int len = 4;
            if (package.UpdataPackage != null)
                len += package.UpdataPackage.Length;

            msgBody = new byte[len];

            // Most significant byte first: serial 0x01020304 becomes 01 02 03 04.
            msgBody[0] = (byte)((package.SerialNumber >> 24) & 0xff);
            msgBody[1] = (byte)((package.SerialNumber >> 16) & 0xff);
            msgBody[2] = (byte)((package.SerialNumber >> 8) & 0xff);
            msgBody[3] = (byte)((package.SerialNumber) & 0xff);

            if (package.UpdataPackage != null)
                Array.Copy(package.UpdataPackage, 0, msgBody, 4, package.UpdataPackage.Length);
        }

        #endregion

        public override MsgStatusCode StatusCode
        {
            get
            {
                // A null rxData means no reply arrived; this returns Timeout without updating the
                // stored statusCode.
                if (rxData == null) return MsgStatusCode.Timeout;

                // ReceivedMessage wraps whatever msgBody holds at this point. A body shorter than
                // 5 bytes reads as result 0, and therefore as Success.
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
                if (this.msgBody == null)
                    return null;

                return new ReceivedInfo(this.msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {

            }

            public uint SerialNumber
            {
                get
                {
                    uint result = 0;
                    if (buff.Length >= 4)
                    {
                        // Reassembles the serial big-endian; for example, 00 00 01 02 gives 258.
                        result = (uint)((buff[0] << 24) + (buff[1] << 16) + (buff[2] << 8) + (buff[3]));
                    }

                    return result;
                }
            }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length >= 5)
                    {
                        result = buff[4];
                    }

                    return result;
                }
            }
        }
    }
}
