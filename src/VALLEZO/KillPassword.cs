/*
 * Checks the reader's reply to a kill-password command by its first payload byte; this class
 * builds no request body. Success needs a reply whose first byte is zero, and Timeout means no
 * reply data is held.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class KillPassword : BaseMessage {
        WriteTagParameter writeParam;

        public KillPassword()
        {
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                // Missing reply data gives Timeout, while a reply without an extractable payload
                // makes ReceivedMessage null and gives Failed.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Each read parses rxData afresh into a new ReceivedInfo.
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            MemoryBank memoryBank;
            internal RxdTagData TagData;

            int tagCount = 0;
            int readCount = 0;

            List<RxdTagData> lst = new List<RxdTagData>();


            public ReceivedInfo(byte[] buff) : base(buff) { }
         
            /// <summary>
            /// 操作结果.0x00操作成功
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // A zero-length payload also reads as 0 and so as Success.
                    byte v = 0;
                    if (buff.Length >= 1)
                    {
                        v = buff[0];
                    }
                    return v;
                }
            }
           
        }


    }
}
