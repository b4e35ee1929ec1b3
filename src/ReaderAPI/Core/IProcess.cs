/*
 * Protocol decoder used by ICommunication: Parse splits bytes into frames, GetMessageID matches
 * replies to requests, and ParseMessageNotification decodes everything else.
 */
using System.Collections.Generic;

namespace ReaderAPI.Core
{
    /// <summary>
    /// 协议解码: 分帧、取消息ID、把主动上报的帧变成消息
    /// </summary>
    internal interface IProcess
    {
        IMessage ConnectMessage { get; }
        IMessage DisconnectMessage { get; }
        void Parse(byte[] buff, out List<byte[]> msgAry);
        uint GetMessageID(byte[] msg);
        IMessageNotification ParseMessageNotification(byte[] recvMsg);
    }
}
