/*
 * Sets and reads the tag report parameters, a repeat time and an RSSI byte. The config body is two
 * tag-value fields: 0x01 with a big-endian 16-bit time, and 0x02 with the RSSI byte. The first
 * byte of its reply gives the status. The query reply is read without tags, with the time in bytes
 * 0 and 1 and the RSSI in byte 2.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgTagReportParamConfig : BaseMessage
    {
        public MsgTagReportParamConfig(ushort time, byte rssi)
        {
            msgBody = new byte[5];
            msgBody[0] = 0x01;
            // Time 500 (0x01F4) with RSSI 60 gives the body 01 01 F4 02 3C.
            msgBody[1] = (byte)((time >> 8) & 0xff);
            msgBody[2] = (byte)(time & 0xff);
            msgBody[3] = 0x02;
            msgBody[4] = rssi;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout while rxData is null; otherwise 0x00 in the first byte is Success and
                // any other byte is Failed.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (this.ReceivedMessage.ConfigResult == 0x00)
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
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >= 1)
                    {
                        result = this.buff[0];
                    }
                    return result;
                }
            }
        }
    }

    class MsgTagReportParamQuery : BaseMessage
    {
        /// <summary>
        /// The query sends no body.
        /// </summary>
        public MsgTagReportParamQuery()
        { }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public ushort repeatTime
            {
                get
                {
                    ushort result = 0;
                    // Both getters need at least three bytes and return 0 otherwise; the bytes 01
                    // F4 3C give repeatTime 500 and rssi 60.
                    if (this.buff.Length >= 3)
                    {
                        result = (ushort)((this.buff[0]<<8) + this.buff[1]);
                    }
                    return result;
                }
            }

            public byte rssi
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >= 3)
                    {
                        result = this.buff[2];
                    }
                    return result;
                }
            }
        }
    }
}
