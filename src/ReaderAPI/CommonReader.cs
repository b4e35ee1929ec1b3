/*
 * Gives callers a single reader object whose actual protocol implementation is chosen at connect
 * time. The constructor reads the named entry from ConfigFile to get the protocol, the subprotocol
 * and RS485 mode. Connect asks ReaderFactory for an IReader, either for the configured protocol or
 * by trying each protocol in turn when it is Unknown, and then forwards the inner reader's events
 * through this object's own events. Almost every other method hands its arguments directly to that
 * inner reader. Connect must therefore succeed first: before it, and after Disconnect, the reader
 * field is null and these calls throw NullReferenceException.
 */
using System;
namespace ReaderAPI
{
    using ReaderAPI.Protocol;
	using ReaderAPI.Protocol.GRP;
    using ReaderAPI.Protocol.GXP;
    using ReaderAPI.Protocol.CRP;
    using ReaderAPI.Protocol.LRP;

    using ReaderAPI.EntityClass;
    using System.Collections.Generic;
    using Protocol.VALLEZO;

    /**   
    * @className：CommonReader.cs
    * @description：通用阅读器
    */  
    public class CommonReader
    {
		/// <summary>
		/// Created by Connect and cleared by Disconnect; every forwarding method dereferences it.
		/// </summary>
		private IReader reader;
        private string readerName;
        private string modelNumber;
        private bool isConnected;
        private IPort commPort;
        /// <summary>
        /// A value of Unknown makes Connect try every protocol in turn; any other value makes it
        /// try only that one.
        /// </summary>
        private ProtocolVersion protocol = ProtocolVersion.Unknown;
        /// <summary>
        /// The subprotocol is used only when protocol is GRP; Connect sends it to the GRP reader
        /// after connecting.
        /// </summary>
        private ProtocolVersion subprotocol = ProtocolVersion.LRP;
        private int portnum = 4;
        private bool isRs485 = false;
        /// <summary>
        /// Not loaded from the configuration, so it stays 0 until Rs485Address is set.
        /// </summary>
        private byte rs485Address = 0;
        /**
         * tag密集读取模式下,tag数据接收事件     
         */ 
        public event TagDataReceivedHandle OnTagDataReceived;

        /// <summary>
        /// 光耦触发接收事件
        /// </summary>
        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;

        /// <summary>
        /// 光耦触发接收数据接收事件
        /// </summary>
        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;
        /// <summary>
        /// Raised when the inner reader reports a broken network; the reader name and error text
        /// are passed on unchanged.
        /// </summary>
        public event BrokenNetworkHandle OnBrokenNetwork;



        /// <summary>
        ///  CommonReader类构造函数
        /// </summary>
        /// <param name="readerName">reader名称</param>
        public CommonReader(string readerName)
        {
            this.readerName = readerName;

            // Reads the file through a new ConfigFile, so the entry must already exist;
            // FindReaderItem returns null for an unknown name.
            ConfigFile cfg = new ConfigFile();
            ConfigFileItem item = cfg.FindReaderItem(readerName);
            // Enum.Parse throws when the stored protocol name is not a ProtocolVersion member.
            this.protocol = (ProtocolVersion)Enum.Parse(typeof(ProtocolVersion), item.Protocol);               
            this.subprotocol = (ProtocolVersion)Enum.Parse(typeof(ProtocolVersion), item.SubProtocol);
            // For any protocol other than GRP, the subprotocol is forced to equal the protocol.
            // For example, Protocol "CRP" with SubProtocol "LRP" gives CRP for both.
            if (protocol != ProtocolVersion.GRP)
            {
                subprotocol = this.protocol;
            }
            this.portnum = item.PortNum;
            this.isRs485 = item.IsRs485;
        }


        /**
         * 读取或设置reader名称
         */
        public string ReaderName
        {
            get
            {
                return this.readerName;
            }
            set
            {
                this.readerName = value;
            }
        }

        /**
         * 读取或设置reader型号
         */
        public string ModelNumber
        {
            get
            {
                return this.modelNumber;
            }
            set
            {
                this.modelNumber = value;
            }
        }

        /**
         * 读取或设置当前reader是否已连接
         */
        public bool IsConnected
        {
            get
            {
                return this.isConnected;
            }
            set
            {
                this.isConnected = value;
            }
        }

        /**
         * 读取或设置读写器采用的协议
         */
        public ProtocolVersion Protocol
        {
            get
            {
                return this.protocol;
            }
            set
            {
                // Set before Connect to choose which reader the factory builds; setting Unknown
                // makes Connect search all protocols again.
                this.protocol = value;
            }
        }

        /**
         * 读取或设置读写器采用的子协议
         */
        public ProtocolVersion SubProtocol
        {
            get
            {
                return this.subprotocol;
            }
            set
            {
                this.subprotocol = value;
            }
        }
        /**
         * 读取端口号
         */
        public int PortNum
        {
            get
            {
                return this.portnum;
            }
            set
            {
                this.portnum = value;
            }
        }

        /// <summary>
        /// 读取或设置 是否使用485模式.0:正常模式 1:485模式
        /// </summary>
        public bool IsRs485
        {
            get { return isRs485; }
            set { isRs485 = value; }
        }

        /// <summary>
        /// 读取或设置读写器的485通信地址
        /// </summary>
        public byte Rs485Address
        {
            get { return this.rs485Address; }
            set { this.rs485Address = value; }
        }

        /// <summary>
        /// 读取或设置盘点参数,使用此进行盘点操作时，盘点使能需使用enDensityInventory，同时读取协议使用CRP
        /// </summary>
        public InventoryParam inventoryParam
        {
            // Both this property and Group go through the inner reader, so they work only while it
            // is connected.
            get { return reader.inventoryParam; }
            set { reader.inventoryParam = value; }
        }

        /// <summary>
        /// 当前模块组号，高速机无模块组的概念，值始终为0x01
        /// </summary>
        public byte Group
        {
            get{return this.reader.Group;}
        }

        /**
         * 连接Reader
         */
		public bool Connect(out string errStr)
		{
            errStr = "";
            // A reconnect first drops the current inner reader and its event handlers, so handlers
            // are never attached twice.
            if (isConnected)
            {
                Disconnect(out errStr);
            }
            if (this.protocol != ProtocolVersion.Unknown)
            {
                // The enum name is the key ReaderFactory switches on.
                reader = ReaderFactory.CreateReader(protocol.ToString(), readerName);
                reader.ProtocolVer = protocol;
                // Handlers are attached only after a successful connect, so a failed reader never
                // raises events through this object.
                if (reader.Connect(out errStr))
                {
                    this.isConnected = true;
                    reader.OnTagDataReceived += new ReaderAPI.TagDataReceivedHandle(Reader_OnMsgTagDataReceived);
                    reader.OnRxdIrTriggerState += new RxdIrTriggerStateHandle(Reader_OnRxdIrTriggerState);
                    reader.OnTriggerRxdDataState += new TriggerRxdDataStateHandle(Reader_OnTriggerRxdDataState);
                    ((ReaderAPI.Core.BaseReader)reader).OnBrokenNetwork += new BrokenNetworkHandle(Reader_OnBrokenNetwork);
                    // For GRP, the subprotocol is sent only after the link is up, and any error it
                    // reports replaces errStr.
                    if (this.Protocol == ProtocolVersion.GRP)
                    {
                        (reader as ReaderAPI.Protocol.GRP.Reader).SetProtocol(this.SubProtocol,out errStr);
                    }
                }
            }
            else
            {
                // Protocols are tried in the enum's declaration order, and the first one that
                // connects wins.
                foreach (ProtocolVersion version in Enum.GetValues(typeof(ProtocolVersion)))
                {
                    if (version != ProtocolVersion.Unknown)
                    {
                        reader = ReaderFactory.CreateReader(version.ToString(), readerName);
                        // The factory returns null for names it has no reader for, and those
                        // versions are skipped.
                        if (reader == null) continue;
                        reader.ProtocolVer = version;
                        if (reader.Connect(out errStr))
                        {
                            isConnected = true;
                            // The working protocol is remembered, so the next Connect goes
                            // straight to it without searching.
                            this.protocol = version;
                            // The same events are wired as for a known protocol.
                            reader.OnTagDataReceived += new ReaderAPI.TagDataReceivedHandle(Reader_OnMsgTagDataReceived);
                            reader.OnRxdIrTriggerState += new RxdIrTriggerStateHandle(Reader_OnRxdIrTriggerState);
                            reader.OnTriggerRxdDataState += new TriggerRxdDataStateHandle(Reader_OnTriggerRxdDataState);
                            ((ReaderAPI.Core.BaseReader)reader).OnBrokenNetwork += new BrokenNetworkHandle(Reader_OnBrokenNetwork);
                            if (protocol == ProtocolVersion.GRP)
                            {
                                (reader as ReaderAPI.Protocol.GRP.Reader).SetProtocol(this.SubProtocol, out errStr);
                            }
                            break;
                        }
                        else
                        {
                            // Each failed attempt is disconnected and dropped before the next
                            // protocol is tried, and its errStr is overwritten by the next try.
                            reader.Disconnect(out errStr);
                            reader = null;
                        }
                    }
                }
            }
            // errStr holds the text from the last call made, which on success can be a SetProtocol
            // error; a failed connect that left no text gets the FFF22 text.
            if (!this.isConnected && string.IsNullOrEmpty(errStr))
                errStr = ErrInfoList.ErrDictionary.ContainsKey("FFF22") ? ErrInfoList.ErrDictionary["FFF22"] : "FFF22";
            // True only when some inner reader connected during this call, or when a GRP
            // subprotocol error followed a good connect.
            return this.isConnected;
		}

        /// <summary>
        /// BrokenNetworkHandle(string readerName, string errInfo)
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="errInfo"></param>
        private void Reader_OnBrokenNetwork(string readerName, string errInfo)
        {
            // Event arguments are passed on unchanged, including the inner reader's name.
            if (null != this.OnBrokenNetwork)
                this.OnBrokenNetwork(readerName, errInfo);
        }

        public delegate void BrokenNetworkHandle(string readerName, string errInfo);

        public delegate void TagDataReceivedHandle(string readerName, RxdTagData tagData);

        /// <summary>
        /// TagDataReceivedHandle(string readerName, RxdTagData tagData)
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="tagData"></param>
        private void Reader_OnMsgTagDataReceived(string readerName, RxdTagData tagData)
        {
            // Replaces the inner reader's name with this object's readerName before raising the
            // event.
            if(null != this.OnTagDataReceived)
                this.OnTagDataReceived(this.readerName, tagData);
        }

        /// <summary>
        /// 光耦触发接收信号回调
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="irState"></param>
        private void Reader_OnRxdIrTriggerState(string readerName, Dictionary<byte, bool> irState)
        {
            if (null != this.OnRxdIrTriggerState)
            {
                // Passes on the readerName received from the inner reader, unlike the tag-data and
                // trigger-data events.
                this.OnRxdIrTriggerState(readerName, irState);
            }
        }

        /// <summary>
        /// 触发接收数据通知
        /// </summary>
        /// <param name="readerName"></param>
        /// <param name="state"></param>
        private void Reader_OnTriggerRxdDataState(string readerName, Gate_TriggerRxdDataStateParameter state)
        {
            if (null != this.OnTriggerRxdDataState)
            {
                // Like the tag-data event, reports this object's readerName.
                this.OnTriggerRxdDataState(this.readerName, state);
            }
        }

        #region 公用设置
        /// <summary>
        /// 断开Reader
        /// </summary>
        /// <param name="errStr"></param>
        public void Disconnect(out string errStr)
        {
            errStr = "";
            // Does nothing when not connected or when there is no inner reader, and errStr stays
            // empty in that case.
            if (reader != null && isConnected)
            {
                // The flag is cleared before the inner reader is closed, so IsConnected reads
                // false from this point on.
                this.isConnected = false;
                // All handlers attached in Connect are detached from the dropped inner reader.
                reader.OnTagDataReceived -= new ReaderAPI.TagDataReceivedHandle(Reader_OnMsgTagDataReceived);
                reader.OnRxdIrTriggerState -= new RxdIrTriggerStateHandle(Reader_OnRxdIrTriggerState);
                reader.OnTriggerRxdDataState -= new TriggerRxdDataStateHandle(Reader_OnTriggerRxdDataState);
                ((ReaderAPI.Core.BaseReader)reader).OnBrokenNetwork -= new BrokenNetworkHandle(Reader_OnBrokenNetwork);
                reader.Disconnect(out errStr);
                reader = null;
            }
        }

        /// <summary>
        /// 以指定字符串格式返回Reader机型的固件版本信息和基带版本信息. 
        /// </summary>
        /// <param name="errStr"></param>
        public ReaderInfo ReaderInfoQuery(out string errStr)
        {
            // Like the methods that follow, this returns whatever the inner protocol reader
            // returns, along with its error text.
            return reader.ReaderInfoQuery(out errStr);
        }

        /// <summary>
        /// 获得固件版本信息
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            return reader.FirmwareVersionQuery(out errStr);
        }

        /// <summary>
        /// 获得RFID机型的IP参数. 
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public IpParameter GetIpParameter(out string errStr)
        {
            return reader.GetIpParameter(out errStr);
        }

        /// <summary>
        /// 设置RFID机型的IP参数. 
        /// </summary>
        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            return reader.SetIpParameter(ipParam, out errStr);
        }

        /// <summary>
        /// 获得RFID机型的串口参数. 
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public BaudRate GetComParameter(out string errStr)
        {
            return reader.GetComParameter(out errStr);
        }

        /// <summary>
        /// 设置RFID机型的串口波特率
        /// </summary>
        /// <param name="baudRate"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            // The empty value is always replaced by the inner reader's own errStr.
            errStr = "";

            return reader.SetComParameter(baudRate, out errStr);
        }

        /// <summary>
        /// 获得RS485通信参数
        /// </summary>
        /// <param name="errStr">错误信息</param>
        /// <returns>RS485通信参数，错误时为null</returns>
        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            return reader.GetRS485Parameter(out errStr);
        }

        /// <summary>
        /// 设置RS485通信参数
        /// </summary>
        /// <param name="param">通信参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            return reader.SetRS485Parameter(param, out errStr);
        }

        /// <summary>
        /// 设置Reader地址
        /// </summary>
        /// <param name="address"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetReaderAddress(byte address, out string errStr)
        {
            return reader.SetReaderAddress(address, out errStr);
        }

        /// <summary>
        /// 获得RFID机型的输出功率参数. 
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            return reader.GetPowerList(out errStr);
        }

        /// <summary>
        /// 设置RFID机型的输出功率参数. 
        /// </summary>
        /// <param name="powerList">输出功率</param>
        /// <param name="errStr"></param> 
        /// <returns></returns>
        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            return reader.SetPowerList(powerList,out errStr);
        }

        /// <summary>
        /// 启用或关闭读写器保活机制. 0x00：保活机制关闭 0x01：保活机制开启
        /// </summary>
        /// <param name="msgSerialNumber"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool KeepAlive(int msgSerialNumber,out string errStr)
        {
            // The serial number is passed through to the inner reader as given.
            return reader.KeepAlive(msgSerialNumber, out errStr);
        }

        /// <summary>
        /// 获得RFID机型的设备当前已开启的功能. 
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public RfidCapabilityQueryResponse GetRfidCapability(out string errStr)
        {
            return reader.GetRfidCapability(out errStr);
        }
        #endregion

        #region 扫描相关命令

        /**
         * 扫描EPC
         * @param EPC工作模式,0x00:指定工作模式 0x01:循环扫描模式
         */
        public bool ScanEPC(uint antenna,bool isLoop,out string errStr)
        {
            // The antenna, the loop flag and the length limits are passed through without any
            // checks here.
            return reader.ScanEPC(antenna, isLoop, out errStr);
        }

        /**
         * 扫描EPC+TID
         * @param EPC工作模式,0x00:指定工作模式 0x01:循环扫描模式
         * @param TID长度，0-32
         */
        public bool ScanTID(uint antenna,bool isLoop, byte maxLength, out string errStr)
        {
            return reader.ScanTID(antenna, isLoop, maxLength, out errStr);
        }

        /**
         * 扫描EPC+UserData
         * @param EPC工作模式,0x00:指定工作模式 0x01:循环扫描模式
         * @param UserData长度，0-64
         */
        public bool ScanUserData(uint antenna,bool isLoop, byte maxLength, out string errStr)
        {            
            return reader.ScanUserData(antenna, isLoop, maxLength, out errStr);
        }
        #endregion

        #region EPC标签查找定位
        /**
         * EPC标签识别与定位
         */
        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            return reader.TagInventory(param, out errStr);
        }

        /// <summary>
        /// 该命令仅支持6B标签的盘点，不保证物联优码
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            return reader.Inventory6BTag(param, out errStr);
        }
        #endregion        

        #region Tag访问操作
        /// <summary>
        /// 实时验证EPC号码是否有效
        /// </summary>
        public bool EpcMatch(byte[] epc,out string errStr)
        {
            return reader.EpcMatch(epc,out errStr);
        }

        /**
         * 从Tag读取数据
         */ 
        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            return reader.ReadTag(param,out errStr);
        }

        /**
         * 写Tag
         */
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            return reader.WriteTag(param, out errStr);
        }

        /**
         * LockTag
         * @param action 动作代码对应内存区：杀死密码 访问密码 EPC  TID  User
         *     0x00:解锁   0x01:加锁    0x02:永久加锁
         *     parameter[0]  对应低0-3位  
         *     parameter[1]i 对应高4-7位
         *     共20位
         * @param option  密码使用方式：0x00:使用6-137配置字中指定的密码 0x01:使用6-137中指定的密码，但不写入阅读器内部块  0x02:使用6-138中指定的密码 0x03:使用6-138中指定的密码，但不写入阅读器内部块 0x04:不使用密码并添加到授权块第一块
         * @param accessPassword 访问密码
         */
        public bool LockTag(LockTagParameter param, out string errStr)
        {
            return reader.LockTag(param,out errStr);
        }

        /// <summary>
        /// 该指令用以实现对指定 Tag 的永久灭活。
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool KillTag(KillTagParameter param,out string errStr)
        {
            return reader.KillTag(param, out errStr);
        }

        #endregion

        #region 高级功能
        /// <summary>
        /// 设置EPC Class1 Gen2协议基带参数
        /// </summary>
        /// <param name="paramList">Key-EpcBasebandParam Value-参数值</param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            return reader.SetEpcBasebandParameter(paramList, out errStr);
        }

        /// <summary>
        /// 查询EPC Class1 Gen2协议基带参数
        /// </summary>
        /// <returns>Key-EpcBasebandParam Value-参数值</returns>
        public Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr)
        {
            return reader.GetEpcBasebandParameter(out errStr);
        }


        #endregion

        #region 网关算法接口
        /// <summary>
        /// 读写器停止操作
        /// </summary>
        public bool Stop(out string errStr)
        {
            // Stops the inner reader's current operation; the connection stays open.
            return reader.Stop(out errStr);
        }
        #endregion

        #region 光感应

        /// <summary>
        /// 取得通用输入当前电平
        /// </summary>
        /// <returns></returns>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            return reader.GetGpiLevel(out errStr);
        }

        /// <summary>
        /// 设置指定端口通用输出电平值
        /// </summary>
        /// <param name="gpoLevel"></param>
        /// <returns></returns>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            return reader.SetGpoLevel(gpoLevel, out errStr);
        }

        /// <summary>
        /// 通用GPI状态参数查询
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            return reader.GpiTriggerConfig(param,out errStr);
        }

        /// <summary>
        /// 查询指定端口的GPI触发参数
        /// </summary>
        /// <param name="port">端口号</param>
        /// <returns></returns>
        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port,out string errStr)
        {
            return reader.GpiTriggerQuery(port, out errStr);
        }

        /// <summary>
        /// 设置触发帧
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool Gate_SetTriggerFrame(TriggerFrameParameter param, out string errStr)
        {
            // ret stays false for any protocol that this method does not send.
            errStr = "";
            bool ret = false;
            Gate_TriggerFrameParameter par = new Gate_TriggerFrameParameter();
            switch (param.Protocol)
            {
                case ProtocolVersion.CRP:
                    break;
                case ProtocolVersion.LRP:
                    break;
                case ProtocolVersion.GXP:
                    break;
                case ProtocolVersion.GRP:

                    // Protocol number 11 is used for Address 1 and number 12 for Address 2. Any
                    // other Address also gets 11.
                    byte protocolNum = 11;
                    if (param.Address == 2)
                    {
                        protocolNum = 12;
                    }
                    // The scan settings are copied field by field into a new ScanTagParameter, and
                    // the encoded manual-inventory command from this object becomes the frame's
                    // configuration data.
                    ReaderAPI.Protocol.GRP.Gate_ManualInventory mi = new ReaderAPI.Protocol.GRP.Gate_ManualInventory(true,
                        new ScanTagParameter
                        {
                            Antenna = param.ScanParam.Antenna,
                            IsLoop = param.ScanParam.IsLoop,
                            TidParameter = param.ScanParam.TidParameter,
                            UserDataParameter = param.ScanParam.UserDataParameter,
                            SelectTagParameter = param.ScanParam.SelectTagParameter,
                            ReserveParameter = param.ScanParam.ReserveParameter
                        }
                        );
                    par.Protocol = protocolNum;
                    par.ConfigData = mi.TransmitterData;
                    break;
                case ProtocolVersion.ISO180006B:
                    break;
            }
            // Only the GRP case fills par (protocol number and config data), so only it is sent;
            // the other protocols send nothing and return false.
            if (param.Protocol == ProtocolVersion.GRP)
            {
                ret=reader.Gate_SetTriggerFrame(par, out errStr);
            }
            return ret;
        }

        /// <summary>
        /// 查询触发帧
        /// </summary>
        /// <param name="protocolNum">协议号</param>
        /// <returns></returns>
        public TriggerFrameParameter Gate_GetTriggerFrame(byte protocolNum,out string errStr)
        {
            // Always returns a new object. Only GRP frames (protocol numbers 0x0b and 0x0c) are
            // decoded; for other numbers, or a null frame, the fields keep their defaults.
            TriggerFrameParameter par = new TriggerFrameParameter();
            Gate_TriggerFrameParameter frame = reader.Gate_GetTriggerFrame(protocolNum, out errStr);
            if (frame != null)
            {
                switch (frame.Protocol)
                {
                    case 0x01:
                        break;
                    case 0x02:
                        break;
                    case 0x03:
                        break;
                    case 0x04:
                        break;
                    case 0x05:
                        break;
                    case 0x06:
                        break;
                    case 0x0b:
                    case 0x0c:
                        par.Protocol = ProtocolVersion.GRP;
                        // 协议号11为地址1, 12为地址2 (与 Gate_SetTriggerFrame 相同)
                        par.Address = (byte)(frame.Protocol == 0x0c ? 0x02 : 0x01);
                        par.ScanParam = new ScanTagParameter();
                        if (frame.ConfigData == null)
                        {
                            Log.Info("p.ConfigData=null");
                        }
                        else
                        {
                            Log.Info("p.ConfigData.Length=" + frame.ConfigData.Length);
                        }
                        // The first five bytes and the last byte are dropped. For example, with
                        // ConfigData of length 12, data gets the 6 bytes at indices 5 to 10.
                        byte[] data = new byte[frame.ConfigData.Length - 6];
                        Array.Copy(frame.ConfigData, 5, data, 0, data.Length);
                        if (data.Length >= 6)
                        {
                            // data[0] is skipped, and data[1] to data[4] form a big-endian 32-bit
                            // antenna value; for example, 00 00 00 05 gives 5. data[5] equal to
                            // 0x01 sets loop mode.
                            par.ScanParam.Antenna = (uint)((data[1] << 24) | (data[2] << 16) | (data[3] << 8) | data[4]);
                            par.ScanParam.IsLoop = data[5] == 0x01;
                            if (data.Length == 6)
                            {
                                // This break leaves the switch, so a frame with no optional blocks
                                // returns only the antenna and the loop setting.
                                break;
                            }
                            // From offset 6, each block starts with a tag byte: 0x01 carries a
                            // 2-byte big-endian length and then that many select bytes; 0x02
                            // carries 2 TID bytes; 0x03 and 0x04 each carry 3 bytes. For example,
                            // 02 00 08 sets TidParameter to {00, 08} and moves pos to 9.
                            int pos = 6;
                            do
                            {
                                switch (data[pos])
                                {
                                    case 0x01:
                                        par.ScanParam.SelectTagParameter = new byte[((data[pos + 1] << 8) + data[pos + 2])];
                                        pos += 3;
                                        Array.Copy(data, pos, par.ScanParam.SelectTagParameter, 0, par.ScanParam.SelectTagParameter.Length);
                                        pos += par.ScanParam.SelectTagParameter.Length;
                                        break;
                                    case 0x02:
                                        par.ScanParam.TidParameter = new byte[] { data[pos + 1], data[pos + 2] };
                                        pos += 3;
                                        break;
                                    case 0x03:
                                        par.ScanParam.UserDataParameter = new byte[] { data[pos + 1], data[pos + 2], data[pos + 3] };
                                        pos += 4;
                                        break;
                                    case 0x04:
                                        par.ScanParam.ReserveParameter = new byte[] { data[pos + 1], data[pos + 2], data[pos + 3] };
                                        pos += 4;
                                        break;
                                    default:
                                        // An unknown tag pushes pos past the end, which stops
                                        // parsing; any remaining bytes are ignored.
                                        pos += data.Length;
                                        break;
                                }
                            } while (pos < data.Length);
                        }
                        break;
                    case 0x0d:
                        break;
                }
            }
            return par;
        }

        #endregion

        #region 高速相关命令

        #region 射频模块设置相关命令
        /// <summary>
        /// 获得射频频率段参数
        /// </summary>
        /// <param name="errStr">错误信息</param>
        public FrequencyParameter GetFrequency(out string errStr)
        {
            return reader.GetFrequency(out errStr);
        }

        /// <summary>
        /// 设置射频频率段参数
        /// </summary>
        /// <param name="freqParam">射频频率段参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            return reader.SetFrequencyBand(freqParam,out errStr);
        }

        /// <summary>
        /// 设置射频频率参数
        /// </summary>
        /// <param name="freqParam">射频频率段参数</param>
        /// <param name="errStr">错误信息</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            return reader.SetFrequency(freqParam, out errStr);
        }

        #endregion

        #region 网关模式设置相关命令
        /// <summary>
        /// 设置输入信号模式
        /// </summary>
        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            return reader.SetInventoryMode(param,out errStr);
        }

        /// <summary>
        /// 查询当前读写器输入信号模式
        /// </summary>
        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            return reader.GetInventoryMode(out errStr);
        }
        #endregion

        #region 更新升级相关命令

        /// <summary>
        /// 固件更新
        /// </summary>
        /// <param name="package">升级数据包</param>
        /// <returns></returns>
        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            return reader.FirmwareUpgrade(package, out errStr);
        }

        /// <summary>
        /// 基带更新
        /// </summary>
        /// <param name="package">升级数据包</param>
        /// <returns></returns>
        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            return reader.BasebandUpgrade(package, out errStr);
        }

        /// <summary>
        /// 重启Reader
        /// </summary>
        /// <returns></returns>
        public bool ReaderReset(out string errStr)
        {
            // Forwards to the inner reader's ResetReader, which differs in name from this method.
            return reader.ResetReader(out errStr);
        }
        #endregion

        #region 韦根相关命令

        /// <summary>
        /// 设置WG格式
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            return reader.SetWGParameter(param, out errStr);
        }

        /// <summary>
        /// 读取韦根格式
        /// </summary>
        /// <returns></returns>
        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            return reader.GetWGParameter(out errStr);
        }      

        #endregion

        #region 标签数据过滤
        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            // The repeat time and the RSSI value are passed to the inner reader unchanged.
            return reader.SetTagReportParamter(repeatTime, rssi, out errStr);
        }

        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            return reader.GetTagReportParamter(out errStr);
        }
        #endregion

        #region 命令扩展

        /// <summary>
        /// 模块组切换
        /// </summary>
        /// <param name="group">组编号</param>
        /// <returns></returns>
        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            // Switches the inner reader's module group; the Group property reads the current group
            // from the inner reader.
            return reader.SwitchModuleGroup(group, out errStr);
        }
        #endregion

        #region 通道驻波相关命令      

        /// <summary>
        /// 设置射频通道频率与连续载波模式
        /// </summary>
        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            return reader.SetRFCarrier(ant, freq, out errStr);
        }

        /// <summary>
        /// 获取射频统参数
        /// </summary>
        /// <param name="ant"></param>
        /// <param name="freq"></param>
        /// <returns></returns>
        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            return reader.GetSWRParameter(ant, freq, out errStr);
        }

        /// <summary>
        /// 设置读写器端口号
        /// </summary>
        /// <param name="portnum"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetReaderPortNum(byte portnum, out string errStr)
        {
            // Sends the port number to the reader; this object's PortNum field is not changed by
            // the call.
            return reader.SetReaderPortNum(portnum, out errStr);
        }
        #endregion
        #endregion
    }
}
