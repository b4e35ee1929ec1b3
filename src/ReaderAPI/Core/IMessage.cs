/*
 * Defines two message contracts. IMessageNotification carries the received bytes, message ID,
 * status and error text of a reply or unsolicited report. IMessage adds the outgoing bytes and the
 * reply flag that ICommunication.Send checks before waiting for a matching ID.
 */
namespace ReaderAPI.Core
{
    /// <summary>
    /// 读写器发来的消息 (应答或主动上报)
    /// </summary>
    internal interface IMessageNotification
    {
        byte[] ReceivedData { get; set; }
        uint MessageID { get; }
        MsgStatusCode StatusCode { get; set; }
        string ErrInfo { get; }
        string GetMessageType();
        IMessageNotification Clone();
    }

    /// <summary>
    /// 发往读写器的消息
    /// </summary>
    internal interface IMessage : IMessageNotification
    {
        /// <summary>
        /// 是否等待应答
        /// </summary>
        bool IsReturn { get; set; }
        /// <summary>
        /// 等待应答的时间 (毫秒)
        /// </summary>
        int Timeout { get; set; }
        byte[] TransmitterData { get; set; }
        byte[] FromXml(string xmlStr);
        void TrigerOnExecuting(object obj);
        void TrigerOnExecuted(object obj);
    }
}
