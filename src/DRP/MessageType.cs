/*
 * Maps DRP message class names to their type codes and back, so a message can find its code by
 * class name and the decoder can find a class by code.
 */
using System;
using System.Collections.Generic;

namespace ReaderAPI.Protocol.DRP
{
    public class MessageType
    {
        public readonly static Dictionary<String, UInt32> msgClass = null;
        public readonly static Dictionary<UInt32, String> msgType = null;
        static MessageType()
        {
            msgClass = new Dictionary<String, UInt32>()
                {
                    {"ReadTag",0x91}
                    ,{"TagMsg",0x01}
                };
            msgType = new Dictionary<UInt32, String>();
            // Building the reverse map with Add throws if two names share a code.
            foreach (String strKey in msgClass.Keys)
            {
                msgType.Add(msgClass[strKey], strKey);
            }

        }
    }
}
