// 替代品 (stub): HidLibrary 包在此处的源中没有. 这里只有 Communication/USBClient.cs 调用的成员,
// 以 HidSharp 实现.
using System;

namespace HidLibrary
{
    /// <summary>
    /// 一个 HID 报告: 首字节为报告号, 其后为数据
    /// </summary>
    public class HidReport
    {
        public HidReport(int reportSize)
        {
            Data = new byte[Math.Max(reportSize - 1, 0)];
            ReadStatus = HidDeviceData.ReadStatus.Success;
        }

        internal HidReport(int reportSize, byte[] buff, HidDeviceData.ReadStatus status)
        {
            ReadStatus = status;
            if (buff.Length > 0)
            {
                ReportId = buff[0];
                Data = new byte[buff.Length - 1];
                Array.Copy(buff, 1, Data, 0, Data.Length);
            }
            else
            {
                Data = new byte[0];
            }
        }

        public byte ReportId { get; set; }
        public byte[] Data { get; set; }
        public HidDeviceData.ReadStatus ReadStatus { get; private set; }

        /// <summary>
        /// This stub returns only Data, while HidLibrary's GetBytes puts ReportId in front of the
        /// data.
        /// </summary>
        public byte[] GetBytes()
        {
            return Data;
        }
    }

    public class HidDeviceData
    {
        public enum ReadStatus
        {
            Success,
            WaitTimedOut,
            ReadError
        }
    }
}
