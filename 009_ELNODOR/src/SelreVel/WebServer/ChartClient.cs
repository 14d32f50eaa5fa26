/*
 * Applies chart commands to per-chart managers looked up by chart id, and returns null, false or 0
 * or does nothing when no manager is registered for the id. Many methods also reject layer indexes
 * outside the chart's layer list. Edits go to the manager's Chart model, while the manager itself
 * tells the client (SendUpdate, SendRemoveGroup, SendChangeGroup and similar) and pushes refreshed
 * data. When a manager has EnableTSE set, the methods that change bar widths, the AllData flag,
 * layers or the whole chart also maintain the shared AMStudyCacheState or re-request the symbol
 * cache from TSS. Structural removals collect their client response from the chart's layout before
 * the model changes, so the order of steps in those methods matters.
 */
namespace SelreVel.WebServer
{
    using SelreVel.Charts.DataModels;
    using SelreVel.Charts.Models;
    using SelreVel.Charts.ViewModels;
    using SelreVel.Core.API.Instruments;
    using SelreVel.Core.API.TSC;
    using SelreVel.TrendLines.DataModels;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ELNODOR.ChartAdapter;
    using ELNODOR.ChartAdapter.Message;

    //User Chart Client
    public class ChartClient
    {
        //********************Private Properties********************
        protected readonly AMClient _client;
        /// <summary>
        /// Maps chart id strings to their managers, and every lookup below goes through GetObject.
        /// RemoveChart is the only method here that removes an entry, and it does so while holding
        /// a lock on this mapping.
        /// </summary>
        protected readonly ObjectMapping<AMChartManager> _charts = new ObjectMapping<AMChartManager>();

        //********************Constructor********************
        public ChartClient(string id)
        {
            // The id selects the AMClient from the shared manager; in this class only AddLayer
            // reads it, passing its CoreMain to each new layer.
            _client = AMClientManager.Instance.GetClient(id);
        }

        /// <summary>
        /// Returns a new BarWidth data model built from the chosen layer's bar width.
        /// </summary>
        public SelreVel.Charts.DataModels.BarWidth GetBarWidth(string id, int layer)
        {
            ChartManager chartManager = _charts.GetObject(id);
            // Unknown ids and out-of-range layers both give null; with two layers, layer 0 or 1
            // returns a value while -1 or 2 returns null.
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                return new SelreVel.Charts.DataModels.BarWidth(chartManager.Chart.Layer(layer).BarWidth);
            }
            return null;
        }

        /// <summary>
        /// Forwards one layer's width change with no range check here, and, unlike the
        /// type-and-width SetBarWidthAll, sets no bar window and makes no TSS request.
        /// </summary>
        public void SetBarWidth(string id, int type, int width, int layer)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetBarWidth(type, width, layer);
            }
        }

        /// <summary>
        /// Calls the chart's parameterless SetBarWidthAll; no bar window is reset and nothing is
        /// requested from TSS afterwards.
        /// </summary>
        public void SetBarWidthAll(string id)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetBarWidthAll();
            }
        }

        /// <summary>
        /// Needs AMChartManager rather than ChartManager because it reads EnableTSE, ReqBarBacks,
        /// ReqDateTime and ReqBarForward and requests the symbol cache.
        /// </summary>
        public void SetBarWidthAll(string id, int type, int width)
        {
            AMChartManager chartManager = _charts.GetObject(id);

            if (chartManager != null)
            {
                chartManager.Chart.SetBarWidthAll(type, width);

                // Without TSE only the widths change; with TSE every layer's bar window is reset,
                // and a cache request follows except in the special case below.
                if (chartManager.EnableTSE)
                {
                    bool requestCache = true;
                    // By default the depth comes from layer 0's current actual window, so all
                    // layers line up with the first one; e.g. layer 0 at 300 bars back gives every
                    // layer SetBarWindow(ReqDateTime, 300, ReqBarForward).
                    int barsBack = chartManager.Chart.Layer(0).ActualBarWindow.BarsBack;

                    //some times will recreate all chart item and request rtd from tss.
                    if (type == 3 && width == 0)
                    {
                        // For type 3 with width 0, the stored ReqBarBacks replaces layer 0's count
                        // and the cache request at the end is skipped.
                        requestCache = false;
                        barsBack = chartManager.ReqBarBacks;
                    }

                    for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                    {
                        // The anchor time and the forward extent come from the manager, not the
                        // layer, so every layer gets the same values.
                        chartManager.Chart.Layer(i).SetBarWindow(chartManager.ReqDateTime, barsBack, chartManager.ReqBarForward);
                    }

                    if (requestCache)
                    {
                        // A single request covers the whole chart and is made only after every
                        // layer has its new window.
                        chartManager.RequestSymbolCacheFromTSS(chartManager.Chart);
                    }
                }
            }
        }

        /// <summary>
        /// Gives false for an unknown id; otherwise returns the chart's CheckBarWidth result for
        /// the layer, which is layer 0 by default.
        /// </summary>
        public bool CheckBarWidthChanged(string id, int type, int width, int layer = 0)
        {
            ChartManager chartManager = _charts.GetObject(id);
            return (chartManager != null && chartManager.Chart.CheckBarWidth(type, width, layer));
        }

        /// <summary>
        /// String-typed overload with no layer argument; the chart interprets the type text.
        /// </summary>
        public void SetBarWidth(string id, string type, int width)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetBarWidth(type, width);
            }
        }

        /// <summary>
        /// Same guard as GetBarWidth, with layer defaulting to 0; the result is a new BarWindow
        /// data model built from the layer's window.
        /// </summary>
        public SelreVel.Charts.DataModels.BarWindow GetBarWindow(string id, int layer = 0)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                return new SelreVel.Charts.DataModels.BarWindow(chartManager.Chart.Layer(layer).BarWindow);
            }
            return null;
        }

        /// <summary>
        /// Same guard again; the result is a new DataRules data model built from the layer's rules.
        /// </summary>
        public SelreVel.Charts.DataModels.DataRules GetDataRules(string id, int layer = 0)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                return new SelreVel.Charts.DataModels.DataRules(chartManager.Chart.Layer(layer).DataRules);
            }
            return null;
        }

        /// <summary>
        /// Applies one rule set to every layer, passing its Sessions but always
        /// OpenCloseTime.Empty. rules is read inside the loop, so it must be non-null whenever the
        /// chart has at least one layer.
        /// </summary>
        public void SetDataRules(string id, SelreVel.Charts.DataModels.DataRules rules)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                {
                    chartManager.Chart.Layer(i).SetDataRules(rules.GapFill, rules.NoGaps, rules.AllData, rules.AllTimes, rules.Sessions, OpenCloseTime.Empty, rules.CacheBar);
                }
            }
        }

        /// <summary>
        /// Flag overload: every layer gets DEFAULT_SESSIONS and a null OpenCloseTime, where the
        /// other overload passes OpenCloseTime.Empty; the cast on null picks the SetDataRules
        /// overload that takes an OpenCloseTime.
        /// </summary>
        public void SetDataRules(string id, bool gapFill, bool noGaps, bool allData, bool allTimes, int cacheBar = 0)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                {
                    chartManager.Chart.Layer(i).SetDataRules(gapFill, noGaps, allData, allTimes, SelreVel.Core.API.TSC.DataRules.SessionFlags.DEFAULT_SESSIONS, (OpenCloseTime)null, cacheBar);
                }
            }
        }

        /// <summary>
        /// Changing any layer above 0 also forces layer 0 to the same value; e.g. setting layer 2
        /// to false leaves layers 0 and 2 false and layer 1 as it was. Out-of-range layers are
        /// ignored.
        /// </summary>
        public void SetNoGaps(string id, int layer, bool val)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                chartManager.Chart.Layer(layer).NoGaps = val;
                if (layer > 0)
                {
                    chartManager.Chart.Layer(0).NoGaps = val;
                }
            }
        }

        /// <summary>
        /// Records whether any layer actually flipped, so TSS is queried again only on a real
        /// change; setting true when every layer is already true does nothing.
        /// </summary>
        public void SetAllData(string id, bool val)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            bool changed = false;

            if (chartManager == null)
            {
                return;
            }

            for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
            {
                if (chartManager.Chart.Layer(i).AllData != val)
                {
                    chartManager.Chart.Layer(i).AllData = val;
                    changed = true;
                }
            }
            // Without TSE the flags still change, but nothing is requested again.
            if (chartManager.EnableTSE)
            {
                if (changed)
                {
                    chartManager.RequestSymbolCacheFromTSS(chartManager.Chart);
                }
            }
        }

        /// <summary>
        /// Sends the panel sizes for one layer straight to the chart; neither the layer nor the
        /// list is checked here.
        /// </summary>
        public void SetPanelSize(string id, int layer, IList<double> list)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetPanelSize(layer, list);
            }
        }

        /// <summary>
        /// Forwards the price axis settings for one panel of one layer to the chart, with no range
        /// check here.
        /// </summary>
        public void SetPriceScale(string id, int layer, int panel, PriceAxisDataModel data)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetPriceScale(layer, panel, data);
            }
        }

        /// <summary>
        /// Writes the same time-axis bar index to every layer, so all layers hold one index value.
        /// </summary>
        public void SetBarIndex(string id, int index)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                {
                    chartManager.Chart.Layer(i).TimeAxis.BarIndex = index;
                }
            }
        }

        /// <summary>
        /// Reads only layer 0 and does not check the layer count; an unknown id reports false.
        /// </summary>
        public bool IsSpecialChartType(string id)
        {
            bool isSpecialChartType = false;
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                isSpecialChartType = chartManager.Chart.Layer(0).IsSpecialChartType;
            }
            return isSpecialChartType;
        }

        /// <summary>
        /// A chart counts as multi-symbol when it has more than one layer; a single layer or an
        /// unknown id gives false.
        /// </summary>
        public bool IsMultiSymbol(string id)
        {
            bool isMultiSymbol = false;
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                isMultiSymbol = chartManager.Chart.Layers.Count > 1;
            }
            return isMultiSymbol;
        }

        /// <summary>
        /// Create a new layer to a chart
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="group">The group index of a layer belonging to</param>
        public int AddLayer(string id, int group)
        {
            // An unknown id returns 0, the same value as the first layer's index.
            AMChartManager chartManager = _charts.GetObject(id);
            int layerIndex = 0;
            if (chartManager != null)
            {
                // The chart builds the layer from the client's CoreMain and the group, then the
                // manager registers it with its own TSE, delay and snapshot settings; the value
                // CreateLayer returns is passed back as the new index.
                layerIndex = chartManager.CreateLayer(chartManager.Chart.AddLayer(_client.CoreMain, group), chartManager.EnableTSE, chartManager.TSEDelay, chartManager.TSESnapshot);
            }
            return layerIndex;
        }

        /// <summary>
        /// Forwards the layer and an optional color to the chart with no layer check; chartColor
        /// defaults to null.
        /// </summary>
        public void SetFisrtStudyColor(string id, int layer, string chartColor = null)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetFisrtStudyColor(layer, chartColor);
            }
        }

        /// <summary>
        /// Forwards the axis position for one panel to the chart, with no range check and no push.
        /// </summary>
        public void SetPriceAxisPosition(string id, int layer, int panel, PriceAxisPositionFlags priceAxisPosition)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SetPriceAxisPosition(layer, panel, priceAxisPosition);
            }
        }

        /// <summary>
        /// Set the primary symbol of a chart
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="layer">The layer index of a layer</param>
        /// <param name="needPushData">Whether need push data to client or not</param>
        public void SetPrimaryLayer(string id, int layer, bool needPushData)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            // Chart.SetPrimaryLayer runs whenever the manager exists; data is pushed only when it
            // returns true and needPushData is also true.
            if (chartManager != null && chartManager.Chart.SetPrimaryLayer(layer) == true && needPushData == true)
            {
                chartManager.PushData();
            }
        }

        /// <summary>
        /// Options-only overload; the typed null for CustomProperties selects the Chart.AddStudy
        /// overload that takes no parameters or lines. The layer must be within range.
        /// </summary>
        public void AddStudy(string id, int layer, int panel, string study, AddStudyOptions options)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                chartManager.Chart.AddStudy(layer, panel, study, options, (CustomProperties)null);
            }
        }

        /// <summary>
        /// Chains to the full overload with no lines, options or custom properties.
        /// </summary>
        public void AddStudy(string id, int layer, int panel, string study, object parms)
        {
            AddStudy(id, layer, panel, study, parms, null, null);
        }

        /// <summary>
        /// Same chain, with explicit line attributes but no options.
        /// </summary>
        public void AddStudy(string id, int layer, int panel, string study, object parms, List<StudyLineFullUpdate> lines)
        {
            AddStudy(id, layer, panel, study, parms, lines, null);
        }

        /// <summary>
        /// Full overload; the shorter object-parms forms end here and share its layer range check.
        /// </summary>
        public void AddStudy(string id, int layer, int panel, string study, object parms, List<StudyLineFullUpdate> lines, AddStudyOptions options, CustomProperties customProperties = null)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                chartManager.Chart.AddStudy(layer, panel, study, parms, lines, options, customProperties);
            }
        }

        public void AddPanelAndChangeStudy(string id, int layer, int panel, string study, object parms, bool autoColor = true)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                ChartLayerViewModel layerModel = chartManager.Chart.Layer(layer);
                // Only one panel is appended per call, so with 3 panels a panel value of 3 creates
                // index 3 for ChangeStudy. A null Panels list skips the append.
                if (layerModel.Panels != null && panel >= layerModel.Panels.Count)
                {
                    layerModel.AddPanel();
                    // Records the group index that ClearGroupIndexes later clears on the chart.
                    chartManager.Chart.AddGroupIndex(layer, panel); //For AddPanelAndChangeStudy command
                }
                // Evaluated before ChangeStudy, so it compares against the layer's special flag as
                // it was before the new study is applied.
                bool compareSpecialChartType = CompareSpecialChartType(id, layer, study);
                chartManager.Chart.ChangeStudy(layer, panel, study, parms, autoColor);
                if (compareSpecialChartType)
                {
                    // An update with the default flag value is sent only when the layer switches
                    // between special and ordinary chart types.
                    chartManager.SendUpdate(default(UpdateFlag));
                }
            }
        }

        /// <summary>
        /// Unlike AddPanelAndChangeStudy, this method does not range-check layer or add panels.
        /// </summary>
        public void ChangeStudy(string id, int layer, int panel, string study, bool autoColor = true)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                bool compareSpecialChartType = CompareSpecialChartType(id, layer, study);

                chartManager.Chart.ChangeStudy(layer, panel, study, null, autoColor);

                // Sends an update whenever the layer reports special after the change, as well as
                // on a switch between kinds; e.g. renko to kagi gives false from the comparison,
                // because both are special, yet still sends if the layer then reports special.
                if (compareSpecialChartType || chartManager.Chart.Layer(layer).IsSpecialChartType)
                {
                    chartManager.SendUpdate(default(UpdateFlag));
                }
            }
        }

        /// <summary>
        /// Replaces the study at panel 0 of every layer, with no parameters and auto coloring on;
        /// no update is sent here, whatever the special chart type becomes.
        /// </summary>
        public void ChangeFirstStudyAll(string id, string study)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                {
                    chartManager.Chart.ChangeStudy(i, 0, study, null, true);
                }
            }
        }

        /// <summary>
        /// Change parameters or line attributes of a study
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="layer">The layer index of a layer the study belonging</param>
        /// <param name="panel">The panel index of a panel the study belonging</param>
        /// <param name="studyIndex">The study index of a study</param>
        /// <param name="parms">A DataModel containing Parameters of a study.For example: aroon {"parm_offSet":0,"parm_period":14}</param>
        /// <param name="lines">A DataModel containing a list of attributes of one or more lines.For example: zigzag [{"id":3,"attributes":{"platform":{"Width":1,"DashStyle":1,"Color":3008512 }}}] </param>
        public void EditStudy(string id, int layer, int panel, int studyIndex, object parms, List<StudyLineFullUpdate> lines)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                // The as cast turns any parms that is not a JContainer, such as a JValue or a
                // plain object, into null instead of throwing.
                chartManager.Chart.EditStudy(layer, panel, studyIndex, parms as JContainer, lines); //may null
            }
        }

        /// <summary>
        /// Delete a study of a chart
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="layer">The layer index of a layer the study belonging</param>
        /// <param name="panel">The panel index of a panel the study belonging</param>
        /// <param name="studyIndex">The study index of a study</param>
        public void RemoveStudy(string id, int layer, int panel, int studyIndex)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                RemoveGroupResponse removeGroup = new RemoveGroupResponse();
                List<int> removeSymbolKeys = new List<int>();
                // Group indexes and affected symbol keys are collected before the study is
                // removed, because they describe the layout that the removal changes.
                chartManager.Chart.GetRemoveGroupResponseByStudy(layer, panel, studyIndex, ref removeGroup.RemoveGroupIndexes, ref removeSymbolKeys);
                // Each symbol key is converted back into layer and panel indexes with the chart's
                // KeyToLayer and KeyToPanel; ChangeSymbolOfStudy, RemoveLayer and RemoveGroup use
                // the same conversion.
                foreach (var key in removeSymbolKeys)
                {
                    removeGroup.RemoveLayerPanels.Add(new RemoveLayerPanels
                    {
                        LayerIndex = chartManager.Chart.KeyToLayer(key),
                        PanelIndex = chartManager.Chart.KeyToPanel(key)
                    });
                }

                chartManager.Chart.RemoveStudy(layer, panel, studyIndex);
                // Here the client is notified after the model changes, whereas RemoveLayer,
                // RemoveGroup and ChangeSymbolOfStudy send their notice first.
                chartManager.SendRemoveGroup(id, removeGroup);
            }
        }

        public void ChangeSymbolOfStudy(string id, ChangeSymbolOfStudyRequest cmd)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                RemoveGroupResponse removeGroup = new RemoveGroupResponse();
                List<int> removeSymbolKeys = new List<int>();
                // Only symbol keys are collected, so the response carries layer and panel pairs
                // but no group indexes; the indexes come from cmd with no range check.
                chartManager.Chart.GetRemoveGroupResponseByChangeSymbolOfStudy(cmd.FromLayerIndex, cmd.FromPanelIndex, cmd.StudyIndex, ref removeSymbolKeys);
                foreach (var key in removeSymbolKeys)
                {
                    removeGroup.RemoveLayerPanels.Add(new RemoveLayerPanels
                    {
                        LayerIndex = chartManager.Chart.KeyToLayer(key),
                        PanelIndex = chartManager.Chart.KeyToPanel(key)
                    });
                }

                chartManager.SendRemoveGroup(id, removeGroup);

                // The manager is deactivated while the study moves to ToLayerIndex, then
                // reactivated before PushData sends the result.
                chartManager.SetActive(false);
                chartManager.Chart.ChangeSymbolOfStudy(cmd.FromLayerIndex, cmd.FromPanelIndex, cmd.StudyIndex, cmd.ToLayerIndex);
                chartManager.SetActive(true);
                chartManager.PushData();
            }
        }

        /// <summary>
        /// Delete studies of a panel
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="layer">The layer index of a layer the study belonging</param>
        /// <param name="panel">The panel index of a panel the study belonging</param>
        /// <param name="overlay">If true, delete all overlay studies; else delete all studies</param>
        public void RemoveStudies(string id, int layer, int panel, bool overlay)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null && layer >= 0 && layer < chartManager.Chart.Layers.Count)
            {
                // layer is used only for the range check; the removal then runs on the same panel
                // index of every layer, e.g. layer 1 with panel 2 clears panel 2 on layers 0, 1
                // and 2 of a three-layer chart.
                for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                {
                    chartManager.Chart.RemoveStudies(i, panel, overlay);
                }
            }
        }

        /// <summary>
        /// Removes the panel in the model only; no client notice or push is sent here.
        /// </summary>
        public void RemovePanel(string id, int layer, int panel)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.RemovePanel(layer, panel);
            }
        }

        /// <summary>
        /// Delete one layer
        /// </summary>
        /// <param name="chartId">The unique ID of a chart</param>
        /// <param name="layerIndex">The layer index of the layer to delete</param>
        /// <param name="requireCmdAck">Whether to acknowledge the removal to the client</param>
        public void RemoveLayer(string chartId, int layerIndex, bool requireCmdAck)
        {
            AMChartManager chartManager = _charts.GetObject(chartId);
            if (chartManager != null)
            {
                RemoveGroupResponse removeGroup = new RemoveGroupResponse();
                List<int> removeSymbolKeys = new List<int>();

                // As in RemoveStudy, group indexes and symbol keys are collected before the layer
                // goes, and the client is notified before the model changes.
                chartManager.Chart.GetRemoveGroupResponseByLayerIndex(layerIndex, ref removeGroup.RemoveGroupIndexes, ref removeSymbolKeys);
                foreach (var key in removeSymbolKeys)
                {
                    removeGroup.RemoveLayerPanels.Add(new RemoveLayerPanels
                    {
                        LayerIndex = chartManager.Chart.KeyToLayer(key),
                        PanelIndex = chartManager.Chart.KeyToPanel(key)
                    });
                }
                chartManager.SendRemoveGroup(chartId, removeGroup);

                List<string> cacheRTKeys = null;
                if (chartManager.EnableTSE) // remove all not in layerIndex from studyCacheState.SymbolIDs
                {
                    // Each layer's RT key is built from its current index, symbols and bar width;
                    // the removed layer's request is dropped, and the other keys are kept in layer
                    // order.
                    cacheRTKeys = new List<string>();
                    for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                    {
                        var viewModel = chartManager.Chart.Layers[i];
                        // The layer index is part of the key, so after the removal the keys are
                        // built again and each old key is renamed to its new one.
                        string cacheRTKey = AMStudyCacheState.Instance.RTKey(chartId, i, viewModel.Symbols, (int)viewModel.BarWidth.WidthType, viewModel.BarWidth.BarWidth);
                        if (i == layerIndex)
                        {
                            AMStudyCacheState.Instance.RemoveRequest(cacheRTKey);
                        }
                        else
                        {
                            cacheRTKeys.Add(cacheRTKey);
                        }
                    }
                }

                // The returned flag says whether a push is needed; the push is held back until the
                // cache keys have been remapped.
                bool needPushData = chartManager.Chart.RemoveLayer(layerIndex);

                if (requireCmdAck)
                {
                    // The removal acknowledgement goes out only when requested, and only after the
                    // model has changed.
                    chartManager.SendRemoveLayer(chartId, layerIndex);
                }

                if (chartManager.Chart.Layers.Count == 1) //Set NoGaps default when removing remains single symbol
                {
                    // With one layer left it sits at index 0, so NoGaps goes back to true for a
                    // single-symbol chart.
                    SetNoGaps(chartId, 0, true);
                }

                if (chartManager.EnableTSE) //change ServerChartId of each layer
                {
                    for (int i = 0; i < chartManager.Chart.Layers.Count; i++)
                    {
                        var viewModel = chartManager.Chart.Layers[i];
                        string newCacheRTKey = AMStudyCacheState.Instance.RTKey(chartId, i, viewModel.Symbols, (int)viewModel.BarWidth.WidthType, viewModel.BarWidth.BarWidth);
                        // Keys are paired by position: the list skipped the removed layer, so with
                        // layers 0, 1 and 2 and layer 1 removed, entry 0 holds old layer 0's key
                        // and entry 1 holds old layer 2's, matching new indexes 0 and 1.
                        AMStudyCacheState.Instance.ChangeRTKey(cacheRTKeys[i], newCacheRTKey);
                    }
                    cacheRTKeys.Clear();
                    cacheRTKeys = null;
                }

                if (needPushData)
                {
                    // The push is the last step, after the layout, the NoGaps reset and the cache
                    // keys are in place.
                    chartManager.PushData();
                }
            }
        }

        /// <summary>
        /// Delete one group
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="group">The group index of a group</param>
        public void RemoveGroup(string id, int group)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                RemoveGroupResponse removeGroup = new RemoveGroupResponse();
                List<int> removeSymbolKeys = new List<int>();
                // Group indexes and symbol keys come from the layout before the removal, and the
                // notice goes to the client before Chart.RemoveGroup runs.
                chartManager.Chart.GetRemoveGroupResponseByGroupIndex(group, ref removeGroup.RemoveGroupIndexes, ref removeSymbolKeys);
                foreach (var key in removeSymbolKeys)
                {
                    removeGroup.RemoveLayerPanels.Add(new RemoveLayerPanels
                    {
                        LayerIndex = chartManager.Chart.KeyToLayer(key),
                        PanelIndex = chartManager.Chart.KeyToPanel(key)
                    });
                }
                chartManager.SendRemoveGroup(id, removeGroup);

                // Unlike RemoveLayer, no cache RT keys are remapped here, even with TSE enabled.
                bool needPushData = chartManager.Chart.RemoveGroup(group);

                if (chartManager.Chart.Layers.Count == 1) //Set NoGaps default when removing remains single symbol
                {
                    SetNoGaps(id, 0, true);
                }

                if (needPushData)
                {
                    chartManager.PushData();
                }
            }
        }

        public void RemoveNonPrimary(string id, bool pushData)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            // The response is sent, and a push considered, only when Chart.RemoveNonPrimary
            // returns true; the response object gets no fields set here.
            if (chartManager != null && chartManager.Chart.RemoveNonPrimary())
            {
                RemoveNonPrimaryResponse remove = new RemoveNonPrimaryResponse();
                chartManager.SendRemoveNonPrimary(id, remove);
                if (pushData == true)
                {
                    chartManager.PushData();
                }
            }
        }

        /// <summary>
        /// Swap postion of two group (x <=> y <=> z <=> x)
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="fromIndex">The group index of a group</param>
        /// <param name="toIndex">The group index of a group</param>
        public void SwapLayer(string id, int fromIndex, int toIndex)
        {
            // Passes both indexes to Chart.SwapLayer with no range check, client notice or push.
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.SwapLayer(fromIndex, toIndex);
            }
        }

        /// <summary>
        /// Bring a panel to the front
        /// </summary>
        /// <param name="id">The unique ID of a chart</param>
        /// <param name="layer">The layer index of a layer the study belonging</param>
        /// <param name="panel">The panel index of a panel the study belonging</param>
        public void BringToFront(string id, int layer, int panel)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            // Data is pushed only when the chart reports that BringToFront returned true.
            if (chartManager != null && chartManager.Chart.BringToFront(layer, panel))
            {
                chartManager.PushData();
            }
        }
        public void ChangeStack(string id, ChangeStackRequest cmd)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Copies the request's layer, panel and new index into the chart call; no push
                // follows.
                chartManager.Chart.ChangeStack(cmd.LayerIndex, cmd.PanelIndex, cmd.NewIndex);
            }
        }

        public void AddTrendLine(string id, int layer, int panel, TrendObjectData data)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Adds a trend line to the given panel in the model; nothing is sent to the client
                // here.
                chartManager.Chart.AddTrendLine(layer, panel, data);
            }
        }

        public void SetGroupSetting(string id, GroupSettingRequest cmd)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Copies the request fields into one chart call; no client notice or push follows.
                chartManager.Chart.SetGroupSetting(cmd.LayerIndex, cmd.PanelIndex, cmd.GroupIndex, cmd.PriceAxisPosition, cmd.StackIndex);
            }
        }

        public TrendData GetTrendLines(string id, int layer, int panel)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Returns the chart's trend data for the panel; an unknown id gives null.
                return chartManager.Chart.GetTrendLines(layer, panel);
            }
            return null;
        }

        public void RemoveTrendLine(string id, int layer, int panel, int trendIndex)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Removes the trend line at trendIndex in the model only.
                chartManager.Chart.RemoveTrendLine(layer, panel, trendIndex);
            }
        }

        public void RemoveTrendLines(string id, int layer, int panel)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Removes the panel's trend lines through the chart, with no index argument.
                chartManager.Chart.RemoveTrendLines(layer, panel);
            }
        }

        public void AddTrendLine(string id, int layer, int panel, int trendIndex, TrendObjectData data)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                chartManager.Chart.UpdateTrendLine(layer, panel, trendIndex, data);
            }
        }

        public void UpdateTrendLine(string id, int layer, int panel, int trendIndex, TrendObjectData data)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Updates the trend line at trendIndex with the given data through the chart.
                chartManager.Chart.UpdateTrendLine(layer, panel, trendIndex, data);
            }
        }

        public void AddDrawObject(string id, int layer, int panel, string data)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Draw objects are passed as strings, and the chart interprets the text.
                chartManager.Chart.AddDrawObject(layer, panel, data);
            }
        }

        public void UpdateDrawObject(string id, int layer, int panel, int objectIndex, string data)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Updates the draw object at objectIndex with the new string data through the
                // chart.
                chartManager.Chart.UpdateDrawObject(layer, panel, objectIndex, data);
            }
        }

        public List<string> GetDrawObjects(string id, int layer, int panel)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Returns the chart's list for the panel; an unknown id gives null.
                return chartManager.Chart.GetDrawObjects(layer, panel);
            }
            return null;
        }

        public void RemoveDrawObject(string id, int layer, int panel)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // This overload, without objectIndex, calls the chart's two-argument
                // RemoveDrawObject for the panel.
                chartManager.Chart.RemoveDrawObject(layer, panel);
            }
        }

        public void RemoveDrawObject(string id, int layer, int panel, int objectIndex)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // This overload, with objectIndex, calls the chart's three-argument
                // RemoveDrawObject.
                chartManager.Chart.RemoveDrawObject(layer, panel, objectIndex);
            }
        }

        public void MovePanelUp(string id, int layer, int panel)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Panel and group moves are forwarded to the chart with no client notice or push.
                chartManager.Chart.MovePanelUp(layer, panel);
            }
        }

        public void MovePanelDown(string id, int layer, int panel)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Same forwarding as MovePanelUp, in the other direction.
                chartManager.Chart.MovePanelDown(layer, panel);
            }
        }

        public void MoveGroupUp(string id, int group)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Forwards the group index as given, with no range check.
                chartManager.Chart.MoveGroupUp(group);
            }
        }

        public void MoveGroupDown(string id, int group)
        {
            ChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Forwards the group index as given, with no range check.
                chartManager.Chart.MoveGroupDown(group);
            }
        }

        public void MoveToGroup(string id, MoveToGroupRequest cmd)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                int layerIndex = cmd.LayerIndex;
                int panelIndex = cmd.PanelIndex;
                int toGroupIndex = cmd.ToGroupIndex;
                bool isNewGroup = cmd.IsNewGroup;
                PriceAxisPositionFlags priceAxisPosition = cmd.PriceAxisPosition;
                // The response repeats every request field, so the client can apply the same move.
                ChangeGroupResponse changeGroup = new ChangeGroupResponse();
                changeGroup.LayerIndex = layerIndex;
                changeGroup.PanelIndex = panelIndex;
                changeGroup.ToGroupIndex = toGroupIndex;
                changeGroup.IsNewGroup = isNewGroup;
                changeGroup.PriceAxisPosition = priceAxisPosition;
                // The client is told about the group change before the model moves the panel, and
                // a full data push follows.
                chartManager.SendChangeGroup(id, changeGroup);
                chartManager.Chart.MoveToGroup(layerIndex, panelIndex, toGroupIndex, isNewGroup, priceAxisPosition);
                chartManager.PushData();
            }
        }

        public void ClearChart(string id, bool remainFirstStudy, bool resetToDefault, bool remainTrendlineAndDrawing = false)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                if (chartManager.EnableTSE)
                {
                    foreach (var layer in chartManager.Chart.Layers)
                    {
                        // Every layer is removed from the request manager before the clear; the
                        // last argument is false only for the primary layer, so with primary layer
                        // 0, layers 1 and 2 pass true.
                        chartManager.RemoveFromRequestManager(layer.LayerIndex, layer.Symbols, null, chartManager.Chart.PrimaryLayerIndex == layer.LayerIndex ? false : true);
                    }
                }

                // remainTrendlineAndDrawing defaults to false, so callers must ask for trend lines
                // and drawings to be kept.
                chartManager.Chart.ClearChart(remainFirstStudy, resetToDefault, remainTrendlineAndDrawing);

                if (chartManager.EnableTSE)
                {
                    // After the clear, whatever remains on the chart is requested again from TSS
                    // in one call.
                    chartManager.RequestSymbolCacheFromTSS(chartManager.Chart);
                }
            }
        }

        public void SendClearChartResponse(string id)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // This is separate from ClearChart: an empty ClearChartResponse is sent only when
                // a caller asks for it.
                ClearChartResponse clearChart = new ClearChartResponse();
                chartManager.SendClearChartResponse(id, clearChart);
            }
        }

        public void OnTSSDataResponse(string id, int layerIndex, object request)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // TSS callbacks are routed by chart id; a response for an id that is no longer in
                // the mapping is dropped without notice.
                chartManager.OnTSSDataResponse(layerIndex, request);
            }
        }
        public void OnTSSDataResponseNotSuccess(string id, int layerIndex, object request)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Failed responses follow the same routing, with the same silent drop for unknown
                // ids.
                chartManager.OnTSSDataResponseNotSuccess(layerIndex, request);
            }
        }
        public void OnTSSSendLastTimeUpdate(string id, int layerIndex, object request)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Last-time updates are routed the same way, to the layer index TSS reports.
                chartManager.OnTSSSendLastTimeUpdate(layerIndex, request);
            }
        }

        ///Some times we push data in command executing functions, it will reset AddGroupIndex.
        ///Need to do something before pushing data or we can do it in function PushData function. 
        public void ClearGroupIndexes(string id)
        {
            AMChartManager chartManager = _charts.GetObject(id);
            if (chartManager != null)
            {
                // Delegates to the chart, which holds the indexes that AddPanelAndChangeStudy
                // records through AddGroupIndex.
                chartManager.Chart.ClearGroupIndexes();
            }
        }

        public void RemoveChart(string id)
        {
            // Lookup, dispose and removal run under one lock on the mapping; a second call for the
            // same id finds no entry and does nothing.
            lock (_charts)
            {
                AMChartManager chartManager = _charts.GetObject(id);
                if (chartManager != null)
                {
                    // The manager is deactivated before its chart is disposed and before the entry
                    // leaves the mapping.
                    chartManager.SetActive(false);

                    chartManager.Chart.Dispose();
                    _charts.Remove(id);

                    // Cache state for the id is cleared only when TSE was enabled on that manager.
                    if (chartManager.EnableTSE)
                        AMStudyCacheState.Instance.RemoveChartId(id);
                }
            }
        }
        public bool CompareSpecialChartType(string chartID, int layer, string newChartTypeID)
        {
            AMChartManager chartManager = _charts.GetObject(chartID);
            bool needUpdate = false;
            if (chartManager != null)
            {
                // Lowercasing makes the match ignore case, so "Renko" and "RENKO" both count; a
                // null type id throws here when the chart exists. The layer index is not
                // range-checked.
                newChartTypeID = newChartTypeID.ToLower();
                bool originalIsSpecial = chartManager.Chart.Layer(layer).IsSpecialChartType;
                // Only renko, kagi and linebreak count as special, and the result is true only
                // when this differs from the layer's current flag; e.g. a special layer changing
                // to "line" gives true, and renko to kagi gives false.
                bool newChartIsSpecial = newChartTypeID == "renko" || newChartTypeID == "kagi" || newChartTypeID == "linebreak";
                needUpdate = (originalIsSpecial != newChartIsSpecial);
            }
            return needUpdate;
        }
    }
}
