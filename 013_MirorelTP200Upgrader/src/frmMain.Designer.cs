#pragma warning disable 1591

namespace Mirorel.TP200.Upgrader
{
    partial class frmMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cbxLanguages = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.cmbDrivers = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblTotal = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSelected = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblUpgraded = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.col_enabled = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.col_name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_currentversion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_newversion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_publishtime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_progress = new System.Windows.Forms.DataGridViewImageColumn();
            this.col_status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ckbAll = new System.Windows.Forms.CheckBox();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.cbxLanguages,
            this.toolStripLabel2,
            this.toolStripLabel3,
            this.cmbDrivers,
            this.toolStripSeparator1,
            this.toolStripButton2,
            this.toolStripButton1,
            this.toolStripSeparator2,
            this.toolStripSplitButton1});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // cbxLanguages
            // 
            this.cbxLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxLanguages, "cbxLanguages");
            this.cbxLanguages.Name = "cbxLanguages";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            this.toolStripLabel2.ForeColor = System.Drawing.Color.Red;
            this.toolStripLabel2.Name = "toolStripLabel2";
            // 
            // toolStripLabel3
            // 
            resources.ApplyResources(this.toolStripLabel3, "toolStripLabel3");
            this.toolStripLabel3.Name = "toolStripLabel3";
            // 
            // cmbDrivers
            // 
            this.cmbDrivers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbDrivers, "cmbDrivers");
            this.cmbDrivers.Name = "cmbDrivers";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton2
            // 
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Image = global::Mirorel.TP200.Upgrader.Properties.Resources.table_refresh2;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripButton1
            // 
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Image = global::Mirorel.TP200.Upgrader.Properties.Resources.update;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem});
            resources.ApplyResources(this.toolStripSplitButton1, "toolStripSplitButton1");
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // unselectAllToolStripMenuItem
            // 
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblTotal,
            this.lblSelected,
            this.lblUpgraded,
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel4});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // lblTotal
            // 
            resources.ApplyResources(this.lblTotal, "lblTotal");
            this.lblTotal.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.lblTotal.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.lblTotal.Name = "lblTotal";
            // 
            // lblSelected
            // 
            resources.ApplyResources(this.lblSelected, "lblSelected");
            this.lblSelected.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.lblSelected.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.lblSelected.Name = "lblSelected";
            // 
            // lblUpgraded
            // 
            resources.ApplyResources(this.lblUpgraded, "lblUpgraded");
            this.lblUpgraded.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.lblUpgraded.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.lblUpgraded.Name = "lblUpgraded";
            // 
            // toolStripStatusLabel1
            // 
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabel1.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            // 
            // toolStripStatusLabel4
            // 
            resources.ApplyResources(this.toolStripStatusLabel4, "toolStripStatusLabel4");
            this.toolStripStatusLabel4.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabel4.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_enabled,
            this.col_name,
            this.col_currentversion,
            this.col_newversion,
            this.col_publishtime,
            this.col_progress,
            this.col_status});
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dataGridView1_RowPostPaint);
            this.dataGridView1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridView1_Scroll);
            // 
            // col_enabled
            // 
            this.col_enabled.DataPropertyName = "Selected";
            this.col_enabled.Frozen = true;
            resources.ApplyResources(this.col_enabled, "col_enabled");
            this.col_enabled.Name = "col_enabled";
            this.col_enabled.ReadOnly = true;
            this.col_enabled.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // col_name
            // 
            this.col_name.DataPropertyName = "DisplayName";
            resources.ApplyResources(this.col_name, "col_name");
            this.col_name.Name = "col_name";
            this.col_name.ReadOnly = true;
            // 
            // col_currentversion
            // 
            this.col_currentversion.DataPropertyName = "CurrentVersion";
            resources.ApplyResources(this.col_currentversion, "col_currentversion");
            this.col_currentversion.Name = "col_currentversion";
            this.col_currentversion.ReadOnly = true;
            // 
            // col_newversion
            // 
            this.col_newversion.DataPropertyName = "NewVersion";
            resources.ApplyResources(this.col_newversion, "col_newversion");
            this.col_newversion.Name = "col_newversion";
            this.col_newversion.ReadOnly = true;
            // 
            // col_publishtime
            // 
            this.col_publishtime.DataPropertyName = "PublishTime";
            resources.ApplyResources(this.col_publishtime, "col_publishtime");
            this.col_publishtime.Name = "col_publishtime";
            this.col_publishtime.ReadOnly = true;
            this.col_publishtime.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // col_progress
            // 
            this.col_progress.DataPropertyName = "ProgressImage";
            resources.ApplyResources(this.col_progress, "col_progress");
            this.col_progress.Name = "col_progress";
            this.col_progress.ReadOnly = true;
            // 
            // col_status
            // 
            this.col_status.DataPropertyName = "Status";
            resources.ApplyResources(this.col_status, "col_status");
            this.col_status.Name = "col_status";
            this.col_status.ReadOnly = true;
            // 
            // ckbAll
            // 
            resources.ApplyResources(this.ckbAll, "ckbAll");
            this.ckbAll.Name = "ckbAll";
            this.ckbAll.UseVisualStyleBackColor = true;
            this.ckbAll.Click += new System.EventHandler(this.ckbAll_CheckedChanged);
            // 
            // frmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ckbAll);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.dataGridView1);
            this.Name = "frmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.frmMain_Scroll);
            this.SizeChanged += new System.EventHandler(this.frmMain_SizeChanged);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
#pragma warning restore
