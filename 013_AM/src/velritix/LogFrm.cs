/*
 * Runs a tabbed diagnostic window that shows log lines, watchlist rows, a matrix grid, blackbox
 * and chart message trees, and lists of exchanges and holiday IDs. Other code pushes text through
 * ProcessAddLogMessage, which drops a message when the toggle button for its source is red and
 * otherwise inserts it at the top of a list view capped at MAXROWS; GetLog reads those rows back
 * newest first. The Refresh and Reset buttons raise the public events so subscribers can supply
 * data, for example by calling SetMatrixTable. The tree tabs are rebuilt on demand from the static
 * lists on Form1, always under a lock on that list. Exchange and holiday lists are filled once in
 * LogFrm_Load, and closing only hides the form, so one instance and its rows stay alive between
 * showings.
 */
namespace velritix
{
    using mellaRex;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using SelreVel.Core.API.Exchange;
    using SelreVel.Core.API.Holiday;
    using velritix.DebugKey;
    using System.Globalization;

    public partial class LogFrm : Form
	{
        /// <summary>
        /// Row cap shared by lvwLog and lvwWatchList; new rows go in at index 0, so once a list
        /// holds this many rows its bottom row, which is the oldest, is removed first.
        /// </summary>
        const int MAXROWS = 500;
        /// <summary>
        /// Soft limit for GetLog when a full log is not asked for; the length is checked only after
        /// a whole line is appended, so the result can pass this by one line.
        /// </summary>
        const int MAX_GET_LOG_CHARACTERS = 5000;

        /// <summary>
        /// Raised by the Reset counter button, and only when a handler is attached.
        /// </summary>
        public delegate void OnResetBandwidthCounter();
        public event OnResetBandwidthCounter _eOnResetCounter;
        public delegate void OnGetSymbolInStaleState();
        public event OnGetSymbolInStaleState _eOnGetSymbolOnStaleState;
        /// <summary>
        /// Raised by the watchlist Refresh button right after lvwWatchList is cleared, so rows
        /// added later with LogMode.WatchSymbol start from an empty list.
        /// </summary>
        public delegate void OnGetSymbolInWatchState();
        public event OnGetSymbolInWatchState _eOnGetSymbolOnWatchState;
        /// <summary>
        /// Raised by the matrix Refresh button and by Enter in the symbol box; both call it with no
        /// null check, so a handler must be attached before either control is used.
        /// </summary>
        public delegate void OnGetMatrixData();
        public event OnGetMatrixData _eOnGetMatrixData;

		public LogFrm()
		{
			InitializeComponent();
		}

		private void LogFrm_Load(object sender, EventArgs e)
		{
            // exchange info
            ExchangeInfo[] exchangeInfoSet = ExchangeCollection.Instance.GetExchangeInfo();
            // A null set leaves the exchange tab empty and also skips the sorter and ColumnClick
            // wiring, so column clicks on that list do nothing.
            if (exchangeInfoSet != null)
            {
                foreach (ExchangeInfo exchangeInfo in exchangeInfoSet)
                {
                    Console.Write(
                        string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", exchangeInfo.Index, exchangeInfo.Name, exchangeInfo.OCA, exchangeInfo.HolidayID, exchangeInfo.Filter
                        , exchangeInfo.Description, exchangeInfo.Exchange, exchangeInfo.Type));
                    // Sub-items must follow the column order set in InitializeComponent: Index, ID
                    // (from Exchange), Name, Description, Type, Holiday ID, Filter, OCA.
                    ListViewItem lstViewItem = new ListViewItem();
                    lstViewItem.Text = exchangeInfo.Index.ToString();
                    lstViewItem.SubItems.Add(exchangeInfo.Exchange.ToString());
                    lstViewItem.SubItems.Add(exchangeInfo.Name);
                    lstViewItem.SubItems.Add(exchangeInfo.Description);
                    lstViewItem.SubItems.Add(exchangeInfo.Type.ToString());
                    lstViewItem.SubItems.Add(exchangeInfo.HolidayID.ToString());
                    lstViewItem.SubItems.Add(exchangeInfo.Filter.ToString());
                    // OCA values are joined with '|' and the trailing bar is trimmed, so values 3
                    // and 7 give "3|7|" and then "3|7"; a null OCA shows "-", and an empty one
                    // shows an empty cell.
                    if (exchangeInfo.OCA != null)
                    {
                        StringBuilder ocaStr = new StringBuilder();
                        foreach (var item in exchangeInfo.OCA)
                        {
                            ocaStr.Append(item.ToString());
                            ocaStr.Append("|");
                        }
                        lstViewItem.SubItems.Add(ocaStr.ToString().Trim(new char[] { '|' }));
                    }
                    else
                        lstViewItem.SubItems.Add("-");
                    lsvExchangeInfo.Items.Add(lstViewItem);
                }

                lblExchangeCount.Text = exchangeInfoSet.Length.ToString() + " exchanges";
                if (ExchangeCollection.Instance.IsParseSuccess())
                {
                    lblExchageParseStatus.Text = "(Parse success)";
                }
                else
                    lblExchageParseStatus.Text = "(Parse failed)";

                // The first sort is on column 1 (ID); the indexes put into colInt are exactly the
                // columns flagged false in the Tag list below.
                ListViewItemComparer comparer = new ListViewItemComparer(DEFAULT_SORT_LSV_EXCHANGE_INFO_COLUMN_INDEX, lsvExchangeInfo.Sorting);
                comparer.colInt.AddRange(new int[] { 0, 1, 4, 5, 6 });
                // One flag per column, true for text columns (Name, Description, OCA at 2, 3, 7);
                // lsv_ColumnClick rebuilds colInt from the false entries, so this list and the
                // line above must stay in step.
                lsvExchangeInfo.Tag = new ListViewSortingState(new List<bool> { false, false, true, true, false, false, false, true }, DEFAULT_SORT_LSV_EXCHANGE_INFO_COLUMN_INDEX);
                lsvExchangeInfo.ListViewItemSorter = comparer;
                // Attached here rather than in InitializeComponent, so only the exchange list gets
                // click sorting.
                lsvExchangeInfo.ColumnClick += new ColumnClickEventHandler(lsv_ColumnClick);
            }

            // holiday id
            HolidayInfo[] holidayIdInfoSet = HolidayCollection.Instance.HolidayIDSet;
            if (holidayIdInfoSet != null)
            {
                List<HolidayInfo> listHolidayIdInfo = new List<HolidayInfo>(holidayIdInfoSet);
                foreach (HolidayInfo holidayIdInfo in listHolidayIdInfo)
                {
                    ListViewItem lstViewItem = new ListViewItem();
                    lstViewItem.Text = holidayIdInfo.HolidayID.ToString();
                    lstViewItem.SubItems.Add(holidayIdInfo.ListName);
                    // The HolidayInfo is kept in Tag so lsvHoliday_DoubleClick can read its dates
                    // without a lookup.
                    lstViewItem.Tag = holidayIdInfo;

                    lsvHoliday.Items.Add(lstViewItem);
                }
                lblHolidayCount.Text = listHolidayIdInfo.Count.ToString() + " IDs";
            }
        }
        /// <summary>
        /// Lists the selected holiday ID's dates from last to first, one per line, in dd/MMM/yyyy
        /// with the en-US culture so month names do not change with the machine culture; the dialog
        /// is modal.
        /// </summary>
        private void lsvHoliday_DoubleClick(object sender, EventArgs e)
        {
            if (lsvHoliday.SelectedItems.Count == 0)
                return;

            HolidayInfo holidayIdInfo = (HolidayInfo)lsvHoliday.SelectedItems[0].Tag;
            StringBuilder strBuilder = new StringBuilder();
            for (int i = holidayIdInfo.HolidayDates.Count() - 1; i >= 0; i--)
            {
                strBuilder.AppendLine(holidayIdInfo.HolidayDates[i].ToString("dd/MMM/yyyy", _enUS).ToString());
            }
            ResultTextViewForm resultForm = new ResultTextViewForm();
            resultForm.Text = holidayIdInfo.ListName;
            resultForm.txtResult.Text = strBuilder.ToString();
            resultForm.TopMost = true;
            resultForm.ShowDialog();
        }
        /// <summary>
        /// A single culture instance reused by lsvHoliday_DoubleClick.
        /// </summary>
        private CultureInfo _enUS = new CultureInfo("en-US");
        /// <summary>
        /// Cancelling the close and hiding instead keeps the instance, its rows and its event
        /// subscribers for the next time it is shown.
        /// </summary>
        private void LogFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			this.Hide();
			e.Cancel = true;
		}

        /// <summary>
        /// Binds the grid to the given view, aligns string columns left and all others right, and
        /// freezes the Symbol column so it stays visible while scrolling sideways; a view with no
        /// Symbol column makes that line fail.
        /// </summary>
        public void SetMatrixTable(DataView dv)
        {
            this.dataGridMatrix.DataSource = dv;
            foreach (DataGridViewColumn dgvc in this.dataGridMatrix.Columns)
            {
                if (dgvc.ValueType == System.Type.GetType("System.String"))
                    this.dataGridMatrix.Columns[dgvc.Name].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                else
                    this.dataGridMatrix.Columns[dgvc.Name].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }

            this.dataGridMatrix.ReadOnly = true;
            this.dataGridMatrix.Columns["Symbol"].Frozen = true;
            this.dataGridMatrix.AutoResizeColumns();
        }


        /// <summary>
        /// Each source is gated by the back colour of its toggle button, where red means muted, and
        /// its text gets a source prefix. StaleSymbol and WatchSymbol skip the toggles, and
        /// WatchSymbol passes state on as the row Tag for lvwWatchList_DoubleClick. A LogMode with
        /// no case here is dropped.
        /// </summary>
        public void ProcessAddLogMessage(LogMode logMode, string strLog, object state = null)
		{
            switch (logMode)
            {
                case LogMode.Web:
                    if (btnWebOnOff.BackColor == Color.Red)
                        return;

                    AddLogToView(string.Format("Web: {0}", strLog));
                    break;
                case LogMode.App:
                    if (btnAppOnOff.BackColor == Color.Red)
                        return;

                    AddLogToView(string.Format("App: {0}", strLog));
                    break;
                case LogMode.WSA:
                    if (btnWSAOnOff.BackColor == Color.Red)
                        return;

                    AddLogToView(string.Format("WSA: {0}", strLog));
                    break;
                case LogMode.StaleSymbol:
                    AddStaleLogToView(string.Format("{0}", strLog));
                    break;
                case LogMode.WatchSymbol:
                    AddWatchLogToView(string.Format("{0}", strLog), state);
                    break;
                case LogMode.BlackBox:
                    if (btnBlackBoxOnOff.BackColor == Color.Red)
                        return;
                    AddLogToView(string.Format("BlackBox: {0}", strLog));
                    break;
                case LogMode.AGChart:
                    if (btnAGChartOnOff.BackColor == Color.Red)
                        return;
                    AddLogToView(string.Format("AGChart: {0}", strLog));
                    break;
            }
            
		}

        public void ProcessStatusText(string str)
        {
            StatusLabel.Text = str;
        }

        /// <summary>
        /// Pause is read from the button text, so messages that arrive while it shows "Resume" are
        /// discarded, not held back. The lock on lvwLog only orders callers that lock the same
        /// object, as GetLog does. With 500 rows, index 499 is removed and the new row goes to
        /// index 0, so the count stays at 500.
        /// </summary>
        private void AddLogToView(string strLog)
        {
            DateTime currentTime = DateTime.Now;

            if (btnPauseResumeLog.Text == "Resume")
                return;

            lock (this.lvwLog)
            {
                lvwLog.SuspendLayout();
                if (lvwLog.Items.Count == MAXROWS)
                {
                    lvwLog.Items.RemoveAt(MAXROWS - 1);
                }
                var lsvi = new ListViewItem();
                lsvi.Text = (currentTime.ToString("dd/MM/yyyy HH:mm:sss", new System.Globalization.CultureInfo("en-US")));
                lsvi.SubItems.Add(strLog);
                lvwLog.Items.Insert(0, lsvi);
                lvwLog.ResumeLayout(true);
            }
        }
        private void AddStaleLogToView(string strLog)
        {
        }
        /// <summary>
        /// Works like AddLogToView but has no pause check, stores state in the row Tag, and updates
        /// the count label, which therefore never shows more than MAXROWS.
        /// </summary>
        private void AddWatchLogToView(string strLog, object state = null)
        {
            DateTime currentTime = DateTime.Now;

            lock (this.lvwWatchList)
            {
                lvwWatchList.SuspendLayout();
                if (lvwWatchList.Items.Count == MAXROWS)
                {
                    lvwWatchList.Items.RemoveAt(MAXROWS - 1);
                }
                var lsvi = new ListViewItem();
                lsvi.Text = (currentTime.ToString("dd/MM/yyyy HH:mm:sss", new System.Globalization.CultureInfo("en-US")));
                lsvi.SubItems.Add(strLog);
                lsvi.Tag = state;
                lvwWatchList.Items.Insert(0, lsvi);
                lvwWatchList.ResumeLayout(true);
            }
            lblWatchlistSymbolCount.Text = string.Format("Total {0} symbols", lvwWatchList.Items.Count.ToString());
        
            
        }

        /// <summary>
        /// Toggle used by every source button: Transparent switches to Red, and any other colour
        /// switches to Transparent; ProcessAddLogMessage treats only Red as muted.
        /// </summary>
        private void btnWebOnOff_Click(object sender, EventArgs e)
        {
            if (btnWebOnOff.BackColor == Color.Transparent)
                btnWebOnOff.BackColor = Color.Red;
            else
                btnWebOnOff.BackColor = Color.Transparent;
        }

        private void btnAppOnOff_Click(object sender, EventArgs e)
        {
            if (btnAppOnOff.BackColor == Color.Transparent)
                btnAppOnOff.BackColor = Color.Red;
            else
                btnAppOnOff.BackColor = Color.Transparent;
        }

        private void btnWSAOnOff_Click(object sender, EventArgs e)
        {
            if (btnWSAOnOff.BackColor == Color.Transparent)
                btnWSAOnOff.BackColor = Color.Red;
            else
                btnWSAOnOff.BackColor = Color.Transparent;
        }

        private void btnBlackBoxOnOff_Click(object sender, EventArgs e)
        {
            if (btnBlackBoxOnOff.BackColor == Color.Transparent)
                btnBlackBoxOnOff.BackColor = Color.Red;
            else
                btnBlackBoxOnOff.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Clears only the main log; watchlist rows are left as they are.
        /// </summary>
        private void btnClearLog_Click(object sender, EventArgs e)
		{
			lvwLog.Items.Clear();
		}

		/// <summary>
		/// The button text is the pause state itself, and AddLogToView compares against "Resume",
		/// so both strings must change together.
		/// </summary>
		private void btnPauseResumeLog_Click(object sender, EventArgs e)
		{
			if (btnPauseResumeLog.Text == "Pause")
			{
                btnPauseResumeLog.Text = "Resume";
				btnPauseResumeLog.BackColor = Color.Red;
			}
			else
			{
                btnPauseResumeLog.Text = "Pause";
				btnPauseResumeLog.BackColor = Color.Transparent;
			}
		}

		/// <summary>
		/// Writes the full log to a new GUID-named .txt file under the roaming application data
		/// folder and opens it with the shell's default handler for .txt; any failure is swallowed,
		/// so nothing opens and no message is shown.
		/// </summary>
		private void btnViewLogInTextEditor_Click(object sender, EventArgs e)
		{
			System.IO.StreamWriter sw = null;
			var FolderPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"AspenDesktop\Temp");
			var fileName = System.IO.Path.Combine(FolderPath, Guid.NewGuid().ToString() + ".txt");
            var strLog = "";
            // Full log, with no character cap.
            strLog = GetLog(true);
            try
			{
                // create directory first
                if (!System.IO.Directory.Exists(FolderPath))
                    System.IO.Directory.CreateDirectory(FolderPath);

                // write log to file and open it
                sw = new System.IO.StreamWriter(fileName);
				sw.Write(strLog);
				sw.Flush();
				sw.Close();
				System.Diagnostics.Process.Start(fileName);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (sw != null)
					sw.Close();
			}
		}

        /// <summary>
        /// Rows are read from index 0 down, which is newest first, one "time message" line each.
        /// Without isFullLog it stops once the length passes MAX_GET_LOG_CHARACTERS: with
        /// 60-character lines (62 with the line break) it stops after 81 lines, at 5022 characters.
        /// </summary>
        public string GetLog(bool isFullLog = false)
        {
            // last log item is first in listview all, so must sort logs in descending in time.
            StringBuilder strLogs = new StringBuilder();
            lock (this.lvwLog)
            {
                for (int i = 0; i < lvwLog.Items.Count; i++)
                {
                    strLogs.AppendLine(string.Format("{0} {1}", lvwLog.Items[i].Text, lvwLog.Items[i].SubItems[1].Text));
                    if (!isFullLog && strLogs.Length > MAX_GET_LOG_CHARACTERS)
                    {
                        break;
                    }
                }
            }
            return strLogs.ToString();
        }

		/// <summary>
		/// Mouse-over alone gives the form focus, with no click needed.
		/// </summary>
		private void LogFrm_MouseEnter(object sender, EventArgs e)
		{
			this.Focus();
		}

		private void toolStrip1_MouseEnter(object sender, EventArgs e)
		{
			toolStrip1.Focus(); // set Focus to prevent stealing focus of current app
		}

        private void btnResetCounter_Click(object sender, EventArgs e)
        {
            if(_eOnResetCounter != null)
                _eOnResetCounter();
        }

        private void btnGetSymbolInStale_Click(object sender, EventArgs e)
        {
        }

        private void toolstrip3_MouseEnter(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clearing comes before raising the event, so rows the handler adds at once are kept.
        /// </summary>
        private void btnGetSymbolInWatchlist_Click(object sender, EventArgs e)
        {
            this.lvwWatchList.Items.Clear();
            if (_eOnGetSymbolOnWatchState != null)
                _eOnGetSymbolOnWatchState();
        }

        private void toolStrip2_MouseEnter(object sender, EventArgs e)
        {
            toolStrip2.Focus();
        }

        /// <summary>
        /// Rows added without state have a null Tag and show nothing. Array.Sort reorders the
        /// WatchFieldNames array of the stored object in place, so later views get it already
        /// sorted.
        /// </summary>
        private void lvwWatchList_DoubleClick(object sender, EventArgs e)
        {
            if (lvwWatchList.SelectedItems.Count == 0)
                return;

            var data = (StateAndLastTimeSymbol)lvwWatchList.SelectedItems[0].Tag;
            if (data != null)
            {
                Array.Sort(data.WatchFieldNames);    
                ShowTextForm showForm = new ShowTextForm();
                showForm.Text = string.Format("{0} -- Watch fields", data.WatchFieldNames.Length);
                showForm.txtData.Text = string.Join("\r\n", data.WatchFieldNames);
                showForm.ShowDialog();
            }
        }

        private void btnAGChartOnOff_Click(object sender, EventArgs e)
        {
            if (btnAGChartOnOff.BackColor == Color.Transparent)
                btnAGChartOnOff.BackColor = Color.Red;
            else
                btnAGChartOnOff.BackColor = Color.Transparent;
        }

        private void btnGetSymbolIn_Click(object sender, EventArgs e)
        {
            _eOnGetMatrixData();
        }
        private void txtMatrixSymbolSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the character KeyPress reports for the Enter key.
            if (e.KeyChar == '\r')
                _eOnGetMatrixData();
        }

        /// <summary>
        /// Rebuilds the tree from Form1._lstOfBlackBoxLog while holding a lock on it. Each entry
        /// becomes a root node whose Tag is its RequestID, with child nodes holding the first 100
        /// characters of the request data and of the first response chunk. Child nodes have no Tag,
        /// so trvBlackbox_AfterSelect enables the detail button only for roots.
        /// </summary>
        private void btnBlackboxRefresh_Click(object sender, EventArgs e)
        {
            TreeNode tnItem = null;
            trvBlackbox.Nodes.Clear();
            btnBlackboxViewDetail.Enabled = false;
            lock (Form1._lstOfBlackBoxLog)
            {                
                foreach (var item in Form1._lstOfBlackBoxLog)
                {
                    tnItem = new TreeNode();
                    // The time ({4}) comes first; with no responses both response fields show " -
                    // ".
                    tnItem.Text = string.Format("Request Time: {4} , Req Type:{0}({1}) - Resp Type:{2}({3})"
                        ,GetMessageName(item.BBRequest.TypeOfService),item.BBRequest.TypeOfService
                        ,item.BBResponse.Count==0?" - " :GetMessageName(item.BBResponse[0].TypeOfService)
                        ,item.BBResponse.Count==0 ? " - ":item.BBResponse[0].TypeOfService.ToString()
                        ,  item.RequestTime.ToString("HH:mm;ss", new System.Globalization.CultureInfo("en-US"))
                        );
                    tnItem.Nodes.Add(
                        item.BBRequest.Data.Length < 100 ? item.BBRequest.Data : item.BBRequest.Data.Substring(0, 100)
                        );
                    if (item.BBResponse.Count > 0)
                    {
                        tnItem.Nodes.Add(
                            item.BBResponse[0].Data.Length<100 ?item.BBResponse[0].Data:item.BBResponse[0].Data.Substring(0, 100)
                        );
                    }
                    tnItem.Tag = item.RequestID;                   
                    trvBlackbox.Nodes.Add(tnItem);
                }
            }            
            lblBlackBox.Text = trvBlackbox.Nodes.Count == 0 ? "- - - " : string.Format("Total Blackbox = {0} messages", trvBlackbox.Nodes.Count.ToString());
        }

        /// <summary>
        /// Collects every log entry whose RequestID matches the selected root, joins all response
        /// chunks' Data in order and pretty-prints the result as one JSON text. The elapsed figure
        /// is ResponseTime minus RequestTime, so 10:00:00.00 to 10:00:02.50 gives "2.50". The form
        /// is shown modeless.
        /// </summary>
        private void btnBlackboxViewDetail_Click(object sender, EventArgs e)
        {
            if(trvBlackbox.SelectedNode==null)
                return;
            StringBuilder strResult = new StringBuilder();
            StringBuilder result = new StringBuilder();
            string strCurReq = (string)trvBlackbox.SelectedNode.Tag;
            lock (Form1._lstOfBlackBoxLog)
            {
                foreach (var item in Form1._lstOfBlackBoxLog)
                {
                    if (item.RequestID == strCurReq)
                    {
                        strResult.AppendFormat("Request ID: {0}\r\n",strCurReq);
                        strResult.AppendFormat("===========================================\r\n");
                        strResult.AppendFormat("Request Type: {0}({1})\r\n",GetMessageName(item.BBRequest.TypeOfService),item.BBRequest.TypeOfService);
                        strResult.AppendFormat("Request Data: {0}\r\n", PrettyJson(item.BBRequest.Data));
                        strResult.AppendFormat("===========================================\r\n");
                        if (item.BBResponse.Count > 0)
                        {
                            strResult.AppendFormat("Total Response = {0} Messages(chunks)\r\n", item.BBResponse.Count);
                            strResult.AppendFormat("Request Time - Last Response Time  = {0} seconds\r\n", item.ResponseTime.Subtract(item.RequestTime).TotalSeconds.ToString("0.00"));
                            strResult.AppendFormat("Response Type: {0}({1})\r\n", GetMessageName(item.BBResponse[0].TypeOfService), item.BBResponse[0].TypeOfService);
                        }
                        foreach (var resp in item.BBResponse)
                        {
                            result.Append(resp.Data);
                        }
                        
                        strResult.Append(PrettyJson(result.ToString()));
                        result.AppendFormat("===========================================\r\n");
                    }
                }
            }

            BlackBoxViewDetailForm detailFrm = new BlackBoxViewDetailForm();
            detailFrm.Text = "Blackbox View Detail";
            detailFrm.txtBlackBoxViewDetail.Text = strResult.ToString();
            detailFrm.Show();
        }

        /// <summary>
        /// Empty or null input gives an empty string; otherwise JToken.Parse throws on text that is
        /// not valid JSON, and nothing here catches it, so the exception reaches the calling click
        /// handler.
        /// </summary>
        private string PrettyJson(string strJson)
        {
            if (string.IsNullOrEmpty(strJson))
                return "";
            else
            {
                JToken parsedJson = JToken.Parse(strJson);
                return parsedJson.ToString(Formatting.Indented);
            }


        }

        /// <summary>
        /// Only root nodes carry a Tag, so selecting a child data line disables the button.
        /// </summary>
        private void trvBlackbox_AfterSelect(object sender, TreeViewEventArgs e)
        {
            btnBlackboxViewDetail.Enabled = (e.Node.Tag == null) ? false : true;
        }

        /// <summary>
        /// Returns the name of the first public constant in INumTypeOfBlackboxMessage, nested
        /// public types included, whose value equals the given type; a constant X = 5 makes 5 map
        /// to "X", and no match gives "". Each constant is unboxed to int, so every one found must
        /// be of type int.
        /// </summary>
        private string GetMessageName(int nMessageType)
        {
            foreach(var item in GetPublicConstants(typeof(INumTypeOfBlackboxMessage)))
            {
                if(nMessageType==(int)item.GetValue(this))                
                {
                    return item.Name;
                }
            }
            return "";
        }
        /// <summary>
        /// Fields that are literal and not init-only are exactly the const fields; nested public
        /// types are searched recursively.
        /// </summary>
        static IEnumerable<FieldInfo> GetPublicConstants(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                       .Where(fi => fi.IsLiteral && !fi.IsInitOnly)
                       .Concat(type.GetNestedTypes(BindingFlags.Public).SelectMany(GetPublicConstants));
        }

        /// <summary>
        /// Same as btnBlackboxRefresh_Click, but the text comes from Form1._lstOfAGChartMessage,
        /// children hold the first 150 characters of each message, and every root is tagged "Root"
        /// so the detail button is enabled for it.
        /// </summary>
        private void btsnAGChartRefresh_Click(object sender, EventArgs e)
        {
            TreeNode tnItem = null;
            trvAGChart.Nodes.Clear();
            btnAGChartDetail.Enabled = false;
            lock (Form1._lstOfAGChartMessage)
            {
                foreach (var item in Form1._lstOfAGChartMessage)
                {
                    tnItem = new TreeNode();
                    tnItem.Text = string.Format("{0}, Receive Time = {1}"
                        ,(item.IsRequest?"Request Type":"Response Type")
                        , item.ReceiveTime.ToString("HH:mm;ss", new System.Globalization.CultureInfo("en-US")));
                    string tmp = item.Msg;
                    tnItem.Nodes.Add(
                        tmp.Length < 150 ? tmp : tmp.Substring(0, 150)
                        );
                    tnItem.Tag = "Root";
                    trvAGChart.Nodes.Add(tnItem);
                }
            }
            lblAGChart.Text = trvAGChart.Nodes.Count == 0 ? "- - - " : string.Format("Total AGChart = {0} messages", trvAGChart.Nodes.Count.ToString());
        }

        private void trvAGChart_AfterSelect(object sender, TreeViewEventArgs e)
        {
            btnAGChartDetail.Enabled = (e.Node.Tag == null) ? false : true;
        }

        /// <summary>
        /// The selected node only has to exist; the detail text pretty-prints every message in the
        /// list back to back, not just the selected one.
        /// </summary>
        private void btnAGChartDetail_Click(object sender, EventArgs e)
        {
            if (trvAGChart.SelectedNode == null)
                return;
            StringBuilder strResult = new StringBuilder();
            lock (Form1._lstOfAGChartMessage)
            {
                foreach (var item in Form1._lstOfAGChartMessage)
                {
                    strResult.Append(PrettyJson(item.Msg));
                }
            }

            BlackBoxViewDetailForm detailFrm = new BlackBoxViewDetailForm();
            detailFrm.Text = "Aspen Chart Message View Detail";
            detailFrm.txtBlackBoxViewDetail.Text = strResult.ToString();
            detailFrm.Show();
        }

        /// <summary>
        /// Column 1 is the ID column of lsvExchangeInfo.
        /// </summary>
        private int DEFAULT_SORT_LSV_EXCHANGE_INFO_COLUMN_INDEX = 1;

        /// <summary>
        /// Clicking a new column sorts it ascending, and clicking the same column again flips the
        /// order. A new comparer is then built whose colInt holds every column flagged false in the
        /// Tag state; with the exchange flags that is 0, 1, 4, 5, 6.
        /// </summary>
        private void lsv_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            System.Windows.Forms.ListView clicked = (ListView)sender;
            ListViewSortingState sortingState = clicked.Tag == null ? new ListViewSortingState() : (ListViewSortingState)clicked.Tag;
            clicked.BeginUpdate();
            if (e.Column != sortingState.SortColumn)
            {
                // Set the column number that is to be sorted; default to ascending.
                sortingState.SortColumn = e.Column;
                clicked.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Determine what the last sort order was and change it.
                if (clicked.Sorting == SortOrder.Ascending)
                    clicked.Sorting = SortOrder.Descending;
                else
                    clicked.Sorting = SortOrder.Ascending;
            }
            // Call the sort method to manually sort.
            clicked.Sort();
            // Set the ListViewItemSorter property to a new ListViewItemComparer
            // object. Setting this property immediately sorts the
            // ListView using the ListViewItemComparer object.
            ListViewItemComparer comparer = new ListViewItemComparer(e.Column, clicked.Sorting);
            // An empty list or one with no columns leaves colInt empty.
            if (clicked.Items.Count > 0 && clicked.Columns.Count > 0)
            {
                for (int i = 0; i < sortingState.LstOfColumnStringType.Count; i++)
                {
                    if (!sortingState.LstOfColumnStringType[i])
                    {
                        comparer.colInt.Add(i);
                    }
                }
            }
            // Assigning the sorter sorts the items again at once with the new comparer, inside the
            // BeginUpdate and EndUpdate pair.
            clicked.ListViewItemSorter = comparer;
            clicked.EndUpdate();
        }
    }
}
