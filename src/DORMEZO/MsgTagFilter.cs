/*
 * Builds a tag filter request from a TagFilterParameter: the save flag, the memory bank, a
 * big-endian pointer and length, then the raw filter bytes. StatusCode comes from the Result flag
 * of ReceivedInfo.
 */
using System;
using ReaderAPI;

namespace ReaderAPI.Protocol.DORMEZO
{
    /// <summary>
    /// Plain holder for the filter settings. Length is sent as given and is not derived from
    /// FilterData.
    /// </summary>
    public class TagFilterParameter
    {
        public EntityClass.MemoryBank MB;
        public ushort Ptr;
        public ushort Length;
        public byte[] FilterData;

        public TagFilterParameter()
        {
        }
    }
    class MsgTagFilter : BaseMessage
    {
        public MsgTagFilter(bool isSave, TagFilterParameter param)
            : base()
        {
            // The body is six fixed bytes plus the filter data, so four filter bytes make a
            // ten-byte body. A null FilterData sends only the six fixed bytes.
            int bodyLength = 6;
            // param must not be null, because it is dereferenced at once.
            if (param.FilterData != null)
            {
                bodyLength += param.FilterData.Length;
            }
            msgBody = new byte[bodyLength];
            msgBody[0] = (byte)(isSave ? 1 : 0);
            // The MemoryBank value is cast straight to a byte.
            msgBody[1] = (byte)param.MB;
            // Ptr 0x0020 and Length 0x0060 give bytes 0x00, 0x20, 0x00, 0x60.
            msgBody[2] = (byte)(param.Ptr >> 8);
            msgBody[3] = (byte)(param.Ptr & 0XFF);
            msgBody[4] = (byte)(param.Length >> 8);
            msgBody[5] = (byte)(param.Length & 0XFF);
            if (param.FilterData != null)
            {
                Array.Copy(param.FilterData, 0, msgBody, 6, param.FilterData.Length);
            }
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
