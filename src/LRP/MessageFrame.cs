namespace ReaderAPI.Protocol.LRP
{
    // *** Every Position in Command is Different, So I Add a MessageFrame to Save it. ***
    // All you need to do is Config the Message contents ***

    abstract class MessageFrame
    {
        /// <summary>
        /// Every frame starts with this byte; Decode looks for it to find where a frame begins.
        /// </summary>
        protected static byte head = 0xA0;
        /// <summary>
        /// Smallest frame: header, length, address, command and checksum.
        /// </summary>
        protected static byte msgMinLen = 5;
        protected static byte msgLength = 0;

        // Default is 0x01, but u can change it.
        protected internal byte address = 1;
        protected uint msgType = 0x00;
        protected byte[] msgBody = null;

        protected byte crc = 0x00;

        public static byte MsgHeader
        {
            get { return head; }
        }

        public static byte MsgMinLen
        {
            get { return msgMinLen; }
        }
    }
}
