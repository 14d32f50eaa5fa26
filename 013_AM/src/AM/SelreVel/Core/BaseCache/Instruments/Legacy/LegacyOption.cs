/*
 * Gives typed read and write access to fixed-offset fields inside an instrument's raw byte record,
 * with one class each for options, tradable spreads and stocks. Each class reads and writes the
 * inherited myRawData buffer at offsets built up as running sums of field lengths, mostly through
 * BytePacker. Options and stocks also cache one packed 2-byte flag word in a field when they are
 * constructed; they decode bit groups from that copy and write both the copy and the bytes when
 * they change it. Option and spread fields both begin at byte 269, while the stock bid/ask block
 * begins at byte 235.
 */
namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
	// Template class for the options (contracts and commodities)

	using System;
	using AM.SelreVel.Core.Util;
	internal class LegacyOption : LegacyDerivative
	{
		/// <summary>
		/// Option layout from these sums: strike 269, OBid 273, OAsk 279, OrgStrike 285, UScale
		/// 289, TimeFrame 290, strike-scale word 291, underlying recent/bid/ask 293/297/301,
		/// underlying symbol 305 to 316.
		/// </summary>
		const int STRIKE_OFFSET = 269;
		const int STRIKE_LEN = 4;
		const int OBID_OFFSET = STRIKE_OFFSET+STRIKE_LEN;
		const int OBID_LEN = 6;
		const int OASK_OFFSET = OBID_OFFSET + OBID_LEN;
		const int OASK_LEN = 6;
		const int ORGSTRIKE_OFFSET = OASK_OFFSET + OASK_LEN;
		const int ORGSTRIKE_LEN = 4;
		const int USCALE_OFFSET = ORGSTRIKE_OFFSET + ORGSTRIKE_LEN;
		const int USCALE_LEN = 1;
		const int TIMEFRAME_OFFSET = USCALE_OFFSET + USCALE_LEN;
		const int TIMEFRAME_LEN = 1;
		const int STRIKE_SCALE_OFFSET = TIMEFRAME_OFFSET+TIMEFRAME_LEN;
		const int STRIKE_SCALE_LEN = 2;
		const int UPRICE_RECENT_OFFSET = STRIKE_SCALE_OFFSET+STRIKE_SCALE_LEN;
		const int UPRICE_RECENT_LEN = 4;
		const int UPRICE_BID_OFFSET = UPRICE_RECENT_OFFSET+UPRICE_RECENT_LEN;
		const int UPRICE_BID_LEN = 4;
		const int UPRICE_ASK_OFFSET = UPRICE_BID_OFFSET+UPRICE_BID_LEN;
		const int UPRICE_ASK_LEN = 4;
		const int USYMB_OFFSET= UPRICE_ASK_OFFSET+UPRICE_ASK_LEN;
		const int USYMB_LEN = 12;
		const int TOD_MASK = 0x0FFF;
		/// <summary>
		/// Bits of the strike-scale word: 0-4 scale factor, 5 European, 6 user strike, 7 tracking
		/// underlying price.
		/// </summary>
		const int SCALE_MASK = (int)0x1f;
		const int EUROPEAN_MASK = (int)0x20;
		const int USER_STRIKE_MASK = (int)0x40;
		const int TRACK_UPRICE_MASK = (int)0x80;
		private int strike_scale;

		internal LegacyOption(byte[] msg, int offset, int length) : base (msg, offset, length)
		{
			// initOption runs after the base constructor, so it reads whatever buffer the base set
			// up.
			initOption();
		}
		internal LegacyOption (byte[] newRawData) : base (newRawData)
		{
			initOption();
		}

		/// <summary>
		/// Caches the strike-scale word; the flag and scale getters below read this copy, not the
		/// bytes.
		/// </summary>
		private void initOption()
		{
			strike_scale = BytePacker.unpack2ByteNum(myRawData, STRIKE_SCALE_OFFSET);
		}

		public override int Strike
		{
			get { return BytePacker.unpack4ByteNum(myRawData, STRIKE_OFFSET); }
			set { BytePacker.pack4ByteNum(myRawData, STRIKE_OFFSET, value); }
		}
		/// <summary>
		/// Writes the same four bytes as the Strike setter.
		/// </summary>
		internal override void SetStrike(int value)
		{
			BytePacker.pack4ByteNum(myRawData, STRIKE_OFFSET, value);
		}
		public override float OrgStrike
		{
			// Stored as a native-order float through BitConverter instead of BytePacker.
			get { return BitConverter.ToSingle(myRawData, ORGSTRIKE_OFFSET); }
			set 
			{ 
				Array.Copy(BitConverter.GetBytes(value), 0, myRawData, ORGSTRIKE_OFFSET, 4); 
			}
		}
		public override int UScale
		{
			get { return myRawData[USCALE_OFFSET]; }
			// The byte cast keeps only the low 8 bits, so 300 is stored and read back as 44.
			set { myRawData[USCALE_OFFSET] = (byte)value; }
		}
		public override int TimeFrame
		{
			get { return myRawData[TIMEFRAME_OFFSET]; }
			set { myRawData[TIMEFRAME_OFFSET] = (byte)value; }
		}

		public override int StrikeScale
		{
			get { return strike_scale & SCALE_MASK;}
		}
		/// <summary>
		/// Only bits 0-4 change and the European and other flags survive; e.g. word 0x25 with scale
		/// 3 becomes 0x20 | 0x03 = 0x23, which is then written back to the bytes.
		/// </summary>
		internal override void SetStrikeScale(InstEnums.ScaleFactors value)
		{
			strike_scale &= ~SCALE_MASK;
			strike_scale |= (int)value & SCALE_MASK;
			BytePacker.pack2ByteNum(myRawData, STRIKE_SCALE_OFFSET, strike_scale);
		}
		public override bool European
		{
			get { return (strike_scale & EUROPEAN_MASK)!=0; }
		}
		/// <summary>
		/// Clears bit 5 before setting it, so the call sets or resets the flag whatever its earlier
		/// value.
		/// </summary>
		internal override void SetEuropean(bool value)
		{
			strike_scale &= ~EUROPEAN_MASK;
			if (value) strike_scale |= EUROPEAN_MASK;
			BytePacker.pack2ByteNum(myRawData, STRIKE_SCALE_OFFSET, strike_scale);
		}
		public override bool UserStrike
		{
			get { return (strike_scale & USER_STRIKE_MASK)!=0; }
		}
		public override bool TrackingUPrice
		{
			get { return (strike_scale & TRACK_UPRICE_MASK)!=0; }
		}
		public override int UPriceRecent
		{
			get { return BytePacker.unpack4ByteNum(myRawData, UPRICE_RECENT_OFFSET); }
			set { BytePacker.pack4ByteNum(myRawData, UPRICE_RECENT_OFFSET, value); }
		}
		public override int UPriceBid
		{
			get {return BytePacker.unpack4ByteNum(myRawData, UPRICE_BID_OFFSET);}
			set { BytePacker.pack4ByteNum(myRawData, UPRICE_BID_OFFSET, value); }
		}
		public override int UPriceAsk
		{
			get {return BytePacker.unpack4ByteNum(myRawData, UPRICE_ASK_OFFSET);}
			set { BytePacker.pack4ByteNum(myRawData, UPRICE_ASK_OFFSET, value); }
		}
		public override string USymb
		{
			get { return BytePacker.unpackString(myRawData, USYMB_OFFSET); }
		}
		internal override void SetUSymb(string value)
		{
			// Passes USYMB_LEN so the write is bounded to the 12-byte field ending at 316.
			BytePacker.writeString(myRawData, value, USYMB_OFFSET, USYMB_LEN);
		}
		public override AM.SelreVel.Core.API.Instruments.OBidAsk OBid
		{
			get 
			{
				// Each 6-byte quote holds two 2-byte numbers, then a word whose low 12 bits are
				// the time of day; its top 4 bits are dropped here.
				int tod_time_frame = BytePacker.unpack2ByteNum(myRawData, OBID_OFFSET+4);
				return new AM.SelreVel.Core.API.Instruments.OBidAsk(
					BytePacker.unpack2ByteNum(myRawData, OBID_OFFSET),
					BytePacker.unpack2ByteNum(myRawData, OBID_OFFSET+2),
					tod_time_frame & TOD_MASK);
			}
		}
		public override AM.SelreVel.Core.API.Instruments.OBidAsk OAsk
		{
			get 
			{
				int tod_time_frame = BytePacker.unpack2ByteNum(myRawData, OASK_OFFSET+4);
				return new AM.SelreVel.Core.API.Instruments.OBidAsk(
					BytePacker.unpack2ByteNum(myRawData, OASK_OFFSET),
					BytePacker.unpack2ByteNum(myRawData, OASK_OFFSET+2),
					tod_time_frame & TOD_MASK);
			}
		}
	}

	// Template class for the tradable spreads

	internal class LegacySpread : LegacyDerivative
	{
		/// <summary>
		/// Each leg takes 16 bytes (legs at 269 and 285), but only bytes 0-11 are read: two 4-byte
		/// numbers, one 2-byte number and two single bytes.
		/// </summary>
		const int LEG1_OFFSET = 269;
		const int LEG_LEN = 16;
		const int LEG2_OFFSET = LEG1_OFFSET + LEG_LEN;

		internal LegacySpread(byte[] msg, int offset, int length) : base (msg, offset, length)
		{
		}
		internal LegacySpread (byte[] newRawData) : base (newRawData)
		{
		}

		public override AM.SelreVel.Core.API.Instruments.SpreadLeg SpreadLeg1
		{
			get 
			{
				return new AM.SelreVel.Core.API.Instruments.SpreadLeg(
					BytePacker.unpack4ByteNum(myRawData, LEG1_OFFSET), 
					BytePacker.unpack4ByteNum(myRawData, LEG1_OFFSET+4),
					BytePacker.unpack2ByteNum(myRawData, LEG1_OFFSET+8),
					myRawData[LEG1_OFFSET+10], myRawData[LEG1_OFFSET+11]);
			}
		}

		public override AM.SelreVel.Core.API.Instruments.SpreadLeg SpreadLeg2
		{
			get 
			{
				return new AM.SelreVel.Core.API.Instruments.SpreadLeg(
					BytePacker.unpack4ByteNum(myRawData, LEG2_OFFSET), 
					BytePacker.unpack4ByteNum(myRawData, LEG2_OFFSET+4),
					BytePacker.unpack2ByteNum(myRawData, LEG2_OFFSET+8),
					myRawData[LEG2_OFFSET+10], myRawData[LEG2_OFFSET+11]);
			}
		}
	}

	// Templte class for the stock instruments.

	internal class LegacyStock : LegacyInstrument
	{
		/// <summary>
		/// Cached copy of the 2-byte word at DIV_TYPE_OFFSET: bits 0-3 dividend type, 4-11 market
		/// center, 12-13 bid tick indicator, 14-15 trade side.
		/// </summary>
		private int div_type;

		// offsets and masks for bids and asks
		const int BID_ASK_LEN = 6;
		const int DIV_TYPE_MASK = 0x0f;
		const int MARKETCENTER_SHIFT = 4;
		const int MARKETCENTER_MASK = 0x0ff0;
		const int BIDTICKIND_SHIFT = 12;
		const int BIDTICKIND_MASK = 0x03000;
		const int TOD_MASK = 0x0FFF;
		const int BEST_MASK = 0x1000;

		/// <summary>
		/// Stock layout from these sums: bid/ask base 235, six bids from 239, six asks from 275,
		/// dividend 311, EPS 315, div-type word 317, VWAP 319 to 322.
		/// </summary>
		const int BID_ASK_BASE_OFFSET = 235;
		const int BID_ASK_BASE_LEN = 4;
		const int BID2_OFFSET = BID_ASK_BASE_OFFSET+BID_ASK_BASE_LEN;
		const int BID2_LEN = 6*BID_ASK_LEN;
		const int ASK2_OFFSET = BID2_OFFSET + BID2_LEN;
		const int ASK2_LEN = 6*BID_ASK_LEN;

		const int DIV_OFFSET = ASK2_OFFSET+ASK2_LEN;
		const int DIV_LEN = 4;
		const int EPS_OFFSET= DIV_OFFSET+DIV_LEN;
		const int EPS_LEN = 2;
		const int DIV_TYPE_OFFSET = EPS_OFFSET+EPS_LEN;
		const int DIV_TYPE_LEN = 2;
		const int AVGPRICE_OFFSET=DIV_TYPE_OFFSET+DIV_TYPE_LEN;
		const int AVGPRICE_LEN = 4;

		internal LegacyStock(byte[] msg, int offset, int length) : base (msg, offset, length)
		{
			initStock();
		}
		internal LegacyStock (byte[] newRawData) : base (newRawData)
		{
			initStock();
		}

		private void initStock()
		{
			div_type = BytePacker.unpack2ByteNum(myRawData, DIV_TYPE_OFFSET);

		}

		public override int BidAskBase
		{ 
			get {return BytePacker.unpack4ByteNum(myRawData, BID_ASK_BASE_OFFSET);}
		}

		public override int EPS
		{
			get { return BytePacker.unpack2ByteNum(myRawData, EPS_OFFSET); }
			set { BytePacker.pack2ByteNum(myRawData, EPS_OFFSET, value); }
		}
		public override int DivType
		{
			// Worked example for the cached word 0x1234: DivType 4, MarketCenter 0x23 (35),
			// BidTickInd 1, TradeSide 0.
			get { return div_type & DIV_TYPE_MASK; }
		}
		public override int MarketCenter
		{
			// DivType, MarketCenter and BidTickInd read the copy taken at construction; unlike
			// TradeSide they do not reload it first.
			get { return (div_type & MARKETCENTER_MASK)>>MARKETCENTER_SHIFT; }
		}
		public override int BidTickInd
		{
			get { return (div_type & BIDTICKIND_MASK)>>BIDTICKIND_SHIFT; }
		}
		public override int TradeSide
		{
			// The getter reloads div_type first, so the raw bytes are always the source of the
			// side.
			get { initStock(); return (div_type>>14) & 0x3; }
			// Only bits 14-15 are replaced, so DivType, MarketCenter and BidTickInd are kept. The
			// cached div_type and the raw bytes are updated together.
			set
			{
				initStock();
				div_type = (div_type & 0x3FFF) | ((value & 0x3) << 14);
				BytePacker.pack2ByteNum(myRawData, DIV_TYPE_OFFSET, div_type);
			}
		}

		protected override Dividend getDividend(int indx)
		{
			// Reads the four bytes at DIV_OFFSET both as two 2-byte numbers and as a native-order
			// float.
			return new Dividend(
				BytePacker.unpack2ByteNum(myRawData, DIV_OFFSET),
				BytePacker.unpack2ByteNum(myRawData, DIV_OFFSET+2), 
				BitConverter.ToSingle(myRawData, DIV_OFFSET));
		}

		protected override BidAsk getStockBid(int indx)
		{
			// Entries are 6 bytes each, so indx 2 starts at 239 + 12 = 251; the six-entry block
			// covers indx 0 to 5.
			int offset = BID2_OFFSET+indx*BID_ASK_LEN;
			// The delta is read signed, and it is applied against the shared BidAskBase.
			int delta = BytePacker.unpack2ByteSigned(myRawData, offset);
			int size = sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset+2));
			int tod_time_frame = BytePacker.unpack2ByteNum(myRawData, offset+4);
			int TOD = tod_time_frame & TOD_MASK;
			// Bit 12 of the time word marks the best quote, and bits 0-11 carry the time of day.
			bool best = (tod_time_frame & BEST_MASK)!=0;

			return new BidAsk(
				delta, size, TOD, best);
		}

	
		protected override BidAsk getStockAsk(int indx)
		{
			// Same entry layout as bids, starting at 275, so indx 2 sits at 287.
			int offset = ASK2_OFFSET+indx*BID_ASK_LEN;
			int delta = BytePacker.unpack2ByteSigned(myRawData, offset);
			int size = sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset+2));
			int tod_time_frame = BytePacker.unpack2ByteNum(myRawData, offset+4);
			int TOD = tod_time_frame & TOD_MASK;
			bool best = (tod_time_frame & BEST_MASK)!=0;

			return new BidAsk(
				delta, size, TOD, best);
		}

		public override int VWAP
		{
			get { return BytePacker.unpack4ByteNum(myRawData, AVGPRICE_OFFSET); }
			set { BytePacker.pack4ByteNum(myRawData, AVGPRICE_OFFSET, value); }
		}

		protected override void setStockBidAskBase(int value)
		{
			BytePacker.pack4ByteNum(myRawData, BID_ASK_BASE_OFFSET, value);
		}
		/// <summary>
		/// Bid setters reach each 6-byte entry through its field offsets: +0 delta, +2 size, +4
		/// time word.
		/// </summary>
		protected override void setStockBidDelta(int indx, int value)
		{
			BytePacker.pack2ByteNum(myRawData, BID2_OFFSET+indx*BID_ASK_LEN, value);
		}
		protected override void setStockAskDelta(int indx, int value)
		{
			BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET +indx*BID_ASK_LEN, value);
		}
		protected override void setStockBidSize(int indx, int value) 
		{
			BytePacker.pack2ByteNum(myRawData, BID2_OFFSET+indx*BID_ASK_LEN+2, value);
		}
		protected override void setStockAskSize(int indx, int value)
		{
			BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET +indx*BID_ASK_LEN+2, value);
		}
		/// <summary>
		/// Writes the whole time word, so the value must hold both the time of day and the best
		/// flag in bit 12.
		/// </summary>
		protected override void setStockBidTB(int indx, int value)
		{
			BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + indx * BID_ASK_LEN + 4, value);
		}
		protected override void setStockAskTB(int indx, int value)
		{
			BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + indx * BID_ASK_LEN + 4, value);
		}
	}
}
