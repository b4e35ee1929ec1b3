/*
 * Reads the EAS setting back as an EasParameter. The reply must be at least two bytes long for any
 * object to be returned, and byte 1 holds the state. Only state 1 in a reply of exactly 27 bytes
 * fills in the time, EPC and mask.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_EasQuery : BaseMessage
    {
        public Gate_EasQuery()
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
            public ReaderAPI.EntityClass.EasParameter EasParam
            {
                get
                {
                    ReaderAPI.EntityClass.EasParameter param = null;
                    if (buff.Length >= 2)
                    {
                        param = new ReaderAPI.EntityClass.EasParameter();
                        // State 2 leaves the new object at its defaults. So does any other state,
                        // and so does state 1 with a length other than 27.
                        if (buff[1] == 2)
                        { }
                        else if (buff[1] == 1 && buff.Length == 27)
                        {
                            param.Enable = true;
                            param.Time = buff[2];
                            // In the 27-byte reply, byte 2 is the time, bytes 3–14 are the EPC and
                            // bytes 15–26 are the mask: 3 + 12 + 12 = 27.
                            Array.Copy(buff, 3, param.EPC, 0, 12);
                            Array.Copy(buff, 15, param.Mask, 0, 12);
                        }
                    }
                    return param;
                }
            }
        }
    }
}
