/*
 * Contract for a gate (access-control) device. It provides properties for the gate's protocol and
 * its built-in readers' protocol, two reader enable flags, and events for tag data, infrared,
 * in/out, GPI and trigger-frame states. Request methods are grouped into controller, EAS/work
 * reader/infrared, inventory, counting/buffer/client, IO/trigger frame and power table. Every
 * method except Connect and Disconnect reports failure through an errStr out parameter.
 */
using System;
using System.Collections.Generic;
using ReaderAPI.Core;
using ReaderAPI.EntityClass;

namespace ReaderAPI
{
    /**
     * @className：IGate.cs
     * @description：门禁设备的公共接口, CommonGate 通过它调用门禁 (GRP)
     */
    interface IGate
    {
        #region 属性
        /// <summary>
        /// 门禁通讯协议版本
        /// </summary>
        ProtocolVersion ProtocolVer { get; set; }
        /// <summary>
        /// 内置读写器通讯协议版本
        /// </summary>
        ProtocolVersion ReaderProtocolVer { get; set; }
        bool Reader1Enable { get; set; }
        bool Reader2Enable { get; set; }
        #endregion

        #region 事件
        event TagDataReceivedHandle OnTagDataReceived;
        event RxdIrTriggerStateHandle OnRxdIrTriggerState;
        event RxdInOutStateHandle OnRxdInOutState;
        event RxdGpiTriggerStateHandle OnRxdGpiTriggerState;
        event GateRxdBuffDataReceivedHandle OnGateBuffTagDataReceived;
        event TriggerRxdDataStateHandle OnTriggerRxdDataState;
        #endregion

        #region 方法
        /// <summary>
        /// Connect returns only a bool, so no error text is available when it fails.
        /// </summary>
        bool Connect();
        void Disconnect();

        //控制器
        bool Gate_Ctrb_Restart(out string errStr);
        bool Gate_Ctrb_SetUtcTime(DateTime utc, out string errStr);
        /// <summary>
        /// A DateTime is returned even on failure, so errStr must be checked before using the
        /// value.
        /// </summary>
        DateTime Gate_Ctrb_GetUtcTime(out string errStr);
        bool Gate_Ctrb_LinkConfirm(out string errStr);
        bool Gate_Ctrb_SetMac(byte[] mac, out string errStr);
        /// <summary>
        /// Returns the MAC as a raw byte array; Gate_Ctrb_SetMac takes the same form.
        /// </summary>
        byte[] Gate_Ctrb_GetMac(out string errStr);
        bool Gate_Ctrb_SetIP(Gate_IpParameter ipParam, out string errStr);
        Gate_IpParameter Gate_Ctrb_GetIP(out string errStr);
        bool Gate_Ctrb_DefaultParam(out string errStr);
        bool Gate_Ctrb_SetModuleType(ProtocolVersion protocol, out string errStr);
        ProtocolVersion Gate_Ctrb_GetModuleType(out string errStr);
        bool Gate_Ctrb_UpdataApp(Gate_CtrbUpdataAppPackage package, out string errStr);
        string Gate_CtrbVersionQuery(out string errStr);

        //EAS、工作读写器、红外
        bool Gate_SetEas(EasParameter param, out string errStr);
        EasParameter Gate_GetEas(out string errStr);
        bool Gate_SetWorkReader(byte[] param, out string errStr);
        byte[] Gate_GetWorkReader(out string errStr);
        bool Gate_SetIrDelay(byte sec, out string errStr);
        /// <summary>
        /// The delay is returned as a plain byte, so a failure can only be seen through errStr.
        /// </summary>
        byte Gate_GetIrDelay(out string errStr);

        //盘点
        bool Gate_ManualInventory(bool isStart, out string errStr);
        /// <summary>
        /// 透传报文到内置读写器; 读写器的应答留在 subMsg 中
        /// </summary>
        bool Gate_PassingMessages(ProtocolVersion protocol, byte address, IMessage subMsg, out string errStr);
        bool Gate_SetInventoryMode(GateInventoryModeParameter param, out string errStr);
        /// <summary>
        /// Unlike its setter, this query takes an address byte in addition to the out parameter.
        /// </summary>
        GateInventoryModeParameter Gate_GetInventoryMode(byte address, out string errStr);

        //计数、存储、客户端
        bool Gate_SetPeopleCount(Gate_PeopleCountParameter param, out string errStr);
        Gate_PeopleCountParameter Gate_GetPeopleCount(out string errStr);
        bool Gate_SetBufMode(Gate_BufModeInfo bufMode, out string errStr);
        Gate_BufModeInfo Gate_GetBufMode(out string errStr);
        bool Gate_SetReaderClient(Gate_ReaderClientParameter param, out string errStr);
        Gate_ReaderClientParameter Gate_GetReaderClient(out string errStr);

        //通用IO、触发帧
        bool Gate_SetGpo(byte port, byte level, out string errStr);
        /// <summary>
        /// Takes a single port but returns a dictionary keyed by byte, the same shape as the reader
        /// API's GPI level map.
        /// </summary>
        Dictionary<byte, byte> Gate_GetGpi(byte port, out string errStr);
        bool Gate_SetGpiTrigger(Gate_GpiTriggerParameter param, out string errStr);
        Gate_GpiTriggerParameter Gate_GetGpiTrigger(byte port, out string errStr);
        bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr);
        Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr);

        //功率表: 键-读写器地址(1,2), 值-各天线功率
        Dictionary<byte, Dictionary<byte, byte>> GetPowerList(out string errStr);
        bool SetPowerList(Dictionary<byte, Dictionary<byte, byte>> powerList, out string errStr);
        #endregion
    }
}
