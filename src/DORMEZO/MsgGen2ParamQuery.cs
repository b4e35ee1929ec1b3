/*
 * Query whose ReceivedInfo unpacks the reader's Gen2 settings into a Gen2Param. Gen2Param is a
 * plain field holder that MsgGen2ParamConfig packs back into the same bit layout.
 */
using ReaderAPI;


namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgGen2ParamQuery : BaseMessage
    {
        public MsgGen2ParamQuery()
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

            public Gen2Param Gen2Param
            {
                get
                {
                    Gen2Param param = null;
                    // A null buffer, or one shorter than eight bytes, yields null. Only bytes 0 to
                    // 3 are decoded.
                    if (buff != null && buff.Length >= 8)
                    { 
                        param = new Gen2Param();
                        // Each field is shifted down and masked to its width. For example, 0x2A in
                        // byte 0 gives Select_Target 1, Select_Action 2, Select_IsTruncate true
                        // and IsAutoQ false.
                        param.Select_Target = (byte)((buff[0] >> 5) & 0X07);
                        param.Select_Action = (byte)((buff[0] >> 2) & 0X07);
                        param.Select_IsTruncate = ((buff[0] & 0X02) > 0);
                        param.IsAutoQ = ((buff[0] & 0X01) > 0);
                        param.StartQ = (byte)((buff[1] >> 4) & 0X0F);
                        param.MinQ = (byte)(buff[1] & 0X0F);
                        param.MaxQ = (byte)((buff[2] >> 4) & 0X0F);
                        // Byte 2 holds MaxQ in the high nibble, Query_DR in bit 3, Query_M in bits
                        // 2-1 and Query_TRext in bit 0.
                        param.Query_DR = (byte)((buff[2] >> 3) & 0X01);
                        param.Query_M = (byte)((buff[2] >> 1) & 0X03);
                        param.Query_TRext = (byte)(buff[2] & 0X01);
                        // Byte 3 holds Query_Sel in bits 7-6, Query_Session in bits 5-4,
                        // Query_Target in bit 3 and LinkFrequency in bits 2-0.
                        param.Query_Sel = (byte)((buff[3] >> 6) & 0X03);
                        param.Query_Session = (byte)((buff[3] >> 4) & 0X03);
                        param.Query_Target = (byte)((buff[3] >> 3) & 0X01);
                        param.LinkFrequency = (byte)(buff[3] & 0X07);
                    }
                    return param;
                }
            }
        }
    }

    /// <summary>
    /// Field widths are fixed only by the masks above and the shifts in MsgGen2ParamConfig, so
    /// values must fit those widths to round-trip.
    /// </summary>
    public class Gen2Param
    {
        public byte Select_Target;
        public byte Select_Action;
        public bool Select_IsTruncate;

        public bool IsAutoQ;
        public byte StartQ;
        public byte MinQ;
        public byte MaxQ;

        public byte Query_DR;
        public byte Query_M;
        public byte Query_TRext;
        public byte Query_Sel;
        public byte Query_Session;
        public byte Query_Target;
        public byte LinkFrequency;

        public Gen2Param()
        { 
        }
    }
}
