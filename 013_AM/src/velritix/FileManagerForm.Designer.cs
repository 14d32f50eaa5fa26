namespace velritix
{
    partial class FileManagerForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileManagerForm));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tvClientData = new System.Windows.Forms.TreeView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnRefreshFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCreateDir = new System.Windows.Forms.ToolStripButton();
            this.btnViewFile = new System.Windows.Forms.ToolStripButton();
            this.btnDownloadFile = new System.Windows.Forms.ToolStripButton();
            this.btnUploadFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnRenameFile = new System.Windows.Forms.ToolStripButton();
            this.btnDeleteFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnFileInfo = new System.Windows.Forms.ToolStripButton();
            this.btnFind = new System.Windows.Forms.ToolStripButton();
            this.myImageList = new System.Windows.Forms.ImageList(this.components);
            this.ofd = new System.Windows.Forms.OpenFileDialog();
            this.sfd = new System.Windows.Forms.SaveFileDialog();
            this.groupBox2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tvClientData);
            this.groupBox2.Controls.Add(this.toolStrip1);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(773, 529);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // tvClientData
            // 
            this.tvClientData.AccessibleName = "DataDir";
            this.tvClientData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvClientData.Location = new System.Drawing.Point(3, 41);
            this.tvClientData.Name = "tvClientData";
            this.tvClientData.Size = new System.Drawing.Size(767, 485);
            this.tvClientData.TabIndex = 4;
            this.tvClientData.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvClientData_AfterSelect);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefreshFile,
            this.toolStripSeparator3,
            this.btnCreateDir,
            this.btnViewFile,
            this.btnDownloadFile,
            this.btnUploadFile,
            this.toolStripSeparator1,
            this.btnRenameFile,
            this.btnDeleteFile,
            this.toolStripSeparator2,
            this.btnFileInfo,
            this.btnFind});
            this.toolStrip1.Location = new System.Drawing.Point(3, 16);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(767, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "File Info";
            // 
            // btnRefreshFile
            // 
            this.btnRefreshFile.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshFile.Image")));
            this.btnRefreshFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefreshFile.Name = "btnRefreshFile";
            this.btnRefreshFile.Size = new System.Drawing.Size(66, 22);
            this.btnRefreshFile.Text = "Refresh";
            this.btnRefreshFile.Click += new System.EventHandler(this.btnRefreshFile_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCreateDir
            // 
            this.btnCreateDir.Image = ((System.Drawing.Image)(resources.GetObject("btnCreateDir.Image")));
            this.btnCreateDir.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCreateDir.Name = "btnCreateDir";
            this.btnCreateDir.Size = new System.Drawing.Size(79, 22);
            this.btnCreateDir.Text = "Create Dir";
            this.btnCreateDir.Click += new System.EventHandler(this.btnCreateDir_Click);
            // 
            // btnViewFile
            // 
            this.btnViewFile.Image = ((System.Drawing.Image)(resources.GetObject("btnViewFile.Image")));
            this.btnViewFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnViewFile.Name = "btnViewFile";
            this.btnViewFile.Size = new System.Drawing.Size(52, 22);
            this.btnViewFile.Text = "View";
            this.btnViewFile.Click += new System.EventHandler(this.btnViewFile_Click);
            // 
            // btnDownloadFile
            // 
            this.btnDownloadFile.Image = ((System.Drawing.Image)(resources.GetObject("btnDownloadFile.Image")));
            this.btnDownloadFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDownloadFile.Name = "btnDownloadFile";
            this.btnDownloadFile.Size = new System.Drawing.Size(81, 22);
            this.btnDownloadFile.Text = "Download";
            this.btnDownloadFile.Click += new System.EventHandler(this.btnDownloadFile_Click);
            // 
            // btnUploadFile
            // 
            this.btnUploadFile.Image = ((System.Drawing.Image)(resources.GetObject("btnUploadFile.Image")));
            this.btnUploadFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUploadFile.Name = "btnUploadFile";
            this.btnUploadFile.Size = new System.Drawing.Size(65, 22);
            this.btnUploadFile.Text = "Upload";
            this.btnUploadFile.Click += new System.EventHandler(this.btnUploadFile_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnRenameFile
            // 
            this.btnRenameFile.Image = ((System.Drawing.Image)(resources.GetObject("btnRenameFile.Image")));
            this.btnRenameFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRenameFile.Name = "btnRenameFile";
            this.btnRenameFile.Size = new System.Drawing.Size(70, 22);
            this.btnRenameFile.Text = "Rename";
            this.btnRenameFile.Click += new System.EventHandler(this.btnRenameFile_Click);
            // 
            // btnDeleteFile
            // 
            this.btnDeleteFile.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteFile.Image")));
            this.btnDeleteFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeleteFile.Name = "btnDeleteFile";
            this.btnDeleteFile.Size = new System.Drawing.Size(60, 22);
            this.btnDeleteFile.Text = "Delete";
            this.btnDeleteFile.Click += new System.EventHandler(this.btnDeleteFile_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnFileInfo
            // 
            this.btnFileInfo.Image = ((System.Drawing.Image)(resources.GetObject("btnFileInfo.Image")));
            this.btnFileInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFileInfo.Name = "btnFileInfo";
            this.btnFileInfo.Size = new System.Drawing.Size(69, 22);
            this.btnFileInfo.Text = "File Info";
            this.btnFileInfo.Click += new System.EventHandler(this.btnFileInfo_Click);
            // 
            // btnFind
            // 
            this.btnFind.Image = ((System.Drawing.Image)(resources.GetObject("btnFind.Image")));
            this.btnFind.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(50, 22);
            this.btnFind.Text = "Find";
            this.btnFind.Visible = false;
            this.btnFind.Click += new System.EventHandler(this.btnWildCard_Click);
            // 
            // myImageList
            // 
            this.myImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("myImageList.ImageStream")));
            // The list's art is not in the tree (and Mono cannot write an image stream to the .resx): two blank images stand for it.
            if (this.myImageList.Images.Count == 0) this.myImageList.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
            this.myImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.myImageList.Images.SetKeyName(0, "file.png");
            this.myImageList.Images.SetKeyName(1, "folder.png");
            // 
            // FileManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(773, 529);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FileManagerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "File manager";
            this.Load += new System.EventHandler(this.FileManagerForm_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TreeView tvClientData;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnRefreshFile;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnCreateDir;
        private System.Windows.Forms.ToolStripButton btnViewFile;
        private System.Windows.Forms.ToolStripButton btnUploadFile;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnRenameFile;
        private System.Windows.Forms.ToolStripButton btnDeleteFile;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnFileInfo;
        private System.Windows.Forms.ToolStripButton btnFind;
        private System.Windows.Forms.ImageList myImageList;
        private System.Windows.Forms.OpenFileDialog ofd;
        private System.Windows.Forms.ToolStripButton btnDownloadFile;
        private System.Windows.Forms.SaveFileDialog sfd;
    }
}
