/*
 * Packs a Gen2Param into a bit-field body, using the layout MsgGen2ParamQuery unpacks. StatusCode
 * comes from the Result flag of ReceivedInfo.
 */
namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgGen2ParamConfig : BaseMessage
    {
        public MsgGen2ParamConfig(Gen2Param gen2Param)
            : base()
        {
            // Eight bytes are sent, but only bytes 0 to 3 are filled; bytes 4 to 7 stay 0.
            msgBody = new byte[8];
            // Byte 0 holds Select_Target in bits 7-5, Select_Action in bits 4-2, the truncate flag
            // in bit 1 and auto-Q in bit 0. For example, target 1, action 2, truncate on and
            // auto-Q off give 0x20 + 0x08 + 2 = 0x2A.
            msgBody[0] = (byte)((gen2Param.Select_Target<<5) + (gen2Param.Select_Action<<2) + (gen2Param.Select_IsTruncate? 2:0) + (gen2Param.IsAutoQ?1:0));
            // StartQ goes in the high nibble and MinQ in the low nibble. Fields are added, not
            // masked, so each value must fit its bits.
            msgBody[1] = (byte)((gen2Param.StartQ << 4) + gen2Param.MinQ);
            msgBody[2] = (byte)((gen2Param.MaxQ << 4) + (gen2Param.Query_DR<<3) + (gen2Param.Query_M << 1) + (gen2Param.Query_TRext));
            msgBody[3] = (byte)((gen2Param.Query_Sel<<6) + (gen2Param.Query_Session << 4) + (gen2Param.Query_Target << 3) + (gen2Param.LinkFrequency));
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (ReceivedMessage.Result)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                this.statusCode = value;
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

        public new class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { 
            }

            public bool Result
            {
                get
                {
                    bool res = false;
                    if (buff.Length < 1) return res;
                    res = (buff[0] == 1);
                    return res;
                }
            }
        }
    }
}
