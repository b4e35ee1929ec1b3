using System;

namespace ReaderAPI
{
    /// <summary>
    /// Handler for buffered gate data. The gateName string is passed along with each
    /// Gate_RxdBuffData record.
    /// </summary>
    public delegate void GateRxdBuffDataReceivedHandle(String gateName, ReaderAPI.EntityClass.Gate_RxdBuffData tagData);
}

namespace ReaderAPI.EntityClass
{
    /// <summary>
    /// 过滤参数
    /// </summary>
    public class FilterParameter
    {
        /// <summary>
        /// 信号衰减门限
        /// </summary>
        public int rssi = 0;
        /// <summary>
        /// 滤波间隔时间
        /// </summary>
        public int interval = 0;
        /// <summary>
        /// 过滤方式
        /// </summary>
        public FilterMode filterMode = FilterMode.Mode_NULL;
        /// <summary>
        /// 过滤字符串
        /// </summary>
        public string filterStr = "";
    }
}
