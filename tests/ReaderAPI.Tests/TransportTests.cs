/*
 * Checks two transport paths. A USB reader config with no matching HID device must fail to connect
 * and give an error text. A TCP link closed by the device must raise OnBrokenNetwork with the
 * reader's name, while a deliberate Disconnect must not.
 */
using ReaderAPI;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// 传输层. USB HID: 此处没有 HID 设备, USB 连接走到它自己的 "无设备" 结果; TCP: 链路断开的通知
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

        [Fact]
        public void Tcp_LinkBroken_RaisesOnBrokenNetwork()
        {
            string broken = null;
            string err;
            CommonReader reader;
            using (var device = TestEnv.Device())
            {
                reader = TestEnv.Reader(device, "CRP");
                reader.OnBrokenNetwork += (name, info) => broken = name;
                Assert.True(reader.Connect(out err), err);
                reader.Disconnect(out err);
                // The reader connects, disconnects and reconnects first, so the null check shows
                // an ordinary Disconnect raises no broken-link event.
                Assert.True(reader.Connect(out err), err);
                Assert.Null(broken);
            }
            // 设备关闭连接
            Assert.True(TestEnv.WaitFor(() => broken != null));
            Assert.Equal(reader.ReaderName, broken);
            reader.Disconnect(out err);
        }
    }
}
