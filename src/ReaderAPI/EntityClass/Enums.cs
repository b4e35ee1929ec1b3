namespace ReaderAPI.EntityClass
{
    /// <summary>
    /// 标签存储区 (值即线上的存储区号)
    /// </summary>
    public enum MemoryBank
    {
        EPCMemory = 1,
        TIDMemory = 2,
        UserMemory = 3,
        EAS = 4
    }

    /// <summary>
    /// 基带参数 (值即线上的参数号; CRP 发 RF_ProfileIndex..RF_Link, GXP 发 Q..S)
    /// </summary>
    public enum EpcBasebandParam
    {
        RF_ProfileIndex = 0,
        BasebandRate = 1,
        Q = 2,
        Session = 3,
        Flag = 4,
        S = 5,
        RF_Link = 6,
        Mode,
        Repeat,
        ParamType
    }

    /// <summary>
    /// 频段
    /// </summary>
    public enum FrequencyArea
    {
        CN1,
        CN2,
        CN3,
        FCC,
        ETSI,
        JP,
        CUSTOM
    }

    /// <summary>
    /// 盘点Session
    /// </summary>
    public enum SessionMode
    {
        S0,
        S1
    }

    /// <summary>
    /// 盘点目标面
    /// </summary>
    public enum TargetSide
    {
        A
    }

    /// <summary>
    /// 过滤方式
    /// </summary>
    public enum FilterMode
    {
        Mode_NULL
    }

    /// <summary>
    /// 锁定类型
    /// </summary>
    public enum LockType
    {
        UnLock,
        Lock,
        PermanentUnLock,
        PermanentLock
    }

    /// <summary>
    /// 锁定区域
    /// </summary>
    public enum LockMemory
    {
        KillPassword,
        AccessPassword,
        EPC,
        TID,
        User
    }

    /// <summary>
    /// 网络工作模式
    /// </summary>
    public enum NetWorkMode
    {
        TcpServer
    }
}
