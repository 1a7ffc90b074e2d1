/*
 * Base form that switches language at run time by setting the thread cultures and then reapplying
 * designer resources to the form and every nested component. ChangeCulture applies resources to
 * the form and then walks the control tree recursively. Tool strip items and grid columns are not
 * child controls, so they are reached through separate walks.
 */
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 支持运行时切换界面语言的窗体基类
    /// </summary>
    public class MultiLanguageSupportForm : Form, IMultiLanguageSupport
    {
        /// <summary>
        /// 设置当前线程的语言, 并重新应用窗体及其控件的资源
        /// </summary>
        public virtual void ChangeCulture(string culture)
        {
            // An unknown culture name throws here, before any culture is changed.
            CultureInfo ci = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = ci;
            // Both the UI culture and the formatting culture are switched, so text and number or
            // date formats change together.
            Thread.CurrentThread.CurrentCulture = ci;

            ComponentResourceManager resources = new ComponentResourceManager(this.GetType());
            // "$this" is the resource key the designer uses for the form itself.
            resources.ApplyResources(this, "$this", ci);
            ApplyControlResources(resources, this.Controls, ci);
        }

        private void ApplyControlResources(ComponentResourceManager resources, Control.ControlCollection controls, CultureInfo ci)
        {
            foreach (Control c in controls)
            {
                // Resources are matched by component name, so a control with no Name gets no
                // localized values.
                resources.ApplyResources(c, c.Name, ci);
                ToolStrip strip = c as ToolStrip;
                if (strip != null)
                {
                    // Items are not in Controls, so without this their text would stay in the old
                    // language.
                    ApplyItemResources(resources, strip.Items, ci);
                }
                DataGridView grid = c as DataGridView;
                if (grid != null)
                {
                    foreach (DataGridViewColumn col in grid.Columns)
                    {
                        // Grid columns are also outside Controls and are keyed by their own names.
                        resources.ApplyResources(col, col.Name, ci);
                    }
                }
                // Recurses into containers such as panels and group boxes.
                ApplyControlResources(resources, c.Controls, ci);
            }
        }

        private void ApplyItemResources(ComponentResourceManager resources, ToolStripItemCollection items, CultureInfo ci)
        {
            foreach (ToolStripItem item in items)
            {
                resources.ApplyResources(item, item.Name, ci);
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                {
                    // Nested menus are reached by recursing through each drop-down's items.
                    ApplyItemResources(resources, dropDown.DropDownItems, ci);
                }
            }
        }
    }
}
