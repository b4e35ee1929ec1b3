namespace ReaderAPI.Communication
{
    /// <summary>
    /// Holds identifying data for one USB device. All four properties can be set freely and start
    /// as 0 or null.
    /// </summary>
    public sealed class UsbHandle
    {
        /// <summary>
        /// Vid
        /// </summary>
        public int vid
        {
            set;
            get;
        }
        /// <summary>
        /// Pid
        /// </summary>
        public int pid
        {
            set;
            get;
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string descript
        {
            set;
            get;
        }
        /// <summary>
        /// 设备路径
        /// </summary>
        public string guid
        {
            set;
            get;
        }
    }
}
