/*
 * Marks where a price series crosses its own moving average, drawing up and down arrows on the
 * price chart. The constructors set the parameters, add the text line and build one moving-average
 * sub-study on the same panel. Later Parameters assignments copy the type, period and price into
 * it. Calculate recomputes the average from the cache, asks Function.Cross for crossings between
 * price and average, and turns them into per-bar labels.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class PriceCross : Study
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

				// The first sub-study's parameters must be MovingAverageParameters, as
				// GenerateSubStudy creates them.
				if (ListSubStudy != null && ListSubStudy.Count > 0)
				{
					PriceCrossParameters priceCrossParam = (PriceCrossParameters)value;

					MovingAverageParameters mavParam = (MovingAverageParameters)
						ListSubStudy[0].Parameters;
					mavParam.AverageType = priceCrossParam.AverageType;
					mavParam.Period = priceCrossParam.Period;
					mavParam.Price = priceCrossParam.Price;
				}
			}
		}
		
		public PriceCross() : base()
		{
			Parameters = new PriceCrossParameters();

			DefaultScale = AspenScale.AspenScaleDecimal4;
			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.PriceCross_Label));

			GenerateSubStudy();

			IsExpertAdvisor = true; 
		}


		/// <summary>
		/// Same layout as the default constructor, with the given averaging type, period and price
		/// series.
		/// </summary>
		public PriceCross(MovingAverageType type, int period, DataSeries price) : base()
		{
			PriceCrossParameters priceCrossParam = new PriceCrossParameters();
			
			priceCrossParam.AverageType	= type;
			priceCrossParam.Period = period;
			priceCrossParam.Price = price;
			
			Parameters = priceCrossParam;
			DefaultScale = AspenScale.AspenScaleDecimal4;

			Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.PriceCross_Label));

			GenerateSubStudy();

			IsExpertAdvisor = true; 
		}

		/// <summary>
		/// Replaces ListSubStudy with one moving average drawn on the chart panel (IsSubPanel
		/// false), so it overlays the price.
		/// </summary>
		private void GenerateSubStudy()
		{
			PriceCrossParameters parameters =
				(PriceCrossParameters)Parameters;

			MovingAverageParameters mavParam =
				new MovingAverageParameters();
			mavParam.AverageType =
				parameters.AverageType;
			mavParam.Period =
				parameters.Period;
			mavParam.Price =
				parameters.Price;

			MovingAverage mav = new MovingAverage();
			mav.Parameters = mavParam;
			mav.IsSubStudy = true;
			mav.IsSubPanel = false;
			mav.ParentStudy = this;

			ListSubStudy = new List<Study>();
			ListSubStudy.Add(mav);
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
			PriceCrossParameters param = (PriceCrossParameters)Parameters;

            IList<double> highs = cache.HighSeries;
			IList<double> lows  = cache.LowSeries;
			
			// The same price series feeds both the average and the crossing test.
			IList<double> dataSeries  = GetDataSeries(cache, param.Price);
			IList<double> priceCross = MovingAverage.CalculateMovingAverage(dataSeries,
                param.AverageType, param.Period, param.GapFill);
			
		    // Without an average the labels are cleared; otherwise a label list as long as the
		    // crossing series is built.
		    if (priceCross == null)
		    {
		        TextLine.TextArray = null;
		        return;
		    }

		    IList<double> crosses = Function.Cross(dataSeries, priceCross);

            int count = crosses.Count;
			List<StudyText> list = new List<StudyText>(count);

			for (int i = 0; i < count; i++)
			{
                StudyText text = null;
				double value = crosses[i];

				// 1 is treated as price crossing up and -1 as crossing down. Any other value
				// leaves a null entry, so indexes keep matching bars.
				if (value == 1)
				{
					text = new StudyText();
					text.Text = param.UpLabel;
					// Up arrows anchor at the bar's low and down arrows at its high, falling back
					// to NaN when that series is missing or too short.
					text.Price = (lows != null && i < lows.Count) ? lows[i] : double.NaN;
					text.DrawArrow = true;
					text.Color = param.UpColor;
					text.VerticalAlignment = VerticalAlignment.Top;
				}
				else if (value == -1)
				{
					text = new StudyText();
					text.Text = param.DownLabel;
					text.Price = (highs != null && i < highs.Count) ? highs[i] : double.NaN;
					text.DrawArrow = true;
					text.Color = param.DownColor;
					text.VerticalAlignment = VerticalAlignment.Bottom;
				}
				
				list.Add(text);
			}
			
			TextLine.TextArray = list;
		}
	}
}
