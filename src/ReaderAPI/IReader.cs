/*
 * Declares the contract each protocol-specific reader implements: connecting over an IPort, device
 * information and communication settings, RF power, frequency and baseband settings, tag scanning
 * and tag access, GPIO and gate triggers, Wiegand output and firmware upgrades. Every operation
 * also hands back failure text through its out errStr. Results that come later, such as scanned
 * tags and trigger states, are delivered through the three events, each carrying the reader's
 * name.
 */
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI
{
    /**
     * @className：IReader.cs
     * @description：各协议读写器的公共接口, CommonReader 通过它调用读写器
     */
    interface IReader
    {
        #region 属性
        IPort CommPort { get; set; }
        bool IsConnected { get; }
        ProtocolVersion ProtocolVer { get; set; }
        string ReaderName { get; set; }
        InventoryParam inventoryParam { get; set; }
        byte Group { get; set; }
        #endregion

        #region 事件
        event TagDataReceivedHandle OnTagDataReceived;
        event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        event TriggerRxdDataStateHandle OnTriggerRxdDataState;
        #endregion

        #region 方法
        /// <summary>
        /// In the CRP tests, a refused connection gives false with a non-empty errStr rather than
        /// an exception.
        /// </summary>
        bool Connect(out string errStr);
        void Disconnect(out string errStr);
        ReaderInfo ReaderInfoQuery(out string errStr);
        ReaderInfo FirmwareVersionQuery(out string errStr);
        IpParameter GetIpParameter(out string errStr);
        bool SetIpParameter(IpParameter ipParam, out string errStr);
        BaudRate GetComParameter(out string errStr);
        bool SetComParameter(BaudRate baudRate, out string errStr);
        RS485Parameter GetRS485Parameter(out string errStr);
        bool SetRS485Parameter(RS485Parameter param, out string errStr);
        bool SetReaderAddress(byte address, out string errStr);
        bool SetReaderPortNum(byte portnum, out string errStr);
        /// <summary>
        /// Maps antenna number to power. In the CRP tests, a reply body of 01 1E 02 1A becomes {1:
        /// 30, 2: 26}, and the same dictionary can be passed back to SetPowerList unchanged.
        /// </summary>
        Dictionary<byte, byte> GetPowerList(out string errStr);
        bool SetPowerList(Dictionary<byte, byte> powerList, out string errStr);
        /// <summary>
        /// In the CRP tests the serial number is sent as four big-endian bytes, so 7 goes out as
        /// 00000007.
        /// </summary>
        bool KeepAlive(int msgSerialNumber, out string errStr);
        RfidCapabilityQueryResponse GetRfidCapability(out string errStr);
        /// <summary>
        /// The bool only reports that the command was accepted. In the CRP tests the tags arrive
        /// afterwards through OnTagDataReceived, one event per tag, in the order the reader sent
        /// them.
        /// </summary>
        bool ScanEPC(uint antenna, bool isLoop, out string errStr);
        bool ScanTID(uint antenna, bool isLoop, byte maxLenght, out string errStr);
        bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr);
        bool TagInventory(ScanTagParameter param, out string errStr);
        bool Inventory6BTag(ScanTagParameter param, out string errStr);
        /// <summary>
        /// In the CRP tests Stop returns true even though the device never answers the stop frame.
        /// </summary>
        bool Stop(out string errStr);
        bool EpcMatch(byte[] epc, out string errStr);
        /// <summary>
        /// Unlike the scans, ReadTag returns the tag it reads directly. In the CRP tests that tag
        /// raises no OnTagDataReceived event.
        /// </summary>
        RxdTagData ReadTag(ReadTagParameter param, out string errStr);
        bool WriteTag(WriteTagParameter param, out string errStr);
        bool LockTag(LockTagParameter param, out string errStr);
        bool KillTag(KillTagParameter param, out string errStr);
        /// <summary>
        /// Values read here can be passed back unchanged to SetEpcBasebandParameter, as the CRP
        /// tests do.
        /// </summary>
        Dictionary<EpcBasebandParam, byte> GetEpcBasebandParameter(out string errStr);
        bool SetEpcBasebandParameter(Dictionary<EpcBasebandParam, byte> paramList, out string errStr);
        Dictionary<byte, byte> GetGpiLevel(out string errStr);
        bool SetGpoLevel(Dictionary<byte, byte> gpoLevel, out string errStr);
        bool GpiTriggerConfig(Gate_GpiTriggerParameter param, out string errStr);
        Gate_GpiTriggerParameter GpiTriggerQuery(byte port, out string errStr);
        bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr);
        Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr);
        FrequencyParameter GetFrequency(out string errStr);
        bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr);
        bool SetFrequency(FrequencyParameter freqParam, out string errStr);
        bool SetInventoryMode(GateInventoryModeParameter param, out string errStr);
        GateInventoryModeParameter GetInventoryMode(out string errStr);
        bool FirmwareUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr);
        bool BasebandUpgrade(Gate_CtrbUpdataAppPackage package, out string errStr);
        bool ResetReader(out string errStr);
        bool SetWGParameter(Gate_WGParameter param, out string errStr);
        Gate_WGParameter GetWGParameter(out string errStr);
        bool SetTagReportParamter(ushort repeatTime, byte rssi, out string errStr);
        TagReportParameter GetTagReportParamter(out string errStr);
        bool SwitchModuleGroup(byte group, out string errStr);
        bool SetRFCarrier(uint ant, byte freq, out string errStr);
        SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr);
        #endregion
    }
}
