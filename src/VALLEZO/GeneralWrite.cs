/*
 * Wraps the reply to a write and splits its payload into a status byte and the EPC that follows a
 * two-byte header.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.VALLEZO {
    class GeneralWrite : BaseMessage {

        public GeneralWrite() { }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null) return null;
                return new ReceivedInfo(buff);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }

            public byte Status
            {
                get
                {
                    // An empty payload yields 1 rather than 0, so it never reads as a zero status.
                    byte v = 1;
                    if (buff.Length >= 1)
                    {
                        v = buff[0];
                    }
                    return v;
                }
            }

            public byte[] EPC
            {
                get
                {
                    byte[] epc = null;
                    // Takes everything after the first two bytes. A two-byte payload gives an
                    // empty array, a shorter one gives null, and a 14-byte payload gives a 12-byte
                    // EPC.
                    if (this.buff.Length >= 2)
                    {
                        epc = new byte[this.buff.Length - 2];
                        Array.Copy(buff, 2, epc, 0, epc.Length);
                    }
                    return epc;
                }
            }
        }

    }

}
