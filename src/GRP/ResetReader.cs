/*
 * Sends a reset command with isReturn set to false and no body set.
 */
namespace ReaderAPI.Protocol.GRP
{
    /// <summary>
    /// 重启阅读器命令    
    /// </summary>
    internal class ResetReader : BaseMessage
    {
        public ResetReader()
            : base()
        {
            isReturn = false;
        }
    }
}
