/*
 * Builds a stop command with no body of its own and clears isReturn; StatusCode gives Timeout when
 * no reply arrived and otherwise Success only if the reply's first byte is 0x01.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgStop : BaseMessage {
        public MsgStop() {
            // Both MsgTagInventory constructors clear isReturn the same way, while
            // MsgTagInventory_Single does not.
            isReturn = false;
        }

        public override MsgStatusCode StatusCode {
            get {
                if(rxData == null)
                    return MsgStatusCode.Timeout;

                statusCode = ReceivedMessage.Result ? MsgStatusCode.Success : MsgStatusCode.Failed;

                return statusCode;
            }

            set {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage {
            get {
                if(msgBody == null)
                    return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }

            public bool Result {
                get {
                    bool ret = false;
                    if(buff.Length >= 1)
                        ret = buff[0] == 0x01;
                    return ret;
                }
            }
        }
    }
}
