/*
 * A primitive study that plots the close series as a single line, with down coloring turned on.
 */
using System.Runtime.Serialization;

using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
	[DataContract]
	[Primitive(true)]
	public class LineStudy : Study
	{
		#region Constructor
		public LineStudy()
			:base()
		{
			Lines.Add(new StudyLine(Resources.Close, 1.0, ThemeColor.Axis, PlotType.Line));
			Line.CurrentLabel = Resources.Last;
			Line.UseDownColor = true;
			// The down color is copied from the line color at this point, so rising and falling
			// segments start out drawn alike.
			Line.DownColor = Line.Color;
		}
		#endregion  // Constructor
		
		#region Public Methods
		public override void Calculate(StudyCache cache)
		{
			Line.DataArray = cache.CloseSeries;
			// Called after the data is assigned; Momentum and VolumeRateOfChange pass the same
			// true and 0, while VolumeStudy passes false.
			Function.SetDisplayColor(Line, true, 0);
		}
		#endregion // Public Methods
	}
}
