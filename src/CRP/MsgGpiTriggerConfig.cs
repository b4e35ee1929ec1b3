/*
 * Carries a GPI trigger setting between callers and the reader: the input port, a start condition,
 * an embedded message, a stop condition and a stop time. MsgGpiTriggerConfig flattens a
 * GpiTrigerParameter into a request body and takes the embedded message's TransmitterData without
 * its first byte and last two bytes. MsgGpiTriggerQuery asks for one port's setting and rebuilds a
 * GpiTrigerParameter from a reply laid out as start condition, two-byte length, message bytes,
 * stop condition and two-byte stop time. GpiTriggerStartResponse and GpiTriggerStopResponse parse
 * notifications that carry a port, a level and a timestamp.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    /// <summary>
    /// Plain holder used both to build the config request and as the query result. Enum values are
    /// sent as single bytes, so their order sets the wire codes; for example RisingEdge is 3 in
    /// both condition enums.
    /// </summary>
    public class GpiTrigerParameter
    {
        public enum GpiPort
        {
            GPI1,
            GPI2,
            GPI3,
            GPI4
        }

        public enum TriggerStartCondition
        {
            Disable,
            LowLevel,
            HighLevel,
            RisingEdge,
            FallingEdge,
            AnyEdge
        }

        public enum TriggerStopCondition
        {
            HoldOn,
            LowLevel,
            HighLevel,
            RisingEdge,
            FallingEdge,
            Delay
        }

        public GpiPort Port;
        public TriggerStartCondition StartCondition;
        /// <summary>
        /// Dereferenced without a check by the MsgGpiTriggerConfig constructor, so it must be set
        /// before that message is built.
        /// </summary>
        internal IMessage Msg;
        public TriggerStopCondition StopCondition;
        /// <summary>
        /// Sent as two big-endian bytes after the stop condition; 300 goes out as 01 2C.
        /// </summary>
        public ushort StopTime;
    }

    internal class MsgGpiTriggerConfig : BaseMessage
    {
        public MsgGpiTriggerConfig(GpiTrigerParameter triggerParam) 
        {
            byte[] command = triggerParam.Msg.TransmitterData;
            // Two bytes for port and start condition, the embedded frame less three bytes, one
            // stop byte and two stop-time bytes. A 10-byte TransmitterData gives 2 + 7 + 3 = 12
            // bytes.
            msgBody = new byte[5 + command.Length - 3];
            int i = 0;
            msgBody[i] = (byte)triggerParam.Port;
            i++;
            msgBody[i] = (byte)triggerParam.StartCondition;
            i++;
            // Copies from index 1 and stops two bytes before the end, which drops the frame's
            // first byte and its last two bytes; the query parser puts MessageFrame.MsgHeader back
            // at the front.
            Array.Copy(command, 1, msgBody, i, command.Length - 3);
            i += command.Length - 3;
            msgBody[i] = (byte)triggerParam.StopCondition;
            i++;
            msgBody[i] = (byte)(triggerParam.StopTime >> 8);
            i++;
            msgBody[i] = (byte)(triggerParam.StopTime & 0xff);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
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

    /// <summary>
    /// The constructor keeps the raw frame in rxData, while the properties read msgBody: byte 0 is
    /// the port, byte 1 the level, and bytes 2–9 the timestamp.
    /// </summary>
    internal class GpiTriggerStartResponse : BaseMessageNotification
    {
        public GpiTriggerStartResponse()
        {
        }

        public GpiTriggerStartResponse(byte[] rxBuff)
        {
            rxData = rxBuff;
        }

        public GpioParameter.GpioPort GpiPort
        {
            get
            {
                // Missing bytes give defaults: Port1, Low, or DateTime.MinValue for a body shorter
                // than ten bytes. The port byte is cast as is, without the minus-one offset
                // GpiQuery applies.
                GpioParameter.GpioPort result = GpioParameter.GpioPort.Port1;
                if (msgBody.Length < 1)
                    return result;
                result = (GpioParameter.GpioPort)msgBody[0];
                return result;
            }
        }

        public GpioParameter.GpioLevel Level
        {
            get
            {
                GpioParameter.GpioLevel result = GpioParameter.GpioLevel.Low;
                if (msgBody.Length < 2)
                    return result;
                result = (GpioParameter.GpioLevel)msgBody[1];
                return result;
            }
        }

        public DateTime UTC
        {
            get
            {
                DateTime value = DateTime.MinValue;
                if (msgBody.Length < 10)
                    return value;
                // Seconds (since 1970) and microseconds are each 4 bytes big-endian, unsigned.
                uint sec = (uint)((msgBody[2] << 24) + (msgBody[3] << 16) + (msgBody[4] << 8) + msgBody[5]);
                uint microsec = (uint)((msgBody[6] << 24) + (msgBody[7] << 16) + (msgBody[8] << 8) + msgBody[9]);
                // Converts to 100 ns ticks: seconds × 10^7 plus microseconds × 10, counted from
                // 1970-01-01 (Unix epoch).
                Int64 utc = sec * (Int64)10000000 + ((Int64)microsec) * 10;

                // For example sec = 1 and microsec = 500000 give 15,000,000 ticks, which is 1.5
                // seconds after the epoch, and the result is marked as Utc.
                value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(utc);

                return value;
            }
        }
    }

    /// <summary>
    /// Same layout and parsing as GpiTriggerStartResponse, with the same defaults for short bodies.
    /// </summary>
    internal class GpiTriggerStopResponse : BaseMessageNotification
    {
        public GpiTriggerStopResponse()
        {
        }

        public GpiTriggerStopResponse(byte[] rxBuff)
        {
            rxData = rxBuff;
        }

        public GpioParameter.GpioPort GpiPort
        {
            get
            {
                GpioParameter.GpioPort result = GpioParameter.GpioPort.Port1;
                if (msgBody.Length < 1)
                    return result;
                result = (GpioParameter.GpioPort)msgBody[0];
                return result;
            }
        }

        public GpioParameter.GpioLevel Level
        {
            get
            {
                GpioParameter.GpioLevel result = GpioParameter.GpioLevel.Low;
                if (msgBody.Length < 2)
                    return result;
                result = (GpioParameter.GpioLevel)msgBody[1];
                return result;
            }
        }

        public DateTime UTC
        {
            get
            {
                DateTime value = DateTime.MinValue;
                if (msgBody.Length < 10)
                    return value;
                // Seconds and microseconds are two big-endian unsigned four-byte values in bytes
                // 2–9. The (Int64) cast below makes the tick product 64-bit, so large second
                // counts are not truncated to 32 bits.
                uint sec = (uint)((msgBody[2] << 24) + (msgBody[3] << 16) + (msgBody[4] << 8) + msgBody[5]);
                uint microsec = (uint)((msgBody[6] << 24) + (msgBody[7] << 16) + (msgBody[8] << 8) + msgBody[9]);
                Int64 utc = sec * (Int64)10000000 + ((Int64)microsec) * 10;

                value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(utc);

                return value;
            }
        }
    }

    /// <summary>
    /// The request body is the single port byte, so GPI1 is sent as 0.
    /// </summary>
    internal class MsgGpiTriggerQuery : BaseMessage
    {
        public MsgGpiTriggerQuery(GpiTrigerParameter.GpiPort port) 
        {
            msgBody = new byte[] { (byte)port };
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

            public GpiTrigerParameter GpiTriggerParam
            {
                get
                {
                    // The reply carries no port byte, so Port stays at its default GPI1 in the
                    // returned object.
                    GpiTrigerParameter result = new GpiTrigerParameter();
                    // Unlike the other parsers here, this getter checks no length: the reply must
                    // hold 1 + 2 + len + 1 + 2 bytes, or an IndexOutOfRangeException is thrown.
                    int count = 0;
                    result.StartCondition = (GpiTrigerParameter.TriggerStartCondition)buff[count];
                    count++;
                    // Big-endian count of embedded message bytes that follow, e.g. 00 07 means
                    // seven bytes.
                    int len = (buff[count] << 8) + buff[count + 1];
                    count += 2;
                    // Leaves one byte in front for the header and two zero bytes at the end,
                    // matching the three bytes the config constructor strips.
                    byte[] msg = new byte[len + 3];
                    msg[0] = MessageFrame.MsgHeader;
                    Array.Copy(buff, count, msg, 1, len);
                    count += len;
                    result.Msg = parseMessage(msg);
                    result.StopCondition = (GpiTrigerParameter.TriggerStopCondition)buff[count];
                    count++;
                    result.StopTime = (ushort)((buff[count] << 8) + buff[count + 1]);
                    return result;
                }
            }

            private IMessage parseMessage(byte[] recvMsg)
            {
                IMessage result = null;
                return result;
            }
        }
    }
}
