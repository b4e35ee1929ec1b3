/*
 * Keeps two static tables of the reader's command codes, filled once by the static constructor
 * before either is first read. Each entry pairs a message name with the byte sent in the request
 * and the byte expected in its reply. msgClass finds an entry by name and msgType finds the same
 * entry by either byte, so an outgoing message's name and an incoming frame's code both lead to
 * one MsgInfo.
 */
using ReaderAPI.EntityClass;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DORMEZO {
    internal class MessageType {
        /// <summary>
        /// Keys are the same strings as each entry's Name; readonly still allows the single
        /// assignment made in the static constructor.
        /// </summary>
        public static readonly Dictionary<string, MsgInfo> msgClass = null;
        public static readonly Dictionary<byte, MsgInfo> msgType = null;

        /// <summary>
        /// In every entry below the response code is the request code plus one, e.g. 0x84 and 0x85
        /// for MsgReadTag.
        /// </summary>
        public class MsgInfo {
            public string Name;
            public byte RequestID;
            public byte ResponseID;
            public MsgInfo(string Name, byte RequestID, byte ResponseID) {
                this.Name = Name;
                this.RequestID = RequestID;
                this.ResponseID = ResponseID;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a new entry that reuses a name, or any code
        /// already listed as a request or a response, makes this constructor fail and leaves the
        /// type unusable.
        /// </summary>
        static MessageType() {
            msgClass = new Dictionary<string, MsgInfo>();
            msgClass.Add("MsgHardwareVersionQuery", new MsgInfo("MsgHardwareVersionQuery", 0x00, 0x01));
            msgClass.Add("MsgFirmwareVersionQuery", new MsgInfo("MsgFirmwareVersionQuery", 0x02, 0x03));

            msgClass.Add("MsgPowerConfig", new MsgInfo("MsgPowerConfig", 0x10, 0x11));
            msgClass.Add("MsgPowerQuery", new MsgInfo("MsgPowerQuery", 0x12, 0x13));
            msgClass.Add("MsgFreqConfig", new MsgInfo("MsgFreqConfig", 0x14, 0x15));
            msgClass.Add("MsgFreqQuery", new MsgInfo("MsgFreqQuery", 0x16, 0x17));
            msgClass.Add("MsgGen2ParamConfig", new MsgInfo("MsgGen2ParamConfig", 0x20, 0x21));
            msgClass.Add("MsgGen2ParamQuery", new MsgInfo("MsgGen2ParamQuery", 0x22, 0x23));
            msgClass.Add("MsgAntennaConfig", new MsgInfo("MsgAntennaConfig", 0x28, 0x29));
            msgClass.Add("MsgAntennaQuery", new MsgInfo("MsgAntennaQuery", 0x2A, 0x2B));
            msgClass.Add("MsgFreqAreaConfig", new MsgInfo("MsgFreqAreaConfig", 0x2C, 0x2D));
            msgClass.Add("MsgFreqAreaQuery", new MsgInfo("MsgFreqAreaQuery", 0x2E, 0x2F));
            msgClass.Add("MsgGpioConfig", new MsgInfo("MsgGpioConfig", 0x46, 0x47));
            msgClass.Add("MsgGpioQuery", new MsgInfo("MsgGpioQuery", 0x48, 0x49));
            msgClass.Add("MsgRfParamConfig", new MsgInfo("MsgRfParamConfig", 0x52, 0x53));
            msgClass.Add("MsgRfParamQuery", new MsgInfo("MsgRfParamQuery", 0x54, 0x55));
            msgClass.Add("MsgIpParamConfig", new MsgInfo("MsgIpParamConfig", 0x58, 0x59));

            msgClass.Add("MsgComParamConfig", new MsgInfo("MsgComParamConfig", 0x66, 0x67));
            msgClass.Add("MsgReaderReset", new MsgInfo("MsgReaderReset", 0x68, 0x69));
            msgClass.Add("MsgTagFilter", new MsgInfo("MsgTagFilter", 0x6E, 0x6F));
            msgClass.Add("MsgEpcTidInventoryConfig", new MsgInfo("MsgEpcTidInventoryConfig", 0x70, 0x71));
            msgClass.Add("MsgEpcTidInventoryQuery", new MsgInfo("MsgEpcTidInventoryQuery", 0x72, 0x73));

            msgClass.Add("MsgStop", new MsgInfo("MsgStop", 0x8C, 0x8D));
            msgClass.Add("MsgTagInventory_Single", new MsgInfo("MsgTagInventory_Single", 0x80, 0x81));
            msgClass.Add("MsgTagInventory", new MsgInfo("MsgTagInventory", 0x82, 0x83));
            msgClass.Add("MsgReadTag", new MsgInfo("MsgReadTag", 0x84, 0x85));
            msgClass.Add("MsgWriteTag", new MsgInfo("MsgWriteTag", 0x86, 0x87));
            msgClass.Add("MsgLockTag", new MsgInfo("MsgLockTag", 0x88, 0x89));
            msgClass.Add("MsgKillTag", new MsgInfo("MsgKillTag", 0x8A, 0x8B));

            // The reader's error frame: a lookup by code for 0xFE or 0xFF gives RXDErrMsg.
            msgClass.Add("RXDErrMsg", new MsgInfo("RXDErrMsg", 0xFE, 0xFF));


            // Both codes of an entry point to the same object, so a byte lookup cannot tell a
            // request from a reply: 0x84 and 0x85 both give MsgReadTag, and a caller has to
            // compare the code with RequestID or ResponseID.
            msgType = new Dictionary<byte, MsgInfo>();
            foreach(string key in msgClass.Keys) {
                msgType.Add(msgClass[key].RequestID, msgClass[key]);
                msgType.Add(msgClass[key].ResponseID, msgClass[key]);
            }

        }
    }
}
