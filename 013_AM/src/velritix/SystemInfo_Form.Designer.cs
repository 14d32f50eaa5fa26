namespace velritix {
    partial class SystemInfo_Form {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private static readonly string[] SizeSuffixes =
                { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInfo_Form));
            this.tabSystemInfoCol = new System.Windows.Forms.TabControl();
            this.tabSystemInfo = new System.Windows.Forms.TabPage();
            this.txtSystemInfo = new System.Windows.Forms.TextBox();
            this.tabCPU = new System.Windows.Forms.TabPage();
            this.txtCPU = new System.Windows.Forms.TextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnSaveToDisk = new System.Windows.Forms.ToolStripButton();
            this.btnCopyToClipboard = new System.Windows.Forms.ToolStripButton();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnBrowseApplicationPath = new System.Windows.Forms.ToolStripButton();
            this.tabMemory = new System.Windows.Forms.TabPage();
            this.txtMemory = new System.Windows.Forms.TextBox();
            this.tabSystemInfoCol.SuspendLayout();
            this.tabSystemInfo.SuspendLayout();
            this.tabCPU.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tabMemory.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSystemInfoCol
            // 
            this.tabSystemInfoCol.Controls.Add(this.tabSystemInfo);
            this.tabSystemInfoCol.Controls.Add(this.tabCPU);
            this.tabSystemInfoCol.Controls.Add(this.tabMemory);
            this.tabSystemInfoCol.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabSystemInfoCol.Location = new System.Drawing.Point(0, 25);
            this.tabSystemInfoCol.Name = "tabSystemInfoCol";
            this.tabSystemInfoCol.SelectedIndex = 0;
            this.tabSystemInfoCol.Size = new System.Drawing.Size(401, 357);
            this.tabSystemInfoCol.TabIndex = 0;
            // 
            // tabSystemInfo
            // 
            this.tabSystemInfo.Controls.Add(this.txtSystemInfo);
            this.tabSystemInfo.Location = new System.Drawing.Point(4, 22);
            this.tabSystemInfo.Name = "tabSystemInfo";
            this.tabSystemInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabSystemInfo.Size = new System.Drawing.Size(393, 331);
            this.tabSystemInfo.TabIndex = 0;
            this.tabSystemInfo.Text = "System";
            this.tabSystemInfo.UseVisualStyleBackColor = true;
            // 
            // txtSystemInfo
            // 
            this.txtSystemInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSystemInfo.Location = new System.Drawing.Point(3, 3);
            this.txtSystemInfo.Multiline = true;
            this.txtSystemInfo.Name = "txtSystemInfo";
            this.txtSystemInfo.ReadOnly = true;
            this.txtSystemInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSystemInfo.Size = new System.Drawing.Size(387, 325);
            this.txtSystemInfo.TabIndex = 0;
            this.txtSystemInfo.Text = "Loading ...";
            // 
            // tabCPU
            // 
            this.tabCPU.Controls.Add(this.txtCPU);
            this.tabCPU.Location = new System.Drawing.Point(4, 22);
            this.tabCPU.Name = "tabCPU";
            this.tabCPU.Size = new System.Drawing.Size(393, 331);
            this.tabCPU.TabIndex = 2;
            this.tabCPU.Text = "CPU";
            this.tabCPU.UseVisualStyleBackColor = true;
            // 
            // txtCPU
            // 
            this.txtCPU.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCPU.Location = new System.Drawing.Point(0, 0);
            this.txtCPU.Multiline = true;
            this.txtCPU.Name = "txtCPU";
            this.txtCPU.ReadOnly = true;
            this.txtCPU.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCPU.Size = new System.Drawing.Size(393, 331);
            this.txtCPU.TabIndex = 1;
            this.txtCPU.Text = "Loading ...";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCopyToClipboard,
            this.btnSaveToDisk,
            this.toolStripSeparator1,
            this.btnBrowseApplicationPath});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(401, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnSaveToDisk
            // 
            this.btnSaveToDisk.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSaveToDisk.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveToDisk.Image")));
            this.btnSaveToDisk.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveToDisk.Name = "btnSaveToDisk";
            this.btnSaveToDisk.Size = new System.Drawing.Size(74, 22);
            this.btnSaveToDisk.Text = "Save to Disk";
            this.btnSaveToDisk.Click += new System.EventHandler(this.btnSaveToDisk_Click);
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnCopyToClipboard.Image = ((System.Drawing.Image)(resources.GetObject("btnCopyToClipboard.Image")));
            this.btnCopyToClipboard.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new System.Drawing.Size(108, 22);
            this.btnCopyToClipboard.Text = "Copy to Clipboard";
            this.btnCopyToClipboard.Click += new System.EventHandler(this.btnCopyToClipboard_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "txt files (*.txt)|*.txt";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnBrowseApplicationPath
            // 
            this.btnBrowseApplicationPath.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnBrowseApplicationPath.Image = ((System.Drawing.Image)(resources.GetObject("btnBrowseApplicationPath.Image")));
            this.btnBrowseApplicationPath.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBrowseApplicationPath.Name = "btnBrowseApplicationPath";
            this.btnBrowseApplicationPath.Size = new System.Drawing.Size(140, 22);
            this.btnBrowseApplicationPath.Text = "Browse Application Path";
            this.btnBrowseApplicationPath.Click += new System.EventHandler(this.btnBrowseApplicationPath_Click);
            // 
            // tabMemory
            // 
            this.tabMemory.Controls.Add(this.txtMemory);
            this.tabMemory.Location = new System.Drawing.Point(4, 22);
            this.tabMemory.Name = "tabMemory";
            this.tabMemory.Size = new System.Drawing.Size(393, 331);
            this.tabMemory.TabIndex = 3;
            this.tabMemory.Text = "Memory";
            this.tabMemory.UseVisualStyleBackColor = true;
            // 
            // txtMemory
            // 
            this.txtMemory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMemory.Location = new System.Drawing.Point(0, 0);
            this.txtMemory.Multiline = true;
            this.txtMemory.Name = "txtMemory";
            this.txtMemory.ReadOnly = true;
            this.txtMemory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMemory.Size = new System.Drawing.Size(393, 331);
            this.txtMemory.TabIndex = 2;
            this.txtMemory.Text = "Loading ...";
            // 
            // SystemInfo_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(401, 382);
            this.Controls.Add(this.tabSystemInfoCol);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SystemInfo_Form";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "System Information";
            this.Load += new System.EventHandler(this.SystemInfo_Form_Load);
            this.tabSystemInfoCol.ResumeLayout(false);
            this.tabSystemInfo.ResumeLayout(false);
            this.tabSystemInfo.PerformLayout();
            this.tabCPU.ResumeLayout(false);
            this.tabCPU.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabMemory.ResumeLayout(false);
            this.tabMemory.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabSystemInfoCol;
        private System.Windows.Forms.TabPage tabSystemInfo;
        private System.Windows.Forms.TextBox txtSystemInfo;
        private System.Windows.Forms.TabPage tabCPU;
        private System.Windows.Forms.TextBox txtCPU;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnCopyToClipboard;
        private System.Windows.Forms.ToolStripButton btnSaveToDisk;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnBrowseApplicationPath;
        private System.Windows.Forms.TabPage tabMemory;
        private System.Windows.Forms.TextBox txtMemory;
    }
}
