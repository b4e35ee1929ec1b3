/*
 * Builds the two-byte command that switches an inventory mode on or off, optionally saving the
 * setting, and turns the reader's one-byte answer into a status through StatusCode.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgEpcTidInventoryConfig : BaseMessage {
        public MsgEpcTidInventoryConfig(bool isEnable,bool isSave) {
            msgBody = new byte[2];
            // The save flag goes first and the enable flag second, the reverse of the parameter
            // order.
            msgBody[0] = (byte)(isSave ? 1 : 0);
            msgBody[1] = (byte)(isEnable ? 1 : 0);
        }

        public override MsgStatusCode StatusCode {
            get {
                if(rxData == null)
                    return MsgStatusCode.Timeout;

              // With a reply present, Success needs the first body byte to be exactly 0x01.
              statusCode=  ReceivedMessage.Result?MsgStatusCode.Success:MsgStatusCode.Failed;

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

        public class ReceivedInfo : Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }

            public bool Result {
                get {
                    bool ret = false;
                    // An empty body counts as failure.
                    if(buff.Length >= 1)
                        ret = buff[0] == 0x01;
                    return ret;
                }
            }
        }
    }
}
