/*
 * Sends and reads per-antenna power as a flat list of antenna and power byte pairs. MsgPowerConfig
 * writes each dictionary entry as two bytes and judges the reply by its first byte, with 0x00
 * meaning Success. MsgPowerQuery sends no body and rebuilds the dictionary from the reply's pairs.
 */
using System.Collections.Generic;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgPowerConfig:BaseMessage
    {
        public MsgPowerConfig(Dictionary<byte, byte> powerList)
        {
            // Two bytes go out per entry, in the order the dictionary enumerates its keys; for
            // example, {1: 30, 2: 25} can give 01 1E 02 19. An empty dictionary gives an empty
            // body.
            msgBody = new byte[powerList.Count * 2];
            int j = 0;
            foreach (byte antenna in powerList.Keys)
            {
                msgBody[j++] = antenna;
                msgBody[j++] = powerList[antenna];
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout while no reply data exists; otherwise the computed outcome is stored in
                // statusCode.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (this.ReceivedMessage.ConfigResult == 0x00)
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
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (this.buff.Length >= 1)
                    {
                        result = this.buff[0];
                    }
                    return result;
                }
            }
        }
    }

    class MsgPowerQuery : BaseMessage
    {
        public MsgPowerQuery()
        { }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public Dictionary<byte,byte> PowerList
            {
                get
                {
                    Dictionary<byte, byte> result = new Dictionary<byte, byte>();
                    // The loop stops before a trailing odd byte, so 01 1E 02 gives only {1: 30}.
                    // An antenna byte that appears twice makes Add throw ArgumentException.
                    for (int i = 0; i + 1 < buff.Length; i += 2)
                    {
                        result.Add(buff[i], buff[i + 1]);
                    }
                    return result;
                }
            }
        }
    }
}
