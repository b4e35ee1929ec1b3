/*
 * PRP reader built on BaseReader. Both constructors subscribe to BaseReader's message
 * notifications, and replies that arrive as MsgTagInventory are unpacked and raised tag by tag
 * through OnTagDataReceived. TagInventory starts a 500 ms timer whose ticks send inventory
 * commands without waiting, so tag data reaches callers only through that event; Stop and
 * Disconnect end the polling. ReadTag and WriteTag each send one command, read its reply fields
 * after Send returns true, and report through their return value. Many other IReader members only
 * return false, null or an empty result, or throw.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.PRP
{
    internal class Reader : BaseReader, IReader
    {
        /// <summary>
        /// Non-null only between TagInventory and Stop; each tick sends one inventory command.
        /// </summary>
        private System.Timers.Timer callbackTimer;
        private InventoryParam inventoryParam = new InventoryParam();
        /// <summary>
        /// Read by every tick. Stop leaves it set, but once the timer is gone nothing reads it.
        /// </summary>
        private ScanTagParameter scanTagParameter = null;



        internal Reader(String readerName, IPort commPort)
            : base(readerName, commPort)
        {
            this.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        internal Reader(String readerName)
            : base(readerName)
        {
            this.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        /// <summary>
        /// Only MsgTagInventory replies are acted on. Each tag in the reply raises
        /// OnTagDataReceived separately with the reader's name, and an empty or malformed reply
        /// raises nothing. Other message types have no effect.
        /// </summary>
        private void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            Console.WriteLine("Message进入回调");
            if (msg is MsgTagInventory)
            {
                Console.WriteLine("收到高频标签回调");
                List<RxdTagData> datas = ((MsgTagInventory)msg).GetRxdTagDatas();
                
                for (int i = 0; i < datas.Count; i++)
                {
                    Console.WriteLine("开始进入客户端回调");
                    // Checked for each tag, so tags are dropped silently while no handler is
                    // attached.
                    if (OnTagDataReceived != null )
                    {
                        Console.WriteLine("进入回调");
                        OnTagDataReceived(reader.ReaderName, datas[i]);
                    }
                }
            }
        }


        #region IReader 成员
        #region 通用接口
        #region 连接
        public bool Connect(out String errStr)
        {
            errStr = "";


            // An exception from Connect goes to errStr. The return value comes only from IsConnected.
            try
            {
                this.Connect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }


            // Resets the RF field once connected. The result is only logged and does not change
            // the return value.
            RFControll cmd = new RFControll(0x02);
            // ConfigResult reads this command's reply after Send returns true. Because of the
            // short-circuit, Send is not attempted when the connection failed, and a failed Send
            // logs nothing.
            cmd.IsReturn = true;
            if (this.IsConnected && this.Send(cmd))
            {
                if (cmd.ConfigResult)
                {
                    Console.WriteLine("复位射频成功...");
                }
                else
                {
                    Console.WriteLine("复位射频失败...");
                }

            }

            return this.IsConnected;

        }

        #endregion


        #region 断连接
        public void Disconnect(out String errStr)
        {
            // 先停止盘存定时器 (stops the polling timer first)
            this.Stop(out errStr);
            // The errStr set by Stop is always empty. It is replaced only when Disconnect throws,
            // and that exception is not rethrown.
            try
            {
                this.Disconnect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }
        }

        #endregion

        /// <summary>
        /// Removing a new delegate for the same method and instance detaches the handler added in
        /// the constructor, because delegate equality compares target and method.
        /// </summary>
        ~Reader()
        {
            this.OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// This Group and the explicit IReader.Group both report 0, and the explicit setter
        /// discards its value.
        /// </summary>
        public byte Group
        {
            get
            {
                return 0;
            }
        }

        public event TagDataReceivedHandle OnTagDataReceived;

        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;

        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        /// <summary>
        /// The explicit IReader properties forward to the BaseReader members of the same name.
        /// </summary>
        string IReader.ReaderName
        {
            get
            {
                return base.ReaderName;
            }
            set
            {
                base.ReaderName = value;
            }
        }





        IPort IReader.CommPort
        {
            get
            {
                return base.CommPort;
            }
            set
            {
                base.CommPort = value;
            }
        }

        ProtocolVersion IReader.ProtocolVer
        {
            get
            {
                return base.ProtocolVer;
            }
            set
            {
                base.ProtocolVer = value;
            }
        }


        byte IReader.Group
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Only stored and returned here; nothing else in this class reads inventoryParam.
        /// </summary>
        InventoryParam IReader.inventoryParam
        {
            get
            {
                return this.inventoryParam;
            }
            set
            {
                this.inventoryParam = value;
            }
        }
        #endregion


        

        /// <summary>
        /// BasebandUpgrade, EpcMatch and FirmwareUpgrade send nothing and report failure with an
        /// empty errStr. Several later members follow the same pattern.
        /// </summary>
        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// Throws a plain Exception with an empty message instead of returning a value.
        /// </summary>
        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "";
            throw new Exception(errStr);
        }


        public Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr)
        {
            errStr = "";
            return null;
        }

        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// 获取当前I/O口状态
        /// </summary>
        /// <param name="errStr">错误描述</param>
        /// <returns></returns>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "";
            return null;
        }

        public IpParameter GetIpParameter(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// Throws NotSupportedException without assigning errStr.
        /// </summary>
        public int GetModuleGroup(out string errStr)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 获取功率列表
        /// </summary>
        /// <param name="errStr">错误描述</param>
        /// <returns></returns>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            // Unlike the neighbouring getters, this returns an empty dictionary rather than null.
            errStr = "";
            return new Dictionary<byte, byte>();
        }

        public RfidCapabilityQueryResponse GetRfidCapability(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// 获取RS485端口的波特率
        /// </summary>        
        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = "";
            return null;
        }

        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            errStr = "";
            return null;
        }

        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// 启动ISO 18000-6B标签盘存。
        /// </summary>
        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 保持远距+RS485调试工具连接的心跳消息；收到此消息或其它发送任意消息后设备刷新计时器；
        /// </summary>        
        public bool KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 击杀标签
        /// </summary>
        public bool KillTag(KillTagParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 锁定标签
        /// </summary>
        public bool LockTag(LockTagParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 读取RFID模块的信息
        /// </summary>
        public ReaderInfo ReaderInfoQuery(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// 读取标签内容
        /// </summary>
        /// <param name="errStr">错误描述</param>
        /// <returns></returns>
        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            // Only TID and user memory are handled. Any other bank, a failed Send or a missing
            // selection gives null, and errStr always stays empty.
            errStr = "";
            bool result = false;
            if (param.MemoryBank == MemoryBank.TIDMemory)
            {
                // TID comes from getUID, which is null when the reply is shorter than 18 bytes. A
                // successful Send can therefore still return an RxdTagData whose TID is null.
                ReadUID cmd = new ReadUID();
                cmd.IsReturn = true;
                result = this.Send(cmd);

                if (result)
                {
                    RxdTagData tagData = new RxdTagData();
                    tagData.TID = cmd.getUID();
                    return tagData;
                }
            }
            else if (param.MemoryBank == MemoryBank.UserMemory)
            {
                if (param.SelectTagParameter == null)
                {
                    return null;
                }

                // SelectTagParameter supplies the UID bytes that start the command body. UserData
                // is likewise null for a reply shorter than 26 bytes.
                ReadUserDatas cmd = new ReadUserDatas(param.SelectTagParameter);
                cmd.IsReturn = true;
                result = this.Send(cmd);

                if (result)
                {
                    RxdTagData tagData = new RxdTagData();
                    tagData.UserData = cmd.UserData;
                    return tagData;
                }
            }




            return null;
        }

        /// <summary>
        /// 重置读写模块
        /// </summary>
        public bool ResetReader(out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 设置RS485端口的波特率
        /// </summary>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            errStr = "";
            return false;
        }


        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 设置输出I/O口为高电平或低电平
        /// </summary>
        /// <param name="gpoLevel">设置是否是一个键值，键：I/O端口；true：高电平，false：低电平</param>
        /// <param name="errStr">错误描述</param>
        /// <returns></returns>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 设置输出功率
        /// </summary>
        /// <param name="powerList">天线功率开关表，线功率开关：0-禁用方式，非0-工作方式</param>
        /// <returns></returns>
        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool SetReaderAddress(byte address, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            errStr = "";
            return false;
        }

        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }


        /// <summary>
        /// 停止扫描标签的任何动作
        /// </summary>
        public bool Stop(out string errStr)
        {
            // Always returns true, whether or not polling was running.
            errStr = "";

            if (callbackTimer != null)
            {
                callbackTimer.Stop();
                callbackTimer = null;
            }
            return true;
        }

        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            errStr = "";
            return false;
        }


        /// <summary>
        /// 标签盘存
        /// </summary>
        /// <param name="errStr">错误描述</param>
        /// <returns></returns>
        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            // Calling this again replaces the running timer rather than adding a second one.
            if (callbackTimer != null)
            {
                callbackTimer.Stop();
                callbackTimer = null;
            }

            // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread,
            // so a send happens every 500 ms off the caller's thread until Stop. The first send
            // comes 500 ms after the call, not at once.
            callbackTimer = new System.Timers.Timer();
            callbackTimer.Elapsed += new System.Timers.ElapsedEventHandler(CallbackTimer_Elapsed);
            callbackTimer.Interval = 500;
            callbackTimer.Start();

            scanTagParameter = param;

            errStr = string.Empty;

            // Returns true as soon as polling is set up; the result does not show whether any
            // command reaches the reader.
            return true;
        }

        private void CallbackTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if(scanTagParameter != null)
            {
                // Each tick builds a fresh command from the stored parameter. IsReturn is false
                // and Send's result is ignored, so replies arrive only through
                // Reader_OnMessageNotificationReceived.
                MsgTagInventory cmd = new MsgTagInventory(scanTagParameter);
                cmd.IsReturn = false;
                this.Send(cmd);
            }
        }

        /// <summary>
        /// 写标签数据
        /// </summary>
        /// <param name="errStr">错误描述</param>
        /// <returns></returns>
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            // Only user memory and EAS are handled; any other bank returns false, and errStr is
            // always empty.
            bool result = false;

            if (param.MemoryBank == MemoryBank.UserMemory)
            {
                // Antenna is passed as a number, and WriteUserData stores it minus one.
                WriteUserData cmd =
                    new WriteUserData(Convert.ToInt32(param.Antenna),
                    param.SelectTagParameter, param.WriteData);
                cmd.IsReturn = true;
                result = this.Send(cmd);
            }
            else if (param.MemoryBank == MemoryBank.EAS)
            {
                byte[] uid = param.SelectTagParameter;

                // EAS needs a UID and exactly one data byte, either 1 or 0. A value of 1 selects
                // header 22 A2 04 and 0 selects 22 A3 04. With an 8-byte UID the passthrough
                // buffer is 11 bytes and the PassMessage body is 15.
                if (param.WriteData.Length != 1 || uid == null)
                {
                    result = false;

                }
                else if (param.WriteData[0] == 1 || param.WriteData[0] == 0)
                {
                    byte[] header = new byte[] {0x22, 0xA2, 0x04};
                    if (param.WriteData[0] == 0)
                    {
                        header = new byte[] { 0x22, 0xA3, 0x04 };
                    }

                    byte[] body = uid;
                    byte[] buff = new byte[header.Length + body.Length];

                    Array.Copy(header, 0, buff, 0, header.Length);
                    Array.Copy(body, 0, buff, header.Length, body.Length);
                    PassMessage cmd = new PassMessage(buff);
                    cmd.IsReturn = true;
                    result = this.Send(cmd);
                }
                else
                {
                    result = false;
                }
            }


            errStr = "";
            return result;
        }

        /// <summary>
        /// The only stub that reports a reason: errStr is set to a non-empty unsupported-message
        /// text.
        /// </summary>
        public  bool AutoSearchAntennaFrequency(out string errStr)
        {
            errStr = "不支持的消息";
            return false;
        }

        public  ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            // This member and the ones after it throw NotSupportedException without assigning
            // errStr.
            throw new NotSupportedException();
        }

        public  bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            throw new NotSupportedException();
        }

        public  bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            throw new NotSupportedException();
        }

        public  bool SetReaderPortNum(byte portnum, out string errStr)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
