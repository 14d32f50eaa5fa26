namespace velritix
{
    partial class SILForm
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.dataGridSIL = new System.Windows.Forms.DataGridView();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblTotalSymbol = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblCatalogId = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblLastUpdate = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkboxDescription = new System.Windows.Forms.CheckBox();
            this.chkboxAssetClass = new System.Windows.Forms.CheckBox();
            this.chkboxExchangeID = new System.Windows.Forms.CheckBox();
            this.chkboxSymbolName = new System.Windows.Forms.CheckBox();
            this.btnFind = new System.Windows.Forms.Button();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkboxSET = new System.Windows.Forms.CheckBox();
            this.chkboxTFEX = new System.Windows.Forms.CheckBox();
            this.chkboxMAI = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.chkboxTradable = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.chkboxSET100 = new System.Windows.Forms.CheckBox();
            this.chkboxSETCLMV = new System.Windows.Forms.CheckBox();
            this.chkboxSET50 = new System.Windows.Forms.CheckBox();
            this.chkboxSSET = new System.Windows.Forms.CheckBox();
            this.chkboxSETWB = new System.Windows.Forms.CheckBox();
            this.chkboxSETESG = new System.Windows.Forms.CheckBox();
            this.chkboxSETHD = new System.Windows.Forms.CheckBox();
            this.btnExport2CSV = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSIL)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(882, 469);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.dataGridSIL);
            this.groupBox3.Controls.Add(this.statusStrip1);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(3, 119);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(876, 347);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Symbol";
            // 
            // dataGridSIL
            // 
            this.dataGridSIL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridSIL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridSIL.Location = new System.Drawing.Point(3, 16);
            this.dataGridSIL.Name = "dataGridSIL";
            this.dataGridSIL.ReadOnly = true;
            this.dataGridSIL.Size = new System.Drawing.Size(870, 306);
            this.dataGridSIL.TabIndex = 1;
            this.dataGridSIL.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dataGridSIL_DataBindingComplete);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTotalSymbol,
            this.lblCatalogId,
            this.lblLastUpdate});
            this.statusStrip1.Location = new System.Drawing.Point(3, 322);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(870, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblTotalSymbol
            // 
            this.lblTotalSymbol.Name = "lblTotalSymbol";
            this.lblTotalSymbol.Size = new System.Drawing.Size(22, 17);
            this.lblTotalSymbol.Text = "---";
            // 
            // lblCatalogId
            // 
            this.lblCatalogId.Name = "lblCatalogId";
            this.lblCatalogId.Size = new System.Drawing.Size(22, 17);
            this.lblCatalogId.Text = "---";
            // 
            // lblLastUpdate
            // 
            this.lblLastUpdate.Name = "lblLastUpdate";
            this.lblLastUpdate.Size = new System.Drawing.Size(22, 17);
            this.lblLastUpdate.Text = "---";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnExport2CSV);
            this.groupBox2.Controls.Add(this.groupBox6);
            this.groupBox2.Controls.Add(this.groupBox4);
            this.groupBox2.Controls.Add(this.chkboxDescription);
            this.groupBox2.Controls.Add(this.chkboxAssetClass);
            this.groupBox2.Controls.Add(this.chkboxExchangeID);
            this.groupBox2.Controls.Add(this.chkboxSymbolName);
            this.groupBox2.Controls.Add(this.btnFind);
            this.groupBox2.Controls.Add(this.txtFind);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(3, 16);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(876, 103);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Find";
            // 
            // chkboxDescription
            // 
            this.chkboxDescription.AutoSize = true;
            this.chkboxDescription.Checked = true;
            this.chkboxDescription.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkboxDescription.Location = new System.Drawing.Point(266, 46);
            this.chkboxDescription.Name = "chkboxDescription";
            this.chkboxDescription.Size = new System.Drawing.Size(79, 17);
            this.chkboxDescription.TabIndex = 6;
            this.chkboxDescription.Text = "Description";
            this.chkboxDescription.UseVisualStyleBackColor = true;
            // 
            // chkboxAssetClass
            // 
            this.chkboxAssetClass.AutoSize = true;
            this.chkboxAssetClass.Checked = true;
            this.chkboxAssetClass.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkboxAssetClass.Location = new System.Drawing.Point(192, 46);
            this.chkboxAssetClass.Name = "chkboxAssetClass";
            this.chkboxAssetClass.Size = new System.Drawing.Size(77, 17);
            this.chkboxAssetClass.TabIndex = 5;
            this.chkboxAssetClass.Text = "AssetClass";
            this.chkboxAssetClass.UseVisualStyleBackColor = true;
            // 
            // chkboxExchangeID
            // 
            this.chkboxExchangeID.AutoSize = true;
            this.chkboxExchangeID.Checked = true;
            this.chkboxExchangeID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkboxExchangeID.Location = new System.Drawing.Point(104, 46);
            this.chkboxExchangeID.Name = "chkboxExchangeID";
            this.chkboxExchangeID.Size = new System.Drawing.Size(85, 17);
            this.chkboxExchangeID.TabIndex = 4;
            this.chkboxExchangeID.Text = "ExchangeID";
            this.chkboxExchangeID.UseVisualStyleBackColor = true;
            // 
            // chkboxSymbolName
            // 
            this.chkboxSymbolName.AutoSize = true;
            this.chkboxSymbolName.Checked = true;
            this.chkboxSymbolName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkboxSymbolName.Location = new System.Drawing.Point(10, 47);
            this.chkboxSymbolName.Name = "chkboxSymbolName";
            this.chkboxSymbolName.Size = new System.Drawing.Size(88, 17);
            this.chkboxSymbolName.TabIndex = 3;
            this.chkboxSymbolName.Text = "SymbolName";
            this.chkboxSymbolName.UseVisualStyleBackColor = true;
            // 
            // btnFind
            // 
            this.btnFind.Location = new System.Drawing.Point(266, 20);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 23);
            this.btnFind.TabIndex = 1;
            this.btnFind.Text = "Find";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // txtFind
            // 
            this.txtFind.Location = new System.Drawing.Point(3, 20);
            this.txtFind.Name = "txtFind";
            this.txtFind.Size = new System.Drawing.Size(257, 20);
            this.txtFind.TabIndex = 0;
            this.txtFind.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFind_KeyPress);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.chkboxMAI);
            this.groupBox4.Controls.Add(this.chkboxTFEX);
            this.groupBox4.Controls.Add(this.chkboxSET);
            this.groupBox4.Location = new System.Drawing.Point(359, 9);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(174, 88);
            this.groupBox4.TabIndex = 7;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Exchange";
            // 
            // chkboxSET
            // 
            this.chkboxSET.AutoSize = true;
            this.chkboxSET.Location = new System.Drawing.Point(18, 17);
            this.chkboxSET.Name = "chkboxSET";
            this.chkboxSET.Size = new System.Drawing.Size(47, 17);
            this.chkboxSET.TabIndex = 0;
            this.chkboxSET.Text = "SET";
            this.chkboxSET.UseVisualStyleBackColor = true;
            // 
            // chkboxTFEX
            // 
            this.chkboxTFEX.AutoSize = true;
            this.chkboxTFEX.Location = new System.Drawing.Point(122, 17);
            this.chkboxTFEX.Name = "chkboxTFEX";
            this.chkboxTFEX.Size = new System.Drawing.Size(53, 17);
            this.chkboxTFEX.TabIndex = 1;
            this.chkboxTFEX.Text = "TFEX";
            this.chkboxTFEX.UseVisualStyleBackColor = true;
            // 
            // chkboxMAI
            // 
            this.chkboxMAI.AutoSize = true;
            this.chkboxMAI.Location = new System.Drawing.Point(69, 17);
            this.chkboxMAI.Name = "chkboxMAI";
            this.chkboxMAI.Size = new System.Drawing.Size(42, 17);
            this.chkboxMAI.TabIndex = 2;
            this.chkboxMAI.Text = "mai";
            this.chkboxMAI.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.chkboxTradable);
            this.groupBox5.Location = new System.Drawing.Point(6, 40);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(91, 43);
            this.groupBox5.TabIndex = 8;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Tradable";
            // 
            // chkboxTradable
            // 
            this.chkboxTradable.AutoSize = true;
            this.chkboxTradable.Location = new System.Drawing.Point(18, 17);
            this.chkboxTradable.Name = "chkboxTradable";
            this.chkboxTradable.Size = new System.Drawing.Size(68, 17);
            this.chkboxTradable.TabIndex = 0;
            this.chkboxTradable.Text = "Tradable";
            this.chkboxTradable.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.chkboxSSET);
            this.groupBox6.Controls.Add(this.chkboxSETWB);
            this.groupBox6.Controls.Add(this.chkboxSETESG);
            this.groupBox6.Controls.Add(this.chkboxSETHD);
            this.groupBox6.Controls.Add(this.chkboxSET100);
            this.groupBox6.Controls.Add(this.chkboxSETCLMV);
            this.groupBox6.Controls.Add(this.chkboxSET50);
            this.groupBox6.Location = new System.Drawing.Point(539, 9);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(232, 88);
            this.groupBox6.TabIndex = 8;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Index";
            // 
            // chkboxSET100
            // 
            this.chkboxSET100.AutoSize = true;
            this.chkboxSET100.Location = new System.Drawing.Point(77, 18);
            this.chkboxSET100.Name = "chkboxSET100";
            this.chkboxSET100.Size = new System.Drawing.Size(65, 17);
            this.chkboxSET100.TabIndex = 2;
            this.chkboxSET100.Text = "SET100";
            this.chkboxSET100.UseVisualStyleBackColor = true;
            // 
            // chkboxSETCLMV
            // 
            this.chkboxSETCLMV.AutoSize = true;
            this.chkboxSETCLMV.Location = new System.Drawing.Point(147, 18);
            this.chkboxSETCLMV.Name = "chkboxSETCLMV";
            this.chkboxSETCLMV.Size = new System.Drawing.Size(76, 17);
            this.chkboxSETCLMV.TabIndex = 1;
            this.chkboxSETCLMV.Text = "SETCLMV";
            this.chkboxSETCLMV.UseVisualStyleBackColor = true;
            // 
            // chkboxSET50
            // 
            this.chkboxSET50.AutoSize = true;
            this.chkboxSET50.Location = new System.Drawing.Point(18, 17);
            this.chkboxSET50.Name = "chkboxSET50";
            this.chkboxSET50.Size = new System.Drawing.Size(59, 17);
            this.chkboxSET50.TabIndex = 0;
            this.chkboxSET50.Text = "SET50";
            this.chkboxSET50.UseVisualStyleBackColor = true;
            // 
            // chkboxSSET
            // 
            this.chkboxSSET.AutoSize = true;
            this.chkboxSSET.Location = new System.Drawing.Point(18, 66);
            this.chkboxSSET.Name = "chkboxSSET";
            this.chkboxSSET.Size = new System.Drawing.Size(54, 17);
            this.chkboxSSET.TabIndex = 6;
            this.chkboxSSET.Text = "SSET";
            this.chkboxSSET.UseVisualStyleBackColor = true;
            // 
            // chkboxSETWB
            // 
            this.chkboxSETWB.AutoSize = true;
            this.chkboxSETWB.Location = new System.Drawing.Point(147, 41);
            this.chkboxSETWB.Name = "chkboxSETWB";
            this.chkboxSETWB.Size = new System.Drawing.Size(65, 17);
            this.chkboxSETWB.TabIndex = 5;
            this.chkboxSETWB.Text = "SETWB";
            this.chkboxSETWB.UseVisualStyleBackColor = true;
            // 
            // chkboxSETESG
            // 
            this.chkboxSETESG.AutoSize = true;
            this.chkboxSETESG.Location = new System.Drawing.Point(77, 41);
            this.chkboxSETESG.Name = "chkboxSETESG";
            this.chkboxSETESG.Size = new System.Drawing.Size(72, 17);
            this.chkboxSETESG.TabIndex = 4;
            this.chkboxSETESG.Text = "SETESG";
            this.chkboxSETESG.UseVisualStyleBackColor = true;
            // 
            // chkboxSETHD
            // 
            this.chkboxSETHD.AutoSize = true;
            this.chkboxSETHD.Location = new System.Drawing.Point(18, 41);
            this.chkboxSETHD.Name = "chkboxSETHD";
            this.chkboxSETHD.Size = new System.Drawing.Size(63, 17);
            this.chkboxSETHD.TabIndex = 3;
            this.chkboxSETHD.Text = "SETHD";
            this.chkboxSETHD.UseVisualStyleBackColor = true;
            // 
            // btnExport2CSV
            // 
            this.btnExport2CSV.Location = new System.Drawing.Point(266, 73);
            this.btnExport2CSV.Name = "btnExport2CSV";
            this.btnExport2CSV.Size = new System.Drawing.Size(75, 23);
            this.btnExport2CSV.TabIndex = 9;
            this.btnExport2CSV.Text = "Export2CSV";
            this.btnExport2CSV.UseVisualStyleBackColor = true;
            this.btnExport2CSV.Click += new System.EventHandler(this.btnExport2CSV_Click);
            // 
            // SILForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(882, 469);
            this.Controls.Add(this.groupBox1);
            this.Name = "SILForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SIL Cache Information";
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSIL)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.StatusStrip statusStrip1;
        public System.Windows.Forms.DataGridView dataGridSIL;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.ToolStripStatusLabel lblTotalSymbol;
        public System.Windows.Forms.ToolStripStatusLabel lblLastUpdate;
        private System.Windows.Forms.Button btnFind;
        private System.Windows.Forms.TextBox txtFind;
        public System.Windows.Forms.ToolStripStatusLabel lblCatalogId;
        private System.Windows.Forms.CheckBox chkboxAssetClass;
        private System.Windows.Forms.CheckBox chkboxExchangeID;
        private System.Windows.Forms.CheckBox chkboxSymbolName;
        private System.Windows.Forms.CheckBox chkboxDescription;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox chkboxMAI;
        private System.Windows.Forms.CheckBox chkboxTFEX;
        private System.Windows.Forms.CheckBox chkboxSET;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox chkboxTradable;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox chkboxSET100;
        private System.Windows.Forms.CheckBox chkboxSETCLMV;
        private System.Windows.Forms.CheckBox chkboxSET50;
        private System.Windows.Forms.CheckBox chkboxSSET;
        private System.Windows.Forms.CheckBox chkboxSETWB;
        private System.Windows.Forms.CheckBox chkboxSETESG;
        private System.Windows.Forms.CheckBox chkboxSETHD;
        private System.Windows.Forms.Button btnExport2CSV;
    }
}
