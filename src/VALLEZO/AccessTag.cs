/*
 * Builds a request whose body is a mode byte, then the EPC length, then the EPC bytes. It judges
 * the reader's reply by the first payload byte. StatusCode returns Timeout while no reply data is
 * held; otherwise it parses the payload through ReceivedMessage and gives Success only when
 * ConfigResult is zero.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class AccessTag : BaseMessage {

        public AccessTag()
        {
        }

        public AccessTag(byte mode, byte[] epc)
        {
            // Two header bytes plus the EPC. A null EPC leaves a two-byte body whose length byte
            // stays zero; a 12-byte EPC gives a 14-byte body.
            int dataLen = 2;
            if (epc != null) dataLen += epc.Length;

            this.msgBody = new byte[dataLen];
            msgBody[0] = mode;
            if (epc != null)
            {
                msgBody[1] =(byte)epc.Length;
                Array.Copy(epc, 0, msgBody, 2, epc.Length);
            }


        }



        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                // ReceivedMessage is read twice here, and each read parses rxData into a new
                // ReceivedInfo.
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
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
          
            /// <summary>
            /// 操作结果.0x00操作成功;0x01不支持指令/密码错误/参数错误或参数不支持;0x02操作失败
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // An empty payload yields 0, which StatusCode counts as Success.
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
