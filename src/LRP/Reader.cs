/*
 * Implements IReader for the LRP protocol on top of BaseReader. Each operation builds a protocol
 * message, passes it through Send, and turns the reply, or the message's ErrInfo, into a return
 * value and errStr. Notifications reach Reader_OnMessageNotificationReceived, which filters RS-485
 * frames by address and turns inventory and ReadTag replies into RxdTagData for OnTagDataReceived.
 * Send pairs a ReadTag with that handler through the shared info slot. Scans run on their own
 * threads, walking an antenna bit mask and switching the cached module group (0 for indexes 0–7, 1
 * for 8–15); isStop, group and inventoryEnd are shared by these threads, the handler and Stop.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ReaderAPI.Protocol.LRP
{
    /// <summary>
    /// LRP reader; many IReader members at the end only set an unsupported message and return a
    /// default without contacting the device.
    /// </summary>
    internal class Reader : BaseReader, IReader
    {
        /// <summary>
        /// Wait slot for the ReadTag currently inside Send. It is non-null only between its
        /// creation and its clearing after the wait, and the handler reads it without taking a
        /// lock.
        /// </summary>
        private messageInfo info;
        /// <summary>
        /// Held for a whole ReadTag send-and-wait, so only one ReadTag can own the info slot at a
        /// time.
        /// </summary>
        private object lockEvent = new object();
        /// <summary>
        /// Taken by Send around creating and clearing info; the handler does not take it.
        /// </summary>
        private object lockinfo = new object();
        /// <summary>
        /// Cached module group as last set through SwitchModuleGroup. Every scan thread reads it to
        /// decide whether a GroupConfig is needed, and the handler adds group*8 to each reported
        /// antenna number.
        /// </summary>
        private byte group = 0;
        /// <summary>
        /// Settings read by tagInventory on each pass: inventoryMode 1 selects fast inventory and
        /// any other value selects per-antenna customized session inventory; sessionMode,
        /// targetSide and repeatTimes go into either message.
        /// </summary>
        InventoryParam inventoryparam = new InventoryParam();
        /// <summary>
        /// Set by the handler when a CustomizedSessionTargetInventory summary frame arrives, and
        /// cleared by the inventory thread before each antenna. The thread polls it to learn that
        /// the antenna's round has finished.
        /// </summary>
        bool inventoryEnd = false;
        /// <summary>
        /// Word count for user-memory scans. ScanUserData sets it and scanUserData reads it on
        /// every pass, casting it to byte.
        /// </summary>
        private int dataMaxLength = 2;
        /// <summary>
        /// Every constructor subscribes the notification handler, so every notification BaseReader
        /// raises for this instance passes through Reader_OnMessageNotificationReceived.
        /// </summary>
        public Reader()
            : base()
        {
            OnMessageNotificationReceived += Reader_OnMessageNotificationReceived;
        }
        /// <summary>
        /// Same subscription, with the reader name passed to BaseReader.
        /// </summary>
        public Reader(string readerName)
            : base(readerName)
        {
            OnMessageNotificationReceived += Reader_OnMessageNotificationReceived;
        }
        /// <summary>
        /// Same subscription, with the connection string and port passed to BaseReader.
        /// </summary>
        public Reader(string connStr, IPort commPort)
            : base(connStr, commPort)
        {
            OnMessageNotificationReceived += Reader_OnMessageNotificationReceived;
        }

        /// <summary>
        /// Wraps the base Connect. An exception only fills errStr, and the result is IsConnected
        /// after the attempt rather than whether an exception occurred.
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
        /// Wraps the base Disconnect; any exception message goes to errStr and nothing is rethrown.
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
        /// The type tests are separate ifs, so each branch whose type matches runs. Antennas are
        /// reported 1-based with the group offset added: reply antenna 2 while the cached group is
        /// 1 gives 2 + 1 + 8 = 11, and the cast to byte keeps the low 8 bits.
        /// </summary>
        private void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            //当接口类型是rs485时,通知事件是否需要对msg中的地址进行验证
            if (reader.CommPort is Rs485Port)
            {
                if (msg is MessageFrame)
                {
                    var addr = ((Rs485Port)reader.CommPort).Address;
                    var msgAddr = ((MessageFrame)msg).address;
                    // A frame addressed to 0xFF always passes. Any other frame must match the
                    // port's address; for example, port address 3 and frame address 5 return here
                    // without raising any event.
                    if (msgAddr != 0xFF && addr != msgAddr)
                        return;
                }
            }
            if (msg is FastInventory)
            {
                FastInventory qm = msg as FastInventory;
                RxdTagData tagdat = new RxdTagData();
                // A non-zero ReadTime marks the closing frame of a fast inventory. It is forwarded
                // with IsEnd set and without EPC, antenna or RSSI, so subscribers can tell the end
                // of the round from a tag.
                if (qm.ReceivedMessage.ReadTime != 0)
                    tagdat.IsEnd = true;
                else
                {
                    tagdat.Antenna = (byte)(qm.ReceivedMessage.Antenna + 1 + this.group * 8);
                    tagdat.EPC = qm.ReceivedMessage.EPC;
                    tagdat.RSSI = qm.ReceivedMessage.RSSI;
                }
                // Subscribers run synchronously inside this handler, before the next type test.
                if (OnTagDataReceived != null)
                    OnTagDataReceived(reader.ReaderName, tagdat);
            }
            if (msg is RxdRealTimeInventory)
            {
                RxdTagData tagdat = new RxdTagData();
                RxdRealTimeInventory im = msg as RxdRealTimeInventory;
                tagdat.Antenna = (byte)(im.ReceivedMessage.Antenna + 1 + this.group * 8);
                tagdat.EPC = im.ReceivedMessage.EPC;
                tagdat.RSSI = im.ReceivedMessage.RSSI;
                if (OnTagDataReceived != null)
                    OnTagDataReceived(reader.ReaderName, tagdat);
            }
            if (msg is RealTimeInventory)
            {
                RxdTagData tagdat = new RxdTagData();
                RealTimeInventory im = msg as RealTimeInventory;
                tagdat.Antenna = (byte)(im.ReceivedMessage.Antenna + 1 + this.group * 8);
                tagdat.EPC = im.ReceivedMessage.EPC;
                tagdat.RSSI = im.ReceivedMessage.RSSI;
                if (OnTagDataReceived != null)
                    OnTagDataReceived(reader.ReaderName, tagdat);
            }
            if (msg is CustomizedSessionTargetInventory)
            {
                RxdTagData tagdat = new RxdTagData();
                CustomizedSessionTargetInventory rt = msg as CustomizedSessionTargetInventory;
                // A TotalRead of 0 or more is the summary that ends an antenna's inventory. It
                // only releases the polling thread and raises no tag event, so only frames with a
                // negative TotalRead are forwarded as tags.
                if (rt.ReceivedMessage.TotalRead >= 0)
                {
                    inventoryEnd = true;
                    return;
                }
                tagdat.Antenna = (byte)(rt.ReceivedMessage.Antenna + 1 + this.group * 8);
                tagdat.EPC = rt.ReceivedMessage.EPC;
                tagdat.RSSI = rt.ReceivedMessage.RSSI;
                if (OnTagDataReceived != null)
                    OnTagDataReceived(reader.ReaderName, tagdat);
            }
            if (msg is ReadTag)
            {
                // ReadTag replies only count while Send is waiting on a registered messageInfo;
                // replies that arrive outside that window are ignored.
                // 只取一次: Send 超时后会在另一线程把 info 置 null
                messageInfo info = this.info;
                if (info != null)
                {
                    ReadTag rt = (ReadTag)msg;
                    // The reply takes the readParam of the request that is waiting, which pairs it
                    // with the ReadTag that Send is blocked on.
                    rt.readParam = info.msg.readParam;
                    // Scans set IsReturn to false, so their tags go out as events. Otherwise the
                    // data is stored on the request's ReceivedMessage through SetTagData, and the
                    // ReadTag method returns that TagData once Send returns.
                    if (info.msg.IsReturn)
                    {
                        info.msg.ReceivedMessage.SetTagData(rt.ReceivedMessage.TagData);
                    }
                    else
                    {
                        if (OnTagDataReceived != null)
                            OnTagDataReceived(reader.ReaderName, rt.ReceivedMessage.TagData);
                    }
                    // Every accepted reply counts once, and the event is set when the count equals
                    // the TagCount carried in the current reply. For example, with TagCount 3 the
                    // third reply wakes Send, and without that Send waits out the full timeout.
                    info.readCount++;
                    if (info.readCount == rt.ReceivedMessage.TagCount)
                        info.ev.Set();
                }

            }
        }
        /// <summary>
        /// Stamps RS-485 frames with the port's address. For a ReadTag it also blocks until the
        /// replies have been counted or the timeout passes. The result is always the base send
        /// result, so a ReadTag whose replies never arrive still returns true if the frame went
        /// out.
        /// </summary>
        public override bool Send(IMessage msg)
        {
            if (msg == null) return false;
            if (CommPort != null && CommPort is Rs485Port)
            {
                if (msg is MessageFrame)
                {
                    MessageFrame mf = (MessageFrame)msg;
                    int addr = 0;
                    // Addresses below 1 are sent as 1: Address 0 gives frame address 1, and
                    // Address 5 gives 5. The byte cast keeps only the low 8 bits.
                    if (((Rs485Port)CommPort).Address < 1)
                        addr = 1;
                    else
                        addr = ((Rs485Port)CommPort).Address;
                    mf.address = (byte)addr;
                }
            }

            if (msg is ReadTag)
            {
                ReadTag rd = (ReadTag)msg;
                bool sent;
                // The outer lock keeps concurrent ReadTag senders, such as a scan thread and a
                // direct ReadTag call, from replacing each other's info slot during a wait.
                lock (lockEvent)
                {
                    lock (lockinfo)
                    {
                        // 等待槽在发送前建立, 发送后随即到达的应答也能计入
                        info = new messageInfo();
                        info.msg = rd;
                        // The event starts unsignalled; only the handler sets it, once the
                        // expected number of replies has been counted.
                        info.ev = new AutoResetEvent(false);
                    }
                    sent = base.Send(msg);
                    if (sent)
                        info.ev.WaitOne(msg.Timeout, true);
                    lock (lockinfo)
                    {
                        // Clearing the slot ends the window, so later ReadTag replies find null in
                        // the handler and are dropped.
                        info = null;
                    }
                }
                return sent;
            }
            else
                return base.Send(msg);
        }
        /// <summary>
        /// Detaches the handler that the constructors attached.
        /// </summary>
        ~Reader()
        {
            OnMessageNotificationReceived -= Reader_OnMessageNotificationReceived;
        }
        #region IReader 成员

        /// <summary>
        /// The explicit IReader properties forward to the BaseReader members of the same name.
        /// </summary>
        IPort IReader.CommPort
        {
            get { return CommPort; }
            set { CommPort = value; }
        }

        bool IReader.IsConnected { get { return IsConnected; } }

        ProtocolVersion IReader.ProtocolVer
        {
            get { return ProtocolVer; }
            set { ProtocolVer = value; }
        }

        string IReader.ReaderName
        {
            get { return ReaderName; }
            set { ReaderName = value; }
        }

        /// <summary>
        /// Replacing the object takes effect at tagInventory's next pass, because the thread reads
        /// the property on every iteration.
        /// </summary>
        public InventoryParam inventoryParam { get { return inventoryparam; } set { inventoryparam = value; } }

        /// <summary>
        /// Returns the cached group; assignments are discarded, so the group changes only through
        /// SwitchModuleGroup.
        /// </summary>
        public byte Group
        {
            get { return group; }
            set { }
        }

        /// <summary>
        /// Raised by the notification handler with the reader name, for tags from scans,
        /// inventories and ReadTag replies whose request has IsReturn false.
        /// </summary>
        public event TagDataReceivedHandle OnTagDataReceived;

        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;

        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        /// <summary>
        /// Sends nothing; always returns null with the unsupported text in errStr.
        /// </summary>
        public ReaderAPI.EntityClass.ReaderInfo ReaderInfoQuery(out string errStr)
        {
            errStr = "不支持！";
            return null;
        }

        /// <summary>
        /// Reads the rate from the connection string instead of querying the device. For RS232, the
        /// second comma-separated field is prefixed with R and parsed as a BaudRate name, so a
        /// second field of 115200 gives R115200. Other port types report R115200. A string with no
        /// comma, or an unknown rate, throws from the index or from Enum.Parse.
        /// </summary>
        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "";
            BaudRate baudrate = BaudRate.R115200;
            if (this.CommPort.Port == PortType.RS232)
            {
                var paramArr = this.CommPort.ConnStr.Split(new char[] { ',' });
                baudrate = (BaudRate)Enum.Parse(typeof(BaudRate), "R" + paramArr[1]);
            }
            return baudrate;
        }

        /// <summary>
        /// Tries the 8-antenna power query first and returns its values keyed 1–8 only if there are
        /// exactly 8. Otherwise the single power query decides: one value is copied to antennas
        /// 1–4, four values map to 1–4, and any other length gives an empty dictionary.
        /// </summary>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> powerList = new Dictionary<byte, byte>();
            PowerQuery8Ant q1 = new PowerQuery8Ant();
            var ret = Send(q1);
            if (ret)
            {
                var cnt = q1.ReceivedMessage.Power.Length;
                if (cnt == 8)
                {
                    powerList.Add(1, q1.ReceivedMessage.Power[0]);
                    powerList.Add(2, q1.ReceivedMessage.Power[1]);
                    powerList.Add(3, q1.ReceivedMessage.Power[2]);
                    powerList.Add(4, q1.ReceivedMessage.Power[3]);
                    powerList.Add(5, q1.ReceivedMessage.Power[4]);
                    powerList.Add(6, q1.ReceivedMessage.Power[5]);
                    powerList.Add(7, q1.ReceivedMessage.Power[6]);
                    powerList.Add(8, q1.ReceivedMessage.Power[7]);
                    return powerList;
                }
            }
            // Reached when the 8-antenna query fails or returns a count other than 8. Only this
            // query's failure fills errStr.
            PowerQuery q = new PowerQuery();
            if (Send(q))
            {
                if (q.ReceivedMessage.Power.Length == 1)
                {
                    powerList.Add(1, q.ReceivedMessage.Power[0]);
                    powerList.Add(2, q.ReceivedMessage.Power[0]);
                    powerList.Add(3, q.ReceivedMessage.Power[0]);
                    powerList.Add(4, q.ReceivedMessage.Power[0]);
                }
                else if (q.ReceivedMessage.Power.Length == 4)
                {
                    powerList.Add(1, q.ReceivedMessage.Power[0]);
                    powerList.Add(2, q.ReceivedMessage.Power[1]);
                    powerList.Add(3, q.ReceivedMessage.Power[2]);
                    powerList.Add(4, q.ReceivedMessage.Power[3]);
                }
            }
            else
            {
                errStr = q.ErrInfo;
            }
            return powerList;
        }

        /// <summary>
        /// Sends a KillTag built from param; on failure the message's ErrInfo becomes errStr and
        /// the result is false.
        /// </summary>
        public bool KillTag(KillTagParameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            KillTag kt = new KillTag(param);
            if (!Send(kt))
            {
                errStr = kt.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Same pattern as KillTag, with a LockTag message.
        /// </summary>
        public bool LockTag(LockTagParameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            LockTag lt = new LockTag(param);
            if (!Send(lt))
            {
                errStr = lt.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// This flag is shared by every scan thread. Stop sets it, and each start method sets it to
        /// !isLoop, so a non-loop scan stops after one round over the antennas of its mask.
        /// </summary>
        private volatile bool isStop = false;
        /// <summary>
        /// Starts scanEpc on a new thread and returns at once, so true means only that the thread
        /// started. isStop is set before the start so the thread captures the loop mode in
        /// oneRound.
        /// </summary>
        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            bool ret = false;
            errStr = "";
            isStop = !isLoop;
            try
            {
                Thread trd = new Thread(scanEpc);
                trd.Start(antenna);
                ret = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                errStr = ex.Message;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds an ordered list of indexes 0–15 from mask bits 0–15, then cycles through it. For
        /// each index it switches group if needed, selects the antenna within the group, sends a
        /// ReadTag for 4 words of EPC memory from word 2 with IsReturn false, and pauses 100 ms.
        /// Any exception ends the thread silently, including the one an empty mask raises at
        /// maLst[i].
        /// </summary>
        private void scanEpc(object obj)
        {
            try
            {
                uint antenna = Convert.ToUInt32(obj);
                bool hasGroup1Antenna = false;
                List<byte> maLst = new List<byte>();
                // Bit n adds index n in ascending order: mask 0x0105 gives [0, 2, 8] with
                // hasGroup1Antenna true.
                if ((antenna & 0x00000001) != 0) maLst.Add(0);
                if ((antenna & 0x00000002) != 0) maLst.Add(1);
                if ((antenna & 0x00000004) != 0) maLst.Add(2);
                if ((antenna & 0x00000008) != 0) maLst.Add(3);
                if ((antenna & 0x00000010) != 0) maLst.Add(4);
                if ((antenna & 0x00000020) != 0) maLst.Add(5);
                if ((antenna & 0x00000040) != 0) maLst.Add(6);
                if ((antenna & 0x00000080) != 0) maLst.Add(7);
                if ((antenna & 0x00000100) != 0) { hasGroup1Antenna = true; maLst.Add(8); }
                if ((antenna & 0x00000200) != 0) { hasGroup1Antenna = true; maLst.Add(9); }
                if ((antenna & 0x00000400) != 0) { hasGroup1Antenna = true; maLst.Add(10); }
                if ((antenna & 0x00000800) != 0) { hasGroup1Antenna = true; maLst.Add(11); }
                if ((antenna & 0x00001000) != 0) { hasGroup1Antenna = true; maLst.Add(12); }
                if ((antenna & 0x00002000) != 0) { hasGroup1Antenna = true; maLst.Add(13); }
                if ((antenna & 0x00004000) != 0) { hasGroup1Antenna = true; maLst.Add(14); }
                if ((antenna & 0x00008000) != 0) { hasGroup1Antenna = true; maLst.Add(15); }
                string errStr = "";
                int i = 0;
                // 不循环 (isLoop 为 false) 时走完掩码中的天线一轮即止, 循环时直到 Stop
                bool oneRound = isStop;
                byte addr = maLst[i];
                do
                {
                    // Indexes 8–15 need group 1 and indexes 0–7 need group 0. A GroupConfig goes
                    // out only when the cached group differs, so consecutive antennas in the same
                    // group send no switch.
                    if (addr >= 8 && hasGroup1Antenna && group != 1)
                    {
                        SwitchModuleGroup(1, out errStr);
                    }
                    else if (addr < 8 && group != 0)
                    {
                        SwitchModuleGroup(0, out errStr);
                    }
                    // Converts to an index within the group: index 10 becomes WorkAntennaConfig(2)
                    // after the switch to group 1.
                    addr = (addr >= 8) ? (byte)(addr - 8) : addr;
                    WorkAntennaConfig work = new WorkAntennaConfig(addr);
                    // The read is sent only if the antenna selection succeeded; otherwise the loop
                    // moves on at once, without the 100 ms pause.
                    if (Send(work))
                    {
                        ReadTagParameter param = new ReadTagParameter();
                        param.MemoryBank = MemoryBank.EPCMemory;
                        param.MemoryBankPtr = 2;
                        param.MemoryBankLen = 4;
                        param.Antenna = (byte)antenna;
                        ReadTag rt = new ReadTag(param);
                        rt.IsReturn = false;
                        // Blocks inside Send until the replies are counted or the timeout passes;
                        // the tags reach subscribers as OnTagDataReceived events.
                        Send(rt);
                        Thread.Sleep(100);
                    }
                    i++;
                    // Wraps after the last listed antenna, so with 3 antennas i runs 1, 2, 0. The
                    // loop goes on while isStop is false. A one-round scan, started with isStop
                    // true, continues until i wraps to 0, so each listed antenna is read once. A
                    // looping scan exits after the current antenna once Stop sets isStop.
                    i = i % maLst.Count;
                    addr = maLst[i];
                }
                while (!isStop || (oneRound && i != 0));
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Starts scanTid on a new thread, with the same isStop handling as ScanEPC.
        /// </summary>
        public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            bool ret = false;
            errStr = "";
            isStop = !isLoop;
            try
            {
                Thread trd = new Thread(scanTid);
                trd.Start(antenna);
                ret = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                errStr = ex.Message;
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Same antenna cycle as scanEpc, but reading 6 words of the TID bank from word 0. An empty
        /// mask ends the thread at once.
        /// </summary>
        private void scanTid(object obj)
        {
            uint antenna = Convert.ToUInt32(obj);
            bool hasGroup1Antenna = false;
            List<byte> maLst = new List<byte>();
            if ((antenna & 0x00000001) != 0) maLst.Add(0);
            if ((antenna & 0x00000002) != 0) maLst.Add(1);
            if ((antenna & 0x00000004) != 0) maLst.Add(2);
            if ((antenna & 0x00000008) != 0) maLst.Add(3);
            if ((antenna & 0x00000010) != 0) maLst.Add(4);
            if ((antenna & 0x00000020) != 0) maLst.Add(5);
            if ((antenna & 0x00000040) != 0) maLst.Add(6);
            if ((antenna & 0x00000080) != 0) maLst.Add(7);
            if ((antenna & 0x00000100) != 0) { hasGroup1Antenna = true; maLst.Add(8); }
            if ((antenna & 0x00000200) != 0) { hasGroup1Antenna = true; maLst.Add(9); }
            if ((antenna & 0x00000400) != 0) { hasGroup1Antenna = true; maLst.Add(10); }
            if ((antenna & 0x00000800) != 0) { hasGroup1Antenna = true; maLst.Add(11); }
            if ((antenna & 0x00001000) != 0) { hasGroup1Antenna = true; maLst.Add(12); }
            if ((antenna & 0x00002000) != 0) { hasGroup1Antenna = true; maLst.Add(13); }
            if ((antenna & 0x00004000) != 0) { hasGroup1Antenna = true; maLst.Add(14); }
            if ((antenna & 0x00008000) != 0) { hasGroup1Antenna = true; maLst.Add(15); }
            string errStr = "";
            int i = 0;
            // 不循环 (isLoop 为 false) 时走完掩码中的天线一轮即止, 循环时直到 Stop
            bool oneRound = isStop;
            // 掩码为 0 时无天线可扫, 线程即止
            if (maLst.Count == 0) return;
            // From here the cycle matches scanEpc: a group switch only when the cached group
            // differs, selection within the group, a blocking read, and a 100 ms pause.
            byte addr = maLst[i];
            do
            {
                if (addr >= 8 && hasGroup1Antenna && group != 1)
                {
                    SwitchModuleGroup(1, out errStr);
                }
                else if (addr < 8 && group != 0)
                {
                    SwitchModuleGroup(0, out errStr);
                }
                addr = (addr >= 8) ? (byte)(addr - 8) : addr;
                WorkAntennaConfig work = new WorkAntennaConfig(addr);
                if (Send(work))
                {
                    ReadTagParameter param = new ReadTagParameter();
                    param.MemoryBank = MemoryBank.TIDMemory;
                    param.MemoryBankPtr = 0;
                    param.MemoryBankLen = 6;
                    param.Antenna = (byte)antenna;
                    ReadTag rt = new ReadTag(param);
                    rt.IsReturn = false;
                    Send(rt);
                    Thread.Sleep(100);
                }
                i++;
                i = i % maLst.Count;
                addr = maLst[i];
            }
            while (!isStop || (oneRound && i != 0));
        }

        /// <summary>
        /// dataMaxLength is stored before the thread starts and is read again on each pass, so a
        /// later ScanUserData call also changes the length used by a user-data scan that is still
        /// running.
        /// </summary>
        public bool ScanUserData(uint antenna, bool isLoop, byte maxLength, out string errStr)
        {
            bool ret = false;
            errStr = "";
            isStop = !isLoop;
            dataMaxLength = maxLength;
            try
            {
                Thread trd = new Thread(scanUserData);
                trd.Start(antenna);
                ret = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                errStr = ex.Message;
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Same antenna cycle as scanTid, but reads dataMaxLength words of user memory from word 0;
        /// an empty mask ends the thread at once.
        /// </summary>
        private void scanUserData(object obj)
        {
            uint antenna = Convert.ToUInt32(obj);
            bool hasGroup1Antenna = false;
            List<byte> maLst = new List<byte>();
            if ((antenna & 0x00000001) != 0) maLst.Add(0);
            if ((antenna & 0x00000002) != 0) maLst.Add(1);
            if ((antenna & 0x00000004) != 0) maLst.Add(2);
            if ((antenna & 0x00000008) != 0) maLst.Add(3);
            if ((antenna & 0x00000010) != 0) maLst.Add(4);
            if ((antenna & 0x00000020) != 0) maLst.Add(5);
            if ((antenna & 0x00000040) != 0) maLst.Add(6);
            if ((antenna & 0x00000080) != 0) maLst.Add(7);
            if ((antenna & 0x00000100) != 0) { hasGroup1Antenna = true; maLst.Add(8); }
            if ((antenna & 0x00000200) != 0) { hasGroup1Antenna = true; maLst.Add(9); }
            if ((antenna & 0x00000400) != 0) { hasGroup1Antenna = true; maLst.Add(10); }
            if ((antenna & 0x00000800) != 0) { hasGroup1Antenna = true; maLst.Add(11); }
            if ((antenna & 0x00001000) != 0) { hasGroup1Antenna = true; maLst.Add(12); }
            if ((antenna & 0x00002000) != 0) { hasGroup1Antenna = true; maLst.Add(13); }
            if ((antenna & 0x00004000) != 0) { hasGroup1Antenna = true; maLst.Add(14); }
            if ((antenna & 0x00008000) != 0) { hasGroup1Antenna = true; maLst.Add(15); }
            string errStr = "";
            int i = 0;
            // 不循环 (isLoop 为 false) 时走完掩码中的天线一轮即止, 循环时直到 Stop
            bool oneRound = isStop;
            // 掩码为 0 时无天线可扫, 线程即止
            if (maLst.Count == 0) return;
            byte addr = maLst[i];
            do
            {
                if (addr >= 8 && hasGroup1Antenna && group != 1)
                {
                    SwitchModuleGroup(1, out errStr);
                }
                else if (addr < 8 && group != 0)
                {
                    SwitchModuleGroup(0, out errStr);
                }
                addr = (addr >= 8) ? (byte)(addr - 8) : addr;
                WorkAntennaConfig work = new WorkAntennaConfig(addr);
                if (Send(work))
                {
                    ReadTagParameter param = new ReadTagParameter();
                    param.MemoryBank = MemoryBank.UserMemory;
                    param.MemoryBankPtr = 0;
                    param.MemoryBankLen = (byte)dataMaxLength;
                    param.Antenna = (byte)antenna;
                    ReadTag rt = new ReadTag(param);
                    rt.IsReturn = false;
                    Send(rt);
                    Thread.Sleep(100);
                }
                i++;
                i = i % maLst.Count;
                addr = maLst[i];
            }
            while (!isStop || (oneRound && i != 0));
        }

        /// <summary>
        /// Sends the new baud rate to the device only; the port and its connection string, which
        /// GetComParameter reads, are not changed here.
        /// </summary>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            bool ret = false;
            errStr = "";
            ComBaudrateConfig cfg = new ComBaudrateConfig(baudRate);
            if (Send(cfg))
                ret = true;
            else
            {
                errStr = cfg.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Sends nothing; always returns false with the unsupported text.
        /// </summary>
        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            errStr = "不支持的指令";
            return false; 
        }

        /// <summary>
        /// Sends an IPConfig built from ipParam; on failure the message's ErrInfo becomes errStr.
        /// </summary>
        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            bool ret = false;
            errStr = "";
            IPConfig cfg = new IPConfig(ipParam);
            if (Send(cfg))
                ret = true;
            else
            {
                errStr = cfg.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Merges the requested powers into the current list from GetPowerList and sends every
        /// entry. Requested keys overwrite existing entries or add new ones, and the values are
        /// packed in the dictionary's enumeration order. For example, a current list of four
        /// antennas at 30 merged with {2: 20} yields four values with 20 for key 2.
        /// </summary>
        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            bool ret = false;
            errStr = "";

            Dictionary<byte, byte> pl = GetPowerList(out errStr);
            foreach (byte key in powerList.Keys)
            {
                pl[key] = powerList[key];
            }
            byte[] powers = new byte[pl.Count];
            int idx = 0;
            foreach (byte key in pl.Keys)
            {
                powers[idx++] = pl[key];
            }
            PowerConfig config = new PowerConfig(powers);
            if (Send(config))
            {
                ret = true;
            }
            else
            {
                errStr = config.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Only sets isStop. Running threads see it at their loop test, after the current antenna's
        /// blocking sends, so Stop returns before they exit.
        /// </summary>
        public bool Stop(out string errStr)
        {
            isStop = true;
            errStr = "";
            return true;
        }

        /// <summary>
        /// Starts tagInventory with the whole ScanTagParameter as the thread argument; isStop comes
        /// from param.IsLoop, as in the scan methods.
        /// </summary>
        public bool TagInventory(ReaderAPI.EntityClass.ScanTagParameter param, out string errStr)
        {
            bool ret = false;
            errStr = "";
            isStop = !param.IsLoop;
            try
            {
                Thread trd = new Thread(tagInventory);
                trd.Start(param);
                ret = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                errStr = ex.Message;
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Chooses a mode from inventoryParam.inventoryMode on every pass. Mode 1 sends fast
        /// inventories for the mask. Any other mode selects each listed antenna in turn, sends a
        /// customized session inventory, and waits briefly for the handler's summary frame. Tags
        /// arrive as events from the handler in both modes.
        /// </summary>
        private void tagInventory(object obj)
        {
            string errStr = "";
            ScanTagParameter param = (ScanTagParameter)obj;
            bool hasGroup1Antenna = false;
            List<byte> maLst = new List<byte>();
            if ((param.Antenna & 0x00000001) != 0) maLst.Add(0);
            if ((param.Antenna & 0x00000002) != 0) maLst.Add(1);
            if ((param.Antenna & 0x00000004) != 0) maLst.Add(2);
            if ((param.Antenna & 0x00000008) != 0) maLst.Add(3);
            if ((param.Antenna & 0x00000010) != 0) maLst.Add(4);
            if ((param.Antenna & 0x00000020) != 0) maLst.Add(5);
            if ((param.Antenna & 0x00000040) != 0) maLst.Add(6);
            if ((param.Antenna & 0x00000080) != 0) maLst.Add(7);
            if ((param.Antenna & 0x00000100) != 0) { hasGroup1Antenna = true; maLst.Add(8); }
            if ((param.Antenna & 0x00000200) != 0) { hasGroup1Antenna = true; maLst.Add(9); }
            if ((param.Antenna & 0x00000400) != 0) { hasGroup1Antenna = true; maLst.Add(10); }
            if ((param.Antenna & 0x00000800) != 0) { hasGroup1Antenna = true; maLst.Add(11); }
            if ((param.Antenna & 0x00001000) != 0) { hasGroup1Antenna = true; maLst.Add(12); }
            if ((param.Antenna & 0x00002000) != 0) { hasGroup1Antenna = true; maLst.Add(13); }
            if ((param.Antenna & 0x00004000) != 0) { hasGroup1Antenna = true; maLst.Add(14); }
            if ((param.Antenna & 0x00008000) != 0) { hasGroup1Antenna = true; maLst.Add(15); }
            int i = 0;
            // 不循环 (isLoop 为 false) 时走完掩码中的天线一轮即止 (模式 1 一条快速盘存即为一轮), 循环时直到 Stop
            bool oneRound = isStop;
            // 掩码为 0 时无天线可扫, 线程即止
            if (maLst.Count == 0) return;
            byte addr = maLst[i];
            do
            {
                if (inventoryParam.inventoryMode == 1)
                {
                    GateInventoryModeParameter parameter = new GateInventoryModeParameter();
                    parameter.Session = (byte)inventoryParam.sessionMode;
                    parameter.Target = (byte)inventoryParam.targetSide;
                    parameter.Repeat = inventoryParam.repeatTimes;
                    // The byte cast keeps mask bits 0–7, so this message names only group 0
                    // antennas.
                    FastInventory fi = new FastInventory((byte)param.Antenna, parameter);
                    fi.IsReturn = false;
                    // With antennas in both groups, group 0 gets the low byte and group 1 gets the
                    // mask shifted right by 8. For example, mask 0x0301 sends 0x01 in group 0,
                    // then 0x03 in group 1. The break then leaves the do-while after this single
                    // pass, whatever isStop holds.
                    if (hasGroup1Antenna)
                    {
                        if ((param.Antenna & 0x00ff) != 0)
                        {
                            SwitchModuleGroup(0, out errStr);
                            Thread.Sleep(50);
                            Send(fi);
                        }
                        if ((param.Antenna & 0xff00) != 0)
                        {
                            SwitchModuleGroup(1, out errStr);
                            Thread.Sleep(50);
                            fi = new FastInventory((byte)(param.Antenna >> 8), parameter);
                            Send(fi);
                        }
                        break;
                    }
                    else
                    {
                        // Without group 1 antennas, one fast inventory goes out per pass, followed
                        // by a 100 ms pause; no GroupConfig is sent on this path.
                        Send(fi);
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    int u = 0;
                    // Cleared before this antenna's inventory, so only a summary frame handled
                    // after this point ends the wait below.
                    inventoryEnd = false;
                    if (addr >= 8 && hasGroup1Antenna && group != 1)
                    {
                        SwitchModuleGroup(1, out errStr);
                        Thread.Sleep(50);
                    }
                    else if (addr < 8 && group != 0)
                    {
                        SwitchModuleGroup(0, out errStr);
                        Thread.Sleep(50);
                    }
                    addr = (addr >= 8) ? (byte)(addr - 8) : addr;
                    WorkAntennaConfig work = new WorkAntennaConfig(addr);
                    // Bounds the wait for the antenna selection reply to 200.
                    work.Timeout = 200;
                    if (Send(work))
                    {
                        // Only a ConfigResult of 0x10 lets the inventory go out; any other value
                        // skips this antenna without waiting.
                        if (work.ReceivedMessage.ConfigResult == 0x10)
                        {
                            CustomizedSessionTargetInventory ctg = new CustomizedSessionTargetInventory((byte)inventoryParam.sessionMode, (byte)inventoryParam.targetSide, inventoryParam.repeatTimes);
                            ctg.IsReturn = false;
                            Send(ctg);
                            // Checks inventoryEnd up to 6 times, 20 ms apart, so at most about 100
                            // ms is spent here. The loop then moves to the next antenna whether or
                            // not the summary arrived.
                            while (!inventoryEnd)
                            {
                                if (u++ >= 5) break;
                                Thread.Sleep(20);
                            }
                        }
                    }
                    u = 0;
                }
                // The loop test below ends a one-round mode 1 inventory after its first pass;
                // other modes follow the same one-round rule as the scans.
                i++;
                i = i % maLst.Count;
                addr = maLst[i];
            } while (!isStop || (oneRound && i != 0 && inventoryParam.inventoryMode != 1));
        }

        /// <summary>
        /// Sends nothing and reports success with an empty errStr.
        /// </summary>
        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            errStr = "";
            return true;
        }
        /// <summary>
        /// Cycles the mask's antennas with the group switching used by tagInventory and returns as
        /// soon as isStop is seen at the top of a pass. Each antenna gets a
        /// CustomizedSessionTargetInventory with fixed arguments 1, 0, 1. The wait for inventoryEnd
        /// happens even when the antenna selection fails, checking up to 31 times, 10 ms apart.
        /// </summary>
        private void inventory6BTag(object obj)
        {
            string errStr = "";
            ScanTagParameter param = (ScanTagParameter)obj;
            bool hasGroup1Antenna = false;
            List<byte> maLst = new List<byte>();
            if ((param.Antenna & 0x00000001) != 0) maLst.Add(0);
            if ((param.Antenna & 0x00000002) != 0) maLst.Add(1);
            if ((param.Antenna & 0x00000004) != 0) maLst.Add(2);
            if ((param.Antenna & 0x00000008) != 0) maLst.Add(3);
            if ((param.Antenna & 0x00000010) != 0) maLst.Add(4);
            if ((param.Antenna & 0x00000020) != 0) maLst.Add(5);
            if ((param.Antenna & 0x00000040) != 0) maLst.Add(6);
            if ((param.Antenna & 0x00000080) != 0) maLst.Add(7);
            if ((param.Antenna & 0x00000100) != 0) { hasGroup1Antenna = true; maLst.Add(8); }
            if ((param.Antenna & 0x00000200) != 0) { hasGroup1Antenna = true; maLst.Add(9); }
            if ((param.Antenna & 0x00000400) != 0) { hasGroup1Antenna = true; maLst.Add(10); }
            if ((param.Antenna & 0x00000800) != 0) { hasGroup1Antenna = true; maLst.Add(11); }
            if ((param.Antenna & 0x00001000) != 0) { hasGroup1Antenna = true; maLst.Add(12); }
            if ((param.Antenna & 0x00002000) != 0) { hasGroup1Antenna = true; maLst.Add(13); }
            if ((param.Antenna & 0x00004000) != 0) { hasGroup1Antenna = true; maLst.Add(14); }
            if ((param.Antenna & 0x00008000) != 0) { hasGroup1Antenna = true; maLst.Add(15); }
            int i = 0;
            byte addr = maLst[i];
            do
            {
                int t = 0;
                if (isStop) return;
                inventoryEnd = false;
                if (addr >= 8 && hasGroup1Antenna && group != 1)
                {
                    SwitchModuleGroup(1, out errStr);
                    Thread.Sleep(50);
                }
                else if (addr < 8 && group != 0)
                {
                    SwitchModuleGroup(0, out errStr);
                    Thread.Sleep(50);
                }
                addr = (addr >= 8) ? (byte)(addr - 8) : addr;
                WorkAntennaConfig work = new WorkAntennaConfig(addr);
                if (Send(work))
                {
                    CustomizedSessionTargetInventory ctg = new CustomizedSessionTargetInventory(1, 0, 1);
                    ctg.IsReturn = false;
                    Send(ctg);
                }
                while (!inventoryEnd)
                {
                    if (t++ >= 30) break;
                    Thread.Sleep(10);
                }
                t = 0;
                i++;
                i = i % maLst.Count;
                addr = maLst[i];
            } while (!isStop);
        }

        /// <summary>
        /// Sends an EpcMatchConfig with first argument 0 and the given EPC. errStr stays empty even
        /// when the send fails.
        /// </summary>
        public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "";
            EpcMatchConfig config = new EpcMatchConfig(0, epc);
            return Send(config);
        }


        /// <summary>
        /// Sends a WriteTagBlock built from param; on failure the message's ErrInfo becomes errStr
        /// and the result is false.
        /// </summary>
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            WriteTagBlock wt = new WriteTagBlock(param);
            if (!Send(wt))
            {
                errStr = wt.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Sends nothing; always returns null with the unsupported text.
        /// </summary>
        Dictionary<EpcBasebandParam, byte> IReader.GetEpcBasebandParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null; 
        }

        /// <summary>
        /// Returns the IP settings from the query reply, or null with the query's ErrInfo when the
        /// send fails.
        /// </summary>
        IpParameter IReader.GetIpParameter(out string errStr)
        {
            errStr = "";
            IpParameter ip = null;
            IPQuery q = new IPQuery();
            if (Send(q))
            {
                ip = q.ReceivedMessage.IPParam;
            }
            else
            {
                errStr = q.ErrInfo;
            }
            return ip;
        }

        /// <summary>
        /// Uses the 8-antenna power query as a probe. If it succeeds with 1 or 8 power values, the
        /// result reports 8 antennas; any other outcome returns null with errStr left empty.
        /// </summary>
        RfidCapabilityQueryResponse IReader.GetRfidCapability(out string errStr)
        {
            errStr = "";
            RfidCapabilityQueryResponse ret = new RfidCapabilityQueryResponse();
            PowerQuery8Ant q1 = new PowerQuery8Ant();
            var sent = Send(q1);
            if (sent)
            {
                var cnt = q1.ReceivedMessage.Power.Length;
                var isR2000 = cnt == 1 || cnt == 8;
                if (isR2000)
                {
                    ret.AntennaCount = 8;
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Sends nothing and always returns true, while errStr carries the unsupported text.
        /// </summary>
        bool IReader.KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "不支持的指令";
            return true; 
        }

        /// <summary>
        /// Sends a ResetReader message; on failure its ErrInfo becomes errStr.
        /// </summary>
        public bool ResetReader(out string errStr)
        {
            bool ret = false;
            errStr = "";
            ResetReader cfg = new ResetReader();
            if (Send(cfg))
            {
                ret = true;
            }
            else
            {
                errStr = cfg.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Changes the device's address only. The port's Address, which Send stamps into frames and
        /// the handler compares against, is not updated here.
        /// </summary>
        public bool SetReaderAddress(byte address, out string errStr)
        {
            bool ret = false;
            errStr = "";
            ReaderAddressConfig cfg = new ReaderAddressConfig(address);
            if (Send(cfg))
            {
                ret = true;
            }
            else
            {
                errStr = cfg.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Maps the first two levels of the reply to keys 1 and 2; returns null with ErrInfo when
        /// the send fails.
        /// </summary>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> ret = null;
            GpiQuery cfg = new GpiQuery();
            if (Send(cfg))
            {
                ret = new Dictionary<byte, byte>();
                byte[] levels = cfg.ReceivedMessage.GpiLevels;
                ret.Add(1, levels[0]);
                ret.Add(2, levels[1]);
            }
            else
            {
                errStr = cfg.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Sends one GpoConfig per entry and keeps going after a failure. The result is false if
        /// any send failed, and errStr holds the last failure's ErrInfo.
        /// </summary>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            bool ret = true;
            errStr = "";
            foreach (byte key in gpoLevel.Keys)
            {
                GpoConfig cf = new GpoConfig(key, gpoLevel[key]);
                if (!Send(cf))
                {
                    ret = false;
                    errStr = cf.ErrInfo;
                }
            }
            return ret;
        }

        /// <summary>
        /// Relies on Send's ReadTag wait: replies handled while the request's IsReturn is true are
        /// stored on its ReceivedMessage, and TagData is read from there once Send returns. A send
        /// failure returns null with ErrInfo.
        /// </summary>
        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            errStr = "";
            RxdTagData data = null;
            ReadTag read = new ReadTag(param);
            if (Send(read))
                data = read.ReceivedMessage.TagData;
            else
                errStr = read.ErrInfo;
            return data;
        }

        /// <summary>
        /// Turns the device's start and end frequency indexes into a contiguous channel list for
        /// the band. FCC subtracts 7, ETSI uses the indexes as they are, and CN1 subtracts 43.
        /// </summary>
        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "";
            FrequencyParameter ret = new FrequencyParameter();
            FrequencyQuery q = new FrequencyQuery();
            if (Send(q))
            {
                switch (q.ReceivedMessage.FrequencyBand)
                {
                    case 0x01:
                        ret.FrequencyBand = FrequencyArea.FCC;
                        // For example, FCC indexes 10 to 12 give channels 3, 4 and 5 in a
                        // 3-element list.
                        byte StartCh = (byte)(q.ReceivedMessage.StartFreqIndex - 7);
                        byte EndCh = (byte)(q.ReceivedMessage.EndFreqIndex - 7);
                        ret.FrequencyList = new byte[EndCh - StartCh + 1];
                        int idx = 0;
                        for (byte i = StartCh; i <= EndCh; i++)
                        {
                            ret.FrequencyList[idx++] = i;
                        }
                        break;
                    case 0x02:
                        ret.FrequencyBand = FrequencyArea.ETSI;
                        StartCh = q.ReceivedMessage.StartFreqIndex;
                        EndCh = q.ReceivedMessage.EndFreqIndex;
                        ret.FrequencyList = new byte[EndCh - StartCh + 1];
                        idx = 0;
                        for (byte i = StartCh; i <= EndCh; i++)
                        {
                            ret.FrequencyList[idx++] = i;
                        }
                        break;
                    case 0x03:
                        ret.FrequencyBand = FrequencyArea.CN1;
                        StartCh = (byte)(q.ReceivedMessage.StartFreqIndex - 43);
                        EndCh = (byte)(q.ReceivedMessage.EndFreqIndex - 43);
                        ret.FrequencyList = new byte[EndCh - StartCh + 1];
                        idx = 0;
                        for (byte i = StartCh; i <= EndCh; i++)
                        {
                            ret.FrequencyList[idx++] = i;
                        }
                        break;
                    case 0x04:
                        // Band 0x04 returns null, with errStr explaining that custom frequency
                        // points cannot be read.
                        ret = null;
                        errStr = "无法获取自定义频点";
                        break;
                    // An unrecognised band returns the new FrequencyParameter with no band or list
                    // set and errStr empty.
                    default:
                        break;
                }
            }
            else
            {
                errStr = q.ErrInfo;
            }
            return ret;
        }

        /// <summary>
        /// Reduces the list to its lowest and highest channel and sends that range, with the band
        /// offset added back: FCC adds 7, CN1 adds 43 and ETSI adds nothing. For example, FCC {5,
        /// 2, 9} sends band 0x01 with indexes 9 to 16. Any other band is sent as 0x01 without an
        /// offset.
        /// </summary>
        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            bool ret = true;
            errStr = "";
            // Start at the extremes so the first list value replaces both. An empty list leaves
            // 0xFF and 0x00 before the offset is added.
            byte StartCh = 0xff;byte EndCh = 0x00 ;
            for (int i = 0; i < freqParam.FrequencyList.Length; i++)
            {
                if (freqParam.FrequencyList[i] < StartCh)
                    StartCh = freqParam.FrequencyList[i];
                if (freqParam.FrequencyList[i] > EndCh)
                    EndCh = freqParam.FrequencyList[i];
            }
            byte band = 0x01;
            switch (freqParam.FrequencyBand)
            {
                case FrequencyArea.FCC:
                    band = 0x01;
                    StartCh += 7;
                    EndCh += 7;
                    break;
                case FrequencyArea.ETSI:
                    band = 0x02;
                    break;
                case FrequencyArea.CN1:
                    band = 0x03;
                    StartCh += 43;
                    EndCh += 43;
                    break;
                default:
                    break;
            }
            FrequencyConfig cfg = new FrequencyConfig(band, StartCh, EndCh);
            if (!Send(cfg))
            {
                errStr = cfg.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Sends nothing; always returns false with the unsupported text.
        /// </summary>
        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false; 
        }

        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false; 
        }

        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null; 
        }

        /// <summary>
        /// Applies only the address, through the same ReaderAddressConfig as SetReaderAddress; no
        /// other RS485Parameter field is sent.
        /// </summary>
        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            ReaderAddressConfig cfg = new ReaderAddressConfig(param.Address);
            if (!Send(cfg))
            {
                errStr = cfg.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Sends nothing; always returns false with the unsupported text.
        /// </summary>
        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            bool ret = false;
            errStr = "不支持该指令";
            return ret;
        }

        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "不支持该指令";
            return null;
        }

        /// <summary>
        /// Sends nothing; always returns false with the unsupported text.
        /// </summary>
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
        /// Called by the scan threads before they select an antenna. The cached group it maintains
        /// drives their switch decisions and the antenna offset in reported tags; the parameter
        /// hides the field of the same name.
        /// </summary>
        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            bool ret = true;
            errStr = "";
            GroupConfig cfg = new GroupConfig(group);
            if (!Send(cfg))
            {
                errStr = cfg.ErrInfo;
                ret = false;
            }
            // 仅在切换成功时更新缓存的组号
            else
                this.group = group;
            return ret;
        }

        /// <summary>
        /// Queries the device group without updating the cached group field. After a failed send it
        /// still reads ReceivedMessage.Group, and any exception returns 0.
        /// </summary>
        public int GetModuleGroup(out string errStr)
        {
            int group = 0;
            errStr = "";
            try
            {
                GroupQuery cfg = new GroupQuery();
                if (!Send(cfg))
                {
                    errStr = cfg.ErrInfo;
                }
                group = cfg.ReceivedMessage.Group;
            }
            catch (Exception ex)
            {
            }
            return group;
        }

        /// <summary>
        /// Sends nothing; returns false with an empty errStr.
        /// </summary>
        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// Sends nothing; returns null with an empty errStr.
        /// </summary>
        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            errStr = "";
            return null;
        }

        /// <summary>
        /// Sends nothing; returns false with an empty errStr.
        /// </summary>
        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        /// <summary>
        /// Sends nothing; returns null with an empty errStr.
        /// </summary>
        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            errStr = "";
            return null;
        }

        #endregion

        /// <summary>
        /// Wait state for one ReadTag, shared by Send and the handler: ev wakes Send, msg is the
        /// request whose settings the replies take on, and readCount counts the replies accepted so
        /// far.
        /// </summary>
        public class messageInfo
        {
            public AutoResetEvent ev = null;
            public ReadTag msg = null;
            public int tagCount = 0;
            public volatile int readCount = 0;
        }

        #region 不支持的IReader成员

        /// <summary>
        /// Each member in this region sets an unsupported message and returns null or false without
        /// sending anything.
        /// </summary>
        public ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetReaderPortNum(byte portnum, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        #endregion

    }
}
