using System;
using System.IO;
using System.Xml;
using ReaderAPI;
using ReaderAPI.EntityClass;
using ReaderAPI.NetAPI;
using Xunit;

namespace ReaderAPI.Tests
{
    /// <summary>
    /// 配置文件、错误码表、锁板帧
    /// </summary>
    public class CoreTests
    {
        private static string FileText()
        {
            return File.ReadAllText(Path.Combine(TestEnv.Folder, "ReaderConfigFile.xml"));
        }

        [Fact]
        public void ConfigFile_AddFindModifyRemove()
        {
            string a = TestEnv.AddReader("CRP", "127.0.0.1:9001");
            string b = TestEnv.AddReader("LRP", "127.0.0.1:9002");
            ConfigFile cfg = new ConfigFile();

            ConfigFileItem found = cfg.FindReaderItem(b);
            Assert.Equal("LRP", found.Protocol);
            Assert.Equal("127.0.0.1:9002", found.ConnStr);

            found.Protocol = "GXP";
            found.IsRs485 = true;
            found.Address = "7";
            // ModifyReaderItem is given the name the entry was found under, and the changed
            // protocol, RS485 flag and address must all be read back by a new instance.
            cfg.ModifyReaderItem(b, found);
            ConfigFileItem changed = new ConfigFile().FindReaderItem(b);
            Assert.Equal("GXP", changed.Protocol);
            Assert.True(changed.IsRs485);
            Assert.Equal("7", changed.Address);

            cfg.RemoveReaderItem(a);
            Assert.Null(new ConfigFile().FindReaderItem(a));
            Assert.NotNull(new ConfigFile().FindReaderItem(b));
        }

        [Fact]
        public void ConfigFile_DuplicateAndUnknownLeaveFileAsItWas()
        {
            string a = TestEnv.AddReader("CRP", "127.0.0.1:9003");
            string before = FileText();
            // Adding under an existing name (with a different group and protocol) and removing a
            // name that does not exist must both leave the file text byte-for-byte unchanged.
            new ConfigFile().AddReaderItem(new ConfigFileItem(a, "Group9", "TcpClient", "LRP", "LRP", 4, "127.0.0.1:1"));
            new ConfigFile().RemoveReaderItem("no such reader");
            Assert.Equal(before, FileText());
        }

        [Fact]
        public void ConfigFile_NameWithQuoteRoundTrips()
        {
            // The name contains an apostrophe, angle brackets and an ampersand. All of them must
            // survive escaping, including the apostrophe, which would otherwise end the XPath
            // literal used for lookup.
            string name = "it's <" + TestEnv.AddReader("CRP", "127.0.0.1:9004") + "> & co";
            new ConfigFile().AddReaderItem(new ConfigFileItem(name, "Group1", "TcpClient", "CRP", "CRP", 4, "127.0.0.1:9004"));
            ConfigFileItem found = new ConfigFile().FindReaderItem(name);
            Assert.Equal(name, found.ReaderName);
        }

        [Fact]
        public void LockManager_FramesAndReplies()
        {
            LockManager lm = new LockManager();
            // The last byte is the XOR of the four before it: 0x80 ^ 0x01 ^ 0x02 ^ 0x33 = 0xB0.
            // For all locks the lock byte is 00, and 0x80 ^ 0x03 ^ 0x33 is again 0xB0.
            Assert.Equal("800102" + "33B0", TestEnv.Hex(lm.checkSingleLockState(1, 2)));
            Assert.Equal("80030033B0", TestEnv.Hex(lm.checkAllLockState(3)));
            Assert.Equal("9A010233" + (0x9A ^ 1 ^ 2 ^ 0x33).ToString("X2"), TestEnv.Hex(lm.openSingleLock(1, 2)));
            Assert.Equal("9B010233" + (0x9B ^ 1 ^ 2 ^ 0x33).ToString("X2"), TestEnv.Hex(lm.closeSingleLock(1, 2)));
            // The board-online query differs from the lock commands in both its command byte and
            // its fourth byte (0x99 instead of 0x33).
            Assert.Equal("81050199" + (0x81 ^ 5 ^ 1 ^ 0x99).ToString("X2"), TestEnv.Hex(lm.checkBoardOnline(5)));

            // 状态位为 1: 锁闭合, 为 0: 锁打开
            byte[] reply = TestEnv.Bytes("8001000004");
            // In this one reply, lock 2 reads as closed and lock 1 as open, so getLockIsOpen and
            // getLockClosed must give opposite answers for the same lock.
            Assert.False(lm.getLockIsOpen(reply, 2));
            Assert.True(lm.getLockIsOpen(reply, 1));
            // A reply starting with 0x90 instead of 0x80 does not report lock 1 as open, even
            // though its status bytes are all zero.
            Assert.False(lm.getLockIsOpen(TestEnv.Bytes("9001000000"), 1));
            Assert.True(lm.getLockClosed(reply, 2));
            Assert.False(lm.getLockClosed(reply, 1));
            Assert.False(lm.getLockClosed(null, 2));
        }

        [Fact]
        public void IpParameter_UnparsableOctetThrowsInsteadOfSendingZeros()
        {
            using (var device = TestEnv.Device())
            {
                CommonReader reader = TestEnv.Reader(device, "CRP");
                string err;
                Assert.True(reader.Connect(out err), err);
                // An octet that cannot be parsed surfaces as a FormatException from SetIpParameter
                // rather than as false with text in err.
                Assert.Throws<FormatException>(() => reader.SetIpParameter(new IpParameter { IP = "192.168.1.x", Subnet = "255.255.255.0", Gateway = "192.168.1.1" }, out err));
                reader.Disconnect(out err);
            }
        }

        [Fact]
        public void ErrInfoList_ResetReadsShippedTableAndKeepsOldOnUnknownLanguage()
        {
            ErrInfoList.Reset(1033);
            // 1033 selects the table whose FFF00 text is the English timeout message the CRP tests
            // also expect.
            Assert.Equal("The reader did not answer in time.", ErrInfoList.ErrDictionary["FFF00"]);
            int count = ErrInfoList.ErrDictionary.Count;
            // An unknown language code keeps the table already loaded: the entry count is
            // unchanged and FFF16 is still present.
            ErrInfoList.Reset(9999);
            Assert.Equal(count, ErrInfoList.ErrDictionary.Count);
            Assert.True(ErrInfoList.ErrDictionary.ContainsKey("FFF16"));
        }
    }
}
