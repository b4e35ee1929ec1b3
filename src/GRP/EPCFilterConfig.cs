/*
 * Encodes an EPC filter setting into a request body and parses the reply to a filter query.
 * CMD_EPCFilterConfig packs a FilterParameter when it is constructed, and CMD_EPCFilterQuery sends
 * an empty body. In both classes, ReceivedMessage decodes rxData on each access and wraps the
 * payload in a ReceivedInfo that reads fixed offsets. The query reply holds the same fields as the
 * config request, each one byte further on.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ReaderAPI.Core;
using ReaderAPI.EntityClass;
using ReaderAPI.Protocol.LRP;

namespace ReaderAPI.Protocol.GRP{
	internal class CMD_EPCFilterConfig: BaseMessage{
		
		public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 配置结果
            /// </summary>
            public byte ConfigResult
            {
                get
                {
                    byte result = 0;
                    // An empty payload reads as 0, the same as a reply byte of 0.
                    if (buff.Length >= 1)
                    {
                        result = buff[0];
                    }
                    return result;
                }
            }
        }
		
		public CMD_EPCFilterConfig(FilterParameter filterparam){
			// The body is mode, string length, rssi, the ASCII string, then the interval high byte
			// and low byte, so it is the string length plus 5. For "AB" and interval 300 (0x012C)
			// it is mode, 2, rssi, 'A', 'B', 0x01, 0x2C.
			msgBody = new byte[filterparam.filterStr.Length + 5];
			msgBody[0] = (byte)filterparam.filterMode;
			msgBody[1] = (byte)(filterparam.filterStr.Length);
			msgBody[2] = (byte)(filterparam.rssi);
			Array.Copy(Encoding.ASCII.GetBytes(filterparam.filterStr), 0, msgBody, 3, filterparam.filterStr.Length);
			msgBody[3 + filterparam.filterStr.Length] = (byte)(filterparam.interval >> 8);
			msgBody[4 + filterparam.filterStr.Length] = (byte)(filterparam.interval);
		}
	
		/// <summary>
        /// 接收消息的信息
        /// </summary>
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
	}
	internal class CMD_EPCFilterQuery: BaseMessage{
		
		public class ReceivedInfo : ReaderAPI.Core.ReceivedInfo
        {
            public ReceivedInfo(byte[] buff) : base(buff) { }
            /// <summary>
            /// 过滤策略
            /// </summary>
            public FilterMode FilterMode
            {
                get
                {
                    // Payloads shorter than 2 bytes, or of 100 bytes or more, give Mode_NULL.
                    if (buff != null && buff.Length > 1 && buff.Length < 100)
						return (FilterMode)buff[1];
                    else return FilterMode.Mode_NULL;
                }
            }
			/// <summary>
            /// 过滤策略字符串
            /// </summary>
            public String FilterString
            {
                get
                {
					try {
						// The length is at byte 2 and the string starts at byte 4. If the payload
						// is too short for that length, Array.Copy throws and the catch returns
						// null.
						if (buff != null && buff.Length > 2 && buff.Length < 100)
						{
							int strlen = buff[2];
							byte[] strBytes = new byte[strlen];
							Array.Copy(buff,4,strBytes,0,strlen);
							return Encoding.ASCII.GetString(strBytes);
						}
					}
					catch(Exception){}
					
					return null;
                }
            }
			/// <summary>
            /// 强度过滤
            /// </summary>
            public Int32 FilterRSSI
            {
                get
                {
                    // Byte 3 is not returned as is; it is used as an index into
                    // RSSIDictionary.List.
                    if (buff != null && buff.Length > 3)
						return RSSIDictionary.List[(byte)buff[3]];
                    else return 0;
                }
            }
			/// <summary>
            /// 多标签上报时间间隔
            /// </summary>
            public Int32 FilterInterval
            {
                get
                {
					try {
						// The interval is big-endian at bytes 4+len and 5+len, so the payload must
						// be longer than len+5. For len 4 that means bytes 8 and 9 of a payload at
						// least 10 bytes long.
						if (buff != null && buff.Length > 2 && buff.Length - 5 > buff[2])
						{
							int strlen = buff[2];
							return (buff[4+strlen] << 8) + buff[5+strlen];
						}
					}
					catch(Exception){}
					
					return 0;
                }
            }
        }
	
		public CMD_EPCFilterQuery()
		{
			msgBody = new byte [0];
		}
		
		/// <summary>
        /// 接收消息的信息
        /// </summary>
        public new ReceivedInfo ReceivedMessage
        {
            get
            {
                byte[] buff = Decode.getRxMessageData(rxData);
                if (buff == null)
                    return null;
                return new ReceivedInfo(buff);
            }
        }
	}
}
