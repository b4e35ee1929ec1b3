// 替代品 (stub): HidLibrary 包在此处的源中没有. 这里只有 Communication/USBClient.cs 调用的成员,
// 以 HidSharp 实现.
using System;
using System.Linq;
using System.Threading.Tasks;
using HidSharp;

namespace HidLibrary
{
    /// <summary>
    /// 一个 HID 设备: 打开、关闭、读写报告
    /// </summary>
    public class HidDevice
    {
        private readonly HidSharp.HidDevice device;
        private HidStream stream;

        internal HidDevice(HidSharp.HidDevice device)
        {
            this.device = device;
            Attributes = new HidDeviceAttributes(device.VendorID, device.ProductID);
        }

        public HidDeviceAttributes Attributes { get; private set; }

        public bool IsOpen
        {
            get { return stream != null; }
        }

        /// <summary>
        /// Unlike HidLibrary, whose IsConnected only checks that the device is still attached, this
        /// stub also reports false until OpenDevice has succeeded.
        /// </summary>
        public bool IsConnected
        {
            get { return stream != null && DeviceList.Local.GetHidDevices(device.VendorID, device.ProductID).Any(d => d.DevicePath == device.DevicePath); }
        }

        public void OpenDevice()
        {
            HidStream s;
            if (stream == null && device.TryOpen(out s))
            {
                stream = s;
            }
        }

        public void CloseDevice()
        {
            HidStream s = stream;
            stream = null;
            if (s != null) s.Close();
        }

        public HidReport CreateReport()
        {
            return new HidReport(device.GetMaxOutputReportLength());
        }

        public bool WriteReport(HidReport report)
        {
            try
            {
                byte[] buff = new byte[device.GetMaxOutputReportLength()];
                buff[0] = report.ReportId;
                Array.Copy(report.Data, 0, buff, 1, Math.Min(report.Data.Length, buff.Length - 1));
                stream.Write(buff);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 异步读一个输入报告, 读完后回调
        /// </summary>
        public void ReadReport(Action<HidReport> callback)
        {
            HidStream s = stream;
            if (s == null) return;
            Task.Run(() =>
            {
                HidReport report;
                try
                {
                    byte[] buff = s.Read();
                    report = new HidReport(buff.Length, buff, HidDeviceData.ReadStatus.Success);
                }
                catch (TimeoutException)
                {
                    report = new HidReport(0, new byte[0], HidDeviceData.ReadStatus.WaitTimedOut);
                }
                catch (Exception)
                {
                    report = new HidReport(0, new byte[0], HidDeviceData.ReadStatus.ReadError);
                }
                callback(report);
            });
        }
    }

    public class HidDeviceAttributes
    {
        public HidDeviceAttributes(int vendorId, int productId)
        {
            VendorId = vendorId;
            ProductId = productId;
        }

        public int VendorId { get; private set; }
        public int ProductId { get; private set; }
    }
}
