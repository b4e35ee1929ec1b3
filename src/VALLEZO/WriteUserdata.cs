/*
 * Parses the reply to a user-data write into a tag record, using readParam.MemoryBank to decide
 * whether the read-back data is a TID or user memory. readParam must be set before ReceivedMessage
 * is read, because the getter passes its MemoryBank to the constructor. The constructor fills the
 * tag count, the read count and at most one RxdTagData; SetTagData can append more to the same
 * list.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;


namespace ReaderAPI.Protocol.VALLEZO {
    class WriteUserdata : BaseMessage {
        internal ReadTagParameter readParam;

        public WriteUserdata() {
        }

        void ReadTag_OnExecuted(object sender, EventArgs e)
        {
            
        }
         void ReadTag_OnExecuting(object sender, EventArgs e)
        {
 
        }
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                // ConfigResult is 0x10 for any payload that is not exactly one byte. Multi-byte
                // replies therefore give Success, and a one-byte reply passes only if that byte is
                // 0x10.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff,readParam.MemoryBank);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            MemoryBank memoryBank;
            internal RxdTagData TagData;

            int tagCount = 0;
            int readCount = 0;
            List<RxdTagData> lst=new List<RxdTagData>();

            public ReceivedInfo(byte[] buff, MemoryBank memoryBank)
                : base(buff) {
                // A payload of one byte or none leaves both counts at 0 and the list empty.
                if (buff.Length <= 1) return;
                this.memoryBank = memoryBank;
                tagCount = (buff[0]<<8) + buff[1];
                readCount = buff[buff.Length - 1] & 0x7f;
                var userLen = buff[2];
                // Layout: bytes 0-1 are the tag count, and byte 2 is a length that must equal the
                // payload size minus 6. The EPC starts at byte 5, followed by the data, a
                // data-length byte at Length-3, an antenna byte and a final byte. For example, a
                // 30-byte payload with length 24 and data length 8 puts the data at 19 to 26 and a
                // 12-byte EPC at 5 to 16.
                if (userLen + 6 == buff.Length && buff[buff.Length - 3] + 10 <= buff.Length)
                {

                    byte len = buff[buff.Length - 3];
                    byte[] data = new byte[len];
                    Array.Copy(buff, buff.Length - 3 - len, data, 0, len);
                    RxdTagData t = new RxdTagData();
                    // The antenna is 1 to 4 from the low two bits, plus 4 when bit 7 of the last
                    // byte is set.
                    t.Antenna = (byte)((buff[buff.Length - 2] & 0x03) + 1);
                    if ((buff[buff.Length - 1] & 0x80) > 0) t.Antenna += 4;
                    t.EPC = new byte[buff.Length - 5 - 5 - len];
                    Array.Copy(buff, 5, t.EPC, 0, t.EPC.Length);
                    // For any other memory bank the data bytes are dropped and only the EPC is
                    // kept.
                    switch (memoryBank)
                    {
                        case MemoryBank.TIDMemory: t.TID = data; break;
                        case MemoryBank.UserMemory: t.UserData = data; break;
                    }
                    lst.Add(t);
                    TagData = t;
                }

            }

            public int TagCount
            {
                get
                {
                    return tagCount;
                }
            }

            public int ReadCount
            {
                get
                {
                    return readCount;
                }
            }

            public List<RxdTagData> TagDataList
            {
                get {
                    return lst;
                }
            }

            internal void SetTagData(RxdTagData tagData)
            {
                lst.Add(tagData);
            }

            public byte ConfigResult
            {
                get
                {
                    byte v = 0x10;
                    if (buff.Length == 1)
                    {
                        v = buff[0];
                    }
                    return v;
                }
            }

        }


    }
}
