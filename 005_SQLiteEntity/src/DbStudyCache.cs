/*
 * Holds one chart's bar history as parallel lists of doubles, matched by position and built from
 * database rows. The full constructor lays out TimeSeries as back-only dates, then real bars, then
 * forward-only dates. Each value list gets entries only for the first two groups, so value index i
 * matches TimeSeries[i] and the trailing forward dates have no values. Missing fields and
 * back-only dates become NaN rather than being dropped, which keeps every value list the same
 * length. Dispose empties and nulls the lists, so the object cannot be read afterwards.
 */
using System;
using System.Collections.Generic;


using SelreVel.Logging;

namespace SQLiteEntity
{
    public class DbStudyCache : IDisposable
    {
        #region Variables

        // Inclusive market
        public List<DateTime> TimeSeries = new List<DateTime>();

        // Forward list
        public List<DateTime> ForwardTimeSeries = new List<DateTime>();

        // Series
        public List<double> OpenSeries = new List<double>();
        public List<double> HighSeries = new List<double>();
        public List<double> LowSeries = new List<double>();
        public List<double> CloseSeries = new List<double>();

        // Volume of day trading
        public List<double> VolumeSeries = new List<double>();
        public List<double> BuyVolumeSeries = new List<double>();
        public List<double> SellVolumeSeries = new List<double>();
        public List<double> ATOVolume = new List<double>();

        // Value = v->BaseValue(원단위) of day
        public List<double> ValueSeries = new List<double>();
        public List<double> BuyValueSeries = new List<double>();
        public List<double> SellValueSeries = new List<double>();
        public List<double> ATOValue = new List<double>();

        // OpenInterest of day
        public List<double> OpenInterestSeries = new List<double>();

        public int ActualBarBacks;

        public int DbBarCount;

        public DateTime LastTimeUpdate;

        // Flags
        public bool Delay;
        public bool Snapshot;
        #endregion

        /// <summary>
        /// Leaves every series empty and stores only the flags; the counters stay at zero.
        /// </summary>
        public DbStudyCache(bool delay, bool snapshot)
        {
            Delay = delay;
            Snapshot = snapshot;

            LastTimeUpdate = DateTime.MinValue;
        }

        /// <summary>
        /// Each list argument is enumerated with foreach, so none may be null, though empty lists
        /// work. Example: 3 back dates, 10 bars and 2 forward dates give 15 TimeSeries entries and
        /// 13 entries in each value list, with NaN at indices 0 to 2. Rows are kept in the order
        /// given, with no sorting.
        /// </summary>
        public DbStudyCache(IList<BarEntity> barEntities, IList<DateEntity> backDateEntities, IList<DateEntity> fwdDateEntities, int actualNumBack, int dbBarsCount, bool delay, bool snapshot)
        {
            LastTimeUpdate = DateTime.MinValue;

            // load back model that dose not have (o,h,l,c) to save db querying
            foreach (DateEntity date in backDateEntities)
            {
                // BarDateTime holds minutes after the DbUtilities 1900 base, turned back into a
                // DateTime of Utc kind.
                TimeSeries.Add(DbUtilities.ToDateTime(date.BarDateTime));

                OpenSeries.Add(double.NaN);
                HighSeries.Add(double.NaN);
                LowSeries.Add(double.NaN);
                CloseSeries.Add(double.NaN);

                VolumeSeries.Add(double.NaN);
                BuyVolumeSeries.Add(double.NaN);
                SellVolumeSeries.Add(double.NaN);
                ATOVolume.Add(double.NaN);

                ValueSeries.Add(double.NaN);
                BuyValueSeries.Add(double.NaN);
                SellValueSeries.Add(double.NaN);
                ATOValue.Add(double.NaN);

                OpenInterestSeries.Add(double.NaN);
            }

            // load bar models
            foreach (BarEntity bar in barEntities)
            {
                TimeSeries.Add(DbUtilities.ToDateTime(bar.BarDateTime));
                
                // A null column becomes NaN, so a gap keeps its slot instead of shifting later
                // bars forward.
                OpenSeries.Add(bar.Open ?? Double.NaN);
                HighSeries.Add(bar.High ?? Double.NaN);
                LowSeries.Add(bar.Low ?? Double.NaN);
                CloseSeries.Add(bar.Close ?? Double.NaN);

                // The long volume, value and interest columns are stored as double, which is exact
                // only up to 2^53.
                VolumeSeries.Add(bar.Volume ?? Double.NaN);
                BuyVolumeSeries.Add(bar.BuyVolume ?? Double.NaN);
                SellVolumeSeries.Add(bar.SellVolume ?? Double.NaN);
                ATOVolume.Add(bar.ATOVolume ?? Double.NaN);

                ValueSeries.Add(bar.Value ?? Double.NaN);
                OpenInterestSeries.Add(bar.OpenInterest ?? Double.NaN);

                BuyValueSeries.Add(bar.BuyValue ?? Double.NaN);
                SellValueSeries.Add(bar.SellValue ?? Double.NaN);
                ATOValue.Add(bar.ATOValue ?? Double.NaN);
            }

            // load forward model that dose not have (o,h,l,c) to save db querying
            foreach (DateEntity date in fwdDateEntities)
            {
                // Forward dates extend only the time axis; no value list grows here.
                TimeSeries.Add(DbUtilities.ToDateTime(date.BarDateTime));
            }

            // adding back and forward counting
            ActualBarBacks = actualNumBack;
            DbBarCount = dbBarsCount;

            Delay = delay;
            Snapshot = snapshot;
        }

        /// <summary>
        /// Clears and then nulls the time and value lists. Any read of them after Dispose throws
        /// NullReferenceException, and so does a second Dispose call, on its first Clear.
        /// </summary>
        public void Dispose()
        {
            TimeSeries.Clear();
            OpenSeries.Clear();
            HighSeries.Clear();
            LowSeries.Clear();
            CloseSeries.Clear();
            VolumeSeries.Clear();
            BuyVolumeSeries.Clear();
            SellVolumeSeries.Clear();
            ATOVolume.Clear();
            ValueSeries.Clear();
            BuyValueSeries.Clear();
            SellValueSeries.Clear();
            ATOValue.Clear();
            OpenInterestSeries.Clear();

            TimeSeries = null;
            OpenSeries = null;
            HighSeries = null;
            LowSeries = null;
            CloseSeries = null;
            VolumeSeries = null;
            BuyVolumeSeries = null;
            SellVolumeSeries = null;
            ATOVolume = null;
            ValueSeries = null;
            BuyValueSeries = null;
            SellValueSeries = null;
            ATOValue = null;
            OpenInterestSeries = null;
        }
    }
}
