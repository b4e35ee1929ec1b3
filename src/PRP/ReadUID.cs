/*
 * Reads a tag UID: the body is one zero byte, and getUID returns reply bytes 10 to 17, or null for
 * a reply shorter than 18 bytes.
 */
using System;

using ReaderAPI.Core;

namespace ReaderAPI.Protocol.PRP
{
    class ReadUID : BaseMessage, IMessageNotification
    {
        public ReadUID()
        {
            msgBody = new byte[1];


        }

        public byte[] getUID()
        {
            if (rxData == null || rxData.Length < 18)
            {
                return null;
            }
            byte[] val = new byte[8];

            Array.Copy(rxData, 10, val, 0, 8);

            return val;
        }
    }
}
