/*
 * Connects one server-side chart model to a remote client session. It sets itself as the callback
 * target on chart layers and turns layer, panel, price, title and alert changes into response
 * messages, each stamped with the client UID, a chart ID and the latest request ID and sequence
 * number, then sends them through the client. Before sending chart, layer or panel data, it asks a
 * study calculation engine whether its cache is ready and holds the send if it is not. The
 * constructor picks one of two engine variants from the client's EnableTSE flag. Bar history is
 * looked up in the local SQLite store first. On a miss, a watcher is registered and a GetBars
 * request goes to the server, and the reply comes back through OnTSSDataResponse. Request and
 * readiness state is shared through the AMStudyCacheState singleton, keyed by request ID and by a
 * key built from chart, layer, symbol, bar type and bar width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.SQLiteEntity.Message;
using SelreVel.Studies;
using SelreVel.WebServer;
using SQLiteEntity;

namespace ELNODOR.ChartAdapter
{
    /// <summary>
    /// One instance per chart ID and client session. SetActive(false) mutes the data, panel, price,
    /// title and instrument sends, but not the removal, clear, alert or symbol-cache paths.
    /// </summary>
    public class AMChartManager : ChartManager
    {
        /// <summary>
        /// Prefix added to the request IDs of study extra-symbol requests. OnTSSDataResponse tests
        /// for it to route a reply to the waiting study callback instead of pushing a full chart
        /// update.
        /// </summary>
        const string EXTRA_SYMBOL = "XtraSymb_";

        private AMChartClient amclient;
        private string chartID;
        private int version;
        private Chart chart;

        /// <summary>
        /// Request ID and sequence number copied onto every outgoing response. This class only
        /// reads them; callers set them through the properties before triggering sends.
        /// </summary>
        private string latestReqID;
        private int latestSeqNo;

        /// <summary>
        /// Stored negated so that the default false leaves a new manager active. SetActive is the
        /// only writer.
        /// </summary>
        private bool inactive;
        /// <summary>
        /// Bar-window overrides for symbol-cache requests. A value of zero or less means the
        /// layer's actual bar window is used instead.
        /// </summary>
        private int reqBarBack;
        private int reqBarForward;

        /// <summary>
        /// Always assigned in the constructor, after ProcessChartInit has run. The template
        /// branches of SendUpdate and SendLayerUpdate therefore call it without a null check.
        /// </summary>
        private AMStudyCalcEngineBase studyCalcEngine;

        public bool IsActive
        {
            get { return !inactive; }
        }

        public string LatestReqID { get { return latestReqID; } set { latestReqID = value; } }
        public int LatestSeqNo { get { return latestSeqNo; } set { latestSeqNo = value; } }

        public string ChartID { get { return chartID; } set { chartID = value; } }

        public int ReqBarBacks
        {
            get { return reqBarBack; }
            set { reqBarBack = value; }
        }

        public int ReqBarForward
        {
            get { return reqBarForward; }
            set { reqBarForward = value; }
        }

        /// <summary>
        /// These three flags are read live from the client on each call. CreateLayer can give an
        /// individual layer different values, which these properties do not reflect.
        /// </summary>
        public bool EnableTSE
        {
            get { return amclient.EnableTSE; }
        }

        public bool TSEDelay
        {
            get { return amclient.TSEDelay; }
        }

        public bool TSESnapshot
        {
            get { return amclient.TSESnapshot; }
        }

        public AMStudyCalcEngineBase StudyCalcEngine
        {
            get { return studyCalcEngine; }
        }

        public DateTime ReqDateTime = DateTime.MaxValue;

        /// <summary>
        /// Layer 0 gets its handlers and the client's TSE flags before the core gateway's
        /// ProcessChartInit receives the chart's bar queue. The study engine is created only after
        /// that call, so any send made during init sees a null engine. The non-template paths of
        /// SendUpdate, SendLayerUpdate and SendPanelUpdate treat a null engine as ready.
        /// </summary>
        public AMChartManager(AMChartClient client, string chartID, Chart chart, int version)
            : base(client, chart)
        {
            this.chartID = chartID;
            this.chart = chart;
            this.version = version;
            this.amclient = client;

            var layer = this.Chart.Layer(0);
            layer.InstrumentChangedHandler = InstrumentChanged;
            layer.TitleUpdateHandler = this.SendTitleUpdate;
            layer.UpdateHandler = SendDataUpdate;
            layer.PanelUpdateHandler = SendPanelUpdate;
            layer.PriceUpdateHandler = SendPriceUpdate;
            layer.SendAlertMessageBoxHandler = SendAlertMessageBox;
            layer.OnRTDataResponse = OnRTDataResponse;
            layer.OnTSSExtraSymbolRequest = OnTSSExtraSymbolRequest;

            // Layer 0 always mirrors the client's flags. Other layers get their flags only through
            // CreateLayer's arguments.
            layer.EnableTSE = client.EnableTSE;
            layer.TSEDelay = client.TSEDelay;
            layer.TSESnapshot = client.TSESnapshot;

            // In TSE mode, the bar window is reset: the current reference time and bars-back are
            // kept, and a fixed 60 is passed as the third argument.
            if(layer.EnableTSE)
            {
                layer.SetBarWindow(layer.BarWindow.RefBarTime, layer.BarWindow.BarsBack, 60);
            }

            this.amclient.CoreGW.ProcessChartInit(this, chart.BarQueue);

            // AMStudyCalcEngine is used when TSE is off and AMStudyCalcEngineTSE when it is on.
            // The choice is made once and is not revisited when flags change later.
            if (!client.EnableTSE)
            {
                this.studyCalcEngine = new AMStudyCalcEngine(this, this.amclient, this.chart);
            }
            else
            {
                this.studyCalcEngine = new AMStudyCalcEngineTSE(this, this.amclient, this.chart);
            }
        }

        /// <summary>
        /// CreateLayer(0, ...) sets the same NoGaps flag, so either call leaves layer 0 without
        /// gaps.
        /// </summary>
        public void Init()
        {
            this.Chart.Layer(0).NoGaps = true;
        }

        public Chart Chart
        {
            get { return chart; }
        }

        /// <summary>
        /// Rewires an already existing layer to this manager's handlers, using the TSE flags passed
        /// in rather than the client's. An out-of-range index or a null layer is silently ignored.
        /// The index is always returned unchanged: with 3 layers, CreateLayer(3, ...) wires nothing
        /// and still returns 3.
        /// </summary>
        public int CreateLayer(int layerIndex, bool enableTSE, bool tseDelay, bool tseSnapshot)
        {
            if ((layerIndex >= 0) && (layerIndex < this.chart.Layers.Count))
            {
                var layer = this.chart.Layer(layerIndex);
                if (layer != null)
                {
                    layer.InstrumentChangedHandler = InstrumentChanged;
                    layer.TitleUpdateHandler = this.SendTitleUpdate;
                    layer.UpdateHandler = SendDataUpdate;
                    layer.PanelUpdateHandler = SendPanelUpdate;
                    layer.PriceUpdateHandler = SendPriceUpdate;
                    layer.SendAlertMessageBoxHandler = SendAlertMessageBox;
                    layer.OnRTDataResponse = OnRTDataResponse;
                    layer.OnTSSExtraSymbolRequest = OnTSSExtraSymbolRequest;

                    layer.EnableTSE = enableTSE;
                    layer.TSEDelay = tseDelay;
                    layer.TSESnapshot = tseSnapshot;
                    if (layerIndex == 0)
                    {
                        layer.NoGaps = true;
                    }
                }
            }
            return layerIndex;
        }

        /// <summary>
        /// Sends symbol descriptions for layer 0 only, and only when it has at least one
        /// expression. Any exception is swallowed without logging.
        /// </summary>
        private void Title_TitleChanged(object sender, EventArgs e)
        {
            if (inactive)
                return;

            try
            {
                Collection<ChartExpression> expressions = chart.Layer(0).Expressions;
                List<SymbolData> symbols = new List<SymbolData>(expressions.Count);
                foreach (ChartExpression expr in expressions)
                {
                    symbols.Add(PrepareSymbolUpdate(expr));
                }
                if (symbols.Count > 0)
                {
                    Message.ChartSymbolDescResponse resp = new Message.ChartSymbolDescResponse();
                    resp.ClientSessionID = this.amclient.UID;
                    resp.ChartID = chartID;
                    resp.RequestID = this.latestReqID;
                    resp.SeqID = this.latestSeqNo;
                    resp.LayerIndex = chart.Layer(0).LayerIndex;
                    resp.Symbols = symbols;
                    // The primary flag lets the client tell the primary layer apart; it is derived
                    // from the chart's PrimaryLayerIndex, not from position 0.
                    resp.IsPrimaryLayer = resp.LayerIndex == chart.PrimaryLayerIndex;
                    amclient.SendMsgToClient(resp);
                }
            }
            catch (Exception e2)
            {
            }
        }

        /// <summary>
        /// Pushes the full chart state in three steps. First, one symbol-description response per
        /// layer that has expressions. Second, a full SendUpdate. Third, trendline and draw-object
        /// responses for every panel of those layers. Unlike SendUpdate, the third step sends even
        /// when a panel has no trend items or draw objects, so the client receives empty lists and
        /// can clear old ones.
        /// </summary>
        public override void PushData()
        {
            if (inactive)
                return;

            try
            {
                //send symbols
                object[] temp = new object[chart.Layers.Count];
                for (int i = 0; i < chart.Layers.Count; ++i)
                {
                    ChartLayerViewModel layer = chart.Layer(i);
                    // Layers without expressions are skipped here and again in the panel loop
                    // below, so they get neither symbols nor trend or draw data.
                    if (layer.Expressions.Count > 0)
                    {
                        Collection<ChartExpression> expressions = layer.Expressions;
                        List<SymbolData> symbols = new List<SymbolData>(expressions.Count);
                        List<PriceData> prices = new List<PriceData>(expressions.Count);
                        foreach (ChartExpression expr in expressions)
                        {
                            symbols.Add(PrepareSymbolUpdate(expr));
                            prices.Add(PreparePriceUpdate(expr));
                        }
                        temp[i] = prices;
                        Message.ChartSymbolDescResponse resp = new Message.ChartSymbolDescResponse();
                        resp.ClientSessionID = this.amclient.UID;
                        resp.ChartID = chartID;
                        resp.RequestID = this.latestReqID;
                        resp.SeqID = this.latestSeqNo;
                        resp.LayerIndex = i;
                        resp.Symbols = symbols;
                        resp.IsPrimaryLayer = resp.LayerIndex == chart.PrimaryLayerIndex;

                        amclient.SendMsgToClient(resp);
                    }
                }
                //send chartdata for all layer
                this.SendUpdate(UpdateFlag.All);
                //send layerdata for each layer
                for (int i = 0; i < chart.Layers.Count; ++i)
                {
                    ChartLayerViewModel layer = chart.Layer(i);
                    // Computed before the expressions check, so it runs for every layer. It
                    // returns the layer's comma-split Symbols string.
                    string[] symbols = GetLayerSymbol(i);
                    if (layer.Expressions.Count > 0)
                    {
                        for (int j = 0; j < layer.Panels.Count; ++j)
                        {
                            ChartPanelViewModel panel = layer.Panels[j];

                            Message.GetTrendlineResponse resp = new Message.GetTrendlineResponse();
                            resp.ClientSessionID = this.amclient.UID;
                            resp.ChartID = chartID;
                            resp.RequestID = latestReqID;
                            resp.SeqID = latestSeqNo;
                            resp.Data = panel.Trend.GetTrendData();
                            resp.LayerIndex = i;
                            resp.PanelIndex = j;
                            resp.Symbols = symbols;

                            amclient.SendMsgToClient(resp);

                            Message.GetDrawObjectResponse respDrawObject = new Message.GetDrawObjectResponse();
                            respDrawObject.ClientSessionID = this.amclient.UID;
                            respDrawObject.ChartID = chartID;
                            respDrawObject.RequestID = latestReqID;
                            respDrawObject.SeqID = latestSeqNo;
                            respDrawObject.Data = panel.DrawObject;
                            respDrawObject.LayerIndex = i;
                            respDrawObject.PanelIndex = j;
                            respDrawObject.Symbols = symbols;

                            amclient.SendMsgToClient(respDrawObject);
                        }
                    }
                }
            }
            catch (Exception e2)
            {
                Console.WriteLine("PushData Error:" + e2.Message);
            }
        }

        /// <summary>
        /// Resends only the chart and study data, leaving out the symbol-description step of
        /// PushData.
        /// </summary>
        public override void PushChartStudyData()
        {
            if (inactive)
                return;

            try
            {
                //send chartdata for all layer
                this.SendUpdate(UpdateFlag.All);
            }
            catch (Exception e)
            {
                Console.WriteLine("PushData Error:" + e.Message);
            }
        }

        /// <summary>
        /// With no engine, data counts as ready. Otherwise the engine's own readiness check
        /// decides.
        /// </summary>
        public bool ValidateDataIsReady()
        {
            if (studyCalcEngine == null)
                return true;
            return studyCalcEngine.ValidateDataIsReady();

        }

        /// <summary>
        /// Collects every study of every panel in every layer, converted with UpdateFlag.All and
        /// tagged with its layer index. A panel's MasterStudyGroup is used only as a fallback, when
        /// none of its StudyGroups studies converted to a non-null StudyData. For example, a panel
        /// whose StudyGroups are all empty, or whose studies all convert to null, contributes its
        /// master group's studies instead.
        /// </summary>
        public StudyGroupData GetAllSavedStudies()
        {
            var studyGroup = new StudyGroupData();
            var studyList = new List<StudyData>();
            studyGroup.Studies = studyList;

            if(this.chart != null && this.chart.Layers != null)
            {
                for (int i = 0; i < chart.Layers.Count; ++i)
                {
                    foreach(var panel in this.chart.Layer(i).Panels)
                    {
                	    // Reset per panel, so one panel's fallback decision does not affect the
                	    // next.
                	    var savedStudy = false;
                        if(panel.StudyGroups != null && panel.StudyGroups.Count > 0)
                        {
                            foreach(var sg in panel.StudyGroups)
                            {
                		        foreach( var study in sg.Studies)
                		        {
                                    StudyData sd = ConvertToStudyData(study, StudyCommands.GetID(study.GetType()), UpdateFlag.All, i);
                                    if(sd != null)
                                    {
                                        savedStudy = true;
                                        studyList.Add(sd);
                                    }
                		        }
                            }
                      }
                      if(!savedStudy && panel.MasterStudyGroup != null)
                      {
                		    foreach( var study in panel.MasterStudyGroup.Studies)
                		    {
                                StudyData sd = ConvertToStudyData(study, StudyCommands.GetID(study.GetType()), UpdateFlag.All, i);
                                if(sd != null)
                                {
                                    studyList.Add(sd);
                                }
                		    }
                      }
                    }
                }
            }
            return studyGroup;
        }
        
        /// <summary>
        /// Two paths, chosen by whether the chart has a template. Without one, the engine must
        /// report the layer cache ready. Then a ChartData response goes out, followed by trendline
        /// and draw-object responses for panels that actually have items. With a template, the
        /// engine is still asked to prepare, but its answer is ignored and only a chart-table
        /// response is sent. Exceptions are logged to the console and not rethrown.
        /// </summary>
        public override void SendUpdate(UpdateFlag flag)
        {
            if (inactive)
                return;

            try
            {
                if (this.Chart.Template == null)
                {
                    // A false result from the engine holds the whole update. Nothing is sent,
                    // including trend or draw data, until a later call finds the cache ready.
                    if (this.studyCalcEngine == null || 
                        this.studyCalcEngine.PrepareLayerCacheNoNaN(flag))
                    {
                        // The ChartData is disposed as soon as this block ends, right after
                        // SendMsgToClient returns.
                        using (ChartData data = PrepareUpdate(flag))
                        {
                            Message.ChartDataResponse resp = new Message.ChartDataResponse();
                            resp.ClientSessionID = this.amclient.UID;
                            resp.ChartID = chartID;
                            resp.RequestID = this.latestReqID;
                            resp.SeqID = this.latestSeqNo;
                            resp.Data = data;

                            this.amclient.SendMsgToClient(resp);

                            for (int i = 0; i < chart.Layers.Count; ++i)
                            {
                                ChartLayerViewModel layer = chart.Layers[i];
                                string[] symbols = GetLayerSymbol(i);

                                for (int j = 0; j < layer.Panels.Count; ++j)
                                {
                                    ChartPanelViewModel panel = layer.Panels[j];

                                    // Empty panels are skipped here, unlike in PushData, which
                                    // sends every panel's lists.
                                    if (panel.Trend.Items.Count > 0)
                                    {
                                        Message.GetTrendlineResponse respTrend = new Message.GetTrendlineResponse();
                                        respTrend.ClientSessionID = this.amclient.UID;
                                        respTrend.ChartID = chartID;
                                        respTrend.RequestID = latestReqID;
                                        respTrend.SeqID = latestSeqNo;
                                        respTrend.Data = panel.Trend.GetTrendData();
                                        respTrend.LayerIndex = i;
                                        respTrend.PanelIndex = j;
                                        respTrend.Symbols = symbols;

                                        amclient.SendMsgToClient(respTrend);
                                    }
                                    if (panel.DrawObject.Count > 0)
                                    {
                                        Message.GetDrawObjectResponse respDrawObject = new Message.GetDrawObjectResponse();
                                        respDrawObject.ClientSessionID = this.amclient.UID;
                                        respDrawObject.ChartID = chartID;
                                        respDrawObject.RequestID = latestReqID;
                                        respDrawObject.SeqID = latestSeqNo;
                                        respDrawObject.Data = panel.DrawObject;
                                        respDrawObject.LayerIndex = i;
                                        respDrawObject.PanelIndex = j;
                                        respDrawObject.Symbols = symbols;

                                        amclient.SendMsgToClient(respDrawObject);
                                    }
                                }
                            }
                        }
                    }
                }
                else  //should only do the Chart Data part.
                {
                    // The return value is discarded, so in template mode the table is sent whether
                    // or not the cache reported ready.
                    this.studyCalcEngine.PrepareLayerCacheNoNaN(flag);

                    using (ChartTableData data = PrepareChartTableUpdate(flag))
                    {
                        Message.ChartTableResponse resp = new Message.ChartTableResponse();
                        resp.ClientSessionID = this.amclient.UID;
                        resp.ChartID = chartID;
                        resp.RequestID = this.latestReqID;
                        resp.SeqID = this.latestSeqNo;
                        resp.Data = data;

                        this.amclient.SendMsgToClient(resp);
                    }
                }
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendUpdate Error:" + e2.Message);
            }
        }

        /// <summary>
        /// Uses the chartID argument instead of the field, and does not check the inactive flag, so
        /// removal notices still go out on an inactive manager.
        /// </summary>
        public void SendRemoveLayer(string chartID, int layerIndex)
        {
            try
            {
                Message.RemoveLayerResponse resp = new Message.RemoveLayerResponse();
                resp.ClientSessionID = this.amclient.UID;
                resp.ChartID = chartID;
                resp.RequestID = this.latestReqID;
                resp.SeqID = this.latestSeqNo;
                resp.LayerIndex = layerIndex;
                this.amclient.SendMsgToClient(resp);
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendRemoveLayer Error:" + e2.Message);
            }
        }

        /// <summary>
        /// The caller builds the message body; only the routing header is filled in here, using
        /// this manager's latest request ID and sequence number.
        /// </summary>
        public void SendRemoveGroup(string chartID, Message.RemoveGroupResponse removeGroupResp)
        {
            try
            {
                removeGroupResp.ClientSessionID = this.amclient.UID;
                removeGroupResp.ChartID = chartID;
                removeGroupResp.RequestID = this.latestReqID;
                removeGroupResp.SeqID = this.latestSeqNo;
                this.amclient.SendMsgToClient(removeGroupResp);
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendRemoveLayer Error:" + e2.Message);
            }
        }

        public void SendRemoveNonPrimary(string chartID, Message.RemoveNonPrimaryResponse removeNonPrimary)
        {
            try
            {
                removeNonPrimary.ClientSessionID = this.amclient.UID;
                removeNonPrimary.ChartID = chartID;
                removeNonPrimary.RequestID = this.latestReqID;
                removeNonPrimary.SeqID = this.latestSeqNo;
                this.amclient.SendMsgToClient(removeNonPrimary);
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendRemoveNonPrimary Error:" + e2.Message);
            }
        }

        public void SendChangeGroup(string chartID, Message.ChangeGroupResponse changeGroupResp)
        {
            try
            {
                changeGroupResp.ClientSessionID = this.amclient.UID;
                changeGroupResp.ChartID = chartID;
                changeGroupResp.RequestID = this.latestReqID;
                changeGroupResp.SeqID = this.latestSeqNo;
                this.amclient.SendMsgToClient(changeGroupResp);
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendChangeGroup Error:" + e2.Message);
            }
        }

        public void SendClearChartResponse(string chartID, Message.ClearChartResponse clearChartResp)
        {
            try
            {
                clearChartResp.ClientSessionID = this.amclient.UID;
                clearChartResp.ChartID = chartID;
                clearChartResp.RequestID = this.latestReqID;
                clearChartResp.SeqID = this.latestSeqNo;
                this.amclient.SendMsgToClient(clearChartResp);
            }
            catch (Exception e2)
            {
                Console.WriteLine("clearChartResp Error:" + e2.Message);
            }
        }

        //data come from TSS. 
        public void OnTSSDataResponse(int layerIndex, object request)
        {
            // Replies for a layer index that no longer exists, for example after layers were
            // removed, are dropped.
            if (layerIndex < 0 || layerIndex >= chart.Layers.Count)
            {
                return;
            }
            SQLiteEntity.TSSRequestMessage data = request as SQLiteEntity.TSSRequestMessage;
            AMStudyCacheState.Instance.SetDBState(data.RequestId, true);

            if (data.RequestId.StartsWith(EXTRA_SYMBOL))
            {
                SelreVel.Charts.ViewModels.ChartLayerViewModel.StudyExtraSymbolResponseDelegate studyCb = AMStudyCacheState.Instance.GetAndRemoveExtraSymbolCallback(data.RequestId);
                if (studyCb != null)
                {
                    RequestExtraSymbolCacheFromTSS(data as SQLiteEntity.GetBarsRequestMessage, chart.Layer(layerIndex), studyCb);
                }
            }
            else
            {
                this.SendUpdate(UpdateFlag.All | UpdateFlag.InstrumentChanged);
            }
        }

        /// <summary>
        /// The DB state is marked ready even on failure, so nothing keeps waiting on this request.
        /// Only GetBars requests produce a user-visible alert, with text looked up from the reply's
        /// error code, followed by a full update. Other request types only have their state
        /// updated.
        /// </summary>
        public void OnTSSDataResponseNotSuccess(int layerIndex, object request)
        {
            if (layerIndex < 0 || layerIndex >= chart.Layers.Count)
            {
                return;
            }
            SQLiteEntity.TSSRequestMessage data = request as SQLiteEntity.TSSRequestMessage;
            AMStudyCacheState.Instance.SetDBState(data.RequestId, true);
            if (data is SQLiteEntity.GetBarsRequestMessage)
            {
                SQLiteEntity.GetBarsRequestMessage getBarsReq = data as SQLiteEntity.GetBarsRequestMessage;
                AlertMessageBoxArgs alert = new AlertMessageBoxArgs();
                alert.Message = SQLiteEntity.TSSErrMsg.getError(getBarsReq.ResponseTSSErrCode);
                this.SendAlertMessageBox(alert, layerIndex);
                this.SendUpdate(UpdateFlag.All | UpdateFlag.InstrumentChanged);
            }
        }

        /// <summary>
        /// Hands the extended last bar carried by the message to the layer, which stores it as its
        /// external last TSE bar.
        /// </summary>
        public void OnTSSSendLastTimeUpdate(int layerIndex, object request)
        {
            if (layerIndex < 0 || layerIndex >= chart.Layers.Count)
            {
                return;
            }
            LastTimeUpdateMessage lastTimeUpdateMessage = request as LastTimeUpdateMessage;

            chart.Layers[layerIndex].PassDataToSaveExternalLastTSEBar(lastTimeUpdateMessage.GetTSEExtendBar());
        }

        /// <summary>
        /// Marks real-time data as arrived for this chart, layer, symbol and bar size. The key is
        /// built the same way as in RequestSymbolCacheFromTSS, so both sides refer to the same
        /// entry.
        /// </summary>
        public override void OnRTDataResponse(int layerIndex, string symbol, int barType, int barWidth)
        {
            string rtKey = AMStudyCacheState.Instance.RTKey(this.chartID, layerIndex, symbol, barType, barWidth);
            AMStudyCacheState.Instance.SetRTState(rtKey, true);
        }


        /// <summary>
        /// Passing the study callback makes ProcessRequestSymbolCacheFromTSS prefix the request ID
        /// and take the extra-symbol route.
        /// </summary>
        public override void OnTSSExtraSymbolRequest(int layerIndex, string extraSymbol, int barType, int barWidth, int barBacks, int barFwd, ChartLayerViewModel.StudyExtraSymbolResponseDelegate studyCallback)
        {
            ProcessRequestSymbolCacheFromTSS(layerIndex, extraSymbol, barType, barWidth, barBacks, barFwd, studyCallback);
        }

        /// <summary>
        /// Layer-scoped version of SendUpdate. Without a template, it sends one layer's data, gated
        /// by the engine's readiness for that layer. With a template, it sends the whole chart
        /// table, because the table is not split per layer, and ignores the engine's answer as
        /// SendUpdate does.
        /// </summary>
        public override void SendLayerUpdate(int layerIndex, UpdateFlag flag)
        {
            if (inactive)
                return;

            try
            {
                if (this.Chart.Template == null)
                {
                    if (this.studyCalcEngine == null || 
                        this.studyCalcEngine.PrepareLayerCacheNoNaN(layerIndex, flag))
                    {
                        using (ChartLayerUpdate update = PrepareLayerUpdate(layerIndex, flag))
                        {
                            Message.ChartLayerDataResponse resp = new Message.ChartLayerDataResponse();
                            resp.ClientSessionID = this.amclient.UID;
                            resp.ChartID = chartID;
                            resp.RequestID = this.latestReqID;
                            resp.SeqID = this.latestSeqNo;
                            resp.LayerIndex = layerIndex;
                            resp.Symbols = GetLayerSymbol(layerIndex);
                            resp.Data = update;

                            this.amclient.SendMsgToClient(resp);
                        }
                    }
                }
                else  //should only do the Chart Data part.
                {
                    this.studyCalcEngine.PrepareLayerCacheNoNaN(layerIndex, flag);

                    using (ChartTableData data = PrepareChartTableUpdate(flag))
                    {
                        Message.ChartTableResponse resp = new Message.ChartTableResponse();
                        resp.ClientSessionID = this.amclient.UID;
                        resp.ChartID = chartID;
                        resp.RequestID = this.latestReqID;
                        resp.SeqID = this.latestSeqNo;
                        resp.Data = data;

                        this.amclient.SendMsgToClient(resp);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("SendLayerUpdate Error:" + e.Message);
            }
        }

        /// <summary>
        /// Splits the layer's Symbols string on commas with no trimming and no dropping of empty
        /// entries; for example, "A,,B" gives ["A", "", "B"]. Returns null for an out-of-range
        /// index, so responses then carry null symbols.
        /// </summary>
        string[] GetLayerSymbol(int layerIndex)
        {
            string[] symbols = null;
            if (layerIndex >= 0 && layerIndex < chart.Layers.Count())
            {
                ChartLayerViewModel layer = chart.Layer(layerIndex);
                string[] delimiter = { "," };
                symbols = layer.Symbols.Split(delimiter, StringSplitOptions.None);
            }
            return symbols;
        }

        /// <summary>
        /// Left empty, so study changes reach the client only through panel, layer or full updates.
        /// </summary>
        public override void SendStudyUpdate(ChartPanelViewModel panel, int index)
        {
        }

        /// <summary>
        /// Without a template, it sends one panel's data once the engine reports that panel's cache
        /// ready, using UpdateFlag.Panel and 0 as the third argument. With a template, there is no
        /// per-panel message, so it falls back to a chart-data update of the whole chart.
        /// </summary>
        public override void SendPanelUpdate(ChartPanelViewModel panel, int layerIndex, int panelIndex)
        {
            if (inactive)
                return;

            try
            {
                if (this.Chart.Template == null)
                {
                    //if panel trend cause main chart.hold then the panel define will also hold
                    if (this.studyCalcEngine == null || 
                        this.studyCalcEngine.PreparePanelCacheNoNaN(panel, UpdateFlag.Panel))
                    {
                        ChartPanelData data = PreparePanelUpdate(panel, UpdateFlag.Panel, 0, layerIndex, panelIndex);
                        Message.ChartPanelDataResponse resp = new Message.ChartPanelDataResponse();
                        resp.ClientSessionID = this.amclient.UID;
                        resp.ChartID = chartID;
                        resp.RequestID = this.latestReqID;
                        resp.SeqID = this.latestSeqNo;
                        resp.LayerIndex = layerIndex;
                        resp.PanelIndex = panelIndex;
                        resp.Symbols = GetLayerSymbol(layerIndex);
                        resp.Data = data;
                        amclient.SendMsgToClient(resp);
                    }

                }
                else  //should only do the Chart Data part.
                {
                    SendUpdate(UpdateFlag.ChartData);
                }
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendPanelUpdate Error:" + e2.Message);
            }
        }

        /// <summary>
        /// Only prices of the first panel in a layer are sent; calls for any other panel index
        /// return without sending.
        /// </summary>
        public override void SendPriceUpdate(ChartExpression expr, int layerIndex, int panelIndex)
        {
            if (inactive || panelIndex != 0)
                return;

            try
            {
                PriceData data = PreparePriceUpdate(expr);
                Message.PriceDataResponse resp = new Message.PriceDataResponse();
                resp.ClientSessionID = this.amclient.UID;
                resp.ChartID = chartID;
                resp.RequestID = this.latestReqID;
                resp.SeqID = this.latestSeqNo;
                resp.LayerIndex = layerIndex;
                resp.Symbols = GetLayerSymbol(layerIndex);
                resp.PanelIndex = panelIndex;
                resp.Data = data;

                this.amclient.SendMsgToClient(resp);
            }
            catch (Exception e2)
            {
                Console.WriteLine("SendPriceUpdate Error:" + e2.Message);
            }
        }

        /// <summary>
        /// Only notifies the client of the change for a valid layer. Failures are swallowed without
        /// logging.
        /// </summary>
        public override void InstrumentChanged(int layerIndex)
        {
            if (inactive)
                return;
            if ((layerIndex >= 0) && (layerIndex < chart.Layers.Count))
            {
                try
                {
                    Message.InstrumentChangeResponse resp = new Message.InstrumentChangeResponse();
                    resp.ClientSessionID = this.amclient.UID;
                    resp.ChartID = chartID;
                    resp.RequestID = this.latestReqID;
                    resp.SeqID = this.latestSeqNo;
                    resp.LayerIndex = layerIndex;
                    this.amclient.SendMsgToClient(resp);
                }
                catch (Exception e2)
                {

                }
            }
        }

        /// <summary>
        /// A call whose args are SymbolEventArgs describes one symbol's state and error directly,
        /// and is sent even while the manager is inactive. Otherwise, the list is rebuilt from the
        /// layer's expressions. For layers above 0, a list whose symbols are all empty is not sent.
        /// A list that CheckErrorMessageToRemoveLayer flags causes a RemoveLayerRequest with
        /// acknowledgement to be issued, but the symbols are still sent afterwards. Layer 0 always
        /// sends.
        /// </summary>
        public override void SendTitleUpdate(EventArgs e, int layerIndex)
        {
            bool isPublisherCall = (e != null) && (e is SymbolEventArgs);
            if (inactive && !isPublisherCall)
                return;
            if ((layerIndex >= 0) && (layerIndex < chart.Layers.Count))
            {
                try
                {
                    List<SymbolData> symbols = null;
                    if (isPublisherCall)
                    {
                        symbols = new List<SymbolData>();
                        SymbolEventArgs args = (SymbolEventArgs)e;
                        var symbolData = new SymbolData();
                        symbolData.Symbol = args.Symbol;
                        symbolData.State = (int)args.State;
                        symbolData.ErrorMessage = args.Message;

                        symbols.Add(symbolData);
                    }

                    else
                    {
                        Collection<ChartExpression> expressions = chart.Layer(layerIndex).Expressions;
                        symbols = new List<SymbolData>(expressions.Count);
                        foreach (ChartExpression expr in expressions)
                        {
                            symbols.Add(PrepareSymbolUpdate(expr));
                        }
                    }

                    bool sendSymbols = true;
                    // For example, layer 2 with symbols ["", ""] sends nothing, while layer 0 with
                    // the same list still sends it.
                    if (layerIndex > 0 && symbols.Count > 0)
                    {
                        if (symbols.Where(item => string.IsNullOrEmpty(item.Symbol)).Count() == symbols.Count)
                        {
                            sendSymbols = false;
                        }
                        else if (this.CheckErrorMessageToRemoveLayer(symbols, layerIndex))
                        {
                            var removeLayereReq = new Message.RemoveLayerRequest();
                            removeLayereReq.ChartID = this.chartID;
                            removeLayereReq.LayerIndex = layerIndex;
                            removeLayereReq.RequireCmdAck = true;

                            // Goes through the client's request handler as if the client had asked
                            // for the removal, so the usual remove-layer path and its
                            // acknowledgement apply.
                            this.amclient.ProcessAspenChartRequest(removeLayereReq);
                        }
                    }
                    if (sendSymbols)
                    {
                        Message.ChartSymbolDescResponse resp = new Message.ChartSymbolDescResponse();
                        resp.ClientSessionID = this.amclient.UID;
                        resp.ChartID = chartID;
                        resp.RequestID = this.latestReqID;
                        resp.SeqID = this.latestSeqNo;
                        resp.LayerIndex = layerIndex;
                        resp.Symbols = symbols;
                        resp.IsPrimaryLayer = resp.LayerIndex == chart.PrimaryLayerIndex;

                        amclient.SendMsgToClient(resp);
                    }

                }
                catch (Exception e2)
                {

                }
            }
        }

        /// <summary>
        /// Not gated by the inactive flag, so alerts, including the failure alert from
        /// OnTSSDataResponseNotSuccess, reach the client even on an inactive manager. Errors are
        /// logged with AGChartUtils instead of the console.
        /// </summary>
        public override void SendAlertMessageBox(EventArgs e, int layerIndex)
        {
            try
            {
                AlertMessageBoxArgs args = e as AlertMessageBoxArgs;
                Message.ChartAlertMessageResponse resp = new Message.ChartAlertMessageResponse();
                resp.ClientSessionID = this.amclient.UID;
                resp.ChartID = chartID;
                resp.RequestID = this.latestReqID;
                resp.SeqID = this.latestSeqNo;
                resp.LayerIndex = layerIndex;
                resp.Message = args.Message;
                this.amclient.SendMsgToClient(resp);
            }
            catch (Exception ex)
            {
                AGChartUtils.LogConsole("AMChartManager", "SendAlertMessageBox error:", ex.Message);
            }
        }

        #region Symbol to TSS
        /// <summary>
        /// Issues one request per layer of the given chart, using each layer's Symbol. Layers with
        /// an empty symbol are skipped by the overload below.
        /// </summary>
        public void RequestSymbolCacheFromTSS(Chart chart)
        {
            for (int layerIndex = 0; layerIndex < chart.Layers.Count; layerIndex++)
            {
                RequestSymbolCacheFromTSS(layerIndex, chart.Layers[layerIndex].Symbol);
            }
        }

        /// <summary>
        /// Turns a layer and symbol into a bar request, using the layer's pending bar width rather
        /// than its current one. Bars back and forward come from ReqBarBacks and ReqBarForward when
        /// these are positive, and otherwise from the layer's actual bar window. Both are then
        /// passed by reference to GetMaxBarWindow, which can change them. For example, with
        /// ReqBarBacks 0 and an actual BarsBack of 500, 500 goes into GetMaxBarWindow.
        /// </summary>
        public void RequestSymbolCacheFromTSS(int layerIndex, string instSymbol)
        {
            if (string.IsNullOrEmpty(instSymbol))
            {
                return;
            }
            // Checked before the -1 mapping below, so -1 passes this guard and is then resolved to
            // the primary layer.
            if (chart.Layers.Count <= layerIndex)
                return;

            if (layerIndex == -1)  //have a pane designated for Summary, the layerIndex will pass -1, while it is internally -1.
            {
                layerIndex = chart.PrimaryLayerIndex;
            }
            ChartLayerViewModel chartLayer = chart.Layer(layerIndex);

            // Tick and time-and-sales layers never request bar history.
            if (chartLayer.IsTickOrTNS)
            {
                return;
            }
            int barType = (int)chartLayer.PendingBarWidth.WidthType;
            int barWidth = chartLayer.PendingBarWidth.BarWidth;

            int barBack = ReqBarBacks > 0 ? ReqBarBacks : chartLayer.ActualBarWindow.BarsBack;
            int barFwd = ReqBarForward > 0 ? ReqBarForward : chartLayer.ActualBarWindow.BarsForward;
            chartLayer.GetMaxBarWindow(ref barBack, ref barFwd);

            ProcessRequestSymbolCacheFromTSS(layerIndex, instSymbol, barType, barWidth, barBack, barFwd);
        }

        /// <summary>
        /// Builds the GetBars request and routes it. Without a callback, it goes to the chart's own
        /// symbol cache; with one, to a study's extra-symbol cache. Here -1 maps to layer 0,
        /// whereas the overload above maps it to the primary layer. The Actual* fields start equal
        /// to the requested ref date, bars back and bars forward.
        /// </summary>
        public void ProcessRequestSymbolCacheFromTSS(int layerIndex, string instSymbol, int barType, int barWidth, int barBacks, int barFwd, ChartLayerViewModel.StudyExtraSymbolResponseDelegate studyCallback = null)
        {
            if (layerIndex == -1)
            {
                layerIndex = 0;
            }
            ChartLayerViewModel chartLayer = chart.Layer(layerIndex);
            if (chartLayer.IsTickOrTNS)
            {
                return;
            }

            SQLiteEntity.GetBarsRequestMessage getBarsReq = new SQLiteEntity.GetBarsRequestMessage();
            getBarsReq.ChartId = this.chartID;
            getBarsReq.UpdateType = SQLiteEntity.GetBarsUpdateType.NORMAL;
            // A fresh GUID per request. The prefix marks extra-symbol requests so their replies
            // are told apart in OnTSSDataResponse.
            getBarsReq.RequestId = (studyCallback == null) ? (Guid.NewGuid().ToString()) : (EXTRA_SYMBOL + Guid.NewGuid().ToString());
            getBarsReq.Symbol = instSymbol;
            getBarsReq.BarType = barType;
            getBarsReq.BarWidth = barWidth;
            getBarsReq.IncludeOutsideMkt = chartLayer.PendingDataRules.AllData;
            getBarsReq.Delay = this.amclient.TSEDelay;
            getBarsReq.Snapshot = this.amclient.TSESnapshot;
            getBarsReq.Package = this.amclient.TSEPackageList;
            getBarsReq.RefDate = getBarsReq.ActualRefDate = System.DateTime.UtcNow;
            // Gap filling is requested when the layer holds more than one symbol or the chart ID
            // starts with "MATRIX_". For example, a single-symbol layer on chart "MATRIX_1" still
            // gets true.
            getBarsReq.DataFillGap = (chartLayer.SymbolCount > 1) || this.chartID.StartsWith("MATRIX_");
            getBarsReq.NumBack = getBarsReq.ActualNumBack = barBacks;
            getBarsReq.NumFwd = getBarsReq.ActualNumFwd = barFwd;
        

            if (studyCallback == null)
            {
                RequestSymbolCacheFromTSS(layerIndex, getBarsReq, chartLayer);
            }
            else
            {
                RequestExtraSymbolCacheFromTSS(getBarsReq, chartLayer, studyCallback);
            }
        }

        /// <summary>
        /// Registers the request under both its real-time key and its request ID, and adds the
        /// symbol to the watched set before anything else. On a local DB hit, it passes the last
        /// bar to the layer, marks the DB state ready and sends a full update. The RT state is also
        /// marked ready when no forward bars were asked for, since no real-time stream is awaited
        /// then. On a miss, it adds a watcher keyed by chart and layer and sends the request string
        /// to the server; the reply later arrives through OnTSSDataResponse.
        /// </summary>
        public void RequestSymbolCacheFromTSS(int layerIndex, SQLiteEntity.GetBarsRequestMessage getBarsReq, ChartLayerViewModel layer)
        {
            // Built from the layer's own LayerIndex, while the watcher below uses the layerIndex
            // argument. Callers pass matching values.
            string rtKey = AMStudyCacheState.Instance.RTKey(this.chartID, layer.LayerIndex, getBarsReq.Symbol, getBarsReq.BarType, getBarsReq.BarWidth);

            AMStudyCacheState.Instance.AddRequest(rtKey, getBarsReq.RequestId, getBarsReq);
            amclient.SQLiteMgr.AddWatchingSymbol(getBarsReq.Symbol); 

            SQLiteEntity.DbStudyCache dbStudyCache = QuerySymbolCacheFromNativeDB(getBarsReq);
            if (dbStudyCache != null)
            {
                SQLiteEntity.GetBarsRequestMessage msg = getBarsReq;
                SelreVel.SQLiteEntity.Message.LastTimeUpdateMessage lastTimeUpdateMessage = new SelreVel.SQLiteEntity.Message.LastTimeUpdateMessage(msg.RequestId);
                lastTimeUpdateMessage.SetTSEExtendBar(msg, dbStudyCache);
                layer.PassDataToSaveExternalLastTSEBar(lastTimeUpdateMessage.GetTSEExtendBar());

                AMStudyCacheState.Instance.SetDBState(getBarsReq.RequestId, true);

                if(getBarsReq.NumFwd == 0)
                {
                    AMStudyCacheState.Instance.SetRTState(rtKey, true);
                }

                this.SendUpdate(UpdateFlag.All | UpdateFlag.InstrumentChanged);
            }
            else
            {
                amclient.SQLiteMgr.AddWatcher(new SQLiteEntity.WatcherDbInfo() { ChartID = this.chartID, LayerIndex = layerIndex, Request = getBarsReq });

                string getDataReq = getBarsReq.GetData();
                amclient.SendTSSMsgToServer(getDataReq);
                AGChartUtils.LogConsole("AMChartManager", getDataReq);
            }
        }

        /// <summary>
        /// Unlike the main path, this neither registers the request in the cache state nor adds a
        /// watched symbol. On a local hit, the open, high, low, close, volume and time series are
        /// copied into a new StudyCacheDynamic, and the callback is invoked synchronously before
        /// returning. On a miss, the callback is parked under the request ID after the request is
        /// sent; OnTSSDataResponse later retrieves it and calls this method again.
        /// </summary>
        public void RequestExtraSymbolCacheFromTSS(SQLiteEntity.GetBarsRequestMessage getBarsReq, ChartLayerViewModel layer, ChartLayerViewModel.StudyExtraSymbolResponseDelegate studyCallback)
        {
            SQLiteEntity.DbStudyCache dbStudyCache = QuerySymbolCacheFromNativeDB(getBarsReq);
            if (dbStudyCache != null)
            {
                SQLiteEntity.GetBarsRequestMessage msg = getBarsReq;
                SelreVel.SQLiteEntity.Message.LastTimeUpdateMessage lastTimeUpdateMessage = new SelreVel.SQLiteEntity.Message.LastTimeUpdateMessage(msg.RequestId);
                lastTimeUpdateMessage.SetTSEExtendBar(msg, dbStudyCache);
                layer.PassDataToSaveExternalLastTSEBar(lastTimeUpdateMessage.GetTSEExtendBar());

                SelreVel.Studies.StudyCacheDynamic studyCache = new SelreVel.Studies.StudyCacheDynamic();
                studyCache.ExtraSymbol = msg.Symbol;
                studyCache.EnableTSE = true;
                studyCache.ActualBarBacks = getBarsReq.ActualNumBack;

                studyCache.SetOpenSeries(dbStudyCache.OpenSeries);
                studyCache.SetHighSeries(dbStudyCache.HighSeries);
                studyCache.SetLowSeries(dbStudyCache.LowSeries);
                studyCache.SetCloseSeries(dbStudyCache.CloseSeries);
                studyCache.SetVolumeSeries(dbStudyCache.VolumeSeries);
                studyCache.SetTimeSeries(dbStudyCache.TimeSeries);

                studyCallback(studyCache);
            }
            else
            {
                amclient.SQLiteMgr.AddWatcher(new SQLiteEntity.WatcherDbInfo() { ChartID = this.chartID, LayerIndex = layer.LayerIndex, Request = getBarsReq });

                string getDataReq = getBarsReq.GetData();
                amclient.SendTSSMsgToServer(getDataReq);
                AMStudyCacheState.Instance.AddExtraSymbolWait(getBarsReq.RequestId, studyCallback);
                AGChartUtils.LogConsole("AMChartManager", getDataReq);
            }
        }


        /// <summary>
        /// Releases cached-bar tracking for symbols a layer no longer shows. Spaces are stripped
        /// and the lists are split on commas. Symbols still present in watchSymbols are kept; for
        /// example, remove "A, B" with watch "B" leaves only A. Keys use the layer's current bar
        /// width, not the pending one. With removeKey true, the request entry is removed; otherwise
        /// it is only looked up. The watched symbol is dropped, and its DB rows trimmed, only when
        /// no non-primary layer still shows it.
        /// </summary>
        public void RemoveFromRequestManager(int layerIndex, string removeSymbols, string watchSymbols, bool removeKey)
        {
            if (!string.IsNullOrEmpty(removeSymbols))
            {
                string[] removeSymbolArray = removeSymbols.Replace(" ", "").Split(',');
                // A negative index, such as the -1 used for summary panes, is treated as layer 0.
                if (layerIndex < 0)
                {
                    layerIndex = 0;
                }
                //was replaced or set other instrument which does not inc by other layer, we do NOT want to remove TSS Record, so we  keep it.
                if (!string.IsNullOrEmpty(watchSymbols))
                {
                    var watchSymbolList = watchSymbols.Replace(" ", "").Split(',');
                    removeSymbolArray = removeSymbolArray.Where(item => !watchSymbolList.Contains(item)).ToArray();
                    watchSymbolList = null;
                }

                ChartLayerViewModel layer = this.Chart.Layers[layerIndex];
                int barType = (int)layer.BarWidth.WidthType;
                int barWidth = layer.BarWidth.BarWidth;

                foreach (string removeSymbol in removeSymbolArray)
                {
                    var enableRemoveTSSRecord = true;
                    string rtKey = AMStudyCacheState.Instance.RTKey(this.chartID, layerIndex, removeSymbol, barType, barWidth);

                    //---not to remove if any other layers contain this symbol
                    if (removeKey && this.chart.IsMultipleLayerOrNaN)
                    {
                        enableRemoveTSSRecord = !(from item in this.chart.Layers
                                                  where item.LayerIndex != this.chart.PrimaryLayerIndex
                                                  select item.Symbol).ToList().Contains(removeSymbol);
                   }

                    DBRequestData dbRequestData = null;
                    if (removeKey)
                    {
                        dbRequestData = AMStudyCacheState.Instance.RemoveRequest(rtKey);
                    }
                    else
                    {
                        dbRequestData = AMStudyCacheState.Instance.GetDBRequestByRTKey(rtKey);
                    }

                    if (enableRemoveTSSRecord)
                    {
                        amclient.SQLiteMgr.RemoveWatchingSymbol(removeSymbol);  //Remove watching dependency only                        
                                                                                //Clear DB rows beyond maximum bars
                        if (dbRequestData != null)
                        {
                            // Trimming needs the original request message; a symbol with no
                            // recorded request only loses its watch.
                            amclient.SQLiteMgr.ClearDBIfExceedMaxBars(dbRequestData.TSSRequestMsg);
                        }
                    }
                }
                removeSymbolArray = null;
            }
        }

        /// <summary>
        /// Returns null on a local cache miss. Both request paths treat null as the signal to ask
        /// the server.
        /// </summary>
        public SQLiteEntity.DbStudyCache QuerySymbolCacheFromNativeDB(SQLiteEntity.GetBarsRequestMessage getBarsReq)
        {
            return amclient.SQLiteMgr.LookupLocalDB(getBarsReq);
        }
        #endregion Symbol to TSS

        /// <summary>
        /// Only applies to a non-primary layer that is still marked new. It returns true if any
        /// symbol's error is exactly "CHART_UNAUTHORIZED" or contains "NOT FOUND" in any letter
        /// case, or if every symbol carries some error. For example, two symbols with errors
        /// "timeout" and none give false, while two symbols that both have errors give true. An
        /// empty list would also pass the every-symbol test, but SendTitleUpdate only calls this
        /// with at least one symbol.
        /// </summary>
        private bool CheckErrorMessageToRemoveLayer(List<SymbolData> data, int layerIndex)
        {
            var layer = chart.Layers[layerIndex];
            if(layerIndex != chart.PrimaryLayerIndex && layer.IsNewLayer)
            {
                foreach(var sd in data)
                {
                    if(!string.IsNullOrEmpty(sd.ErrorMessage) &&
                       (sd.ErrorMessage == "CHART_UNAUTHORIZED" || sd.ErrorMessage.ToUpper().Contains("NOT FOUND")))
                    {
                        return true;
                    }
                }
                if(data.Where(item => !string.IsNullOrEmpty(item.ErrorMessage)).Count() == data.Count)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Inverts the flag into the inactive field, so SetActive(true) resumes sends that were
        /// muted.
        /// </summary>
        public void SetActive(bool flag)
        {
            inactive = !flag;
        }
    }
}
