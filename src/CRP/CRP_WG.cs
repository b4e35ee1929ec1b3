/*
 * Sets and queries the reader's WG output settings over CRP. Both directions use one three-byte
 * layout: enable flag, connection format, then transmitted content. MsgWGParamConfig packs a
 * WGParameter into that layout and derives its status from the first reply byte. MsgWGParamQuery
 * unpacks the same three bytes back into a WGParameter. Because the byte order matches in both, a
 * queried value can be sent back unchanged.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    public class WGParameter
    {
        /// <summary>
        /// Fields left unset keep their zero members: disable, WG_26 and EPC_Tail.
        /// </summary>
        public WGEnable isenable;
        public WGConnFormat format;
        public TransContent transcontent;
        public enum WGEnable
        {
            disable = 0,
            enable = 1,
        }
        public enum WGConnFormat
        {
            WG_26 = 0x00,
            WG_34 = 0x01,
            WG_66 = 0x02,
        }
        public enum TransContent
        {
            EPC_Tail = 0x00,
            TID_Tail = 0x01,
        }
    }

    class MsgWGParamConfig : BaseMessage
    {
        public MsgWGParamConfig(WGParameter wgParam)
        {
            // This byte order must match the decoder in MsgWGParamQuery.wgparam: enable flag at 0,
            // format at 1, content at 2.
            msgBody = new byte[3];
            int index = 0;
            msgBody[index] = (byte)wgParam.isenable;
            index++;
            msgBody[index] = (byte)wgParam.format;
            index++;
            msgBody[index] = (byte)wgParam.transcontent;
        }

        //统一设置、得到消息状态
        public override MsgStatusCode StatusCode
        {
            get
            {
                // A missing reply reports Timeout without storing it. Any present reply recomputes
                // and stores statusCode, so a value given to the setter is replaced on the next
                // read.
                if (rxData == null) //超时
                    return MsgStatusCode.Timeout;
                else
                {
                    // A zero first byte means success and any other byte means failure.
                    // ConfigResult yields 0 for an empty buffer, so an empty reply also counts as
                    // success.
                    if (ReceivedMessage.ConfigResult == 0)
                        statusCode = MsgStatusCode.Success;
                    else
                        statusCode = MsgStatusCode.Failed;
                    return statusCode;
                }
            }
            set { statusCode = value; }
        }

        //返回查询结果
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                else
                    return new ReceivedInfo(msgBody);
            }
        }

        #region 返回数据格式定义

        public class ReceivedInfo : Core.ReceivedInfo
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
                    // This check guards the empty buffer, which returns 0 instead of throwing.
                    if (!(buff.Length < 1))
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }
        
        #endregion
    }

    class MsgWGParamQuery : BaseMessage
    {
        public MsgWGParamQuery()
        {
        }

        //返回查询结果
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                else
                    return new ReceivedInfo(msgBody);
            }
        }

        #region 返回数据格式定义

        public class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public WGParameter wgparam
            {
                get
                {
                    WGParameter result = new WGParameter();
                    // With fewer than three bytes, every field keeps its zero default rather than
                    // being half filled. Bytes outside the enums are still cast, so 5 in buff[1]
                    // gives an unnamed WGConnFormat value.
                    if (!(buff.Length < 3))
                    {
                        result.isenable = (WGParameter.WGEnable)buff[0];
                        result.format = (WGParameter.WGConnFormat)buff[1];
                        result.transcontent = (WGParameter.TransContent)buff[2];
                    }
                    return result;
                }
            }
        }
        
        #endregion
    }
}
