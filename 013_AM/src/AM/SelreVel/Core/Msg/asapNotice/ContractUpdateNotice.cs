using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of ContractUpdateNotice.
    /// </summary>
    //A RT_NOTICE/ICONTRACT_UPDATE.
    internal class ContractUpdateNotice:BaseServerNotice
    {
		private const int INUM_OFFSET = 17;
		private const int CHECKSUM_OFFSET = 21;
		private const int CHECKSUM_LEN = 2;
        
		private const int CONTRACT_OFFSET = 23;
        
		// Constructs a ContractUpdateNotice.
        internal ContractUpdateNotice(byte[] msg):base(msg) {}
        
		// Returns the length of the update message. in words
        internal int UpdateLen {
			get {
				return this.Reserved;
			}
		}
		
		// Returns the number ticks in this update.
		internal int NumberOfTicks {
			get {
				return this.QData;
			}
		}
		
		// Returns the inum of the contract updated.
		internal int Inum {
			get {
				return BytePacker.unpack4ByteNum(this.Bytes, INUM_OFFSET);
			}
		}
		
		// Returns the checksum for the packed contract.
		internal int Checksum {
			get {
				return BytePacker.unpack2ByteNum(this.Bytes, CHECKSUM_OFFSET);
			}
		}
		
		// Returns the length of the packed contract.
		internal int PackedLen {
			get {
				// Everything after the 4-byte inum and 2-byte checksum is the packed contract, as
				// measured by MsgLen.
				return this.MsgLen - CONTRACT_OFFSET;
			}
		}
		
		// Returns the packed contract.
		internal byte[] PackedCon {
			get {
				byte[] res = new byte[this.PackedLen];
				// Copy bytes from packed contract and return.
				Array.Copy(this.Bytes, CONTRACT_OFFSET, res, 0, this.PackedLen);
				return res;
			}
		}
		
		public override string ToString() {
			string res = "ContractUpdateNotice [Inum: 0x" + Convert.ToString(this.Inum, 16) + ", UpdateLen: " 
				+ Convert.ToString(this.UpdateLen) + ", NumberOfTicks: "+ Convert.ToString(this.NumberOfTicks) 
					+ ", Checksum: 0x"+Convert.ToString(this.Checksum, 16) +", PackedLen: " 
						+ Convert.ToString(this.PackedLen) +", "+base.ToString()+"]";
			return res;
		}
    }
}
