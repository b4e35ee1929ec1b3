/*
 * Defines two commands: ResetReader, which expects no reply, and ComBaudrateConfig, which sends a
 * one-byte rate code and takes its status from the first data byte of the reply, parsed through
 * the nested ReceivedInfo.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    class ResetReader : BaseMessage
    {
        public ResetReader()
        {
            // retn msg is unnecessary
            isReturn = false;
        }
    }

    class ComBaudrateConfig : BaseMessage
    {
        public ComBaudrateConfig(BaudRate baudRate)
        {
            msgBody = new byte[1];

            // Any other BaudRate value leaves the body byte at 0.
            switch (baudRate)
            {
                case BaudRate.R38400: msgBody[0] = 0x03; break;
                case BaudRate.R115200: msgBody[0] = 0x04; break;
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // No reply at all is Timeout, checked before the contents are read.
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // 0x10 in the first data byte means success; any other code, or a reply with no
                // data, is reported as Failed.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;

                // The computed status is also written to the backing field before it is returned.
                return statusCode;
            }
            set
            {
                // A value set here is replaced on the next read once a reply exists.
                statusCode = value;
            }
        }

        /// <summary>
        /// Return Reader Baudrate Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Parsed afresh from rxData on each read; null when the reply frame has no data
                // bytes.
                byte[] Data = Decode.getRxMessageData(rxData);

                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Received ComBaudrateConfig Class
        /// </summary>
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
                    byte result = 0x00;

                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }
    }
}
