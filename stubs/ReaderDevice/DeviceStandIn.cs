// 替代品 (stand-in): 读写器或闸机硬件不在此处, 这里以它代替. 它不懂任何协议:
// 对收到的每一块数据, 取第一条请求前缀与之相符的规则, 回送该规则的应答帧.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ReaderDevice
{
    /// <summary>
    /// 在 127.0.0.1:port 上监听 (一次一个客户端), 按规则应答.
    /// 规则每行一条: "请求十六进制前缀 => 应答十六进制"; 空格忽略, 大小写不限, # 开头与空行跳过.
    /// </summary>
    public class DeviceStandIn : IDisposable
    {
        private readonly List<KeyValuePair<byte[], byte[]>> rules = new List<KeyValuePair<byte[], byte[]>>();
        private readonly TcpListener listener;
        private readonly List<byte[]> received = new List<byte[]>();
        private volatile Socket client;
        private volatile bool stopped;

        /// <summary>
        /// 收到一块数据时 (已写成 "RX 十六进制")
        /// </summary>
        public event Action<string> OnLog;

        public DeviceStandIn(int port, IEnumerable<string> ruleLines)
        {
            foreach (string raw in ruleLines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int arrow = line.IndexOf("=>", StringComparison.Ordinal);
                if (arrow < 0) throw new FormatException("rule without '=>': " + line);
                rules.Add(new KeyValuePair<byte[], byte[]>(FromHex(line.Substring(0, arrow)), FromHex(line.Substring(arrow + 2))));
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 实际监听的端口 (构造时给 0 则由系统分配)
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// 至今收到的数据块
        /// </summary>
        public List<byte[]> Received
        {
            get { lock (received) return received.ToList(); }
        }

        /// <summary>
        /// 主动向当前客户端发送帧 (如读写器主动上报)
        /// </summary>
        public void Send(byte[] data)
        {
            Socket s = client;
            if (s != null) s.Send(data);
        }

        public static byte[] FromHex(string hex)
        {
            string h = new string(hex.Where(c => !char.IsWhiteSpace(c)).ToArray());
            byte[] data = new byte[h.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = byte.Parse(h.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return data;
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                Socket s;
                try
                {
                    s = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                client = s;
                Serve(s);
                client = null;
            }
        }

        private void Serve(Socket s)
        {
            byte[] buff = new byte[4096];
            try
            {
                while (!stopped)
                {
                    int len = s.Receive(buff);
                    if (len <= 0) break;
                    byte[] chunk = buff.Take(len).ToArray();
                    lock (received) received.Add(chunk);
                    if (OnLog != null) OnLog("RX " + BitConverter.ToString(chunk).Replace("-", ""));
                    foreach (KeyValuePair<byte[], byte[]> rule in rules)
                    {
                        if (rule.Key.Length <= chunk.Length && chunk.Take(rule.Key.Length).SequenceEqual(rule.Key))
                        {
                            if (rule.Value.Length > 0) s.Send(rule.Value);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            s.Close();
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            Socket s = client;
            if (s != null) s.Close();
        }
    }
}
