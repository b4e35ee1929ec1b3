/*
 * Maps message class names, without namespace, to 16-bit CRP message codes, and builds the reverse
 * map from code to name. The base message constructors use msgClass to set msgType.
 */
using System.Collections.Generic;

namespace ReaderAPI.Protocol.CRP
{
    internal class MessageType
    {
        /// <summary>
        /// Keyed by short class name. For example, a class named MsgPowerConfig gets 0x0201. A
        /// class whose name is not listed keeps its default msgType.
        /// </summary>
        public static readonly Dictionary<string, ushort> msgClass = null;
        /// <summary>
        /// The reverse of msgClass, filled at the end of the static constructor. It lets a received
        /// code be turned back into a class name.
        /// </summary>
        public static readonly Dictionary<ushort, string> msgType = null;

        /// <summary>
        /// Runs once, before either map is first used. Dictionary.Add throws on a repeated key, so
        /// every name and every code must be unique. Otherwise the type fails to initialise.
        /// </summary>
        static MessageType()
        {
            msgClass = new Dictionary<string, ushort>();

            #region Device 信息管理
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
            // The GPI trigger start and stop messages, and the MsgRxd names, use codes from 0x1100
            // upward rather than the 0x01xx to 0x05xx groups.
            msgClass.Add("MsgGpiTriggerStart", 0x1100);
            msgClass.Add("MsgGpiTriggerStop", 0x1101);
            msgClass.Add("MsgGpiTriggerQuery", 0x010C);
            msgClass.Add("MsgWGParamConfig", 0x010D);
            msgClass.Add("MsgWGParamQuery", 0x010E);
            msgClass.Add("MsgReaderReset", 0x010F);

            msgClass.Add("MsgKeepAlive", 0x0112);
            msgClass.Add("MsgRxdKeepAlive", 0x1112);
            #endregion

            #region RF control and inventory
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
            #endregion

            #region upgrade
            msgClass.Add("MsgFirmwareUpgrade", 0x0400);
            msgClass.Add("MsgBasebandUpgrade", 0x0401);
            #endregion
            #region RF test

            msgClass.Add("MsgCarrierWave", 0x0500);
            msgClass.Add("MsgSWRQuery", 0x0505);
            #endregion
            // Each code in msgClass is distinct, so each becomes one key here. Adding a second
            // name with an existing code would make this Add throw.
            msgType = new Dictionary<ushort, string>();
            foreach (string key in msgClass.Keys)
            {
                msgType.Add(msgClass[key], key);
            }

        }
    }
}
