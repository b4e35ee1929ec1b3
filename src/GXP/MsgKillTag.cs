/*
 * Builds kill-tag requests and reads the one-byte result. The body starts with the antenna byte
 * and a 4-byte kill password. An optional select sub-parameter may follow, tagged 0x01 with a
 * 2-byte big-endian length. In the overload that takes exAnts, a final sub-parameter tagged 0x02
 * carries that value big-endian. StatusCode maps result 0 to Success.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GXP
{
    class MsgKillTag : BaseMessage
    {
        #region Constructors

        public MsgKillTag() { }

        public MsgKillTag(EntityClass.KillTagParameter param)
        {
            // One antenna byte plus four password bytes. A select filter adds 3 header bytes plus
            // its data, so a 12-byte filter makes the body 20 bytes.
            int len = 5;
            if(param.SelectTagParameter != null)
            {
                len += param.SelectTagParameter.Length + 3;//子参数类型、长度+数据
            }
          
            int iStartIndex = 0;
            msgBody = new byte[len];

            msgBody[0] = (byte)param.Antenna;

            // Expects a 4-byte password, because the next field always starts at offset 5. A
            // shorter password leaves zero bytes before that offset.
            Array.Copy(param.KillPassword, 0, msgBody, 1, param.KillPassword.Length);
            iStartIndex = 5;
            if (param.SelectTagParameter != null)
            {
                msgBody[iStartIndex] = 0x01;
                iStartIndex++;
                // The filter length is sent as two bytes, high byte first, so filters of up to
                // 65535 bytes fit.
                msgBody[iStartIndex] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                iStartIndex++;
                msgBody[iStartIndex] = (byte)(param.SelectTagParameter.Length & 0xff);
                iStartIndex++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, iStartIndex, param.SelectTagParameter.Length);
                iStartIndex += param.SelectTagParameter.Length;
            }            
        }

        public MsgKillTag(EntityClass.KillTagParameter param, ushort exAnts)
        {
            // Same layout as the other constructor, plus three bytes for the 0x02 exAnts
            // sub-parameter, which always comes last.
            int len = 8;
            if (param.SelectTagParameter != null)
            {
                len += param.SelectTagParameter.Length + 3;//子参数类型、长度+数据
            }

            int iStartIndex = 0;
            msgBody = new byte[len];

            msgBody[0] = (byte)param.Antenna;

            Array.Copy(param.KillPassword, 0, msgBody, 1, param.KillPassword.Length);
            iStartIndex = 5;
            if (param.SelectTagParameter != null)
            {
                msgBody[iStartIndex] = 0x01;
                iStartIndex++;
                msgBody[iStartIndex] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                iStartIndex++;
                msgBody[iStartIndex] = (byte)(param.SelectTagParameter.Length & 0xff);
                iStartIndex++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, iStartIndex, param.SelectTagParameter.Length);
                iStartIndex += param.SelectTagParameter.Length;
            }

            // Written after any filter, so it starts at offset 5 without a filter, or at 8 plus
            // the filter length with one.
            msgBody[iStartIndex++] = 0x02;
            msgBody[iStartIndex++] = (byte)((exAnts >> 8) & 0xff);
            msgBody[iStartIndex] = (byte)(exAnts & 0xff);
        }
        #endregion

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;

                // KillResult reads byte 0 of msgBody and returns 0 for an empty buffer.
                if (ReceivedMessage.KillResult == 0)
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

            public byte KillResult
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
}
