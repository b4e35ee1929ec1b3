/*
 * Defines the WGParameter holder and the config and query messages that carry it. MsgWGParamConfig
 * writes the three enum fields as one byte each, in the order enable, format, content.
 * MsgWGParamQuery reads them back from the same three offsets. The first byte of the config reply
 * is its result code, mapped to Success when zero.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    public class WGParameter
    {
        /// <summary>
        /// Enum values are the bytes sent on the wire: disable is 0 and enable is 1, because the
        /// members have no explicit values.
        /// </summary>
        public enum WGEnable
        {
            disable,
            enable,
        };

        /// <summary>
        /// WG_26, WG_34 and WG_66 go on the wire as 0, 1 and 2.
        /// </summary>
        public enum WGConnFormat
        {
            WG_26,
            WG_34,
            WG_66,
        };

        public enum TransContent
        {
            EPC_Tail,
            TID_Tail,
        };

        public WGEnable isenable;
        public WGConnFormat format;
        public TransContent transcontent;

        public WGParameter() { }
    }

    class MsgWGParamConfig : BaseMessage
    {
        #region Constructors

        /// <summary>
        /// 构造设置参数消息
        /// </summary>
        public MsgWGParamConfig(WGParameter wgParam)
        {
            msgBody = new byte[3];
            int index = 0;
            // Each enum is cast to one byte. This index order must match the offsets read in
            // MsgWGParamQuery.
            msgBody[index] = (byte)wgParam.isenable;
            index++;
            msgBody[index] = (byte)wgParam.format;
            index++;
            msgBody[index] = (byte)wgParam.transcontent;            
        }

        #endregion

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
                if (this.msgBody == null)
                    return null;

                return new ReceivedInfo(this.msgBody);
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
                    byte result = 0;
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }

    class MsgWGParamQuery : BaseMessage
    {
        public MsgWGParamQuery()
        {

        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null)
                    return null;

                return new ReceivedInfo(this.msgBody);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {

            }

            public WGParameter wgparam
            {
                get
                {
                    WGParameter param = new WGParameter();
                    // A reply shorter than three bytes returns a WGParameter with every field at
                    // its zero value: disable, WG_26 and EPC_Tail.
                    if (buff.Length >= 3)
                    {                       
                        // The casts do no validation, so a byte such as 5 gives an enum value with
                        // no named member instead of an error.
                        param.isenable = (WGParameter.WGEnable)buff[0];
                        param.format = (WGParameter.WGConnFormat)buff[1];
                        param.transcontent = (WGParameter.TransContent)buff[2];
                    }

                    return param;
                }
            }
        }
    }
}
