/*
 * Connects one client session to the chart engine. It hooks outbound byte messages and connection
 * checks into the server manager. It sends chart responses back through callbacks the host
 * registers. It passes each AspenChartRequest through one large type dispatch. Chart requests
 * either go straight to CoreMainGateway, when the server manager uses the core main thread and a
 * gateway exists, or are queued as ClientWorkItem objects for ProcessAspenChartRequestCallback.
 * Chart managers live in the inherited _charts collection and are created on demand. When the
 * constructor's closure turns TSE on, a SQLiteManager is built whose responses go to
 * CoreMainGateway.ProcessDbResponseCallback. Each send does nothing until its matching Register
 * method has supplied a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json;

using SelreVel.Core;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.TSC;
using SelreVel.Core.ServerConnection;

using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.ViewModels;

using SelreVel.Studies;
using SelreVel.TrendLines.DataModels;
using SelreVel.WebServer;
using NORRORIX.Threading;
using ELNODOR.ChartAdapter.Message;
using SQLiteEntity;
using SelreVel.SQLiteEntity.Message;

namespace ELNODOR.ChartAdapter {
    public partial class AMChartClient : ChartClient {
        /// <summary>
        /// Host object passed back as the first argument of every outbound callback; ResetCaller
        /// swaps it so later messages reach the new host.
        /// </summary>
        private object _caller = null;
        /// <summary>
        /// Target for raw byte messages to the server; while null, SendMsgToServer drops every
        /// message.
        /// </summary>
        private ChartRequestDelegate chartRequestCB;
        /// <summary>
        /// Receives every chart message from SendMsgToClient except MATRIX_ table responses, which
        /// go to the matrix hub instead.
        /// </summary>
        private ChartResponseDelegate chartResponseCB;
        /// <summary>
        /// Queried by CheckServerConnection; while null the connection is reported as down.
        /// </summary>
        private CheckConStatusDelegate conStatusCB;
        /// <summary>
        /// Target for JSON messages built from the local database, such as the stat info and
        /// last-edit requests in PreProcessLocalDatabase.
        /// </summary>
        private ChartRequestTimeSeriesData chartRequestTSSCB;

        /// <summary>
        /// Created in the constructor, disposed and set to null in Cleanup. When null, the
        /// login-completed and chart-request paths fall back to queuing through _client.Wig even if
        /// the core main thread is in use.
        /// </summary>
        private CoreMainGateway _coreGateway;

        private QuoteAdapter.AMQuoteHub _quoteHub;
        /// <summary>
        /// Handed this client as well, and receives the chart table responses whose ChartID starts
        /// with "MATRIX_".
        /// </summary>
        private MatrixAdapter.AMMatrixHub _matrixHub;

        /// <summary>
        /// Only created when TSE is enabled; otherwise stays null, and Cleanup checks for null
        /// before disposing it.
        /// </summary>
        private SQLiteManager _sqliteMgr;

        /// <summary>
        /// These three flags are set once in the constructor and only read afterwards through the
        /// matching properties.
        /// </summary>
        private bool _enableTSE = false;
        private bool _tseDelay = false;
        private bool _tseSnapshot = false;

        /// <summary>
        /// Keys read from a dictionary closure. Their values are cast straight to bool, except
        /// TSEPackage, which is taken through ToString.
        /// </summary>
        const string CONST_ENABLE_TSE = "EnableTSE";
        const string CONST_TSE_DELAY = "TSEDelay";
        const string CONST_TSE_PACKAGE = "TSEPackage";

        /// <summary>
        /// Upper-cased copy of the closure's TSEPackage value; stays empty when TSE is off or the
        /// key is missing.
        /// </summary>
        private string _tsePackage = "";

        /// <summary>
        /// Comma-split of _tsePackage. Entries are not trimmed, so "LITE, DELAY" yields " DELAY",
        /// which does not match the "DELAY" check below.
        /// </summary>
        private List<string> _tsePackageList = new List<string>();

        /// <summary>
        /// The closure may be null, a plain bool that only carries the TSE switch, or exactly a
        /// Dictionary&lt;string, object&gt;. Any other type is ignored and leaves TSE off.
        /// </summary>
        public AMChartClient(string sessID, object caller, object closure) : base(sessID) {
            _caller = caller;
            // Registration with the server manager happens only when the base constructor produced
            // a client.
            if ((_client != null)) {
                _client.ServMgr.RegisterTCPSender(new ExtTCPSenderDelegate(this.SendMsgToServer));
                _client.ServMgr.RegisteConStatus(new ExtConStatusDelegate(this.CheckServerConnection));
            }

            _coreGateway = new CoreMainGateway(this);

            _quoteHub = new QuoteAdapter.AMQuoteHub(sessID, caller, this._client);

            _matrixHub = new MatrixAdapter.AMMatrixHub(sessID, caller, this._client, this);

            // Starts as an empty dictionary so the TSE lookups below still work when the closure
            // was a bool or null.
            Dictionary<string, object> dictClosure = new Dictionary<string, object>();
            bool enableTSE = false;
            if (closure != null) {
                // The types are compared exactly, so a subclass of Dictionary<string, object>
                // falls through and TSE stays off.
                if (closure.GetType() == typeof(bool)) {
                    enableTSE = (bool)closure;
                } else if (closure.GetType() == typeof(Dictionary<string, object>)) {
                    dictClosure = closure as Dictionary<string, object>;
                    enableTSE = dictClosure.ContainsKey(CONST_ENABLE_TSE) ? (bool)dictClosure[CONST_ENABLE_TSE] : false;
                }
            }

            _enableTSE = enableTSE;
            // Example: closure { EnableTSE: true, TSEPackage: "lite,delay" } gives _tsePackage
            // "LITE,DELAY", list ["LITE","DELAY"], TSEDelay true and TSESnapshot true.
            if (enableTSE) {
                object tsePackage;
                // When TSEPackage is present, the separate TSEDelay key is not read; the delay
                // flag comes only from the package list.
                if (dictClosure.TryGetValue(CONST_TSE_PACKAGE, out tsePackage)) {
                    _tsePackage = tsePackage.ToString().ToUpper();
                    // LINQ Count() over the string counts characters, so an empty package leaves
                    // the list empty and both flags false.
                    if (_tsePackage.Count() > 0) {
                        _tsePackageList = _tsePackage.Split(',').ToList();
                    }
                    _tseDelay = _tsePackageList.Contains("DELAY");
                    _tseSnapshot = _tsePackageList.Contains("LITE");
                } else {
                    // Without a package the delay flag comes from the TSEDelay key and snapshot
                    // stays false.
                    _tseDelay = dictClosure.ContainsKey(CONST_TSE_DELAY) ? (bool)dictClosure[CONST_TSE_DELAY] : false;
                }		
                _sqliteMgr = new SQLiteManager();
                // Database responses are wired to the gateway, so the gateway must exist before
                // this line, which is why it is created first.
                _sqliteMgr.RegisterResponseCallback(new TSSDataResponseDelegate(_coreGateway.ProcessDbResponseCallback));
            }
            IsDeviceOptimized = false;
            AGChartUtils.LogConsole("AMChartClient", "Init AMChartClient SessionId:", sessID, " EnableTSE:", enableTSE);
		}

        /// <summary>
        /// Finalizer that runs Cleanup during garbage collection. Cleanup null-checks its members
        /// and catches all exceptions, so a second run after an explicit call does not throw.
        /// </summary>
        ~AMChartClient() {
            this.Cleanup();
        }

        public QuoteAdapter.AMQuoteHub QuoteHub {
            get { return this._quoteHub; }
        }

        public SQLiteManager SQLiteMgr {
            get { return this._sqliteMgr; }
        }

        public bool EnableTSE {
            get { return this._enableTSE; }
        }

        public bool TSEDelay {
            get { return this._tseDelay; }
        }

        public bool TSESnapshot {
            get { return this._tseSnapshot; }
        }

        public string TSEPackage {
            get { return this._tsePackage; }
        }

        public List<string> TSEPackageList {
            get { return this._tsePackageList; }
        }

        /// <summary>
        /// Pass-through to the base client's server manager; its UseCoreMainThread flag decides
        /// between direct and queued dispatch below.
        /// </summary>
        public ExtConGateway ServMgr {
            get { return _client.ServMgr; }
        }

        internal CoreMainGateway CoreGW {
            get { return _coreGateway; }
        }

        public string UID {
            get { return _client.UID; }
        }

        /// <summary>
        /// Only the stored reference changes; messages already handed to callbacks keep the earlier
        /// caller.
        /// </summary>
        public void ResetCaller(object caller) {
            if (_caller != caller) {
                _caller = caller;
            }
        }
        /// <summary>
        /// Sends database statistics for the TSE package, then either a last-edit-time request or,
        /// when none is needed, trims the database to its bar limit. Depends on _sqliteMgr, so it
        /// is meant for TSE-enabled clients. Errors are only logged.
        /// </summary>
        public void PreProcessLocalDatabase() {
            try {
                string statInfo = _sqliteMgr.GetStatInfo(_tsePackage);
                if (!string.IsNullOrEmpty(statInfo)) {
                    SendTSSMsgToServer(statInfo);
                }

                // The snapshot flag from the "LITE" package entry is passed through to the
                // validation.
                string lastEditRequest = _sqliteMgr.PreValidateLastEditTime(TSESnapshot);
                if (!string.IsNullOrEmpty(lastEditRequest)) {
                    SendTSSMsgToServer(lastEditRequest);
                } else {
                    _sqliteMgr.ClearDBIfExceedMaxBars();
                }
            } catch (Exception ex) {
                AGChartUtils.LogConsole("AMChartClientHub", "PreProcessLocalDatabase error:{0}", ex.Message);
            }
        }
        /// <summary>
        /// Tears down in a fixed order: quote hub, database, gateway, then each chart is
        /// deactivated and cleared. After that the client is removed from AMClientManager by UID
        /// and destroyed. Any exception stops the remaining steps and is swallowed.
        /// </summary>
        public void Cleanup() {
            try {
                if (_quoteHub != null) {
                    this._quoteHub.Cleanup();
                }
                if (_sqliteMgr != null) {
                    _sqliteMgr.Dispose();
                }

                if (this._coreGateway != null) {
                    this._coreGateway.Dispose();
                    this._coreGateway = null;
                }

                // Charts are deactivated before clearing so they stop pushing data while their
                // contents are removed.
                foreach (var chart in _charts.GetAllValues().Cast<AMChartManager>()) {
                    chart.SetActive(false);
                    chart.Chart.ClearChart(false, false, false);
                }
                _charts.Clear();

                if ((_client != null)) {
                    // Both registrations are keyed by the same UID and are removed before Destroy,
                    // while UID is still readable.
                    AMClientManager.Instance.RemoveClient(_client.UID);
                    AMClientManager.Instance.RemoveChartClient(_client.UID);
                    this._client.Destroy();
                }
                // Forces a full collection after the managers and client are released.
                GC.Collect();

            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Callback given to the server manager in the constructor; returns false until
        /// RegisteServerConStatus supplies a check.
        /// </summary>
        public bool CheckServerConnection() {
            if ((conStatusCB == null)) {
                return false;
            }
            return conStatusCB();
        }
        /// <summary>
        /// Outbound path registered with the server manager; the bytes go to the host unchanged,
        /// together with the current caller.
        /// </summary>
        public void SendMsgToServer(byte[] msg) {
            if ((chartRequestCB == null))
                return;
            chartRequestCB(_caller, msg);
        }

        /// <summary>
        /// Routes outgoing messages. A ChartTableResponse whose ChartID starts with "MATRIX_"
        /// always goes to the matrix manager, even with no response callback. Every other message
        /// goes to chartResponseCB, or is dropped while it is null.
        /// </summary>
        public void SendMsgToClient(BaseChartMessage msg) {
            bool isTable = false;
            if ((msg is ChartTableResponse)) {
                if (((ChartTableResponse)msg).ChartID.StartsWith("MATRIX_")) {
                    isTable = true;
                }
            }

            if ((isTable)) {
                _matrixHub.MatrixManager.ChartTableCallback((ChartTableResponse)msg);
            } else if ((chartResponseCB != null)) {
                chartResponseCB(_caller, msg);
            }
        }

        /// <summary>
        /// JSON counterpart of SendMsgToServer; dropped silently until
        /// RegisterTimeSeriesDataRequest is called.
        /// </summary>
        public void SendTSSMsgToServer(string jsonMsg) {
            if ((this.chartRequestTSSCB != null))
                this.chartRequestTSSCB(_caller, jsonMsg);
        }

        /// <summary>
        /// Each Register method replaces the previous callback; passing null turns the matching
        /// send path off.
        /// </summary>
        public void RegisterChartServerRequest(ChartRequestDelegate callback) {
            this.chartRequestCB = callback;
        }

        public void RegisteServerConStatus(CheckConStatusDelegate callback) {
            this.conStatusCB = callback;
        }

        public void RegisterTimeSeriesDataRequest(ChartRequestTimeSeriesData callback) {
            this.chartRequestTSSCB = callback;
        }

        public void RegisterChartClientResponse(ChartResponseDelegate callback) {
            this.chartResponseCB = callback;
        }

        #region Chart API

        /// <summary>
        /// A stored manager that is not an AMChartManager makes this cast throw
        /// InvalidCastException.
        /// </summary>
        public AMChartManager GetChart(string chartID) {
            return (AMChartManager)_charts.GetObject(chartID);
        }

        /// <summary>
        /// Returns null when the chart is unknown or layerIndex is not below the layer count.
        /// </summary>
        public IBarDateCalculator GetBarDateCalculator(string chartID, int layerIndex) {
            ChartManager mgr = _charts.GetObject(chartID);
            if (mgr != null && layerIndex < mgr.Chart.Layers.Count) {
                return mgr.Chart.Layer(layerIndex).BarDateCalc;
            }
            return null;
        }

        /// <summary>
        /// The id argument is not used; the menu comes from Chart no matter which chart asked, and
        /// the same holds for the indicator and signal menus.
        /// </summary>
        public IEnumerable<MenuItem> GetOverlayMenu(string id) {
            return Chart.GetOverlayMenu();
        }

        public IEnumerable<MenuItem> GetIndicatorMenu(string id) {
            return Chart.GetIndicatorMenu();
        }

        public IEnumerable<MenuItem> GetSignalMenu(string id) {
            return Chart.GetSignalMenu();
        }

        /// <summary>
        /// Returns null when either the chart or the study is unknown; otherwise the manager
        /// converts the study into its data form.
        /// </summary>
        public object GetStudy(string chartID, string studyID) {
            ChartManager mgr = _charts.GetObject(chartID);
            if (mgr == null)
                return null;

            Study study = mgr.Chart.GetStudy(studyID);
            if (study != null) {
                return mgr.ConvertToStudyData(study, studyID);
            }

            return null;
        }

        /// <summary>
        /// Returns null unless the chart exists and is an AMChartManager.
        /// </summary>
        public StudyGroupData GetAllSavedStudies(string chartID) {
            ChartManager mgr = _charts.GetObject(chartID);
            if ((mgr != null) && (mgr is AMChartManager)) {
                return ((AMChartManager)mgr).GetAllSavedStudies();
            }
            return null;
        }

        public object GetStudyParameters(string studyID) {
            return Chart.GetStudyParameters(studyID);
        }

        /// <summary>
        /// Work-item handler for the queued path of SendToTimeSeriesCache; it unpacks the
        /// ClientWorkItem and forwards it as a response. It always returns null.
        /// </summary>
        public object SendToTimeSeriesCacheCallback(object item) {
            if ((item != null)) {
                ClientWorkItem wk = (ClientWorkItem)item;
                wk.ServerMgr.OnMelneRagResponse(wk.Bytes, wk.ByteCount, wk.ExternalFlag);
            }
            return null;
        }

        /// <summary>
        /// With the core main thread the bytes go straight to the server manager as a response.
        /// Otherwise they are wrapped and queued through _client.Wig, and are dropped when Wig is
        /// null.
        /// </summary>
        public void SendToTimeSeriesCache(byte[] bmsg, int byteCount) {

            if (ServMgr.UseCoreMainThread) {
                ServMgr.OnMelneRagResponse(bmsg, byteCount, false);
            } else {
                ClientWorkItem wk = new ClientWorkItem();
                wk.Bytes = bmsg;
                wk.ByteCount = byteCount;
                wk.ExternalFlag = false;
                wk.ServerMgr = ServMgr;

                if ((_client.Wig != null)) {
                    _client.Wig.QueueWorkItem(this.SendToTimeSeriesCacheCallback, wk);
                }
            }
        }

        /// <summary>
        /// Work-item handler for SendToInternalRequestQueue; same unpacking, but it forwards as a
        /// request rather than a response.
        /// </summary>
        public object SendRequestCallback(object item) {
            if ((item != null)) {
                ClientWorkItem wk = (ClientWorkItem)item;
                wk.ServerMgr.OnMelneRagRequest(wk.Bytes, wk.ByteCount, wk.ExternalFlag);
            }
            return null;
        }

        /// <summary>
        /// Same direct-or-queued split as SendToTimeSeriesCache, but feeding the request side of
        /// the server manager.
        /// </summary>
        public void SendToInternalRequestQueue(byte[] bmsg, int byteCount) {
            if (ServMgr.UseCoreMainThread) {
                ServMgr.OnMelneRagRequest(bmsg, byteCount, false);
            } else {
                ClientWorkItem wk = new ClientWorkItem();
                wk.Bytes = bmsg;
                wk.ByteCount = byteCount;
                wk.ExternalFlag = false;
                wk.ServerMgr = ServMgr;

                if ((_client.Wig != null)) {
                    _client.Wig.QueueWorkItem(this.SendRequestCallback, wk);
                }
            }
        }

        /// <summary>
        /// Queued-path handler that finishes login validation on the server manager.
        /// </summary>
        public object ValidateLoginCompletedCallback(object item) {
            if ((item != null)) {
                ClientWorkItem wk = (ClientWorkItem)item;
                wk.ServerMgr.OnLoginValidateCompleted(wk.Bytes);
            }
            return null;
        }

        /// <summary>
        /// Unlike the byte senders, the direct path goes through CoreMainGateway and needs it
        /// non-null; otherwise the item is queued. A null bmsg throws at Length before any routing.
        /// </summary>
        public void ValidateLoginCompleted(byte[] bmsg) {
            ClientWorkItem wk = new ClientWorkItem();
            wk.Bytes = bmsg;
            wk.ExternalFlag = false;
            wk.ServerMgr = ServMgr;
            wk.ByteCount = bmsg.Length;

            if ((ServMgr.UseCoreMainThread) && (_coreGateway != null)) {
                _coreGateway.ValidateLoginCompleted(wk);
            } else {
                if ((_client.Wig != null)) {
                    _client.Wig.QueueWorkItem(this.ValidateLoginCompletedCallback, wk);
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling up to 10 times at 100 ms, so for about one second at
        /// most. Both the global core main and this client's core main must report Initialized.
        /// </summary>
        public bool WaitForInitComplete() {
            for (int i = 0; i < 10; i++) {
                if ((UberMgr.Instance.CoreMain.Initialized && Client.CoreMain.Initialized)) {
                    return true;
                } else {
                    System.Threading.Thread.Sleep(100);
                }
            }
            return false;
        }

        /// <summary>
        /// Same polling pattern with 1000 ms sleeps, so it can block for about ten seconds; it also
        /// needs the connection info to be Ready.
        /// </summary>
        public bool WaitForConStateReady() {
            for (int i = 0; i < 10; i++) {
                if ((Client.CoreMain.Initialized && Client.CoreMain.ConInfo.Ready)) {
                    return true;
                } else {
                    System.Threading.Thread.Sleep(1000);
                }
            }
            return false;
        }

        /// <summary>
        /// Tells the cache about a lost connection only when the client exists and reports it is
        /// not connected.
        /// </summary>
        public void HandleConnectionLost() {
            if (Client != null && Client.CoreMain != null) {
                if (Client.IsConnected == false) {
                    Client.CoreMain.CommandToCache("OnConnectionLost");
                }
            }
        }

        public void ProcessAspenMatrixRequest(AspenMatrixRequest rqst)
        {
            this._matrixHub.ProcessAspenMatrixRequest(rqst);
        }

        /// <summary>
        /// Entry point for chart requests, also used recursively by the restore and add-layer
        /// steps. The chart is created first so its BarQueue can be handed to the gateway on the
        /// direct path. The queued path looks the chart up again in
        /// ProcessAspenChartRequestCallback.
        /// </summary>
        public void ProcessAspenChartRequest(AspenChartRequest rqst) {
            ClientWorkItem wk = new ClientWorkItem();
            wk.Closure = rqst;
            wk.ExternalFlag = false;
            wk.ServerMgr = ServMgr;

            AMChartManager chartMgr = GetChart(rqst.ChartID);
            if (chartMgr == null) {
                AddChart(rqst.ChartID);
                chartMgr = GetChart(rqst.ChartID);
            }

            if ((ServMgr.UseCoreMainThread) && (_coreGateway != null)) {
                _coreGateway.ProcessAspenChartRequest(wk, chartMgr.Chart.BarQueue);
            } else {
                if ((_client.Wig != null)) {
                    _client.Wig.QueueWorkItem(this.ProcessAspenChartRequestCallback, wk);
                }
            }
        }

        /// <summary>
        /// Acknowledges only when the request asks for it. AckReqCmd is the runtime type name, for
        /// example "RestoreChartRequest", so the host can tell which command was accepted.
        /// </summary>
        private void SendAcknowledge(AspenChartRequest rqst) {
            if ((rqst.RequireCmdAck == false))
                return;
            AcknowledgeResponse response = new AcknowledgeResponse();
            response.ClientSessionID = this.UID;
            response.ChartID = rqst.ChartID;
            response.AckReqCmd = rqst.GetType().Name;
            response.RequestID = rqst.RequestID;
            response.SeqID = rqst.SeqID;
            SendMsgToClient(response);
        }

        /// <summary>
        /// Applies one chart request by testing its runtime type in order; the first matching
        /// branch wins. A null work item returns at once. Every exception from the branches is
        /// caught and written to the console, and the method always returns null.
        /// </summary>
        public object ProcessAspenChartRequestCallback(object workitem) {
            if (workitem == null)
                return null;
            AspenChartRequest rqst = (AspenChartRequest)((ClientWorkItem)workitem).Closure;

            AMChartManager chartMgr = GetChart(rqst.ChartID);
            if (chartMgr == null) {
                AddChart(rqst.ChartID);
                chartMgr = GetChart(rqst.ChartID);
            }
            if (chartMgr == null) {
                return null;
            }
            // Activity is captured before any branch runs, because restore and chart-table
            // handling deactivate the chart and use this value to decide whether to reactivate it.
            bool reqActive = chartMgr.IsActive;
            try {
                /// Send Acknowledge to Client
                this.SendAcknowledge(rqst);
                // Read-only queries leave LatestReqID and LatestSeqNo untouched, so these keep
                // tracking the last request that changed the chart.
                if ((rqst is GetOverlayMenuRequest) ||
                    (rqst is GetIndicatorMenuRequest) ||
                    (rqst is GetAllStudyMenuRequest) ||
                    (rqst is GetStudyRequest) ||
                    (rqst is GetStudyParameterRequest) ||
                    (rqst is GetAllSavedStudiesRequest) ||
                    (rqst is GetTrendlineRequest) ||
                    (rqst is GetDrawObjectRequest)) {
                    //do nothing
                } else {
                    chartMgr.LatestReqID = rqst.RequestID;
                    chartMgr.LatestSeqNo = rqst.SeqID;
                }
                // Restore rebuilds a chart. Synchronously it deactivates the chart, clears it,
                // reports the clear, sets symbols per layer, sets the primary layer and applies
                // the default group. The rest runs in a background task.
                if ((rqst is RestoreChartRequest)) {
                    chartMgr.SetActive(false);

                    RestoreChartRequest cmds = (RestoreChartRequest)rqst;

                    /// Clear Datas
                    ClearChart(cmds.ChartID, cmds.RemainFirstStudy, false, cmds.RemainTrendlineAndDrawing);
                    SendClearChartResponse(cmds.ChartID);
                    // Short pause after the clear response before symbols are set.
                    System.Threading.Thread.Sleep(50);

                    bool reSet = false;
                    /// Replace Symbol.
                    bool isMultiLayer = false;
                    // Without batch layers the request's single symbol is applied to layer 0.
                    if (cmds.BatchRestoreLayerRequest == null || cmds.BatchRestoreLayerRequest.Count == 0) {
                        SetSymbol(rqst.ChartID, cmds.Symbol);
                        reSet = true;
                    } else {
                        // isMultiLayer is later passed as RestoreChart, which makes final
                        // activation wait until every layer's data is ready.
                        isMultiLayer = cmds.BatchRestoreLayerRequest.Count > 1;
                        for (int i = 0; i < cmds.BatchRestoreLayerRequest.Count; i++) {
                            RestoreLayerRequest layer = cmds.BatchRestoreLayerRequest[i];
                            layer.ChartID = cmds.ChartID;
                            // A LabelIndex of -1 defaults to the layer's position in the batch.
                            if (layer.LabelIndex == -1) {
                                layer.LabelIndex = i;
                            }
                            // Layer 0 already exists after the clear; each later entry adds a
                            // layer with AddLayer(chartID, 0), turns gaps off, applies a non-line
                            // chart type and sets the first study's color.
                            if (i > 0) {
                                this.AddLayer(layer.ChartID, 0);
                                SetNoGaps(layer.ChartID, i, false);
                                if (layer.ChartType != null && layer.ChartType != "line") {
                                    ChangeStudy(cmds.ChartID, i, 0, layer.ChartType, true);
                                }
                                SetFisrtStudyColor(cmds.ChartID, i, layer.ChartColor);
                            } else {
                                reSet = true;
                            }
                            SetSymbol(layer.ChartID, layer.Symbol, i);
                            //the cpu executes too many at same time. need to slow the speed a bit here.
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                    SetPrimaryLayer(cmds.ChartID, cmds.PrimaryLayerIndex, false);

                    // reSet is true whenever layer 0 got a symbol, so layer 0, panel 0 is put back
                    // in group 0, stack 0 with the price axis on the right.
                    if (reSet) {
                        GroupSettingRequest group = new GroupSettingRequest();
                        group.LayerIndex = 0;
                        group.PanelIndex = 0;
                        group.GroupIndex = 0;
                        group.PriceAxisPosition = PriceAxisPositionFlags.RIGHT;
                        group.StackIndex = 0;

                        this.SetGroupSetting(cmds.ChartID, group);
                    }

                    System.Threading.Thread.Sleep(100);

                    // Runs on the thread pool so this callback returns. Each step re-enters
                    // ProcessAspenChartRequest as its own request, spaced by sleeps, in this
                    // order: bar width, studies, group settings, trendlines, draw objects, study
                    // removals, bar window, activation.
                    Task.Run(() => {
                        if (cmds.BarWidthRequest != null) {
                            SetBarWidthAllRequest barWidth = cmds.BarWidthRequest;
                            //reset chartID for single flow
                            barWidth.ChartID = cmds.ChartID;
                            this.ProcessAspenChartRequest(barWidth);

                            int repeat = 0;
                            // Waits at most 10 × 50 ms = 500 ms for the new bar width to appear
                            // before adding studies.
                            while (!CheckBarWidthChanged(cmds.ChartID, barWidth.Type, barWidth.Width) && repeat < 10) {
                                System.Threading.Thread.Sleep(50);
                                ++repeat;
                            }
                        }

                        List<RemoveStudiesRequest> removeList = new List<RemoveStudiesRequest>();
                        if (cmds.BatchRequests != null && cmds.BatchRequests.Count > 0) {
                            bool isFirstStudy = true;
                            // When an explicit bar window comes at the end, the first study does
                            // not set the window on its own.
                            if (cmds.BarWindowRequest != null) {
                                isFirstStudy = false;
                            }

                            int lastIndex = cmds.BatchRequests.Count - 1;
                            Dictionary<string, int> layerPanelCount = new Dictionary<string, int>();
                            for (int i = 0; i < cmds.BatchRequests.Count; i++) {
                                AddStudyRequest req = cmds.BatchRequests[i];
                                if (req.StudyID != null) {
                                    req.ChartID = cmds.ChartID;
                                    // Example with three studies and no BarWindowRequest: index 0
                                    // sets the window (first), index 1 does not, and index 2 does
                                    // (last). With a BarWindowRequest only index 2 does.
                                    req.IsSetBarWindow = isFirstStudy | (i == lastIndex);

                                    // Counts studies per layer and panel: for layer 0, panel 1 the
                                    // key is "01", the first study there gets index 0, the next 1.
                                    string layerPanelIdx = req.LayerIndex.ToString() + req.PanelIndex.ToString();
                                    int countStudy;
                                    if (layerPanelCount.TryGetValue(layerPanelIdx, out countStudy)) {
                                        layerPanelCount[layerPanelIdx] = countStudy + 1;
                                    } else {
                                        layerPanelCount.Add(layerPanelIdx, 0);
                                    }
                                    int studyIdx = layerPanelCount[layerPanelIdx];

                                    // Studies without permission are still added so later indexes
                                    // line up, then queued for removal once restore is otherwise
                                    // done.
                                    if (!req.Permission) {
                                        RemoveStudiesRequest rm = new RemoveStudiesRequest();
                                        rm.ChartID = cmds.ChartID;
                                        rm.LayerIndex = req.LayerIndex;
                                        rm.PanelIndex = req.PanelIndex;
                                        rm.StudyIndex = studyIdx;
                                        removeList.Add(rm);
                                    }
                                    this.ProcessAspenChartRequest(req);
                                    isFirstStudy = false;
                                    System.Threading.Thread.Sleep(50);
                                }
                            }
                        }

                        // set group setting
                        if (cmds.BatchGroupSettingRequests != null && cmds.BatchGroupSettingRequests.Count > 0) {
                            // Existing group assignments are cleared before the saved ones are
                            // reapplied.
                            this.ProcessAspenChartRequest(new ClearGroupSettingRequest() {
                                ChartID = cmds.ChartID
                            });
                            System.Threading.Thread.Sleep(50);

                            for (int i = 0; i < cmds.BatchGroupSettingRequests.Count; i++) {
                                GroupSettingRequest group = cmds.BatchGroupSettingRequests[i];
                                group.ChartID = cmds.ChartID;
                                this.ProcessAspenChartRequest(group);
                            }
                        }

                        if (cmds.BatchTrendlines != null && cmds.BatchTrendlines.Count > 0) {
                            // An active chart gets an inactive push before trendlines, so data is
                            // sent once and the chart stays inactive while objects are added.
                            if (reqActive) {
                                System.Threading.Thread.Sleep(50);
                                this.ProcessAspenChartRequest(new SetActiveChartRequest() {
                                    ActiveFlag = false,
                                    PushData = true,
                                    ChartID = cmds.ChartID
                                });
                            }

                            System.Threading.Thread.Sleep(100);
                            // set trendlines
                            foreach (AddTrendlineRequest trendLineRequest in cmds.BatchTrendlines) {
                                trendLineRequest.ChartID = cmds.ChartID;
                                this.ProcessAspenChartRequest(trendLineRequest);
                            }
                        }

                        if (cmds.BatchDrawObjects != null && cmds.BatchDrawObjects.Count > 0) {
                            if (reqActive) {
                                // The draw-object pass repeats that deactivation only when the
                                // trendline pass did not already do it.
                                if (cmds.BatchTrendlines == null || cmds.BatchTrendlines.Count == 0) {
                                    System.Threading.Thread.Sleep(50);
                                    this.ProcessAspenChartRequest(new SetActiveChartRequest() {
                                        ActiveFlag = false,
                                        PushData = true,
                                        ChartID = cmds.ChartID
                                    });
                                }
                            }
                            System.Threading.Thread.Sleep(100);
                            // set draw objects
                            foreach (AddDrawObjectRequest addDrawObjRequest in cmds.BatchDrawObjects) {
                                addDrawObjRequest.ChartID = cmds.ChartID;
                                this.ProcessAspenChartRequest(addDrawObjRequest);
                            }
                        }

                        if (removeList.Count > 0) {
                            // Reversed so higher study indexes in a panel go first. Removing index
                            // 1 before index 3 would shift the study at 3 down to 2, and the
                            // stored index would miss it.
                            removeList.Reverse();
                            foreach (RemoveStudiesRequest rm in removeList) {
                                this.ProcessAspenChartRequest(rm);
                                System.Threading.Thread.Sleep(50);
                            }
                        }

                        // The explicit bar window is applied after the removals, so it is not
                        // reset by the SetBarWindowAll each removal triggers.
                        if (cmds.BarWindowRequest != null) {
                            System.Threading.Thread.Sleep(100);
                            SetBarWindowAllRequest barWindow = cmds.BarWindowRequest;
                            barWindow.ChartID = cmds.ChartID;
                            this.ProcessAspenChartRequest(barWindow);
                            System.Threading.Thread.Sleep(50);
                        }

                        // active chart will fire data events.
                        if (reqActive) {
                            System.Threading.Thread.Sleep(50);
                            this.ProcessAspenChartRequest(new SetActiveChartRequest() {
                                ActiveFlag = true,
                                PushData = true,
                                RestoreChart = isMultiLayer,
                                ChartID = cmds.ChartID
                            });
                        }
                    });
                } else if ((rqst is AddLayerRequest)) {
                    // Adds a layer with its own symbol and chart type. It is refused with an alert
                    // when the chart is a special type.
                    int layerIndex;
                    AddLayerRequest cmds = (AddLayerRequest)rqst;
                    if (!IsSpecialChartType(cmds.ChartID)) {
                        // AddLayer returns the new layer's index, which all the following calls
                        // use.
                        layerIndex = this.AddLayer(cmds.ChartID, cmds.GroupIndex);
                        string chartType = cmds.ChartType;
                        // The axis is only changed when the requested position differs from right.
                        if (cmds.PriceAxisPosition != PriceAxisPositionFlags.RIGHT) {
                            this.SetPriceAxisPosition(cmds.ChartID, layerIndex, 0, cmds.PriceAxisPosition);
                        }

                        SetNoGaps(cmds.ChartID, layerIndex, false);
                        SetSymbol(cmds.ChartID, cmds.Symbol, layerIndex, true);

                        // "line" needs no study change; any other type replaces the layer's first
                        // study and resets its color.
                        if (chartType != "line") {
                            ChangeStudy(cmds.ChartID, layerIndex, 0, chartType, true);
                            SetFisrtStudyColor(cmds.ChartID, layerIndex, null);
                        }

                        // Bar width and window are set in the background. Without explicit
                        // requests, chart-wide defaults are applied. With an explicit width, it
                        // waits up to 500 ms for it to take effect. An explicit window is followed
                        // by an activation request.
                        Task.Run(() => {
                            //set barWidth & barWindow
                            if (cmds.BarWidthRequest == null) {
                                SetBarWidthAllRequest barWidth = new SetBarWidthAllRequest();
                                barWidth.ChartID = cmds.ChartID;
                                this.ProcessAspenChartRequest(barWidth);
                            } else {
                                SetBarWidthRequest barWidth = cmds.BarWidthRequest;
                                barWidth.ChartID = cmds.ChartID;
                                barWidth.LayerIndex = layerIndex;
                                this.ProcessAspenChartRequest(barWidth);
                                var attempt = 0;
                                while (!CheckBarWidthChanged(cmds.ChartID, barWidth.Type, barWidth.Width, layerIndex) && attempt < 10) {
                                    System.Threading.Thread.Sleep(50);
                                    ++attempt;
                                }
                            }
                            System.Threading.Thread.Sleep(100);
                            if (cmds.BarWindowRequest == null) {
                                SetBarWindowAllRequest barWindow = new SetBarWindowAllRequest(true);
                                barWindow.ChartID = cmds.ChartID;
                                this.ProcessAspenChartRequest(barWindow);
                            } else {
                                SetBarWindowRequest barWindow = cmds.BarWindowRequest;
                                barWindow.ChartID = cmds.ChartID;
                                barWindow.LayerIndex = layerIndex;
                                this.ProcessAspenChartRequest(barWindow);

                                System.Threading.Thread.Sleep(100);
                                this.ProcessAspenChartRequest(new SetActiveChartRequest() {
                                    ActiveFlag = true,
                                    PushData = true,
                                    ChartID = cmds.ChartID
                                });
                            }
                        });
                    } else {
                        var args = new AlertMessageBoxArgs();
                        args.Message = "Cannot add layer on chart type: Renko, Kagi, or Line Break";
                        chartMgr.SendAlertMessageBox(args, chartMgr.Chart.PrimaryLayerIndex);
                    }

                } else if ((rqst is SetAllDataRequest)) {
                    SetAllDataRequest cmds = (SetAllDataRequest)rqst;
                    SetAllData(cmds.ChartID, cmds.AllData);
                } else if ((rqst is BringToFrontRequest)) {
                    BringToFrontRequest cmds = (BringToFrontRequest)rqst;
                    BringToFront(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex);
                } else if ((rqst is RemoveLayerRequest)) {
                    RemoveLayerRequest cmds = (RemoveLayerRequest)rqst;
                    RemoveLayer(cmds.ChartID, cmds.LayerIndex, cmds.RequireCmdAck);
                } else if ((rqst is RemoveGroupRequest)) {
                    RemoveGroupRequest cmds = (RemoveGroupRequest)rqst;
                    RemoveGroup(cmds.ChartID, cmds.GroupIndex);
                } else if ((rqst is RemoveNonPrimaryRequest)) {
                    RemoveNonPrimaryRequest cmds = (RemoveNonPrimaryRequest)rqst;
                    RemoveNonPrimary(cmds.ChartID, cmds.PushData);
                } else if ((rqst is ChangeStackRequest)) {
                    ChangeStackRequest cmds = (ChangeStackRequest)rqst;
                    ChangeStack(cmds.ChartID, cmds);
                } else if ((rqst is PriceAxisPositionRequest)) {
                    PriceAxisPositionRequest cmds = (PriceAxisPositionRequest)rqst;
                    SetPriceAxisPosition(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.PriceAxisPosition);
                } else if ((rqst is SetChartSymbolRequest)) {
                    SetChartSymbolRequest cmds = (SetChartSymbolRequest)rqst;
                    SetSymbol(cmds.ChartID, cmds.Symbol, cmds.LayerIndex, true);
                } else if ((rqst is GroupSettingRequest)) {
                    GroupSettingRequest cmds = (GroupSettingRequest)rqst;
                    SetGroupSetting(cmds.ChartID, cmds);
                } else if ((rqst is ClearGroupSettingRequest)) {
                    ClearGroupSettingRequest cmds = (ClearGroupSettingRequest)rqst;
                    ClearGroupIndexes(cmds.ChartID);
                } else if ((rqst is AddTrendlineRequest)) {
                    AddTrendlineRequest cmds = (AddTrendlineRequest)rqst;
                    AddTrendLine(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.Data);
                } else if ((rqst is UpdateTrendlineRequest)) {
                    UpdateTrendlineRequest cmds = (UpdateTrendlineRequest)rqst;
                    UpdateTrendLine(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.TrendIndex, cmds.Data);
                } else if ((rqst is GetTrendlineRequest)) {
                    GetTrendlineRequest cmds = (GetTrendlineRequest)rqst;
                    TrendData trendLines = GetTrendLines(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex);

                    GetTrendlineResponse response = new GetTrendlineResponse();
                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.SeqID = cmds.SeqID;
                    response.Data = trendLines;
                    response.LayerIndex = cmds.LayerIndex;
                    response.PanelIndex = cmds.PanelIndex;
                    SendMsgToClient(response);

                } else if ((rqst is RemoveTrendlineRequest)) {
                    RemoveTrendlineRequest cmds = (RemoveTrendlineRequest)rqst;

                    // TrendID -1 removes every trendline in the panel. Other negative values match
                    // neither branch and change nothing.
                    if (cmds.TrendID == -1) {
                        RemoveTrendLines(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex);
                    } else if (cmds.TrendID >= 0) {
                        RemoveTrendLine(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.TrendID);
                    }
                } else if ((rqst is AddDrawObjectRequest)) {
                    AddDrawObjectRequest cmds = (AddDrawObjectRequest)rqst;
                    AddDrawObject(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.Data);
                } else if ((rqst is UpdateDrawObjectRequest)) {
                    UpdateDrawObjectRequest cmds = (UpdateDrawObjectRequest)rqst;
                    UpdateDrawObject(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.ObjectIndex, cmds.Data);
                } else if ((rqst is GetDrawObjectRequest)) {
                    GetDrawObjectRequest cmds = (rqst as GetDrawObjectRequest);
                    List<String> drawObjects = this.GetDrawObjects(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex);

                    GetDrawObjectResponse response = new GetDrawObjectResponse();
                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.SeqID = cmds.SeqID;
                    response.Data = drawObjects;
                    response.LayerIndex = cmds.LayerIndex;
                    response.PanelIndex = cmds.PanelIndex;
                    SendMsgToClient(response);
                } else if ((rqst is RemoveDrawObjectRequest)) {
                    RemoveDrawObjectRequest cmds = (RemoveDrawObjectRequest)rqst;

                    // ObjectIndex -1 removes every draw object in the panel; any other value is
                    // passed through as an index.
                    if (cmds.ObjectIndex == -1) {
                        this.RemoveDrawObject(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex);
                    } else {
                        this.RemoveDrawObject(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.ObjectIndex);
                    }

                } else if ((rqst is SetChartRuleRequest)) {
                    SetChartRuleRequest cmds = (SetChartRuleRequest)rqst;
                    SetDataRules(cmds.ChartID, cmds.GapFill, cmds.NoGaps, cmds.AllData, cmds.AllTimes, cmds.CacheBar);

                } else if ((rqst is SetBarWidthRequest)) {
                    SetBarWidthRequest cmds = (SetBarWidthRequest)rqst;
                    SetBarWidth(cmds.ChartID, cmds.Type, cmds.Width, cmds.LayerIndex);
                } else if ((rqst is SetBarWidthAllRequest)) {
                    SetBarWidthAllRequest cmds = (SetBarWidthAllRequest)rqst;
                    // Type -1 selects the one-argument overload, so no explicit type or width is
                    // applied.
                    if (cmds.Type == -1) {
                        SetBarWidthAll(cmds.ChartID);
                    } else {
                        this.SetBarWidthAll(cmds.ChartID, cmds.Type, cmds.Width);
                    }
                } else if ((rqst is SetBarWindowRequest)) {
                    SetBarWindowRequest cmds = (SetBarWindowRequest)rqst;
                    SetBarWindow(cmds.ChartID, cmds.RefTime, cmds.BarsBack, cmds.BarsForward, cmds.LayerIndex);
                } else if ((rqst is SetBarWindowAllRequest)) {
                    SetBarWindowAllRequest cmds = (SetBarWindowAllRequest)rqst;
                    // BarsBack 0 reapplies the stored window. Otherwise a special primary layer
                    // needs at least 3000 bars back, and smaller requests are dropped without a
                    // reply.
                    if (cmds.BarsBack == 0) {
                        this.SetBarWindowAll(cmds.ChartID);
                    } else if (ValidateSpecialChartToSetBarWindows(cmds.ChartID, cmds.BarsBack)) {
                        this.SetBarWindowAll(cmds.ChartID, cmds.RefTime, cmds.BarsBack, cmds.BarsForward);
                    }
                } else if ((rqst is SetBarIndexRequest)) {
                    SetBarIndexRequest cmds = (SetBarIndexRequest)rqst;
                    SetBarIndex(cmds.ChartID, cmds.BarIndex);

                } else if ((rqst is AddStudyRequest)) {
                    AddStudyRequest cmds = (AddStudyRequest)rqst;
                    bool isChartType = false;
                    // StudyID is lower-cased to spot chart types; a null StudyID throws here and
                    // ends in the outer catch.
                    string studyID = cmds.StudyID.ToLower();
                    switch (studyID) {
                        case "bar":
                        case "candle":
                        case "ha":
                        case "line":
                        case "kagi":
                        case "renko":
                        case "linebreak":
                            isChartType = true;
                            break;
                        default:
                            break;
                    }
                    if (isChartType) {
                        // A chart type replaces the panel's first study after resetting the bar
                        // window; any given lines are then applied to study index 0.
                        ResetBarWindowsOnChangeChartType(cmds.ChartID, cmds.LayerIndex, studyID);
                        this.AddPanelAndChangeStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, studyID, null, false);
                        if(cmds.Lines != null && cmds.Lines.Count > 0) {
                            this.EditStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, 0, cmds.Params, cmds.Lines);
                        }
                    } else if (cmds.Params == null && cmds.Lines == null) {
                        AddStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.StudyID, cmds.Options);
                    } else if (cmds.Lines == null) {
                        AddStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.StudyID, cmds.Params, null, cmds.Options);
                    } else {
                        AddStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.StudyID, cmds.Params, cmds.Lines, cmds.Options, cmds.CustomProperties);
                    }

                    // Set by restore for the first and last study, so the chart-wide window is
                    // reapplied after those additions.
                    if (cmds.IsSetBarWindow) {
                        var barWindow = new SetBarWindowAllRequest(true);
                        barWindow.ChartID = cmds.ChartID;
                        this.ProcessAspenChartRequest(barWindow);
                    }
                } else if ((rqst is ChangeChartTypeRequest) || (rqst is ChangeStudyRequest)) {
                    ChangeChartTypeRequest cmds = (ChangeChartTypeRequest)rqst;
                    string newStudyType = cmds.StudyID.ToLower();
                    // Renko, Kagi and Line Break are refused with an alert when the chart shows
                    // more than one symbol.
                    if ((newStudyType == "renko" || newStudyType == "kagi" || newStudyType == "linebreak") && IsMultiSymbol(chartMgr.ChartID)) {
                        var args = new AlertMessageBoxArgs();
                        args.Message = "Not allow change chart type on multi-symbol to: Renko, Kagi, Line Break";
                        chartMgr.SendAlertMessageBox(args, chartMgr.Chart.PrimaryLayerIndex);
                    } else {
                        ResetBarWindowsOnChangeChartType(cmds.ChartID, cmds.LayerIndex, cmds.StudyID.ToLower());
                        ChangeStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.StudyID, cmds.AutoColor);
                    }

                } else if ((rqst is ChangeChartTypAllRequest)) {
                    ChangeChartTypAllRequest cmds = (ChangeChartTypAllRequest)rqst;
                    ChangeFirstStudyAll(cmds.ChartID, cmds.StudyID);
                } else if ((rqst is EditStudyRequest)) {
                    EditStudyRequest cmds = (EditStudyRequest)rqst;
                    // After an edit the stored bar window is reapplied with needImage false, so
                    // TSE data is only re-requested if the widened window changed.
                    EditStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.StudyIndex, cmds.Params, cmds.Lines);

                    /// reset bar window
                    SetBarWindowAll(cmds.ChartID, false);
                } else if ((rqst is RemoveStudiesRequest)) {
                    RemoveStudiesRequest cmds = (RemoveStudiesRequest)rqst;

                    // A negative StudyIndex removes all studies in the panel, filtered by Overlay.
                    // Either way the bar window is reapplied afterwards.
                    if (cmds.StudyIndex < 0) {
                        RemoveStudies(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.Overlay);
                    } else {
                        RemoveStudy(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.StudyIndex);
                    }
                    SetBarWindowAll(cmds.ChartID);
                } else if ((rqst is ChangeSymbolOfStudyRequest)) {
                    ChangeSymbolOfStudyRequest cmds = (ChangeSymbolOfStudyRequest)rqst;
                    ChangeSymbolOfStudy(cmds.ChartID, cmds);
                } else if ((rqst is RemovePanelRequest)) {
                    RemovePanelRequest cmds = (RemovePanelRequest)rqst;
                    RemovePanel(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex);
                    SetBarWindowAll(cmds.ChartID);
                } else if ((rqst is GetStudyRequest)) {
                    GetStudyRequest cmds = (GetStudyRequest)rqst;

                    // If the study does not exist, data is null and the AddStudy branch adds the
                    // study without lines.
                    StudyData data = (StudyData)GetStudy(cmds.ChartID, cmds.StudyID);
                    // PanelIndex above -1 turns the query into an add with default parameters and
                    // AutoPeriod on, and no response is sent. Otherwise the study data, or null,
                    // is returned to the client.
                    if (cmds.PanelIndex > -1) {
                        AddStudyRequest addRequest = new AddStudyRequest();
                        addRequest.RequestID = cmds.RequestID;
                        addRequest.ChartID = cmds.ChartID;
                        addRequest.SeqID = cmds.SeqID;
                        addRequest.RequireCmdAck = cmds.RequireCmdAck;


                        addRequest.StudyID = cmds.StudyID;
                        addRequest.Params = (StudyParameters)GetStudyParameters(cmds.StudyID);
                        if (addRequest.Params != null) {
                            ((StudyParameters)addRequest.Params).AutoPeriod = true;
                        }

                        // Lines are reused only when they are a List<StudyLineFullUpdate>; any
                        // other collection type becomes null.
                        addRequest.Lines = data != null ? data.Lines as List<StudyLineFullUpdate> : null;

                        addRequest.LayerIndex = cmds.LayerIndex;
                        addRequest.PanelIndex = cmds.PanelIndex;

                        AddStudy(addRequest.ChartID, addRequest.LayerIndex, addRequest.PanelIndex, addRequest.StudyID, addRequest.Params, addRequest.Lines);
                    } else {
                        ChartStudyDataResponse response = new ChartStudyDataResponse();
                        response.ClientSessionID = UID;
                        response.ChartID = cmds.ChartID;
                        response.RequestID = cmds.RequestID;
                        response.SeqID = cmds.SeqID;
                        response.StudyID = cmds.StudyID;
                        response.RefText = cmds.RefText;
                        response.Data = data;

                        SendMsgToClient(response);
                    }
                } else if ((rqst is GetAllSavedStudiesRequest)) {
                    GetAllSavedStudiesRequest cmds = (GetAllSavedStudiesRequest)rqst;

                    StudyGroupData data = GetAllSavedStudies(cmds.ChartID);

                    GetAllSavedStudiesResponse response = new GetAllSavedStudiesResponse();
                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.SeqID = cmds.SeqID;
                    response.Data = data;
                    SendMsgToClient(response);
                } else if ((rqst is GetStudyParameterRequest)) {
                    GetStudyParameterRequest cmds = (GetStudyParameterRequest)rqst;
                    StudyParameters parameter = (StudyParameters)GetStudyParameters(cmds.StudyID);

                    ChartStudyParamResponse response = new ChartStudyParamResponse();
                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.SeqID = cmds.SeqID;
                    response.Data = parameter;
                    SendMsgToClient(response);
                } else if ((rqst is GetOverlayMenuRequest)) {
                    GetOverlayMenuRequest cmds = (GetOverlayMenuRequest)rqst;

                    IEnumerable<MenuItem> menu = GetOverlayMenu(cmds.ParamID);
                    GetOverlayMenuResponse response = new GetOverlayMenuResponse();

                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.SeqID = cmds.SeqID;
                    response.Data = menu;

                    SendMsgToClient(response);
                } else if ((rqst is GetIndicatorMenuRequest)) {
                    GetIndicatorMenuRequest cmds = (GetIndicatorMenuRequest)rqst;

                    // The indicator and signal menu responses leave SeqID unset, unlike the other
                    // menu responses.
                    IEnumerable<MenuItem> menu = GetIndicatorMenu(cmds.ParamID);
                    GetIndicatorMenuResponse response = new GetIndicatorMenuResponse();

                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.Data = menu;

                    SendMsgToClient(response);
                } else if ((rqst is GetSignalMenuRequest)) {
                    GetSignalMenuRequest cmds = (GetSignalMenuRequest)rqst;

                    IEnumerable<MenuItem> menu = GetSignalMenu(cmds.ParamID);
                    GetSignalMenuResponse response = new GetSignalMenuResponse();

                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.Data = menu;

                    SendMsgToClient(response);
                } else if ((rqst is GetAllStudyMenuRequest)) {
                    GetAllStudyMenuRequest cmds = (GetAllStudyMenuRequest)rqst;

                    IEnumerable<MenuItem> menu1 = GetOverlayMenu(null);
                    IEnumerable<MenuItem> menu2 = GetIndicatorMenu(null);
                    // Overlay items come first, then indicator items, in one lazily joined
                    // sequence.
                    IEnumerable<MenuItem> fullMenu = Enumerable.Concat(menu1, menu2);

                    GetAllStudyMenuResponse response = new GetAllStudyMenuResponse();
                    response.ClientSessionID = UID;
                    response.ChartID = cmds.ChartID;
                    response.RequestID = cmds.RequestID;
                    response.SeqID = cmds.SeqID;
                    response.Data = fullMenu;

                    SendMsgToClient(response);
                } else if ((rqst is SetPanelSizeRequest)) {
                    SetPanelSizeRequest cmds = (SetPanelSizeRequest)rqst;
                    SetPanelSize(cmds.ChartID, cmds.LayerIndex, cmds.Data);
                } else if ((rqst is SetPriceScaleRequest)) {
                    SetPriceScaleRequest cmds = (SetPriceScaleRequest)rqst;
                    SetPriceScale(cmds.ChartID, cmds.LayerIndex, cmds.PanelIndex, cmds.Data);
                } else if ((rqst is SetPriceAxisPositionRequest)) {
                    SetPriceAxisPositionRequest request = (SetPriceAxisPositionRequest)rqst;
                    SetPriceAxisPosition(request.ChartID, request.LayerIndex, request.PanelIndex, request.PriceAxisPosition);
                } else if ((rqst is SetPrimaryLayerRequest)) {
                    SetPrimaryLayerRequest request = (SetPrimaryLayerRequest)rqst;
                    // Uses the chart id of the manager found for the request rather than the
                    // request's own field.
                    SetPrimaryLayer(chartMgr.ChartID, request.LayerIndex, request.PushData);
                } else if ((rqst is MovePanelUpRequest)) {
                    MovePanelUpRequest request = (MovePanelUpRequest)rqst;
                    MovePanelUp(request.ChartID, request.LayerIndex, request.PanelIndex);
                } else if ((rqst is MovePanelDownRequest)) {
                    MovePanelDownRequest request = (MovePanelDownRequest)rqst;
                    MovePanelDown(request.ChartID, request.LayerIndex, request.PanelIndex);
                } else if ((rqst is MoveGroupUpRequest)) {
                    MoveGroupUpRequest request = (MoveGroupUpRequest)rqst;
                    MoveGroupUp(request.ChartID, request.GroupIndex);
                } else if ((rqst is MoveGroupDownRequest)) {
                    MoveGroupDownRequest request = (MoveGroupDownRequest)rqst;
                    MoveGroupDown(request.ChartID, request.GroupIndex);
                }
                else if ((rqst is MoveToGroupRequest))
                {
                    MoveToGroupRequest request = (MoveToGroupRequest)rqst;
                    MoveToGroup(request.ChartID, request);
                } else if ((rqst is ClearChartRequest)) {
                    ClearChartRequest cmds = (ClearChartRequest)rqst;
                    ClearChart(cmds.ChartID, cmds.RemainFirstStudy, cmds.ResetToDefault);
                } else if ((rqst is RemoveChartRequest)) {
                    RemoveChartRequest cmds = (RemoveChartRequest)rqst;
                    RemoveChart(cmds.ChartID);
                } else if ((rqst is SetActiveChartRequest)) {
                    // With RestoreChart set and data not yet ready, the request sleeps 150 ms and
                    // re-dispatches itself, then returns. This repeats until the manager reports
                    // its data ready.
                    var req = (SetActiveChartRequest)rqst;
                    if (req.PushData) {
                        if (req.RestoreChart && !chartMgr.ValidateDataIsReady()) {
                            //wait all layers are updated if restoreChart
                            System.Threading.Thread.Sleep(150);
                            this.ProcessAspenChartRequest(req);
                            return null;
                        }
                        // PushData activates and pushes first, and ActiveFlag then sets the final
                        // state. With ActiveFlag false this pushes once and leaves the chart
                        // inactive.
                        chartMgr.SetActive(true);
                        chartMgr.PushData();
                    }

                    chartMgr.SetActive(req.ActiveFlag);
                    if (req.StopUpdateSymbols && _client != null) {
                        _client.CoreMain.CommandToCache("FlushStopUnwatchedSymbols");
                    }

                } else if ((rqst is ChartTableRequest)) {
                    // Builds a table chart in one pass while the chart is inactive: optional
                    // clear, data rule, symbols, template, studies, TSE cache request, bar width,
                    // bar window and trendlines.
                    ChartTableRequest cmds = (ChartTableRequest)rqst;
                    chartMgr.SetActive(false);

                    if (cmds.ClearChart) {
                        ClearChart(cmds.ChartID, false, false);
                        System.Threading.Thread.Sleep(50);
                    }

                    SetAllData(cmds.ChartID, cmds.AllData);
                    // All symbols are joined with commas into the single layer 0 symbol.
                    SetSymbol(cmds.ChartID, string.Join(",", cmds.Symbols), 0, cmds.IsFlexRealTime);
                    this.SetChartTableTemplate(cmds.ChartID, cmds.Template);
                    if (cmds.StudyList != null && cmds.StudyList.Count > 0) {
                        System.Threading.Thread.Sleep(50);
                        foreach (var request in cmds.StudyList) {
                            var studyID = request.StudyID.ToLower();
                            bool isChartType = false;
                            // Unlike AddStudyRequest, "tns" also counts as a chart type here.
                            switch (studyID) {
                                case "bar":
                                case "tns":
                                case "candle":
                                case "ha":
                                case "line":
                                case "kagi":
                                case "renko":
                                case "linebreak":
                                    isChartType = true;
                                    break;
                                default:
                                    break;
                            }
                            if (isChartType) {
                                AddPanelAndChangeStudy(cmds.ChartID, request.LayerIndex, request.PanelIndex, request.StudyID, request.Params, true);
                            } else if (request.Params == null && request.Lines == null) {
                                AddStudy(cmds.ChartID, request.LayerIndex, request.PanelIndex, request.StudyID, null);
                            } else if (request.Lines == null) {
                                AddStudy(cmds.ChartID, request.LayerIndex, request.PanelIndex, request.StudyID, request.Params);
                            } else {
                                AddStudy(cmds.ChartID, request.LayerIndex, request.PanelIndex, request.StudyID, request.Params, request.Lines);
                            }
                        }
                    }

                    if (_enableTSE) {
                        // The explicit cache request needs both width and window; otherwise each
                        // symbol is requested with the manager's own settings.
                        if (cmds.BarWidth != null && cmds.BarWindow != null) {
                            RequestSymbolCacheFromTSS(cmds.ChartID, cmds.Symbols, cmds.BarWidth.Type, cmds.BarWidth.Width, cmds.BarWindow.BarsBack, cmds.BarWindow.BarsForward);
                        }
                        else {
                            RequestSymbolCacheFromTSS(cmds.ChartID, cmds.Symbols);
                        }
                    }

                    if (cmds.BarWidth != null) {
                        System.Threading.Thread.Sleep(50);
                        this.SetBarWidthAll(cmds.ChartID, cmds.BarWidth.Type, cmds.BarWidth.Width);
                    }
                    if (cmds.BarWindow != null) {
                        System.Threading.Thread.Sleep(100);
                        SetBarWindow(cmds.ChartID, cmds.BarWindow.RefTime, cmds.BarWindow.BarsBack, cmds.BarWindow.BarsForward);
                    }

                    if (cmds.TrendList != null && cmds.TrendList.Count > 0) {
                        foreach (AddTrendlineRequest r in cmds.TrendList) {
                            AddTrendLine(cmds.ChartID, r.LayerIndex, r.PanelIndex, r.Data);
                        }
                    }
                    // Reactivation pushes study data rather than calling PushData.
                    if (reqActive) {
                        chartMgr.SetActive(true);
                        chartMgr.PushChartStudyData();
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine("AspenChart Request Error: " + ex.ToString());
            }
            return null;
        }
        
        /// <summary>
        /// A work item that is not a WatcherDbInfo makes response null, and the first property
        /// access throws. A LastTimeUpdateMessage is checked before Success, so it is handled
        /// whatever the success flag says. Responses for charts that no longer exist are ignored.
        /// </summary>
        public object ProcessDbResponseCallback(object workitem) {
            var response = workitem as WatcherDbInfo;
            if ((response.Request is LastTimeUpdateMessage)) {
                if (GetChart(response.ChartID) != null) {
                    OnTSSSendLastTimeUpdate(response.ChartID, response.LayerIndex, response.Request);
                }
            } else if (response.Success) {
                if (GetChart(response.ChartID) != null) {
                    OnTSSDataResponse(response.ChartID, response.LayerIndex, response.Request);
                }
            } else {
                if (GetChart(response.ChartID) != null) {
                    OnTSSDataResponseNotSuccess(response.ChartID, response.LayerIndex, response.Request);
                }
            }
            return null;
        }
        #endregion
    }
}
