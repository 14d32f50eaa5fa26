/*
 * Adds setters that actually replace the base cache's series by reference, so a caller can feed a
 * cache with lists of its own, plus a few extra properties that are not used in this class. Only
 * SetHighSeries drops derived studies, and only when the average has already been built.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Instruments;

namespace SelreVel.Studies
{
    // StudyCacheDynamic class stores series objects that are created from
    // data sources such as Close, Average, Volume, etc.
    public class StudyCacheDynamic : StudyCache
    {
        public string ExtraSymbol { get; set; }

        public DateTime RealTimeDateTime { get; set; }

        public int RealtimeCurBar { get; set; }

        public StudyCacheDynamic()
        {
        }

        /// <summary>
        /// The base copy constructor copies the master's data; the extra symbol starts unset.
        /// </summary>
        public StudyCacheDynamic(StudyCache masterCache)
            : base(masterCache)
        {
            ExtraSymbol = null;
        }

        /// <summary>
        /// The new list is stored by reference. The derived caches are reset only when the average
        /// has been built; if only, say, the midpoint was built, it is kept.
        /// </summary>
        public override void SetHighSeries(IList<double> series)
        {
            highSeries = series;

            // Out with the old...
            if (averageStudy != null)
                ClearCalculateSeries();
        }

        /// <summary>
        /// This and the other setters below store the reference and leave any cached derived
        /// studies as they are.
        /// </summary>
        public override void SetCloseSeries(IList<double> series)
        {
            closeSeries = series;
        }

        public override void SetLowSeries(IList<double> series)
        {
            lowSeries = series;
        }

        public override void SetOpenSeries(IList<double> series)
        {
            openSeries = series;
        }

        public override void SetVolumeSeries(IList<double> series)
        {
            volumeSeries = series;
        }

        public override void SetTimeSeries(IList<DateTime> series)
        {
            timeSeries = series;
        }

        public override void SetOpenInterestSeries(IList<double> series)
        {
            openInterestSeries = series;
        }

        public override void SetValueSeries(IList<double> series)
        {
            valueSeries = series;
        }

        // out with the old...
        private void ClearCalculateSeries()
        {
            averageStudy        = null;
            midPointStudy       = null;
            trueRangeStudy      = null;
            onBalanceVolumeStudy= null;
        }
    }
}
