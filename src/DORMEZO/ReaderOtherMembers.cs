/*
 * Second part of the DORMEZO Reader. FirmwareVersionQuery and SetFrequencyBand each build one
 * message and pass it to Send; a failure copies the message's ErrInfo into errStr. The other
 * members (gate trigger frame, user-data scan, port number, module group, SWR and RF carrier) only
 * set the unsupported-command text and return null or false.
 */
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.DORMEZO
{
    /// <summary>
    /// Reader 的另一部分: 查询固件版本、设置频段, 以及 DORMEZO 协议不支持的其余 IReader 成员
    /// </summary>
    internal partial class Reader
    {
        /// <summary>
        /// 查询固件版本
        /// </summary>
        public ReaderAPI.EntityClass.ReaderInfo FirmwareVersionQuery(out string errStr)
        {
            // errStr starts empty so that a successful call hands back an empty string.
            errStr = "";
            MsgFirmwareVersionQuery msg = new MsgFirmwareVersionQuery();
            // Both a true result from Send and a parsed reply are needed; otherwise the message's
            // ErrInfo is returned with null.
            if (Send(msg) && msg.ReceivedMessage != null)
            {
                // Only Version is copied from the reply; the other ReaderInfo fields keep their
                // defaults.
                ReaderAPI.EntityClass.ReaderInfo info = new ReaderAPI.EntityClass.ReaderInfo();
                info.Version = msg.ReceivedMessage.Version;
                return info;
            }
            errStr = msg.ErrInfo;
            return null;
        }

        public Gate_TriggerFrameParameter Gate_GetTriggerFrame(byte protocol, out string errStr)
        {
            // Each unsupported member sets this same text and returns null or false, so callers
            // must check the return value or errStr.
            errStr = "不支持的指令";
            return null;
        }

        public bool Gate_SetTriggerFrame(Gate_TriggerFrameParameter param, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool ScanUserData(uint antenna, bool isLoop, byte maxLenght, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        /// <summary>
        /// 设置频段 (只发频段配置 0x2C, 与 SetFrequency 的第一步相同)
        /// </summary>
        public bool SetFrequencyBand(FrequencyParameter freqParam, out string errStr)
        {
            errStr = "";
            // Only freqParam.FrequencyBand is read, so a null freqParam throws here before
            // anything is sent.
            MsgFreqAreaConfig msg = new MsgFreqAreaConfig(freqParam.FrequencyBand, true);
            if (!Send(msg))
            {
                errStr = msg.ErrInfo;
                return false;
            }
            return true;
        }

        public bool SetReaderPortNum(byte portnum, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public bool SwitchModuleGroup(byte group, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }

        public SWRParameter GetSWRParameter(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return null;
        }

        public bool SetRFCarrier(uint ant, byte freq, out string errStr)
        {
            errStr = "不支持的指令";
            return false;
        }
    }
}
