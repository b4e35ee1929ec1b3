/*
 * Defines a request with no body and a reply parser that turns the first four reply bytes into a
 * parameter dictionary, in the fixed order baseband rate, Q, session, flag.
 */
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgEpcBasebandParameterQuery : BaseMessage 
    {
        public MsgEpcBasebandParameterQuery() 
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

            public Dictionary<EpcBasebandParam, byte> ParamList
            {
                get
                {
                    Dictionary<EpcBasebandParam, byte> result = new Dictionary<EpcBasebandParam, byte>();
                    // A reply shorter than four bytes yields an empty dictionary rather than a
                    // partial one, and bytes after the fourth are ignored; a new dictionary is
                    // built on every read.
                    if (buff.Length < 4)
                        return result;
                    result.Add(EpcBasebandParam.BasebandRate, buff[0]);
                    result.Add(EpcBasebandParam.Q, buff[1]);
                    result.Add(EpcBasebandParam.Session, buff[2]);
                    result.Add(EpcBasebandParam.Flag, buff[3]);
                    return result;
                }
            }
        }
    }
}
