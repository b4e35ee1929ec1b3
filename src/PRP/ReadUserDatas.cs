/*
 * Reads 16 bytes of tag user data addressed by UID. The body is the UID followed by 0x00 and 0x04,
 * so an 8-byte UID gives a 10-byte body. UserData returns reply bytes 10 to 25, or null when the
 * reply is missing or shorter than 26 bytes.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.PRP
{
    class ReadUserDatas : BaseMessage, IMessageNotification
    {
        public ReadUserDatas()
        {
         
        }

        public ReadUserDatas( byte[] uidBuff)
        {
          
            msgBody = new byte[uidBuff.Length + 2];

            int index = 0;
            Array.Copy(uidBuff, 0, msgBody, 0, uidBuff.Length);
            index += uidBuff.Length;


            msgBody[index] = 0x00;//地址
            index++;
            msgBody[index] = 0x04;//长度
        }

        public byte[] UserData
        {
            get
            {
                if (rxData == null || rxData.Length < 26)
                {
                    return null;
                }
                byte[] val = new byte[16];

                Array.Copy(rxData, 10, val, 0, 16);

                return val;
            }
        }
           
    }
}
