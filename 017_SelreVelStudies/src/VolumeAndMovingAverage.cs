/*
 * Plots volume as a histogram, a moving average of volume as a line, and a bar-count line that is
 * not drawn. Calculate takes volume from the cache and averages the volume series fetched with the
 * study's Shift. It then walks the crossing series between volume and its average. The count
 * restarts at 1 or -1 wherever the crossing value is 1 or -1. On each later bar with valid volume
 * it grows one step further from zero.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.ComponentModel;

namespace SelreVel.Studies
{
	[DataContract]
	public class VolumeAndMovingAverage : Study
	{
		#region Constructors
		public VolumeAndMovingAverage()
		{
			Parameters = new VolumeAndMovingAverageParameters();
			Lines.AddRange(new StudyLine[] {
				new StudyLine( SelreVel.Studies.Properties.Resources.Vol, 1, ThemeColor.COLOR_PLOT11, PlotType.Histogram),
				new StudyLine( SelreVel.Studies.Properties.Resources.Avg, 1, ThemeColor.COLOR_PLOT15, PlotType.Line),
				new StudyLine( SelreVel.Studies.Properties.Resources.BarsCount, 1, ThemeColor.COLOR_PLOT15, PlotType.NotDrawn),
			});

			// Down bars get a different color from up bars, unlike the average line.
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.COLOR_PLOT11;
			Lines[0].DownColor = ThemeColor.COLOR_PLOT14;
		}
		#endregion

		[Browsable(false)]
		public StudyLine VolumeLine
		{
			get { return this.Lines[0]; }
		}

		[Browsable(false)]
		public StudyLine MAVLine
		{
			get { return this.Lines[1]; }
		}

		[Browsable(false)]
		public StudyLine BCLine
		{
			get { return this.Lines[2]; }
		}

		#region IStudy Members

		public override void Calculate(StudyCache cache)
		{
			VolumeLine.DataArray = cache.VolumeSeries;

			VolumeAndMovingAverageParameters p = (VolumeAndMovingAverageParameters)Parameters;
			// Shift is copied onto the study before GetDataSeries reads it.
			this.Shift = p.Shift;
			this.MAVLine.DataArray = MovingAverage.CalculateMovingAverage(GetDataSeries(cache, DataSeries.Volume, Shift),
				p.AverageType, p.Period, p.Delay, p.GapFill);
			IList<double> vol = VolumeLine.DataArray;
			IList<double> cross = Function.Cross(vol, this.MAVLine.DataArray);
			if (cross == null)
			{
				this.BCLine.DataArray = null;
				return;
			}

			int count = cross.Count;
			List<double> result = new List<double>(count);

			// Starts at 0, so bars before the first crossing stay 0. Example: crossing values 0,
			// 1, 0, 0, -1, 0 with valid volume give 0, 1, 2, 3, -1, -2.
			double last = 0;
			for (int i = 0; i < count; i++)
			{
				double c = cross[i];
				if (c == 1)
				{
					last = 1;
				}
				else if (c == -1)
				{
					last = -1;
				}
				else if (!double.IsNaN(vol[i]))
				{
					if (last > 0)
					{
						last++;
					}
					else if (last < 0)
					{
						last--;
					}
				}
				result.Add(last);
			}
			this.BCLine.DataArray = result;
			Function.SetDisplayColor(this.VolumeLine, this.MAVLine);
			if (cross != null)
			{
				// The crossing list is emptied once the counts are built from it.
				cross.Clear();
				cross = null;
			}
		}
		#endregion

	}

	[DataContract]
	[LocalizationResourceType(typeof(VolumeAndMovingAverage))]
	public class VolumeAndMovingAverageParameters : StudyParameters
	{
		private MovingAverageType averageType;
		/// <summary>
		/// The period is a double and defaults to 5.
		/// </summary>
		private double period = 5;
		private int shift;

		[DataMember]
		public virtual MovingAverageType AverageType
		{
			get
			{
				return averageType;
			}
			set
			{
				averageType = value;
			}
		}

		[DataMember]
		public double Period
		{
			get
			{
				return period;
			}
			set
			{
				period = value;
			}
		}

		[DataMember]
		public int Shift
		{
			get
			{
				return shift;
			}
			set
			{
				shift = value;
			}
		}

		public override string GetParamValueLabel()
		{
			return string.Format("{0}", Period.ToString());
		}

		#region Constructors

		public VolumeAndMovingAverageParameters() { }

		#endregion
	}
}
