/*
 * Turns a dictionary of baseband parameters into a request body and reads a one-byte result from
 * the reply. Each entry becomes two bytes, the parameter's enum value followed by its setting, in
 * the dictionary's enumeration order. StatusCode maps a result of 0 to Success, any other value to
 * Failed, and a missing reply to Timeout.
 */
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgEpcBasebandParameterConfig : BaseMessage 
    {
        public MsgEpcBasebandParameterConfig(Dictionary<EpcBasebandParam, byte> paramList) 
        {
            msgBody = new byte[paramList.Count * 2];
            int i = 0;
            foreach (var key in paramList.Keys)
            {
                // The key is narrowed to a byte for the wire and cast back to look up its value,
                // so each parameter's enum value must fit in one byte; two entries give a
                // four-byte body.
                byte cmd = (byte)key;
                msgBody[i] = cmd;
                i++;
                msgBody[i] = paramList[(EpcBasebandParam)cmd];
                i++;
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage.ConfigResult == 0)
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
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff)
            {
            }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    if (buff.Length < 1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }
        }
    }
}
