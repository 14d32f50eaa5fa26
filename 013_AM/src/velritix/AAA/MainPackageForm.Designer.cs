namespace velritix.AAA
{
    partial class MainPackageForm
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtMainPackage = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.liteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.liteTradingIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.liteTradingIIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.plusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.proToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCancel);
            this.groupBox1.Controls.Add(this.btnOK);
            this.groupBox1.Controls.Add(this.txtMainPackage);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(302, 87);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Override main package name (Empty value = Not override)";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(221, 52);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(140, 52);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtMainPackage
            // 
            this.txtMainPackage.ContextMenuStrip = this.contextMenuStrip1;
            this.txtMainPackage.Location = new System.Drawing.Point(6, 19);
            this.txtMainPackage.Name = "txtMainPackage";
            this.txtMainPackage.Size = new System.Drawing.Size(290, 20);
            this.txtMainPackage.TabIndex = 0;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.liteToolStripMenuItem,
            this.liteTradingIToolStripMenuItem,
            this.liteTradingIIToolStripMenuItem,
            this.plusToolStripMenuItem,
            this.proToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(154, 136);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(153, 22);
            this.toolStripMenuItem1.Text = "Not set";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem_Click);
            // 
            // lite
            // 
            this.liteToolStripMenuItem.Name = "liteToolStripMenuItem";
            this.liteToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.liteToolStripMenuItem.Text = "Lite";
            this.liteToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem_Click);
            // 
            // liteTradingIToolStripMenuItem
            // 
            this.liteTradingIToolStripMenuItem.Name = "liteTradingIToolStripMenuItem";
            this.liteTradingIToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.liteTradingIToolStripMenuItem.Text = "Lite (Trading I)";
            this.liteTradingIToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem_Click);
            // 
            // liteTradingIIToolStripMenuItem
            // 
            this.liteTradingIIToolStripMenuItem.Name = "liteTradingIIToolStripMenuItem";
            this.liteTradingIIToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.liteTradingIIToolStripMenuItem.Text = "Lite (Trading II)";
            this.liteTradingIIToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem_Click);
            // 
            // plus
            // 
            this.plusToolStripMenuItem.Name = "plusToolStripMenuItem";
            this.plusToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.plusToolStripMenuItem.Text = "Plus";
            this.plusToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem_Click);
            // 
            // pro
            // 
            this.proToolStripMenuItem.Name = "proToolStripMenuItem";
            this.proToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.proToolStripMenuItem.Text = "Pro";
            this.proToolStripMenuItem.Click += new System.EventHandler(this.toolStripMenuItem_Click);
            // 
            // MainPackageForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(302, 87);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MainPackageForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Main Package ";
            this.Load += new System.EventHandler(this.MainPackageForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtMainPackage;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem liteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem liteTradingIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem liteTradingIIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem plusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem proToolStripMenuItem;


    }
}
