/*
 * Drives a reader over one comm port: each public operation builds a request message, sends it
 * through the Send override and turns the reply, or the message's ErrInfo, into a return value
 * plus an errStr out parameter. When the port is an Rs485Port, the Send override stamps the RS485
 * flag and port address onto outgoing frames, and the notification handler ignores incoming frames
 * whose address differs, so each instance handles only frames for its own address. Messages that
 * arrive without a request reach the notification handler: keep-alives are sent straight back, and
 * tag reports either complete a pending ReadTag through the shared stInventory slot or are raised
 * through OnTagDataReceived. The is16Port flag is set only by GetPowerList or GetRfidCapability
 * when 16 or more antennas are reported, and it changes how KillTag, LockTag, WriteTag and ReadTag
 * encode the antenna, so one of those queries needs to run first on such readers.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using System.Threading;

namespace ReaderAPI.Protocol.GXP
{        
    internal class Reader : BaseReader, IReader
    {
        /// <summary>
        /// Instances built with this constructor never subscribe the notification handler, so they
        /// neither echo keep-alives nor deliver tag reports to ReadTag or OnTagDataReceived.
        /// </summary>
        public Reader() { }

        /// <summary>
        /// Subscribes the notification handler once per instance; the name-only constructor below
        /// does the same subscription.
        /// </summary>
        public Reader(string readerName, IPort commPort)      
            : base(readerName, commPort)
        {
            this.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        public Reader(string readerName) : base(readerName)
        {
            this.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// Runs for every notification the base reader raises, on whatever thread delivers it, and
        /// shares stInventory with ReadTag.
        /// </summary>
        private void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            // On an RS485 port, a frame whose address does not match the port's address is dropped
            // before either branch below runs; notifications that are not MessageFrame pass
            // through unfiltered.
            if (reader.CommPort is Rs485Port)
            {
                if (msg is MessageFrame)
                {
                    if (((Rs485Port)reader.CommPort).Address != ((MessageFrame)msg).address)                        
                        return;                    
                }
            }


            if (msg is MsgRxdKeepAlive)
            {
                MsgRxdKeepAlive mka = msg as MsgRxdKeepAlive;
                // The received keep-alive object itself is sent back through base.Send, which
                // bypasses this class's Send override and therefore its RS485 address stamping.
                base.Send(mka);
            }          
                  
            // This check does not depend on the keep-alive branch; a message of neither type falls
            // through without any action.
            if (msg is MsgRxdTagData)
            {
                // The five reported fields are copied into a new RxdTagData, so the waiting
                // ReadTag call or event subscriber gets an object separate from the message.
                RxdTagData tagData = new RxdTagData();
                MsgRxdTagData mtagData = msg as MsgRxdTagData;
                tagData.Antenna = mtagData.ReceivedMessage.Antenna;
                tagData.EPC = mtagData.ReceivedMessage.EPC;
                tagData.RSSI = mtagData.ReceivedMessage.RSSI;
                tagData.TID = mtagData.ReceivedMessage.TID;
                tagData.UserData = mtagData.ReceivedMessage.UserData;

                // While ReadTag is waiting, tag data goes only to the waiting call and
                // OnTagDataReceived is not raised; a report that arrives after ev has been cleared
                // but before stInventory is reset is dropped. ReadTag clears both fields on its own
                // thread, so each is read once into a local.
                SingleTagInventoryInfo st = this.stInventory;
                if (st != null)
                {
                    AutoResetEvent ev = st.ev;
                    if (ev != null)
                    {
                        // TagData is written before Set, so the ReadTag thread woken by WaitOne
                        // sees the filled value when it reads TagData.
                        st.TagData = tagData;
                        ev.Set();
                    }
                }
                else if (this.OnTagDataReceived != null)
                    this.OnTagDataReceived(reader.ReaderName, tagData);
            }
        }
        /// <summary>
        /// Returns IsConnected after the attempt rather than a separate success flag; errStr is
        /// empty unless Connect threw, in which case it holds the exception message.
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
            return this.IsConnected;
        }
        /// <summary>
        /// Any exception from the base Disconnect is caught and surfaces only as text in errStr;
        /// there is no return value to check.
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
        /// A null message returns false before anything reaches the port. For a MessageFrame on an
        /// Rs485Port, IsRS485 and address are written onto the caller's message object itself, so a
        /// reused message keeps those values.
        /// </summary>
        public override bool Send(IMessage msg)
        {
            if (msg == null)
                return false;
            if (msg is MessageFrame)
            {
                if (this.CommPort != null && this.CommPort is Rs485Port)
                {
                    ((MessageFrame)msg).IsRS485 = true;
                    ((MessageFrame)msg).address = ((Rs485Port)this.CommPort).Address;
                }
            }
            return base.Send(msg);
        }


        ~Reader()
        {
            this.OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        #region IReader 成员

        /// <summary>
        /// Each explicit IReader property here forwards to the BaseReader member of the same name,
        /// with no extra logic.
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
            get
            {
                return this.IsConnected;
            }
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

        /// <summary>
        /// ReadTag holds this lock for its whole wait, so concurrent ReadTag calls run one at a
        /// time; the notification handler never takes it.
        /// </summary>
        private object lockStInventory = new object();
        /// <summary>
        /// Non-null only while a ReadTag is in progress, and that is what decides whether a tag
        /// report goes to that call or to OnTagDataReceived.
        /// </summary>
        private SingleTagInventoryInfo stInventory;
        /// <summary>
        /// Starts false and is only ever set to true, by GetPowerList or GetRfidCapability; once
        /// set it stays set for the life of this instance.
        /// </summary>
        private bool is16Port = false;
        private InventoryParam inventoryparam = new InventoryParam();
        private byte group = 0;

        /// <summary>
        /// Hand-off slot between ReadTag and the notification handler: the handler fills TagData
        /// and signals ev, and ReadTag waits on ev and then reads TagData.
        /// </summary>
        public class SingleTagInventoryInfo
        {
            public System.Threading.AutoResetEvent ev = null;
            public RxdTagData TagData = null;
        }

        /// <summary>
        /// Raised on the notification handler's thread, for tag reports that arrive while no
        /// ReadTag is waiting.
        /// </summary>
        public event TagDataReceivedHandle OnTagDataReceived;

        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;

        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

        public ReaderInfo ReaderInfoQuery(out string errStr)
        {
            errStr = "不支持！";
            return null;
        }


        /// <summary>
        /// On failure the default R115200 is still returned, so a caller can tell failure from a
        /// real 115200 reply only by a non-empty errStr.
        /// </summary>
        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "";
            BaudRate br = BaudRate.R115200;
            MsgComParamQuery msgCP = new MsgComParamQuery();
            if (this.Send(msgCP))
            {
                br = msgCP.ReceivedMessage.BaudRate;
            }
            else
            {
                errStr = msgCP.ErrInfo;
            }
            return br;
        }

        /// <summary>
        /// On success the reply's own dictionary is returned, not a copy; on failure an empty
        /// dictionary comes back with errStr set.
        /// </summary>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> powerlist = new Dictionary<byte, byte>();
            MsgPowerQuery msgPQ = new MsgPowerQuery();
            if (this.Send(msgPQ))
            {
                powerlist = msgPQ.ReceivedMessage.PowerList;

                // A reply with 16 or more entries switches this instance to the split antenna
                // encoding used by KillTag, LockTag, WriteTag and ReadTag; fewer entries leave the
                // flag as it was.
                if (powerlist.Count >= 16)
                {
                    this.is16Port = true;
                }
            }
            else
            {
                errStr = msgPQ.ErrInfo;
            }
            return powerlist;
        }

        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgPowerConfig msgPC = new MsgPowerConfig(powerList);
            if (!this.Send(msgPC))
            {
                // When a reply did arrive, its result code is formatted as two uppercase hex
                // digits (10 becomes "0A") and passed to getErrInfo before ErrInfo is read; with
                // no reply, ErrInfo is read as Send left it. The other commands follow this same
                // pattern.
                if (msgPC.ReceivedMessage != null)
                    msgPC.getErrInfo(msgPC.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msgPC.ErrInfo;
                ret = false;
            }
            return ret;
        }

        public bool KillTag( KillTagParameter param, out string errStr)
        {
            bool ret = true;            
            errStr = "";
            KillTagParameter newparam = new KillTagParameter();
            // The byte cast keeps only the low eight bits of the caller's Antenna, so in either
            // mode the parameter carries only the low byte.
            newparam.Antenna = (byte)param.Antenna;
            newparam.KillPassword = param.KillPassword;
            newparam.SelectTagParameter = param.SelectTagParameter;

            MsgKillTag msgKT;

            // In 16-port mode the bits above the low byte travel separately as ant. Example:
            // Antenna 0x0305 gives newparam.Antenna 0x05 and ant 0x03; in the other mode only the
            // 0x05 is sent.
            if(this.is16Port)
            { 
                //高十位为天线通道，从0开始
                ushort ant = (ushort)((param.Antenna >> 8) & 0xFFFF);    
                msgKT = new MsgKillTag(newparam, ant);
            }
            else
            {
                msgKT = new MsgKillTag(newparam);
            }

            if (!this.Send(msgKT))
            {
                // Here the failure code comes from the reply's KillResult instead of ConfigResult.
                if (msgKT.ReceivedMessage != null)
                    msgKT.getErrInfo(msgKT.ReceivedMessage.KillResult.ToString("X2"));
                errStr = msgKT.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Uses the same byte cast and antenna split as KillTag; the failure code comes from the
        /// reply's WriteResult.
        /// </summary>
        public bool LockTag(LockTagParameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            LockTagParameter newparam = new LockTagParameter();
            newparam.Antenna = (byte)param.Antenna;
            newparam.LockMemory = param.LockMemory;            
            newparam.LockType = param.LockType;
            newparam.SelectTagParameter = param.SelectTagParameter;
            newparam.AccessPassword = param.AccessPassword;

            MsgLockTag msgLT;

            if (this.is16Port)
            { 
                //高十位为天线通道，从0开始
                ushort ant = (ushort)((param.Antenna >> 8) & 0xFFFF);    
                msgLT = new MsgLockTag(newparam, ant);
            }
            else
            {
                msgLT = new MsgLockTag(newparam);
            }
            if (!this.Send(msgLT))
            {
                if (msgLT.ReceivedMessage != null)
                    msgLT.getErrInfo(msgLT.ReceivedMessage.WriteResult.ToString("X2"));
                errStr = msgLT.ErrInfo;
                ret = false;
            }


            return ret;

        }

        /// <summary>
        /// Sends an inventory that requests neither TID nor user data, with isLoop passed through.
        /// Only the start of the scan is reported here; tags themselves arrive later through the
        /// notification handler.
        /// </summary>
        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            bool ret = true;            
            errStr = "";
            ScanTagParameter param = new ScanTagParameter();
            param.Antenna = antenna;
            param.IsLoop = isLoop;
            MsgTagInventory msgTI = new MsgTagInventory(param);

            if (!this.Send(msgTI))
            {
                if (msgTI.ReceivedMessage != null)
                    msgTI.getErrInfo(msgTI.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msgTI.ErrInfo;

                ret = false;

            }
            return ret;
        }

        /// <summary>
        /// TidParameter is {0, maxLenght}, the same two-byte layout ReadTag uses for TID reads.
        /// </summary>
        public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            bool ret = true;            
            errStr = "";
            ScanTagParameter param = new ScanTagParameter();
            param.Antenna = antenna;
            param.IsLoop = isLoop;
            param.TidParameter = new byte[2];
            param.TidParameter[0] = 0;
            param.TidParameter[1] = maxLenght;
            MsgTagInventory msgTI = new MsgTagInventory(param);

            if (!this.Send(msgTI))
            {
                if (msgTI.ReceivedMessage != null)
                    msgTI.getErrInfo(msgTI.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msgTI.ErrInfo;
                ret = false;
            }


            return ret;
        }

        /// <summary>
        /// Only the outcome of sending the config is reported; this method does not change the
        /// local port's own settings.
        /// </summary>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgComParamConfig msgCP = new MsgComParamConfig(baudRate);

            if (!this.Send(msgCP))
            {
                if (msgCP.ReceivedMessage != null)
                    msgCP.getErrInfo(msgCP.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msgCP.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Keys outside the enum range Q to S inclusive are dropped without error. If no keys
        /// remain, the config message is built from an empty dictionary and is still sent.
        /// </summary>
        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            bool ret = true;           
            errStr = "";
            Dictionary<EpcBasebandParam, byte> filteredList = new Dictionary<EpcBasebandParam, byte>();

            foreach (EpcBasebandParam key in paramList.Keys)
            {
                if (key >= EpcBasebandParam.Q && key <= EpcBasebandParam.S)
                {
                    filteredList.Add(key, paramList[key]);
                }
            }

            MsgEpcBasebandParameterConfig msgEB = new MsgEpcBasebandParameterConfig(filteredList);

            if (!this.Send(msgEB))
            {
                if (msgEB.ReceivedMessage != null)
                    msgEB.getErrInfo(msgEB.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msgEB.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Only IP, Subnet and Gateway are copied into the outgoing parameter, so no other fields
        /// of ipParam are sent.
        /// </summary>
        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            bool ret = true;
            errStr = "";
            IpParameter ipparam = new IpParameter();
            ipparam.IP = ipParam.IP;
            ipparam.Subnet = ipParam.Subnet;
            ipparam.Gateway = ipParam.Gateway;

            MsgIpParamConfig msgIP = new MsgIpParamConfig(ipparam);
            if (!this.Send(msgIP))
            {
                if (msgIP.ReceivedMessage != null)
                    msgIP.getErrInfo(msgIP.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msgIP.ErrInfo;
                ret = false;
            }
            return ret;
        }

        public bool Stop(out string errStr)
        {
            bool ret = true;            
            errStr = "";
            MsgStop msgST = new MsgStop();

            if (!this.Send(msgST))
            {
                if (msgST.ReceivedMessage != null)
                    msgST.getErrInfo(msgST.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msgST.ErrInfo;
                ret = false;

            }
            return ret;
        }

        /// <summary>
        /// The caller's parameter is copied field by field, so the message does not hold the
        /// caller's object, although the TID and user-data byte arrays are still shared by
        /// reference. Unlike ReadTag, no 16-port antenna split is applied here.
        /// </summary>
        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";


            if(ret)
            {
                ScanTagParameter newparam = new ScanTagParameter();
                newparam.Antenna = param.Antenna;
                newparam.IsLoop = param.IsLoop;
                newparam.TidParameter = param.TidParameter;
                newparam.UserDataParameter = param.UserDataParameter;
                newparam.SelectTagParameter = param.SelectTagParameter;
                MsgTagInventory msgTI = new MsgTagInventory(newparam);

                if (!this.Send(msgTI))
                {
                    if (msgTI.ReceivedMessage != null)
                        msgTI.getErrInfo(msgTI.ReceivedMessage.ConfigResult.ToString("X2"));
                    errStr = msgTI.ErrInfo;
                    ret = false;
                }
            
            }

            return ret;
        }
        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            errStr = "";

            return true;
        }

        public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "";

            return true;
        }

        /// <summary>
        /// Uses the same 16-port split as KillTag, but newparam.Antenna takes the full value
        /// without a byte cast. Example: Antenna 0x0305 in 16-port mode sends newparam.Antenna
        /// 0x0305 and ant 0x03.
        /// </summary>
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            bool ret = true;            
            errStr = "";
            WriteTagParameter newparam = new WriteTagParameter();
            newparam.Antenna = param.Antenna;
            newparam.MemoryBank = param.MemoryBank;
            newparam.MemoryBankPtr = param.MemoryBankPtr;
            newparam.WriteData = param.WriteData;
            newparam.SelectTagParameter = param.SelectTagParameter;
            newparam.AccessPassword = param.AccessPassword;
            newparam.BlockWriteParameter = param.BlockWriteParameter;

            MsgWriteTag msgWT;

            if (this.is16Port)
            {
                //高十位为天线通道，从0开始
                ushort ant = (ushort)((param.Antenna >> 8) & 0xFFFF);
    
                msgWT = new MsgWriteTag(newparam, ant);

            }
            else
            {
                msgWT = new MsgWriteTag(newparam);
            }


            if (!this.Send(msgWT))
            {
                if (msgWT.ReceivedMessage != null)
                    msgWT.getErrInfo(msgWT.ReceivedMessage.WriteResult.ToString("X2"));
                errStr = msgWT.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Entries are copied one by one into a new dictionary, so the caller never holds the
        /// reply's dictionary; on failure the result is empty.
        /// </summary>
        public Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr)
        {
            errStr = "";
            Dictionary<EpcBasebandParam, byte> paramList= new Dictionary<EpcBasebandParam,byte>();
            MsgEpcBasebandParameterQuery msgEB = new MsgEpcBasebandParameterQuery();
            if (this.Send(msgEB))
            {
                Dictionary<EpcBasebandParam, byte> tmplist = msgEB.ReceivedMessage.ParamList;
                foreach (EpcBasebandParam key in tmplist.Keys)
                {
                    paramList.Add(key, tmplist[key]);
                }
            }
            else
            {
                errStr = msgEB.ErrInfo;
            }

            return paramList;
        }

        /// <summary>
        /// When the query fails errStr tells why; the caller gets a new IpParameter with default
        /// fields.
        /// </summary>
        public IpParameter GetIpParameter(out string errStr)
        {
            errStr = "";         
            IpParameter ipparam = new IpParameter();
            MsgIpParamQuery msgIP = new MsgIpParamQuery();
            if (this.Send(msgIP))
            {
                // The field-by-field copy means later changes to the returned object do not touch
                // the reply's IpParam.
                IpParameter ip = msgIP.ReceivedMessage.IpParam;
                ipparam.IP = ip.IP;
                ipparam.Subnet = ip.Subnet;
                ipparam.Gateway = ip.Gateway;
            }
            else
            {
                errStr = msgIP.ErrInfo;
            }

            return ipparam;
        }

        /// <summary>
        /// This query can also turn on is16Port: 16 or more reported antennas switch later tag
        /// operations to the split antenna encoding. On failure every field of the result keeps its
        /// default.
        /// </summary>
        public RfidCapabilityQueryResponse GetRfidCapability(out string errStr)
        {
            errStr = "";            
            RfidCapabilityQueryResponse rfidCapa = new RfidCapabilityQueryResponse();
            MsgRfidCapabilityQuery msgRC = new MsgRfidCapabilityQuery();
            if (this.Send(msgRC))
            {
                rfidCapa.AntennaCount = msgRC.ReceivedMessage.AntennaCount;

                if (rfidCapa.AntennaCount >= 16)
                {
                    this.is16Port = true;
                }

                rfidCapa.FreqList = msgRC.ReceivedMessage.FreqList;
                rfidCapa.MaxPower = msgRC.ReceivedMessage.MaxPower;
                rfidCapa.MinPower = msgRC.ReceivedMessage.MinPower;
                rfidCapa.RfidProtocolList = msgRC.ReceivedMessage.RfidProtocolList;
            }
            else
            {
                errStr = msgRC.ErrInfo;
            }
            return rfidCapa;
        }

        /// <summary>
        /// True only when the reply echoes the serial number that was sent. Without a reply the
        /// echo keeps a value that differs from every serial number sent, so false is returned.
        /// </summary>
        public bool KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "";            
            // Bitwise complement, so serial 5 starts the echo at -6 and an unanswered call
            // compares unequal.
            int echoedSerialNumber = ~msgSerialNumber;
            MsgKeepAlive msgKA = new MsgKeepAlive(msgSerialNumber);
            if (this.Send(msgKA))
            {
                echoedSerialNumber = msgKA.ReceivedMessage.MsgSerialNumber;
            }
            else
            {
                errStr = msgKA.ErrInfo;
            }

            return msgSerialNumber == echoedSerialNumber;
        }

        /// <summary>
        /// No reply result code is decoded for this command; errStr is ErrInfo exactly as Send left
        /// it.
        /// </summary>
        public bool ResetReader(out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgReaderReset msgR = new MsgReaderReset();
            if (!Send(msgR))
            {
                errStr = msgR.ErrInfo;
                ret = false;
            }
            return ret;
        }

        public bool SetReaderAddress(byte address, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Ports other than Port1 to Port4 are skipped. If the reply listed the same port twice,
        /// Dictionary.Add would throw ArgumentException.
        /// </summary>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> gpiLevel = new Dictionary<byte, byte>() ;
            MsgGpiQuery msg = new MsgGpiQuery();
            if (this.Send(msg))
            {
                List<GpioParameter> gpiparams = msg.ReceivedMessage.GpiParams;
                foreach (GpioParameter gp in gpiparams)
                {
                    switch (gp.Port)
                    {
                        case GpioParameter.GpioPort.Port1:
                            // Keys are 1-based port numbers, and each value is 1 for High and 0
                            // for any other level.
                            gpiLevel.Add(1, (byte)(gp.Level == GpioParameter.GpioLevel.High ? 1 : 0));
                            break;
                        case GpioParameter.GpioPort.Port2:
                            gpiLevel.Add(2, (byte)(gp.Level == GpioParameter.GpioLevel.High ? 1 : 0));
                            break;
                        case GpioParameter.GpioPort.Port3:
                            gpiLevel.Add(3, (byte)(gp.Level == GpioParameter.GpioLevel.High ? 1 : 0));
                            break;
                        case GpioParameter.GpioPort.Port4:
                            gpiLevel.Add(4, (byte)(gp.Level == GpioParameter.GpioLevel.High ? 1 : 0));
                            break;
                    }
                }
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return gpiLevel;
        }

        /// <summary>
        /// Keys are 1-based: key ch is cast to the GpioPort value ch - 1, so key 1 becomes value 0,
        /// and each value is cast directly to GpioLevel. An empty dictionary still sends a config
        /// message with no entries.
        /// </summary>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            bool ret = false;
            errStr = "";
            List<GpioParameter> gpos = new List<GpioParameter>();
            foreach(byte ch in gpoLevel.Keys)
            {
                GpioParameter gp = new GpioParameter();
                gp.Port = (GpioParameter.GpioPort)(ch - 1);
                gp.Level = (GpioParameter.GpioLevel)gpoLevel[ch];
                gpos.Add(gp);
            }

            MsgGpoConfig msg = new MsgGpoConfig(gpos);
            if (this.Send(msg))
            {
                ret = true;
            }
            else
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Runs a single-shot inventory and waits up to 1000 ms for the first tag report. It
        /// returns that report, or null with errStr filled when no report arrives in time.
        /// </summary>
        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            errStr = "";         
            RxdTagData tagData = null;
            ScanTagParameter stp = new ScanTagParameter();
            stp.Antenna = param.Antenna;
            stp.IsLoop = false;
            stp.SelectTagParameter = param.SelectTagParameter;

            // For TID the parameter is {0, length}. For user memory it is pointer high byte,
            // pointer low byte, then length, so pointer 0x0102 with length 4 gives {0x01, 0x02,
            // 0x04}. Any other bank leaves both arrays null, which requests only EPC.
            switch (param.MemoryBank)
            {
                case EntityClass.MemoryBank.TIDMemory:
                    stp.TidParameter = new byte[2];
                    stp.TidParameter[1] = param.MemoryBankLen;
                    break;
                case EntityClass.MemoryBank.UserMemory:
                    stp.UserDataParameter = new byte[3];
                    stp.UserDataParameter[0] = (byte)(param.MemoryBankPtr >> 8);
                    stp.UserDataParameter[1] = (byte)(param.MemoryBankPtr & 0xFF);
                    stp.UserDataParameter[2] = param.MemoryBankLen;
                    break;
            }

            MsgTagInventory msgInventory;
            // Uses the same 16-port antenna split as KillTag, while stp.Antenna keeps the full
            // value.
            if (this.is16Port)
            {
                //高十位为天线通道，从0开始
                ushort ant = (ushort)((param.Antenna >> 8) & 0xFFFF);    
                msgInventory = new MsgTagInventory(stp, ant);
            }
            else
            {
                msgInventory = new MsgTagInventory(stp);
            }
            lock (lockStInventory)
            {
                // The slot and its event are published before sending, so a report that arrives
                // quickly finds the waiting slot instead of going to OnTagDataReceived.
                this.stInventory = new SingleTagInventoryInfo();
                AutoResetEvent ev = this.stInventory.ev = new AutoResetEvent(false);
                // The result of Send is not checked here; a send that fails shows up only as the
                // wait below running out.
                this.Send(msgInventory);
                if (this.stInventory.ev.WaitOne(1000, true))
                {
                    tagData = this.stInventory.TagData;
                    // Clearing ev first stops the handler from handing over further reports. The
                    // 200 ms pause keeps stInventory non-null, so late reports from this scan are
                    // not raised as events.
                    this.stInventory.ev = null;
                    Thread.Sleep(200);
                    this.stInventory = null;

                }
                else
                {
                    // After a timeout, if any reply arrived, its result code feeds errStr the same
                    // way as in the other commands.
                    this.stInventory = null;
                    if (msgInventory.ReceivedMessage != null)
                        msgInventory.getErrInfo(msgInventory.ReceivedMessage.ConfigResult.ToString("X2"));
                    errStr = msgInventory.ErrInfo;

                }
                // The event is disposed only after both fields have been cleared, and still inside
                // the lock.
                ev.Dispose();
            }

            return tagData;

        }

        /// <summary>
        /// A failed band query is ignored: the band stays FCC and no error is reported for it. The
        /// result is the frequency reply's own object with FrequencyBand overwritten, or null when
        /// the frequency query fails.
        /// </summary>
        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "";
            FrequencyArea area = FrequencyArea.FCC;
            MsgFrequencyBandQuery bandMsg = new MsgFrequencyBandQuery();
            if (this.Send(bandMsg))
            {
                area = bandMsg.ReceivedMessage.FrequencyBand;
            }

            FrequencyParameter freq = null;
            MsgFrequencyQuery frequencyMsg = new MsgFrequencyQuery();
            if (this.Send(frequencyMsg))
            {
                freq = frequencyMsg.ReceivedMessage.FrequencyParam;
                freq.FrequencyBand = area;
            }
            else
            {
                errStr = frequencyMsg.ErrInfo;
            }
            return freq;
        }

        /// <summary>
        /// Runs two steps in order: the band is set first with a 2000 ms timeout, and the frequency
        /// settings are sent only if that succeeded. If the second step fails, the band change
        /// stays in place, because nothing is sent to undo it.
        /// </summary>
        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {

            bool ret = false;                        
            errStr = "";
            MsgFrequencyBandConfig bandMsg = new MsgFrequencyBandConfig(freqParam.FrequencyBand);
            bandMsg.Timeout = 2000;
            if (this.Send(bandMsg))
            {
                MsgFrequencyConfig frequencyMsg = new MsgFrequencyConfig(freqParam);
                if (this.Send(frequencyMsg))
                {
                    ret = true;
                }
                else
                {
                    if (frequencyMsg.ReceivedMessage != null)
                        frequencyMsg.getErrInfo(frequencyMsg.ReceivedMessage.ConfigResult.ToString("X2"));
                    errStr = frequencyMsg.ErrInfo;
                    ret = false;
                }
            }
            else
            {
                if (bandMsg.ReceivedMessage != null)
                    bandMsg.getErrInfo(bandMsg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = bandMsg.ErrInfo;
            }
            return ret;
        }


        public bool FirmwareUpgrade(EntityClass.Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            bool ret = true;            
            errStr = "";

            // The whole package goes into one message, and failures are handled with the same
            // reply-code pattern as SetPowerList.
            MsgFirmwareUpgrade msg = new MsgFirmwareUpgrade(package);

            if (!this.Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                ret = false;
            }

            return ret;
        }

        public bool BasebandUpgrade(EntityClass.Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            bool ret = true;            
            errStr = "";

            // Timeout 1000 and IsReturn true are set on the message before sending; failure
            // handling is otherwise the same as in FirmwareUpgrade.
            MsgBasebandUpgrade msg = new MsgBasebandUpgrade(package);
            msg.Timeout = 1000;
            msg.IsReturn = true;
            if (!this.Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the reply's own RS485Parameter on success, or null when the query fails.
        /// </summary>
        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = "";            
            RS485Parameter rs485Param = null;
            MsgRS485ParamQuery msg = new MsgRS485ParamQuery();
            if (this.Send(msg))
            {
                rs485Param = msg.ReceivedMessage.RS485Param;
            }
            else
            {
                errStr = msg.ErrInfo;
            }
            return rs485Param;
        }

        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            MsgRS485ParamConfig msg = new MsgRS485ParamConfig(param);
            if (!this.Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Enum fields are converted from Gate_WGParameter to WGParameter by numeric value, so the
        /// two enum sets must keep matching numbers.
        /// </summary>
        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            bool ret = true;
            errStr = "";
            WGParameter pt = new WGParameter();
            pt.isenable = (WGParameter.WGEnable)param.isenable;
            pt.format = (WGParameter.WGConnFormat)param.format;
            pt.transcontent = (WGParameter.TransContent)param.transcontent;
            MsgWGParamConfig msg = new MsgWGParamConfig(pt);
            if (!this.Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Converts in the reverse direction from SetWGParameter, again by numeric value; on
        /// failure the fields keep their defaults.
        /// </summary>
        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "";
            Gate_WGParameter wgparam = new Gate_WGParameter();
            MsgWGParamQuery msg = new MsgWGParamQuery();
            if (this.Send(msg))
            {
                WGParameter wgpm = msg.ReceivedMessage.wgparam;
                wgparam.isenable = (Gate_WGParameter.WGEnable)wgpm.isenable;
                wgparam.format = (Gate_WGParameter.WGConnFormat)wgpm.format;
                wgparam.transcontent = (Gate_WGParameter.TransContent)wgpm.transcontent;
            }
            else
            {
                errStr = msg.ErrInfo;
            }
            return wgparam;
        }

        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            bool ret = true;
            errStr = "";
            // repeatTime and rssi travel together in one config message; neither can be set on its
            // own here.
            MsgTagReportParamConfig msg = new MsgTagReportParamConfig(repeatTime, rssi);
            if (!this.Send(msg))
            {
                if (msg.ReceivedMessage != null) 
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// On failure a TagReportParameter with default fields is returned, together with errStr.
        /// </summary>
        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            TagReportParameter treparam = new TagReportParameter();
            errStr = "";
            MsgTagReportParamQuery msg = new MsgTagReportParamQuery();
            if (this.Send(msg))
            {
                treparam.repeatTime = msg.ReceivedMessage.repeatTime;
                treparam.rssi = msg.ReceivedMessage.rssi;
            }
            else
            {
                errStr = msg.ErrInfo;
            }
            return treparam;
        }

        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            errStr = "";
            return null;
        }


        /// <summary>
        /// Returns true only when Send succeeds, StatusCode is Success and the reply's Result is 0.
        /// A successful Send with any other status returns false with errStr left empty.
        /// </summary>
        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            errStr = "";

            MsgCarrierWave msg = new MsgCarrierWave(ant, freq);
            if (this.Send(msg))
            {
                if (msg.StatusCode == MsgStatusCode.Success)
                {
                    return msg.ReceivedMessage.Result == 0;
                }
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return false;
        }

        /// <summary>
        /// Forward and Backward are filled only when Send succeeds with Success status; otherwise a
        /// default SWRParameter comes back with errStr set from ErrInfo.
        /// </summary>
        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            SWRParameter swr = new SWRParameter();
            errStr = "";
            MsgSWRQuery msg = new MsgSWRQuery();
            if (this.Send(msg))
            {
                if (msg.StatusCode == MsgStatusCode.Success)
                {
                    swr.Forward = msg.ReceivedMessage.Forward;
                    swr.Backward = msg.ReceivedMessage.Backward;
                }
                else
                {
                    errStr = msg.ErrInfo;
                }
            }
            else
            {
                errStr = msg.ErrInfo;
            }
            return swr;
        }

        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            errStr = "";
            return false;
        }

        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            errStr = "";
            return null;
        }

        #endregion

        #region 其他IReader成员

        /// <summary>
        /// 查询固件版本: 读写器信息查询 (0x0100) 的应答带版本号 (Version)
        /// </summary>
        public ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            // Returns null on failure rather than an empty ReaderInfo; only Name, PoweredOnTime
            // and Version are filled on success.
            errStr = "";
            MsgReaderInfoQuery msg = new MsgReaderInfoQuery();
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                return null;
            }
            ReaderInfo readerInfo = new ReaderInfo();
            readerInfo.Name = msg.ReceivedMessage.Name;
            readerInfo.PoweredOnTime = msg.ReceivedMessage.PoweredOnTime;
            readerInfo.Version = msg.ReceivedMessage.Version;
            return readerInfo;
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

        /// <summary>
        /// 扫描用户区数据: 盘点参数带用户区 (起始字地址0, 最大长度)
        /// </summary>
        public bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            ScanTagParameter param = new ScanTagParameter();
            param.Antenna = antenna;
            param.IsLoop = isLoop;
            param.UserDataParameter = new byte[] { 0x00, 0x00, maxLenght };
            // Delegates to TagInventory, so both the return value and errStr are exactly what
            // TagInventory produces.
            return TagInventory(param, out errStr);
        }

        /// <summary>
        /// 设置频段
        /// </summary>
        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "";
            // Sets only the band, using the message's default timeout rather than the 2000 ms that
            // SetFrequency sets.
            MsgFrequencyBandConfig msg = new MsgFrequencyBandConfig(freqParam.FrequencyBand);
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));
                errStr = msg.ErrInfo;
                return false;
            }
            return true;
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

        #endregion

    }
}
