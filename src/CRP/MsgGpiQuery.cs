/*
 * Defines a request with no body and a reply parser that reads the reply as consecutive two-byte
 * pairs of port number and level.
 */
using System.Collections.Generic;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgGpiQuery : BaseMessage
    {
        public MsgGpiQuery() 
        {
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

            public List<GpioParameter> GpiParams
            {
                get
                {
                    List<GpioParameter> result = new List<GpioParameter>();
                    int i = 0;
                    while (i < buff.Length)
                    {
                        GpioParameter param = new GpioParameter();
                        // Ports are numbered from 1 on the wire and from 0 in GpioPort, so a byte
                        // of 1 becomes Port1; MsgGpoConfig adds the same offset back when sending.
                        param.Port = (GpioParameter.GpioPort)(buff[i] - 1);
                        // The pre-increment moves to the level byte, and the i++ below steps to
                        // the next pair.
                        param.Level = (GpioParameter.GpioLevel)buff[++i];
                        result.Add(param);
                        i++;
                    }
                    return result;
                }
            }
        }
    }
}
