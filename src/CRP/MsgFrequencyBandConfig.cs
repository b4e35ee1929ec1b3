/*
 * Builds and reads radio frequency settings: a one-byte region code and a channel list.
 * MsgFrequencyBandConfig and MsgFrequencyBandQuery share the table 0 to 4 for CN1, CN2, CN3, FCC
 * and ETSI, with FCC as the fallback in both directions. MsgFrequencyConfig sends a mode byte,
 * either 0x01 for automatic or 0x00 followed by the raw channel bytes. MsgFrequencyQuery splits a
 * reply of that same shape back into a FrequencyParameter. Each config class turns the reply's
 * first byte into a status, with 0x00 meaning Success and Timeout while no reply data exists.
 */
using System;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.CRP
{
    class MsgFrequencyBandConfig:BaseMessage
    {
        public MsgFrequencyBandConfig(FrequencyArea frequencyBand)
        {
            msgBody = new byte[1];
            switch (frequencyBand)
            {
                case FrequencyArea.CN1:
                    msgBody[0] = 0;
                    break;
                case FrequencyArea.CN2:
                    msgBody[0] = 1;
                    break;
                case FrequencyArea.CN3:
                    msgBody[0] = 2;
                    break;
                case FrequencyArea.FCC:
                    msgBody[0] = 3;
                    break;
                case FrequencyArea.ETSI:
                    msgBody[0] = 4;
                    break;
                // Any other FrequencyArea value is sent as code 3, the same byte as FCC.
                default:
                    msgBody[0] = 3;
                    break;
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                // Timeout is returned without touching statusCode; otherwise the computed Success
                // or Failed is cached there before returning.
                if (rxData == null) return MsgStatusCode.Timeout;
                if (this.ReceivedMessage.ConfigResult == 0x00)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // An empty buffer gives 0, which counts as Success.
                    if (this.buff.Length >= 1)
                    {
                        result = this.buff[0];
                    }
                    return result;
                }
            }
        }
    }

    class MsgFrequencyBandQuery : BaseMessage
    {
        /// <summary>
        /// The request has no body; only the reply is decoded.
        /// </summary>
        public MsgFrequencyBandQuery()
        { }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public FrequencyArea FrequencyBand
            {
                get
                {
                    // FCC is the answer for an empty buffer and for any code above 4. For example,
                    // byte 1 gives CN2.
                    FrequencyArea result = FrequencyArea.FCC;
                    if (this.buff.Length >= 1)
                    {
                        switch (this.buff[0])
                        {
                            case 0:
                                result = FrequencyArea.CN1;
                                break;
                            case 1:
                                result = FrequencyArea.CN2;
                                break;
                            case 2:
                                result = FrequencyArea.CN3;
                                break;
                            case 3:
                                result = FrequencyArea.FCC;
                                break;
                            case 4:
                                result = FrequencyArea.ETSI;
                                break;
                            default:
                                break;
                        }
                    }
                    return result;
                }
            }
        }
    }

    class MsgFrequencyConfig : BaseMessage
    {
        public MsgFrequencyConfig(FrequencyParameter freqParam)
        {
            // In automatic mode any FrequencyList is ignored and the body is the single byte 0x01.
            if (freqParam.IsAutoSet)
            {
                msgBody = new byte[1] { 0x01 };
            }
            else
            {
                // A manual-mode body is one mode byte plus one byte per channel, and a null list
                // gives just the byte 0x00. For example, channels {5, 6, 7} produce 00 05 06 07.
                int bodyLen = 1;
                if (freqParam.FrequencyList != null)
                    bodyLen += freqParam.FrequencyList.Length;
                msgBody = new byte[bodyLen];
                msgBody[0] = 0x00;
                if (freqParam.FrequencyList != null)
                {
                    // The channel bytes are copied as given after the mode byte, with no range
                    // check or reordering.
                    Array.Copy(freqParam.FrequencyList, 0, msgBody, 1, freqParam.FrequencyList.Length);
                }
            }
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null) return MsgStatusCode.Timeout;
                if (this.ReceivedMessage.ConfigResult == 0x00)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // An empty buffer yields 0 and so Success.
                    if (this.buff.Length >= 1)
                    {
                        result = this.buff[0];
                    }
                    return result;
                }
            }
        }
    }

    class MsgFrequencyQuery : BaseMessage
    {
        /// <summary>
        /// No request body is sent.
        /// </summary>
        public MsgFrequencyQuery()
        { }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                if (this.msgBody == null) return null;
                return new ReceivedInfo(this.msgBody);
            }
        }

        public new class ReceivedInfo : Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            { }

            public FrequencyParameter FrequencyParam
            {
                get
                {
                    FrequencyParameter result = new FrequencyParameter();
                    if (this.buff.Length >= 1)
                    {
                        // Only 0x01 means automatic; any other first byte is read as manual.
                        result.IsAutoSet = this.buff[0] == 0x01;
                    }
                    // Bytes after the mode byte become the channel list, so the reply 00 05 06 07
                    // gives IsAutoSet false and channels {5, 6, 7}. A one-byte reply leaves
                    // FrequencyList as a new FrequencyParameter holds it.
                    if (buff.Length > 1)
                    {
                        result.FrequencyList = new byte[buff.Length - 1];
                        Array.Copy(this.buff, 1, result.FrequencyList, 0, result.FrequencyList.Length);
                    }
                    return result;
                }
            }
        }
    }
}
