/*
 * Builds a request to change the serial baud rate by encoding the chosen BaudRate as a single
 * index byte. StatusCode turns the reply into a MsgStatusCode through the Result flag of
 * ReceivedInfo.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgComParamConfig : BaseMessage
    {
        public MsgComParamConfig(BaudRate baudRate)
            : base()
        {
            msgBody = new byte[1];
            // The rates from 9600 to 921600 map onto indexes 0 through 7 in ascending order. A
            // BaudRate value not listed here leaves the byte at its default of 0, which is the
            // same code as 9600.
            switch (baudRate)
            { 
                case BaudRate.R9600:
                    msgBody[0] = 0;
                    break;
                case BaudRate.R19200:
                    msgBody[0] = 1;
                    break;
                case BaudRate.R38400:
                    msgBody[0] = 2;
                    break;
                case BaudRate.R57600:
                    msgBody[0] = 3;
                    break;
                case BaudRate.R115200:
                    msgBody[0] = 4;
                    break;
                case BaudRate.R230400:
                    msgBody[0] = 5;
                    break;
                case BaudRate.R460800:
                    msgBody[0] = 6;
                    break;
                case BaudRate.R921600:
                    msgBody[0] = 7;
                    break;
            }
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                // Returns Timeout when rxData is null. Otherwise the status is Success only when
                // the first byte wrapped by ReceivedMessage equals 1, and it is stored in
                // statusCode before returning.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage.Result)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                this.statusCode = value;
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

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public bool Result
            {
                get
                {
                    bool res = false;
                    // An empty buffer reads as false instead of throwing.
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
