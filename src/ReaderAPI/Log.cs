/*
 * Writes each log line through System.Diagnostics.Trace, so where the lines end up depends on the
 * Trace listeners the host configures; the four public methods differ only in the level tag they
 * pass.
 */
using System;
using System.Diagnostics;

namespace ReaderAPI
{
    /**
     * @className：Log.cs
     * @description：日志, 每次调用经 Trace 写一行 (时间、级别、内容)
     */
    static class Log
    {
        public static void Debug(string msg) { Write(LogType.Debug, msg); }

        public static void Info(string msg) { Write(LogType.Info, msg); }

        public static void Error(string msg) { Write(LogType.Error, msg); }

        public static void Fatal(string msg) { Write(LogType.Fatal, msg); }

        private static void Write(LogType type, string msg)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + msg);
        }
    }
}
