/*
 * Covers the request and reply pair for EPC baseband parameters. MsgEpcBasebandParameterConfig
 * flattens a dictionary of parameter ids and values into id/value byte pairs. It treats a zero
 * first reply byte as Success. MsgEpcBasebandParameterQuery sends no body of its own and decodes a
 * 4-byte reply into BasebandRate, Q, Session and Flag, in that fixed order.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgEpcBasebandParameterConfig : BaseMessage
    {
        #region Constructors

        /// <summary>
        /// 构造设置参数消息
        /// </summary>
        public MsgEpcBasebandParameterConfig(Dictionary<EntityClass.EpcBasebandParam, byte> paramList)
        {
            // Two bytes per entry (Count shifted left by one). Three parameters give a 6-byte
            // body; an empty dictionary gives an empty body.
            msgBody = new byte[paramList.Count << 1];
            int index = 0;
            // Pairs follow the dictionary's enumeration order. The cast keeps only the low 8 bits
            // of each parameter id.
            foreach (EntityClass.EpcBasebandParam param in paramList.Keys)
            {
                msgBody[index] = (byte)param;
                index++;

                msgBody[index] = paramList[param];
                index++;
            }
        }

        #endregion

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply means Timeout. Otherwise a result byte of 0 means Success and any other
                // value means Failed.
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
            public ReceivedInfo(byte[] buff) : base(buff)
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

    class MsgEpcBasebandParameterQuery : BaseMessage
    {
        /// <summary>
        /// Sets no msgBody, because the query carries no parameters.
        /// </summary>
        public MsgEpcBasebandParameterQuery()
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

            public Dictionary<EntityClass.EpcBasebandParam, byte> ParamList
            {
                get
                {
                    Dictionary<EntityClass.EpcBasebandParam, byte> result = new Dictionary<EntityClass.EpcBasebandParam, byte>();
                    // A reply shorter than four bytes yields an empty dictionary, not partial
                    // values. Bytes after the fourth are ignored.
                    if (buff.Length >= 4)
                    {
                       result.Add(EntityClass.EpcBasebandParam.BasebandRate, buff[0]);
                       result.Add(EntityClass.EpcBasebandParam.Q, buff[1]);
                       result.Add(EntityClass.EpcBasebandParam.Session, buff[2]);
                       result.Add(EntityClass.EpcBasebandParam.Flag, buff[3]);
                    }

                    return result;
                }
            }
        }
    }
}
