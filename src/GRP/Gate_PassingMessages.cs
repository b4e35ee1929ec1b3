/*
 * Wraps a frame of another protocol inside this protocol's frame so the reader passes it on. The
 * body is a protocol code, a target address, two zero bytes and the inner frame. When built from
 * an IMessage, the message keeps that sub-message and hooks handlers. For LRP tag writes and
 * reads, those handlers send extra wrapped configuration messages through the Reader before and
 * after the main one. ReceivedInfo splits a pass-through reply the same way and can hand the inner
 * frame back to the stored sub-message.
 */
using System;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_PassingMessages : BaseMessage
    {
        /// <summary>
        /// Set only by the IMessage constructor and null otherwise, in which case reading
        /// ReceivedInfo.SubMessage throws NullReferenceException.
        /// </summary>
        IMessage msg;

        /// <summary>
        /// This parameterless form is the one Activator.CreateInstance in
        /// Decode.ParseMessageNotification can use; it leaves the body null, so TransmitterData
        /// sends no body.
        /// </summary>
        public Gate_PassingMessages()
        {
        }

        public Gate_PassingMessages(ProtocolVersion mType, byte mAddr, byte[] mMsgFrame)
        {
            // Four header bytes: protocol code, address and two bytes left at zero; e.g. LRP,
            // address 0x01 and an 8-byte frame give a 12-byte body 02 01 00 00 followed by the
            // frame.
            int length = 4;
            if (mMsgFrame != null) length += mMsgFrame.Length;

            this.msgBody = new byte[length];

            switch (mType)
            {
                case ProtocolVersion.CRP:
                    // Protocol codes 1, 2 and 3 stand for CRP, LRP and DORMEZO. Any other value leaves
                    // byte 0 at zero.
                    msgBody[0] = 0x01;
                    break;
                case ProtocolVersion.LRP:
                    msgBody[0] = 0x02;
                    break;
                case ProtocolVersion.DORMEZO:
                    msgBody[0] = 0x03;
                    break;
            }
            msgBody[1] = mAddr;

            if (mMsgFrame != null) Array.Copy(mMsgFrame, 0, msgBody, 4, mMsgFrame.Length);
        }

        public Gate_PassingMessages(ProtocolVersion mType, byte mAddr, IMessage subMsg)
        {
            this.msg = subMsg;

            int length = 4;

            byte[] mMsgFrame = null;
            if (this.msg != null)
            {
                // Reads the sub-message's TransmitterData once, here, so the frame is fixed at
                // construction and later changes to subMsg do not reach the body.
                mMsgFrame = msg.TransmitterData;
                length += mMsgFrame.Length;
            }

            this.msgBody = new byte[length];

            switch (mType)
            {
                case ProtocolVersion.CRP:
                    msgBody[0] = 0x01;
                    break;
                case ProtocolVersion.LRP:
                    msgBody[0] = 0x02;
                    break;
                case ProtocolVersion.DORMEZO:
                    msgBody[0] = 0x03;
                    break;
            }
            msgBody[1] = mAddr;

            if (mMsgFrame != null) Array.Copy(mMsgFrame, 0, msgBody, 4, mMsgFrame.Length);

            // Only this constructor hooks the handlers; a message built from raw bytes sends no
            // extra configuration.
            OnExecuted += new EventHandler(this.PassingMessages_OnExecuted);
            OnExecuting += new EventHandler(this.PassingMessages_OnExecuting);
        }

        /// <summary>
        /// Do something before message send
        /// </summary>
        private void PassingMessages_OnExecuting(object sender, EventArgs e)
        {
            // Both handlers cast sender to Reader, so whatever raises these events must pass the
            // Reader as sender.
            if (msg is ReaderAPI.Protocol.LRP.WriteTag)
            {
                Reader reader = (Reader)sender;

                //1： 设置工作天线
                byte antenna = 0;

                // Later checks overwrite earlier ones, so the highest set bit of the low 8 bits
                // picks the antenna index; e.g. mask 0x05 gives 2, and a mask with none of these
                // bits gives 0.
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x01) != 0) antenna = 0;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x02) != 0) antenna = 1;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x04) != 0) antenna = 2;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x08) != 0) antenna = 3;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x10) != 0) antenna = 4;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x20) != 0) antenna = 5;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x40) != 0) antenna = 6;
                if (((msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.Antenna & 0x80) != 0) antenna = 7;


                ReaderAPI.Protocol.LRP.WorkAntennaConfig antConfig = new ReaderAPI.Protocol.LRP.WorkAntennaConfig(antenna);
                // Wraps the configuration as LRP for address 0x01, whatever address this message
                // targets.
                Gate_PassingMessages antMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 0x01, antConfig);

                // The EPC match step runs only when Send reports the antenna message as sent.
                if (reader.Send(antMsg))
                {
                    //2： EPC匹配设置
                    byte[] epc = (msg as ReaderAPI.Protocol.LRP.WriteTag).writeParam.WriteData;

                    // An empty write data array skips the match step.
                    if (epc.Length != 0)
                    {
                        ReaderAPI.Protocol.LRP.EpcMatchConfig idConfig = new ReaderAPI.Protocol.LRP.EpcMatchConfig(0, epc);
                        Gate_PassingMessages idMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 0x01, idConfig);

                        reader.Send(idMsg);
                    }
                }

            }
            else if (msg is ReaderAPI.Protocol.LRP.ReadTag)
            {
                Reader reader = (Reader)sender;

                //1： 设置工作天线
                byte antenna = 255;
                // Sends the antenna value 255 as given and does not check Send's result.
                ReaderAPI.Protocol.LRP.WorkAntennaConfig antConfig = new ReaderAPI.Protocol.LRP.WorkAntennaConfig(antenna);
                Gate_PassingMessages antMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 0x01, antConfig);

                reader.Send(antMsg);

            }
        }

        /// <summary>
        /// Do something after message send
        /// </summary>
        private void PassingMessages_OnExecuted(object sender, EventArgs e)
        {
            // After a write or a read the same match-cancel message is sent, even for a read,
            // where no match was set beforehand.
            if (msg is ReaderAPI.Protocol.LRP.WriteTag)
            {
                Reader reader = (Reader)sender;

                //3： EPC匹配取消
                ReaderAPI.Protocol.LRP.EpcMatchConfig idConfig = new ReaderAPI.Protocol.LRP.EpcMatchConfig(1, null);
                Gate_PassingMessages idMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 0x01, idConfig);

                reader.Send(idMsg);
            }
            else if (msg is ReaderAPI.Protocol.LRP.ReadTag)
            {
                Reader reader = (Reader)sender;

                //3： EPC匹配取消
                ReaderAPI.Protocol.LRP.EpcMatchConfig idConfig = new ReaderAPI.Protocol.LRP.EpcMatchConfig(1, null);
                Gate_PassingMessages idMsg = new Gate_PassingMessages(ProtocolVersion.LRP, 0x01, idConfig);

                reader.Send(idMsg);
            }
        }

        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);

                if (buff == null) return null;

                // Passes the stored sub-message along so SubMessage can return it.
                return new ReceivedInfo(buff, this.msg);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            IMessage msg = null;

            public ReceivedInfo(byte[] buff, IMessage msg)
                : base(buff)
            {
                this.msg = msg;
            }

            /// <summary>
            /// 报文帧协议类型：透传报文帧,{CRP,LRP,DORMEZO}
            /// </summary>
            public ProtocolVersion MType
            {
                get
                {
                    ProtocolVersion protocol = ProtocolVersion.Unknown;
                    if (buff.Length < 1)
                    {
                    }
                    else
                    {
                        // Uses the same codes as the constructors; any other byte gives Unknown.
                        switch (buff[0])
                        {
                            case 0x01:
                                protocol = ProtocolVersion.CRP;
                                break;
                            case 0x02:
                                protocol = ProtocolVersion.LRP;
                                break;
                            case 0x03:
                                protocol = ProtocolVersion.DORMEZO;
                                break;
                        }
                    }
                    return protocol;
                }
            }

            /// <summary>
            /// 读写器地址
            /// </summary>
            public byte MAddress
            {
                get
                {
                    byte add = 0;
                    if (buff.Length < 2)
                    {
                    }
                    else
                    {
                        add = buff[1];
                    }

                    return add;
                }
            }

            /// <summary>
            /// 报文数据
            /// </summary>
            public byte[] MessageFrame
            {
                get
                {
                    byte[] data = null;
                    // The inner frame is every byte from index 4 on, after the four header bytes;
                    // a body of 4 bytes or fewer gives null.
                    if (buff.Length < 5)
                    {
                    }
                    else
                    {
                        data = new byte[buff.Length - 4];
                        Array.Copy(buff, 4, data, 0, data.Length);
                    }

                    return data;
                }
            }


            public IMessage SubMessage
            {
                get
                {
                    // Writes the inner frame into the stored sub-message and returns that same
                    // object, so each read changes its ReceivedData.
                    msg.ReceivedData = this.MessageFrame;
                    return msg;
                }
            }
        }
    }
}
