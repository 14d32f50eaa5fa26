/*
 * Fills three data lines that are not drawn as lines: a copy of volume, a candle direction of 1,
 * -1 or 0, and a copy of close. All three lines are created with PlotType.NotDrawn at 0.25
 * opacity. Each Calculate first clamps NumberOfBar into the base class's zone range. It then
 * rebuilds the direction list from open and close and copies the volume and close series.
 */
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class VolumeProfileRange : VolumeProfile
    {
        public VolumeProfileRange()
            : base("VolumeProfileRange")
        {
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Parameters = new VolumeProfileRangeParameters();

            Lines.AddRange(new StudyLine[] {  
                new StudyLine(SelreVel.Studies.Properties.Resources.Vol, 1, ThemeColor.Chart0, PlotType.NotDrawn),
                new StudyLine(SelreVel.Studies.Properties.Resources.State,1,ThemeColor.Chart9, PlotType.NotDrawn),
                new StudyLine(SelreVel.Studies.Properties.Resources.Close,1,ThemeColor.Chart4, PlotType.NotDrawn)
            });

            this.Lines[0].Opacity = 0.25;
            this.Lines[1].Opacity = 0.25;
            this.Lines[2].Opacity = 0.25;
        }

        public override void Calculate(StudyCache cache)
        {
            IList<double> openArray = cache.OpenSeries;
            IList<double> closeArray = cache.CloseSeries;
            IList<DateTime> timeArray = cache.TimeSeries;

            if (openArray == null || closeArray == null || timeArray == null || openArray.Count == 0 || closeArray.Count == 0 || timeArray.Count == 0)
            {
                // CloseLine is not cleared on this path and keeps its previous data.
                this.VolumeLine.DataArray = this.CandleStateLine.DataArray = null;
                return;
            }

            VolumeProfileParameters parameters = this.Parameters as VolumeProfileParameters;

            // The clamp writes back into the parameters object, so an out-of-range setting stays
            // corrected after this pass.
            if (parameters.NumberOfBar > VolumeProfile.ZONE_MAX)
                parameters.NumberOfBar = VolumeProfile.ZONE_MAX;
            else if (parameters.NumberOfBar < VolumeProfile.ZONE_MIN)
                parameters.NumberOfBar = VolumeProfile.ZONE_MIN;

            //Step-2:  Calculate CandleState Direction
            int count = openArray.Count;
            List<double> directionArray = new List<double>();
            // closeArray is read at every open index, so the close series must be at least as long
            // as the open series.
            for (int i = 0; i < count; i++)
            {
                // NaN in either price gives a NaN direction. Otherwise close above open is 1,
                // below is -1 and equal is 0; for example, open 10 and close 12 give 1.
                if (double.IsNaN(openArray[i]) || double.IsNaN(closeArray[i]))
                {
                    //ignore this indicator
                    directionArray.Add(double.NaN);
                    continue;
                }
                
                if (closeArray[i] > openArray[i])
                {
                    directionArray.Add(1);
                }
                else if (closeArray[i] < openArray[i])
                {
                    directionArray.Add(-1);
                }
                else
                {
                    directionArray.Add(0);
                }
            }

            this.CandleStateLine.DataArray = directionArray;
            // ToList gives the lines their own lists; a missing volume series leaves the volume
            // line null.
            this.VolumeLine.DataArray = cache.VolumeSeries == null ? null : cache.VolumeSeries.ToList();
            this.CloseLine.DataArray = cache.CloseSeries.ToList();
        }
    }
}
