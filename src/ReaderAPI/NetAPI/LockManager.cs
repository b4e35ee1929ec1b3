namespace ReaderAPI.NetAPI
{
	/// <summary>
	/// This class builds and parses the messages of the lock boards.
	/// </summary>
	public sealed class LockManager
	{
		/// <summary>
		/// getLockClosed reports a lock closed only where the matching bit here is 1 (a lock is in
		/// that slot). Starting at all ones, every slot counts as holding a lock.
		/// </summary>
		private volatile uint doorStatus = 0xffffffff; // 0 表示对应槽位没有插锁    
		/// <summary>
		/// 检查指定板子上的指定锁的状态
		/// </summary>
		/// <param name="boardPosition"></param>
		/// <param name="lockPosition"></param>
		/// <returns></returns>
		public byte[] checkSingleLockState(int boardPosition, int lockPosition)
		{
			// Frame layout: command byte, board, lock, trailer 51 (0x33), then the XOR of the
			// first four. For board 1, lock 2: 0x80^0x01^0x02^0x33 = 0xB0.
			byte[] msg = new byte[5];
			msg[0] = 0x80;
			// The byte cast keeps only the low 8 bits, so board 256 is sent as 0. There is no
			// range check.
			msg[1] = (byte)boardPosition;
			msg[2] = (byte)lockPosition;
			msg[3] = 51;
			msg[4] = (byte)(msg[0] ^ msg[1] ^ msg[2] ^ msg[3]);
			return msg;
		}

		/// <summary>
		/// 检查指定板子上的所有锁的状态
		/// </summary>
		/// <param name="boardPosition"></param>
		/// <returns></returns>
		public byte[] checkAllLockState(int boardPosition)
		{
			byte[] msg = new byte[5];
			msg[0] = 0x80;
			msg[1] = (byte)boardPosition;
			// Lock byte 0 is the only difference from checkSingleLockState.
			msg[2] = 0x00;
			msg[3] = 51;
			msg[4] = (byte)(msg[0] ^ msg[1] ^ msg[2] ^ msg[3]);
			return msg;
		}

		/// <summary>
		/// 打开指定板子的指定位置的锁
		/// </summary>
		/// <param name="boardPosition"></param>
		/// <param name="lockPosition"></param>
		/// <returns></returns>
		public byte[] openSingleLock(int boardPosition, int lockPosition)
		{
			// Same layout as the state query, with command 0x9a. closeSingleLock differs only in
			// using 0x9b.
			byte[] msg = new byte[5];
			msg[0] = 0x9a;
			msg[1] = (byte)boardPosition;
			msg[2] = (byte)lockPosition;
			msg[3] = 51;
			msg[4] = (byte)(msg[0] ^ msg[1] ^ msg[2] ^ msg[3]);
			return msg;
		}

		/// <summary>
		///  关闭指定板子的指定位置的锁
		/// </summary>
		/// <param name="boardPosition"></param>
		/// <param name="lockPosition"></param>
		/// <returns></returns>
		public byte[] closeSingleLock(int boardPosition, int lockPosition)
		{
			byte[] msg = new byte[5];
			msg[0] = 0x9b;
			msg[1] = (byte)boardPosition;
			msg[2] = (byte)lockPosition;
			msg[3] = 51;
			msg[4] = (byte)(msg[0] ^ msg[1] ^ msg[2] ^ msg[3]);
			return msg;
		}

		/// <summary>
		/// 查询板子是否在线
		/// </summary>
        /// <param name="boardPosition"></param>
		/// <returns></returns>
        public byte[] checkBoardOnline(int boardPosition)
        {
            byte[] msg = new byte[5];
            msg[0] = 0x81;
            msg[1] = (byte)boardPosition;
            msg[2] = 0x01;
            // This command's trailer is 153 (0x99), not the 51 used by the lock commands, so the
            // checksum differs as well.
            msg[3] = 153;
            msg[4] = (byte)(msg[0] ^ msg[1] ^ msg[2] ^ msg[3]);
            return msg;
        }

		/// <summary>
		///  返回的报文是否包含指定板子的指定锁是闭合状态  
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="boardPosition"></param>
		/// <returns></returns>
		public bool getLockClosed(byte[] msg, int boardPosition)
		{
			// A non-null reply must hold at least 5 bytes, or the indexing below throws
			// IndexOutOfRangeException.
			if (msg == null)         
				return false;
			if (msg[0] != 0x80)         
				return false;
			// Reply bytes 2 to 4 become the last three of four bytes, with the first forced to 0.
			byte[] data = new byte[4];
			data[0] = 0x00;
			data[1] = msg[2];
			data[2] = msg[3];
			data[3] = msg[4];
			int status = Util.LockBytesToInt(data, 0, 4);
			// Both tests use boardPosition as the bit index. C# masks an int shift count to 5
			// bits, so position 32 tests the same bit as 0.
			return ((doorStatus & (1 << boardPosition)) != 0) && ((status & (1 << boardPosition)) > 0);
		}

		/// <summary>
		///  返回的报文是否包含指定板子的指定锁是打开状态   
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="boardPosition"></param>
		/// <returns></returns>
		public bool getLockIsOpen(byte[] msg, int boardPosition)
		{
			if (msg == null)
				return false;
			if (msg[0] != 0x80)
				return false;
			byte[] data = new byte[4];
			data[0] = 0x00;
			data[1] = msg[2];
			data[2] = msg[3];
			data[3] = msg[4];
			int status = Util.LockBytesToInt(data, 0, 4);

			// Unlike getLockClosed, doorStatus is not consulted here.
			return (status & (1 << boardPosition)) == 0;
		}
	}   
}
