/*
 * Shared base for study calculation engines that combine the bar caches of several chart layers.
 * It keeps the chart manager, client and chart given to the constructor and leaves the layer and
 * panel preparation, readiness checks and multi-layer processing to subclasses. The protected
 * helpers keep a StudyCache's TimeSeries and its thirteen value series index-aligned: rows are
 * removed from all of them together, and new times are appended or inserted with NaN in every
 * value series. GetCacheFirstTickFromAllLayers finds the earliest bar index with a real close
 * price in any layer.
 */
using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.ViewModels;
using SelreVel.Studies;
using SelreVel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELNODOR.ChartAdapter
{
    public abstract class AMStudyCalcEngineBase
    {
        protected AMChartManager amChart;
        protected AMChartClient amclient;
        protected SelreVel.Charts.Chart chart;

        public abstract bool PrepareLayerCacheNoNaN(UpdateFlag flag);
        public abstract bool PrepareLayerCacheNoNaN(int layerIdx, UpdateFlag flag);
        public abstract bool PreparePanelCacheNoNaN(ChartPanelViewModel panel, UpdateFlag flag);
        protected abstract void ProcessMultiLayers(int firstTickPrimaryLayer, int curBar);
        public abstract bool ValidateDataIsReady();
        protected abstract bool IsReadyStudyCache(int curBar);
        protected abstract int GetCacheFirstTickPrimarylayer();
        protected abstract List<int> GetNaNIndexFromNonPrimaryCache(List<StudyCache> studyCaches, int startIndex, int endIndex);

        public AMStudyCalcEngineBase(AMChartManager _amChart, AMChartClient _amclient, SelreVel.Charts.Chart _chart)
        {
            amChart = _amChart;
            amclient = _amclient;
            chart = _chart;
        }

        /// <summary>
        /// Returns the smallest index, across all layers, of a non-NaN close. Example: closes [NaN,
        /// NaN, 5] and [NaN, 3] give 2 for the first layer and 1 for the second, so the result is
        /// 1.
        /// </summary>
        protected int GetCacheFirstTickFromAllLayers(List<StudyCache> studyCaches)
        {
            int cacheFirstTickFromAllLayer = int.MaxValue;
            foreach (var cache in studyCaches)
            {
                var closeSeries = cache.CloseSeries;
                // One layer with no close values makes the whole result -1, even if other layers
                // have data.
                if (closeSeries.Count == 0)
                    return -1;

                for (int i = 0; i < closeSeries.Count; i++)
                {
                    // Once any layer has a first tick, later indexes cannot lower the minimum, so
                    // the scan of this layer stops past it.
                    if (cacheFirstTickFromAllLayer != int.MaxValue && i > cacheFirstTickFromAllLayer)
                        break;

                    if (!double.IsNaN(closeSeries[i]))
                    {
                        if (i < cacheFirstTickFromAllLayer)
                        {
                            cacheFirstTickFromAllLayer = i;
                        }

                        break;
                    }
                }
            }

            // Reached when no layer had a non-NaN close.
            if (cacheFirstTickFromAllLayer == int.MaxValue)
                return -1;

            return cacheFirstTickFromAllLayer;
        }

        /// <summary>
        /// Returns a new StudyCacheDynamic built from the given cache rather than the cache itself.
        /// </summary>
        protected StudyCache PrepareStudyCache(StudyCache studyCache)
        {
            return new StudyCacheDynamic(studyCache);
        }

        /// <summary>
        /// Removes the row at nanIdx from every series long enough to have it; shorter series are
        /// skipped instead of throwing, so series that differ in length keep differing.
        /// </summary>
        protected void PruneNaN(StudyCache studyCache, int nanIdx)
        {
            if (studyCache.TimeSeries.Count > nanIdx)
                studyCache.TimeSeries.RemoveAt(nanIdx);
            if (studyCache.HighSeries.Count > nanIdx)
                studyCache.HighSeries.RemoveAt(nanIdx);
            if (studyCache.LowSeries.Count > nanIdx)
                studyCache.LowSeries.RemoveAt(nanIdx);
            if (studyCache.OpenSeries.Count > nanIdx)
                studyCache.OpenSeries.RemoveAt(nanIdx);
            if (studyCache.CloseSeries.Count > nanIdx)
                studyCache.CloseSeries.RemoveAt(nanIdx);
            if (studyCache.BuyVolumeSeries.Count > nanIdx)
                studyCache.BuyVolumeSeries.RemoveAt(nanIdx);
            if (studyCache.SellVolumeSeries.Count > nanIdx)
                studyCache.SellVolumeSeries.RemoveAt(nanIdx);
            if (studyCache.VolumeSeries.Count > nanIdx)
                studyCache.VolumeSeries.RemoveAt(nanIdx);
            if (studyCache.ATOVolumeSeries.Count > nanIdx)
                studyCache.ATOVolumeSeries.RemoveAt(nanIdx);
            if (studyCache.OpenInterestSeries.Count > nanIdx)
                studyCache.OpenInterestSeries.RemoveAt(nanIdx);
            if (studyCache.BuyValueSeries.Count > nanIdx)
                studyCache.BuyValueSeries.RemoveAt(nanIdx);
            if (studyCache.SellValueSeries.Count > nanIdx)
                studyCache.SellValueSeries.RemoveAt(nanIdx);
            if (studyCache.ValueSeries.Count > nanIdx)
                studyCache.ValueSeries.RemoveAt(nanIdx);
            if (studyCache.ATOValueSeries.Count > nanIdx)
                studyCache.ATOValueSeries.RemoveAt(nanIdx);
        }

        protected void MergeTimeSeriesOfMultipleLayer(ChartLayerViewModel layer, StudyCache studyCache)
        {
            try
            {
                //Remove bars first.
                foreach (int barIndex in layer.RemoveTimeSeriesIndexes)
                {
                    PruneNaN(studyCache, barIndex);
                }

                //Then add the new data
                var addTimeSeriesValues = layer.AddTimeSeriesValues;
                if (studyCache.TimeSeries.Count > 0)
                {

                    int insertPos = 0;
                    // Read once before the loop, so times appended during this merge are still
                    // compared with the cache's original last time.
                    DateTime lastDate = studyCache.TimeSeries.Last();

                    foreach (DateTime dt in addTimeSeriesValues)
                    {
                        // Later than every cached time, so it is appended with NaN values.
                        if (dt > lastDate)
                        {
                            AddData(studyCache, dt);
                        }
                        else if (!studyCache.TimeSeries.Contains(dt))
                        {
                            // Times already present are skipped; others go before the first cached
                            // time that is later. The search resumes at insertPos, the row of the
                            // previous insertion, so added times are expected in ascending order.
                            // Example: cached 10:00 and 10:02 with 10:01 added puts 10:01 at index
                            // 1 with NaN values.
                            for (int i = insertPos; i < studyCache.TimeSeries.Count; i++)
                            {
                                insertPos = i;
                                if (studyCache.TimeSeries[i] > dt)
                                {
                                    InsertOrAddData(studyCache, i, dt);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An empty cache receives each time with NaN in every value series, keeping
                    // them aligned with TimeSeries.
                    foreach (DateTime dt in addTimeSeriesValues)
                    {
                        AddData(studyCache, dt);
                    }
                }
            }
            catch(Exception ex)
            {
                // Errors are logged and swallowed, so the cache may be left partly merged.
                AGChartUtils.LogConsole("AMStudyCalcEngine", " MergeTimeSeriesOfMultipleLayer => error:", ex.Message);
            }
            
        }

        /// <summary>
        /// Value series shorter than index are padded with NaN through index, so afterwards each
        /// has a value at index even if it had fallen behind TimeSeries.
        /// </summary>
        protected void InsertOrAddData(StudyCache studyCache, int index, DateTime time)
        {
            try
            {
                studyCache.TimeSeries.Insert(index, time);
                InsertOrAddNan(studyCache.HighSeries, index);
                InsertOrAddNan(studyCache.LowSeries, index);
                InsertOrAddNan(studyCache.OpenSeries, index);
                InsertOrAddNan(studyCache.CloseSeries, index);
                InsertOrAddNan(studyCache.BuyVolumeSeries, index);
                InsertOrAddNan(studyCache.SellVolumeSeries, index);
                InsertOrAddNan(studyCache.VolumeSeries, index);
                InsertOrAddNan(studyCache.ATOVolumeSeries, index);
                InsertOrAddNan(studyCache.OpenInterestSeries, index);
                InsertOrAddNan(studyCache.BuyValueSeries, index);
                InsertOrAddNan(studyCache.SellValueSeries, index);
                InsertOrAddNan(studyCache.ValueSeries, index);
                InsertOrAddNan(studyCache.ATOValueSeries, index);
            }
            catch (Exception ex)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", " InsertOrAddNan => error:", ex.Message);
            }
        }

        protected void InsertOrAddNan(IList<double> dataSeries, int index)
        {
            // Example: a series of 3 values with index 5 is padded with NaN at positions 3, 4 and
            // 5 instead of getting an insert.
            if (dataSeries.Count > index)
            {
                dataSeries.Insert(index, double.NaN);
            }
            else
            {
                FillNaN(dataSeries, index);
            }
        }

        /// <summary>
        /// Appends NaN from the current count through endIndex inclusive; a series already longer
        /// than endIndex is left unchanged.
        /// </summary>
        protected void FillNaN(IList<double> dataSeries, int endIndex)
        {
            for (int i = dataSeries.Count; i <= endIndex; i++)
            {
                dataSeries.Add(double.NaN);
            }
        }

        /// <summary>
        /// Appends one row to every series, so their lengths stay equal only if they were equal
        /// before the call.
        /// </summary>
        protected void AddData(StudyCache studyCache, DateTime time)
        {
            //all cache need to add
            studyCache.TimeSeries.Add(time);
            studyCache.HighSeries.Add(double.NaN);
            studyCache.LowSeries.Add(double.NaN);
            studyCache.OpenSeries.Add(double.NaN);
            studyCache.CloseSeries.Add(double.NaN);
            studyCache.BuyVolumeSeries.Add(double.NaN);
            studyCache.SellVolumeSeries.Add(double.NaN);
            studyCache.VolumeSeries.Add(double.NaN);
            studyCache.ATOVolumeSeries.Add(double.NaN);
            studyCache.OpenInterestSeries.Add(double.NaN);
            studyCache.BuyValueSeries.Add(double.NaN);
            studyCache.SellValueSeries.Add(double.NaN);
            studyCache.ValueSeries.Add(double.NaN);
            studyCache.ATOValueSeries.Add(double.NaN);
        }
    }
}
