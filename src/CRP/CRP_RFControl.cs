/*
 * Defines two CRP requests for RF control. One sends an empty body to query standing-wave values.
 * The other sends an antenna number and a frequency byte for a carrier-wave command. Each reads
 * its reply through a nested ReceivedInfo at fixed byte positions.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.CRP
{
    class MsgSWRQuery : BaseMessage
    {
        public MsgSWRQuery()
        {
        }

        //返回查询结果
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                // A new ReceivedInfo is built from the current msgBody on every read, and a null
                // body gives null rather than an empty reply.
                if (msgBody == null)
                    return null;
                else
                    return new ReceivedInfo(msgBody);
            }
        }

        #region 返回数据格式定义

        public class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public ushort Forward
            {
                // Each single byte is widened to ushort, so both values range 0 to 255, and a body
                // shorter than two bytes makes these reads throw.
                get { return buff[0]; }
            }
            public ushort Backward
            {
                get { return buff[1]; }
            }
        }

        #endregion
    }

    class MsgCarrierWave : BaseMessage
    {
        public MsgCarrierWave(uint ant, byte freq)
        {
            msgBody = new byte[2];
            // The uint is cast to one byte, so only antenna numbers 0 to 255 fit.
            msgBody[0] =(byte)ant;  //天线号
            msgBody[1] =freq;
        }

        //返回查询结果
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                if (msgBody == null)
                    return null;
                else
                    return new ReceivedInfo(msgBody);
            }
        }

        #region 返回数据格式定义

        public class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public ushort Result
            {
                get { return buff[0]; }
            }
        }

        #endregion
    }
}
