/*
 * Reads the work reader setting back as raw bytes and leaves their meaning to the caller.
 * ConfigParam is every reply byte after byte 0, copied into a new array. It is null for a reply of
 * one byte or less.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_WorkReaderQuery : BaseMessage
    {
        public Gate_WorkReaderQuery()
        {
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
            public byte[] ConfigParam
            {
                get
                {
                    byte[] param = null;
                    if (buff.Length > 1)
                    {
                        param = new byte[buff.Length-1];
                        Array.Copy(buff,1,param,0,param.Length);
                    }
                    return param;
                }
            }
        }
    }
}
