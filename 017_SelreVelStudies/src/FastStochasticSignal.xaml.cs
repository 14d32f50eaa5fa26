/*
 * Produces buy and sell markers from crossings of a fast stochastic's %K and %D lines, drawn as
 * arrows over the price chart. The constructor sets the parameters first, because GenerateSubStudy
 * reads them to build a FastStochastic sub-study for a separate panel. Afterwards, the Parameters
 * setter keeps that sub-study's periods and average types in step. Calculate runs a private
 * FastStochastic with the same parameters and writes one entry per bar, null where there is no
 * crossing. Top-aligned markers are what ExpertAnalysis reads as entries, and bottom-aligned ones
 * as exits.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Utilities;
using SelreVel.Windows.Controls;
using System.ComponentModel;

namespace SelreVel.Studies
{
	/// <summary>
	/// 不弱化震荡指标。
	/// </summary>
	[DataContract]
	[Overlay(true)]
	public class FastStochasticSignal : Study
	{
		/// <summary>
		/// 固定随机值。
		/// </summary>
		private FastStochastic _fastSto = new FastStochastic();

		/// <summary>
		/// 构造不弱化震荡指标对象。
		/// </summary>
		public FastStochasticSignal()
		{
			Parameters = new FastStochasticSignalParameters();
			DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal4;
			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.FastStochasticSignal_Label));

			GenerateSubStudy();

			IsExpertAdvisor = true;
		}

		/// <summary>
		/// 刻度
		/// </summary>
		[Browsable(false), IgnoreDataMember, TypeConverter(typeof(StudyScaleConverter))]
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

				// The copy is skipped while no sub-study exists. When it runs, the value must be
				// FastStochasticSignalParameters and the sub-study's parameters
				// FixedStochasticParameters, or a cast throws.
				if (ListSubStudy != null && ListSubStudy.Count > 0)
				{
					FastStochasticSignalParameters p = (FastStochasticSignalParameters)value;
					FixedStochasticParameters sfp = (FixedStochasticParameters)ListSubStudy[0].Parameters;
					sfp.DAveragePeriod = p.DAveragePeriod;
					sfp.DAverageType = p.DAverageType;
					sfp.KAveragePeriod = p.KAveragePeriod;
					sfp.KAverageType = p.KAverageType;
					sfp.KPeriod = p.KPeriod;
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
				// Reports true whatever the constructor's assignment stores.
				return true;
			}
		}

		/// <summary>
		/// 固定随机值。
		/// </summary>
		private FastStochastic FastSto
		{
			get
			{
				// Recreated on demand, so Calculate never works on a null instance.
				if (_fastSto == null)
					_fastSto = new FastStochastic();
				return _fastSto;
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
				// Relies on the TextLine added in the constructor being the first line.
				return (TextLine)Lines[0];
			}
		}

		/// <summary>
		/// 生成子图。
		/// </summary>
		private void GenerateSubStudy()
		{
			FastStochasticSignalParameters p = (FastStochasticSignalParameters)Parameters;
			FixedStochasticParameters fsp = new FixedStochasticParameters();
			fsp.DAveragePeriod = p.DAveragePeriod;
			fsp.DAverageType = p.DAverageType;
			fsp.KAveragePeriod = p.KAveragePeriod;
			fsp.KAverageType = p.KAverageType;
			fsp.KPeriod = p.KPeriod;

			FastStochastic sto = new FastStochastic();
			// The sub-study holds its own parameter object, filled field by field, so later
			// changes reach it only through the copy in the Parameters setter.
			sto.Parameters = fsp;
			sto.IsSubStudy = true;
            sto.IsSubPanel = true;
			sto.ParentStudy = this;

			ListSubStudy = new List<Study>();
			ListSubStudy.Add(sto);
		}

		/// <summary>
		/// 算法。
		/// </summary>
		/// <param name="cache">缓存对象。</param>
		public override void Calculate(StudyCache cache)
		{
			FastStochasticSignalParameters p = (FastStochasticSignalParameters)Parameters;
			var hp = cache.HighSeries;
			var lp = cache.LowSeries;
			FastSto.Calculate(cache, p);
			var vk = FastSto.KLine.DataArray;
			var vd = FastSto.DLine.DataArray;
			var vt = cache.TimeSeries;
			var pc = cache.CloseSeries;
			// If any needed series is missing, the text line is cleared rather than left with
			// stale markers.
			if (vk == null || vd == null || hp == null || lp == null)
			{
				TextLine.TextArray = null;
				return;
			}

			// The %D count sets the loop length, and every bar gets an entry, so the list lines up
			// index for index with the bars.
			int count = vd.Count;
			var vtv = new List<StudyText>(count);

			for (int i = 0; i < count; i++)
			{
				StudyText valSig = null;
				// Values at i - 1 are read through GetPrevData; a crossing needs those and the
				// current %K and %D all to be non-NaN.
				double lastK = GetPrevData(vk, i - 1);
				double lastD = GetPrevData(vd, i - 1);
				if (!double.IsNaN(lastK) && !double.IsNaN(lastD) && !double.IsNaN(vk[i]) && !double.IsNaN(vd[i]))
				{
					// Upward cross: %K is now above %D after being at or below it. Example:
					// previous K 40 and D 45, now K 50 and D 48, gives an up marker priced at the
					// bar's low.
					if (vk[i] > vd[i] && lastK <= lastD)
					{
						valSig = new StudyText();
						valSig.Text = p.UpLabel;
						// A missing or shorter low series leaves the price NaN instead of
						// throwing.
						valSig.Price = lp != null && i < lp.Count ? lp[i] : double.NaN;
						valSig.DrawArrow = true;
						valSig.Color = p.UpColor;
						valSig.VerticalAlignment = System.Windows.VerticalAlignment.Top;
					}
					else if (vk[i] < vd[i] && lastK >= lastD)
					{
						// The downward cross mirrors it: %K is now below %D after being at or
						// above it, marked at the bar's high with bottom alignment.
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
	/// 抗杂波震荡指标信号参数。
	/// </summary>
	[DataContract]
	public class FastStochasticSignalParameters : StochasticParameters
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
        private string downLabel = "%K";

		/// <summary>
		/// 上穿标签。
		/// </summary>
        private string upLabel = "%K";

		/// <summary>
		/// 构造抗杂波震荡指标信号参数对象。
		/// </summary>
		public FastStochasticSignalParameters() : base(9, 1, 3)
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
	}
}
