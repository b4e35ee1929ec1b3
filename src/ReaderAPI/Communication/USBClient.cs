/*
 * Talks to a USB HID device picked by vendor and product id: it opens the device, polls it for
 * input reports and writes commands out as output reports. Open reads "vid:pid" from the
 * connection string and opens the first matching device that will open. It then starts a 100 ms
 * timer and reopens the device. On each timer tick, Timer_Elapsed requests a report, and
 * OnDataRecived passes the report's bytes on through the inherited BufferQueue. Send and the timer
 * callbacks share targetDevice and isConnected, and Send serializes its writes on lockObj. Close
 * stops the timer before it closes the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HidLibrary;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using System.Timers;

namespace ReaderAPI.Communication
{
    class USBClient : ICommunication
    {
        /// <summary>
        /// 目标设备
        /// </summary>
        private HidDevice targetDevice;
        /// <summary>
        /// 定时接收数据
        /// </summary>
        private Timer timer;
        /// <summary>
        /// USB连接
        /// </summary>
        private int vid = 1003;
        /// <summary>
        /// These defaults last only until Open runs, which always takes vid from the connection
        /// string and takes pid when the string has a second part.
        /// </summary>
        private int pid = 9249;
        /// <summary>
        /// 使用的Vid和Pid构造一个USB实例
        /// </summary>
        /// <param name="vid"></param>
        /// <param name="pid"></param>
        public USBClient(int vid, int pid)
        {
            // Open always reassigns vid from the connection string, so the values set here only
            // last until the first Open call.
            this.vid = vid;
            this.pid = pid;
        }
        /// <summary>
        /// 默认的Vid和Pid构造一个USB实例
        /// </summary>
        public USBClient()
        {

        }
        /// <summary>
        /// Guards Send so that only one CreateReport/WriteReport sequence runs at a time when
        /// several threads send.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// 关闭服务。
        /// </summary>
        public override void Close()
        {
            // The timer is stopped first so that no further reads are queued. The connection is
            // marked closed so that the receive thread ends.
            isConnected = false;
            if (timer != null)
            {
                // After Stop, a tick already in flight finds the device closed or null in
                // Timer_Elapsed and does nothing.
                timer.Stop();
                timer = null;
            }

            if (targetDevice != null)
            {
                if (targetDevice.IsOpen)
                {
                    targetDevice.CloseDevice();
                    targetDevice = null;
                }
            }
        }

        /// <summary>
        /// 打开服务。
        /// </summary>
        /// <param name="connString"></param>
        /// <returns></returns>
        public override bool Open(string connString)
        {
            // Split always yields at least one element, so vid is always parsed from args[0]. A
            // non-numeric part, such as an empty string, throws a FormatException from
            // Convert.ToInt32.
            string[] args = connString.Split(':');
            if (args.Length >= 1)
            {
                vid = Convert.ToInt32(args[0]);
            }
            if (args.Length >= 2)
            {
                pid = Convert.ToInt32(args[1]);
            }
            List<HidDevice> hidDeviceList = HidDevices.Enumerate().Where(x => x.Attributes.VendorId == vid && x.Attributes.ProductId == pid).ToList();
            if (hidDeviceList == null || hidDeviceList.Count == 0)
            {
                isConnected = false;
                Log.Info("USB连接失败");
            }
            else
            {
                // Matches are tried in enumeration order. The first one that reports IsOpen after
                // OpenDevice becomes the target, and each one that fails is closed again.
                foreach (HidDevice device in hidDeviceList)
                {
                    device.OpenDevice();
                    if (device.IsOpen)
                    {
                        Console.WriteLine("打开了");
                        targetDevice = device;
                        break;
                    }
                    device.CloseDevice();
                }
                //如果打开就开启定时读数据
                if (targetDevice != null)
                {
                    // The timer starts before the close and reopen below. Timer_Elapsed checks
                    // IsOpen, so a tick that lands during the reopen skips its read.
                    timer = new System.Timers.Timer();
                    timer.Interval = 100;
                    timer.Elapsed += Timer_Elapsed;
                    timer.Start();
                    targetDevice.CloseDevice();
                    targetDevice.OpenDevice();
                    Log.Info("USB连接成功");
                    // The connected state reflects the reopen, not the first open; a failed
                    // reopen stops the poll timer again.
                    isConnected = targetDevice.IsOpen;
                    if (!isConnected)
                    {
                        Close();
                    }
                }
                else
                {
                    isConnected = false;
                    Log.Info("USB连接失败");
                }
            }
            return isConnected;

        }
        /// <summary>
        /// 定时读数据事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //发送事件收数据
            if (targetDevice != null && targetDevice.IsOpen)
            {
                // Each tick asks for one report, and HidLibrary calls OnDataRecived with the
                // result.
                targetDevice.ReadReport(OnDataRecived);
            }

        }
        /// <summary>
        /// 处理接收到的数据
        /// </summary>
        /// <param name="report"></param>
        private void OnDataRecived(HidReport report)
        {
            //此句必须，否则接收会出错，便可以通讯多次
            if (report.ReadStatus == HidDeviceData.ReadStatus.Success && report != null)
            {
                // Only reads with a Success status reach this point, so failed or timed-out reads
                // never touch BufferQueue.
                byte[] reportBuffer = report.GetBytes();
                Console.WriteLine("USB接收到的数据长度:" + reportBuffer.Length);
                Console.WriteLine(Util.ConvertByteArrayToHexString(reportBuffer));
                BufferQueue = reportBuffer;
            }

        }
        /// <summary>
        /// 发送数据。
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override int Send(byte[] data)
        {
            Console.WriteLine("USB发送的信息");
            Console.WriteLine(Util.ConvertByteArrayToHexString(data));
            // This checks the device's IsConnected state, not IsOpen. A missing or unplugged
            // device marks the client disconnected and returns 0 without writing.
            if (targetDevice == null || (targetDevice != null && !targetDevice.IsConnected))
            {
                isConnected = false;
                Log.Error("USB:发送信息失败，端口已关闭");
                return 0;
            }
            if (data != null)
            {
                lock (lockObj)
                {
                    try
                    {
                        string dataStr = Util.ConvertByteArrayToHexString(data);
                        Console.WriteLine("USB发送的数据:" + dataStr);
                        Console.WriteLine("数据的长度:" + dataStr.Length);
                        HidReport report = targetDevice.CreateReport();
                        // The caller's bytes become the report payload as one unit, and Send never
                        // splits data across several reports.
                        report.Data = data;
                        bool bResult = targetDevice.WriteReport(report);
                        if (bResult)
                        {
                            Log.Info("指令发送成功");
                        }
                        else
                        { 
                            Log.Error("指令发送失败");
                        }
                        Log.Debug("USB:TXD[" + Util.ConvertByteArrayToHexString(data) + "]");
                        // Returns data.Length only when WriteReport succeeded. A return of 0 means
                        // a failed write, null data, no connected device or an exception.
                        return bResult ? data.Length : 0;
                    }
                    catch (Exception e)
                    {
                        // The exception is only logged, and control falls through to the final
                        // return 0.
                        Log.Error("USB:" + e.Message);
                    }
                }
            }
            else
            {
                Log.Error("USB:指令发送失败");
            }
            return 0;
        }
    }
}
