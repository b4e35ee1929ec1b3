/*
 * Asks for the trigger frame of one protocol, sending the protocol byte as the body. In the reply,
 * byte 0 is skipped, byte 1 is the protocol and every byte after it becomes ConfigData.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_TriggerFrameQuery : BaseMessage
    {
        public Gate_TriggerFrameQuery(byte protocol)
        {
            msgBody = new byte[1];
            msgBody[0] = protocol;
        }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);
                if (data == null)
                    return null;
                else
                    return new ReceivedInfo(data);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }
            public ReaderAPI.EntityClass.Gate_TriggerFrameParameter Gate_TriggerFrameParam
            {
                get
                {
                    Gate_TriggerFrameParameter param = null;
                    // At least three bytes are needed. A reply with a protocol but no config bytes
                    // therefore gives null rather than an empty ConfigData. A 10-byte reply yields
                    // 8 config bytes.
                    if (buff.Length > 2)
                    {
                        param = new Gate_TriggerFrameParameter();
                        param.Protocol = buff[1];
                        param.ConfigData = new byte[buff.Length - 2];
                        Array.Copy(buff, 2, param.ConfigData, 0, param.ConfigData.Length);
                    }
                    return param;
                }
            }
        }
    }
}
