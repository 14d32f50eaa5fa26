/*
 * Marks where two moving averages of chosen prices change order, drawing an up or down arrow on
 * the price chart. The constructors set the parameters, add the single text line and build two
 * moving-average sub-studies. Later Parameters assignments keep those sub-studies in sync.
 * Calculate takes the moving-average oscillator of the two prices and labels each bar where its
 * sign changes.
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
	public class MovingAverageCross : Study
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
		    get { return base.Parameters; }
		    set 
			{
				base.Parameters = value;

				// Requires exactly two sub-studies, indexed in the order GenerateSubStudy adds
				// them: index 0 takes the first average's settings and index 1 the second's.
				if (ListSubStudy != null && ListSubStudy.Count == 2)
				{
					MovingAverageCrossParameters mavCrosParam = (MovingAverageCrossParameters)value;

					MovingAverageParameters mavParam1 = (MovingAverageParameters)ListSubStudy[0].Parameters;
					MovingAverageParameters mavParam2 = (MovingAverageParameters)ListSubStudy[1].Parameters;

					mavParam1.AverageType = mavCrosParam.AverageType1;
					mavParam1.Period = mavCrosParam.Period1;
					mavParam1.Price = mavCrosParam.Price1;
					mavParam2.AverageType = mavCrosParam.AverageType2;
					mavParam2.Period = mavCrosParam.Period2;
					mavParam2.Price = mavCrosParam.Price2;
				}
			}
		}

		public MovingAverageCross()
        {
            // Defaults are a 5-period and a 10-period exponential average.
            Parameters = new MovingAverageCrossParameters(5, 10, MovingAverageType.Exponential, MovingAverageType.Exponential);

            Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.MavCross_Label));

			GenerateSubStudy();

			IsExpertAdvisor = true; 
		}


        public MovingAverageCross(MovingAverageType type1, MovingAverageType type2, int period1, int period2)
        {
            Parameters = new MovingAverageCrossParameters(period1, period2, type1, type2);

            Lines.Add(new TextLine(SelreVel.Studies.Properties.Resources.MavCross_Label));

			GenerateSubStudy();

			IsExpertAdvisor = true; 
        }

		/// <summary>
		/// Builds the first sub-study from Period1, AverageType1 and Price1 and the second from
		/// Period2, AverageType2 and Price2. The Parameters setter depends on this order.
		/// </summary>
		private void GenerateSubStudy()
		{
			MovingAverageCrossParameters parameters = (MovingAverageCrossParameters)Parameters;

			MovingAverageParameters mavParam = new MovingAverageParameters();
			mavParam.AverageType = parameters.AverageType1;
			mavParam.Period = parameters.Period1;
			mavParam.Price = parameters.Price1;

			MovingAverage mav = new MovingAverage();
			mav.Parameters = mavParam;
			mav.IsSubStudy = true;
			mav.ParentStudy = this;

			ListSubStudy = new List<Study>();
			ListSubStudy.Add(mav);

			mavParam = new MovingAverageParameters();
			mavParam.AverageType = parameters.AverageType2;
			mavParam.Period = parameters.Period2;
			mavParam.Price = parameters.Price2;

			mav = new MovingAverage();
			mav.Parameters = mavParam;
			mav.IsSubStudy = true;
			mav.ParentStudy = this;

			ListSubStudy.Add(mav);
		}

	    [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get { return true; }
        }
		

	    [Browsable(false)]
        public TextLine TextLine
        {
			get { return ((TextLine)Lines[0]); }
		}

		public override void Calculate(StudyCache cache)
		{
			MovingAverageCrossParameters param = (MovingAverageCrossParameters)Parameters;

            IList<double> highs = cache.HighSeries;
			IList<double> lows  = cache.LowSeries;
			
			IList<double> mavCross = MovingAverageOscillator.Calculate(
				GetDataSeries(cache, param.Price1), GetDataSeries(cache, param.Price2),
				param.AverageType1, param.AverageType2, param.Period1, param.Period2, param.Delay, param.GapFill);

		    if (mavCross == null)
		    {
		        TextLine.TextArray = null;
		        return;
		    }
			
			int count = mavCross.Count;
			List<StudyText> list = new List<StudyText>(count);

			// lastValue holds the last non-NaN oscillator value. NaN bars are skipped without
			// resetting it, so a crossing over a gap is still found: -0.2, NaN, 0.3 marks an up
			// arrow at the third bar.
			double lastValue = double.NaN;
			for (int i = 0; i < count; i++)
			{
                StudyText text = null;
				double value = mavCross[i];

				if (!double.IsNaN(value))
				{
					if (!double.IsNaN(lastValue))
					{
						// Zero counts on both sides because a zero bar updates lastValue without
						// drawing a label. So 1, 0, 1 marks an up arrow on the third bar, and -1,
						// 0, -1 marks a down arrow there.
						if (lastValue <= 0 && value > 0)
						{
							text = new StudyText();
							text.Text = param.UpLabel;
						    text.Price = (lows != null && i < lows.Count) ? lows[i] : double.NaN;
							text.DrawArrow = true;
							text.Color = param.UpColor;
							text.VerticalAlignment = VerticalAlignment.Top;
						}
						else if (lastValue >= 0 && value < 0)
						{
							text = new StudyText();
							text.Text = param.DownLabel;
						    text.Price = (highs != null && i < highs.Count) ? highs[i] : double.NaN;
							text.DrawArrow = true;
							text.Color = param.DownColor;
							text.VerticalAlignment = VerticalAlignment.Bottom;
						}
					}
					
					lastValue = value;
				}
				
				// One entry per bar, null where no arrow is drawn.
				list.Add(text);
			}
			TextLine.TextArray = list;

			if (mavCross != null)
			{
				// The oscillator list is emptied once the labels are built, since only the labels
				// are kept.
				mavCross.Clear();
			}
		}
	}
}
