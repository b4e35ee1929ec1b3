/*
 * Wraps the reply to a user-data read and exposes only its first payload byte, as an error code.
 */
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class ReadUserdata : BaseMessage {
        public ReadUserdata() {
        }

        public ReceivedInfo ReceivedMessage {
            get {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo {
            public ReceivedInfo(byte[] buff) : base(buff) { }

            public byte ErrCode {
                get {
                    // An empty payload yields 0, the same value a zero first byte gives.
                    byte v = 0;
                    if (buff.Length >= 1)
                        v = buff[0];
                    return v;
                }
            }
        }


    }

}
