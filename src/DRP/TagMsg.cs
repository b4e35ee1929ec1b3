/*
 * Decodes a tag notification, taking the TID from offset 4 of the received frame.
 */
using System;

namespace ReaderAPI.Protocol.DRP
{
    class TagMsg : BaseMessage
    {
        public TagMsg()
        {

        }

        public byte[] Tid
        {
            get
            {
                if (this.rxData == null)
                {
                    return null;
                }
                // The TID length is the frame's length byte minus 2. The copy is also capped at 8
                // bytes and at the bytes actually present, and unused bytes stay zero.
                int tidLen = this.rxData.Length > 1 ? this.rxData[1] - 2 : 0;
                byte[] tidbytes = new byte[8];
                int copyLen = Math.Min(Math.Min(tidLen, tidbytes.Length), this.rxData.Length - 4);
                if (copyLen > 0)
                {
                    Array.Copy(this.rxData, 4, tidbytes, 0, copyLen);
                }

                return tidbytes;

            }
        }

    }
}
