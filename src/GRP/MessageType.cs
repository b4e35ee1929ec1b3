/*
 * Holds two static lookup tables for the gate protocol: msgClass maps message names to one-byte
 * message codes, and msgType maps each code back to its name. The static constructor fills both
 * once, msgClass first and then msgType from its entries. Many keys equal the class names of
 * message types in this protocol, such as CMD_EPCFilterConfig, MsgWriteTag and MsgKillTag.
 */
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.GRP
{
    class MessageType
    {
        /// <summary>
        /// This is the name-to-code table. The readonly modifier only stops the field from being
        /// reassigned; the dictionary itself can still be changed.
        /// </summary>
        public static readonly Dictionary<string, uint> msgClass = null;
        /// <summary>
        /// This is the code-to-name table, built from msgClass so that the two tables hold the same
        /// pairs.
        /// </summary>
        public static readonly Dictionary<uint, string> msgType = null;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key. A repeated name here, or two names sharing one
        /// code in the reverse loop, makes the static constructor throw, and the type then fails
        /// with TypeInitializationException on first use.
        /// </summary>
        static MessageType()
        {
            msgClass = new Dictionary<string, uint>();
            // Codes are grouped by function, but not every code in a range is used. For example,
            // 0x54, 0x6B, 0x7B, 0x7D and 0x7E have no entry, so they appear in neither table.
            msgClass.Add("Gate_PassingMessages", 0xA1);//161
            msgClass.Add("Gate_RxdTagData", 0xA3);//163
            msgClass.Add("Gate_RxdTagData_SmartContainer", 0xA4);//164

            msgClass.Add("CMD_EPCFilterConfig", 0xBA);//186
            msgClass.Add("CMD_EPCFilterQuery", 0xBB);//187
            //Gate配置
            msgClass.Add("Gate_CtrbServerConfig", 0xEE);//238
            msgClass.Add("Gate_CtrbHeartbeat", 0xEF);//239 
            msgClass.Add("Gate_CtrbRestart", 0xF0);//240
            msgClass.Add("Gate_CtrbUtcTimeConfig", 0xF1);//241
            msgClass.Add("Gate_CtrbUtcTimeQuery", 0xF2);//242
            msgClass.Add("Gate_CtrbLinkConfirm", 0xF3);//243
            msgClass.Add("Gate_CtrbMacConfig", 0xF4);//244
            msgClass.Add("Gate_CtrbMacQuery", 0xF5);//245
            msgClass.Add("Gate_CtrbIPConfig", 0xF6);//246
            msgClass.Add("Gate_CtrbIPQuery", 0xF7);//247
            msgClass.Add("Gate_CtrbDefaultParam", 0xF8);//248
            msgClass.Add("Gate_CtrbModuleTypeConfig", 0xF9);//249
            msgClass.Add("Gate_CtrbModuleTypeQuery", 0xFA);//250
            msgClass.Add("Gate_CtrbUpdataApp", 0xFB);//251
            msgClass.Add("Gate_CtrbComParamConfig", 0xFC);//252
            msgClass.Add("Gate_CtrbComParamQuery", 0xFD);//253
            msgClass.Add("Gate_CtrbVersionQuery", 0xFE);//254

            //射频参数配置
            msgClass.Add("Gate_PowerListConfig", 0x40);//64   
            msgClass.Add("Gate_PowerListQuery", 0x41);//65
            msgClass.Add("Gate_FrequencyBandConfig", 0x42);//66
            msgClass.Add("Gate_FrequencyConfig", 0x43);//67
            msgClass.Add("Gate_FrequencyQuery", 0x44);//68

            // The codes from 0x45 to 0x4C are keyed by the names of the MsgWriteTag, MsgLockTag,
            // MsgKillTag, MsgCarrierWave, MsgSWRQuery, MsgSetWGParameter, MsgGetWGParameter and
            // MsgSetReaderPortNum classes.
            msgClass.Add("MsgWriteTag", 0x45);//69
            msgClass.Add("MsgLockTag", 0x46);//70
            msgClass.Add("MsgKillTag", 0x47);//71
            msgClass.Add("MsgCarrierWave", 0x48);//72
            msgClass.Add("MsgSWRQuery", 0x49);//73
            msgClass.Add("MsgSetWGParameter", 0x4A);//74
            msgClass.Add("MsgGetWGParameter", 0x4B);//75
            msgClass.Add("MsgSetReaderPortNum", 0x4C);//76

            msgClass.Add("Gate_EasConfig", 0x50);//80
            msgClass.Add("Gate_EasQuery", 0x51);//81
            msgClass.Add("Gate_WorkReaderConfig", 0x52);//82
            msgClass.Add("Gate_WorkReaderQuery", 0x53);//83

            msgClass.Add("Gate_IrDelayConfig", 0x55);//85
            msgClass.Add("Gate_IrDelayQuery", 0x56);//86
            msgClass.Add("Gate_ManualInventory", 0x57);//87
            msgClass.Add("Gate_InventoryModeConfig", 0x58);//88
            msgClass.Add("Gate_InventoryModeQuery", 0x59);//89
            msgClass.Add("Gate_RxdIrTriggerState", 0x5A);//90
            msgClass.Add("Gate_RxdInOutResult", 0x5B);//91

            msgClass.Add("Gate_PeopleCountConfig", 0x5C);//92
            msgClass.Add("Gate_PeopleCountQuery", 0x5D);//93

            msgClass.Add("Gate_BufModeConfig", 0x5E);//94
            msgClass.Add("Gate_BufModeQuery", 0x5F);//95
            msgClass.Add("Gate_RxdBufData", 0x60);//96

            msgClass.Add("Gate_ReaderClientConfig", 0x61);//97
            msgClass.Add("Gate_ReaderClientQuery", 0x62);//98

            msgClass.Add("Gate_GpoConfig", 0x63);//99
            msgClass.Add("Gate_GpiQuery", 0x64);//100

            msgClass.Add("Gate_GpiTriggerConfig", 0x65);//101
            msgClass.Add("Gate_GpiTriggerQuery", 0x66);//102
            msgClass.Add("Gate_RxdGpiTriggerState", 0x67);//103

            msgClass.Add("Gate_TriggerFrameConfig", 0x68);//104
            msgClass.Add("Gate_TriggerFrameQuery", 0x69);//105
            msgClass.Add("Gate_TriggerRxdDataState", 0x6A);//106

            msgClass.Add("Gate_TriggerInOutConfig", 0x6C);//108
            msgClass.Add("Gate_TriggerInOutQuery", 0x6D);//109

            msgClass.Add("Gate_EasMaskMatchConfig", 0x6E);//110
            msgClass.Add("Gate_EasMaskMatchQuery", 0x6F);//111

            msgClass.Add("Gate_SmartContainerInventory", 0x70);//112
            msgClass.Add("Gate_InventoryPortConfig", 0x71);//113
            msgClass.Add("Gate_InventoryPortQuery", 0x72);//114

            msgClass.Add("Gate_IrEnableConfig", 0x73);//115
            msgClass.Add("Gate_IrEnableQuery", 0x74);//116


            msgClass.Add("Gate_SwithModuleGourp", 0x75);//117
            msgClass.Add("Gate_SetLEDFlash", 0x76);//118
            msgClass.Add("Gate_SetLightUP", 0x77);//119
            msgClass.Add("Gate_SwithPort", 0x78);//120
            msgClass.Add("Gate_IrInventory", 0x79);//121
            msgClass.Add("Gate_SetLEDGPO", 0x7A);//122
            msgClass.Add("Gate_RxIrInd", 0x7C);//124

            msgClass.Add("Gate_GetBaseBandVersion", 0x7F);//127

            msgClass.Add("ReaderAddressConfig", 0x80);//128
            msgClass.Add("ReaderAddressQuery", 0x81);//129


            msgClass.Add("Gate_AddAccessEpc", 0x92);//146
            msgClass.Add("Gate_DeleteAccessEpc", 0x93);//147
            msgClass.Add("Gate_CleanAccessEpc", 0x94);//148

            msgClass.Add("CMD_SetDeviceID", 0x95);//149
            msgClass.Add("CMD_GetDeviceID", 0x96);//150

            //build the reverse dictionary
            msgType = new Dictionary<UInt32, string>();
            // Adding to msgType while enumerating msgClass.Keys is allowed because only msgType
            // changes. Each code becomes a key here, so every code must be unique across all
            // names.
            foreach (string key in msgClass.Keys)
            {
                msgType.Add(msgClass[key], key);
            }
        }
    }
}
