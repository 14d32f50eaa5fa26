/*
 * An overlay study whose single line is whatever Average.CalculateAverage returns for the high and
 * low series together.
 */
using System.Runtime.Serialization;

using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class MidPoint : Study
	{
		public MidPoint()
			:base()
		{
			Lines.Add(new StudyLine(Resources.MidPoint, 1.0, ThemeColor.Plot1, PlotType.Line));
		}
		
		public override void Calculate(StudyCache cache)
		{
			// A new two-element array of the series is built on each calculation.
			Line.DataArray = Average.CalculateAverage(new[] { cache.HighSeries, cache.LowSeries });   
		}
	}
}
