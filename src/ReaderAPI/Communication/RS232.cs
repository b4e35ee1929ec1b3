/*
 * Serial transport for ICommunication. Open parses "port,baud", opens the port with 8 data bits,
 * no parity and one stop bit, then starts a background thread that queues each received block into
 * BufferQueue. Send writes the whole array and reports its length. Close clears the field and
 * closes the port, which ends the receive loop. This transport never raises OnBroken.
 */
using System;
using System.IO.Ports;
using System.Threading;
using ReaderAPI.Core;

namespace ReaderAPI.Communication
{
    /// <summary>
    /// 串口传输, 连接串为 "port,baud". 收到的数据由接收线程放入 BufferQueue.
    /// </summary>
    class RS232 : ICommunication
    {
        private SerialPort serialPort;

        public RS232()
        {
        }

        public override bool Open(string connStr)
        {
            try
            {
                // A string without ',' or with a non-numeric baud rate throws here; the catch
                // turns that into a false result.
                string[] args = connStr.Split(',');
                SerialPort port = new SerialPort(args[0], int.Parse(args[1]), Parity.None, 8, StopBits.One);
                // The short read timeout makes Read return periodically, so the loop rechecks
                // IsOpen soon after Close.
                port.ReadTimeout = 100;
                port.Open();
                serialPort = port;
                isConnected = true;
                new Thread(ReceiveLoop) { IsBackground = true }.Start(port);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("RS232:" + ex.Message);
                isConnected = false;
                return false;
            }
        }

        /// <summary>
        /// 接收线程: 端口关闭后结束
        /// </summary>
        private void ReceiveLoop(object state)
        {
            SerialPort port = (SerialPort)state;
            byte[] buff = new byte[4096];
            // The loop runs until the port is closed or a read fails with anything other than a
            // timeout.
            while (port.IsOpen)
            {
                try
                {
                    int len = port.Read(buff, 0, buff.Length);
                    if (len <= 0) continue;
                    byte[] data = new byte[len];
                    Array.Copy(buff, data, len);
                    Log.Debug("RS232:RXD[" + Util.ConvertByteArrayToHexString(data) + "]");
                    BufferQueue = data;
                }
                catch (TimeoutException)
                {
                }
                catch (Exception ex)
                {
                    Log.Error("RS232:" + ex.Message);
                    // Any other read error is logged and ends the receive thread; isConnected is
                    // left unchanged here.
                    break;
                }
            }
        }

        public override void Close()
        {
            isConnected = false;
            SerialPort port = serialPort;
            serialPort = null;
            if (port != null)
            {
                try
                {
                    port.Close();
                }
                catch (Exception ex)
                {
                    Log.Error("RS232:" + ex.Message);
                }
            }
        }

        public override int Send(byte[] data)
        {
            SerialPort port = serialPort;
            if (port == null || data == null || !port.IsOpen)
            {
                return 0;
            }
            try
            {
                Log.Debug("RS232:TXD[" + Util.ConvertByteArrayToHexString(data) + "]");
                port.Write(data, 0, data.Length);
                // Write either hands over all the bytes or throws, so success reports data.Length
                // and matches the length check in ICommunication.Send.
                return data.Length;
            }
            catch (Exception ex)
            {
                Log.Error("RS232:" + ex.Message);
                return 0;
            }
        }
    }
}
