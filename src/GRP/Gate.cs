/*
 * Runs a gate controller over the connection that BaseReader manages. Incoming notifications go to
 * one handler, which checks the message type and raises the matching event. Passthrough frames
 * from a built-in reader are decoded again and turned into tag events. Link-confirm frames are
 * answered with a reply. Every command method follows the same steps: build a message, call Send,
 * then return either a value read from the message's ReceivedMessage or that message's ErrInfo
 * through errStr. The handler is hooked only by the two named constructors and is removed in the
 * finalizer.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using ReaderAPI;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;
using ReaderAPI.Protocol.GRP;
using ReaderAPI.Protocol.CRP;
using ReaderAPI.Protocol.LRP;
using ReaderAPI.Protocol.DORMEZO;


namespace ReaderAPI.Protocol.GRP
{
    internal class Gate : BaseReader, IGate
    {   
        /// <summary>
        /// Explicit IGate implementation that reads and writes BaseReader's own ProtocolVer, so the
        /// interface and the base class share one stored value.
        /// </summary>
        ProtocolVersion IGate.ProtocolVer
        {
            get { return base.ProtocolVer; }
            set { base.ProtocolVer = value; }
        }

        /// <summary>
        /// 内置读写器协议 (CommonGate 连接时查询模块类型得到)
        /// </summary>
        ProtocolVersion readerProtocolVer = ProtocolVersion.Unknown;
        /// <summary>
        /// Only stored here: no method in this class reads it, so it holds whatever a caller last
        /// assigned, and Unknown until then.
        /// </summary>
        public ProtocolVersion ReaderProtocolVer
        {
            get { return readerProtocolVer; }
            set { readerProtocolVer = value; }
        }

        /// <summary>
        /// Plain flags that start as false; none of the Gate methods shown read or change them.
        /// </summary>
        bool reader1Enable = false;
        public bool Reader1Enable
        {
            get { return reader1Enable; }
            set { reader1Enable = value; }
        }

        bool reader2Enable = false;
        public bool Reader2Enable
        {
            get { return reader2Enable; }
            set { reader2Enable = value; }
        }

        /// <summary>
        /// Each event below is raised from Reader_OnMessageNotificationReceived with ReaderName as
        /// its first argument. A null check comes first, so a notification with no subscriber for
        /// its event is dropped.
        /// </summary>
        public event TagDataReceivedHandle OnTagDataReceived;
        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        public event RxdInOutStateHandle OnRxdInOutState;
        public event RxdGpiTriggerStateHandle OnRxdGpiTriggerState;
        public event GateRxdBuffDataReceivedHandle OnGateBuffTagDataReceived;
        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        /// <summary>
        /// This constructor does not hook the notification handler, so a Gate built with it raises
        /// none of the events.
        /// </summary>
        public Gate()
        {
        }

        public Gate(string readerName)
            : base(readerName)
        {
            // Routes every notification from the base reader into the type dispatcher below; the
            // finalizer removes the same handler.
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        public Gate(string gateName, IPort commPort)
            : base(gateName, commPort)
        {
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// Tests msg against one type after another in an else-if chain, so at most one branch runs
        /// for each notification, and a type not listed raises nothing.
        /// </summary>
        private void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {  
            if (msg is Gate_TriggerRxdDataState)
            {
                Gate_TriggerRxdDataState gate_TriggerRxdDataState = msg as Gate_TriggerRxdDataState;
                if (OnTriggerRxdDataState != null)
                    OnTriggerRxdDataState(ReaderName, gate_TriggerRxdDataState.ReceivedMessage.TriggerState);
            }
            else if (msg is Gate_RxdTagData)
            {
                Gate_RxdTagData gate_RxdTagData = msg as Gate_RxdTagData;
                if (OnTagDataReceived != null)
                    OnTagDataReceived(ReaderName, gate_RxdTagData.ReceivedMessage.TagData);
            }
            else if (msg is Gate_RxdBufData)
            {
                Gate_RxdBufData gate_RxdBufData = msg as Gate_RxdBufData;

                // Copies the nine fields one by one into a fresh Gate_RxdBuffData; subscribers get
                // this copy, not the received message object.
                Gate_RxdBuffData gate_RxdBuffData = new Gate_RxdBuffData();
                gate_RxdBuffData.Antenna = gate_RxdBufData.ReceivedMessage.Antenna;
                gate_RxdBuffData.EPC = gate_RxdBufData.ReceivedMessage.EPC;
                gate_RxdBuffData.RSSI = gate_RxdBufData.ReceivedMessage.RSSI;
                gate_RxdBuffData.Chanel = gate_RxdBufData.ReceivedMessage.Chanel;
                gate_RxdBuffData.PC = gate_RxdBufData.ReceivedMessage.PC;
                gate_RxdBuffData.Time = gate_RxdBufData.ReceivedMessage.Time;
                gate_RxdBuffData.InOutState = gate_RxdBufData.ReceivedMessage.InOutState;
                gate_RxdBuffData.TagNUM = gate_RxdBufData.ReceivedMessage.TagNUM;
                gate_RxdBuffData.TID = gate_RxdBufData.ReceivedMessage.TID;

                // 回送确认, 再上报缓存数据
                Send(gate_RxdBufData);
                // The event is raised whatever Send returned above, since its result is not
                // checked.
                if (OnGateBuffTagDataReceived != null)
                    OnGateBuffTagDataReceived(ReaderName, gate_RxdBuffData);
            }
            else if (msg is Gate_RxdGpiTriggerState)
            {
                Gate_RxdGpiTriggerState gate_RxdGpiTriggerState = msg as Gate_RxdGpiTriggerState;
                if (OnRxdGpiTriggerState != null)
                    OnRxdGpiTriggerState(ReaderName, gate_RxdGpiTriggerState.ReceivedMessage.GpiState);
            }
            else if (msg is Gate_RxdIrTriggerState)
            {
                Gate_RxdIrTriggerState gate_RxdIrTriggerState = msg as Gate_RxdIrTriggerState;
                if (OnRxdIrTriggerState != null)
                    OnRxdIrTriggerState(ReaderName, gate_RxdIrTriggerState.ReceivedMessage.IrState);
            }
            else if (msg is Gate_RxdInOutResult)
            {
                Gate_RxdInOutResult gate_RxdInOutResult = msg as Gate_RxdInOutResult;
                if (OnRxdInOutState != null)
                    OnRxdInOutState(ReaderName, gate_RxdInOutResult.ReceivedMessage.State);
            }
            else if (msg is Gate_PassingMessages)
            {
                Gate_PassingMessages gate_PassingMessages = msg as Gate_PassingMessages;
               
                // The frame carried inside the passthrough message is handed, together with its
                // MType, to Decode.ParseSubMessageNotification. The three separate if checks below
                // then test the decoded object in turn, and any other decoded type raises no
                // event.
                IMessageNotification subMsg = Decode.ParseSubMessageNotification(gate_PassingMessages.ReceivedMessage.MessageFrame,gate_PassingMessages.ReceivedMessage.MType);
                if (subMsg is MsgRxdTagData)
                {
                    // Copies antenna, EPC, RSSI, TID and user data into a new RxdTagData before
                    // raising the tag event.
                    RxdTagData dinfo = new RxdTagData();
                    MsgRxdTagData msgData = subMsg as MsgRxdTagData;

                    dinfo.Antenna = msgData.ReceivedMessage.Antenna;
                    dinfo.EPC = msgData.ReceivedMessage.EPC;
                    dinfo.RSSI = msgData.ReceivedMessage.RSSI;
                    dinfo.TID = msgData.ReceivedMessage.TID;
                    dinfo.UserData = msgData.ReceivedMessage.UserData;
                    if (OnTagDataReceived != null)
                        OnTagDataReceived(ReaderName, dinfo);
                }
                // LRP 的解码按命令字 0x89 给出 RealTimeInventory (标签上报)
                if (subMsg is ReaderAPI.Protocol.LRP.RealTimeInventory)
                {
                    RxdTagData dinfo = new RxdTagData();
                    ReaderAPI.Protocol.LRP.RealTimeInventory rtInfo = subMsg as ReaderAPI.Protocol.LRP.RealTimeInventory;
                    // The antenna from this decoder is raised by one before it is reported, so a
                    // decoded 0 becomes antenna 1. TID and UserData stay unset for this path.
                    dinfo.Antenna = (byte)(rtInfo.ReceivedMessage.Antenna + 1);
                    dinfo.EPC = rtInfo.ReceivedMessage.EPC;
                    dinfo.RSSI = rtInfo.ReceivedMessage.RSSI;
                    if (OnTagDataReceived != null)
                        OnTagDataReceived(ReaderName, dinfo);
                }
                if (subMsg is ReaderAPI.Protocol.DORMEZO.MsgTagInventory)
                {
                    // A decoded frame of 8 bytes or fewer leaves the handler here with no event.
                    // Because this is the last check in the passthrough branch, the early return
                    // skips nothing else.
                    if (subMsg.ReceivedData.Length<=8)
                    {
                        return;
                    }
                    RxdTagData dinfo = new RxdTagData();
                    ReaderAPI.Protocol.DORMEZO.MsgTagInventory msgData = subMsg as ReaderAPI.Protocol.DORMEZO.MsgTagInventory;
                    dinfo.Antenna = msgData.ReceivedMessage.Antenna;
                    dinfo.EPC = msgData.ReceivedMessage.EPC;
                    dinfo.RSSI = msgData.ReceivedMessage.RSSI;
                    dinfo.TID = msgData.ReceivedMessage.TID;
                    if (OnTagDataReceived != null)
                        OnTagDataReceived(ReaderName, dinfo);
                }
            }
            else if (msg is Gate_CtrbLinkConfirm)
            {
                // Only a link-confirm frame of exactly 10 bytes gets a reply; a frame of any other
                // length is ignored.
                if (msg.ReceivedData.Length!=10)
                {
                    return;
                }
                Gate_CtrbLinkConfirm gate_CtrbLinkConfirm = msg as Gate_CtrbLinkConfirm;
                // The reply reuses the serial number of the received frame and has IsReturn
                // cleared before it is sent.
                Gate_CtrbLinkConfirm link = new Gate_CtrbLinkConfirm(gate_CtrbLinkConfirm.ReceivedMessage.SerialNumber);
                link.IsReturn = false;
                Send(link);
            }
        }

        #region 控制器操作
        /// <summary>
        /// This pattern repeats in the command methods that follow. errStr starts empty, and the
        /// method returns true only when Send returns true. Otherwise errStr takes the ErrInfo of
        /// the message that was just built.
        /// </summary>
        public bool Gate_Ctrb_Restart(out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbRestart restartMsg = new Gate_CtrbRestart();
            if (this.Send(restartMsg))
                result = true;
            else
                errStr = restartMsg.ErrInfo;
            return result;
        }

        public bool Gate_Ctrb_SetUtcTime(DateTime utc, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbUtcTimeConfig timeMsg = new Gate_CtrbUtcTimeConfig(utc);
            if (this.Send(timeMsg))
                result = true;
            else
                errStr = timeMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// When Send fails the result stays at DateTime.MinValue. When it succeeds, the time is
        /// read from the reply stored on the same query object.
        /// </summary>
        public DateTime Gate_Ctrb_GetUtcTime(out string errStr)
        {
            errStr = "";
            DateTime result = DateTime.MinValue;
            Gate_CtrbUtcTimeQuery timeQuery = new Gate_CtrbUtcTimeQuery();
            if (this.Send(timeQuery))
                result = timeQuery.ReceivedMessage.UTC;
            else
                errStr = timeQuery.ErrInfo;
            return result;
        }

        public bool Gate_Ctrb_LinkConfirm(out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbLinkConfirm linkMsg = new Gate_CtrbLinkConfirm();
            if (this.Send(linkMsg))
                result = true;
            else
                errStr = linkMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// The MAC array is handed to Gate_CtrbMacConfig as given; this method checks neither its
        /// length nor its contents.
        /// </summary>
        public bool Gate_Ctrb_SetMac(byte[] mac, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbMacConfig macMsg = new Gate_CtrbMacConfig(mac);
            if (this.Send(macMsg))
                result = true;
            else
                errStr = macMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, and otherwise the MAC array taken from the reply.
        /// </summary>
        public byte[] Gate_Ctrb_GetMac(out string errStr)
        {
            errStr = "";
            byte[] result = null;
            Gate_CtrbMacQuery macQuery = new Gate_CtrbMacQuery();
            if (this.Send(macQuery))
                result = macQuery.ReceivedMessage.MAC;
            else
                errStr = macQuery.ErrInfo;
            return result;
        }

        public bool Gate_Ctrb_SetIP(Gate_IpParameter ipParam, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbIPConfig ipMsg = new Gate_CtrbIPConfig(ipParam);
            if (this.Send(ipMsg))
                result = true;
            else
                errStr = ipMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, so a caller must check for null before using the IP
        /// parameters.
        /// </summary>
        public Gate_IpParameter Gate_Ctrb_GetIP(out string errStr)
        {
            errStr = "";
            Gate_IpParameter result = null;
            Gate_CtrbIPQuery ipQuery = new Gate_CtrbIPQuery();
            if (this.Send(ipQuery))
                result = ipQuery.ReceivedMessage.IPParam;
            else
                errStr = ipQuery.ErrInfo;
            return result;
        }

        public bool Gate_Ctrb_DefaultParam(out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbDefaultParam defaultMsg = new Gate_CtrbDefaultParam();
            if (this.Send(defaultMsg))
                result = true;
            else
                errStr = defaultMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Sets the protocol of the built-in reader module; Gate_Ctrb_GetModuleType reads it back.
        /// </summary>
        public bool Gate_Ctrb_SetModuleType(ProtocolVersion protocol, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_CtrbModuleTypeConfig moduleTypeMsg = new Gate_CtrbModuleTypeConfig(protocol);
            if (this.Send(moduleTypeMsg))
                result = true;
            else
                errStr = moduleTypeMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns ProtocolVersion.Unknown when Send fails, which is also the default of
        /// ReaderProtocolVer.
        /// </summary>
        public ProtocolVersion Gate_Ctrb_GetModuleType(out string errStr)
        {
            errStr = "";
            ProtocolVersion result = ProtocolVersion.Unknown;
            Gate_CtrbModuleTypeQuery moduleTypeQuery = new Gate_CtrbModuleTypeQuery();
            if (this.Send(moduleTypeQuery))
                result = moduleTypeQuery.ReceivedMessage.Protocol;
            else
                errStr = moduleTypeQuery.ErrInfo;
            return result;
        }

        /// <summary>
        /// 升级包分块: 应答中分块结果为成功且序列号与包的相同才算成功 (同 GRP Reader.FirmwareUpgrade)
        /// </summary>
        public bool Gate_Ctrb_UpdataApp(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            // Three conditions must all hold for a true result: Send succeeds, the reply reports
            // IsSucceeded, and the reply's serial number equals the package's. For example, a
            // package with serial 5 and a successful reply with serial 5 gives true, while a
            // successful reply with serial 4 gives false.
            errStr = "";
            bool result = false;
            Gate_CtrbUpdataApp upgradeMsg = new Gate_CtrbUpdataApp(package);
            if (this.Send(upgradeMsg))
            {
                if (upgradeMsg.ReceivedMessage.IsSucceeded)
                {
                    if (package.SerialNumber == upgradeMsg.ReceivedMessage.SerialNumber)
                        result = true;
                }
                else
                {
                    errStr = "SerialNumber error.";
                }
            }
            else
            {
                errStr = upgradeMsg.ErrInfo;
            }
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, and otherwise the version string from the reply.
        /// </summary>
        public string Gate_CtrbVersionQuery(out string errStr)
        {
            errStr = "";
            string result = null;
            Gate_CtrbVersionQuery versionMsg = new Gate_CtrbVersionQuery();
            if (this.Send(versionMsg))
                result = versionMsg.ReceivedMessage.Version;
            else
                errStr = versionMsg.ErrInfo;
            return result;
        }
        #endregion

        #region EAS、工作读写器、红外
        public bool Gate_SetEas(EasParameter param, out string errStr)
        {
            bool result = false;
            errStr = "";
            // The EAS parameters go out in one config message; Gate_GetEas reads them back, or
            // returns null when its Send fails.
            Gate_EasConfig easMsg = new Gate_EasConfig(param);
            if (this.Send(easMsg))
                result = true;
            else
                errStr = easMsg.ErrInfo;
            return result;
        }

        public EasParameter Gate_GetEas(out string errStr)
        {
            errStr = "";
            EasParameter result = null;
            Gate_EasQuery easQuery = new Gate_EasQuery();
            if (this.Send(easQuery))
                result = easQuery.ReceivedMessage.EasParam;
            else
                errStr = easQuery.ErrInfo;
            return result;
        }

        /// <summary>
        /// The raw byte array is handed straight to Gate_WorkReaderConfig; this method checks
        /// neither its length nor its contents.
        /// </summary>
        public bool Gate_SetWorkReader(byte[] param, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_WorkReaderConfig workReaderMsg = new Gate_WorkReaderConfig(param);
            if (this.Send(workReaderMsg))
                result = true;
            else
                errStr = workReaderMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, and otherwise the ConfigParam bytes from the reply.
        /// </summary>
        public byte[] Gate_GetWorkReader(out string errStr)
        {
            errStr = "";
            byte[] result = null;
            Gate_WorkReaderQuery workReaderQuery = new Gate_WorkReaderQuery();
            if (this.Send(workReaderQuery))
                result = workReaderQuery.ReceivedMessage.ConfigParam;
            else
                errStr = workReaderQuery.ErrInfo;
            return result;
        }

        /// <summary>
        /// The delay is a single byte, so it ranges from 0 to 255 in whatever unit the gate uses.
        /// </summary>
        public bool Gate_SetIrDelay(byte sec, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_IrDelayConfig irMsg = new Gate_IrDelayConfig(sec);
            if (this.Send(irMsg))
                result = true;
            else
                errStr = irMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns 0 when Send fails, so the value alone cannot be told apart from a real zero
        /// delay.
        /// </summary>
        public byte Gate_GetIrDelay(out string errStr)
        {
            errStr = "";
            byte result = 0;
            Gate_IrDelayQuery irQuery = new Gate_IrDelayQuery();
            if (this.Send(irQuery))
                result = irQuery.ReceivedMessage.Time;
            else
                errStr = irQuery.ErrInfo;
            return result;
        }
        #endregion

        #region 盘点
        /// <summary>
        /// 手动开始/终止盘点; 报文不等应答, 写出即成功 (同 GRP Reader.ScanEPC)
        /// </summary>
        public bool Gate_ManualInventory(bool isStart, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_ManualInventory inventoryMsg = new Gate_ManualInventory(isStart);
            if (this.Send(inventoryMsg))
                result = true;
            else
                errStr = inventoryMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// 透传报文到地址为 address 的内置读写器; 读写器的应答放入 subMsg (ReceivedData)
        /// </summary>
        public bool Gate_PassingMessages(ProtocolVersion protocol, byte address, IMessage subMsg, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_PassingMessages passMsg = new Gate_PassingMessages(protocol, address, subMsg);
            // Success here has two levels: the outer Send must succeed, and then the wrapped
            // reply's StatusCode must be Success. When the wrapped reply fails, errStr comes from
            // the inner sub-message's ErrInfo rather than from passMsg.
            if (this.Send(passMsg))
            {
                // SubMessage puts the wrapped reply into subMsg and returns it.
                if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
                    result = true;
                else
                    errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
            }
            else
            {
                errStr = passMsg.ErrInfo;
            }
            return result;
        }

        public bool Gate_SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_InventoryModeConfig modeMsg = new Gate_InventoryModeConfig(param);
            if (this.Send(modeMsg))
                result = true;
            else
                errStr = modeMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// The address picks which built-in reader is queried; the method returns null when Send
        /// fails.
        /// </summary>
        public GateInventoryModeParameter Gate_GetInventoryMode(byte address, out string errStr)
        {
            errStr = "";
            GateInventoryModeParameter result = null;
            Gate_InventoryModeQuery modeQuery = new Gate_InventoryModeQuery(address);
            if (this.Send(modeQuery))
                result = modeQuery.ReceivedMessage.GateInventoryModeParam;
            else
                errStr = modeQuery.ErrInfo;
            return result;
        }
        #endregion

        #region 计数、存储、客户端
        public bool Gate_SetPeopleCount(Gate_PeopleCountParameter param, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_PeopleCountConfig countMsg = new Gate_PeopleCountConfig(param);
            if (this.Send(countMsg))
                result = true;
            else
                errStr = countMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, and otherwise the people-count parameters from the reply.
        /// </summary>
        public Gate_PeopleCountParameter Gate_GetPeopleCount(out string errStr)
        {
            errStr = "";
            Gate_PeopleCountParameter result = null;
            Gate_PeopleCountQuery countQuery = new Gate_PeopleCountQuery();
            if (this.Send(countQuery))
                result = countQuery.ReceivedMessage.Gate_PeopleCountParam;
            else
                errStr = countQuery.ErrInfo;
            return result;
        }

        public bool Gate_SetBufMode(Gate_BufModeInfo bufMode, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_BufModeConfig bufMsg = new Gate_BufModeConfig(bufMode);
            if (this.Send(bufMsg))
                result = true;
            else
                errStr = bufMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, and otherwise the buffer-mode settings from the reply.
        /// </summary>
        public Gate_BufModeInfo Gate_GetBufMode(out string errStr)
        {
            errStr = "";
            Gate_BufModeInfo result = null;
            Gate_BufModeQuery bufQuery = new Gate_BufModeQuery();
            if (this.Send(bufQuery))
                result = bufQuery.ReceivedMessage.BufMode;
            else
                errStr = bufQuery.ErrInfo;
            return result;
        }

        public bool Gate_SetReaderClient(Gate_ReaderClientParameter param, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_ReaderClientConfig clientMsg = new Gate_ReaderClientConfig(param);
            if (this.Send(clientMsg))
                result = true;
            else
                errStr = clientMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// Returns null when Send fails, and otherwise the client parameters from the reply.
        /// </summary>
        public Gate_ReaderClientParameter Gate_GetReaderClient(out string errStr)
        {
            errStr = "";
            Gate_ReaderClientParameter result = null;
            Gate_ReaderClientQuery clientQuery = new Gate_ReaderClientQuery();
            if (this.Send(clientQuery))
                result = clientQuery.ReceivedMessage.Gate_ReaderClientParam;
            else
                errStr = clientQuery.ErrInfo;
            return result;
        }
        #endregion

        #region 通用IO、触发帧
        public bool Gate_SetGpo(byte port, byte level, out string errStr)
        {
            bool result = false;
            errStr = "";
            // The port and level are handed to the message unchanged; this method checks neither
            // range.
            Gate_GpoConfig gpoMsg = new Gate_GpoConfig(port, level);
            if (this.Send(gpoMsg))
                result = true;
            else
                errStr = gpoMsg.ErrInfo;
            return result;
        }

        public Dictionary<byte, byte> Gate_GetGpi(byte port, out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> result = null;
            Gate_GpiQuery gpiQuery = new Gate_GpiQuery(port);
            if (this.Send(gpiQuery))
            {
                // On success the dictionary holds exactly one entry: the requested port mapped to
                // the level from the reply. On failure the method returns null rather than an
                // empty dictionary.
                result = new Dictionary<byte, byte>();
                result.Add(port, gpiQuery.ReceivedMessage.Level);
            }
            else
            {
                errStr = gpiQuery.ErrInfo;
            }
            return result;
        }

        public bool Gate_SetGpiTrigger(Gate_GpiTriggerParameter param, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_GpiTriggerConfig triggerMsg = new Gate_GpiTriggerConfig(param);
            if (this.Send(triggerMsg))
                result = true;
            else
                errStr = triggerMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// The port picks which GPI's trigger settings are queried; the method returns null when
        /// Send fails.
        /// </summary>
        public Gate_GpiTriggerParameter Gate_GetGpiTrigger(byte port, out string errStr)
        {
            errStr = "";
            Gate_GpiTriggerParameter result = null;
            Gate_GpiTriggerQuery triggerQuery = new Gate_GpiTriggerQuery(port);
            if (this.Send(triggerQuery))
                result = triggerQuery.ReceivedMessage.Gate_GpiTriggerParam;
            else
                errStr = triggerQuery.ErrInfo;
            return result;
        }

        public bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
        {
            bool result = false;
            errStr = "";
            Gate_TriggerFrameConfig frameMsg = new Gate_TriggerFrameConfig(param);
            if (this.Send(frameMsg))
                result = true;
            else
                errStr = frameMsg.ErrInfo;
            return result;
        }

        /// <summary>
        /// The protocol byte picks which trigger-frame setting is queried; the method returns null
        /// when Send fails.
        /// </summary>
        public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            errStr = "";
            Gate_TriggerFrameParameter result = null;
            Gate_TriggerFrameQuery frameQuery = new Gate_TriggerFrameQuery(protocol);
            if (this.Send(frameQuery))
                result = frameQuery.ReceivedMessage.Gate_TriggerFrameParam;
            else
                errStr = frameQuery.ErrInfo;
            return result;
        }
        #endregion

        #region 功率表
        /// <summary>
        /// 查询读写器1、2的功率表; 键-读写器地址, 值-天线号(从1起)与功率
        /// </summary>
        public Dictionary<byte, Dictionary<byte, byte>> GetPowerList(out string errStr)
        {
            errStr = "";
            Dictionary<byte, Dictionary<byte, byte>> result = new Dictionary<byte, Dictionary<byte, byte>>();
            // Queries address 1 and then address 2. Both must succeed, and a Send that returns
            // true with a null ReceivedMessage still counts as a failure.
            for (byte address = 1; address <= 2; address++)
            {
                Gate_PowerListQuery powerQuery = new Gate_PowerListQuery(address);
                if (this.Send(powerQuery) && powerQuery.ReceivedMessage != null)
                {
                    Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
                    // Antenna numbers start at 1 and follow array position, so a PowerList of {30,
                    // 28, 25} becomes {1:30, 2:28, 3:25}.
                    byte ant = 1;
                    byte[] powerList = powerQuery.ReceivedMessage.PowerList;
                    for (int i = 0; i < powerList.Length; i++)
                    {
                        dictionary.Add(ant, powerList[i]);
                        ant += 1;
                    }
                    result.Add(address, dictionary);
                }
                else
                {
                    errStr = powerQuery.ErrInfo;
                    // A failure at address 2 throws away the entry already built for address 1, so
                    // the caller gets null, never a partial table.
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// 设置功率表; 键-读写器地址, 值-各天线功率 (按字典顺序发送)
        /// </summary>
        public bool SetPowerList(Dictionary<byte, Dictionary<byte, byte>> powerList, out string errStr)
        {
            errStr = "";
            // Each address is sent as its own config message, in the outer dictionary's
            // enumeration order. An empty dictionary sends nothing and returns true.
            foreach (byte address in powerList.Keys)
            {
                // Only the power values are sent, packed in the inner dictionary's enumeration
                // order, and the antenna keys are not sent at all. So {1:30, 3:25} goes out as
                // {30, 25}, exactly like {1:30, 2:25}.
                byte[] array = new byte[powerList[address].Count];
                int count = 0;
                foreach (byte ant in powerList[address].Keys)
                {
                    array[count++] = powerList[address][ant];
                }
                Gate_PowerListConfig powerMsg = new Gate_PowerListConfig(address, array);
                if (!this.Send(powerMsg))
                {
                    errStr = powerMsg.ErrInfo;
                    // Stops at the first address that fails; messages already sent for earlier
                    // addresses are not undone.
                    return false;
                }
            }
            return true;
        }
        #endregion
        
        /// <summary>
        /// Removes the handler that the named constructors added. For a Gate built with the
        /// parameterless constructor there was no such subscription to remove.
        /// </summary>
        ~Gate()
        {
            OnMessageNotificationReceived -= Reader_OnMessageNotificationReceived;
        }        
    }
}
