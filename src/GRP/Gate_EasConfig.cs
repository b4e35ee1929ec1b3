/*
 * Builds the request that configures the EAS setting from an EasParameter, and reads back a
 * one-byte result. An enabled setting is sent as a flag byte, a time byte, and then the EPC and
 * Mask bytes at whatever length the caller supplied. A disabled setting is sent as a fixed 26-byte
 * body. ReceivedMessage returns null when Decode.getRxMessageData yields null.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_EasConfig : BaseMessage
    {
        public Gate_EasConfig(ReaderAPI.EntityClass.EasParameter param)
        {
            if (param.Enable)
            {
                // The length is 2 plus the sizes of EPC and Mask. With 12 bytes each the body is
                // 26 bytes, the same size as the disabled form. A null array adds nothing and is
                // skipped below.
                int len = 2;
                if (param.EPC != null)
                    len += param.EPC.Length;
                if (param.Mask != null)
                    len += param.Mask.Length;
                msgBody = new byte[len];
                int index = 0;
                // Enable is true inside this branch, so this byte is always 1.
                msgBody[index] = param.Enable ? (byte)1 : (byte)2;
                index++;
                msgBody[index] = param.Time;
                index++;
                if (param.EPC != null)
                {
                    // EPC goes first and Mask directly after it, with no length prefixes, so the
                    // two can only be told apart by position.
                    Array.Copy(param.EPC, 0, msgBody, index, param.EPC.Length);
                    index += param.EPC.Length;
                }
                if (param.Mask != null)
                {
                    Array.Copy(param.Mask, 0, msgBody, index, param.Mask.Length);
                    index += param.Mask.Length;
                }
            }
            else
            {
                // In the disabled body, byte 0 is 2 and the other 25 bytes stay zero.
                msgBody = new byte[26];
                msgBody[0] = param.Enable ? (byte)1 : (byte)2;
            }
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
            public byte ConfigResult
            {
                get
                {
                    // An empty reply gives 0.
                    byte value = 0;
                    if (buff.Length >= 1)
                    {
                        value = buff[0];
                    }
                    return value;
                }
            }
        }
    }
}
