/*
 * Builds a kill request whose body is only the kill password, and checks the reply through a
 * result code whose position depends on the payload length. The constructor keeps the parameter
 * object and hooks handlers onto OnExecuting and OnExecuted, which read its Antenna mask when the
 * message runs. StatusCode gives Timeout without reply data and Success only when ConfigResult is
 * zero.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class KillTag : BaseMessage {
        KillTagParameter killParam;

        public KillTag()
        {
        }

        public KillTag(KillTagParameter killParam)
        {
            this.killParam = killParam;
            // A null password gives an empty body; a 4-byte password gives a 4-byte body copied
            // from index 0.
            int dataLen = 0;
            if (killParam.KillPassword != null) dataLen += killParam.KillPassword.Length;
            int p = 0;
            this.msgBody = new byte[dataLen];
            if (killParam.KillPassword != null)
                Array.Copy(killParam.KillPassword, 0, msgBody, p, killParam.KillPassword.Length);
            // Handlers are attached per instance, so only messages built with a parameter object
            // have them; the parameterless constructor attaches none.
            OnExecuting += new EventHandler(KillTag_OnExecuting);
            OnExecuted += new EventHandler(KillTag_OnExecuted);
        }
        void KillTag_OnExecuting(object sender, EventArgs e)
        {
            // The sender is cast to Reader, so raising this event with any other sender throws
            // InvalidCastException.
            Reader mReader = (Reader)sender;
            // Each test overwrites ref_id, so the highest set bit of the mask wins. A mask of 0x05
            // gives 2, and a mask of 0 leaves 0.
            byte ref_id = 0;
            if ((killParam.Antenna & 0x01) > 0) ref_id = 0;
            if ((killParam.Antenna & 0x02) > 0) ref_id = 1;
            if ((killParam.Antenna & 0x04) > 0) ref_id = 2;
            if ((killParam.Antenna & 0x08) > 0) ref_id = 3;
            if ((killParam.Antenna & 0x10) > 0) ref_id = 4;
            if ((killParam.Antenna & 0x20) > 0) ref_id = 5;
            if ((killParam.Antenna & 0x40) > 0) ref_id = 6;
            if ((killParam.Antenna & 0x80) > 0) ref_id = 7;
         }

        void KillTag_OnExecuted(object sender, EventArgs e)
        {

        }


        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                // 0x00 means success; payloads of two or three bytes give 0x10 and so are Failed.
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
                // Each read parses rxData into a new ReceivedInfo, so StatusCode builds two of
                // them per check.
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


            public ReceivedInfo(byte[] buff) : base(buff){}
           

            /// <summary>
            /// 操作结果.0x00操作成功;0x01不支持指令/密码错误/参数错误或参数不支持;0x02操作失败/0x11销毁失败：硬件出错
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    // A one-byte payload is a plain code, and longer payloads carry the code three
                    // bytes from the end. For example, a 20-byte payload reads index 17. Other
                    // lengths give 0x10, which is not success.
                    byte v = 0x10;
                    if (buff.Length == 1)
                    {
                        v = buff[0];
                    }
                    else if (buff.Length > 3) {
                        v = buff[buff.Length - 3];
                    }
                    return v;
                }
            }
           

        }

    }
}
