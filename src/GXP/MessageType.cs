/*
 * Keeps a static two-way lookup between message class names and the numeric message codes used by
 * this protocol namespace. The static constructor fills msgClass entry by entry. It then walks
 * msgClass's keys to build msgType with each pair reversed. Both tables are complete before any
 * static member is first read. To add a message, add one line to msgClass; the reverse entry is
 * created automatically.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.GXP
{
    public class MessageType
    {
        /// <summary>
        /// Keys are class names exactly as written and values are their codes. Lookups use the
        /// default string comparer, so they are case-sensitive.
        /// </summary>
        public static readonly Dictionary<string, uint> msgClass; //从msg类型获取参数类型
        /// <summary>
        /// Reverse of msgClass, built at the end of the static constructor. It stays consistent
        /// only because every name maps to a different code.
        /// </summary>
        public static readonly Dictionary<uint, string> msgType; //从参数类型获取msg
        static MessageType()
        {
            msgClass = new Dictionary<string, uint>();

            // Every code listed here is distinct. A repeated name would throw here, and a repeated
            // code would throw in the reverse loop; either one fails type initialization.
            msgClass.Add("MsgReaderInfoQuery", 0x0100);
            msgClass.Add("MsgComParamConfig", 0x0102);
            msgClass.Add("MsgComParamQuery", 0x0103);
            msgClass.Add("MsgRS485ParamConfig", 0x0115);
            msgClass.Add("MsgRS485ParamQuery", 0x0116);
            msgClass.Add("MsgIpParamConfig", 0x0104);
            msgClass.Add("MsgIpParamQuery", 0x0105);
            msgClass.Add("MsgGpoConfig", 0x0109);
            msgClass.Add("MsgGpiQuery", 0x010A);
            msgClass.Add("MsgGpiTriggerConfig", 0x010B);
            msgClass.Add("MsgGpiTriggerStart", 0x1100);
            msgClass.Add("MsgGpiTriggerStop", 0x1101);
            msgClass.Add("MsgGpiTriggerQuery", 0x010C);
            msgClass.Add("MsgWGParamConfig", 0x010D);
            msgClass.Add("MsgWGParamQuery", 0x010E);
            msgClass.Add("MsgReaderReset", 0x010F);
            msgClass.Add("MsgKeepAlive", 0x0112);
            msgClass.Add("MsgRxdKeepAlive", 0x1112);
            msgClass.Add("MsgRfidCapabilityQuery", 0x0200);
            msgClass.Add("MsgPowerConfig", 0x0201);
            msgClass.Add("MsgPowerQuery", 0x0202);
            msgClass.Add("MsgFrequencyBandConfig", 0x0203);
            msgClass.Add("MsgFrequencyBandQuery", 0x0204);
            msgClass.Add("MsgFrequencyConfig", 0x0205);
            msgClass.Add("MsgFrequencyQuery", 0x0206);
            msgClass.Add("MsgAntennaConfig", 0x0207);
            msgClass.Add("MsgTagReportParamConfig", 0x0209);
            msgClass.Add("MsgTagReportParamQuery", 0x020A);
            msgClass.Add("MsgTagInventory", 0x0210);
            msgClass.Add("MsgWriteTag", 0x0211);
            msgClass.Add("MsgLockTag", 0x0212);
            msgClass.Add("MsgKillTag", 0x0213);
            msgClass.Add("MsgEpcBasebandParameterConfig", 0x020B);
            msgClass.Add("MsgEpcBasebandParameterQuery", 0x020C);
            msgClass.Add("Msg6BTagInventory", 0x0240);
            msgClass.Add("MsgStop", 0x02FF);
            msgClass.Add("MsgRxdTagData", 0x1200);
            msgClass.Add("MsgRxd6BTagData", 0x1220);
            msgClass.Add("MsgFirmwareUpgrade", 0x0400);
            msgClass.Add("MsgBasebandUpgrade", 0x0401);
            msgClass.Add("MsgCarrierWave", 0x0500);
            msgClass.Add("MsgSWRQuery",0x0505);


            //反转字典，使用MessageType作为键
            msgType = new Dictionary<uint, string>();
            // Iterating the forward table gives msgType exactly the same pairs, reversed. For
            // example, 0x0205 maps back to "MsgFrequencyConfig".
            foreach (string className in msgClass.Keys)
            {
                msgType.Add(msgClass[className], className);
            }
        }
    }
}
