namespace velritix
{
	partial class LogFrm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        #region Control variable
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabLogPage;
        private System.Windows.Forms.TabPage tabWatchlistPage;
        private System.Windows.Forms.ListView lvwLog;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnWebOnOff;
        private System.Windows.Forms.ToolStripButton btnAppOnOff;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnViewInTextEditor;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnClearLog;
        private System.Windows.Forms.ToolStripButton btnPauseResumeLog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        private System.Windows.Forms.ColumnHeader colLogDateTime;
        private System.Windows.Forms.ColumnHeader colLogMessage;
        private System.Windows.Forms.ToolStripButton btnWSAOnOff;
        private System.Windows.Forms.ToolStripButton btnBlackBoxOnOff;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnResetCounter;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton btnGetSymbolInWatchlist;
        private System.Windows.Forms.ColumnHeader colTimeWatchSymbol;
        private System.Windows.Forms.ColumnHeader colMessageWatchSymbol;
        private System.Windows.Forms.ToolStripButton btnAGChartOnOff;
        private System.Windows.Forms.TabPage tabMatrixTable;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripButton btnGetSymbolIn;
        private System.Windows.Forms.DataGridView dataGridMatrix;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        public System.Windows.Forms.ToolStripTextBox txtMatrixSymbolSearch;
        private System.Windows.Forms.TabPage tabBlackbox;
        private System.Windows.Forms.StatusStrip statusStrip2;
        private System.Windows.Forms.StatusStrip statusStrip3;
        public System.Windows.Forms.ToolStripStatusLabel lblMatrixTable;
        public System.Windows.Forms.ToolStripStatusLabel lblWatchlistSymbolCount;
        public System.Windows.Forms.ListView lvwWatchList;
        private System.Windows.Forms.TabPage tabAGChart;
        private System.Windows.Forms.TreeView trvBlackbox;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblBlackBox;
        private System.Windows.Forms.ToolStrip toolStrip4;
        private System.Windows.Forms.ToolStripButton btnBlackboxRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton btnBlackboxViewDetail;
        private System.Windows.Forms.TreeView trvAGChart;
        private System.Windows.Forms.StatusStrip statusStrip4;
        private System.Windows.Forms.ToolStripStatusLabel lblAGChart;
        private System.Windows.Forms.ToolStrip toolStrip5;
        private System.Windows.Forms.ToolStripButton btsnAGChartRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton btnAGChartDetail;
        private System.Windows.Forms.TabPage tabExchageInfo;
        public System.Windows.Forms.ListView lsvExchangeInfo;
        private System.Windows.Forms.ColumnHeader exchangeIDCol;
        private System.Windows.Forms.ColumnHeader exchangeNameCol;
        private System.Windows.Forms.ColumnHeader exchnageIndexCol;
        private System.Windows.Forms.ColumnHeader exchanageDescriptionCol;
        private System.Windows.Forms.ColumnHeader exchangeTypeCol;
        private System.Windows.Forms.ColumnHeader exchangeOCACol;
        private System.Windows.Forms.ColumnHeader exchangeFilterCol;
        private System.Windows.Forms.ColumnHeader exchangeHolidayIDCol;
        private System.Windows.Forms.StatusStrip statusStrip5;
        private System.Windows.Forms.ToolStripStatusLabel lblExchangeCount;
        private System.Windows.Forms.ToolStripStatusLabel lblExchageParseStatus;
        private System.Windows.Forms.TabPage tabHoliday;
        public System.Windows.Forms.ListView lsvHoliday;
        private System.Windows.Forms.ColumnHeader colHolidayID;
        private System.Windows.Forms.ColumnHeader colHolidayName;
        private System.Windows.Forms.StatusStrip statusStrip6;
        private System.Windows.Forms.ToolStripStatusLabel lblHolidayCount;

        #endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogFrm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabLogPage = new System.Windows.Forms.TabPage();
            this.lvwLog = new System.Windows.Forms.ListView();
            this.colLogDateTime = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colLogMessage = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnWebOnOff = new System.Windows.Forms.ToolStripButton();
            this.btnAppOnOff = new System.Windows.Forms.ToolStripButton();
            this.btnWSAOnOff = new System.Windows.Forms.ToolStripButton();
            this.btnBlackBoxOnOff = new System.Windows.Forms.ToolStripButton();
            this.btnAGChartOnOff = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnViewInTextEditor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnPauseResumeLog = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnClearLog = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnResetCounter = new System.Windows.Forms.ToolStripButton();
            this.tabBlackbox = new System.Windows.Forms.TabPage();
            this.trvBlackbox = new System.Windows.Forms.TreeView();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblBlackBox = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip4 = new System.Windows.Forms.ToolStrip();
            this.btnBlackboxRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btnBlackboxViewDetail = new System.Windows.Forms.ToolStripButton();
            this.tabAGChart = new System.Windows.Forms.TabPage();
            this.trvAGChart = new System.Windows.Forms.TreeView();
            this.statusStrip4 = new System.Windows.Forms.StatusStrip();
            this.lblAGChart = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip5 = new System.Windows.Forms.ToolStrip();
            this.btsnAGChartRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAGChartDetail = new System.Windows.Forms.ToolStripButton();
            this.tabWatchlistPage = new System.Windows.Forms.TabPage();
            this.lvwWatchList = new System.Windows.Forms.ListView();
            this.colTimeWatchSymbol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colMessageWatchSymbol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnGetSymbolInWatchlist = new System.Windows.Forms.ToolStripButton();
            this.statusStrip2 = new System.Windows.Forms.StatusStrip();
            this.lblWatchlistSymbolCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabMatrixTable = new System.Windows.Forms.TabPage();
            this.dataGridMatrix = new System.Windows.Forms.DataGridView();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.btnGetSymbolIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.txtMatrixSymbolSearch = new System.Windows.Forms.ToolStripTextBox();
            this.statusStrip3 = new System.Windows.Forms.StatusStrip();
            this.lblMatrixTable = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabExchageInfo = new System.Windows.Forms.TabPage();
            this.lsvExchangeInfo = new System.Windows.Forms.ListView();
            this.exchnageIndexCol = new System.Windows.Forms.ColumnHeader();
            this.exchangeIDCol = new System.Windows.Forms.ColumnHeader();
            this.exchangeNameCol = new System.Windows.Forms.ColumnHeader();
            this.exchanageDescriptionCol = new System.Windows.Forms.ColumnHeader();
            this.exchangeTypeCol = new System.Windows.Forms.ColumnHeader();
            this.exchangeHolidayIDCol = new System.Windows.Forms.ColumnHeader();
            this.exchangeFilterCol = new System.Windows.Forms.ColumnHeader();
            this.exchangeOCACol = new System.Windows.Forms.ColumnHeader();
            this.statusStrip5 = new System.Windows.Forms.StatusStrip();
            this.lblExchangeCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblExchageParseStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabHoliday = new System.Windows.Forms.TabPage();
            this.lsvHoliday = new System.Windows.Forms.ListView();
            this.colHolidayID = new System.Windows.Forms.ColumnHeader();
            this.colHolidayName = new System.Windows.Forms.ColumnHeader();
            this.statusStrip6 = new System.Windows.Forms.StatusStrip();
            this.lblHolidayCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1.SuspendLayout();
            this.tabLogPage.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tabBlackbox.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip4.SuspendLayout();
            this.tabAGChart.SuspendLayout();
            this.statusStrip4.SuspendLayout();
            this.toolStrip5.SuspendLayout();
            this.tabWatchlistPage.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.statusStrip2.SuspendLayout();
            this.tabMatrixTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridMatrix)).BeginInit();
            this.toolStrip3.SuspendLayout();
            this.statusStrip3.SuspendLayout();
            this.tabExchageInfo.SuspendLayout();
            this.statusStrip5.SuspendLayout();
            this.tabHoliday.SuspendLayout();
            this.statusStrip6.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabLogPage);
            this.tabControl1.Controls.Add(this.tabBlackbox);
            this.tabControl1.Controls.Add(this.tabAGChart);
            this.tabControl1.Controls.Add(this.tabWatchlistPage);
            this.tabControl1.Controls.Add(this.tabMatrixTable);
            this.tabControl1.Controls.Add(this.tabExchageInfo);
            this.tabControl1.Controls.Add(this.tabHoliday);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(756, 380);
            this.tabControl1.TabIndex = 0;
            // 
            // tabLogPage
            // 
            this.tabLogPage.Controls.Add(this.lvwLog);
            this.tabLogPage.Controls.Add(this.statusStrip);
            this.tabLogPage.Controls.Add(this.toolStrip1);
            this.tabLogPage.Location = new System.Drawing.Point(4, 22);
            this.tabLogPage.Name = "tabLogPage";
            this.tabLogPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabLogPage.Size = new System.Drawing.Size(748, 354);
            this.tabLogPage.TabIndex = 0;
            this.tabLogPage.Text = "Log";
            this.tabLogPage.UseVisualStyleBackColor = true;
            // 
            // lvwLog
            // 
            this.lvwLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colLogDateTime,
            this.colLogMessage});
            this.lvwLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwLog.FullRowSelect = true;
            this.lvwLog.HideSelection = false;
            this.lvwLog.Location = new System.Drawing.Point(3, 28);
            this.lvwLog.Name = "lvwLog";
            this.lvwLog.Size = new System.Drawing.Size(742, 301);
            this.lvwLog.TabIndex = 0;
            this.lvwLog.UseCompatibleStateImageBehavior = false;
            this.lvwLog.View = System.Windows.Forms.View.Details;
            // 
            // colLogDateTime
            // 
            this.colLogDateTime.Text = "Time";
            this.colLogDateTime.Width = 125;
            // 
            // colLogMessage
            // 
            this.colLogMessage.Text = "Message";
            this.colLogMessage.Width = 761;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(3, 329);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(742, 22);
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Text = "-";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(22, 17);
            this.StatusLabel.Text = "---";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnWebOnOff,
            this.btnAppOnOff,
            this.btnWSAOnOff,
            this.btnBlackBoxOnOff,
            this.btnAGChartOnOff,
            this.toolStripSeparator1,
            this.btnViewInTextEditor,
            this.toolStripSeparator2,
            this.btnPauseResumeLog,
            this.toolStripSeparator3,
            this.btnClearLog,
            this.toolStripSeparator4,
            this.btnResetCounter});
            this.toolStrip1.Location = new System.Drawing.Point(3, 3);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(742, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.MouseEnter += new System.EventHandler(this.toolStrip1_MouseEnter);
            // 
            // btnWebOnOff
            // 
            this.btnWebOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnWebOnOff.Image = ((System.Drawing.Image)(resources.GetObject("btnWebOnOff.Image")));
            this.btnWebOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnWebOnOff.Name = "btnWebOnOff";
            this.btnWebOnOff.Size = new System.Drawing.Size(35, 22);
            this.btnWebOnOff.Text = "Web";
            this.btnWebOnOff.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this.btnWebOnOff.Click += new System.EventHandler(this.btnWebOnOff_Click);
            // 
            // btnAppOnOff
            // 
            this.btnAppOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAppOnOff.Image = ((System.Drawing.Image)(resources.GetObject("btnAppOnOff.Image")));
            this.btnAppOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAppOnOff.Name = "btnAppOnOff";
            this.btnAppOnOff.Size = new System.Drawing.Size(33, 22);
            this.btnAppOnOff.Text = "App";
            this.btnAppOnOff.Click += new System.EventHandler(this.btnAppOnOff_Click);
            // 
            // btnWSAOnOff
            // 
            this.btnWSAOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnWSAOnOff.Image = ((System.Drawing.Image)(resources.GetObject("btnWSAOnOff.Image")));
            this.btnWSAOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnWSAOnOff.Name = "btnWSAOnOff";
            this.btnWSAOnOff.Size = new System.Drawing.Size(36, 22);
            this.btnWSAOnOff.Text = "WSA";
            this.btnWSAOnOff.Click += new System.EventHandler(this.btnWSAOnOff_Click);
            // 
            // btnBlackBoxOnOff
            // 
            this.btnBlackBoxOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnBlackBoxOnOff.Image = ((System.Drawing.Image)(resources.GetObject("btnBlackBoxOnOff.Image")));
            this.btnBlackBoxOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBlackBoxOnOff.Name = "btnBlackBoxOnOff";
            this.btnBlackBoxOnOff.Size = new System.Drawing.Size(59, 22);
            this.btnBlackBoxOnOff.Text = "BlackBox";
            this.btnBlackBoxOnOff.Click += new System.EventHandler(this.btnBlackBoxOnOff_Click);
            // 
            // btnAGChartOnOff
            // 
            this.btnAGChartOnOff.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAGChartOnOff.Image = ((System.Drawing.Image)(resources.GetObject("btnAGChartOnOff.Image")));
            this.btnAGChartOnOff.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAGChartOnOff.Name = "btnAGChartOnOff";
            this.btnAGChartOnOff.Size = new System.Drawing.Size(56, 22);
            this.btnAGChartOnOff.Text = "AGChart";
            this.btnAGChartOnOff.Click += new System.EventHandler(this.btnAGChartOnOff_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnViewInTextEditor
            // 
            this.btnViewInTextEditor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnViewInTextEditor.DoubleClickEnabled = true;
            this.btnViewInTextEditor.Image = ((System.Drawing.Image)(resources.GetObject("btnViewInTextEditor.Image")));
            this.btnViewInTextEditor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnViewInTextEditor.Name = "btnViewInTextEditor";
            this.btnViewInTextEditor.Size = new System.Drawing.Size(107, 22);
            this.btnViewInTextEditor.Text = "View in Text Editor";
            this.btnViewInTextEditor.Click += new System.EventHandler(this.btnViewLogInTextEditor_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnPauseResumeLog
            // 
            this.btnPauseResumeLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPauseResumeLog.Image = ((System.Drawing.Image)(resources.GetObject("btnPauseResumeLog.Image")));
            this.btnPauseResumeLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPauseResumeLog.Name = "btnPauseResumeLog";
            this.btnPauseResumeLog.Size = new System.Drawing.Size(42, 22);
            this.btnPauseResumeLog.Text = "Pause";
            this.btnPauseResumeLog.Click += new System.EventHandler(this.btnPauseResumeLog_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnClearLog
            // 
            this.btnClearLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnClearLog.DoubleClickEnabled = true;
            this.btnClearLog.Image = ((System.Drawing.Image)(resources.GetObject("btnClearLog.Image")));
            this.btnClearLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new System.Drawing.Size(58, 22);
            this.btnClearLog.Text = "Clear log";
            this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // btnResetCounter
            // 
            this.btnResetCounter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnResetCounter.Image = ((System.Drawing.Image)(resources.GetObject("btnResetCounter.Image")));
            this.btnResetCounter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnResetCounter.Name = "btnResetCounter";
            this.btnResetCounter.Size = new System.Drawing.Size(83, 22);
            this.btnResetCounter.Text = "Reset counter";
            this.btnResetCounter.Click += new System.EventHandler(this.btnResetCounter_Click);
            // 
            // tabBlackbox
            // 
            this.tabBlackbox.Controls.Add(this.trvBlackbox);
            this.tabBlackbox.Controls.Add(this.statusStrip1);
            this.tabBlackbox.Controls.Add(this.toolStrip4);
            this.tabBlackbox.Location = new System.Drawing.Point(4, 22);
            this.tabBlackbox.Name = "tabBlackbox";
            this.tabBlackbox.Size = new System.Drawing.Size(748, 354);
            this.tabBlackbox.TabIndex = 3;
            this.tabBlackbox.Text = "Blackbox";
            this.tabBlackbox.UseVisualStyleBackColor = true;
            // 
            // trvBlackbox
            // 
            this.trvBlackbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvBlackbox.Location = new System.Drawing.Point(0, 25);
            this.trvBlackbox.Name = "trvBlackbox";
            this.trvBlackbox.Size = new System.Drawing.Size(748, 307);
            this.trvBlackbox.TabIndex = 2;
            this.trvBlackbox.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvBlackbox_AfterSelect);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblBlackBox});
            this.statusStrip1.Location = new System.Drawing.Point(0, 332);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(748, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblBlackBox
            // 
            this.lblBlackBox.Name = "lblBlackBox";
            this.lblBlackBox.Size = new System.Drawing.Size(22, 17);
            this.lblBlackBox.Text = "---";
            // 
            // toolStrip4
            // 
            this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnBlackboxRefresh,
            this.toolStripSeparator6,
            this.btnBlackboxViewDetail});
            this.toolStrip4.Location = new System.Drawing.Point(0, 0);
            this.toolStrip4.Name = "toolStrip4";
            this.toolStrip4.Size = new System.Drawing.Size(748, 25);
            this.toolStrip4.TabIndex = 0;
            this.toolStrip4.Text = "toolStrip4";
            // 
            // btnBlackboxRefresh
            // 
            this.btnBlackboxRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnBlackboxRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btnBlackboxRefresh.Image")));
            this.btnBlackboxRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBlackboxRefresh.Name = "btnBlackboxRefresh";
            this.btnBlackboxRefresh.Size = new System.Drawing.Size(50, 22);
            this.btnBlackboxRefresh.Text = "Refresh";
            this.btnBlackboxRefresh.Click += new System.EventHandler(this.btnBlackboxRefresh_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // btnBlackboxViewDetail
            // 
            this.btnBlackboxViewDetail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnBlackboxViewDetail.Enabled = false;
            this.btnBlackboxViewDetail.Image = ((System.Drawing.Image)(resources.GetObject("btnBlackboxViewDetail.Image")));
            this.btnBlackboxViewDetail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBlackboxViewDetail.Name = "btnBlackboxViewDetail";
            this.btnBlackboxViewDetail.Size = new System.Drawing.Size(73, 22);
            this.btnBlackboxViewDetail.Text = "View details";
            this.btnBlackboxViewDetail.Click += new System.EventHandler(this.btnBlackboxViewDetail_Click);
            // 
            // tabAGChart
            // 
            this.tabAGChart.Controls.Add(this.trvAGChart);
            this.tabAGChart.Controls.Add(this.statusStrip4);
            this.tabAGChart.Controls.Add(this.toolStrip5);
            this.tabAGChart.Location = new System.Drawing.Point(4, 22);
            this.tabAGChart.Name = "tabAGChart";
            this.tabAGChart.Size = new System.Drawing.Size(748, 354);
            this.tabAGChart.TabIndex = 4;
            this.tabAGChart.Text = "AG Chart";
            this.tabAGChart.UseVisualStyleBackColor = true;
            // 
            // trvAGChart
            // 
            this.trvAGChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvAGChart.Location = new System.Drawing.Point(0, 25);
            this.trvAGChart.Name = "trvAGChart";
            this.trvAGChart.Size = new System.Drawing.Size(748, 307);
            this.trvAGChart.TabIndex = 3;
            this.trvAGChart.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvAGChart_AfterSelect);
            // 
            // statusStrip4
            // 
            this.statusStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblAGChart});
            this.statusStrip4.Location = new System.Drawing.Point(0, 332);
            this.statusStrip4.Name = "statusStrip4";
            this.statusStrip4.Size = new System.Drawing.Size(748, 22);
            this.statusStrip4.TabIndex = 2;
            this.statusStrip4.Text = "statusStrip4";
            // 
            // lblAGChart
            // 
            this.lblAGChart.Name = "lblAGChart";
            this.lblAGChart.Size = new System.Drawing.Size(22, 17);
            this.lblAGChart.Text = "---";
            // 
            // toolStrip5
            // 
            this.toolStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btsnAGChartRefresh,
            this.toolStripSeparator7,
            this.btnAGChartDetail});
            this.toolStrip5.Location = new System.Drawing.Point(0, 0);
            this.toolStrip5.Name = "toolStrip5";
            this.toolStrip5.Size = new System.Drawing.Size(748, 25);
            this.toolStrip5.TabIndex = 1;
            this.toolStrip5.Text = "toolStrip5";
            // 
            // btsnAGChartRefresh
            // 
            this.btsnAGChartRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btsnAGChartRefresh.Image = ((System.Drawing.Image)(resources.GetObject("btsnAGChartRefresh.Image")));
            this.btsnAGChartRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btsnAGChartRefresh.Name = "btsnAGChartRefresh";
            this.btsnAGChartRefresh.Size = new System.Drawing.Size(50, 22);
            this.btsnAGChartRefresh.Text = "Refresh";
            this.btsnAGChartRefresh.Click += new System.EventHandler(this.btsnAGChartRefresh_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAGChartDetail
            // 
            this.btnAGChartDetail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAGChartDetail.Enabled = false;
            this.btnAGChartDetail.Image = ((System.Drawing.Image)(resources.GetObject("btnAGChartDetail.Image")));
            this.btnAGChartDetail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAGChartDetail.Name = "btnAGChartDetail";
            this.btnAGChartDetail.Size = new System.Drawing.Size(73, 22);
            this.btnAGChartDetail.Text = "View details";
            this.btnAGChartDetail.Click += new System.EventHandler(this.btnAGChartDetail_Click);
            // 
            // tabWatchlistPage
            // 
            this.tabWatchlistPage.Controls.Add(this.lvwWatchList);
            this.tabWatchlistPage.Controls.Add(this.toolStrip2);
            this.tabWatchlistPage.Controls.Add(this.statusStrip2);
            this.tabWatchlistPage.Location = new System.Drawing.Point(4, 22);
            this.tabWatchlistPage.Name = "tabWatchlistPage";
            this.tabWatchlistPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabWatchlistPage.Size = new System.Drawing.Size(748, 354);
            this.tabWatchlistPage.TabIndex = 1;
            this.tabWatchlistPage.Text = "Watchlist";
            this.tabWatchlistPage.UseVisualStyleBackColor = true;
            // 
            // lvwWatchList
            // 
            this.lvwWatchList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colTimeWatchSymbol,
            this.colMessageWatchSymbol});
            this.lvwWatchList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwWatchList.FullRowSelect = true;
            this.lvwWatchList.HideSelection = false;
            this.lvwWatchList.Location = new System.Drawing.Point(3, 28);
            this.lvwWatchList.Name = "lvwWatchList";
            this.lvwWatchList.Size = new System.Drawing.Size(742, 301);
            this.lvwWatchList.TabIndex = 0;
            this.lvwWatchList.UseCompatibleStateImageBehavior = false;
            this.lvwWatchList.View = System.Windows.Forms.View.Details;
            this.lvwWatchList.DoubleClick += new System.EventHandler(this.lvwWatchList_DoubleClick);
            // 
            // colTimeWatchSymbol
            // 
            this.colTimeWatchSymbol.Text = "Time";
            this.colTimeWatchSymbol.Width = 131;
            // 
            // colMessageWatchSymbol
            // 
            this.colMessageWatchSymbol.Text = "Message";
            this.colMessageWatchSymbol.Width = 3000;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGetSymbolInWatchlist});
            this.toolStrip2.Location = new System.Drawing.Point(3, 3);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(742, 25);
            this.toolStrip2.TabIndex = 1;
            this.toolStrip2.Text = "toolStrip2";
            this.toolStrip2.MouseEnter += new System.EventHandler(this.toolStrip2_MouseEnter);
            // 
            // btnGetSymbolInWatchlist
            // 
            this.btnGetSymbolInWatchlist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGetSymbolInWatchlist.Image = ((System.Drawing.Image)(resources.GetObject("btnGetSymbolInWatchlist.Image")));
            this.btnGetSymbolInWatchlist.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGetSymbolInWatchlist.Name = "btnGetSymbolInWatchlist";
            this.btnGetSymbolInWatchlist.Size = new System.Drawing.Size(50, 22);
            this.btnGetSymbolInWatchlist.Text = "Refresh";
            this.btnGetSymbolInWatchlist.Click += new System.EventHandler(this.btnGetSymbolInWatchlist_Click);
            // 
            // statusStrip2
            // 
            this.statusStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblWatchlistSymbolCount});
            this.statusStrip2.Location = new System.Drawing.Point(3, 329);
            this.statusStrip2.Name = "statusStrip2";
            this.statusStrip2.Size = new System.Drawing.Size(742, 22);
            this.statusStrip2.TabIndex = 2;
            this.statusStrip2.Text = "statusStrip2";
            // 
            // lblWatchlistSymbolCount
            // 
            this.lblWatchlistSymbolCount.Name = "lblWatchlistSymbolCount";
            this.lblWatchlistSymbolCount.Size = new System.Drawing.Size(22, 17);
            this.lblWatchlistSymbolCount.Text = "---";
            // 
            // tabMatrixTable
            // 
            this.tabMatrixTable.Controls.Add(this.dataGridMatrix);
            this.tabMatrixTable.Controls.Add(this.toolStrip3);
            this.tabMatrixTable.Controls.Add(this.statusStrip3);
            this.tabMatrixTable.Location = new System.Drawing.Point(4, 22);
            this.tabMatrixTable.Name = "tabMatrixTable";
            this.tabMatrixTable.Size = new System.Drawing.Size(748, 354);
            this.tabMatrixTable.TabIndex = 2;
            this.tabMatrixTable.Text = "Matrix table";
            this.tabMatrixTable.UseVisualStyleBackColor = true;
            // 
            // dataGridMatrix
            // 
            this.dataGridMatrix.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridMatrix.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridMatrix.Location = new System.Drawing.Point(0, 25);
            this.dataGridMatrix.Name = "dataGridMatrix";
            this.dataGridMatrix.Size = new System.Drawing.Size(748, 307);
            this.dataGridMatrix.TabIndex = 3;
            // 
            // toolStrip3
            // 
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGetSymbolIn,
            this.toolStripSeparator5,
            this.toolStripLabel1,
            this.txtMatrixSymbolSearch});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(748, 25);
            this.toolStrip3.TabIndex = 2;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // btnGetSymbolIn
            // 
            this.btnGetSymbolIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGetSymbolIn.Image = ((System.Drawing.Image)(resources.GetObject("btnGetSymbolIn.Image")));
            this.btnGetSymbolIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGetSymbolIn.Name = "btnGetSymbolIn";
            this.btnGetSymbolIn.Size = new System.Drawing.Size(50, 22);
            this.btnGetSymbolIn.Text = "Refresh";
            this.btnGetSymbolIn.Click += new System.EventHandler(this.btnGetSymbolIn_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(47, 22);
            this.toolStripLabel1.Text = "Symbol";
            // 
            // txtMatrixSymbolSearch
            // 
            this.txtMatrixSymbolSearch.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtMatrixSymbolSearch.Name = "txtMatrixSymbolSearch";
            this.txtMatrixSymbolSearch.Size = new System.Drawing.Size(100, 25);
            this.txtMatrixSymbolSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMatrixSymbolSearch_KeyPress);
            // 
            // statusStrip3
            // 
            this.statusStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblMatrixTable});
            this.statusStrip3.Location = new System.Drawing.Point(0, 332);
            this.statusStrip3.Name = "statusStrip3";
            this.statusStrip3.Size = new System.Drawing.Size(748, 22);
            this.statusStrip3.TabIndex = 4;
            this.statusStrip3.Text = "statusStrip3";
            // 
            // lblMatrixTable
            // 
            this.lblMatrixTable.Name = "lblMatrixTable";
            this.lblMatrixTable.Size = new System.Drawing.Size(22, 17);
            this.lblMatrixTable.Text = "---";
            // 
            // tabExchageInfo
            // 
            this.tabExchageInfo.Controls.Add(this.lsvExchangeInfo);
            this.tabExchageInfo.Controls.Add(this.statusStrip5);
            this.tabExchageInfo.Location = new System.Drawing.Point(4, 22);
            this.tabExchageInfo.Name = "tabExchageInfo";
            this.tabExchageInfo.Size = new System.Drawing.Size(748, 354);
            this.tabExchageInfo.TabIndex = 5;
            this.tabExchageInfo.Text = "Exchange Info";
            this.tabExchageInfo.UseVisualStyleBackColor = true;
            // 
            // lsvExchangeInfo
            // 
            this.lsvExchangeInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.exchnageIndexCol,
            this.exchangeIDCol,
            this.exchangeNameCol,
            this.exchanageDescriptionCol,
            this.exchangeTypeCol,
            this.exchangeHolidayIDCol,
            this.exchangeFilterCol,
            this.exchangeOCACol});
            this.lsvExchangeInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvExchangeInfo.FullRowSelect = true;
            this.lsvExchangeInfo.HideSelection = false;
            this.lsvExchangeInfo.Location = new System.Drawing.Point(0, 0);
            this.lsvExchangeInfo.Name = "lsvExchangeInfo";
            this.lsvExchangeInfo.Size = new System.Drawing.Size(748, 332);
            this.lsvExchangeInfo.TabIndex = 1;
            this.lsvExchangeInfo.UseCompatibleStateImageBehavior = false;
            this.lsvExchangeInfo.View = System.Windows.Forms.View.Details;
            // 
            // exchnageIndexCol
            // 
            this.exchnageIndexCol.Text = "Index";
            // 
            // exchangeIDCol
            // 
            this.exchangeIDCol.Text = "ID";
            this.exchangeIDCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.exchangeIDCol.Width = 50;
            // 
            // exchangeNameCol
            // 
            this.exchangeNameCol.Text = "Name";
            this.exchangeNameCol.Width = 80;
            // 
            // exchanageDescriptionCol
            // 
            this.exchanageDescriptionCol.Text = "Description";
            this.exchanageDescriptionCol.Width = 200;
            // 
            // exchangeTypeCol
            // 
            this.exchangeTypeCol.Text = "Type";
            this.exchangeTypeCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // exchangeHolidayIDCol
            // 
            this.exchangeHolidayIDCol.Text = "Holiday ID";
            this.exchangeHolidayIDCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.exchangeHolidayIDCol.Width = 70;
            // 
            // exchangeFilterCol
            // 
            this.exchangeFilterCol.Text = "Filter";
            this.exchangeFilterCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // exchangeOCACol
            // 
            this.exchangeOCACol.Text = "OCA";
            this.exchangeOCACol.Width = 200;
            // 
            // statusStrip5
            // 
            this.statusStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblExchangeCount,
            this.lblExchageParseStatus});
            this.statusStrip5.Location = new System.Drawing.Point(0, 332);
            this.statusStrip5.Name = "statusStrip5";
            this.statusStrip5.Size = new System.Drawing.Size(748, 22);
            this.statusStrip5.TabIndex = 2;
            this.statusStrip5.Text = "statusStrip5";
            // 
            // lblExchangeCount
            // 
            this.lblExchangeCount.Name = "lblExchangeCount";
            this.lblExchangeCount.Size = new System.Drawing.Size(12, 17);
            this.lblExchangeCount.Text = "-";
            // 
            // lblExchageParseStatus
            // 
            this.lblExchageParseStatus.Name = "lblExchageParseStatus";
            this.lblExchageParseStatus.Size = new System.Drawing.Size(12, 17);
            this.lblExchageParseStatus.Text = "-";
            // 
            // tabHoliday
            // 
            this.tabHoliday.Controls.Add(this.lsvHoliday);
            this.tabHoliday.Controls.Add(this.statusStrip6);
            this.tabHoliday.Location = new System.Drawing.Point(4, 22);
            this.tabHoliday.Name = "tabHoliday";
            this.tabHoliday.Size = new System.Drawing.Size(748, 354);
            this.tabHoliday.TabIndex = 6;
            this.tabHoliday.Text = "Holiday Info";
            this.tabHoliday.UseVisualStyleBackColor = true;
            // 
            // lsvHoliday
            // 
            this.lsvHoliday.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHolidayID,
            this.colHolidayName});
            this.lsvHoliday.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvHoliday.FullRowSelect = true;
            this.lsvHoliday.HideSelection = false;
            this.lsvHoliday.Location = new System.Drawing.Point(0, 0);
            this.lsvHoliday.Name = "lsvHoliday";
            this.lsvHoliday.Size = new System.Drawing.Size(748, 332);
            this.lsvHoliday.TabIndex = 2;
            this.lsvHoliday.UseCompatibleStateImageBehavior = false;
            this.lsvHoliday.View = System.Windows.Forms.View.Details;
            this.lsvHoliday.DoubleClick += new System.EventHandler(this.lsvHoliday_DoubleClick);
            // 
            // colHolidayID
            // 
            this.colHolidayID.Text = "ID";
            this.colHolidayID.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colHolidayID.Width = 75;
            // 
            // colHolidayName
            // 
            this.colHolidayName.Text = "Name";
            this.colHolidayName.Width = 503;
            // 
            // statusStrip6
            // 
            this.statusStrip6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblHolidayCount});
            this.statusStrip6.Location = new System.Drawing.Point(0, 332);
            this.statusStrip6.Name = "statusStrip6";
            this.statusStrip6.Size = new System.Drawing.Size(748, 22);
            this.statusStrip6.TabIndex = 3;
            this.statusStrip6.Text = "statusStrip6";
            // 
            // lblHolidayCount
            // 
            this.lblHolidayCount.Name = "lblHolidayCount";
            this.lblHolidayCount.Size = new System.Drawing.Size(12, 17);
            this.lblHolidayCount.Text = "-";
            // 
            // LogFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(756, 380);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LogFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Log";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LogFrm_FormClosing);
            this.Load += new System.EventHandler(this.LogFrm_Load);
            this.MouseEnter += new System.EventHandler(this.LogFrm_MouseEnter);
            this.tabControl1.ResumeLayout(false);
            this.tabLogPage.ResumeLayout(false);
            this.tabLogPage.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabBlackbox.ResumeLayout(false);
            this.tabBlackbox.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.tabAGChart.ResumeLayout(false);
            this.tabAGChart.PerformLayout();
            this.statusStrip4.ResumeLayout(false);
            this.statusStrip4.PerformLayout();
            this.toolStrip5.ResumeLayout(false);
            this.toolStrip5.PerformLayout();
            this.tabWatchlistPage.ResumeLayout(false);
            this.tabWatchlistPage.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.statusStrip2.ResumeLayout(false);
            this.statusStrip2.PerformLayout();
            this.tabMatrixTable.ResumeLayout(false);
            this.tabMatrixTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridMatrix)).EndInit();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.statusStrip3.ResumeLayout(false);
            this.statusStrip3.PerformLayout();
            this.tabExchageInfo.ResumeLayout(false);
            this.tabExchageInfo.PerformLayout();
            this.statusStrip5.ResumeLayout(false);
            this.statusStrip5.PerformLayout();
            this.tabHoliday.ResumeLayout(false);
            this.tabHoliday.PerformLayout();
            this.statusStrip6.ResumeLayout(false);
            this.statusStrip6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
