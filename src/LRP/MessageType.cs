/*
 * Maps each LRP message class name to its numeric type code, and back. The static constructor
 * fills msgClass first and then builds msgType by inverting it, so both tables are complete before
 * either is first used. BaseMessage and BaseMessageNotification look up their own class name in
 * msgClass to set msgType. Most codes fit in one byte, while RxdRealTimeInventory and
 * RxdRealTimeInventoryError use the two-byte codes 0x8900 and 0x8904.
 */
using System.Collections.Generic;

namespace ReaderAPI.Protocol.LRP
{
    class MessageType
    {
        /// <summary>
        /// readonly fixes only the reference; the dictionaries themselves stay mutable after
        /// construction.
        /// </summary>
        public static readonly Dictionary<string, uint> msgClass = null;

        public static readonly Dictionary<uint, string> msgType = null;

        static MessageType()
        {
            msgClass = new Dictionary<string, uint>();

            #region System config
            msgClass.Add("IPConfig", 0X5C);
            msgClass.Add("IPQuery", 0X5D);
            msgClass.Add("GpoConfig", 0X61);
            msgClass.Add("GpiQuery", 0X60);
            msgClass.Add("RfLinkProfileConfig", 0X69);
            msgClass.Add("RfLinkProfileQuery", 0X6A);
            msgClass.Add("GroupConfig", 0X6C);
            msgClass.Add("GroupQuery", 0X6D);
            msgClass.Add("ResetReader", 0X70);
            msgClass.Add("ComBaudrateConfig", 0X71);
            msgClass.Add("ReaderAddressConfig", 0X73);
            #endregion

            #region 频率和天线
            msgClass.Add("WorkAntennaConfig", 0X74);
            msgClass.Add("WorkAntennaQuery", 0X75);
            msgClass.Add("PowerConfig", 0X76);
            msgClass.Add("PowerQuery", 0X77);
            msgClass.Add("PowerQuery8Ant", 0X97);
            msgClass.Add("FrequencyConfig", 0X78);
            msgClass.Add("FrequencyQuery", 0X79);
            #endregion

            #region 标签操作
            msgClass.Add("ReadTag", 0X81);
            msgClass.Add("WriteTag", 0X82);
            msgClass.Add("LockTag", 0X83);
            msgClass.Add("KillTag", 0X84);
            msgClass.Add("EpcMatchConfig", 0X85);
            msgClass.Add("EpcMatchQuery", 0X86);
            msgClass.Add("RealTimeInventory", 0X89);
            // These two-byte codes share 0x89 as their high byte with RealTimeInventory. Shifted
            // by BaseMessage.MessageID, 0x8900 with address 0x01 would give 0x890001.
            msgClass.Add("RxdRealTimeInventory", 0X8900);
            msgClass.Add("RxdRealTimeInventoryError", 0X8904);
            msgClass.Add("FastInventory", 0X8A);
            msgClass.Add("CustomizedSessionTargetInventory", 0X8B);
            msgClass.Add("FastTidConfig", 0X8C);
            msgClass.Add("FastTidSaveAndConfig", 0X8D);
            msgClass.Add("FastTidQuery", 0X8E);
            msgClass.Add("WriteTagBlock", 0X94);
            #endregion

            #region update
            msgClass.Add("UpdateStartByNet", 0XF0);
            msgClass.Add("UpdateStartByCom", 0XF1);
            msgClass.Add("UpdateComData", 0XF2);
            msgClass.Add("UpdateGetCtrlBoardVer", 0XF3);
            #endregion

            msgType = new Dictionary<uint, string>();

            // Inverting relies on every code being distinct, and all the codes listed are.
            // Dictionary.Add throws ArgumentException on a repeated key, which would abort the
            // static constructor and leave MessageType unusable through
            // TypeInitializationException.
            foreach (string key in msgClass.Keys)
            {
                msgType.Add(msgClass[key], key);
            }

        }
    }

}
