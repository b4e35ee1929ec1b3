/*
 * Defines the GPIO port and level pair, and a request that writes a list of such pairs into its
 * body, two bytes per entry, with a one-byte result in the reply. Ports go out numbered from 1, so
 * Port1 is sent as 1 and Port4 as 4. Levels go out as 0 for Low and 1 for High.
 */
using System.Collections.Generic;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    public class GpioParameter
    {
        public enum GpioPort
        {
            Port1,
            Port2,
            Port3,
            Port4
        }

        public enum GpioLevel
        {
            Low,
            High
        }

        public GpioPort Port;
        public GpioLevel Level;
    }

    internal class MsgGpoConfig : BaseMessage
    {
        public MsgGpoConfig(List<GpioParameter> gpioParam) 
        {
            msgBody = new byte[gpioParam.Count * 2];
            int i = 0;
            foreach (var param in gpioParam)
            {
                // An empty list gives an empty body; [Port2 High, Port3 Low] gives 02 01 03 00.
                msgBody[i] = (byte)(param.Port + 1);
                i++;
                msgBody[i] = (byte)param.Level;
                i++;
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                // A result of 0 means Success and any other value means Failed; with no reply the
                // getter returns Timeout without storing it.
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

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length < 1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }
        }
    }
}
