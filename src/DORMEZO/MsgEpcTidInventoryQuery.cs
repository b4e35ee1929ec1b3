/*
 * Sends a two-byte all-zero body to ask for the mode set by MsgEpcTidInventoryConfig and reads two
 * flags from the reply; it keeps the base class's StatusCode.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MsgEpcTidInventoryQuery : BaseMessage {
        public MsgEpcTidInventoryQuery() {
            msgBody = new byte[2];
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
                    if(buff.Length >= 1)
                        ret = buff[0] == 0x01;
                    return ret;
                }
            }

            public bool IsEnable {
                get {
                    bool ret = false;
                    // Each flag is true only when its byte is exactly 0x01; a body too short to
                    // hold that byte gives false.
                    if(buff.Length >= 2)
                        ret = buff[1] == 0x01;
                    return ret;
                }
            }
        }
    }
}
