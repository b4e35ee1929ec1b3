/*
 * Query whose ReceivedInfo decodes a power report. Byte 0 holds the flags read by IsOpen and
 * IsSave, then five-byte records per antenna fill PowerList. PowerInfo is the plain pair of read
 * and write power values that each record yields.
 */
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgPowerQuery : BaseMessage
    {
        public MsgPowerQuery()
            : base()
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

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            public bool IsOpen
            {
                get
                {
                    bool result = false;
                    if (buff == null || buff.Length < 1) return result;
                    // A clear bit 0 means open, the inverse of the bit MsgPowerConfig sets when
                    // isOpen is false.
                    result = !((buff[0] & 0X01) > 0);
                    return result;
                }
            }

            public bool IsSave
            {
                get
                {
                    bool result = false;
                    if (buff == null || buff.Length < 1) return result;
                    result = ((buff[0] & 0X02) > 0);
                    return result;
                }
            }

            // [AntennaNO] [read power MSB] [read power LSB] [write power MSB] [write power LSB]
            // if AntennaNO == 0 valid for all antenna
            public Dictionary<byte, PowerInfo> PowerList
            {
                get
                {
                    Dictionary<byte, PowerInfo> list = new Dictionary<byte, PowerInfo>();
                    // Records start at offset 1 and step by five, so a buffer of 1 + 5n bytes
                    // yields n records.
                    for (int i = 1; i < buff.Length; i = i + 5)
                    {
                        PowerInfo powerinfo = new PowerInfo();
                        powerinfo.ReadPower = (ushort)((buff[i + 1] << 8) + buff[i + 2]);
                        powerinfo.WritePower = (ushort)((buff[i + 3] << 8) + buff[i + 4]);
                        // An antenna 0 record is copied to keys 1 to 4 only where those keys are
                        // still free, so an earlier per-antenna record wins over it. The same
                        // PowerInfo object is shared by every key it fills.
                        if (buff[i] == 0)
                        {
                            for(byte j=1;j<=4;j++)
                            { 
                                if(!list.ContainsKey(j))
                                    list.Add(j, powerinfo);
                            }
                        }
                        else
                        {
                            // When an antenna number repeats, the first record is kept and later
                            // ones are dropped.
                            if(!list.ContainsKey(buff[i]))
                                list.Add(buff[i], powerinfo);
                        }
                    }
                    return list;
                }
            }
        }
    }

    public class PowerInfo
    {
        public ushort ReadPower;
        public ushort WritePower;

        public PowerInfo()
        { 
        }
    }
}
