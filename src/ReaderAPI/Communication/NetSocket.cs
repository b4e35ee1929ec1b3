/*
 * TCP transport for ICommunication. Open parses "ip:port", waits at most one second for the
 * connection, then starts a background thread that copies each received block into BufferQueue.
 * Send writes directly to the current socket. Close clears the socket field before shutting the
 * socket down, so the receive thread sees a different socket and ends without raising OnBroken; a
 * connection that drops on its own does raise it.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using ReaderAPI.Core;

namespace ReaderAPI.Communication
{
    /// <summary>
    /// TCP 传输, 连接串为 "ip:port". 收到的数据由接收线程放入 BufferQueue.
    /// </summary>
    class NetSocket : ICommunication
    {
        /// <summary>
        /// 连接超时 (毫秒); 协议未知时会逐个协议尝试连接, 故取短值
        /// </summary>
        private const int ConnectTimeout = 1000;
        /// <summary>
        /// This field is set only after a connect succeeds and is cleared by Close. Send and
        /// ReceiveLoop both compare against it.
        /// </summary>
        private Socket socket;
        /// <summary>
        /// Scratch buffer for the receive thread. Each block is copied out before it is queued, so
        /// the buffer can be reused for the next Receive.
        /// </summary>
        private readonly byte[] recvBuff = new byte[4096];

        public NetSocket()
        {
        }

        public override bool Open(string connStr)
        {
            try
            {
                // A string without ':' or with a non-numeric port throws here; the catch below
                // turns that into a false result.
                string[] args = connStr.Split(':');
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IAsyncResult ar = s.BeginConnect(args[0], int.Parse(args[1]), null, null);
                // WaitOne returns false when the 1000 ms timeout expires; Connected is false when
                // the attempt finished but failed.
                if (!ar.AsyncWaitHandle.WaitOne(ConnectTimeout) || !s.Connected)
                {
                    s.Close();
                    Log.Error("TCP:连接失败 " + connStr);
                    return false;
                }
                s.EndConnect(ar);
                socket = s;
                isConnected = true;
                // 独立的接收线程: 不占线程池, 应答不会因线程池忙而迟到
                new Thread(ReceiveLoop) { IsBackground = true }.Start(socket);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("TCP:" + ex.Message);
                isConnected = false;
                return false;
            }
        }

        private void ReceiveLoop(object state)
        {
            Socket s = (Socket)state;
            string errInfo = "TCP:连接已断开";
            try
            {
                while (true)
                {
                    // Receive returns 0 when the peer closes the connection normally, which ends
                    // the loop.
                    int len = s.Receive(recvBuff);
                    if (len <= 0)
                    {
                        break;
                    }
                    byte[] data = new byte[len];
                    Array.Copy(recvBuff, data, len);
                    Log.Debug("TCP:RXD[" + Util.ConvertByteArrayToHexString(data) + "]");
                    BufferQueue = data;
                }
            }
            catch (Exception ex)
            {
                errInfo = "TCP:" + ex.Message;
            }
            // This flag is cleared however the loop ends (peer close, error or local Close), so
            // process() can stop once no request is waiting.
            isConnected = false;
            // socket 仍是这一连接: 不是 Close 关闭的, 是链路断了
            if (socket == s)
            {
                TrigerBroken(errInfo);
            }
        }

        public override void Close()
        {
            isConnected = false;
            Socket s = socket;
            // The field is cleared before the socket is closed so that the receive thread's socket
            // == s check fails and a local Close raises no OnBroken.
            socket = null;
            if (s != null)
            {
                try
                {
                    // Shutdown can throw if the link is already down; the exception is ignored so
                    // that Close still runs.
                    s.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                s.Close();
            }
        }

        public override int Send(byte[] data)
        {
            Socket s = socket;
            if (s == null || data == null)
            {
                return 0;
            }
            try
            {
                Log.Debug("TCP:TXD[" + Util.ConvertByteArrayToHexString(data) + "]");
                return s.Send(data);
            }
            catch (Exception ex)
            {
                Log.Error("TCP:" + ex.Message);
                // A failed write marks the link down without raising OnBroken. Returning 0 makes
                // ICommunication.Send treat the send as failed.
                isConnected = false;
                return 0;
            }
        }
    }
}
