/*
 * Shows the upgrade packages available for a removable drive and runs the upgrade of the ones the
 * user ticks. Drive arrival or removal (on Shown and through WndProc) goes to RefreshDriverInfo,
 * which triggers toolStripButton2_Click; that runs RefreshData on a worker thread, which merges
 * the packages read from the drive with the online list and binds the result as the grid's
 * UpgradeData[] DataSource. The Selected and Enabled flags on those items drive the tick column,
 * row painting and the selected count. An upgrade hands that array to an UpgradeManager that
 * reports back through the IUpgradeStatusListener methods, which may run off the UI thread, so the
 * grid and label helpers marshal through Invoke. On load the form also checks for a newer build of
 * itself in the background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mirorel.Enterprise.Localization;
using Mirorel.RPC;
using Mirorel.TP200.Upgrader.Properties;
using DriverInfo = Mirorel.TP200.Upgrader.DiskManager.LocalDriverInfo;
using System.Reflection;

namespace Mirorel.TP200.Upgrader
{
    public partial class frmMain : MultiLanguageSupportForm, IUpgradeStatusListener
    {
        /// <summary>
        /// Created anew for each upgrade run in toolStripButton1_Click; OnUpgradeResult and
        /// FormClosing cancel it.
        /// </summary>
        private UpgradeManager upgradeManager;
        /// <summary>
        /// Updates this application itself; built once in the constructor from the folder of the
        /// running assembly.
        /// </summary>
        private AppUpgrader appupgrader;
        private volatile int upgradeCompletedNum = 0; //升级成功的数量
        /// <summary>
        /// Counts results of either kind; OnUpgradeResult ends the run when it equals
        /// lastSelectedNum.
        /// </summary>
        private volatile int upgradeNum = 0;//已完成升级动作的包的数量
        /// <summary>
        /// Kept in step with lblSelected by UpdateSelectedNumberInfo.
        /// </summary>
        private volatile int selectedNum = 0;
        /// <summary>
        /// Snapshot of selectedNum taken when an upgrade starts, so ticking rows mid-run does not
        /// move the finish line.
        /// </summary>
        private volatile int lastSelectedNum = 0;
        private frmWait waitbox;
        /// <summary>
        /// Summary dialog of the current run; cleared once the last result has been reported.
        /// </summary>
        private frmUpgradeSummary frmSummary;
        /// <summary>
        /// Non-null while the "plug in a device" dialog is open, which stops OnDeviceUnProbe from
        /// opening a second one.
        /// </summary>
        private frmWaitDevicePlugin frmPluginTip;
        public frmMain()
        {
            InitializeComponent();

            // Only the columns defined in InitializeComponent, bound by DataPropertyName, are
            // shown.
            dataGridView1.AutoGenerateColumns = false;
            //适配多国语言 更新下拉框
            List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
            //zh-CN, zh-TW, en, es, fr, pt, de, ru, pl, it
            data.Add(new KeyValuePair<string, string>("zh-CN", "中文简体"));
            data.Add(new KeyValuePair<string, string>("zh-TW", "中文繁體"));
            data.Add(new KeyValuePair<string, string>("en", "English"));
            data.Add(new KeyValuePair<string, string>("es", "Español"));
            data.Add(new KeyValuePair<string, string>("fr", "Français"));
            data.Add(new KeyValuePair<string, string>("pt", "Português"));
            data.Add(new KeyValuePair<string, string>("de", "Deutsch"));
            data.Add(new KeyValuePair<string, string>("ru", "русский"));
            data.Add(new KeyValuePair<string, string>("pl", "Polski"));
            data.Add(new KeyValuePair<string, string>("it", "Italiano"));
            // Mono binds a ToolStripComboBox's DataSource only at the first layout; give both combos the form's BindingContext now.
            this.cbxLanguages.ComboBox.BindingContext = this.BindingContext;
            this.cmbDrivers.ComboBox.BindingContext = this.BindingContext;
            this.cbxLanguages.ComboBox.DataSource = data;
            this.cbxLanguages.ComboBox.DisplayMember = "Value";
            this.cbxLanguages.ComboBox.ValueMember = "Key";
            this.cbxLanguages.SelectedIndexChanged += new EventHandler(cbxLanguages_SelectedIndexChanged);

            try
            {
                // If the stored culture cannot be selected and the assignment throws, the list
                // falls back to English.
                this.cbxLanguages.ComboBox.SelectedValue = Context.Default.Culture; //自动选择
            }
            catch
            {
                this.cbxLanguages.ComboBox.SelectedValue = "en";//选择英语
            }
            this.toolStripStatusLabel1.Text = "V" + AssemblyVersion;

            // The directory of the first module of the running assembly is where AppUpgrader is
            // given to work.
            appupgrader = new AppUpgrader(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName));
        }

        public override void ChangeCulture(string culture)
        {
            base.ChangeCulture(culture);
            this.toolStripStatusLabel1.Text = "V" + AssemblyVersion;
            // Culture changes reload the title from resources, so the model name has to be added
            // again.
            this.FixedTitleModelInfo();
        }
        private void FixedTitleModelInfo() //Set titile
        {
            // Everything after the first ':' is dropped before the model name is appended, so
            // repeated calls do not pile up; for example "Upgrader:Old" becomes "Upgrader:" plus
            // the current model name.
            string[] strs = this.Text.Split(new char[1] { ':' });
            this.Text = strs[0] + ":" + Context.Default.CurrentModel.Name;
        }
        /// <summary>
        /// 程序版本号
        /// </summary>
        public static string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
        /// <summary>
        /// 用来测试的虚拟数据
        /// </summary>
        private UpgradeData[] DummyData()
        {
            // Builds 100 enabled items whose Progress runs from 0 to 99.
            UpgradeData[] items = new UpgradeData[100];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new UpgradeData()
                {
                    Code = "veh" + i,
                    Name = "VEH" + i,
                    Enabled = true,
                    CurrentVersion = "1.0",
                    NewVersion = "1.0",
                    Progress = i,
                    Status = "Downloading..."
                };
            }
            return items;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            if (Context.Default.IsNeedChangeCulture) //Fixed IsNeedChangeCulture
            {
                this.ChangeCulture(Context.Default.Culture);
            }
            else
            {
                this.FixedTitleModelInfo();
            }
            // Called with null arguments just to apply the minimum size and column layout once
            // before the form appears.
            this.frmMain_SizeChanged(null, null);
            // Starts the background self-upgrade check; it does not block loading.
            UpgradeApp();
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Run here rather than in Load so that any modal prompt from OnDeviceUnProbe opens
            // over an already visible main form.
            RefreshDriverInfo();
        }

        private void frmMain_SizeChanged(object sender, EventArgs e)
        {
            // Enforces a minimum form size of 889 by 461 pixels.
            if (this.Width < 889) this.Width = 889;
            if (this.Height < 461)
                this.Height = 461;

            // The name column (index 1) takes all width not used by the row header and the other
            // columns. For example, with a 1000-pixel form, a 40-pixel header and 600 pixels of
            // other columns, layoutW is 640 and the name column gets 1000 - 640 - 25 = 335.
            int layoutW = dataGridView1.RowHeadersWidth;
            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                if (i == 1) continue;
                else layoutW += dataGridView1.Columns[i].Width;
            }
            dataGridView1.Columns[1].Width = this.Width - layoutW - 25;
            // The last status label takes the strip width minus 380 pixels.
            this.toolStripStatusLabel4.Width = statusStrip1.Width - 320 - 60;
            // The grid fills the client height left between the tool strip and the status strip,
            // less 4 pixels.
            dataGridView1.Height = this.ClientSize.Height - this.toolStrip1.Height - this.statusStrip1.Height - 4;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both upgraders are cancelled before logging out; a logout failure is ignored so
            // closing still goes ahead.
            if (upgradeManager != null) upgradeManager.Cancel();
            if (appupgrader != null) appupgrader.Cancel();
            try
            {
                Context.Default.Logout();
            }
            catch { }
        }

        private void cbxLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items are the KeyValuePair entries bound in the constructor; Key is the culture
            // code.
            KeyValuePair<string, string> p = (KeyValuePair<string, string>)cbxLanguages.SelectedItem;
            //更新资源文件内容
            Context.Default.Culture = p.Key;
            // The rest runs only when Context reports the new culture needs applying.
            if (Context.Default.IsNeedChangeCulture) //Fox IsNeedChangeCulture
            {
                // The window state is saved before ChangeCulture and put back afterwards, so the
                // form keeps the state it had.
                FormWindowState wState = this.WindowState;
                this.ChangeCulture(p.Key);
                this.WindowState = wState;
                Context.Default.Store();
                frmMain_SizeChanged(null, null);
                dataGridView1.Focus();
                // Passing null clears the grid and leaves lblTotal as it was; RefreshDriverInfo
                // then reloads the package names in the new language if a drive is present.
                BindDataGridView(this.dataGridView1, null);
                RefreshDriverInfo();
            }
        }

        private void toolStripDropDownButton1_Click(object sender, EventArgs e)
        {

        }

        private void dataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            //绘制行头中的文本，即起到行号的功能

            Rectangle rctHeader = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, dataGridView1.RowHeadersWidth - 4, e.RowBounds.Height);
            // Writes the 1-based row number right-aligned in the row header, in the selection
            // colour when the row is selected.
            TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dataGridView1.RowHeadersDefaultCellStyle.Font, rctHeader,
                dataGridView1.Rows[e.RowIndex].Selected ? dataGridView1.RowHeadersDefaultCellStyle.SelectionForeColor : dataGridView1.RowHeadersDefaultCellStyle.ForeColor
                , TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

            //选中行与条件行时，需要强制绘制，防止选中行背景色变化时，背景恢复成非条件行色
            DataGridViewRow dgvr = dataGridView1.Rows[e.RowIndex];
            UpgradeData data = dgvr.DataBoundItem as UpgradeData;
            // Cell styles set here stay on the cells, so each branch sets its own colour; this is
            // also how a row that is unticked gets its default background back. Column 0, the tick
            // box, is never repainted here, and selected rows keep the grid's own selection
            // painting.
            if (data.Selected) //勾选
            {
                if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected)
                {
                    for (int j = 1; j < dataGridView1.ColumnCount; j++)
                    {
                        //计算单元格显示大小位置
                        rctHeader = dataGridView1.GetCellDisplayRectangle(j, e.RowIndex, true);
                        DataGridViewTextBoxCell dtc = dataGridView1.Rows[e.RowIndex].Cells[j] as DataGridViewTextBoxCell;
                        if (dtc != null && dtc.Value != null) //只设置有内容的单元格的背景颜色，可防止出现空白条纹
                        {
                            dtc.Style.BackColor = SystemColors.ControlLight;
                        }
                        //强制绘制单元格的界面
                        e.PaintCellsContent(rctHeader);
                    }
                }
            }
            else if (data.Enabled)
            {
                if ((e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected)
                {
                    for (int j = 1; j < dataGridView1.ColumnCount; j++)
                    { //计算单元格显示大小位置
                        rctHeader = dataGridView1.GetCellDisplayRectangle(j, e.RowIndex, true);
                        DataGridViewTextBoxCell dtc = dataGridView1.Rows[e.RowIndex].Cells[j] as DataGridViewTextBoxCell;
                        if (dtc != null && dtc.Value != null) //只设置有内容的单元格的背景颜色，可防止出现空白条纹
                        {
                            dtc.Style.BackColor = dataGridView1.DefaultCellStyle.BackColor;
                        }
                        //强制绘制单元格的界面 显示单元格右边的线框
                        e.PaintCellsContent(rctHeader);
                    }
                }
            }
            else if (!data.Enabled && (e.State & DataGridViewElementStates.Selected) != DataGridViewElementStates.Selected)
            {
                for (int i = 1; i < dataGridView1.ColumnCount; i++)
                {
                    rctHeader = dataGridView1.GetCellDisplayRectangle(i, e.RowIndex, true);
                    DataGridViewTextBoxCell dtc = dataGridView1.Rows[e.RowIndex].Cells[i] as DataGridViewTextBoxCell;
                    if (dtc != null && dtc.Value != null)
                    {
                        dtc.Style.ForeColor = SystemColors.InactiveCaption;
                        e.PaintCellsContent(rctHeader);
                    }
                    else
                    {
                        //强制绘制单元格的界面 显示单元格右边的线框
                        e.PaintCellsContent(rctHeader);
                    }
                }
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on the column header row reports index -1.
            if (e.RowIndex == -1) return;
            // The grid and every column are read-only, so the tick column only changes through
            // SelectRow.
            if (e.ColumnIndex == 0)
            {
                SelectRow(e.RowIndex);
            }
        }
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            waitbox = new frmWait();
            waitbox.Owner = this;
            waitbox.Display();
            // The wait box is copied into a local so that the thread closes this box even if a
            // later click replaces waitbox.
            frmWait box = waitbox;
            // RefreshData reads the drive and the network off the UI thread. The wait box is
            // closed when it finishes, even after an error.
            Thread thread = new Thread(() =>
            {
                try
                {
                    RefreshData();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    box.Cancel();
                }
            });
            thread.Start();
        }
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            UpdateSelectedNumberInfo();
            // Tests the label text rather than selectedNum; UpdateSelectedNumberInfo, just called,
            // keeps the two in step whenever data is bound.
            if (lblSelected.Text == "" || lblSelected.Text == "0")
            {
                Localizer.Localize((ILocalizationManager m) => { MessageBox.Show(m.Text("NeedSelectPackages")); });
            }
            else
            {
                // Counters are reset before any result can arrive, because the upgrade only starts
                // once the summary is shown.
                lastSelectedNum = selectedNum;
                lblUpgraded.Text = "0";
                upgradeCompletedNum = 0;
                upgradeNum = 0;
                EnableControls(false);
                // The bound array and the target drive are read now, on the UI thread, and
                // captured for the Shown handler.
                UpgradeData[] datasource = dataGridView1.DataSource as UpgradeData[];
                upgradeManager = new UpgradeManager(this);
                string targetDir = cmbDrivers.ComboBox.Text;
                if (frmSummary != null)
                {
                    frmSummary.Dispose();
                }
                frmSummary = new frmUpgradeSummary(lastSelectedNum);
                // The upgrade starts once the summary is shown, so every result finds it and it closes after the last one.
                frmSummary.Shown += (s, args) => upgradeManager.UpgradePackages(datasource, targetDir);
                // Blocks here until the summary dialog is closed.
                frmSummary.ShowDialog();
            }
        }
        #region 修改Bug 多次检测时，出现相同盘符
        /// <summary>
        /// Marshals to the UI thread when needed. The DataSource is cleared first so binding a new
        /// array always rebuilds the rows; with a null source the grid stays empty.
        /// </summary>
        private void BindDataGridView(DataGridView grid, UpgradeData[] dataSource)
        {
            if (grid.InvokeRequired)
            {
                //来自创建此对象的线程之外的线程
                grid.Invoke(new BindDataGridViewDelegate(BindDataGridView), grid, dataSource);
            }
            else
            {
                grid.DataSource = null;
                if (dataSource != null)
                {
                    grid.DataSource = dataSource;
                    SetLabelText(lblTotal, dataSource.Length.ToString());
                }
            }
        }

        /// <summary>
        /// Refreshes a single cell when both indexes are 0 or more, otherwise redraws the whole
        /// grid; marshals to the UI thread.
        /// </summary>
        private void UpdateDataGridViewCell(DataGridView grid, int rowIndex, int colIndex)
        {
            if (grid.InvokeRequired)
            {
                //来自创建此对象的线程之外的线程
                grid.Invoke(new UpdateDataGridViewCellDelegate(UpdateDataGridViewCell), grid, rowIndex, colIndex);
            }
            else if (rowIndex > -1 && colIndex > -1)
            {
                grid.UpdateCellValue(colIndex, rowIndex);
            }
            else
            {
                grid.Update();
            }
        }
        /// <summary>
        /// Finds the row whose bound item is this same object, then refreshes only cells 5 and 6,
        /// the progress image and status columns in the order set in InitializeComponent; nothing
        /// happens if no row matches.
        /// </summary>
        private void UpdateDataGridViewRow(DataGridView grid, UpgradeData data)
        {
            if (grid.InvokeRequired)
            {
                //来自创建此对象的线程之外的线程
                grid.Invoke(new UpdateDataGridViewRowDelegate(UpdateDataGridViewRow), grid, data);

            }
            else if (data != null)
            {
                DataGridViewRow vr = null;
                foreach (DataGridViewRow dgvr in grid.Rows)
                {
                    UpgradeData dv = dgvr.DataBoundItem as UpgradeData;
                    if (dv == data)
                    {
                        vr = dgvr;
                        break;
                    }
                }
                if (vr != null)
                {
                    grid.UpdateCellValue(5, vr.Index);
                    grid.UpdateCellValue(6, vr.Index);
                }
            }
        }
        /// <summary>
        /// Invalidates the entire row so that RowPostPaint repaints it with the item's new Selected
        /// and Enabled flags.
        /// </summary>
        private void UpdateDataGridViewRowAll(DataGridView grid, UpgradeData data)
        {
            if (grid.InvokeRequired)
            {
                //来自创建此对象的线程之外的线程
                grid.Invoke(new UpdateDataGridViewRowDelegate(UpdateDataGridViewRowAll), grid, data);
            }
            else if (data != null)
            {
                DataGridViewRow vr = null;
                foreach (DataGridViewRow dgvr in grid.Rows)
                {
                    UpgradeData dv = dgvr.DataBoundItem as UpgradeData;
                    if (dv == data)
                    {
                        vr = dgvr;
                        break;
                    }
                }
                if (vr != null)
                {
                    grid.InvalidateRow(vr.Index);
                }
            }
        }
        #endregion

        #region 监听盘符插拔事件
        protected override void WndProc(ref Message m)
        {
            try
            {
                // The base WndProc is always called afterwards, and any exception from the refresh
                // is shown rather than thrown out of the message loop.
                if (m.Msg == 0x0219) //WM_DEVICECHANGE
                {
                    //如果成功插入了u盘，或者拔出了u盘，就重新检测可移动设备
                    int w = m.WParam.ToInt32();
                    // Only wParam values above 0x19 go on, and of those only the two codes below
                    // cause a refresh.
                    if (w > 0x19 && w != 0x0219)
                    {
                        if (w == 0x8000) //DBT_DEVICEARRIVAL
                        {
                            RefreshDriverInfo();
                        }
                        else if (w == 0x8004) //DBT_DEVICEREMOVECOMPLETE
                        {
                            RefreshDriverInfo();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            base.WndProc(ref m);
        }
        #endregion
        #region 刷新设备信息
        /// <summary>
        /// Rebuilds the drive list and reloads packages when needed. With no drive it shows the
        /// plug-in prompt. If nothing was chosen before, it picks the first drive and reloads; if
        /// the list did not shrink, it selects the old drive again and reloads. If it shrank, it
        /// keeps the old drive when it is still listed and reloads only if it was not. For example,
        /// drives E: and F: with F: chosen: removing F: selects E: and reloads; removing E: keeps
        /// F: without a reload.
        /// </summary>
        private void RefreshDriverInfo()
        {
            string selectValue = cmbDrivers.ComboBox.Text;
            // Counted before the list is cleared, to tell whether a drive has gone.
            int oldCount = cmbDrivers.ComboBox.Items.Count;
            cmbDrivers.ComboBox.DataSource = null;
            cmbDrivers.ComboBox.Items.Clear();
            List<DriverInfo> datasource = DiskManager.GetRemovableDrives();
            cmbDrivers.ComboBox.DisplayMember = "Label";
            // The combo shows each drive's Label and keeps its FreeSpace as the value; the code
            // elsewhere reads the displayed text.
            cmbDrivers.ComboBox.ValueMember = "FreeSpace";
            cmbDrivers.ComboBox.DataSource = datasource;
            if (cmbDrivers.ComboBox.Items.Count > 0)
            {
                OnDeviceProbe(); //设备探测回调
                if (string.IsNullOrEmpty(selectValue))
                {
                    cmbDrivers.ComboBox.SelectedIndex = 0;
                    toolStripButton2_Click(null, null);
                }
                else if (oldCount <= cmbDrivers.ComboBox.Items.Count)
                {
                    cmbDrivers.ComboBox.Text = selectValue;
                    toolStripButton2_Click(null, null);
                }
                else
                {
                    cmbDrivers.ComboBox.SelectedIndex = 0;
                    foreach (DriverInfo tmp in datasource)
                    {
                        if (tmp.Label == selectValue)
                        {
                            cmbDrivers.ComboBox.Text = selectValue;
                            break;
                        }
                    }
                    if (cmbDrivers.ComboBox.Text != selectValue) toolStripButton2_Click(null, null);
                }
            }
            else
            {
                OnDeviceUnProbe();//设备探测回调
            }
        }
        /// <summary>
        /// Turns the toolbar back on and closes the plug-in prompt if one is open; setting
        /// DialogResult on a modal form ends its ShowDialog.
        /// </summary>
        private void OnDeviceProbe()
        {
            EnableControls(true);
            //友好提示框
            if (frmPluginTip != null)
            {
                frmPluginTip.DialogResult = DialogResult.OK;
                frmPluginTip.Dispose();
                frmPluginTip = null;
            }
        }
        /// <summary>
        /// ShowDialog blocks while a drive is missing. A drive arriving reaches OnDeviceProbe
        /// through WndProc, which closes and nulls the prompt; if the user cancels instead, the
        /// prompt is disposed here.
        /// </summary>
        private void OnDeviceUnProbe()
        {
            EnableControls(false);
            if (frmPluginTip == null)
            {
                frmPluginTip = new frmWaitDevicePlugin();
                if (frmPluginTip.ShowDialog() == DialogResult.Cancel)
                {
                    frmPluginTip.Dispose();
                    frmPluginTip = null;
                }
            }
        }
        #endregion
        #region 更新软件包选中信息
        /// <summary>
        /// Out-of-range indexes are ignored; rows that cannot be upgraded cannot be ticked or
        /// unticked.
        /// </summary>
        private void SelectRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex > dataGridView1.Rows.Count - 1) return;
            DataGridViewRow dgvr = dataGridView1.Rows[rowIndex];
            UpgradeData data = dgvr.DataBoundItem as UpgradeData;
            if (data.Enabled)
            {
                data.Selected = !data.Selected;
                UpdateSelectedNumberInfo();
            }
        }
        /// <summary>
        /// Counts ticked items in the bound array; with nothing bound the label shows 0.
        /// </summary>
        private void UpdateSelectedNumberInfo()
        {
            UpgradeData[] rows = dataGridView1.DataSource as UpgradeData[];
            if (rows == null || rows.Length == 0)
            {
                SetLabelText(lblSelected, "0");
                return;
            }
            int num = 0;
            foreach (UpgradeData dv in rows)
            {
                if (dv.Selected)
                {
                    num++;
                }
            }
            selectedNum = num;
            SetLabelText(lblSelected, num.ToString());
        }
        /// <summary>
        /// Invoke is synchronous, so the label has changed by the time a worker-thread caller goes
        /// on.
        /// </summary>
        private void SetLabelText(ToolStripStatusLabel label, string text)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetLabelTextDelegate(SetLabelText), label, text);
            }
            else
                label.Text = text;
        }
        /// <summary>
        /// Turns the toolbar controls on or off together, marshalling to the UI thread when needed.
        /// </summary>
        private void EnableControls(bool enabled)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableControl(EnableControls), enabled);
            }
            else
            {
                toolStripButton1.Enabled = enabled;
                toolStripButton2.Enabled = enabled;
                toolStripSplitButton1.Enabled = enabled;
                cbxLanguages.Enabled = enabled;
                cmbDrivers.Enabled = enabled;
                toolStripSplitButton1.Enabled = enabled;
            }
        }
        #endregion


        #region IUpgradeStatusListener 事件回调
        /// <summary>
        /// May be called from the upgrade's threads; only the progress and status cells are
        /// refreshed, and any error is swallowed so a callback cannot stop the upgrade.
        /// </summary>
        public void OnStatusChanged(UpgradeData data)
        {
            try
            {
                UpdateDataGridViewRow(dataGridView1, data);
            }
            catch { }
        }

        public void OnUpgradeResult(bool completed, UpgradeData data)
        {
            try
            {
                UpdateDataGridViewRow(dataGridView1, data);
                upgradeNum++;
                if (frmSummary != null)
                {
                    // Counted for every result, successful or not.
                    frmSummary.IncreaseNum(completed);
                }
                if (completed)
                {
                    upgradeCompletedNum++;
                    SetLabelText(lblUpgraded, upgradeCompletedNum.ToString());
                    // A finished package is unticked and disabled so it cannot be selected again,
                    // and its new version is shown as current.
                    data.Selected = false;
                    data.Enabled = false;
                    data.CurrentVersion = data.NewVersion;
                    UpdateDataGridViewRowAll(dataGridView1, data); //行参数发生变化，刷新行界面
                }
                //当所有操作包都执行了操作时的动作
                if (upgradeNum == lastSelectedNum)
                {
                    // After the last result the download workspace is cleaned up, the manager
                    // cancelled, the toolbar turned back on and the summary finished. For example,
                    // with 3 packages selected and 2 successes, the third result brings upgradeNum
                    // to 3 and lblUpgraded reads 2.
                    upgradeManager.CleanDownloadWorkspace();
                    upgradeManager.Cancel();
                    EnableControls(true);
                    if (frmSummary != null)
                    {
                        frmSummary.EndWithStatus(null, null);
                        frmSummary = null;
                    }
                }
            }
            catch { }
        }
        #endregion

        #region 自动升级 当程序有更新版本时 自动更新操作
        /// <summary>
        /// Runs on a thread-pool task; a non-empty version from CheckAppVersion starts the
        /// self-upgrade to that version, and any exception cancels the upgrader.
        /// </summary>
        private void UpgradeApp()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string version = AppUpgrader.CheckAppVersion(AssemblyVersion);
                    if (!string.IsNullOrEmpty(version))
                    {
                        appupgrader.UpgradeApp(version, true);
                    }
                }
                catch
                {
                    appupgrader.Cancel();
                }
            });
        }
        #endregion

        /// <summary>
        /// Ticks only enabled rows, then repaints and recounts. A null sender means the call came
        /// from ckbAll, whose state is already set; a menu click updates the checkbox to match.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpgradeData[] rows = dataGridView1.DataSource as UpgradeData[];
            if (rows == null || rows.Length == 0) return;
            foreach (UpgradeData dv in rows)
            {
                if (dv.Enabled && !dv.Selected)
                    dv.Selected = true;
            }
            dataGridView1.Refresh();
            UpdateSelectedNumberInfo();
            if (sender != null)
                ckbAll.Checked = true;
        }

        /// <summary>
        /// Same as select-all in reverse: unticks enabled rows only and syncs ckbAll unless called
        /// from it.
        /// </summary>
        private void unselectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpgradeData[] rows = dataGridView1.DataSource as UpgradeData[];
            if (rows == null || rows.Length == 0) return;
            foreach (UpgradeData dv in rows)
            {
                if (dv.Enabled && dv.Selected)
                    dv.Selected = false;
            }
            dataGridView1.Refresh();
            UpdateSelectedNumberInfo();
            if (sender != null)
                ckbAll.Checked = false;
        }

        #region 使用已安装的数据刷新界面
        /// <summary>
        /// 刷新操作包的数据
        /// </summary>
        private void RefreshData()
        {
            // Runs on the worker thread from toolStripButton2_Click; the drive path is read
            // through GetControlText, and exceptions other than RemoteException reach that
            // thread's handler.
            try
            {
                UpgradeData[] items = null;
                UpgradeData[] onlines = null;
                LocalDataSourceProvider localdata = new LocalDataSourceProvider(GetControlText(cmbDrivers.ComboBox));
                items = localdata.GetDataSource(Context.Default.Culture);
                onlines = new MasterRemoteDataSourceProvider() { Language = Context.Default.Culture, Token = Context.Default.AccessToken }.GetDataSource();

                // Without local data every online package is offered and ticked.
                if (items == null || items.Length == 0)
                {
                    if (onlines != null && onlines.Length > 0)
                    {
                        foreach (UpgradeData item in onlines)
                        {
                            item.Enabled = true;
                            item.Selected = true;
                        }

                    }
                }
                else if (onlines != null && onlines.Length > 0)
                {
                    //根据线上数据填充设备数据
                    foreach (UpgradeData item in onlines)
                    {
                        // Online and local packages are matched on both Folder and Code; only
                        // online entries are shown, so a package present only on the drive is not
                        // listed.
                        UpgradeData curData = items.Where(d => d.Folder == item.Folder && d.Code == item.Code).FirstOrDefault();
                        if (curData != null)
                        {
                            item.CurrentVersion = curData.CurrentVersion;
                            // Offered and ticked only when IsVersionGT returns true for the online
                            // NewVersion over the installed version; otherwise the row is
                            // disabled.
                            if (UpgradeData.IsVersionGT(item.NewVersion, curData.CurrentVersion))
                            {
                                item.Enabled = true;
                                item.Selected = true;
                            }
                            else
                            {
                                item.Enabled = false;
                                item.Selected = false;
                            }
                        }
                        else //添加新的升级包
                        {
                            item.Enabled = true;
                            item.Selected = true;
                        }
                    }
                }
                //绑定数据
                BindDataGridView(this.dataGridView1, onlines);

                this.UpdateSelectedNumberInfo();
            }
            catch (RemoteException re)
            {
                // Only code 406 shows a message (the session timeout text); other remote errors
                // are dropped.
                if (re.Code == 406)
                {
                    Localizer.Localize((ILocalizationManager m) => { MessageBox.Show(m.Text("SessionTimeout")); });
                }
            }
        }

        /// <summary>
        /// Reads Text on the UI thread when called from elsewhere; Invoke returns an object, hence
        /// the ToString.
        /// </summary>
        private string GetControlText(Control control)
        {
            if (control.InvokeRequired)
            {
                return control.Invoke(new GetControlTextDelegate(GetControlText), control).ToString();
            }
            else
            {
                return control.Text;
            }
        }
        #endregion

        private void frmMain_Scroll(object sender, ScrollEventArgs e)
        {

        }
        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {
            //避免界面上下闪烁
            try
            {
                // With fewer than two rows the index is negative and the call throws, which the
                // empty catch absorbs.
                dataGridView1.InvalidateRow(dataGridView1.Rows.Count - 2);
            }
            catch { }
        }
        /// <summary>
        /// Wired to Click, not CheckedChanged; by the time Click fires the checkbox has already
        /// toggled Checked, so the handler acts on the new state.
        /// </summary>
        private void ckbAll_CheckedChanged(object sender, EventArgs e)
        {
            if (ckbAll.Checked)
            {
                selectAllToolStripMenuItem_Click(null, null);
            }
            else
            {
                unselectAllToolStripMenuItem_Click(null, null);
            }
        }

        #region  Designer generated code
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox cbxLanguages;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripComboBox cmbDrivers;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblTotal;
        private System.Windows.Forms.ToolStripStatusLabel lblSelected;
        private System.Windows.Forms.ToolStripStatusLabel lblUpgraded;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.DataGridView dataGridView1;
        /// <summary>
        /// Column indexes matter elsewhere: 0 is the tick column handled by CellClick, 1 the
        /// width-filling name column, and 5 and 6 the cells UpdateDataGridViewRow refreshes.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn col_enabled;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_currentversion;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_newversion;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_publishtime;
        private System.Windows.Forms.DataGridViewImageColumn col_progress;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_status;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
        private System.Windows.Forms.CheckBox ckbAll;
        #endregion
    }
}
