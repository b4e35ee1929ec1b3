/*
 * Collects small helpers shared by the protocol code. They cover hex formatting, XML escaping for
 * configuration values, big-endian byte/int conversion and decoding of an eight-byte timestamp.
 * The last helper both logs an API error and raises BaseReader's exception event.
 */
using System;
using System.Text;
using ReaderAPI.Core;

namespace ReaderAPI
{
    /**
     * @className：Util.cs
     * @description：公共工具方法, 均不抛出异常
     */
    static class Util
    {
        /// <summary>
        /// 字节数组转为大写十六进制字符串, 无分隔符
        /// </summary>
        public static string ConvertByteArrayToHexString(byte[] data)
        {
            // For example, {0x0A, 0xFF} gives "0AFF"; null gives an empty string rather than an
            // exception.
            if (data == null) return "";
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 转义写入配置文件的值 (名称用于 XPath 字面量 [@Name='…'], 故单引号也转义)
        /// </summary>
        public static string XmlStringReplace(string str)
        {
            if (str == null) return null;
            // & is replaced first so that the entities produced by the later replacements are not
            // escaped again: "<" becomes "&lt;", not "&amp;lt;".
            return str.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// XmlStringReplace 的逆操作
        /// </summary>
        public static string XmlString(string str)
        {
            if (str == null) return null;
            // &amp; is decoded last so that an escaped "&amp;lt;" comes back as "&lt;" and not
            // "<", keeping this an exact inverse of XmlStringReplace.
            return str.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
        }

        /// <summary>
        /// 记录日志后触发 BaseReader.OnApiException; msg 为空时取错误码表中的文字
        /// </summary>
        public static void logAndTriggerApiErr(string source, string errCode, string msg, LogType type)
        {
            // Any exception from the lookup, the logging or raising the exception event is
            // swallowed, so reporting an error never throws back into the caller.
            try
            {
                if (string.IsNullOrEmpty(msg))
                {
                    // If the table is not loaded or has no entry, the code itself becomes the
                    // message text.
                    msg = (ErrInfoList.ErrDictionary != null && ErrInfoList.ErrDictionary.ContainsKey(errCode)) ? ErrInfoList.ErrDictionary[errCode] : errCode;
                }
                string text = source + ":" + errCode + ":" + msg;
                switch (type)
                {
                    case LogType.Debug: Log.Debug(text); break;
                    case LogType.Info: Log.Info(text); break;
                    case LogType.Error: Log.Error(text); break;
                    // Fatal and any other value fall through to the Fatal level.
                    default: Log.Fatal(text); break;
                }
                BaseReader.TrigerApiException(new ErrInfo(errCode, msg));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 从 offset 起读4字节, 大端
        /// </summary>
        public static int BytesToInt32(byte[] buff, int offset)
        {
            // For example, bytes 00 00 01 02 at offset give 258.
            return LockBytesToInt(buff, offset, 4);
        }

        /// <summary>
        /// int 转4字节, 大端
        /// </summary>
        public static byte[] Int32ToBytes(int value)
        {
            // For example, 258 gives 00 00 01 02, the inverse of BytesToInt32.
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// int 转4字节, 低字节在前
        /// </summary>
        public static byte[] Int32ToBytesUnReverse(int value)
        {
            // For example, 258 gives 02 01 00 00.
            return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        /// <summary>
        /// 8字节 (大端秒数 + 大端微秒数, 自1970-01-01起) 转为时间, 与 Gate_CtrbUtcTimeConfig 相逆
        /// </summary>
        public static DateTime GetUTC(byte[] time)
        {
            try
            {
                int sec = BytesToInt32(time, 0);
                int usec = BytesToInt32(time, 4);
                // Microseconds are divided by 1000, so anything below a millisecond is dropped:
                // sec 60 and usec 2500 give 60 s plus 2 ms after the epoch. A value AddSeconds
                // cannot represent lands in the catch and yields DateTime.MinValue.
                return new DateTime(1970, 1, 1).AddSeconds(sec).AddMilliseconds(usec / 1000);
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 从 offset 起读 len 字节, 大端
        /// </summary>
        public static int LockBytesToInt(byte[] buff, int offset, int len)
        {
            int value = 0;
            // A null buffer gives 0.
            if (buff == null) return 0;
            // Bytes past the end of the buffer are skipped, not treated as zero, so a short buffer
            // yields a smaller number: {0x01, 0x02} read with len 4 gives 0x0102 = 258, not
            // 0x01020000. With len above 4, the high bytes are shifted out of the int.
            for (int i = offset; i < offset + len && i < buff.Length; i++)
            {
                value = (value << 8) | buff[i];
            }
            return value;
        }
    }
}
