namespace ReaderAPI.Protocol.GXP
{
    /// <summary>
    /// 读写器复位指令类
    /// </summary>
    class MsgReaderReset : BaseMessage
    {
        /// <summary>
        /// 构造读写器复位指令
        /// </summary>  
        public MsgReaderReset()
        {
            // A reset expects no reply, so isReturn is false.
            isReturn = false;
        }

    }
}
