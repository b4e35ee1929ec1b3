/*
 * Builds the 18-byte network settings request: the remote host address and port, the reader
 * address and port, the gateway address, then a mode byte. StatusCode comes from the Result flag
 * of ReceivedInfo.
 */
using System;
using System.Net;

namespace ReaderAPI.Protocol.DORMEZO
{
    class MsgIpParamConfig : BaseMessage
    {
        public MsgIpParamConfig(IPEndPoint remoteIpEndPoint, IPEndPoint readerIpEndPoint, IPAddress readerGateway,ReaderAPI.EntityClass.NetWorkMode mode)
            : base()
        {
            // The address and port fields take 4 + 2 + 4 + 2 + 4 bytes, and the mode byte brings
            // the total to 17 of the 18; the last byte stays 0.
            msgBody = new byte[18];
            int i = 0;

            string[] remoteip = remoteIpEndPoint.Address.ToString().Split('.');
            for (int ipIndex = remoteip.Length - 1; ipIndex >= 0; ipIndex--)
            {
                msgBody[i] = byte.Parse(remoteip[ipIndex]);
                i++;
            }
            // Ports are written low byte first, the reverse of the big-endian fields elsewhere, so
            // port 8080 (0x1F90) gives 0x90, 0x1F.
            msgBody[i] = (byte)(remoteIpEndPoint.Port & 0XFF);
            i++;
            msgBody[i] = (byte)((remoteIpEndPoint.Port >> 8) & 0XFF);
            i++;

            string[] readerip = readerIpEndPoint.Address.ToString().Split('.');
            for (int ipIndex = readerip.Length - 1; ipIndex >= 0; ipIndex--)
            {
                msgBody[i] = byte.Parse(readerip[ipIndex]);
                i++;
            }
            msgBody[i] = (byte)(readerIpEndPoint.Port & 0XFF);
            i++;
            msgBody[i] = (byte)((readerIpEndPoint.Port >> 8) & 0XFF);
            i++;

            string[] gateway = readerGateway.ToString().Split('.');
            for (int ipIndex = gateway.Length - 1; ipIndex >= 0; ipIndex--)
            {
                msgBody[i] = byte.Parse(gateway[ipIndex]);
                i++;
            }

            // The NetWorkMode value is cast straight to a byte at offset 16.
            msgBody[i] = (byte)mode;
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
