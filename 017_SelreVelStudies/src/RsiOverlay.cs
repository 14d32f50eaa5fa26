/*
 * Marks on the price chart where RSI leaves the oversold zone upward or the overbought zone
 * downward. The constructor sets the parameters, adds the text line and builds an RSI sub-study in
 * its own sub-panel, whose limit lines show the two levels. Later Parameters assignments copy the
 * period, price and levels into that sub-study. Calculate recomputes RSI from the cache and labels
 * each bar where a level is crossed.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class RsiOverlay : Study
	{
		[Browsable(false)]
		[IgnoreDataMember]
		[TypeConverter(typeof(StudyScaleConverter))]
		public override AspenScale Scale
		{
			get	{ return base.Scale; }
			set	{ base.Scale = value; }
		}

		public override StudyParameters Parameters
		{
		    get	{ return base.Parameters; }
		    set
			{
				base.Parameters = value;

				if (ListSubStudy != null && ListSubStudy.Count > 0)
				{
					RsiOverlayParameters rsiOverlayParam = (RsiOverlayParameters)value;
					RelativeStrengthIndex rsiSubStudy = (RelativeStrengthIndex)ListSubStudy[0];
					RelativeStrengthIndexParameters rsiParam = (RelativeStrengthIndexParameters)ListSubStudy[0].Parameters;
					rsiParam.Period = rsiOverlayParam.Period;
					rsiParam.Price = rsiOverlayParam.Price;
				    // Limit lines are found by comparing their labels with the UpperLimit and
				    // LowerLimit resources. A line with any other label is left as it is, so
				    // changing those resource strings stops the levels from updating.
				    foreach (StudyLine line in rsiSubStudy.Lines)
				    {
				        if (line is HorizontalLine)
				        {
				            if (line.DataModel.Label == SelreVel.Studies.Properties.Resources.UpperLimit)
				            {
				                ((HorizontalLine) line).Model.Value = rsiOverlayParam.OverboughtLevel;
				            } else if (line.DataModel.Label == SelreVel.Studies.Properties.Resources.LowerLimit)
				            {
				                ((HorizontalLine) line).Model.Value = rsiOverlayParam.OversoldLevel;
				            }
				        }
				    }
				}
			}
		}
		
		public RsiOverlay() : base()
		{
			Parameters = new RsiOverlayParameters();

			DefaultScale = AspenScale.AspenScaleDecimal4;
			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.RsiOverlay_Label));
			GenerateSubStudy();

			IsExpertAdvisor = true; 
		}

		/// <summary>
		/// Builds the RSI sub-study from Period and Price and sets its limit lines the same way the
		/// Parameters setter does, then makes it the only sub-study.
		/// </summary>
		private void GenerateSubStudy()
		{
		    RsiOverlayParameters parameters =
		        (RsiOverlayParameters) Parameters;

		    RelativeStrengthIndexParameters rsiParam =
		        new RelativeStrengthIndexParameters();
		    rsiParam.Period =
		        parameters.Period;
		    rsiParam.Price =
		        parameters.Price;

		    RelativeStrengthIndex rsi = new RelativeStrengthIndex();
		    rsi.Parameters = rsiParam;
		    rsi.IsSubStudy = true;
		    rsi.IsSubPanel = true;
            rsi.ParentStudy = this;
		    foreach (StudyLine line in rsi.Lines)
		    {
		        if (line is HorizontalLine)
		        {
		            if (line.DataModel.Label == SelreVel.Studies.Properties.Resources.UpperLimit)
		            {
		                ((HorizontalLine)line).Model.Value = parameters.OverboughtLevel;
		            }
		            else if (line.DataModel.Label == SelreVel.Studies.Properties.Resources.LowerLimit)
		            {
		                ((HorizontalLine)line).Model.Value = parameters.OversoldLevel;
		            }
		        }
		    }
		    ListSubStudy = new List<Study> {rsi};
		}

        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get	{ return true; }
        }


        [Browsable(false)]
        public TextLine TextLine
        {
			get	{ return ((TextLine)Lines[0]); }
		}

		public override void Calculate(StudyCache cache)
		{
			RsiOverlayParameters param = 
				(RsiOverlayParameters)Parameters;

		    IList<double> highs = cache.HighSeries;
			IList<double> lows  = cache.LowSeries;
			
			IList<double> rsi = RelativeStrengthIndex.Calculate(
				GetDataSeries(cache, param.Price), param.Period);

            if (rsi == null)
			{
                TextLine.TextArray = null;
			    return;
			}

			int count = rsi.Count;
			List<StudyText> list = new List<StudyText>(count);
			
			// lastValue holds the last non-NaN RSI value; NaN bars are skipped without resetting
			// it.
			double lastValue = double.NaN;
			for (int i = 0; i < count; i++)
			{
				StudyText text = null;
				double value = rsi[i];
                
				if (!double.IsNaN(value))
				{
					if (!double.IsNaN(lastValue))
					{
						// With oversold at 30, RSI 28 then 31 marks "RSI > 30" below the bar. With
						// overbought at 70, 72 then 69 marks "RSI < 70" above it. A value equal to
						// the level on the earlier bar counts as inside the zone.
						if (lastValue <= param.OversoldLevel && value > param.OversoldLevel)
						{
							text = new StudyText();
							// "0.##" drops trailing zeros and keeps at most two decimals, so 30
							// gives "30" and 33.333 gives "33.33".
							text.Text = "RSI > " + param.OversoldLevel.ToString("0.##");
							text.Price = (lows != null && i < lows.Count) ? lows[i] : double.NaN;
							text.DrawArrow = true;
							text.Color = param.UpColor;
							text.VerticalAlignment = VerticalAlignment.Top;
						}
						else if (lastValue >= param.OverboughtLevel && value < param.OverboughtLevel)
						{
							text = new StudyText();
							text.Text = "RSI < " + param.OverboughtLevel.ToString("0.##");
                            text.Price = (highs != null && i < highs.Count) ? highs[i] : double.NaN;
							text.DrawArrow = true;
							text.Color = param.DownColor;
							text.VerticalAlignment = VerticalAlignment.Bottom;
						}
					}
					
					lastValue = value;
				}
				
				list.Add(text);
			}
			TextLine.TextArray = list;

			if (rsi != null)
			{
				// The RSI list is emptied once the labels are built, since only the labels are
				// kept.
				rsi.Clear();
				rsi = null;
			}
		}
	}
}
