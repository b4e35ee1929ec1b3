/*
 * Keeps reader connection settings in an XML file beside the assembly and describes communication
 * ports. APIPath resolves the assembly folder once. ConfigFile uses that folder as the default
 * place for ReaderConfigFile.xml, writes a default file with one Client when none exists, and then
 * edits the loaded document in memory, saving the whole file after each successful add, remove or
 * modify. ConfigFileItem carries one Client entry between the file and callers; its fields hold
 * strings as stored in the XML, and its properties pass them through Util.XmlString on get and
 * Util.XmlStringReplace on set. ErrInfoList loads error-code texts for the current UI language,
 * and IPort and its subclasses pair a port type with a connection string.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text; 

namespace ReaderAPI { 
	
	/**
     * @className：APIPath.cs
     * @description：Dll 所在路径类
     */ 
	public class APIPath 
	{
		/// <summary>
		/// The private constructor blocks instances, so the class is only used through its static
		/// folderName.
		/// </summary>
		private APIPath(){}

		/// <summary>
		/// GetExecutingAssembly gives the assembly holding this code, so the folder is where this
		/// library's file was loaded from, not the process working directory.
		/// </summary>
		private static string getPath() 
		{
			// 程序集文件所在的文件夹
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// The static initializer runs this once, when the class is first used, and the value never
		/// changes afterwards; ConfigFile.SetPath changes only ConfigFile's own copy.
		/// </summary>
		public static readonly string folderName  = getPath();
	}

	/**
     * @className：ConfigFile.cs
     * @description：配置文件读写类
     */  
	public class ConfigFile 
	{ 
		/// <summary>
		/// Both statics are shared by every ConfigFile instance, so SetPath affects all of them.
		/// </summary>
		static protected string filename= "ReaderConfigFile.xml";
    	static protected string path= APIPath.folderName;
		
		/// <summary>
		/// Only ConfigFile objects built after this call use the new folder; existing instances
		/// keep the fn they already computed.
		/// </summary>
		public static void SetPath(string path)
        {
            ConfigFile.path = path;
        }
		/// <summary>
		/// Set to the document element (Terminals in a file written by Create). It is protected
		/// internal, so other classes in the assembly can read it directly.
		/// </summary>
		protected internal XmlNode root; 
		protected XmlDocument doc= new XmlDocument(); 
    	protected string fn= Path.Combine(path, filename);
    	public ConfigFile()
    	{
    		// Recomputed here from the current static path, so a SetPath made before construction
    		// is picked up.
    		fn= Path.Combine(path, filename); 
    		// The file is written only when missing; an existing file is loaded as it is, whatever
    		// its contents.
    		if (!File.Exists(fn)) 
    		{
    			Create();
    		} 
    		// All later lookups and edits work on this in-memory copy. Another ConfigFile instance
    		// sees the changes only if it is constructed after a Save.
    		doc.Load(fn); 
    		root= doc.DocumentElement; 
    	}

		private void Create()
		{
			try
			{				
				// Creates or overwrites fn as UTF-8 XML with indented formatting.
				XmlTextWriter writerXml = new XmlTextWriter(fn , Encoding.UTF8);
				writerXml.Formatting = Formatting.Indented;
				writerXml.WriteStartDocument(); 
				writerXml.WriteStartElement("Terminals");
				writerXml.WriteAttributeString("IsSingleReader", "true");
			    writerXml.WriteAttributeString("CurrentReaderName", "Client1");
                writerXml.WriteAttributeString("IsBeep","False");
                writerXml.WriteAttributeString("Poweradd", "0");
                // A default ConfigFileItem supplies the single Client, so a fresh file holds
                // Client1 in Group1 on a TcpClient port with protocol and subprotocol CRP, port
                // number 4, and its connStr as the Port text.
                ConfigFileItem item = new ConfigFileItem();
				writerXml.WriteStartElement("Client"); 
				writerXml.WriteAttributeString("Name", item.name);
				writerXml.WriteAttributeString("Group", item.group);
				
				writerXml.WriteStartElement("Port"); 
				writerXml.WriteAttributeString("Type", item.type);
				writerXml.WriteAttributeString("Protocol",item.protocol);
				writerXml.WriteAttributeString("SubProtocol", item.subprotocol);
				writerXml.WriteAttributeString("PortNum", item.portnum.ToString());
				writerXml.WriteString(item.connStr);
				writerXml.WriteEndElement(); 
				// WriteEndDocument closes the Port, Client and Terminals elements that are still
				// open, in that order.
				writerXml.WriteEndDocument(); 
		    	writerXml.Close(); 
		    }
		    catch(Exception e) 
		    {
		    	// A write error is logged under FFF13 instead of thrown, and the constructor still
		    	// goes on to call Load on fn.
		    	Util.logAndTriggerApiErr(filename,"FFF13",e.Message,LogType.Fatal);
		    } 
		}

		/**
		 * 添加Reader配置项
		 */ 
		public void AddReaderItem(ConfigFileItem item)
		{
			// A null item is logged under FFF14 and nothing is changed.
			if (item == null)
			{
				Util.logAndTriggerApiErr(filename,"FFF14","",LogType.Debug);
				return;
			}
			// The name is matched at any depth. It goes into the XPath as stored in the item,
			// where the ReaderName setter has already run it through XmlStringReplace.
			XmlNode nodeClient = root.SelectSingleNode("//Client[@Name='" + item.name + "']");
			// Only a new name is added. A duplicate is logged under FFF15 and the file is left as
			// it was; ModifyReaderItem is the path for changing an existing entry.
			if (nodeClient == null) 
			{ 
				XmlNode newClient= doc.CreateElement("Client"); 
				XmlAttribute attrClientName= doc.CreateAttribute("Name"); 
				XmlAttribute attrClientGroup = doc.CreateAttribute("Group");

				newClient.Attributes.Append(attrClientName); 
				newClient.Attributes.Append(attrClientGroup); 

				newClient.Attributes["Name"].Value= item.name; 
				newClient.Attributes["Group"].Value=item.group;
				
				// Port is the Client's only child. FindReaderItem and ModifyReaderItem depend on
				// this because they reach it through FirstChild.
				XmlNode nodePort= doc.CreateElement("Port"); 
				XmlAttribute attrPortType= doc.CreateAttribute("Type"); 
				XmlAttribute attrPortProtocol= doc.CreateAttribute("Protocol"); 
				XmlAttribute attrPortSubProtocol = doc.CreateAttribute("SubProtocol");
				XmlAttribute attrPortNum = doc.CreateAttribute("PortNum");

				nodePort.Attributes.Append(attrPortType); 
				nodePort.Attributes.Append(attrPortProtocol); 
				nodePort.Attributes.Append(attrPortSubProtocol);
				nodePort.Attributes.Append(attrPortNum);

				nodePort.Attributes["Type"].Value=item.type;
				nodePort.Attributes["Protocol"].Value=item.protocol;
				nodePort.Attributes["SubProtocol"].Value = item.subprotocol;
				nodePort.Attributes["PortNum"].Value = item.portnum.ToString();

				nodePort.InnerText=item.connStr; 
				// RS485 的 IsRs485/Address 属性与 ModifyReaderItem 一样写入, 否则 FindReaderItem 读不到
				if (item.isRs485)
				{
					XmlAttribute attrRs485 = doc.CreateAttribute("IsRs485");
					attrRs485.Value = "true";
					nodePort.Attributes.Append(attrRs485);
					XmlAttribute attrAddress = doc.CreateAttribute("Address");
					attrAddress.Value = item.address;
					nodePort.Attributes.Append(attrAddress);
				}
				newClient.AppendChild(nodePort);
    			root.AppendChild(newClient); 
   				// The whole document is written back, so the file on disk matches doc after each
   				// add.
   				doc.Save(fn); 
			} else {
				Util.logAndTriggerApiErr(filename,"FFF15","",LogType.Debug);
			}
		}
		/**
		 * 删除reader配置项
		 */ 
		public void RemoveReaderItem(string readerName)
		{   readerName=Util.XmlStringReplace(readerName);
			// The name goes through XmlStringReplace first, so it matches the stored form that
			// ConfigFileItem's setters produce.
			XmlNode node = root.SelectSingleNode("//Client[@Name='" + readerName + "']"); 
    		if (node != null) 
    		{ 
    			root.RemoveChild(node); 
    			doc.Save(fn); 
    		}
    		else 
    		{
				// A name that is not found is logged under FFF16 and the file stays unchanged.
				Util.logAndTriggerApiErr(filename,"FFF16","",LogType.Debug);
    		}
		}
		
		/**
		 * 查找reader配置项
		 */ 
		public ConfigFileItem FindReaderItem(string readerName)
		{   readerName=Util.XmlStringReplace(readerName);
			// Stays null when no Client has this name.
			ConfigFileItem item = null;
			XmlNode node = root.SelectSingleNode("//Client[@Name='" + readerName + "']"); 
    		if (node != null) 
    		{ 
    			try
    			{
                    item = new ConfigFileItem();
                    item.name = node.Attributes["Name"].Value;
                    item.group = node.Attributes["Group"].Value;
                    // FirstChild is taken to be the Port element written by Create or
                    // AddReaderItem.
                    item.type = node.FirstChild.Attributes["Type"].Value;
                    item.protocol = node.FirstChild.Attributes["Protocol"].Value;
                    item.subprotocol = node.FirstChild.Attributes["SubProtocol"].Value;
                    // All fields are read together; any missing attribute or bad number throws and
                    // gives null, as for a missing entry, rather than a partly filled item.
                    item.portnum = int.Parse(node.FirstChild.Attributes["PortNum"].Value);
                    item.connStr = node.FirstChild.InnerText;
                    // Address is read only when IsRs485 exists; a file with IsRs485 but no Address
                    // throws as well.
                    if (node.FirstChild.Attributes["IsRs485"] != null)
                    {
                        item.isRs485 = node.FirstChild.Attributes["IsRs485"].Value.ToLower() == "true";
                        item.address = node.FirstChild.Attributes["Address"].Value;
                    }
    			} catch (Exception) { item = null; }
    		}
    		return item;
		}
		
		/** 修改reader配置项
		 * @param targetReaderName 要修改的读写器的名字
         */ 
		public void ModifyReaderItem(string targetReaderName, ConfigFileItem item)
		{   targetReaderName=Util.XmlStringReplace(targetReaderName);
			XmlNode node = root.SelectSingleNode("//Client[@Name='" + targetReaderName + "']"); 
    		if (node != null) 
    		{ 
				// A rename also moves CurrentReaderName when that attribute pointed at this
				// reader. For example, with CurrentReaderName="Client1", renaming Client1 to Gate2
				// sets CurrentReaderName to Gate2.
				if (node.Attributes["Name"].Value != item.name) {
					if (node.ParentNode.Attributes["CurrentReaderName"].Value == node.Attributes["Name"].Value) {
						node.ParentNode.Attributes["CurrentReaderName"].Value = item.name;
					}
					node.Attributes["Name"].Value= item.name; 
				}
				node.Attributes["Group"].Value=item.group; 
				node.FirstChild.Attributes["Type"].Value= item.type;
				node.FirstChild.Attributes["Protocol"].Value=item.protocol; 
				node.FirstChild.Attributes["SubProtocol"].Value=item.subprotocol; 
				
                node.FirstChild.Attributes["PortNum"].Value = item.portnum.ToString();
				node.FirstChild.InnerText=item.connStr;

                // In RS485 mode both attributes are created if absent or overwritten if present,
                // so the stored entry reads back the same way whichever method wrote it first.
                if (item.isRs485)
                {
                    if (node.FirstChild.Attributes["IsRs485"] == null)
                    {
                        XmlAttribute attr = doc.CreateAttribute("IsRs485");
                        attr.Value = "true";
                        node.FirstChild.Attributes.Append(attr);
                    }
                    else
                    {
                        node.FirstChild.Attributes["IsRs485"].Value = "true";
                    }

                    if (node.FirstChild.Attributes["Address"] == null)
                    {
                        XmlAttribute attr = doc.CreateAttribute("Address");
                        attr.Value = item.address;
                        node.FirstChild.Attributes.Append(attr);
                    }
                    else
                    {
                        node.FirstChild.Attributes["Address"].Value = item.address;
                    }
                }
                else
                {
                    // Outside RS485 mode both attributes are removed, so FindReaderItem later
                    // leaves isRs485 false and address null.
                    if (node.FirstChild.Attributes["IsRs485"] != null)
                    {
                        node.FirstChild.Attributes.Remove(node.FirstChild.Attributes["IsRs485"]);
                    } 
                    if (node.FirstChild.Attributes["Address"] != null)
                    {
                        node.FirstChild.Attributes.Remove(node.FirstChild.Attributes["Address"]);
                    }
                }

				doc.Save(fn); 
    		}
    		else 
    		{
				// Uses the same FFF16 code as RemoveReaderItem for a name that is not found.
				Util.logAndTriggerApiErr(filename,"FFF16","",LogType.Debug);
    		}
		}



		
	} 

    /**
     * @className：ConfigFileItem.cs
     * @description：配置文件Reader配置项定义类
     */  
    public class ConfigFileItem 
	{
		/// <summary>
		/// These defaults are the values Create writes into a new file.
		/// </summary>
		internal string name="Client1";
		internal string group="Group1"; 
		internal string type = "TcpClient";
		internal string protocol = "CRP";
		internal string subprotocol = "CRP";
		internal int portnum = 4;
		internal string connStr = "192.168.1.116:9090"; //Client正在使用的监听地址
		internal bool isRs485 = false;
        /// <summary>
        /// Null by default and set only for RS485 entries.
        /// </summary>
        internal string address;

		/**
		 * 读取或设置Reader的名字 
		 */ 
		public string ReaderName
		{
			get
			{
            	// The string getters return Util.XmlString of the stored field, and the setters
            	// store Util.XmlStringReplace of the value, so the fields always hold the form
            	// written into the XML.
            	return Util.XmlString(name);
			}
			set
			{
				name = Util.XmlStringReplace(value);
			}
		}

		/**
		 * 读取或设置Reader的组编号 
		 */ 
		public string ReaderGroup
		{
			get
			{
            	return Util.XmlString(group);
			}
			set
			{
				group = Util.XmlStringReplace(value);
			}
		}

        /**
         * 读取或设置端口的类型（TcpClient、TcpServer、SerialClient、SerialServer）
         */
		public string PortType
		{
			get
			{
            	return Util.XmlString(type);
			}
			set
			{
				type = Util.XmlStringReplace(value);
			}
		}

		/**
		 * 读取或设置协议的名称（CRP、LRP、DORMEZO、GRP、ClassicOnline、ClassciOffline、RtfOnline、Gate、Cluster、Mixed） 
		 */ 
		public string Protocol
		{
			get
			{
            	return Util.XmlString(protocol);
			}
			set
			{
				protocol = Util.XmlStringReplace(value);
			}
		}

        public string SubProtocol
        {
            get
            {
                return Util.XmlString(subprotocol);
            }
            set
            {
                subprotocol = Util.XmlStringReplace(value);
            }
        }

        /// <summary>
        /// The port number and the RS485 members below are stored without any string conversion;
        /// AddReaderItem writes portnum with ToString().
        /// </summary>
        public int PortNum
        {
            get
            {
                return portnum;
            }
            set
            {
                portnum = value;
            }
        }

		/**
		 * 读取或设置客户端正在使用的监听信息，包括IP地址和端口，格式为IP地址:端口，例如：127.0.0.1:8000。 
		 */ 
		public string ConnStr
		{
			get
			{
            	return Util.XmlString(connStr);
			}
			set
			{
				connStr = Util.XmlStringReplace(value);
			}
		}

        public bool IsRs485
        {
            get { return isRs485; }
            set { isRs485 = value; }
        }

        /// <summary>
        /// Unlike the other strings, Address is not passed through XmlStringReplace.
        /// </summary>
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public ConfigFileItem() { }

        /// <summary>
        /// This constructor converts each string as the setters do, but leaves isRs485 false and
        /// address null.
        /// </summary>
        public ConfigFileItem(string name, string group, string portType, string protocol,string subprotocol, int portnum,string connStr) 
		{
			this.name=Util.XmlStringReplace(name);
			this.group=Util.XmlStringReplace(group);
			this.type=Util.XmlStringReplace(portType);
			this.protocol=Util.XmlStringReplace(protocol);
			this.subprotocol = Util.XmlStringReplace(subprotocol);
			this.portnum = portnum;
			this.connStr=Util.XmlStringReplace(connStr);
		}
	} 

    /**
     * @className：ErrInfoList.cs
     * @description：返回Reader的错误码对应的文字描述。目前支持中文和英文两种语言。
     */ 
    public class ErrInfoList
    {
        /// <summary>
        /// Shared by all callers. Its contents are replaced only by a Reset that finds its file.
        /// </summary>
        public static Dictionary<string, string> ErrDictionary;
        static ErrInfoList()
        {
            ErrDictionary = new Dictionary<string, string>();
            System.Globalization.CultureInfo cult = System.Globalization.CultureInfo.CurrentUICulture;//获取当前语言包设置
            // The file name is built from the LCID; for example, LCID 1033 gives
            // language/ErrCode(1033).xml. If no file exists for the current UI culture, 1033 is
            // used.
            if (System.IO.File.Exists(Path.Combine(APIPath.folderName, "language", "ErrCode(" + cult.LCID + ").xml")))
            {
                Reset(cult.LCID);
            }
            else
            {
                Reset(1033);
            }
        }

        /// <summary>
        /// 根据ErrorCode.xml初始化错误信息提示词典
        /// </summary>
        /// <param name="language">语言包序号</param>
        public static void Reset(int language)
        {
            string filename = Path.Combine(APIPath.folderName, "language", "ErrCode(" + language + ").xml");

            if (File.Exists(filename))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                XmlNode root = doc.DocumentElement;

                // The dictionary is cleared only once the file is found. A missing file is logged
                // under FFF11 and the previous entries are kept.
                ErrDictionary.Clear();

                foreach (XmlNode node in root.ChildNodes)
                {
                    // Only Item elements are read; other child nodes are skipped.
                    if (node.NodeType == XmlNodeType.Element && node.LocalName == "Item")
                    {
                        // The first child gives the code and the second gives the text. A repeated
                        // code makes Dictionary.Add throw, which stops the load partway, after the
                        // Clear has already run.
                        ErrDictionary.Add(node.ChildNodes[0].InnerText, node.ChildNodes[1].InnerText);
                    }
                }
            }
            else
            {
                Util.logAndTriggerApiErr("ErrCode.xml", "FFF11", "", LogType.Fatal);
            }

        }

    }

    /**
     * @className：IPort.cs
     * @description：Port通讯类,支持SerialPort、TcpClient、TcpServer三种通讯方式
     */
    abstract class IPort
    {
        /// <summary>
        /// Each subclass constructor sets this field; the parameterless IPort() leaves it at its
        /// default and leaves connStr empty.
        /// </summary>
        protected PortType port;

        /**
         * 读取端口类型
         */
        public PortType Port
        {
            get
            {
                return this.port;
            }
        }

	    /**
         * 当前连接
         */
        protected string connStr = "";
        public string ConnStr
        {
            get
            {
                return this.connStr;
            }
        }

        public IPort()
        {

        }

        protected IPort(string connStr)
        {
            this.connStr = connStr;
        }

    }

    /**
     * @className：TcpClientPort
     * @description：TCP端口, 连接串为 IP地址:端口
     */
    class TcpClientPort : IPort
    {
        public TcpClientPort(string connStr)
            : base(connStr)
        {
            this.port = PortType.TcpClient;
        }
    }

    /**
     * @className：Rs232Port
     * @description：串口, 连接串为 串口名,波特率
     */
    class Rs232Port : IPort
    {
        public Rs232Port(string connStr)
            : base(connStr)
        {
            // Rs485Port inherits this RS232 type, because it adds only a bus address.
            this.port = PortType.RS232;
        }
    }

    /**
     * @className：Rs485Port
     * @description：RS485总线上的串口, 带读写器地址
     */
    class Rs485Port : Rs232Port
    {
        /// <summary>
        /// The address comes from the constructor and has no setter.
        /// </summary>
        private byte address;

        public byte Address
        {
            get { return this.address; }
        }

        public Rs485Port(string connStr, byte address)
            : base(connStr)
        {
            this.address = address;
        }
    }

    /**
     * @className：USBClientPort
     * @description：USB HID端口, 连接串为十进制的 vid:pid
     */
    class USBClientPort : IPort
    {
        public USBClientPort(string connStr)
            : base(connStr)
        {
            this.port = PortType.USBClient;
        }
    }
}
