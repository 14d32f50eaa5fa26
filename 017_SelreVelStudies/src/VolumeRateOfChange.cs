/*
 * Applies PriceRateOfChange to the volume series using a period parameter that defaults to 14. The
 * result is drawn with separate up and down colors next to a dashed horizontal line.
 */
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
	[DataContract]
	public class VolumeRateOfChange : Study
	{
		public VolumeRateOfChange()
			:base()
		{
			Parameters = new PeriodParameters(14);
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[] { 
					new StudyLine(Resources.VolRoc, 1d, ThemeColor.Plot1, PlotType.Line),
					new HorizontalLine(Resources.Zero, 0d, ThemeColor.Plot2, System.Windows.Media.DashStyles.Dash) });
			
			// The main line gets its own colors for rising and falling segments, the same pair
			// that Momentum uses.
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Plot7;
			Lines[0].DownColor = ThemeColor.Plot5;

		}
		
		public override void Calculate(StudyCache cache)
		{
			// The cast assumes Parameters is still the PeriodParameters set in the constructor;
			// any other type throws InvalidCastException.
			Line.DataArray = PriceRateOfChange.Calculate(cache.VolumeSeries, ((PeriodParameters)Parameters).Period);
			Function.SetDisplayColor(Line, true, 0);
		}
	}
}
