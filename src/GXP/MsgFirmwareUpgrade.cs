/*
 * Builds the body for one firmware upgrade block and parses the reply. It uses the same layout as
 * MsgBasebandUpgrade: a 4-byte big-endian serial number, then the package bytes. In the reply, the
 * first four bytes give a serial number and byte 4 is the result code. StatusCode maps a result
 * code of zero to Success.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgFirmwareUpgrade : BaseMessage
    {
        #region Constructors

        public MsgFirmwareUpgrade(EntityClass.Gate_CtrbUpdataAppPackage package )
        {
            // Starts at four bytes for the serial number and grows by the package length. With a
            // null package, only the serial is sent.
            int len = 4;
            if (package.UpdataPackage != null)
                len += package.UpdataPackage.Length;

            msgBody = new byte[len];

            msgBody[0] = (byte)((package.SerialNumber >> 24) & 0xff);
            msgBody[1] = (byte)((package.SerialNumber >> 16) & 0xff);
            msgBody[2] = (byte)((package.SerialNumber >> 8) & 0xff);
            msgBody[3] = (byte)((package.SerialNumber) & 0xff);

            // Package bytes go directly after the serial, starting at offset 4, unchanged.
            if (package.UpdataPackage != null)
                Array.Copy(package.UpdataPackage, 0, msgBody, 4, package.UpdataPackage.Length);
        }

        #endregion

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Missing rxData is reported as Timeout, and any nonzero result byte as Failed.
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
                if (this.msgBody == null)
                    return null;

                return new ReceivedInfo(this.msgBody);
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
                    if (buff.Length >= 4)
                    {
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
                    // Needs at least five bytes. A shorter buffer reports 0, which StatusCode
                    // reads as Success.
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
