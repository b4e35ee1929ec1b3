/*
 * Wraps one reader connection and turns the driver's API calls into protocol messages. Most
 * methods follow one pattern: build a message, pass it through the Send override, then copy reply
 * fields from msg.ReceivedMessage or put msg.ErrInfo into errStr. Send stamps the RS-485 address
 * on outgoing frames, and the notification handler drops frames for other addresses, so several
 * readers can share one bus. Unsolicited tag reports normally raise OnTagDataReceived. While
 * ReadTag is waiting, the handler instead hands the report to ReadTag through the stInventory
 * field, and ReadTag signals the end of the wait with an AutoResetEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ReaderAPI;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    /// <summary>
    /// Implements IReader on top of BaseReader. The base class does the transport and raises
    /// OnMessageNotificationReceived. This class adds RS-485 addressing, keep-alive replies,
    /// single-tag reads and the per-command message building.
    /// </summary>
    class Reader : BaseReader, IReader
    {
        #region 单标签识别

        /// <summary>
        /// Handoff slot between ReadTag and the notification handler: ReadTag creates it and waits
        /// on ev, and the handler fills TagData and sets ev when a tag report arrives.
        /// </summary>
        public class SingleTagInventoryInfo
        {
            /// <summary>
            /// While ev is non-null the handler stores the report and signals. ReadTag sets ev to
            /// null after it has taken its result, so later reports are no longer stored.
            /// </summary>
            public AutoResetEvent ev = null;
            /// <summary>
            /// Written only by the notification handler just before it sets ev, so ReadTag reads it
            /// after WaitOne returns true.
            /// </summary>
            public RxdTagData TagData = null;
        }
        /// <summary>
        /// Non-null only during ReadTag. While it is set, every tag report is routed here and
        /// OnTagDataReceived is not raised.
        /// </summary>
        SingleTagInventoryInfo stInventory;
        /// <summary>
        /// Serializes ReadTag callers so only one single-tag read owns stInventory at a time. The
        /// notification handler does not take this lock; it reads the field once into a local
        /// instead.
        /// </summary>
        private object lockStInventory = new object();
        #endregion

        /// <summary>
        /// Unlike the other two constructors, this one does not attach
        /// Reader_OnMessageNotificationReceived. An instance built this way sends no keep-alive
        /// replies and raises no tag events from this class.
        /// </summary>
        public Reader()
            : base()
        {
        }

        /// <summary>
        /// 初始化读写器实例对象
        /// </summary>
        /// <param name="readerName">读写器名称</param>
        /// <param name="commPort">通讯端口</param>
        public Reader(string readerName ,IPort commPort)
            : base( readerName , commPort)
        {
            // Attaches the handler that does RS-485 address filtering, keep-alive replies and
            // tag-report dispatch. The finalizer detaches it again.
            base.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// 初始化读写器实例对象
        /// </summary>
        /// <param name="readerName">读写器名称</param>
        public Reader(string readerName)
            : base(readerName)
        {
            // Same subscription as the port constructor. The handler looks up the port through
            // reader.CommPort when each message arrives, so a port assigned later is still used.
            base.OnMessageNotificationReceived += new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }

        /// <summary>
        /// 读写器收到天线脉冲回调
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="msg"></param>
        void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
        {
            // On an RS-485 bus every reader sees every frame, so a frame whose address differs
            // from this port's address is ignored before any other processing.
            if (reader.CommPort is Rs485Port)
            {
                // Only MessageFrame carries an address. Other notification types on an RS-485 port
                // pass through unfiltered.
                if (msg is MessageFrame)
                {
                    if (((Rs485Port)reader.CommPort).Address != ((MessageFrame)msg).address)
                    {
                        return;
                    }
                }
            }

            // The reader's keep-alive is answered with the same serial number it sent. Going
            // through this class's Send adds the RS-485 address.
            if (msg is MsgRxdKeepAlive)
            {
                MsgKeepAlive msgReply = new MsgKeepAlive(((msg as MsgRxdKeepAlive).ReceivedMessage.MsgSerialNumber));
                Send(msgReply);   // 经本类 Send, RS485 时带上地址
            }

            // EPC/UHF tag report: the reply fields are copied into a fresh RxdTagData, so the
            // object handed on is separate from the message.
            if (msg is MsgRxdTagData)
            {
                RxdTagData receiveData = new RxdTagData();
                MsgRxdTagData msgd = msg as MsgRxdTagData;
                receiveData.Antenna = msgd.ReceivedMessage.Antenna;
                receiveData.EPC = msgd.ReceivedMessage.EPC;
                receiveData.RSSI = msgd.ReceivedMessage.RSSI;
                receiveData.TID = msgd.ReceivedMessage.TID;
                receiveData.UserData = msgd.ReceivedMessage.UserData;

                /* 单标签读取数据: ReadTag 在另一线程清空 stInventory/ev, 各取一次 */
                SingleTagInventoryInfo st = stInventory;
                // A report arriving while ReadTag's slot exists is consumed here and never reaches
                // OnTagDataReceived. If ev has already been cleared, for example during ReadTag's
                // 200 ms pause after capture, the report is dropped.
                if (st != null)
                {
                    AutoResetEvent ev = st.ev;
                    if (ev != null)
                    {
                        st.TagData = receiveData;
                        ev.Set();
                    }
                    return;

                }

                // Normal path with no single-tag read pending. The event gets the reader name so
                // one handler can serve several readers.
                if (OnTagDataReceived != null)
                    OnTagDataReceived.Invoke(reader.ReaderName ,receiveData);
            }

            // 6B tag reports are handled exactly like EPC reports, including the ReadTag handoff,
            // and both feed the same OnTagDataReceived event.
            if (msg is MsgRxd6BTagData)
            {
                RxdTagData receiveData = new RxdTagData();
                MsgRxd6BTagData msgd = msg as MsgRxd6BTagData;
                receiveData.Antenna = msgd.ReceivedMessage.Antenna;
                receiveData.EPC = msgd.ReceivedMessage.EPC;
                receiveData.RSSI = msgd.ReceivedMessage.RSSI;
                receiveData.TID = msgd.ReceivedMessage.TID;
                receiveData.UserData = msgd.ReceivedMessage.UserData;

                /* 单标签读取数据: ReadTag 在另一线程清空 stInventory/ev, 各取一次 */
                SingleTagInventoryInfo st = stInventory;
                if (st != null)
                {
                    AutoResetEvent ev = st.ev;
                    if (ev != null)
                    {
                        st.TagData = receiveData;
                        ev.Set();
                    }
                    return;
                }

                if (OnTagDataReceived != null)
                    OnTagDataReceived.Invoke(reader.ReaderName, receiveData);
            }
        }

        /// <summary>
        /// 打开读写器连接.
        /// 连接读写器之前，读写器对象必须设置通讯端口.
        /// </summary>
        /// <returns>false: 失败.  true: 成功</returns>
        public bool Connect(out string errStr)
        {
            // errStr stays empty on success; it becomes the exception message when Connect throws.
            errStr = "";
            try
            {
                Connect();
            }
            catch (Exception ex)
            {
                errStr = ex.Message;
            }

            // The result is the IsConnected state after the attempt, not whether an exception was
            // caught. So a throw after the link came up still returns true, with errStr set.
            return IsConnected;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect(out string errStr)
        {
            // Any exception from the base Disconnect is swallowed into errStr, so callers must
            // check the string to detect failure.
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
        /// 发送读写器控制消息.
        /// 发送之前，必须先调用Connect方法建立与读写器的连接
        /// </summary>
        /// <param name="msg">读写器消息</param>
        /// <returns>true:发送成功.false:发送失败</returns>
        public override bool	Send(IMessage msg)
        {
            // A null message is rejected here before the base transport is reached.
            if (msg == null)
                return false;

            // Each command sent by this class passes through here. For a MessageFrame on an
            // Rs485Port, the frame is flagged for RS-485 and given the port's address, matching
            // the filter in the notification handler.
            if (msg is MessageFrame)
            {
                if (this.CommPort != null && this.CommPort is Rs485Port)
                {
                    ((MessageFrame)msg).IsRS485 = true;
                    ((MessageFrame)msg).address = ((Rs485Port)this.CommPort).Address;
                }
            }

            // The base transport does the actual exchange. A true result is what the callers below
            // rely on before they read msg.ReceivedMessage.
            return base.Send(msg);
        }

        #region 公共方法

        #region IReader成员
        #region 属-PublicProperty
        /// <summary>
        /// 通讯端口
        /// </summary>
        IPort IReader.CommPort
        {
            // The explicit IReader members simply forward to the BaseReader members of the same
            // names, so both views share one state.
            get { return CommPort;  }
            set { CommPort = value; }
        }

        /// <summary>
        /// 判断读写器是否成功连接端口
        /// </summary>
        bool IReader.IsConnected
        {
            get { return IsConnected; }
        }
        /// <summary>
        /// 读写器使用的通讯协议版本
        /// </summary>
        ProtocolVersion IReader.ProtocolVer
        {
            get { return ProtocolVer;   }
            set { ProtocolVer = value;  }
        }
        /// <summary>
        /// 读写器名称
        /// </summary>
        string IReader.ReaderName
        {
            get { return ReaderName;    }
            set { ReaderName = value;   }
        }

        //// 盘点的参数指标
        EntityClass.InventoryParam inventoryparam = new EntityClass.InventoryParam();
        /// <summary>
        /// Plain holder for inventory settings. It starts as a default InventoryParam, and no
        /// method in this class reads it.
        /// </summary>
        public EntityClass.InventoryParam inventoryParam
        {
            get { return inventoryparam; }
            set { inventoryparam = value; }
        }

		#endregion

		#region 事件-Event
		#region 天线脉冲
        /// <summary>
        /// 天线脉冲回调事件
        /// </summary>
		public event TagDataReceivedHandle  OnTagDataReceived;
        #endregion
        #region 红外触发
        public event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        #endregion
        #region 外部传感器
        public event TriggerRxdDataStateHandle OnTriggerRxdDataState;
        #endregion
        #endregion

        #region 方法-Method
        /// <summary>
        /// 读取读写器信息
        /// </summary>
        /// <param name="errStr">失败描述</param>
        /// <returns>信息对象</returns>
        public ReaderInfo ReaderInfoQuery(out string errStr)
        {
            // On failure the caller gets this default-constructed object plus errStr, never null.
            ReaderInfo readerInfo = new ReaderInfo();
            errStr = "";

            MsgReaderInfoQuery msg = new MsgReaderInfoQuery();
            // Name, power-on time and version are copied only when the query succeeded.
            if (Send(msg))
            {
                readerInfo.Name = msg.ReceivedMessage.Name;
                readerInfo.PoweredOnTime = msg.ReceivedMessage.PoweredOnTime;
                readerInfo.Version = msg.ReceivedMessage.Version;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return readerInfo;
        }

        /// <summary>
        /// 查询端口波特率
        /// </summary>
        /// <param name="errStr">失败描述</param>
        /// <returns>波特率</returns>
        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "";
            // R115200 is the value returned when the query fails, so callers must check errStr
            // rather than the returned rate.
            BaudRate baudRate = BaudRate.R115200;

            MsgComParamQuery msg = new MsgComParamQuery();
            if (Send(msg))
            {
                baudRate = msg.ReceivedMessage.BaudRate;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return baudRate;
        }

          
        /// <summary>
        /// 查询读写器天线功率
        /// </summary>
        /// <param name="errStr">失败描述</param>
        /// <returns></returns>
        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            // The empty dictionary is what a failed query returns. On success the reply's own
            // PowerList instance is returned.
            Dictionary<byte, byte> powerList = new Dictionary<byte, byte>();

            errStr = "";
            MsgPowerQuery msg = new MsgPowerQuery();
            if (Send(msg))
            {
                powerList = msg.ReceivedMessage.PowerList;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return powerList;
        }

 
        /// <summary>
        /// 设置读写器功率
        /// </summary>
        /// <param name="powerList">功率集合</param>
        /// <param name="errStr">失败描述</param>
        /// <returns></returns>
        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            // Keys and values of powerList are handed to the message unchanged. Their meaning as
            // antenna and power is up to MsgPowerConfig.
            bool retVal = true;

            errStr = "";
            MsgPowerConfig msg = new MsgPowerConfig(powerList);
            if (!Send(msg))
            {
                // When the reader did answer, its result byte is formatted as two hex digits (for
                // example 0x0A becomes "0A") and passed to getErrInfo before ErrInfo is read. With
                // no reply, ErrInfo is used as the transport left it.
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

       
        /// <summary>
        /// 杀标签
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool KillTag(KillTagParameter param, out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // Only the low byte of the antenna number goes into the parameter copy; higher bits
            // travel separately as exAnt below.
            KillTagParameter newParam = new KillTagParameter();
            newParam.Antenna = (byte)param.Antenna;
            newParam.KillPassword = param.KillPassword;
            newParam.SelectTagParameter = param.SelectTagParameter;

            MsgKillTag msg = null;
            // Numbers up to 0xFF use the plain message. Larger numbers use the constructor that
            // takes an extended antenna field.
            if (param.Antenna > 0xff)
            {
                // The extended antenna field carries the bits above the low byte. For example,
                // Antenna 0x0305 gives newParam.Antenna 0x05 and exAnt 0x03.
                ushort exAnt =  (ushort)((param.Antenna >> 8)&0xffff);
                msg = new MsgKillTag(newParam, exAnt);
            }
            else
            {
                msg = new MsgKillTag(newParam);
            }
                       
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.KillResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 锁标签区域
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool LockTag(LockTagParameter param, out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // As in KillTag, the parameter is copied with the antenna truncated to its low byte;
            // lock memory, lock type, selection and access password are passed as given.
            LockTagParameter newParam = new LockTagParameter();
            newParam.Antenna = (byte)param.Antenna;
            newParam.LockMemory = param.LockMemory;
            newParam.LockType = param.LockType;
            newParam.SelectTagParameter = param.SelectTagParameter;
            newParam.AccessPassword = param.AccessPassword;

            MsgLockTag msg = null;
            if (param.Antenna > 0xff)
            {
                // Same split as KillTag: 0x0102 gives low byte 0x02 in the parameter and exAnt
                // 0x01.
                ushort exAnt = (ushort)((param.Antenna >> 8)&0xffff);
                msg = new MsgLockTag(newParam, exAnt);
            }
            else
            {
                msg = new MsgLockTag(newParam);
            }

            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.WriteResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 读取标签EPC
        /// </summary>
        /// <param name="antenna">天线号</param>
        /// <param name="isLoop">true循环盘点, false单次盘点</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            bool retVal = true;

            errStr = "";

            // Unlike KillTag and LockTag, the full antenna value is stored in the parameter. The
            // bits above the low byte are also supplied as exAnt when the value exceeds 0xFF.
            ScanTagParameter newParam = new ScanTagParameter();
            newParam.Antenna = antenna;
            // No TID or user parameters are set, so the inventory asks for EPC data only. Results
            // arrive later as tag reports, not in the return value.
            newParam.IsLoop = isLoop;

            MsgTagInventory msg = null;
            if (antenna > 0xff)
            {
                // Bits 8 to 23 of the antenna number: 0x10000 gives exAnt 0x100, and 0x1FF gives
                // exAnt 0x01.
                ushort exAnt = (ushort)((antenna >> 8) & 0xffff);
                msg = new MsgTagInventory(newParam, exAnt);
            }
            else
            {
                msg = new MsgTagInventory(newParam);
            }
            
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 读取标签TID
        /// </summary>
        /// <param name="antenna">天线号</param>
        /// <param name="isLoop">true循环盘点, false单次盘点</param>
        /// <param name="maxLenght">TID最大长度</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            bool retVal = true;

            errStr = "";

            ScanTagParameter newParam = new ScanTagParameter();
            newParam.Antenna = antenna;
            newParam.IsLoop = isLoop;

            // Two-byte TID parameter: first byte 0, second byte the requested maximum length. The
            // same layout ReadTag uses for the TID memory bank.
            newParam.TidParameter = new byte[2];
            newParam.TidParameter[0] = 0x00;
            newParam.TidParameter[1] = maxLenght;

            MsgTagInventory msg = null;
            if (antenna > 0xff)
            {
                ushort exAnt = (ushort)((antenna >> 8) & 0xffff);
                msg = new MsgTagInventory(newParam, exAnt);
            }
            else
            {
                msg = new MsgTagInventory(newParam);
            }
            
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 设置端口波特率
        /// </summary>
        /// <param name="baudRate">波特率</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // Only the baud-rate change is sent. The local port settings are not touched here.
            MsgComParamConfig msg = new MsgComParamConfig(baudRate);
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        
        /// <summary>
        /// 设置读写器基带参数
        /// </summary>
        /// <param name="paramList">参数列表</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            bool retVal = true;

            errStr = "";
            Dictionary<EpcBasebandParam, byte> newParamList = new Dictionary<EpcBasebandParam,byte>();
            // Only keys whose enum values lie between RF_ProfileIndex and RF_Link inclusive are
            // kept; others are dropped silently. A dictionary with no such keys still sends an
            // empty configuration.
            foreach (EpcBasebandParam param in paramList.Keys)
            {
                if (EpcBasebandParam.RF_ProfileIndex <= param
                    && param <= EpcBasebandParam.RF_Link)
                {// 允许设置的参数
                    newParamList.Add(param, paramList[param]);

                }
            }


            MsgEpcBasebandParameterConfig msg = new MsgEpcBasebandParameterConfig(newParamList);
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 设置读写器的ip
        /// </summary>
        /// <param name="ipParam">参数列表</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // Only IP, subnet and gateway are copied into the message parameter.
            IpParameter newIpParam = new IpParameter();
            newIpParam.IP = ipParam.IP;
            newIpParam.Subnet = ipParam.Subnet;
            newIpParam.Gateway = ipParam.Gateway;

            MsgIpParamConfig msg = new MsgIpParamConfig(newIpParam);
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 读写器在盘存状态下的 停止盘点指令
        /// </summary>
        /// <param name="errStr"> 失败描述 </param>
        /// <returns></returns>
        public bool Stop(out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // Sent to end a looping inventory started by ScanEPC, ScanTID, TagInventory or
            // ScanUserData with IsLoop set.
            MsgStop msg = new MsgStop();
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// 读取标签EPC, TID , USER 数据
        /// </summary>
        /// <param name="param">参数集</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            bool retVal = true;
            errStr = "";

            // retVal is always true at this point, so the block always runs.
            if (retVal)
            {
                ScanTagParameter newParam = new ScanTagParameter();
                newParam.Antenna = param.Antenna;
                newParam.IsLoop = param.IsLoop;
                // The TID, user-data and selection arrays are copied by reference, so the message
                // shares them with the caller's parameter.
                newParam.TidParameter = param.TidParameter;
                newParam.UserDataParameter = param.UserDataParameter;
                newParam.SelectTagParameter = param.SelectTagParameter;
                MsgTagInventory msg = null;
                if (param.Antenna > 255)
                {
                    ushort exAnt = (ushort)((param.Antenna >> 8) & 0xffff);
                    // Extended-antenna inventories are written to the error log with both the full
                    // number and the derived exAnt, for example "ant:258, exant:1".
                    Log.Error("ant:"+param.Antenna + ", exant:"+exAnt);
                    msg = new MsgTagInventory(newParam, exAnt);
                }
                else
                {
                    msg = new MsgTagInventory(newParam);
                }

                if (!Send(msg))
                {
                    if (msg.ReceivedMessage != null)
                        msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                    errStr = msg.ErrInfo;
                    retVal = false;
                }
			}
            return retVal;
        }

		/// <summary>
		/// 6B inventory builds the same parameter copy as TagInventory but has no extended-antenna
		/// branch. The full Antenna value goes to Msg6BTagInventory whatever its size.
		/// </summary>
		public bool Inventory6BTag(ScanTagParameter param, out string errStr)
		{
			bool retVal = true;
			errStr = "";

			if (retVal)
			{
				ScanTagParameter newParam = new ScanTagParameter();
				newParam.Antenna = param.Antenna;
				newParam.IsLoop = param.IsLoop;
				newParam.TidParameter = param.TidParameter;
				newParam.UserDataParameter = param.UserDataParameter;
				newParam.SelectTagParameter = param.SelectTagParameter;
				// Replies to this inventory arrive as MsgRxd6BTagData and are dispatched by the
				// notification handler like EPC reports.
				Msg6BTagInventory msg = new Msg6BTagInventory(newParam);
				
				if (!Send(msg))
				{
					if (msg.ReceivedMessage != null)
						msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

					errStr = msg.ErrInfo;
					retVal = false;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns true with an empty errStr without sending anything to the reader.
		/// </summary>
		public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "";
            return true;
        }
        /// <summary>
        /// 写标签区数据
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="errStr">失败描述</param>
        /// <returns>true成功, false失败</returns>
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // All write settings, including block-write options and the access password, are
            // copied; only the antenna number is split when it exceeds 0xFF.
            WriteTagParameter newParam = new WriteTagParameter();
            newParam.Antenna = param.Antenna;
            newParam.MemoryBank = param.MemoryBank;
            newParam.MemoryBankPtr = param.MemoryBankPtr;
            newParam.WriteData = param.WriteData;
            newParam.SelectTagParameter = param.SelectTagParameter;
            newParam.AccessPassword = param.AccessPassword;
            newParam.BlockWriteParameter = param.BlockWriteParameter;

            MsgWriteTag msg = null;
            if (param.Antenna > 0xff)
            {
                ushort exAnt =  (ushort)((param.Antenna >> 8)&0xffff);
                msg = new MsgWriteTag(newParam, exAnt);
            }
            else
            {
                msg = new MsgWriteTag(newParam);
            }

            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.WriteResult.ToString("X2"));

                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }


        /// <summary>
        /// 查询读写器的基带参数
        /// </summary>
        /// <param name="errStr">失败描述</param>
        /// <returns>基带参数</returns>
        public Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr)
        {
            errStr = "";
            // A fresh dictionary is filled entry by entry, so the caller does not hold the reply's
            // own ParamList. An empty dictionary means either failure or no parameters reported.
            Dictionary<EpcBasebandParam, byte> paramList = new Dictionary<EpcBasebandParam, byte>();
            MsgEpcBasebandParameterQuery msg = new MsgEpcBasebandParameterQuery();
            if (Send(msg))
            {
                Dictionary<EpcBasebandParam, byte> getParamList = msg.ReceivedMessage.ParamList;
                foreach (EpcBasebandParam param in getParamList.Keys)
                {
                    paramList.Add(param, getParamList[param]);
                }
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return paramList;
        }

        /// <summary>
        /// 查询读写器的ip参数
        /// </summary>
        /// <param name="errStr">失败描述</param>
        /// <returns>ip参数</returns>
        public IpParameter GetIpParameter(out string errStr)
        {
            errStr = "";
            // Fields are copied into a new IpParameter, so on failure the caller gets an object
            // with default values and errStr set.
            IpParameter ipParam = new IpParameter();
            MsgIpParamQuery msg = new MsgIpParamQuery();
            if (Send(msg))
            {
                IpParameter getIpParam = msg.ReceivedMessage.IpParam;
                ipParam.IP = getIpParam.IP;
                ipParam.Subnet = getIpParam.Subnet;
                ipParam.Gateway = getIpParam.Gateway;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return ipParam;
        }
        /// <summary>
        /// 查询读写器天线功能
        /// </summary>
        /// <param name="errStr">失败描述</param>
        /// <returns></returns>
        public RfidCapabilityQueryResponse GetRfidCapability(out string errStr)
        {
            errStr = "";

            // Antenna count, frequency list, power limits and protocol list are copied from the
            // reply; on failure they keep the defaults of a new response object.
            RfidCapabilityQueryResponse cap = new RfidCapabilityQueryResponse();
            MsgRfidCapabilityQuery msg = new MsgRfidCapabilityQuery();
            if (Send(msg))
            {
                cap.AntennaCount = msg.ReceivedMessage.AntennaCount;
                cap.FreqList = msg.ReceivedMessage.FreqList;
                cap.MaxPower = msg.ReceivedMessage.MaxPower;
                cap.MinPower = msg.ReceivedMessage.MinPower;
                cap.RfidProtocolList = msg.ReceivedMessage.RfidProtocolList;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return cap;
        }
        /// <summary>
        /// 保活
        /// </summary>
        /// <param name="msgSerialNumber">保活标识（0-255）</param>
        /// <param name="errStr">失败描述</param>
        /// <returns></returns>
        public bool KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "";
            // Left at 0 if the send fails, but that path returns false before the comparison.
            int msgSN = 0;

            MsgKeepAlive msg = new MsgKeepAlive(msgSerialNumber);
            if (Send(msg))
            {
                msgSN = msg.ReceivedMessage.MsgSerialNumber;
            }
            else
            {
                errStr = msg.ErrInfo;
                return false;
            }

            // A true result requires the reply to echo the same serial number.
            return msgSerialNumber == msgSN;
        }

        /// <summary>
        /// 读写器复位
        /// </summary>
        /// <returns></returns>
        public bool ResetReader(out string errStr)
        {
            bool retVal = true;

            errStr = "";
            // A failed reset does not consult the reply's result code; ErrInfo is used as the
            // transport left it.
            MsgReaderReset msg = new MsgReaderReset();
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// 设置设备地址
        /// </summary>
        /// <param name="address">地址</param>
        /// <returns></returns>
        public bool SetReaderAddress(byte address, out string errStr)
        {
            // Address assignment is not offered by this protocol class; it always fails with the
            // fixed unsupported-command message.
            errStr = "不支持的指令";
            return false;
        }
        /// <summary>
        /// 读取gpio参数
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "";
            Dictionary<byte, byte> gpioParam = new Dictionary<byte, byte>();
            
            MsgGpiQuery msg = new MsgGpiQuery();
            if (Send(msg))
            {
                List<GpioParameter> gpiParams = msg.ReceivedMessage.GpiParams;
                // Only Port1 to Port4 are turned into entries with keys 1 to 4, value 1 for High
                // and 0 for any other level; other ports in the reply are skipped. A port reported
                // twice would make Dictionary.Add throw.
                foreach (GpioParameter param in gpiParams)
                {
                    switch (param.Port)
                    {
                        case GpioParameter.GpioPort.Port1:
                            gpioParam.Add(1, (byte)((param.Level == GpioParameter.GpioLevel.High) ? 1 : 0));
                            break;
                        case GpioParameter.GpioPort.Port2:
                            gpioParam.Add(2, (byte)((param.Level == GpioParameter.GpioLevel.High) ? 1 : 0));
                            break;
                        case GpioParameter.GpioPort.Port3:
                            gpioParam.Add(3, (byte)((param.Level == GpioParameter.GpioLevel.High) ? 1 : 0));
                            break;
                        case GpioParameter.GpioPort.Port4:
                            gpioParam.Add(4, (byte)((param.Level == GpioParameter.GpioLevel.High) ? 1 : 0));
                            break;
                    }
                }

            }
            else
            {
                errStr = msg.ErrInfo;
            }
            
            return gpioParam;
        }
        /// <summary>
        /// 设置gpo参数
        /// </summary>
        /// <param name="gpoLevel"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            bool result = false;
            errStr = "";

            List<GpioParameter> list = new List<GpioParameter>();
            // Each key becomes a GpioParameter; the key is shifted down by one into the port enum
            // and the value is cast directly into the level enum.
            foreach (byte gpo in gpoLevel.Keys)
            {
                GpioParameter param = new GpioParameter();
                // The cast binds before the subtraction, so key 1 gives the GpioPort with
                // underlying value 0 and key 4 gives value 3.
                param.Port = (GpioParameter.GpioPort)gpo - 1;
                param.Level = (GpioParameter.GpioLevel)gpoLevel[gpo];
                list.Add(param);
            }

            MsgGpoConfig msg = new MsgGpoConfig(list);
            if (Send(msg))
            {
                result = true;
            }
            else
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                result = false;
            }

            return result;            
        }
        /// <summary>
        /// 单标签读取数据
        /// </summary>
        /// <param name="param">参数集</param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
        {
            errStr = "";
            RxdTagData receiveData = null;

            /* 盘存指令 */
            ScanTagParameter newParam = new ScanTagParameter();
            newParam.Antenna = param.Antenna;
            // Forced to a single pass, because only the first report is taken as the result.
            newParam.IsLoop = false;
            newParam.SelectTagParameter = param.SelectTagParameter;
            /* 根据缓存区的类型配置参数 */
            switch (param.MemoryBank)
            {
                case MemoryBank.TIDMemory:
                    // TID read: byte 0 stays 0 from array initialization and byte 1 is the
                    // requested length.
                    newParam.TidParameter = new byte[2];
                    newParam.TidParameter[1] = param.MemoryBankLen;
                    break;
                case MemoryBank.UserMemory:
                    newParam.UserDataParameter = new byte[3];
                    // User read: the pointer is split high byte first, so MemoryBankPtr 0x0102
                    // with length 4 gives {0x01, 0x02, 0x04}. Any other memory bank adds no extra
                    // parameter and reads the EPC only.
                    newParam.UserDataParameter[0] = (byte)(param.MemoryBankPtr >> 8);
                    newParam.UserDataParameter[1] = (byte)(param.MemoryBankPtr & 0xff);
                    newParam.UserDataParameter[2] = param.MemoryBankLen;
                    break;
            }

            /* 将指令转换成一个消息实例 */
            MsgTagInventory msg = null;
            if (param.Antenna > 0xff)
            {
                ushort exAnt = (ushort)((param.Antenna >> 8)&0xffff);
                msg = new MsgTagInventory(newParam, exAnt);
            }
            else
            {
                msg = new MsgTagInventory(newParam);
            }

            /* 1.单标签读锁 */
            /* 2.上述消息的发送  */
            /* 3.线程等待除非消息发送成功或者超时 */
            /* 发送的同时去捕获读写器上报的消息 */
            lock (lockStInventory)
            {
                // The slot and its event exist before Send, so a report that comes back quickly
                // still finds somewhere to go.
                stInventory = new SingleTagInventoryInfo();
                stInventory.ev = new AutoResetEvent(false);

                // The send result is not checked; success is decided only by whether a tag report
                // arrives within the wait.
                Send(msg);
                // Waits up to 1000 ms for the handler to call Set; exitContext true leaves the
                // synchronization context during the wait.
                if( stInventory.ev.WaitOne( 1000 , true) == true )
                {
                    /* 捕获到了读写器上传的消息 */
                    receiveData = stInventory.TagData;
                    // Clearing ev first stops the handler from overwriting TagData. The slot stays
                    // non-null through the 200 ms sleep, so further reports from the same
                    // inventory are absorbed instead of raised as OnTagDataReceived events.
                    stInventory.ev = null;
                    System.Threading.Thread.Sleep(200);
                    stInventory = null;      
                }
                else
                {
                    // Timeout path: the slot is cleared at once and the method returns null.
                    // errStr comes from the inventory message's reply code if the reader answered.
                    stInventory = null;

                    if (msg.ReceivedMessage != null)
                        msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                    errStr = msg.ErrInfo;
                }

            }

            return receiveData;
        }
        /// <summary>
        /// 读取频谱
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "";
            // FCC is the fallback band when the band query fails. That failure is not reported in
            // errStr.
            FrequencyArea band = FrequencyArea.FCC;
            MsgFrequencyBandQuery bandQuery = new MsgFrequencyBandQuery();
            if (Send(bandQuery))
            {
                band = bandQuery.ReceivedMessage.FrequencyBand;
            }

            FrequencyParameter freq = null;
            // The frequency query decides the result: on failure the method returns null. On
            // success the reply's own FrequencyParam object gets the band written into it and is
            // returned.
            MsgFrequencyQuery msg = new MsgFrequencyQuery();
            if (Send(msg))
            {
                freq = msg.ReceivedMessage.FrequencyParam;
                freq.FrequencyBand = band;
                

            }
            else
            {
                errStr = msg.ErrInfo;
            }
            return freq;
        }
        /// <summary>
        /// 设置频谱
        /// </summary>
        /// <param name="freqParam"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            bool result = false;
            errStr = "";
            // The band is set first, and the channel configuration is sent only if that succeeds.
            // errStr then describes whichever of the two messages failed.
            MsgFrequencyBandConfig bandConfig = new MsgFrequencyBandConfig(freqParam.FrequencyBand);
            if (Send(bandConfig))
            {
                MsgFrequencyConfig msg = new MsgFrequencyConfig(freqParam);
                if (Send(msg))
                {
                    result = true;
                }
                else
                {
                    if (msg.ReceivedMessage != null)
                        msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                    errStr = msg.ErrInfo;
                    result = false;
                }
            }
            else
            {
                if (bandConfig.ReceivedMessage != null)
                    bandConfig.getErrInfo(bandConfig.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = bandConfig.ErrInfo;
            }

            return result;
        }
        /// <summary>
        /// 固件升级
        /// </summary>
        /// <param name="package"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            bool result = true;
            errStr = "";
            // The package is passed to the message as is and sent with the message's default
            // settings.
            MsgFirmwareUpgrade msg = new MsgFirmwareUpgrade(package);

            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 基带升级
        /// </summary>
        /// <param name="package"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            bool result = true;
            errStr = "";
            MsgBasebandUpgrade msg = new MsgBasebandUpgrade(package);

            // Unlike FirmwareUpgrade, this message gets an explicit Timeout of 1000 and IsReturn
            // true before it is sent.
            msg.Timeout = 1000;
            msg.IsReturn = true;
            
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 读取485参数
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = ""; 
            // Null on failure; on success the reply's RS485Param object itself is returned.
            RS485Parameter rs485Param = null;

            MsgRS485ParamQuery msg = new MsgRS485ParamQuery();
            if (Send(msg))
            {
                rs485Param = msg.ReceivedMessage.RS485Param;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return rs485Param;
        }

        /// <summary>
        /// 设置485参数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            bool result = true;

            errStr = "";

            MsgRS485ParamConfig msg = new MsgRS485ParamConfig(param);
            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 设置韦根参数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            bool result = true;
            errStr = "";
            // Each Gate_WGParameter enum is cast to its WGParameter counterpart by underlying
            // value, so the two enum sets must stay numerically aligned.
            WGParameter wgparam = new WGParameter();
            wgparam.isenable = (WGParameter.WGEnable)param.isenable;
            wgparam.format = (WGParameter.WGConnFormat)param.format;
            wgparam.transcontent = (WGParameter.TransContent)param.transcontent;

            MsgWGParamConfig msg = new MsgWGParamConfig(wgparam);

            if (Send(msg) == false)
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 读取韦根参数
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "";
            Gate_WGParameter param = new Gate_WGParameter();
            MsgWGParamQuery msg = new MsgWGParamQuery();

            if (Send(msg))
            {
                // The reverse casts of SetWGParameter; on failure the new Gate_WGParameter keeps
                // its default field values.
                WGParameter wgparam = msg.ReceivedMessage.wgparam;
                param.isenable = (Gate_WGParameter.WGEnable)wgparam.isenable;
                param.format = (Gate_WGParameter.WGConnFormat)wgparam.format;
                param.transcontent = (Gate_WGParameter.TransContent)wgparam.transcontent;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return param;
        }
        /// <summary>
        /// 设置反切时间,和最低反切电平
        /// </summary>
        /// <param name="repeatTime"></param>
        /// <param name="rssi"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            bool result = true;
            errStr = "";
            // Repeat time and minimum RSSI are passed unchanged to the message.
            MsgTagReportParamConfig msg = new MsgTagReportParamConfig(repeatTime, rssi);

            if (!Send(msg))
            {
                if (msg.ReceivedMessage != null)
                    msg.getErrInfo(msg.ReceivedMessage.ConfigResult.ToString("X2"));

                errStr = msg.ErrInfo;
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 查询反切时间，和最低反切电平
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            // On failure repeatTime and rssi keep the defaults of a new TagReportParameter.
            TagReportParameter param = new TagReportParameter();
            errStr = "";
            MsgTagReportParamQuery msg = new MsgTagReportParamQuery();

            if (Send(msg))
            {
                param.repeatTime = msg.ReceivedMessage.repeatTime;
                param.rssi = msg.ReceivedMessage.rssi;
            }
            else
            {
                errStr = msg.ErrInfo;
            }

            return param;
        }

        private byte group = 0;
        /// <summary>
        /// Reads the private field group, which starts at 0; the setter ignores its value and no
        /// code in this class assigns the field.
        /// </summary>
        public byte Group
        {
            get { return group; }
            set { }
        }

        /// <summary>
        /// 设置盘存模式
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            // Returns false with an empty errStr and sends nothing, so callers cannot tell this
            // from a silent failure by errStr alone.
            errStr = "";
            return false;
        }
        /// <summary>
        /// 查询盘存模式
        /// </summary>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            // Returns null with an empty errStr and sends nothing.
            errStr = "";
            return null;
        }

        /// <summary>
        /// 设置示例波
        /// </summary>
        /// <param name="ant"></param>
        /// <param name="freq"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            errStr = "";
            // Antenna and frequency go straight into the carrier-wave message.
            MsgCarrierWave msg = new MsgCarrierWave(ant, freq);
            if (Send(msg))
            {
                // True needs three things: the send succeeded, the status is Success, and the
                // reader's Result byte is 0. A non-success status returns false with errStr left
                // empty.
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
        /// 读取驻波比
        /// </summary>
        /// <param name="ant"></param>
        /// <param name="freq"></param>
		/// <param name="errStr"></param>
		/// <returns></returns>
        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            SWRParameter swr = new SWRParameter();
            errStr = "";
            // The query message is built without arguments, so ant and freq are not part of what
            // is sent.
            MsgSWRQuery msg = new MsgSWRQuery();
            if (Send(msg))
            {
                // Forward and backward readings are copied only for a Success status; any other
                // status fills errStr and returns the default SWRParameter.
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

        /// <summary>
        /// 设置 gpi触发器参数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            errStr = "";

            // Returns false with an empty errStr and sends nothing.
            return false;
        }
        /// <summary>
        /// 查询gpi触发器参数
        /// </summary>
        /// <param name="port"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            errStr = "";

            // Returns null with an empty errStr and sends nothing.
            return null;
        }
        #endregion

        #endregion

        #endregion

        #region 析构函数
        /// <summary>
        /// Detaches the notification handler. A new delegate for the same instance method compares
        /// equal to the one added in the constructor, so the removal matches it.
        /// </summary>
        ~Reader()
        {
            base.OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(Reader_OnMessageNotificationReceived);
        }
        #endregion

        #region 其他IReader成员

        /// <summary>
        /// 查询固件版本: 读写器信息查询的应答带版本号 (Version)
        /// </summary>
        public ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            // The version comes from the general reader-info query. The result is returned only
            // when that query left errStr empty, otherwise null.
            ReaderInfo readerInfo = ReaderInfoQuery(out errStr);
            return errStr == "" ? readerInfo : null;
        }

        public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            // Trigger frames are not offered here; both accessors fail with the fixed
            // unsupported-command message.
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
            // User-data parameter with pointer 0 (high and low byte) and the given length;
            // TagInventory then does the extended-antenna handling.
            param.UserDataParameter = new byte[] { 0x00, 0x00, maxLenght };
            return TagInventory(param, out errStr);
        }

        /// <summary>
        /// 设置频段
        /// </summary>
        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "";
            // Sends only the band, unlike SetFrequency, which follows the band with the channel
            // configuration.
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
            // Port-number changes are not offered by this class and always fail with the fixed
            // message.
            errStr = "不支持的指令";
            return false;
        }

        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            // Module-group switching is not offered here either; the Group property stays at its
            // initial value.
            errStr = "不支持的指令";
            return false;
        }

        #endregion

    }
}
