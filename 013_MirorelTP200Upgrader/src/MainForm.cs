using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using Mirorel.TP200.Upgrader;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 更新form的data gridview的回调方法
    /// </summary>
    /// <param name="grid">更新的data grid view控件</param>
    /// <param name="data">要更新的原始数据</param>
    public delegate void UpdateDataGridViewRowDelegate(DataGridView grid, UpgradeData data);
}
