/*
 * Wraps the reader's error notification frame and exposes its first two body bytes as a hex string
 * built by Util.ConvertByteArrayToHexString.
 */
using ReaderAPI.EntityClass;
using System;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class RXDErrMsg : BaseMessageNotification {
        public RXDErrMsg() {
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

            public string ErrCode {
                get {
                    byte[] data = new byte[2];
                    // A body shorter than two bytes converts two zero bytes instead.
                    if(buff.Length >= 2)
                        System.Array.Copy(buff, 0, data, 0, 2);
                    return Util.ConvertByteArrayToHexString(data);
                }
            }
        }
    }
}
