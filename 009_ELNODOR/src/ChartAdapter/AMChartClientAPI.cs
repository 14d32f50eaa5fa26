/*
 * Holds the chart-level operations of AMChartClient: it creates chart managers on demand, sets
 * symbols, table templates and bar windows, and asks TSS for symbol caches when a chart has TSE
 * on. Every method that takes a chart id goes through CreateChart, so an unknown id creates that
 * chart first. The bar-window methods store the requested window on the manager, widen it to what
 * the layers need, request TSE data where required, and then apply it to each layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelreVel.Charts;
using SelreVel.Utilities;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.TSC;

using ELNODOR.ChartAdapter.Message;

namespace ELNODOR.ChartAdapter {
    public partial class AMChartClient {
        public AMClient Client {
            get { return _client; }
        }

        /// <summary>
        /// Set to false by the AMChartClient constructor.
        /// </summary>
        public bool IsDeviceOptimized { get; set; }

        internal void SetBarConflation(bool flag) {
            if (Client != null && Client.CoreMain != null) {
                Client.CoreMain.SetBarConflation(flag);
            }
        }

        /// <summary>
        /// Creates or fetches a manager under a lock on _charts. The bar queue depends on the id
        /// prefix: "TIMEANDSALES" uses the core DQ queue, "CHARTTABLE" or "MATRIX" uses the extra
        /// bar queue, and all other ids use the main bar queue. version is used only on creation.
        /// An existing chart pushes its data when isPush is true.
        /// </summary>
        public AMChartManager CreateChart(string id, int version, bool isPush = true) {
            lock (_charts) {
                AMChartManager mgr = (AMChartManager)_charts.GetObject(id);
                if (mgr == null) {
                    if (id.StartsWith("TIMEANDSALES")) {
                        mgr = new AMChartManager(this, id, new Chart(_client.CoreMain, _client.CoreMain.CoreDQ, EnableTSE), version);
                    } else if (id.StartsWith("CHARTTABLE") || id.StartsWith("MATRIX")) {
                        mgr = new AMChartManager(this, id, new Chart(_client.CoreMain, DelegateQueuePool.Instance.GetExtraBarQueue(), EnableTSE), version);
                    } else {
                        mgr = new AMChartManager(this, id, new Chart(_client.CoreMain, DelegateQueuePool.Instance.GetMainBarQueue(), EnableTSE), version);
                    }

                    _charts.Add(id, mgr);
                    // TSE charts are registered with the study cache state, which SetSymbol later
                    // asks about local database clears.
                    if (mgr.EnableTSE) {
                        AMStudyCacheState.Instance.AddChartId(id);
                    }
                } else {
                    if(isPush) {
                        mgr.PushData();
                    }
                }
                return mgr;
            }
        }

        /// <summary>
        /// Creates without pushing data. The two-argument overload keeps isPush true, so it pushes
        /// when the chart already exists.
        /// </summary>
        public void AddChart(string chartID) {
            CreateChart(chartID, 1, false);
        }

        public void AddChart(string chartID, int version) {
            CreateChart(chartID, version);
        }

        /// <summary>
        /// Goes through CreateChart with isPush true, so setting a symbol on an existing chart
        /// first pushes its current data.
        /// </summary>
        public void SetSymbol(string chartID, string symbol, int layerIndex = 0, bool isFlexRealTime = true) {
            AMChartManager chartMgr = CreateChart(chartID, 1);
            if (chartMgr != null) {
                if (!chartMgr.EnableTSE) {
                    chartMgr.Chart.SetSymbol(symbol, layerIndex, isFlexRealTime, false);
                } else {
                    // With TSE, the chart returns the symbol it replaced. A different previous
                    // symbol is dropped from the request manager, and a single symbol (no comma)
                    // gets its cache requested.
                    string oldSymbol = chartMgr.Chart.SetSymbol(symbol, layerIndex, isFlexRealTime, chartMgr.EnableTSE);

                    if (!string.IsNullOrEmpty(oldSymbol) && !oldSymbol.Equals(symbol)) {
                        chartMgr.RemoveFromRequestManager(layerIndex, oldSymbol, symbol, true);
                    }

                    if (!symbol.Contains(",")) {
                       chartMgr.RequestSymbolCacheFromTSS(layerIndex, symbol);
                    }

                    // After a local database clear for this chart, the flag is reset and every
                    // non-primary layer re-requests its first expression's symbol.
                    if (AMStudyCacheState.Instance.DidClearLocalDBCache(chartID)) {
                        AMStudyCacheState.Instance.ResetClearLocalDBCacheState(chartID);
                        foreach (var layer in chartMgr.Chart.Layers) {
                            if (layer.LayerIndex != chartMgr.Chart.PrimaryLayerIndex) {
                                chartMgr.RequestSymbolCacheFromTSS(layer.LayerIndex, layer.Expressions[0].Symbol);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies each field into a new template and replaces the chart's template; a null list
        /// throws.
        /// </summary>
        public void SetChartTableTemplate(string chartID, List<FieldTemplate> listFieldTemplate) {
            AMChartManager chartMgr = CreateChart(chartID, 1);
            if (chartMgr != null) {
                SelreVel.Charts.Models.ChartTableTemplate template = new SelreVel.Charts.Models.ChartTableTemplate();
                foreach (var field in listFieldTemplate) {
                    template.AddField(field.FieldName, field.PanelIndex, field.StudyIndex, field.FieldType, field.FromLineLabel);
                }
                chartMgr.Chart.SetChartTableTemplate(template);
            }
        }

        /// <summary>
        /// Stores the requested window before widening, so later SetBarWindowAll calls start from
        /// what was asked. The layer then widens barsBack and barsForward to its own needs and
        /// applies them, after any TSE cache requests for its expressions.
        /// </summary>
        public void SetBarWindow(string chartID, double refBarTime, int barsBack, int barsForward, int layerIndex = 0) {
            AMChartManager chartMgr = CreateChart(chartID, 1, false);
            if(chartMgr != null && layerIndex >= 0) {
                var layer = chartMgr.Chart.Layers[layerIndex];
                chartMgr.ReqBarBacks = barsBack;
                chartMgr.ReqBarForward = barsForward;
                chartMgr.ReqDateTime = refBarTime.ToDateTime();

                layer.GetMaxBarWindow(ref barsBack, ref barsForward);
                if (chartMgr.EnableTSE) {
                    foreach(var exp in layer.Expressions) {
                        chartMgr.RequestSymbolCacheFromTSS(layerIndex, exp.Symbol);
                    }
                }
                layer.SetBarWindow(chartMgr.ReqDateTime, barsBack, barsForward);
            }
        }

        public void SetBarWindowAll(string chartID, bool needImage = true) {
            AMChartManager chartMgr = CreateChart(chartID, 1, false);
            if(chartMgr != null) {
                int barsForward = chartMgr.ReqBarForward;
                int barsBacks = chartMgr.ReqBarBacks;
                GetMaxBarsWindow(chartMgr.Chart, ref barsBacks, ref barsForward);

                // True when widening changed either value, for example a stored 500 back raised to
                // 800.
                bool isBarBackChanged = (barsBacks != chartMgr.ReqBarBacks) ? true : barsForward != chartMgr.ReqBarForward;
                for (int i = 0; i < chartMgr.Chart.Layers.Count; i++) {
                    // The | binds tighter than &&, so this means EnableTSE && (needImage ||
                    // isBarBackChanged).
                    if (chartMgr.EnableTSE && needImage | isBarBackChanged) {
                        chartMgr.RequestSymbolCacheFromTSS(i, chartMgr.Chart.Layer(i).Symbol);
                    }

                    chartMgr.Chart.Layer(i).SetBarWindow(chartMgr.ReqDateTime, barsBacks, barsForward);
                }
            }
        }

        /// <summary>
        /// Stores the new request. A TSE cache is then requested only for layers whose actual bars
        /// back is below the widened value, before the window is applied to every layer.
        /// </summary>
        public void SetBarWindowAll(string chartID, double refBarTime, int barsBack, int barsForward) {
            AMChartManager chartMgr = CreateChart(chartID, 1, false);
            if (chartMgr != null) {
                chartMgr.ReqBarBacks = barsBack;
                chartMgr.ReqBarForward = barsForward;
                chartMgr.ReqDateTime = refBarTime.ToDateTime();
                GetMaxBarsWindow(chartMgr.Chart, ref barsBack, ref barsForward);

                for (int i = 0; i < chartMgr.Chart.Layers.Count; i++) {
                    if (chartMgr.EnableTSE && chartMgr.Chart.Layer(i).ActualBarWindow.BarsBack < barsBack) {
                        chartMgr.RequestSymbolCacheFromTSS(i, chartMgr.Chart.Layer(i).Symbol);
                    }

                    chartMgr.Chart.Layer(i).SetBarWindow(chartMgr.ReqDateTime, barsBack, barsForward);
                }
            }
        }

        /// <summary>
        /// Each layer starts from the same input and may raise it; the result is the largest value
        /// in either direction and never below the input. Example: input 500 back / 10 forward,
        /// layers wanting 800/10 and 600/50, gives 800/50.
        /// </summary>
        public void GetMaxBarsWindow(Chart chart, ref int barsBack, ref int barsForward) {
            int maxBarsBack = barsBack;
            int maxBarsForward = barsForward;
            for (int i = 0; i < chart.Layers.Count; i++) {
                int layerBarsBack = barsBack;
                int layerBarsForward = barsForward;

                chart.Layer(i).GetMaxBarWindow(ref layerBarsBack, ref layerBarsForward);
                maxBarsBack = layerBarsBack > maxBarsBack ? layerBarsBack : maxBarsBack;
                maxBarsForward = layerBarsForward > maxBarsForward ? layerBarsForward : maxBarsForward;
            }
            barsBack = maxBarsBack;
            barsForward = maxBarsForward;
        }

        /// <summary>
        /// Returns false only when the primary layer is a special chart type and fewer than 3000
        /// bars back are asked for; for example 2000 is rejected.
        /// </summary>
        public bool ValidateSpecialChartToSetBarWindows(string chartID, int newBarsBack) {
            bool success = true;
            AMChartManager chartMgr = CreateChart(chartID, 1, false);

            if(chartMgr != null && chartMgr.Chart.Layer(chartMgr.Chart.PrimaryLayerIndex).IsSpecialChartType) {
                if (newBarsBack < 3000) {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Acts only for a valid layer and when CompareSpecialChartType returns true. A layer that
        /// is not special yet gets 3000 back / 200 forward; a special one gets 800 / 200, both at
        /// reference time 8.64e+15.
        /// </summary>
        public void ResetBarWindowsOnChangeChartType(string chartID, int layerIndex, string newChartTypeID) {
            AMChartManager chartMgr = CreateChart(chartID, 1, false);
            if (chartMgr != null && layerIndex >= 0 && layerIndex < chartMgr.Chart.Layers.Count && CompareSpecialChartType(chartID, layerIndex, newChartTypeID)) {
                if (!chartMgr.Chart.Layer(layerIndex).IsSpecialChartType) {
                    SetBarWindowAll(chartID, 8.64e+15, 3000, 200);
                } else {
                    SetBarWindowAll(chartID, 8.64e+15, 800, 200);
                }
            }
        }

        /// <summary>
        /// The window is widened to what the layers need before the cache is requested for every
        /// symbol on layer 0.
        /// </summary>
        public void RequestSymbolCacheFromTSS(string chartID, List<string> symbols, int barType, int barWidth, int barBacks, int barFwd) {
            AMChartManager chartMgr = CreateChart(chartID, 1, false);
            if (chartMgr != null) {
                GetMaxBarsWindow(chartMgr.Chart, ref barBacks, ref barFwd);
                foreach (var symbol in symbols) {
                    chartMgr.ProcessRequestSymbolCacheFromTSS(0, symbol, barType, barWidth, barBacks, barFwd);
                }
            }
        }

        /// <summary>
        /// Requests each symbol on layer 0, using the manager's own width and window settings.
        /// </summary>
        public void RequestSymbolCacheFromTSS(string chartID, List<string> symbols) {
            AMChartManager chartMgr = CreateChart(chartID, 1, false);
            if (chartMgr != null) {
                foreach (var symbol in symbols) {
                    chartMgr.RequestSymbolCacheFromTSS(0, symbol);
                }
            }
        }
    }
}
