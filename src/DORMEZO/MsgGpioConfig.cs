/*
 * Builds a GPIO output request from a port-to-level map. Byte 0 is a mask of the ports being set
 * and byte 1 carries their levels, with port n on bit n-1. StatusCode comes from the Result flag
 * of ReceivedInfo.
 */
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgGpioConfig : BaseMessage
    {
        public MsgGpioConfig(Dictionary<byte, bool> gpios)
            : base()
        {
            // Both bytes start at 0 and bits are added per port. Dictionary keys are unique, so no
            // bit is added twice.
            msgBody = new byte[2];
            // gpios must not be null, because its Keys are enumerated directly. An empty map sends
            // two zero bytes.
            foreach (byte port in gpios.Keys)
            {
                switch (port)
                {
                    case 1:
                        msgBody[0] += (byte)(0X01);
                        // For example, {1: true, 3: false, 8: true} gives mask 0x01 + 0x04 + 0x80
                        // = 0x85 and levels 0x01 + 0x80 = 0x81.
                        msgBody[1] += gpios[port] ? (byte)(0X01) : (byte)0;
                        break;
                    case 2:
                        msgBody[0] += (byte)(0X02);
                        msgBody[1] += gpios[port] ? (byte)(0X02) : (byte)0;
                        break;
                    case 3:
                        msgBody[0] += (byte)(0X04);
                        msgBody[1] += gpios[port] ? (byte)(0X04) : (byte)0;
                        break;
                    case 4:
                        msgBody[0] += (byte)(0X08);
                        msgBody[1] += gpios[port] ? (byte)(0X08) : (byte)0;
                        break;
                    case 5:
                        msgBody[0] += (byte)(0X10);
                        msgBody[1] += gpios[port] ? (byte)(0X10) : (byte)0;
                        break;
                    case 6:
                        msgBody[0] += (byte)(0X20);
                        msgBody[1] += gpios[port] ? (byte)(0X20) : (byte)0;
                        break;
                    case 7:
                        msgBody[0] += (byte)(0X40);
                        msgBody[1] += gpios[port] ? (byte)(0X40) : (byte)0;
                        break;
                    case 8:
                        msgBody[0] += (byte)(0X80);
                        msgBody[1] += gpios[port] ? (byte)(0X80) : (byte)0;
                        break;
                    // Ports outside 1-8 are ignored and leave both bytes unchanged.
                    default:
                        break;
                }
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply gives Timeout. Otherwise the status is Success only when
                // ReceivedMessage.Result is true, and the value is kept in statusCode.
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
                    // An empty buffer reads as false.
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
