/*
 * Wraps one gate controller, found by name, behind a single object: Connect builds a GRP protocol
 * gate object, subscribes to its six events and raises each again with this gate's name, then
 * reads the work-reader table and the built-in reader protocol into cached fields. Nearly every
 * other method forwards to that gate object, so Connect must be called first; before Connect and
 * after Disconnect the gate field is null and any forwarding call throws NullReferenceException.
 * Inventory start and stop branch on the built-in reader protocol (CRP, LRP or DORMEZO) and send
 * protocol-specific commands through Gate_PassingMessages to reader address 1 or 2. Storing and
 * reading trigger frames packs protocol and reader into one code byte, 0x01 to 0x06, and both
 * directions keep that mapping.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI
{
    public class CommonGate
    {
        /// <summary>
        /// Protocol object created by Connect and set back to null by Disconnect; every forwarding
        /// method dereferences it without a null check. After a failed Connect it stays assigned
        /// even though isConnected is false.
        /// </summary>
        IGate gate;

        string gateName;//!< 门禁设备名称，唯一标识门禁设备
        public string GateName
        {
            get { return gateName; }
            set { gateName = value; }
        }
        string modelNumber;//!< 门禁设备型号
        public string ModelNumber
        {
            get { return modelNumber; }
            set { modelNumber = value; }
        }

        /// <summary>
        /// 门禁设备是否连接
        /// </summary>
        bool isConnected = false;
        /// <summary>
        /// Only Connect and Disconnect open or close the link; writing this property just changes
        /// the flag those two methods test, so setting it false leaves a live gate that Disconnect
        /// will then skip.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; }
        }

        /// <summary>
        /// 设备通讯协议版本
        /// </summary>
        ProtocolVersion protocol = ProtocolVersion.GRP;
        public ProtocolVersion Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        /// <summary>
        /// 设备内置读写器通讯协议版本
        /// </summary>
        ProtocolVersion readerProtocol = ProtocolVersion.Unknown;
        /// <summary>
        /// Cached with the gate object's ReaderProtocolVer by Connect and Gate_Ctrb_SetModuleType.
        /// Gate_Inventory and Gate_StopInventory switch on the gate object's copy, not on this
        /// field, so the two must stay assigned together.
        /// </summary>
        public ProtocolVersion ReaderProtocol
        {
            get { return readerProtocol; }
            set { readerProtocol = value; }
        }

        /// <summary>
        /// 通讯端口对象
        /// </summary>
        IPort commPort;

        /// <summary>
        /// 门禁设备是否使用RS485接口
        /// </summary>
        bool isRs485 = false;
        /// <summary>
        /// Loaded from the configuration entry in the constructor; nothing else in this class
        /// changes it except the setter.
        /// </summary>
        public bool IsRs485
        {
            get { return isRs485; }
            set { isRs485 = value; }
        }

        /// <summary>
        /// 门禁设备RS485通讯地址
        /// </summary>
        byte rs485Address;
        public byte Rs485Address
        {
            get { return rs485Address; }
            set { rs485Address = value; }
        }

        /// <summary>
        /// 读写器1是否启用
        /// </summary>
        bool reader1Enable = false;
        /// <summary>
        /// Filled by Connect from byte 1 of the work-reader table (1 means enabled).
        /// Gate_StopInventory tests the gate object's copy, which Connect sets in the same
        /// statement.
        /// </summary>
        public bool Reader1Enable
        {
            get { return reader1Enable; }
            set { reader1Enable = value; }
        }

        /// <summary>
        /// 读写器2是否启用
        /// </summary>
        bool reader2Enable = false;
        /// <summary>
        /// Filled by Connect from byte 2 of the work-reader table; the gate object's copy decides
        /// whether Gate_StopInventory sends a stop to reader address 2.
        /// </summary>
        public bool Reader2Enable
        {
            get { return reader2Enable; }
            set { reader2Enable = value; }
        }

        /// <summary>
        /// 标签数据接收事件
        /// </summary>
        public event TagDataReceivedHandle OnTagDataReceived;
        /// <summary>
        /// 红外触发状态事件
        /// </summary>
        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        /// <summary>
        /// 门禁进出触发事件
        /// </summary>
        public event RxdInOutStateHandle OnRxdInOutState;
        /// <summary>
        /// 通用输入输出接口状态
        /// </summary>
        public event RxdGpiTriggerStateHandle OnRxdGpiTriggerState;

        /// <summary>
        /// Raised with this gate's name for buffered tag data reported by the gate object.
        /// </summary>
        public event GateRxdBuffDataReceivedHandle OnGateBuffTagDataReceived;

        /// <summary>
        /// Raised with this gate's name when the gate object reports trigger receive-data state.
        /// </summary>
        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        /// <summary>
        /// Only the RS485 flag is loaded here, from the configuration entry matched by gateName;
        /// the enable flags and reader protocol keep their defaults until Connect reads them from
        /// the device.
        /// </summary>
        public CommonGate(string gateName)
        {
            this.gateName = gateName;
            ConfigFile cfg = new ConfigFile();
            ConfigFileItem item = cfg.FindReaderItem(gateName);
            isRs485 = item.IsRs485;
        }
        #region 读写器操作

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // Receives the error text of the follow-up queries; it is not returned, so their
            // failures only show as unchanged cached fields.
            string errStr = "";
            // A second Connect first tears down the previous gate object and its handlers, so
            // events are never delivered twice through two gate objects.
            if (isConnected)
            {
                Disconnect();
            }

            // A fresh gate object is created on every call; Connect always sets its protocol to
            // GRP whatever the Protocol property holds.
            gate = new ReaderAPI.Protocol.GRP.Gate(gateName);
            gate.ProtocolVer = ProtocolVersion.GRP;
            // Handlers are attached and the flag set only after the device link succeeds; on
            // failure the method returns false and Disconnect will not touch the unconnected gate
            // object.
            if (gate.Connect())
            {
                isConnected = true;
                // Each handler below only re-raises the event under this object's gateName, so
                // subscribers see the configured name rather than the name the gate object passes.
                gate.OnTagDataReceived += new TagDataReceivedHandle(Reader_OnMsgTagDataReceived);
                gate.OnRxdGpiTriggerState += new RxdGpiTriggerStateHandle(Gate_OnRxdGpiTriggerState);
                gate.OnRxdInOutState += new RxdInOutStateHandle(Gate_OnRxdInOutState);
                gate.OnRxdIrTriggerState += new RxdIrTriggerStateHandle(Gate_OnRxdIrTriggerState);
                gate.OnGateBuffTagDataReceived += new GateRxdBuffDataReceivedHandle(Gate_OnGateBuffTagDataReceived);
                gate.OnTriggerRxdDataState += new TriggerRxdDataStateHandle(Gate_OnTriggerRxdDataState);

                // A failure of the table or module-type queries is logged but does not undo the
                // connection; Connect still returns true and the enable flags and reader protocol
                // keep their previous values.
                try
                {
                    // Byte 1 and byte 2 of the table are the enable flags of reader 1 and 2; bytes
                    // 3 to 10 hold antenna slots used by the trigger-frame methods. For example a
                    // table starting {x, 1, 0, ...} enables reader 1 and disables reader 2.
                    byte[] workReader = gate.Gate_GetWorkReader(out errStr);
                    if (workReader != null)
                    {
                        gate.Reader1Enable = reader1Enable = workReader[1] == 1;
                        gate.Reader2Enable = reader2Enable = workReader[2] == 1;
                    }
                    // The module type is written both to the gate object and to the cached field
                    // so the inventory switches see the same protocol as ReaderProtocol reports.
                    gate.ReaderProtocolVer = readerProtocol = gate.Gate_Ctrb_GetModuleType(out errStr);
                   
                }
                catch (Exception ex)
                {
                    Log.Error("查询工作读写器失败：" + ex.Message);
                }
            }

            return isConnected;
        }

        /// <summary>
        /// Each forwarding handler checks for subscribers first, because raising an event with no
        /// handlers would throw on the null delegate.
        /// </summary>
        private void Gate_OnTriggerRxdDataState(string readerName, Gate_TriggerRxdDataStateParameter state)
        {
            if (OnTriggerRxdDataState != null)
            {
                OnTriggerRxdDataState(gateName, state);
            }
        }

        private void Gate_OnGateBuffTagDataReceived(string readerName, Gate_RxdBuffData tagData)
        {
            if (OnGateBuffTagDataReceived != null)
            {
                OnGateBuffTagDataReceived(gateName, tagData);
            }
        }
        private void Gate_OnRxdInOutState(string name, Gate_InOutStateParameter state)
        {
            if (OnRxdInOutState != null)
            {
                OnRxdInOutState(gateName, state);
            }
        }

        private void Gate_OnRxdIrTriggerState(string readerName, Dictionary<byte, bool> irState)
        {
            if (OnRxdIrTriggerState != null)
            {
                OnRxdIrTriggerState(gateName, irState);
            }
        }

        private void Gate_OnRxdGpiTriggerState(string readerName, Gate_GpiTriggerStateParameter gpiState)
        {
            if (OnRxdGpiTriggerState != null)
            {
                OnRxdGpiTriggerState(gateName, gpiState);
            }
        }


        /// <summary>
        /// The parameter shadows the field, so this.gateName is used to report the configured name
        /// instead of the one the gate object supplied.
        /// </summary>
        private void Reader_OnMsgTagDataReceived(string gateName, RxdTagData tagData)
        {
            if (OnTagDataReceived != null)
            {
                OnTagDataReceived(this.gateName, tagData);
            }
        }




        /// <summary>
        /// 断开设备连接
        /// </summary>
        public void Disconnect()
        {
            // Guard makes repeated Disconnect calls, or a call after a failed Connect, do nothing.
            if (gate != null && isConnected)
            {
                // The flag is cleared before teardown so a Connect that follows sees a clean state
                // even if gate.Disconnect throws.
                isConnected = false;
                // Removing with a new delegate works because delegate equality compares target and
                // method, so each handler added in Connect is matched and removed.
                gate.OnTagDataReceived -= new TagDataReceivedHandle(Reader_OnMsgTagDataReceived);
                gate.OnRxdGpiTriggerState -= new RxdGpiTriggerStateHandle(Gate_OnRxdGpiTriggerState);
                gate.OnRxdInOutState -= new RxdInOutStateHandle(Gate_OnRxdInOutState);
                gate.OnRxdIrTriggerState -= new RxdIrTriggerStateHandle(Gate_OnRxdIrTriggerState);
                gate.OnGateBuffTagDataReceived -= new GateRxdBuffDataReceivedHandle(Gate_OnGateBuffTagDataReceived);
                gate.OnTriggerRxdDataState -= new TriggerRxdDataStateHandle(Gate_OnTriggerRxdDataState);

                gate.Disconnect();
                // Dropping the reference makes later forwarding calls fail with
                // NullReferenceException instead of talking to a closed gate object.
                gate = null;
            }
        }

        #endregion

        #region 控制器操作
        /// <summary>
        /// Like the other controller methods below, this passes straight to the gate object and
        /// returns its result and error text unchanged.
        /// </summary>
        public bool Gate_Ctrb_Restart(out string errStr)
        {
            return gate.Gate_Ctrb_Restart(out errStr);
        }

        /// <summary>
        /// 设置设备UTC时间
        /// </summary>
        /// <param name="utc">UTC时间</param>
        /// <returns></returns>
        public bool Gate_Ctrb_SetUtcTime(DateTime utc, out string errStr)
        {
            return gate.Gate_Ctrb_SetUtcTime(utc, out errStr);
        }

        /// <summary>
        /// 查询设备UTC时间
        /// </summary>
        /// <returns></returns>
        public DateTime Gate_Ctrb_GetUtcTime(out string errStr)
        {
            return gate.Gate_Ctrb_GetUtcTime(out errStr);
        }

        /// <summary>
        /// 网络通讯交互测试（不带数据）
        /// </summary>
        /// <returns></returns>
        public bool Gate_Ctrb_LinkConfirm(out string errStr)
        {
            return gate.Gate_Ctrb_LinkConfirm(out errStr);
        }

        /// <summary>
        /// 设置物理地址
        /// </summary>
        /// <param name="mac">MAC地址</param>
        /// <returns></returns>
        public bool Gate_Ctrb_SetMac(byte[] mac, out string errStr)
        {
            return gate.Gate_Ctrb_SetMac(mac, out errStr);
        }

        /// <summary>
        /// 查询物理地址
        /// </summary>
        /// <returns></returns>
        public byte[] Gate_Ctrb_GetMac(out string errStr)
        {
            return gate.Gate_Ctrb_GetMac(out errStr);
        }

        /// <summary>
        /// 设置设备的IP配置
        /// </summary>
        /// <param name="ipParam">IP参数，包括IP地址、子网掩码、网关及端口信息</param>
        /// <returns></returns>
        public bool Gate_Ctrb_SetIP(Gate_IpParameter ipParam, out string errStr)
        {
            return gate.Gate_Ctrb_SetIP(ipParam, out errStr);
        }

        /// <summary>
        /// 查询设备IP配置
        /// </summary>
        /// <returns></returns>
        public Gate_IpParameter Gate_Ctrb_GetIP(out string errStr)
        {
            return gate.Gate_Ctrb_GetIP(out errStr);
        }

        /// <summary>
        /// 恢复默认参数
        /// </summary>
        /// <returns></returns>
        public bool Gate_Ctrb_DefaultParam(out string errStr)
        {
            return gate.Gate_Ctrb_DefaultParam(out errStr);
        }

        /// <summary>
        /// 设置协议模式
        /// </summary>
        /// <param name="protocol">协议版本号</param>
        /// <returns></returns>
        public bool Gate_Ctrb_SetModuleType(ProtocolVersion protocol, out string errStr)
        {
            // The cached reader protocol is changed only when the device accepts the new mode, so
            // a failed call leaves inventory commands using the old protocol.
            bool ret = gate.Gate_Ctrb_SetModuleType(protocol, out errStr);
            if (ret)
                gate.ReaderProtocolVer = readerProtocol = protocol;

            return ret;
        }

        /// <summary>
        /// 获取当前使用的协议模式
        /// </summary>
        /// <returns></returns>
        public ProtocolVersion Gate_Ctrb_GetModuleType(out string errStr)
        {
            // Returns the device's current mode without updating the cached field or the gate
            // object; Gate_Ctrb_SetModuleType is the path that updates both.
            return gate.Gate_Ctrb_GetModuleType(out errStr);
        }

        /// <summary>
        /// 升级应用程序
        /// </summary>
        /// <returns></returns>
        public bool Gate_Ctrb_UpdataApp(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            return gate.Gate_Ctrb_UpdataApp(package, out errStr);
        }

        /// <summary>
        /// 查询基本信息
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public string Gate_Ctrb_VersionQuery(out string errStr)
        {
            return gate.Gate_CtrbVersionQuery(out errStr);
        }


        #endregion

        #region 天线操作
        /// <summary>
        /// 设置EAS
        /// </summary>
        /// <param name="param">EAS参数</param>
        /// <returns></returns>
        public bool Gate_SetEas(EasParameter param, out string errStr)
        {
            return gate.Gate_SetEas(param, out errStr);
        }

        /// <summary>
        /// 查询EAS
        /// </summary>
        /// <returns></returns>
        public EasParameter Gate_GetEas(out string errStr)
        {
            return gate.Gate_GetEas(out errStr);
        }

        /// <summary>
        /// 设置工作读写器（0br-关闭，1br-开启）
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool Gate_SetWorkReader(byte[] param, out string errStr)
        {
            // The array uses the same layout Gate_GetWorkReader returns: enable flags at bytes 1
            // and 2, antenna slots at bytes 3 to 10. Gate_SetTriggerFrame writes it back after
            // changing the slots.
            return gate.Gate_SetWorkReader(param, out errStr);
        }

        /// <summary>
        /// 查询工作读写器
        /// </summary>
        /// <returns></returns>
        public byte[] Gate_GetWorkReader(out string errStr)
        {
            return gate.Gate_GetWorkReader(out errStr);
        }

        #endregion


        #region 门禁操作
        /// <summary>
        /// 设置红外延迟时间
        /// </summary>
        /// <param name="sec">红外延迟时间</param>
        /// <returns></returns>
        public bool Gate_SetIrDelay(byte sec, out string errStr)
        {
            return gate.Gate_SetIrDelay(sec, out errStr);
        }

        /// <summary>
        /// 查询红外延迟时间
        /// </summary>
        /// <returns></returns>
        public byte Gate_GetIrDelay(out string errStr)
        {
            return gate.Gate_GetIrDelay(out errStr);
        }

        /// <summary>
        /// 手动开始或终止盘点（适用于LRP）
        /// </summary>
        /// <param name="isStart">True-手动开始盘点，False-手动终止盘点</param>
        /// <returns></returns>
        public bool Gate_ManualInventory(bool isStart, out string errStr)
        {
            // Gate-level start or stop; Gate_Inventory and Gate_StopInventory use it as the whole
            // LRP path.
            return gate.Gate_ManualInventory(isStart, out errStr);
        }

        #endregion


        #region 读写器操作
        /// <summary>
        /// 开始盘点
        /// </summary>
        /// <param name="param">盘点参数</param>
        /// <returns></returns>
        public bool Gate_Inventory(ScanTagParameter param, byte readerAddress, out string errStr)
        {
            // The branch follows the gate object's reader protocol; any protocol other than CRP,
            // LRP or DORMEZO matches no case and the method returns true without sending anything.
            errStr = "";
            switch (gate.ReaderProtocolVer)
            {
                case ProtocolVersion.CRP:
                    // A copy is built so the caller's parameter object is not handed to the
                    // command; the antenna value is cast to one byte.
                    ScanTagParameter crpParam = new ScanTagParameter();
                    crpParam.Antenna = (byte)param.Antenna;
                    crpParam.IsLoop = param.IsLoop;
                    crpParam.TidParameter = param.TidParameter;
                    crpParam.UserDataParameter = param.UserDataParameter;
                    crpParam.SelectTagParameter = param.SelectTagParameter;

                    ReaderAPI.Protocol.CRP.MsgTagInventory command = new ReaderAPI.Protocol.CRP.MsgTagInventory(crpParam);

                    // readerAddress picks which built-in reader receives the pass-through command;
                    // a failed send returns false with the gate's error text.
                    if (!gate.Gate_PassingMessages(ProtocolVersion.CRP, readerAddress, command, out errStr))
                        return false;
                    break;
                case ProtocolVersion.LRP:
                    // LRP ignores both param and readerAddress and starts inventory for the whole
                    // gate.
                    if (!Gate_ManualInventory(true, out errStr))
                        return false;
                    break;
                case ProtocolVersion.DORMEZO:
                    if (!DormezoTagInventory(param, readerAddress, out errStr))
                        return false;
                    break;
            }

            return true;
        }

        //RRP执行卡盘点
        public bool DormezoTagInventory(ScanTagParameter param, byte readerAddress, out string errStr)
        {
            // Sends up to four pass-through commands in order: TID setting, antenna setting,
            // optional tag filter, then the inventory itself. Only the antenna and inventory
            // results decide the return value.
            errStr = "";

            ScanTagParameter scanParam = new ScanTagParameter();
            scanParam.Antenna = param.Antenna;
            scanParam.IsLoop = param.IsLoop;
            scanParam.TidParameter = param.TidParameter;
            scanParam.UserDataParameter = param.UserDataParameter;
            scanParam.SelectTagParameter = param.SelectTagParameter; 

            
            bool tidQuery = false;
            // TID reading is turned on when the second byte of TidParameter is nonzero; for
            // example {0, 6} turns it on and {0, 0} or null leaves it off.
            if ((scanParam.TidParameter != null) && (scanParam.TidParameter[1] > 0))
                tidQuery = true;
            ReaderAPI.Protocol.DORMEZO.MsgEpcTidInventoryConfig tidCommand = new ReaderAPI.Protocol.DORMEZO.MsgEpcTidInventoryConfig(tidQuery, false);
            // The result of this send is not checked, and errStr is overwritten by the antenna
            // command that follows.
            gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, readerAddress, tidCommand, out errStr);

            bool success = false;
            // If the antenna setting fails, no filter or inventory is sent and the method returns
            // false.
            ReaderAPI.Protocol.DORMEZO.MsgAntennaConfig antennaCommand = new ReaderAPI.Protocol.DORMEZO.MsgAntennaConfig((byte)scanParam.Antenna, false);

            if (gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, readerAddress, antennaCommand, out errStr))
            {
                // SelectTagParameter holds memory bank at index 0, a big-endian pointer at 1 and
                // 2, a length at 3 and filter data from index 4. For example {1, 0x00, 0x20, 0x60,
                // ...} gives bank 1, Ptr 32, Length 96. The array must have at least four bytes or
                // the copy length goes negative.
                if (param.SelectTagParameter != null)
                {
                    ReaderAPI.Protocol.DORMEZO.TagFilterParameter filterParam = new ReaderAPI.Protocol.DORMEZO.TagFilterParameter();
                    filterParam.MB = (ReaderAPI.EntityClass.MemoryBank)(scanParam.SelectTagParameter[0]);
                    filterParam.Ptr = (UInt16)((scanParam.SelectTagParameter[1] << 8) + scanParam.SelectTagParameter[2]);
                    filterParam.Length = scanParam.SelectTagParameter[3];
                    filterParam.FilterData = new byte[scanParam.SelectTagParameter.Length - 4];
                    Array.Copy(scanParam.SelectTagParameter, 4, filterParam.FilterData, 0, filterParam.FilterData.Length);

                    ReaderAPI.Protocol.DORMEZO.MsgTagFilter filterCommand = new ReaderAPI.Protocol.DORMEZO.MsgTagFilter(false, filterParam);
                    // The filter command's result is ignored; the inventory is sent whether or not
                    // the filter was accepted.
                    gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, readerAddress, filterCommand, out errStr);

                }

                // A loop inventory returns at once and its tags arrive later through the gate
                // object's tag event; a single inventory carries one tag in its reply.
                if (scanParam.IsLoop)
                {
                    ReaderAPI.Protocol.DORMEZO.MsgTagInventory command = new ReaderAPI.Protocol.DORMEZO.MsgTagInventory(0);
                    success = gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, readerAddress, command, out errStr);
                }
                else
                {
                    ReaderAPI.Protocol.DORMEZO.MsgTagInventory_Single command = new ReaderAPI.Protocol.DORMEZO.MsgTagInventory_Single();
                    success = gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, readerAddress, command, out errStr);
                    // A single inventory returns its tag in the reply, so it is raised through
                    // OnTagDataReceived here rather than arriving through the gate's event (only
                    // when the reply came).
                    if (success && OnTagDataReceived != null)
                    {
                        // Only antenna, EPC, TID and RSSI from the reply are copied into the event
                        // data.
                        RxdTagData tagData = new RxdTagData();
                        tagData.Antenna = command.ReceivedMessage.Antenna;
                        tagData.EPC = command.ReceivedMessage.EPC;
                        tagData.TID = command.ReceivedMessage.TID;
                        tagData.RSSI = command.ReceivedMessage.RSSI;

                        if (OnTagDataReceived != null)
                        {
                            OnTagDataReceived(gateName, tagData);
                        }

                    }
                    

                }
            }

            // False when the antenna setting failed or the inventory command was not accepted.
            return success;
        }

        /// <summary>
        /// 停止盘点
        /// </summary>
        /// <returns></returns>
        public bool Gate_StopInventory(out string errStr)
        {
            // For CRP and DORMEZO a stop goes to reader 1 and then reader 2, each only if enabled
            // in the gate object. The first failure returns at once, so reader 2 is not stopped if
            // reader 1 fails. With neither enabled nothing is sent and the result is true.
            errStr = "";
            switch (gate.ReaderProtocolVer)
            {
                case ProtocolVersion.CRP:
                    if (gate.Reader1Enable)
                    {
                        ReaderAPI.Protocol.CRP.MsgStop command = new ReaderAPI.Protocol.CRP.MsgStop();
                        if (!gate.Gate_PassingMessages(ProtocolVersion.CRP, 1, command, out errStr))
                            return false;
                    }
                    if (gate.Reader2Enable)
                    {
                        ReaderAPI.Protocol.CRP.MsgStop command = new ReaderAPI.Protocol.CRP.MsgStop();
                        if (!gate.Gate_PassingMessages(ProtocolVersion.CRP, 2, command, out errStr))
                            return false;
                    }
                    break;
                case ProtocolVersion.LRP:
                    // LRP stops the gate-level manual inventory, the same call Gate_Inventory used
                    // to start it.
                    if (!Gate_ManualInventory(false, out errStr))
                        return false;
                    break;
                case ProtocolVersion.DORMEZO:
                    if (gate.Reader1Enable)
                    {
                        ReaderAPI.Protocol.DORMEZO.MsgStop command = new ReaderAPI.Protocol.DORMEZO.MsgStop();
                        if (!gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, 1, command, out errStr))
                            return false;
                    }
                    if (gate.Reader2Enable)
                    {
                        ReaderAPI.Protocol.DORMEZO.MsgStop command = new ReaderAPI.Protocol.DORMEZO.MsgStop();
                        if (!gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, 2, command, out errStr))
                            return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 设置读写器工作模式
        /// </summary>
        /// <param name="param">工作参数</param>
        /// <returns></returns>
        public bool Gate_SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            // The parameter is passed unchanged; which reader it targets is left to the gate
            // object.
            return gate.Gate_SetInventoryMode(param, out errStr);
        }

        /// <summary>
        /// 获取读写器工作模式
        /// </summary>
        /// <returns></returns>
        public GateInventoryModeParameter Gate_GetInventoryMode(byte address, out string errStr)
        {
            // address selects the built-in reader whose mode is read.
            return gate.Gate_GetInventoryMode(address, out errStr);
        }

        /// <summary>
        /// 设置计数参数
        /// </summary>
        /// <returns></returns>
        public bool Gate_SetPeopleCount(Gate_PeopleCountParameter param, out string errStr)
        {
            return gate.Gate_SetPeopleCount(param, out errStr);
        }

        /// <summary>
        /// 查询计数参数
        /// </summary>
        /// <returns></returns>
        public Gate_PeopleCountParameter Gate_GetPeopleCount(out string errStr)
        {
            return gate.Gate_GetPeopleCount(out errStr);
        }

        /// <summary>
        /// 设置存储模式
        /// </summary>
        /// <param name="bufMode">存储参数</param>
        /// <returns></returns>
        public bool Gate_SetBufMode(Gate_BufModeInfo bufMode, out string errStr)
        {
            return gate.Gate_SetBufMode(bufMode, out errStr);
        }

        /// <summary>
        /// 查询存储模式
        /// </summary>
        /// <returns></returns>
        public Gate_BufModeInfo Gate_GetBufMode(out string errStr)
        {
            return gate.Gate_GetBufMode(out errStr);
        }

        /// <summary>
        /// 设置读写器客户信息
        /// </summary>
        /// <param name="param">客户参数</param>
        /// <returns></returns>
        public bool Gate_SetReaderClient(Gate_ReaderClientParameter param, out string errStr)
        {
            return gate.Gate_SetReaderClient(param, out errStr);
        }

        /// <summary>
        /// 查询读写器客户信息
        /// </summary>
        /// <returns></returns>
        public Gate_ReaderClientParameter Gate_GetReaderClient(out string errStr)
        {
            return gate.Gate_GetReaderClient(out errStr);
        }
        #endregion


        #region 通用IO

        /// <summary>
        /// 设置通用输出接口输出
        /// </summary>
        /// <param name="port">端口号1~4，255-全部端口</param>
        /// <param name="level">0-低电平，1-高电平</param>
        /// <returns></returns>
        public bool Gate_SetGpo(byte port, byte level, out string errStr)
        {
            // port 255 addresses all outputs at once, per the parameter doc above.
            return gate.Gate_SetGpo(port, level, out errStr);
        }

        /// <summary>
        /// 查询通用输入接口状态
        /// </summary>
        /// <returns>键-端口号，值-0:低电平,1:高电平</returns>
        public Dictionary<byte, byte> Gate_GetGpi(byte port, out string errStr)
        {
            // The result maps each port number to its level, 0 low and 1 high.
            return gate.Gate_GetGpi(port, out errStr);
        }

        /// <summary>
        /// 设置通用输入接口触发参数
        /// </summary>
        /// <param name="param">触发参数</param>
        /// <returns></returns>
        public bool Gate_SetGpiTrigger(Gate_GpiTriggerParameter param, out string errStr)
        {
            return gate.Gate_SetGpiTrigger(param, out errStr);
        }

        /// <summary>
        /// 查询通用输入接口触发参数
        /// </summary>
        /// <returns></returns>
        public Gate_GpiTriggerParameter Gate_GetGpiTrigger(byte port, out string errStr)
        {
            return gate.Gate_GetGpiTrigger(port, out errStr);
        }

        /// <summary>
        /// 设置读写器触发帧
        /// </summary>
        /// <param name="param">触发帧参数</param>
        /// <returns></returns>

        public bool Gate_SetTriggerFrame(TriggerFrameParameter param, out string errStr)
        {
            // Builds a frame made of a protocol code byte and ConfigData, the encoded inventory
            // frame the gate replays when triggered. Address 0x02 selects the reader 2 code of
            // each pair; any other address gets the reader 1 code.
            errStr = "";
            bool success = false;
            Gate_TriggerFrameParameter triggerParam = new Gate_TriggerFrameParameter();
            switch (param.Protocol)
            {
                case ProtocolVersion.CRP:
                    {
                        ScanTagParameter crpParam = new ScanTagParameter();
                        crpParam.Antenna = (byte)param.ScanParam.Antenna;
                        crpParam.IsLoop = param.ScanParam.IsLoop;
                        crpParam.TidParameter = param.ScanParam.TidParameter;
                        crpParam.UserDataParameter = param.ScanParam.UserDataParameter;
                        crpParam.SelectTagParameter = param.ScanParam.SelectTagParameter;

                        // The command is only built for its encoded bytes; nothing is sent to the
                        // reader here.
                        ReaderAPI.Protocol.CRP.MsgTagInventory command = new ReaderAPI.Protocol.CRP.MsgTagInventory(crpParam);

                        byte protocolNum = 0x01;
                        if (param.Address == 0x02)
                            protocolNum = 0x02;
                        triggerParam.Protocol = protocolNum;
                        // Gate_GetTriggerFrame later strips 5 leading and 2 trailing bytes from
                        // this data to get back antenna, loop flag and tagged options.
                        triggerParam.ConfigData = command.TransmitterData;
                    }
                    break;
                case ProtocolVersion.LRP:
                    {
                        // LRP stores no inventory bytes; its antennas are written into the
                        // work-reader slots and its TID setting sent to the reader.
                        byte protocolNum = 0x03;
                        if (param.Address == 0x02)
                            protocolNum = 0x04;
                        triggerParam.Protocol = protocolNum;

                        // Read-modify-write of the work-reader table; if the read fails (null) the
                        // slots are left alone and the method goes on to the TID step.
                        byte[] workReader = Gate_GetWorkReader(out errStr);
                        if (workReader != null)
                        {
                            byte antennaMask = (byte)param.ScanParam.Antenna;
                            if (param.Address == 0x01)	//读写器1
                            {
                                // Reader 1 owns slots 3 to 6. Each slot gets its antenna index
                                // when that bit of the mask is set, otherwise 0xFF. For example
                                // mask 0x05 gives slots {0, 0xFF, 2, 0xFF}.
                                byte k = 3;
                                for (int i = 0; i < 0x04; i++)
                                {
                                    if ((antennaMask & (1 << i)) > 0)
                                    {
                                        workReader[k] = (byte)i;
                                    }
                                    else
                                    { workReader[k] = 0xFF; }

                                    k++;
                                }
                            }
                            else if (param.Address == 0x02)    //读写器2
                            {
                                // Reader 2 owns slots 7 to 10, filled the same way; for any
                                // address other than 1 or 2 no slot is changed but the table is
                                // still written back.
                                byte k = 7;
                                for (int i = 0; i < 0x04; i++)
                                {
                                    if ((antennaMask & (1 << i)) > 0)
                                    {
                                        workReader[k] = (byte)i;
                                    }
                                    else
                                    { workReader[k] = 0xFF; }
                                    k++;
                                }
                            }
                            // The whole table is written back, so the enable flags read at the
                            // start are kept as they were.
                            success = gate.Gate_SetWorkReader(workReader, out errStr);
                            if (!success)
                                return false;
                        }

                        // TID is configured only when requested; no command turns it off when it
                        // is not requested.
                        if ((param.ScanParam.TidParameter != null) && (param.ScanParam.TidParameter[1] > 0))
                        {
                            ReaderAPI.Protocol.LRP.FastTidSaveAndConfig tidCommand = new ReaderAPI.Protocol.LRP.FastTidSaveAndConfig(false);
                            // Set-up frames go in pass-through to the built-in reader's address (1 or 2);
                            // only the stored trigger frame carries the code 0x03/0x04.
                            success = gate.Gate_PassingMessages(ProtocolVersion.LRP, param.Address, tidCommand, out errStr);
                            if (!success)
                                return false;
                        }
                    }
                    break;
                case ProtocolVersion.DORMEZO:
                    {
                        // DORMEZO uses codes 0x05 and 0x06 for readers 1 and 2.
                        byte protocolNum = 0x05;
                        if (param.Address == 0x02)
                            protocolNum = 0x06;
                        triggerParam.Protocol = protocolNum;

                        // DORMEZO antenna and TID settings are sent straight to the reader before the
                        // frame is stored, because the stored frame holds only the inventory
                        // command. Any failure returns before the frame is written.
                        ReaderAPI.Protocol.DORMEZO.MsgAntennaConfig antennaCommand = new ReaderAPI.Protocol.DORMEZO.MsgAntennaConfig((byte)param.ScanParam.Antenna, false);
                        // The address here is the reader address, not the protocol code stored in
                        // the frame.
                        success = gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, param.Address, antennaCommand, out errStr);

                        if (!success)
                            return false;

                        bool tidQuery = false;
                        if ((param.ScanParam.TidParameter != null) && (param.ScanParam.TidParameter[1] > 0))
                            tidQuery = true;

                        ReaderAPI.Protocol.DORMEZO.MsgEpcTidInventoryConfig tidCommand = new ReaderAPI.Protocol.DORMEZO.MsgEpcTidInventoryConfig(tidQuery, false);
                        success = gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, param.Address, tidCommand, out errStr);
                        if (!success)
                            return false;

                        // Loop stores a continuous inventory frame, otherwise a single inventory
                        // frame; the choice is the only inventory setting kept in the frame
                        // itself.
                        if (param.ScanParam.IsLoop)
                        {
                            ReaderAPI.Protocol.DORMEZO.MsgTagInventory command = new ReaderAPI.Protocol.DORMEZO.MsgTagInventory(0);
                            triggerParam.ConfigData = command.TransmitterData;
                        }
                        else
                        {
                            ReaderAPI.Protocol.DORMEZO.MsgTagInventory_Single command = new ReaderAPI.Protocol.DORMEZO.MsgTagInventory_Single();
                            triggerParam.ConfigData = command.TransmitterData;
                        }
                    }
                    break;

            }
            // LRP never writes a frame, so its result comes from its last step. With no
            // work-reader table and no TID request success stays false although nothing was sent.
            if (param.Protocol != ProtocolVersion.LRP)
                success = gate.Gate_SetTriggerFrame(triggerParam, out errStr);
            return success;
        }

        /// <summary>
        /// 查询读写器触发帧
        /// </summary>
        /// <param name="protocolNum">协议版本号</param>
        /// <returns></returns>
        public TriggerFrameParameter Gate_GetTriggerFrame(byte protocolNum, out string errStr)
        {
            // A new parameter is always returned; when the frame query fails it keeps its default
            // Protocol and a null ScanParam, so callers must check errStr or those fields to spot
            // failure.
            TriggerFrameParameter parameter = new TriggerFrameParameter();
            Gate_TriggerFrameParameter frame = gate.Gate_GetTriggerFrame(protocolNum, out errStr);
            if (frame != null)
            {
                switch (frame.Protocol)
                {
                    // The frame's protocol byte packs protocol and reader: 0x01/0x02 are CRP
                    // reader 1/2, 0x03/0x04 LRP, 0x05/0x06 DORMEZO, matching the codes
                    // Gate_SetTriggerFrame writes.
                    case 0x01:		//CRP协议，读写器1
                    case 0x02:		//CRP协议，读写器2
                        {
                            parameter.Protocol = ProtocolVersion.CRP;
                            parameter.Address = 0x01;
                            if (frame.Protocol == 0x02)
                                parameter.Address = 0x02;
                            parameter.ScanParam = new ScanTagParameter();
                            // ConfigData minus 5 header bytes and 2 trailer bytes. For example 12
                            // bytes of ConfigData give a 5-byte config copied from index 5, where
                            // config[0] is the antenna and config[1] is 1 for loop.
                            byte[] config = new byte[frame.ConfigData.Length - 7];
                            Array.Copy(frame.ConfigData, 5, config, 0, config.Length);
                            parameter.ScanParam.Antenna = config[0];
                            parameter.ScanParam.IsLoop = config[1] == 1;
                            if (config.Length > 2)
                            {
                                int k = 2;

                                // The payload after antenna and loop flag is a list of tagged
                                // fields: 0x01 select filter with a 2-byte big-endian length, 0x02
                                // TID with 2 bytes, 0x03 user data with 3 bytes. An unknown tag
                                // ends parsing, because its length cannot be known.
                                do
                                {
                                    switch (config[k])
                                    {
                                        case 0x01:
                                            // For example bytes 01 00 05 mean five bytes of filter
                                            // data follow, so k moves 3 and then 5 further to the
                                            // next tag.
                                            parameter.ScanParam.SelectTagParameter = new byte[(config[k + 1] << 8) + config[k + 2]];
                                            k += 3;
                                            Array.Copy(config, k, parameter.ScanParam.SelectTagParameter, 0, parameter.ScanParam.SelectTagParameter.Length);
                                            k += parameter.ScanParam.SelectTagParameter.Length;
                                            break;
                                        case 0x02:
                                            // The TID field is taken as exactly two bytes after
                                            // its tag.
                                            parameter.ScanParam.TidParameter = new byte[2] { config[k + 1], config[k + 2] };
                                            k += 3;
                                            break;
                                        case 0x03:
                                            parameter.ScanParam.UserDataParameter = new byte[3] { config[k + 1], config[k + 2], config[k + 3] };
                                            k += 4;
                                            break;
                                        default:
                                            k = config.Length;
                                            break;
                                    }
                                } while (k < config.Length);
                            }
                        }
                        break;
                    case 0x03:		//LRP协议，读写器1
                    case 0x04:		//LRP协议，读写器2
                        {
                            parameter.Protocol = ProtocolVersion.LRP;
                            parameter.Address = 0x01;
                            if (frame.Protocol == 0x04)
                                parameter.Address = 0x02;
                            parameter.ScanParam = new ScanTagParameter();
                            // The antenna mask is rebuilt from the work-reader slots, the reverse
                            // of Gate_SetTriggerFrame; starting at 0 it stays 0 if the table
                            // cannot be read.
                            parameter.ScanParam.Antenna = 0x00;
                            byte[] workReader = Gate_GetWorkReader(out errStr);
                            if (workReader != null)
                            {
                                if (parameter.Address == 0x01)
                                {
                                    for (int i = 3; i <= 6; i++)
                                    {
                                        // Slots holding 0xFF or any value of 4 or more are
                                        // skipped. For example slots {0, 0xFF, 2, 0xFF} add 1 and
                                        // 4, giving mask 0x05.
                                        if (workReader[i] < 0x04)
                                            parameter.ScanParam.Antenna += (byte)(1 << workReader[i]);
                                    }
                                }
                                else if (parameter.Address == 0x02)
                                {
                                    for (int i = 7; i <= 10; i++)
                                    {
                                        if (workReader[i] < 0x04)
                                            parameter.ScanParam.Antenna += (byte)(1 << workReader[i]);
                                    }
                                }
                            }
                            // The reader only reports whether fast TID is on, so an enabled state
                            // is returned as the fixed {0, 6}, which the setters treat as TID
                            // requested because its second byte is nonzero.
                            ReaderAPI.Protocol.LRP.FastTidQuery tidQuery = new ReaderAPI.Protocol.LRP.FastTidQuery();
                            if (gate.Gate_PassingMessages(ProtocolVersion.LRP, parameter.Address, tidQuery, out errStr))
                            {

                                if (tidQuery.ReceivedMessage.IsOpen)
                                {
                                    parameter.ScanParam.TidParameter = new byte[2] { 0, 6 };
                                }
                            }
                            ReaderAPI.Protocol.GRP.Gate_ManualInventory command = new ReaderAPI.Protocol.GRP.Gate_ManualInventory(true);
                            frame.ConfigData = command.TransmitterData;
                        }
                        break;
                    case 0x05:		//RRP协议，读写器1
                    case 0x06:		//RRP协议，读写器2
                        {
                            parameter.Protocol = ProtocolVersion.DORMEZO;
                            parameter.Address = 0x01;
                            if (frame.Protocol == 0x06)
                                parameter.Address = 0x02;
                            parameter.ScanParam = new ScanTagParameter();
                            // Byte 4 of the stored DORMEZO frame tells loop from single inventory;
                            // 0x82 is taken as loop.
                            parameter.ScanParam.IsLoop = frame.ConfigData[4] == 0x82;

                            // If the antenna query fails, Antenna keeps its default value and only
                            // errStr shows the failure.
                            ReaderAPI.Protocol.DORMEZO.MsgAntennaQuery antennaQuery = new ReaderAPI.Protocol.DORMEZO.MsgAntennaQuery();
                            Log.Debug("查询天线");
                            if (gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, parameter.Address, antennaQuery, out errStr))
                            {
                                // Only the low byte of the reported antenna value is kept.
                                parameter.ScanParam.Antenna = (byte)(antennaQuery.ReceivedMessage.Antenna & 0xFF);
                                Log.Debug("天线号：" + parameter.ScanParam.Antenna.ToString("X2"));
                            }

                            ReaderAPI.Protocol.DORMEZO.MsgEpcTidInventoryQuery tidQuery = new ReaderAPI.Protocol.DORMEZO.MsgEpcTidInventoryQuery();
                            // As with LRP, an enabled TID state is reported as {0, 6} rather than
                            // as the reader's actual TID settings.
                            if (gate.Gate_PassingMessages(ProtocolVersion.DORMEZO, parameter.Address, tidQuery, out errStr))
                            {
                                if (tidQuery.ReceivedMessage.IsEnable)
                                {
                                    parameter.ScanParam.TidParameter = new byte[2] { 0, 6 };
                                }
                            }

                        }
                        break;
                }
            }

            return parameter;
        }

        /// <summary>
        /// 查询读写器触发帧-前端触发帧数组
        /// </summary>
        /// <param name="protocol">协议版本号</param>
        /// <returns></returns>
        public byte[] Gate_GetTriggerFrameBuff(byte protocol, out string errStr)
        {
            // Returns the stored frame bytes as the device holds them, or null when the query
            // fails.
            byte[] configData = null;
            Gate_TriggerFrameParameter frame = gate.Gate_GetTriggerFrame(protocol, out errStr);
            if (frame != null)
            {
                configData = frame.ConfigData;
            }
            return configData;
        }
        /// <summary>
        /// 查询功率表
        /// </summary>
        /// <returns></returns>
        public Dictionary<byte, Dictionary<byte, byte>> Gate_GetPowerList(out string errStr)
        {
            // The nested dictionary comes unchanged from the gate object; this class does not
            // interpret its keys.
            return gate.GetPowerList(out errStr);
        }

        /// <summary>
        /// 设置功率表
        /// </summary>
        /// <param name="powerList"></param>
        /// <returns></returns>
        public bool Gate_SetPowerList(Dictionary<byte, Dictionary<byte, byte>> powerList, out string errStr)
        {
            // Passed through unchanged; the layout must match what Gate_GetPowerList returns.
            return gate.SetPowerList(powerList, out errStr);
        }
        #endregion
    }
}
