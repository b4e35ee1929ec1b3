/*
 * Sets the trigger frame for one protocol and reads back a one-byte result. The body is the
 * protocol byte followed by ConfigData copied as-is, so its length is 1 plus the data length. A
 * null ConfigData sends just the protocol byte.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_TriggerFrameConfig : BaseMessage
    {
        public Gate_TriggerFrameConfig(Gate_TriggerFrameParameter param)
        {
            int len = 1;
            if (param.ConfigData != null)
                len += param.ConfigData.Length;
            msgBody = new byte[len];
            // Gate_TriggerFrameQuery reads the same layout back, shifted one byte later.
            msgBody[0] = param.Protocol;
            if (param.ConfigData != null)
                Array.Copy(param.ConfigData, 0, msgBody, 1, param.ConfigData.Length);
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
            public byte ConfigResult
            {
                get
                {
                    // An empty reply gives 0.
                    byte value = 0;
                    if (buff.Length >= 1)
                    {
                        value = buff[0];
                    }
                    return value;
                }
            }
        }
    }
}
