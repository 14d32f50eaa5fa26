/*
 * Produces buy and sell markers from crossings between a Fisher transform line and its signal
 * line, filtered by oversold and overbought levels, and draws them as arrows over the price chart.
 * The constructor sets parameters before GenerateSubStudy, which builds a FisherTransform
 * sub-study for a separate panel and moves its horizontal limit lines to the two levels. The
 * Parameters setter later pushes the period and levels into that sub-study. Calculate runs a
 * private FisherTransform with the signal parameters themselves and writes one marker, or null,
 * per bar: top-aligned for buys and bottom-aligned for sells.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Utilities;
using SelreVel.Windows.Controls;
using System.ComponentModel;

namespace SelreVel.Studies
{
	/// <summary>
	/// fisher变换信号指标。
	/// </summary>
	[DataContract]
	[Overlay(true)]
	public class FisherTransformSignal : Study
	{
		/// <summary>
		/// fisher变换值。
		/// </summary>
		private FisherTransform _fisher = new FisherTransform();

		/// <summary>
		/// 构造fisher变换信号对象。
		/// </summary>
		public FisherTransformSignal()
		{
			Parameters = new FisherTransformSignalParameters();
			DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal4;
			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.FisherTransformSignal_Label));

			GenerateSubStudy();

			IsExpertAdvisor = true;
		}

		/// <summary>
		/// 刻度
		/// </summary>
		[Browsable(false),IgnoreDataMember,TypeConverter(typeof(StudyScaleConverter))]
		public override Core.API.Price.AspenScale Scale
		{
			get
			{
				return base.Scale;
			}
			set
			{
				base.Scale = value;
			}
		}

		/// <summary>
		/// 参数
		/// </summary>
		public override StudyParameters Parameters
		{
			get
			{
				return base.Parameters;
			}
			set
			{
				base.Parameters = value;

				// Runs only once a sub-study exists. Here, horizontal lines are matched by the
				// FisherTransformUpperLimit_Label and FisherTransformLowerLimit_Label resources;
				// any other line, including the plotted series, is left alone.
				if (ListSubStudy != null && ListSubStudy.Count > 0)
				{
					FisherTransformSignalParameters p = (FisherTransformSignalParameters)value;
					FisherTransform sTransform = (FisherTransform)ListSubStudy[0];
					((FisherTransformParameters)sTransform.Parameters).Period = p.Period;
					foreach (var item in sTransform.Lines)
					{
						if (item is HorizontalLine)
						{
                            if (item.DataModel.Label == SelreVel.Studies.Properties.Resources.FisherTransformUpperLimit_Label)
                            {
                                ((HorizontalLine)item).Model.Value = p.OverboughtLevel;
                            }
                            else if (item.DataModel.Label == SelreVel.Studies.Properties.Resources.FisherTransformLowerLimit_Label)
                            {
                                ((HorizontalLine)item).Model.Value = p.OversoldLevel;
                            }
						}
					}
				}
			}
		}

		/// <summary>
		/// 是否为专家顾问指标。
		/// </summary>
		[Browsable(false)]
		public override bool IsExpertAdvisor
		{
			get
			{
				// Reports true regardless of what the constructor assigns.
				return true;
			}
		}

		/// <summary>
		/// fisher变换值。
		/// </summary>
		private FisherTransform Fisher
		{
			get
			{
				// Recreated on demand, so Calculate never works on a null instance.
				if (_fisher == null)
					_fisher = new FisherTransform();
				return _fisher;
			}
		}

		/// <summary>
		/// 信号文本线。其 TextArray 属性为信号。
		/// </summary>
		[Browsable(false)]
		public TextLine TextLine
		{
			get
			{
				return (TextLine)Lines[0];
			}
		}

		/// <summary>
		/// 生成子图。
		/// </summary>
		private void GenerateSubStudy()
		{
			FisherTransformSignalParameters p = (FisherTransformSignalParameters)Parameters;
			FisherTransformParameters fp = new FisherTransformParameters();
			// Only Period goes into the sub-study's own parameter object; the levels are written
			// to its horizontal lines below.
			fp.Period = p.Period;

			FisherTransform fisher = new FisherTransform();
			fisher.Parameters = fp;
			fisher.IsSubStudy = true;
            fisher.IsSubPanel = true;
			fisher.ParentStudy = this;

			foreach (var item in fisher.Lines)
			{
				if (item is HorizontalLine)
				{
					// At construction the limit lines are matched by the UpperLimit and LowerLimit
					// resource labels and take OverboughtLevel and OversoldLevel, 1 and -1 by
					// default.
					if (item.DataModel.Label == SelreVel.Studies.Properties.Resources.UpperLimit)
					{
						((HorizontalLine)item).Model.Value = p.OverboughtLevel;
					}
					else if (item.DataModel.Label == SelreVel.Studies.Properties.Resources.LowerLimit)
					{
						((HorizontalLine)item).Model.Value = p.OversoldLevel;
					}
				}
			}

			ListSubStudy = new List<Study>();
			ListSubStudy.Add(fisher);
		}

		/// <summary>
		/// 算法。
		/// </summary>
		/// <param name="cache">缓存对象。</param>
		public override void Calculate(StudyCache cache)
		{
			FisherTransformSignalParameters p = (FisherTransformSignalParameters)Parameters;
			// The signal parameters are passed directly, which works because
			// FisherTransformSignalParameters derives from FisherTransformParameters.
			Fisher.Parameters = p;
			var hp = cache.HighSeries;
			var lp = cache.LowSeries;
			Fisher.Calculate(cache);
			var vfi = Fisher.FisherLine.DataArray;
			var vsi = Fisher.SignalLine.DataArray;
			var vt = cache.TimeSeries;
			var pc = cache.CloseSeries;
			// Missing Fisher or signal output clears the text line so that no stale markers
			// remain.
			if (vfi == null || vsi == null)
			{
				TextLine.TextArray = null;
				return;
			}

			// One entry per Fisher value keeps the marker list aligned with the bars; null means
			// no signal.
			int count = vfi.Count;
			var vtv = new List<StudyText>(count);

			for (int i = 0; i < count; i++)
			{
				StudyText valSig = null;
				double dfi = GetPrevData(vfi, i - 1);
				double dsi = GetPrevData(vsi, i - 1);
				// Only the previous values, read through GetPrevData at i - 1, are checked for
				// NaN. A NaN current value makes every comparison below false, so that bar simply
				// gets no marker.
				if (!double.IsNaN(dfi) && !double.IsNaN(dsi))
				{
                    // Buy: the signal line moves above the Fisher line while it is below the
                    // oversold level. Example with level -1: previous signal -1.4 and Fisher -1.3,
                    // now signal -1.2 and Fisher -1.25. Then -1.2 > -1.25, -1.4 <= -1.3 and -1.2 <
                    // -1 all hold, giving a marker at the bar's low.
                    if (vsi[i] > vfi[i] && dsi <= dfi && vsi[i] < p.OversoldLevel)
					{
						valSig = new StudyText();
						valSig.Text = p.UpLabel;
						// A missing or shorter low series gives a NaN price instead of an index
						// error.
						valSig.Price = lp != null && i < lp.Count ? lp[i] : double.NaN;
						valSig.DrawArrow = true;
						valSig.Color = p.UpColor;
						valSig.VerticalAlignment = System.Windows.VerticalAlignment.Top;
					}
                    else if (vsi[i] < vfi[i] && dsi >= dfi && vsi[i] > p.OverboughtLevel)
					{
						// Sell mirrors the buy: the signal drops below Fisher while it is above
						// the overbought level, marked at the bar's high.
						valSig = new StudyText();
						valSig.Text = p.DownLabel;
						valSig.Price = hp != null && i < hp.Count ? hp[i] : double.NaN;
						valSig.DrawArrow = true;
						valSig.Color = p.DownColor;
						valSig.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
					}
				}
				vtv.Add(valSig);
			}

			TextLine.TextArray = vtv;
		}
	}

	/// <summary>
	/// fisher变换信号参数。
	/// </summary>
	[DataContract]
	public class FisherTransformSignalParameters : FisherTransformParameters
	{
		/// <summary>
		/// 缺口填充
		/// </summary>
		[Browsable(false), DataMember]
		public override bool GapFill
		{
			get
			{
				// Hidden from the property grid but still serialized as a data member.
				return base.GapFill;
			}
			set
			{
				base.GapFill = value;
			}
		}

		/// <summary>
		/// 下跌颜色。
		/// </summary>
        private Windows.Media.ThemeColor downColor = Windows.Media.ThemeColor.PriceBar5;

		/// <summary>
		/// 上涨颜色。
		/// </summary>
        private Windows.Media.ThemeColor upColor = Windows.Media.ThemeColor.PriceBar1;

		/// <summary>
		/// 下穿标签。
		/// </summary>
        private string downLabel = "FT";

		/// <summary>
		/// 上穿标签。
		/// </summary>
        private string upLabel = "FT";

		/// <summary>
		/// 超买线。
		/// </summary>
		private double overboughtLevel = 1;

		/// <summary>
		/// 超卖线。
		/// </summary>
		private double oversoldLevel = -1;
        

		/// <summary>
		/// 构造fisher变换信号参数对象。
		/// </summary>
		public FisherTransformSignalParameters()
		{
		}

		/// <summary>
		/// 下跌颜色。
		/// </summary>
		[DataMember]
        public Windows.Media.ThemeColor DownColor
		{
			get
			{
				return downColor;
			}
			set
			{
				downColor = value;
			}
		}

		/// <summary>
		/// 上涨颜色。
		/// </summary>
		[DataMember]
        public Windows.Media.ThemeColor UpColor
		{
			get
			{
				return upColor;
			}
			set
			{
				upColor = value;
			}
		}

		/// <summary>
		/// 下跌颜色
		/// </summary>
		[DataMember]
		public string DownColorStr
		{
			get
			{
                // The colour is also carried as a hex string for serialization, and the setter
                // converts back through ToThemeColor.
                return DownColor.ToHexColor();
			}
			set
			{
                DownColor = value.ToThemeColor();
			}
		}

		/// <summary>
		/// 上涨颜色
		/// </summary>
		[DataMember]
		public string UpColorStr
		{
			get
			{
                return UpColor.ToHexColor();
			}
			set
			{
                UpColor = value.ToThemeColor();
			}
		}

        /// <summary>
		/// 下穿标签。
		/// </summary>
		[DataMember]
		public string DownLabel
		{
			get
			{
				return downLabel;
			}
			set
			{
				downLabel = value;
			}
        }

        /// <summary>
		/// 上穿标签。
		/// </summary>
		[DataMember]
		public string UpLabel
		{
			get
			{
				return upLabel;
			}
			set
			{
				upLabel = value;
			}
		}

		/// <summary>
		/// 超买线。
		/// </summary>
		[DataMember]
		public double OverboughtLevel
		{
			get
			{
				return overboughtLevel;
			}
			set
			{
				// Non-positive values are ignored and the previous level kept, so assigning 0 or
				// -0.5 leaves the default 1 in place.
				if (value > 0)
				{
					overboughtLevel = value;
				}
			}
		}

		/// <summary>
		/// 超卖线。
		/// </summary>
		[DataMember]
		public double OversoldLevel
		{
			get
			{
				return oversoldLevel;
			}
			set
			{
				// Only negative values are accepted; 0 or anything above it is ignored, keeping
				// the default -1 or the last valid level.
				if (value < 0)
				{
					oversoldLevel = value;
				}
			}
		}
	}
}
