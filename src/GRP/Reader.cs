/*
 * Drives an RFID gate reader and routes each tag and configuration request to one of four command
 * sets (LRP, CRP, GXP or GRP), chosen by the subprotocolver field that SetProtocol updates. GRP
 * requests are sent as direct Gate_ and Msg frames. LRP, CRP and GXP requests are built as
 * sub-protocol messages, wrapped in Gate_PassingMessages, and their replies are read back through
 * ReceivedMessage.SubMessage. Asynchronous reports arrive in Reader_OnMessageNotificationReceived,
 * which converts each kind to RxdTagData and raises OnTagDataReceived, or hands a CRP tag to a
 * pending ReadTag call through stInventory. Capability and power queries set is16Port and isLrp8,
 * and later CRP and GXP frames depend on those flags, so those queries should run before
 * antenna-addressed commands. ScanTID and Stop share scanTag to start and end the LRP background
 * scan thread.
 */
using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using ReaderAPI.Protocol.CRP;
using ReaderAPI.Protocol.GRP;
using ReaderAPI.Protocol.GXP;
using ReaderAPI.Protocol.LRP;
using ReaderAPI.Protocol.DORMEZO;
using System;
using System.Collections.Generic;
using System.Threading;
using KillTagParameter = ReaderAPI.EntityClass.KillTagParameter;

namespace ReaderAPI.Protocol.GRP
{
	/// <summary>
	/// Every public operation follows one pattern: build a request, call Send, then read
	/// StatusCode, a result byte or ReceivedMessage, and copy the message's ErrInfo into errStr on
	/// failure. A method whose sub-protocol branch does not match returns its initial result
	/// untouched, which is true for some methods and false or null for others, without sending
	/// anything.
	/// </summary>
	internal class Reader : BaseReader, IReader
	{
		public class messageInfo
		{
			public AutoResetEvent ev = null;

			public int tagCount = 0;

			public volatile int readCount = 0;
		}

		private Reader.messageInfo info;

		private object lockEvent = new object();

		private object lockinfo = new object();

		/// <summary>
		/// Set to true by GetRfidCapability when an LRP power query returns 1 or 8 values, or when
		/// a CRP or GXP capability reply reports 8 to 15 antennas. GetPowerList reads it to choose
		/// between the 8-antenna and the 4-antenna LRP power query.
		/// </summary>
		private bool isLrp8 = false;

		/// <summary>
		/// Set to true when a power list or capability reply shows 16 or more antennas. Nothing in
		/// this class sets it back to false. When it is set, CRP and GXP kill, lock, write and
		/// inventory messages are built with an extra wAnt argument taken from antenna bits 8 to
		/// 23.
		/// </summary>
		private bool is16Port = false;

		/// <summary>
		/// Shared with the scanTid worker thread: ScanEPC and ScanTID set it for LRP and GRP, and
		/// Stop clears it. The scanTid loop checks it after each pass, so clearing it ends the
		/// thread after the pass in progress.
		/// </summary>
		private bool scanTag = false;

		/// <summary>
		/// Cache of the last GRP inventory mode read by GetEpcBasebandParameter or
		/// GetInventoryMode. The public inventoryParam property exposes the same object and can
		/// replace it.
		/// </summary>
		private InventoryParam inventoryparam = new InventoryParam();

		/// <summary>
		/// Selects the branch in nearly every operation. It starts as LRP and changes only through
		/// SetProtocol.
		/// </summary>
		private ProtocolVersion subprotocolver = ProtocolVersion.LRP;

		/// <summary>
		/// Memory bank of the last LRP read started by the scan helpers. The notification handler
		/// copies it into each decoded LRP ReadTag report so the report carries the bank that was
		/// requested.
		/// </summary>
		private MemoryBank memBank = MemoryBank.EPCMemory;

		/// <summary>
		/// CRP 子协议单标签读取 (ReadTag) 的等待; 不为空时透传的 CRP 标签上报交给它, 不触发事件
		/// </summary>
		private ReaderAPI.Protocol.CRP.Reader.SingleTagInventoryInfo stInventory;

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

		bool IReader.IsConnected
		{
			get
			{
				return base.IsConnected;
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

		private ProtocolVersion SubProtocolVer
		{
			get
			{
				return this.subprotocolver;
			}
			set
			{
				this.subprotocolver = value;
			}
		}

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

		public InventoryParam inventoryParam
		{
			get
			{
				return this.inventoryparam;
			}
			set
			{
				this.inventoryparam = value;
			}
		}

		/// <summary>
		/// This reader has no group: the getter always returns 0, and the setter discards the
		/// value.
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
		/// Raised from the notification handler for real-time inventory, gate tag data and
		/// pass-through CRP, CRP 6B, LRP and DORMEZO tag reports. It is not raised for a CRP tag
		/// that a pending ReadTag call consumes. Each handler is checked for null before it is
		/// invoked, so having no subscribers is fine.
		/// </summary>
		public event TagDataReceivedHandle OnTagDataReceived;

		/// <summary>
		/// Raised only for Gate_RxdIrTriggerState notifications, and Gate_TriggerRxdDataState feeds
		/// OnTriggerRxdDataState. Both carry the reader name and the state value unchanged.
		/// </summary>
		public event RxdIrTriggerStateHandle OnRxdIrTriggerState;

		public event TriggerRxdDataStateHandle OnTriggerRxdDataState;

		/// <summary>
		/// Unlike the two constructors below, this one does not subscribe to
		/// OnMessageNotificationReceived. An instance built this way raises none of the three
		/// events and never completes the CRP ReadTag handoff.
		/// </summary>
		public Reader()
		{
		}

		/// <summary>
		/// Subscribing here routes every incoming notification through
		/// Reader_OnMessageNotificationReceived, which turns device reports into the public events.
		/// </summary>
		public Reader(string readerName) : base(readerName)
		{
			OnMessageNotificationReceived += new MessageNotificationReceivedHandle(this.Reader_OnMessageNotificationReceived);
		}

		public Reader(string connStr, IPort commPort) : base(connStr, commPort)
		{
			OnMessageNotificationReceived += new MessageNotificationReceivedHandle(this.Reader_OnMessageNotificationReceived);
		}

		~Reader()
		{
			OnMessageNotificationReceived -= new MessageNotificationReceivedHandle(this.Reader_OnMessageNotificationReceived);
		}

		/// <summary>
		/// Dispatches one incoming notification by its runtime type. Direct gate messages map
		/// straight onto events. Gate_PassingMessages is decoded again into a sub-protocol message,
		/// and each sub-protocol's tag record is copied into a new RxdTagData. Only one branch runs
		/// for each message.
		/// </summary>
		private void Reader_OnMessageNotificationReceived(BaseReader reader, IMessageNotification msg)
		{
			// On a shared RS485 bus, frames meant for other readers are ignored. A frame is kept
			// when its address is 255 or equals this port's address. For example, with port
			// address 3, frames addressed 3 or 255 pass and a frame addressed 5 returns early.
			// Non-frame messages and other port types are never filtered.
			if (reader.CommPort is Rs485Port)
			{
				if (msg is MessageFrame)
				{
					byte portAddress = ((Rs485Port)reader.CommPort).Address;
					byte frameAddress = ((MessageFrame)msg).address;
					if (frameAddress != 255 && portAddress != frameAddress)
					{
						return;
					}
				}
			}
			if (msg is RxdRealTimeInventory)
			{
				RxdTagData tagData = new RxdTagData();
				RxdRealTimeInventory inventory = msg as RxdRealTimeInventory;
				// The reported antenna is raised by one before delivery, so a reported 0 reaches
				// subscribers as 1. The LRP branches below do the same, while the CRP, CRP 6B and
				// DORMEZO branches pass the antenna through unchanged.
				tagData.Antenna = (byte)(inventory.ReceivedMessage.Antenna + 1);
				tagData.EPC = inventory.ReceivedMessage.EPC;
				tagData.RSSI = inventory.ReceivedMessage.RSSI;
				if (this.OnTagDataReceived != null)
				{
					this.OnTagDataReceived(reader.ReaderName, tagData);
				}
			}
			else if (msg is Gate_RxdTagData)
			{
				Gate_RxdTagData gateTagData = msg as Gate_RxdTagData;
				if (this.OnTagDataReceived != null)
				{
					this.OnTagDataReceived(reader.ReaderName, gateTagData.ReceivedMessage.TagData);
				}
			}
			else if (msg is Gate_RxdIrTriggerState)
			{
				Gate_RxdIrTriggerState irState = msg as Gate_RxdIrTriggerState;
				if (this.OnRxdIrTriggerState != null)
				{
					this.OnRxdIrTriggerState(reader.ReaderName, irState.ReceivedMessage.IrState);
				}
			}
			else if (msg is Gate_TriggerRxdDataState)
			{
				Gate_TriggerRxdDataState triggerState = msg as Gate_TriggerRxdDataState;
				if (this.OnTriggerRxdDataState != null)
				{
					this.OnTriggerRxdDataState(reader.ReaderName, triggerState.ReceivedMessage.TriggerState);
				}
			}
			else if (msg is Gate_PassingMessages)
			{
				Gate_PassingMessages passMsg = msg as Gate_PassingMessages;
				// The tunnelled payload is decoded by its MType into a sub-protocol notification.
				// Any type not matched below, including null, is dropped without an event.
				IMessageNotification subMsg = Decode.ParseSubMessageNotification(passMsg.ReceivedMessage.MessageFrame, passMsg.ReceivedMessage.MType);
				if (subMsg is ReaderAPI.Protocol.CRP.MsgRxdTagData)
				{
					RxdTagData tagData = new RxdTagData();
					ReaderAPI.Protocol.CRP.MsgRxdTagData crpTagData = subMsg as ReaderAPI.Protocol.CRP.MsgRxdTagData;
					tagData.Antenna = crpTagData.ReceivedMessage.Antenna;
					tagData.EPC = crpTagData.ReceivedMessage.EPC;
					tagData.RSSI = crpTagData.ReceivedMessage.RSSI;
					tagData.TID = crpTagData.ReceivedMessage.TID;
					tagData.UserData = crpTagData.ReceivedMessage.UserData;
					// ReadTag 在另一线程清空 stInventory/ev, 各取一次
					ReaderAPI.Protocol.CRP.Reader.SingleTagInventoryInfo st = this.stInventory;
					// While a CRP ReadTag call is waiting, every CRP tag report goes to it and no
					// event is raised. If stInventory is still set but its event has already been
					// nulled, during ReadTag's 200 ms settle, the report is discarded instead: the
					// method returns without setting anything and without raising
					// OnTagDataReceived.
					if (st != null)
					{
						AutoResetEvent ev = st.ev;
						if (ev != null)
						{
							st.TagData = tagData;
							ev.Set();
						}
						return;
					}
					// No ReadTag is pending, so the CRP tag report becomes an ordinary
					// OnTagDataReceived event with antenna, EPC, RSSI, TID and user data.
					if (this.OnTagDataReceived != null)
					{
						this.OnTagDataReceived(reader.ReaderName, tagData);
					}
				}
				else if (subMsg is ReaderAPI.Protocol.CRP.MsgRxd6BTagData)
				{
					RxdTagData tagData = new RxdTagData();
					ReaderAPI.Protocol.CRP.MsgRxd6BTagData crp6BTagData = subMsg as ReaderAPI.Protocol.CRP.MsgRxd6BTagData;
					tagData.Antenna = crp6BTagData.ReceivedMessage.Antenna;
					tagData.EPC = crp6BTagData.ReceivedMessage.EPC;
					tagData.RSSI = crp6BTagData.ReceivedMessage.RSSI;
					tagData.TID = crp6BTagData.ReceivedMessage.TID;
					tagData.UserData = crp6BTagData.ReceivedMessage.UserData;
					if (this.OnTagDataReceived != null)
					{
						this.OnTagDataReceived(reader.ReaderName, tagData);
					}
				}
				else if (subMsg is ReaderAPI.Protocol.LRP.RealTimeInventory)
				{
					// LRP 解码器把实时盘存上报 (0x89) 解为 RealTimeInventory
					RxdTagData tagData = new RxdTagData();
					ReaderAPI.Protocol.LRP.RealTimeInventory lrpInventory = subMsg as ReaderAPI.Protocol.LRP.RealTimeInventory;
					tagData.Antenna = (byte)(lrpInventory.ReceivedMessage.Antenna + 1);
					tagData.EPC = lrpInventory.ReceivedMessage.EPC;
					tagData.RSSI = lrpInventory.ReceivedMessage.RSSI;
					if (this.OnTagDataReceived != null)
					{
						this.OnTagDataReceived(reader.ReaderName, tagData);
					}
				}
				else if (subMsg is ReaderAPI.Protocol.LRP.ReadTag)
				{
					RxdTagData tagData = new RxdTagData();
					ReaderAPI.Protocol.LRP.ReadTag lrpReadTag = subMsg as ReaderAPI.Protocol.LRP.ReadTag;
					// Attaches a fresh ReadTagParameter whose MemoryBank comes from memBank before
					// TagData is read. memBank holds the bank that the scan helper most recently
					// requested, which is EPC unless scanTid has run.
					lrpReadTag.readParam = new ReadTagParameter();
					lrpReadTag.readParam.MemoryBank = this.memBank;
					tagData.Antenna = (byte)(lrpReadTag.ReceivedMessage.TagData.Antenna + 1);
					tagData.EPC = lrpReadTag.ReceivedMessage.TagData.EPC;
					tagData.TID = lrpReadTag.ReceivedMessage.TagData.TID;
					tagData.RSSI = lrpReadTag.ReceivedMessage.TagData.RSSI;
					tagData.UserData = lrpReadTag.ReceivedMessage.TagData.UserData;
					if (this.OnTagDataReceived != null)
					{
						this.OnTagDataReceived(reader.ReaderName, tagData);
					}
				}
				else if (subMsg is ReaderAPI.Protocol.DORMEZO.MsgTagInventory)
				{
					// DORMEZO inventory frames of 8 bytes or fewer are dropped without raising an
					// event.
					if (subMsg.ReceivedData.Length <= 8)
					{
						return;
					}
					RxdTagData tagData = new RxdTagData();
					ReaderAPI.Protocol.DORMEZO.MsgTagInventory dormezoInventory = subMsg as ReaderAPI.Protocol.DORMEZO.MsgTagInventory;
					tagData.Antenna = dormezoInventory.ReceivedMessage.Antenna;
					tagData.EPC = dormezoInventory.ReceivedMessage.EPC;
					tagData.RSSI = dormezoInventory.ReceivedMessage.RSSI;
					tagData.TID = dormezoInventory.ReceivedMessage.TID;
					if (this.OnTagDataReceived != null)
					{
						this.OnTagDataReceived(reader.ReaderName, tagData);
					}
				}
			}
		}

		/// <summary>
		/// Null messages are rejected with false before reaching the base class. On an RS485 port
		/// every MessageFrame is stamped with the port's bus address. This overwrites any address a
		/// caller set beforehand, so the 255 set in SetReaderAddress and GetRS485Parameter is
		/// replaced on that port type.
		/// </summary>
		public override bool Send(IMessage msg)
		{
			if (msg == null)
			{
				return false;
			}
			if (base.CommPort != null && base.CommPort is Rs485Port)
			{
				if (msg is MessageFrame)
				{
					((MessageFrame)msg).address = ((Rs485Port)base.CommPort).Address;
				}
			}
			return base.Send(msg);
		}

		/// <summary>
		/// Returns null both when sending fails, with errStr set, and when the reply status is not
		/// Success, with errStr left empty. A caller should test the return value, not errStr. Only
		/// Version is filled in the returned ReaderInfo.
		/// </summary>
		public ReaderInfo ReaderInfoQuery(out string errStr)
		{
			errStr = "";
			ReaderInfo readerInfo = new ReaderInfo();
			Gate_GetBaseBandVersion versionMsg = new Gate_GetBaseBandVersion();
			if (this.Send(versionMsg))
			{
				if (versionMsg.StatusCode == MsgStatusCode.Success)
				{
					readerInfo.Version = versionMsg.ReceivedMessage.Version;
					return readerInfo;
				}
			}
			else
			{
				errStr = versionMsg.ErrInfo;
			}
			return null;
		}

		/// <summary>
		/// Same flow as ReaderInfoQuery, but it sends Gate_CtrbVersionQuery rather than the
		/// baseband version query, so the two methods report different version strings in the same
		/// ReaderInfo.Version field.
		/// </summary>
		public ReaderInfo FirmwareVersionQuery(out string errStr)
		{
			errStr = "";
			ReaderInfo readerInfo = new ReaderInfo();
			Gate_CtrbVersionQuery versionMsg = new Gate_CtrbVersionQuery();
			if (this.Send(versionMsg))
			{
				if (versionMsg.StatusCode == MsgStatusCode.Success)
				{
					readerInfo.Version = versionMsg.ReceivedMessage.Version;
					return readerInfo;
				}
			}
			else
			{
				errStr = versionMsg.ErrInfo;
			}
			return null;
		}

		/// <summary>
		/// Exceptions from the base connect are turned into errStr. The result comes from
		/// IsConnected after the attempt, not from whether an exception occurred.
		/// </summary>
		public bool Connect(out string errStr)
		{
			errStr = "";
			try
			{
				base.Connect();
			}
			catch (Exception ex)
			{
				errStr = ex.Message;
			}
			return base.IsConnected;
		}

		/// <summary>
		/// Exceptions from the base disconnect are caught and only reported through errStr. There
		/// is no return value, so errStr is the only failure signal.
		/// </summary>
		public void Disconnect(out string errStr)
		{
			errStr = "";
			try
			{
				base.Disconnect();
			}
			catch (Exception ex)
			{
				errStr = ex.Message;
			}
		}

		/// <summary>
		/// The baud rate is not queried from the device. It is parsed from the second
		/// comma-separated field of the connection string with an "R" prefix: a field of 115200
		/// yields BaudRate.R115200. Enum.Parse throws if the field names no member. Non-RS232 ports
		/// always return R115200.
		/// </summary>
		public BaudRate GetComParameter(out string errStr)
		{
			errStr = "";
			BaudRate result = BaudRate.R115200;
			if (this.CommPort.Port == PortType.RS232)
			{
				string[] connParts = this.CommPort.ConnStr.Split(new char[]
				{
					','
				});
				result = (BaudRate)Enum.Parse(typeof(BaudRate), "R" + connParts[1]);
			}
			return result;
		}

		/// <summary>
		/// Returns a map from one-based antenna number to power byte. Its source depends on the
		/// sub-protocol: LRP picks the 8- or 4-antenna query by isLrp8, CRP and GXP take the
		/// reply's PowerList directly, and GRP numbers a byte array. CRP, GXP and GRP set is16Port
		/// when 16 or more entries come back. On failure the map is empty and errStr holds the send
		/// error.
		/// </summary>
		public Dictionary<byte, byte> GetPowerList(out string errStr)
		{
			errStr = "";
			Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				if (this.isLrp8)
				{
					ReaderAPI.Protocol.LRP.PowerQuery8Ant powerQuery = new ReaderAPI.Protocol.LRP.PowerQuery8Ant();
					Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, powerQuery);
					if (this.Send(passMsg))
					{
						if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.PowerQuery8Ant)
						{
							// A single power value means one setting for all antennas, so it is
							// copied to antennas 1 to 8. A reply of {30} yields {1:30, 2:30, ...,
							// 8:30}. The 4-antenna branch below does the same for antennas 1 to 4.
							if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.PowerQuery8Ant).ReceivedMessage.Power.Length == 1)
							{
								for (int ant = 1; ant <= 8; ant++)
								{
									dictionary.Add((byte)ant, (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.PowerQuery8Ant).ReceivedMessage.Power[0]);
								}
							}
							else
							{
								// Several values are numbered in order from antenna 1, so {28, 30,
								// 32} becomes {1:28, 2:30, 3:32}. The byte counter would wrap
								// after 255 entries.
								byte ant = 1;
								byte[] power = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.PowerQuery8Ant).ReceivedMessage.Power;
								for (int i = 0; i < power.Length; i++)
								{
									dictionary.Add(ant, power[i]);
									ant += 1;
								}
							}
						}
					}
					else
					{
						errStr = passMsg.ErrInfo;
					}
				}
				else
				{
					ReaderAPI.Protocol.LRP.PowerQuery powerQuery = new ReaderAPI.Protocol.LRP.PowerQuery();
					Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, powerQuery);
					if (this.Send(passMsg))
					{
						if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.PowerQuery)
						{
							if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.PowerQuery).ReceivedMessage.Power.Length == 1)
							{
								for (int ant = 1; ant <= 4; ant++)
								{
									dictionary.Add((byte)ant, (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.PowerQuery).ReceivedMessage.Power[0]);
								}
							}
							else
							{
								byte ant = 1;
								byte[] power = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.PowerQuery).ReceivedMessage.Power;
								for (int i = 0; i < power.Length; i++)
								{
									dictionary.Add(ant, power[i]);
									ant += 1;
								}
							}
						}
					}
					else
					{
						errStr = passMsg.ErrInfo;
					}
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgPowerQuery powerQuery = new ReaderAPI.Protocol.CRP.MsgPowerQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, powerQuery);
				if (this.Send(passMsg))
				{
					// The local map is replaced by the reply's own PowerList object rather than
					// copied, so the caller receives that instance. A reply of any other type
					// makes the as-cast null, and dereferencing it throws.
					dictionary = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgPowerQuery).ReceivedMessage.PowerList;
					if (dictionary.Count >= 16)
					{
						this.is16Port = true;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgPowerQuery powerQuery = new ReaderAPI.Protocol.GXP.MsgPowerQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, powerQuery);
				if (this.Send(passMsg))
				{
					dictionary = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgPowerQuery).ReceivedMessage.PowerList;
					if (dictionary.Count >= 16)
					{
						this.is16Port = true;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				// The GRP path also requires a non-null ReceivedMessage. When Send succeeds with a
				// null body, the else branch still runs and copies ErrInfo into errStr.
				Gate_PowerListQuery powerQuery = new Gate_PowerListQuery();
				if (this.Send(powerQuery) && powerQuery.ReceivedMessage != null)
				{
					byte ant = 1;
					byte[] powerList = powerQuery.ReceivedMessage.PowerList;
					for (int i = 0; i < powerList.Length; i++)
					{
						dictionary.Add(ant, powerList[i]);
						ant += 1;
					}
					if (dictionary.Count >= 16)
					{
						this.is16Port = true;
					}
				}
				else
				{
					errStr = powerQuery.ErrInfo;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Returns true unless a step fails. LRP passes the caller's parameter straight into its
		/// KillTag. CRP and GXP rebuild it with only the low antenna byte plus wAnt. GRP rebuilds
		/// it with the full antenna value and checks KillResult.
		/// </summary>
		public bool KillTag(KillTagParameter param, out string errStr)
		{
			bool result = true;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.KillTag killMsg = new ReaderAPI.Protocol.LRP.KillTag(param);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, killMsg);
				if (!this.Send(passMsg))
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				// CRP and GXP messages take an 8-bit antenna field, so only the low byte of
				// param.Antenna is copied. For example, 0x0301 becomes 0x01. The higher bits go
				// separately as wAnt when is16Port is set.
				KillTagParameter killTagParameter = new KillTagParameter();
				killTagParameter.Antenna = (byte)param.Antenna;
				killTagParameter.KillPassword = param.KillPassword;
				killTagParameter.SelectTagParameter = param.SelectTagParameter;
				ReaderAPI.Protocol.CRP.MsgKillTag killMsg;
				if (this.is16Port)
				{
					// wAnt carries bits 8 to 23 of the antenna mask: 0x0301 >> 8 gives 0x0003. On
					// readers with 16 or more antennas, this selects the upper antenna group that
					// the low byte cannot express.
					ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
					killMsg = new ReaderAPI.Protocol.CRP.MsgKillTag(killTagParameter, wAnt);
				}
				else
				{
					killMsg = new ReaderAPI.Protocol.CRP.MsgKillTag(killTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, killMsg);
				if (!this.Send(passMsg))
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				KillTagParameter killTagParameter = new KillTagParameter();
				killTagParameter.Antenna = (byte)param.Antenna;
				killTagParameter.KillPassword = param.KillPassword;
				killTagParameter.SelectTagParameter = param.SelectTagParameter;
				ReaderAPI.Protocol.GXP.MsgKillTag killMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
					killMsg = new ReaderAPI.Protocol.GXP.MsgKillTag(killTagParameter, wAnt);
				}
				else
				{
					killMsg = new ReaderAPI.Protocol.GXP.MsgKillTag(killTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, killMsg);
				if (!this.Send(passMsg))
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				KillTagParameter killTagParameter = new KillTagParameter();
				killTagParameter.Antenna = param.Antenna;
				killTagParameter.KillPassword = param.KillPassword;
				killTagParameter.SelectTagParameter = param.SelectTagParameter;
				MsgKillTag killMsg = new MsgKillTag(killTagParameter);
				if (this.Send(killMsg))
				{
					// Only a reply body with KillResult 0 counts as success. If Send succeeds but
					// ReceivedMessage is null, result keeps its initial true.
					if (killMsg.ReceivedMessage != null)
					{
						if (killMsg.ReceivedMessage.KillResult != 0)
						{
							errStr = killMsg.ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = killMsg.ErrInfo;
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Mirrors KillTag branch for branch. The lock-specific fields LockMemory, LockType and
		/// AccessPassword are copied along with the select parameter. GRP checks LockResult for 0,
		/// and the other branches judge success only by Send.
		/// </summary>
		public bool LockTag(LockTagParameter param, out string errStr)
		{
			bool result = true;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.LockTag lockMsg = new ReaderAPI.Protocol.LRP.LockTag(param);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, lockMsg);
				if (!this.Send(passMsg))
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				LockTagParameter lockTagParameter = new LockTagParameter();
				lockTagParameter.AccessPassword = param.AccessPassword;
				// As in KillTag, the CRP parameter keeps only the low antenna byte. With is16Port
				// set, the upper bits travel as wAnt, built from the original param.Antenna.
				lockTagParameter.Antenna = (byte)param.Antenna;
				lockTagParameter.LockMemory = param.LockMemory;
				lockTagParameter.LockType = param.LockType;
				lockTagParameter.SelectTagParameter = param.SelectTagParameter;
				ReaderAPI.Protocol.CRP.MsgLockTag lockMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
					lockMsg = new ReaderAPI.Protocol.CRP.MsgLockTag(lockTagParameter, wAnt);
				}
				else
				{
					lockMsg = new ReaderAPI.Protocol.CRP.MsgLockTag(lockTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, lockMsg);
				if (!this.Send(passMsg))
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				LockTagParameter lockTagParameter = new LockTagParameter();
				lockTagParameter.AccessPassword = param.AccessPassword;
				lockTagParameter.Antenna = (byte)param.Antenna;
				lockTagParameter.LockMemory = param.LockMemory;
				lockTagParameter.LockType = param.LockType;
				lockTagParameter.SelectTagParameter = param.SelectTagParameter;
				ReaderAPI.Protocol.GXP.MsgLockTag lockMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
					lockMsg = new ReaderAPI.Protocol.GXP.MsgLockTag(lockTagParameter, wAnt);
				}
				else
				{
					lockMsg = new ReaderAPI.Protocol.GXP.MsgLockTag(lockTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, lockMsg);
				if (!this.Send(passMsg))
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				LockTagParameter lockTagParameter = new LockTagParameter();
				lockTagParameter.Antenna = param.Antenna;
				lockTagParameter.LockMemory = param.LockMemory;
				lockTagParameter.LockType = param.LockType;
				lockTagParameter.AccessPassword = param.AccessPassword;
				lockTagParameter.SelectTagParameter = param.SelectTagParameter;
				MsgLockTag lockMsg = new MsgLockTag(lockTagParameter);
				if (this.Send(lockMsg))
				{
					if (lockMsg.ReceivedMessage != null)
					{
						if (lockMsg.ReceivedMessage.LockResult != 0)
						{
							errStr = lockMsg.ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = lockMsg.ErrInfo;
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts an EPC inventory and returns once the start command is answered. Tags arrive
		/// later through the notification handler. LRP and GRP set scanTag so Stop has state to
		/// clear. CRP and GXP build a tag-inventory sub-message that carries the low antenna byte
		/// plus wAnt on 16-port readers.
		/// </summary>
		public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
		{
			bool result = true;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				this.scanTag = true;
				// The LRP path sends the gate's manual-inventory start with no ScanTagParameter,
				// so the antenna and isLoop arguments are not used for LRP. Only the GRP branch
				// below passes them.
				Gate_ManualInventory inventoryMsg = new Gate_ManualInventory(true);
				if (!this.Send(inventoryMsg))
				{
					errStr = inventoryMsg.ErrInfo;
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				this.scanTag = true;
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = antenna;
				scanTagParameter.IsLoop = isLoop;
				Gate_ManualInventory inventoryMsg = new Gate_ManualInventory(true, scanTagParameter);
				if (!this.Send(inventoryMsg))
				{
					errStr = inventoryMsg.ErrInfo;
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = (byte)antenna;
				scanTagParameter.IsLoop = isLoop;
				ReaderAPI.Protocol.CRP.MsgTagInventory inventoryMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(antenna >> 8 & 65535u);
					inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter, wAnt);
				}
				else
				{
					inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, inventoryMsg);
				if (!this.Send(passMsg))
				{
					// On a CRP failure, the error text is produced by handing getErrInfo the
					// reply's ConfigResult as two uppercase hex digits, so 10 becomes "0A". Any
					// exception in this lookup is swallowed, which leaves errStr empty while the
					// method still returns false. The GXP branch and the other CRP and GXP lookups
					// behave the same way.
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = (byte)antenna;
				scanTagParameter.IsLoop = isLoop;
				ReaderAPI.Protocol.GXP.MsgTagInventory inventoryMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(antenna >> 8 & 65535u);
					inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter, wAnt);
				}
				else
				{
					inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, inventoryMsg);
				if (!this.Send(passMsg))
				{
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
					result = false;
				}
			}
			return result;
		}

		private void scanEPC(object obj)
		{
			uint antennaMask = Convert.ToUInt32(obj);
			List<byte> list = new List<byte>();
			if ((antennaMask & 1u) != 0u)
			{
				list.Add(0);
			}
			if ((antennaMask & 2u) != 0u)
			{
				list.Add(1);
			}
			if ((antennaMask & 4u) != 0u)
			{
				list.Add(2);
			}
			if ((antennaMask & 8u) != 0u)
			{
				list.Add(3);
			}
			if ((antennaMask & 16u) != 0u)
			{
				list.Add(4);
			}
			if ((antennaMask & 32u) != 0u)
			{
				list.Add(5);
			}
			if ((antennaMask & 64u) != 0u)
			{
				list.Add(6);
			}
			if ((antennaMask & 128u) != 0u)
			{
				list.Add(7);
			}
			if ((antennaMask & 256u) != 0u)
			{
				list.Add(8);
			}
			if ((antennaMask & 512u) != 0u)
			{
				list.Add(9);
			}
			if ((antennaMask & 1024u) != 0u)
			{
				list.Add(10);
			}
			if ((antennaMask & 2048u) != 0u)
			{
				list.Add(11);
			}
			if ((antennaMask & 4096u) != 0u)
			{
				list.Add(12);
			}
			if ((antennaMask & 8192u) != 0u)
			{
				list.Add(13);
			}
			if ((antennaMask & 16384u) != 0u)
			{
				list.Add(14);
			}
			if ((antennaMask & 32768u) != 0u)
			{
				list.Add(15);
			}
			int index = 0;
			byte ant = list[index];
			while (!this.scanTag)
			{
				ant = ((ant < 8) ? ant : (byte)(ant - 8));
				ReaderAPI.Protocol.LRP.WorkAntennaConfig antennaMsg = new ReaderAPI.Protocol.LRP.WorkAntennaConfig(ant);
				Gate_PassingMessages antennaPassMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, antennaMsg);
				if (this.Send(antennaPassMsg))
				{
					ReadTagParameter readTagParameter = new ReadTagParameter();
					readTagParameter.MemoryBank = MemoryBank.EPCMemory;
					this.memBank = readTagParameter.MemoryBank;
					readTagParameter.MemoryBankPtr = 0;
					readTagParameter.MemoryBankLen = 6;
					ReaderAPI.Protocol.LRP.ReadTag readMsg = new ReaderAPI.Protocol.LRP.ReadTag(readTagParameter);
					Gate_PassingMessages readPassMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, readMsg);
					if (this.Send(readPassMsg))
					{
						if (readPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.ReadTag)
						{
							try
							{
								int length = (readPassMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.ReadTag).ReceivedMessage.TagData.EPC.Length;
								Console.WriteLine(length);
								if (this.scanTag && this.OnTagDataReceived != null)
								{
									this.OnTagDataReceived(this.ReaderName, (readPassMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.ReadTag).ReceivedMessage.TagData);
								}
							}
							catch
							{
							}
						}
					}
				}
				index++;
				index %= list.Count;
				ant = list[index];
			}
		}

		/// <summary>
		/// Same shape as ScanEPC, but the GRP, CRP and GXP requests add a two-byte TidParameter of
		/// {0, 6}. LRP instead starts a background thread running scanTid with the antenna mask,
		/// and that thread keeps reading until Stop clears scanTag.
		/// </summary>
		public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
		{
			bool result = true;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				this.scanTag = true;
				try
				{
					// The thread is started with the uint mask boxed as its argument. scanTid
					// converts it back with Convert.ToUInt32. Only thread creation and start
					// failures are caught here, not failures inside the loop.
					Thread thread = new Thread(new ParameterizedThreadStart(this.scanTid));
					thread.Start(antenna);
					result = true;
				}
				catch (Exception ex)
				{
					Log.Error(ex.Message);
					errStr = ex.Message;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				this.scanTag = true;
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = antenna;
				scanTagParameter.IsLoop = isLoop;
				// GRP receives the TID request as bytes {0, 6}. The CRP and GXP branches build the
				// same values by allocating two zero bytes and setting index 1 to 6.
				scanTagParameter.TidParameter = new byte[]
				{
					0,
					6
				};
				Gate_ManualInventory inventoryMsg = new Gate_ManualInventory(true, scanTagParameter);
				if (!this.Send(inventoryMsg))
				{
					errStr = inventoryMsg.ErrInfo;
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = (byte)antenna;
				scanTagParameter.IsLoop = isLoop;
				scanTagParameter.TidParameter = new byte[2];
				scanTagParameter.TidParameter[1] = 6;
				ReaderAPI.Protocol.CRP.MsgTagInventory inventoryMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(antenna >> 8 & 65535u);
					inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter, wAnt);
				}
				else
				{
					inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, inventoryMsg);
				if (!this.Send(passMsg))
				{
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = (byte)antenna;
				scanTagParameter.IsLoop = isLoop;
				scanTagParameter.TidParameter = new byte[2];
				scanTagParameter.TidParameter[1] = 6;
				ReaderAPI.Protocol.GXP.MsgTagInventory inventoryMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(antenna >> 8 & 65535u);
					inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter, wAnt);
				}
				else
				{
					inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, inventoryMsg);
				if (!this.Send(passMsg))
				{
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Background loop for LRP TID scanning. Each pass selects a work antenna through an LRP
		/// WorkAntennaConfig and, if that succeeds, sends an LRP ReadTag for the TID bank. Results
		/// are not read here. Tag data reaches subscribers through the notification handler's LRP
		/// ReadTag branch.
		/// </summary>
		private void scanTid(object obj)
		{
			uint antennaMask = Convert.ToUInt32(obj);
			List<byte> list = new List<byte>();
			// Each of the low 16 mask bits adds its zero-based antenna index in ascending order.
			// For example, mask 0x0005 gives {0, 2} and 0x8001 gives {0, 15}. Bits above 15 are
			// ignored.
			if ((antennaMask & 1u) != 0u)
			{
				list.Add(0);
			}
			if ((antennaMask & 2u) != 0u)
			{
				list.Add(1);
			}
			if ((antennaMask & 4u) != 0u)
			{
				list.Add(2);
			}
			if ((antennaMask & 8u) != 0u)
			{
				list.Add(3);
			}
			if ((antennaMask & 16u) != 0u)
			{
				list.Add(4);
			}
			if ((antennaMask & 32u) != 0u)
			{
				list.Add(5);
			}
			if ((antennaMask & 64u) != 0u)
			{
				list.Add(6);
			}
			if ((antennaMask & 128u) != 0u)
			{
				list.Add(7);
			}
			if ((antennaMask & 256u) != 0u)
			{
				list.Add(8);
			}
			if ((antennaMask & 512u) != 0u)
			{
				list.Add(9);
			}
			if ((antennaMask & 1024u) != 0u)
			{
				list.Add(10);
			}
			if ((antennaMask & 2048u) != 0u)
			{
				list.Add(11);
			}
			if ((antennaMask & 4096u) != 0u)
			{
				list.Add(12);
			}
			if ((antennaMask & 8192u) != 0u)
			{
				list.Add(13);
			}
			if ((antennaMask & 16384u) != 0u)
			{
				list.Add(14);
			}
			if ((antennaMask & 32768u) != 0u)
			{
				list.Add(15);
			}
			// The loop below uses only the first selected antenna. An empty mask leaves the list
			// empty, and reading list[0] then throws on this worker thread.
			int index = 0;
			byte ant = list[index];
			// The do-while always runs one pass before testing scanTag, so at least one antenna
			// select and read goes out even if Stop ran first.
			do
			{
				ReaderAPI.Protocol.LRP.WorkAntennaConfig antennaMsg = new ReaderAPI.Protocol.LRP.WorkAntennaConfig(ant);
				Gate_PassingMessages antennaPassMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, antennaMsg);
				if (this.Send(antennaPassMsg))
				{
					ReadTagParameter readTagParameter = new ReadTagParameter();
					readTagParameter.MemoryBank = MemoryBank.TIDMemory;
					// memBank must be set before the read goes out so that the notification
					// handler, which may run on another thread, tags the incoming report as TID
					// data.
					this.memBank = readTagParameter.MemoryBank;
					readTagParameter.MemoryBankPtr = 0;
					readTagParameter.MemoryBankLen = 6;
					ReaderAPI.Protocol.LRP.ReadTag readMsg = new ReaderAPI.Protocol.LRP.ReadTag(readTagParameter);
					Gate_PassingMessages readPassMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, readMsg);
					// The reply is not inspected here, and a failed send simply leads to the next
					// pass.
					this.Send(readPassMsg);
				}
			}
			while (this.scanTag);
		}

		/// <summary>
		/// Not supported: returns false with a fixed error text and sends nothing, whatever the
		/// sub-protocol.
		/// </summary>
		public bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr)
		{
			errStr = "不支持此功能";
			return false;
		}

		/// <summary>
		/// Sent as a direct ComBaudrateConfig, with no sub-protocol branch. Success depends only on
		/// Send, and errStr comes from the message on failure.
		/// </summary>
		public bool SetComParameter(BaudRate baudRate, out string errStr)
		{
			bool result = false;
			errStr = "";
			ComBaudrateConfig baudrateMsg = new ComBaudrateConfig(baudRate);
			if (this.Send(baudrateMsg))
			{
				result = true;
			}
			else
			{
				errStr = baudrateMsg.ErrInfo;
			}
			return result;
		}

		/// <summary>
		/// Applies only under GRP. Other sub-protocols return true without sending. The dictionary
		/// is mapped onto a GateInventoryModeParameter, and parameters missing from paramList keep
		/// that object's defaults rather than the device's current values.
		/// </summary>
		public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
		{
			bool result = true;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				GateInventoryModeParameter gateInventoryModeParameter = new GateInventoryModeParameter();
				// Address is fixed at 1 whatever ParamType the caller supplies.
				// GetEpcBasebandParameter reports this Address back as ParamType.
				gateInventoryModeParameter.Address = 1;
				foreach (EpcBasebandParam key in paramList.Keys)
				{
					// ParamType is skipped, and keys other than the six handled below are ignored
					// without error.
					if (key != EpcBasebandParam.ParamType)
					{
						if (key == EpcBasebandParam.BasebandRate)
						{
							gateInventoryModeParameter.BandRate = paramList[EpcBasebandParam.BasebandRate];
						}
						else if (key == EpcBasebandParam.Session)
						{
							gateInventoryModeParameter.Session = paramList[EpcBasebandParam.Session];
						}
						else if (key == EpcBasebandParam.Flag)
						{
							gateInventoryModeParameter.Target = paramList[EpcBasebandParam.Flag];
						}
						else if (key == EpcBasebandParam.Q)
						{
							gateInventoryModeParameter.Q = paramList[EpcBasebandParam.Q];
						}
						else if (key == EpcBasebandParam.Mode)
						{
							gateInventoryModeParameter.Mode = paramList[EpcBasebandParam.Mode];
						}
						else if (key == EpcBasebandParam.Repeat)
						{
							gateInventoryModeParameter.Repeat = paramList[EpcBasebandParam.Repeat];
						}
					}
				}
				Gate_InventoryModeConfig modeMsg = new Gate_InventoryModeConfig(gateInventoryModeParameter);
				if (this.Send(modeMsg))
				{
					result = true;
				}
				else
				{
					errStr = modeMsg.ErrInfo;
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// The IP, gateway and subnet come from ipParam, but the port is always 9090. Only Send
		/// decides the result.
		/// </summary>
		public bool SetIpParameter(IpParameter ipParam, out string errStr)
		{
			bool result = false;
			errStr = "";
			Gate_IpParameter gateIpParam = new Gate_IpParameter();
			gateIpParam.IP = ipParam.IP;
			gateIpParam.Gateway = ipParam.Gateway;
			gateIpParam.Subnet = ipParam.Subnet;
			gateIpParam.Port = 9090;
			Gate_CtrbIPConfig ipMsg = new Gate_CtrbIPConfig(gateIpParam);
			if (this.Send(ipMsg))
			{
				result = true;
			}
			else
			{
				errStr = ipMsg.ErrInfo;
			}
			return result;
		}

		/// <summary>
		/// Sends per-antenna power, keyed by one-based antenna number. A list of exactly 8 entries
		/// is sent as given. Any other size is merged into the current list read from the device,
		/// so antennas not mentioned keep their power. A failing GetPowerList writes its error into
		/// errStr first.
		/// </summary>
		public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
		{
			bool result = false;
			errStr = "";
			byte[] workReaderFlags = new byte[19];
			Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
			if (powerList.Count != 8)
			{
				// For example, with current powers {1:30, 2:30, 3:30, 4:30} and input {2:25}, the
				// merged map is {1:30, 2:25, 3:30, 4:30} and workReaderFlags[4] is set. If
				// GetPowerList returns an empty map, only the supplied keys are sent.
				dictionary = this.GetPowerList(out errStr);
				foreach (byte key in powerList.Keys)
				{
					dictionary[key] = powerList[key];
					if (key <= 8)
					{
						// Flagged as in the full-list branch below: keys 1-4 at flag k + 2, keys 5-8 at
						// flag k + 6. Keys above 8 change power but set no flag.
						workReaderFlags[key > 4 ? key + 6 : key + 2] = 1;
					}
				}
			}
			else
			{
				foreach (byte key in powerList.Keys)
				{
					dictionary.Add(key, powerList[key]);
					// With a full 8-entry list, keys 1-4 set flag k + 2 and keys 5-8 set flag k + 6.
					// Key 1 sets workReaderFlags[3] and key 5 sets workReaderFlags[11]. Keys above
					// 12 would index past the 19-byte array.
					if (key > 4)
					{
						workReaderFlags[key + 6] = 1;
					}
					else
					{
						workReaderFlags[key + 2] = 1;
					}
				}
			}
			// powers is filled in the dictionary's enumeration order, not sorted by key. LRP and
			// GRP receive this positional array, while CRP and GXP receive the keyed dictionary
			// itself.
			byte[] powers = new byte[dictionary.Count];
			int count = 0;
			// Flags 1 and 2 are set on every call, in addition to the per-antenna flags set above.
			workReaderFlags[1] = 1;
			workReaderFlags[2] = 1;
			foreach (byte key in dictionary.Keys)
			{
				powers[count++] = dictionary[key];
			}
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.PowerConfig powerMsg = new ReaderAPI.Protocol.LRP.PowerConfig(powers);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, powerMsg);
				// Only on the LRP path is the flag array sent afterwards, as a
				// Gate_WorkReaderConfig. Its outcome is not checked, so result reflects only the
				// power message.
				if (this.Send(passMsg))
				{
					Gate_WorkReaderConfig workReaderMsg = new Gate_WorkReaderConfig(workReaderFlags);
					this.Send(workReaderMsg);
					result = true;
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgPowerConfig powerMsg = new ReaderAPI.Protocol.CRP.MsgPowerConfig(dictionary);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, powerMsg);
				if (this.Send(passMsg))
				{
					result = true;
				}
				else
				{
					// On CRP or GXP failure, the text is read from the reply's SubMessage. If Send
					// fails without a decoded reply, this dereference can throw.
					errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgPowerConfig powerMsg = new ReaderAPI.Protocol.GXP.MsgPowerConfig(dictionary);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, powerMsg);
				if (this.Send(passMsg))
				{
					result = true;
				}
				else
				{
					errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				Gate_PowerListConfig powerMsg = new Gate_PowerListConfig(powers);
				if (this.Send(powerMsg))
				{
					result = true;
				}
				else
				{
					errStr = powerMsg.ErrInfo;
				}
			}
			return result;
		}

		/// <summary>
		/// LRP and GRP share the gate-level stop: scanTag is cleared first, then
		/// Gate_ManualInventory(false) is sent with IsReturn set. Success needs both a good Send
		/// and a Success status. CRP and GXP send their own MsgStop sub-message and count a good
		/// Send as success.
		/// </summary>
		public bool Stop(out string errStr)
		{
			bool result = false;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP || this.SubProtocolVer == ProtocolVersion.GRP)
			{
				// Clearing scanTag before sending lets a running scanTid loop end after its
				// current pass even if the stop frame fails.
				this.scanTag = false;
				Gate_ManualInventory inventoryMsg = new Gate_ManualInventory(false);
				inventoryMsg.IsReturn = true;
				if (!this.Send(inventoryMsg))
				{
					errStr = inventoryMsg.ErrInfo;
					result = false;
				}
				else
				{
					if (inventoryMsg.StatusCode == MsgStatusCode.Success)
					{
						result = true;
					}
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgStop stopMsg = new ReaderAPI.Protocol.CRP.MsgStop();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, stopMsg);
				if (!this.Send(passMsg))
				{
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgStop).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgStop).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
					result = false;
				}
				else
				{
					result = true;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgStop stopMsg = new ReaderAPI.Protocol.GXP.MsgStop();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, stopMsg);
				if (!this.Send(passMsg))
				{
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgStop).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgStop).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts an inventory with a caller-supplied ScanTagParameter. LRP and GRP send it
		/// unchanged inside the gate's manual inventory. CRP and GXP copy it with the antenna
		/// reduced to its low byte and forward TID and user-data settings. Any exception is logged
		/// with the step reached and not rethrown.
		/// </summary>
		public bool TagInventory(ScanTagParameter param, out string errStr)
		{
			bool result = true;
			// step records progress for the log in the catch block: 3 after the antenna split, 4
			// on entering CRP or GXP, 5 when building the 16-port message and 6 after a failed
			// send.
			int step = 0;
			errStr = "";
			try
			{
				// The low 8 bits of the antenna mask, used by the CRP and GXP frames. For example,
				// 0x0102 gives antenna 0x02, while wAnt receives 0x0001 when is16Port is set.
				byte antenna = (byte)(param.Antenna & 255u);
				step = 3;
				if (this.SubProtocolVer == ProtocolVersion.LRP || this.SubProtocolVer == ProtocolVersion.GRP)
				{
					Gate_ManualInventory inventoryMsg = new Gate_ManualInventory(true, param);
					if (!this.Send(inventoryMsg))
					{
						errStr = inventoryMsg.ErrInfo;
						result = false;
					}
					else
					{
						result = true;
					}
				}
				else if (this.SubProtocolVer == ProtocolVersion.CRP)
				{
					step = 4;
					ScanTagParameter scanTagParameter = new ScanTagParameter();
					scanTagParameter.Antenna = antenna;
					scanTagParameter.IsLoop = param.IsLoop;
					scanTagParameter.TidParameter = param.TidParameter;
					scanTagParameter.UserDataParameter = param.UserDataParameter;
					ReaderAPI.Protocol.CRP.MsgTagInventory inventoryMsg;
					if (this.is16Port)
					{
						step = 5;
						ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
						inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter, wAnt);
					}
					else
					{
						inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter);
					}
					Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, inventoryMsg);
					if (!this.Send(passMsg))
					{
						step = 6;
						try
						{
							if (passMsg.ReceivedMessage.SubMessage != null)
							{
								(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
							}
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
						}
						catch (Exception)
						{
						}
						result = false;
					}
				}
				else if (this.SubProtocolVer == ProtocolVersion.GXP)
				{
					step = 4;
					ScanTagParameter scanTagParameter = new ScanTagParameter();
					scanTagParameter.Antenna = antenna;
					scanTagParameter.IsLoop = param.IsLoop;
					scanTagParameter.TidParameter = param.TidParameter;
					scanTagParameter.UserDataParameter = param.UserDataParameter;
					ReaderAPI.Protocol.GXP.MsgTagInventory inventoryMsg;
					if (this.is16Port)
					{
						step = 5;
						ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
						inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter, wAnt);
					}
					else
					{
						inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter);
					}
					Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, inventoryMsg);
					if (!this.Send(passMsg))
					{
						step = 6;
						try
						{
							if (passMsg.ReceivedMessage.SubMessage != null)
							{
								(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
							}
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
						}
						catch (Exception)
						{
						}
						result = false;
					}
				}
			}
			catch (Exception)
			{
				Log.Error("flag:" + step);
			}
			return result;
		}

		/// <summary>
		/// Returns true without sending anything for every sub-protocol.
		/// </summary>
		public bool Inventory6BTag(ScanTagParameter param, out string errStr)
		{
			errStr = "";
			return true;
		}

		/// <summary>
		/// Only LRP sends anything: an EpcMatchConfig with 0 as its first argument and the given
		/// EPC. errStr is never filled, even when Send fails. Other sub-protocols return true
		/// without sending.
		/// </summary>
		public bool EpcMatch(byte[] epc, out string errStr)
		{
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.EpcMatchConfig matchMsg = new ReaderAPI.Protocol.LRP.EpcMatchConfig(0, epc);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, matchMsg);
				return this.Send(passMsg);
			}
			return true;
		}

		/// <summary>
		/// Writes tag memory and returns true only when the device reports a successful write. For
		/// CRP and GXP, a non-zero WriteResult becomes error text through getErrInfo with the code
		/// as two hex digits, so 3 gives "03". A reply of an unexpected type returns false with
		/// errStr empty.
		/// </summary>
		public bool WriteTag(WriteTagParameter param, out string errStr)
		{
			bool result = false;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.WriteTagBlock writeMsg = new ReaderAPI.Protocol.LRP.WriteTagBlock(param);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, writeMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.WriteTagBlock)
					{
						// For LRP writes, result byte 16 means success. CRP, GXP and GRP writes
						// succeed on 0.
						if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.WriteTagBlock).ReceivedMessage.ConfigResult != 16)
						{
							errStr = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.WriteTagBlock).ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				// The CRP copy keeps the full param.Antenna here, unlike kill and lock, which take
				// only the low byte. With is16Port set, wAnt still carries bits 8 to 23.
				WriteTagParameter writeTagParameter = new WriteTagParameter();
				writeTagParameter.Antenna = param.Antenna;
				writeTagParameter.MemoryBank = param.MemoryBank;
				writeTagParameter.MemoryBankPtr = param.MemoryBankPtr;
				writeTagParameter.WriteData = param.WriteData;
				writeTagParameter.SelectTagParameter = param.SelectTagParameter;
				writeTagParameter.AccessPassword = param.AccessPassword;
				writeTagParameter.BlockWriteParameter = param.BlockWriteParameter;
				ReaderAPI.Protocol.CRP.MsgWriteTag writeMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
					writeMsg = new ReaderAPI.Protocol.CRP.MsgWriteTag(writeTagParameter, wAnt);
				}
				else
				{
					writeMsg = new ReaderAPI.Protocol.CRP.MsgWriteTag(writeTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, writeMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgWriteTag)
					{
						if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgWriteTag).ReceivedMessage.WriteResult != 0)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgWriteTag).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgWriteTag).ReceivedMessage.WriteResult.ToString("X2"));
							errStr = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgWriteTag).ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				WriteTagParameter writeTagParameter = new WriteTagParameter();
				writeTagParameter.Antenna = param.Antenna;
				writeTagParameter.MemoryBank = param.MemoryBank;
				writeTagParameter.MemoryBankPtr = param.MemoryBankPtr;
				writeTagParameter.WriteData = param.WriteData;
				writeTagParameter.SelectTagParameter = param.SelectTagParameter;
				writeTagParameter.AccessPassword = param.AccessPassword;
				writeTagParameter.BlockWriteParameter = param.BlockWriteParameter;
				ReaderAPI.Protocol.GXP.MsgWriteTag writeMsg;
				if (this.is16Port)
				{
					ushort wAnt = (ushort)(param.Antenna >> 8 & 65535u);
					writeMsg = new ReaderAPI.Protocol.GXP.MsgWriteTag(writeTagParameter, wAnt);
				}
				else
				{
					writeMsg = new ReaderAPI.Protocol.GXP.MsgWriteTag(writeTagParameter);
				}
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, writeMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgWriteTag)
					{
						if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgWriteTag).ReceivedMessage.WriteResult != 0)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgWriteTag).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgWriteTag).ReceivedMessage.WriteResult.ToString("X2"));
							errStr = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgWriteTag).ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				WriteTagParameter writeTagParameter = new WriteTagParameter();
				writeTagParameter.Antenna = param.Antenna;
				writeTagParameter.MemoryBank = param.MemoryBank;
				writeTagParameter.MemoryBankPtr = param.MemoryBankPtr;
				writeTagParameter.WriteData = param.WriteData;
				writeTagParameter.SelectTagParameter = param.SelectTagParameter;
				writeTagParameter.AccessPassword = param.AccessPassword;
				writeTagParameter.BlockWriteParameter = param.BlockWriteParameter;
				MsgWriteTag writeMsg = new MsgWriteTag(writeTagParameter);
				if (this.Send(writeMsg))
				{
					if (writeMsg.ReceivedMessage != null)
					{
						if (writeMsg.ReceivedMessage.WriteResult != 0)
						{
							errStr = writeMsg.ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = writeMsg.ErrInfo;
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// GRP only. The inventory mode is read into the cached inventoryParam, then returned as a
		/// dictionary with all seven keys, where ParamType is the reply's Address. Other
		/// sub-protocols, a failed status or a failed send return null, with errStr set only in the
		/// last case.
		/// </summary>
		Dictionary<EpcBasebandParam, byte> IReader.GetEpcBasebandParameter(out string errStr)
		{
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				Gate_InventoryModeQuery modeQuery = new Gate_InventoryModeQuery();
				if (this.Send(modeQuery))
				{
					if (modeQuery.StatusCode == MsgStatusCode.Success)
					{
						this.inventoryparam.ParamType = modeQuery.ReceivedMessage.GateInventoryModeParam.Address;
						this.inventoryParam.inventoryMode = modeQuery.ReceivedMessage.GateInventoryModeParam.Mode;
						this.inventoryParam.q = modeQuery.ReceivedMessage.GateInventoryModeParam.Q;
						this.inventoryParam.sessionMode = (SessionMode)modeQuery.ReceivedMessage.GateInventoryModeParam.Session;
						this.inventoryParam.targetSide = (TargetSide)modeQuery.ReceivedMessage.GateInventoryModeParam.Target;
						this.inventoryParam.repeatTimes = modeQuery.ReceivedMessage.GateInventoryModeParam.Repeat;
						this.inventoryParam.bandRate = modeQuery.ReceivedMessage.GateInventoryModeParam.BandRate;
						Dictionary<EpcBasebandParam, byte> dictionary = new Dictionary<EpcBasebandParam, byte>();
						dictionary.Add(EpcBasebandParam.ParamType, this.inventoryParam.ParamType);
						dictionary.Add(EpcBasebandParam.BasebandRate, this.inventoryParam.bandRate);
						dictionary.Add(EpcBasebandParam.Flag, (byte)this.inventoryParam.targetSide);
						dictionary.Add(EpcBasebandParam.Session, (byte)this.inventoryParam.sessionMode);
						dictionary.Add(EpcBasebandParam.Q, this.inventoryParam.q);
						dictionary.Add(EpcBasebandParam.Mode, this.inventoryParam.inventoryMode);
						dictionary.Add(EpcBasebandParam.Repeat, this.inventoryParam.repeatTimes);
						return dictionary;
					}
				}
				else
				{
					errStr = modeQuery.ErrInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Sent as a direct Gate_CtrbIPQuery for every sub-protocol. It returns null with errStr
		/// set when Send fails. The port number in the reply is not copied into the result.
		/// </summary>
		IpParameter IReader.GetIpParameter(out string errStr)
		{
			errStr = "";
			IpParameter ipParameter = null;
			Gate_CtrbIPQuery ipQuery = new Gate_CtrbIPQuery();
			if (this.Send(ipQuery))
			{
				ipParameter = new IpParameter();
				ipParameter.IP = ipQuery.ReceivedMessage.IPParam.IP;
				ipParameter.Subnet = ipQuery.ReceivedMessage.IPParam.Subnet;
				ipParameter.Gateway = ipQuery.ReceivedMessage.IPParam.Gateway;
			}
			else
			{
				errStr = ipQuery.ErrInfo;
			}
			return ipParameter;
		}

		/// <summary>
		/// Queries antenna capability and sets the isLrp8 and is16Port flags that later commands
		/// depend on. For LRP only AntennaCount is filled, and only when the 8-antenna power query
		/// returns 1 or 8 values. Otherwise, and for GRP, the method returns null.
		/// </summary>
		RfidCapabilityQueryResponse IReader.GetRfidCapability(out string errStr)
		{
			errStr = "";
			RfidCapabilityQueryResponse rfidCapabilityQueryResponse = new RfidCapabilityQueryResponse();
			switch (this.SubProtocolVer)
			{
			case ProtocolVersion.LRP:
			{
				ReaderAPI.Protocol.LRP.PowerQuery8Ant powerQuery = new ReaderAPI.Protocol.LRP.PowerQuery8Ant();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, powerQuery);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
					{
						int powerCount = ((ReaderAPI.Protocol.LRP.PowerQuery8Ant)passMsg.ReceivedMessage.SubMessage).ReceivedMessage.Power.Length;
						// A one-value power reply counts as an 8-antenna reader here as well, so a
						// 4-antenna reader answering with one shared power would also be marked
						// isLrp8.
						if (powerCount == 1 || powerCount == 8)
						{
							this.isLrp8 = true;
							rfidCapabilityQueryResponse.AntennaCount = 8;
							return rfidCapabilityQueryResponse;
						}
					}
				}
				break;
			}
			case ProtocolVersion.CRP:
			{
				ReaderAPI.Protocol.CRP.MsgRfidCapabilityQuery capabilityQuery = new ReaderAPI.Protocol.CRP.MsgRfidCapabilityQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, capabilityQuery);
				passMsg.IsReturn = true;
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
					{
						ReaderAPI.Protocol.CRP.MsgRfidCapabilityQuery msgRfidCapabilityQuery = passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgRfidCapabilityQuery;
						int antennaCount = msgRfidCapabilityQuery.ReceivedMessage.AntennaCount;
						// Thresholds by antenna count: 16 or more sets is16Port, 8 to 15 sets
						// isLrp8, and fewer sets neither. For example, 12 antennas sets only
						// isLrp8. Earlier true values are never cleared.
						if (antennaCount >= 16)
						{
							this.is16Port = true;
						}
						else
						{
							if (antennaCount >= 8)
							{
								this.isLrp8 = true;
							}
						}
						rfidCapabilityQueryResponse.AntennaCount = msgRfidCapabilityQuery.ReceivedMessage.AntennaCount;
						rfidCapabilityQueryResponse.FreqList = msgRfidCapabilityQuery.ReceivedMessage.FreqList;
						rfidCapabilityQueryResponse.MaxPower = msgRfidCapabilityQuery.ReceivedMessage.MaxPower;
						rfidCapabilityQueryResponse.MinPower = msgRfidCapabilityQuery.ReceivedMessage.MinPower;
						rfidCapabilityQueryResponse.RfidProtocolList = msgRfidCapabilityQuery.ReceivedMessage.RfidProtocolList;
						return rfidCapabilityQueryResponse;
					}
				}
				break;
			}
			case ProtocolVersion.GXP:
			{
				ReaderAPI.Protocol.GXP.MsgRfidCapabilityQuery capabilityQuery = new ReaderAPI.Protocol.GXP.MsgRfidCapabilityQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, capabilityQuery);
				passMsg.IsReturn = true;
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
					{
						ReaderAPI.Protocol.GXP.MsgRfidCapabilityQuery msgRfidCapabilityQuery = passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgRfidCapabilityQuery;
						int antennaCount = msgRfidCapabilityQuery.ReceivedMessage.AntennaCount;
						if (antennaCount >= 16)
						{
							this.is16Port = true;
						}
						else
						{
							if (antennaCount >= 8)
							{
								this.isLrp8 = true;
							}
						}
						rfidCapabilityQueryResponse.AntennaCount = msgRfidCapabilityQuery.ReceivedMessage.AntennaCount;
						rfidCapabilityQueryResponse.FreqList = msgRfidCapabilityQuery.ReceivedMessage.FreqList;
						rfidCapabilityQueryResponse.MaxPower = msgRfidCapabilityQuery.ReceivedMessage.MaxPower;
						rfidCapabilityQueryResponse.MinPower = msgRfidCapabilityQuery.ReceivedMessage.MinPower;
						rfidCapabilityQueryResponse.RfidProtocolList = msgRfidCapabilityQuery.ReceivedMessage.RfidProtocolList;
						return rfidCapabilityQueryResponse;
					}
				}
				break;
			}
			}
			return null;
		}

		/// <summary>
		/// Sends nothing and returns true, while errStr is set to a fixed text.
		/// </summary>
		bool IReader.KeepAlive(int msgSerialNumber, out string errStr)
		{
			errStr = "不支持的指令";
			return true;
		}

		/// <summary>
		/// A direct Gate_CtrbRestart with no sub-protocol branch. Only the Send outcome decides the
		/// result.
		/// </summary>
		public bool ResetReader(out string errStr)
		{
			bool result = false;
			errStr = "";
			Gate_CtrbRestart restartMsg = new Gate_CtrbRestart();
			if (this.Send(restartMsg))
			{
				result = true;
			}
			else
			{
				result = false;
				errStr = restartMsg.ErrInfo;
			}
			return result;
		}

		public bool SetReaderAddress(byte address, out string errStr)
		{
			bool result = false;
			errStr = "";
			ReaderAddressConfig readerAddressConfig = new ReaderAddressConfig(address);
			// Address 255 is placed on the frame itself, separate from the new address carried in
			// the message body. On an Rs485Port, Send overwrites this frame address with the
			// port's own address before transmission.
			readerAddressConfig.address = 255;
			if (this.Send(readerAddressConfig))
			{
				result = true;
			}
			else
			{
				errStr = readerAddressConfig.ErrInfo;
			}
			return result;
		}

		/// <summary>
		/// GPI ports 1 to 5 are queried one at a time. A port whose query fails is left out of the
		/// map and the loop continues, so errStr holds only the last failure and the map may hold
		/// fewer than five entries.
		/// </summary>
		public Dictionary<byte, byte> GetGpiLevel(out string errStr)
		{
			errStr = "";
			Dictionary<byte, byte> dictionary = new Dictionary<byte, byte>();
			for (int port = 1; port <= 5; port++)
			{
				Gate_GpiQuery gpiQuery = new Gate_GpiQuery((byte)port);
				if (this.Send(gpiQuery))
				{
					dictionary.Add((byte)port, gpiQuery.ReceivedMessage.Level);
				}
				else
				{
					errStr = gpiQuery.ErrInfo;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Sends one Gate_GpoConfig per entry and keeps going after a failure. The result is false
		/// if any port failed, and errStr holds the last failing port's text.
		/// </summary>
		public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
		{
			bool result = true;
			errStr = "";
			foreach (byte port in gpoLevel.Keys)
			{
				Gate_GpoConfig gpoMsg = new Gate_GpoConfig(port, gpoLevel[port]);
				if (!this.Send(gpoMsg))
				{
					result = false;
					errStr = gpoMsg.ErrInfo;
				}
			}
			return result;
		}

		/// <summary>
		/// GRP only. Other sub-protocols return true without sending.
		/// </summary>
		public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
		{
			bool result = true;
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				Gate_GpiTriggerConfig triggerMsg = new Gate_GpiTriggerConfig(param);
				if (!this.Send(triggerMsg))
				{
					result = false;
					errStr = triggerMsg.ErrInfo;
				}
			}
			return result;
		}

		/// <summary>
		/// GRP only. It returns the trigger parameter for the given port when the status is
		/// Success. A non-Success reply or a failed send returns null with errStr set, and other
		/// sub-protocols return null with errStr empty.
		/// </summary>
		public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
		{
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				Gate_GpiTriggerQuery triggerQuery = new Gate_GpiTriggerQuery(port);
				if (this.Send(triggerQuery))
				{
					if (triggerQuery.StatusCode == MsgStatusCode.Success)
					{
						return triggerQuery.ReceivedMessage.Gate_GpiTriggerParam;
					}
					errStr = triggerQuery.ErrInfo;
				}
				else
				{
					errStr = triggerQuery.ErrInfo;
				}
			}
			return null;
		}

		public bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
		{
			bool result = true;
			errStr = "";
			Gate_TriggerFrameConfig frameMsg = new Gate_TriggerFrameConfig(param);
			if (!this.Send(frameMsg))
			{
				errStr = frameMsg.ErrInfo;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The reply's trigger frame parameter is returned as is. It is null when Send fails, and
		/// errStr is then set.
		/// </summary>
		public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
		{
			errStr = "";
			Gate_TriggerFrameParameter result = null;
			Gate_TriggerFrameQuery frameQuery = new Gate_TriggerFrameQuery(protocol);
			if (this.Send(frameQuery))
			{
				result = frameQuery.ReceivedMessage.Gate_TriggerFrameParam;
			}
			else
			{
				errStr = frameQuery.ErrInfo;
			}
			return result;
		}

		/// <summary>
		/// Reads one tag and returns its data, or null. LRP sends a ReadTag and takes TagData from
		/// the reply. CRP and GXP run a single non-looping inventory that asks for the TID or user
		/// bank and wait for the tag report. For CRP that report arrives through the notification
		/// handler via stInventory.
		/// </summary>
		public RxdTagData ReadTag(ReadTagParameter param, out string errStr)
		{
			errStr = "";
			RxdTagData rxdTagData = null;
			if (this.SubProtocolVer == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.ReadTag readMsg = new ReaderAPI.Protocol.LRP.ReadTag(param);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, readMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.ReadTag)
					{
						rxdTagData = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.ReadTag).ReceivedMessage.TagData;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.CRP)
			{
				// The read is expressed as an inventory request. The bank choice is encoded in
				// TidParameter or UserDataParameter, and other memory banks leave both unset.
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = param.Antenna;
				scanTagParameter.IsLoop = false;
				scanTagParameter.SelectTagParameter = param.SelectTagParameter;
				switch (param.MemoryBank)
				{
				case MemoryBank.TIDMemory:
					// TID requests start at 0 with the caller's length. MemoryBankLen 6 gives {0,
					// 6}, and MemoryBankPtr is not used for TID.
					scanTagParameter.TidParameter = new byte[2];
					scanTagParameter.TidParameter[1] = param.MemoryBankLen;
					break;
				case MemoryBank.UserMemory:
					// The user-bank pointer is split big-endian before the length. Pointer 0x0102
					// with length 4 gives {0x01, 0x02, 0x04}. Pointers above 0xFFFF lose their
					// high bits in the byte casts.
					scanTagParameter.UserDataParameter = new byte[3];
					scanTagParameter.UserDataParameter[0] = (byte)(param.MemoryBankPtr >> 8);
					scanTagParameter.UserDataParameter[1] = (byte)(param.MemoryBankPtr & 255);
					scanTagParameter.UserDataParameter[2] = param.MemoryBankLen;
					break;
				}
				ReaderAPI.Protocol.CRP.MsgTagInventory inventoryMsg = new ReaderAPI.Protocol.CRP.MsgTagInventory(scanTagParameter);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, inventoryMsg);
				ReaderAPI.Protocol.CRP.Reader.SingleTagInventoryInfo singleTagInventoryInfo = new ReaderAPI.Protocol.CRP.Reader.SingleTagInventoryInfo();
				// The wait lasts up to 1000 ms on this event, which the notification handler sets
				// with the tag report. On success 200 ms more pass before returning. On timeout
				// the error text is taken from the reply, and any exception from that lookup is
				// ignored, leaving errStr empty.
				singleTagInventoryInfo.ev = new AutoResetEvent(false);
				// stInventory is published before Send, so a tag report that arrives before
				// WaitOne starts is still captured. The notification handler stores TagData and
				// then sets the event.
				this.stInventory = singleTagInventoryInfo;
				this.Send(passMsg);
				if (singleTagInventoryInfo.ev.WaitOne(1000, true))
				{
					rxdTagData = singleTagInventoryInfo.TagData;
					// ev is nulled before the sleep and stInventory is cleared after it. During
					// those 200 ms the handler finds stInventory set with no event and discards
					// further CRP tag reports rather than raising them as events.
					singleTagInventoryInfo.ev = null;
					Thread.Sleep(200);
					this.stInventory = null;
				}
				else
				{
					// On timeout stInventory is cleared first, so later CRP tag reports go back to
					// OnTagDataReceived.
					this.stInventory = null;
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
				}
			}
			else if (this.SubProtocolVer == ProtocolVersion.GXP)
			{
				// Builds the same single-tag inventory request as the CRP branch, using the GXP
				// message types.
				ScanTagParameter scanTagParameter = new ScanTagParameter();
				scanTagParameter.Antenna = param.Antenna;
				scanTagParameter.IsLoop = false;
				scanTagParameter.SelectTagParameter = param.SelectTagParameter;
				switch (param.MemoryBank)
				{
				case MemoryBank.TIDMemory:
					scanTagParameter.TidParameter = new byte[2];
					scanTagParameter.TidParameter[1] = param.MemoryBankLen;
					break;
				case MemoryBank.UserMemory:
					scanTagParameter.UserDataParameter = new byte[3];
					scanTagParameter.UserDataParameter[0] = (byte)(param.MemoryBankPtr >> 8);
					scanTagParameter.UserDataParameter[1] = (byte)(param.MemoryBankPtr & 255);
					scanTagParameter.UserDataParameter[2] = param.MemoryBankLen;
					break;
				}
				ReaderAPI.Protocol.GXP.MsgTagInventory inventoryMsg = new ReaderAPI.Protocol.GXP.MsgTagInventory(scanTagParameter);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, inventoryMsg);
				ReaderAPI.Protocol.GXP.Reader.SingleTagInventoryInfo singleTagInventoryInfo = new ReaderAPI.Protocol.GXP.Reader.SingleTagInventoryInfo();
				singleTagInventoryInfo.ev = new AutoResetEvent(false);
				this.Send(passMsg);
				if (singleTagInventoryInfo.ev.WaitOne(1000, true))
				{
					rxdTagData = singleTagInventoryInfo.TagData;
					singleTagInventoryInfo.ev = null;
					Thread.Sleep(200);
					singleTagInventoryInfo = null;
				}
				else
				{
					try
					{
						if (passMsg.ReceivedMessage.SubMessage != null)
						{
							(passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).getErrInfo((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagInventory).ReceivedMessage.ConfigResult.ToString("X2"));
						}
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
					catch (Exception)
					{
					}
				}
			}
			return rxdTagData;
		}

		/// <summary>
		/// Reads the frequency plan. For the LRP and GRP index forms, the device's channel indexes
		/// are shifted into a per-band list: 7 is subtracted for FCC, ETSI is unchanged and 43 is
		/// subtracted for CN1. SetFrequencyBand adds the same offsets back. Band or type values not
		/// handled leave a default FrequencyParameter.
		/// </summary>
		public FrequencyParameter GetFrequency(out string errStr)
		{
			errStr = "";
			FrequencyParameter frequencyParameter = new FrequencyParameter();
			if (this.subprotocolver == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.FrequencyQuery frequencyQuery = new ReaderAPI.Protocol.LRP.FrequencyQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, frequencyQuery);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.FrequencyQuery)
					{
						switch ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.FrequencyBand)
						{
						// FCC example: device indexes 7 to 10 become the list {0, 1, 2, 3}. The
						// length is endIndex - startIndex + 1, and the byte loop counts up from
						// startIndex to endIndex inclusive.
						case 1:
						{
							frequencyParameter.FrequencyBand = FrequencyArea.FCC;
							byte startIndex = (byte)((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.StartFreqIndex - 7);
							byte endIndex = (byte)((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.EndFreqIndex - 7);
							frequencyParameter.FrequencyList = new byte[endIndex - startIndex + 1];
							int count = 0;
							for (byte freq = startIndex; freq <= endIndex; freq += 1)
							{
								frequencyParameter.FrequencyList[count++] = freq;
							}
							break;
						}
						case 2:
						{
							frequencyParameter.FrequencyBand = FrequencyArea.ETSI;
							byte startIndex = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.StartFreqIndex;
							byte endIndex = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.EndFreqIndex;
							frequencyParameter.FrequencyList = new byte[endIndex - startIndex + 1];
							int count = 0;
							for (byte freq = startIndex; freq <= endIndex; freq += 1)
							{
								frequencyParameter.FrequencyList[count++] = freq;
							}
							break;
						}
						// CN1 example: device indexes 43 to 46 become the list {0, 1, 2, 3}, by
						// the same length and loop as the FCC case.
						case 3:
						{
							frequencyParameter.FrequencyBand = FrequencyArea.CN1;
							byte startIndex = (byte)((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.StartFreqIndex - 43);
							byte endIndex = (byte)((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyQuery).ReceivedMessage.EndFreqIndex - 43);
							frequencyParameter.FrequencyList = new byte[endIndex - startIndex + 1];
							int count = 0;
							for (byte freq = startIndex; freq <= endIndex; freq += 1)
							{
								frequencyParameter.FrequencyList[count++] = freq;
							}
							break;
						}
						case 4:
							// Band 4 makes the method return null with an error text, so callers
							// must handle a null result on the LRP path.
							frequencyParameter = null;
							errStr = "无法获取自定义频点";
							break;
						}
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.CRP)
			{
				// If the band query fails or returns another type, the band falls back to FCC
				// while the channel query still runs.
				FrequencyArea frequencyArea = FrequencyArea.FCC;
				ReaderAPI.Protocol.CRP.MsgFrequencyBandQuery bandQuery = new ReaderAPI.Protocol.CRP.MsgFrequencyBandQuery();
				Gate_PassingMessages bandPassMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, bandQuery);
				if (this.Send(bandPassMsg))
				{
					if (bandPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgFrequencyBandQuery)
					{
						frequencyArea = (bandPassMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgFrequencyBandQuery).ReceivedMessage.FrequencyBand;
					}
				}
				ReaderAPI.Protocol.CRP.MsgFrequencyQuery frequencyQuery = new ReaderAPI.Protocol.CRP.MsgFrequencyQuery();
				Gate_PassingMessages freqPassMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, frequencyQuery);
				if (this.Send(freqPassMsg))
				{
					if (freqPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgFrequencyQuery)
					{
						// The returned object is the reply's own FrequencyParam, with its band
						// overwritten by the value from the first query. A failed send leaves the
						// initial empty parameter, with errStr set.
						frequencyParameter = (freqPassMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgFrequencyQuery).ReceivedMessage.FrequencyParam;
						frequencyParameter.FrequencyBand = frequencyArea;
					}
				}
				else
				{
					errStr = freqPassMsg.ErrInfo;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				FrequencyArea frequencyArea = FrequencyArea.FCC;
				ReaderAPI.Protocol.GXP.MsgFrequencyBandQuery bandQuery = new ReaderAPI.Protocol.GXP.MsgFrequencyBandQuery();
				Gate_PassingMessages bandPassMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, bandQuery);
				if (this.Send(bandPassMsg))
				{
					if (bandPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgFrequencyBandQuery)
					{
						frequencyArea = (bandPassMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgFrequencyBandQuery).ReceivedMessage.FrequencyBand;
					}
				}
				ReaderAPI.Protocol.GXP.MsgFrequencyQuery frequencyQuery = new ReaderAPI.Protocol.GXP.MsgFrequencyQuery();
				Gate_PassingMessages freqPassMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, frequencyQuery);
				if (this.Send(freqPassMsg))
				{
					if (freqPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgFrequencyQuery)
					{
						frequencyParameter = (freqPassMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgFrequencyQuery).ReceivedMessage.FrequencyParam;
						frequencyParameter.FrequencyBand = frequencyArea;
					}
				}
				else
				{
					errStr = freqPassMsg.ErrInfo;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				// GRP replies have three layouts chosen by FrequencyType. Type 1 is an explicit
				// channel list with an auto flag. Type 2 is a band with start and end indexes, or
				// custom start, spacing and count for band 4. Type 3 copies only FreqType. A
				// failed send leaves errStr empty.
				Gate_FrequencyQuery frequencyQuery = new Gate_FrequencyQuery();
				if (this.Send(frequencyQuery))
				{
					frequencyParameter.FreqType = frequencyQuery.ReceivedMessage.FrequencyType;
					switch (frequencyQuery.ReceivedMessage.FrequencyType)
					{
					case 1:
						frequencyParameter.FrequencyBand = (FrequencyArea)frequencyQuery.ReceivedMessage.FrequencyBand;
						frequencyParameter.IsAutoSet = frequencyQuery.ReceivedMessage.isAuto;
						frequencyParameter.FrequencyList = frequencyQuery.ReceivedMessage.FreqList.ToArray();
						break;
					case 2:
						switch (frequencyQuery.ReceivedMessage.FrequencyBand)
						{
						case 1:
						{
							frequencyParameter.FrequencyBand = FrequencyArea.FCC;
							byte startIndex = (byte)(frequencyQuery.ReceivedMessage.StartFreqIndex - 7);
							byte endIndex = (byte)(frequencyQuery.ReceivedMessage.EndFreqIndex - 7);
							frequencyParameter.FrequencyList = new byte[endIndex - startIndex + 1];
							int count = 0;
							for (byte freq = startIndex; freq <= endIndex; freq += 1)
							{
								frequencyParameter.FrequencyList[count++] = freq;
							}
							// The raw device indexes are kept alongside the shifted list, and
							// SetFrequency's GRP type-2 path sends them back unchanged.
							frequencyParameter.StartFreqIndex = frequencyQuery.ReceivedMessage.StartFreqIndex;
							frequencyParameter.EndFreqIndex = frequencyQuery.ReceivedMessage.EndFreqIndex;
							break;
						}
						case 2:
						{
							frequencyParameter.FrequencyBand = FrequencyArea.ETSI;
							byte startIndex = frequencyQuery.ReceivedMessage.StartFreqIndex;
							byte endIndex = (byte)frequencyQuery.ReceivedMessage.EndFreqIndex;
							frequencyParameter.FrequencyList = new byte[endIndex - startIndex + 1];
							int count = 0;
							for (byte freq = startIndex; freq <= endIndex; freq += 1)
							{
								frequencyParameter.FrequencyList[count++] = freq;
							}
							frequencyParameter.StartFreqIndex = frequencyQuery.ReceivedMessage.StartFreqIndex;
							frequencyParameter.EndFreqIndex = frequencyQuery.ReceivedMessage.EndFreqIndex;
							break;
						}
						case 3:
						{
							frequencyParameter.FrequencyBand = FrequencyArea.CN1;
							byte startIndex = (byte)(frequencyQuery.ReceivedMessage.StartFreqIndex - 43);
							byte endIndex = (byte)(frequencyQuery.ReceivedMessage.EndFreqIndex - 43);
							frequencyParameter.FrequencyList = new byte[endIndex - startIndex + 1];
							int count = 0;
							for (byte freq = startIndex; freq <= endIndex; freq += 1)
							{
								frequencyParameter.FrequencyList[count++] = freq;
							}
							frequencyParameter.StartFreqIndex = frequencyQuery.ReceivedMessage.StartFreqIndex;
							frequencyParameter.EndFreqIndex = frequencyQuery.ReceivedMessage.EndFreqIndex;
							break;
						}
						case 4:
							// The custom band has no index list. It is described by StartFreq,
							// FreqSpace and FreqCount from the reply.
							frequencyParameter.FrequencyBand = FrequencyArea.CUSTOM;
							frequencyParameter.StartFreq = frequencyQuery.ReceivedMessage.StartFreq;
							frequencyParameter.FreqSpace = frequencyQuery.ReceivedMessage.FreqSpace;
							frequencyParameter.FreqCount = frequencyQuery.ReceivedMessage.FreqQuantity;
							frequencyParameter.StartFreq = frequencyQuery.ReceivedMessage.StartFreq;
							break;
						}
						break;
					case 3:
						break;
					}
				}
			}
			return frequencyParameter;
		}

		/// <summary>
		/// The channel range is derived from freqParam.FrequencyList and converted back to device
		/// indexes. This feeds the LRP message and GRP type 2. CRP and GXP send the band first and
		/// then the whole freqParam as a second message, with the second skipped if the band reply
		/// is of another type.
		/// </summary>
		public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
		{
			bool result = false;
			errStr = "";
			byte startIndex = 255;
			byte endIndex = 0;
			// The smallest and largest channels in the list bound the range, so the list need not
			// be sorted or contiguous. {3, 1, 2} gives start 1 and end 3. A null list throws here.
			for (int i = 0; i < freqParam.FrequencyList.Length; i++)
			{
				if (freqParam.FrequencyList[i] < startIndex)
				{
					startIndex = freqParam.FrequencyList[i];
				}
				if (freqParam.FrequencyList[i] > endIndex)
				{
					endIndex = freqParam.FrequencyList[i];
				}
			}
			int band = 1;
			// The inverse of GetFrequency's shifts: FCC {0, 1, 2, 3} becomes device indexes 7 to
			// 10, and CN1 {0, 1} becomes 43 to 44. Bands not listed keep band 1 with no offset.
			// Byte arithmetic wraps, so an empty list under FCC gives start 255 + 7 = 6 and end 7.
			switch (freqParam.FrequencyBand)
			{
			case FrequencyArea.FCC:
				band = 1;
				startIndex += 7;
				endIndex += 7;
				break;
			case FrequencyArea.ETSI:
				band = 2;
				break;
			case FrequencyArea.CN1:
				band = 3;
				startIndex += 43;
				endIndex += 43;
				break;
			}
			if (this.subprotocolver == ProtocolVersion.LRP)
			{
				ReaderAPI.Protocol.LRP.FrequencyConfig frequencyMsg = new ReaderAPI.Protocol.LRP.FrequencyConfig((byte)band, startIndex, endIndex);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, frequencyMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.FrequencyConfig)
					{
						if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyConfig).ReceivedMessage.ConfigResult != 16)
						{
							errStr = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyConfig).ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					result = false;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgFrequencyBandConfig bandMsg = new ReaderAPI.Protocol.CRP.MsgFrequencyBandConfig(freqParam.FrequencyBand);
				Gate_PassingMessages bandPassMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, bandMsg);
				if (this.Send(bandPassMsg))
				{
					if (bandPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgFrequencyBandConfig)
					{
						ReaderAPI.Protocol.CRP.MsgFrequencyConfig frequencyMsg = new ReaderAPI.Protocol.CRP.MsgFrequencyConfig(freqParam);
						Gate_PassingMessages freqPassMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, frequencyMsg);
						if (this.Send(freqPassMsg))
						{
							result = true;
						}
						else
						{
							errStr = freqPassMsg.ReceivedMessage.SubMessage.ErrInfo;
						}
					}
					else
					{
						errStr = bandPassMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgFrequencyBandConfig bandMsg = new ReaderAPI.Protocol.GXP.MsgFrequencyBandConfig(freqParam.FrequencyBand);
				Gate_PassingMessages bandPassMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, bandMsg);
				if (this.Send(bandPassMsg))
				{
					if (bandPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgFrequencyBandConfig)
					{
						ReaderAPI.Protocol.GXP.MsgFrequencyConfig frequencyMsg = new ReaderAPI.Protocol.GXP.MsgFrequencyConfig(freqParam);
						Gate_PassingMessages freqPassMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, frequencyMsg);
						if (this.Send(freqPassMsg))
						{
							result = true;
						}
						else
						{
							errStr = freqPassMsg.ReceivedMessage.SubMessage.ErrInfo;
						}
					}
					else
					{
						errStr = bandPassMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				// GRP picks the message shape by FreqType: 1 sends the band, auto flag and
				// explicit list, 2 sends the band with the indexes computed above, and 3 sends
				// StartFreq, FreqSpace and FreqCount. A reply ConfigResult of 0 is success.
				switch (freqParam.FreqType)
				{
				case 1:
				{
					Gate_FrequencyConfig frequencyMsg = new Gate_FrequencyConfig((byte)freqParam.FrequencyBand, freqParam.IsAutoSet, freqParam.FrequencyList);
					if (this.Send(frequencyMsg))
					{
						if (frequencyMsg.ReceivedMessage.ConfigResult == 0)
						{
							result = true;
						}
						else
						{
							errStr = frequencyMsg.ErrInfo;
						}
					}
					break;
				}
				case 2:
				{
					Gate_FrequencyConfig frequencyMsg = new Gate_FrequencyConfig((byte)freqParam.FrequencyBand, startIndex, endIndex);
					if (this.Send(frequencyMsg))
					{
						if (frequencyMsg.ReceivedMessage.ConfigResult == 0)
						{
							result = true;
						}
						else
						{
							errStr = frequencyMsg.ErrInfo;
						}
					}
					break;
				}
				case 3:
				{
					Gate_FrequencyConfig frequencyMsg = new Gate_FrequencyConfig(freqParam.StartFreq, freqParam.FreqSpace, freqParam.FreqCount);
					if (this.Send(frequencyMsg))
					{
						if (frequencyMsg.ReceivedMessage.ConfigResult == 0)
						{
							result = true;
						}
						else
						{
							errStr = frequencyMsg.ErrInfo;
						}
					}
					break;
				}
				}
			}
			return result;
		}

		/// <summary>
		/// Same as SetFrequencyBand except in two places. The channel range is computed only on the
		/// LRP path. GRP type 2 sends freqParam.StartFreqIndex and EndFreqIndex as given, without
		/// the list or the band offsets.
		/// </summary>
		public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
		{
			bool result = false;
			errStr = "";
			if (this.subprotocolver == ProtocolVersion.LRP)
			{
				byte startIndex = 255;
				byte endIndex = 0;
				for (int i = 0; i < freqParam.FrequencyList.Length; i++)
				{
					if (freqParam.FrequencyList[i] < startIndex)
					{
						startIndex = freqParam.FrequencyList[i];
					}
					if (freqParam.FrequencyList[i] > endIndex)
					{
						endIndex = freqParam.FrequencyList[i];
					}
				}
				int band = 1;
				switch (freqParam.FrequencyBand)
				{
				case FrequencyArea.FCC:
					band = 1;
					startIndex += 7;
					endIndex += 7;
					break;
				case FrequencyArea.ETSI:
					band = 2;
					break;
				case FrequencyArea.CN1:
					band = 3;
					startIndex += 43;
					endIndex += 43;
					break;
				}
				ReaderAPI.Protocol.LRP.FrequencyConfig frequencyMsg = new ReaderAPI.Protocol.LRP.FrequencyConfig((byte)band, startIndex, endIndex);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 1, frequencyMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.LRP.FrequencyConfig)
					{
						if ((passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyConfig).ReceivedMessage.ConfigResult != 16)
						{
							errStr = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.LRP.FrequencyConfig).ErrInfo;
							result = false;
						}
						else
						{
							result = true;
						}
					}
				}
				else
				{
					errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					result = false;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgFrequencyBandConfig bandMsg = new ReaderAPI.Protocol.CRP.MsgFrequencyBandConfig(freqParam.FrequencyBand);
				Gate_PassingMessages bandPassMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, bandMsg);
				if (this.Send(bandPassMsg))
				{
					if (bandPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgFrequencyBandConfig)
					{
						ReaderAPI.Protocol.CRP.MsgFrequencyConfig frequencyMsg = new ReaderAPI.Protocol.CRP.MsgFrequencyConfig(freqParam);
						Gate_PassingMessages freqPassMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, frequencyMsg);
						if (this.Send(freqPassMsg))
						{
							result = true;
						}
						else
						{
							errStr = freqPassMsg.ReceivedMessage.SubMessage.ErrInfo;
						}
					}
					else
					{
						errStr = bandPassMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgFrequencyBandConfig bandMsg = new ReaderAPI.Protocol.GXP.MsgFrequencyBandConfig(freqParam.FrequencyBand);
				Gate_PassingMessages bandPassMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, bandMsg);
				if (this.Send(bandPassMsg))
				{
					if (bandPassMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgFrequencyBandConfig)
					{
						ReaderAPI.Protocol.GXP.MsgFrequencyConfig frequencyMsg = new ReaderAPI.Protocol.GXP.MsgFrequencyConfig(freqParam);
						Gate_PassingMessages freqPassMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, frequencyMsg);
						if (this.Send(freqPassMsg))
						{
							result = true;
						}
						else
						{
							errStr = freqPassMsg.ReceivedMessage.SubMessage.ErrInfo;
						}
					}
					else
					{
						errStr = bandPassMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				switch (freqParam.FreqType)
				{
				case 1:
				{
					Gate_FrequencyConfig frequencyMsg = new Gate_FrequencyConfig((byte)freqParam.FrequencyBand, freqParam.IsAutoSet, freqParam.FrequencyList);
					if (this.Send(frequencyMsg))
					{
						if (frequencyMsg.ReceivedMessage.ConfigResult == 0)
						{
							result = true;
						}
						else
						{
							errStr = frequencyMsg.ErrInfo;
						}
					}
					break;
				}
				case 2:
				{
					// These are the raw device indexes that GetFrequency stores for GRP type 2, so
					// a parameter read from the device can be written back unchanged.
					Gate_FrequencyConfig frequencyMsg = new Gate_FrequencyConfig((byte)freqParam.FrequencyBand, (byte)freqParam.StartFreqIndex, (byte)freqParam.EndFreqIndex);
					if (this.Send(frequencyMsg))
					{
						if (frequencyMsg.ReceivedMessage.ConfigResult == 0)
						{
							result = true;
						}
						else
						{
							errStr = frequencyMsg.ErrInfo;
						}
					}
					break;
				}
				case 3:
				{
					Gate_FrequencyConfig frequencyMsg = new Gate_FrequencyConfig(freqParam.StartFreq, freqParam.FreqSpace, freqParam.FreqCount);
					if (this.Send(frequencyMsg))
					{
						if (frequencyMsg.ReceivedMessage.ConfigResult == 0)
						{
							result = true;
						}
						else
						{
							errStr = frequencyMsg.ErrInfo;
						}
					}
					break;
				}
				}
			}
			return result;
		}

		/// <summary>
		/// One package is sent per call. Success needs both IsSucceeded and an echoed SerialNumber
		/// equal to the package's. A matching IsSucceeded reply with a different serial number
		/// returns false with errStr empty, while IsSucceeded false sets the serial-number error
		/// text.
		/// </summary>
		public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
		{
			errStr = "";
			bool result = false;
			Gate_CtrbUpdataApp upgradeMsg = new Gate_CtrbUpdataApp(package);
			if (this.Send(upgradeMsg))
			{
				if (upgradeMsg.ReceivedMessage.IsSucceeded)
				{
					if (package.SerialNumber == upgradeMsg.ReceivedMessage.SerialNumber)
					{
						result = true;
					}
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
		/// Supported only under CRP or GXP. Other sub-protocols return false with a fixed error
		/// text. Inside those branches, a reply of an unexpected type returns false with errStr
		/// empty.
		/// </summary>
		public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
		{
			errStr = "不支持的指令";
			if (this.subprotocolver == ProtocolVersion.CRP)
			{
				bool success = true;
				errStr = "";
				ReaderAPI.Protocol.CRP.MsgBasebandUpgrade upgradeMsg = new ReaderAPI.Protocol.CRP.MsgBasebandUpgrade(package);
				// These settings apply to the inner baseband message, not to the
				// Gate_PassingMessages envelope that carries it.
				upgradeMsg.Timeout = 1000;
				upgradeMsg.IsReturn = true;
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, upgradeMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgBasebandUpgrade)
					{
						if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
						{
							success = true;
						}
						else
						{
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
							success = false;
						}
					}
					else
					{
						success = false;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					success = false;
				}
				return success;
			}
			if (this.subprotocolver == ProtocolVersion.GXP)
			{
				bool success = true;
				errStr = "";
				ReaderAPI.Protocol.GXP.MsgBasebandUpgrade upgradeMsg = new ReaderAPI.Protocol.GXP.MsgBasebandUpgrade(package);
				upgradeMsg.Timeout = 1000;
				upgradeMsg.IsReturn = true;
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, upgradeMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgBasebandUpgrade)
					{
						if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
						{
							success = true;
						}
						else
						{
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
							success = false;
						}
					}
					else
					{
						success = false;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					success = false;
				}
				return success;
			}
			return false;
		}

		/// <summary>
		/// Reads the bus address. Address 255 is set on the frame here, but on an Rs485Port Send
		/// replaces it with the port's address. A non-Success reply or a failed send returns null
		/// with the message's ErrInfo.
		/// </summary>
		public RS485Parameter GetRS485Parameter(out string errStr)
		{
			RS485Parameter rs485Param = new RS485Parameter();
			ReaderAddressQuery addressQuery = new ReaderAddressQuery();
			errStr = "";
			addressQuery.address = 255;
			if (this.Send(addressQuery))
			{
				if (addressQuery.StatusCode == MsgStatusCode.Success)
				{
					rs485Param.Address = addressQuery.ReceivedMessage.Address;
					return rs485Param;
				}
			}
			errStr = addressQuery.ErrInfo;
			return null;
		}

		/// <summary>
		/// Sends the new address as a direct ReaderAddressConfig with no sub-protocol branch.
		/// Unlike SetReaderAddress, it does not set the frame address to 255.
		/// </summary>
		public bool SetRS485Parameter(RS485Parameter param, out string errStr)
		{
			bool result = true;
			errStr = "";
			ReaderAddressConfig addressMsg = new ReaderAddressConfig(param.Address);
			if (!this.Send(addressMsg))
			{
				errStr = addressMsg.ErrInfo;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// subprotocolver is updated even when the device rejects the change. After a failed call,
		/// this object uses the new command set while the device may still expect the old one.
		/// </summary>
		public bool SetProtocol(ProtocolVersion protocol, out string errStr)
		{
			bool result = true;
			errStr = "";
			Gate_CtrbModuleTypeConfig moduleTypeMsg = new Gate_CtrbModuleTypeConfig(protocol);
			if (!this.Send(moduleTypeMsg))
			{
				errStr = moduleTypeMsg.ErrInfo;
				result = false;
			}
			this.subprotocolver = protocol;
			return result;
		}

		/// <summary>
		/// Success needs both a good Send and a Success status. errStr receives the message's
		/// ErrInfo whenever Send succeeds, including on success, and stays empty when Send fails.
		/// </summary>
		public bool SetWGParameter(Gate_WGParameter param, out string errStr)
		{
			bool result = false;
			errStr = "";
			MsgSetWGParameter wgMsg = new MsgSetWGParameter(param);
			if (this.Send(wgMsg))
			{
				if (wgMsg.StatusCode == MsgStatusCode.Success)
				{
					result = true;
				}
				errStr = wgMsg.ErrInfo;
			}
			return result;
		}

		/// <summary>
		/// Returns the Wiegand parameters only on a Success status. A failed send returns null with
		/// errStr empty, and a non-Success reply returns null with errStr set.
		/// </summary>
		public Gate_WGParameter GetWGParameter(out string errStr)
		{
			errStr = "";
			MsgGetWGParameter wgQuery = new MsgGetWGParameter();
			if (this.Send(wgQuery))
			{
				if (wgQuery.StatusCode == MsgStatusCode.Success)
				{
					return wgQuery.ReceivedMessage.WGParam;
				}
				errStr = wgQuery.ErrInfo;
			}
			return null;
		}

		/// <summary>
		/// Sets the duplicate-report interval and RSSI threshold. CRP and GXP send a
		/// report-parameter sub-message and check the inner status. GRP maps the values onto an EPC
		/// filter, with repeatTime as interval. Any other sub-protocol, including LRP, returns
		/// false with a fixed text.
		/// </summary>
		public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
		{
			errStr = "";
			bool result;
			if (this.subprotocolver == ProtocolVersion.CRP)
			{
				bool success = true;
				ReaderAPI.Protocol.CRP.MsgTagReportParamConfig reportMsg = new ReaderAPI.Protocol.CRP.MsgTagReportParamConfig(repeatTime, rssi);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, reportMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgTagReportParamConfig)
					{
						if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
						{
							success = true;
						}
						else
						{
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
							success = false;
						}
					}
					else
					{
						success = false;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					success = false;
				}
				result = success;
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				bool success = true;
				ReaderAPI.Protocol.GXP.MsgTagReportParamConfig reportMsg = new ReaderAPI.Protocol.GXP.MsgTagReportParamConfig(repeatTime, rssi);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, reportMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgTagReportParamConfig)
					{
						if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
						{
							success = true;
						}
						else
						{
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
							success = false;
						}
					}
					else
					{
						success = false;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					success = false;
				}
				result = success;
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				bool success = true;
				FilterParameter filterParameter = new FilterParameter();
				filterParameter.interval = repeatTime;
				filterParameter.rssi = rssi;
				CMD_EPCFilterConfig filterMsg = new CMD_EPCFilterConfig(filterParameter);
				if (!this.Send(filterMsg))
				{
					success = false;
					errStr = filterMsg.ErrInfo;
				}
				result = success;
			}
			else
			{
				errStr = "不支持的消息";
				result = false;
			}
			return result;
		}

		/// <summary>
		/// CRP and GXP always return a TagReportParameter, with fields left at defaults if the send
		/// failed or the reply type differs. GRP returns null on a failed send or when reading the
		/// reply throws. LRP gets null with a fixed error text.
		/// </summary>
		public TagReportParameter GetTagReportParamter(out string errStr)
		{
			errStr = "";
			TagReportParameter result;
			if (this.subprotocolver == ProtocolVersion.CRP)
			{
				TagReportParameter tagReportParameter = new TagReportParameter();
				ReaderAPI.Protocol.CRP.MsgTagReportParamQuery reportQuery = new ReaderAPI.Protocol.CRP.MsgTagReportParamQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, reportQuery);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgTagReportParamQuery)
					{
						tagReportParameter.repeatTime = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagReportParamQuery).ReceivedMessage.repeatTime;
						tagReportParameter.rssi = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgTagReportParamQuery).ReceivedMessage.rssi;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
				result = tagReportParameter;
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				TagReportParameter tagReportParameter = new TagReportParameter();
				ReaderAPI.Protocol.GXP.MsgTagReportParamQuery reportQuery = new ReaderAPI.Protocol.GXP.MsgTagReportParamQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, reportQuery);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgTagReportParamQuery)
					{
						tagReportParameter.repeatTime = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagReportParamQuery).ReceivedMessage.repeatTime;
						tagReportParameter.rssi = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgTagReportParamQuery).ReceivedMessage.rssi;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
				result = tagReportParameter;
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				TagReportParameter tagReportParameter = new TagReportParameter();
				CMD_EPCFilterQuery filterQuery = new CMD_EPCFilterQuery();
				if (this.Send(filterQuery))
				{
					try
					{
						// The filter reply is narrowed to a byte for RSSI and a ushort for the
						// interval. Any exception while reading the reply is caught, and null is
						// returned.
						tagReportParameter.rssi = (byte)filterQuery.ReceivedMessage.FilterRSSI;
						tagReportParameter.repeatTime = (ushort)filterQuery.ReceivedMessage.FilterInterval;
						return tagReportParameter;
					}
					catch (Exception)
					{
					}
				}
				else
				{
					errStr = filterQuery.ErrInfo;
				}
				result = null;
			}
			else
			{
				errStr = "不支持的消息";
				result = null;
			}
			return result;
		}

		/// <summary>
		/// CRP and GXP forward only Session and Target, as the Session and Flag baseband entries.
		/// The other fields of param are not sent on those paths. GRP sends the whole parameter in
		/// a Gate_InventoryModeConfig, and LRP returns false without sending.
		/// </summary>
		public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
		{
			bool result = false;
			errStr = "";
			if (this.subprotocolver == ProtocolVersion.CRP)
			{
				Dictionary<EpcBasebandParam, byte> dictionary = new Dictionary<EpcBasebandParam, byte>();
				dictionary.Add(EpcBasebandParam.Session, param.Session);
				dictionary.Add(EpcBasebandParam.Flag, param.Target);
				ReaderAPI.Protocol.CRP.MsgEpcBasebandParameterConfig basebandMsg = new ReaderAPI.Protocol.CRP.MsgEpcBasebandParameterConfig(dictionary);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, basebandMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgEpcBasebandParameterConfig)
					{
						if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
						{
							result = true;
						}
						else
						{
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
							result = false;
						}
					}
					else
					{
						result = false;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				Dictionary<EpcBasebandParam, byte> dictionary = new Dictionary<EpcBasebandParam, byte>();
				dictionary.Add(EpcBasebandParam.Session, param.Session);
				dictionary.Add(EpcBasebandParam.Flag, param.Target);
				ReaderAPI.Protocol.GXP.MsgEpcBasebandParameterConfig basebandMsg = new ReaderAPI.Protocol.GXP.MsgEpcBasebandParameterConfig(dictionary);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, basebandMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgEpcBasebandParameterConfig)
					{
						if (passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
						{
							result = true;
						}
						else
						{
							errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
							result = false;
						}
					}
					else
					{
						result = false;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
					result = false;
				}
			}
			else
			{
				if (this.SubProtocolVer == ProtocolVersion.GRP)
				{
					Gate_InventoryModeConfig modeMsg = new Gate_InventoryModeConfig(param);
					if (this.Send(modeMsg))
					{
						result = true;
					}
					else
					{
						errStr = modeMsg.ErrInfo;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// GRP only. Mode, session, target and repeat are copied into the cached inventoryParam. Q,
		/// band rate and ParamType in the cache are left as they were, unlike
		/// GetEpcBasebandParameter.
		/// </summary>
		public GateInventoryModeParameter GetInventoryMode(out string errStr)
		{
			errStr = "";
			if (this.SubProtocolVer == ProtocolVersion.GRP)
			{
				Gate_InventoryModeQuery modeQuery = new Gate_InventoryModeQuery();
				if (this.Send(modeQuery))
				{
					if (modeQuery.StatusCode == MsgStatusCode.Success)
					{
						this.inventoryParam.inventoryMode = modeQuery.ReceivedMessage.GateInventoryModeParam.Mode;
						this.inventoryParam.sessionMode = (SessionMode)modeQuery.ReceivedMessage.GateInventoryModeParam.Session;
						this.inventoryParam.targetSide = (TargetSide)modeQuery.ReceivedMessage.GateInventoryModeParam.Target;
						this.inventoryParam.repeatTimes = modeQuery.ReceivedMessage.GateInventoryModeParam.Repeat;
						return modeQuery.ReceivedMessage.GateInventoryModeParam;
					}
				}
				else
				{
					errStr = modeQuery.ErrInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Starts a carrier on the given antenna and frequency. A reply Result of 0 is success. For
		/// CRP and GXP, a reply of another type or a non-zero Result takes its text from the
		/// SubMessage. A failed send leaves errStr empty.
		/// </summary>
		public bool SetRFCarrier(uint ant, byte freq, out string errStr)
		{
			bool result = false;
			errStr = "";
			if (this.subprotocolver == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgCarrierWave carrierMsg = new ReaderAPI.Protocol.CRP.MsgCarrierWave(ant, freq);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, carrierMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgCarrierWave && (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgCarrierWave).ReceivedMessage.Result == 0)
					{
						result = true;
					}
					else
					{
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgCarrierWave carrierMsg = new ReaderAPI.Protocol.GXP.MsgCarrierWave(ant, freq);
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, carrierMsg);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgCarrierWave && (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgCarrierWave).ReceivedMessage.Result == 0)
					{
						result = true;
					}
					else
					{
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				MsgCarrierWave carrierMsg = new MsgCarrierWave(ant, freq);
				if (this.Send(carrierMsg))
				{
					if (carrierMsg.ReceivedMessage.Result == 0)
					{
						result = true;
					}
					else
					{
						errStr = carrierMsg.ErrInfo;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns forward and backward readings and, for GRP, derives return loss and SWR from
		/// them by CalcType. The CRP and GXP queries take no arguments, so ant and freq are used
		/// only by GRP. On failure, or for unlisted CalcType values, the result keeps its defaults.
		/// </summary>
		public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
		{
			SWRParameter swrParam = new SWRParameter();
			errStr = "";
			if (this.subprotocolver == ProtocolVersion.CRP)
			{
				ReaderAPI.Protocol.CRP.MsgSWRQuery swrQuery = new ReaderAPI.Protocol.CRP.MsgSWRQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.CRP, 1, swrQuery);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.CRP.MsgSWRQuery && passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
					{
						swrParam.Forward = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgSWRQuery).ReceivedMessage.Forward;
						swrParam.Backward = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.CRP.MsgSWRQuery).ReceivedMessage.Backward;
					}
					else
					{
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GXP)
			{
				ReaderAPI.Protocol.GXP.MsgSWRQuery swrQuery = new ReaderAPI.Protocol.GXP.MsgSWRQuery();
				Gate_PassingMessages passMsg = new Gate_PassingMessages(ProtocolVersion.GXP, 1, swrQuery);
				if (this.Send(passMsg))
				{
					if (passMsg.ReceivedMessage.SubMessage is ReaderAPI.Protocol.GXP.MsgSWRQuery && passMsg.ReceivedMessage.SubMessage.StatusCode == MsgStatusCode.Success)
					{
						swrParam.Forward = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgSWRQuery).ReceivedMessage.Forward;
						swrParam.Backward = (passMsg.ReceivedMessage.SubMessage as ReaderAPI.Protocol.GXP.MsgSWRQuery).ReceivedMessage.Backward;
					}
					else
					{
						errStr = passMsg.ReceivedMessage.SubMessage.ErrInfo;
					}
				}
				else
				{
					errStr = passMsg.ErrInfo;
				}
			}
			else if (this.subprotocolver == ProtocolVersion.GRP)
			{
				MsgSWRQuery swrQuery = new MsgSWRQuery(ant, freq);
				// The GRP measurement is given a 2000 ms timeout.
				swrQuery.Timeout = 2000;
				if (this.Send(swrQuery) && swrQuery.StatusCode == MsgStatusCode.Success)
				{
					swrParam.Forward = swrQuery.ReceivedMessage.Forward;
					swrParam.Backward = swrQuery.ReceivedMessage.Backward;
					swrParam.CalcType = swrQuery.ReceivedMessage.CalcType;
					switch (swrParam.CalcType)
					{
					// Return loss is the forward-backward difference divided by 4.4, and SWR
					// follows from the reflection coefficient 10^(-RL/20). Forward 100 and
					// backward 56 give RL = 10, reflection ≈ 0.316 and SWR ≈ 1.93.
					case 1:
					{
						swrParam.ReturnLoss = (swrParam.Forward - swrParam.Backward) / 4.4;
						double reflection = Math.Pow(10.0, swrParam.ReturnLoss / -20.0);
						swrParam.SWR = (1.0 + reflection) / (1.0 - reflection);
						break;
					}
					// The reflection coefficient comes straight from the two readings and the
					// return loss from SWR. Forward 100 and backward 50 give exponent -0.110,
					// reflection ≈ 0.776, SWR ≈ 7.94 and RL ≈ 2.2. A reflection of 1 or more
					// yields an infinite or negative SWR.
					case 2:
					{
						double reflection = Math.Pow(10.0, 0.8 + 0.01183 * (swrParam.Backward - 1.26923 * swrParam.Forward));
						swrParam.SWR = (1.0 + reflection) / (1.0 - reflection);
						swrParam.ReturnLoss = 20.0 * Math.Log10((swrParam.SWR + 1.0) / (swrParam.SWR - 1.0));
						break;
					}
					// Forward is read directly as return loss. Forward 20 gives ratio 10 and SWR =
					// 11 / 9 ≈ 1.22. Forward 0 gives ratio 1, so the double division yields
					// infinity.
					case 3:
					{
						double ratio = Math.Pow(10.0, swrParam.Forward / 20.0);
						swrParam.SWR = (ratio + 1.0) / (ratio - 1.0);
						swrParam.ReturnLoss = swrParam.Forward;
						break;
					}
					}
				}
			}
			return swrParam;
		}

		/// <summary>
		/// GRP only. Success needs a Success status. Any other outcome under GRP copies the
		/// message's ErrInfo, and other sub-protocols return false without sending.
		/// </summary>
		public bool SetReaderPortNum(byte portnum, out string errStr)
		{
			bool result = false;
			errStr = "";
			if (this.subprotocolver == ProtocolVersion.GRP)
			{
				MsgSetReaderPortNum portNumMsg = new MsgSetReaderPortNum(portnum);
				if (this.Send(portNumMsg))
				{
					if (portNumMsg.StatusCode == MsgStatusCode.Success)
					{
						return true;
					}
				}
				errStr = portNumMsg.ErrInfo;
			}
			return result;
		}

		#region 不支持的IReader成员

		/// <summary>
		/// Not supported: returns false with a fixed error text and sends nothing.
		/// </summary>
		public bool SwitchModuleGroup(byte group, out string errStr)
		{
		    errStr = "不支持的指令";
		    return false;
		}

		#endregion

	}
}
