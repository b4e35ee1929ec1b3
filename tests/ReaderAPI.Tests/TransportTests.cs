using ReaderAPI;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// USB HID: 此处没有 HID 设备, USB 连接走到它自己的 "无设备" 结果
    /// </summary>
    public class TransportTests
    {
        [Fact]
        public void Usb_NoDevice_ConnectReturnsFalse()
        {
            CommonReader reader = new CommonReader(TestEnv.AddReader("CRP", "1003:9249", null, "USBClient"));
            string err;
            Assert.False(reader.Connect(out err));
            Assert.False(string.IsNullOrEmpty(err));
            reader.Disconnect(out err);
        }
    }
}
