using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows;

using SelreVel.Windows.Media;

using SelreVel.Utilities;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
	/// <summary>
	/// A OneCandleStick Data
	/// </summary>
	public class OneCandleStick
	{
		/// <summary>
		/// public set / get of open value.
		/// </summary>
		public double	Open { get; set; }

		/// <summary>
		/// public set / get of high value.
		/// </summary>
		public double	High { get; set; }

		/// <summary>
		/// public set / get of low value.
		/// </summary>
		public double	Low { get; set; }

		/// <summary>
		/// public set / get of close value.
		/// </summary>
		public double	Close { get; set; }

		/// <summary>
		/// Get auto compuited body length.
		/// </summary>
		public double	BodyLength { get; private set; }

		/// <summary>
		/// Get auto computed candle length.
		/// </summary>
		public double	CandleLength { get; private set; }

		/// <summary>
		/// Get upper shadow length
		/// </summary>
		public double	UpperShadow { get; private set; }

		/// <summary>
		/// Get lower shadow length
		/// </summary>
		public double	LowerShadow { get; private set; }

		/// <summary>
		/// Get or set flag which indicates if the candle is white / body.
		/// </summary>
		public bool		IsWhiteBody { get; private set; }

		/// <summary>
		/// Get or set flag which indicates if the candle is black / body.
		/// </summary>
		public bool		IsBlackBody { get; private set; }

		/// <summary>
		/// Get or set flag to indicate if this data is valid.
		/// If this is false, then the object shoould not be used.
		/// </summary>
		public bool		IsValid		{ get; set; }

		/// <summary>
		/// Constructur for OneCandleStick.
		///
		/// Will codulate appropriate others.
		/// </summary>
		public OneCandleStick(double open, double high, double low, double close)
		{
			// A bar with any NaN price is marked invalid and keeps all derived lengths at zero and
			// both colour flags false, so callers must check IsValid before reading it.
			if (double.IsNaN(open) ||
				double.IsNaN(high) ||
				double.IsNaN(low) ||
				double.IsNaN(close))
			{
				IsValid = false;
				return;
			}

			IsValid = true;

			Open = open;
			High = high;
			Low = low;
			Close = close;

			// Body length is always the absolute gap between open and close, e.g. open 10 and
			// close 12 or open 12 and close 10 both give 2.
			BodyLength = Open > Close ? Open - Close : Close - Open;
			CandleLength = High - Low;
			// Shadows are measured from the top and bottom of the body, not from open or close
			// directly; with open 10, close 12, high 13 and low 9 the upper shadow is 1 and the
			// lower shadow is 1.
			UpperShadow = Open > Close ? High - Open : High - Close;
			LowerShadow = Open > Close ? Close - Low : Open - Low;
			// A bar with open equal to close is neither white nor black, so both flags are false.
			IsWhiteBody = Close > Open;
			IsBlackBody = Close < Open;
		}
	}

	/// <summary>
	/// The Candle signal flag format.
	/// </summary>
	public class OneCandlvelleMex
	{
		/// <summary>
		/// Signal flag (Sentiment <see cref="SentimentFlag"/>).
		/// - Positive for bullish
		/// - Negative for bearish
		/// </summary>
		public int			Signal			{ get; set; }

		/// <summary>
		/// Buy pattern <see cref="CandlestickPattern.BuySignalPattern"/>
		/// </summary>
		public CandlestickPattern.BuySignalPattern		BuyPattern		{ get; set; }

		/// <summary>
		/// Sell pattern <see cref="CandlestickPattern.SellSignalPattern"/>
		/// </summary>
		public CandlestickPattern.SellSignalPattern		SellPattern		{ get; set; }

		/// <summary>
		/// Neutral pattern <see cref="CandlestickPattern.NeutralSignalPattern"/>
		/// </summary>
		public CandlestickPattern.NeutralSignalPattern	NeutralPattern	{ get; set; }

		/// <summary>
		/// Constructor which set zero for all flags.
		/// </summary>
		public OneCandlvelleMex()
		{
			// Signal 0 here is the same value that Calculate treats as a neutral match, so a
			// default instance is not the same as no signal; the pattern fields start at None.
			Signal = 0;
			BuyPattern  =  CandlestickPattern.BuySignalPattern.None;
			SellPattern  =  CandlestickPattern.SellSignalPattern.None;
			NeutralPattern  =  CandlestickPattern.NeutralSignalPattern.None;
		}
	}

	/// <summary>
	/// Candlestick pattern setting class.
	/// </summary>
	public class CandlestickPatternSetting
	{
		/// <summary>
		/// Get or set Long candle price ratio value.
		/// </summary>
		public double	LongCandlePriceRatio { get; set; }
		/// <summary>
		/// Get or set Long candle length ratio value.
		/// </summary>
		public double	LongCandleLengthRatio { get; set; }
		/// <summary>
		/// Get or set hammer ratio value.
		/// </summary>
		public double	HammerRatio { get; set; }
		/// <summary>
		/// Get or set short shadow ratio value.
		/// </summary>
		public double	ShortShadowRatio { get; set; }
		/// <summary>
		/// Get or set Star ratio value.
		/// </summary>
		public double	StarRatio { get; set; }
		/// <summary>
		/// Get or set spinning candle ratio value.
		/// </summary>
		public double	SpinningRatio { get; set; }
		/// <summary>
		/// Get or set spinning candle upper lower shadow ratio value.
		/// </summary>
		public double	SpinningUpperLowerShadowRatio { get; set; }

		/// <summary>
		/// Buy signal flag.
		/// </summary>
		public CandlestickPattern.BuySignalPattern		BullishFlag		{ get; set; }
		/// <summary>
		/// Sell signal flag.
		/// </summary>
		public CandlestickPattern.SellSignalPattern		BearishFlag		{ get; set; }
		/// <summary>
		/// Neutral signal flag.
		/// </summary>
		public CandlestickPattern.NeutralSignalPattern	NeutralFlag		{ get; set; }
	}

	/// <summary>
	/// Parameter class for the <see cref="CandlvelleMex"/> class.
	/// </summary>
	[DataContract]
	public class CandlvelleMexParameters : StudyParameters
	{
		/// <summary>
		/// These colours are used when no saved value exists; a saved chart overrides them through
		/// both the colour and the hex string properties.
		/// </summary>
		private ThemeColor	downColor	= "#fc6b59".ToThemeColor();
		private ThemeColor	upColor		= "#3bff72".ToThemeColor();
		private ThemeColor	neutralColor= "#ffff66".ToThemeColor();
		private string		downLabel	= "CNDL";
		private string		upLabel		= "CNDL";

		/// <summary>
		/// Get or set the <see cref="StudyParameters.GapFill"/> value.
		/// </summary>
		[DataMember]
		[Browsable(false)]
		public override bool GapFill
		{
			// The override only exists to hide the gap fill option from the property grid while
			// still saving it with the chart.
			get { return base.GapFill; }
			set { base.GapFill = value; }
		}

		/// <summary>
		/// Get or set the downColor value.
		/// </summary>
		[DataMember]
		public ThemeColor DownColor
		{
			get { return this.downColor; }
			set { this.downColor = value; }
		}

		/// <summary>
		/// Get or set the upColor value.
		/// </summary>
		[DataMember]
		public ThemeColor UpColor
		{
			get { return this.upColor; }
			set { this.upColor = value; }
		}

		/// <summary>
		/// Get or set the neutralColor value.
		/// </summary>
		[DataMember]
		public ThemeColor NeutralColor
		{
			get { return this.neutralColor; }
			set { this.neutralColor = value; }
		}

		/// <summary>
		/// Get or set the DownLabel value.
		/// </summary>
		[DataMember]
		public String	DownLabel
		{
			get	{ return downLabel; }
			set	{ downLabel	= value; }
		}

		/// <summary>
		/// Get or set the UpLabel value.
		/// </summary>
		[DataMember]
		public String	UpLabel
		{
			get	{ return upLabel; }
			set	{ upLabel	= value; }
		}

		/// <summary>
		/// Get or set the downColor Str value.
		/// </summary>
		[DataMember]
		public string DownColorStr
		{
			// The string form of each colour is what gets persisted as hex text; setting it
			// replaces the matching ThemeColor property, so both serialized members end up driving
			// one field.
			get { return this.DownColor.ToHexColor(); }
			set { this.DownColor = value.ToThemeColor(); }
		}

		/// <summary>
		/// Get or set the upColor Str value.
		/// </summary>
		[DataMember]
		public string UpColorStr
		{
			get { return this.UpColor.ToHexColor(); }
			set { this.UpColor = value.ToThemeColor(); }
		}

		/// <summary>
		/// Get or set the neutralColor Str value.
		/// </summary>
		[DataMember]
		public string NeutralColorStr
		{
			get { return this.NeutralColor.ToHexColor(); }
			set { this.NeutralColor = value.ToThemeColor(); }
		}

		/// <summary>
		/// TrendMethod carries no DataMember attribute, so it is not saved with the chart and
		/// reloads as EMA.
		/// </summary>
		private TrendDetection.TrendDetectionMethod trendMethod = TrendDetection.TrendDetectionMethod.TREND_METHOD_EMA;
		/// <summary>
		/// Get or set the trend detection method.
		/// </summary>
		public int TrendMethod { get { return (int)trendMethod; } set { trendMethod = (TrendDetection.TrendDetectionMethod)value; } }

		/// <summary>
		/// The trend period is a double even though it counts bars; it is passed as part of the
		/// whole parameter object to the trend detector.
		/// </summary>
		private double trendPeriod = 5;
		/// <summary>
		/// Get or set the trend detection period.
		/// </summary>
		[DataMember]
		public double TrendPeriod { get { return trendPeriod; } set { trendPeriod = value; } }
		
		/// <summary>
		/// These ratios are copied into a CandlestickPatternSetting on every calculation, so a
		/// change takes effect on the next Calculate without rebuilding the study.
		/// </summary>
		private double longCandlePriceRatio = 0.02;
		/// <summary>
		/// Get or set price ratio for the long white / black body
		/// </summary>
		[DataMember]
		public double	LongCandlePriceRatio
		{
			get { return longCandlePriceRatio; }
			set { longCandlePriceRatio = value; }
		}

		private double longCandleLengthRatio = 0.6;
		/// <summary>
		/// Get or set the length ratio for long white / black body.
		/// </summary>
		[DataMember]
		public double	LongCandleLengthRatio
		{
			get { return longCandleLengthRatio; }
			set { longCandleLengthRatio = value; }
		}

		private double hammerRatio = 0.5;
		/// <summary>
		/// Get or set the hammer body length ratio
		/// </summary>
		[DataMember]
		public double	HammerRatio
		{
			get { return hammerRatio; }
			set { hammerRatio = value; }
		}

		private double shortShadowRatio = 0.25;
		/// <summary>
		/// Get or set the ratio value for the short shadow.
		/// </summary>
		[DataMember]
		public double	ShortShadowRatio
		{
			get { return shortShadowRatio; }
			set { shortShadowRatio = value; }
		}

		private double starRatio = 0.02;
		/// <summary>
		/// Get or set the length ratio for the star (doji / spinning).
		/// </summary>
		[DataMember]
		public double	StarRatio
		{
			get { return starRatio; }
			set { starRatio = value; }
		}

		private double spinningRatio = 0.21;
		/// <summary>
		/// Get or set the spinning body length ratio value.
		/// </summary>
		[DataMember]
		public double	SpinningRatio
		{
			get { return spinningRatio; }
			set { spinningRatio = value; }
		}

		private double spinningUpperLowerShadowRatio = 0.3;
		/// <summary>
		/// Get or set the spinning upper lower shadow length ratio value.
		/// </summary>
		[DataMember]
		public double	SpinningUpperLowerShadowRatio
		{
			get { return spinningUpperLowerShadowRatio; }
			set { spinningUpperLowerShadowRatio = value; }
		}

		/// <summary>
		/// All patterns are enabled by default; each bool property below sets or clears one bit of
		/// this mask, so the mask and the bools always agree.
		/// </summary>
		private CandlestickPattern.BuySignalPattern	bullishFlag	= CandlestickPattern.BuySignalPattern.All;
		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern.BullishEngulfing"/> flag value.
		/// </summary>
		[DataMember]
		public bool	BullishEngulfing
		{
			// A bit test greater than zero holds only while the enum values are positive single
			// bits.
			get { return (bullishFlag & CandlestickPattern.BuySignalPattern.BullishEngulfing) > 0; }
			set
			{
				if (value)
				{
					bullishFlag |= CandlestickPattern.BuySignalPattern.BullishEngulfing;
				}
				else
				{
					bullishFlag &= ~CandlestickPattern.BuySignalPattern.BullishEngulfing;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern.Hammer"/> flag value.
		/// </summary>
		[DataMember]
		public bool	Hammer
		{
			get { return (bullishFlag & CandlestickPattern.BuySignalPattern.Hammer) > 0; }
			set
			{
				if (value)
				{
					bullishFlag |= CandlestickPattern.BuySignalPattern.Hammer;
				}
				else
				{
					bullishFlag &= ~CandlestickPattern.BuySignalPattern.Hammer;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern.InvertedHammer"/> flag value.
		/// </summary>
		[DataMember]
		public bool	InvertedHammer
		{
			get { return (bullishFlag & CandlestickPattern.BuySignalPattern.InvertedHammer) > 0; }
			set
			{
				if (value)
				{
					bullishFlag |= CandlestickPattern.BuySignalPattern.InvertedHammer;
				}
				else
				{
					bullishFlag &= ~CandlestickPattern.BuySignalPattern.InvertedHammer;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern.MorningStar"/> flag value.
		/// </summary>
		[DataMember]
		public bool	MorningStar
		{
			get { return (bullishFlag & CandlestickPattern.BuySignalPattern.MorningStar) > 0; }
			set
			{
				if (value)
				{
					bullishFlag |= CandlestickPattern.BuySignalPattern.MorningStar;
				}
				else
				{
					bullishFlag &= ~CandlestickPattern.BuySignalPattern.MorningStar;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern.PiercingLine"/> flag value.
		/// </summary>
		[DataMember]
		public bool	PiercingLine
		{
			get { return (bullishFlag & CandlestickPattern.BuySignalPattern.PiercingLine) > 0; }
			set
			{
				if (value)
				{
					bullishFlag |= CandlestickPattern.BuySignalPattern.PiercingLine;
				}
				else
				{
					bullishFlag &= ~CandlestickPattern.BuySignalPattern.PiercingLine;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern.ThreeWhiteSoldiers"/> flag value.
		/// </summary>
		[DataMember]
		public bool	ThreeWhiteSoldiers
		{
			get { return (bullishFlag & CandlestickPattern.BuySignalPattern.ThreeWhiteSoldiers) > 0; }
			set
			{
				if (value)
				{
					bullishFlag |= CandlestickPattern.BuySignalPattern.ThreeWhiteSoldiers;
				}
				else
				{
					bullishFlag &= ~CandlestickPattern.BuySignalPattern.ThreeWhiteSoldiers;
				}
			}
		}


		/// <summary>
		/// The bearish mask follows the same rule as the bullish one: one bool property per bit,
		/// all enabled by default.
		/// </summary>
		private CandlestickPattern.SellSignalPattern	bearishFlag	= CandlestickPattern.SellSignalPattern.All;

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern.BearishEngulfing"/> flag value.
		/// </summary>
		[DataMember]
		public bool	BearishEngulfing
		{
			get { return (bearishFlag & CandlestickPattern.SellSignalPattern.BearishEngulfing) > 0; }
			set
			{
				if (value)
				{
					bearishFlag |= CandlestickPattern.SellSignalPattern.BearishEngulfing;
				}
				else
				{
					bearishFlag &= ~CandlestickPattern.SellSignalPattern.BearishEngulfing;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern.DarkCloudCover"/> flag value.
		/// </summary>
		[DataMember]
		public bool	DarkCloudCover
		{
			get { return (bearishFlag & CandlestickPattern.SellSignalPattern.DarkCloudCover) > 0; }
			set
			{
				if (value)
				{
					bearishFlag |= CandlestickPattern.SellSignalPattern.DarkCloudCover;
				}
				else
				{
					bearishFlag &= ~CandlestickPattern.SellSignalPattern.DarkCloudCover;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern.EveningStar"/> flag value.
		/// </summary>
		[DataMember]
		public bool	EveningStar
		{
			get { return (bearishFlag & CandlestickPattern.SellSignalPattern.EveningStar) > 0; }
			set
			{
				if (value)
				{
					bearishFlag |= CandlestickPattern.SellSignalPattern.EveningStar;
				}
				else
				{
					bearishFlag &= ~CandlestickPattern.SellSignalPattern.EveningStar;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern.Hangman"/> flag value.
		/// </summary>
		[DataMember]
		public bool	HangingMan
		{
			// The property is named HangingMan but drives the Hangman bit; renaming either affects
			// saved charts, which are keyed by property name.
			get { return (bearishFlag & CandlestickPattern.SellSignalPattern.Hangman) > 0; }
			set
			{
				if (value)
				{
					bearishFlag |= CandlestickPattern.SellSignalPattern.Hangman;
				}
				else
				{
					bearishFlag &= ~CandlestickPattern.SellSignalPattern.Hangman;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern.ShootingStar"/> flag value.
		/// </summary>
		[DataMember]
		public bool	ShootingStar
		{
			get { return (bearishFlag & CandlestickPattern.SellSignalPattern.ShootingStar) > 0; }
			set
			{
				if (value)
				{
					bearishFlag |= CandlestickPattern.SellSignalPattern.ShootingStar;
				}
				else
				{
					bearishFlag &= ~CandlestickPattern.SellSignalPattern.ShootingStar;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern.ThreeBlackCrows"/> flag value.
		/// </summary>
		[DataMember]
		public bool	ThreeBlackCrows
		{
			get { return (bearishFlag & CandlestickPattern.SellSignalPattern.ThreeBlackCrows) > 0; }
			set
			{
				if (value)
				{
					bearishFlag |= CandlestickPattern.SellSignalPattern.ThreeBlackCrows;
				}
				else
				{
					bearishFlag &= ~CandlestickPattern.SellSignalPattern.ThreeBlackCrows;
				}
			}
		}

		/// <summary>
		/// The neutral mask follows the same bit-per-property rule, with Doji and SpinningTop both
		/// on by default.
		/// </summary>
		private CandlestickPattern.NeutralSignalPattern	neutralFlag	= CandlestickPattern.NeutralSignalPattern.All;

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.NeutralSignalPattern.Doji"/> flag value.
		/// </summary>
		[DataMember]
		public bool	Doji
		{
			get { return (neutralFlag & CandlestickPattern.NeutralSignalPattern.Doji) > 0; }
			set
			{
				if (value)
				{
					neutralFlag |= CandlestickPattern.NeutralSignalPattern.Doji;
				}
				else
				{
					neutralFlag &= ~CandlestickPattern.NeutralSignalPattern.Doji;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.NeutralSignalPattern.SpinningTop"/> flag value.
		/// </summary>
[DataMember]
		public bool	SpinningTop
		{
			get { return (neutralFlag & CandlestickPattern.NeutralSignalPattern.SpinningTop) > 0; }
			set
			{
				if (value)
				{
					neutralFlag |= CandlestickPattern.NeutralSignalPattern.SpinningTop;
				}
				else
				{
					neutralFlag &= ~CandlestickPattern.NeutralSignalPattern.SpinningTop;
				}
			}
		}

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.BuySignalPattern"/> flag value.
		/// </summary>
		public CandlestickPattern.BuySignalPattern	BullishFlag	{ get {	return bullishFlag; } set { bullishFlag = value; } }

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.SellSignalPattern"/> flag value.
		/// </summary>
		public CandlestickPattern.SellSignalPattern BearishFlag { get { return bearishFlag; } set { bearishFlag = value; } }

		/// <summary>
		/// Get or set <see cref="CandlestickPattern.NeutralSignalPattern"/> flag value.
		/// </summary>
		public CandlestickPattern.NeutralSignalPattern NeutralFlag { get { return neutralFlag; } set { neutralFlag = value; } }

		/// <summary>No params to show</summary>
		public override string GetParamValueLabel()
		{
			return string.Format("");
		}
	}

	/// <summary>
	/// Candle Signal
	/// </summary>
	[DataContract]
	[Overlay(true)]
	public class CandlvelleMex : Study
	{
		/// <summary>
		/// Get or set scale value.
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		[TypeConverter(typeof(StudyScaleConverter))]
		public override AspenScale Scale
		{
			get { return base.Scale; }
			set { base.Scale = value; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CandlvelleMex()
		{
			Parameters = new CandlvelleMexParameters();

			//
			//	Initialize Study Parameters
			//
			DefaultScale = AspenScale.AspenScaleDecimal4;

			Lines.Add(new TextLine(Studies.Properties.Resources.CandlvelleMex_Label));

			// The assignment goes to a property whose getter always returns true, so the study is
			// an expert advisor whatever is assigned.
			IsExpertAdvisor = true;
		}

		/// <summary>
		/// Get a expert advisor flag
		/// </summary>
		[Browsable(false)]
		public override bool IsExpertAdvisor { get { return true; } }

		/// <summary>
		/// Get the underlying TextLine property
		/// </summary>
		[Browsable(false)]
		public TextLine TextLine
		{
			// The cast relies on the constructor adding a TextLine as the only line at index 0.
			get { return (TextLine)Lines[0]; }
		}

		/// <summary>
		/// Calculation event handler.
		/// </summary>
		/// <param name="cache">the cache.</param>
		public override void Calculate(StudyCache cache)
		{
			CandlvelleMexParameters parm = (CandlvelleMexParameters)Parameters;

			// Copies are taken with ToList so bars can be removed and reinserted below without
			// changing the cache's own series.
			IList<double> open  =	cache.OpenSeries.ToList();
			IList<double> high  =   cache.HighSeries.ToList();
			IList<double> low   =   cache.LowSeries.ToList();
			IList<double> close =   cache.CloseSeries.ToList();

			// After ToList these lists cannot be null; an empty series reaches CalculatePattern,
			// which returns null for zero bars.
			if (open == null ||
				high == null ||
				low == null ||
				close == null)
			{
				TextLine.TextArray	= null;
				return;
			}

			//
			//	Resolve the NaN values.
			//
			int NaNCount = close.Where(item => double.IsNaN(item)).Count();
			// Only bars whose close is NaN are removed; a NaN open, high or low on a bar with a
			// valid close stays in and becomes an invalid OneCandleStick.
			IList<int> oldIndex = null;
			// If every close is NaN nothing is removed, so the pattern code still sees the full
			// series made only of invalid bars.
			if (NaNCount != close.Count && NaNCount > 0)
			{
				oldIndex = new List<int>();
				// Removing from the end backwards keeps the earlier indexes valid, and it records
				// oldIndex in descending order, e.g. NaN at 2 and 5 gives oldIndex [5, 2].
				for (int i = close.Count - 1; i >= 0; i--)
				{
					if (double.IsNaN(close[i]))
					{
						open.RemoveAt(i);
						high.RemoveAt(i);
						low.RemoveAt(i);
						close.RemoveAt(i);
						oldIndex.Add(i);
					}
				}
			}

			// Removing NaN bars means a pattern can span bars that were not adjacent in the
			// original series.
			IList<OneCandlvelleMex> signalData = CalculatePattern(open, high, low, close);

			if (signalData == null)
			{
				TextLine.TextArray	= null;
				return;
			}

			//
			//	Restore the data to original series.
			//
			if (oldIndex != null && oldIndex.Count > 0)
			{
				// Reinserting from the last entry of oldIndex puts the lowest index back first, so
				// each later index lands on its original position, e.g. inserting at 2 and then at
				// 5 restores both.
				for (int i = oldIndex.Count - 1; i >= 0; i--)
				{
					open.Insert(oldIndex[i], double.NaN);
					high.Insert(oldIndex[i], double.NaN);
					low.Insert(oldIndex[i], double.NaN);
					close.Insert(oldIndex[i], double.NaN);
					// A null entry at a removed bar leaves it with no text, keeping the signal
					// list the same length as the chart series.
					signalData.Insert(oldIndex[i], null);
				}
				oldIndex.Clear();
				oldIndex = null;
			}

			//
			//	Create the text for the text line array.
			//
			int count = signalData.Count;
			List<StudyText> stringArray = new List<StudyText>(count);

			for (int i = 0; i < count; ++i)
			{
				StudyText signalStr = null;
				if (signalData[i] != null)
				{
					int signal = signalData[i].Signal;
					// Only signals of exactly 1, -1 or 0 get text; any other value leaves a null
					// entry for that bar.
					if (signal == 1)
					{
						signalStr = new StudyText();
						signalStr.Text  = CandlestickPattern.EnumValue(signalData[i].BuyPattern);
						signalStr.Sentiment = SentimentFlag.Bullish;
						// Bullish marks sit at the bar low with top alignment, and bearish and
						// neutral marks sit at the bar high, so markers stay clear of the candle.
						signalStr.Price = (low != null && i < low.Count) ? low[i] : double.NaN;
						signalStr.DrawArrow	  = true;
						signalStr.Color = parm.UpColor;
						signalStr.VerticalAlignment = VerticalAlignment.Top;
					}
					else if (signal == -1)
					{
						signalStr = new StudyText();
						signalStr.Text = CandlestickPattern.EnumValue(signalData[i].SellPattern);
						signalStr.Sentiment = SentimentFlag.Bearish;
						signalStr.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
						signalStr.DrawArrow = true;
						signalStr.Color = parm.DownColor;
						signalStr.VerticalAlignment = VerticalAlignment.Bottom;
					}
					else if (signal == 0)
					{
						signalStr = new StudyText();
						signalStr.Text = CandlestickPattern.EnumValue(signalData[i].NeutralPattern);
						signalStr.Sentiment = SentimentFlag.Neutral;
						signalStr.Price = (high != null && i < high.Count) ? high[i] : double.NaN;
						signalStr.DrawArrow = false;
						signalStr.Color = parm.NeutralColor;
						signalStr.VerticalAlignment = VerticalAlignment.Center;
					}
				}

				stringArray.Add(signalStr);
			}

			// The text array holds one entry per bar, null where nothing was found, so its indexes
			// line up with the price series.
			this.TextLine.TextArray = stringArray;

			if (signalData != null)
			{
				signalData.Clear();
			}

			//
			//	Clear References
			//
			open.Clear();
			open = null;
			high.Clear();
			high = null;
			low.Clear();
			low = null;
			close.Clear();
			close = null;
		}

		/// <summary>
		/// The mask is rebuilt from the bool properties rather than read from BullishFlag, so both
		/// paths give the same bits.
		/// </summary>
		private CandlestickPattern.BuySignalPattern GetBullishFlag(CandlvelleMexParameters parm)
		{
			CandlestickPattern.BuySignalPattern ret = CandlestickPattern.BuySignalPattern.None;

			if (parm.BullishEngulfing)
			{
				ret |= CandlestickPattern.BuySignalPattern.BullishEngulfing;
			}

			if (parm.Hammer)
			{
				ret |= CandlestickPattern.BuySignalPattern.Hammer;
			}

			if (parm.InvertedHammer)
			{
				ret |= CandlestickPattern.BuySignalPattern.InvertedHammer;
			}

			if (parm.MorningStar)
			{
				ret |= CandlestickPattern.BuySignalPattern.MorningStar;
			}

			if (parm.PiercingLine)
			{
				ret |= CandlestickPattern.BuySignalPattern.PiercingLine;
			}

			if (parm.ThreeWhiteSoldiers)
			{
				ret |= CandlestickPattern.BuySignalPattern.ThreeWhiteSoldiers;
			}

			return ret;
		}

		private CandlestickPattern.SellSignalPattern GetBearishFlag(CandlvelleMexParameters parm)
		{
			CandlestickPattern.SellSignalPattern ret = CandlestickPattern.SellSignalPattern.None;

			if (parm.BearishEngulfing)
			{
				ret |= CandlestickPattern.SellSignalPattern.BearishEngulfing;
			}

			if (parm.ShootingStar)
			{
				ret |= CandlestickPattern.SellSignalPattern.ShootingStar;
			}

			// The HangingMan option maps to the Hangman bit.
			if (parm.HangingMan)
			{
				ret |= CandlestickPattern.SellSignalPattern.Hangman;
			}

			if (parm.EveningStar)
			{
				ret |= CandlestickPattern.SellSignalPattern.EveningStar;
			}

			if (parm.DarkCloudCover)
			{
				ret |= CandlestickPattern.SellSignalPattern.DarkCloudCover;
			}

			if (parm.ThreeBlackCrows)
			{
				ret |= CandlestickPattern.SellSignalPattern.ThreeBlackCrows;
			}

			return ret;
		}

		private CandlestickPattern.NeutralSignalPattern GetNeutralFlag(CandlvelleMexParameters parm)
		{
			CandlestickPattern.NeutralSignalPattern ret = CandlestickPattern.NeutralSignalPattern.None;

			if (parm.Doji)
			{
				ret |= CandlestickPattern.NeutralSignalPattern.Doji;
			}

			if (parm.SpinningTop)
			{
				ret |= CandlestickPattern.NeutralSignalPattern.SpinningTop;
			}

			return ret;
		}

		private CandlestickPatternSetting GetCandlestickPatternSetting()
		{
			CandlvelleMexParameters parm = (CandlvelleMexParameters)Parameters;
			return new CandlestickPatternSetting()
			{
				LongCandlePriceRatio	= parm.LongCandlePriceRatio,
				LongCandleLengthRatio	= parm.LongCandleLengthRatio,
				HammerRatio	= parm.HammerRatio,
				ShortShadowRatio = parm.ShortShadowRatio,
				StarRatio = parm.StarRatio,
				SpinningRatio = parm.SpinningRatio,
				SpinningUpperLowerShadowRatio = parm.SpinningUpperLowerShadowRatio,
				BullishFlag = GetBullishFlag(parm),
				BearishFlag = GetBearishFlag(parm),
				NeutralFlag = GetNeutralFlag(parm)
			};
		}


		private IList<TrendDetection.Trend> GetTrends(IList<double> priceList)
		{
			// The trend detector receives the whole parameter object, so it reads the trend method
			// and period itself.
			TrendDetection td = new MAVTrendDetection(priceList, (CandlvelleMexParameters)Parameters);
			return td.GetTrends();
		}

		private IList<OneCandlvelleMex> CalculatePattern(
			IList<double> open, IList<double> high, IList<double> low, IList<double> close)
		{
			int count = close.Count;
			// Zero bars makes Calculate clear the text line rather than draw an empty array.
			if (count == 0)
			{
				return null;
			}

			IList<OneCandleStick> candleStickData = new List<OneCandleStick>();

			for (int i = 0; i < count; i++)
			{
				// Each candle index matches its index in close, the series the trend detection
				// uses, so pattern and trend stay aligned per bar.
				candleStickData.Add(new OneCandleStick(open[i], high[i], low[i], close[i]));
			}

			var result = new CandlestickPattern(candleStickData, GetTrends(close), GetCandlestickPatternSetting());

			return result.GetSignal();
		}
	}
}
