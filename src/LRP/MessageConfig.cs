/*
 * Defines the reader's configuration and query commands: each constructor fills msgBody, and each
 * nested ReceivedInfo parses the payload that Decode.getRxMessageData cuts from the reply in
 * rxData, rebuilt on every read of ReceivedMessage and null when the reply has no data. Config
 * commands report Timeout without a reply and Success only when the first payload byte is 0x10.
 * WorkAntennaQuery, both power queries and FrequencyQuery accept any reply, IPQuery fails only on
 * a one-byte reply other than 0x10, and GpiQuery and RfLinkProfileQuery keep BaseMessage's
 * StatusCode. FrequencyConfig and FrequencyQuery share two layouts told apart by 0x04 in byte 0.
 */
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.LRP
{
    class IPConfig : BaseMessage
    {
        public IPConfig(ReaderAPI.EntityClass.IpParameter ipParam)
            : base()
        {
            // The body is the byte form that IpParameter.getData produces; IPQuery's reply is read
            // back through IpParameter.setData.
            msgBody = ipParam.getData();
        }

        /// <summary>
        /// Get command's status
        /// <para>If RxMsgBuff is nothing, status is Timeout;
        /// Elsewise, status is received status.</para>
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                // rxData stays null until a reply is stored, and this check comes first so a
                // missing reply never reaches the payload parsing.
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // The two reads of ReceivedMessage build two ReceivedInfo objects from the same
                // rxData; a reply without payload makes it null and so gives Failed rather than an
                // exception.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
                    statusCode = MsgStatusCode.Success;
                else
                    statusCode = MsgStatusCode.Failed;

                // The result is stored in statusCode as well, so the field holds the last status
                // computed here.
                return statusCode;
            }
            // A value set here is not returned while rxData is null, and is overwritten by the
            // next read once a reply exists.
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Return Reader IP Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Data is the payload only: a six-byte reply frame yields just its byte at index
                // 4.
                byte[] Data = Decode.getRxMessageData(rxData);

                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Received IPConfig Class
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
                        // The first payload byte is the result code compared with 0x10; an empty
                        // payload cannot reach here through ReceivedMessage, which returns null
                        // first.
                        result = buff[0];
                    }
                    return result;
                }
            }
        }
    }

    /// <summary>
    /// Sends no body and reads its reply two ways: IPParam for payloads of 12 or more bytes,
    /// ConfigResult for a one-byte payload.
    /// </summary>
    class IPQuery : BaseMessage
    {
        public IPQuery():base()
        {
        }

        /// <summary>
        /// Get command's status
        /// <para>If RxMsgBuff is nothing, status is Timeout;
        /// Elsewise, status is received status.</para>
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // Because ConfigResult reads only a one-byte payload and otherwise returns 0x10,
                // any longer payload counts as Success; a one-byte payload succeeds only if it is
                // 0x10.
                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return Reader IP Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // A reply frame of MsgMinLen bytes carries no payload, so this returns null and
                // StatusCode reports Failed.
                byte[] Data = Decode.getRxMessageData(rxData);

                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Received IPQuery Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public ReaderAPI.EntityClass.IpParameter IPParam
            {
                get
                {
                    ReaderAPI.EntityClass.IpParameter ipParam = null;

                    // Payloads under 12 bytes give null; longer ones are passed whole to setData,
                    // including any bytes past the twelfth, and a new IpParameter is built on
                    // every read.
                    if (buff.Length >= 12)
                    {
                        ipParam = new ReaderAPI.EntityClass.IpParameter();
                        ipParam.setData(buff);
                        
                    }

                    return ipParam;
                }
            }
            public byte ConfigResult
            {
                get
                {
                    // Starts at 0x10 so a full parameter reply reads as success: a 12-byte payload
                    // returns 0x10, while a one-byte payload of 0x11 returns 0x11.
                    byte result = 0x10;

                    if (buff.Length == 1)
                    {
                        result = buff[0];
                    }

                    return result;
                }
            }
        }
    }

    /// <summary>
    /// Sets one output; the reply's first payload byte, compared with 0x10, is the only result read
    /// back.
    /// </summary>
    class GpoConfig : BaseMessage
    {
        public GpoConfig(byte port, byte level)
            : base()
        {
            // Body is two bytes, port first and level second, passed through unchanged with no
            // range check.
            msgBody = new byte[2];
            msgBody[0] = port;
            msgBody[1] = level;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return Reader Gpo Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received GpoConfig Class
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

    /// <summary>
    /// Sends no body and overrides no StatusCode, so its status comes from BaseMessage; the reply
    /// payload is only exposed raw.
    /// </summary>
    class GpiQuery : BaseMessage
    {
        public GpiQuery()
            : base()
        {
        }

        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Null when the reply has no payload, so callers must check it before reading
                // GpiLevels.
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Gpi Levels
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// Returns the payload without decoding or length check; each read of ReceivedMessage
            /// supplies a new array copied by getRxMessageData.
            /// </summary>
            public byte[] GpiLevels
            {
                get
                {
                    return buff;
                }
            }
        }
    }

    class RfLinkProfileConfig : BaseMessage
    {
        public RfLinkProfileConfig(byte profileID)
            : base()
        {
            // Body is the single profile ID byte, sent as given.
            msgBody = new byte[1] { profileID };
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return rfLink Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received rfLink Config Class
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

    /// <summary>
    /// No StatusCode override here, so unlike the config commands its status is not derived from
    /// the reply byte.
    /// </summary>
    class RfLinkProfileQuery : BaseMessage
    {
        public RfLinkProfileQuery()
            : base()
        {
        }

        /// <summary>
        /// Return Reader rflink profile
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                // A reply without payload gives null here, while ProfileID's own checks cover a
                // null or empty buffer.
                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte ProfileID
            {
                get
                {
                    byte result = 0;

                    // Returns 0 when the buffer is null or empty; otherwise the first payload byte
                    // is the profile ID.
                    if (buff != null && buff.Length != 0)
                        result = buff[0];

                    return result;
                }
            }
        }
    }


    class ReaderAddressConfig : BaseMessage
    {
        public ReaderAddressConfig(byte address)
            : base()
        {
            // Body is the one address byte; Decode.ParseMessageNotification separately copies
            // frame byte 2 into a notification's address field.
            msgBody = new byte[1] { address };
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return Reader Address Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] Data = Decode.getRxMessageData(rxData);

                if (Data == null)
                    return null;
                return new ReceivedInfo(Data);
            }
        }

        /// <summary>
        /// Received ReaderAddressConfig Class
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

    /// <summary>
    /// Both constructors send a one-byte body, and success follows the shared 0x10 reply rule.
    /// </summary>
    class WorkAntennaConfig : BaseMessage
    {
        public WorkAntennaConfig()
            : base()
        {
            // The parameterless form sends a body of one zero byte.
            msgBody = new byte[1];
        }

        public WorkAntennaConfig(byte antenna)
            : base()
        {
            // Body is the antenna byte as given, with no range check.
            msgBody = new byte[1] { antenna };
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return Reader Work Antenna
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Work Antenna Class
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

    class WorkAntennaQuery : BaseMessage
    {
        public WorkAntennaQuery()
            : base()
        {
        }

        /// <summary>
        /// Any reply counts as Success whatever its content; Decode returns a new WorkAntennaQuery
        /// as both its connect and disconnect message, so those succeed whenever the reader answers
        /// at all.
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                statusCode = MsgStatusCode.Success;

                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Return Reader Work Antenna
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // This can be null even though StatusCode reported Success, when the reply had no
                // payload.
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Work Antenna Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte Antenna
            {
                get
                {
                    byte result = 0;

                    // The first payload byte is returned unchanged, unlike the inventory replies
                    // that mask it to two bits.
                    if (buff.Length > 0)
                        result = buff[0];

                    return result;
                }
            }
        }
    }

    class PowerConfig : BaseMessage
    {
        public PowerConfig(byte[] powers)
            : base()
        {
            // The caller's array becomes the body itself, not a copy, so later changes to it
            // change what msgBody holds; its length sets the body length.
            msgBody = powers;
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return Reader RF Power Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Tx Power Config Class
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

    class PowerQuery : BaseMessage
    {
        public PowerQuery()
            : base()
        {
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                // Any reply, even one with no payload, is Success; only a missing reply is
                // Timeout.
                statusCode = MsgStatusCode.Success;

                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Return Reader RF Power
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Tx Power Query Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            /// <summary>
            /// The whole payload is returned undecoded, so callers get as many bytes as the reply
            /// carried.
            /// </summary>
            public byte[] Power
            {
                get
                {
                    return buff;
                }
            }
        }
    }

    /// <summary>
    /// Code identical to PowerQuery; only the class differs, and its Power getter likewise returns
    /// the raw payload of whatever length arrives.
    /// </summary>
    class PowerQuery8Ant : BaseMessage
    {
        public PowerQuery8Ant()
            : base()
        {
        }

        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                statusCode = MsgStatusCode.Success;

                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Return Reader RF Power
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Tx Power Query Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }

            public byte[] Power
            {
                get
                {
                    return buff;
                }
            }
        }
    }

    class FrequencyConfig : BaseMessage
    {
        public FrequencyConfig(byte region, byte startFreq, byte endFreq)
            : base()
        {
            // Three-byte layout: region, startFreq and endFreq bytes, read back by FrequencyQuery
            // as FrequencyBand, StartFreqIndex and EndFreqIndex.
            msgBody = new byte[3];
            msgBody[0] = region;
            msgBody[1] = startFreq;
            msgBody[2] = endFreq;
        }


        public FrequencyConfig(int startFreq, byte FreqSpace, byte FreqQuantity)
            : base()
        {
            msgBody = new byte[6];
            // 0x04 in byte 0 is the marker FrequencyQuery.ReceivedInfo checks to pick this
            // six-byte layout when reading back.
            msgBody[0] = 0x04;
            msgBody[1] = FreqSpace;
            msgBody[2] = FreqQuantity;
            // startFreq goes out as a 24-bit big-endian value and only its low 24 bits are sent:
            // 915000 (0x0DF638) becomes 0x0D, 0xF6, 0x38.
            msgBody[3] = (byte)((startFreq >> 16) & 0xFF);
            msgBody[4] = (byte)((startFreq >> 8) & 0xFF);
            msgBody[5] = (byte)((startFreq) & 0xFF);

        }


        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                if (ReceivedMessage != null && ReceivedMessage.ConfigResult == 0x10)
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

        /// <summary>
        /// Return Reader RF Frequency Config
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received Frequency Config Class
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

    class FrequencyQuery : BaseMessage
    {
        public FrequencyQuery()
            : base()
        {
        }

        /// <summary>
        /// Any reply is Success; decoding the payload layout is left to ReceivedInfo.
        /// </summary>
        public override MsgStatusCode StatusCode
        {
            get
            {
                if (rxData == null)
                    return MsgStatusCode.Timeout;

                statusCode = MsgStatusCode.Success;

                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Return Reader RF Frequency
        /// </summary>
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                // Null when the reply has no payload, although StatusCode still reports Success.
                byte[] data = Decode.getRxMessageData(rxData);

                if (data == null)
                    return null;
                return new ReceivedInfo(data);
            }
        }

        /// <summary>
        /// Received FrequencyQuery Message Class
        /// </summary>
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }
            /// <summary>
            /// Byte 0 picks the layout: 0x04 means the six-byte spacing layout, anything else the
            /// region and index layout, e.g. payload 01 07 3B gives band 0x01, start 0x07, end
            /// 0x3B; a null or empty buffer also reads as 0x04.
            /// </summary>
            public byte FrequencyBand
            {
                get
                {
                    byte result = 0x04;

                    if (buff != null && buff.Length != 0)
                        result = buff[0];

                    return result;
                }
            }

            public byte StartFreqIndex
            {
                get
                {
                    byte result = 0xFF;

                    if (buff != null)
                    {
                        // Only meaningful in the region layout; for the 0x04 layout or a one-byte
                        // payload it returns 0xFF.
                        if (buff.Length > 1 && buff[0] != 0x04)
                        {
                            result = buff[1];
                        }
                    }

                    return result;
                }
            }

            public byte EndFreqIndex
            {
                get
                {
                    byte result = 0xFF;

                    if (buff != null)
                    {
                        // Needs at least three bytes and a non-0x04 band; otherwise 0xFF, as for
                        // StartFreqIndex.
                        if (buff.Length > 2 && buff[0] != 0x04)
                        {
                            result = buff[2];
                        }
                    }
                    return result;
                }
            }

            public byte FreqSpace
            {
                get
                {
                    byte result = 0x00;

                    if (buff != null)
                    {
                        // Bytes 1 and 2 mean spacing and quantity only when byte 0 is 0x04:
                        // payload 04 0A 32 0D F6 38 gives FreqSpace 0x0A and FreqQuantity 0x32,
                        // while the index properties return 0xFF for it.
                        if (buff.Length > 1 && buff[0] == 0x04)
                            result = buff[1];
                    }
                    return result;
                }
            }

            public byte FreqQuantity
            {
                get
                {
                    byte result = 0x00;

                    if (buff != null)
                    {
                        if (buff.Length > 2 && buff[0] == 0x04)
                            result = buff[2];
                    }
                    return result;
                }
            }

            public int StartFreq
            {
                get
                {
                    int result = 0x00;

                    if (buff != null)
                    {
                        // Rebuilds the 24-bit big-endian value FrequencyConfig writes: 0x0D, 0xF6,
                        // 0x38 give 915000; fewer than six bytes or another band give 0.
                        if (buff.Length > 5 && buff[0] == 0x04)
                            result = (buff[3] << 16) + (buff[4] << 8) + buff[5];
                    }
                    return result;
                }
            }
           
        }
    }
}
