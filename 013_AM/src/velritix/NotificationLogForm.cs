/*
 * Shows three views (device tokens, a notification log and notification settings), fetched from a
 * remote service through request/reply messages. Each Get method clears its view, registers a
 * fresh request ID in a shared set, serializes a request to JSON and raises OnSendCommand with
 * that ID. The host then passes reply chunks back through ProcessResponse, which buffers them
 * until the last chunk arrives. On the UI thread it parses the text and picks the view to fill by
 * the reply's runtime type. Admins get quick-search boxes, both lists sort on a column-header
 * click, and the token list offers a details dialog from its context menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BrareLor;
using Newtonsoft.Json;
using TSNS;
using JSONTools = TSNS.JSONTools;
using System.Security.Cryptography;

namespace velritix
{
    public partial class NotificationLogForm : Form
    {
        /// <summary>
        /// Raised with a request ID and its JSON text. The host is expected to send it and later
        /// return the reply under the same ID; with no subscriber, the Get methods send nothing.
        /// </summary>
        public delegate void SendCommandDelete(string strReqID, string strReqMsg);
        public event SendCommandDelete OnSendCommand;

        /// <summary>
        /// IDs of requests this form has issued and not yet fully received. ProcessResponse uses it
        /// to claim only its own replies, and drops an ID once that reply's last chunk arrives.
        /// </summary>
        HashSet<string> _hReqID = new HashSet<string>();
        StringBuilder _strPartOfBlackBoxMsg = new StringBuilder();
        /// <summary>
        /// Fixed culture, so the date strings built below do not change with the machine's regional
        /// settings.
        /// </summary>
        CultureInfo _enUS = new CultureInfo("en-US");
        /// <summary>
        /// Read each time a request is built, so it must be set before the form loads; Load sends
        /// requests at once.
        /// </summary>
        public string LoginName;

        public NotificationLogForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it sets properties on controls that the
            // designer code creates.
            UIPermission();
        }

        /// <summary>
        /// Only admins see the quick-search boxes. Non-admins therefore normally leave them empty,
        /// and their searches fall back to LoginName.
        /// </summary>
        private void UIPermission()
        {
            lblTokenQuickSearch.Visible = Form1.IsAdmin();
            txtTokenSearch.Visible = Form1.IsAdmin();

            lblSettingQuickSearch.Visible = Form1.IsAdmin();
            txtNotificationSettingSearch.Visible = Form1.IsAdmin();
        }

        private void NotificationLogForm_Load(object sender, EventArgs e)
        {
            GetUserToken();
            GetNotificationLog();
            GetNotificationSetting();
        }

        private void btnRefreshToken_Click(object sender, EventArgs e)
        {
            GetUserToken();
        }

        /// <summary>
        /// Returns false for a reply whose ID this form did not issue, so the caller can route it
        /// elsewhere. True means the chunk was taken, whether or not the reply is complete yet.
        /// </summary>
        public bool ProcessResponse(BlackboxResponse bbResp)
        {
            if (!_hReqID.Contains(bbResp.RequestID))
                return false;

            // All replies share one buffer, so the chunks of one reply must not interleave with
            // another reply's chunks. The buffer is cleared only after a reply's last chunk has
            // been parsed, or has failed to be.
            _strPartOfBlackBoxMsg.Append(bbResp.Data);
            if (bbResp.IsLast)
                _hReqID.Remove(bbResp.RequestID);
            else
                return true;

            try
            {
                // Invoke marshals the parse and the list updates onto the UI thread, since replies
                // may arrive on another thread. Exceptions are swallowed, so a reply that lands
                // while the form is closing or disposed is dropped without an error, and its text
                // is cleared so that the next reply starts on an empty buffer.
                this.Invoke(new MethodInvoker(ProcessBlackBoxMessage));
            }
            catch (Exception)
            {
                _strPartOfBlackBoxMsg.Clear();
            }

            return true;
        }

        /// <summary>
        /// Runs on the UI thread via Invoke. A reply of any other type is parsed and then
        /// discarded. If parsing throws, the Clear below is skipped, but the exception reaches
        /// ProcessResponse through Invoke, and its catch clears the buffer instead.
        /// </summary>
        private void ProcessBlackBoxMessage()
        {
            string retMsg = "";
            BaseNotificationMessage msg = JSONTools.JSONToObject(_strPartOfBlackBoxMsg.ToString(), ref retMsg);

            if (msg is ListOfUserToken)
                ProcessToken((ListOfUserToken)msg);

            if (msg is NotificationMessageLogs)
                ProcessNotificationLog((NotificationMessageLogs)msg);

            if (msg is ListOfNotificationSettings)
                ProcessNotificationSetting((ListOfNotificationSettings)msg);

            _strPartOfBlackBoxMsg.Clear();
        }

        /// <summary>
        /// Appends rows and does not clear the list. Clearing happens in GetUserToken when the
        /// request is sent, so the list shows only this reply's tokens. A reply with a null token
        /// array leaves the list and the label as they were.
        /// </summary>
        public void ProcessToken(ListOfUserToken lstOfUserTokenMsg)
        {
            UserToken[] at = lstOfUserTokenMsg.UserTokens;
            if (at != null)
            {
                ListViewItem it;

                // The sorter is detached while rows are added and then restored, so sorting
                // happens once at the end instead of as each item is inserted.
                DebugKey.ListViewItemComparer sorter = (DebugKey.ListViewItemComparer)lsvToken.ListViewItemSorter;
                lsvToken.ListViewItemSorter = null;

                lsvToken.BeginUpdate();
                foreach (UserToken ut in at)
                {
                    it = new ListViewItem();
                    it.Text = ut.TokenID;
                    it.SubItems.Add(ut.Username);
                    // Null text fields become empty strings, so every row has one subitem per
                    // column. The details dialog reads subitems by column index and depends on
                    // this.
                    it.SubItems.Add(ut.BrokerName == null ? "" : ut.BrokerName);
                    it.SubItems.Add(ut.PackageName == null ? "" : ut.PackageName);
                    it.SubItems.Add(ut.ServiceName == null ? "" : ut.ServiceName);
                    it.SubItems.Add(ut.DeviceName == null ? "" : ut.DeviceName);
                    it.SubItems.Add(ut.OS == null ? "" : ut.OS);
                    it.SubItems.Add(ut.OSVersion == null ? "" : ut.OSVersion);
                    it.SubItems.Add(ut.AppName == null ? "" : ut.AppName);
                    it.SubItems.Add(ut.AppVersion == null ? "" : ut.AppVersion);
                    it.SubItems.Add(ut.AGChartVersion == null ? "" : ut.AGChartVersion);
                    it.SubItems.Add(ut.DeviceType == null ? "" : ut.DeviceType);
                    it.SubItems.Add(ut.ScreenResolution == null ? "" : ut.ScreenResolution);
                    it.SubItems.Add(ut.UpdateTime.ToString("yyyy-MM-dd HH:mm:ss", _enUS));
                    // The full token object stays on the row as its Tag.
                    it.Tag = ut;
                    lsvToken.Items.Add(it);
                }
                lsvToken.EndUpdate();

                lsvToken.ListViewItemSorter = sorter;
                lsvToken.Sort();

                // This counts the tokens in this reply; for example, 3 tokens gives "Total = 3
                // token(s)".
                lblTotalToken.Text = string.Format("Total = {0} token(s)", at.Count().ToString());
            }
        }

        /// <summary>
        /// Search rule: non-blank search text is trimmed and sent, so "  bob " becomes "bob".
        /// Otherwise an admin sends no SearchText parameter, and any other user searches by
        /// LoginName.
        /// </summary>
        public void GetUserToken()
        {
            try
            {
                string username = LoginName;

                string strRefID = Guid.NewGuid().ToString("N");
                string json;

                string retJson;
                retJson = null;

                //clear lsv
                lsvToken.Items.Clear();
                lblTotalToken.Text = "";

                if (!string.IsNullOrWhiteSpace(txtTokenSearch.Text))
                    username = txtTokenSearch.Text.Trim();
                else if (Form1.IsAdmin())
                    username = "";

                TSNS.GetSpecificedMethodName gsm = new TSNS.GetSpecificedMethodName();
                gsm.MethodName = "GetToken";
                if (!string.IsNullOrEmpty(username))
                    gsm.Params.Add("SearchText", username);

                // The ID is registered before the request is sent, so a reply cannot arrive before
                // its ID is known.
                _hReqID.Add(strRefID);

                json = JSONTools.ObjectToJSON(gsm, ref retJson);

                if (OnSendCommand == null)
                    return;

                OnSendCommand(strRefID, json);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("GetToken:{0}", ex.ToString()), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Wired to the Refresh button on the notification-log tab, and reloads that log.
        /// </summary>
        private void btnRefreshNotificationSetting_Click(object sender, EventArgs e)
        {
            GetNotificationLog();
        }

        /// <summary>
        /// Replaces the whole text box with one block per log entry, each closed by a line of '='
        /// characters. A null message or a null log list leaves the cleared view as it is.
        /// </summary>
        private void ProcessNotificationLog(NotificationMessageLogs logMsg)
        {

            if (logMsg == null || logMsg.Logs == null)
                return;

            StringBuilder sb = new StringBuilder();
            foreach (TSNS.NotificationMessageLog log in logMsg.Logs)
            {
                sb.AppendLine(string.Format("MessageID : {0}", log.MessageID));
                sb.AppendLine(string.Format("Message : {0}", log.Message));
                sb.AppendLine(string.Format("Type : {0}", log.Type));
                sb.AppendLine(string.Format("SubType : {0}", log.SubType));
                sb.AppendLine(string.Format("SentTime : {0}", log.SentTime.ToString("yyyyMMdd HH:mm:ss", _enUS)));
                sb.AppendLine("=============================");
            }

            txtViewLog.Text = sb.ToString();
            // The label names LoginName, because GetNotificationLog always asks for that user's
            // log and never uses a search box.
            lblNotificationLog.Text = string.Format("Notification message 's Username[{0}],Total = {1} message(s)",LoginName, logMsg == null || logMsg.Logs == null ? "0" : logMsg.Logs.Count.ToString());
        }

        /// <summary>
        /// The request has fixed limits: the last 7 days, newest first, and at most 500 messages.
        /// It also names message types, each with either a list of subtypes or null.
        /// </summary>
        private void GetNotificationLog()
        {
            txtViewLog.Clear();
            lblNotificationLog.Text = "";

            TSNS.GetNotificationMessageLog gsm = new TSNS.GetNotificationMessageLog();
            gsm.LoginName = LoginName;
            gsm.GetBackDay = 7;
            gsm.IsSortByTimeDecending = true;
            gsm.AmountOfNotification = 500;
            gsm.MessageType = new Dictionary<string, string[]>();
            gsm.MessageType.Add("BroadCast", new string[] { "IndexSummary", "SETSummary" });
            gsm.MessageType.Add("PriceAlert", null);
            gsm.MessageType.Add("MarketSignalAlert", null);
            gsm.MessageType.Add("NewsAlert", null);
            gsm.MessageType.Add("Trading", null);
            gsm.MessageType.Add("SymbolProfile", new string[] { "PriceAlert", "FinancialReport", "NewsAndResearch", "TechnicalSignal", "DividendPayment" });


            if (OnSendCommand == null)
                return;

            string strRefID = Guid.NewGuid().ToString("N");
            string retJson;

            retJson = null;
            var json = JSONTools.ObjectToJSON(gsm, ref retJson);
            // The ID is registered only after the subscriber check above, so with no subscriber no
            // ID is left waiting.
            _hReqID.Add(strRefID);
            if (OnSendCommand == null)
                return;
            OnSendCommand(strRefID, json);
        }

        private void btnRefreshNotificationSetting_Click_1(object sender, EventArgs e)
        {
            GetNotificationSetting();
        }

        

        /// <summary>
        /// Follows the same search rule as GetUserToken, using the settings search box and the
        /// GetNotificationSettings method name.
        /// </summary>
        private void GetNotificationSetting()
        {
            try
            {
                lsvNotiSetting.Items.Clear();
                lblNotificationSetting.Text = "";

                string username = LoginName;

                string strRefID = Guid.NewGuid().ToString("N");
                string json;
                string retJson;
                retJson = null;

                if (!string.IsNullOrWhiteSpace(txtNotificationSettingSearch.Text))
                    username = txtNotificationSettingSearch.Text.Trim();

                else if (Form1.IsAdmin())
                    username = "";

                TSNS.GetSpecificedMethodName gsm = new TSNS.GetSpecificedMethodName();
                gsm.MethodName = "GetNotificationSettings";
                if (!string.IsNullOrEmpty(username))
                    gsm.Params.Add("SearchText", username);

                _hReqID.Add(strRefID);

                json = JSONTools.ObjectToJSON(gsm, ref retJson);

                if (OnSendCommand == null)
                    return;

                OnSendCommand(strRefID, json);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("GetNotificationSetting:{0}", ex.ToString()), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Follows the same pattern as ProcessToken: detach the sorter, append rows, restore it and
        /// sort once. Each flag is written as the text "True" or "False". A null settings array
        /// leaves the list unchanged.
        /// </summary>
        private void ProcessNotificationSetting(ListOfNotificationSettings lstOfNotificationSettings)
        {
            TSNSNotificationSetting[] tsnsNotiSetting = lstOfNotificationSettings.NotificationSettings;

            if (tsnsNotiSetting != null)
            {
                ListViewItem it;

                DebugKey.ListViewItemComparer sorter = (DebugKey.ListViewItemComparer)lsvNotiSetting.ListViewItemSorter;
                lsvNotiSetting.ListViewItemSorter = null;
                lsvNotiSetting.BeginUpdate();
                foreach (TSNSNotificationSetting item in tsnsNotiSetting)
                {
                    it = new ListViewItem();
                    it.Text = item.Username;
                    it.SubItems.Add(item.SendTradingMessage ? "True" : "False");
                    it.SubItems.Add(item.SendBroadcastMessage ? "True" : "False");
                    it.SubItems.Add(item.SendMarketWatch ? "True" : "False");
                    it.SubItems.Add(item.SendSETSummary ? "True" : "False");
                    it.SubItems.Add(item.SendTFEXSummary ? "True" : "False");
                    it.SubItems.Add(item.SendBreakingNews ? "True" : "False");
                    it.SubItems.Add(item.SendDWExpiringList ? "True" : "False");
                    it.SubItems.Add(item.BadgeNumber.ToString());
                    it.SubItems.Add(item.UpdateTime.ToString("yyyy-MM-dd HH:mm:ss", _enUS));

                    it.Tag = item;

                    lsvNotiSetting.Items.Add(it);
                }

                lsvNotiSetting.EndUpdate();

                lsvNotiSetting.ListViewItemSorter = sorter;
                lsvNotiSetting.Sort();

                // Unlike the token label, this counts every row now in the list, not only the rows
                // from this reply.
                lblNotificationSetting.Text = string.Format("Total = {0} username(s)", lsvNotiSetting.Items.Count.ToString());
            }
        }

        private void txtTokenSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only the Enter key starts a search. Other keys type into the box as usual.
            if (e.KeyChar == (char)Keys.Return)
            {
                GetUserToken();
            }
        }

        private void txtNotificationSettingSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                GetNotificationSetting();
            }
        }

        /// <summary>
        /// Index of the column the token list was last sorted on; -1 means no click has happened
        /// yet.
        /// </summary>
        private int sortColumn = -1;
        /// <summary>
        /// Clicking a new column sorts it ascending, and clicking the same column again flips the
        /// order. Sort runs first, then a comparer for the clicked column and the current order is
        /// installed as the list's sorter. That comparer is what ProcessToken later restores after
        /// a refresh.
        /// </summary>
        private void lsvToken_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Sort on this column
            lsvToken.BeginUpdate();

            // Get the new sorting column. 
            if (e.Column != sortColumn)
            {
                // set the sort column to the new one
                sortColumn = e.Column;
                lsvToken.Sorting = SortOrder.Ascending;
            }
            else
            {
                // toggle sorting
                if (lsvToken.Sorting == SortOrder.Ascending)
                    lsvToken.Sorting = SortOrder.Descending;
                else
                    lsvToken.Sorting = SortOrder.Ascending;
            }

            // Start the sort
            lsvToken.Sort();

            // set the ListViewItemSorter property to a new ListViewItemComparer object. 
            lsvToken.ListViewItemSorter = new DebugKey.ListViewItemComparer(e.Column, lsvToken.Sorting);

            lsvToken.EndUpdate();
        }

        /// <summary>
        /// Sort state for the settings list, kept apart from the token list's sortColumn.
        /// </summary>
        private int sortNotificationCol = -1;
        private void lsvNotiSetting_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Sort on this column
            lsvNotiSetting.BeginUpdate();

            // Get the new sorting column. 
            if (e.Column != sortNotificationCol)
            {
                // set the sort column to the new one
                sortNotificationCol = e.Column;
                lsvNotiSetting.Sorting = SortOrder.Ascending;
            }
            else
            {
                // toggle sorting
                if (lsvNotiSetting.Sorting == SortOrder.Ascending)
                    lsvNotiSetting.Sorting = SortOrder.Descending;
                else
                    lsvNotiSetting.Sorting = SortOrder.Ascending;
            }

            // Start the sort
            lsvNotiSetting.Sort();

            // set the ListViewItemSorter property to a new ListViewItemComparer object. 
            DebugKey.ListViewItemComparer lvic = new DebugKey.ListViewItemComparer(e.Column, lsvNotiSetting.Sorting);
            // Passes the Badge Number column's index to the comparer in colInt; with the
            // designer's column order, that index is 8. The index is looked up by header text, so
            // renaming that header makes the lookup return -1.
            lvic.colInt = new List<int>() { GetColIndexInListViewByColText(lsvNotiSetting, "Badge Number") };
            lsvNotiSetting.ListViewItemSorter = lvic;

            lsvNotiSetting.EndUpdate();
        }

        /// <summary>
        /// Case-insensitive linear search over header texts. It returns the first matching index,
        /// or -1 if no header matches.
        /// </summary>
        private int GetColIndexInListViewByColText(ListView lsv, string strText)
        {
            for (int i = 0; i < lsv.Columns.Count; i++)
            {
                if (string.Compare(lsv.Columns[i].Text, strText, true) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        private void viewTokenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StringBuilder msg = new StringBuilder();

            for (int i = 0; i < lsvToken.Columns.Count; i++)
            {
                // Builds one "Header : value" line per column from the first selected row; this
                // relies on every row having a subitem for each column. The menu item can be used
                // only with a row selected, because cmuNoti_Opening disables it otherwise.
                msg.AppendLine(lsvToken.Columns[i].Text + " : " + lsvToken.SelectedItems[0].SubItems[i].Text);
            }

            TokenDetailsForm tokenDetailsForm = new TokenDetailsForm();
            tokenDetailsForm.txtTokenDetails.Text = msg.ToString();
            // Shown modally, so the token list cannot be used until the dialog closes.
            tokenDetailsForm.ShowDialog();
        }

        private void cmuNoti_Opening(object sender, CancelEventArgs e)
        {
            // Checked each time the menu opens, so the item's state always matches the selection
            // at that moment.
            viewTokenToolStripMenuItem.Enabled = lsvToken.SelectedItems.Count > 0;
        }
    }
}
