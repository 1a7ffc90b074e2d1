/*
 * Shows the full text of an unhandled exception in a dialog; a null exception leaves the detail
 * box empty.
 */
using System;
using System.Windows.Forms;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 未处理异常的提示窗体, ex可以为null
    /// </summary>
    public partial class frmExceptionCollect : Form
    {
        public frmExceptionCollect(Exception ex)
        {
            InitializeComponent();
            txtDetail.Text = ex == null ? "" : ex.ToString();
        }
    }
}
