/*
 * An overlay study whose three lines are all set to NotDrawn at 0.25 opacity. Calculate classifies
 * each bar as up (1), down (-1) or unchanged (0) by comparing close with open. It also copies the
 * volume and close series into the other two lines. Before that, it clamps the NumberOfBar
 * parameter into the ZONE_MIN to ZONE_MAX range and writes the clamped value back to the
 * parameters.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Linq;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class VolumeProfile : Study
	{
		#region ZONE CONSTANTS

        /// <summary>
        /// Bounds applied to NumberOfBar in Calculate.
        /// </summary>
        public static int ZONE_MAX = 50;
        public static int ZONE_MIN = 1;
        public static int ZONE_DEFAULT = 10;



		#endregion

		#region Fields

		/// <summary>
		/// Values written to the state line for each bar.
		/// </summary>
		protected const int STATE_UP = 1;
		protected const int STATE_DOWN = -1;
		protected const int STATE_UNCHANGED = 0;

		#endregion

		#region Constructors

		public VolumeProfile()
		{
			this.DefaultScale = AspenScale.AspenScaleDecimal2;

			Parameters = new VolumeProfileParameters();
			this.Lines.AddRange(new StudyLine[] {				
				new StudyLine( SelreVel.Studies.Properties.Resources.Vol, 1, ThemeColor.COLOR_PLOT17,PlotType.NotDrawn),
				new StudyLine(SelreVel.Studies.Properties.Resources.State, 1, ThemeColor.COLOR_PLOT16,PlotType.NotDrawn),
				new StudyLine( SelreVel.Studies.Properties.Resources.Close, 1, ThemeColor.COLOR_PLOT21,PlotType.NotDrawn),
			});


            this.Lines[0].Opacity = 0.25;
            this.Lines[1].Opacity = 0.25;
            this.Lines[2].Opacity = 0.25;


		}

		public VolumeProfile(string closure) { }

		#endregion

		#region Properties
		[System.ComponentModel.Browsable(false)]
		public StudyLine VolumeLine
		{
			get { return this.Lines[0]; }
		}
        public StudyLine CandleStateLine
        {
            get { return this.Lines[1]; }
        }
        public StudyLine CloseLine
        {
            get
            {
                return this.Lines[2];
            }
        }
        #endregion

		#region IStudy Members

		public override void Calculate(StudyCache cache)
		{
			IList<double> openSeries = cache.OpenSeries;
			IList<double> closeSeries = cache.CloseSeries;


			// With empty or missing open or close data, the volume and state lines are cleared.
			if (openSeries == null || closeSeries == null ||
				openSeries.Count == 0 || closeSeries.Count == 0)
			{
				this.VolumeLine.DataArray = null;
				this.CandleStateLine.DataArray = null;
				return;
			}
            //check throw parameter
            VolumeProfileParameters p = (this.Parameters as VolumeProfileParameters);
            // Example: a setting of 60 is stored back as 50, and 0 becomes 1.
            if (p.NumberOfBar > VolumeProfile.ZONE_MAX)
            {
                p.NumberOfBar = VolumeProfile.ZONE_MAX;
            }
            else if (p.NumberOfBar < VolumeProfile.ZONE_MIN)
            {
                p.NumberOfBar = VolumeProfile.ZONE_MIN;
            }
            // The loop runs over the open series' length, so the close series must be at least as
            // long.
            int count = openSeries.Count;
            List<double> resultState = new List<double>(); 

			#region targets
			for (int i = 0; i < count; i++)
			{
                // A NaN in either price gives NaN for that bar's state.
                if (double.IsNaN(openSeries[i]) || double.IsNaN(closeSeries[i]))
                {
                    resultState.Add(double.NaN);
                }
                else if (closeSeries[i] > openSeries[i])
				{
					resultState.Add(STATE_UP);
				}
                else if (closeSeries[i] < openSeries[i])
				{
					resultState.Add(STATE_DOWN);
				}
                else
                {
                    resultState.Add(STATE_UNCHANGED);
                }
			}
			#endregion target

            this.CandleStateLine.DataArray = resultState;
			// ToList creates new lists, so the lines do not hold the cache's own series; the
			// volume line is null when the cache has no volume.
			this.VolumeLine.DataArray = cache.VolumeSeries == null ? null : cache.VolumeSeries.ToList();
            this.CloseLine.DataArray = cache.CloseSeries.ToList();
		}

		#endregion

	}
}
