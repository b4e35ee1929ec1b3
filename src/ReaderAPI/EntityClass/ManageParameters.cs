/*
 * Holds reader info and network settings. IpParameter and Gate_IpParameter convert dotted address
 * strings to and from a fixed byte layout: IP, subnet and gateway, four bytes each, in that order.
 * Gate_IpParameter adds a two-byte big-endian port at bytes 12–13. setData parses a received frame
 * into the fields, and getData rebuilds the frame from them, so the two must keep the same layout.
 */
using System;

namespace ReaderAPI.EntityClass
{
    /// <summary>
    /// 读写器信息
    /// </summary>
    public class ReaderInfo
    {
        /// <summary>
        /// 版本
        /// </summary>
        public string Version;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 工作时长： 秒
        /// </summary>
        public int PoweredOnTime;
    }
    /// <summary>
    /// Ip参数
    /// </summary>
    public class IpParameter
    {
        /// <summary>
        /// 读写器Ip地址
        /// </summary>
        public String IP;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public String Subnet;
        /// <summary>
        /// 网关
        /// </summary>
        public String Gateway;

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <returns></returns>
        internal void setData(byte[] data)
        {
            // Expects exactly 12 bytes. Byte i goes to slot i / 4, so a 13th byte would index past
            // the three slots and throw.
            String[] addresses = new string[3];
            for (int i = 0; i < data.Length; i++)
            {
                addresses[i / 4] += data[i].ToString() + ".";
                if (i % 4 == 3)
                {
                    addresses[i / 4] = addresses[i / 4].Trim(new Char[] { '.' });
                }
            }
            this.IP = addresses[0];
            this.Subnet = addresses[1];
            this.Gateway = addresses[2];
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        internal byte[] getData()
        {
            // The result is always 12 bytes. A null field or an unparsable octet throws, so no
            // partly zero address is sent.
            byte[] data = new byte[12];
            try
            {
                // j runs on across all three addresses, so each must have exactly four octets.
                // With three octets, later fields shift, and more than twelve octets in total
                // index past the buffer.
                int j = 0;
                String[] ipItem = this.IP.Split('.');
                foreach (String item in ipItem)
                {
                    data[j] = Byte.Parse(item);
                    j++;
                }
                String[] subItem = this.Subnet.Split('.');
                foreach (String item in subItem)
                {
                    data[j] = Byte.Parse(item);
                    j++;
                }
                String[] gateItem = this.Gateway.Split('.');
                foreach (String item in gateItem)
                {
                    data[j] = Byte.Parse(item);
                    j++;
                }
            }
            catch (Exception ex)
            {
                // Null fields, octets over 255 (OverflowException), bad text and index errors all
                // surface as one FormatException, with the cause kept as the inner exception.
                throw new FormatException("IP参数格式错误", ex);
            }
            return data;
        }
    }

    /// <summary>
    /// 网口桥接模式的Ip参数
    /// </summary>
    public class Gate_IpParameter
    {
        /// <summary>
        /// 读写器Ip地址
        /// </summary>
        public String IP;
        /// <summary>
        /// 读写器Port
        /// </summary>
        public UInt16 Port;
        /// <summary>
        /// 子网掩码
        /// </summary>
        public String Subnet;
        /// <summary>
        /// 网关
        /// </summary>
        public String Gateway;

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data"></param>
        internal void setData(Byte[] data)
        {
            // Input shorter than 14 bytes leaves every field unchanged. Bytes after index 13 are
            // ignored.
            if (data.Length < 14)
                return;
            String[] addresses = new String[3];
            for (int i = 0; i < 12; i++)
            {
                addresses[i / 4] += data[i].ToString() + ".";
                if (i % 4 == 3)
                {
                    addresses[i / 4] = addresses[i / 4].Trim(new Char[] { '.' });
                }
            }
            this.IP = addresses[0];
            this.Subnet = addresses[1];
            this.Gateway = addresses[2];
            // The port is big-endian. Example: 0x1F,0x90 gives (31 << 8) + 144 = 8080.
            this.Port = (ushort)((data[12] << 8) + data[13]);
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        internal Byte[] getData()
        {
            // Made up of twelve address bytes followed by two port bytes, the same layout that
            // setData reads.
            Byte[] data = new Byte[14];
            try
            {
                int j = 0;
                String[] ipItem = this.IP.Split('.');
                foreach (String item in ipItem)
                {
                    data[j] = Byte.Parse(item);
                    j++;
                }
                String[] subItem = this.Subnet.Split('.');
                foreach (String item in subItem)
                {
                    data[j] = Byte.Parse(item);
                    j++;
                }
                String[] gateItem = this.Gateway.Split('.');
                foreach (String item in gateItem)
                {
                    data[j] = Byte.Parse(item);
                    j++;
                }
                // The high byte is written first and the low byte second, so 8080 becomes
                // 0x1F,0x90 and round-trips through setData.
                data[j] = (Byte)(this.Port >> 8);
                j++;
                data[j] = (Byte)(this.Port & 0xFF);
                j++;
            }
            catch (Exception ex)
            {
                throw new FormatException("IP参数格式错误", ex);
            }
            return data;
        }
    }
    
}
