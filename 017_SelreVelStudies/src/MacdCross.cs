/*
 * Marks MACD signal crossings on the price chart with up and down arrows, and counts the bars
 * since the last accepted crossing. Each constructor builds the parameters, adds a text line at
 * index 0 and a value line at index 1, and then creates one MACD sub-study from those parameters.
 * Later Parameters assignments push the averaging types and periods into that sub-study. Calculate
 * recomputes MACD and its signal from the cache, checks each crossing against the zero line and
 * fills both lines with one entry per bar.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class MacdCross : Study
	{
		[Browsable(false)]
		[IgnoreDataMember]
		[TypeConverter(typeof(StudyScaleConverter))]
		public override AspenScale Scale
		{
			get	{ return base.Scale; }
			set	{ base.Scale = value; }
		}

		/// <summary>
		/// When the sub-study list is null or empty, only the base value is stored. Otherwise the
		/// value must be a MacdCrossParameters, or the cast throws InvalidCastException.
		/// </summary>
		public override StudyParameters Parameters
		{
		    get { return base.Parameters; }
		    set
			{
				base.Parameters = value;

				if (ListSubStudy != null && ListSubStudy.Count > 0)
				{
					MacdCrossParameters macdCrossParam = (MacdCrossParameters)value;

					MacdParameters macdParam = (MacdParameters)ListSubStudy[0].Parameters;

					macdParam.AverageType1 = macdCrossParam.AverageType1;
					macdParam.AverageType2 = macdCrossParam.AverageType2;
					macdParam.SignalAverageType = macdCrossParam.SignalAverageType;
					
					macdParam.Period1 = macdCrossParam.Period1;
					macdParam.Period2 = macdCrossParam.Period2;
					macdParam.SignalPeriod = macdCrossParam.SignalPeriod;
				}
			}
		}
		
		public MacdCross() : base()
		{
			Parameters = new MacdCrossParameters();

			DefaultScale = AspenScale.AspenScaleDecimal4;
			
			// TextLine and BCLine read Lines[0] and Lines[1] by position, so these two lines must
			// be added in this order.
			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.MacdCross_Label));
			Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.BarsCount, 1, SelreVel.Windows.Media.ThemeColor.AspenLight,
				PlotType.NotDrawn));
            
			GenerateSubStudy();

			IsExpertAdvisor = true; 
		}
		

        /// <summary>
        /// Same layout as the default constructor, but with the given periods and exponential
        /// averaging for both averages and the signal. Its value line is labelled AD and drawn as a
        /// line instead of being hidden.
        /// </summary>
        public MacdCross(double period1, double period2, double signalPeriod) : base()
        {
			MacdCrossParameters parameters = new MacdCrossParameters();
			
			parameters.Period1 = period1;
			parameters.Period2 = period2;
			parameters.SignalPeriod = signalPeriod;
			parameters.AverageType1 = MovingAverageType.Exponential;
			parameters.AverageType2 = MovingAverageType.Exponential;
			parameters.SignalAverageType = MovingAverageType.Exponential;
			
			Parameters = parameters;
			DefaultScale = AspenScale.AspenScaleDecimal4;

			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.MacdCross_Label));
			Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.AD, 1, ThemeColor.AspenLight,
				PlotType.Line));
            
			GenerateSubStudy();

			IsExpertAdvisor = true; 
        }

		/// <summary>
		/// Replaces ListSubStudy with a single MACD sub-study shown in its own sub-panel. Only the
		/// three periods are copied from the current Parameters, so Parameters must already hold a
		/// MacdCrossParameters.
		/// </summary>
		private void GenerateSubStudy()
		{
			MacdCrossParameters parameters =
				(MacdCrossParameters)Parameters;

			MacdParameters macdParam =
				new MacdParameters();
			macdParam.Period1 = parameters.Period1;
			macdParam.Period2 = parameters.Period2;
			macdParam.SignalPeriod = parameters.SignalPeriod;

			MacdAndMacdOscillator macd = new MacdAndMacdOscillator();
			macd.Parameters = macdParam;
			macd.IsSubStudy = true;
			macd.IsSubPanel = true;
			macd.ParentStudy = this;

			ListSubStudy = new List<Study>();
			ListSubStudy.Add(macd);
		}

	    [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get { return true; }
        }
	    
	    [Browsable(false)]
		public StudyLine BCLine
		{
			get	{ return Lines[1]; }
		}

	    [Browsable(false)]
        public TextLine TextLine
        {
			get { return ((TextLine)Lines[0]); }
		}

		/// <summary>
		/// Builds two per-bar arrays as long as the crossing series. One holds arrow labels, null
		/// where nothing is marked. The other holds a bar count that is positive after an up
		/// crossing and negative after a down one.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			MacdCrossParameters param = (MacdCrossParameters)Parameters;

            IList<double> highs = cache.HighSeries;
			IList<double> lows  = cache.LowSeries;
			IList<double> close  = cache.CloseSeries;
			IList<System.DateTime> time  = cache.TimeSeries;
			
			IList<double> signalMacd;
			// The cast to MacdParameters works because MacdCrossParameters derives from it.
			IList<double> macd = Macd.Calculate(
				GetDataSeries(cache, param.Price1),
				GetDataSeries(cache, param.Price2), 
				(MacdParameters)param, out signalMacd);

		    // Without MACD or signal data the labels are cleared, and BCLine keeps its previous
		    // array.
		    if (macd == null || signalMacd == null)
		    {
		        TextLine.TextArray = null;
		        return;
		    }

			// Crossing entries of 1 are treated as upward and -1 as downward; any other value
			// counts as no crossing.
			IList<double> crosses = Function.Cross(macd, signalMacd);

			int count = crosses.Count;
			List<StudyText> list = new List<StudyText>(count);
			List<double> list2 = new List<double>(count);

			double lastValue = 0;
			for (int i = 0; i < count; i++)
			{
				StudyText text = null;
				double value = crosses[i];
				
				if (value == 1)
				{
					// A crossing is kept only if its zero-line rule holds: None always passes,
					// Above needs MACD over zero and Below needs it under zero. A rejected
					// crossing leaves lastValue unchanged.
					if (param.UpTrendZeroLine == HorizontalLineComparer.None ||
						param.UpTrendZeroLine == HorizontalLineComparer.Above && macd[i] > 0 ||
						param.UpTrendZeroLine == HorizontalLineComparer.Below && macd[i] < 0)
					{
						text = new StudyText();
						text.Text = param.UpLabel;
						// The up arrow sits at the bar's low, or at NaN when lows are missing or
						// shorter than the crossing series.
						text.Price = (lows != null && i < lows.Count) ? lows[i] : double.NaN;
						text.DrawArrow = true;
						text.Color = param.UpColor;
						text.VerticalAlignment = VerticalAlignment.Top;
						
						lastValue = 1;
					}
				}
				else if (value == -1)
				{
					if (param.DownTrendZeroLine == HorizontalLineComparer.None ||
						param.DownTrendZeroLine == HorizontalLineComparer.Below && macd[i] < 0 ||
						param.DownTrendZeroLine == HorizontalLineComparer.Above && macd[i] > 0)
					{
						text = new StudyText();
						text.Text = param.DownLabel;
						text.Price = (highs != null && i < highs.Count) ? highs[i] : double.NaN;
						text.DrawArrow = true;
						text.Color = param.DownColor;
						text.VerticalAlignment = VerticalAlignment.Bottom;

						lastValue = -1; 
					}
				}
				else
				{
					// A bar with a NaN close doesn't advance the count. Close is indexed without a
					// bounds check, so it must be at least as long as the crossing series.
					if (!double.IsNaN(close[i]))
					{
						if (lastValue > 0)
							lastValue++;
						else if (lastValue < 0)
							lastValue--;
					}
				}

				// With no filter and valid closes, crossings 0, 1, 0, 0, -1, 0 give counts 0, 1,
				// 2, 3, -1, -2.
				list2.Add(lastValue);
				list.Add(text);
			}

			TextLine.TextArray = list;
			BCLine.DataArray = list2;
		}
	}
}
