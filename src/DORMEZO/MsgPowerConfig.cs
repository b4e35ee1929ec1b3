/*
 * Builds a power setting request: a flag byte, an antenna number, then big-endian read and write
 * power values. StatusCode comes from the Result flag of ReceivedInfo.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgPowerConfig : BaseMessage
    {
        public MsgPowerConfig(bool isOpen, bool isSave, byte antennaNum, ushort readPower, ushort writePower)
            : base()
        {
            msgBody = new byte[6];
            // Bit 0 is inverted: it is set when isOpen is false. This matches IsOpen in
            // MsgPowerQuery, which reads a clear bit 0 as open.
            msgBody[0] += (byte)(isOpen ? 0 : 1);
            // Bit 1 carries the save flag, so isOpen false with isSave true gives 0x03.
            msgBody[0] += (byte)(isSave ? 2 : 0);
            msgBody[1] = antennaNum;
            // Each power value is two bytes, high byte first, so 3000 (0x0BB8) gives 0x0B, 0xB8.
            msgBody[2] = (byte)(readPower >> 8);
            msgBody[3] = (byte)(readPower & 0XFF);
            msgBody[4] = (byte)(writePower >> 8);
            msgBody[5] = (byte)(writePower & 0XFF);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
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
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
