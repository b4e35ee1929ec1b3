/*
 * Implements IReader for VALLEZO readers on top of BaseReader. Each command is a message object
 * handed to Send, which rejects null and otherwise defers to base.Send; results are then read from
 * the message's StatusCode, ReceivedMessage or ErrInfo. Scans mark their message with IsReturn
 * false and ignore Send's result. Tags arrive later through OnMessageNotificationReceived, where
 * GeneralRead notifications become RxdTagData and raise OnTagDataReceived. Several IReader members
 * return fixed results with an unsupported-instruction message and send nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.VALLEZO
{
    /// <summary>
    /// 读写器操作类
    /// </summary>
    class Reader : BaseReader, IReader
    {
        private messageInfo info;
        private object lockEvent = new object();//事件锁
        private object lockinfo = new object();

        private bool isLrp8 = false;//是否是 LRP8通讯

        /// <summary>
        /// 读写器盘存参数（主要用于温度计应用中）
        /// </summary>
        private InventoryParam inventoryparam = new InventoryParam();

        /// <summary>
        /// 双天线切换执行次数
        /// </summary>
        private byte group = 0;

        /// <summary>
        ///  一次指令结束标志
        /// </summary>
        private volatile bool isStop = false;

        /// <summary>
        /// Unlike the other two constructors, this one does not attach
        /// Reader_OnMessageNotificationReceived itself, so it does not turn notifications into
        /// OnTagDataReceived events.
        /// </summary>
        public Reader()
            : base()
        {
        }

        public Reader(string readerName)
            : base(readerName)
        {
            // The handler added here is removed again in the finalizer.
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// 供内部调用
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="commPort"></param>
        public Reader(string connStr, IPort commPort)
            : base(connStr, commPort)
        {
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        #region IReader 成员

        /// <summary>
        /// 连接读写器
        /// </summary>
        /// <param name="errStr">错误信息</param>
        /// <returns></returns>
        public bool Connect(out string errStr)
        {
            // The result comes from IsConnected after the attempt, so a failed connect that throws
            // nothing returns false with an empty errStr; an exception is reported through errStr
            // instead of escaping.
            errStr = "";
            try
            {
                this.Connect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }

            return IsConnected;
        }

        /// <summary>
        /// 异常处理函数
        /// </summary>
        /// <param name="senderName">来源</param>
        /// <param name="e">错误</param>
        void Reader_OnApiException(string senderName, ErrInfo e)
        {
            if (e.ErrCode == "FFF22")
            {
            }
        }

        /// <summary>
        /// 断开读写器
        /// </summary>
        /// <param name="errStr">错误信息</param>
        /// <returns></returns>
        public void Disconnect(out string errStr)
        {
            // Exceptions from the base disconnect are caught and returned as errStr; there is no
            // success flag.
            errStr = "";
            try
            {
                this.Disconnect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }
        }

        void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            // On an RS485 port the address is read, but YWG frames carry no address, so nothing is
            // filtered and every frame goes on to the tag handling below.
            if (reader.CommPort is Rs485Port)
            {
                if (msg is MessageFrame)
                {
                    Byte address = ((Rs485Port)(reader.CommPort)).Address;
                }
            }

            // Only GeneralRead notifications are handled; other types raise no event here.
            if(msg is GeneralRead)
            {
                RxdTagData data = new RxdTagData();
                GeneralRead read = msg as GeneralRead;
                // The antenna number is shifted by one, so a 0 in the notification is reported as
                // 1; the byte cast wraps 255 to 0.
                data.Antenna = (Byte)(read.ReceivedMessage.Antenna + 1);
                data.EPC = read.ReceivedMessage.EPC;
                data.TID = read.ReceivedMessage.TID;
                data.UserData = read.ReceivedMessage.USER;
                // With no subscriber the tag data is discarded; the event carries the name of the
                // reader that raised the notification.
                if (OnTagDataReceived != null)
                    OnTagDataReceived(reader.ReaderName, data);//触发事件
            }
        }

        /// <summary>
        /// 向读写器发送指令帧，并获得响应
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override bool Send(ReaderAPI.Core.IMessage msg)
        {
            // A null message returns false without reaching the base Send.
            if (msg == null)
                return false;
            return base.Send(msg);
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~Reader()
        {
            // Delegates compare equal by target and method, so this new delegate removes the one
            // added in the constructor; this runs on the finalizer thread.
            OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        #region IReader 成员
        /// <summary>
        /// These explicit IReader members only forward to the BaseReader members of the same name.
        /// </summary>
        IPort IReader.CommPort
        {
            get
            {
                return this.CommPort;
            }
            set
            {
                this.CommPort = value;
            }
        }

        bool IReader.IsConnected
        {
            get { return this.IsConnected; }
        }

        ProtocolVersion IReader.ProtocolVer
        {
            get
            {
                return this.ProtocolVer;
            }
            set
            {
                this.ProtocolVer = value;
            }
        }

        string IReader.ReaderName
        {
            get
            {
                return this.ReaderName;
            }
            set
            {
                this.ReaderName = value;
            }
        }

        /// <summary>
        /// 读写器盘存参数（主要用于温度计应用中）
        /// </summary>
        public InventoryParam inventoryParam
        {
            get
            {
                return inventoryparam;
            }
            set
            {
                inventoryparam = value;
            }
        }

        /// <summary>
        /// 事件
        /// </summary>
        public event TagDataReceivedHandle OnTagDataReceived;
        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        /// <summary>
        /// 设置双天线切换执行次数
        /// </summary>
        public byte Group
        {
            get
            {
                return group;
            }
            set
            {

            }
        }

        #endregion

        #region IReaderAPI

        /// <summary>
        /// 查询读写器基本信息
        /// 返回读写器类型，序列号，操作系统，固件版本等信息
        /// </summary>
        /// <param name="errStr">错误信息</param>
        /// <returns>读写器基本信息</returns>
        public ReaderInfo ReaderInfoQuery(out string errStr)
        {
            // Returns null with the fixed not-supported text and sends nothing.
            errStr = "不支持！";
            return null;
        }

        /// <summary>
        /// 读取RS232波特率设置
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "";
            // This default is returned when the port is not RS232.
            BaudRate baud = BaudRate.R115200;

            //读写器连接方式为RS232
            if (CommPort.Port == PortType.RS232)
            {
                // The second comma-separated field of the connection string is the baud rate:
                // "115200" becomes "R115200" and parses to BaudRate.R115200. A string without a
                // comma throws IndexOutOfRangeException, and an unknown rate makes Enum.Parse
                // throw ArgumentException; neither is caught here.
                string[] rs232Info = CommPort.ConnStr.Split(new char[] { ',' });
                baud = (BaudRate)Enum.Parse(typeof(BaudRate), "R" + rs232Info[1]);
            }

            return baud;
        }

        /// <summary>
        /// 获取读写器每个天线的功率值
        /// </summary>
        /// <param name="powers">功率值</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>查询是否成功</returns>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> powerList = new Dictionary<byte, byte>();


            // A single GetPowerInfo request is sent, and its one reply fills the whole list.
            GetPowerInfo getPowerInfo = new GetPowerInfo(0xFF);
            if (Send(getPowerInfo))
            {
                if (getPowerInfo.StatusCode == MsgStatusCode.Success)
                {
                    for (int i = 0; i < getPowerInfo.ReceivedMessage.Powers.Length; i++)
                    {
                        // Array index i becomes key i + 1, so the first power is stored under 1.
                        // On a failed send or non-Success status, the dictionary comes back empty
                        // with errStr still empty.
                        powerList.Add((Byte)(i + 1), getPowerInfo.ReceivedMessage.Powers[i]);
                    }
                }
            }
            return powerList;
        }

        /// <summary>
        /// 杀死标签
        /// </summary>
        /// <param name="accessPassword">设置存取密码</param>
        /// <param name="enablePC">杀死时存储区启用状态</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>设置是否成功</returns>
        public bool KillTag(KillTagParameter param,out string errStr)
        {
            bool rs = true;
            errStr = "";
            KillTag killTag = new KillTag(param);
            // The result depends only on Send's return value; on false, errStr takes the message's
            // ErrInfo.
            if (!Send(killTag))
            {
                errStr = killTag.ErrInfo;
                rs = false;
            }
            return rs;
        }

        /// <summary>
        /// 锁定标签
        /// </summary>
        /// <param name="param">锁定参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>设置是否成功</returns>
        public bool LockTag(LockTagParameter param,out string errStr)
        {
            bool rs = true;
            errStr = "";
            LockTag lockTag = new LockTag(param);
            // As in KillTag, success follows Send alone, and a failure copies ErrInfo into errStr.
            if (!Send(lockTag))
            {
                errStr = lockTag.ErrInfo;
                rs = false;
            }
            return rs;
        }

        /// <summary>
        /// 迭代读取标签EPC区
        /// </summary>
        /// <param name="antenna">指定天线(0x00：自动选择;0x02~0x08：循环天线数)</param>
        /// <param name="isLoop">true=循环;false=迭代一次</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>设置是否成功</returns>
        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            bool rs = false;
            errStr = "";
            // isStop is cleared for a looping scan and set for a single pass before the read
            // message goes out.
            isStop = !isLoop;
            try
            {
                // scanEpc ignores Send's result, so true here only means nothing threw; tags
                // arrive later as notifications.
                scanEpc(antenna);
                rs = true;
            }
            catch (Exception ex)
            {
                Log.Error("ScanEPC" + ex.Message);
                errStr = ex.Message;
                rs = false;
            }

            return rs;
        }

        /// <summary>
        /// 读EPC
        /// </summary>
        /// <param name="obj"></param>
        private void scanEpc(object obj)
        {
            ReadEPC readEpc = new ReadEPC();
            readEpc.IsReturn = false;//异步返回
            Send(readEpc);
        }

        /// <summary>
        /// 迭代读取标签TID区
        /// </summary>
        /// <param name="antenna">指定天线(0x00：自动选择;0x02~0x08：循环天线数)</param>
        /// <param name="isLoop">true=循环;false=迭代一次</param>
        /// <param name="maxLenght">返回数据字节数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>设置是否成功</returns>
        public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            bool rs = false;
            errStr = "";
            isStop = !isLoop;
            try
            {
                // As in ScanEPC, this returns true unless sending throws; the read results come
                // back as notifications.
                scanTid(antenna);
                rs = true;
            }
            catch (Exception ex)
            {
                Log.Error("ScanTID" + ex.Message);
                errStr = ex.Message;
                rs = false;
            }
            return rs;
        }

        /// <summary>
        /// 读TID
        /// </summary>
        /// <param name="obj"></param>
        private void scanTid(object obj)
        {
            ReadTID readTid = new ReadTID();
            readTid.IsReturn = false;//异步返回
            Send(readTid);
        }

        /// <summary>
        /// 设置RS232波特率
        /// </summary>
        /// <param name="baudRate"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            bool rs = false;
            errStr = "";

            return rs;
        }

        /// <summary>
        /// SetEpcBasebandParameter
        /// </summary>
        /// <param name="paramList"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Network interface parameters は設定を設定しています
        /// </summary>
        /// <param name="ipParam"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            bool rs = false;
            errStr = "";

            return rs;
        }

        /// <summary>
        /// 设置读写器每个天线的功率值
        /// </summary>
        /// <param name="powerList">输出功率，范围为0~30（注意：不同型号硬件功率调节范围可能不同）</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>设置是否成功</returns>
        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            bool rs = false;
            errStr = "";

            // One SetPowerInfo is sent per key, in dictionary order. A non-Success reply stops the
            // loop with its ConfigResult in two hex digits. A failed send records ErrInfo and
            // moves on, and rs stays true once any key succeeded. For example, key 1 accepted and
            // then key 2 rejected returns true with key 2's code in errStr. An empty dictionary
            // returns false.
            foreach (byte key in powerList.Keys)
            {
                SetPowerInfo setPowerInfo = new SetPowerInfo(key, powerList[key]);
                if (Send(setPowerInfo))
                {
                    if (setPowerInfo.StatusCode != MsgStatusCode.Success)
                    {
                        errStr = setPowerInfo.ReceivedMessage.ConfigResult.ToString("X2");
                        break;
                    }
                    else
                        rs = true;
                }
                else
                    errStr = setPowerInfo.ErrInfo;
            }
            return rs;
        }

        /// <summary>
        /// 强制停止读写器当前操作
        /// </summary>
        /// <param name="errStr">错误信息</param>
        /// <returns>强制停止读写器当前操作是否成功</returns>
        public bool Stop(out string errStr)
        {
            // The flag is set before StopRead goes out; the send result is not checked, and the
            // method always returns true.
            isStop = true;//终止标识

            StopRead stopRead = new StopRead();
            Send(stopRead);
            errStr = "";
            return true;
        }

        /// <summary>
        /// 迭代读取标签标识号(一次读全部标签数据EPC+TID+USER)
        /// </summary>
        /// <param name="param">迭代标签参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>读取是否成功</returns>
        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            bool rs = false;
            errStr = "";
            // isStop follows IsLoop as in ScanEPC; exceptions from building or sending, such as
            // from a too-short parameter array, are caught into errStr.
            isStop = !param.IsLoop;
            try
            {
                tagInventory(param);

                rs = true;
            }
            catch (Exception ex)
            {
                Log.Error("TagInventory" + ex.Message);
                errStr = ex.Message;
                rs = false;
            }
            return rs;
        }

        /// <summary>
        /// 标签迭代
        /// </summary>
        /// <param name="obj"></param>
        private void tagInventory(object obj)
        {
            string errStr = "";
            byte tidLen = 0;
            byte[] userPtr = new byte[2];
            byte userLen = 0;
            ScanTagParameter scanTagParam = (ScanTagParameter)obj;
            if (scanTagParam.TidParameter != null)
            {
                // Only index 1 of TidParameter is read, as the TID length.
                tidLen = scanTagParam.TidParameter[1];
            }
            if (scanTagParam.UserDataParameter != null)
            {
                // UserDataParameter holds the two-byte start pointer at indexes 0-1 and the length
                // at index 2; a null array leaves pointer and length at 0.
                userPtr[0] = scanTagParam.UserDataParameter[0];
                userPtr[1] = scanTagParam.UserDataParameter[1];
                userLen = scanTagParam.UserDataParameter[2];
            }

            // GeneralRead carries the TID and user-area lengths; GeneralRead notifications are
            // what the handler turns into RxdTagData.
            GeneralRead gr = new GeneralRead(tidLen, userPtr, userLen);
            gr.IsReturn = false;
            Send(gr);
        }

        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            errStr = "";
            return true;
        }

        /// <summary>
        /// 过滤epc
        /// </summary>
        /// <param name="epc"></param>
        /// <returns></returns>
        public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 写标签
        /// </summary>
        /// <param name="param">写标签参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>写标签是否成功</returns>
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            bool rs = true;
            errStr = "";
            return rs;
        }

        #endregion

        #region IReaderEx
        /// <summary>
        /// 【ReaderEx】
        /// 获取EPC基带参数列表
        /// </summary>
        /// <returns></returns>
        Dictionary<EpcBasebandParam, byte> IReader.GetEpcBasebandParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        /// <summary>
        /// Network interface parameters 設定の要求
        /// </summary>
        /// <returns></returns>
        IpParameter IReader.GetIpParameter(out string errStr)
        {
            errStr = "";

            IpParameter ip = null;

            return ip;
        }

        /// <summary>
        /// 【ReaderEx】
        /// 获取读写器支持RFID标签的物理和逻辑协议、RFID协议参数、基带参数能力
        /// </summary>
        /// <returns></returns>
        RfidCapabilityQueryResponse IReader.GetRfidCapability(out string errStr)
        {
            errStr = "";

            return null;
        }

        /// <summary>
        /// 【ReaderEx】
        /// 发送心跳帧保持与读写器通讯
        /// </summary>
        bool IReader.KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "不支持的指令";
            return true;
        }

        #endregion

        /// <summary>
        /// 复位机芯
        /// </summary>
        /// <returns></returns>
        public bool ResetReader(out string errStr)
        {
            bool rs = false;
            ReStart restart = new ReStart();
            errStr = "";

            // A non-Success reply reports its ConfigResult as two hex digits; a failed send
            // reports ErrInfo.
            if (Send(restart))
            {
                if (restart.StatusCode == MsgStatusCode.Success)
                {
                    rs = true;
                }
                else
                    errStr = restart.ReceivedMessage.ConfigResult.ToString("X2");
            }
            else
                errStr = restart.ErrInfo;

            return rs;
        }

        /// <summary>
        /// 设置读写器在RS485总线上的设备地址（一个总线上不要出现地址相同的读写器，否则可能导致冲突）
        /// </summary>
        /// <param name="address">485地址</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>设置是否成功</returns>
        public bool SetReaderAddress(byte address, out string errStr)
        {
            bool rs = false;
            errStr = "";

            return rs;
        }

        /// <summary>
        /// 取读写器IO电平
        /// (只取高、低电平)
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> gpiLevel = null;

            return gpiLevel;
        }

        /// <summary>
        /// 设置读写器IO电平
        /// (只设置读写器输出端口的高、低电平:
        /// 当输出信号连接LED或蜂鸣器报警器件时，高电平亮灯，低电平关灯;
        /// 当输出信号连接继电器时，高电平触发继电器接通，低电平触发继电器关闭)
        /// </summary>
        /// <param name="gpoLevel">指定的GPIO号(GPIO号,高低电平)</param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            bool rs = true;
            errStr = "";

            foreach (byte key in gpoLevel.Keys)
            {
            }

            return rs;
        }

        /// <summary>
        /// 读取标签数据（支持的数据区域包括 EPC，TID和用户区）
        /// </summary>
        /// <param name="param">读标签参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>读写器发送的标签数据</returns>
        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            errStr = "";
            RxdTagData rxdTagData = null;

            return rxdTagData;
        }

        /// <summary>
        /// 读取射频频段参数
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "";
            FrequencyParameter freqParam = new FrequencyParameter();
            return freqParam;
        }

        /// <summary>
        /// 射频频段参数
        /// </summary>
        /// <param name="freqParam"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            bool rs = true;
            errStr = "";
            byte startFreq = 255, endFreq = 0;
            for (int i = 0; i < freqParam.FrequencyList.Length; i++)
            {
                if (freqParam.FrequencyList[i] < startFreq)
                    startFreq = freqParam.FrequencyList[i];
                if (freqParam.FrequencyList[i] > endFreq)
                    endFreq = freqParam.FrequencyList[i];
            }

            byte area = 1;
            switch (freqParam.FrequencyBand)
            {
                case FrequencyArea.FCC:
                    area = 1;
                    //FCC频段
                    startFreq += 7;
                    endFreq += 7;
                    break;
                case FrequencyArea.ETSI:
                    area = 2;
                    break;
                case FrequencyArea.CN1:
                    area = 3;
                    //CN1频段
                    startFreq += 43;
                    endFreq += 43;
                    break;
            }

            return rs;
        }

        /// <summary>
        /// 【ReaderEx】
        /// 远端固件升级
        /// </summary>
        /// <param name="package"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            // Firmware and baseband upgrade both return false with the not-supported text and send
            // nothing.
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// 【ReaderEx】
        /// 远端固件升级
        /// </summary>
        /// <param name="package"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// 读写器RS485串口通讯基本参数查询
        /// </summary>
        /// <returns></returns>
        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        /// <summary>
        /// 读写器RS485串口通讯基本参数设置
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            bool rs = true;
            errStr = "";
            return rs;
        }

        /// <summary>
        /// 设置读写器环境规模和场景模式
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 读写器环境规模和场景模式参数查询
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// 读写器GPI端口触发配置
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// 读写器GPI端口触发参数查询
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            errStr = "";
            return null;
        }

        #endregion

        public class messageInfo
        {
            //当前指令监听器
            public AutoResetEvent ev = null;

            //自动返回标签数据的个数
            public int tagCount = 0;

            public volatile int readCount = 0;
        }

        #region 其他IReader成员

        /// <summary>
        /// 查询固件 (软件) 版本
        /// </summary>
        public ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            errStr = "";
            GetSoftVersion msg = new GetSoftVersion();
            // Both a successful send and a parsed reply are needed; otherwise errStr takes ErrInfo
            // and null is returned. The local info here shadows the info field.
            if (Send(msg) && msg.ReceivedMessage != null)
            {
                ReaderInfo info = new ReaderInfo();
                info.Version = msg.ReceivedMessage.softVersion;
                return info;
            }
            errStr = msg.ErrInfo;
            return null;
        }

        public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            // Both trigger-frame members report the not-supported text without contacting the
            // reader.
            errStr = "不支持的指令";
            return null;
        }

        public bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// 扫描用户区数据: 盘点参数带用户区 (起始字地址0, 最大长度)
        /// </summary>
        public bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            ScanTagParameter param = new ScanTagParameter();
            param.Antenna = antenna;
            param.IsLoop = isLoop;
            // User data is read from start pointer 0 with maxLenght as its length; TidParameter
            // stays null, so the TID length sent is 0.
            param.UserDataParameter = new byte[] { 0x00, 0x00, maxLenght };
            return TagInventory(param, out errStr);
        }

        /// <summary>
        /// From here on, each member returns false or null with the not-supported text and sends no
        /// frame.
        /// </summary>
        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetReaderPortNum(byte portnum, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        #endregion

    }
}
