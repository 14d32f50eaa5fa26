namespace velritix
{
    partial class FormVAPClient
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtResponseMsg = new System.Windows.Forms.TextBox();
            this.txtRequestMsg = new System.Windows.Forms.TextBox();
            this.lblRequestMsg = new System.Windows.Forms.Label();
            this.lblRespMsg = new System.Windows.Forms.Label();
            this.btnSendReq = new System.Windows.Forms.Button();
            this.txtSymbol = new System.Windows.Forms.TextBox();
            this.lblSymbol = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.grpRequestData = new System.Windows.Forms.GroupBox();
            this.lblDaysBackDesc = new System.Windows.Forms.Label();
            this.rtbDateRange = new System.Windows.Forms.RadioButton();
            this.rbtnDaysBack = new System.Windows.Forms.RadioButton();
            this.numDaysBack = new System.Windows.Forms.NumericUpDown();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.dtEndDate = new System.Windows.Forms.DateTimePicker();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.lvVAP = new System.Windows.Forms.ListView();
            this.Price = new System.Windows.Forms.ColumnHeader();
            this.SellVolume = new System.Windows.Forms.ColumnHeader();
            this.BuyVolume = new System.Windows.Forms.ColumnHeader();
            this.MPVolume = new System.Windows.Forms.ColumnHeader();
            this.TotalVolume = new System.Windows.Forms.ColumnHeader();
            this.txtLastTime = new System.Windows.Forms.TextBox();
            this.lblLastTime = new System.Windows.Forms.Label();
            this.tabControlsReqType = new System.Windows.Forms.TabControl();
            this.tabSingleReq = new System.Windows.Forms.TabPage();
            this.btnExpor2CSV = new System.Windows.Forms.Button();
            this.txtTotalVolume = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblTotalDays = new System.Windows.Forms.Label();
            this.txtSpread = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtTotalPriceBar = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFromDate = new System.Windows.Forms.TextBox();
            this.lblFromDate = new System.Windows.Forms.Label();
            this.txtLastTradeDate = new System.Windows.Forms.TextBox();
            this.lblToDate = new System.Windows.Forms.Label();
            this.txtRespTime = new System.Windows.Forms.TextBox();
            this.lblRespTime = new System.Windows.Forms.Label();
            this.tabMulitpleRequest = new System.Windows.Forms.TabPage();
            this.btnStressTest = new System.Windows.Forms.Button();
            this.grpRequestData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDaysBack)).BeginInit();
            this.tabControlsReqType.SuspendLayout();
            this.tabSingleReq.SuspendLayout();
            this.tabMulitpleRequest.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtResponseMsg
            // 
            this.txtResponseMsg.Location = new System.Drawing.Point(6, 323);
            this.txtResponseMsg.Multiline = true;
            this.txtResponseMsg.Name = "txtResponseMsg";
            this.txtResponseMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResponseMsg.Size = new System.Drawing.Size(305, 203);
            this.txtResponseMsg.TabIndex = 4;
            // 
            // txtRequestMsg
            // 
            this.txtRequestMsg.Location = new System.Drawing.Point(6, 198);
            this.txtRequestMsg.Multiline = true;
            this.txtRequestMsg.Name = "txtRequestMsg";
            this.txtRequestMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRequestMsg.Size = new System.Drawing.Size(305, 89);
            this.txtRequestMsg.TabIndex = 5;
            // 
            // lblRequestMsg
            // 
            this.lblRequestMsg.AutoSize = true;
            this.lblRequestMsg.Location = new System.Drawing.Point(8, 182);
            this.lblRequestMsg.Name = "lblRequestMsg";
            this.lblRequestMsg.Size = new System.Drawing.Size(274, 13);
            this.lblRequestMsg.TabIndex = 6;
            this.lblRequestMsg.Text = "Request Message (Days Back = 0 to specify date range)";
            // 
            // lblRespMsg
            // 
            this.lblRespMsg.AutoSize = true;
            this.lblRespMsg.Location = new System.Drawing.Point(6, 307);
            this.lblRespMsg.Name = "lblRespMsg";
            this.lblRespMsg.Size = new System.Drawing.Size(101, 13);
            this.lblRespMsg.TabIndex = 7;
            this.lblRespMsg.Text = "Response Message";
            // 
            // btnSendReq
            // 
            this.btnSendReq.Location = new System.Drawing.Point(219, 124);
            this.btnSendReq.Name = "btnSendReq";
            this.btnSendReq.Size = new System.Drawing.Size(75, 23);
            this.btnSendReq.TabIndex = 8;
            this.btnSendReq.Text = "Request";
            this.btnSendReq.UseVisualStyleBackColor = true;
            this.btnSendReq.Click += new System.EventHandler(this.btnSendReq_Click);
            // 
            // txtSymbol
            // 
            this.txtSymbol.Location = new System.Drawing.Point(104, 23);
            this.txtSymbol.Name = "txtSymbol";
            this.txtSymbol.Size = new System.Drawing.Size(100, 20);
            this.txtSymbol.TabIndex = 10;
            this.txtSymbol.Text = "PTT";
            // 
            // lblSymbol
            // 
            this.lblSymbol.AutoSize = true;
            this.lblSymbol.Location = new System.Drawing.Point(21, 26);
            this.lblSymbol.Name = "lblSymbol";
            this.lblSymbol.Size = new System.Drawing.Size(41, 13);
            this.lblSymbol.TabIndex = 12;
            this.lblSymbol.Text = "Symbol";
            // 
            // lblStartDate
            // 
            this.lblStartDate.AutoSize = true;
            this.lblStartDate.Location = new System.Drawing.Point(21, 106);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Size = new System.Drawing.Size(55, 13);
            this.lblStartDate.TabIndex = 13;
            this.lblStartDate.Text = "Start Date";
            // 
            // grpRequestData
            // 
            this.grpRequestData.Controls.Add(this.lblDaysBackDesc);
            this.grpRequestData.Controls.Add(this.rtbDateRange);
            this.grpRequestData.Controls.Add(this.rbtnDaysBack);
            this.grpRequestData.Controls.Add(this.numDaysBack);
            this.grpRequestData.Controls.Add(this.dtStartDate);
            this.grpRequestData.Controls.Add(this.dtEndDate);
            this.grpRequestData.Controls.Add(this.lblEndDate);
            this.grpRequestData.Controls.Add(this.lblSymbol);
            this.grpRequestData.Controls.Add(this.btnSendReq);
            this.grpRequestData.Controls.Add(this.lblStartDate);
            this.grpRequestData.Controls.Add(this.txtSymbol);
            this.grpRequestData.Location = new System.Drawing.Point(6, 11);
            this.grpRequestData.Name = "grpRequestData";
            this.grpRequestData.Size = new System.Drawing.Size(305, 153);
            this.grpRequestData.TabIndex = 14;
            this.grpRequestData.TabStop = false;
            this.grpRequestData.Text = "Request Data";
            // 
            // lblDaysBackDesc
            // 
            this.lblDaysBackDesc.AutoSize = true;
            this.lblDaysBackDesc.Location = new System.Drawing.Point(145, 77);
            this.lblDaysBackDesc.Name = "lblDaysBackDesc";
            this.lblDaysBackDesc.Size = new System.Drawing.Size(0, 13);
            this.lblDaysBackDesc.TabIndex = 23;
            // 
            // rtbDateRange
            // 
            this.rtbDateRange.AutoSize = true;
            this.rtbDateRange.Location = new System.Drawing.Point(4, 78);
            this.rtbDateRange.Name = "rtbDateRange";
            this.rtbDateRange.Size = new System.Drawing.Size(83, 17);
            this.rtbDateRange.TabIndex = 22;
            this.rtbDateRange.Text = "Date Range";
            this.rtbDateRange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rtbDateRange.UseVisualStyleBackColor = true;
            this.rtbDateRange.CheckedChanged += new System.EventHandler(this.rbtn_CheckedChanged);
            // 
            // rbtnDaysBack
            // 
            this.rbtnDaysBack.AutoSize = true;
            this.rbtnDaysBack.Checked = true;
            this.rbtnDaysBack.Location = new System.Drawing.Point(4, 53);
            this.rbtnDaysBack.Name = "rbtnDaysBack";
            this.rbtnDaysBack.Size = new System.Drawing.Size(77, 17);
            this.rbtnDaysBack.TabIndex = 21;
            this.rbtnDaysBack.TabStop = true;
            this.rbtnDaysBack.Text = "Days Back";
            this.rbtnDaysBack.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rbtnDaysBack.UseVisualStyleBackColor = true;
            this.rbtnDaysBack.CheckedChanged += new System.EventHandler(this.rbtn_CheckedChanged);
            // 
            // numDaysBack
            // 
            this.numDaysBack.Location = new System.Drawing.Point(104, 52);
            this.numDaysBack.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numDaysBack.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numDaysBack.Name = "numDaysBack";
            this.numDaysBack.Size = new System.Drawing.Size(100, 20);
            this.numDaysBack.TabIndex = 20;
            this.numDaysBack.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numDaysBack.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // dtStartDate
            // 
            this.dtStartDate.CustomFormat = "dd-MMM-yyyy";
            this.dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtStartDate.Location = new System.Drawing.Point(104, 101);
            this.dtStartDate.Name = "dtStartDate";
            this.dtStartDate.Size = new System.Drawing.Size(100, 20);
            this.dtStartDate.TabIndex = 16;
            // 
            // dtEndDate
            // 
            this.dtEndDate.CustomFormat = "dd-MMM-yyyy";
            this.dtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtEndDate.Location = new System.Drawing.Point(104, 127);
            this.dtEndDate.Name = "dtEndDate";
            this.dtEndDate.Size = new System.Drawing.Size(100, 20);
            this.dtEndDate.TabIndex = 15;
            // 
            // lblEndDate
            // 
            this.lblEndDate.AutoSize = true;
            this.lblEndDate.Location = new System.Drawing.Point(21, 129);
            this.lblEndDate.Name = "lblEndDate";
            this.lblEndDate.Size = new System.Drawing.Size(52, 13);
            this.lblEndDate.TabIndex = 14;
            this.lblEndDate.Text = "End Date";
            // 
            // lvVAP
            // 
            this.lvVAP.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Price,
            this.SellVolume,
            this.BuyVolume,
            this.MPVolume,
            this.TotalVolume});
            this.lvVAP.FullRowSelect = true;
            this.lvVAP.HideSelection = false;
            this.lvVAP.Location = new System.Drawing.Point(328, 135);
            this.lvVAP.Name = "lvVAP";
            this.lvVAP.Size = new System.Drawing.Size(431, 391);
            this.lvVAP.TabIndex = 15;
            this.lvVAP.UseCompatibleStateImageBehavior = false;
            this.lvVAP.View = System.Windows.Forms.View.Details;
            this.lvVAP.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvVAP_ColumnClick);
            // 
            // Price
            // 
            this.Price.Text = "Price";
            // 
            // SellVolume
            // 
            this.SellVolume.Text = "Sell Volume";
            this.SellVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.SellVolume.Width = 75;
            // 
            // BuyVolume
            // 
            this.BuyVolume.Text = "Buy Volume";
            this.BuyVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.BuyVolume.Width = 80;
            // 
            // MPVolume
            // 
            this.MPVolume.Text = "ATO/ATC Volume";
            this.MPVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.MPVolume.Width = 82;
            // 
            // TotalVolume
            // 
            this.TotalVolume.Text = "Total Volume";
            this.TotalVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.TotalVolume.Width = 107;
            // 
            // txtLastTime
            // 
            this.txtLastTime.Enabled = false;
            this.txtLastTime.Location = new System.Drawing.Point(459, 8);
            this.txtLastTime.Name = "txtLastTime";
            this.txtLastTime.Size = new System.Drawing.Size(100, 20);
            this.txtLastTime.TabIndex = 16;
            this.txtLastTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblLastTime
            // 
            this.lblLastTime.AutoSize = true;
            this.lblLastTime.Location = new System.Drawing.Point(325, 11);
            this.lblLastTime.Name = "lblLastTime";
            this.lblLastTime.Size = new System.Drawing.Size(83, 13);
            this.lblLastTime.TabIndex = 17;
            this.lblLastTime.Text = "Last Time Value";
            // 
            // tabControlsReqType
            // 
            this.tabControlsReqType.Controls.Add(this.tabSingleReq);
            this.tabControlsReqType.Controls.Add(this.tabMulitpleRequest);
            this.tabControlsReqType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlsReqType.Location = new System.Drawing.Point(0, 0);
            this.tabControlsReqType.Name = "tabControlsReqType";
            this.tabControlsReqType.SelectedIndex = 0;
            this.tabControlsReqType.Size = new System.Drawing.Size(772, 564);
            this.tabControlsReqType.TabIndex = 20;
            // 
            // tabSingleReq
            // 
            this.tabSingleReq.Controls.Add(this.btnExpor2CSV);
            this.tabSingleReq.Controls.Add(this.txtTotalVolume);
            this.tabSingleReq.Controls.Add(this.label2);
            this.tabSingleReq.Controls.Add(this.lblTotalDays);
            this.tabSingleReq.Controls.Add(this.txtSpread);
            this.tabSingleReq.Controls.Add(this.label3);
            this.tabSingleReq.Controls.Add(this.txtTotalPriceBar);
            this.tabSingleReq.Controls.Add(this.label1);
            this.tabSingleReq.Controls.Add(this.txtFromDate);
            this.tabSingleReq.Controls.Add(this.lblFromDate);
            this.tabSingleReq.Controls.Add(this.txtLastTradeDate);
            this.tabSingleReq.Controls.Add(this.lblToDate);
            this.tabSingleReq.Controls.Add(this.txtRespTime);
            this.tabSingleReq.Controls.Add(this.lblRespTime);
            this.tabSingleReq.Controls.Add(this.grpRequestData);
            this.tabSingleReq.Controls.Add(this.txtRequestMsg);
            this.tabSingleReq.Controls.Add(this.lblRequestMsg);
            this.tabSingleReq.Controls.Add(this.lvVAP);
            this.tabSingleReq.Controls.Add(this.lblLastTime);
            this.tabSingleReq.Controls.Add(this.lblRespMsg);
            this.tabSingleReq.Controls.Add(this.txtLastTime);
            this.tabSingleReq.Controls.Add(this.txtResponseMsg);
            this.tabSingleReq.Location = new System.Drawing.Point(4, 22);
            this.tabSingleReq.Name = "tabSingleReq";
            this.tabSingleReq.Padding = new System.Windows.Forms.Padding(3);
            this.tabSingleReq.Size = new System.Drawing.Size(764, 538);
            this.tabSingleReq.TabIndex = 0;
            this.tabSingleReq.Text = "VAPS Request/Response";
            this.tabSingleReq.UseVisualStyleBackColor = true;
            // 
            // btnExpor2CSV
            // 
            this.btnExpor2CSV.Location = new System.Drawing.Point(684, 107);
            this.btnExpor2CSV.Name = "btnExpor2CSV";
            this.btnExpor2CSV.Size = new System.Drawing.Size(75, 23);
            this.btnExpor2CSV.TabIndex = 38;
            this.btnExpor2CSV.Text = "Export2CSV";
            this.btnExpor2CSV.UseVisualStyleBackColor = true;
            this.btnExpor2CSV.Click += new System.EventHandler(this.btnExpor2CSV_Click);
            // 
            // txtTotalVolume
            // 
            this.txtTotalVolume.Enabled = false;
            this.txtTotalVolume.Location = new System.Drawing.Point(459, 94);
            this.txtTotalVolume.Name = "txtTotalVolume";
            this.txtTotalVolume.Size = new System.Drawing.Size(100, 20);
            this.txtTotalVolume.TabIndex = 37;
            this.txtTotalVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(325, 97);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 36;
            this.label2.Text = "Total volume";
            // 
            // lblTotalDays
            // 
            this.lblTotalDays.AutoSize = true;
            this.lblTotalDays.Location = new System.Drawing.Point(586, 41);
            this.lblTotalDays.Name = "lblTotalDays";
            this.lblTotalDays.Size = new System.Drawing.Size(16, 13);
            this.lblTotalDays.TabIndex = 35;
            this.lblTotalDays.Text = "(-)";
            // 
            // txtSpread
            // 
            this.txtSpread.Enabled = false;
            this.txtSpread.Location = new System.Drawing.Point(686, 64);
            this.txtSpread.Name = "txtSpread";
            this.txtSpread.Size = new System.Drawing.Size(73, 20);
            this.txtSpread.TabIndex = 34;
            this.txtSpread.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(565, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 13);
            this.label3.TabIndex = 33;
            this.label3.Text = "Spread";
            // 
            // txtTotalPriceBar
            // 
            this.txtTotalPriceBar.Enabled = false;
            this.txtTotalPriceBar.Location = new System.Drawing.Point(459, 67);
            this.txtTotalPriceBar.Name = "txtTotalPriceBar";
            this.txtTotalPriceBar.Size = new System.Drawing.Size(100, 20);
            this.txtTotalPriceBar.TabIndex = 31;
            this.txtTotalPriceBar.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(325, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 30;
            this.label1.Text = "Total bar";
            // 
            // txtFromDate
            // 
            this.txtFromDate.Enabled = false;
            this.txtFromDate.Location = new System.Drawing.Point(459, 38);
            this.txtFromDate.Name = "txtFromDate";
            this.txtFromDate.Size = new System.Drawing.Size(100, 20);
            this.txtFromDate.TabIndex = 29;
            this.txtFromDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblFromDate
            // 
            this.lblFromDate.AutoSize = true;
            this.lblFromDate.Location = new System.Drawing.Point(325, 41);
            this.lblFromDate.Name = "lblFromDate";
            this.lblFromDate.Size = new System.Drawing.Size(109, 13);
            this.lblFromDate.TabIndex = 28;
            this.lblFromDate.Text = "Vol@Price Data From";
            // 
            // txtLastTradeDate
            // 
            this.txtLastTradeDate.Enabled = false;
            this.txtLastTradeDate.Location = new System.Drawing.Point(659, 38);
            this.txtLastTradeDate.Name = "txtLastTradeDate";
            this.txtLastTradeDate.Size = new System.Drawing.Size(100, 20);
            this.txtLastTradeDate.TabIndex = 27;
            this.txtLastTradeDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblToDate
            // 
            this.lblToDate.AutoSize = true;
            this.lblToDate.Location = new System.Drawing.Point(565, 41);
            this.lblToDate.Name = "lblToDate";
            this.lblToDate.Size = new System.Drawing.Size(20, 13);
            this.lblToDate.TabIndex = 26;
            this.lblToDate.Text = "To";
            // 
            // txtRespTime
            // 
            this.txtRespTime.Enabled = false;
            this.txtRespTime.Location = new System.Drawing.Point(686, 8);
            this.txtRespTime.Name = "txtRespTime";
            this.txtRespTime.Size = new System.Drawing.Size(73, 20);
            this.txtRespTime.TabIndex = 21;
            this.txtRespTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblRespTime
            // 
            this.lblRespTime.AutoSize = true;
            this.lblRespTime.Location = new System.Drawing.Point(565, 11);
            this.lblRespTime.Name = "lblRespTime";
            this.lblRespTime.Size = new System.Drawing.Size(115, 13);
            this.lblRespTime.TabIndex = 20;
            this.lblRespTime.Text = "Response Time (msec)";
            // 
            // tabMulitpleRequest
            // 
            this.tabMulitpleRequest.Controls.Add(this.btnStressTest);
            this.tabMulitpleRequest.Location = new System.Drawing.Point(4, 22);
            this.tabMulitpleRequest.Name = "tabMulitpleRequest";
            this.tabMulitpleRequest.Size = new System.Drawing.Size(764, 538);
            this.tabMulitpleRequest.TabIndex = 1;
            this.tabMulitpleRequest.Text = "Stress test";
            this.tabMulitpleRequest.UseVisualStyleBackColor = true;
            // 
            // btnStressTest
            // 
            this.btnStressTest.Location = new System.Drawing.Point(19, 19);
            this.btnStressTest.Name = "btnStressTest";
            this.btnStressTest.Size = new System.Drawing.Size(75, 23);
            this.btnStressTest.TabIndex = 9;
            this.btnStressTest.Text = "Stress";
            this.btnStressTest.UseVisualStyleBackColor = true;
            this.btnStressTest.Click += new System.EventHandler(this.btnStressTest_Click);
            // 
            // FormVAPClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(772, 564);
            this.Controls.Add(this.tabControlsReqType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormVAPClient";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Volume At Price";
            this.Load += new System.EventHandler(this.FormVAPClient_Load);
            this.grpRequestData.ResumeLayout(false);
            this.grpRequestData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDaysBack)).EndInit();
            this.tabControlsReqType.ResumeLayout(false);
            this.tabSingleReq.ResumeLayout(false);
            this.tabSingleReq.PerformLayout();
            this.tabMulitpleRequest.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TextBox txtResponseMsg;
        private System.Windows.Forms.TextBox txtRequestMsg;
        private System.Windows.Forms.Label lblRequestMsg;
        private System.Windows.Forms.Label lblRespMsg;
        private System.Windows.Forms.Button btnSendReq;
        private System.Windows.Forms.TextBox txtSymbol;
        private System.Windows.Forms.Label lblSymbol;
        private System.Windows.Forms.Label lblStartDate;
        private System.Windows.Forms.GroupBox grpRequestData;
        private System.Windows.Forms.ListView lvVAP;
        private System.Windows.Forms.ColumnHeader Price;
        private System.Windows.Forms.ColumnHeader SellVolume;
        private System.Windows.Forms.ColumnHeader BuyVolume;
        private System.Windows.Forms.ColumnHeader MPVolume;
        private System.Windows.Forms.TextBox txtLastTime;
        private System.Windows.Forms.Label lblLastTime;
        private System.Windows.Forms.TabControl tabControlsReqType;
        private System.Windows.Forms.TabPage tabSingleReq;
        private System.Windows.Forms.TextBox txtRespTime;
        private System.Windows.Forms.Label lblRespTime;
        private System.Windows.Forms.DateTimePicker dtStartDate;
        private System.Windows.Forms.DateTimePicker dtEndDate;
        private System.Windows.Forms.Label lblEndDate;
        private System.Windows.Forms.ColumnHeader TotalVolume;
        private System.Windows.Forms.NumericUpDown numDaysBack;
        private System.Windows.Forms.RadioButton rtbDateRange;
        private System.Windows.Forms.RadioButton rbtnDaysBack;
        private System.Windows.Forms.Label lblDaysBackDesc;
        private System.Windows.Forms.TextBox txtFromDate;
        private System.Windows.Forms.Label lblFromDate;
        private System.Windows.Forms.TextBox txtLastTradeDate;
        private System.Windows.Forms.Label lblToDate;
        private System.Windows.Forms.TextBox txtTotalPriceBar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSpread;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblTotalDays;
        private System.Windows.Forms.TextBox txtTotalVolume;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tabMulitpleRequest;
        private System.Windows.Forms.Button btnStressTest;
        private System.Windows.Forms.Button btnExpor2CSV;
    }
}
