/*
 * Part of the DRP Reader holding every IReader member this protocol does not implement. Each
 * method ignores its arguments, sends nothing, sets errStr to the same unsupported-command text
 * and returns null, false, or a fixed enum value, so callers see failure in the same way whichever
 * member they call.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.DRP
{
    /// <summary>
    /// Reader 的另一部分: DRP 协议不支持的 IReader 成员 (DRP 只有读标签 ReadTag 与标签上报 TagMsg)
    /// </summary>
    partial class Reader
    {
        /// <summary>
        /// Reader info cannot be read over DRP. errStr is never empty from any member in this part,
        /// so code that tests errStr == "" treats all of them as failures.
        /// </summary>
        public ReaderInfo ReaderInfoQuery(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public IpParameter GetIpParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetIpParameter(IpParameter ipParam, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public BaudRate GetComParameter(out string errStr)
        {
            errStr = "不支持的指令";
            // BaudRate is an enum and cannot be null, so a fixed value is returned; callers must
            // rely on errStr, not on the returned rate, to detect the failure.
            return BaudRate.R115200;
        }

        public bool SetComParameter(BaudRate baudRate, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public RS485Parameter GetRS485Parameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetRS485Parameter(RS485Parameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetReaderAddress(byte address, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetReaderPortNum(byte portnum, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public Dictionary<byte, byte> GetPowerList(out string errStr)
        {
            errStr = "不支持的指令";
            // The result is null, not an empty dictionary, so callers must null-check it before
            // enumerating the power table.
            return null;
        }

        public bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// KeepAlive always returns false here, so any link-monitoring loop that depends on it will
        /// report failure for every call over DRP.
        /// </summary>
        public bool KeepAlive(int msgSerialNumber, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public RfidCapabilityQueryResponse GetRfidCapability(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        /// <summary>
        /// EPC scanning is rejected before anything is sent, so no tag events come from this call;
        /// the same applies to ScanTID, ScanUserData, TagInventory and Inventory6BTag below.
        /// </summary>
        public bool ScanEPC(uint antenna, bool isLoop, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool TagInventory(ScanTagParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool Inventory6BTag(ScanTagParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool EpcMatch(byte[] epc, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Tag write, lock and kill are all refused. The parameter objects are never read, so even
        /// null arguments produce the same false result.
        /// </summary>
        public bool WriteTag(WriteTagParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool LockTag(LockTagParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool KillTag(KillTagParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Baseband get/set both fail; the getter returns null rather than an empty map, matching
        /// the other dictionary-returning members.
        /// </summary>
        public Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public Dictionary<byte, byte> GetGpiLevel(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public FrequencyParameter GetFrequency(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        /// <summary>
        /// Both frequency setters and GetFrequency fail here without sending anything, whatever the
        /// contents of freqParam.
        /// </summary>
        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetFrequency(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetInventoryMode(GateInventoryModeParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public GateInventoryModeParameter GetInventoryMode(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        /// <summary>
        /// Firmware and baseband upgrades are refused, so the package is never sent or inspected.
        /// </summary>
        public bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// Reset is not available, so a caller that needs the reader restarted must handle the
        /// false result itself.
        /// </summary>
        public bool ResetReader(out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetWGParameter(Gate_WGParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public Gate_WGParameter GetWGParameter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public TagReportParameter GetTagReportParamter(out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// SWR query and RF carrier control both fail; GetSWRParameter returns null, so callers
        /// must check before reading its fields.
        /// </summary>
        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }
    }
}
