/*
 * Defines a message with no body of its own whose constructor clears the inherited isReturn flag.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgReaderReset : BaseMessage
    {
        public MsgReaderReset() 
        {
            isReturn = false;
        }
    }
}
