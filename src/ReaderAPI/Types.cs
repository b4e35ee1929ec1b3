/*
 * Holds the shared enums and delegate types of the reader API. These cover protocol versions, port
 * types, message results and log levels, the public event signatures raised to the application,
 * and the internal delegates the core uses to pass notifications, raw buffers and errors between
 * readers and messages.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI
{
    /// <summary>
    /// 协议版本. CRP、LRP、DORMEZO 的值即闸机帧中表示协议的代码 (Gate_PassingMessages).
    /// 协议未知时 CommonReader 按此顺序逐个尝试.
    /// </summary>
    public enum ProtocolVersion
    {
        Unknown = 0,
        CRP = 1,
        LRP = 2,
        DORMEZO = 3,
        /// <summary>
        /// From here the values continue implicitly: GRP is 4, GXP 5, YWG 6, PRP 7, DRP 8 and
        /// ISO180006B 9. Inserting a member would shift every later value.
        /// </summary>
        GRP,
        GXP,
        YWG,
        PRP,
        DRP,
        ISO180006B
    }

    /// <summary>
    /// 端口类型 (配置文件中的名称)
    /// </summary>
    public enum PortType
    {
        /// <summary>
        /// The member names are compared as text, so renaming one changes what the configuration
        /// file must contain.
        /// </summary>
        TcpClient,
        RS232,
        USBClient
    }

    /// <summary>
    /// 消息执行结果
    /// </summary>
    public enum MsgStatusCode
    {
        /// <summary>
        /// VALLEZO messages start at Timeout and read as Success once a reply has been stored.
        /// </summary>
        Success,
        Failed,
        Timeout
    }

    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Error,
        Fatal
    }

    #region 事件委托
    /// <summary>
    /// readerName identifies which reader raised the event, so one handler can serve several
    /// readers.
    /// </summary>
    public delegate void TagDataReceivedHandle(string readerName, RxdTagData tagData);
    public delegate void RxdIrTriggerStateHandle(string readerName, Dictionary<byte, bool> irState);
    public delegate void TriggerRxdDataStateHandle(string readerName, Gate_TriggerRxdDataStateParameter state);
    public delegate void RxdInOutStateHandle(string readerName, Gate_InOutStateParameter state);
    public delegate void RxdGpiTriggerStateHandle(string readerName, Gate_GpiTriggerStateParameter state);
    #endregion
}

namespace ReaderAPI.Core
{
    internal delegate void MessageNotificationReceivedHandle(BaseReader reader, IMessageNotification msg);
    internal delegate void ApiExceptionHandle(ErrInfo e);
    internal delegate void BufferReceivedHandle(BaseReader reader, byte[] buff);
    internal delegate void ErrorMessageHandle(IMessageNotification msg);
}
