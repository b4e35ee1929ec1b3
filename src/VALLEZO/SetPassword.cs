/*
 * Judges the reply to a set-password command by its first payload byte, with zero meaning Success;
 * this class builds no request body.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class SetPassword : BaseMessage {
        WriteTagParameter writeParam;

        public SetPassword()
        {
        }



        void WriteTag_OnExecuting(object sender, EventArgs e)
        {
         }

         void WriteTag_OnExecuted(object sender, EventArgs e)
        {
          }



        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout is returned directly, and every other read recomputes Success or Failed
                // from the payload, so values stored through the setter do not survive a read.
                if (rxData == null) return MsgStatusCode.Timeout;
                // ReceivedMessage is read twice, and each read parses the payload into a new
                // object.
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
                // Null when there is no payload; StatusCode then gives Failed.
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
           


            public byte ConfigResult
            {
                get
                {
                    // An empty payload reads as 0, and since StatusCode counts 0 as Success, a
                    // reply with no payload bytes still passes.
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
