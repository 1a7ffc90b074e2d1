/*
 * Has no logic beyond its layout; with no control box, it closes through its Cancel button,
 * Escape, or an owner setting DialogResult.
 */
using System.Windows.Forms;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 等待插入设备的提示窗体; 取消返回Cancel, 设备插入后由frmMain设置DialogResult为OK关闭
    /// </summary>
    public partial class frmWaitDevicePlugin : Form
    {
        public frmWaitDevicePlugin()
        {
            InitializeComponent();
        }
    }
}
