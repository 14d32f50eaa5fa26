/*
 * Keeps one instrument's live market state in a cache and updates it from server messages.
 * FlexInstrumentFactory builds an instance from a contract response. It seeds the market fields
 * from one of eight per-type template instruments, and it switches the connection to READY once
 * all eight templates have arrived. Field notices go through updateMtabField, which writes one
 * field per case and can check a checksum. Price notices go through rbid, rask or last_put_con and
 * do_last_put_con, which update quotes, trade, high/low, volume, bars, the 16-slot tick ring and
 * the trend. A static counter shared by all instances stamps each change through Tickstamp, and
 * most properties below store fields or derive values from them.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;
using System.Text;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.FlexNetNotice;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Util;
using SelreVel.Core.API.BarCaches;
using SelreVel.Logging;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Price;
using System.Threading;
using SelreVel.Framework.DataModel;

namespace SelreVel.Core.BaseCache.Instruments {
	/* ******************************************* */
	/* BASED ON C structure MTAB_BLK defined in MTAB.H */
	/* ******************************************* */
	internal class FlexMTab : InstrumentData {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private const int TICK_ARRAY_SIZE=256;
		
		private const int MTAB_BLK_SZ=1024;
		private const int MTAB_COMMON_SZ=512;
		private const int _MTAB_UNION_SZ=256;
		
		private const int FLEX_TICK_SIZE=16;
		
		private const int MTAB_PAD = 0;
		/// <summary>
		/// Serves two roles: the number of tick slots in the ring and the byte width of each slot.
		/// The 256-byte ticka therefore holds exactly 16 ticks, and copyTick, getTick and the other
		/// helpers multiply a slot index by this value to get a byte offset.
		/// </summary>
		private const int FLEX_TICKBUFLEN=16;
		
		/// <summary>
		/// Byte offsets inside one 16-byte tick slot: price at 0, minute time at 4, size at 8,
		/// two-byte bate at 12 and the seconds byte at 14. setFullTick writes with these offsets
		/// and getTick reads with them, so the two must stay in step.
		/// </summary>
		private const int TICKA_TIME_OFFSET=4;
		private const int TICKA_SIZE_OFFSET=8;
		private const int TICKA_BATE_OFFSET=12;
		private const int TICKA_SECONDS_OFFSET=14;
		private const int TICKA_SIZE_HI_OFFSET=15;

		/// <summary>
		/// setStockBidTB splits its value with these masks: the low 12 bits become the level's TOD
		/// and bit 0x1000 sets Best.
		/// </summary>
		private const int TOD_MASK=0x0FFF;
		private const int BEST_MASK=0x1000;
		
		/// <summary>
		/// Shared by every instance. Each update takes the next value through
		/// Interlocked.Increment, so Tickstamp values stay unique and increasing across threads and
		/// instruments.
		/// </summary>
		private static int curtickstamp=0;
		
		/// <summary>
		/// Ring of 16 tick records of 16 bytes each. It is read and written only through
		/// setFullTick, getTick, the bate helpers and the copy helpers near the end of the class.
		/// </summary>
		private byte[] ticka=new byte[TICK_ARRAY_SIZE];
		
		/// <summary>
		/// The constructor fills four entries. getOpenCloseTime, setOpenCloseTime and TradingDOWs
		/// index into this list, and TradingDOWs reads entry 3.
		/// </summary>
		private List<OpenCloseTime> oca;
		
		/// <summary>
		/// UpDOC reports DateTime.MinValue while this raw day count is zero or negative; setDOC
		/// writes it together with up_doc.
		/// </summary>
		private int raw_doc=0;
		private DateTime  up_doc;
		
		private int vwap=0;
		private long last_size=0;
		private long trade_size=0;
		private long bid_size=0;
		private long ask_size=0;
		private int trade_tod=0;
		private int bid_tod=0;
		private int ask_tod=0;
		private int last_exch=0;
		private int trade_exch=0;
		private int bid_exch=0;
		private int ask_exch=0;
		private string issuer;

		private int call_date=0;
		private int fwd_term=0; 
		/// <summary>
		/// Write position, in units of the tick field's size, for the next chunk of a multi-part
		/// tick array field (209). It persists across notices until a start or last chunk resets
		/// it.
		/// </summary>
		private int tmptickcnt = 0;
		private int uprice_recent=0;
		private int uprice_bid=0;
		private int uprice_ask=0;
		private int u_scale=0;
		private int timeframe=0;
		private SpreadLeg spreadLeg2, spreadLeg1;
		private int union_mask=0;
		/// <summary>
		/// Seven entries, matching MaxForwards. Field 182 replaces the array object itself, while
		/// deepCopy copies element by element into this instance's own array.
		/// </summary>
		private int[] forwards= new int[7];
		
		/// <summary>
		/// Static scratch buffer shared by all instances; tick_flush locks on it while it moves
		/// slots around a ring.
		/// </summary>
		private static byte[] tmpBuf = new byte[256];
		
		/// <summary>
		/// Nine levels per side. The stock delta, size and TB setters reach indices 0 to 5, and
		/// fields 265 to 270 fill indices 6 to 8. The constructor replaces these arrays with ones
		/// filled with fresh empty levels.
		/// </summary>
		private BidAsk[] bid2 = new BidAsk[9];
		private BidAsk[] ask2 = new BidAsk[9];
		
		/// <summary>
		/// Field 95 sets this together with vwap.
		/// </summary>
		private int hack_price=0;
		private int refresh_time=0;
		private int optexch=0;
		
		private int avgPrice=0;

		private long volume=0;
		private long tvol=0;
		private long uptick=0;
		private long dntick=0;
		private long projvol=0;
		private long buy_volume=0;
		private long sell_volume=0;
		private long buy_value=0;
		private long sell_value=0;
		private byte sub_exchange=0;
		/// <summary>
		/// Signed extension byte that VWAP and VWAPScale decode. Its top three bits select how
		/// avgPrice is read, and its low five bits may carry a scale.
		/// </summary>
		private sbyte avgPriceExt=0;
		private int mult_value=0;	// Multiplier value
		private int mult_scale=0;	// Muliplier scale

		/// <summary>
		/// Cache for ActualSymbol: null means not derived yet, and an empty string means it was
		/// derived with no match.
		/// </summary>
		private string _actualSymbol;

		/// <summary>
		/// Returns the live list held by this instance, so edits by a caller change this
		/// instrument's open/close data.
		/// </summary>
		public override List<OpenCloseTime> OpenCloseTimes {
			get {
				return oca;
			}
		}

		/// <summary>
		/// Uses ==, an ordinal case-sensitive match, while FlexInstrumentFactory matches these
		/// names ignoring case. It returns true for a reserved symbol even before that symbol's
		/// template instrument has arrived.
		/// </summary>
		internal static bool IsDefaultContract(string name) {
			foreach (DefaultCons c in DefaultContractNames) {
				if (c.symbol == name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Pairs a reserved symbol with the instrument the server sent for it. contract stays null
		/// until that symbol's contract response passes through FlexInstrumentFactory.
		/// </summary>
		internal class DefaultCons {
			internal string symbol;
			internal FlexMTab contract;
			internal DefaultCons(string s, FlexMTab c) {
				symbol = s;
				contract = c;
			}
		}

		/// <summary>
		/// Eight per-type templates, addressed by the *IDX constants below, so their order must
		/// match those constants. When every entry's contract is non-null, FlexInstrumentFactory
		/// marks the connection READY.
		/// </summary>
		internal static DefaultCons[]	DefaultContractNames=new DefaultCons[] {
			new DefaultCons("DEF_CON_FUT", null),
			new DefaultCons("DEF_CON_STK", null),
			new DefaultCons("DEF_CON_FX", null),
			new DefaultCons("DEF_CON_FWD", null),
			new DefaultCons("DEF_CON_OPT", null),
			new DefaultCons("DEF_CON_NOTE", null),
			new DefaultCons("DEF_CON_SPR", null),
			new DefaultCons("DEF_CON_IX", null)
		};

		/// <summary>
		/// Positions in DefaultContractNames; reordering the array requires changing these to
		/// match.
		/// </summary>
		private const int FUTIDX=0;
		private const int STKIDX=1;
		private const int FXIDX=2;
		private const int FWDIDX=3;
		private const int OPTIDX=4;
		private const int NOTEIDX=5;
		private const int SPRIDX=6;
		private const int IXIDX=7;

		/// <summary>
		/// Must be assigned before the last template arrives, because FlexInstrumentFactory
		/// dereferences it at that point to change the connection state.
		/// </summary>
		internal static CoreMain coreMain;

		/// <summary>
		/// Pre-fills four empty open/close entries and nine empty bid and ask levels, so indexed
		/// reads and the CopyFrom calls in deepCopy always find objects. CBar and the spread legs
		/// start null and are created on demand by deepCopy, update_bars or field updates.
		/// </summary>
		internal FlexMTab()
			: base()
		{
			oca = new List<OpenCloseTime>(4);
			for (int i = 0; i < 4; i++) {
				oca.Add(OpenCloseTime.Empty);
			}
			bid2 = new BidAsk[9];
			ask2 = new BidAsk[9];
			for (int i = 0; i < 9; i++) {
				bid2[i] = new BidAsk(BidAsk.Empty);
				ask2[i] = new BidAsk(BidAsk.Empty);
			}
			CBar = null;
			spreadLeg1 = spreadLeg2 = null;
		}

		/// <summary>
		/// Entry n-1 covers the low n hex digits: index 0 is one nybble and index 7 (-1) is all 32
		/// bits. adjustPrice uses it to patch only the digits that a notice sends.
		/// </summary>
		private static int[] nybbleMask = new int[]{
			0x000F,
			0x00FF,
			0x0FFF,
			0xFFFF,
			0xFFFFF,
			0xFFFFFF,
			0xFFFFFFF,
			-1
		};
		
		/// <summary>
		/// Matches the symbol against the reserved names ignoring case. A match makes the new
		/// instance that template; otherwise the type byte picks a template to copy market fields
		/// from. Bit 0x80 selects option and bit 0x20 forward before the low five bits are checked:
		/// 3 is FX, 13 spread, 2 stock, 4 note, 6 index, and any other value falls back to future.
		/// For example, type 0x82 maps to option even though its low bits are 2.
		/// </summary>
		public static FlexMTab FlexInstrumentFactory(FlexGetConResp msg) {
			DefaultCons defCon = null;
			bool defConFound = false;
			foreach (DefaultCons dc in DefaultContractNames) {
				if (dc.symbol.Equals(msg.Symbol, StringComparison.OrdinalIgnoreCase)) {
					defCon = dc;
					defConFound = true;
					break;
				}
			}
			
			if (!defConFound) {
				int baseType = msg.Type & 0x1F;
				defCon = DefaultContractNames[FUTIDX];
				if ((msg.Type & 0x80) == 0x80) {
				  defCon = DefaultContractNames[OPTIDX];
				}
				else if ((msg.Type & 0x20) == 0x20) {
				  defCon = DefaultContractNames[FWDIDX];
				}
				else if (baseType == 3) {
				  defCon = DefaultContractNames[FXIDX];
				}
				else if (baseType == 13) {
				  defCon = DefaultContractNames[SPRIDX];
				}
				else if (baseType == 2) {
				  defCon = DefaultContractNames[STKIDX];
				}
				else if (baseType == 4) {
				  defCon = DefaultContractNames[NOTEIDX];
				}
				else if (baseType == 6) {
				  defCon = DefaultContractNames[IXIDX];
				}
			}
			
			var newInst=new FlexMTab();
			{
				// Only non-template instruments copy from a template, with allFields false so that
				// identity fields come from the message below. If the template has not arrived
				// yet, a warning is logged and the fields keep their defaults.
				if (!defConFound)
				{
					if (defCon.contract!=null) {
						newInst.deepCopy(defCon.contract, false);
					}
					else {
						log.Warn("FlexInstrument: "+defCon.symbol+" is not available for "+msg.Symbol+" ("+msg.Type+")");
					}
                }
			
				// Identity fields are set after the copy, so template values never override them.
				newInst.ServerInum=msg.Inum;
				newInst.Symbol=msg.Symbol;
				newInst.InstType=InstrumentType.getInstrument(msg.Type);
				// A null OCA leaves the four empty entries from the constructor, because deepCopy
				// with allFields false does not touch the open/close list.
				if (msg.OCA!=null) {
					newInst.oca = msg.OCA;
				}
				newInst.SetExchNum(msg.Exchange);
				newInst.sub_exchange=msg.SubExchange;
				newInst.Scale=(InstEnums.ScaleFactors)msg.Scale;
				newInst.HolidayID=msg.HolID;

				// Registers the instance as its template, so a reserved symbol that arrives again
				// replaces the earlier template. The all-present check runs on every template
				// arrival, so once all eight exist each later arrival repeats the READY transition
				// and the HandleConnection(true) call.
				if (defConFound) {
					bool allDefCons=true;
					defCon.contract=newInst;
					foreach (DefaultCons dc in DefaultContractNames) {
						if (dc.contract==null) {
							allDefCons=false;
							break;
						}
					}
					
                    if (allDefCons) {
						coreMain.ConInfo.SetConnectionState(ConnectionInfo.ConState.READY);
					    coreMain.MyCacheMsgHandler.HandleConnection(true);
					}
				}
				return newInst;
			}
		}

		/// <summary>
		/// Copies market state from initializer and does nothing when initializer is null. With
		/// allFields it also copies identity: inum, symbol, type, exchange, sub-exchange, scale,
		/// holiday, the open/close list and the update date. Bate values are rebuilt from their
		/// packed form. CBar, the spread legs, forwards and depth levels are written into this
		/// instance's own objects. The open/close list is assigned by reference, so it is shared
		/// with the initializer.
		/// </summary>
		internal void deepCopy(FlexMTab initializer, bool allFields = true) {
			if (initializer == null) return;

			if (allFields) {
				ServerInum = initializer.ServerInum;
				Symbol = initializer.Symbol;
				InstType = initializer.InstType;
				oca = initializer.oca;
				ExchNum = initializer.ExchNum;
				sub_exchange = initializer.sub_exchange;
				Scale = initializer.Scale;
				HolidayID = initializer.HolidayID;
				
				raw_doc = initializer.raw_doc;
				up_doc = initializer.up_doc;
			}
			// Copies the whole 256-byte ring along with TickCnt, so the copy's tick history and
			// count line up.
			Array.Copy( initializer.ticka, ticka, ticka.Length);
			TickCnt = initializer.TickCnt;
			union_mask=initializer.union_mask;
			High=initializer.High;
			Low=initializer.Low;
			Prev=initializer.Prev;
			Open=initializer.Open;
			volume=initializer.volume;
			tvol=initializer.tvol;
			High52=initializer.High52;
			Low52=initializer.Low52;
			Condition=initializer.Condition;
			High52Alert=initializer.High52Alert;
			Low52Alert=initializer.Low52Alert;
			EPS=initializer.EPS;
			Yield=initializer.Yield;
			BYield=initializer.BYield;
			AYield=initializer.AYield;
			YieldHst=initializer.YieldHst;
			YieldChg=initializer.YieldChg;
			Settle=initializer.Settle;
			OI=initializer.OI;
			Open2=initializer.Open2;
			Close=initializer.Close;
			Close2=initializer.Close2;
			TotOI=initializer.TotOI;
			TotVol=initializer.TotVol;
			Bid=initializer.Bid;
			Ask=initializer.Ask;
			Trade=initializer.Trade;
			Last=initializer.Last;
			LastTime=initializer.LastTime;
			vwap=initializer.vwap;
			Dollars=initializer.Dollars;
			Volatility=initializer.Volatility;
			TradeRules=initializer.TradeRules;
			CurrencyType=initializer.CurrencyType;
			MinTick=initializer.MinTick;
			// getstkinfo
			TradeBate=new AspenBate(initializer.TradeBate.PackedBate);
			AvgDelta=initializer.AvgDelta;
			HoldBate=new AspenBate(initializer.HoldBate.PackedBate);
			HoldPrice=initializer.HoldPrice;
			HoldLast=initializer.HoldLast;
			HoldTime=initializer.HoldTime;
			HoldSize=initializer.HoldSize;
			Prev2D=initializer.Prev2D;
			Prev1W=initializer.Prev1W;
			Prev1M=initializer.Prev1M;
			Prev3M=initializer.Prev3M;
			Prev1Y=initializer.Prev1Y;
			SSN_Open1=initializer.SSN_Open1;
			SSN_Open2=initializer.SSN_Open2;
			SSN_Open3=initializer.SSN_Open3;
			OpenVol=initializer.OpenVol;
			Ceiling=initializer.Ceiling;
			Floor=initializer.Floor;
			BigLot_Vol=initializer.BigLot_Vol;
			OddLot_Vol=initializer.OddLot_Vol;
			Main_Vol=initializer.Main_Vol;
			Foreign_Vol=initializer.Foreign_Vol;
			Bid_Vol=initializer.Bid_Vol;
			Ask_Vol=initializer.Ask_Vol;
			BigLot_Value=initializer.BigLot_Value;
			OddLot_Value=initializer.OddLot_Value;
			Main_Value=initializer.Main_Value;
			Foreign_Value=initializer.Foreign_Value;
			Deals=initializer.Deals;
			Main_Deals=initializer.Main_Deals;
			Buy_Deals=initializer.Buy_Deals;
			Sell_Deals=initializer.Sell_Deals;
			
			// A null source bar clears this bar; otherwise an existing buffer is reused rather
			// than replaced.
			if (initializer.CBar != null) {
				if (CBar == null) {
					CBar = new BarBuffer(initializer.CBar.Low, initializer.CBar.Open, initializer.CBar.High, initializer.CBar.Close, initializer.CBar.Ticks, initializer.CBar.Time);
				}
				else {
					CBar.setBar(initializer.CBar.Low, initializer.CBar.Open, initializer.CBar.High, initializer.CBar.Close, initializer.CBar.Ticks, initializer.CBar.Time);
				}
			}
			else {
				CBar = null;
			}
			dntick=initializer.dntick;
			uptick=initializer.uptick;
			Tickstamp=initializer.Tickstamp;
			Cycle=initializer.Cycle;
			Net=initializer.Net;
			last_size=initializer.last_size;
			trade_size=initializer.trade_size;
			bid_size=initializer.bid_size;
			ask_size=initializer.ask_size;
			Bate=new AspenBate(initializer.Bate.PackedBate);
			trade_tod=initializer.trade_tod;
			bid_tod=initializer.bid_tod;
			ask_tod=initializer.ask_tod;
			last_exch=initializer.last_exch;
			trade_exch=initializer.trade_exch;
			bid_exch=initializer.bid_exch;
			ask_exch=initializer.ask_exch;
			Div=initializer.Div;
			Div_Date=initializer.Div_Date;
			BigLot_Ext=initializer.BigLot_Ext;
			OddLot_Ext=initializer.OddLot_Ext;
			Issues_Up=initializer.Issues_Up;
			Issues_Down=initializer.Issues_Down;
			Issues_Unch=initializer.Issues_Unch;
			Notes=initializer.Notes;
			Status=initializer.Status;
			Coupon=initializer.Coupon;
			issuer=initializer.issuer;
			Rating=initializer.Rating;
			Payments=initializer.Payments;
			Mature=initializer.Mature;
			call_date=initializer.call_date;
			Bank=initializer.Bank;
			FxDOC=initializer.FxDOC;
			FxMod=initializer.FxMod;
			FxPre=initializer.FxPre;
			FxPost=initializer.FxPost;
			TS1Low=initializer.TS1Low;
			fwd_term=initializer.fwd_term;
			ContribID=initializer.ContribID;
			Unused_Flds=initializer.Unused_Flds;
			mult_value=initializer.mult_value;
			mult_scale=initializer.mult_scale;
			Long_Vol=initializer.Long_Vol;
			Short_Vol=initializer.Short_Vol;
			Prev_OI=initializer.Prev_OI;
			USymb=initializer.USymb;
			uprice_recent=initializer.uprice_recent;
			uprice_bid=initializer.uprice_bid;
			uprice_ask=initializer.uprice_ask;
			Expire=initializer.Expire;
			Strike=initializer.Strike;
			OrgStrike=initializer.OrgStrike;
			u_scale=initializer.u_scale;
			timeframe=initializer.timeframe;
			myDescription=initializer.myDescription;
			IsTick=initializer.IsTick;
			Delayed=initializer.Delayed;
			CashSettlement=initializer.CashSettlement;
			UserExpire=initializer.UserExpire;
			TSAdjust=initializer.TSAdjust;
			Shift=initializer.Shift;
			Base100=initializer.Base100;
			Half64ths=initializer.Half64ths;
			InInfoFile=initializer.InInfoFile;
			YesterdaysVol=initializer.YesterdaysVol;
			YesterdaysOI=initializer.YesterdaysOI;
			Usage=initializer.Usage;
			ScaleFactor=initializer.ScaleFactor;
			MidPrice=initializer.MidPrice;
			Adjust=initializer.Adjust;
			XLists=initializer.XLists;
			CheckTics=initializer.CheckTics;
			NewDay=initializer.NewDay;
			Active=initializer.Active;
			OptUList=initializer.OptUList;
			VolFlag=initializer.VolFlag;
			NewsAlert=initializer.NewsAlert;
			InBasket=initializer.InBasket;
			WSInSync=initializer.WSInSync;
			ChkRap=initializer.ChkRap;
			FeedRsvd1=initializer.FeedRsvd1;
			FeedRsvd2=initializer.FeedRsvd2;
			DivType=initializer.DivType;
			MarketCenter=initializer.MarketCenter;
			BidTickInd=initializer.BidTickInd;
			SesLast=initializer.SesLast;
			SesOpen=initializer.SesOpen;
			SesPrev=initializer.SesPrev;
			SesTVol=initializer.SesTVol;
			SesUpTick=initializer.SesUpTick;
			SesDnTick=initializer.SesDnTick;
			StrikeScale=initializer.StrikeScale;
			ExcludeFlags1=initializer.ExcludeFlags1;
			European=initializer.European;
			UserStrike=initializer.UserStrike;
			TrackingUPrice=initializer.TrackingUPrice;
			OBid=initializer.OBid;
			OAsk=initializer.OAsk;
			// Legs follow the same rule as CBar: reuse the existing object, create one if absent,
			// and clear the leg when the source has none.
			if (initializer.spreadLeg1 != null) {
				if (spreadLeg1 == null) {
					spreadLeg1=new SpreadLeg(initializer.spreadLeg1.Uinum, initializer.spreadLeg1.Strike, initializer.spreadLeg1.Expire, initializer.spreadLeg1.Count, initializer.spreadLeg1.Flags);
				}
				else {
					spreadLeg1.setValues(initializer.spreadLeg1.Uinum, initializer.spreadLeg1.Strike, initializer.spreadLeg1.Expire, initializer.spreadLeg1.Count, initializer.spreadLeg1.Flags);
				}
			}
			else {
				spreadLeg1=null;
			}
			if (initializer.spreadLeg2 != null) {
				if (spreadLeg2 == null) {
					spreadLeg2=new SpreadLeg(initializer.spreadLeg2.Uinum, initializer.spreadLeg2.Strike, initializer.spreadLeg2.Expire, initializer.spreadLeg2.Count, initializer.spreadLeg2.Flags);
				}
				else {
					spreadLeg2.setValues(initializer.spreadLeg2.Uinum, initializer.spreadLeg2.Strike, initializer.spreadLeg2.Expire, initializer.spreadLeg2.Count, initializer.spreadLeg2.Flags);
				}
			}
			else {
				spreadLeg2=null;
			}
			// Element copy keeps this instance's own forwards array, unlike field 182, which swaps
			// the array in.
			for (int i=0; i<7; i++) {
				forwards[i]=initializer.forwards[i];
			}
			for (int i=0; i<9; i++) {
				bid2[i].CopyFrom(initializer.bid2[i]);
				ask2[i].CopyFrom(initializer.ask2[i]);
			}
			hack_price=initializer.hack_price;
			refresh_time=initializer.refresh_time;
			optexch=initializer.optexch;
			Value=initializer.Value;
			TradeSide=initializer.TradeSide;
			avgPrice=initializer.avgPrice;
			avgPriceExt=initializer.avgPriceExt;
			BidSec1=initializer.BidSec1;
			BidSec2=initializer.BidSec2;
			BidSec3=initializer.BidSec3;
			BidSec4=initializer.BidSec4;
			BidSec5=initializer.BidSec5;
			BidSec6=initializer.BidSec6;
			AskSec1=initializer.AskSec1;
			AskSec2=initializer.AskSec2;
			AskSec3=initializer.AskSec3;
			AskSec4=initializer.AskSec4;
			AskSec5=initializer.AskSec5;
			AskSec6=initializer.AskSec6;
			buy_volume=initializer.buy_volume;
			sell_volume=initializer.sell_volume;
			buy_value=initializer.buy_value;
			sell_value=initializer.sell_value;
			Imbalance=initializer.Imbalance;
			MoneyInOut=initializer.MoneyInOut;
			projvol=initializer.projvol;
			ProjectedPrice=initializer.ProjectedPrice;
			TradeFlags=initializer.TradeFlags;
			SplitInfo1=initializer.SplitInfo1;
			ExMonthFlds=initializer.ExMonthFlds;
			PMonthsFlds=initializer.PMonthsFlds;
		}
		
		/// <summary>
		/// union_mask bit tests: derivative when any of bits 1, 16, 32 or 128 is set, future on bit
		/// 1 alone (so every future also counts as a derivative), stock on bit 2 and index on bit
		/// 8. The mask is set only by field 84 or by deepCopy.
		/// </summary>
		internal bool isDerivative() {
			return (union_mask & (1 | 16 | 32 | 128)) != 0;
		}

		internal bool isStock() {
			return (union_mask & 0x0002) != 0;
		}
		
		internal bool isFuture() {
			return (union_mask & 0x0001) != 0;
		}

		internal bool isIndex() {
			return (union_mask & 0x0008) != 0;
		}
		
		/// <summary>
		/// Applies fields in the order they arrive and stops at the first failure, which is a
		/// checksum mismatch; fields applied before it stay applied. Exceptions are logged and also
		/// count as failure, for example a field object whose class does not match its number, or
		/// field 34. Returns this on success and null on failure.
		/// </summary>
		internal override InstrumentData UpdateFromFlexExtendedNotice(FlexExtendedNotice notice, bool flexLargeVolume) {
			bool error = false;
			try {
				foreach (FlexMTabField field in notice.Fields) {
					if (!updateMtabField(this, field, flexLargeVolume)) {
						error = true;
						break;
					}
				}
			}
			catch (Exception ex) {
				log.Error(ex, ex);
				error = true;
			}
			
			if (!error) return this;
			return null;
		}
		
		/// <summary>
		/// Sums eleven values with int wrap-around: the prices, volume truncated to int, the last
		/// time in minutes and the update date in days. It then folds the high half into the low
		/// half. For example, a sum of 0x0003FFFF gives 0xFFFF + 3 = 0x10002, which the ushort cast
		/// keeps as 0x0002.
		/// </summary>
		private ushort AS_chksum(InstrumentData inst) {
			int sum=inst.Open+inst.High+inst.Low+inst.Trade+inst.Bid+inst.Ask+(int)inst.Volume+inst.Last+(int)AspenDate.getMinsSince1900(inst.LastTime)+inst.Prev+AspenDate.getDaysSince1900(inst.UpDOC);
			
			return (ushort)((sum & 0xFFFF) + (sum >> 16));
		}

		/// <summary>
		/// Rolls the instrument into a new session. Prev becomes Settle for a derivative that has
		/// one and Trade otherwise, and it stays unchanged if that value is below -2147483640.
		/// Session prices, volumes and values become NoNum or NoNumLong, and quotes are cleared
		/// unless union_mask has bit 4 or 128. Tickstamp and Cycle advance. Derivatives also lose
		/// settle, totals and second open/close values, and options lose their underlying quotes.
		/// </summary>
		private void new_day(FlexMTab inst) {
			int tmp;
			if (inst.isDerivative() && inst.Settle >= -2147483640) {
        tmp = inst.Settle;
      }
      else {
        tmp = inst.Trade;
			}
			
			if (tmp >= -2147483640) {
        inst.Prev = tmp;
			}
			
			inst.Net = inst.Last = inst.Trade = inst.Low = inst.High = inst.Open = NoNum;
			inst.BuyVol = inst.SellVol = inst.Volume = NoNumLong;
			inst.Value = inst.BuyValue = inst.SellValue = inst.MoneyInOut = NoNumLong;
			if ((inst.union_mask & ( 4 | 128)) == 0) {
				inst.Ask = inst.Bid = NoNum;
				inst.AskSize = inst.BidSize = 0L;
				inst.AskExch = inst.BidExch = 32; // ' ' is space for mba->ask_exch / mba->bid_exch
				inst.AskTOD = inst.BidTOD = DAY; // DAY as TOD
			}
			inst.UpTick = inst.DnTick = inst.TVol = NoNumLong;
			inst.Imbalance = inst.ProjectedVol = 0;
			inst.TradeExch = 32; // ' ' is space for mba->trade_exch
			inst.Tickstamp = Interlocked.Increment(ref FlexMTab.curtickstamp); // ticks++
			inst.Cycle++;
			inst.TradeTOD = DAY; // DAY as TOD
			inst.HoldPrice = NoNum;
			inst.NewsAlert = false;
			inst.Bate = AspenBate.LastBate;
			inst.LastSize = inst.TradeSize = 0L;
			inst.LastExch = 32; // ' ' is space for mba->last_exch
			if (inst.isDerivative()) {
				inst.TotVol = inst.Settle = NoNum;
				inst.Open2 = inst.Close = inst.Close2 = NoNum;
				if (inst.InstType.IsOpt) {
					inst.UPriceAsk = inst.UPriceBid = NoNum;
				}
			}
		}

		/* returns true on success, false if bad checksum */
		private bool updateMtabField(FlexMTab inst, FlexMTabField field, bool flexLargeVolume) {
		  int fld=field.Field;
		  switch(fld) {
		  case 0: // FLEX_HIGH_FLD:
		    inst.High=((FlexMTabField.High)field).Value;
		    break;
		  case 1: // FLEX_LOW_FLD:
		    inst.Low=((FlexMTabField.Low)field).Value;
		    break;
		  case 2: // FLEX_PREV_FLD:
		    inst.Prev=((FlexMTabField.Prev)field).Value;
		    break;
		  case 3: // FLEX_OPEN_FLD:
		    inst.Open=((FlexMTabField.Open)field).Value;
		    break;
		  case 4: // FLEX_VOLUME_FLD:
        // Replaces the low 32 bits and keeps the high 32 bits, so the low and high fields can
        // arrive in separate notices. Example: a volume of 0x1_00000005 with a low value of 7
        // becomes 0x1_00000007.
        inst.volume=(inst.volume & ~0xFFFFFFFFL)|((FlexMTabField.Vol)field).Value;
		    break;
		  case 5: // FLEX_TVOLUME_FLD:
        inst.tvol=(inst.tvol & ~0xFFFFFFFFL)|((FlexMTabField.TVol)field).Value;
		    break;
		  case 6: // FLEX_HIGH52_FLD:
		    inst.High52=((FlexMTabField.High52)field).Value;
		    break;
		  case 7: // FLEX_LOW52_FLD:
		    inst.Low52=((FlexMTabField.Low52)field).Value;
		    break;
		  case 8: // FLEX_CONDITION_FLD:
		    inst.Condition=((FlexMTabField.Condition)field).Value;
		    break;
		  case 9: // FLEX_HIGH52_ALERT_FLD:
		    // The alert flags are true when the field value is zero.
		    inst.High52Alert=((FlexMTabField.High52Alert)field).Value==0;
		    break;
		  case 10: // FLEX_LOW52_ALERT_FLD:
		    inst.Low52Alert=((FlexMTabField.Low52Alert)field).Value==0;
		    break;
		  case 11: // FLEX_EPS_FLD:
		    inst.EPS=((FlexMTabField.EPS)field).Value;
		    break;
		  case 12: // FLEX_YIELD_FLD:
		    inst.Yield=((FlexMTabField.Yield)field).Value;
		    break;
		  case 13: // FLEX_BYIELD_FLD:
		    inst.BYield=((FlexMTabField.BYield)field).Value;
		    break;
		  case 14: // FLEX_AYIELD_FLD:
		    inst.AYield=((FlexMTabField.AYield)field).Value;
		    break;
		  case 15: // FLEX_YIELD_HIST_FLD:
		    inst.YieldHst=((FlexMTabField.YieldHist)field).Value;
		    break;
		  case 16: // FLEX_YIELD_CHG_FLD:
		    inst.YieldChg=((FlexMTabField.YieldChg)field).Value;
		    break;
		  case 17: // FLEX_SETTLE_FLD:
		    inst.Settle=((FlexMTabField.Settle)field).Value;
		    break;
		  case 18: // FLEX_OI_FLD:
		    inst.OI=((FlexMTabField.OI)field).Value;
		    break;
		  case 19: // FLEX_OPEN2_FLD:
		    inst.Open2=((FlexMTabField.Open2)field).Value;
		    break;
		  case 20: // FLEX_CLOSE_FLD:
		    inst.Close=((FlexMTabField.Close)field).Value;
		    break;
		  case 21: // FLEX_CLOSE2_FLD:
		    inst.Close2=((FlexMTabField.Close2)field).Value;
		    break;
		  case 22: // FLEX_TOT_OI_FLD:
		    inst.TotOI=((FlexMTabField.TotOI)field).Value;
		    break;
		  case 23: // FLEX_TOT_VOL_FLD:
		    inst.TotVol=((FlexMTabField.TotVol)field).Value;
		    break;
		  case 24: // FLEX_UP_DOC_FLD:
		    // A new update date bumps Cycle and takes a fresh stamp from the shared counter.
		    inst.setDOC(((FlexMTabField.UpDoc)field).Value);
		    inst.Cycle++;
		    inst.Tickstamp=Interlocked.Increment(ref FlexMTab.curtickstamp); // ticks++
		    break;
		  case 25: // FLEX_CHK_SUM_FLD:
		    // Compares against AS_chksum of the values already applied. The checksum must
		    // therefore follow the fields it covers within the notice, and a mismatch aborts the
		    // rest of the notice.
		    if (((FlexMTabField.ChkSum)field).Value!=AS_chksum(inst)) {
		      return false;
		    }
		    break;
		  case 26: // FLEX_BID_FLD:
		    inst.Bid=((FlexMTabField.Bid)field).Value;
		    break;
		  case 27: // FLEX_ASK_FLD:
		    inst.Ask=((FlexMTabField.Ask)field).Value;
		    break;
		  case 28: // FLEX_TRADE_FLD:
		    inst.Trade=((FlexMTabField.Trade)field).Value;
		    break;
		  case 29: // FLEX_LAST_FLD:
		    inst.Last=((FlexMTabField.Last)field).Value;
		    break;
		  case 30: // FLEX_LAST_TIME_FLD:
		    // Keeps the raw minute count alongside the DateTime, because update_bars and
		    // update_ticks work on the raw value.
		    inst.LastTimeRaw=((FlexMTabField.LastTime)field).Value;
		    inst.LastTime=AspenDate.minsSince1900Factory(((FlexMTabField.LastTime)field).Value);
		    break;
		  case 31: // FLEX_VWAP_FLD:
		    inst.setVWAP(((FlexMTabField.VWAP)field).Value);
		    break;
		  case 34: // FLEX_STK_BID_ASK_BASE_FLD:
		    // In this class setStockBidAskBase throws NotSupportedException, so a field 34 makes
		    // the whole notice fail through the caller's catch.
		    inst.setStockBidAskBase(((FlexMTabField.BidAskBase)field).Value);
		    break;
		  case 35: // FLEX_STK_BID_FLD:
		    // Fields 35 to 52, 53 to 58 and 63 to 74 fill depth levels 0 to 5 with a delta, size
		    // and TB per side. Sizes go through sizeCheck and TB is split into TOD and Best.
		    inst.setStockBidDelta(0,((FlexMTabField.BidDelta1)field).Value);
		    break;
		  case 36: // FLEX_STK_ASK_FLD:
		    inst.setStockAskDelta(0,((FlexMTabField.AskDelta1)field).Value);
		    break;
		  case 37: // FLEX_STK_BID_SIZE_FLD:
		    inst.setStockBidSize(0,((FlexMTabField.BidSize1)field).Value);
		    break;
		  case 38: // FLEX_STK_ASK_SIZE_FLD:
		    inst.setStockAskSize(0,((FlexMTabField.AskSize1)field).Value);
		    break;
		  case 39: // FLEX_STK_BID_TB_FLD:
		    inst.setStockBidTB(0,((FlexMTabField.BidTB1)field).Value);
		    break;
		  case 40: // FLEX_STK_ASK_TB_FLD:
		    inst.setStockAskTB(0,((FlexMTabField.AskTB1)field).Value);
		    break;
		  case 41: // FLEX_STK_BID2_FLD:
		    inst.setStockBidDelta(1,((FlexMTabField.BidDelta2)field).Value);
		    break;
		  case 42: // FLEX_STK_ASK2_FLD:
		    inst.setStockAskDelta(1,((FlexMTabField.AskDelta2)field).Value);
		    break;
		  case 43: // FLEX_STK_BID_SIZE2_FLD:
		    inst.setStockBidSize(1,((FlexMTabField.BidSize2)field).Value);
		    break;
		  case 44: // FLEX_STK_ASK_SIZE2_FLD:
		    inst.setStockAskSize(1,((FlexMTabField.AskSize2)field).Value);
		    break;
		  case 45: // FLEX_STK_BID_TB2_FLD:
		    inst.setStockBidTB(1,((FlexMTabField.BidTB2)field).Value);
		    break;
		  case 46: // FLEX_STK_ASK_TB2_FLD:
		    inst.setStockAskTB(1,((FlexMTabField.AskTB2)field).Value);
		    break;
		  case 47: // FLEX_STK_BID3_FLD:
		    inst.setStockBidDelta(2,((FlexMTabField.BidDelta3)field).Value);
		    break;
		  case 48: // FLEX_STK_ASK3_FLD:
		    inst.setStockAskDelta(2,((FlexMTabField.AskDelta3)field).Value);
		    break;
		  case 49: // FLEX_STK_BID_SIZE3_FLD:
		    inst.setStockBidSize(2,((FlexMTabField.BidSize3)field).Value);
		    break;
		  case 50: // FLEX_STK_ASK_SIZE3_FLD:
		    inst.setStockAskSize(2,((FlexMTabField.AskSize3)field).Value);
		    break;
		  case 51: // FLEX_STK_BID_TB3_FLD:
		    inst.setStockBidTB(2,((FlexMTabField.BidTB3)field).Value);
		    break;
		  case 52: // FLEX_STK_ASK_TB3_FLD:
		    inst.setStockAskTB(2,((FlexMTabField.AskTB3)field).Value);
		    break;
		  // A tick array can arrive in several chunks. isStart resets the write position, each
		  // chunk lands at tmptickcnt times the field's unit size, and a non-last chunk advances
		  // tmptickcnt by its Count. TickCnt is zeroed on every chunk. On the last chunk the
		  // master tick list is rebuilt and each tick's bate is replayed through update_trend,
		  // from the last index down to 0.
		  case 209: // FLEX_TICKA_FLD:
		    FlexMTabField.TickA tickArrayField=(FlexMTabField.TickA)field;
		    inst.TickCnt=0;
		    byte[] bytes=tickArrayField.Value;
		    if (tickArrayField.isStart) 
		    {
		      tmptickcnt=0;
		    }
		    Array.Copy(bytes, 0, inst.ticka, tmptickcnt*(int)FlexMTabField.mtab_fids[209].size, bytes.Length);
		    if (tickArrayField.isLast) 
		    {
		      tmptickcnt=0;
		      ResetMasterTableTicks();
		      for(int i=MasterTableTicks.Count-1; i>=0; i--) {
		        update_trend(MasterTableTicks[i].Bate, inst);
		      }
		    }
		    else 
		    {
		      tmptickcnt+=tickArrayField.Count;
		    }
		    break;
		  case 83: // FLEX_OPEN_CLOSE_TIME_FLD:
		    // Four 5-byte entries, 20 bytes in all: a signed 2-byte open, a signed 2-byte close
		    // and a 1-byte time zone. The new list replaces oca instead of updating it.
		    byte[] bytes2=((FlexMTabField.OCA)field).Value;
		    List<OpenCloseTime> moca=new List<OpenCloseTime>(4);
		    int offset=0;
		    for(int i=0; i<4;i++) {
		      int openTime=BytePacker.unpack2ByteSigned(bytes2, offset);
		      offset+=2;
		      int closeTime=BytePacker.unpack2ByteSigned(bytes2, offset);
		      offset+=2;
		      int tz=bytes2[offset++];
		      moca.Add(new OpenCloseTime(openTime, closeTime, tz));
		    }
		    inst.oca=moca;
		    break;
		  case 53: // FLEX_STK_BID4_FLD:
		    inst.setStockBidDelta(3,((FlexMTabField.Bid4)field).Value);
		    break;
		  case 54: // FLEX_STK_ASK4_FLD:
		    inst.setStockAskDelta(3,((FlexMTabField.Ask4)field).Value);
		    break;
		  case 55: // FLEX_STK_BID_SIZE4_FLD:
		    inst.setStockBidSize(3,((FlexMTabField.BidSize4)field).Value);
		    break;
		  case 56: // FLEX_STK_ASK_SIZE4_FLD:
		    inst.setStockAskSize(3,((FlexMTabField.AskSize4)field).Value);
		    break;
		  case 57: // FLEX_STK_BID_TB4_FLD:
		    inst.setStockBidTB(3,((FlexMTabField.BidTB4)field).Value);
		    break;
		  case 58: // FLEX_STK_ASK_TB4_FLD:
		    inst.setStockAskTB(3,((FlexMTabField.AskTB4)field).Value);
		    break;
		  case 59: // FLEX_VALUE_FLD:
		    // Same low-half pattern as volume; field 77 supplies the high half.
		    inst.Value=(inst.Value&~0xFFFFFFFFL)|((FlexMTabField.ValueFld)field).Value;
		    break;
		  case 60: // FLEX_EXPIRE_FLD:
		    inst.SetExpire(AspenDate.daysSince1900Factory(((FlexMTabField.Expire)field).Value));
		    break;
		  case 61: // FLEX_TRADE_SIDE_FLD:
		    inst.TradeSide=((FlexMTabField.TradeSide)field).Value;
		    break;
		  case 63: // FLEX_STK_BID5_FLD:
		    inst.setStockBidDelta(4,((FlexMTabField.Bid5)field).Value);
		    break;
		  case 64: // FLEX_STK_ASK5_FLD:
		    inst.setStockAskDelta(4,((FlexMTabField.Ask5)field).Value);
		    break;
		  case 65: // FLEX_STK_BID_SIZE5_FLD:
		    inst.setStockBidSize(4,((FlexMTabField.BidSize5)field).Value);
		    break;
		  case 66: // FLEX_STK_ASK_SIZE5_FLD:
		    inst.setStockAskSize(4,((FlexMTabField.AskSize5)field).Value);
		    break;
		  case 67: // FLEX_STK_BID_TB5_FLD:
		    inst.setStockBidTB(4,((FlexMTabField.BidTB5)field).Value);
		    break;
		  case 68: // FLEX_STK_ASK_TB5_FLD:
		    inst.setStockAskTB(4,((FlexMTabField.AskTB5)field).Value);
		    break;
		  case 69: // FLEX_STK_BID_6_FLD:
		    inst.setStockBidDelta(5,((FlexMTabField.Bid6)field).Value);
		    break;
		  case 70: // FLEX_STK_ASK_6_FLD:
		    inst.setStockAskDelta(5,((FlexMTabField.Ask6)field).Value);
		    break;
		  case 71: // FLEX_STK_BID_SIZE_6_FLD:
		    inst.setStockBidSize(5,((FlexMTabField.BidSize6)field).Value);
		    break;
		  case 72: // FLEX_STK_ASK_SIZE_6_FLD:
		    inst.setStockAskSize(5,((FlexMTabField.AskSize6)field).Value);
		    break;
		  case 73: // FLEX_STK_BID_TB_6_FLD:
		    inst.setStockBidTB(5,((FlexMTabField.BidTB6)field).Value);
		    break;
		  case 74: // FLEX_STK_ASK_TB_6_FLD:
		    inst.setStockAskTB(5,((FlexMTabField.AskTB6)field).Value);
		    break;
		  case 75: // FLEX_VOLUME_HI_FLD:
		    // High half: keeps the low 32 bits and ORs in the field value, the counterpart of the
		    // low-half case for volume.
		    inst.volume=(inst.volume&0x00000000FFFFFFFF)|((FlexMTabField.VolHi)field).Value;
		    break;
		  case 76: // FLEX_TVOLUME_HI_FLD:
		    inst.tvol=(inst.tvol&0x00000000FFFFFFFF)|((FlexMTabField.TVolHi)field).Value;
		    break;
		  case 77: // FLEX_VALUE_HI_FLD:
		    inst.Value=(inst.Value&0x00000000FFFFFFFF)|((FlexMTabField.ValueHi)field).Value;
		    break;
		  case 78: // FLEX_INUM_FLD:
		    inst.ServerInum=((FlexMTabField.Inum)field).Value;
		    break;
		  case 79: // FLEX_SYMBOL_FLD:
		    inst.Symbol=((FlexMTabField.Symbol)field).Value;
		    break;
		  case 80: // FLEX_TYPE_FLD:
		    // Only InstType changes here; isStock, isFuture and the other tests still read
		    // union_mask, which is set by field 84.
		    inst.InstType=InstrumentType.getInstrument(((FlexMTabField.Type)field).Value);
		    break;
		  case 81: // FLEX_DOLLARS_FLD:
		    inst.Dollars=((FlexMTabField.Dollars)field).Value;
		    break;
		  case 82: // FLEX_VOLATILITY_FLD:
		    inst.Volatility=((FlexMTabField.Volatility)field).Value;
		    break;
		  case 84: // FLEX_UNON_MASK_FLD:
		    inst.union_mask=((FlexMTabField.UnionMask)field).Value;
		    break;
		  case 85: // FLEX_EXCHANGE_FLD:
		    inst.SetExchNum(((FlexMTabField.Exchange)field).Value);
		    break;

		  case 86: // FLEX_CHK_AND_UPDATE_FLD:
		    inst.TradeRules=(InstEnums.TradeRules)((FlexMTabField.TRule)field).Value;
		    break;
		  case 87: // FLEX_SCALES_FLD:
		    inst.Scale=(InstEnums.ScaleFactors)((FlexMTabField.ScaleFlds)field).Value;
		    break;
		  case 88: // FLEX_HOLIDAY_ID_FLD:
		    inst.HolidayID=((FlexMTabField.HolidayID)field).Value;
		    break;
		  case 89: // FLEX_CURRENCY_TYPE_FLD:
		    inst.SetCurrencyType(((FlexMTabField.CurrencyType)field).Value);
		    break;
		  case 90: // FLEX_TICK_CNT_FLD:
		    inst.TickCnt=((FlexMTabField.TickCountFlds)field).Value;
		    break;
		  case 91: // FLEX_SCALE_FACTOR_FLD:
		    inst.ScaleFactor=((FlexMTabField.ScaleFactorFlds)field).Value;
		    break;
		  case 93: // FLEX_EXCLUDE_FLAG1_FLD:
		    inst.ExcludeFlags1=((FlexMTabField.ExcludeFlags1Flds)field).Value;
		    break;
		  case 94: // FLEX_MIN_TICK_FLD:
		    inst.SetMinTick(((FlexMTabField.MinTick)field).Value);
		    break;
		  case 95: // FLEX_STK_HK_PRICE_FLD:
		    // Sets vwap and hack_price to the same value.
		    inst.vwap=inst.hack_price=((FlexMTabField.HackPrice)field).Value;
		    break;
		  case 96: // FLEX_REFRESH_TIME_FLD:
		    inst.refresh_time=((FlexMTabField.RefreshTime)field).Value;
		    break;
		  case 97: // FLEX_OPT_EXCH_FLD:
		    inst.optexch=((FlexMTabField.OptExch)field).Value;
		    break;
		  case 98: // FLEX_XLISTS_FLD:
		    inst.XLists=((FlexMTabField.XlistsFlds)field).Value;
		    break;
		  case 99: // FLEX_CONDITION_FLDS_FLD:
		    inst.Condition=((FlexMTabField.ConditionFlds)field).Value;
		    break;
		  case 100: // FLEX_TRADE_BATE_FLD:
		    inst.TradeBate=new AspenBate(((FlexMTabField.TradeBate)field).Value);
		    break;
		  case 101: // FLEX_UNUSED_FLDS_FLD:
		    inst.Unused_Flds=((FlexMTabField.UnusedShort)field).Value;
		    break;
		  case 102: // FLEX_AVG_DELTA_FLD:
		    inst.AvgDelta=((FlexMTabField.AvgDelta)field).Value;
		    break;
		  case 103: // FLEX_HOLD_BATE_FLD:
		    inst.HoldBate=new AspenBate(((FlexMTabField.HoldBate)field).Value);
		    break;
		  case 104: // FLEX_HOLD_PRICE_FLD:
		    inst.HoldPrice=((FlexMTabField.HoldPrice)field).Value;
		    break;
		  case 105: // FLEX_HOLD_LAST_FLD:
		    inst.HoldLast=((FlexMTabField.HoldLast)field).Value;
		    break;
		  case 106: // FLEX_HOLD_TIME_FLD:
		    inst.HoldTime=AspenDate.minsSince1900Factory(((FlexMTabField.HoldTime)field).Value);
		    break;
		  case 107: // FLEX_HOLD_SIZE_FLD:
		    inst.HoldSize=((FlexMTabField.HoldSize)field).Value;
		    break;
		  case 108: // FLEX_PREV2D_FLD:
		    inst.Prev2D=((FlexMTabField.Prev2D)field).Value;
		    break;
		  case 109: // FLEX_PREV1W_FLD:
		    inst.Prev1W=((FlexMTabField.Prev1W)field).Value;
		    break;
		  case 110: // FLEX_PREV1M_FLD:
		    inst.Prev1M=((FlexMTabField.Prev1M)field).Value;
		    break;
		  case 111: // FLEX_PREV3M_FLD:
		    inst.Prev3M=((FlexMTabField.Prev3M)field).Value;
		    break;
		  case 112: // FLEX_PREV1Y_FLD:
		    inst.Prev1Y=((FlexMTabField.Prev1Y)field).Value;
		    break;
		  case 113: // FLEX_SSN_OPEN1_FLD:
		    inst.SSN_Open1=((FlexMTabField.SsnOpen1)field).Value;
		    break;
		  case 114: // FLEX_SSN_OPEN2_FLD:
		    inst.SSN_Open2=((FlexMTabField.SsnOpen2)field).Value;
		    break;
		  case 115: // FLEX_SSN_OPEN3_FLD:
		    inst.SSN_Open3=((FlexMTabField.SsnOpen3)field).Value;
		    break;
		  case 116: // FLEX_OPENVOL_FLD:
		    inst.OpenVol=((FlexMTabField.OpenVol)field).Value;
		    break;
		  case 117: // FLEX_CEILING_FLD:
		    inst.Ceiling=((FlexMTabField.Ceiling)field).Value;
		    break;
		  case 118: // FLEX_FLOOR_FLD:
		    inst.Floor=((FlexMTabField.Floor)field).Value;
		    break;
		  case 119: // FLEX_BIGLOT_VOL_FLD:
		    // The lot, main, foreign, bid/ask volume and value fields below use the same split
		    // into low and high 32-bit halves as volume.
		    inst.BigLot_Vol=(inst.BigLot_Vol&~0xFFFFFFFFL)|((FlexMTabField.BigLotVol)field).Value;
		    break;
		  case 120: // FLEX_ODDLOT_VOL_FLD:
		    inst.OddLot_Vol=(inst.OddLot_Vol&~0xFFFFFFFFL)|((FlexMTabField.OddLotVol)field).Value;
		    break;
		  case 121: // FLEX_ODDLOT_VOL_HI_FLD:
		    inst.OddLot_Vol=(inst.OddLot_Vol&0x00000000FFFFFFFF)|((FlexMTabField.OddVolHi)field).Value;
		    break;
		  case 122: // FLEX_BIGLOT_VOL_HI_FLD:
		    inst.BigLot_Vol=(inst.BigLot_Vol&0x00000000FFFFFFFF)|((FlexMTabField.BigVolHi)field).Value;
		    break;
		  case 123: // FLEX_MAIN_VOL_FLD:
		    inst.Main_Vol=(inst.Main_Vol&~0xFFFFFFFFL)|((FlexMTabField.MainVol)field).Value;
		    break;
		  case 124: // FLEX_FOREIGN_VOL_FLD:
		    inst.Foreign_Vol=(inst.Foreign_Vol&~0xFFFFFFFFL)|((FlexMTabField.ForeignVol)field).Value;
		    break;
		  case 125: // FLEX_MAIN_VOL_HI_FLD:
		    inst.Main_Vol=(inst.Main_Vol&0x00000000FFFFFFFF)|((FlexMTabField.MainVolHi)field).Value;
		    break;
		  case 126: // FLEX_FOREIGN_VOL_HI_FLD:
		    inst.Foreign_Vol=(inst.Foreign_Vol&0x00000000FFFFFFFF)|((FlexMTabField.ForeignVolHi)field).Value;
		    break;
		  case 127: // FLEX_BID_VOL_FLD:
		    inst.Bid_Vol=(inst.Bid_Vol&~0xFFFFFFFFL)|((FlexMTabField.BidVol)field).Value;
		    break;
		  case 128: // FLEX_ASK_VOL_FLD:
		    inst.Ask_Vol=(inst.Ask_Vol&~0xFFFFFFFFL)|((FlexMTabField.AskVol)field).Value;
		    break;
		  case 129: // FLEX_BID_VOL_HI_FLD:
		    inst.Bid_Vol=(inst.Bid_Vol&0x00000000FFFFFFFF)|((FlexMTabField.BidVolHi)field).Value;
		    break;
		  case 130: // FLEX_ASK_VOL_HI_FLD:
		    inst.Ask_Vol=(inst.Ask_Vol&0x00000000FFFFFFFF)|((FlexMTabField.AskVolHi)field).Value;
		    break;
		  case 131: // FLEX_BIGLOT_VALUE_FLD:
		    inst.BigLot_Value=(inst.BigLot_Value&~0xFFFFFFFFL)|((FlexMTabField.BigLotValue)field).Value;
		    break;
		  case 132: // FLEX_BIGLOT_VALUE_HI_FLD:
		    inst.BigLot_Value=(inst.BigLot_Value&0x00000000FFFFFFFF)|((FlexMTabField.BigValueHi)field).Value;
		    break;
		  case 133: // FLEX_ODDLOT_VALUE_FLD:
		    inst.OddLot_Value=(inst.OddLot_Value&~0xFFFFFFFFL)|((FlexMTabField.OddLotValue)field).Value;
		    break;
		  case 134: // FLEX_ODDLOT_VALUE_HI_FLD:
		    inst.OddLot_Value=(inst.OddLot_Value&0x00000000FFFFFFFF)|((FlexMTabField.OddValueHi)field).Value;
		    break;
		  case 135: // FLEX_MAIN_VALUE_FLD:
		    inst.Main_Value=(inst.Main_Value&~0xFFFFFFFFL)|((FlexMTabField.MainValue)field).Value;
		    break;
		  case 136: // FLEX_MAIN_VALUE_HI_FLD:
		    inst.Main_Value=(inst.Main_Value&0x00000000FFFFFFFF)|((FlexMTabField.MainValueHi)field).Value;
		    break;
		  case 137: // FLEX_FOREIGN_VALUE_FLD:
		    inst.Foreign_Value=(inst.Foreign_Value&~0xFFFFFFFFL)|((FlexMTabField.ForeignValue)field).Value;
		    break;
		  case 138: // FLEX_FOREIGN_VALUE_HI_FLD:
		    inst.Foreign_Value=(inst.Foreign_Value&0x00000000FFFFFFFF)|((FlexMTabField.ForeignValueHi)field).Value;
		    break;
		  case 139: // FLEX_DEALS_FLD:
		    inst.Deals=((FlexMTabField.Deals)field).Value;
		    break;
		  case 140: // FLEX_MAIN_DEALS_FLD:
		    inst.Main_Deals=((FlexMTabField.MainDeals)field).Value;
		    break;
		  case 141: // FLEX_BUY_DEALS_FLD:
		    inst.Buy_Deals=((FlexMTabField.BuyDeals)field).Value;
		    break;
		  case 142: // FLEX_SELL_DEALS_FLD:
		    inst.Sell_Deals=((FlexMTabField.SellDeals)field).Value;
		    break;
		  case 143: // FLEX_CBAR_FLD:
		    FlexMTabField.CBar cbf=(FlexMTabField.CBar)field;
		    // Bar values are low, open, high, close, volume and time in slots 0 to 5. With
		    // flexLargeVolume, slot 6 supplies bits 32 to 63 of the volume. An existing bar buffer
		    // is reused.
		    long vol=cbf.Value[4];
		    if (flexLargeVolume) vol|=((long)cbf.Value[6])<<32;
		    if (inst.CBar == null) {
		      inst.CBar=new BarBuffer(cbf.Value[0], cbf.Value[1], cbf.Value[2], cbf.Value[3], vol, cbf.Value[5]);
		    }
		    else {
		      inst.CBar.setBar(cbf.Value[0], cbf.Value[1], cbf.Value[2], cbf.Value[3], vol, cbf.Value[5]);
		    }
		    break;
		  case 144: // FLEX_DNTICK_HI_FLD:
		    // Tick counters use the same split as volume, starting from the backing field and
		    // writing through the DnTick or UpTick setter.
		    inst.DnTick=(inst.dntick&0x00000000FFFFFFFF)|((FlexMTabField.DnTickHi)field).Value;
		    break;
		  case 145: // FLEX_UPTICK_HI_FLD:
		    inst.UpTick=(inst.uptick&0x00000000FFFFFFFF)|((FlexMTabField.UpTickHi)field).Value;
		    break;
		  case 146: // FLEX_DNTICK_FLD:
		    inst.DnTick=(inst.dntick&~0xFFFFFFFFL)|((FlexMTabField.DnTick)field).Value;
		    break;
		  case 147: // FLEX_UPTICK_FLD:
		    inst.UpTick=(inst.uptick&~0xFFFFFFFFL)|((FlexMTabField.UpTick)field).Value;
		    break;
		  case 148: // FLEX_TICKSTAMP_FLD:
		    inst.Tickstamp=((FlexMTabField.Tickstamp)field).Value;
		    break;
		  case 149: // FLEX_CYCLE_FLD:
		    inst.Cycle=((FlexMTabField.Cycle)field).Value;
		    break;
		  case 150: // FLEX_NET_FLD:
		    inst.Net=((FlexMTabField.Net)field).Value;
		    break;
		  case 151: // FLEX_LAST_SIZE_FLD:
		    // Sizes pass through sizeCheck before they are stored, as in the depth setters.
		    inst.LastSize=InstrumentData.sizeCheck(((FlexMTabField.LastSize)field).Value);
		    break;
		  case 152: // FLEX_TRADE_SIZE_FLD:
		    inst.TradeSize=InstrumentData.sizeCheck(((FlexMTabField.TradeSize)field).Value);
		    break;
		  case 153: // FLEX_BID_SIZE_FLD:
		    inst.BidSize=InstrumentData.sizeCheck(((FlexMTabField.BidSize)field).Value);
		    break;
		  case 154: // FLEX_ASK_SIZE_FLD:
		    inst.AskSize=InstrumentData.sizeCheck(((FlexMTabField.AskSize)field).Value);
		    break;
		  case 155: // FLEX_BATE_FLD:
		    inst.Bate=new AspenBate(((FlexMTabField.Bate)field).Value);
		    break;

		  case 156: // FLEX_TRADE_TOD_FLD:
		    inst.TradeTOD=((FlexMTabField.TradeTOD)field).Value;
		    break;
		  case 157: // FLEX_BID_TOD_FLD:
		    inst.BidTOD=((FlexMTabField.BidTOD)field).Value;
		    break;
		  case 158: // FLEX_ASK_TOD_FLD:
		    inst.AskTOD=((FlexMTabField.AskTOD)field).Value;
		    break;
		  case 159: // FLEX_LAST_EXCH_FLD:
		    inst.LastExch=((FlexMTabField.LastExch)field).Value;
		    break;
		  case 160: // FLEX_TRADE_EXCH_FLD:
		    inst.TradeExch=((FlexMTabField.TradeExch)field).Value;
		    break;
		  case 161: // FLEX_BID_EXCH_FLD:
		    inst.BidExch=((FlexMTabField.BidExch)field).Value;
		    break;
		  case 162: // FLEX_ASK_EXCH_FLD:
		    inst.AskExch=((FlexMTabField.AskExch)field).Value;
		    break;
		  case 163: // FLEX_BID2_FLD:
		    int idx=0;
		    // Levels are placed from slot 0 in list order, so the list must hold at most nine
		    // entries to fit bid2.
		    foreach (BidAsk item in ((FlexMTabField.Bid2)field).Value) {
		      inst.bid2[idx++]=item;
		    }
		    break;
		  case 164: // FLEX_ASK2_FLD:
		    idx=0;
		    foreach (BidAsk item in ((FlexMTabField.Ask2)field).Value) {
		      inst.ask2[idx++]=item;
		    }
		    break;
		  case 165: // FLEX_DIV_FLD:
		    inst.Div=((FlexMTabField.Div)field).Value;
		    break;
		  case 166: // FLEX_SIDE_MASK_FLD:
		    // Applies only to stocks (union bit 2); the trade side comes from bits 14 and up of
		    // the value.
		    if ((inst.union_mask & 0x0002) != 0) {
		      inst.TradeSide=((FlexMTabField.IntField)field).Value>>14;
		    }
		    break;
		  case 167: // FLEX_DIV_DATE_FLD:
		    inst.Div_Date=((FlexMTabField.DivDate)field).Value;
		    break;
		  case 168: // FLEX_BIGLOT_EXT_FLD:
		    inst.BigLot_Ext=((FlexMTabField.BigLotExt)field).Value;
		    break;
		  case 169: // FLEX_ODDLOT_EXT_FLD:
		    inst.OddLot_Ext=((FlexMTabField.OddLotExt)field).Value;
		    break;
		  case 170: // FLEX_ISSUES_UP_FLD:
		    inst.Issues_Up=((FlexMTabField.IssuesUp)field).Value;
		    break;
		  case 171: // FLEX_ISSUES_DN_FLD:
		    inst.Issues_Down=((FlexMTabField.IssuesDn)field).Value;
		    break;
		  case 172: // FLEX_ISSUES_UNCH_FLD:
		    inst.Issues_Unch=((FlexMTabField.IssuesUnch)field).Value;
		    break;
		  case 173: // FLEX_NOTES_FLD:
		    inst.Notes=((FlexMTabField.Notes)field).Value;
		    break;
		  case 174: // FLEX_STATUS_FLD:
		    inst.Status=((FlexMTabField.Status)field).Value;
		    break;
		  case 175: // FLEX_COUPON_FLD:
		    inst.Coupon=((FlexMTabField.Coupon)field).Value;
		    break;
		  case 176: // FLEX_ISSUER_FLD:
		    inst.Issuer=((FlexMTabField.Issuer)field).Value;
		    break;
		  case 177: // FLEX_RATING_FLD:
		    inst.Rating=((FlexMTabField.Rating)field).Value;
		    break;
		  case 178: // FLEX_PAYMENTS_FLD:
		    inst.Payments=((FlexMTabField.Payments)field).Value;
		    break;
		  case 179: // FLEX_MATURE_FLD:
		    inst.Mature=((FlexMTabField.Mature)field).Value;
		    break;
		  case 180: // FLEX_CALL_DATE_FLD:
		    inst.call_date=((FlexMTabField.CallDate)field).Value;
		    break;
		  case 181: // FLEX_BANK_FLD:
		    inst.Bank=((FlexMTabField.Bank)field).Value;
		    break;
		  case 182: // FLEX_FORWARDS_FLD:
		    inst.forwards=((FlexMTabField.Forwards)field).Value;
		    break;
		  case 183: // FLEX_FXDOC_FLD:
		    inst.FxDOC=((FlexMTabField.FXDoc)field).Value;
		    break;
		  case 184: // FLEX_FXMOD_FLD:
		    inst.FxMod=((FlexMTabField.FXMod)field).Value;
		    break;
		  case 185: // FLEX_FXPRE_FLD:
		    inst.FxPre=((FlexMTabField.FXPre)field).Value;
		    break;
		  case 186: // FLEX_FXPOST_FLD:
		    inst.FxPost=((FlexMTabField.FXPost)field).Value;
		    break;
		  case 187: // FLEX_TS1LOW_FLD:
		    inst.TS1Low=((FlexMTabField.TS1Low)field).Value;
		    break;
		  case 188: // FLEX_FWD_TERM_FLD:
		    inst.fwd_term=((FlexMTabField.FwdTerm)field).Value;
		    break;
		  case 189: // FLEX_CONTRIB_ID_FLD:
		    inst.ContribID=((FlexMTabField.ContribID)field).Value;
		    break;
		  case 190: // FLEX_PUTCALL_MONTHS_FLD:
		    // The low 12 bits are stored as PMonthsFlds. For derivatives (mask 0x00B1, the same
		    // bits as isDerivative), bits 12 and 13 give TradeSide and bits 14 and up give the
		    // packed multiplier. Example: (25<<14)|(2<<12)|0xFF gives PMonthsFlds 0xFF, TradeSide
		    // 2 and setMultiplier(25).
		    int i32 = ((FlexMTabField.PMonthsFlds)field).Value;
            inst.PMonthsFlds = i32 & 0x0FFF;
		    if ((inst.union_mask & 0x00B1) != 0) {
		      inst.TradeSide=(i32=i32>>12) & 3;
		      inst.setMultiplier(i32>>2);
		    }
		    break;
		  case 191: // FLEX_LONG_VOL_FLD:
		    inst.Long_Vol=((FlexMTabField.LongVol)field).Value;
		    break;
		  case 192: // FLEX_SHORT_VOL_FLD:
		    inst.Short_Vol=((FlexMTabField.ShortVol)field).Value;
		    break;
		  case 193: // FLEX_PREV_OI_FLD:
		    inst.Prev_OI=((FlexMTabField.PrevOI)field).Value;
		    break;
		  case 194: // FLEX_USYMB_FLD:
		    inst.USymb=((FlexMTabField.USymb)field).Value;
		    break;
		  case 195: // FLEX_UPRICE_RECENT_FLD:
		    inst.uprice_recent=((FlexMTabField.UPriceRecent)field).Value;
		    break;
		  case 196: // FLEX_UPRICE_BID_FLD:
		    inst.uprice_bid=((FlexMTabField.UPriceBid)field).Value;
		    break;
		  case 197: // FLEX_UPRICE_ASK_FLD:
		    inst.uprice_ask=((FlexMTabField.UPriceAsk)field).Value;
		    break;
		  case 198: // FLEX_FUT_BIDS_FLD:
		    idx=0;
		    // Futures depth lists fill the same bid2 and ask2 arrays as fields 163 and 164.
		    foreach (BidAsk item in ((FlexMTabField.FutBids)field).Value) {
		      inst.bid2[idx++]=item;
		    }
		    break;
		  case 199: // FLEX_FUT_ASKS_FLD:
		    idx=0;
		    foreach (BidAsk item in ((FlexMTabField.FutAsks)field).Value) {
		      inst.ask2[idx++]=item;
		    }
		    break;
		  case 200: // FLEX_STRIKE_FLD:
		    inst.Strike=((FlexMTabField.Strike)field).Value;
		    break;
		  case 201: // FLEX_EX_MONTHS_FLD:
		    inst.ExMonthFlds=((FlexMTabField.ExMonthsFlds)field).Value;
		    break;
		  // Accepted and ignored, so it neither fails the notice nor logs a warning.
		  case 202: // FLEX_PARTNUM_FLD: // for fe mbaptime_msg
		    break;
		  case 203: // FLEX_ORG_STRIKE_FLD:
		    inst.OrgStrike=((FlexMTabField.OrgStrike)field).Value;
		    break;
		  case 204: // FLEX_U_SCALE_FLD:
		    inst.u_scale=((FlexMTabField.UScale)field).Value;
		    break;
		  case 205: // FLEX_TIMEFRAME_FLD:
		    inst.timeframe=((FlexMTabField.Timeframe)field).Value;
		    break;
		  case 92: // FLEX_BATE_DESC_FLD: no longer used
		    break;
		  case 206: // FLEX_STRIKE_SCALE_FLD:
		    inst.StrikeScale=((FlexMTabField.StrikeScaleFlds)field).Value;
		    break;
		  case 62: // FLEX_BATE_CAP_FLD: no longer used
		    break;
		  case 207: // FLEX_SPREADLEG1_FLD:
		    // The leg objects from the field are stored as given, replacing any existing legs.
		    inst.spreadLeg1=((FlexMTabField.Leg1)field).Value;
		    break;
		  case 208: // FLEX_SPREADLEG2_FLD:
		    inst.spreadLeg2=((FlexMTabField.Leg2)field).Value;
		    break;
		  case 210: // FLEX_DESC_FLD:
		    inst.Description=((FlexMTabField.Desc)field).Value;
		    break;
		  case 213: // FLEX_VWAP_FLD:
		    inst.avgPrice=((FlexMTabField.AvgPrice)field).Value;
		    break;
		  case 215: // FLEX_BIDSEC1_FLD:
		    inst.BidSec1=((FlexMTabField.BidSec1)field).Value;
		    break;
		  case 216: // FLEX_BIDSEC2_FLD:
		    inst.BidSec2=((FlexMTabField.BidSec2)field).Value;
		    break;
		  case 217: // FLEX_BIDSEC3_FLD:
		    inst.BidSec3=((FlexMTabField.BidSec3)field).Value;
		    break;
		  case 218: // FLEX_BIDSEC4_FLD:
		    inst.BidSec4=((FlexMTabField.BidSec4)field).Value;
		    break;
		  case 219: // FLEX_BIDSEC5_FLD:
		    inst.BidSec5=((FlexMTabField.BidSec5)field).Value;
		    break;
		  case 220: // FLEX_BIDSEC6_FLD:
		    inst.BidSec6=((FlexMTabField.BidSec6)field).Value;
		    break;
		  case 221: // FLEX_ASKSEC1_FLD:
		    inst.AskSec1=((FlexMTabField.AskSec1)field).Value;
		    break;
		  case 222: // FLEX_ASKSEC2_FLD:
		    inst.AskSec2=((FlexMTabField.AskSec2)field).Value;
		    break;
		  case 223: // FLEX_ASKSEC3_FLD:
		    inst.AskSec3=((FlexMTabField.AskSec3)field).Value;
		    break;
		  case 224: // FLEX_ASKSEC4_FLD:
		    inst.AskSec4=((FlexMTabField.AskSec4)field).Value;
		    break;
		  case 225: // FLEX_ASKSEC5_FLD:
		    inst.AskSec5=((FlexMTabField.AskSec5)field).Value;
		    break;
		  case 226: // FLEX_ASKSEC6_FLD:
		    inst.AskSec6=((FlexMTabField.AskSec6)field).Value;
		    break;
		  case 229: // FLEX_BUY_VOL_FLD:
		    inst.buy_volume=(inst.buy_volume&~0xFFFFFFFFL)|((FlexMTabField.BuyVol)field).Value;
		    break;
		  case 230: // FLEX_BUY_VOL_HI_FLD:
		    inst.buy_volume=(inst.buy_volume&0x00000000FFFFFFFF)|((FlexMTabField.BuyVolHi)field).Value;
		    break;
		  case 257: // FLEX_PROJ_VOL_FLD:
		    inst.ProjectedVol=(inst.projvol&~0xFFFFFFFFL)|((FlexMTabField.ProjectedVol)field).Value;
		    break;
		  case 258: // FLEX_PROJ_VOL_HI_FLD:
		    inst.ProjectedVol=(inst.projvol&0x00000000FFFFFFFF)|((FlexMTabField.ProjectedVolHi)field).Value;
		    break;
		  case 259: // FLEX_PROJ_PRICE_FLD:
		    inst.ProjectedPrice=((FlexMTabField.ProjectedPrice)field).Value;
		    break;
		  case 260: // FLEX_TRADE_FLAGS_FLD:
		    inst.TradeFlags=((FlexMTabField.TradeFlags)field).Value;
		    break;
		  case 261: // FLEX_SPLIT_INFO_FLD:
		    inst.SplitInfo1=((FlexMTabField.SplitInfoValue)field).Value;
		    break;
		  case 231: // FLEX_SELL_VOL_FLD:
		    inst.sell_volume=(inst.sell_volume&~0xFFFFFFFFL)|((FlexMTabField.SellVol)field).Value;
		    break;
		  case 232: // FLEX_SELL_VOL_HI_FLD:
		    inst.sell_volume=(inst.sell_volume&0x00000000FFFFFFFF)|((FlexMTabField.SellVolHi)field).Value;
		    break;
		  case 233: // FLEX_BUY_VALUE_FLD:
		    inst.buy_value=(inst.buy_value&~0xFFFFFFFFL)|((FlexMTabField.BuyValue)field).Value;
		    break;
		  case 234: // FLEX_BUY_VALUE_HI_FLD:
		    inst.buy_value=(inst.buy_value&0x00000000FFFFFFFF)|((FlexMTabField.BuyValueHi)field).Value;
		    break;
		  case 235: // FLEX_SELL_VALUE_FLD:
		    inst.sell_value=(inst.sell_value&~0xFFFFFFFFL)|((FlexMTabField.SellValue)field).Value;
		    break;
		  case 236: // FLEX_SELL_VALUE_HI_FLD:
		    inst.sell_value=(inst.sell_value&0x00000000FFFFFFFF)|((FlexMTabField.SellValueHi)field).Value;
		    break;
		  case 262: // FLEX_SUB_EXCHANGE_FLD:
		    inst.sub_exchange=(byte)((FlexMTabField.SubExchange)field).Value;
		    break;
		  case 237: // FLEX_AVG_PRICE_EXT_FLD:
		    inst.avgPriceExt=(sbyte)((FlexMTabField.AvgPriceExt)field).Value;
		    break;
		  case 263:
		    inst.Imbalance=((FlexMTabField.Imbalance)field).Value;
		    break;
		  case 264: // FLEX_MONEY_IN_OUT_FLD:
		    inst.MoneyInOut=((FlexMTabField.MoneyInOut)field).Value;
		    break;
		  case 265: // FLEX_EXT_BID2_FLD:
		  case 266: // FLEX_EXT_ASK2_FLD:
		  case 267: // FLEX_EXT_BID3_FLD:
		  case 268: // FLEX_EXT_ASK3_FLD:
		  case 269: // FLEX_EXT_BID4_FLD:
		  case 270: // FLEX_EXT_ASK4_FLD:
		    // Odd numbers are bids and even numbers are asks. 265, 267 and 269 fill bid2[6], [7]
		    // and [8], and 266, 268 and 270 fill ask2[6], [7] and [8], which are the levels beyond
		    // the six that the stock fields reach.
		    if ((field.Field % 2) == 1) {
		      inst.bid2[(field.Field-265) / 2 + 6] = ((FlexMTabField.BidAskField)field).Value;
		    }
		    else {
		      inst.ask2[(field.Field-266) / 2 + 6] = ((FlexMTabField.BidAskField)field).Value;
		    }
		    break;
		  default:
		    // Unknown numbers are logged but do not fail the notice.
		    log.Warn("Unknown field "+field.Field);
		    break;
		  }
		  return true;
		}

		/// <summary>
		/// Replaces only the low nybbleCount hex digits of price with those of newPartPrice;
		/// nybbleCount must be between 1 and 8 to index nybbleMask. Example: price 0x00012345, new
		/// part 0x78 and count 2 give 0x00012378.
		/// </summary>
		private static int adjustPrice(int price, int newPartPrice, int nybbleCount) {
			price &= ~nybbleMask[nybbleCount-1];
			price |= newPartPrice & nybbleMask[nybbleCount-1];
			return price;
		}
		
    /// <summary>
    /// Applies a bid-only notice in which each part changes only when present: price digits when
    /// PriceCnt &gt; 0, size when Volume &gt;= 0, exchange when Exch &gt;= 0, and time when Time
    /// &gt; 0. The time becomes hour*60+minute of the converted minute value, with no exchange
    /// time-zone conversion. No tick, trend, Cycle or Tickstamp change follows.
    /// </summary>
    private static void rbid(FlexMTab newInst, FlexPriceNotice notice) {
      int oldPrice=newInst.Bid;
      long oldSize=newInst.BidSize;
      int oldExch=newInst.BidExch;
      int oldTOD=newInst.BidTOD;
      
      long newSize=oldSize;
      int newPrice=oldPrice;
      int newExch=oldExch;
      int newTOD=oldTOD;
      
      if (notice.PriceCnt > 0) {
        newPrice=FlexMTab.adjustPrice(oldPrice, notice.Price, notice.PriceCnt);
      }
      if (notice.Volume >= 0) {
        newSize=InstrumentData.sizeCheck(notice.Volume);
      }
      if (notice.Exch >= 0) {
        newExch=notice.Exch;
      }
      if (notice.Time > 0) {
        DateTime lastTime=AspenDate.minsSince1900Factory(notice.Time);
        newTOD=lastTime.Hour*60+lastTime.Minute;
      }
      
      newInst.Bid=newPrice;
      newInst.BidSize=newSize;
      newInst.BidExch=newExch;
      newInst.BidTOD=newTOD;
    }
      
    /// <summary>
    /// Same as rbid, for the ask side.
    /// </summary>
    private static void rask(FlexMTab newInst, FlexPriceNotice notice) {
      int oldPrice=newInst.Ask;
      long oldSize=newInst.AskSize;
      int oldExch=newInst.AskExch;
      int oldTOD=newInst.AskTOD;
      
      long newSize=oldSize;
      int newPrice=oldPrice;
      int newExch=oldExch;
      int newTOD=oldTOD;
      
      if (notice.PriceCnt > 0) {
        newPrice=FlexMTab.adjustPrice(oldPrice, notice.Price, notice.PriceCnt);
      }
      if (notice.Volume >= 0) {
        newSize=InstrumentData.sizeCheck(notice.Volume);
      }
      if (notice.Exch >= 0) {
        newExch=notice.Exch;
      }
      if (notice.Time > 0) {
        DateTime lastTime=AspenDate.minsSince1900Factory(notice.Time);
        newTOD=lastTime.Hour*60+lastTime.Minute;
      }
      
      newInst.Ask=newPrice;
      newInst.AskSize=newSize;
      newInst.AskExch=newExch;
      newInst.AskTOD=newTOD;
    }
      
		/// <summary>
		/// R_BID and R_ASK refresh one quote side only. Every other type goes through last_put_con,
		/// which ignores all types except ask, bid, settle and trade.
		/// </summary>
		internal override InstrumentData UpdateFromFlexPriceNotice(FlexPriceNotice notice, ServerInfo serverInfo) {
			// Single instrument price notice
			if (notice.getType()==FlexSingleContractNotice.NOTICE_TYPE.R_BID) {
				rbid(this, notice);
			}
			else if (notice.getType()==FlexSingleContractNotice.NOTICE_TYPE.R_ASK) {
				rask(this, notice);
			}
			else {
				last_put_con(this, notice, serverInfo);
			}
			return this;
		}
		
		/// <summary>
		/// Runs only when the current bate is a settle. It walks back from the newest slot through
		/// all 16, wrapping below zero: with TickCnt 2 it checks slots 1, 0, 15, 14 and so on. It
		/// sets bit 0x400 on the first settle tick found and returns whether one was found.
		/// </summary>
		private static bool filter_previous_settle(FlexMTab inst) {
			if (inst.Bate.MyBateCode != AspenBate.BateCode.SETTLE) return false;
			
			for (int i=1; i<=FLEX_TICKBUFLEN; i++) {
				int j=inst.TickCnt-i;
				if (j<0) {
					j+=FLEX_TICKBUFLEN;
				}
				AspenBate bate=inst.getTickBate(j);
				if (bate.MyBateCode == AspenBate.BateCode.SETTLE) {
					inst.setTickBate(j, bate.PackedBate|0x400);	// Mark packet as filtered
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Resolves a notice into full values. Time and exchange fall back to the last ones. The
		/// price patches the current ask, bid, settle or trade. The tick volume falls back to that
		/// side's current size, except that settle has no fallback and stays 0. Bate codes are 1
		/// for trade, 2 bid, 3 ask and 4 settle, and prices below Instrument.MinNum are dropped.
		/// </summary>
		private void last_put_con(FlexMTab inst, FlexPriceNotice notice, ServerInfo server) {
			int newBate;
			int newTime;
			if (notice.Time > 0) {
			  newTime=notice.Time;
			}
			else {
			  newTime=(int)AspenDate.getMinsSince1900(inst.LastTime);
			}

			int newExch;
			if (notice.Exch>=0) {
			  newExch=notice.Exch;
			}
			else {
			  newExch=inst.LastExch;
			}
			int newPrice;
			long newTickVolume=0;
			switch(notice.getType()) {
			case FlexSingleContractNotice.NOTICE_TYPE.ASK: // Ask
				newPrice=inst.Ask;
				if (notice.PriceCnt > 0) {
					newPrice=FlexMTab.adjustPrice(inst.Ask, notice.Price, notice.PriceCnt);
				}
				newBate=3;
				if (notice.Volume >= 0L) {
					newTickVolume=sizeCheck(notice.Volume);
				}
				else if (inst.AskSize > 0L) {
					newTickVolume = inst.AskSize;
				}
				break;
			case FlexSingleContractNotice.NOTICE_TYPE.BID: // Bid
				newPrice=inst.Bid;
				if (notice.PriceCnt > 0) {
					newPrice=FlexMTab.adjustPrice(inst.Bid, notice.Price, notice.PriceCnt);
				}
				newBate=2;
				if (notice.Volume >= 0L) {
					newTickVolume=sizeCheck(notice.Volume);
				}
				else if (inst.BidSize > 0L) {
					newTickVolume = inst.BidSize;
				}
				break;
			case FlexSingleContractNotice.NOTICE_TYPE.SETTLE:// Settle
				newPrice=inst.Settle;
				if (notice.PriceCnt > 0) {
					newPrice=FlexMTab.adjustPrice(inst.Settle, notice.Price, notice.PriceCnt);
				}
				newBate=4;
				if (notice.Volume >= 0L) {
					newTickVolume=sizeCheck(notice.Volume);
				}
				break;
			case FlexSingleContractNotice.NOTICE_TYPE.TRADE: // Trade
				newPrice=inst.Trade;
				if (notice.PriceCnt > 0) {
					newPrice=FlexMTab.adjustPrice(inst.Trade, notice.Price, notice.PriceCnt);
				}
				newBate=1;
				if (notice.Volume >= 0L) {
					newTickVolume=sizeCheck(notice.Volume);
				}
				else if (inst.TradeSize > 0L) {
					newTickVolume=inst.TradeSize;
				}
				break;
			default: // Ignore others
				return;
			}
			if (newPrice>= Instrument.MinNum) {
				// For the DTN feed, an earlier settle tick in the ring is marked before the new
				// settle is recorded.
				if (server.Feed.Equals(AspenFeed.DTN) && newBate==4) {
					FlexMTab.filter_previous_settle(inst);
				}
				do_last_put_con(inst, server, newPrice, newBate, newTime, newTickVolume, newExch);
			}
		}

    /// <summary>
    /// Applies a resolved price event. The trade rules decide whether a quote also acts as a trade
    /// (ord_quote_last 1), only sets direction (2), or only updates the bate (0). They also decide
    /// which quotes are cleared and whether high, low and bars move. Then the direction and
    /// exchange bits are set in the bate, volume and tick counters grow, the bar and tick ring
    /// update, and the instance takes a new Tickstamp and Cycle.
    /// </summary>
    private void do_last_put_con(FlexMTab inst, ServerInfo server, int newPrice, int newBate, int newTime, long newTickVolume, int newExch) {
      bool fakeAsk;
      bool fakeBid;
      bool chg_hilo;
      bool chg_open;
      bool chg_bars;
      bool update_dir=true;
      
      int oldTrade=inst.Trade;
      
      AspenBate oldBate;
      
      InstEnums.TradeRules myChkHilo=inst.TradeRules;
      // For Reuters, a rule set of exactly MIDTRD is replaced by BIDHI|ASKLO. Bids can then raise
      // High and asks lower Low, instead of the two forming midpoint trades.
      if (server.Feed.Equals(AspenFeed.REUTERS) && myChkHilo == InstEnums.TradeRules.MIDTRD) {
      	myChkHilo = InstEnums.TradeRules.BIDHI|InstEnums.TradeRules.ASKLO;
      }
			// Last takes every price event, whether quote, settle or trade.
			inst.Last=newPrice;
			if (server.Feed!=AspenFeed.TH) { // don't set any backend filter for TradeHawk
				// Carries bits 0x2F8 of the previous bate into the new one, which is every bit
				// except the kind bits, 0x100 and 0x400. Later steps overwrite several of these
				// bits. For TradeHawk the bate starts from the bare kind code.
				newBate|= inst.Bate.PackedBate & 0x2F8;
			}
			
			inst.LastTimeRaw=newTime;
			inst.LastTime=AspenDate.minsSince1900Factory(newTime);
			DateTime oggtime=AspenDate.minsSince1900Factory(newTime);
			// TOD values set here use the exchange time zone of the first open/close entry, which
			// rbid and rask do not apply.
			DateTime exchtime = AspenTimeZoneInfo.ConvertFromUTC(inst.OpenCloseTimes[0].TZInfo, oggtime);
			int lastTOD=exchtime.Hour*60+exchtime.Minute;

			// LastSize and LastExch change for every kind, including plain bid and ask updates.
			inst.LastSize=newTickVolume;
			inst.LastExch=newExch;
			fakeAsk=fakeBid=false;
			// PRCXBA clears a quote that the price reaches (at or below the bid, at or above the
			// ask); HLXBA clears only a quote that the price strictly crosses. The bid and ask
			// cases below reset their own side's flag.
			if ((myChkHilo & InstEnums.TradeRules.PRCXBA) != 0) {
			// Trade price cannot go through ask or bid
				fakeBid = (newPrice<=inst.Bid);
				fakeAsk = (newPrice>=inst.Ask);
			}
			else if ((myChkHilo & InstEnums.TradeRules.HLXBA) != 0) {
			// Hi/Lo cannot go through ask or bid
				fakeBid = (newPrice < inst.Bid);
				fakeAsk = (newPrice > inst.Ask);
			}
			
			// PRCOHL collapses High, Low and Open to each new price.
			if ((myChkHilo & InstEnums.TradeRules.PRCOHL) != 0)
			{
				inst.High = inst.Low = inst.Open = newPrice;
			}

			chg_bars=chg_open=chg_hilo=false;
			int ord_quote_last=0;
			// The low three bits select the event kind.
			switch(newBate & 0x07) {
			case 1: // Trade
				ord_quote_last=1; chg_bars=chg_open=chg_hilo=true;
				// TRDXBA clears both quotes on every trade.
				if ((myChkHilo & InstEnums.TradeRules.TRDXBA)!=0) {
					fakeBid=fakeAsk=true;
				}
				break;
			case 2: // Bid
					fakeBid=false;
					inst.BidSize=newTickVolume;
					inst.Bid=newPrice;
					inst.BidTOD=lastTOD;
					inst.BidExch=newExch;
				// With an ask present, MIDTRD turns the event into a trade at the midpoint: bid
				// 100 and ask 104 give 102. With no ask, only the bid fields and the bate are
				// updated.
				if ((myChkHilo & InstEnums.TradeRules.MIDTRD) != 0) {
					int oppPrice=inst.Ask;
					if (oppPrice!=NoNum) {
						newPrice=(newPrice+oppPrice)>>1;
						ord_quote_last=1;
						chg_bars=chg_open=chg_hilo=true;
					}
				}
				else {
					// BIDLO lets the bid lower Low through chg_hilo, and BIDHI lets it raise High
					// through chg_open. With BIDTRD the bid counts as a trade for bars. If it
					// falls outside a side of the range that it may not move, ord_quote_last
					// becomes 2: direction is set but Trade and volume are untouched. HLRANGE then
					// also keeps the event out of the tick ring.
					chg_hilo = (myChkHilo & InstEnums.TradeRules.BIDLO) != 0;
					chg_open = (myChkHilo & InstEnums.TradeRules.BIDHI) != 0;
					if ((myChkHilo & InstEnums.TradeRules.BIDTRD) != 0) {
						ord_quote_last=1;
						chg_bars=true;
						if ((!chg_hilo && newPrice<inst.Low) || (!chg_open && newPrice>inst.High)) {
							ord_quote_last=2;
							if ((myChkHilo & InstEnums.TradeRules.HLRANGE) != 0) {
								update_dir=false;
							}
						}
					}
					else if (inst.ChkRap) {
						update_dir=false;
					}
				}
				break;
			// Mirrors the bid case, using ASKLO, ASKHI and ASKTRD.
			case 3: // Ask
					fakeAsk=false;
					inst.AskSize=newTickVolume;
					inst.Ask=newPrice;
					inst.AskTOD=lastTOD;
					inst.AskExch=newExch;
				if ((myChkHilo & InstEnums.TradeRules.MIDTRD) != 0) {
					int oppPrice=inst.Bid;
					if (oppPrice!=NoNum) {
						newPrice=(newPrice+oppPrice)>>1;
						ord_quote_last=1;
						chg_bars=chg_open=chg_hilo=true;
					}
				}
				else {
					chg_hilo = (myChkHilo & InstEnums.TradeRules.ASKLO) != 0;
					chg_open = (myChkHilo & InstEnums.TradeRules.ASKHI) != 0;
					if ((myChkHilo & InstEnums.TradeRules.ASKTRD) != 0) {
						ord_quote_last=1;
						chg_bars=true;
						if ((!chg_hilo && newPrice<inst.Low) || (!chg_open && newPrice>inst.High)) {
							ord_quote_last=2;
							if ((myChkHilo & InstEnums.TradeRules.HLRANGE) != 0) {
								update_dir=false;
							}
						}
					}
					else if (inst.ChkRap) {
						update_dir=false;
					}
				}
				break;
			case 4: // Settle
				// A settle counts as a last price, may move High and Low, and clears both quotes,
				// but does not update bars. Settle itself is replaced only for derivatives.
				ord_quote_last=1;
				chg_open=chg_hilo=true;
				fakeBid=fakeAsk=true;
				if (inst.isDerivative()) {
					inst.Settle=newPrice;
				}
				break;
			}
			if (fakeAsk) {
				inst.Ask=NoNum;
				inst.AskSize=0L;
				inst.AskTOD=DAY;
				inst.AskExch=32; // ' ' is space for mba->ask_exch
			}
			if (fakeBid) {
				inst.Bid=NoNum;
				inst.BidSize=0L;
				inst.BidTOD=DAY;
				inst.BidExch=32; // ' ' is space for mba->bid_exch
			}
			
			// Bit 0x40 marks a new or equal high and 0x80 a new or equal low. An unset Low (below
			// -2147483640) always takes the price. Reaching an extreme also promotes the event to
			// ord_quote_last 1, so it updates Trade.
			if (chg_open) {
				newBate&=~0x40;
				if (newPrice>=inst.High) {
					newBate|=0x40;
					inst.High=newPrice;
					ord_quote_last=1;
				}
			}
			if (chg_hilo) {
				newBate&=~0x80;
				if (newPrice<=inst.Low || inst.Low<-2147483640) {
					newBate|=0x80;
					inst.Low=newPrice;
					ord_quote_last=1;
				}
			}
			
			if (ord_quote_last>0) {
				if (ord_quote_last==1) {
					// First trade of a session, when Trade is still NoNum: direction is measured
					// against Prev. Volume and the tick counters restart at zero, and for
					// non-indexes so do buy and sell volume and value.
					if (oldTrade == NoNum) {
						oldTrade=inst.Prev; // yes, use prev rather than last as prev may have been changed
						inst.UpTick = inst.DnTick =0L;
						inst.volume=0L;
						if (!inst.isIndex()) {
							inst.buy_volume=inst.sell_volume = 0;
							inst.buy_value=inst.sell_value = 0;
						}

					}
					inst.Trade = newPrice;
					inst.TradeTOD=lastTOD;
					inst.TradeExch=newExch;
					// Indexes keep Trade and TradeSize current but do not accumulate volume here.
					if (!inst.isIndex()) {
						inst.volume+=newTickVolume;
					}
					inst.TradeSize=newTickVolume;
				}
				
				// Up sets 0x10, down sets 0x20 and equal clears both. When oldTrade is unset and
				// the price is higher, the direction bits carried from the previous bate stay as
				// they were.
				if (newPrice > oldTrade && oldTrade >= -2147483640) {
					newBate &= ~0x20;
					newBate |= 0x10;
				}
				else if (newPrice < oldTrade) {
					newBate &= ~0x10;
					newBate |= 0x20;
				}
				else if (newPrice == oldTrade) {
					newBate &= ~0x30;
				}
				
				// Exchange bit 0x40 sets bate bit 0x200, exchange bit 0x80 sets 0x08, and neither
				// clears both.
				if ((newExch & 0x40)==0x40) {
					newBate |= 0x200;
					newBate &= ~0x08;
				}
				else if ((newExch & 0x80)==0x80) {
					newBate &= ~0x200;
					newBate |= 0x08;
				}
				else { // bats_direction = 0
					newBate &= ~0x208;
				}
				
				// Events with ord_quote_last above 0 update both Bate and TradeBate;
				// ord_quote_last 0 updates only Bate.
				oldBate=inst.TradeBate=inst.Bate=new AspenBate(newBate);

				// The tick volume goes to uptick or dntick according to the direction bit just
				// set; an unchanged price adds to neither.
				if ((newBate & 0x10) != 0) {
					inst.uptick+=newTickVolume;
				}
				else if ((newBate & 0x20) != 0) {
					inst.dntick+=newTickVolume;
				}
				// Net is recomputed only when Prev is set, and Open is filled only while it is
				// still unset.
				if (inst.Prev >= -2147483640) {
					inst.Net=newPrice-inst.Prev;
				}
				if (inst.Open < -2147483640) {
					inst.Open=newPrice;
				}
				
				if (chg_bars) {
					FlexMTab.update_bars(inst, newPrice, newTime, newTickVolume, server.IDayBarWidth);
				}
			}
			else {
				oldBate=inst.Bate=new AspenBate(newBate);
			}

			// The trend is updated on every event; the tick ring is skipped when update_dir was
			// cleared.
			update_trend(oldBate, inst);
			if (update_dir) {
				FlexMTab.update_ticks(inst);
			}

			inst.Tickstamp=Interlocked.Increment(ref FlexMTab.curtickstamp); // ticks++
			inst.Cycle++;
		}
		
		/// <summary>
		/// Records UP, DOWN or FLAT from the bate's extension. This happens for trades, for
		/// unfiltered settles, and for bids or asks only when the trade rules let that side act as
		/// a trade.
		/// </summary>
		private static void update_trend(AspenBate bate, FlexMTab inst) {
			InstEnums.TradeRules chkHilo = inst.TradeRules;
			if (((bate.MyBateCode == AspenBate.BateCode.ASK) && (chkHilo & (InstEnums.TradeRules.MIDTRD|InstEnums.TradeRules.ASKTRD)) != 0) || 
			    ((bate.MyBateCode == AspenBate.BateCode.BID) && (chkHilo & (InstEnums.TradeRules.BIDTRD|InstEnums.TradeRules.MIDTRD)) != 0) || 
			    (bate.MyBateCode == AspenBate.BateCode.TRADE) || 
			    ((bate.MyBateCode == AspenBate.BateCode.SETTLE) && !bate.IsFiltered))
			{
				if ((bate.MyBateExtension & AspenBate.BateExtension.UPTICK) != 0) {
					inst.PutTrend(DirectionField.Direction.UP);
				}
				else if ((bate.MyBateExtension & AspenBate.BateExtension.DNTICK) != 0) {
					inst.PutTrend(DirectionField.Direction.DOWN);
				}
				else {
					inst.PutTrend(DirectionField.Direction.FLAT);
				}
			}
		}
		
		/// <summary>
		/// Aligns bars to multiples of minsPerBar on LastTimeRaw. With a width of 5, time 1003
		/// opens a bar at 1000, 1004 extends it, and 1005 opens a bar at 1005. A time before the
		/// bar start resets the start to 0, which opens a new bar unless LastTimeRaw is below
		/// minsPerBar. minsPerBar must be positive, since it divides LastTimeRaw.
		/// </summary>
		private static void update_bars(FlexMTab inst, int newPrice, int newTime, long newTickVolume, int minsPerBar) {
			BarBuffer currentBar=inst.CBar;
			if (currentBar == null) {
				currentBar = new BarBuffer(newPrice, newPrice, newPrice, newPrice, 0L, 0);
			}
			
			if (currentBar.Time > inst.LastTimeRaw) {
				currentBar.Time=0;
			}
			if (inst.LastTimeRaw < currentBar.Time+minsPerBar) {
				currentBar.Close=newPrice;
				if (newPrice > currentBar.High) {
					currentBar.High=newPrice;
				}
				if (newPrice < currentBar.Low) {
					currentBar.Low=newPrice;
				}
				// Only positive volumes are added; a new bar starts with the tick's volume or with
				// zero.
				if (newTickVolume>0L) {
					currentBar.Ticks+=newTickVolume;
				}
			} else {
				if (newTickVolume > 0L) {
					currentBar.Ticks=newTickVolume;
				} else {
				  currentBar.Ticks=0L;
				}
				
				currentBar.Close=currentBar.Open=newPrice;
				currentBar.High=currentBar.Low=newPrice;
				currentBar.Time=inst.LastTimeRaw/minsPerBar*minsPerBar;
			}
			
			inst.CBar=currentBar;
		}

		/// <summary>
		/// Skips ticks whose price is unset or whose time is 0. A full ring (TickCnt 16) first goes
		/// through tick_flush, which leaves TickCnt at 0, so writing resumes at slot 0. The slot
		/// stores the time, price, raw size, the bate with the exchange character folded in by
		/// shiftCharExchange, and the seconds of LastTime. The decoded tick then goes to the master
		/// tick table.
		/// </summary>
		private static void update_ticks(FlexMTab inst) {
			int price=inst.Last;
			
			if (price < -2147483640) return;
			int time=inst.LastTimeRaw;
			if (time==0) return;
			
			if (inst.TickCnt >= FLEX_TICKBUFLEN) {
				FlexMTab.tick_flush(inst);
			}
			int indx=inst.TickCnt;
			inst.TickCnt++;
			inst.setFullTick(indx, time, price, inst.LastSizeRaw,
					inst.Bate.PackedBate|AspenBate.shiftCharExchange(((char)inst.LastExch)),
					inst.LastTime.Second);
			inst.InsertTickToMasterTableTick(inst.getTick(indx));
		}

		/// <summary>
		/// These instruments carry no legacy raw block; callers get null and a size of 0.
		/// </summary>
		internal override byte[] LegacyContractRawBytes {
      get { return null; }
    }
		
    internal override int LegacyInstrumentSize {
      get { return 0; }
    }
		
		/// <summary>
		/// Rearranges slots through the shared tmpBuf under its lock when fewer than 16 ticks are
		/// held. TickCnt is reset to zero in finally, even when copying throws.
		/// </summary>
		private static void tick_flush(FlexMTab inst) {
			try {
				if (inst.TickCnt < FLEX_TICKBUFLEN) {
					int bufsize=FLEX_TICKBUFLEN-inst.TickCnt;
					lock (tmpBuf) {
		      	    inst.copyTicksTo(inst.TickCnt, tmpBuf, bufsize);
		      	    for (int i=0; i<inst.TickCnt; i++) {
		      	    	inst.copyTick(bufsize+i, i);
		      	    }
		      	    inst.copyTicksFrom(tmpBuf, inst.TickCnt, bufsize);
					}
				}
			}
		    catch (Exception t) {
		      log.Error(t, t);
		    }
		    finally {
				inst.TickCnt = 0;
		    }
		}				
		
		public override int MaxPeriods {
			get {
				return 4;
			}
		}

		/// <summary>
		/// Stocks expose nine depth levels and other types five, although both arrays always hold
		/// nine.
		/// </summary>
		public override int MaxBidAsk {
			get {
				if (isStock()) return 9;
				return 5;
			}
		}

		public override int MaxBidAskDelta {
			get {
				return MAX_BID_ASK_DELTA;
			}
		}
		
		public override int MaxDivs {
			get {
				return 1;
			}
		}
		
		public override int MaxForwards {
			get {
				return 7;
			}
		}

		public override int MaxSesHighLows {
			get {
				return 2;
			}
		}
		
		internal override string Symbol {
			get {
				return mySymbol;
			}
			set {
				mySymbol=value;
			}
		}
		
		internal override string Description {
			get {
				return myDescription;
			}
			set {
				myDescription=value;
			}
		}
		
		/// <summary>
		/// Always reports true; assignments are ignored.
		/// </summary>
		public override bool IsFlex {
			get {
				return true;
			}
			set {
			}
		}
		
		public override int ExchNum {
			get;
			set;
		}
		
		internal override void SetExchNum(int value) {
			this.ExchNum = value;
		}

		public override InstrumentType InstType {
			get;
			set;
		}
		
		public override int ServerInum {
			get;
			set;
		}
		
		public override float Dollars {
			get;
			set;
		}
		
		public override void SetDollars(float value) {
      Dollars=value;
		}
		
		public override int Volatility {
			get;
			set;
		}
		
		internal override void SetVolatility(int value) {
      Volatility=value;
		}
		
		public override InstEnums.TradeRules TradeRules {
			get;
			set;
		}
		
		public override InstEnums.ScaleFactors Scale {
			get;
			set;
		}

		internal override void SetScale(InstEnums.ScaleFactors value) {
			this.Scale = value;
		}

		public override bool Delayed {
			get;
			set;
		}

		public override bool CashSettlement {
			get;
			set;
		}

		public override bool UserExpire {
			get;
			set;
		}

		public override int TSAdjust {
			get;
			set;
		}

		public override bool Shift {
			get;
			set;
		}

		public override bool Base100 {
			get;
			set;
		}
		
		internal override void SetBase100(bool value) {
      Base100=value;
		}
		
		public override bool Half64ths {
			get;
			set;
		}
		
		public override bool InInfoFile {
			get;
			set;
		}
		
		public override bool YesterdaysVol {
			get;
			set;
		}
		
		public override bool YesterdaysOI {
			get;
			set;
		}
		
		public override int HolidayID {
			get;
			set;
		}
		
		public override int Usage {
			get;
			set;
		}
		
		public override int CurrencyType {
			get;
			set;
		}
		
		internal override void SetCurrencyType(int value) {
      CurrencyType=value;
		}

		public override int Tickstamp {
			get;
			set;
		}
		
		public override int Cycle {
			get;
			set;
		}

		/// <summary>
		/// Reports MinValue until setDOC stores a positive raw day count. The setter changes only
		/// the DateTime, not raw_doc, so it alone cannot make the date visible.
		/// </summary>
		public override DateTime UpDOC {
			get {
				if (raw_doc <= 0) return DateTime.MinValue;
				return up_doc;
			}
			set {
				up_doc = value;
			}
		}
		
		/// <summary>
		/// Keeps the raw day count and its DateTime together; AS_chksum reads the date back through
		/// UpDOC.
		/// </summary>
		private void setDOC(int value) {
			raw_doc=value;
			up_doc=AspenDate.daysSince1900Factory(value);
		}
		
		public override int Last {
			get;
			set;
		}
		
		public override int Trade {
			get;
			set;
		}
		
		public override int Bid {
			get;
			set;
		}
		
		public override int Ask {
			get;
			set;
		}
		
		public override int High {
			get;
			set;
		}
		
		public override int Low {
			get;
			set;
		}
		
		public override int Prev {
			get;
			set;
		}
		
		public override int Net {
			get;
			set;
		}

		/// <summary>
		/// Returns avgPrice unchanged for extension symbols, for an unset avgPrice, for a zero
		/// extension byte, and when the extension's top three bits are 0x80 or 0x60. Otherwise it
		/// appends two digits: avgPrice 1234 with extension 5 gives 123405, and VWAPScale then
		/// reports Scale plus two.
		/// </summary>
		public override int VWAP {
			get {
				if (IsExtensionSymbol || (avgPrice == NoNum || avgPriceExt == 0)) {
					return avgPrice;
				}
				byte chktime = (byte)(avgPriceExt&0xE0);
				if (chktime == 0x80 || chktime == 0x60) {
					// If present, don't do time check
					return avgPrice;
				}

				return avgPrice*100+avgPriceExt;
			}
		}
		
		public override void setVWAP(int value) {
			vwap=value;
		}
		
		/// <summary>
		/// When the extension's top bits are 0x80 or 0x60, its low five bits give the scale
		/// directly; otherwise the scale follows the VWAP cases above.
		/// </summary>
		public override InstEnums.ScaleFactors VWAPScale {
			get {
				if (IsExtensionSymbol || avgPriceExt==0) {
					return Scale;
				}
				byte chktime = (byte)(avgPriceExt&0xE0);
				if (chktime == 0x80 || chktime == 0x60) {
					return ((InstEnums.ScaleFactors)(avgPriceExt&0x1F));
				}
				return (InstEnums.ScaleFactors)((int)Scale + 2);
			}
		}

		public override int Open {
			get;
			set;
		}
		
		public override DateTime LastTime {
			get;
			set;
		}

		private int LastTimeRaw {
			get;
			set;
		}

		public override int ScaleFactor {
			get;
			set;
		}

		/// <summary>
		/// ScaleFactor carries flags in bits 5 to 11, read by the properties below. Their setters
		/// throw, so these flags change only through ScaleFactor.
		/// </summary>
		public override bool MultDiv {
			get {
				return (this.ScaleFactor & (1 << 5)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override bool Volume1 {
			get {
				return (this.ScaleFactor & (1 << 6)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override bool SpansWE {
			get {
				return (this.ScaleFactor & (1 << 7)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override bool OptHasYearCode {
			get {
				return (this.ScaleFactor & (1 << 8)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override bool EquityMonthCodes {
			get {
				return (this.ScaleFactor & (1 << 9)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override bool FeedSetOCA {
			get {
				return (this.ScaleFactor & (1 << 10)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override bool Stale {
			get {
				return (this.ScaleFactor & (1 << 11)) != 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Only the exact value 0x0000800000000002 is reported as NoNumLong; any other value,
		/// including zero, is returned as stored. TVol, DnTick, UpTick, BuyVol and SellVol follow
		/// the same rule.
		/// </summary>
		public override long Volume {
			get {
				if (volume != 0x0000800000000002) {
					return volume;
				}
				return NoNumLong;
			}
			set {
        volume=value;
			}
		}

		public override long TVol {
			get {
				if (tvol != 0x0000800000000002) {
					return tvol;
				}
				return NoNumLong;
			}
			set {
        tvol=value;
			}
		}
		
		public override long DnTick {
			get {
				if (dntick != 0x0000800000000002) {
					return dntick;
				}
				return NoNumLong;
			}
			set {
        dntick=value;
			}
		}
		
		public override long UpTick {
			get {
				if (uptick != 0x0000800000000002) {
					return uptick;
				}
				return NoNumLong;
			}
			set {
        uptick=value;
			}
		}
		
		public override int High52 {
			get;
			set;
		}

		public override int Low52 {
			get;
			set;
		}
		
		public override int MidPrice {
			get;
			set;
		}
		
		public override int Adjust {
			get;
			set;
		}
		
		public override BarBuffer CBar {
			get;
			set;
		}
		
		public override int HoldPrice {
			get;
			set;
		}
		
		public override int HoldLast {
			get;
			set;
		}
		
		public override DateTime HoldTime {
			get;
			set;
		}
		
		public override int HoldSize {
			get;
			set;
		}

		public override AspenBate HoldBate {
			get;
			set;
		}
		
		public override int AvgDelta {
			get;
			set;
		}
		
		public override AspenBate Bate {
			get;
			set;
		}
		
		/// <summary>
		/// Zero or negative sizes read back as NoNumLong. TradeSize, BidSize, AskSize and
		/// ProjectedVol follow the same rule.
		/// </summary>
		public override long LastSize {
			get {
				if (last_size <= 0L) return NoNumLong;
				return last_size;
			}
			set {
        last_size=value;
			}
		}
		
		/// <summary>
		/// Int form of last_size, written into the four-byte size slot of a tick; getTick passes it
		/// back through sizeCheck when reading.
		/// </summary>
		private int LastSizeRaw {
			get {
				return reverseSizeCheck(last_size);
			}
		}
		
		public override long TradeSize {
			get {
				if (trade_size <= 0L) return NoNumLong;
				return trade_size;
			}
			set {
        trade_size=value;
			}
		}
		
		public override long BidSize {
			get {
				if (bid_size <= 0L) return NoNumLong;
				return bid_size;
			}
			set {
        bid_size=value;
			}
		}
		
		public override long AskSize {
			get {
				if (ask_size <= 0L) return NoNumLong;
				return ask_size;
			}
			set {
        ask_size=value;
			}
		}
		
		public override int TradeTOD {
			get {
				return trade_tod;
			}
			set {
        trade_tod=value;
			}
		}
		
		public override int BidTOD {
			get {
				return bid_tod;
			}
			set {
        bid_tod=value;
			}
		}
		
		public override int AskTOD {
			get {
				return ask_tod;
			}
			set {
        ask_tod=value;
			}
		}
		
		/// <summary>
		/// Number of filled ring slots and the index that update_ticks writes next. Fields 90 and
		/// 209 also set it directly.
		/// </summary>
		public override int TickCnt {
			get;
			set;
		}
		
		public override int LastExch {
			get {
				return last_exch;
			}
			set {
        last_exch=value;
			}
		}
		
		public override int TradeExch {
			get {
				return trade_exch;
			}
			set {
        trade_exch=value;
			}
		}
		
		public override int BidExch {
			get {
				return bid_exch;
			}
			set {
        bid_exch=value;
			}
		}
		
		public override int AskExch {
			get {
				return ask_exch;
			}
			set {
        ask_exch=value;
			}
		}
		
		public override int Condition {
			get;
			set;
		}
		
		public override int XLists {
			get;
			set;
		}
		
		public override bool CheckTics {
			get;
			set;
		}
		
		public override bool NewDay {
			get;
			set;
		}

		public override bool Active {
			get;
			set;
		}

		public override bool OptUList {
			get;
			set;
		}

		public override bool VolFlag {
			get;
			set;
		}

		public override bool NewsAlert {
			get;
			set;
		}

		public override bool High52Alert {
			get;
			set;
		}

		public override bool Low52Alert {
			get;
			set;
		}

		public override bool InBasket {
			get;
			set;
		}

		public override bool WSInSync {
			get;
			set;
		}
		
		public override bool ChkRap {
			get;
			set;
		}
		
		public override bool FeedRsvd1 {
			get;
			set;
		}

		public override bool FeedRsvd2 {
			get;
			set;
		}

		public override AspenBate TradeBate {
			get;
			set;
		}
		
		public override int MinTick {
			get;
			set;
		}

		internal override void SetMinTick(int value) {
      MinTick=value;
		}
		
		/// <summary>
		/// Always reads 0 and cannot be set; a field 34 reaches setStockBidAskBase, which throws.
		/// </summary>
		public override int BidAskBase {
			get {
				return 0;
			}
			set {
				throw new NotSupportedException();
			}
		}

		public override int EPS {
			get;
			set;
		}
		
		public override int DivType {
			get;
			set;
		}

		public override int MarketCenter {
			get;
			set;
		}
		
		public override int BidTickInd {
			get;
			set;
		}
		
		public override float Yield {
			get;
			set;
		}

		public override float BYield {
			get;
			set;
		}

		public override float AYield {
			get;
			set;
		}

		public override float YieldHst {
			get;
			set;
		}

		public override float YieldChg {
			get;
			set;
		}

		public override int Coupon {
			get;
			set;
		}
		
		public override int Rating {
			get;
			set;
		}
		
		public override int Payments {
			get;
			set;
		}

		public override int Mature {
			get;
			set;
		}

		public override int CallDate {
			get {
				return call_date;
			}
			set {
        call_date=value;
			}
		}

		public override string Bank {
			get;
			set;
		}

		public override int FxDOC {
			get;
			set;
		}
		
		public override int FxMod {
			get;
			set;
		}

		public override int FxPre {
			get;
			set;
		}

		public override int FxPost {
			get;
			set;
		}

		public override int TS1Low {
			get;
			set;
		}

		public override int FwdTerm {
			get {
				return fwd_term;
			}
			set {
        fwd_term=value;
			}
		}

		public override string ContribID {
			get;
			set;
		}

		public override int Settle {
			get;
			set;
		}

		public override long OI {
			get;
			set;
		}
		
		public override int Open2 {
			get;
			set;
		}

		public override int Close {
			get;
			set;
		}

		public override int Close2 {
			get;
			set;
		}

		public override int TotOI {
			get;
			set;
		}

		public override int TotVol {
			get;
			set;
		}
		
		public override DateTime Expire {
			get;
			set;
		}
		
		internal override void SetExpire(DateTime value) {
      Expire=value;
		}
	  
		internal override void pack_Expire(int value) {
			// This is the value that goes to disk.  Not used for MTAB.
		}

		public override int SesLast {
			get;
			set;
		}
		
		public override int SesOpen {
			get;
			set;
		}
		
		public override int SesPrev {
			get;
			set;
		}
		
		public override int SesTVol {
			get;
			set;
		}
		
		public override int SesUpTick {
			get;
			set;
		}
		
		public override int SesDnTick {
			get;
			set;
		}
		
		public override int Strike {
			get;
			set;
		}
		
		internal override void SetStrike(int value) {
      Strike=value;
		}
		
		public override float OrgStrike {
			get;
			set;
		}
		
		public override int UScale {
			get {
				return u_scale;
			}
			set {
        u_scale=value;
			}
		}
		
		public override int TimeFrame {
			get {
				return timeframe;
			}
			set {
        timeframe=value;
			}
		}
		
		public override int StrikeScale {
			get;
			set;
		}
		
		internal override void SetStrikeScale(InstEnums.ScaleFactors value) {
      StrikeScale=((int)value);
		}
		
		public override int ExcludeFlags1 {
			get;
			set;
		}
		
		public override bool European {
			get;
			set;
		}
		
		internal override void SetEuropean(bool value) {
      European=value;
		}
		
		public override bool UserStrike {
			get;
			set;
		}

		public override bool TrackingUPrice {
			get;
			set;
		}
		
		public override int UPriceRecent {
			get {
				return uprice_recent;
			}
			set {
        uprice_recent=value;
			}
		}
		
		public override int UPriceBid {
			get {
				return uprice_bid;
			}
			set {
        uprice_bid=value;
			}
		}
		
		public override int UPriceAsk {
			get {
				return uprice_ask;
			}
			set {
        uprice_ask=value;
			}
		}
		public override string USymb {
			get;
			set;
		}
		
		internal override void SetUSymb(string value) {
      USymb=value;
		}
		
		/// <summary>
		/// Fixed at 16 slots; assignments are ignored.
		/// </summary>
		public override int TickBufLen {
			get {
				return FLEX_TICKBUFLEN;
			}
			set {
			}
		}

		public override OBidAsk OBid {
			get;
			set;
		}

		public override OBidAsk OAsk {
			get;
			set;
		}
		
		public override SpreadLeg SpreadLeg1 {
			get {
				return spreadLeg1;
			}
			set {
				spreadLeg1=value;
			}
		}
		
		public override SpreadLeg SpreadLeg2 {
			get {
				return spreadLeg2;
			}
			set {
				spreadLeg2=value;
			}
		}
		
		public override int Prev2D {
			get;
			set;
		}
		
		public override int Prev1W {
			get;
			set;
		}
		
		public override int Prev1M {
			get;
			set;
		}
		
		public override int Prev3M {
			get;
			set;
		}
		
		public override int Prev1Y {
			get;
			set;
		}
		
		public override int SSN_Open1 {
			get;
			set;
		}
		
		public override int SSN_Open2 {
			get;
			set;
		}
		
		public override int SSN_Open3 {
			get;
			set;
		}
		
		public override int OpenVol {
			get;
			set;
		}
		
		public override int Ceiling {
			get;
			set;
		}
		
		public override int Floor {
			get;
			set;
		}
		
		public override long BigLot_Vol {
			get;
			set;
		}
		
		public override long OddLot_Vol {
			get;
			set;
		}
		
		public override long Main_Vol {
			get;
			set;
		}
		
		public override long Foreign_Vol {
			get;
			set;
		}
		
		public override long Bid_Vol {
			get;
			set;
		}
		
		public override long Ask_Vol {
			get;
			set;
		}
		
		public override long BigLot_Value {
			get;
			set;
		}
		
		public override long OddLot_Value {
			get;
			set;
		}
		
		public override long Main_Value {
			get;
			set;
		}
		
		public override long Foreign_Value {
			get;
			set;
		}
		
		public override int Deals {
			get;
			set;
		}
		
		public override int Main_Deals {
			get;
			set;
		}
		
		public override int Buy_Deals {
			get;
			set;
		}
		
		public override int Sell_Deals {
			get;
			set;
		}
		
		public override int Div {
			get;
			set;
		}
		
		public override int Div_Date {
			get;
			set;
		}
		
		public override string BigLot_Ext {
			get;
			set;
		}
		
		public override string OddLot_Ext {
			get;
			set;
		}
		
		public override int Issues_Up {
			get;
			set;
		}
		
		public override int Issues_Down {
			get;
			set;
		}
		
		public override int Issues_Unch {
			get;
			set;
		}

		public override string Notes {
			get;
			set;
		}

		public override int Status {
			get;
			set;
		}

		/// <summary>
		/// Call_Date, Fwd_Term, UPrice_Recent, UPrice_Bid, UPrice_Ask, U_Scale, Timeframe, Leg1,
		/// Leg2 and Desc are second names over the same fields as CallDate, FwdTerm, UPriceRecent,
		/// UPriceBid, UPriceAsk, UScale, TimeFrame, SpreadLeg1, SpreadLeg2 and Description.
		/// </summary>
		public override int Call_Date {
			get {
				return call_date;
			}
			set {
        call_date=value;
			}
		}

		public override int Fwd_Term {
			get {
				return fwd_term;
			}
			set {
        fwd_term=value;
			}
		}
		
		public override int Unused_Flds {
			get;
			set;
		}
		
		/// <summary>
		/// A zero mult_value means no multiplier and reads as NoNum.
		/// </summary>
		public override int Multiplier {
			get {
				if (mult_value != 0) {
					return mult_value;
				}
				return NoNum;
			}
		}
		
		public override InstEnums.ScaleFactors MultScale {
			get {
				return (InstEnums.ScaleFactors)mult_scale;
			}
		}

		/// <summary>
		/// Bits 15 and up select a scale and the low 15 bits hold the number. A positive selector
		/// multiplies the number by that scale's first denominator and sets mult_scale to 0. A zero
		/// or negative selector is stored negated as mult_scale. Examples: 25 gives mult_value 25
		/// and mult_scale 0, while -32758 gives selector -1, mult_value 10 and mult_scale 1.
		/// </summary>
		public void setMultiplier(int value) {
		  int numscale=value >> 15;
		  value=value & 0x7FFF;
		  if (numscale>0) {
		    value*=(int)AspenScale.scaleFactory((InstEnums.ScaleFactors)numscale).Denominator1;
		    mult_scale = 0;
		  }
		  else {
		    mult_scale = -numscale;
		  }
		  mult_value = value;
		}

		public override int Long_Vol {
			get;
			set;
		}
		
		public override int Short_Vol {
			get;
			set;
		}
		
		public override int Prev_OI {
			get;
			set;
		}

		public override int UPrice_Recent {
			get {
				return uprice_recent;
			}
			set {
        uprice_recent=value;
			}
		}
		
		public override int UPrice_Bid {
			get {
				return uprice_bid;
			}
			set {
        uprice_bid=value;
			}
		}
		
		public override int UPrice_Ask {
			get {
				return uprice_ask;
			}
			set {
        uprice_ask=value;
			}
		}

		public override int U_Scale {
			get {
				return u_scale;
			}
			set {
        u_scale=value;
			}
		}
		
		public override int Timeframe {
			get {
				return timeframe;
			}
			set {
        timeframe=value;
			}
		}
		
		public override SpreadLeg Leg1 {
			get {
				return spreadLeg1;
			}
			set {
				spreadLeg1=value;
			}
		}

		public override SpreadLeg Leg2 {
			get {
				return spreadLeg2;
			}
			set {
				spreadLeg2=value;
			}
		}
		
		public override string Desc {
			get {
				return myDescription;
			}
			set {
				myDescription=value;
			}
		}
		
		public override bool IsTick {
			get;
			set;
		}
		
		public override int BidSec1 {
			get;
			set;
		}

		public override int BidSec2 {
			get;
			set;
		}

		public override int BidSec3 {
			get;
			set;
		}

		public override int BidSec4 {
			get;
			set;
		}

		public override int BidSec5 {
			get;
			set;
		}

		public override int BidSec6 {
			get;
			set;
		}

		public override int AskSec1 {
			get;
			set;
		}

		public override int AskSec2 {
			get;
			set;
		}

		public override int AskSec3 {
			get;
			set;
		}

		public override int AskSec4 {
			get;
			set;
		}

		public override int AskSec5 {
			get;
			set;
		}

		public override int AskSec6 {
			get;
			set;
		}

		public override long BuyVol {
			get {
				if (buy_volume != 0x0000800000000002) {
					return buy_volume;
				}
				return NoNumLong;
			}
			set {
		  	buy_volume=value;
			}
		}
		
		public override long ProjectedVol {
			get {
				if (projvol <= 0L) return NoNumLong;
				return projvol;
			}
			set {
			    projvol=value;
			}
		}

		public override int ProjectedPrice {
			get;
			set;
		}
		
		public override int TradeFlags {
			get;
			set;
		}
		
		public override SplitInfo SplitInfo1 {
			get;
			set;
		}
		
		public override int ExMonthFlds {
			get;
			set;
		}
		
		public override int PMonthsFlds {
			get;
			set;
		}
		
		public override long Value {
			get;
			set;
		}
		
		public override int TradeSide {
			get;
			set;
		}
		
		public override long SellVol {
			get {
				if (sell_volume != 0x0000800000000002) {
					return sell_volume;
				}
				return NoNumLong;
			}
			set {
		  	    sell_volume=value;
			}
		}
		
		/// <summary>
		/// Stocks return buy_value as stored, and types other than futures return NoNumLong.
		/// Futures multiply it by mult_value and add mult_scale to the scale; if the scale then
		/// passes 8, the product is divided by MultScale's denominator and the plain Scale is used.
		/// Without mult_value, the symbol's MULTIPLIER from SILUtils is used, and NaN or a
		/// non-positive value gives NoNumLong. The result is divided by the scale's denominator and
		/// rounded half away from zero.
		/// </summary>
		public override long BuyValue {
			get {
				decimal value;
				InstEnums.ScaleFactors scale;
				if (isStock()) return buy_value;
				if (!isFuture() || buy_value == NoNumLong) return NoNumLong;
				value=buy_value;
				scale=Scale;
				if (mult_value > 0) {
					value*=mult_value;
					scale+=mult_scale;
					if ((int)scale > 8) {
						value/=AspenScale.scaleFactory(MultScale).Denominator1;
						scale=Scale;
					}
				} 
				else {
					double multF = SILUtils.Instance.GetSymbolFieldValue<double>(Symbol, SILField.MULTIPLIER);
					if (!Double.IsNaN(multF) && multF > 0) {
						value *= (decimal)multF;
					}
					else {
						return NoNumLong;
					}
				}
				return (long)Math.Round(value/AspenScale.scaleFactory(scale).Denominator1, MidpointRounding.AwayFromZero);
			}
			set {
				buy_value=value;
			}
		}
		
		/// <summary>
		/// Same computation as BuyValue, for the sell side.
		/// </summary>
		public override long SellValue {
			get {
				decimal value;
				InstEnums.ScaleFactors scale;
				if (isStock()) return sell_value;
				if (!isFuture() || sell_value == NoNumLong) return NoNumLong;
				value=sell_value;
				scale=Scale;
				if (mult_value > 0) {
					value*=mult_value;
					scale+=mult_scale;
					if ((int)scale > 8) {
						value/=AspenScale.scaleFactory(MultScale).Denominator1;
						scale=Scale;
					}
				} 
				else {
					double multF = SILUtils.Instance.GetSymbolFieldValue<double>(Symbol, SILField.MULTIPLIER);
					if (!Double.IsNaN(multF) && multF > 0) {
						value *= (decimal)multF;
					}
					else {
						return NoNumLong;
					}
				}
				return (long)Math.Round(value/AspenScale.scaleFactory(scale).Denominator1, MidpointRounding.AwayFromZero);
			}
			set {
				sell_value=value;
			}
		}
		
		public override long Imbalance {
			get;
			set;
		}
		
		public override long MoneyInOut {
			get;
			set;
		}

    public override int Bid5Price {
      get { return Bid5; }
    }

    public override long Bid5Size {
      get { return BidSize5; }
    }

    public override int Ask5Price {
      get { return Ask5; }
    }

    public override long Ask5Size {
      get { return AskSize5; }
    }


    /// <summary>
    /// These lot properties convert through GetLotVolume, and their setters ignore assignments.
    /// </summary>
    public override int LotUpTick {
      get { return GetLotVolume(UpTick); }
      set { }
    }

    public override int LotDnTick {
      get { return GetLotVolume(DnTick); }
      set { }
    }

    public override int LotVolume {
      get { return GetLotVolume(Volume); }
      set { }
    }

    public override int LotProjVolume {
      get { return GetLotVolume(ProjectedVol); }
    }

    public override int LotBuyVolume {
      get { return GetLotVolume(Volume>0 ? Volume - SellVol : NoNumLong); }
    }

    public override int LotLastSize {
      get { return GetLotVolume(LastSize); }
      set { }
    }

    public override int LotTradeSize {
      get { return GetLotVolume(TradeSize); }
      set { }
    }

    public override int LotBidSize {
      get { return GetLotVolume(BidSize); }
      set { }
    }

    public override int LotAskSize {
      get { return GetLotVolume(AskSize); }
      set { }
    }

    public override int LotATOVolume {
      get { return GetLotVolume(ATOVolume); }
    }

    /// <summary>
    /// Defined only for stocks and futures with buy_value set and a positive BuyVol. Stock values,
    /// and future values when ShowTFEXBuySellValue is false, are first multiplied by the scale's
    /// denominator. The total is divided by BuyVol, rounded half away from zero, and returned if it
    /// lies between NoNum and Int32.MaxValue; otherwise the result is NoNum. With a denominator of
    /// 100, a value of 1000 over a volume of 3 gives 33333.
    /// </summary>
    public override int AvgBuy { // takes into account SCALE factor in convert back to int
      get { 
        if (!(isStock()||isFuture()) || buy_value == NoNumLong || BuyVol <= 0) return NoNum;
        decimal avg = (decimal)buy_value;
        if (isStock() || !UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion.ShowTFEXBuySellValue()) { // Check if it is a TFEX feed
          avg = (avg * (decimal)AspenScale.scaleFactory(Scale).Denominator1);
        }
        avg = Math.Round(avg / (decimal)BuyVol, MidpointRounding.AwayFromZero);
        if (avg >= NoNum && avg <= Int32.MaxValue)
          return Convert.ToInt32(avg);
        return NoNum;
      }
    }
    /// <summary>
    /// Same computation as AvgBuy, using sell_value and SellVol.
    /// </summary>
    public override int AvgSell { // takes into account SCALE factor in convert back to int
      get {
        if (!(isStock()||isFuture()) || sell_value == NoNumLong || SellVol <= 0) return NoNum;
        decimal avg = (decimal)sell_value;
        if (isStock() || !UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion.ShowTFEXBuySellValue()) { // Check if it is a TFEX feed
          avg = (avg * (decimal)AspenScale.scaleFactory(Scale).Denominator1);
        }
        avg = Math.Round(avg / (decimal)SellVol, MidpointRounding.AwayFromZero);

        if (avg >= NoNum && avg <= Int32.MaxValue)
          return Convert.ToInt32(avg);
        return NoNum;
      }
    }

    /// <summary>
    /// The part of Volume not counted as buy or sell volume, for stocks and futures with a positive
    /// Volume: 1000 - 600 - 300 gives 100.
    /// </summary>
    public override long ATOVolume {
      get {
        if (!(isStock()||isFuture()) || Volume <= 0) return NoNumLong;
				return Volume-BuyVol-SellVol;
      }
    }

    public override byte SubExchange {
      get { return sub_exchange; }
    }

    /// <summary>
    /// On WARRANT_DW_EXCHANGE, nonzero low seven bits of sub_exchange mark DW, and a zero
    /// sub_exchange marks a warrant. A value of exactly 0x80 is neither, so PutCallType returns an
    /// empty string for it.
    /// </summary>
    public override bool IsDW { 
      get { 
        return ((Exchange == WARRANT_DW_EXCHANGE) && ((SubExchange & 0x7F) != 0)); 
      } 
    }

    public override bool IsWarrant { 
      get { 
        return ((Exchange == WARRANT_DW_EXCHANGE) && (SubExchange == 0)); 
      } 
    }

    public override string PutCallType {
      get {
        if (!(IsDW || IsWarrant)) return "";
        if ((SubExchange & 0x80) != 0) return "P";
        return "C";
      }
    }

    /// <summary>
    /// True for every instrument on WARRANT_DW_EXCHANGE, whereas IsExtensionSymbol depends on
    /// ActualSymbol, which exists only on THREF_EXCHANGE.
    /// </summary>
    public override bool HasExtensionSymbol { 
      get { return (Exchange == WARRANT_DW_EXCHANGE); } 
    }

    public override bool IsExtensionSymbol { 
      get { return (ActualSymbol != null && ActualSymbol.Length > 0); } 
    }

    /// <summary>
    /// Takes the first word of the trimmed description and keeps it only when Symbol starts with it
    /// and the rest after removing it does not start with "_". With description "ABC CALL", symbol
    /// "ABC01C" gives "ABC" and symbol "ABC_X" gives "". The result is cached, but a description
    /// without a space leaves the cache null, so the lookup runs again next time.
    /// </summary>
    public override string ActualSymbol { 
      get { 
        if (Exchange != THREF_EXCHANGE) return null;
        if (_actualSymbol == null && Symbol != null && Description != null) {
          string actual = Description.Trim();
          int idx = actual.IndexOf(" ");
          if (idx > 0) {
            _actualSymbol = "";
            actual = actual.Substring(0, idx);
            if (Symbol.StartsWith(actual) && !Symbol.Replace(actual, "").StartsWith("_")) {
              _actualSymbol = actual;
            }
          }
        }
        return _actualSymbol; 
      }
    }

    /// <summary>
    /// Extension symbols reuse the price slots: these properties read Ask, Trade, Bid or VWAP as
    /// is, and other instruments get NoNum.
    /// </summary>
    public override int Intrinsic { 
      get {
        if (!IsExtensionSymbol) return NoNum;
        return Ask;
      }
    }

    /// <summary>
    /// Follows the sign of Trade: 0 gives ATM, positive ITM and negative OTM. An unset Trade or a
    /// non-extension symbol gives an empty string.
    /// </summary>
    public override string Moneyness { 
      get {
        if (!IsExtensionSymbol) return "";
        if (Trade != NoNum) {
          if (Trade == 0) return "ATM";
          if (Trade > 0) return "ITM";
          return "OTM";
        }
        return "";
      }
    }

    public override int PctMoneyness { 
      get {
        if (!IsExtensionSymbol) return NoNum;
        return Trade;
      }
    }

    public override int AllInPremium {
      get { 
        if (!IsExtensionSymbol) return NoNum;
        return Trade;
      }
    }

    public override int EffectiveGearing { 
      get { 
        if (!IsExtensionSymbol) return NoNum;
        return Trade;
      }
    }

    public override int Gearing {
      get { 
        if (!IsExtensionSymbol) return NoNum;
        return Ask;
      }
    }

    public override int ExtDelta {
      get { 
        if (!IsExtensionSymbol) return NoNum;
        return Bid;
      }
    }

    public override int Sensitivity {
      get {
        if (!IsExtensionSymbol) return NoNum;
        return VWAP;
      }
    }

    public override int ImpliedVolatility { 
      get { 
        if (!IsExtensionSymbol) return NoNum;
        return Trade;
      }
    }

    public override int TimeDecay {
      get { 
        if (!IsExtensionSymbol) return NoNum;
        return Trade;
      }
    }
    /// <summary>
    /// For DW instruments the issuer is the low seven bits of sub_exchange as two digits, so 0x85
    /// gives "05", and assignments are ignored. Other instruments store and return the assigned
    /// string.
    /// </summary>
    public override string Issuer {
      get {
        if (IsDW) return Convert.ToString(SubExchange & 0x7f).PadLeft(2, '0');
        return issuer;
      }
      set {
        if (!IsDW) issuer = value;
      }
    }


    /// <summary>
    /// Slot indices are multiplied by 16 to get byte offsets; this copies one 16-byte slot to
    /// another slot within the ring.
    /// </summary>
    private void copyTick(int sourceIndx, int destIndx) {
    	int source=sourceIndx*FLEX_TICKBUFLEN;
    	int dest=destIndx*FLEX_TICKBUFLEN;
    	Array.Copy(ticka, source, ticka, dest, FLEX_TICKBUFLEN);
    }
    
    /// <summary>
    /// Moves count slots, i.e. count*16 bytes, between the ring and an external buffer starting at
    /// its byte 0; copyTicksFrom does the reverse.
    /// </summary>
    private void copyTicksTo(int sourceIndx, byte[] destArray, int count) {
    	int source=sourceIndx*FLEX_TICKBUFLEN;
    	Array.Copy(ticka, source, destArray, 0, count*FLEX_TICKBUFLEN);
    }

    private void copyTicksFrom(byte[] sourceArray, int destIndx, int count) {
    	int dest=destIndx*FLEX_TICKBUFLEN;
    	Array.Copy(sourceArray, 0, ticka, dest, count*FLEX_TICKBUFLEN);
    }

    /// <summary>
    /// Reads the two-byte bate at offset 12 of a slot; setTickBate writes the same place, which is
    /// how filter_previous_settle marks an older settle tick.
    /// </summary>
    private AspenBate getTickBate(int indx) {
    	int offset=indx*FLEX_TICKBUFLEN;
    	return new AspenBate(BytePacker.unpack2ByteNum(ticka, offset+TICKA_BATE_OFFSET));
    }
    
    private void setTickBate(int indx, int bate) {
    	int offset=indx*FLEX_TICKBUFLEN;
    	BytePacker.pack2ByteNum(ticka, offset+TICKA_BATE_OFFSET, bate);
    }

    /// <summary>
    /// Stores the seconds in one byte beside the minute time, so getTick can rebuild the full time.
    /// </summary>
    private void setFullTick(int indx, int date, int price, int size, int bate, int seconds) {
    	int offset=indx*FLEX_TICKBUFLEN;
    	BytePacker.pack4ByteNum(ticka, offset, price);
    	BytePacker.pack4ByteNum(ticka, offset+TICKA_TIME_OFFSET, date);
    	BytePacker.pack4ByteNum(ticka, offset+TICKA_SIZE_OFFSET, size);
    	BytePacker.pack2ByteNum(ticka, offset+TICKA_BATE_OFFSET, bate);
    	ticka[offset+TICKA_SECONDS_OFFSET]=(byte)seconds;
    }
    
    /// <summary>
    /// Reads the size as unsigned, so a stored value above int.MaxValue does not turn negative
    /// before sizeCheck. The time is the stored minutes plus the seconds byte.
    /// </summary>
    protected override TimeAndSalesTick getTick(int indx) {
    	int offset=indx*FLEX_TICKBUFLEN;
    	long size = (uint)BytePacker.unpack4ByteNum(ticka, offset+TICKA_SIZE_OFFSET);
    	DateTime timei=AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(ticka, offset+TICKA_TIME_OFFSET));
    	timei=timei.AddSeconds(ticka[offset+TICKA_SECONDS_OFFSET]);
    	return new TimeAndSalesTick(timei, BytePacker.unpack4ByteNum(ticka, offset), InstrumentData.sizeCheck(size),
    	                            new AspenBate(BytePacker.unpack2ByteNum(ticka, offset+TICKA_BATE_OFFSET)));
    }
    
		internal override void setOpenCloseTime(int indx, int openTime, int closeTime, int tZ) {
      oca[indx]=new OpenCloseTime(openTime, closeTime, tZ);
		}
		
		/// <summary>
		/// An entry with equal open and close times counts as empty and is returned as
		/// OpenCloseTime.Empty.
		/// </summary>
		protected override OpenCloseTime getOpenCloseTime(int indx) {
			if (oca[indx].OpenTimeMSM != oca[indx].CloseTimeMSM) {
				return oca[indx];
			}
			return OpenCloseTime.Empty;
		}
	  
		/// <summary>
		/// Returns the TZ value stored in entry 3 of the open/close list.
		/// </summary>
		public override int TradingDOWs {
			get { return oca[3].TZ; }
		}
		
		/// <summary>
		/// Indices outside 0 to 8 throw ArgumentOutOfRangeException, and so do the depth setters
		/// below.
		/// </summary>
		protected override BidAsk getStockBid(int indx) {
			if (indx >= 0 && indx < bid2.Length) return bid2[indx];
			throw new ArgumentOutOfRangeException("indx");
		}
		
		protected override BidAsk getStockAsk(int indx) {
			if (indx >= 0 && indx < ask2.Length) return ask2[indx];
			throw new ArgumentOutOfRangeException("indx");
		}
		
		protected override void setStockBidAskBase(int value) {
			throw new NotSupportedException();
		}
		
		protected override void setStockBidDelta(int indx, int value) {
			if (indx >= 0 && indx < bid2.Length) {
        bid2[indx].Delta=value;
        return;
			}
			throw new ArgumentOutOfRangeException("indx");
		}		
		
		protected override void setStockAskDelta(int indx, int value) {
			if (indx >= 0 && indx < ask2.Length) {
        ask2[indx].Delta=value;
        return;
			}
			throw new ArgumentOutOfRangeException("indx");
		}
		
		/// <summary>
		/// The size goes through sizeCheck before the index is checked.
		/// </summary>
		protected override void setStockBidSize(int indx, int value) {
			long tmpvalue=InstrumentData.sizeCheck(value);
			if (indx >= 0 && indx < bid2.Length) {
        bid2[indx].Size=tmpvalue;
        return;
			}
			throw new ArgumentOutOfRangeException("indx");
		}
		
		protected override void setStockAskSize(int indx, int value) {
			long tmpvalue=InstrumentData.sizeCheck(value);
			if (indx >= 0 && indx < ask2.Length) {
        ask2[indx].Size=tmpvalue;
        return;
			}
			throw new ArgumentOutOfRangeException("indx");
		}
		
		/// <summary>
		/// Example: 0x1234 gives TOD 0x234 and sets Best, since bit 0x1000 is set.
		/// </summary>
		protected override void setStockBidTB(int indx, int value) {
			if (indx >= 0 && indx < bid2.Length) {
        bid2[indx].TOD=value & TOD_MASK;
        bid2[indx].Best=(value & BEST_MASK)!=0;
        return;
			}
			throw new ArgumentOutOfRangeException("indx");
		}
		
		protected override void setStockAskTB(int indx, int value) {
			if (indx >= 0 && indx < ask2.Length) {
        ask2[indx].TOD=value & TOD_MASK;
        ask2[indx].Best=(value & BEST_MASK)!=0;
        return;
			}
			throw new ArgumentOutOfRangeException("indx");
		}
		
		protected override int getForward(int indx) {
			return forwards[indx];
		}

		/// <summary>
		/// Ignores indx, since there is a single dividend. The Div int is split into its low and
		/// high 16 bits and also reinterpreted bit for bit as a float.
		/// </summary>
		protected override Dividend getDividend(int indx) {
			return new Dividend((ushort)Div, (ushort)(Div >> 16), BitConverter.ToSingle(BitConverter.GetBytes(Div), 0));
		}
	  
		/// <summary>
		/// Reports no extension support; setBidAskExt below does nothing.
		/// </summary>
		protected override bool hasMTABExtensionSupport() {
			return false;
		}
		
		protected override void setBidAskExt(int indx, bool isAsk, int value) {
		}
	}
}
