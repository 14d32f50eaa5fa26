/*
 * Lets a user browse and query a library of pages over two request channels, and shows each reply
 * in a tab, a status line or a dialog. JSON requests go out through OnSendCommand under a fresh
 * GUID key, which is first stored in _hReqID with an empty buffer. ProcessResponse appends
 * incoming chunks to that buffer until the last one arrives, then decodes the text and picks a
 * handler by message type on the UI thread. Single-page fetches go out instead as GetFFRequest
 * objects through OnSendAspenMessage, are tracked in _lstOfFFLibMessage, and come back through
 * ProcessFFResponse. In both tables the key must exist before the send, because a reply whose ID
 * is absent gets false. Loading the form sends the tree, all-page and page-ID requests at once.
 */
using System;
using System.Collections.Generic;
using BrareLor;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Text;

namespace velritix
{
    public class FFLibraryForm : Form
    {
        /// <summary>
        /// Handler for JSON requests: the first argument is the request ID that the reply must
        /// carry back into ProcessResponse, and the second is the serialized message.
        /// </summary>
        public delegate void SendCommandDelete(string strReqID, string strReqMsg);
        public event SendCommandDelete        OnSendCommand;

        /// <summary>
        /// Handler for GetFFRequest objects built by ProcessFFRequestFromServer; their replies come
        /// back through ProcessFFResponse rather than ProcessResponse.
        /// </summary>
        public delegate void SendAspenMessageDelegate(BaseAspenMessage msg);
        public event SendAspenMessageDelegate OnSendAspenMessage;

        /// <summary>
        /// Column the all-page list is sorted on after each refresh; index 0 is Page ID, the one
        /// column whose flag is false in the sorting state.
        /// </summary>
        private const int DEFAULT_SORT_LSV_FF_ALLPAGE_COLUMN_INDEX = 0;

        /// <summary>
        /// BTEQ and BTGT are ORed into GetFFRequest.BtMode: 2 | 4 gives 6.
        /// </summary>
        const int BTEQ = 2;
        const int BTGT = 4;

        /// <summary>
        /// Outstanding single-page requests, keyed by the GUID set as their RequestID; an entry is
        /// dropped once its response has been shown.
        /// </summary>
        private Dictionary<string, GetFFRequest>    _lstOfFFLibMessage = new Dictionary<string, GetFFRequest>();
        /// <summary>
        /// Outstanding JSON requests, keyed by the request ID passed to OnSendCommand; each buffer
        /// collects the reply's chunks in arrival order until the last one is decoded.
        /// </summary>
        private Dictionary<string, StringBuilder>   _hReqID = new Dictionary<string, StringBuilder>();
        /// <summary>
        /// Fixed culture for the write-stat timestamps, so the ':' time separator in their format
        /// does not follow the machine's culture.
        /// </summary>
        private CultureInfo                         _enUS = new CultureInfo("en-US");

        /// <summary>
        /// Username and permission package name copied into outgoing requests; the requests sent
        /// from Load carry whatever values were set before the form loads.
        /// </summary>
        public string _strUsername = "";
        public string _strPermission = "";

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabTreeview;
        private System.Windows.Forms.TabPage tabSearch;
        private System.Windows.Forms.TreeView tvFF;
        private System.Windows.Forms.ToolStrip toolStrip1X;
        private System.Windows.Forms.ToolStripButton btnExpandTreeview;
        private System.Windows.Forms.ToolStripButton btnCollapseTreeview;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripTextBox txtInputText;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ListView lsvResult;
        private System.Windows.Forms.ColumnHeader colPageID;
        private System.Windows.Forms.ColumnHeader colTitle;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblResulCount;
        private System.Windows.Forms.ToolStripButton btnRefreshTreeview;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.TabPage tabWriteStat;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numPageID;
        private System.Windows.Forms.Button btnWriteFFStat;
        private System.Windows.Forms.StatusStrip statusStrip2;
        private System.Windows.Forms.ToolStripStatusLabel lblWriteStatStatus;
        private System.Windows.Forms.TabPage tabFFRequestPage;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox gboxFFTextResult;
        private System.Windows.Forms.TextBox txtFFPageResult;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.NumericUpDown numFFPageIDReq;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnFFPageRequest;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendReprocessFFSignalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.TabPage tabAllPage;
        private System.Windows.Forms.ListView lsvFFPage;
        private System.Windows.Forms.ColumnHeader colFFPageID;
        private System.Windows.Forms.ColumnHeader colFFTitle;
        private System.Windows.Forms.ColumnHeader colFFCreateTime;
        private System.Windows.Forms.ColumnHeader colFFPageType;
        private System.Windows.Forms.StatusStrip statusStrip3;
        private System.Windows.Forms.ToolStripStatusLabel lblFFAllResult;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripButton btnFFRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ComboBox cboxGetPageAction;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.StatusStrip statusStrip4;
        private System.Windows.Forms.ToolStripStatusLabel lblTreeStatus;
        private System.Windows.Forms.ToolStripButton btnDumpPageNotFound;
        private System.Windows.Forms.TabPage tabAllPageID;
        private System.Windows.Forms.StatusStrip statusStrip5;
        private System.Windows.Forms.ToolStripStatusLabel lblTotalPageID;
        private System.Windows.Forms.ListView lsvPageID;
        private System.Windows.Forms.ColumnHeader colGetPageID;
        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStripButton btnGetAllPageID;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.TextBox txtPermission;

        public FFLibraryForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sends three requests back to back without waiting; their replies may return in any
        /// order, since each is routed by its decoded message type.
        /// </summary>
        private void FFLibraryForm_Load(object sender, EventArgs e)
        {
            GetFFTreeRequest();

            GetFFAllPage();
            GetFFAllPageID();
        }
        /// <summary>
        /// With no subscriber the request goes nowhere, yet its ID stays registered in _hReqID.
        /// </summary>
        private void SendCommand(string strReqID, string strReqMsg)
        {
            if (OnSendCommand != null) OnSendCommand(strReqID, strReqMsg);
        }
        /// <summary>
        /// With no subscriber the GetFFRequest is dropped, while its entry remains in
        /// _lstOfFFLibMessage.
        /// </summary>
        private void SendAspenMessage(BaseAspenMessage msg)
        {
            if (OnSendAspenMessage != null) OnSendAspenMessage(msg);
        }
        /// <summary>
        /// Collects one chunk of a JSON reply and, on the last chunk, decodes and displays the
        /// whole reply. Returns false only when the request ID was not issued by this form, and
        /// true otherwise, even if display fails.
        /// </summary>
        public bool ProcessResponse(BlackboxResponse bbResp)
        {
            if (!_hReqID.ContainsKey(bbResp.RequestID)) return false;
            // Chunks are joined in call order, and the text is parsed only once IsLast arrives, so
            // a partial JSON text is never decoded.
            _hReqID[bbResp.RequestID].Append(bbResp.Data);

            // Intermediate chunks are acknowledged with true and leave the buffer in place.
            if (!bbResp.IsLast) return true;

            // Exceptions thrown inside the delegate propagate out of Invoke and are caught here
            // with no message; in that case the entry in _hReqID is not removed.
            try
            {
                // Invoke runs the delegate synchronously on the thread that owns the form, so the
                // control updates below work whichever thread calls ProcessResponse.
                this.Invoke(new System.Windows.Forms.MethodInvoker(() => {
                    string strMessage = "";
                    // A null result, or a message type not listed below, matches no branch, and
                    // the buffered entry is still discarded at the end.
                    FFLibrary.BaseFFLibraryMessage msg = FFLibrary.JSONTools.JSONToObject(_hReqID[bbResp.RequestID].ToString(),ref strMessage);
                    if (msg is FFLibrary.GetFFTreeResponsetMessage)
                    {
                        FFLibrary.GetFFTreeResponsetMessage res = (FFLibrary.GetFFTreeResponsetMessage)msg;
                        ProcessFFTree(res);
                    }
                    else if (msg is FFLibrary.FFSearchResponseMessage)
                    {
                        FFLibrary.FFSearchResponseMessage res = (FFLibrary.FFSearchResponseMessage)msg;
                        ProcessFFSearchResult(res);
                    }
                    else if (msg is FFLibrary.FFStatResponseMessage)
                    {
                        FFLibrary.FFStatResponseMessage res = (FFLibrary.FFStatResponseMessage)msg;
                        // Only ErrorCode 0 counts as success; any other value, negative or
                        // positive, is shown as a failure.
                        if (res.ErrorCode == 0)
                        {
                            this.lblWriteStatStatus.Text = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss",_enUS) + ": Write FF stat success";
                        }
                        else
                        {
                            this.lblWriteStatStatus.Text = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", _enUS) + ": Write FF stat failed";
                        }
                    }
                    else if (msg is FFLibrary.ReProcessFFSignalResponse)
                    {
                        FFLibrary.ReProcessFFSignalResponse res = (FFLibrary.ReProcessFFSignalResponse)msg;
                        // Same rule as the stat reply: only ErrorCode 0 reports success.
                        if (res.ErrorCode == 0)
                        {
                            MessageBox.Show("Send Re-Process GetFFTool success");
                        }
                        else
                        {
                            MessageBox.Show("Send Re-Process GetFFTool failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else if (msg is FFLibrary.FFInfoResponse)
                    {
                        // The dialog is modal, and ShowDialog blocks inside Invoke until the user
                        // closes it, so the thread that called ProcessResponse waits as well.
                        AboutFFForm frmAbout = new AboutFFForm();
                        FFLibrary.FFInfoResponse res = (FFLibrary.FFInfoResponse)msg;
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("FFLibrary Version = " + res.Version);
                        sb.AppendLine("GetFFTool Version = " + res.GetFFVersion);
                        sb.AppendLine("Service name = " + res.ServiceName);
                        sb.AppendLine("Service IP Port= " + res.ServiceIPPort);
                        // DateTime.MinValue means no time is set and is printed as "-"; unlike the
                        // write-stat status, these times format with the current culture.
                        if(res.LastTimeProcessFFFromServer == DateTime.MinValue)
                            sb.AppendLine("Lasttime Get FF From Server = -");
                        else
                            sb.AppendLine("Lasttime Get FF From Server = " + res.LastTimeProcessFFFromServer.ToString("dd-MM-yyyy HH:mm:ss"));

                        if(res.LastTimeProcessFFFromFile == DateTime.MinValue)
                            sb.AppendLine("Lasttime Get FF From File = -");
                        else
                            sb.AppendLine("Lasttime Get FF From File = " + res.LastTimeProcessFFFromFile.ToString("dd-MM-yyyy HH:mm:ss"));
                        // The next-process and start times are printed as given, with no check for
                        // DateTime.MinValue.
                        sb.AppendLine("Next time to process Fixed format = " + res.NextTimeToProeess.ToString("dd-MM-yyyy HH:mm:ss"));
                        sb.AppendLine("Service start time = " + res.ServiceStartTime.ToString("dd-MM-yyyy HH:mm:ss"));

                        frmAbout.txtAbout.Text = sb.ToString();
                        frmAbout.ShowDialog();

                    }
                    else if (msg is FFLibrary.GetALLFFPageResponse)
                    {
                        FFLibrary.GetALLFFPageResponse response = (FFLibrary.GetALLFFPageResponse)msg;

                        // The sorter and Tag are cleared before the list is emptied and refilled,
                        // so the fill runs with no custom comparer; both are rebuilt after the
                        // loop.
                        lsvFFPage.ListViewItemSorter = null;
                        lsvFFPage.Tag = null;
                        lsvFFPage.Items.Clear();
                        lblFFAllResult.Text = "-";
                        // Counts pages per PageType: the first page of a type adds it with 1, and
                        // later pages of that type increment it.
                        Dictionary<string, int> htPageTypeCount = new Dictionary<string, int>();
                        foreach (FFLibrary.FFProperty ff in response.FFProperties)
                        {
                            ListViewItem lvi = new ListViewItem();
                            lvi.Text = ff.PageID.ToString();
                            lvi.SubItems.Add(ff.Title);
                            lvi.SubItems.Add(ff.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                            lvi.SubItems.Add(ff.PageType);
                            lsvFFPage.Items.Add(lvi);

                            if (htPageTypeCount.ContainsKey(ff.PageType))
                            {
                                htPageTypeCount[ff.PageType]++;
                            }
                            else
                                htPageTypeCount.Add(ff.PageType, 1);

                        }
                        StringBuilder sbText = new StringBuilder();
                        foreach(var kp in htPageTypeCount)
                        {
                            // Each type appends ",Type=count pages"; for example, types A, A, B
                            // over three pages give "3 Pages,A=2 pages,B=1 pages", with the types
                            // in dictionary enumeration order.
                            sbText.Append("," + kp.Key+ "="+ kp.Value.ToString("#,##0")+" pages");
                        }

                        // The group format puts separators in the total, so 12345 pages show as
                        // "12,345 Pages".
                        lblFFAllResult.Text = lsvFFPage.Items.Count.ToString("#,###0") + " Pages" + sbText.ToString();


                        // The comparer starts on column 0 in the list's current Sorting direction,
                        // with column 0 listed in colInt.
                        DebugKey.ListViewItemComparer _lvwColumnSorter = new DebugKey.ListViewItemComparer(DEFAULT_SORT_LSV_FF_ALLPAGE_COLUMN_INDEX, lsvFFPage.Sorting);
                        _lvwColumnSorter.colInt.Add(DEFAULT_SORT_LSV_FF_ALLPAGE_COLUMN_INDEX);

                        // Per-column flags read by lsv_ColumnClick: each index whose flag is false
                        // goes into the new comparer's colInt, so only Page ID (index 0) is listed
                        // there.
                        lsvFFPage.Tag = new DebugKey.ListViewSortingState(
                                    new List<bool> { 
                                         false, // Page ID
                                         true,  // Title
                                         true,  // Create time
                                         true   // Page type
                                    }, DEFAULT_SORT_LSV_FF_ALLPAGE_COLUMN_INDEX);
                        // The sorter is assigned last, after the item set is complete.
                        lsvFFPage.ListViewItemSorter = _lvwColumnSorter;
                    }
                    else if (msg is FFLibrary.GetFFPageListResponse)
                    {
                        FFLibrary.GetFFPageListResponse response = (FFLibrary.GetFFPageListResponse)msg;

                        // The page-ID list is cleared and refilled with one row per ID in response
                        // order; the label shows the array length, so 1500 IDs give "1,500 pages".
                        lsvPageID.Items.Clear();
                        lblTotalPageID.Text = response.Pages.Length.ToString("#,##0") + " pages";

                        foreach (int nPageID in response.Pages)
                        {
                            ListViewItem lvi = new ListViewItem();
                            lvi.Text = nPageID.ToString();
                            lsvPageID.Items.Add(lvi);
                        }
                    }
                    // The buffer is cleared and its ID forgotten, so a later chunk with this ID
                    // makes ProcessResponse return false.
                    _hReqID[bbResp.RequestID].Clear();
                    _hReqID.Remove(bbResp.RequestID);
                }));
            }
            catch (System.Exception)
            {
            }

            return true;
        }
        /// <summary>
        /// The request ID is registered before sending, so a reply that arrives during SendCommand
        /// already finds its buffer. If serialization returns null, nothing is registered or sent.
        /// </summary>
        private void GetFFTreeRequest()
        {
            FFLibrary.GetFFTreeRequestMessage msg = new FFLibrary.GetFFTreeRequestMessage();
            msg.Username = _strUsername;
            msg.PermissionPackageName = _strPermission;

            string strError = null;
            string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg,ref strError);
            if (strJSON == null) return;

            // Format "N" gives 32 hex digits with no hyphens.
            string strReqID = System.Guid.NewGuid().ToString("N");
            _hReqID.Add(strReqID, new StringBuilder());

            SendCommand(strReqID, strJSON);

        }
        /// <summary>
        /// Rebuilds a two-level tree from the reply: one root per top-level node, and one child per
        /// entry in that node's Nodes list.
        /// </summary>
        private void ProcessFFTree(FFLibrary.GetFFTreeResponsetMessage msg)
        {

            List<string> lstMessage = new List<string>();
            try
            {
                // Any negative ErrorCode keeps the current tree as it is; zero or positive codes
                // rebuild it.
                if (msg.ErrorCode < 0) return;

                tvFF.Nodes.Clear();
                int nPageNotFound = 0;
                foreach (FFLibrary.FFTreeNode node in msg.FFTeeeNodes)
                {
                    TreeNode lvw = new TreeNode();
                    // Root text shows one page or a range: PageStart 100 and PageEnd 100 give
                    // "(100): Title", while 100 and 105 give "(100 - 105): Title".
                    if (node.PageStart == node.PageEnd)
                        lvw.Text = string.Format("({0}): {1}", node.PageStart, node.Title);
                    else
                        lvw.Text = string.Format("({0} - {1}): {2}", node.PageStart, node.PageEnd, node.Title);

                    // Tag keeps the source node so that a double-click can read its PageID.
                    lvw.Tag = node;
                    // A node whose Nodes is null becomes a root with no children.
                    if (node.Nodes != null)
                    {
                        foreach (FFLibrary.FFTreeNode studentNode in node.Nodes)
                        {
                            TreeNode studentLevelTreeNode = new TreeNode();
                            studentLevelTreeNode.Text = string.Format("{0}: {1}", studentNode.PageID, studentNode.Title);

                            // Any child title containing the text adds a note naming the referring
                            // page or range and the missing page ID.
                            if (studentNode.Title.Contains("Page not found"))
                            {
                                if (node.PageStart == node.PageEnd)
                                    lstMessage.Add(string.Format("Page[{0}] refer Page[{1}](Not found)", node.PageID, studentNode.PageID));
                                else
                                    lstMessage.Add(string.Format("Page[{0} - {1}] refer Page[{2}](Not found)", node.PageStart, node.PageEnd, studentNode.PageID));
                            }

                            studentLevelTreeNode.Tag = studentNode;
                            lvw.Nodes.Add(studentLevelTreeNode);

                            // The status count only takes titles exactly equal to "Page not
                            // found", so a longer title that contains it gets a note above but is
                            // not counted.
                            if (studentNode.Title == "Page not found")
                            {
                                nPageNotFound++;
                            }
                        }
                    }
                    tvFF.Nodes.Add(lvw);
                }
                // The node count covers roots only; children are not included, for example "12
                // Nodes,Page Not found: 3 Pages".
                lblTreeStatus.Text = string.Format("{0} Nodes,Page Not found: {1} Pages", tvFF.Nodes.Count, nPageNotFound.ToString());
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "ProcessFFTree Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Fills the search tab with one row per result, holding Page ID and Title; a negative
        /// ErrorCode leaves the previous results in place.
        /// </summary>
        private void ProcessFFSearchResult(FFLibrary.FFSearchResponseMessage msg)
        {
            try
            {
                if (msg.ErrorCode < 0) return;
                List<FFLibrary.FFProperty> lst = msg.FFProperties;

                lsvResult.Items.Clear();
                lblResulCount.Text = "-";

                foreach (FFLibrary.FFProperty ff in lst)
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = ff.PageID.ToString();
                    // Tag holds the FFProperty that lsvResult_DoubleClick reads back.
                    item.Tag = ff;
                    item.SubItems.Add(ff.Title);

                    lsvResult.Items.Add(item);
                }
                // For example, 7 results give "7 Pages(s)".
                lblResulCount.Text = string.Format("{0} Pages(s)", lsvResult.Items.Count);

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "ProcessFFSearchResult Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnRefreshTreeview_Click(object sender, EventArgs e)
        {
            GetFFTreeRequest();
        }

        private void btnExpandTreeview_Click(object sender, EventArgs e)
        {
            tvFF.ExpandAll();
        }

        private void btnCollapseTreeview_Click(object sender, EventArgs e)
        {
            tvFF.CollapseAll();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            ProcessSearchText();
        }
        /// <summary>
        /// '\r' is the character KeyPress reports for Enter, so pressing Enter in the box searches
        /// just as the button does.
        /// </summary>
        private void txtInputText_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                ProcessSearchText();
            }
        }
        /// <summary>
        /// Sends the trimmed box text as the query, with the stored username and permission; an
        /// empty box still sends a request with an empty query.
        /// </summary>
        private void ProcessSearchText()
        {
            try
            {
                FFLibrary.FFSearchRequestMessage msg = new FFLibrary.FFSearchRequestMessage();
                string strInput = txtInputText.Text.Trim();
                msg.Query = strInput;
                msg.Username = _strUsername;
                msg.PermissionPackageName = _strPermission;
                string strError = null;
                string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg, ref strError);
                if (strJSON == null) return;

                string strReqID = System.Guid.NewGuid().ToString("N");
                _hReqID.Add(strReqID, new StringBuilder());

                SendCommand(strReqID, strJSON);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Search Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends a stat record for the chosen page ID and action; the permission comes from
        /// txtPermission rather than _strPermission, and the result appears in lblWriteStatStatus.
        /// </summary>
        private void btnWriteFFStat_Click(object sender, EventArgs e)
        {
            try
            {
                FFLibrary.FFStatRequestMessage msg = new FFLibrary.FFStatRequestMessage();
                string strInput = txtInputText.Text.Trim();
                // The input's range is 1 to 30000 with no decimals set, so the cast to int keeps
                // the shown value.
                msg.PageID = (int)numPageID.Value;
                msg.Username = _strUsername;
                // Action is the combo's text, so typed text outside its five preset items is sent
                // as it stands.
                msg.Action = cboxGetPageAction.Text.Trim();
                msg.PermissionPackageName = txtPermission.Text;
                string strError = null;
                string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg, ref strError);
                if (strJSON == null) return;

                string strReqID = System.Guid.NewGuid().ToString("N");
                _hReqID.Add(strReqID, new StringBuilder());

                SendCommand(strReqID, strJSON);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Search Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnFFPageRequest_Click(object sender, EventArgs e)
        {
            ProcessFFRequestFromServer((int)numFFPageIDReq.Value);
        }
        /// <summary>
        /// Builds a GetFFRequest with BtMode 6 (BTEQ | BTGT) and PageType 0, and records it under a
        /// new GUID before handing it to OnSendAspenMessage. Registering first lets
        /// ProcessFFResponse match a reply that arrives during the send.
        /// </summary>
        private void ProcessFFRequestFromServer(int nPageID)
        {
            string strID = System.Guid.NewGuid().ToString("N");
            string strError = null;

            GetFFRequest msg = new GetFFRequest();

            msg.BtMode = BTEQ | BTGT;
            msg.Page = nPageID;
            msg.PageType = 0;
            msg.RequestID = strID;

            _lstOfFFLibMessage.Add(strID, msg);
            SendAspenMessage(msg);
        }
        /// <summary>
        /// Shows the page text of a single-page reply in the FF Request tab and switches to that
        /// tab; returns false for IDs this form did not issue.
        /// </summary>
        public bool ProcessFFResponse(GetFFResponse msg)
        {
            if (!_lstOfFFLibMessage.ContainsKey(msg.RequestID)) return false;
            GetFFRequest req = _lstOfFFLibMessage[msg.RequestID];

            // Invoke blocks the caller until the tab and text are updated, and the entry is
            // removed inside the UI delegate.
            this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                this.tabControl1.SelectedTab = this.tabFFRequestPage;
                this.gboxFFTextResult.Text = string.Format("Page ID:{0},Page Type:{1},Create Time:{2}", msg.PageNo, msg.PageType, msg.PageCreateTime);
                this.txtFFPageResult.Text = msg.Data;
                _lstOfFFLibMessage.Remove(msg.RequestID);
            }));
            return true;
        }

        /// <summary>
        /// Sends the re-process signal with a fixed username rather than _strUsername. Any
        /// exception is dropped with no message, and the reply is reported by a message box from
        /// ProcessResponse.
        /// </summary>
        private void sendReprocessFFSignalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                FFLibrary.ReProcessFFSignalRequest msg = new FFLibrary.ReProcessFFSignalRequest();
                msg.Username = "FFLibraryTool";
                string strError = null;
                string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg, ref strError);
                if (strJSON == null) return;

                string strReqID = System.Guid.NewGuid().ToString("N");
                _hReqID.Add(strReqID, new StringBuilder());

                SendCommand(strReqID, strJSON);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Sends an info request with no fields set; its reply opens the About dialog from
        /// ProcessResponse.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {

            string strError = null;
            try
            {
                FFLibrary.FFInfoRequest msg = new FFLibrary.FFInfoRequest();

                string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg, ref strError);
                if (strJSON == null) return;

                string strReqID = System.Guid.NewGuid().ToString("N");
                _hReqID.Add(strReqID, new StringBuilder());

                SendCommand(strReqID, strJSON);

            }
            catch (System.Exception) { }
        }

        private void btnFFRefresh_Click(object sender, EventArgs e)
        {
            GetFFAllPage();
        }
        /// <summary>
        /// Requests every page for the All page tab; each refresh registers its own ID, and each
        /// reply fully replaces the list.
        /// </summary>
        private void GetFFAllPage()
        {
            string strError = null;
            try
            {
                FFLibrary.GetALLFFPageRequest msg = new FFLibrary.GetALLFFPageRequest();
                string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg, ref strError);
                if (strJSON == null) return;

                string strReqID = System.Guid.NewGuid().ToString("N");
                _hReqID.Add(strReqID, new StringBuilder());

                SendCommand(strReqID, strJSON);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Search Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Sort handler wired only to lsvFFPage in this form; it reads the per-column flags from
        /// the list's Tag, which is set when all-page data arrives.
        /// </summary>
        private void lsv_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ListView targetListView = (ListView)sender;

            // Determine whether the column is the same as the last column clicked.
            DebugKey.ListViewSortingState sortingState = targetListView.Tag == null ?
                new DebugKey.ListViewSortingState() : (DebugKey.ListViewSortingState)targetListView.Tag;

            // BeginUpdate and EndUpdate hold back redrawing while the order and comparer change.
            targetListView.BeginUpdate();
            // Determine if the clicked column is already the column that is being sorted.
            if (e.Column != sortingState.SortColumn)
            {
                // Set the sort column to the new column.
                sortingState.SortColumn = e.Column;
                // Set the sort order to ascending by default.
                targetListView.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Determine what the last sort order was and change it.
                if (targetListView.Sorting == SortOrder.Ascending)
                    targetListView.Sorting = SortOrder.Descending;
                else
                    targetListView.Sorting = SortOrder.Ascending;
            }
            targetListView.Sort();
            // Create a comparer.
            DebugKey.ListViewItemComparer comparer = new DebugKey.ListViewItemComparer(e.Column, targetListView.Sorting);

            // Flags are copied only when the list has both items and columns; otherwise the new
            // comparer gets an empty colInt.
            if (targetListView.Items.Count > 0 && targetListView.Columns.Count > 0)
            {
                // For example, the flags {false, true, true, true} add only index 0.
                for (int i = 0; i < sortingState.LstOfColumnStringType.Count; i++)
                {
                    if (!sortingState.LstOfColumnStringType[i])
                    {
                        comparer.colInt.Add(i);
                    }
                }
            }

            // Set the ListViewItemSorter property to a new ListViewItemComparer
            // object.
            targetListView.ListViewItemSorter = comparer;
            targetListView.EndUpdate();
        }

        /// <summary>
        /// Double-clicking a root or a child requests that node's PageID; for a range root this is
        /// PageID, not PageStart or PageEnd.
        /// </summary>
        private void tvFF_DoubleClick(object sender, EventArgs e)
        {
            if (tvFF.SelectedNode != null)
            {
                FFLibrary.FFTreeNode ffProperty = (FFLibrary.FFTreeNode)tvFF.SelectedNode.Tag;
                // NumericUpDown throws ArgumentOutOfRangeException for values outside its 1 to
                // 30000 range, so such an ID is never requested.
                this.numFFPageIDReq.Value = ffProperty.PageID;
                ProcessFFRequestFromServer(ffProperty.PageID);

            }
        }

        /// <summary>
        /// Requests the first selected search result's page, and also copies its ID into the FF
        /// Request tab's input.
        /// </summary>
        private void lsvResult_DoubleClick(object sender, EventArgs e)
        {
            if (lsvResult.SelectedItems.Count > 0)
            {
                // Every row in lsvResult gets an FFProperty Tag in ProcessFFSearchResult, so this
                // cast matches what was stored.
                FFLibrary.FFProperty ffProperty = (FFLibrary.FFProperty)lsvResult.SelectedItems[0].Tag;
                this.numFFPageIDReq.Value = ffProperty.PageID;
                ProcessFFRequestFromServer(ffProperty.PageID);

            }
        }

        private void btnGetAllPageID_Click(object sender, EventArgs e)
        {
            GetFFAllPageID();
        }
        /// <summary>
        /// Requests the page ID list using the stored permission package name; the reply fills the
        /// All Page ID tab.
        /// </summary>
        private void GetFFAllPageID()
        {
            string strError = "";
            try
            {
                FFLibrary.GetFFPageListRequest msg = new FFLibrary.GetFFPageListRequest();
                msg.PermissionPackageName = _strPermission;
                string strJSON = FFLibrary.JSONTools.ObjectToJSON(msg, ref strError);
                if (strJSON == null) return;

                string strReqID = System.Guid.NewGuid().ToString("N");
                _hReqID.Add(strReqID, new StringBuilder());

                SendCommand(strReqID, strJSON);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "GetFFAllPageID Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Disposes the component container, if one was created, before the base form's cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out six tabs in a tab control docked below the File menu. Both page-ID inputs
        /// accept 1 to 30000 and start at 10000, and the action combo starts as "Direct".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FFLibraryForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabTreeview = new System.Windows.Forms.TabPage();
            this.tvFF = new System.Windows.Forms.TreeView();
            this.statusStrip4 = new System.Windows.Forms.StatusStrip();
            this.lblTreeStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1X = new System.Windows.Forms.ToolStrip();
            this.btnRefreshTreeview = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnExpandTreeview = new System.Windows.Forms.ToolStripButton();
            this.btnCollapseTreeview = new System.Windows.Forms.ToolStripButton();
            this.btnDumpPageNotFound = new System.Windows.Forms.ToolStripButton();
            this.tabSearch = new System.Windows.Forms.TabPage();
            this.lsvResult = new System.Windows.Forms.ListView();
            this.colPageID = new System.Windows.Forms.ColumnHeader();
            this.colTitle = new System.Windows.Forms.ColumnHeader();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblResulCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.txtInputText = new System.Windows.Forms.ToolStripTextBox();
            this.btnSearch = new System.Windows.Forms.ToolStripButton();
            this.tabAllPage = new System.Windows.Forms.TabPage();
            this.lsvFFPage = new System.Windows.Forms.ListView();
            this.colFFPageID = new System.Windows.Forms.ColumnHeader();
            this.colFFTitle = new System.Windows.Forms.ColumnHeader();
            this.colFFCreateTime = new System.Windows.Forms.ColumnHeader();
            this.colFFPageType = new System.Windows.Forms.ColumnHeader();
            this.statusStrip3 = new System.Windows.Forms.StatusStrip();
            this.lblFFAllResult = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.btnFFRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tabAllPageID = new System.Windows.Forms.TabPage();
            this.statusStrip5 = new System.Windows.Forms.StatusStrip();
            this.lblTotalPageID = new System.Windows.Forms.ToolStripStatusLabel();
            this.lsvPageID = new System.Windows.Forms.ListView();
            this.colGetPageID = new System.Windows.Forms.ColumnHeader();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.btnGetAllPageID = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tabFFRequestPage = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.gboxFFTextResult = new System.Windows.Forms.GroupBox();
            this.txtFFPageResult = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.numFFPageIDReq = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.btnFFPageRequest = new System.Windows.Forms.Button();
            this.tabWriteStat = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cboxGetPageAction = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.statusStrip2 = new System.Windows.Forms.StatusStrip();
            this.lblWriteStatStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.numPageID = new System.Windows.Forms.NumericUpDown();
            this.btnWriteFFStat = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendReprocessFFSignalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtPermission = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabTreeview.SuspendLayout();
            this.statusStrip4.SuspendLayout();
            this.toolStrip1X.SuspendLayout();
            this.tabSearch.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.tabAllPage.SuspendLayout();
            this.statusStrip3.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.tabAllPageID.SuspendLayout();
            this.statusStrip5.SuspendLayout();
            this.toolStrip4.SuspendLayout();
            this.tabFFRequestPage.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.gboxFFTextResult.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numFFPageIDReq)).BeginInit();
            this.tabWriteStat.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.statusStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPageID)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabTreeview);
            this.tabControl1.Controls.Add(this.tabSearch);
            this.tabControl1.Controls.Add(this.tabAllPage);
            this.tabControl1.Controls.Add(this.tabAllPageID);
            this.tabControl1.Controls.Add(this.tabFFRequestPage);
            this.tabControl1.Controls.Add(this.tabWriteStat);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 24);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(800, 426);
            this.tabControl1.TabIndex = 0;
            // 
            // tabTreeview
            // 
            this.tabTreeview.Controls.Add(this.tvFF);
            this.tabTreeview.Controls.Add(this.statusStrip4);
            this.tabTreeview.Controls.Add(this.toolStrip1X);
            this.tabTreeview.Location = new System.Drawing.Point(4, 22);
            this.tabTreeview.Name = "tabTreeview";
            this.tabTreeview.Padding = new System.Windows.Forms.Padding(3);
            this.tabTreeview.Size = new System.Drawing.Size(792, 400);
            this.tabTreeview.TabIndex = 0;
            this.tabTreeview.Text = "Treeview";
            this.tabTreeview.UseVisualStyleBackColor = true;
            // 
            // tvFF
            // 
            this.tvFF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFF.Location = new System.Drawing.Point(3, 28);
            this.tvFF.Name = "tvFF";
            this.tvFF.Size = new System.Drawing.Size(786, 347);
            this.tvFF.TabIndex = 0;
            this.tvFF.DoubleClick += new System.EventHandler(this.tvFF_DoubleClick);
            // 
            // statusStrip4
            // 
            this.statusStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTreeStatus});
            this.statusStrip4.Location = new System.Drawing.Point(3, 375);
            this.statusStrip4.Name = "statusStrip4";
            this.statusStrip4.Size = new System.Drawing.Size(786, 22);
            this.statusStrip4.TabIndex = 3;
            this.statusStrip4.Text = "statusStrip4";
            // 
            // lblTreeStatus
            // 
            this.lblTreeStatus.Name = "lblTreeStatus";
            this.lblTreeStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStrip1X
            // 
            this.toolStrip1X.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefreshTreeview,
            this.toolStripSeparator1,
            this.btnExpandTreeview,
            this.btnCollapseTreeview,
            this.btnDumpPageNotFound});
            this.toolStrip1X.Location = new System.Drawing.Point(3, 3);
            this.toolStrip1X.Name = "toolStrip1X";
            this.toolStrip1X.Size = new System.Drawing.Size(786, 25);
            this.toolStrip1X.TabIndex = 1;
            this.toolStrip1X.Text = "toolStrip1";
            // 
            // btnRefreshTreeview
            // 
            this.btnRefreshTreeview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRefreshTreeview.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshTreeview.Image")));
            this.btnRefreshTreeview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefreshTreeview.Name = "btnRefreshTreeview";
            this.btnRefreshTreeview.Size = new System.Drawing.Size(50, 22);
            this.btnRefreshTreeview.Text = "Refresh";
            this.btnRefreshTreeview.Click += new System.EventHandler(this.btnRefreshTreeview_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnExpandTreeview
            // 
            this.btnExpandTreeview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnExpandTreeview.Image = ((System.Drawing.Image)(resources.GetObject("btnExpandTreeview.Image")));
            this.btnExpandTreeview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExpandTreeview.Name = "btnExpandTreeview";
            this.btnExpandTreeview.Size = new System.Drawing.Size(50, 22);
            this.btnExpandTreeview.Text = "Expand";
            this.btnExpandTreeview.Click += new System.EventHandler(this.btnExpandTreeview_Click);
            // 
            // btnCollapseTreeview
            // 
            this.btnCollapseTreeview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnCollapseTreeview.Image = ((System.Drawing.Image)(resources.GetObject("btnCollapseTreeview.Image")));
            this.btnCollapseTreeview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCollapseTreeview.Name = "btnCollapseTreeview";
            this.btnCollapseTreeview.Size = new System.Drawing.Size(56, 22);
            this.btnCollapseTreeview.Text = "Collapse";
            this.btnCollapseTreeview.Click += new System.EventHandler(this.btnCollapseTreeview_Click);
            // 
            // btnDumpPageNotFound
            // 
            this.btnDumpPageNotFound.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDumpPageNotFound.Image = ((System.Drawing.Image)(resources.GetObject("btnDumpPageNotFound.Image")));
            this.btnDumpPageNotFound.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDumpPageNotFound.Name = "btnDumpPageNotFound";
            this.btnDumpPageNotFound.Size = new System.Drawing.Size(154, 22);
            this.btnDumpPageNotFound.Text = "Dump Page Not Found File";
            // 
            // tabSearch
            // 
            this.tabSearch.Controls.Add(this.lsvResult);
            this.tabSearch.Controls.Add(this.statusStrip1);
            this.tabSearch.Controls.Add(this.toolStrip2);
            this.tabSearch.Location = new System.Drawing.Point(4, 22);
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.Padding = new System.Windows.Forms.Padding(3);
            this.tabSearch.Size = new System.Drawing.Size(792, 400);
            this.tabSearch.TabIndex = 1;
            this.tabSearch.Text = "Search";
            this.tabSearch.UseVisualStyleBackColor = true;
            // 
            // lsvResult
            // 
            this.lsvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPageID,
            this.colTitle});
            this.lsvResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvResult.FullRowSelect = true;
            this.lsvResult.HideSelection = false;
            this.lsvResult.Location = new System.Drawing.Point(3, 28);
            this.lsvResult.Name = "lsvResult";
            this.lsvResult.Size = new System.Drawing.Size(786, 347);
            this.lsvResult.TabIndex = 3;
            this.lsvResult.UseCompatibleStateImageBehavior = false;
            this.lsvResult.View = System.Windows.Forms.View.Details;
            this.lsvResult.DoubleClick += new System.EventHandler(this.lsvResult_DoubleClick);
            // 
            // colPageID
            // 
            this.colPageID.Text = "Page ID";
            this.colPageID.Width = 79;
            // 
            // colTitle
            // 
            this.colTitle.Text = "Title";
            this.colTitle.Width = 603;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblResulCount});
            this.statusStrip1.Location = new System.Drawing.Point(3, 375);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(786, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblResulCount
            // 
            this.lblResulCount.Name = "lblResulCount";
            this.lblResulCount.Size = new System.Drawing.Size(12, 17);
            this.lblResulCount.Text = "-";
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.txtInputText,
            this.btnSearch});
            this.toolStrip2.Location = new System.Drawing.Point(3, 3);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(786, 25);
            this.toolStrip2.TabIndex = 2;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // txtInputText
            // 
            this.txtInputText.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtInputText.Name = "txtInputText";
            this.txtInputText.Size = new System.Drawing.Size(300, 25);
            this.txtInputText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInputText_KeyPress);
            // 
            // btnSearch
            // 
            this.btnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(46, 22);
            this.btnSearch.Text = "Search";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // tabAllPage
            // 
            this.tabAllPage.Controls.Add(this.lsvFFPage);
            this.tabAllPage.Controls.Add(this.statusStrip3);
            this.tabAllPage.Controls.Add(this.toolStrip3);
            this.tabAllPage.Location = new System.Drawing.Point(4, 22);
            this.tabAllPage.Name = "tabAllPage";
            this.tabAllPage.Size = new System.Drawing.Size(792, 400);
            this.tabAllPage.TabIndex = 4;
            this.tabAllPage.Text = "All page";
            this.tabAllPage.UseVisualStyleBackColor = true;
            // 
            // lsvFFPage
            // 
            this.lsvFFPage.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFFPageID,
            this.colFFTitle,
            this.colFFCreateTime,
            this.colFFPageType});
            this.lsvFFPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvFFPage.FullRowSelect = true;
            this.lsvFFPage.HideSelection = false;
            this.lsvFFPage.Location = new System.Drawing.Point(0, 25);
            this.lsvFFPage.Name = "lsvFFPage";
            this.lsvFFPage.Size = new System.Drawing.Size(792, 353);
            this.lsvFFPage.TabIndex = 7;
            this.lsvFFPage.UseCompatibleStateImageBehavior = false;
            this.lsvFFPage.View = System.Windows.Forms.View.Details;
            this.lsvFFPage.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsv_ColumnClick);
            // 
            // colFFPageID
            // 
            this.colFFPageID.Text = "Page ID";
            this.colFFPageID.Width = 79;
            // 
            // colFFTitle
            // 
            this.colFFTitle.Text = "Title";
            this.colFFTitle.Width = 432;
            // 
            // colFFCreateTime
            // 
            this.colFFCreateTime.Text = "Create time";
            this.colFFCreateTime.Width = 126;
            // 
            // colFFPageType
            // 
            this.colFFPageType.Text = "Page type";
            this.colFFPageType.Width = 145;
            // 
            // statusStrip3
            // 
            this.statusStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblFFAllResult});
            this.statusStrip3.Location = new System.Drawing.Point(0, 378);
            this.statusStrip3.Name = "statusStrip3";
            this.statusStrip3.Size = new System.Drawing.Size(792, 22);
            this.statusStrip3.TabIndex = 9;
            this.statusStrip3.Text = "statusStrip3";
            // 
            // lblFFAllResult
            // 
            this.lblFFAllResult.Name = "lblFFAllResult";
            this.lblFFAllResult.Size = new System.Drawing.Size(12, 17);
            this.lblFFAllResult.Text = "-";
            // 
            // toolStrip3
            // 
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFFRefresh,
            this.toolStripSeparator3});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(792, 25);
            this.toolStrip3.TabIndex = 8;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // btnFFRefresh
            // 
            this.btnFFRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnFFRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnFFRefresh.Image")));
            this.btnFFRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFFRefresh.Name = "btnFFRefresh";
            this.btnFFRefresh.Size = new System.Drawing.Size(50, 22);
            this.btnFFRefresh.Text = "Refresh";
            this.btnFFRefresh.Click += new System.EventHandler(this.btnFFRefresh_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // tabAllPageID
            // 
            this.tabAllPageID.Controls.Add(this.statusStrip5);
            this.tabAllPageID.Controls.Add(this.lsvPageID);
            this.tabAllPageID.Controls.Add(this.toolStrip4);
            this.tabAllPageID.Location = new System.Drawing.Point(4, 22);
            this.tabAllPageID.Name = "tabAllPageID";
            this.tabAllPageID.Size = new System.Drawing.Size(792, 400);
            this.tabAllPageID.TabIndex = 5;
            this.tabAllPageID.Text = "All Page ID(By Permission)";
            this.tabAllPageID.UseVisualStyleBackColor = true;
            // 
            // statusStrip5
            // 
            this.statusStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTotalPageID});
            this.statusStrip5.Location = new System.Drawing.Point(0, 378);
            this.statusStrip5.Name = "statusStrip5";
            this.statusStrip5.Size = new System.Drawing.Size(792, 22);
            this.statusStrip5.TabIndex = 10;
            this.statusStrip5.Text = "statusStrip5";
            // 
            // lblTotalPageID
            // 
            this.lblTotalPageID.Name = "lblTotalPageID";
            this.lblTotalPageID.Size = new System.Drawing.Size(12, 17);
            this.lblTotalPageID.Text = "-";
            // 
            // lsvPageID
            // 
            this.lsvPageID.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colGetPageID});
            this.lsvPageID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvPageID.FullRowSelect = true;
            this.lsvPageID.HideSelection = false;
            this.lsvPageID.Location = new System.Drawing.Point(0, 25);
            this.lsvPageID.Name = "lsvPageID";
            this.lsvPageID.Size = new System.Drawing.Size(792, 375);
            this.lsvPageID.TabIndex = 9;
            this.lsvPageID.UseCompatibleStateImageBehavior = false;
            this.lsvPageID.View = System.Windows.Forms.View.Details;
            // 
            // colGetPageID
            // 
            this.colGetPageID.Text = "Page ID";
            this.colGetPageID.Width = 79;
            // 
            // toolStrip4
            // 
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGetAllPageID,
            this.toolStripSeparator4});
            this.toolStrip4.Location = new System.Drawing.Point(0, 0);
            this.toolStrip4.Name = "toolStrip4";
            this.toolStrip4.Size = new System.Drawing.Size(792, 25);
            this.toolStrip4.TabIndex = 8;
            this.toolStrip4.Text = "toolStrip4";
            // 
            // btnGetAllPageID
            // 
            this.btnGetAllPageID.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGetAllPageID.Image = ((System.Drawing.Image)(resources.GetObject("btnGetAllPageID.Image")));
            this.btnGetAllPageID.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGetAllPageID.Name = "btnGetAllPageID";
            this.btnGetAllPageID.Size = new System.Drawing.Size(50, 22);
            this.btnGetAllPageID.Text = "Refresh";
            this.btnGetAllPageID.Click += new System.EventHandler(this.btnGetAllPageID_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // tabFFRequestPage
            // 
            this.tabFFRequestPage.Controls.Add(this.groupBox2);
            this.tabFFRequestPage.Location = new System.Drawing.Point(4, 22);
            this.tabFFRequestPage.Name = "tabFFRequestPage";
            this.tabFFRequestPage.Size = new System.Drawing.Size(792, 400);
            this.tabFFRequestPage.TabIndex = 3;
            this.tabFFRequestPage.Text = "FF Request";
            this.tabFFRequestPage.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.gboxFFTextResult);
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(792, 400);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // gboxFFTextResult
            // 
            this.gboxFFTextResult.Controls.Add(this.txtFFPageResult);
            this.gboxFFTextResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gboxFFTextResult.Location = new System.Drawing.Point(3, 72);
            this.gboxFFTextResult.Name = "gboxFFTextResult";
            this.gboxFFTextResult.Size = new System.Drawing.Size(786, 325);
            this.gboxFFTextResult.TabIndex = 2;
            this.gboxFFTextResult.TabStop = false;
            this.gboxFFTextResult.Text = "Result";
            // 
            // txtFFPageResult
            // 
            this.txtFFPageResult.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFFPageResult.Location = new System.Drawing.Point(3, 16);
            this.txtFFPageResult.Multiline = true;
            this.txtFFPageResult.Name = "txtFFPageResult";
            this.txtFFPageResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtFFPageResult.Size = new System.Drawing.Size(780, 306);
            this.txtFFPageResult.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.numFFPageIDReq);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.btnFFPageRequest);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Location = new System.Drawing.Point(3, 16);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(786, 56);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Input";
            // 
            // numFFPageIDReq
            // 
            this.numFFPageIDReq.Location = new System.Drawing.Point(95, 19);
            this.numFFPageIDReq.Maximum = new decimal(new int[] {
            30000,
            0,
            0,
            0});
            this.numFFPageIDReq.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numFFPageIDReq.Name = "numFFPageIDReq";
            this.numFFPageIDReq.Size = new System.Drawing.Size(68, 20);
            this.numFFPageIDReq.TabIndex = 3;
            this.numFFPageIDReq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numFFPageIDReq.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(29, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Page ID:";
            // 
            // btnFFPageRequest
            // 
            this.btnFFPageRequest.Location = new System.Drawing.Point(183, 18);
            this.btnFFPageRequest.Name = "btnFFPageRequest";
            this.btnFFPageRequest.Size = new System.Drawing.Size(75, 23);
            this.btnFFPageRequest.TabIndex = 0;
            this.btnFFPageRequest.Text = "Request";
            this.btnFFPageRequest.UseVisualStyleBackColor = true;
            this.btnFFPageRequest.Click += new System.EventHandler(this.btnFFPageRequest_Click);
            // 
            // tabWriteStat
            // 
            this.tabWriteStat.Controls.Add(this.groupBox1);
            this.tabWriteStat.Location = new System.Drawing.Point(4, 22);
            this.tabWriteStat.Name = "tabWriteStat";
            this.tabWriteStat.Size = new System.Drawing.Size(792, 400);
            this.tabWriteStat.TabIndex = 2;
            this.tabWriteStat.Text = "Write Stat";
            this.tabWriteStat.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtPermission);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cboxGetPageAction);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.statusStrip2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.numPageID);
            this.groupBox1.Controls.Add(this.btnWriteFFStat);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(792, 400);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // cboxGetPageAction
            // 
            this.cboxGetPageAction.FormattingEnabled = true;
            this.cboxGetPageAction.Items.AddRange(new object[] {
            "Home",
            "Next",
            "Previous",
            "Direct",
            "Indirect"});
            this.cboxGetPageAction.Location = new System.Drawing.Point(79, 59);
            this.cboxGetPageAction.Name = "cboxGetPageAction";
            this.cboxGetPageAction.Size = new System.Drawing.Size(121, 21);
            this.cboxGetPageAction.TabIndex = 5;
            this.cboxGetPageAction.Text = "Direct";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 62);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Action";
            // 
            // statusStrip2
            // 
            this.statusStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblWriteStatStatus});
            this.statusStrip2.Location = new System.Drawing.Point(3, 375);
            this.statusStrip2.Name = "statusStrip2";
            this.statusStrip2.Size = new System.Drawing.Size(786, 22);
            this.statusStrip2.TabIndex = 3;
            this.statusStrip2.Text = "statusStrip2";
            // 
            // lblWriteStatStatus
            // 
            this.lblWriteStatStatus.Name = "lblWriteStatStatus";
            this.lblWriteStatStatus.Size = new System.Drawing.Size(22, 17);
            this.lblWriteStatStatus.Text = "---";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Page ID";
            // 
            // numPageID
            // 
            this.numPageID.Location = new System.Drawing.Point(79, 20);
            this.numPageID.Maximum = new decimal(new int[] {
            30000,
            0,
            0,
            0});
            this.numPageID.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numPageID.Name = "numPageID";
            this.numPageID.Size = new System.Drawing.Size(68, 20);
            this.numPageID.TabIndex = 1;
            this.numPageID.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numPageID.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // btnWriteFFStat
            // 
            this.btnWriteFFStat.Location = new System.Drawing.Point(339, 101);
            this.btnWriteFFStat.Name = "btnWriteFFStat";
            this.btnWriteFFStat.Size = new System.Drawing.Size(75, 23);
            this.btnWriteFFStat.TabIndex = 0;
            this.btnWriteFFStat.Text = "Write stat";
            this.btnWriteFFStat.UseVisualStyleBackColor = true;
            this.btnWriteFFStat.Click += new System.EventHandler(this.btnWriteFFStat_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(800, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendReprocessFFSignalToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // sendReprocessFFSignalToolStripMenuItem
            // 
            this.sendReprocessFFSignalToolStripMenuItem.Name = "sendReprocessFFSignalToolStripMenuItem";
            this.sendReprocessFFSignalToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.sendReprocessFFSignalToolStripMenuItem.Text = "Send re-process FF signal";
            this.sendReprocessFFSignalToolStripMenuItem.Click += new System.EventHandler(this.sendReprocessFFSignalToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // txtPermission
            // 
            this.txtPermission.Location = new System.Drawing.Point(79, 103);
            this.txtPermission.Name = "txtPermission";
            this.txtPermission.Size = new System.Drawing.Size(221, 20);
            this.txtPermission.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 108);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(57, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Permission";
            // 
            // FFLibraryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FFLibraryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FF Library";
            this.Load += new System.EventHandler(this.FFLibraryForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabTreeview.ResumeLayout(false);
            this.tabTreeview.PerformLayout();
            this.statusStrip4.ResumeLayout(false);
            this.statusStrip4.PerformLayout();
            this.toolStrip1X.ResumeLayout(false);
            this.toolStrip1X.PerformLayout();
            this.tabSearch.ResumeLayout(false);
            this.tabSearch.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.tabAllPage.ResumeLayout(false);
            this.tabAllPage.PerformLayout();
            this.statusStrip3.ResumeLayout(false);
            this.statusStrip3.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.tabAllPageID.ResumeLayout(false);
            this.tabAllPageID.PerformLayout();
            this.statusStrip5.ResumeLayout(false);
            this.statusStrip5.PerformLayout();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.tabFFRequestPage.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.gboxFFTextResult.ResumeLayout(false);
            this.gboxFFTextResult.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numFFPageIDReq)).EndInit();
            this.tabWriteStat.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.statusStrip2.ResumeLayout(false);
            this.statusStrip2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPageID)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
