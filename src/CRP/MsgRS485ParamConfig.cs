/*
 * Configures and reads the RS485 link: a device address plus a baud code from the table shared
 * with MsgComParamConfig, where 0 to 4 stand for 9600 through 460800. The config request is three
 * bytes (the address, a constant 0x01 and the baud code), and the first byte of its reply decides
 * the status. The query reply is read as two bytes, the address and then the baud code, without
 * the 0x01 byte that the request carries.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgRS485ParamConfig : BaseMessage
    {
        public MsgRS485ParamConfig(RS485Parameter param)
        {
            msgBody = new byte[3];
            msgBody[0] = param.Address;
            // The middle byte is always 0x01; the query reply layout has no matching byte.
            msgBody[1] = 0x01;
            switch (param.BaudRate)
            {
                case BaudRate.R9600:
                    msgBody[2] = 0;
                    break;
                case BaudRate.R19200:
                    msgBody[2] = 1;
                    break;
                case BaudRate.R115200:
                    msgBody[2] = 2;
                    break;
                case BaudRate.R230400:
                    msgBody[2] = 3;
                    break;
                case BaudRate.R460800:
                    msgBody[2] = 4;
                    break;
                // Unlisted rates fall back to code 2, the R115200 code.
                default:
                    msgBody[2] = 2;
                    break;
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout while rxData is null. Otherwise a 0x00 first byte gives Success and
                // anything else gives Failed, and the result is cached in statusCode.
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
                    // An empty buffer yields 0, which counts as Success.
                    if (this.buff.Length >= 1)
                    {
                        result = this.buff[0];
                    }
                    return result;
                }
            }
        }
    }

    class MsgRS485ParamQuery : BaseMessage
    {
        /// <summary>
        /// The query sends no body.
        /// </summary>
        public MsgRS485ParamQuery()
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

            public RS485Parameter RS485Param
            {
                get
                {
                    RS485Parameter result = null;
                    // A null buffer or one shorter than two bytes gives null rather than a default
                    // parameter. For example, the reply 05 03 gives Address 5 and R230400.
                    if (buff!=null && buff.Length >= 2)
                    {
                        result = new RS485Parameter();
                        result.Address = buff[0];
                        // A code above 4 matches no case and leaves BaudRate as a new
                        // RS485Parameter holds it.
                        switch (buff[1])
                        {
                            case 0:
                                result.BaudRate = BaudRate.R9600;
                                break;
                            case 1:
                                result.BaudRate = BaudRate.R19200;
                                break;
                            case 2:
                                result.BaudRate = BaudRate.R115200;
                                break;
                            case 3:
                                result.BaudRate = BaudRate.R230400;
                                break;
                            case 4:
                                result.BaudRate = BaudRate.R460800;
                                break;
                        }
                    }
                    return result;
                }
            }
        }
    }
}
