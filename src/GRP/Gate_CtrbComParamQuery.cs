/*
 * Queries the controller link's serial speed and address, leaving msgBody as the base class set
 * it. In the reply, byte 1 carries the baud-rate code and byte 2 the address; neither property
 * reads byte 0. Each property checks the length on its own, so a short reply gives default values
 * rather than null.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbComParamQuery : BaseMessage
    {
        public Gate_CtrbComParamQuery ()
        {
        }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);
                if (data == null)
                    return null;
                else
                    return new ReceivedInfo(data);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }
            public BaudRate BaudRate
            {
                get
                {
                    // R115200 is the fallback both for a reply shorter than two bytes and for a
                    // code outside 1–5. A caller cannot tell either case from a real 115200
                    // setting.
                    BaudRate value = ReaderAPI.BaudRate.R115200;
                    if (buff.Length >= 2)
                    {
                        // Codes 1 to 5 mirror the mapping in Gate_CtrbComParamConfig; for example,
                        // code 4 decodes to R230400.
                        switch (buff[1])
                        {
                            case 1:
                                value = ReaderAPI.BaudRate.R19200;
                                break;
                            case 2:
                                value = ReaderAPI.BaudRate.R38400;
                                break;
                            case 3:
                                value = ReaderAPI.BaudRate.R115200;
                                break;
                            case 4:
                                value = ReaderAPI.BaudRate.R230400;
                                break;
                            case 5:
                                value = ReaderAPI.BaudRate.R460800;
                                break;
                        }
                    }
                    return value;
                }
            }
            public byte Address
            {
                get
                {
                    // Gives 0 when the reply has fewer than three bytes.
                    byte value = 0;
                    if (buff.Length >= 3)
                    {
                        value = buff[2];
                    }
                    return value;
                }
            }
        }
    }
}
