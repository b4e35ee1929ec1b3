/*
 * Records which PRP message classes exist and under which message ID, in both directions. msgClass
 * is filled by hand in the static constructor, and msgType is derived from it. Decode uses msgType
 * to turn a received ID into a class name, which it then instantiates.
 */
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.PRP
{
    /// <summary>
    /// 消息ID
    /// </summary>
    public class MessageType
    {
        /// <summary>
        /// 消息类名列表
        /// 不包含公共消息,如Send，Received等通用性消息
        /// 以PRP消息类名为Key,Message ID为Value
        /// </summary>
        public static readonly Dictionary<String, uint> msgClass = null;

        /// <summary>
        /// 消息类型列表
        /// 以Message ID为Key,PRP消息类名为Value
        /// </summary>
        public static readonly Dictionary<uint, String> msgType = null;
        /// <summary>
        /// Each key must be the simple name of a class in this namespace, because Decode builds the
        /// type name from it. A second name with an ID already in use makes msgType.Add throw, and
        /// the type fails to initialise.
        /// </summary>
        static MessageType()
        {
            msgClass = new Dictionary<string, uint>();
            msgClass.Add("MsgTagInventory", 0x003F);//高频标签盘点
            msgClass.Add("PassMessage", 0x002F);
            msgClass.Add("Buzzer", 0xF4);           
            msgClass.Add("WriteUserData", 0x41);
            msgClass.Add("ReadUID", 0x11);
            msgClass.Add("ReadUserDatas", 0x22);
            msgClass.Add("RFControll", 0xF0);//增加射频复位
           

            msgType = new Dictionary<uint, string>();
            foreach (String key in msgClass.Keys)
            {
                msgType.Add(msgClass[key], key);
            }
        }
    }
}
