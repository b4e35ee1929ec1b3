// 替代品 (stand-in) 的控制台入口: dotnet run --project stubs/ReaderDevice -- PORT RULES_FILE
using System;
using System.IO;
using System.Threading;

namespace ReaderDevice
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ReaderDevice PORT RULES_FILE");
                return 2;
            }
            DeviceStandIn device = new DeviceStandIn(int.Parse(args[0]), File.ReadAllLines(args[1]));
            device.OnLog += line => Console.WriteLine(line);
            Console.WriteLine("listening on 127.0.0.1:" + device.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
