/*
 * Defines GPI trigger settings and the messages that write them, read them back and report trigger
 * events. GpiTrigerParameter holds a port, start and stop conditions, a stop delay and an embedded
 * command in Msg. MsgGpiTriggerConfig packs these into one body and splices in the bytes that the
 * embedded command transmits. MsgGpiTriggerQuery asks for one port's settings and unpacks a reply
 * that holds the start condition, a length-prefixed command, the stop condition and the stop time.
 * GpiTriggerStartResponse and GpiTriggerStopResponse decode notification bodies into a port, a
 * level and a UTC timestamp.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// Gpi触发参数
    /// </summary>
    public class GpiTrigerParameter
    {
        /// <summary>
        /// Gpi接口
        /// </summary>
        public enum GpiPort
        {
            /// <summary>
            /// GPI1端口
            /// </summary>
            GPI1,
            /// <summary>
            /// GPI2端口
            /// </summary>
            GPI2,
            /// <summary>
            /// GPI3端口
            /// </summary>
            GPI3,
            /// <summary>
            /// GPI4端口
            /// </summary>
            GPI4
        }

        /// <summary>
        /// 启动触发条件
        /// </summary>
        public enum TriggerStartCondition
        {
            /// <summary>
            /// 禁止
            /// </summary>
            Disable,
            /// <summary>
            /// 低电平
            /// </summary>
            LowLevel,
            /// <summary>
            /// 高电平
            /// </summary>
            HighLevel,
            /// <summary>
            /// 上升沿
            /// </summary>
            RisingEdge,
            /// <summary>
            /// 下降沿
            /// </summary>
            FallingEdge,
            /// <summary>
            /// 电平变化
            /// </summary>
            AnyEdge
        }
        /// <summary>
        /// 终止触发条件
        /// </summary>
        public enum TriggerStopCondition
        {
            /// <summary>
            /// 持续
            /// </summary>
            HoldOn,
            /// <summary>
            /// 低电平
            /// </summary>
            LowLevel,
            /// <summary>
            /// 高电平
            /// </summary>
            HighLevel,
            /// <summary>
            /// 上升沿
            /// </summary>
            RisingEdge,
            /// <summary>
            /// 下降沿
            /// </summary>
            FallingEdge,
            /// <summary>
            /// 延时
            /// </summary>
            Delay
        }

        /// <summary>
        /// Gpi接口
        /// </summary>
        public GpiTrigerParameter.GpiPort Port;

        /// <summary>
        /// 启动触发条件
        /// </summary>
        public GpiTrigerParameter.TriggerStartCondition StartCondition;

        /// <summary>
        /// Holds the command carried inside the trigger settings. It must be non-null before
        /// MsgGpiTriggerConfig is built, because that constructor reads its TransmitterData.
        /// </summary>
        internal IMessage Msg;

        /// <summary>
        /// 终止触发
        /// </summary>
        public GpiTrigerParameter.TriggerStopCondition StopCondition;

        /// <summary>
        /// 终止延时, 以两字节大端发送
        /// </summary>
        public UInt16 StopTime;

    }

    /// <summary>
    /// 设置GPI触发参数指令
    /// </summary>
    class MsgGpiTriggerConfig : BaseMessage
    {
        /// <summary>
        /// 构造设置GPI触发参数指令
        /// </summary>
        /// <param name="triggerParam"></param>
        public MsgGpiTriggerConfig(GpiTrigerParameter triggerParam)
        {
            // Only bytes 1 through Length-3 of the embedded frame are kept; its first byte and
            // last two bytes are dropped. The frame must therefore hold at least 3 bytes, or the
            // copy length turns negative.
            Byte[] bodyMsg = triggerParam.Msg.TransmitterData;
            // The body is 2 header bytes, the Length-3 command bytes, the stop byte and 2
            // stop-time bytes, which is Length+2 in all. Example: a 10-byte frame gives a 12-byte
            // body, with the copied bytes at indexes 2 to 8, the stop condition at 9 and the stop
            // time at 10 and 11.
            msgBody = new byte[5 + bodyMsg.Length - 3];
            int i = 0;

            // Port and start condition go out as their enum ordinals cast to bytes. For example,
            // GPI3 is sent as 2 and RisingEdge as 3.
            msgBody[i] = (byte)triggerParam.Port;
            i++;

            msgBody[i] = (byte)triggerParam.StartCondition;
            i++;

            Array.Copy(bodyMsg, 1, msgBody, i, bodyMsg.Length - 3);
            i += bodyMsg.Length - 3;

            // The stop condition follows the copied command directly, with no length field in
            // between.
            msgBody[i] = (byte)triggerParam.StopCondition;
            i++;

            // StopTime goes out big-endian in the last two bytes.
            msgBody[i] = (byte)(triggerParam.StopTime >> 8);
            msgBody[i + 1] = (byte)triggerParam.StopTime;
        }

        /// <summary>
        /// 获取指令执行状态
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                // When there is no reply the result is Timeout; otherwise only the first body byte
                // decides, and 0 means Success.
                if (rxData == null)
                    return MsgStatusCode.Timeout;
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

        /// <summary>
        /// 对返回信息进行解析
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        /// <summary>
        /// 返回信息解析类 
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {

            }

            /// <summary>
            /// 配置结果，为0表示配置是成功的，为非0表示配置失败
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // An empty buffer yields 0 and so counts as Success.
                    byte res = 0;
                    if (buff.Length >= 1)
                    {
                        res = buff[0];
                    }
                    return res;
                }
            }
        }

    }

    /// <summary>
    /// Decodes the notification sent when a GPI trigger starts. Byte 0 is the port, byte 1 is the
    /// level, and bytes 2 to 9 hold the timestamp read by UTC.
    /// </summary>
    class GpiTriggerStartResponse : BaseMessageNotification
    {
        public GpiTriggerStartResponse()
            : base()
        {
        }

        /// <summary>
        /// 接收数据的构造函数 
        /// </summary>
        /// <param name="rxBuff">接收的数据缓冲区</param>
        public GpiTriggerStartResponse(byte[] rxBuff)
            : base()
        {
            // Only rxData is set here; the properties below read msgBody.
            rxData = rxBuff;
        }

        public GpioParameter.GpioPort GpiPort
        {
            get
            {
                // An empty body gives Port1. Byte 0 is cast directly to GpioPort, so 0 is Port1,
                // whereas MsgGpiQuery numbers its ports from 1.
                GpioParameter.GpioPort res = GpioParameter.GpioPort.Port1;
                if (msgBody.Length >= 1)
                {
                    res = (GpioParameter.GpioPort)msgBody[0];
                }
                return res;
            }
        }

        public GpioParameter.GpioLevel Level
        {
            get
            {
                // Level byte: 0 is Low and 1 is High. A body shorter than 2 bytes gives Low.
                GpioParameter.GpioLevel res = GpioParameter.GpioLevel.Low;
                if (msgBody.Length >= 2)
                {
                    res = (GpioParameter.GpioLevel)msgBody[1];
                }
                return res;
            }
        }

        /// <summary>
        /// The timestamp follows the port and level bytes: big-endian seconds since 1970-01-01 UTC in
        /// bytes 2 to 5, then milliseconds in bytes 6 to 9.
        /// </summary>
        public DateTime UTC 
        {
            get
            {
                DateTime res = DateTime.MinValue;
                // A body shorter than 10 bytes gives DateTime.MinValue.
                if (msgBody.Length >= 10)
                {
                    int seconds = ((msgBody[2] << 24) + (msgBody[3] << 16) + (msgBody[4] << 8) + msgBody[5]);
                    // The milliseconds are a full 32-bit field added on top of the seconds, so 0 s
                    // with 2500 ms also gives 00:00:02.5.
                    int milliseconds = ((msgBody[6] << 24) + (msgBody[7] << 16) + (msgBody[8] << 8) + msgBody[9]);
                    // Seconds and milliseconds are turned into 100-ns ticks counted from 1970-01-01:
                    // 1 second and 500 ms give 15,000,000 ticks, 1970-01-01 00:00:01.5 UTC.
                    Int64 ticks = seconds * ((Int64)10000000) + milliseconds * ((Int64)10000);
                    res = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(ticks);
                }
                return res;
            }
        }
    }

    /// <summary>
    /// Uses the same byte layout and decoding as GpiTriggerStartResponse, for the notification sent
    /// when a trigger stops.
    /// </summary>
    class GpiTriggerStopResponse : BaseMessageNotification
    {
        public GpiTriggerStopResponse()
            : base()
        {
        }

        /// <summary>
        /// 接收数据的构造函数 
        /// </summary>
        /// <param name="rxBuff">接收的数据缓冲区</param>
        public GpiTriggerStopResponse(byte[] rxBuff)
            : base()
        {
            rxData = rxBuff;
        }

        /// <summary>
        /// An empty body gives Port1, and byte 0 is used as the GpioPort ordinal without a
        /// one-based shift.
        /// </summary>
        public GpioParameter.GpioPort GpiPort
        {
            get
            {
                GpioParameter.GpioPort res = GpioParameter.GpioPort.Port1;
                if (msgBody.Length >= 1)
                {
                    res = (GpioParameter.GpioPort)msgBody[0];
                }
                return res;
            }
        }

        public GpioParameter.GpioLevel Level
        {
            get
            {
                // A body shorter than 2 bytes gives Low; otherwise byte 1 is cast with 0 as Low
                // and 1 as High.
                GpioParameter.GpioLevel res = GpioParameter.GpioLevel.Low;
                if (msgBody.Length >= 2)
                {
                    res = (GpioParameter.GpioLevel)msgBody[1];
                }
                return res;
            }
        }


        public DateTime UTC
        {
            get
            {
                DateTime res = DateTime.MinValue;
                // The timestamp layout matches GpiTriggerStartResponse.UTC: big-endian seconds in
                // bytes 2 to 5 and milliseconds in bytes 6 to 9. A body shorter than 10 bytes
                // gives DateTime.MinValue.
                if (msgBody.Length >= 10)
                {
                    int seconds = ((msgBody[2] << 24) + (msgBody[3] << 16) + (msgBody[4] << 8) + msgBody[5]);
                    int milliseconds = ((msgBody[6] << 24) + (msgBody[7] << 16) + (msgBody[8] << 8) + msgBody[9]);
                    // Example: 60 seconds and 250 ms give 600,000,000 + 2,500,000 ticks, which is
                    // 1970-01-01 00:01:00.25 UTC.
                    Int64 ticks = seconds * ((Int64)10000000) + milliseconds * ((Int64)10000);
                    res = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(ticks);
                }
                return res;
            }
        }
    }

    /// <summary>
    /// 查询GPI触发参数指令类
    /// </summary>
    class MsgGpiTriggerQuery : BaseMessage
    {
        /// <summary>
        /// 构造GPI触发参数查询指令
        /// </summary>
        public MsgGpiTriggerQuery(GpiTrigerParameter.GpiPort port)
        {
            // The body is just the port ordinal, where GPI1 is 0 and GPI4 is 3.
            this.msgBody = new byte[1] { (byte)port };
        }

        /// <summary>
        /// 对返回信息进行解析
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        /// <summary>
        /// 返回信息解析类 
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            private IMessage parseMessage(byte[] recvMsg)
            {
                return null;
            }

            /// <summary>
            /// Gpi触发参数
            /// </summary>
            public GpiTrigerParameter GpiTriggerParam
            {
                get
                {
                    // The reply has the start condition at byte 0 and a big-endian command length
                    // at bytes 1 and 2. The command follows, then the stop condition and a
                    // two-byte stop time. Example: 02 00 03 x y z 05 01 F4 gives HighLevel, a
                    // 3-byte command, Delay and a StopTime of 500.
                    GpiTrigerParameter result = new GpiTrigerParameter();
                    int i = 0;

                    result.StartCondition = (GpiTrigerParameter.TriggerStartCondition)buff[i];
                    i++;

                    int len = (buff[i] << 8) + buff[i + 1];
                    i += 2;

                    // The command is rebuilt into a frame 3 bytes longer than len. 0xAA goes at
                    // index 0, the len bytes follow, and the last two bytes stay zero. In size
                    // this matches the one leading and two trailing bytes that MsgGpiTriggerConfig
                    // drops.
                    Byte[] cmd = new Byte[len + 3];
                    cmd[0] = 0xAA;
                    Array.Copy(buff, i, cmd, 1, len);
                    i += len;

                    result.Msg = parseMessage(cmd);

                    // The stop fields are located only through the length read from bytes 1 and 2,
                    // so i must now point just past the command.
                    result.StopCondition = (GpiTrigerParameter.TriggerStopCondition)buff[i];
                    i++;

                    // The stop time is two bytes, big-endian, as the config writes it.
                    result.StopTime = (UInt16)((buff[i] << 8) + buff[i + 1]);

                    return result;
                }
            }
        }
    }
}
