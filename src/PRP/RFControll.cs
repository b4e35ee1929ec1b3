/*
 * RF control command with a two-byte body of mode and module address; its reply reports success
 * through ConfigResult.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.PRP
{
    class RFControll : BaseMessage, IMessageNotification
    {
        public RFControll()
        {
        }

        /// <summary>
        /// mode becomes the first body byte. Connect passes 0x02 to reset the RF field.
        /// </summary>
        public RFControll(Byte mode) : base()
        {

            msgBody = new byte[2];

            msgBody[0] = mode;
            msgBody[1] = 0x00;//设置模块地址为全局地址
            
        }

        /// <summary>
        /// True only when the reply has at least 11 bytes and byte 10 is zero. Any non-zero status
        /// or missing reply gives false.
        /// </summary>
        public bool ConfigResult
        {
            get
            {
                if (rxData == null || rxData.Length <= 10)
                {
                    return false;
                }

                byte result = rxData[10];

                if (result == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
