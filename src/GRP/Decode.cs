/*
 * Splits the incoming byte stream into checked frames and turns frames into message objects. Parse
 * keeps unconsumed bytes in buffList between calls, so a later call completes a frame that was
 * split across reads. Each complete frame whose length field and checksum agree is returned whole.
 * ParseMessageNotification maps a frame's type byte to a class name and instantiates that class by
 * reflection. The static helpers extract the type and the body for the message classes'
 * ReceivedMessage parsers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Decode : IProcess
    {
        private byte[] recvbuff;

        /// <summary>
        /// Holds bytes received but not yet consumed; every Parse call on this instance shares it.
        /// </summary>
        List<byte> buffList = new List<byte>();
        #region IProcess Members
        public IMessage ConnectMessage
        {
            get
            {
                // Connect and disconnect both use a link-confirm message with serial number 0.
                return new Gate_CtrbLinkConfirm(0);
            }
        }

        public IMessage DisconnectMessage
        {
            get
            {
                return new Gate_CtrbLinkConfirm(0);
            }
        }

        public IMessageNotification ParseMessageNotification(byte[] recvMsg)
        {
            IMessageNotification msgNotification = null;

            uint mesgID = getRxMessageID(recvMsg);

            if (MessageType.msgType.ContainsKey(mesgID))
            {
                // Looks the class up in Decode's own namespace; an entry naming a missing type
                // throws here because throwOnError is true.
                Type typ = Type.GetType(MethodInfo.GetCurrentMethod().DeclaringType.Namespace + "." + MessageType.msgType[mesgID], true);
                // The mapped class needs a public parameterless constructor.
                msgNotification = (IMessageNotification)Activator.CreateInstance(typ);
                msgNotification.ReceivedData = recvMsg;
                // 帧中的地址 (索引3) 交给消息, RS485 时据此丢弃其他读写器的帧
                ((MessageFrame)msgNotification).address = recvMsg[3];
            }

            // Returns null when the type byte has no entry in MessageType.msgType.
            return msgNotification;
        }

        public static IMessageNotification ParseSubMessageNotification(byte[] subMsg, ProtocolVersion pVer)
        {
            IMessageNotification msgNotification = null;

            // Each call builds a new decoder for the given protocol; any other ProtocolVersion
            // yields null.
            switch (pVer)
            {
                case ProtocolVersion.CRP:
                    CRP.Decode cSubProcess = new CRP.Decode();
                    msgNotification = cSubProcess.ParseMessageNotification(subMsg);
                    break;
                case ProtocolVersion.LRP:
                    LRP.Decode lSubProcess = new LRP.Decode();
                    msgNotification = lSubProcess.ParseMessageNotification(subMsg);
                    break;
                case ProtocolVersion.DORMEZO:
                    DORMEZO.Decode rSubProcess = new DORMEZO.Decode();
                    msgNotification = rSubProcess.ParseMessageNotification(subMsg);
                    break;
            }

            return msgNotification;
        }

        void IProcess.Parse(byte[] buff, out System.Collections.Generic.List<byte[]> msgAry)
        {
            msgAry = new List<byte[]>();
            // A null buffer returns an empty list and leaves the buffered bytes alone.
            if (buff == null) return;

            byte[] subMessage = null;

            for (int i = 0; i < buff.Length; i++)
            {
                buffList.Add(buff[i]);
            }

            // Fewer than six bytes cannot hold even a frame with no body, so they wait for more
            // data.
            if (buffList.Count < 6) return;
            int size = 0;
            while (buffList.Count > 0)
            {
                #region Find head
                //fine the head
                while (buffList.Count > 0 && buffList[0] != 0xEA)//find the head
                {
                    buffList.RemoveAt(0);
                }
                #endregion

                if (buffList.Count > 0 && buffList[0] == 0xEA)//process the valide message
                {
                    if (6 <= buffList.Count)
                    {
                        // The length field is bytes 1 and 2, high byte first, and counts
                        // everything after it; e.g. EA 00 07 means a 10-byte frame.
                        size = (buffList[1] << 8) + buffList[2];
                    }
                    else
                    {
                        // A head with too few bytes behind it stays buffered for the next call.
                        return;
                    }

                    if ((size + 3) <= buffList.Count)
                    {
                        subMessage = new byte[size + 3];
                        Array.Copy(buffList.ToArray(), 0, subMessage, 0, subMessage.Length);

                        if (checkData(subMessage))
                        {
                            msgAry.Add(subMessage);
                            buffList.RemoveRange(0, subMessage.Length);
                        }
                        else
                        {
                            // On a bad frame only the head byte is dropped, so a real head inside
                            // the rejected bytes is found on the next pass.
                            buffList.RemoveAt(0);
                        }
                    }
                    else
                    {
                        // An incomplete frame stays at the front of the buffer until later data
                        // fills it.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 校验帧数据
        /// </summary>
        /// <param name="msg">{0xEA}{msgLen}{MType}{MAdd}{MBody}{Crc}</param>
        /// <returns></returns>
        private bool checkData(byte[] msg)
        {
            bool result = false;

            if (msg != null && msg.Length >= 5)
            {
                if (msg[0] == 0xEA)//帧头
                {
                    if (((msg[1] << 8) + msg[2]) == msg.Length - 3)//帧头|L|MType|MAdd|body|crc
                    {
                        if (CRCClass.ValidateCRC(msg))//crc
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        uint IProcess.GetMessageID(byte[] rxMsg)
        {
            return getRxMessageID(rxMsg);
        }

        internal static uint getRxMessageID(byte[] msg)
        {
            uint result = 0;

            if (msg != null && msg.Length >= 5)
            {
                result = msg[4];

                // Reply type 0xA2 is read as 0xA1, matching BaseMessage.MessageID; null or frames
                // shorter than 5 bytes give 0.
                if (result == 0xA2) result = 0xA1;
            }

            return result;
        }

        internal static byte[] getRxMessageData(byte[] msg)
        {
            // Frames of six bytes or fewer have no body and give null.
            if (msg == null || msg.Length <= 6) return null;

            byte[] result = null;

            result = new byte[msg.Length - 6];

            // Skips the five header bytes and drops the checksum; e.g. a 10-byte frame yields the
            // 4 bytes from index 5.
            Array.Copy(msg, 5, result, 0, result.Length);

            return result;
        }

        #endregion
    }
}
