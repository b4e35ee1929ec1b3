/*
 * Builds a request body for killing a tag and reads a one-byte result. The body starts with the
 * antenna byte and the kill password. Next comes an optional block tagged 1, holding a two-byte
 * big-endian length and the tag selection bytes. The second constructor also appends a block
 * tagged 2 with a two-byte antenna value. StatusCode maps KillResult 0 to Success, any other value
 * to Failed, and a missing reply to Timeout.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    internal class MsgKillTag : BaseMessage
    {
        public MsgKillTag()
        {
        }

        public MsgKillTag(KillTagParameter param)
        {
            // One antenna byte plus four password bytes. The password is copied at its own length,
            // so the layout fits a four-byte password at offsets 1–4.
            int msgLen = 5;

            if (param.SelectTagParameter != null)
            {
                // Three bytes for the tag and length, plus the selection itself: a 12-byte
                // selection adds 15, for a 20-byte body.
                msgLen += 3 + param.SelectTagParameter.Length;
            }

            int i = 0;
            msgBody = new byte[msgLen];
            msgBody[0] = (byte)param.Antenna;
            Array.Copy(param.KillPassword, 0, msgBody, 1, param.KillPassword.Length);
            // The optional block always starts at offset 5, whatever password length was copied.
            i = 5;
            if (param.SelectTagParameter != null)
            {
                msgBody[i] = 1;
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                i++;
                msgBody[i] = (byte)(param.SelectTagParameter.Length & 0xff);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }
        }

        public MsgKillTag(KillTagParameter param,UInt16 exAnts)
        {
            // Five fixed bytes plus three for the trailing exAnts block.
            int msgLen = 8;

            if (param.SelectTagParameter != null)
            {
                msgLen += 3 + param.SelectTagParameter.Length;
            }

            int i = 0;
            msgBody = new byte[msgLen];
            msgBody[0] = (byte)param.Antenna;
            Array.Copy(param.KillPassword, 0, msgBody, 1, param.KillPassword.Length);
            i = 5;
            if (param.SelectTagParameter != null)
            {
                msgBody[i] = 1;
                i++;
                msgBody[i] = (byte)((param.SelectTagParameter.Length >> 8) & 0xff);
                i++;
                msgBody[i] = (byte)(param.SelectTagParameter.Length & 0xff);
                i++;
                Array.Copy(param.SelectTagParameter, 0, msgBody, i, param.SelectTagParameter.Length);
                i += param.SelectTagParameter.Length;
            }

            // Written after any selection block, so it starts at offset 5 or at 8 plus the
            // selection length; exAnts 0x0102 goes out as 02 01 02.
            msgBody[i++] = 2;
            msgBody[i++] = (byte)((exAnts >> 8) & 0xff);
            msgBody[i] = (byte)(exAnts & 0xff);
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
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
                if (msgBody == null) return null;
                return new ReceivedInfo(msgBody);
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
                    if (buff.Length < 1)
                        return result;
                    result = buff[0];
                    return result;
                }
            }
        }
    }
}
