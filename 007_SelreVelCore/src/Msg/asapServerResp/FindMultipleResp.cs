/*
 * Reads one entry of a multi-result find response. Each entry has a response type at offset 17, a
 * find index at offset 18 and its own local return codes at offsets 20 and 21. Depending on the
 * type, offset 22 is read as the inum, the auto-update word or the start of fund data, and
 * contract bytes start at offset 24. BuildInstrument sends the contract bytes to FlexGetConResp
 * for type 4 and to the legacy factory for every other type. IsLast mirrors the signal bit.
 */
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
  internal class FindMultipleResp : BaseServerSynchResp
  {
	public const int INUM_RESPONSE_TYPE = 1;
	public const int CONTRACT_RESPONSE_TYPE = 2;
	public const int FUND_RESPONSE_TYPE = 3;
    public const int FLEX_CON_RESPONSE_TYPE = 4;
    private const int RESPONSE_TYPE_OFFSET = 17;
	private const int RESPONSE_TYPE_LEN = 1;
	private const int FIND_INDEX_OFFSET = 18;
	private const int FIND_INDEX_LEN = 2;
  private const int LOCAL_SYSTEM_RETCODE_OFFSET = 20;
	private const int LOCAL_SYSTEM_RETCODE_LEN = 1;
	private const int LOCAL_SERVICE_RETCODE_OFFSET = 21;
	private const int LOCAL_SERVICE_RETCODE_LEN = 1;
	private const int INUM_OFFSET = 22;
	private const int INUM_LEN = 4;
	private const int FIND_RESPONSE_MSG_LEN = 26;
	private const int AUTO_UPDATE_OFFSET = 22;
	private const int AUTO_UPDATE_LEN = 2;
	private const int CONTRACT_OFFSET = 24;
	private const int FUND_DATA_OFFSET = 22;

    internal FindMultipleResp(byte[] msg) : base(msg) { }
		
		internal int Type
		{
			get
			{
                return Bytes[RESPONSE_TYPE_OFFSET];
			}
		}

		internal int Index
		{
			get
			{
                return BytePacker.unpack2ByteNum(Bytes, FIND_INDEX_OFFSET);
			}
		}

		internal byte LocalSystemCode
		{
			get
			{
                return Bytes[LOCAL_SYSTEM_RETCODE_OFFSET];
			}
		}

		internal byte LocalServiceCode
		{
			get
			{
                return Bytes[LOCAL_SERVICE_RETCODE_OFFSET];
			}
		}
		/// <summary>
		/// Mirrors wasSuccessful for the local codes: the system byte must be 0, and the upper
		/// seven bits of the service byte must be 0, while its low bit is ignored.
		/// </summary>
		internal virtual bool wasLocalSuccessful()
		{
			if (LocalSystemCode != 0)
			{
				return false;
			}
			if ((LocalServiceCode & 0xfe) != 0)
			{
				return false;
			}
			return true;
		}
		internal int Inum
		{
			get
			{
                return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);
			}
		}
		/// <summary>
		/// Bit 1 of the 2-byte word is the Flex flag and bit 0 the original flag; IsAutoUpdateSet
		/// is true when any bit is set.
		/// </summary>
		internal bool FlexAutoUpdate
		{
			get
			{
                return (BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) & 0x2) == 0x2;
			}
		}
		internal bool OriginalAutoUpdate
		{
			get
			{
                return (BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) & 0x1) == 0x1;
			}
		}
		internal bool IsAutoUpdateSet
		{
			get
			{
                return BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0;
			}
		}

		internal byte[] getContract()
		{
            // Copies from offset 24 to the end; a message shorter than 24 bytes gives a negative
            // array size, which throws.
            byte[] buf = new byte[Bytes.Length - CONTRACT_OFFSET];
            System.Array.Copy(Bytes, CONTRACT_OFFSET, buf, 0, buf.Length);
            return buf;
		}

		internal byte[] getFundData()
		{
            byte[] buf = new byte[Bytes.Length - FUND_DATA_OFFSET];
            System.Array.Copy(Bytes, FUND_DATA_OFFSET, buf, 0, buf.Length);

            return buf;
		}

        internal InstrumentData BuildInstrument()
		{
			byte[] msg = this.getContract();
			if (Type == FLEX_CON_RESPONSE_TYPE)
			{
				// The contract bytes are parsed as a complete message, so FlexGetConResp applies
				// its own header offsets to them.
				FlexGetConResp flexContractResp = new FlexGetConResp(msg);
				return flexContractResp.BuildInstrument();
			}
            return BaseCache.Instruments.Legacy.LegacyInstrument.LegacyInstrumentFactory(msg, 0, msg.Length);
		}

		internal bool IsLast
		{
			get
			{
				return this.SignalBit;
			}
		}
  }
}
