namespace velritix.AAA
{
    partial class AutoAAAPermissionForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoAAAPermissionForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lsvAAAPermission = new System.Windows.Forms.ListView();
            this.AddOrDeleteKeyCol = new System.Windows.Forms.ColumnHeader();
            this.featureNamecol = new System.Windows.Forms.ColumnHeader();
            this.flagCol = new System.Windows.Forms.ColumnHeader();
            this.desciptionCol = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnGetAAAKey = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSaveAAAKey = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddAAAKey = new System.Windows.Forms.ToolStripButton();
            this.btnUpdateAAAKey = new System.Windows.Forms.ToolStripButton();
            this.btnDeleteAAAKey = new System.Windows.Forms.ToolStripButton();
            this.groupBox1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lsvAAAPermission);
            this.groupBox1.Controls.Add(this.toolStrip1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(742, 314);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // lsvAAAPermission
            // 
            this.lsvAAAPermission.CheckBoxes = true;
            this.lsvAAAPermission.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.AddOrDeleteKeyCol,
            this.featureNamecol,
            this.flagCol,
            this.desciptionCol});
            this.lsvAAAPermission.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lsvAAAPermission.FullRowSelect = true;
            this.lsvAAAPermission.Location = new System.Drawing.Point(3, 41);
            this.lsvAAAPermission.Name = "lsvAAAPermission";
            this.lsvAAAPermission.Size = new System.Drawing.Size(736, 270);
            this.lsvAAAPermission.TabIndex = 1;
            this.lsvAAAPermission.UseCompatibleStateImageBehavior = false;
            this.lsvAAAPermission.View = System.Windows.Forms.View.Details;
            this.lsvAAAPermission.DoubleClick += new System.EventHandler(this.lsvAAAPermission_DoubleClick);
            // 
            // AddOrDeleteKeyCol
            // 
            this.AddOrDeleteKeyCol.Text = "Add/Remove from Session";
            this.AddOrDeleteKeyCol.Width = 144;
            // 
            // featureNamecol
            // 
            this.featureNamecol.Text = "Feature Name";
            this.featureNamecol.Width = 185;
            // 
            // flagCol
            // 
            this.flagCol.Text = "Flag";
            this.flagCol.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.flagCol.Width = 88;
            // 
            // desciptionCol
            // 
            this.desciptionCol.Text = "Description";
            this.desciptionCol.Width = 500;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGetAAAKey,
            this.toolStripSeparator1,
            this.btnSaveAAAKey,
            this.toolStripSeparator2,
            this.btnAddAAAKey,
            this.btnUpdateAAAKey,
            this.btnDeleteAAAKey});
            this.toolStrip1.Location = new System.Drawing.Point(3, 16);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(736, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnGetAAAKey
            // 
            this.btnGetAAAKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnGetAAAKey.Image = ((System.Drawing.Image)(resources.GetObject("btnGetAAAKey.Image")));
            this.btnGetAAAKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGetAAAKey.Name = "btnGetAAAKey";
            this.btnGetAAAKey.Size = new System.Drawing.Size(29, 22);
            this.btnGetAAAKey.Text = "Get";
            this.btnGetAAAKey.Click += new System.EventHandler(this.btnGetAAAKey_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnSaveAAAKey
            // 
            this.btnSaveAAAKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSaveAAAKey.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveAAAKey.Image")));
            this.btnSaveAAAKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveAAAKey.Name = "btnSaveAAAKey";
            this.btnSaveAAAKey.Size = new System.Drawing.Size(35, 22);
            this.btnSaveAAAKey.Text = "Save";
            this.btnSaveAAAKey.Click += new System.EventHandler(this.btnSaveAAAKey_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAddAAAKey
            // 
            this.btnAddAAAKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAddAAAKey.Image = ((System.Drawing.Image)(resources.GetObject("btnAddAAAKey.Image")));
            this.btnAddAAAKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddAAAKey.Name = "btnAddAAAKey";
            this.btnAddAAAKey.Size = new System.Drawing.Size(33, 22);
            this.btnAddAAAKey.Text = "Add";
            this.btnAddAAAKey.Click += new System.EventHandler(this.btnAddAAAKey_Click);
            // 
            // btnUpdateAAAKey
            // 
            this.btnUpdateAAAKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnUpdateAAAKey.Image = ((System.Drawing.Image)(resources.GetObject("btnUpdateAAAKey.Image")));
            this.btnUpdateAAAKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpdateAAAKey.Name = "btnUpdateAAAKey";
            this.btnUpdateAAAKey.Size = new System.Drawing.Size(49, 22);
            this.btnUpdateAAAKey.Text = "Update";
            this.btnUpdateAAAKey.Click += new System.EventHandler(this.btnUpdateAAAKey_Click);
            // 
            // btnDeleteAAAKey
            // 
            this.btnDeleteAAAKey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDeleteAAAKey.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteAAAKey.Image")));
            this.btnDeleteAAAKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeleteAAAKey.Name = "btnDeleteAAAKey";
            this.btnDeleteAAAKey.Size = new System.Drawing.Size(44, 22);
            this.btnDeleteAAAKey.Text = "Delete";
            this.btnDeleteAAAKey.Click += new System.EventHandler(this.btnDeleteAAAKey_Click);
            // 
            // AutoAAAPermissionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(742, 314);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AutoAAAPermissionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Auto assign AAA permission";
            this.Load += new System.EventHandler(this.AutoAAAPermissionForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnGetAAAKey;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnAddAAAKey;
        private System.Windows.Forms.ToolStripButton btnDeleteAAAKey;
        private System.Windows.Forms.ListView lsvAAAPermission;
        private System.Windows.Forms.ColumnHeader featureNamecol;
        private System.Windows.Forms.ColumnHeader flagCol;
        private System.Windows.Forms.ColumnHeader desciptionCol;
        private System.Windows.Forms.ToolStripButton btnUpdateAAAKey;
        private System.Windows.Forms.ColumnHeader AddOrDeleteKeyCol;
        private System.Windows.Forms.ToolStripButton btnSaveAAAKey;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

    }
}
