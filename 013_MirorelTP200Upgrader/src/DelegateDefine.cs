/*
 * Declares delegate signatures for UI updates on controls, grids and status labels, plus
 * interfaces for switching culture and for receiving per-package upgrade status and final results.
 */
using System.Windows.Forms;
using Mirorel.Enterprise;

namespace Mirorel.TP200.Upgrader
{
    public delegate void EnableControl(bool enabled);
    public delegate string GetControlTextDelegate(Control control);
    public delegate void BindDataGridViewDelegate(DataGridView grid, UpgradeData[] dataSource);
    public delegate void SetTextDelegate(string text);
    public delegate void UpdateDataGridViewCellDelegate(DataGridView grid, int rowIndex, int colIndex);
    public delegate void SetLabelTextDelegate(ToolStripStatusLabel label, string text);

    internal delegate void NonParameterDelegate();

    public interface IMultiLanguageSupport
    {
        void ChangeCulture(string culture);
    }

    public interface IUpgradeStatusListener
    {
        void OnStatusChanged(UpgradeData data);
        /// <summary>
        /// completed is true only after the package was downloaded and installed; cancel, download
        /// error and install failure all report false.
        /// </summary>
        void OnUpgradeResult(bool completed, UpgradeData data);
    }
}
