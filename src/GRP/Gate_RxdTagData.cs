/*
 * Parses a tag report that arrives as a BaseMessageNotification rather than as a reply to a
 * request. TagData walks the payload with a running index: a length-prefixed EPC, two skipped
 * bytes, then antenna, RSSI and a tag type, then optional TID and user data blocks. Each stage
 * first checks that enough bytes remain. If they don't, it returns the object filled so far.
 */
using System;
using ReaderAPI.EntityClass;
using ReaderAPI.Core;

namespace ReaderAPI.Protocol.GRP
{
    class Gate_RxdTagData:BaseMessageNotification
    {
        public Gate_RxdTagData()
        {
        }
        public ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] data = Decode.getRxMessageData(rxData);
                if (data == null)
                    return null;
                else
                    return new ReceivedInfo(data);
            }
        }
        public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff)
                : base(buff)
            {
            }
            public ReaderAPI.EntityClass.RxdTagData TagData
            {
                get
                {
                    RxdTagData tagData = null;
                    // A null buff gives null. Any non-null buff yields an RxdTagData, possibly
                    // with nothing set.
                    if (buff!=null)
                    {
                        int index = 0;

                        tagData = new RxdTagData();
                        if (buff.Length >= 2)
                        {
                            // The EPC length is two bytes, big-endian. If fewer bytes follow than
                            // it declares, EPC stays unset.
                            int epcLength = (buff[0] << 8) + buff[1];
                            if (buff.Length - 2 < epcLength)
                                return tagData;
                            tagData.EPC = new byte[epcLength];
                            index += 2;
                            Array.Copy(buff, index, tagData.EPC, 0, tagData.EPC.Length);
                            index += tagData.EPC.Length;
                            // The two bytes after the EPC are skipped without being read.
                            index += 2;

                            byte tagType = 0;
                            // EPC length + 8 covers the 2-byte length prefix, the EPC, the 2
                            // skipped bytes, 1 antenna byte, 2 RSSI bytes and 1 type byte.
                            if (buff.Length >= tagData.EPC.Length + 8)
                            {
                                tagData.Antenna = buff[index];
                                index++;
                                // The RSSI bytes are swapped into tempRssi so that, on a
                                // little-endian host, BitConverter reads them as a big-endian
                                // signed value. For example, 0xFF 0x9C is -100, stored as -10.0.
                                byte[] tempRssi = new byte[2];
                                tempRssi[1] = buff[index];
                                index++;
                                tempRssi[0] = buff[index];
                                index++;
                                double rssi = BitConverter.ToInt16(tempRssi, 0);
                                tagData.RSSI = rssi / 10;
                                tagType = buff[index];
                                index++;
                            }
                            // Optional blocks are only looked for when the type byte is 0 and at
                            // least two bytes lie beyond it.
                            if (tagType == 0 && buff.Length >= tagData.EPC.Length + 10)
                            {
                                // A TID block is tag 0x03, a two-byte length and the data, and it
                                // must come before any user data block. A declared length longer
                                // than what remains stops parsing at that point.
                                if (buff.Length > index + 2 && buff[index] == 0x03)
                                {
                                    int tidLength = (buff[index + 1] << 8) + buff[index + 2];
                                    if (buff.Length - index - 3 < tidLength)
                                        return tagData;
                                    tagData.TID = new byte[tidLength];
                                    index += 3;
                                    Array.Copy(buff, index, tagData.TID, 0, tagData.TID.Length);
                                    index += tagData.TID.Length;
                                }

                                // User data uses the same form with tag 0x04. If the next byte is
                                // neither tag, the remaining bytes are ignored.
                                if (buff.Length > index + 2 && buff[index] == 0x04)
                                {
                                    int userDataLength = (buff[index + 1] << 8) + buff[index + 2];
                                    if (buff.Length - index - 3 < userDataLength)
                                        return tagData;
                                    tagData.UserData = new byte[userDataLength];
                                    index += 3;
                                    Array.Copy(buff, index, tagData.UserData, 0, tagData.UserData.Length);
                                    index += tagData.UserData.Length;
                                }
                            }
                        }
                    }

                    return tagData;
                }
            }
        }
    }
}
