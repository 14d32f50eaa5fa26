/*
 * A Windows Forms client that builds volume-at-price JSON requests and hands them to whoever
 * subscribes to OnSendCommand. Replies are fed back through ProcessResponse in chunks, and each
 * reply's text is collected in _hReqID under its request id until the last chunk arrives. The
 * shared _isSingleReqMode flag picks what happens to a finished reply. In single mode it is shown
 * in the list and summary boxes. In stress mode it is written to CSV files and its volume total is
 * checked against reference volumes from Volume.csv. A stress run loads the symbol list and
 * reference volumes, clears earlier output, then sends one request per symbol.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrareLor;
using System.IO;
using SelreVel.Utilities;
using System.Text;
using System.Diagnostics;

namespace velritix
{
    public partial class FormVAPClient : Form
    {
        /// <summary>
        /// Symbol list for a stress run, one symbol per line, read by LoadDatafile from a path
        /// relative to the working directory.
        /// </summary>
        private const string CNT_SYMBOL_FILENAME = @".\\Data\all.txt";
        /// <summary>
        /// Reference volumes as "symbol,volume" lines, loaded into _dicVol by LoadMTABVol.
        /// </summary>
        private const string CNT_VOLUME_FILENAME = @".\\Data\Volume.csv";
        /// <summary>
        /// Tick count taken when a request is sent; ProcessResponse subtracts it from endTime to
        /// get the response time in single mode.
        /// </summary>
        long startTime;
        long endTime;

        /// <summary>
        /// Mismatch report appended by DumpVAPList; btnStressTest_Click deletes it at the start of
        /// each run.
        /// </summary>
        private const string CNT_RESULT_FILENAME = @"Result.txt";

        public FormVAPClient()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps each request id to a buffer of the Data chunks received so far. GetJsonRequestMsg
        /// creates the entry before sending, so the reply can be matched. Only the single-mode path
        /// removes the entry.
        /// </summary>
        Dictionary<string, StringBuilder> _hReqID = new Dictionary<string, StringBuilder>();
        /// <summary>
        /// Set by whichever button was clicked last, so it decides how every reply still
        /// outstanding is handled.
        /// </summary>
        bool _isSingleReqMode = false;


        public delegate void SendCommandDelete(String strReqID, String strReqMsg);
        /// <summary>
        /// Raised by SendCommand with the request id and its JSON; with no subscriber, nothing is
        /// sent.
        /// </summary>
        public event SendCommandDelete OnSendCommand;

        /// <summary>
        /// Returns false only for ids this form did not issue, so the caller can route them
        /// elsewhere. It returns true for partial chunks and also when parsing or display throws,
        /// because the catch discards the exception.
        /// </summary>
        public bool ProcessResponse(BlackboxResponse bbResp)
        {
            if (!_hReqID.ContainsKey(bbResp.RequestID)) return false;

            // Chunks are joined in arrival order, so the JSON is only whole once IsLast is seen.
            _hReqID[bbResp.RequestID].Append(bbResp.Data);
            if (!bbResp.IsLast) return true; // all data is not returned yet
            try
            {
                if(_isSingleReqMode)
                {
                    // Invoke runs the block on the UI thread, which owns the controls, and blocks
                    // the calling thread until the block finishes.
                    Invoke((MethodInvoker)(() =>
                    {
                        endTime = DateTime.Now.Ticks;
                        // Ticks are 100 ns units, so a difference of 25,000,000 ticks shows as
                        // 2500 ms.
                        TimeSpan responseTime = new TimeSpan(endTime - this.startTime);
                        txtRespTime.Text = responseTime.TotalMilliseconds.ToString();

                        VAPResponseMsg resp = JsonConvert.DeserializeObject<VAPResponseMsg>(_hReqID[bbResp.RequestID].ToString());
                        txtResponseMsg.Text = _hReqID[bbResp.RequestID].ToString();

                        BuildListView(resp.Data.VAPList);
                        txtFromDate.Text = resp.Data.StartTradeDate.ToDateTime().ToLocalTime().ToString();
                        txtLastTradeDate.Text = resp.Data.LastTradeDate.ToDateTime().ToLocalTime().ToString();
                        // The day count includes both ends and is truncated to whole days: a start
                        // of 1 Mar and a last date of 3 Mar give 2 + 1 = 3 days.
                        lblTotalDays.Text = string.Format("({0} days)", (int)resp.Data.LastTradeDate.ToDateTime().Subtract(resp.Data.StartTradeDate.ToDateTime()).TotalDays + 1);

                        txtLastTime.Text = resp.Data.LastTime.ToDateTime().ToLocalTime().ToString();
                        txtSpread.Text = resp.Data.Spread.ToString();
                        if (resp.Data.VAPList != null)
                            txtTotalPriceBar.Text = resp.Data.VAPList.Count.ToString();

                        // After removal, any further chunk with this id makes ProcessResponse
                        // return false.
                        _hReqID[bbResp.RequestID].Clear();
                        _hReqID.Remove(bbResp.RequestID);
                    }));
                }
                else
                {
                    // Stress replies are handled on the calling thread with no Invoke; DumpVAPList
                    // does its own locking.
                    VAPResponseMsg resp = JsonConvert.DeserializeObject<VAPResponseMsg>(_hReqID[bbResp.RequestID].ToString());

                    DumpVAPList(resp.Data.Symbol, resp.Data.VAPList);
                }
            }
            catch(Exception) { }
            return true;
        }

        /// <summary>
        /// Repopulates the list from one reply. The sorter is detached while rows are added so no
        /// per-row sorting runs, then it is reattached and the list is sorted once. An empty list
        /// leaves the list cleared and txtTotalVolume unchanged.
        /// </summary>
        private void BuildListView(List<VAPItemData> vapList)
        {
            lvVAP.Items.Clear();
            int totalItem = vapList.Count;
            if (totalItem <= 0) return;
            // One format for every price, so all prices show the same number of decimals.
            string numFormat = GetFormatNumberInSerie(vapList);
            DebugKey.ListViewItemComparer lvComparer = (DebugKey.ListViewItemComparer)lvVAP.ListViewItemSorter;
            lvVAP.ListViewItemSorter = null;
            lvVAP.BeginUpdate();

            UInt64 uTotalVol = 0;
            foreach (VAPItemData theVap in vapList)
            {
                ListViewItem item = new ListViewItem(theVap.Price.ToString(numFormat));
                item.SubItems.Add(theVap.SellVolume.ToString("#,##0"));
                item.SubItems.Add(theVap.BuyVolume.ToString("#,##0"));
                item.SubItems.Add(theVap.MPVolume.ToString("#,##0"));
                // The total column is sell + buy + ATO/ATC volume; for example 1,000,000 + 200,000
                // + 34,567 shows as "1,234,567".
                item.SubItems.Add((theVap.SellVolume + theVap.BuyVolume + theVap.MPVolume).ToString("#,##0"));

                uTotalVol += (theVap.SellVolume + theVap.BuyVolume + theVap.MPVolume);
                lvVAP.Items.Add(item);
            }
            lvVAP.EndUpdate();
            lvVAP.ListViewItemSorter = lvComparer;
            lvVAP.Sort();

            txtTotalVolume.Text = uTotalVol.ToString("#,##0");
        }

        /// <summary>
        /// lock(this) makes concurrent stress replies take turns, so file appends, the return count
        /// and the completion check run one at a time. Each price becomes one unformatted CSV line:
        /// price,sell,buy,mp,total.
        /// </summary>
        void DumpVAPList(String strSymbol, List<VAPItemData> vapList)
        {
            lock (this)
            {
                int totalItem = vapList.Count;
                UInt64 uTotalVol = 0;
                StringBuilder sb_LV = new StringBuilder();

                foreach (VAPItemData theVap in vapList)
                {
                    sb_LV.Append(theVap.Price.ToString());
                    sb_LV.Append(",");
                    sb_LV.Append(theVap.SellVolume.ToString());
                    sb_LV.Append(",");
                    sb_LV.Append(theVap.BuyVolume.ToString());
                    sb_LV.Append(",");
                    sb_LV.Append(theVap.MPVolume.ToString());
                    sb_LV.Append(",");
                    sb_LV.Append(theVap.SellVolume + theVap.BuyVolume + theVap.MPVolume);

                    uTotalVol += (theVap.SellVolume + theVap.BuyVolume + theVap.MPVolume);
                    sb_LV.AppendLine();
                }

                if (!Directory.Exists("VAPS"))
                    Directory.CreateDirectory("VAPS");

                // Increase return message
                Interlocked.Increment(ref _nCountReturn);

                // A symbol with no price rows still gets a file, under the __NO_TRADE_ prefix,
                // with empty content; files are opened in append mode.
                if (totalItem > 0)
                {
                    StreamWriter sw = new StreamWriter(@".\VAPS\_" + strSymbol + ".csv", true);
                    sw.Write(sb_LV.ToString());
                    sw.Close();
                }
                else
                {
                    StreamWriter sw = new StreamWriter(@".\VAPS\__NO_TRADE_" + strSymbol + ".csv", true);
                    sw.Write(sb_LV.ToString());
                    sw.Close();
                }

                // Write out the volume diff
                if (_dicVol.ContainsKey(strSymbol))
                {
                    StreamWriter swRes = new StreamWriter(CNT_RESULT_FILENAME, true);
                    // Matching totals write nothing. A mismatch writes both totals and their
                    // difference: reference 1,000 and summed 950 give "Diff: 50".
                    if (_dicVol[strSymbol] == (long)uTotalVol)
                    {
                    }
                    else
                    {
                        swRes.WriteLine("{0}: MTAB[{1}] - VAPS[{2}] Diff: {3}", strSymbol, _dicVol[strSymbol].ToString("#,##0"), uTotalVol.ToString("#,##0"), (_dicVol[strSymbol] - (long)uTotalVol).ToString("#,##0"));
                        swRes.WriteLine("==============================================");
                    }
                    swRes.Close();
                }

                // Completion is judged against the number of reference symbols, not the number of
                // requests sent.
                if (_nCountReturn == _dicVol.Count)
                {
                    stpW.Stop();
                    MessageBox.Show(String.Format("Total return time: {0} ms", stpW.ElapsedMilliseconds));
                }
            }
        }


        /// <summary>
        /// Finds the largest count of digits after "." in any price's default string and builds a
        /// format with that many zeros. Prices 1.5 and 2.25 give 1 and 2 digits, so the format is
        /// "#,##0.00" and 1.5 shows as "1.50". With no decimal point in any price, the format is
        /// "#,##0".
        /// </summary>
        string GetFormatNumberInSerie(List<VAPItemData> vapList)
        {
            int nNumDigit = 0, nLen = 0;

            foreach(VAPItemData vap in vapList)
            {
                if(vap.Price.ToString().IndexOf(".") > -1)
                {
                    nLen = vap.Price.ToString().Length - vap.Price.ToString().IndexOf(".") - 1;
                    if (nLen > nNumDigit) nNumDigit = nLen;
                }
            }

            if (nNumDigit > 0)
            {
                String strRep = "";
                for (int i = 0; i < nNumDigit; i++)
                {
                    // Adds one "0" per decimal digit; three digits produce "000".
                    strRep = String.Format("0{0}", strRep);
                }
                return String.Format("#,##0.{0}", strRep);
            }

            return "#,##0";
        }

        /// <summary>
        /// Single-request path. It switches to single mode, registers and sends the request, and
        /// shows the indented JSON. Timing starts only after SendCommand returns.
        /// </summary>
        private void btnSendReq_Click(object sender, EventArgs e)
        {
            _isSingleReqMode = true;
            string requestID = null;
            string requestMsg = GetJsonRequestMsg(txtSymbol.Text.Trim().ToUpper(), ref requestID);
            txtRequestMsg.Text = GetPrintedJson(requestMsg);
            SendCommand(requestID, requestMsg);

            startTime = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Re-indents the JSON for display. If parsing fails, it logs to the console and returns
        /// the trimmed input unchanged.
        /// </summary>
        public string GetPrintedJson(string json)
        {
            string output;
            try
            {
                json = json.Trim();
                var parsedJson = JObject.Parse(json);
                output = JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.ToString());
                output = json;
            }

            return output;
        }

        string GetJsonRequestMsg(string symbol, ref string strReqID)
        {
            VAPRequestMsg tpSingleReq = new VAPRequestMsg();
            // The "N" format gives 32 hex digits with no hyphens. This id is the key for _hReqID
            // and for ProcessResponse.
            tpSingleReq.RequestID = Guid.NewGuid().ToString("N");
            tpSingleReq.UpdRealtime = "Subscribe";
            strReqID = tpSingleReq.RequestID;
            _hReqID.Add(strReqID, new StringBuilder());

            VAPRequestData(ref tpSingleReq, symbol);

            return JsonConvert.SerializeObject(tpSingleReq);
        }

        /// <summary>
        /// Fills msg.Data. A duplicate key or any other exception is shown in a message box instead
        /// of being thrown, and the message is still serialized with whatever was added before the
        /// failure.
        /// </summary>
        private void VAPRequestData(ref VAPRequestMsg msg, string symbol)
        {
            try
            {
                msg.MsgType = "VAPRequest";
                msg.Data.Add("Symbol", symbol);
                if (rtbDateRange.Checked)
                {
                    // A DaysBack of "0" marks a date-range request, matching the hint text on
                    // lblRequestMsg.
                    msg.Data.Add("DaysBack", "0");
                }
                else
                {
                    msg.Data.Add("DaysBack", numDaysBack.Value.ToString());
                }

                // Both dates are always sent, cut to midnight, in ascending order. Picking start
                // 10 Mar and end 5 Mar sends StartDate 5 Mar and EndDate 10 Mar.
                if(dtStartDate.Value > dtEndDate.Value) // swap values
                {
                    msg.Data.Add("StartDate", dtEndDate.Value.Date.ToTimestamp().ToString()); 
                    msg.Data.Add("EndDate", dtStartDate.Value.Date.ToTimestamp().ToString());

                }
                else
                {
                    msg.Data.Add("StartDate", dtStartDate.Value.Date.ToTimestamp().ToString());
                    msg.Data.Add("EndDate", dtEndDate.Value.Date.ToTimestamp().ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// With no subscriber the request is dropped silently, but its id stays registered in
        /// _hReqID.
        /// </summary>
        private void SendCommand(String strReqID, String strReqMsg)
        {
            if (OnSendCommand != null)
                OnSendCommand(strReqID, strReqMsg);
        }

        /// <summary>
        /// Starts at -1 so the first click on any column counts as a new column and sorts
        /// ascending.
        /// </summary>
        private int sortColumn = -1;
        private void lvVAP_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            ListView myListView = (ListView)sender;
            myListView.BeginUpdate();
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == sortColumn)
            {
                // Reverse the current sort direction for this column.
                if (myListView.Sorting == SortOrder.Ascending)
                    myListView.Sorting = SortOrder.Descending;
                else
                    myListView.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                sortColumn = e.Column;
                myListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            myListView.Sort();
            // The comparer is rebuilt with the clicked column and the direction now in effect, and
            // stored on the list. BuildListView takes this stored sorter back after repopulating
            // the list. All five column indices are added to colInt.
            DebugKey.ListViewItemComparer lvComparer = new DebugKey.ListViewItemComparer(e.Column, myListView.Sorting);
            lvComparer.colInt.AddRange(new int[] { 0, 1, 2, 3, 4 });
            myListView.ListViewItemSorter = lvComparer;
            myListView.EndUpdate();
        }

        /// <summary>
        /// Wired to both radio buttons. Date-range mode disables DaysBack and sets it to 0.
        /// Switching back re-enables it but keeps 0 until the user changes it.
        /// </summary>
        private void rbtn_CheckedChanged(object sender, EventArgs e)
        {
            if(rtbDateRange.Checked)
            {
                numDaysBack.Enabled = false;
                numDaysBack.Value = 0;
                dtStartDate.Enabled = true;
                dtEndDate.Enabled = true;
            }
            else
            {
                numDaysBack.Enabled = true;
                dtStartDate.Enabled = false;
                dtEndDate.Enabled = false;
            }
        }

        /// <summary>
        /// Count of stress replies written so far and a stopwatch for the whole run; DumpVAPList
        /// compares the count with _dicVol.Count and then stops the stopwatch.
        /// </summary>
        int _nCountReturn = 0;
        Stopwatch stpW = new Stopwatch();

        /// <summary>
        /// Stress path. It sets stress mode, loads the symbols and reference volumes, and deletes
        /// the previous Result.txt and VAPS folder, ignoring failures. It then resets the counter
        /// and stopwatch and sends one request per symbol.
        /// </summary>
        private void btnStressTest_Click(object sender, EventArgs e)
        {
            _isSingleReqMode = false;

            string requestID = null;

            List<String> lstSymbol = LoadDatafile();
            LoadMTABVol();

            // delete result file
            if (File.Exists(CNT_RESULT_FILENAME))
            {
                try
                {
                    File.Delete(CNT_RESULT_FILENAME);
                }
                catch { }
            }

            try
            {
                if (Directory.Exists(@".\\VAPS\"))
                    Directory.Delete(@".\\VAPS\", true);
            }
            catch (Exception) { }

            _nCountReturn = 0;

            stpW.Reset();
            stpW.Start();

            foreach (string symbol in lstSymbol)
            {                
                string requestMsg = GetJsonRequestMsg(symbol, ref requestID);                
                SendCommand(requestID, requestMsg);                

                // The pause runs on the UI thread, so the form is blocked for about 100 ms per
                // symbol; 500 symbols take about 50 s.
                Thread.Sleep(100);
            }


            startTime = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Symbol to reference volume. DumpVAPList looks symbols up by the exact string the reply
        /// returns.
        /// </summary>
        Dictionary<String, Int64> _dicVol = new Dictionary<string, long>();

        /// <summary>
        /// Exports the list in its current sorted order. It writes summary lines first, then a
        /// quoted header row, then one row per item. Thousands separators are removed so the
        /// numbers read as plain values. It does nothing when the list is empty.
        /// </summary>
        private void btnExpor2CSV_Click(object sender, EventArgs e)
        {
            if (lvVAP.Items.Count == 0) return;
            StringBuilder sbPrint = new StringBuilder();
            sbPrint.AppendFormat("\"Symbol\",{0}\r\n", txtSymbol.Text.ToUpper());
            sbPrint.AppendFormat("\"Date from\",{0},\"to\",{1}\r\n", txtFromDate.Text, txtLastTradeDate.Text);
            sbPrint.AppendFormat("\"Total bars\",{0}\r\n", lvVAP.Items.Count);
            sbPrint.AppendFormat("\"Total volume\",{0}\r\n", txtTotalVolume.Text.Replace(",", ""));

            for(int i=0; i<lvVAP.Columns.Count; i++)
            {
                sbPrint.AppendFormat("\"{0}\"", lvVAP.Columns[i].Text);
                if (i < lvVAP.Columns.Count - 1)
                    sbPrint.Append(",");
            }
            sbPrint.Append("\r\n");

            foreach (ListViewItem item in lvVAP.Items)
            {
                for(int i=0; i<item.SubItems.Count; i++)
                {
                    sbPrint.AppendFormat("{0}", item.SubItems[i].Text.Replace(",", ""));
                    if (i < item.SubItems.Count - 1)
                        sbPrint.Append(",");
                }
                sbPrint.Append("\r\n");
            }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            // The suggested name is the symbol plus a timestamp, for example
            // "PTT_20240101093000.csv".
            saveFileDialog1.FileName = string.Format("{0}_{1}.csv", txtSymbol.Text.ToUpper(), DateTime.Now.ToString("yyyyMMddHHmmss"));
            saveFileDialog1.OverwritePrompt = true;
            saveFileDialog1.Title = "Save VAP data to file";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                System.IO.StreamWriter sw = null;
                try
                {
                    sw = new System.IO.StreamWriter(saveFileDialog1.FileName, false);
                    sw.Write(sbPrint.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (sw != null) sw.Close();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the file is missing. On a read error it returns the symbols
        /// read so far. Each line is trimmed and upper-cased, and a blank line becomes an empty
        /// entry.
        /// </summary>
        private List<string> LoadDatafile()
        {
            StreamReader sr = null;
            String strLine = null;
            List<string> lstSymbol = new List<string>();

            try
            {
                if (!File.Exists(CNT_SYMBOL_FILENAME))
                    return new List<string>();

                sr = new StreamReader(CNT_SYMBOL_FILENAME);
                strLine = sr.ReadLine();
                while( strLine != null )
                {
                    lstSymbol.Add(strLine.Trim().ToUpper());
                    strLine = sr.ReadLine();
                }
            }
            catch(Exception) { }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

            return lstSymbol;
        }

        /// <summary>
        /// Clears _dicVol first, then keeps only lines with exactly two non-empty fields. A bad
        /// number or a duplicate symbol stops loading and returns -1, keeping the entries added
        /// before it.
        /// </summary>
        private int LoadMTABVol()
        {
            StreamReader sr = null;
            String strLine = null;
            String[] arrString = null;
            _dicVol.Clear();
            try
            {
                sr = new StreamReader(CNT_VOLUME_FILENAME);
                strLine = sr.ReadLine();
                while (strLine != null)
                {
                    arrString = strLine.Split(',');
                    if (arrString.Length == 2 && !String.IsNullOrEmpty(arrString[0]) && !String.IsNullOrEmpty(arrString[1]))
                    {
                        _dicVol.Add(arrString[0], Int64.Parse(arrString[1]));
                    }
                    strLine = sr.ReadLine();
                }
            }
            catch (Exception) { return -1; }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
            return 0;
        }

        private void FormVAPClient_Load(object sender, EventArgs e)
        {
            // The stress tab is taken off at load, so only the single-request tab is shown.
            tabControlsReqType.TabPages.Remove(tabMulitpleRequest);
        }
    }
}
