/*
 * Demo console program that sets the config folder from the first argument and connects a
 * CommonReader named by the second. It prints the reader info, then runs an EPC scan for three
 * seconds while a handler prints each reported tag, and finally stops and disconnects. It exits
 * with 2 for a wrong argument count, 1 if connect fails, and 0 otherwise; scan and stop failures
 * are printed but do not change the exit code.
 */
using System;
using System.Threading;
using ReaderAPI;
using ReaderAPI.EntityClass;

namespace ReaderDemo
{
    /// <summary>
    /// 示例: dotnet run --project examples/ReaderDemo -- CONFIG_FOLDER READER_NAME
    /// 连接读写器, 查询信息, 扫描 EPC 几秒并打印每个标签, 停止, 断开.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ReaderDemo CONFIG_FOLDER READER_NAME");
                return 2;
            }
            ConfigFile.SetPath(args[0]);
            CommonReader reader = new CommonReader(args[1]);
            string err;
            if (!reader.Connect(out err))
            {
                Console.WriteLine("Connect failed: " + err);
                return 1;
            }
            Console.WriteLine("Connected, protocol " + reader.Protocol);

            ReaderInfo info = reader.ReaderInfoQuery(out err);
            // Success requires both a non-null result and an empty error string; either check
            // failing prints the error text instead.
            if (info != null && err == "")
                Console.WriteLine("Reader: " + info.Name + ", version " + info.Version + ", powered on " + info.PoweredOnTime + " s");
            else
                Console.WriteLine("ReaderInfoQuery: " + err);

            // The handler is attached before ScanEPC so reports that arrive right after the scan
            // starts reach it. A null EPC prints as an empty hex string instead of throwing.
            reader.OnTagDataReceived += (name, tag) =>
                Console.WriteLine("Tag: EPC " + BitConverter.ToString(tag.EPC ?? new byte[0]).Replace("-", "") + ", antenna " + tag.Antenna);
            Console.WriteLine("ScanEPC: " + (reader.ScanEPC(1, true, out err) ? "started" : err));
            // The scan runs while the main thread sleeps for 3000 ms; tags are printed from the
            // event handler during that time.
            Thread.Sleep(3000);
            Console.WriteLine("Stop: " + (reader.Stop(out err) ? "ok" : err));
            // The error from Disconnect is ignored, so "Disconnected" is printed whatever happens.
            reader.Disconnect(out err);
            Console.WriteLine("Disconnected");
            return 0;
        }
    }
}
