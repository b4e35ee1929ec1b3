/*
 * Holds two static lookup tables that pair command names with numeric message codes, one table for
 * each direction. The static constructor fills msgClass by hand and then builds msgType by
 * inverting it. msgType therefore starts as the exact inverse of msgClass, and both tables are
 * ready before either field is first used.
 */
using System.Collections.Generic;


namespace ReaderAPI.Protocol.VALLEZO {
    internal class MessageType {
        /// <summary>
        /// readonly fixes only the reference; the dictionaries themselves can still be changed by
        /// any code that reaches them.
        /// </summary>
        public readonly static Dictionary<string, uint> msgClass = null;
        public readonly static Dictionary<uint, string> msgType = null;

        static MessageType() {
            #region 匹配命令和类型字典|msgClass
            msgClass = new Dictionary<string, uint>();
            msgClass.Add("GetProductModel", 0x1003);
            msgClass.Add("GetSoftVersion", 0x1004);
            msgClass.Add("GetHardVersion", 0x1005);
            msgClass.Add("GetSerialNumber", 0x1006);

            msgClass.Add("StopRead", 0x1101);
            msgClass.Add("FactoryReset", 0x1102);
            msgClass.Add("ReStart", 0x1107);


            msgClass.Add("GetFreqChannel", 0x1201);
            msgClass.Add("GetFreqPoint", 0x1202);
            msgClass.Add("GetPowerLevel", 0x1203);
            msgClass.Add("GetPowerInfo", 0x1204);
            msgClass.Add("GetAntEnable", 0x1205);
            msgClass.Add("GetRSSISwitch", 0x1206);
            msgClass.Add("GetInventoryMode", 0x1207);
            msgClass.Add("GetPortNumber", 0x1208);

            msgClass.Add("SetPowerInfo", 0x1304);
            msgClass.Add("SetAntEnable", 0x1305);
            msgClass.Add("SetRSSISwitch", 0x1306);
            msgClass.Add("SetInventoryMode", 0x1307);


            msgClass.Add("ReadEPC", 0x2001);
            msgClass.Add("ReadTID", 0x2002);
            msgClass.Add("GeneralRead", 0x2003);


            msgClass.Add("SelectTag", 0x2101);
            msgClass.Add("WriteEPC", 0x2102);
            msgClass.Add("ReadUserdata", 0x2103);
            msgClass.Add("WriteUserdata", 0x2104);
            msgClass.Add("SetPassword", 0x2105);
            msgClass.Add("KillPassword", 0x2106);
            msgClass.Add("LockTag", 0x2107);
            msgClass.Add("KillTag", 0x2108);
            msgClass.Add("AccessTag", 0x2109);
            msgClass.Add("GeneralWrite", 0x210A);
            msgClass.Add("SearchModule", 0xD200);
            #endregion
            #region 匹配类型和命令字典|msgType
            msgType = new Dictionary<uint, string>();
            // Inverting needs every code to be unique. A repeated code makes Add throw
            // ArgumentException, which surfaces as TypeInitializationException on first use of the
            // class; a repeated name already fails the same way in msgClass.
            foreach (string k in msgClass.Keys)
            {
                msgType.Add(msgClass[k], k);
            }
            #endregion

        }


 

    }


}
