/*
 * Base class for transports and the core of request and response handling. Transports push
 * received blocks into BufferQueue. process(), running on its own thread, drains that queue and
 * splits the blocks into frames with iProcess. A frame whose message ID matches the single pending
 * request goes to the thread waiting in Send(IMessage, int); every other frame passes through a
 * blocking collection to a dispatcher thread, which decodes it and raises OnMsgReceived or
 * OnBuffReceived. sendLock allows only one request in flight at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace ReaderAPI.Core
{
    /// <summary>
    /// 通讯基类. 传输层把收到的数据放入 BufferQueue; process() 在接收线程中分帧,
    /// 把应答交给等待中的请求, 其余帧解码为消息后由另一线程依次上报.
    /// </summary>
    internal abstract class ICommunication
    {
        /// <summary>
        /// Set by the transports. process() keeps looping while this is true or a request is still
        /// waiting.
        /// </summary>
        public bool isConnected = false;
        /// <summary>
        /// Must be assigned before process() starts, because it is used for framing, reading
        /// message IDs and decoding.
        /// </summary>
        public IProcess iProcess;
        public Thread threadProcess;

        public event Action<IMessageNotification> OnMsgReceived;
        public event Action<byte[]> OnBuffReceived;
        /// <summary>
        /// 连接被对端断开或出错 (不是 Close 关闭的) 时触发, 参数为错误信息
        /// </summary>
        public event Action<string> OnBroken;

        protected void TrigerBroken(string errInfo)
        {
            if (OnBroken != null) OnBroken(errInfo);
        }

        public abstract bool Open(string connStr);
        public abstract void Close();
        /// <summary>
        /// 发送数据, 返回写出的字节数, 失败为0
        /// </summary>
        public abstract int Send(byte[] data);

        #region 接收队列

        private readonly Queue<byte[]> recvQueue = new Queue<byte[]>();
        /// <summary>
        /// Auto-reset: one Set wakes process() once, and process() then drains every queued block.
        /// A block queued during a drain leaves the event set, so at worst the next wake finds an
        /// empty queue and nothing is lost.
        /// </summary>
        private readonly AutoResetEvent recvEvent = new AutoResetEvent(false);

        /// <summary>
        /// 收到的数据块按顺序入队, 并唤醒接收线程
        /// </summary>
        public byte[] BufferQueue
        {
            set
            {
                // A null block is ignored so that it never reaches the parser.
                if (value == null) return;
                lock (recvQueue)
                {
                    recvQueue.Enqueue(value);
                }
                recvEvent.Set();
            }
        }

        #endregion

        #region 请求与应答

        /// <summary>
        /// Holds the one outstanding request: Key is the expected message ID, Frame is the first
        /// matching reply, and Done wakes the waiting sender.
        /// </summary>
        private class PendingRequest
        {
            public uint Key;
            public byte[] Frame;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
        }

        private readonly object sendLock = new object();
        /// <summary>
        /// Marked volatile because the sender thread writes it and process() reads it. Null means
        /// no reply is expected.
        /// </summary>
        private volatile PendingRequest pending;

        /// <summary>
        /// 发送消息; 需要应答时等待消息ID相同的帧, 存入 msg.ReceivedData
        /// </summary>
        public bool Send(IMessage msg, int timeout)
        {
            try
            {
                lock (sendLock)
                {
                    byte[] data = msg.TransmitterData;
                    if (data == null) return false;
                    if (!msg.IsReturn)
                    {
                        // For messages that need no reply, success only requires that every byte
                        // was written.
                        return Send(data) == data.Length;
                    }

                    msg.Clone();
                    PendingRequest req = new PendingRequest();
                    req.Key = msg.MessageID;
                    // pending is published before the bytes are sent, so a fast reply cannot
                    // arrive before process() knows to match it.
                    pending = req;
                    try
                    {
                        if (Send(data) != data.Length)
                        {
                            return false;
                        }
                        // If the wait times out or no frame was stored, ReceivedData is not
                        // assigned.
                        if (req.Done.WaitOne(timeout) && req.Frame != null)
                        {
                            msg.ReceivedData = req.Frame;
                        }
                    }
                    finally
                    {
                        // Cleared in finally, so a reply that arrives late (after a timeout or
                        // failed send) is routed as a notification instead.
                        pending = null;
                    }
                    // The result comes from the message's StatusCode, not from whether a reply
                    // arrived.
                    return msg.StatusCode == MsgStatusCode.Success;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Send:" + ex.Message);
                return false;
            }
        }

        #endregion

        #region 接收线程

        /// <summary>
        /// 接收线程: 连接关闭且无等待中的请求时自行结束
        /// </summary>
        public void process()
        {
            // Unbounded hand-off between this thread and the dispatcher, so a slow event handler
            // never delays matching replies.
            BlockingCollection<byte[]> notifications = new BlockingCollection<byte[]>();
            Thread dispatcher = new Thread(() => Dispatch(notifications));
            dispatcher.IsBackground = true;
            dispatcher.Start();
            try
            {
                while (isConnected || pending != null)
                {
                    // The 100 ms wait means the loop condition is rechecked at least this often,
                    // even when no data arrives.
                    recvEvent.WaitOne(100);
                    while (true)
                    {
                        byte[] chunk;
                        lock (recvQueue)
                        {
                            if (recvQueue.Count == 0) break;
                            chunk = recvQueue.Dequeue();
                        }
                        List<byte[]> frames;
                        iProcess.Parse(chunk, out frames);
                        foreach (byte[] frame in frames)
                        {
                            PendingRequest req = pending;
                            // The check req.Frame == null lets only the first matching frame
                            // answer a request; later frames with the same ID become
                            // notifications.
                            if (req != null && req.Frame == null && iProcess.GetMessageID(frame) == req.Key)
                            {
                                req.Frame = frame;
                                req.Done.Set();
                            }
                            else
                            {
                                notifications.Add(frame);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("process:" + ex.Message);
            }
            finally
            {
                // CompleteAdding ends the dispatcher's enumeration once the already queued frames
                // are delivered, so the dispatcher thread exits after this one.
                notifications.CompleteAdding();
            }
        }

        /// <summary>
        /// 依次上报主动帧; 事件处理中可再发送并等待应答, 不阻塞接收线程
        /// </summary>
        private void Dispatch(BlockingCollection<byte[]> notifications)
        {
            // Frames are delivered in arrival order on this single thread. Because it is not the
            // process() thread, a handler can call Send and wait for the reply.
            foreach (byte[] frame in notifications.GetConsumingEnumerable())
            {
                IMessageNotification msg = null;
                try
                {
                    // A decode failure is only logged and leaves msg null, so the raw frame goes
                    // to OnBuffReceived instead.
                    msg = iProcess.ParseMessageNotification(frame);
                }
                catch (Exception ex)
                {
                    Log.Debug("ParseMessageNotification:" + ex.Message);
                }
                try
                {
                    if (msg != null)
                    {
                        if (OnMsgReceived != null) OnMsgReceived(msg);
                    }
                    else if (OnBuffReceived != null)
                    {
                        OnBuffReceived(frame);
                    }
                }
                catch (Exception ex)
                {
                    // Handler exceptions are caught so that one failing handler does not stop
                    // delivery of later frames.
                    Log.Error("OnMsgReceived:" + ex.Message);
                }
            }
        }

        #endregion
    }
}
