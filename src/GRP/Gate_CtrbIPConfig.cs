/*
 * Sends the byte form of a Gate_IpParameter as the request body and reads back the reader's
 * one-byte configuration result from the reply.
 */
using System;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_CtrbIPConfig : BaseMessage
    {
        public Gate_CtrbIPConfig(Gate_IpParameter ipParam)
        {
            byte[] param = ipParam.getData();

            // Copies the parameter bytes, so later changes to the array returned by getData do not
            // alter this message's body.
            msgBody=new byte[param.Length];
            Array.Copy(param,0, msgBody, 0, param.Length);
        }

        public new ReceivedInfo ReceivedMessage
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
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// 读写器配置结果，0x00成功，0xXX失败
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // An empty body gives 0, the same value as success; ReceivedMessage never
                    // passes an empty body, because getRxMessageData returns null then.
                    if (buff.Length < 1)
                    {
                    }
                    else
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }
}
