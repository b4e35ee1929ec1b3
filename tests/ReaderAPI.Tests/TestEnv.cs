/*
 * Shared helpers for the reader tests: one temporary config folder for the whole run, unique
 * reader names, scripted devices and hex conversion. AddReader writes a ConfigFileItem into that
 * folder's config. Reader and SerialReader then build a CommonReader from the returned name, over
 * TCP to the device's port or over a socat pseudo-terminal linked to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ReaderAPI;
using ReaderDevice;

// 所有测试共用一个配置文件 (ConfigFile.SetPath 是静态的), 读写不能并行
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ReaderAPI.Tests
{
    /// <summary>
    /// 测试共用: 一个临时配置文件夹 (整个测试程序集一个), 每个测试一个读写器名称,
    /// 以及进程内启动的设备替代品.
    /// </summary>
    static class TestEnv
    {
        /// <summary>
        /// Shared by AddReader and SerialLine and incremented with Interlocked, so reader names and
        /// tty paths never repeat, e.g. "YWG_3" then "tty4".
        /// </summary>
        private static int counter;

        /// <summary>
        /// Set by the type initializer, which runs before AddReader first touches counter.
        /// ConfigFile therefore already points at this folder when the first reader item is
        /// written.
        /// </summary>
        public static readonly string Folder = CreateFolder();

        private static string CreateFolder()
        {
            // A fresh GUID per run keeps config entries from any other run out of this folder.
            string folder = Path.Combine(Path.GetTempPath(), "ReaderAPI.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            ConfigFile.SetPath(folder);
            return folder;
        }

        /// <summary>
        /// 在配置文件中加一个读写器, 返回其名称
        /// </summary>
        public static string AddReader(string protocol, string connStr, string subProtocol = null, string portType = "TcpClient", string rs485Address = null)
        {
            string name = protocol + "_" + Interlocked.Increment(ref counter);
            // The sub-protocol defaults to the protocol name itself.
            ConfigFileItem item = new ConfigFileItem(name, "Group1", portType, protocol, subProtocol ?? protocol, 4, connStr);
            if (rs485Address != null)
            {
                item.IsRs485 = true;
                item.Address = rs485Address;
            }
            new ConfigFile().AddReaderItem(item);
            return name;
        }

        /// <summary>
        /// 启动设备替代品 (系统分配端口), 规则为 "请求前缀 => 应答"
        /// </summary>
        public static DeviceStandIn Device(params string[] rules)
        {
            return new DeviceStandIn(0, rules);
        }

        /// <summary>
        /// 在设备替代品上建一个读写器配置, 返回 CommonReader (尚未连接)
        /// </summary>
        public static CommonReader Reader(DeviceStandIn device, string protocol, string subProtocol = null)
        {
            return new CommonReader(AddReader(protocol, "127.0.0.1:" + device.Port, subProtocol));
        }

        /// <summary>
        /// 以 socat 把一个伪终端接到设备替代品上, 返回串口名 (用毕 Kill 该进程)
        /// </summary>
        public static Process SerialLine(DeviceStandIn device, out string ttyPath)
        {
            ttyPath = Path.Combine(Folder, "tty" + Interlocked.Increment(ref counter));
            // The raw and echo=0 options make the pseudo-terminal pass bytes unchanged and not
            // echo them back to the reader.
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,link=" + ttyPath + ",raw,echo=0 tcp:127.0.0.1:" + device.Port) { UseShellExecute = false });
            // An out parameter cannot be captured by a lambda, hence the local copy.
            string path = ttyPath;
            // socat creates the link asynchronously, so this polls for up to 3 s for the file to
            // appear before the path is used.
            WaitFor(() => File.Exists(path));
            return socat;
        }

        /// <summary>
        /// 在设备替代品上经串口 (socat 伪终端) 建一个读写器配置; rs485Address 不为空时为 RS485
        /// </summary>
        public static CommonReader SerialReader(DeviceStandIn device, string protocol, out Process socat, string rs485Address = null, string subProtocol = null)
        {
            string tty;
            socat = SerialLine(device, out tty);
            // The connection string is the tty path plus the baud rate, e.g.
            // "<folder>/tty5,115200", and the port type is RS232.
            return new CommonReader(AddReader(protocol, tty + ",115200", subProtocol, "RS232", rs485Address));
        }

        /// <summary>
        /// 等待条件成立 (最多 timeoutMs 毫秒)
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 3000)
        {
            // Polls every 20 ms. After the deadline the condition is checked once more, so even
            // with timeoutMs 0 it is evaluated once.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                if (condition()) return true;
                Thread.Sleep(20);
            }
            return condition();
        }

        public static string Hex(byte[] data)
        {
            // BitConverter gives "E0-04"; removing the dashes yields upper-case "E004", the same
            // form as the hex literals in the tests.
            return BitConverter.ToString(data).Replace("-", "");
        }

        public static byte[] Bytes(string hex)
        {
            return DeviceStandIn.FromHex(hex);
        }
    }
}
