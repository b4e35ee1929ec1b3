using System;



namespace ReaderAPI.EntityClass
{
   /// <summary>
    /// 接收标签数据
   /// </summary>
    public class RxdTagData
    {
        /// <summary>
        /// Each property passes its field through as is; nothing is validated or copied on get or
        /// set.
        /// </summary>
        private Byte antenna;
        /// <summary>
        /// 天线号
        /// </summary>
        public Byte Antenna
        {
            get { return antenna; }
            set { antenna = value; }
        }
        /// <summary>
        /// EPC, TID and UserData are stored by reference. Changing an array after assigning it
        /// changes this record too.
        /// </summary>
        private Byte[] epc;
        /// <summary>
        /// EPC号
        /// </summary>
        public Byte[] EPC
        {
            get { return epc; }
            set { epc = value; }
        }
        private Byte[] tid;
        /// <summary>
        /// TID
        /// </summary>
        public Byte[] TID
        {
            get { return tid; }
            set { tid = value; }
        }
        private Byte[] userData;
        /// <summary>
        /// 用户数据区
        /// </summary>
        public Byte[] UserData
        {
            get { return userData; }
            set { userData = value; }
        }
        /// <summary>
        /// A plain double with no range check; a new record holds 0.
        /// </summary>
        private double rssi;
        /// <summary>
        /// 信号强度
        /// </summary>
        public double RSSI
        {
            get { return rssi; }
            set { rssi = value; }
        }
        /// <summary>
        /// Starts false; nothing in this class sets it.
        /// </summary>
        private bool isEnd = false;
        /// <summary>
        /// 结束
        /// </summary>
        public bool IsEnd
        {
            get { return isEnd; }
            set { isEnd = value; }
        }
        
    }
    /// <summary>
    /// 扫描标签的参数
    /// </summary>
    public class ScanTagParameter
    {
        /// <summary>
        /// 天线号
        /// </summary>
        public UInt32 Antenna = 1;
        /// <summary>
        /// 循环单天线盘存
        /// </summary>
        public Boolean IsLoop = true;
        /// <summary>
        /// Tid参数  0Byte:匹配TID地址  1Byte:匹配TID长度 其余：匹配TID数据区  
        /// </summary>
        public Byte[] TidParameter = null;
        /// <summary>
        /// 用户区匹配
        /// </summary>
        public Byte[] UserDataParameter = null;
        /// <summary>
        /// 匹配参数  0-1Byte:匹配索引  2-3Byte:匹配长度  其余：匹配数据
        /// </summary>
        public Byte[] SelectTagParameter = null;
        /// <summary>
        /// 保留字匹配
        /// </summary>
        public Byte[] ReserveParameter = null;
    }
    /// <summary>
    /// 读标签的参数
    /// </summary>
    public class ReadTagParameter
    {
        /// <summary>
        /// 天线号
        /// </summary>
        public UInt32 Antenna = 1;
        /// <summary>
        /// 标签的Memory
        /// </summary>
        public MemoryBank MemoryBank = MemoryBank.EPCMemory;
        /// <summary>
        /// 标签的起始地址
        /// </summary>
        public UInt16 MemoryBankPtr = 0;
        /// <summary>
        /// 标签的数据长度
        /// </summary>
        public Byte MemoryBankLen = 0;
        /// <summary>
        /// session
        /// </summary>
        public SessionMode sessionMode = SessionMode.S1;
        /// <summary>
        /// a/b
        /// </summary>
        public TargetSide targetSide = TargetSide.A;
        /// <summary>
        /// 重读次数
        /// </summary>
        public Byte repeatTimes = 1;
        /// <summary>
        /// 匹配的数据   0-1Byte:匹配索引  2-3Byte:匹配长度  其余：匹配数据
        /// </summary>
        public Byte[] SelectTagParameter = null;
        /// <summary>
        /// 访问密码
        /// </summary>
        public Byte[] AccessPassword = null;
    }

    /// <summary>
    /// 写标签的参数信息
    /// </summary>
    public class WriteTagParameter
    {
        /// <summary>
        /// 需要写入的数据，最长254个字节
        /// </summary>
        public Byte[] WriteData;
        /// <summary>
        /// 天线号
        /// </summary>
        public UInt32 Antenna = 1;
        /// <summary>
        /// 标签的Memory
        /// </summary>
        public MemoryBank MemoryBank = MemoryBank.EPCMemory;
        /// <summary>
        /// 标签的起始地址
        /// </summary>
        public UInt16 MemoryBankPtr = 0;
        /// <summary>
        /// 匹配的数据   0-1Byte:匹配索引  2-3Byte:匹配长度  其余：匹配数据
        /// </summary>
        public Byte[] SelectTagParameter = null;
        /// <summary>
        /// 访问密码
        /// </summary>
        public Byte[] AccessPassword = null;
        /// <summary>
        /// 连续写参数
        ///  Bit0：0：不开启连续写  1：开启连续写  Bit1~2:连续写最大次数(1-3次） Bit3~7:保留
        /// </summary>
        public Byte BlockWriteParameter = 0;
    }

    /// <summary>
    /// 读写器射频能力查询结果
    /// </summary>
    public class RfidCapabilityQueryResponse
    {
        /// <summary>
        /// 最小发射功率
        /// </summary>
        public byte MinPower;
        /// <summary>
        /// 最大发射功率
        /// </summary>
        public byte MaxPower;
        /// <summary>
        /// 支持的天线数
        /// </summary>
        public byte AntennaCount;
        /// <summary>
        /// 支持的频率表
        /// </summary>
        public byte[] FreqList;
        /// <summary>
        /// /支持的协议表
        /// </summary>
        public byte[] RfidProtocolList;
    }

    /// <summary>
    /// 锁定标签的参数
    /// </summary>
    public class LockTagParameter
    {
        /// <summary>
        /// 标签的内存区
        /// </summary>
        public LockMemory LockMemory;
        /// <summary>
        ///  标签的锁定类型：永久锁，解永久锁，开启、解除访问锁
        /// </summary>
        public LockType LockType;
        /// <summary>
        /// 天线号
        /// </summary>
        public UInt32 Antenna = 1;
        /// <summary>
        /// 匹配的数据  0-1Byte:匹配索引  2-3Byte:匹配长度  其余：匹配数据
        /// </summary>
        public Byte[] SelectTagParameter = null;
        /// <summary>
        /// 访问密码
        /// </summary>
        public Byte[] AccessPassword = null;

    }

    /// <summary>
    /// 销毁标签
    /// </summary>
    public class KillTagParameter
    {
        /// <summary>
        /// 天线号
        /// </summary>
        public UInt32 Antenna = 1;
        /// <summary>
        /// 摧毁密码
        /// </summary>
        public Byte[] KillPassword = new byte[4];
        /// <summary>
        /// 匹配的数据  0-1Byte:匹配索引  2-3Byte:匹配长度  其余：匹配数据
        /// </summary>
        public Byte[] SelectTagParameter = null;
    }

    /// <summary>
    /// EAS参数
    /// </summary>
    public class EasParameter
    {
        /// <summary>
        /// true:设置EAS   false:解除EAS
        /// </summary>
        public Boolean Enable = false;
        /// <summary>
        /// 响应时间 :单位 0:一直报警 1-255:单位秒
        /// </summary>
        public Byte Time = 0;
        /// <summary>
        /// 设置的EPC号
        /// </summary>
        public Byte[] EPC = new byte[12];
        /// <summary>
        /// 匹配掩码
        /// </summary>
        public Byte[] Mask = new byte[12];
    }

    /// <summary>
    /// 盘存模式参数
    /// </summary>
   public class GateInventoryModeParameter
    {
        /// <summary>
        /// 当前参数的Adr号
        /// </summary>
       public Byte Address;
       /// <summary>
       /// 当前盘存模式  0:Answer  1:Administrative 2:Selected
       /// </summary>
       public Byte Mode;
       /// <summary>
       /// 冲突算法系数
       /// </summary>
       public Byte Q;
       /// <summary>
       /// session
       /// </summary>
       public Byte Session = 0;
       /// <summary>
       /// a/b
       /// </summary>
       public Byte Target;
       /// <summary>
       /// 重读次数
       /// </summary>
       public Byte Repeat;
       /// <summary>
       /// 输出波特率
       /// </summary>
       public Byte BandRate;
    }
   /// <summary>
   /// 人流统计参数
   /// </summary>
   public class Gate_PeopleCountParameter
   {
       /// <summary>
       /// 人流计数时间间隔，范围1-99 单位：秒
       /// </summary>
       public int Inter;
       /// <summary>
       /// 进入计数总人数
       /// </summary>
       public int In;
       /// <summary>
       /// 出去计数总人数
       /// </summary>
       public int Out;
       /// <summary>
       /// 是否直接显示计数的总人数。0：value = in - out 1:value = in/out/直接总人数
       /// </summary>
       public Byte DisplayMode;
   }


   /// <summary>
   /// 出入计数参数
   /// </summary>
   public class Gate_InOutStateParameter
   {
       /// <summary>
       /// 出入计数间隔时间：时间单位10ms 范围10~99，
       /// </summary>
       public int Inter;
       /// <summary>
       /// 进入状态计数值
       /// </summary>
       public int In;
       /// <summary>
       /// 迷失状态计数
       /// </summary>
       public int Out;
       /// <summary>
       /// 默认状态
       /// </summary>
       public Byte State;
   }


   /// <summary>
   /// TCP客户端参数
   /// </summary>
   public class Gate_ReaderClientParameter
   {
       /// <summary>
       /// 客户端目标Ip
       /// </summary>
       public String IP;
       /// <summary>
       /// 客户端目标Port
       /// </summary>
       public UInt16 Port;
       /// <summary>
       /// 是否启用
       /// </summary>
       public Boolean IsEnable = false;
   }
   /// <summary>
   /// GPIO端口触发参数
   /// </summary>
   public class Gate_GpiTriggerParameter
   {
       /// <summary>
       /// 端口号
       /// </summary>
       public Byte Port;
       /// <summary>
       /// 开启触发信号触发方式 0x01:高电平 0x02低电平 0x04上升沿 0x08下降沿 可组合使用
       /// </summary>
       public Byte Start;
       /// <summary>
       /// 停止触发盘存触发方式
       /// </summary>
       public Byte Stop;
       /// <summary>
       /// 持续时间 单位：10ms
       /// </summary>
       public UInt16 Delay;
   }

   /// <summary>
   /// 读取GpioTrigger的状态
   /// </summary>
   public class Gate_GpiTriggerStateParameter
   {
       /// <summary>
       /// 端口号
       /// </summary>
       public Byte Port;
       /// <summary>
       /// 当前触发模式参数
       /// </summary>
       public Byte Trigger;
       /// <summary>
       /// 当前电平
       /// </summary>
       public Byte Level;
       /// <summary>
       /// 上一次触发时间
       /// </summary>
       public DateTime Time;
   }

   /// <summary>
   /// 触发所支持的入参设置
   /// </summary>
   public class Gate_TriggerFrameParameter
   {
       /// <summary>
       /// 与读写器协议
       /// </summary>
       public Byte Protocol;
       /// <summary>
       /// 盘存参数
       /// </summary>
       public Byte[] ConfigData;
   }
   /// <summary>
   /// 触发所支持的入参设置
   /// </summary>
   public class TriggerFrameParameter
   {
       /// <summary>
       /// 与读写器协议
       /// </summary>
       public ProtocolVersion Protocol;
       /// <summary>
       /// 盘存参数
       /// </summary>
       public ScanTagParameter ScanParam;
       /// <summary>
       /// adr
       /// </summary>
       public byte Address;
   }
}

namespace ReaderAPI
{
   /// <summary>
   /// 网口桥接模式波特率设置
   /// </summary>
   public enum BaudRate
   {
       /// <summary>
       /// Members take the implicit values 0 to 7 in declaration order, not in order of rate.
       /// Inserting or reordering members changes the number of every later member.
       /// </summary>
       R9600,
       R19200,
       R115200,
       R230400,
       R460800,
       /// <summary>
       /// Value 5, even though it is slower than R115200 (2) and R460800 (4).
       /// </summary>
       R38400,
       /// <summary>
       /// Value 6.
       /// </summary>
       R57600,
       /// <summary>
       /// Value 7, the last one.
       /// </summary>
       R921600,
   }
}

namespace ReaderAPI.EntityClass
{
   /// <summary>
   /// 桥接模式固件升级参数
   /// </summary>
   public class Gate_CtrbUpdataAppPackage
   {
       /// <summary>
       /// 数据的序列号，默认为0XFFFFFFFF
       /// </summary>
       public UInt32 SerialNumber = uint.MaxValue;
       /// <summary>
       /// 数据包内容
       /// </summary>
       public Byte[] UpdataPackage;
   }

   /// <summary>
   /// 扩展频段范围参数
   /// </summary>
   public class FrequencyParameter
   {
       /// <summary>
       /// 使用的应用频段
       /// </summary>
       public FrequencyArea FrequencyBand;
       /// <summary>
       /// 频点，0:650频段使用  1:740-845频段使用2:840-845扩频频段使用 3:840-845频段使用
       /// </summary>
       public byte FreqType;
       /// <summary>
       /// 跳频是否为自动跳频
       /// </summary>
       public bool IsAutoSet;
       /// <summary>
       /// 设置频点间隔
       /// </summary>
       public byte FreqSpace;
       /// <summary>
       /// 使用的频段数
       /// </summary>
       public int FreqCount;
       /// <summary>
       /// 起始频率
       /// </summary>
       public int StartFreq;
       /// <summary>
       /// 频段值
       /// </summary>
       public byte[] FrequencyList;
       /// <summary>
       /// 起始频率信道号
       /// </summary>
       public int StartFreqIndex;
       /// <summary>
       /// 终止频率信道号
       /// </summary>
       public int EndFreqIndex;


   }

   /// <summary>
   /// 桥接模式指定断网模式
   /// </summary>
   public class Gate_BufModeInfo
   {
       /// <summary>
       /// 查询信息
       /// </summary>
       public bool IsEnable;
       /// <summary>
       /// 离线数据个数
       /// </summary>
       public ushort OffLineDataCount;
   }

   /// <summary>
   /// RS485参数
   /// </summary>
   public class RS485Parameter
   {
       /// <summary>
       /// 波特率
       /// </summary>
       public BaudRate BaudRate;
       /// <summary>
       /// 设备地址
       /// </summary>
       public byte Address;
   }
   /// <summary>
   /// 桥接模式缓存数据
   /// </summary>
   public class Gate_RxdBuffData
   {
       /// <summary>
       /// 缓存数据个数
       /// </summary>
       public System.UInt16 TagNUM;
       /// <summary>
       /// 时间
       /// </summary>
       public System.DateTime Time;
       /// <summary>
       /// 光电开关通道值
       /// </summary>
       public Byte Chanel;
       /// <summary>
       /// 人流状态
       /// </summary>
       public Byte InOutState;
       /// <summary>
       /// EPC号
       /// </summary>
       public Byte[] EPC;
       /// <summary>
       /// PC
       /// </summary>
       public Byte[] PC;
       /// <summary>
       /// TID
       /// </summary>
       public Byte[] TID;
       /// <summary>
       /// 天线号
       /// </summary>
       public Byte Antenna;
       /// <summary>
       /// 信号强度
       /// </summary>
       public double RSSI;
   }
   /// <summary>
   /// 控制指定端口开启触发接收标签数据
   /// </summary>
   public class Gate_TriggerRxdDataStateParameter
   {
       /// <summary>
       /// 通道值
       /// </summary>
       public byte Channel;
       /// <summary>
       /// 开关标识
       /// </summary>
       public bool IsStart;
   }
   /// <summary>
   /// 设置Wiegand的连接参数
   /// </summary>
   public class Gate_WGParameter
   {
       /// <summary>
       /// 启用功能
       /// </summary>
       public enum WGEnable
       {
           /// <summary>
           /// disable is 0, so a new Gate_WGParameter starts disabled. The explicit values keep
           /// each number fixed if the declarations are reordered.
           /// </summary>
           disable = 0x00,
           enable = 0x01
       }
       /// <summary>
       /// 启用功能
       /// </summary>
       public WGEnable isenable;
       /// <summary>
       /// 连接格式
       /// </summary>
       public enum WGConnFormat
       {
           /// <summary>
           /// WG_26 is 0x00, the format a new Gate_WGParameter gets by default.
           /// </summary>
           WG_26 = 0x00,
           WG_34=0x01,
           WG_66=0x02
       }
       /// <summary>
       /// 连接格式
       /// </summary>
       public WGConnFormat format;
       /// <summary>
       /// 传输内容
       /// </summary>
       public enum TransContent
       {
           /// <summary>
           /// EPC_Tail is 0x00, the default transcontent.
           /// </summary>
           EPC_Tail = 0x00,
           TID_Tail = 0x01
       }
       /// <summary>
       /// 传输内容
       /// </summary>
       public TransContent transcontent;
   }
   /// <summary>
   /// 发送标签回传的自定义参数
   /// </summary>
   public class TagReportParameter
   {
       /// <summary>
       /// 控制发送重复次数设置
       /// </summary>
       public UInt16 repeatTime;
       /// <summary>
       /// 有效的 接受信号强度
       /// </summary>
       public Byte rssi;
   }

   /// <summary>
   /// 盘存参数
   /// </summary>
   public class InventoryParam
   {
       /// <summary>
       /// 参数类型
       /// </summary>
       public Byte ParamType = 0x01;
       /// <summary>
       /// 盘存模式
       /// </summary>
       public Byte inventoryMode = 1;
       /// <summary>
       /// session
       /// </summary>
       public SessionMode sessionMode = SessionMode.S0;
       /// <summary>
       /// a/b
       /// </summary>
       public TargetSide targetSide = TargetSide.A;
       /// <summary>
       /// 冲突算法系数
       /// </summary>
       public Byte q = 4;
       /// <summary>
       /// 重复次数
       /// </summary>
       public Byte repeatTimes = 1;
       /// <summary>
       /// 输出波特率
       /// </summary>
       public Byte bandRate = 2;
   }

   /// <summary>
   /// 天线的驻波比
   /// </summary>
   public class SWRParameter
   {
       /// <summary>
       /// 前向功率
       /// </summary>
       public UInt16 Forward;
       /// <summary>
       /// 后向功率
       /// </summary>
       public UInt16 Backward;
       /// <summary>
       /// 计算类型  0:根据发射功率计算  1:根据读到的标签信号强度
       /// </summary>
       public Byte CalcType;
       /// <summary>
       /// 驻波比
       /// </summary>
       public double SWR;
       /// <summary>
       /// 回波损耗
       /// </summary>
       public double ReturnLoss;
   }

   /// <summary>
   /// Plain holder with no validation. Its fields are not derived from each other here; for
   /// example, MAC_Str is not built from reader_MAC.
   /// </summary>
   public class ReaderServerInfo
   {
       public String target_IP;
       public Int32 target_Port;
       /// <summary>
       /// Int32 allows any value; nothing here restricts it to 0 or 1.
       /// </summary>
       public Int32 work_Mode;//0:TCP 1:UDP
       public String reader_IP;
       public String reader_GateWay;
       public Int32 reader_Port;
       /// <summary>
       /// Each instance gets its own six-byte array, so instances never share MAC storage.
       /// </summary>
       public byte[] reader_MAC = new byte[6];
       public string MAC_Str;
       /// <summary>
       /// Starts null until assigned.
       /// </summary>
       public byte[] receiveBuf;
   }

}
