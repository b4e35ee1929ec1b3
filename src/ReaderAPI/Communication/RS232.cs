using System;
using System.IO.Ports;
using ReaderAPI.Core;

namespace ReaderAPI.Communication
{
    /// <summary>
    /// 串口传输, 连接串为 "port,baud". 收到的数据放入 BufferQueue.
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
                string[] args = connStr.Split(',');
                SerialPort port = new SerialPort(args[0], int.Parse(args[1]), Parity.None, 8, StopBits.One);
                port.DataReceived += SerialPort_DataReceived;
                port.Open();
                serialPort = port;
                isConnected = true;
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("RS232:" + ex.Message);
                isConnected = false;
                return false;
            }
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = (SerialPort)sender;
            try
            {
                int len = port.BytesToRead;
                if (len <= 0) return;
                byte[] data = new byte[len];
                len = port.Read(data, 0, len);
                if (len < data.Length) Array.Resize(ref data, len);
                Log.Debug("RS232:RXD[" + Util.ConvertByteArrayToHexString(data) + "]");
                BufferQueue = data;
            }
            catch (Exception ex)
            {
                Log.Error("RS232:" + ex.Message);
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
                    port.DataReceived -= SerialPort_DataReceived;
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
