/*
 * Declares a client type that adds no members of its own, so all its behavior comes from the
 * NetSocket base class.
 */
using System.Timers;

namespace ReaderAPI.Communication
{
    class TcpClient : NetSocket
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TcpClient()
            : base()
        {

        }
    }
}
