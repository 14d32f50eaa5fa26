/*
 * Calculates study values for a chart's layers on price series from which missing bars (NaN
 * closes) are removed, and sets the layers' "NoNaN" bar indexes and time arrays to match the
 * pruned series. A full pass, PrepareLayerCacheNoNaN(flag), first checks readiness through
 * ValidateDataIsReady and IsReadyStudyCache. For a multi-layer or NaN chart whose primary layer
 * has a real close, it hands off to ProcessMultiLayers, which builds chart.NaNIndexList from the
 * primary and secondary caches, prunes every layer and recalculates. Otherwise it calculates each
 * expression's study groups directly. The per-layer and per-panel methods reuse the NaNIndexList
 * left by that pass, so the full pass must run first, and each PrepareStudyCache call is paired
 * with a Release.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.TimeServices;
using SelreVel.Studies;
using ELNODOR.ChartAdapter;

namespace ELNODOR.ChartAdapter
{
    /// <summary>
    /// Overrides the base engine's cache preparation steps; the chart, amChart and amclient members
    /// used throughout come from the base class through the constructor.
    /// </summary>
    public class AMStudyCalcEngine : AMStudyCalcEngineBase
    {
        public AMStudyCalcEngine(AMChartManager _amChart, AMChartClient _amclient, Chart _chart) : base(_amChart, _amclient, _chart)
        {
        }

        /// <summary>
        /// Full recalculation of every layer. It returns true when there is nothing to do (a
        /// ChartUpdate) or when calculation finished. It returns false when data is not ready or an
        /// exception was caught and logged.
        /// </summary>
        public override bool PrepareLayerCacheNoNaN(UpdateFlag flag)
        {
            // The NaN list is cleared before the ChartUpdate early return, so even a chart-only
            // update leaves no pruned indexes behind until ProcessMultiLayers rebuilds the list.
            chart.NaNIndexList.Clear();
            if (flag == UpdateFlag.ChartUpdate)
                return true;

            try
            {
                if (!ValidateDataIsReady())
                    return false;

                // Calculate study before NaN calculation to get Cache
                int curBar = chart.Layers[chart.PrimaryLayerIndex].CurBar;
                // Gives the index of the primary layer's first non-NaN close, or -1. Example:
                // close series [NaN, NaN, 10.5] gives 2. With -1 (no real close yet, or unknown
                // bar width) the multi-layer path is skipped and the plain per-expression loop
                // below runs instead.
                int cacheFirstTickPrimarylayer = this.GetCacheFirstTickPrimarylayer();
                if (cacheFirstTickPrimarylayer != -1 && chart.IsMultipleLayerOrNaN)
                {
                    // ProcessMultiLayers catches and logs its own exceptions, so this branch
                    // returns true even when that pass failed partway.
                    ProcessMultiLayers(cacheFirstTickPrimarylayer, curBar);
                    return true;
                }

                try
                {
                    // Single-layer path: every expression of every layer is calculated on its own
                    // cache, with no NaN pruning.
                    for (int layerIndex = 0; layerIndex < chart.Layers.Count; layerIndex++)
                    {
                        ChartLayerViewModel chartLayerViewModel = chart.Layers[layerIndex];

                        // Single layer and Tick or TNS chart.
                        bool isSpecialChart = chartLayerViewModel.IsTickOrTNS;

                        for (int j = 0; j < chartLayerViewModel.Expressions.Count; j++)
                        {
                            ChartExpression expression = chartLayerViewModel.Expressions[j];

                            StudyCache expressionCache = PrepareStudyCache(expression.StudyCache);
                            // tickCount is the TimeSeries size before any study group runs. It is
                            // only read for layers that are not tick/TNS but report
                            // IsSpecialChartType, and there it shows whether a Calculate call grew
                            // the series.
                            int tickCount = isSpecialChart ? 0 : expressionCache.TimeSeries.Count;

                            for (int k = 0; k < expression.StudyGroups.Count; k++)
                            {
                                // Calculate may change the number of entries in the cache's
                                // TimeSeries, which the check below reacts to.
                                expression.StudyGroups[k].Calculate(expressionCache);

                                // Update CurBar and TimeArray for Tick and TNS chart
                                // newTickCount is change from calculate StudyGroup
                                if (!isSpecialChart && chartLayerViewModel.IsSpecialChartType)
                                {
                                    int newTickCount = expressionCache.TimeSeries.Count;
                                    // When the series size changed, the current bar is re-anchored
                                    // by time rather than by index. Example: CurBar 99 pointed at
                                    // 10:15; in the new series 10:15 sits at index 102, so CurBar
                                    // and RefBar both become 102.
                                    if (tickCount != newTickCount)
                                    {
                                        // The time is read before TimeArray is replaced, because
                                        // afterwards the old CurBar index may point at a different
                                        // time.
                                        DateTime curTime = chartLayerViewModel.TimeArray[chartLayerViewModel.CurBar];
                                        chartLayerViewModel.TimeArray = expressionCache.TimeSeries;
                                        int visibleTimeIndex = chartLayerViewModel.TimeArray.IndexOf(curTime);

                                        // No current time update for snapshot case.
                                        if (visibleTimeIndex < 0)
                                        {
                                            // Fallback when the old time is gone: the first time
                                            // strictly after RTRefDateTime. FirstOrDefault yields
                                            // DateTime.MinValue when there is none, and then the
                                            // last close index is used. Example: RTRefDateTime
                                            // 10:00 and series [09:58, 10:01] give index 1.
                                            DateTime dt = expressionCache.TimeSeries.Where(item => item > expression.RTRefDateTime).FirstOrDefault();
                                            if (dt != DateTime.MinValue)
                                                visibleTimeIndex = expressionCache.TimeSeries.IndexOf(dt);
                                            else
                                                visibleTimeIndex = expressionCache.CloseSeries.Count - 1;
                                        }

                                        chartLayerViewModel.CurBar = chartLayerViewModel.RefBar = visibleTimeIndex;
                                    }
                                }
                            }

                            // Each cache prepared above is released once its expression's groups
                            // are done.
                            expressionCache.Release();
                        }

                        // Clearing IsNewLayer opens the gate in the per-layer update method, which
                        // refuses to run while any layer still has it set.
                        chartLayerViewModel.IsNewLayer = false;
                    }
                }
                catch (Exception ex)
                {
                    // This inner catch covers only the calculation loop. Validation and the
                    // multi-layer hand-off are covered by the outer catch below; both return
                    // false.
                    AGChartUtils.LogConsole("AMStudyCalcEngine", "Cannot calculate study with non-first tick. Error:", ex.Message);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", "PrepareLayerCacheNoNaN => error:", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Incremental update for one layer. It depends on chart.NaNIndexList as left by the full
        /// pass and returns true without work for a ChartUpdate.
        /// </summary>
        public override bool PrepareLayerCacheNoNaN(int layerIdx, UpdateFlag flag)
        {
            if (flag == UpdateFlag.ChartUpdate)
                return true;

            try
            {              
                // The update is skipped while any layer has not yet been through a full pass. The
                // log text calls that state waiting for an image.
                if (chart.Layers.Where(item => item.IsNewLayer).Count() > 0)
                {
                    AGChartUtils.LogConsole("AMStudyCalcEngine", "PrepareLayerCacheNoNaN => skip sending update layer:", layerIdx, ", some layer still wait for image");
                    return false;
                }

                ChartLayerViewModel chartLayerViewModel = chart.Layers[layerIdx];

                // Multi-layer or NaN charts with a known bar width take the pruning branch.
                // Everything else falls to the plain branch, which recalculates only expressions
                // flagged NeedCalculate.
                if (chart.IsMultipleLayerOrNaN && chartLayerViewModel.BarWidthType != BarWidthVal.BarWidthType.UNKNOWN)
                {
                    // Only the first expression of the layer is prepared, pruned and recalculated
                    // in this branch.
                    ChartExpression expression = chartLayerViewModel.Expressions[0];
                    StudyCache expressionCache = PrepareStudyCache(expression.StudyCache); // Workaround cache not update by StudyGrouop.

                    // previousBar is the bar just before CurBar. Once a new bar has started, it is
                    // checked for a missing close that must join the NaN list.
                    int previousBar = chartLayerViewModel.CurBar - 1;
                    ChartLayerViewModel primaryLayer = chart.Layers[chart.PrimaryLayerIndex];                    

                    // This runs only while processing the primary layer of a chart with several
                    // layers, when previousBar exists, is not already listed, and the primary
                    // layer has an expression.
                    if (chart.Layers.Count > 1 && layerIdx == chart.PrimaryLayerIndex && previousBar >= 0 && !chart.NaNIndexList.Contains(previousBar) && primaryLayer.Expressions.Count > 0)
                    {
                        IList<double> primaryCloseSeries = primaryLayer.Expressions[0].StudyCache.CloseSeries;
                        // The count check keeps previousBar inside the primary close series before
                        // it is indexed.
                        if (primaryCloseSeries != null && primaryCloseSeries.Count > previousBar)
                        {
                            // Untick leftover curr bar from NaN if that bar becomes valid. This happens after bar built
                            // Latest last-tick-bar (curbar) may left over in the NaN index, but last run on prev bar (which has prev curbar value in NaN) may run ahead of
                            // time or before TTime. So the current incorrect result will left over when this if condition will never execute again.
                            if (chart.NaNIndexList.Contains(chartLayerViewModel.CurBar) && !double.IsNaN(primaryCloseSeries[chartLayerViewModel.CurBar]))
                            {
                                AGChartUtils.LogConsole("AMStudyCalcEngine", "curBar:",chartLayerViewModel.CurBar,"[", primaryLayer.Expressions[0].StudyCache.TimeSeries[chartLayerViewModel.CurBar],
                                    "] was NaN, but now it is ", primaryCloseSeries[chartLayerViewModel.CurBar], " .. remove from NaN list");
                                // List.Remove deletes the first matching entry only.
                                chart.NaNIndexList.Remove(chartLayerViewModel.CurBar);
                            }

                            if (double.IsNaN(primaryCloseSeries[previousBar]))
                            {
                                // Inserting at position 0 puts the new index at the front, where
                                // the full pass keeps the highest indexes. Pruning walks the list
                                // in its stored order.
                                chart.NaNIndexList.Insert(0, previousBar);
                            }
                            // After the primary layer's NaN list changes, an update is sent for
                            // each secondary layer so each one is processed against the new list.
                            IList<ChartLayerViewModel> secondaryLayers = chart.Layers.Where(item => item.LayerIndex != chart.PrimaryLayerIndex).ToList();

                            AGChartUtils.LogConsole("AMStudyCalcEngine", "PrepareLayerCacheNoNaN => time to be at previousBar:", previousBar, " is ", primaryLayer.Expressions[0].StudyCache.TimeSeries[previousBar].ToString());
                            foreach (var layer in secondaryLayers)
                            {
                                AGChartUtils.LogConsole("AMStudyCalcEngine", "PrepareLayerCacheNoNaN => flush update layer:", layer.LayerIndex);
                                amChart.SendLayerUpdate(layer.LayerIndex, flag);

                            }
                        }
                    }

                    // Merge TimeSeries for tick and tns
                    if (layerIdx != chart.PrimaryLayerIndex)
                    {
                        // The secondary layer's NoNaN bars start from the primary layer's bars and
                        // are reduced by the prune count further down.
                        MergeTimeSeriesOfMultipleLayer(chartLayerViewModel, expressionCache);
                        chartLayerViewModel.CurBarNoNaN = primaryLayer.CurBar;
                        chartLayerViewModel.ChgBarNoNaN = primaryLayer.ChgBar;
                        chartLayerViewModel.RefBarNoNaN = primaryLayer.RefBar;

                        // Don't update NaN for CurBar until it become an actually value (not MAX_VALUE)
                        if (chartLayerViewModel.CurBar != primaryLayer.CurBar && chartLayerViewModel.CurBar < primaryLayer.CurBar)
                        {
                            // Example: the primary CurBar is 120 and this layer's CurBar is 118,
                            // so this layer keeps its own 118 (and its own ChgBar and RefBar) as
                            // the starting point.
                            chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.CurBar;
                            chartLayerViewModel.ChgBarNoNaN = chartLayerViewModel.ChgBar;
                            chartLayerViewModel.RefBarNoNaN = chartLayerViewModel.RefBar;
                        }
                    }


                    // The count is taken once and subtracted from each bar index below. Example:
                    // CurBar 100 with NaN list {57, 40} gives CurBarNoNaN 98. A starting value of
                    // 0 or less maps to 0.
                    int numberOfNaNPrune = chart.NaNIndexList.Count;

                    // Prune Nan (flat all series when missing data)
                    foreach (var index in chart.NaNIndexList)
                    {
                        PruneNaN(expressionCache, index);
                    }

                    if (layerIdx == chart.PrimaryLayerIndex)
                    {
                        // The primary layer subtracts from its raw bar indexes, while secondary
                        // layers subtract from the NoNaN values set above.
                        chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.CurBar > 0 ? chartLayerViewModel.CurBar - numberOfNaNPrune : 0;
                        chartLayerViewModel.RefBarNoNaN = chartLayerViewModel.RefBar > 0 ? chartLayerViewModel.RefBar - numberOfNaNPrune : 0;
                        chartLayerViewModel.ChgBarNoNaN = chartLayerViewModel.ChgBar > 0 ? chartLayerViewModel.ChgBar - numberOfNaNPrune : 0;
                    }
                    else
                    {
                        chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.CurBarNoNaN > 0 ? chartLayerViewModel.CurBarNoNaN - numberOfNaNPrune : 0;
                        chartLayerViewModel.RefBarNoNaN = chartLayerViewModel.RefBarNoNaN > 0 ? chartLayerViewModel.RefBarNoNaN - numberOfNaNPrune : 0;
                        chartLayerViewModel.ChgBarNoNaN = chartLayerViewModel.ChgBarNoNaN > 0 ? chartLayerViewModel.ChgBarNoNaN - numberOfNaNPrune : 0;
                    }

                    // A new list is filled from the pruned TimeSeries, so TimeArrayNoNaN is a
                    // different list object from the cache's TimeSeries that is released below.
                    chartLayerViewModel.TimeArrayNoNaN = new List<DateTime>();
                    foreach (var item in expressionCache.TimeSeries)
                    {
                        var t = new DateTime();
                        t = item;
                        chartLayerViewModel.TimeArrayNoNaN.Add(t);
                    }

                    // Calculate PrimaryLayer again after update
                    for (int k = 0; k < expression.StudyGroups.Count; k++)
                    {
                        // The studies run on the pruned cache, so their output lines up index for
                        // index with TimeArrayNoNaN.
                        expression.StudyGroups[k].Calculate(expressionCache);
                    }

                    expressionCache.Release();
                }
                else // Single tick chart, DailyChart
                {
                    foreach (ChartExpression expression in chartLayerViewModel.Expressions)
                    {
                        if (expression.NeedCalculate)
                        {
                            StudyCache expressionCache = PrepareStudyCache(expression.StudyCache);

                            // Need to recalculate RTRefDataTime fot TNS chart by special index.
                            expression.RTRefDateTime = expressionCache.TimeSeries[chartLayerViewModel.CurBar];

                            for (int k = 0; k < expression.StudyGroups.Count; k++)
                            {
                                expression.StudyGroups[k].Calculate(expressionCache);
                            }

                            if (chartLayerViewModel.IsSpecialChartType)
                            {
                                // IndexOf gives -1 if the captured time is no longer in the
                                // series. ChgBar is half of CurBar by integer division; for
                                // example, 201 gives 100.
                                chartLayerViewModel.CurBar = chartLayerViewModel.RefBar = expressionCache.TimeSeries.IndexOf(expression.RTRefDateTime); // For Tick after upate.

                                chartLayerViewModel.ChgBar = chartLayerViewModel.CurBar / 2;
                                chartLayerViewModel.TimeArray = expressionCache.TimeSeries; // Update TimeArray reference. For tick and TNS.
                            }
                            expressionCache.Release();

                            // Clearing NeedCalculate makes later updates skip this expression
                            // until it is flagged again.
                            expression.NeedCalculate = false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", " PrepareLayerCacheNoNaN => layer:", layerIdx, ", error:", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Recalculates one panel's layer on its first expression, pruned with the chart's current
        /// NaN list. A GridLineUpdate returns true without work, and an unready cache returns
        /// false.
        /// </summary>
        public override bool PreparePanelCacheNoNaN(ChartPanelViewModel panel, UpdateFlag flag)
        {
            ChartLayerViewModel chartLayerViewModel = panel.LayerViewModel;
            if (flag == UpdateFlag.GridLineUpdate)
                return true;

            try
            {
                // IsReadyStudyCache checks every layer, not only this panel's, using this layer's
                // CurBar as the required length.
                if (chartLayerViewModel.Expressions.Count > 0 && IsReadyStudyCache(chartLayerViewModel.CurBar))
                {
                    StudyCache expressionCache = PrepareStudyCache(chartLayerViewModel.Expressions[0].StudyCache);

                    foreach (var index in chart.NaNIndexList)
                    {
                        PruneNaN(expressionCache, index);
                    }

                    for (int k = 0; k < chartLayerViewModel.Expressions[0].StudyGroups.Count; k++)
                    {
                        chartLayerViewModel.Expressions[0].StudyGroups[k].Calculate(expressionCache);
                    }

                    var currTime = chartLayerViewModel.Expressions[0].RTRefDateTime;
                    // The bar is found by looking up RTRefDateTime in the pruned series. IndexOf
                    // gives -1 when that time is absent.
                    var currBarTime = expressionCache.TimeSeries.IndexOf(currTime);
                    chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.IsSpecialChartType ? 0 : currBarTime;
                    // CurBarNoNaN and RefBarNoNaN both end up as the found index, with -1 or 0
                    // clamped to 0. Example: the time found at index 57 sets both to 57.
                    chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.RefBarNoNaN = currBarTime > 0 ? currBarTime : 0;

                    chartLayerViewModel.TimeArrayNoNaN = new List<DateTime>();
                    foreach (var item in expressionCache.TimeSeries)
                    {
                        var t = new DateTime();
                        t = item;
                        chartLayerViewModel.TimeArrayNoNaN.Add(t);
                    }

                    expressionCache.Release();
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", "PreparePanelCacheNoNaN => layer:", panel.LayerViewModel.LayerIndex, ", error:", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Multi-layer pass. It prepares each layer's first-expression cache and merges secondary
        /// time series against the primary. It then builds one NaN list shared by all layers,
        /// prunes every cache with it, and sets the NoNaN indexes and time arrays before
        /// recalculating each layer.
        /// </summary>
        protected override void ProcessMultiLayers(int firstTickPrimaryLayer, int curBar)
        {
            try
            {
                AGChartUtils.LogConsole("AMStudyCalcEngineMultiLayers", "ProcessMultiLayers => no. layers:", chart.Layers.Count);

                ChartLayerViewModel primaryChartLayer = chart.Layers[chart.PrimaryLayerIndex];
                List<ChartLayerViewModel> secondaryLayers = chart.Layers // Keep the order of the array.
                                                                 .Where(item => item.LayerIndex != chart.PrimaryLayerIndex)
                                                                 .ToList();
                
                // Every prepared cache goes into a dictionary keyed by LayerIndex, so all of them
                // can be pruned and then released together at the end.
                StudyCache primaryStudyCache = PrepareStudyCache(primaryChartLayer.Expressions[0].StudyCache);
                IList<DateTime> primaryTimeSeries = primaryStudyCache.TimeSeries;
                Dictionary<int, StudyCache> studyCachesDict = new Dictionary<int, StudyCache>();
                studyCachesDict.Add(primaryChartLayer.LayerIndex, primaryStudyCache);

                foreach (var secondaryLayer in secondaryLayers)
                {
                    StudyCache expressionCache = PrepareStudyCache(secondaryLayer.Expressions[0].StudyCache);
                    IList<DateTime> timeSeriesCache = secondaryLayer.Expressions[0].StudyCache.TimeSeries;
                    // The indexes of secondary times that are missing from the primary, kept in
                    // descending order. Example: secondary [09:00, 09:01, 09:02] against primary
                    // [09:00, 09:02] gives [1]. AddTimeSeriesValues below holds primary times the
                    // secondary lacks.
                    secondaryLayer.RemoveTimeSeriesIndexes = timeSeriesCache.Where(item => !primaryTimeSeries.Contains(item))
                                                                             .Select(item => timeSeriesCache.IndexOf(item))
                                                                             .OrderByDescending(index => index).ToList(); // Must remove before TimeArray changed by merge

                    secondaryLayer.AddTimeSeriesValues = primaryTimeSeries.Where(item => !timeSeriesCache.Contains(item)).ToList();

                    MergeTimeSeriesOfMultipleLayer(secondaryLayer, expressionCache);

                    // Secondary NoNaN bars are seeded from the primary layer and reduced by the
                    // prune count later.
                    secondaryLayer.CurBarNoNaN = primaryChartLayer.CurBar;
                    secondaryLayer.ChgBarNoNaN = primaryChartLayer.ChgBar;
                    secondaryLayer.RefBarNoNaN = primaryChartLayer.RefBar;

                    studyCachesDict.Add(secondaryLayer.LayerIndex, expressionCache);
                }

                // The smallest ChgBar across all layers becomes every layer's ChgBarNoNaN base, so
                // all layers share one change bar.
                int minChgBar = chart.Layers.Min(layer => layer.ChgBar);

                // The list is replaced with primary-layer missing bars from curBar down to the
                // first real close, so it is in descending order.
                chart.NaNIndexList = GetNaNIndexFromPrimaryCache(firstTickPrimaryLayer, curBar);

                List<StudyCache> studyCaches = studyCachesDict.Select(item => item.Value).ToList();
                int cacheFirstTickFromAllLayers = GetCacheFirstTickFromAllLayers(studyCaches);

                // When the earliest real close across all layers comes before the primary's, the
                // gap [that index, primary first tick - 1] is scanned in the secondary caches. The
                // results are then merged, de-duplicated and re-sorted in descending order.
                // Example: [90, 12] plus [5, 3] gives [90, 12, 5, 3].
                if (cacheFirstTickFromAllLayers >= 0 && cacheFirstTickFromAllLayers != firstTickPrimaryLayer)
                {
                    List<StudyCache> secondaryStudyCaches = studyCachesDict.Where(item => item.Key != chart.PrimaryLayerIndex)
                                                                           .Select(item => item.Value).ToList();

                    List<int> secondaryNaNIndexList = GetNaNIndexFromNonPrimaryCache(secondaryStudyCaches, cacheFirstTickFromAllLayers, firstTickPrimaryLayer - 1);
                    chart.NaNIndexList.AddRange(secondaryNaNIndexList);
                    chart.NaNIndexList = chart.NaNIndexList.Distinct().OrderByDescending(index => index).ToList();
                }

                // Prune NaN
                var numberOfNaNPrune = chart.NaNIndexList.Count;

                for (int i = 0; i < chart.Layers.Count; i++)
                {
                    ChartLayerViewModel chartLayerViewModel = chart.Layers[i];
                    StudyCache studyCache = studyCachesDict[i];
                    foreach (var index in chart.NaNIndexList)
                    {
                        PruneNaN(studyCache, index);
                    }

                    if (i != chart.PrimaryLayerIndex)
                    {
                        // The secondary CurBarNoNaN subtracts with no clamp, while RefBarNoNaN is
                        // clamped to 0 when not positive. Example: CurBarNoNaN 150 with 3 pruned
                        // indexes gives 147.
                        chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.CurBarNoNaN - numberOfNaNPrune;
                        chartLayerViewModel.RefBarNoNaN = chartLayerViewModel.RefBarNoNaN > 0 ? chartLayerViewModel.RefBarNoNaN - numberOfNaNPrune : 0;                        
                    }
                    else
                    {
                        chartLayerViewModel.CurBarNoNaN = chartLayerViewModel.CurBar - numberOfNaNPrune;
                        chartLayerViewModel.RefBarNoNaN = chartLayerViewModel.RefBar > 0 ? chartLayerViewModel.RefBar - numberOfNaNPrune : 0;
                    }

                    // Example: minChgBar 140 with 3 pruned indexes gives ChgBarNoNaN 137 for every
                    // layer.
                    chartLayerViewModel.ChgBarNoNaN = minChgBar > 0 ? minChgBar - numberOfNaNPrune : 0;                        

                    chartLayerViewModel.TimeArrayNoNaN = new List<DateTime>();

                    foreach (var item in studyCache.TimeSeries)
                    {
                        var t = new DateTime();
                        t = item;
                        chartLayerViewModel.TimeArrayNoNaN.Add(t);
                    }

                    // Recalculate the studies on the pruned cache.
                    for (int k = 0; k < chartLayerViewModel.Expressions[0].StudyGroups.Count; k++)
                    {
                        chartLayerViewModel.Expressions[0].StudyGroups[k].Calculate(studyCache);
                    }

                    // Clearing IsNewLayer lets the per-layer update method proceed for this layer.
                    chartLayerViewModel.IsNewLayer = false;
                }

                // Every cache prepared in this pass is released once all layers have been
                // recalculated.
                foreach (var item in studyCachesDict)
                {
                    item.Value.Release();
                }

                studyCachesDict.Clear();
            }
            catch (Exception ex)
            {
                // Errors are only logged here; the caller still returns true.
                AGChartUtils.LogConsole("AMStudyCalcEngine", " ProcessMultiExchanges => error:", ex.Message);
            }
        }

        /// <summary>
        /// Checks run in this order: every layer has an expression. When the primary bar width is
        /// known, every layer's first expression has an instrument with InstData. When there are
        /// several layers, each layer's CurBar reaches BarsBack - 1. Last comes IsReadyStudyCache
        /// on the primary CurBar. The first failure is logged and returns false.
        /// </summary>
        public override bool ValidateDataIsReady()
        {
            // Check if expression is empty
            if (chart.Layers.Where(layer => layer.Expressions.Count == 0).Count() > 0)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", "ValidateDataIsReady => Found empty expression.");
                return false;
            }

            if (chart.Layers[chart.PrimaryLayerIndex].BarWidthType != BarWidthVal.BarWidthType.UNKNOWN)
            {
                // Check if instrument is empty.
                if (chart.Layers.Where(layer => layer.Expressions[0].Instrument == null || layer.Expressions[0].Instrument.InstData == null).Count() > 0)
                {
                    AGChartUtils.LogConsole("AMStudyCalcEngine", "ValidateDataIsReady => Found empty expression.");
                    return false;
                }
            }

            // Check Barbacks
            if (chart.Layers.Count > 1)
            {
                // Example: BarsBack 200 needs CurBar of at least 199; a layer at 150 is listed and
                // makes validation fail.
                var hasNotHasEnoughBarBack = chart.Layers.Where(layer => layer.CurBar < (layer.BarWindow.BarsBack-1)).Select(layer => layer.LayerIndex).ToList();
                if (hasNotHasEnoughBarBack.Count > 0)
                {
                    AGChartUtils.LogConsole("AMStudyCalcEngine", "ValidateDataIsReady => Bar backs are not enough");
                    foreach (int layerIndex in hasNotHasEnoughBarBack)
                    {
                        AGChartUtils.LogConsole("AMStudyCalcEngine", "- layer:", layerIndex, ", receivedBarback:", chart.Layers[layerIndex].CurBar, " requestBarBack:", chart.Layers[layerIndex].BarWindow.BarsBack);
                    }

                    return false;
                }
            }

            // Check StudyCache
            var currBar = chart.Layers[chart.PrimaryLayerIndex].CurBar;
            if (!IsReadyStudyCache(currBar))
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", "ValidateDataIsReady => ChartID:", amChart.ChartID, " StudyCache is not ready.");
                return false;
            }

            AGChartUtils.LogConsole("AMStudyCalcEngine", "ValidateDataIsReady => Data is ready.");
            return true;
        }

        /// <summary>
        /// For each layer with a known bar width, the first expression's cache needs a non-empty
        /// TimeSeries of at least curBar entries and six non-null series. A layer with no
        /// expressions fails, and layers with UNKNOWN width skip the series checks. Example: curBar
        /// 300 with 299 times fails, while 300 passes.
        /// </summary>
        protected override bool IsReadyStudyCache(int curBar)
        {
            for (int i = 0; i < chart.Layers.Count; i++)
            {
                if (chart.Layers[i].Expressions.Count > 0)
                {
                    if (chart.Layers[i].BarWidthType != BarWidthVal.BarWidthType.UNKNOWN)
                    {
                        StudyCache studyCache = chart.Layers[i].Expressions[0].StudyCache;
                        if (studyCache.TimeSeries == null || studyCache.TimeSeries.Count == 0 ||
                             studyCache.TimeSeries.Count < curBar) // Not enough data.
                        {
                            return false;
                        }
                        if (studyCache.HighSeries == null)
                            return false;
                        if (studyCache.LowSeries == null)
                            return false;
                        if (studyCache.OpenSeries == null)
                            return false;
                        if (studyCache.CloseSeries == null)
                            return false;
                        if (studyCache.VolumeSeries == null)
                            return false;
                        if (studyCache.OpenInterestSeries == null)
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Check if other layer's bar width is different
            BarWidthVal primaryBarWidth = chart.Layers[chart.PrimaryLayerIndex].BarWidth;
            // Every secondary layer's BarWidth must be Equal to the primary's, otherwise the cache
            // is treated as not ready.
            if (chart.Layers.Where(layer => layer.LayerIndex != chart.PrimaryLayerIndex)
                                 .Where(layer => !layer.BarWidth.Equals(primaryBarWidth)).Count() > 0)
            {
                AGChartUtils.LogConsole("AMStudyCalcEngine", "IsReadyStudyCache => Bar width type is not the same as primary layer:", primaryBarWidth.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Expressions are scanned in order, stopping at the first one that holds any non-NaN
        /// close. The result is -1 when the bar width is UNKNOWN or every close is NaN.
        /// </summary>
        protected override int GetCacheFirstTickPrimarylayer()
        {
            int firstTick = -1;
            ChartLayerViewModel primaryChartLayer = chart.Layers[chart.PrimaryLayerIndex];
            if (primaryChartLayer.BarWidthType != BarWidthVal.BarWidthType.UNKNOWN)
            {
                ChartExpressionCollection expressions = primaryChartLayer.Expressions;
                for (int i = 0, count = expressions.Count; i < count && firstTick == -1; ++i)
                {
                    var closeSeries = expressions[i].StudyCache.CloseSeries;
                    for (int j = 0; j < closeSeries.Count; ++j) {
                        if (!double.IsNaN(closeSeries[j])) {
                            firstTick = j;
                            break;
                        }
                    }
                }
            }
            return firstTick;
        }

        /// <summary>
        /// Find NaN index in Primary cache.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        private List<int> GetNaNIndexFromPrimaryCache(int startIndex, int endIndex)
        {
            // Scans from endIndex down to startIndex, so the result is in descending order. An
            // index counts as missing when it is past the close series or its close is NaN.
            List<int> nanIndexList = new List<int>();
            var primaryLayerIndex = chart.PrimaryLayerIndex;
            IList<DateTime> timeSeries = chart.Layers[primaryLayerIndex].Expressions[0].StudyCache.TimeSeries;
            BarWidthVal barWidthVal = chart.Layers[primaryLayerIndex].BarWidth;

            TimeKeeper tk = amclient.Client.CoreMain.TimeKeeper;          
            IList<double> closeSeries = chart.Layers[primaryLayerIndex].Expressions[0].StudyCache.CloseSeries;
            var lastCloseIndex = closeSeries.Count - 1;
            for (int i = endIndex; i >= startIndex; --i)
            {
                if (i > lastCloseIndex || double.IsNaN(closeSeries[i]))
                {
                    if (barWidthVal.BarWidth > 0)
                    {
                        if (barWidthVal.WidthType == BarWidthVal.BarWidthType.MINUTE)
                        {
                            // A minute bar with no close is listed only once its period has ended.
                            // Example: a 5-minute bar at 10:00 is skipped at 10:03 (10:05 is
                            // later) and added at 10:06.
                            if (!(timeSeries[i].AddMinutes(barWidthVal.BarWidth) > tk.UtcNow))
                                nanIndexList.Add(i);
                        }
                        else if (barWidthVal.WidthType == BarWidthVal.BarWidthType.DAILY)
                        {
                            // A daily bar is listed only when its start plus its width in days is
                            // not after today's UTC date. Other width types, and widths of 0 or
                            // less, are always listed.
                            if (!(timeSeries[i].AddDays(barWidthVal.BarWidth) > tk.UtcNow.Date))
                                nanIndexList.Add(i);
                        }
                        else
                        {
                            nanIndexList.Add(i);
                        }
                    }
                    else
                    {
                        nanIndexList.Add(i);
                    }
                }
            }
            return nanIndexList;
        }

        /// <summary>
        /// Find NaN index in secondary cache.
        /// </summary>
        /// <param name="studyCaches"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>

        protected override List<int> GetNaNIndexFromNonPrimaryCache(List<StudyCache> studyCaches, int startIndex, int endIndex)
        {
            // An index counts as missing only when no secondary close series has a real value
            // there, either because it is too short or holds NaN. An empty list of caches gives an
            // empty result.
            List<int> nanIndexList = new List<int>();
            if (studyCaches.Count > 0)
            {
                // TimeSeries must not Null here. It must checked before.
                IList<DateTime> timeSeries = chart.Layers[chart.PrimaryLayerIndex].Expressions[0].StudyCache.TimeSeries;
                // Bar times come from the primary layer's series, while the width used for the
                // time rule is layer 0's BarWidth.
                BarWidthVal barWidthVal = chart.Layers[0].BarWidth;

                TimeKeeper tk = amclient.Client.CoreMain.TimeKeeper;
                List<IList<double>> closeSeriesList = studyCaches.Select(item => item.CloseSeries).ToList();
                for (int i = endIndex; i >= startIndex; --i)
                {
                    if (closeSeriesList.Where(closeSeries => (closeSeries.Count > i && !double.IsNaN(closeSeries[i]))).Count() == 0)
                    {
                        if (barWidthVal.BarWidth > 0)
                        {
                            if (barWidthVal.WidthType == BarWidthVal.BarWidthType.MINUTE)
                            {
                                // The same ended-bar rule applies as for the primary cache: a
                                // still-open minute or daily bar with no close is not listed.
                                if (!(timeSeries[i].AddMinutes(barWidthVal.BarWidth) > tk.UtcNow))
                                    nanIndexList.Add(i);
                            }
                            else if (barWidthVal.WidthType == BarWidthVal.BarWidthType.DAILY)
                            {
                                if (!(timeSeries[i].AddDays(barWidthVal.BarWidth) > tk.UtcNow.Date))
                                    nanIndexList.Add(i);
                            }
                            else
                            {
                                nanIndexList.Add(i);
                            }
                        }
                        else
                        {
                            nanIndexList.Add(i);
                        }
                    }
                }
            }
            return nanIndexList;
        }
    }
}
