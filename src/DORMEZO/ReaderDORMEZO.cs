/*
 * Adapts the IReader interface to this protocol's reader. Each operation builds one or more Msg*
 * command objects and sends them through the inherited Send. It then turns the reply into the
 * API's entity types, or copies the failing message's ErrInfo into errStr. Kill, lock, write and
 * inventory calls first send an antenna configuration and stop if it is refused; inventory calls
 * also send an EPC/TID mode message before that. Tag reads reach callers through
 * OnTagDataReceived, raised by the notification handler for continuous inventory or directly after
 * a single inventory. Several operations send nothing and return a fixed result, most with a
 * not-supported message in errStr.
 */
#region USING

using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using System.Net;

#endregion
namespace ReaderAPI.Protocol.DORMEZO
{
    internal partial class Reader : BaseReader, IReader
    {
        /// <summary>
        /// Backing store for the public inventoryParam property; this class only stores and returns
        /// it.
        /// </summary>
        InventoryParam inventoryparam = new InventoryParam();
        /// <summary>
        /// Unlike the other two constructors, this one does not subscribe
        /// Reader_OnMessageNotificationReceived, so notifications are not turned into
        /// OnTagDataReceived events for an instance built this way.
        /// </summary>
        public Reader()
            : base()
        {
        }
        public Reader(string readerName, IPort commPort)
            : base(readerName, commPort)
        {
            // The subscription is what forwards continuous-inventory results, which arrive as
            // notifications rather than as replies to Send, to OnTagDataReceived.
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        public Reader(string readerName)
            : base(readerName)
        {
            OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        /// <summary>
        /// Only MsgTagInventory notifications whose ReceivedData is longer than 8 bytes become tag
        /// events; shorter frames and other message types are dropped without any event. The event
        /// carries the name of the reader that raised the notification.
        /// </summary>
        void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            if (msg is MsgTagInventory)
            {
                if (msg.ReceivedData.Length > 8)
                {
                    RxdTagData data = new RxdTagData();
                    MsgTagInventory tagM = msg as MsgTagInventory;
                    data.Antenna = tagM.ReceivedMessage.Antenna;
                    data.EPC = tagM.ReceivedMessage.EPC;
                    data.RSSI = tagM.ReceivedMessage.RSSI;
                    data.TID = tagM.ReceivedMessage.TID;
                    if (OnTagDataReceived != null)
                        OnTagDataReceived(reader.ReaderName, data);
                }
            }
        }
        /// <summary>
        /// Exceptions from the base Connect are caught and their message placed in errStr. Success
        /// is judged by reading IsConnected after the attempt, not by the absence of an exception.
        /// </summary>
        public bool Connect(out string errStr)
        {
            errStr = "";
            try
            {
                Connect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }
            return IsConnected;
        }

        /// <summary>
        /// Same wrapping as Connect, but the caller learns of failure only through a non-empty
        /// errStr.
        /// </summary>
        public void Disconnect(out string errStr)
        {
            errStr = "";
            try
            {
                Disconnect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }
        }
        /// <summary>
        /// Removal with a fresh delegate still works because delegates compare equal by target and
        /// method, so this undoes the constructor's subscription.
        /// </summary>
        ~Reader()
        {
            OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// These explicit interface members forward to the same-named members inherited from
        /// BaseReader.
        /// </summary>
        IPort IReader.CommPort
        {
            get
            {
                return CommPort;
            }
            set
            {
                CommPort = value;
            }
        }

        bool IReader.IsConnected
        {
            get
            {
                return IsConnected;
            }
        }

        ProtocolVersion IReader.ProtocolVer
        {
            get
            {
                return ProtocolVer;
            }
            set
            {
                ProtocolVer = value;
            }
        }

        string IReader.ReaderName
        {
            get
            {
                return ReaderName;
            }
            set
            {
                ReaderName = value;
            }
        }

        public ReaderAPI.EntityClass.InventoryParam inventoryParam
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
        /// Raised by the notification handler for continuous inventory and directly by ScanEPC,
        /// ScanTID and TagInventory for single inventory.
        /// </summary>
        public event TagDataReceivedHandle OnTagDataReceived;
        public event CommonReader.BrokenNetworkHandle OnBrokenNetwork;
        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        /// <summary>
        /// Group is fixed: the getter always returns 0 and the setter discards the value.
        /// </summary>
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
        /// Sends nothing; returns null with a not-supported message.
        /// </summary>
        public ReaderAPI.EntityClass.ReaderInfo ReaderInfoQuery(out string errStr)
        {
            errStr = "不支持！";
            return null;
        }
        /// <summary>
        /// Sends nothing; the returned R115200 does not come from the device, and errStr carries a
        /// not-supported message.
        /// </summary>
        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return BaudRate.R115200;
        }
        /// <summary>
        /// One power query covers all antennas. Each antenna's ReadPower is divided by 100 with
        /// truncation, e.g. 3050 becomes 30, and the byte cast wraps any quotient above 255. On
        /// failure the dictionary comes back empty rather than null.
        /// </summary>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> powerList = new Dictionary<byte, byte>();
            MsgPowerQuery msg = new MsgPowerQuery();
            if (Send(msg))
            {
                Dictionary<byte, PowerInfo> powL = msg.ReceivedMessage.PowerList;
                foreach (byte antKey in powL.Keys)
                {
                    powerList.Add(antKey, (byte)(powL[antKey].ReadPower / 100));
                }
            }
            else
            {
                errStr = msg.ErrInfo;
            }
            return powerList;

        }
        /// <summary>
        /// Sends one config per antenna and keeps going after a failure; ret is false if any
        /// antenna failed, and errStr holds the last failure's text. An empty dictionary sends
        /// nothing and returns true.
        /// </summary>
        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            bool ret = true;
            errStr = "";
            foreach (byte antKey in powerList.Keys)
            {
                // The caller's value is scaled by 100 and used for both read and write power, e.g.
                // 30 becomes 3000.
                MsgPowerConfig msg = new MsgPowerConfig(true, true, antKey, (ushort)(powerList[antKey] * 100), (ushort)(powerList[antKey] * 100));
                if (!Send(msg))
                {
                    errStr = msg.ErrInfo;
                    ret = false;
                }
            }
            return ret;
        }
        /// <summary>
        /// The antenna must be accepted before the kill is sent; if it is refused, errStr comes
        /// from the antenna message and false is returned.
        /// </summary>
        public bool KillTag(ReaderAPI.EntityClass.KillTagParameter param, out string errStr)
        {
            bool ret = false;
            errStr = "";
            // A fresh parameter object is built, so only KillPassword and the parsed filter reach
            // MsgKillTag.
            KillTagParameter killParam = new KillTagParameter();
            // Only the low 8 bits of param.Antenna are kept, e.g. 0x0102 becomes 0x02.
            MsgAntennaConfig msgAnt = new MsgAntennaConfig((ushort)(param.Antenna & 0xff), false);
            if (Send(msgAnt))
            {

                killParam.KillPassword = param.KillPassword;
                // SelectTagParameter layout: byte 0 is the memory bank, bytes 1 and 2 are a
                // big-endian pointer, byte 3 is the length, and the rest is filter data. The array
                // must hold at least 4 bytes. For example, {1, 0x00, 0x20, 96, ...} gives MB 1,
                // Ptr 32, Length 96. Without it no filter is sent.
                if (param.SelectTagParameter != null)
                {
                    killParam.TagFilterParame = new TagFilterParameter();
                    killParam.TagFilterParame.MB = (MemoryBank)param.SelectTagParameter[0];
                    killParam.TagFilterParame.Ptr = (ushort)((param.SelectTagParameter[1] << 8) + param.SelectTagParameter[2]);
                    killParam.TagFilterParame.Length = param.SelectTagParameter[3];
                    killParam.TagFilterParame.FilterData = new byte[param.SelectTagParameter.Length - 4];
                    Array.Copy(param.SelectTagParameter, 4, killParam.TagFilterParame.FilterData, 0, killParam.TagFilterParame.FilterData.Length);
                }
                MsgKillTag msgK = new MsgKillTag(killParam);
                ret = Send(msgK);
                if (!ret)
                {
                    errStr = msgK.ErrInfo;
                }
            }
            else
            {
                errStr = msgAnt.ErrInfo;
            }
            return ret;

        }
        /// <summary>
        /// Same antenna-then-command order as KillTag, but the caller's param object goes to
        /// MsgLockTag unchanged, with the parsed filter alongside it.
        /// </summary>
        public bool LockTag(ReaderAPI.EntityClass.LockTagParameter param, out string errStr)
        {
            bool ret = false;
            errStr = "";
            MsgAntennaConfig msgAnt = new MsgAntennaConfig((ushort)(param.Antenna & 0xff), false);
            if (Send(msgAnt))
            {
                // The filter here is parsed from SelectTagParameter the same way as in KillTag and
                // goes into the lock message's select header.
                TagFilterParameter filter = null;
                if (param.SelectTagParameter != null)
                {
                    filter = new TagFilterParameter();
                    filter.MB = (MemoryBank)param.SelectTagParameter[0];
                    filter.Ptr = (ushort)((param.SelectTagParameter[1] << 8) + param.SelectTagParameter[2]);
                    filter.Length = param.SelectTagParameter[3];
                    filter.FilterData = new byte[param.SelectTagParameter.Length - 4];
                    Array.Copy(param.SelectTagParameter, 4, filter.FilterData, 0, filter.FilterData.Length);
                }
                MsgLockTag msg = new MsgLockTag(param, filter);
                ret = Send(msg);
                if (!ret)
                    errStr = msg.ErrInfo;
            }
            else
                errStr = msgAnt.ErrInfo;
            return ret;

        }

        /// <summary>
        /// The EPC/TID mode message is sent with TID off and its result ignored. Only the antenna
        /// configuration gates the inventory. In loop mode the method returns once the start is
        /// acknowledged, and tags arrive later through the notification handler. In single mode one
        /// reply is turned into an event here.
        /// </summary>
        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            bool ret = false;
            errStr = "";
            // A failure of this mode message does not stop the scan.
            MsgEpcTidInventoryConfig msgEpcT = new MsgEpcTidInventoryConfig(false, false);
            Send(msgEpcT);
            MsgAntennaConfig msgAnt = new MsgAntennaConfig((ushort)antenna, false);
            if (Send(msgAnt))
            {
                if (isLoop)
                {
                    // Continuous inventory: the return value only tells whether the command was
                    // accepted, not whether any tag was seen.
                    MsgTagInventory msgT = new MsgTagInventory(0);
                    ret = Send(msgT);
                    if (!ret)
                        errStr = msgT.ErrInfo;
                }
                else
                {
                    MsgTagInventory_Single msgT = new MsgTagInventory_Single();
                    ret = Send(msgT);
                    if (!ret)
                        errStr = msgT.ErrInfo;
                    // The event is raised only when the single inventory got its reply; a failed
                    // send leaves ReceivedMessage holding the request body.
                    if (ret && OnTagDataReceived != null)
                    {
                        RxdTagData data = new RxdTagData();
                        data.Antenna = msgT.ReceivedMessage.Antenna;
                        data.EPC = msgT.ReceivedMessage.EPC;
                        data.TID = msgT.ReceivedMessage.TID;
                        data.RSSI = msgT.ReceivedMessage.RSSI;
                        if (OnTagDataReceived != null)
                            OnTagDataReceived(ReaderName, data);
                    }
                }
            }
            else
                errStr = msgAnt.ErrInfo;
            return ret;

        }
        /// <summary>
        /// Same flow as ScanEPC, with the mode message asking for TID. In single mode the TID is
        /// cut to maxLength * 2 bytes, e.g. maxLength 6 keeps the first 12 bytes, and a shorter TID
        /// is left as is. Loop mode applies no such limit here.
        /// </summary>
        public bool ScanTID(uint antenna, bool isLoop, byte maxLength, out string errStr)
        {
            bool ret = false;
            errStr = "";
            MsgEpcTidInventoryConfig msgEpcT = new MsgEpcTidInventoryConfig(true, false);
            Send(msgEpcT);
            MsgAntennaConfig msgAnt = new MsgAntennaConfig((ushort)antenna, false);
            if (Send(msgAnt))
            {
                if (isLoop)
                {
                    MsgTagInventory msgT = new MsgTagInventory(0);
                    ret = Send(msgT);
                    if (!ret)
                        errStr = msgT.ErrInfo;
                }
                else
                {
                    MsgTagInventory_Single msgT = new MsgTagInventory_Single();
                    ret = Send(msgT);
                    if (!ret)
                        errStr = msgT.ErrInfo;
                    if (ret && OnTagDataReceived != null)
                    {
                        RxdTagData data = new RxdTagData();
                        data.Antenna = msgT.ReceivedMessage.Antenna;
                        data.EPC = msgT.ReceivedMessage.EPC;
                        data.TID = msgT.ReceivedMessage.TID;
                        if (data.TID.Length > maxLength * 2)
                        {
                            byte[] newTid = new byte[maxLength * 2];
                            Array.Copy(data.TID, 0, newTid, 0, newTid.Length);
                            data.TID = newTid;
                        }
                        data.RSSI = msgT.ReceivedMessage.RSSI;
                        if (OnTagDataReceived != null)
                            OnTagDataReceived(ReaderName, data);
                    }
                }
            }
            else
                errStr = msgAnt.ErrInfo;
            return ret;
        }

        /// <summary>
        /// Sends one baud-rate config; errStr is set only if the send fails.
        /// </summary>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgComParamConfig msg = new MsgComParamConfig(baudRate);
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Read-modify-write: the baseband rate goes in its own message, then the current Gen2
        /// parameters are queried, and only Session, StartQ and Query_Target are overwritten before
        /// writing them back, so the other Gen2 fields keep the device's values. All four keys must
        /// be in paramList or the indexer throws KeyNotFoundException. Each step runs only if the
        /// previous one succeeded, and errStr comes from the first failure.
        /// </summary>
        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            errStr = "";
            bool ret = false;
            MsgRfParamConfig msgR = new MsgRfParamConfig(paramList[EpcBasebandParam.BasebandRate], false);
            if (Send(msgR))
            {
                MsgGen2ParamQuery msgG = new MsgGen2ParamQuery();
                if (Send(msgG))
                {
                    Gen2Param param = msgG.ReceivedMessage.Gen2Param;
                    param.Query_Session = paramList[EpcBasebandParam.Session];
                    param.StartQ = paramList[EpcBasebandParam.Q];
                    param.Query_Target = paramList[EpcBasebandParam.Flag];
                    // Flag values of 2 or more are replaced by 0, e.g. 3 becomes 0, while 0 and 1
                    // pass through.
                    if (param.Query_Target >= 2)
                        param.Query_Target = 0;
                    MsgGen2ParamConfig msgP = new MsgGen2ParamConfig(param);
                    if (Send(msgP))
                    {
                        ret = true;
                    }
                    else
                        errStr = msgP.ErrInfo;
                }
                else
                    errStr = msgG.ErrInfo;
            }
            else
                errStr = msgR.ErrInfo;
            return ret;
        }
        /// <summary>
        /// Only IP and Gateway are read from ipParam. Both go through IPAddress.Parse, which throws
        /// FormatException on a malformed string. The same endpoint, with port fixed at 20108, is
        /// passed for both endpoint arguments, and the mode is always TcpServer.
        /// </summary>
        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            bool ret = true;
            errStr = "";
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ipParam.IP), 20108);
            MsgIpParamConfig msg = new MsgIpParamConfig(endPoint, endPoint, IPAddress.Parse(ipParam.Gateway), NetWorkMode.TcpServer);
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;

        }
        /// <summary>
        /// Sends a single stop message; the result reflects only whether it was acknowledged.
        /// </summary>
        public bool Stop(out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgStop msg = new MsgStop();
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// TID mode is switched on only when TidParameter is present and its second byte is above
        /// zero, so a non-null array needs at least two bytes. In loop mode a failed start returns
        /// false without filling errStr. Otherwise the flow matches ScanEPC, with no TID length
        /// limit.
        /// </summary>
        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            errStr = "";
            bool isTid = false;
            if (param.TidParameter != null && param.TidParameter[1] > 0)
                isTid = true;
            MsgEpcTidInventoryConfig msgEpcT = new MsgEpcTidInventoryConfig(isTid, false);
            Send(msgEpcT);
            bool ret = false;
            MsgAntennaConfig msgAnt = new MsgAntennaConfig((ushort)param.Antenna, false);

            if (Send(msgAnt))
            {
                if (param.IsLoop)
                {
                    MsgTagInventory msgT = new MsgTagInventory(0);
                    ret = Send(msgT);
                }
                else
                {
                    MsgTagInventory_Single msgT = new MsgTagInventory_Single();
                    ret = Send(msgT);
                    if (!ret)
                        errStr = msgT.ErrInfo;
                    if (ret && OnTagDataReceived != null)
                    {
                        RxdTagData data = new RxdTagData();
                        data.Antenna = msgT.ReceivedMessage.Antenna;
                        data.EPC = msgT.ReceivedMessage.EPC;
                        data.TID = msgT.ReceivedMessage.TID;
                        data.RSSI = msgT.ReceivedMessage.RSSI;
                        if (OnTagDataReceived != null)
                            OnTagDataReceived(ReaderName, data);
                    }
                }
            }
            else
                errStr = msgAnt.ErrInfo;
            return ret;
        }
        /// <summary>
        /// Sends nothing; always returns true with an empty errStr.
        /// </summary>
        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            errStr = "";
            return true;
        }
        /// <summary>
        /// Sends nothing; always returns true with an empty errStr, whatever epc holds.
        /// </summary>
        public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "";
            return true;
        }
        /// <summary>
        /// The antenna is cast straight to byte, keeping its low 8 bits. The filter is parsed as in
        /// KillTag, and a fresh write parameter carries only the password, bank, pointer and data.
        /// </summary>
        public bool WriteTag(ReaderAPI.EntityClass.WriteTagParameter param, out string errStr)
        {
            bool ret = false;
            errStr = "";
            MsgAntennaConfig msgAnt = new MsgAntennaConfig((byte)param.Antenna, false);
            if (Send(msgAnt))
            {
                TagFilterParameter filter = null;
                if (param.SelectTagParameter != null)
                {
                    filter = new TagFilterParameter();
                    filter.MB = (MemoryBank)param.SelectTagParameter[0];
                    filter.Ptr = (ushort)((param.SelectTagParameter[1] << 8) + param.SelectTagParameter[2]);
                    filter.Length = param.SelectTagParameter[3];
                    filter.FilterData = new byte[param.SelectTagParameter.Length - 4];
                    Array.Copy(param.SelectTagParameter, 4, filter.FilterData, 0, filter.FilterData.Length);
                }

                ReaderAPI.EntityClass.WriteTagParameter paramW = new ReaderAPI.EntityClass.WriteTagParameter();
                paramW.AccessPassword = param.AccessPassword;
                paramW.MemoryBank = param.MemoryBank;
                paramW.MemoryBankPtr = param.MemoryBankPtr;
                // For the EPC bank the pointer is moved 2 further, e.g. a caller's 0 is sent as 2,
                // so EPC offsets are relative to that later start; other banks keep the caller's
                // pointer.
                if (paramW.MemoryBank == MemoryBank.EPCMemory)
                    paramW.MemoryBankPtr += 2;
                paramW.WriteData = param.WriteData;
                MsgWriteTag msg = new MsgWriteTag(paramW, filter);
                ret = Send(msg);
                if (!ret)
                    errStr = msg.ErrInfo;
            }
            else errStr = msgAnt.ErrInfo;
            return ret;
        }

        /// <summary>
        /// Returns null if the baseband query fails. If only the Gen2 query fails, the dictionary
        /// holds just BasebandRate and errStr is set, so callers should check errStr as well as
        /// null. The keys match those SetEpcBasebandParameter reads.
        /// </summary>
        public Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr)
        {
            errStr = "";
            Dictionary<EpcBasebandParam, byte> paramList = null;
            MsgRfParamQuery msgQ = new MsgRfParamQuery();
            if (Send(msgQ))
            {
                paramList = new Dictionary<EpcBasebandParam, byte>();
                paramList.Add(EpcBasebandParam.BasebandRate, msgQ.ReceivedMessage.RFParam);
                MsgGen2ParamQuery msg = new MsgGen2ParamQuery();
                if (Send(msg))
                {
                    paramList.Add(EpcBasebandParam.Session, msg.ReceivedMessage.Gen2Param.Query_Session);
                    paramList.Add(EpcBasebandParam.Q, msg.ReceivedMessage.Gen2Param.StartQ);
                    paramList.Add(EpcBasebandParam.Flag, msg.ReceivedMessage.Gen2Param.Query_Target);
                }
                else
                    errStr = msg.ErrInfo;
            }
            else
                errStr = msgQ.ErrInfo;
            return paramList;
        }

        /// <summary>
        /// Sends nothing; returns null with a not-supported message.
        /// </summary>
        public ReaderAPI.EntityClass.IpParameter GetIpParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }
        public RfidCapabilityQueryResponse GetRfidCapability(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }
        /// <summary>
        /// Sends nothing; returns true even though errStr holds a not-supported message.
        /// </summary>
        public bool KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "不支持的指令";
            return true;
        }
        /// <summary>
        /// Sends a single reset message; errStr is set only on failure.
        /// </summary>
        public bool ResetReader(out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgReaderReset msg = new MsgReaderReset();
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;

        }

        /// <summary>
        /// Sends nothing; returns false with a not-supported message.
        /// </summary>
        public bool SetReaderAddress(byte address, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Queries pins 5 to 8 and renumbers them from 1: a key above 4 is reduced by 4, e.g. pin 6
        /// reported high gives entry {2: 1}. Keys of 4 or less in the reply are dropped. Returns
        /// null on failure.
        /// </summary>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> gpiLevel = null;
            MsgGpioQuery msg = new MsgGpioQuery(new byte[] { 5, 6, 7, 8 });
            if (Send(msg))
            {
                gpiLevel = new Dictionary<byte, byte>();
                Dictionary<byte, bool> gInfo = msg.ReceivedMessage.GpioInfo;
                foreach (byte gk in gInfo.Keys)
                {
                    if (gk > 4)
                        gpiLevel.Add((byte)(gk - 4), (byte)(gInfo[gk] ? 1 : 0));
                }
            }
            else errStr = msg.ErrInfo;
            return gpiLevel;
        }
        /// <summary>
        /// Keys pass through unchanged, with none of the renumbering GetGpiLevel applies. A value
        /// of 1 means high and any other value means low, e.g. 2 becomes false. All outputs go in
        /// one message.
        /// </summary>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            bool ret = true;
            errStr = "";
            Dictionary<byte, bool> level = new Dictionary<byte, bool>();
            foreach (byte key in gpoLevel.Keys)
            {
                level.Add(key, gpoLevel[key] == 1);
            }
            MsgGpioConfig msgG = new MsgGpioConfig(level);
            if (!Send(msgG))
            {
                errStr = msgG.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// No antenna configuration is sent first, unlike write, lock and kill. The reply data goes
        /// to the field matching the requested bank. Any other bank gives a non-null RxdTagData
        /// with none of those fields set. Returns null only when the send fails.
        /// </summary>
        public ReaderAPI.EntityClass.RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            errStr = "";
            RxdTagData data = null;
            MsgReadTag msg = new MsgReadTag(param);
            if (Send(msg))
            {
                data = new RxdTagData();
                switch (param.MemoryBank)
                {
                    case MemoryBank.EPCMemory:
                        data.EPC = msg.ReceivedMessage.Data;
                        break;
                    case MemoryBank.TIDMemory:
                        data.TID = msg.ReceivedMessage.Data;
                        break;
                    case MemoryBank.UserMemory:
                        data.UserData = msg.ReceivedMessage.Data;
                        break;
                    default:
                        break;
                }

            }
            else
                errStr = msg.ErrInfo;
            return data;
        }

        /// <summary>
        /// Two queries in order, band then frequency list; both must succeed or null is returned.
        /// Each frequency is turned back into a channel index with getFreqIndex. A null or empty
        /// list leaves FrequencyList unset, and IsAutoSet is always false.
        /// </summary>
        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "";
            FrequencyParameter p = null;
            MsgFreqAreaQuery msg = new MsgFreqAreaQuery();
            if (Send(msg))
            {
                MsgFreqQuery msgQ = new MsgFreqQuery();
                if (Send(msgQ))
                {
                    p = new FrequencyParameter();
                    p.IsAutoSet = false;
                    p.FrequencyBand = msg.ReceivedMessage.FreqArea;
                    int[] freqList = msgQ.ReceivedMessage.FreqList;
                    if (freqList != null && freqList.Length > 0)
                    {
                        p.FrequencyList = new byte[freqList.Length];
                        for (int i = 0; i < freqList.Length; i++)
                        {
                            p.FrequencyList[i] = getFreqIndex(freqList[i], p.FrequencyBand);
                        }
                    }
                }
                else
                    errStr = msgQ.ErrInfo;
            }
            else
                errStr = msg.ErrInfo;

            return p;
        }
        /// <summary>
        /// Inverse of the formula in SetFrequency: (f - base) / step by integer division, e.g. CN1
        /// 921375 gives (921375 - 920625) / 250 = 3. Unknown bands give 0. A value below the base
        /// gives a negative quotient that wraps in the byte cast, e.g. -1 becomes 255.
        /// </summary>
        private byte getFreqIndex(int f, FrequencyArea fa)
        {
            byte ret = 0;
            switch (fa)
            {
                case FrequencyArea.CN1:
                    ret = (byte)((f - 920625) / 250);
                    break;
                case FrequencyArea.CN2:
                    ret = (byte)((f - 840625) / 250);
                    break;
                case FrequencyArea.ETSI:
                    ret = (byte)((f - 866300) / 600);
                    break;
                case FrequencyArea.FCC:
                    ret = (byte)((f - 902750) / 500);
                    break;
                case FrequencyArea.JP:
                    ret = (byte)((f - 952200) / 200);
                    break;
                default:
                    break;
            }
            return ret;
        }
        /// <summary>
        /// The band is configured first, and the frequency list is sent only if that succeeds. Each
        /// index becomes base + index * step, e.g. FCC index 4 gives 902750 + 4 * 500 = 904750. For
        /// a band outside the switch, every entry stays 0.
        /// </summary>
        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "";
            MsgFreqAreaConfig msgA = new MsgFreqAreaConfig(freqParam.FrequencyBand, true);
            if (Send(msgA))
            {
                int[] freqL = new int[freqParam.FrequencyList.Length];
                for (int i = 0; i < freqParam.FrequencyList.Length; i++)
                {
                    switch (freqParam.FrequencyBand)
                    {
                        case FrequencyArea.CN1:
                            freqL[i] = 920625 + freqParam.FrequencyList[i] * 250;
                            break;
                        case FrequencyArea.CN2:
                            freqL[i] = 840625 + freqParam.FrequencyList[i] * 250;
                            break;
                        case FrequencyArea.ETSI:
                            freqL[i] = 866300 + freqParam.FrequencyList[i] * 600;
                            break;
                        case FrequencyArea.FCC:
                            freqL[i] = 902750 + freqParam.FrequencyList[i] * 500;
                            break;
                        case FrequencyArea.JP:
                            freqL[i] = 952200 + freqParam.FrequencyList[i] * 200;
                            break;
                        default:
                            break;
                    }
                }
                MsgFreqConfig msgF = new MsgFreqConfig(freqL);
                bool ret = true;
                if (!Send(msgF))
                {
                    ret = false;
                    errStr = msgF.ErrInfo;
                }
                return ret;
            }
            else
            {
                errStr = msgA.ErrInfo;
                return false;
            }

        }
        /// <summary>
        /// Sends nothing; returns false with a not-supported message.
        /// </summary>
        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }
        /// <summary>
        /// Sends nothing; returns false with a not-supported message.
        /// </summary>
        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Sends nothing; returns null with a not-supported message.
        /// </summary>
        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }
        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }
        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            errStr = "不支持该指令";
            return false;
        }
        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "不支持该指令";
            return null;
        }
        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            errStr = "不支持的消息";
            return false;
        }
        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            errStr = "不支持的消息";
            return null;
        }

        /// <summary>
        /// Sends nothing; returns false, but errStr is left empty.
        /// </summary>
        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }
        /// <summary>
        /// Sends nothing; returns null, but errStr is left empty.
        /// </summary>
        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// Sends nothing; returns false, but errStr is left empty.
        /// </summary>
        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }
        /// <summary>
        /// Sends nothing; returns null, but errStr is left empty.
        /// </summary>
        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            errStr = "";
            return null;
        }
    }
}
