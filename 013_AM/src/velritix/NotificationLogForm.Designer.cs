namespace velritix
{
    partial class NotificationLogForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationLogForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabToken = new System.Windows.Forms.TabPage();
            this.lsvToken = new System.Windows.Forms.ListView();
            this.TokenIDCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.UsernameCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.BrokerNameCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.PackageNameCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ServiceNameCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.DeviceNameCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.OSCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.OSVersionCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.AppNameCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.AppVersionCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.AGChartVersionCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.DeviceTypeCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ScreenResolutionCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.UpdateTimeCol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.cmuNoti = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewTokenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnRefreshToken = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblTokenQuickSearch = new System.Windows.Forms.ToolStripLabel();
            this.txtTokenSearch = new System.Windows.Forms.ToolStripTextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblTotalToken = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabNotificationLog = new System.Windows.Forms.TabPage();
            this.txtViewLog = new System.Windows.Forms.TextBox();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnRefreshNotificationLog = new System.Windows.Forms.ToolStripButton();
            this.statusStrip2 = new System.Windows.Forms.StatusStrip();
            this.lblNotificationLog = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabNotificationSettingPage = new System.Windows.Forms.TabPage();
            this.lsvNotiSetting = new System.Windows.Forms.ListView();
            this.colUsernameNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.colIsSendTradingFlagNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.colSendBroadcastFlagNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.colSendMarketWatchFlagNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.colSendSETSummaryFlagNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.colSendTFEXSummaryFlagNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.colSendBreakingNews = new System.Windows.Forms.ColumnHeader();
            this.colSendDWExpiringList = new System.Windows.Forms.ColumnHeader();
            this.colBadgeNumber = new System.Windows.Forms.ColumnHeader();
            this.colUpdateTimeNotificationSetting = new System.Windows.Forms.ColumnHeader();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.btnRefreshNotificationSetting = new System.Windows.Forms.ToolStripButton();
            this.lblSettingQuickSearch = new System.Windows.Forms.ToolStripLabel();
            this.txtNotificationSettingSearch = new System.Windows.Forms.ToolStripTextBox();
            this.statusStrip3 = new System.Windows.Forms.StatusStrip();
            this.lblNotificationSetting = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl1.SuspendLayout();
            this.tabToken.SuspendLayout();
            this.cmuNoti.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabNotificationLog.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.statusStrip2.SuspendLayout();
            this.tabNotificationSettingPage.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.statusStrip3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabToken);
            this.tabControl1.Controls.Add(this.tabNotificationLog);
            this.tabControl1.Controls.Add(this.tabNotificationSettingPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(872, 408);
            this.tabControl1.TabIndex = 0;
            // 
            // tabToken
            // 
            this.tabToken.Controls.Add(this.lsvToken);
            this.tabToken.Controls.Add(this.toolStrip1);
            this.tabToken.Controls.Add(this.statusStrip1);
            this.tabToken.Location = new System.Drawing.Point(4, 22);
            this.tabToken.Name = "tabToken";
            this.tabToken.Padding = new System.Windows.Forms.Padding(3);
            this.tabToken.Size = new System.Drawing.Size(864, 382);
            this.tabToken.TabIndex = 0;
            this.tabToken.Text = "Token";
            this.tabToken.UseVisualStyleBackColor = true;
            // 
            // lsvToken
            // 
            this.lsvToken.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.TokenIDCol,
            this.UsernameCol,
            this.BrokerNameCol,
            this.PackageNameCol,
            this.ServiceNameCol,
            this.DeviceNameCol,
            this.OSCol,
            this.OSVersionCol,
            this.AppNameCol,
            this.AppVersionCol,
            this.AGChartVersionCol,
            this.DeviceTypeCol,
            this.ScreenResolutionCol,
            this.UpdateTimeCol});
            this.lsvToken.ContextMenuStrip = this.cmuNoti;
            this.lsvToken.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvToken.FullRowSelect = true;
            this.lsvToken.HideSelection = false;
            this.lsvToken.Location = new System.Drawing.Point(3, 28);
            this.lsvToken.Name = "lsvToken";
            this.lsvToken.Size = new System.Drawing.Size(858, 329);
            this.lsvToken.TabIndex = 2;
            this.lsvToken.UseCompatibleStateImageBehavior = false;
            this.lsvToken.View = System.Windows.Forms.View.Details;
            this.lsvToken.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvToken_ColumnClick);
            // 
            // TokenIDCol
            // 
            this.TokenIDCol.Text = "Token ID";
            this.TokenIDCol.Width = 178;
            // 
            // UsernameCol
            // 
            this.UsernameCol.Text = "Username";
            this.UsernameCol.Width = 95;
            // 
            // BrokerNameCol
            // 
            this.BrokerNameCol.Text = "Broker Name";
            this.BrokerNameCol.Width = 86;
            // 
            // PackageNameCol
            // 
            this.PackageNameCol.Text = "Package Name";
            this.PackageNameCol.Width = 96;
            // 
            // ServiceNameCol
            // 
            this.ServiceNameCol.Text = "Service Name";
            this.ServiceNameCol.Width = 123;
            // 
            // DeviceNameCol
            // 
            this.DeviceNameCol.Text = "Device Name";
            this.DeviceNameCol.Width = 144;
            // 
            // OSCol
            // 
            this.OSCol.Text = "OS";
            this.OSCol.Width = 71;
            // 
            // OSVersionCol
            // 
            this.OSVersionCol.Text = "OS Ver";
            this.OSVersionCol.Width = 85;
            // 
            // AppNameCol
            // 
            this.AppNameCol.Text = "App Name";
            this.AppNameCol.Width = 80;
            // 
            // AppVersionCol
            // 
            this.AppVersionCol.Text = "App Ver";
            // 
            // AGChartVersionCol
            // 
            this.AGChartVersionCol.Text = "AGChart Ver";
            this.AGChartVersionCol.Width = 71;
            // 
            // DeviceTypeCol
            // 
            this.DeviceTypeCol.Text = "Device Type";
            this.DeviceTypeCol.Width = 68;
            // 
            // ScreenResolutionCol
            // 
            this.ScreenResolutionCol.Text = "Screen Res.";
            // 
            // UpdateTimeCol
            // 
            this.UpdateTimeCol.Text = "UpdateTime";
            this.UpdateTimeCol.Width = 122;
            // 
            // cmuNoti
            // 
            this.cmuNoti.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewTokenToolStripMenuItem});
            this.cmuNoti.Name = "cmuNoti";
            this.cmuNoti.Size = new System.Drawing.Size(181, 48);
            this.cmuNoti.Opening += new System.ComponentModel.CancelEventHandler(this.cmuNoti_Opening);
            // 
            // viewTokenToolStripMenuItem
            // 
            this.viewTokenToolStripMenuItem.Name = "viewTokenToolStripMenuItem";
            this.viewTokenToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.viewTokenToolStripMenuItem.Text = "View details";
            this.viewTokenToolStripMenuItem.Click += new System.EventHandler(this.viewTokenToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefreshToken,
            this.toolStripSeparator1,
            this.lblTokenQuickSearch,
            this.txtTokenSearch});
            this.toolStrip1.Location = new System.Drawing.Point(3, 3);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(858, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnRefreshToken
            // 
            this.btnRefreshToken.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRefreshToken.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshToken.Image")));
            this.btnRefreshToken.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefreshToken.Name = "btnRefreshToken";
            this.btnRefreshToken.Size = new System.Drawing.Size(50, 22);
            this.btnRefreshToken.Text = "Refresh";
            this.btnRefreshToken.Click += new System.EventHandler(this.btnRefreshToken_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // lblTokenQuickSearch
            // 
            this.lblTokenQuickSearch.Name = "lblTokenQuickSearch";
            this.lblTokenQuickSearch.Size = new System.Drawing.Size(76, 22);
            this.lblTokenQuickSearch.Text = "Quick Search";
            // 
            // txtTokenSearch
            // 
            this.txtTokenSearch.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtTokenSearch.Name = "txtTokenSearch";
            this.txtTokenSearch.Size = new System.Drawing.Size(100, 25);
            this.txtTokenSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTokenSearch_KeyPress);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTotalToken});
            this.statusStrip1.Location = new System.Drawing.Point(3, 357);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(858, 22);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblTotalToken
            // 
            this.lblTotalToken.Name = "lblTotalToken";
            this.lblTotalToken.Size = new System.Drawing.Size(22, 17);
            this.lblTotalToken.Text = "---";
            // 
            // tabNotificationLog
            // 
            this.tabNotificationLog.Controls.Add(this.txtViewLog);
            this.tabNotificationLog.Controls.Add(this.toolStrip2);
            this.tabNotificationLog.Controls.Add(this.statusStrip2);
            this.tabNotificationLog.Location = new System.Drawing.Point(4, 22);
            this.tabNotificationLog.Name = "tabNotificationLog";
            this.tabNotificationLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabNotificationLog.Size = new System.Drawing.Size(864, 382);
            this.tabNotificationLog.TabIndex = 1;
            this.tabNotificationLog.Text = "Notification log";
            this.tabNotificationLog.UseVisualStyleBackColor = true;
            // 
            // txtViewLog
            // 
            this.txtViewLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtViewLog.Location = new System.Drawing.Point(3, 28);
            this.txtViewLog.Multiline = true;
            this.txtViewLog.Name = "txtViewLog";
            this.txtViewLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtViewLog.Size = new System.Drawing.Size(858, 329);
            this.txtViewLog.TabIndex = 5;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefreshNotificationLog});
            this.toolStrip2.Location = new System.Drawing.Point(3, 3);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(858, 25);
            this.toolStrip2.TabIndex = 4;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // btnRefreshNotificationLog
            // 
            this.btnRefreshNotificationLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRefreshNotificationLog.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshNotificationLog.Image")));
            this.btnRefreshNotificationLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefreshNotificationLog.Name = "btnRefreshNotificationLog";
            this.btnRefreshNotificationLog.Size = new System.Drawing.Size(50, 22);
            this.btnRefreshNotificationLog.Text = "Refresh";
            this.btnRefreshNotificationLog.Click += new System.EventHandler(this.btnRefreshNotificationSetting_Click);
            // 
            // statusStrip2
            // 
            this.statusStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblNotificationLog});
            this.statusStrip2.Location = new System.Drawing.Point(3, 357);
            this.statusStrip2.Name = "statusStrip2";
            this.statusStrip2.Size = new System.Drawing.Size(858, 22);
            this.statusStrip2.TabIndex = 3;
            this.statusStrip2.Text = "statusStrip2";
            // 
            // lblNotificationLog
            // 
            this.lblNotificationLog.Name = "lblNotificationLog";
            this.lblNotificationLog.Size = new System.Drawing.Size(22, 17);
            this.lblNotificationLog.Text = "---";
            // 
            // tabNotificationSettingPage
            // 
            this.tabNotificationSettingPage.Controls.Add(this.lsvNotiSetting);
            this.tabNotificationSettingPage.Controls.Add(this.toolStrip3);
            this.tabNotificationSettingPage.Controls.Add(this.statusStrip3);
            this.tabNotificationSettingPage.Location = new System.Drawing.Point(4, 22);
            this.tabNotificationSettingPage.Name = "tabNotificationSettingPage";
            this.tabNotificationSettingPage.Size = new System.Drawing.Size(864, 382);
            this.tabNotificationSettingPage.TabIndex = 2;
            this.tabNotificationSettingPage.Text = "Notification Settings";
            this.tabNotificationSettingPage.UseVisualStyleBackColor = true;
            // 
            // lsvNotiSetting
            // 
            this.lsvNotiSetting.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colUsernameNotificationSetting,
            this.colIsSendTradingFlagNotificationSetting,
            this.colSendBroadcastFlagNotificationSetting,
            this.colSendMarketWatchFlagNotificationSetting,
            this.colSendSETSummaryFlagNotificationSetting,
            this.colSendTFEXSummaryFlagNotificationSetting,
            this.colSendBreakingNews,
            this.colSendDWExpiringList,
            this.colBadgeNumber,
            this.colUpdateTimeNotificationSetting});
            this.lsvNotiSetting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvNotiSetting.FullRowSelect = true;
            this.lsvNotiSetting.HideSelection = false;
            this.lsvNotiSetting.Location = new System.Drawing.Point(0, 25);
            this.lsvNotiSetting.Name = "lsvNotiSetting";
            this.lsvNotiSetting.Size = new System.Drawing.Size(864, 335);
            this.lsvNotiSetting.TabIndex = 8;
            this.lsvNotiSetting.UseCompatibleStateImageBehavior = false;
            this.lsvNotiSetting.View = System.Windows.Forms.View.Details;
            this.lsvNotiSetting.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lsvNotiSetting_ColumnClick);
            // 
            // colUsernameNotificationSetting
            // 
            this.colUsernameNotificationSetting.Text = "Username";
            this.colUsernameNotificationSetting.Width = 111;
            // 
            // colIsSendTradingFlagNotificationSetting
            // 
            this.colIsSendTradingFlagNotificationSetting.Text = "Send Trading";
            this.colIsSendTradingFlagNotificationSetting.Width = 91;
            // 
            // colSendBroadcastFlagNotificationSetting
            // 
            this.colSendBroadcastFlagNotificationSetting.Text = "Send Broadcast";
            this.colSendBroadcastFlagNotificationSetting.Width = 88;
            // 
            // colSendMarketWatchFlagNotificationSetting
            // 
            this.colSendMarketWatchFlagNotificationSetting.Text = "Send Market Watch";
            this.colSendMarketWatchFlagNotificationSetting.Width = 112;
            // 
            // colSendSETSummaryFlagNotificationSetting
            // 
            this.colSendSETSummaryFlagNotificationSetting.Text = "Send SET Summary";
            this.colSendSETSummaryFlagNotificationSetting.Width = 115;
            // 
            // colSendTFEXSummaryFlagNotificationSetting
            // 
            this.colSendTFEXSummaryFlagNotificationSetting.Text = "Send TFEX Summary";
            this.colSendTFEXSummaryFlagNotificationSetting.Width = 118;
            // 
            // colSendBreakingNews
            // 
            this.colSendBreakingNews.Text = "Send breaking news";
            this.colSendBreakingNews.Width = 98;
            // 
            // colSendDWExpiringList
            // 
            this.colSendDWExpiringList.Text = "Send DW Expiring List";
            this.colSendDWExpiringList.Width = 95;
            // 
            // colBadgeNumber
            // 
            this.colBadgeNumber.Text = "Badge Number";
            this.colBadgeNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colBadgeNumber.Width = 85;
            // 
            // colUpdateTimeNotificationSetting
            // 
            this.colUpdateTimeNotificationSetting.Text = "UpdateTime";
            this.colUpdateTimeNotificationSetting.Width = 145;
            // 
            // toolStrip3
            // 
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefreshNotificationSetting,
            this.lblSettingQuickSearch,
            this.txtNotificationSettingSearch});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Size = new System.Drawing.Size(864, 25);
            this.toolStrip3.TabIndex = 7;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // btnRefreshNotificationSetting
            // 
            this.btnRefreshNotificationSetting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRefreshNotificationSetting.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshNotificationSetting.Image")));
            this.btnRefreshNotificationSetting.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefreshNotificationSetting.Name = "btnRefreshNotificationSetting";
            this.btnRefreshNotificationSetting.Size = new System.Drawing.Size(50, 22);
            this.btnRefreshNotificationSetting.Text = "Refresh";
            this.btnRefreshNotificationSetting.Click += new System.EventHandler(this.btnRefreshNotificationSetting_Click_1);
            // 
            // lblSettingQuickSearch
            // 
            this.lblSettingQuickSearch.Name = "lblSettingQuickSearch";
            this.lblSettingQuickSearch.Size = new System.Drawing.Size(76, 22);
            this.lblSettingQuickSearch.Text = "Quick Search";
            // 
            // txtNotificationSettingSearch
            // 
            this.txtNotificationSettingSearch.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtNotificationSettingSearch.Name = "txtNotificationSettingSearch";
            this.txtNotificationSettingSearch.Size = new System.Drawing.Size(100, 25);
            this.txtNotificationSettingSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNotificationSettingSearch_KeyPress);
            // 
            // statusStrip3
            // 
            this.statusStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblNotificationSetting});
            this.statusStrip3.Location = new System.Drawing.Point(0, 360);
            this.statusStrip3.Name = "statusStrip3";
            this.statusStrip3.Size = new System.Drawing.Size(864, 22);
            this.statusStrip3.TabIndex = 9;
            this.statusStrip3.Text = "statusStrip3";
            // 
            // lblNotificationSetting
            // 
            this.lblNotificationSetting.Name = "lblNotificationSetting";
            this.lblNotificationSetting.Size = new System.Drawing.Size(22, 17);
            this.lblNotificationSetting.Text = "---";
            // 
            // NotificationLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(872, 408);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "NotificationLogForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Notification";
            this.Load += new System.EventHandler(this.NotificationLogForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabToken.ResumeLayout(false);
            this.tabToken.PerformLayout();
            this.cmuNoti.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabNotificationLog.ResumeLayout(false);
            this.tabNotificationLog.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.statusStrip2.ResumeLayout(false);
            this.statusStrip2.PerformLayout();
            this.tabNotificationSettingPage.ResumeLayout(false);
            this.tabNotificationSettingPage.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.statusStrip3.ResumeLayout(false);
            this.statusStrip3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabToken;
        private System.Windows.Forms.ListView lsvToken;
        private System.Windows.Forms.ColumnHeader TokenIDCol;
        private System.Windows.Forms.ColumnHeader UsernameCol;
        private System.Windows.Forms.ColumnHeader BrokerNameCol;
        private System.Windows.Forms.ColumnHeader PackageNameCol;
        private System.Windows.Forms.ColumnHeader ServiceNameCol;
        private System.Windows.Forms.ColumnHeader DeviceNameCol;
        private System.Windows.Forms.ColumnHeader OSCol;
        private System.Windows.Forms.ColumnHeader OSVersionCol;
        private System.Windows.Forms.ColumnHeader AppNameCol;
        private System.Windows.Forms.ColumnHeader AppVersionCol;
        private System.Windows.Forms.ColumnHeader AGChartVersionCol;
        private System.Windows.Forms.ColumnHeader DeviceTypeCol;
        private System.Windows.Forms.ColumnHeader ScreenResolutionCol;
        private System.Windows.Forms.ColumnHeader UpdateTimeCol;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblTotalToken;
        private System.Windows.Forms.TabPage tabNotificationLog;
        private System.Windows.Forms.TextBox txtViewLog;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.StatusStrip statusStrip2;
        private System.Windows.Forms.ToolStripButton btnRefreshToken;
        private System.Windows.Forms.TabPage tabNotificationSettingPage;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnRefreshNotificationLog;
        private System.Windows.Forms.ToolStripButton btnRefreshNotificationSetting;
        private System.Windows.Forms.ToolStripStatusLabel lblNotificationLog;
        private System.Windows.Forms.ListView lsvNotiSetting;
        private System.Windows.Forms.ColumnHeader colUsernameNotificationSetting;
        private System.Windows.Forms.ColumnHeader colIsSendTradingFlagNotificationSetting;
        private System.Windows.Forms.ColumnHeader colSendBroadcastFlagNotificationSetting;
        private System.Windows.Forms.ColumnHeader colSendMarketWatchFlagNotificationSetting;
        private System.Windows.Forms.ColumnHeader colSendSETSummaryFlagNotificationSetting;
        private System.Windows.Forms.ColumnHeader colSendTFEXSummaryFlagNotificationSetting;
        private System.Windows.Forms.ColumnHeader colSendBreakingNews;
        private System.Windows.Forms.ColumnHeader colSendDWExpiringList;
        private System.Windows.Forms.ColumnHeader colBadgeNumber;
        private System.Windows.Forms.ColumnHeader colUpdateTimeNotificationSetting;
        private System.Windows.Forms.ToolStripLabel lblTokenQuickSearch;
        private System.Windows.Forms.ToolStripTextBox txtTokenSearch;
        private System.Windows.Forms.ToolStripLabel lblSettingQuickSearch;
        private System.Windows.Forms.ToolStripTextBox txtNotificationSettingSearch;
        private System.Windows.Forms.StatusStrip statusStrip3;
        private System.Windows.Forms.ToolStripStatusLabel lblNotificationSetting;
        private System.Windows.Forms.ContextMenuStrip cmuNoti;
        private System.Windows.Forms.ToolStripMenuItem viewTokenToolStripMenuItem;
    }
}
