/*
 * Computes study values and the gap-free ("NoNaN") time axis and bar indexes for every layer of a
 * chart. For each layer expression it builds a StudyCache: tick/TNS layers use the expression's
 * in-memory cache, and other layers merge a DbStudyCache read from the local SQLite store through
 * a request message found by RT key. It then runs every StudyGroup's Calculate on that cache,
 * copies the times into TimeArrayNoNaN, sets CurBarNoNaN/RefBarNoNaN/ChgBarNoNaN and releases the
 * cache. A full image (validation, then ProcessMultiLayers or a per-layer loop with
 * ApplyMergedCacheInLayer) must run before the single-layer and panel updates, because it fills
 * chart.NaNIndexList, which those updates prune with, and clears IsNewLayer, which the
 * single-layer update waits on.
 */
using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.Studies;
using SelreVel.Utilities;
using SQLiteEntity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Xml.Serialization;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.TimeServices;


namespace ELNODOR.ChartAdapter
{
    /// <summary>
    /// Calcuation engine for non-first tick triggered chart type
    /// </summary>
    public class AMStudyCalcEngineTSE : AMStudyCalcEngineBase
    {
        public AMStudyCalcEngineTSE(AMChartManager _amChart, AMChartClient _amclient, Chart _chart)
            : base(_amChart, _amclient, _chart)
        { }
        /// <summary>
        /// Prepare all layer cache (TimeArrayNoNaN)
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public override bool PrepareLayerCacheNoNaN(UpdateFlag flag)
        {
            // The public full-image entry always reloads the DbStudyCache of every non-tick
            // expression, because isFullImage keeps its default of true.
            return PrepareLayerCacheNoNaNFullImage(flag);
        }
        /// <summary>
        /// isFullImage is false only when the single-layer update falls back here for a
        /// multi-expression layer; then existing DbStudyCache objects are kept, and
        /// PrepareStudyCache fetches one only where it is still null.
        /// </summary>
        private bool PrepareLayerCacheNoNaNFullImage(UpdateFlag flag, bool isFullImage = true)
        {
            // The NaN list is emptied before the Intraday check, so an Intraday call also leaves
            // the chart with no NaN indexes and still returns true.
            this.chart.NaNIndexList.Clear();
            if (flag == UpdateFlag.Intraday)
                return true;

            //AXEDITOR-13662: NaN Process
            try
            {
                // Validation failure returns false with the NaN list already empty and no layer
                // touched.
                if (!ValidateDataIsReady())
                {
                    return false;
                }
                // The primary layer's CurBar is passed on to ProcessMultiLayers.
                int curBar = chart.Layers[chart.PrimaryLayerIndex].CurBar;
                int primaryLayerFirstTick = -1;
                // For a tick/TNS primary, GetCacheFirstTickPrimarylayer returns -1 without
                // touching the database.
                if (chart.IsMultipleLayerOrNaN)
                {
                    //get data from database by using DbStudyCache
                    primaryLayerFirstTick = GetCacheFirstTickPrimarylayer();
                }

                // The multi-layer path runs only when a first non-NaN close was found in the
                // primary; with -1 even a multi-layer chart falls through to the per-layer loop
                // below.
                if (chart.IsMultipleLayerOrNaN && primaryLayerFirstTick != -1)
                    ProcessMultiLayers(primaryLayerFirstTick, curBar);
                else
                {
                    try
                    {
                        string chartID = amChart.ChartID;
                        ChartLayerViewModel primaryLayer = chart.Layers[chart.PrimaryLayerIndex];
                        // The primary layer's bar width is used for the RT key of every layer,
                        // which matches IsReadyStudyCache requiring every layer's BarWidth to
                        // equal the primary's.
                        int bwType = (int)primaryLayer.BarWidth.WidthType;
                        int bwValue = primaryLayer.BarWidth.BarWidth;
                        // Tick/TNS mode is read once from the primary layer and applied to all
                        // layers in this loop.
                        bool isTickLayer = primaryLayer.IsTickOrTNS;

                        for (int i = 0; i < chart.Layers.Count; i++)
                        {
                            //get data from database by using DbStudyCache
                            ChartLayerViewModel layerViewModel = chart.Layers[i];
                            String rtKey = string.Empty;
                            // With more than one expression, each expression's cache is collected
                            // and aligned later in ApplyMergedCacheInLayer instead of being
                            // calculated here.
                            bool mergeRequired = layerViewModel.Expressions.Count > 1;
                            List<StudyCache> mergeStudyCaches = new List<StudyCache>(layerViewModel.Expressions.Count);
                            foreach (ChartExpression expression in layerViewModel.Expressions)
                            {
                                if (!isTickLayer)
                                {
                                    // The RT key is built from chart ID, layer position i, symbol
                                    // and bar width. ValidateDataIsReady builds the same key to
                                    // check that the pulled data is complete.
                                    rtKey = AMStudyCacheState.Instance.RTKey(chartID, i, expression.Instrument.Symbol, bwType, bwValue);
                                    if (isFullImage)
                                        expression.DbStudyCache = GetDbStudyCache(rtKey);
                                }

                                #region Full screen
                                // The non-tick branch can yield null when no DbStudyCache is
                                // found. The single-expression path below then throws, and the
                                // inner catch logs it and returns false.
                                StudyCache studyCache = isTickLayer
                                     ? PrepareStudyCache(expression.StudyCache)
                                     : PrepareStudyCache(expression, rtKey, layerViewModel.CurBar);

                                // continue skips calculation, index setting and release for merged
                                // expressions; ApplyMergedCacheInLayer does all three once every
                                // cache of the layer is collected.
                                if (mergeRequired)
                                {
                                    mergeStudyCaches.Add(studyCache);
                                    continue;
                                }

                                foreach (StudyGroup studyGroup in expression.StudyGroups)
                                {
                                    studyGroup.Calculate(studyCache);
                                }

                                layerViewModel.TimeArrayNoNaN = studyCache.TimeSeries;

                                if (!isTickLayer && studyCache.CloseSeries != null && studyCache.CloseSeries.Count > 0)
                                {
                                    if (!layerViewModel.IsSpecialChartType)
                                    {
                                        // IndexOf gives -1 when the expression's reference time is
                                        // not in the series, and both indexes then become -1.
                                        layerViewModel.CurBarNoNaN =
                                            layerViewModel.RefBarNoNaN = studyCache.TimeSeries.IndexOf(expression.RTRefDateTime);
                                    }
                                    else
                                    {
                                        // Special chart types fall back to the first time after
                                        // the reference time. Example: series [9:00, 9:05, 9:10]
                                        // with reference 9:03 gives index 1.
                                        int tIndex = studyCache.TimeSeries.IndexOf(expression.RTRefDateTime);
                                        if (tIndex < 0)
                                        {
                                            var idex = studyCache.TimeSeries.Where(item => item > expression.RTRefDateTime).FirstOrDefault();
                                            // FirstOrDefault yields DateTime.MinValue when no
                                            // later time exists, so the index falls back to the
                                            // last close. Example: reference 9:20 on the series
                                            // above gives Count-1 = 2.
                                            if (idex != DateTime.MinValue)
                                            {
                                                tIndex = studyCache.TimeSeries.IndexOf(idex);
                                            }
                                            else
                                            {
                                                tIndex = studyCache.CloseSeries.Count - 1;
                                            }
                                        }
                                        layerViewModel.CurBarNoNaN =
                                            layerViewModel.RefBarNoNaN = tIndex;
                                    }
                                }
                                else
                                {
                                    // Tick layers and non-tick caches with no closes keep the
                                    // regular bar indexes unchanged.
                                    layerViewModel.CurBarNoNaN = layerViewModel.CurBar;
                                    layerViewModel.RefBarNoNaN = layerViewModel.RefBar;
                                }
                                // Released only after the study groups and index lookups have
                                // finished reading the cache.
                                studyCache.Release();
                                #endregion
                            }
                            if (mergeRequired)
                            {
                                // Runs after the expression loop, so mergeStudyCaches holds one
                                // entry per expression in expression order, null entries included.
                                ApplyMergedCacheInLayer(layerViewModel, mergeStudyCaches);
                            }
                            // Clearing IsNewLayer unblocks the single-layer update, which refuses
                            // to run while any layer is still new.
                            layerViewModel.IsNewLayer = false;
                            layerViewModel.ChgBarNoNaN = 0;
                        }
                    }
                    catch (Exception err)
                    {
                        // Errors in the per-layer loop are logged with their own message and
                        // reported as false; the outer catch handles validation and the
                        // multi-layer path.
                        AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"Cannot calculate study with non-first tick. Error:", err.Message);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"PrepareLayerCacheNoNaN => error:", err.Message);
                return false;
            }
        }
        /// <summary>
        /// Merge cache to a layer
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="mergedCaches"></param>
        private void ApplyMergedCacheInLayer(ChartLayerViewModel layer, IList<StudyCache> mergedCaches)
        {
            // Every expression needs a non-null cache. Otherwise the layer keeps its previous
            // NoNaN fields, no study is calculated and the collected caches are not released here.
            if (mergedCaches.Count != layer.Expressions.Count || mergedCaches.Contains(null))
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"PrepareLayerCacheNoNaN: Merged cache(s) cannot match all symbol(s)!");
                return;
            }
            //AXEDITOR-11824: Sync data of all cache
            List<DateTime> publicTimeSeries = new List<DateTime>(mergedCaches[0].TimeSeries);
            // Two-pointer merge of ascending series. Example: public [1,3,5] with current [2,3,6]:
            // 1<2 advances, 3>2 inserts 2, 3==3 advances both, 5<6 advances, then 6 is appended,
            // giving [1,2,3,5,6].
            for (int i = 1; i < mergedCaches.Count; i++)
            {
                int pos = 0, index = 0;
                IList<DateTime> currentTS = mergedCaches[i].TimeSeries;
                while (index < currentTS.Count)
                {
                    // Once the public series is exhausted, the rest of the current series is
                    // appended in order.
                    if (pos == publicTimeSeries.Count)
                    {
                        publicTimeSeries.Insert(pos++, currentTS[index++]);
                        continue;
                    }

                    if (publicTimeSeries[pos] == currentTS[index])
                    {
                        ++pos;
                        ++index;
                    }
                    else if (publicTimeSeries[pos] < currentTS[index])
                    {
                        ++pos;
                    }
                    else
                    {
                        // Inserting without advancing pos means the next comparison is against the
                        // just-inserted time, which is smaller than the next current time, so pos
                        // then moves on.
                        publicTimeSeries.Insert(pos, currentTS[index++]);
                    }
                }
            }
            //add empty row to cache which has not enough element count of public time series
            int maxOverItemLength = 0; // expand to parent-data
            foreach (StudyCache cache in mergedCaches)
            {
                int overItemCount = 0; // expand to parent-data
                // Each cache is padded so that position i holds the public time i. Every missing
                // position gets the time plus NaN in all thirteen data series, keeping every
                // series the same length.
                for (int i = 0; i < publicTimeSeries.Count; ++i)
                {
                    if (i >= cache.TimeSeries.Count // Length of cache.TimeSeries < i , check if TimeSeries[i] is element or not
                        || publicTimeSeries[i] != cache.TimeSeries[i])
                    {
                        // With NoGaps, positions past the end of a cache are counted rather than
                        // padded, so trailing times only some symbols have can be cut below.
                        if (i >= cache.TimeSeries.Count && layer.NoGaps)
                        {
                            overItemCount++; // expand to parent-data
                        }
                        else
                        {
                            cache.TimeSeries.Insert(i, publicTimeSeries[i]);
                            cache.HighSeries.Insert(i, Double.NaN);
                            cache.LowSeries.Insert(i, Double.NaN);
                            cache.OpenSeries.Insert(i, Double.NaN);
                            cache.CloseSeries.Insert(i, Double.NaN);
                            cache.VolumeSeries.Insert(i, Double.NaN);
                            cache.BuyVolumeSeries.Insert(i, Double.NaN);
                            cache.SellVolumeSeries.Insert(i, Double.NaN);
                            cache.ATOVolumeSeries.Insert(i, Double.NaN);
                            cache.OpenInterestSeries.Insert(i, Double.NaN);
                            cache.BuyValueSeries.Insert(i, Double.NaN);
                            cache.SellValueSeries.Insert(i, Double.NaN);
                            cache.ValueSeries.Insert(i, Double.NaN);
                            cache.ATOValueSeries.Insert(i, Double.NaN);
                        }
                    }
                }
                if (overItemCount > maxOverItemLength)
                {
                    maxOverItemLength = overItemCount;
                }
            }
            // clear last over item
            if (maxOverItemLength > 0)
            {
                // Cuts the longest missing tail from the public axis and from every series of
                // every cache. Example: public 10 times, caches of 10 and 7 times with NoGaps, so
                // overItemCount 3, summaryIndex 7, and all series end at 7 entries.
                int summaryIndex = publicTimeSeries.Count - maxOverItemLength;
                publicTimeSeries.RemoveRange(summaryIndex, maxOverItemLength);
                foreach (StudyCache cache in mergedCaches)
                {
                    if (cache.TimeSeries.Count > summaryIndex)
                    {
                        ((List<DateTime>)cache.TimeSeries).RemoveRange(summaryIndex, cache.TimeSeries.Count - summaryIndex);
                    }

                    // These are the same thirteen data series padded above, so time and data stay
                    // the same length after trimming.
                    IList<double>[] dataSeries = {
                            cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries,
                            cache.VolumeSeries,
                            cache.BuyVolumeSeries, cache.SellVolumeSeries, cache.ATOVolumeSeries,
                            cache.OpenInterestSeries,
                            cache.ValueSeries, cache.BuyValueSeries, cache.SellValueSeries, cache.ATOValueSeries
                        };
                    foreach (var series in dataSeries)
                    {
                        if (series.Count > summaryIndex)
                        {
                            ((List<double>)series).RemoveRange(summaryIndex, series.Count - summaryIndex);
                        }
                    }

                }
            }
            layer.TimeArrayNoNaN = publicTimeSeries;
            //Get index of Ref Bar from TimeArrayNoNaN
            int refIndex = -1;
            // RefBar is mapped through the regular TimeArray to its time, then to that time's
            // position in the merged axis.
            if(layer.RefBar>-1)
                refIndex = publicTimeSeries.IndexOf(layer.TimeArray[layer.RefBar]);
            // A RefBar of -1 or a time not found in the merged axis falls back to the last merged
            // index.
            layer.RefBarNoNaN = refIndex == -1 ? (publicTimeSeries.Count - 1) : refIndex;
            // CurBarNoNaN follows the reference bar only when BarWindow.RefBarTime is
            // DateTime.MaxValue; otherwise it points at the newest merged bar.
            layer.CurBarNoNaN = layer.BarWindow.RefBarTime == DateTime.MaxValue ? layer.RefBarNoNaN : layer.TimeArrayNoNaN.Count - 1;
            // ChgBarNoNaN is set to the reference index only when the regular ChgBar is positive,
            // else 0.
            layer.ChgBarNoNaN = layer.ChgBar > 0 ? layer.RefBarNoNaN : 0;

            // Caches are paired with expressions by position, which holds because the caller added
            // one cache per expression in expression order.
            for (int i = 0; i < mergedCaches.Count; i++)
            {
                //modify layer.TimeArrayNoNaN
                StudyCache cache = mergedCaches[i];
                foreach (StudyGroup studyGroup in layer.Expressions[i].StudyGroups)
                {
                    studyGroup.Calculate(cache);
                }
                cache.Release();
            }
        }

        /// <summary>
        /// Prepare data for only 1 layer(TimeArrayNoNaN)
        /// </summary>
        /// <param name="layerIdx"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public override bool PrepareLayerCacheNoNaN(int layerIdx, UpdateFlag flag)
        {
            // Unlike the full-image path, an Intraday call here returns true without touching the
            // NaN list.
            if (flag == UpdateFlag.Intraday)
                return true;
            //AXEDITOR-13662: NaN Process
            try
            {
                //Prevent send update layer immediately, sometimes the app get stucked because of this.
                if (chart.Layers.Count(layer => layer.IsNewLayer) > 0)
                {
                    // Returns false while any layer still waits for its full image, so no layer
                    // update is sent before ProcessMultiLayers or the per-layer loop has set up
                    // the NoNaN fields.
                    AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"PrepareLayerCacheNoNaN => ChartID:", amChart.ChartID, " skip sending update layer:", layerIdx, @", some layer still wait for image");
                    return false;
                }
                ChartLayerViewModel layer = chart.Layers[layerIdx];
                // A multi-expression layer recomputes the whole chart without reloading database
                // caches. This also clears and rebuilds chart.NaNIndexList.
                if (layer.Expressions.Count > 1)
                {
                    return PrepareLayerCacheNoNaNFullImage(flag, false);
                }

                // Index of the bar before the current gap-free bar; this is the bar checked for a
                // new NaN gap.
                int curBarNoNaN = layer.CurBarNoNaN - 1;

                ChartLayerViewModel primaryLayer = chart.Layers[chart.PrimaryLayerIndex];
                BarWidthVal.BarWidthType bwType = primaryLayer.BarWidth.WidthType;
                int bwValue = primaryLayer.BarWidth.BarWidth;
                bool isTickLayer = layer.IsTickOrTNS;
                String rtKey = "";
                //Check new NaN index
                if (!chart.IsMultipleLayerOrNaN || (chart.Layers.Count > 1 && layerIdx == chart.PrimaryLayerIndex))
                {
                    // The check runs only for a single-layer or non-NaN chart, or for the primary
                    // layer of a multi-layer chart. It is skipped for a negative index, for an
                    // index already recorded, or when the primary has no expression.
                    if (curBarNoNaN >= 0 && !chart.NaNIndexList.Contains(curBarNoNaN) && primaryLayer.Expressions.Count > 0)
                    {
                        if (!isTickLayer)
                        {
                            rtKey = AMStudyCacheState.Instance.RTKey(amChart.ChartID, primaryLayer.LayerIndex, primaryLayer.Expressions[0].Instrument.Symbol, (int)bwType, bwValue);
                        }
                        StudyCache studyCache = isTickLayer
                                    ? PrepareStudyCache(primaryLayer.Expressions[0].StudyCache)
                                    : PrepareStudyCache(primaryLayer.Expressions[0], rtKey, primaryLayer.CurBar);
                        IList<double> closeSeries = studyCache.CloseSeries;
                        // The index must exist in the close series and be at least 2, so the
                        // previous bar can be read.
                        if (closeSeries != null && closeSeries.Count > curBarNoNaN && curBarNoNaN > 1)
                        {
                            bool prevBarNeedNaN = closeSeries.Count > (curBarNoNaN - 2) ? double.IsNaN(closeSeries[curBarNoNaN - 1]) : false;
                            // Only the first NaN bar of a run is recorded, meaning the bar before
                            // it must not be NaN. Inserting at the front keeps the newest index
                            // first, like the descending list ProcessMultiLayers builds.
                            if (double.IsNaN(closeSeries[curBarNoNaN]) && !prevBarNeedNaN)
                            {
                                chart.NaNIndexList.Insert(0, curBarNoNaN);
                            }

                            //Update other layers
                            foreach (ChartLayerViewModel nonPrimaryLayer in chart.Layers.Where(item => !(item.LayerIndex == chart.PrimaryLayerIndex)).ToList())
                            {
                                // Whenever the close series is long enough, every non-primary
                                // layer is sent an update through amChart.SendLayerUpdate, whether
                                // or not a new NaN index was added.
                                amChart.SendLayerUpdate(nonPrimaryLayer.LayerIndex, flag);
                            }
                        }
                        studyCache.Release();
                    }
                }
                
                foreach (ChartExpression expression in layer.Expressions)
                {
                    // Only expressions flagged NeedCalculate are processed, and the flag is
                    // cleared after each one, so an expression is recalculated once per request.
                    if (expression.NeedCalculate)
                    {
                        //get data from database by using DbStudyCache
                        String instrSymbol = expression.Instrument.Symbol;
                        // The key uses this layer's index but the primary layer's bar width, as in
                        // the full-image path.
                        rtKey = AMStudyCacheState.Instance.RTKey(amChart.ChartID, layerIdx, instrSymbol, (int)bwType, bwValue);
                        StudyCache studyCache_ = isTickLayer
                            ? PrepareStudyCache(expression.StudyCache)
                            : PrepareStudyCache(expression, rtKey, layer.CurBar);

                        for (int i = 0; i < expression.StudyGroups.Count; i++)
                        {
                            expression.StudyGroups[i].Calculate(studyCache_);
                        }

                        if (!isTickLayer)
                        {
                            // Non-primary layers are aligned to the primary's time axis before
                            // pruning, so NaN indexes taken from the primary land on the same
                            // positions.
                            if (layerIdx != chart.PrimaryLayerIndex)
                            {
                                //update TimeArray of study cache
                                MergeTimeSeriesOfMultipleLayer(layer, studyCache_);
                            }

                            // Each recorded NaN index is pruned from the cache before the
                            // reference time is looked up, so the index found already excludes the
                            // gaps.
                            foreach (int nanIdx in chart.NaNIndexList)
                            {
                                PruneNaN(studyCache_, nanIdx);
                            }
                            int newRefBarIndex = studyCache_.TimeSeries.IndexOf(expression.RTRefDateTime);
                            
                            if (layer.IsSpecialChartType)
                            {
                                // Same fallback as the full image: the first later time, or the
                                // last close when none exists.
                                if (newRefBarIndex < 0)
                                {
                                    var idex = studyCache_.TimeSeries.Where(item => item > expression.RTRefDateTime).FirstOrDefault();
                                    if (idex != DateTime.MinValue)
                                    {
                                        newRefBarIndex = studyCache_.TimeSeries.IndexOf(idex);
                                    }
                                    else
                                    {
                                        newRefBarIndex = studyCache_.CloseSeries.Count - 1;
                                    }
                                }

                                layer.CurBarNoNaN = layer.RefBarNoNaN = newRefBarIndex;
                                // Integer halving of the current index. Example: CurBarNoNaN 9
                                // gives ChgBarNoNaN 4.
                                layer.ChgBarNoNaN = layer.CurBarNoNaN / 2;
                            }
                            else
                            {
                                // For normal charts all three indexes equal the reference
                                // position, which is -1 when the reference time is absent.
                                layer.ChgBarNoNaN = layer.CurBarNoNaN =
                                    layer.RefBarNoNaN = newRefBarIndex;
                            }

                            // A non-primary layer whose current bar differs from the primary takes
                            // the primary's indexes. With TSEDelay it keeps the smaller of its own
                            // and the primary's change bar.
                            if (layer.LayerIndex != chart.PrimaryLayerIndex && layer.CurBarNoNaN != primaryLayer.CurBarNoNaN)
                            {
                                layer.CurBarNoNaN = primaryLayer.CurBarNoNaN;
                                layer.RefBarNoNaN = primaryLayer.RefBarNoNaN;
                                layer.ChgBarNoNaN = !amChart.TSEDelay ? primaryLayer.ChgBarNoNaN : Math.Min(layer.ChgBarNoNaN, primaryLayer.ChgBarNoNaN);
                            }

                            // A new list is filled from the cache's times before the cache is
                            // released below.
                            layer.TimeArrayNoNaN = new List<DateTime>();
                            foreach (DateTime item in studyCache_.TimeSeries)
                            {
                                layer.TimeArrayNoNaN.Add(item);
                            }
                        }
                        else
                        {
                            // Tick layers keep the regular bar indexes and take the cache's time
                            // series directly; special chart types get a change bar of 0.
                            layer.ChgBarNoNaN = layer.IsSpecialChartType ? 0 : layer.ChgBar;
                            layer.CurBarNoNaN = layer.CurBar;
                            layer.RefBarNoNaN = layer.RefBar;
                            layer.TimeArrayNoNaN = studyCache_.TimeSeries;
                        }
                        studyCache_.Release();
                        expression.NeedCalculate = false;
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @" PrepareLayerCacheNoNaN => layer:", layerIdx, @", error:", err.Message);
                return false;
            }
        }
        /// <summary>
        /// Prepare data for panel (TimeArrayNoNaN)
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public override bool PreparePanelCacheNoNaN(ChartPanelViewModel panel, UpdateFlag flag)
        {
            ChartLayerViewModel layer = panel.LayerViewModel;
            // Full-image updates are answered with true without work; the panel path handles other
            // flags.
            if (flag == UpdateFlag.FullImage)
                return true;
            //AXEDITOR-13662: NaN Process
            try
            {
                // IsReadyStudyCache(int) checks every layer of the chart against the primary's bar
                // width, not just this panel's layer; any failure returns false.
                if (layer.Expressions.Count > 0
                    && IsReadyStudyCache(layer.CurBar))
                {
                    //True => Get single cache data from ChartExpression
                    foreach (ChartExpression expression in layer.Expressions)
                    {
                        // Unlike the layer path, the RT key here uses the panel layer's own bar
                        // width.
                        BarWidthVal.BarWidthType bwType = layer.BarWidth.WidthType;
                        int bwValue = layer.BarWidth.BarWidth;
                        String rtKey = string.Empty;
                        bool isTickLayer = layer.IsTickOrTNS;
                        if (!isTickLayer)
                        {
                            rtKey = AMStudyCacheState.Instance.RTKey(amChart.ChartID, layer.LayerIndex, expression.Instrument.Symbol, (int)bwType, bwValue);
                        }
                        StudyCache preparedCache = isTickLayer ? PrepareStudyCache(expression.StudyCache) : PrepareStudyCache(expression, rtKey, layer.CurBar);

                        // Normal charts are aligned to the primary's time axis when not primary,
                        // then pruned. All three indexes take the reference position clamped so
                        // that -1 or 0 becomes 0.
                        if (!layer.IsSpecialChartType)
                        {
                            for (int i = 0; i < expression.StudyGroups.Count; i++)
                            {
                                expression.StudyGroups[i].Calculate(preparedCache);
                            }
                            if (layer.LayerIndex != chart.PrimaryLayerIndex)
                            {
                                MergeTimeSeriesOfMultipleLayer(layer, preparedCache);
                            }

                            foreach (int nanIndex in chart.NaNIndexList)
                            {
                                PruneNaN(preparedCache, nanIndex);
                            }
                            int newRefBarIndex = preparedCache.TimeSeries.IndexOf(expression.RTRefDateTime);
                            layer.RefBarNoNaN = layer.ChgBarNoNaN = layer.CurBarNoNaN = newRefBarIndex > 0 ? newRefBarIndex : 0;
                            layer.TimeArrayNoNaN = new List<DateTime>();
                            foreach (DateTime item in preparedCache.TimeSeries)
                            {
                                layer.TimeArrayNoNaN.Add(item);
                            }
                        }
                        else
                        {
                            // Special chart types are pruned without time alignment. ChgBarNoNaN
                            // is always 0 here because this branch runs only when
                            // IsSpecialChartType is true.
                            for (int i = 0; i < expression.StudyGroups.Count; i++)
                            {
                                expression.StudyGroups[i].Calculate(preparedCache);
                            }

                            foreach (int nanIndex in chart.NaNIndexList)
                            {
                                PruneNaN(preparedCache, nanIndex);
                            }
                            int newRefBarIndex = preparedCache.TimeSeries.IndexOf(expression.RTRefDateTime);
                            layer.ChgBarNoNaN = layer.IsSpecialChartType ? 0 : newRefBarIndex;
                            layer.RefBarNoNaN = layer.CurBarNoNaN = newRefBarIndex > 0 ? newRefBarIndex : 0;
                            layer.TimeArrayNoNaN = new List<DateTime>();
                            foreach (DateTime item in preparedCache.TimeSeries)
                            {
                                layer.TimeArrayNoNaN.Add(item);
                            }
                        }
                        // Each expression overwrites the layer's NoNaN fields, so with several
                        // expressions the last one decides them.
                        preparedCache.Release();
                    }
                }
                else return false;
                return true;
            }
            catch (Exception err)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"PreparePanelCacheNoNaN => layer:", panel.LayerViewModel.LayerIndex, @", error:", err.Message);
                return false;
            }
        }

        /// <summary>
        /// Aligns every non-primary layer to the primary's time axis, collects NaN indexes from the
        /// primary and from the other layers, prunes each layer's cache with them, then calculates.
        /// Only the first expression of every layer is used.
        /// </summary>
        protected override void ProcessMultiLayers(int firstTickPrimaryLayer, int curBar)
        {
            try
            {
                ChartLayerViewModel primaryChartLayer = chart.Layers[chart.PrimaryLayerIndex];
                BarWidthVal.BarWidthType bwType = primaryChartLayer.BarWidth.WidthType;
                int bwValue = primaryChartLayer.BarWidth.BarWidth;
                bool isTickChart = primaryChartLayer.IsTickOrTNS;
                List<ChartLayerViewModel> nonPrimaryChartLayers = chart.Layers.Where(item => !(item.LayerIndex == chart.PrimaryLayerIndex)).ToList();

                //Check new data for multiple exchange
                String rtKey = "";
                if (!isTickChart)
                {
                    // The primary's database cache is reloaded here even though
                    // GetCacheFirstTickPrimarylayer loaded it just before.
                    rtKey = AMStudyCacheState.Instance.RTKey(amChart.ChartID, primaryChartLayer.LayerIndex, primaryChartLayer.Expressions[0].Instrument.Symbol, (int)bwType, bwValue);
                    primaryChartLayer.Expressions[0].DbStudyCache = GetDbStudyCache(rtKey);
                }
                StudyCache primaryTimeSeriesCache = isTickChart
                                    ? PrepareStudyCache(primaryChartLayer.Expressions[0].StudyCache)
                                    : PrepareStudyCache(primaryChartLayer.Expressions[0], rtKey, primaryChartLayer.CurBar);

                // Both indexes take the reference time's position in the unpruned primary series;
                // pruning shifts them below.
                primaryChartLayer.CurBarNoNaN =
                    primaryChartLayer.RefBarNoNaN = primaryTimeSeriesCache.TimeSeries.IndexOf(primaryChartLayer.Expressions[0].RTRefDateTime);

                primaryChartLayer.ChgBarNoNaN = 0;
                IList<DateTime> primaryTimeSeries = primaryTimeSeriesCache.TimeSeries;

                //Get Time Series from all layers
                Dictionary<int, StudyCache> multiTimeSeriesCache = new Dictionary<int, StudyCache>();
                //Add Time Series from Primary Cache
                multiTimeSeriesCache.Add(primaryChartLayer.LayerIndex, primaryTimeSeriesCache);

                foreach (ChartLayerViewModel nonPrimaryLayer in nonPrimaryChartLayers)
                {
                    //Get Time Series of current Cache
                    if (!isTickChart)
                    {
                        rtKey = AMStudyCacheState.Instance.RTKey(amChart.ChartID, nonPrimaryLayer.LayerIndex, nonPrimaryLayer.Expressions[0].Instrument.Symbol, (int)bwType, bwValue);
                        nonPrimaryLayer.Expressions[0].DbStudyCache = GetDbStudyCache(rtKey);
                    }
                    StudyCache currentCache = isTickChart
                                ? PrepareStudyCache(nonPrimaryLayer.Expressions[0].StudyCache)
                                : PrepareStudyCache(nonPrimaryLayer.Expressions[0], rtKey, nonPrimaryLayer.CurBar);

                    IList<DateTime> timeSeriesCache = currentCache.TimeSeries;

                    #region Get remove/add time series index for later calculation

                    // Stored on the layer before MergeTimeSeriesOfMultipleLayer runs. Example:
                    // primary [1,2,3], layer [2,4] gives RemoveTimeSeriesIndexes [1] (the position
                    // of 4) and AddTimeSeriesValues [1,3]. Removals are ordered from highest index
                    // down.
                    nonPrimaryLayer.RemoveTimeSeriesIndexes = timeSeriesCache.Where(item => !primaryTimeSeries.Contains(item))
                                                                .Select(item => timeSeriesCache.IndexOf(item))
                                                                .OrderByDescending(index => index).Select(index => index).ToList();
                    nonPrimaryLayer.AddTimeSeriesValues = primaryTimeSeries.Where(item => !timeSeriesCache.Contains(item)).ToList();
                    #endregion
                    MergeTimeSeriesOfMultipleLayer(nonPrimaryLayer, currentCache);
                    // Every non-primary layer starts with the primary's unpruned indexes; all
                    // layers are shifted together after pruning.
                    nonPrimaryLayer.CurBarNoNaN = primaryChartLayer.CurBarNoNaN;
                    nonPrimaryLayer.ChgBarNoNaN = primaryChartLayer.ChgBarNoNaN;
                    nonPrimaryLayer.RefBarNoNaN = primaryChartLayer.RefBarNoNaN;
                    // The dictionary is keyed by LayerIndex but read below by position in
                    // chart.Layers, so the two must agree for every layer.
                    multiTimeSeriesCache.Add(nonPrimaryLayer.LayerIndex, currentCache);
                }

                // Taken after every layer's ChgBarNoNaN has been set above and before pruning.
                int minChgBar = chart.Layers.Select(layer => layer.ChgBarNoNaN).Min();

                //Set up NaN index to prune data from Non-primary cache
                chart.NaNIndexList = GetNaNIndexFromPrimaryCache(primaryTimeSeriesCache, firstTickPrimaryLayer, primaryChartLayer.CurBarNoNaN);//AXEDITOR-18030: NaN calculation

                // The NaN list from the primary (first tick to CurBarNoNaN) is already in place.
                // Caches of all layers, primary included, are passed to
                // GetCacheFirstTickFromAllLayers.
                List<StudyCache> studyCaches = multiTimeSeriesCache.Select(item => item.Value).ToList();
                int nonPrimaryFirstTick = GetCacheFirstTickFromAllLayers(studyCaches);

                // When the all-layer first tick differs from the primary's, the bars from it up to
                // just before the primary's first tick are checked against the non-primary closes.
                // The merged list is deduplicated and sorted from highest index down.
                if (nonPrimaryFirstTick != firstTickPrimaryLayer)
                {
                    List<StudyCache> studyCachesExceptPrimary = multiTimeSeriesCache.Where(item => item.Key != chart.PrimaryLayerIndex).Select(item => item.Value).ToList();
                    List<int> appendIndexes = GetNaNIndexFromNonPrimaryCache(studyCachesExceptPrimary, nonPrimaryFirstTick, firstTickPrimaryLayer - 1);
                    chart.NaNIndexList.AddRange(appendIndexes);
                    chart.NaNIndexList = chart.NaNIndexList.Distinct().OrderByDescending(index => index).Select(index => index).ToList();
                }
                
                // Every pruned index shifts the indexes down by one. Example: CurBarNoNaN 100 with
                // 3 NaN indexes becomes 97, and a RefBarNoNaN of 0 stays 0.
                int tmpViewCntNaN = chart.NaNIndexList.Count;
                for (int layerIndex = 0; layerIndex < chart.Layers.Count; layerIndex++)
                {
                    //prune all layers by using NaN Index 
                    ChartLayerViewModel layer = chart.Layers[layerIndex];
                    StudyCache preparedCache = multiTimeSeriesCache[layerIndex];
                    foreach (int nanIndex in chart.NaNIndexList)
                    {
                        PruneNaN(preparedCache, nanIndex);
                    }

                    if (layerIndex != chart.PrimaryLayerIndex)
                    {
                        layer.CurBarNoNaN = layer.CurBarNoNaN - tmpViewCntNaN;
                        layer.RefBarNoNaN = layer.RefBarNoNaN > 0 ? layer.RefBarNoNaN - tmpViewCntNaN : 0;
                    }
                    else
                    {
                        //AXEDITOR-11152: Set again to sure that value is correct.
                        layer.CurBarNoNaN = layer.CurBarNoNaN - tmpViewCntNaN;
                        layer.RefBarNoNaN = layer.RefBarNoNaN > 0 ? layer.RefBarNoNaN - tmpViewCntNaN : 0;
                    }
                    
                    // The shared minimum change bar is shifted the same way, or set to 0 when it
                    // is not positive.
                    layer.ChgBarNoNaN = minChgBar > 0 ? minChgBar - tmpViewCntNaN : 0;
                    layer.TimeArrayNoNaN = new List<DateTime>();
                    foreach (DateTime item in preparedCache.TimeSeries)
                    {
                        layer.TimeArrayNoNaN.Add(item);
                    }
                    // Studies run on the pruned cache, so they see the same gap-free series as
                    // TimeArrayNoNaN.
                    for (int i = 0; i < layer.Expressions[0].StudyGroups.Count; i++)
                    {
                        layer.Expressions[0].StudyGroups[i].Calculate(preparedCache);
                    }
                    // Clearing IsNewLayer here lets later single-layer updates proceed.
                    layer.IsNewLayer = false;
                }

                // Every cache built above, primary included, is released once all layers are done.
                foreach (KeyValuePair<int, StudyCache> pair in multiTimeSeriesCache)
                {
                    pair.Value.Release();
                }
                multiTimeSeriesCache.Clear();
            }
            catch (Exception err)
            {
                // Errors are logged and swallowed, so the full-image caller still returns true
                // after a failure here.
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @" ProcessMultiExchanges => error:", err.Message);
            }
        }

        /// <summary>
        /// Checks run in order and the first failure logs and returns false: no layer without
        /// expressions, every instrument and its InstData present, complete pulled data for
        /// non-tick charts, enough bars on multi-layer charts, and ready study caches.
        /// </summary>
        public override bool ValidateDataIsReady()
        {
            //1) Issue empty expression
            if (chart.Layers.Where(layer => layer.Expressions.Count == 0).Count() > 0)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", "ValidateDataIsReady => Found empty expression.");
                return false;
            }
            //2) Issue empty instrument
            foreach (ChartLayerViewModel layer in chart.Layers)
            {
                foreach (ChartExpression expr in layer.Expressions)
                {
                    if (expr.Instrument == null || expr.Instrument.InstData == null)
                    {
                        AGChartUtils.LogConsole("AMStudyCalcEngineTSE", "ValidateDataIsReady => Found empty instrument.");
                        return false;
                    }
                }
            }
            //Time first tick layer
            String chartID = amChart.ChartID;

            //Time non-first tick layer
            ChartLayerViewModel primaryLayer = chart.Layers[chart.PrimaryLayerIndex];
            BarWidthVal.BarWidthType bwType = primaryLayer.BarWidth.WidthType;
            int bwValue = primaryLayer.BarWidth.BarWidth;
            // For a non-tick primary, every expression of every layer must report complete data
            // for its RT key. Both loops stop at the first incomplete one.
            if (!primaryLayer.IsTickOrTNS)
            {
                bool recievedPulledData = true;
                for (int i = 0; i < chart.Layers.Count; i++)
                {
                    foreach (ChartExpression expression in chart.Layers[i].Expressions)
                    {
                        String instrSymbol = expression.Instrument.Symbol;
                        String rtKey = AMStudyCacheState.Instance.RTKey(chartID, i, instrSymbol, (int)bwType, bwValue);
                        //Check = StudyRequestMessageState if all required data for CacheDB is gotten
                        recievedPulledData = AMStudyCacheState.Instance.IsDataComplete(rtKey);
                        if (!recievedPulledData)
                            break;
                    }
                    if (!recievedPulledData)
                        break;
                }
                //Check other data can be gotten from database
                if (!recievedPulledData)
                {
                    AGChartUtils.LogConsole("AMStudyCalcEngineTSE", "ValidateDataIsReady => Data from database are not complete.");
                    return false;
                }
            }
            //CheckDBCache == false Issue: TimeArray.Count < requested bars
            if (chart.Layers.Count > 1)
            {
                // Every layer needs CurBar of at least BarsBack-1. Example: BarsBack 200 requires
                // CurBar 199, and 198 fails.
                List<int> gotIncompletedDataLayers = chart.Layers.Where(layer => (layer.CurBar < (layer.BarWindow.BarsBack - 1))).Select(layer => layer.LayerIndex).ToList();
                if (gotIncompletedDataLayers.Count > 0)
                {
                    AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"ValidateDataIsReady => Bar backs are not enough");
                    foreach (int layerIndex in gotIncompletedDataLayers)
                    {
                        AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"- layer:", layerIndex, @", receivedBarback:", chart.Layers[layerIndex].CurBar, " requestBarBack:", chart.Layers[layerIndex].BarWindow.BarsBack);
                    }
                    return false;
                }
            }

            // The primary's CurBar is the length every non-tick cache must reach.
            int curBar = chart.Layers[chart.PrimaryLayerIndex].CurBar;
            if (!IsReadyStudyCache(curBar))
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineTSE", @"ValidateDataIsReady => ChartID:", amChart.ChartID, " StudyCache is not ready.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every layer must have a BarWidth equal to the primary's, and each must pass the
        /// per-layer check; the first mismatch returns false.
        /// </summary>
        protected override bool IsReadyStudyCache(int curBar)
        {
            BarWidthVal barWidth = chart.Layers[chart.PrimaryLayerIndex].BarWidth;
            foreach (ChartLayerViewModel layer in chart.Layers)
            {
                if (!layer.BarWidth.Equals(barWidth))
                {
                    AGChartUtils.LogConsole("AMStudyCalcEngineTSE", "IsReadyStudyCache => Bar width type is not the same as primary layer:", barWidth.ToString());
                    return false;
                }

                if (!IsReadyStudyCache(layer, curBar))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A layer needs at least one expression, and each expression a StudyCache. Non-tick layers
        /// also need a non-empty time series of at least curBar entries and all thirteen data
        /// series present; tick layers only need the cache.
        /// </summary>
        private bool IsReadyStudyCache(ChartLayerViewModel layer, int curBar)
        {
            if (layer.Expressions.Count == 0)
                return false;

            foreach (ChartExpression expression in layer.Expressions)
            {
                StudyCache cache = expression.StudyCache;
                if (cache == null)
                    return false;

                if (!layer.IsTickOrTNS)
                {
                    if (cache.TimeSeries == null || cache.TimeSeries.Count == 0 || cache.TimeSeries.Count < curBar)
                        return false;

                    if (cache.HighSeries == null)
                        return false;
                    if (cache.LowSeries == null)
                        return false;
                    if (cache.OpenSeries == null)
                        return false;
                    if (cache.CloseSeries == null)
                        return false;
                    if (cache.BuyVolumeSeries == null)
                        return false;
                    if (cache.SellVolumeSeries == null)
                        return false;
                    if (cache.VolumeSeries == null)
                        return false;
                    if (cache.ATOVolumeSeries == null)
                        return false;
                    if (cache.OpenInterestSeries == null)
                        return false;
                    if (cache.BuyValueSeries == null)
                        return false;
                    if (cache.SellValueSeries == null)
                        return false;
                    if (cache.ValueSeries == null)
                        return false;
                    if (cache.ATOValueSeries == null)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tries the primary's expressions in order until one has a non-NaN close and returns that
        /// index. It returns -1 for a tick/TNS primary or when every close is NaN, and refreshes
        /// each tried expression's DbStudyCache on the way.
        /// </summary>
        protected override int GetCacheFirstTickPrimarylayer()
        {
            int firstTickBar = -1;
            ChartLayerViewModel primaryLayer = chart.Layers[chart.PrimaryLayerIndex];
            if (!primaryLayer.IsTickOrTNS)
            {
                ChartExpressionCollection exprCol = primaryLayer.Expressions;
                int cnt = exprCol.Count;
                for (int j = 0; j < cnt && firstTickBar == -1; j++)
                {
                    string rtKey = AMStudyCacheState.Instance.RTKey(amChart.ChartID, primaryLayer.LayerIndex,
                            exprCol[j].Symbol, (int)primaryLayer.BarWidth.WidthType, primaryLayer.BarWidth.BarWidth);
                    exprCol[j].DbStudyCache = GetDbStudyCache(rtKey);
                    StudyCache primaryTimeSeriesCache = PrepareStudyCache(primaryLayer.Expressions[j], rtKey, primaryLayer.CurBar);

                    IList<double> closeSeries = primaryTimeSeriesCache.CloseSeries;
                    for (int i = 0; i < closeSeries.Count; i++)
                    {
                        if (!Double.IsNaN(closeSeries[i]))
                        {
                            firstTickBar = i;
                            break;
                        }
                    }
                }
            }
            return firstTickBar;
        }

        /// <summary>
        /// Walks from endIndex down to startIndex, so the list is highest index first. A bar is a
        /// candidate when it lies past the last close or its close is NaN.
        /// </summary>
        private List<int> GetNaNIndexFromPrimaryCache(StudyCache primaryCache, int startIndex, int endIndex)
        {
            List<int> nanIndexes = new List<int>();
            int primaryLayerIndex = chart.PrimaryLayerIndex;
            IList<DateTime> primaryTimeSeries = primaryCache.TimeSeries;
            BarWidthVal primaryBarWidth = chart.Layers[primaryLayerIndex].BarWidth;
            TimeKeeper timeKeeper = amclient.Client.CoreMain.TimeKeeper;
            IList<double> closeSeries = primaryCache.CloseSeries;
            int closeSeriesLatestIndex = closeSeries.Count - 1;
            for (int i = endIndex; i >= startIndex; i--)
            {
                if (i > closeSeriesLatestIndex || Double.IsNaN(closeSeries[i]))
                {
                    if (primaryBarWidth.BarWidth > 0)
                    {
                        if (primaryBarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE)
                        {
                            // Minute bars are recorded only once the bar has ended. Example: a
                            // 5-minute bar at 10:00 with UtcNow 10:03 is skipped, and with 10:06
                            // it is added.
                            if (primaryTimeSeries[i].AddMinutes(primaryBarWidth.BarWidth) <= timeKeeper.UtcNow) // If is the latest non-gap interval
                            {
                                nanIndexes.Add(i);
                                continue;
                            }
                            continue;
                        }
                        else if (primaryBarWidth.WidthType == BarWidthVal.BarWidthType.DAILY)
                        {
                            // Daily bars whose span reaches past today's UTC date are skipped;
                            // earlier daily bars, other bar types and non-positive widths fall
                            // through and are added.
                            if (primaryTimeSeries[i].AddDays(primaryBarWidth.BarWidth) > timeKeeper.UtcNow.Date) // If is the latest non-gap interval
                            {
                                continue;
                            }
                        }
                    }
                    nanIndexes.Add(i);
                    continue;
                }
            }
            return nanIndexes;
        }

        /// <summary>
        /// Loads the DbStudyCache lazily on first use; returns null when no database cache exists,
        /// otherwise the expression's merged cache for the given current bar.
        /// </summary>
        private StudyCache PrepareStudyCache(ChartExpression expression, String rtKey, int layerCurbar)
        {
            if (expression.DbStudyCache == null)
            {
                expression.DbStudyCache = GetDbStudyCache(rtKey);
            }
            StudyCache cache = null;
            if (expression.DbStudyCache != null)
            {
                cache = expression.MergeStudyCache(layerCurbar);
            }
            return cache;
        }
        private DbStudyCache GetDbStudyCache(String rtKey)
        {
            // Returns null when no request message is stored for the RT key.
            TSSRequestMessage oldMsg = AMStudyCacheState.Instance.GetRequestMsgFromRTKey(rtKey);
            DbStudyCache dbStudyCache = null;
            if (oldMsg != null)
            {
                GetBarsRequestMessage msg = oldMsg as GetBarsRequestMessage;
                // ActualNumFwd is reset on the stored message itself before querying the local
                // SQLite cache with it.
                msg.ActualNumFwd = 0;
                dbStudyCache = amclient.SQLiteMgr.QueryLocalDBStudyCache(msg, false, true, true);
                // When the message's error code is -10006 and the query found nothing, an empty
                // cache built from the message's Delay and Snapshot is returned instead of null.
                if ((int)msg.ResponseTSSErrCode == -10006
                    && dbStudyCache == null)
                {
                    dbStudyCache = new DbStudyCache(msg.Delay, msg.Snapshot);
                }
            }
            return dbStudyCache;
        }
        /// <summary>
        /// Get NaN index from difference between non_primary and primary layer
        /// </summary>
        /// <param name="studyCaches"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        protected override List<int> GetNaNIndexFromNonPrimaryCache(List<StudyCache> studyCaches, int startIndex, int endIndex)
        {
            // An empty list is returned when no caches are given.
            List<int> nanIndexes = new List<int>();
            if (studyCaches.Count > 0)
            {
                // Times come from the primary layer's first-expression DbStudyCache, and the bar
                // width from the layer at position 0 of the layer list.
                IList<DateTime> primaryTimeSeries = chart.Layers[chart.PrimaryLayerIndex].Expressions[0].DbStudyCache.TimeSeries;
                BarWidthVal primaryBarWidth = chart.Layers[0].BarWidth;
                TimeKeeper timeKeeper = amclient.Client.CoreMain.TimeKeeper;
                List<IList<double>> closeSeriesList = studyCaches.Select(item => item.CloseSeries).ToList();
                for (int i = endIndex; i >= startIndex; i--)
                {
                    // A bar is a candidate only when no given cache has a non-NaN close at that
                    // index; a series too short to reach it counts as NaN. The same minute and
                    // daily time filters as for the primary then decide inclusion.
                    if (closeSeriesList.Where(closeSeries => closeSeries.Count > i && !double.IsNaN(closeSeries[i])).Count() == 0)
                    {
                        if (primaryBarWidth.BarWidth > 0)
                        {
                            if (primaryBarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE)
                            {
                                if (primaryTimeSeries[i].AddMinutes(primaryBarWidth.BarWidth) <= timeKeeper.UtcNow) // If is the latest non-gap interval
                                {
                                    nanIndexes.Add(i);
                                    continue;
                                }
                                continue;
                            }
                            else if (primaryBarWidth.WidthType == BarWidthVal.BarWidthType.DAILY)
                            {
                                if (primaryTimeSeries[i].AddDays(primaryBarWidth.BarWidth) > timeKeeper.UtcNow.Date) // If is the latest non-gap interval
                                {
                                    continue;
                                }
                            }
                        }
                        nanIndexes.Add(i);
                        continue;
                    }
                }
            }
            return nanIndexes;
        }
    }
}
