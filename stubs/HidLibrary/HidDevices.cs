// 替代品 (stub): HidLibrary 包在此处的源中没有. 这里只有 Communication/USBClient.cs 调用的成员,
// 以 HidSharp 实现.
using System.Collections.Generic;
using System.Linq;
using HidSharp;

namespace HidLibrary
{
    /// <summary>
    /// 枚举本机的 HID 设备
    /// </summary>
    public static class HidDevices
    {
        public static IEnumerable<HidDevice> Enumerate()
        {
            return DeviceList.Local.GetHidDevices().Select(d => new HidDevice(d)).ToList();
        }
    }
}
