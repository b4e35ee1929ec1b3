/*
 * Inventory command and its reply. The ScanTagParameter constructor turns an antenna bitmask into
 * the command body, while the parameterless constructor is what Decode's reflection uses for
 * received replies. GetRxdTagDatas then unpacks the reply payload into one RxdTagData per tag. It
 * returns an empty list whenever the payload is shorter than its own counts require.
 */
using ReaderAPI.Core;
using System;
using System.Collections.Generic;
using ReaderAPI.EntityClass;

namespace ReaderAPI.Protocol.PRP
{
    /// <summary>
    /// 盘存指令
    /// </summary>
    class MsgTagInventory : BaseMessage, IMessageNotification
    {
        public MsgTagInventory()
             
        {
            
        }

        /// <summary>
        /// Each set bit of Antenna selects the antenna with that bit index, so 0x05 selects
        /// antennas 0 and 2.
        /// </summary>
        public MsgTagInventory(ScanTagParameter param)
       
        {
            int antenna = Convert.ToInt32(param.Antenna) ;

            //获取所选择的天线
            List<int> antlist = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                int temp = antenna & (1 << i);

                if (temp > 0)
                {
                    antlist.Add(i);
                }

            }

            // One antenna gives a 7-byte body that starts with its index. Any other count,
            // including none, gives 0xFF, the count and the indices, followed by the same six
            // trailing bytes. For 0x05 that is 10 bytes: FF 02 00 02 C3 04 00 01 02 03.
            if (antlist.Count == 1)
            {
                msgBody = new byte[7];

                int ant = antlist[0];

                msgBody[0] = (byte)ant;
                msgBody[1] = 0xC3;//操作类型
                msgBody[2] = 0x04;//长度
                msgBody[3] = 0x00;//地址
                msgBody[4] = 0x01;//数据块
                msgBody[5] = 0x02;//数据块长
                msgBody[6] = 0x03;//长度
            }
            else
            {
                int antCount = antlist.Count;
                msgBody = new byte[1 + antCount + 7];

                msgBody[0] = 0xFF;
                msgBody[1] = (byte)antlist.Count;

                for (int i = 0; i < antlist.Count; i++)
                {
                    int ant = antlist[i];
                    msgBody[i+2] = (byte)ant;
                }

                msgBody[2 + antCount] = 0xC3;//操作类型
                msgBody[3 + antCount] = 0x04;//长度
                msgBody[4 + antCount] = 0x00;//地址
                msgBody[5 + antCount] = 0x01;//数据块
                msgBody[6 + antCount] = 0x02;//数据块长
                msgBody[7 + antCount] = 0x03;//长度
            }

        }
        /// <summary>
        /// 接收得到的数据包里面包含的对象
        /// </summary>
        /// <returns></returns>
        public List<RxdTagData> GetRxdTagDatas()
        {
            
            List<RxdTagData> list = new List<RxdTagData>();

            // Frames shorter than 12 bytes yield an empty list. The payload length is
            // little-endian at bytes 10 and 11, and the payload starts at byte 12; Decode.Parse
            // uses the same fields to size this frame.
            if (rxData != null && rxData.Length >= 12)
            {
                String str = Util.ConvertByteArrayToHexString(rxData);
                Console.WriteLine("收到：" + str);
                int valueLength1 = rxData[10] & 0xFF;

                int valueLength2 = (rxData[11] & 0xFF) << 8;
                int valueLength = valueLength1 + valueLength2;

                // A payload shorter than 3 bytes, or longer than the frame actually holds, gives
                // an empty list.
                if (valueLength < 3 || rxData.Length - 12 < valueLength)
                {
                    return list;
                }

                byte[] value = new byte[valueLength];
                
                Array.Copy(rxData, 12, value, 0, value.Length);

                // Payload layout: flag, protocol type, UII size, that many UII bytes, tag count, 8
                // EPC bytes per tag, one user-data length byte per tag, the TID block, and one
                // antenna byte per tag. With UII size 4 and 2 tags, the tag count is at 7, EPCs at
                // 8 to 23, the length bytes at 24 and 25, TID at 26 to 57 and antennas at 58 and
                // 59, so 60 bytes are needed.
                int arrOffset = 0;

                byte flag = value[arrOffset];
                arrOffset ++;

                byte protocolType = value[arrOffset];
                arrOffset++;

                int UIISize = value[arrOffset];
                arrOffset++;

                byte[] UIIData = new byte[UIISize];

                // The UII bytes are skipped, not copied.
                arrOffset += UIISize;

                if (arrOffset >= value.Length)
                {
                    return list;
                }

                int tagCount = value[arrOffset];
                arrOffset++;

                // A tag count of zero leaves every block empty, and the result is an empty list.
                byte[] EPCData = new byte[tagCount * 8];

                if (value.Length - arrOffset < EPCData.Length)
                {
                    return list;
                }

                Array.Copy(value, arrOffset, EPCData, 0, EPCData.Length);

                arrOffset += EPCData.Length;


                //每个标签返回数据前一个字节的内容为标签的用户数据长度，后续定义与EPC完全一样，
                //该字节改为1）等于0表示不返回UII和TID任何数据；
                //2）大于0时，所有标签返回前对应字节数的数据。
                byte[] UserDataLength = new byte[tagCount];
                // The per-tag user-data length bytes are stepped over without being read.
                arrOffset += tagCount;


                // The TID block is tagCount * 4 * UIISize bytes. It is rejected unless it holds
                // at least 16 bytes per tag and one antenna byte per tag follows. For example, 2
                // tags with UIISize 4 give 32 bytes.
                byte[] TIDData = new byte[tagCount * 4 * UIISize];
                if (arrOffset > value.Length
                    || value.Length - arrOffset < TIDData.Length + tagCount
                    || TIDData.Length < tagCount * 16)
                {
                    return list;
                }
                Array.Copy(value, arrOffset, TIDData, 0, TIDData.Length);
                arrOffset += TIDData.Length;


                // The checks above have already confirmed that one antenna byte per tag remains.
                byte[] antenna = new byte[tagCount];
                Array.Copy(value, arrOffset, antenna, 0, antenna.Length);



                for (int i = 0; i < tagCount; i++)
                {
                    RxdTagData rxdTagData = new RxdTagData();
                    

                    byte[] epc = new byte[8];
                    Array.Copy(EPCData, i * 8, epc, 0, 8);

                    // Takes the first 16 bytes of each tag's 4 * UIISize block and stores them as UserData.
                    byte[] uid = new byte[16];
                    Array.Copy(TIDData, i * 4 * UIISize, uid, 0, 16);

                    rxdTagData.UserData = uid;
                    rxdTagData.EPC = epc;
                    rxdTagData.Antenna = antenna[i];

                    list.Add(rxdTagData);
                }
            }

            return list;

        }


      
    }
}
