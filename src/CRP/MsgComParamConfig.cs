/*
 * Encodes and decodes the serial baud rate as a one-byte code, where 0 to 4 stand for 9600, 19200,
 * 115200, 230400 and 460800. MsgComParamConfig sends the code and judges the reply by its first
 * byte, with zero meaning success. MsgComParamQuery sends no request body and maps the reply's
 * first byte back to a BaudRate. Both directions use the same table, so a change to one switch has
 * to be matched in the other and in MsgRS485ParamConfig's copy.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgComParamConfig : BaseMessage
    {
        public MsgComParamConfig(BaudRate baudRate)
        {
            msgBody = new byte[1];
            switch (baudRate)
            {
                case BaudRate.R9600:
                    msgBody[0] = 0;
                    break;
                case BaudRate.R19200:
                    msgBody[0] = 1;
                    break;
                case BaudRate.R115200:
                    msgBody[0] = 2;
                    break;
                case BaudRate.R230400:
                    msgBody[0] = 3;
                    break;
                case BaudRate.R460800:
                    msgBody[0] = 4;
                    break;
                // Any BaudRate outside the table is sent as code 2, the same byte as R115200.
                default:
                    msgBody[0] = 2;
                    break;
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply data means Timeout. Otherwise the getter stores the computed outcome in
                // statusCode, so once rxData exists, a value set through the setter is replaced on
                // the next read.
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
                // A new ReceivedInfo is built over msgBody on each access rather than kept.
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

    class MsgComParamQuery:BaseMessage
    {
        /// <summary>
        /// The query carries no body; only the reply is interpreted.
        /// </summary>
        public MsgComParamQuery()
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

            public BaudRate BaudRate
            {
                get
                {
                    // R115200 is the fallback both for a null or empty buffer and for a code
                    // outside 0 to 4. For example, a reply byte of 3 gives R230400, while 7 gives
                    // R115200.
                    BaudRate result = BaudRate.R115200;
                    if (buff!=null && buff.Length >= 1)
                    {
                        switch (buff[0])
                        { 
                            case 0:
                                result = BaudRate.R9600;
                                break;
                            case 1:
                                result = BaudRate.R19200;
                                break;
                            case 2:
                                result = BaudRate.R115200;
                                break;
                            case 3:
                                result = BaudRate.R230400;
                                break;
                            case 4:
                                result = BaudRate.R460800;
                                break;
                        }
                    }
                    return result;
                }
            }
        }
    }
}
