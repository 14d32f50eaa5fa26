/*
 * Shows the volume series unchanged as a histogram on an integer scale, with separate up and down
 * colors.
 */
using System.Runtime.Serialization;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
	[DataContract]
	public class VolumeStudy : Study
	{
		#region Constructor
		public VolumeStudy()
			:base()
		{
			DefaultScale = AspenScale.AspenScaleInteger;
			Lines.Add(new StudyLine(Resources.Vol, 1, ThemeColor.Plot1, PlotType.Histogram));
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Plot4;
			Lines[0].DownColor = ThemeColor.Plot5;
		}
		#endregion // Constructor


		#region Public Methods
		public override void Calculate(StudyCache cache)
		{
			Line.DataArray = cache.VolumeSeries;
			// The volume list itself is assigned, not copied, and unlike the line studies this one
			// passes false to SetDisplayColor.
			Function.SetDisplayColor(Line, false, 0);
		}
		#endregion // Public Methods
	}
}
