/*
 * Progress dialog for a batch upgrade. It counts successes and failures against a fixed total and
 * updates its labels and progress bar from any thread. When the batch ends it shows a localized
 * result message.
 */
using System;
using System.Windows.Forms;


using Mirorel.Enterprise.Localization;

namespace Mirorel.TP200.Upgrader
{
    public partial class frmUpgradeSummary : Form
    {
        /// <summary>
        /// Number of items the batch expects; it also becomes the progress bar maximum once the
        /// form loads.
        /// </summary>
        private int totalNum;
        private int currentSuccessNum;
        private int currentFailedNum;




        public frmUpgradeSummary()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Counters start at zero; the parameterless constructor leaves the total at 0.
        /// </summary>
        public frmUpgradeSummary(int total) : this()
        {
            totalNum = total;
            currentSuccessNum = 0;
            currentFailedNum = 0;
        }


        public int Total
        {
            get
            {
                return this.totalNum;
            }
        }

        /// <summary>
        /// Counts one item as succeeded or failed and returns how many have been processed: for
        /// total 5, two successes and one failure set the bar to 3 and return 3. Callers must not
        /// count more items than the total, because ProgressBar throws ArgumentOutOfRangeException
        /// for a value above its Maximum.
        /// </summary>
        public int IncreaseNum(bool isSuccessNum)
        {
            if (isSuccessNum)
            {
                currentSuccessNum++;

                SetLabelValue(lblCurrentNum, currentSuccessNum.ToString());
            }
            else
            {
                currentFailedNum++;

                SetLabelValue(lblFailed, currentFailedNum.ToString());
            }

            SetProgressValue(currentSuccessNum + currentFailedNum);

            return currentSuccessNum + currentFailedNum;
        }


        /// <summary>
        /// Shows "UpgradeFailed" when ex is set and "UpgradeSuccess" otherwise. ":" and the message
        /// are appended only when the message is non-empty, and the exception itself is not shown.
        /// Both outcomes set DialogResult to OK.
        /// </summary>
        public void EndWithStatus(Exception ex, string message)
        {
            if (ex != null)
            {
                Localizer.Localize((m) =>
                    {
                        ShowMessageBox(
                            string.Format("{0}{1}",
                            m.Text("UpgradeFailed"),
                            string.IsNullOrEmpty(message) ? "" : (":" + message))
                            );
                    });
            }
            else
            {
                Localizer.Localize((m) =>
                    {
                        ShowMessageBox(
                            string.Format("{0}{1}",
                                m.Text("UpgradeSuccess"),
                                string.IsNullOrEmpty(message) ? "" : (":" + message))
                            );
                    });
            }

            this.DialogResult = DialogResult.OK;
        }

        private void ShowMessageBox(string message)
        {
            // Marshals the call to the UI thread so the message box is owned by this form.
            if (this.InvokeRequired)
            {
                this.Invoke(new SetTextDelegate(ShowMessageBox), message);
            }
            else
            {
                MessageBox.Show(this, message, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Form Events
        private void frmUpgradeSummary_Load(object sender, EventArgs e)
        {
            lblTotal.Text = totalNum.ToString();

            // Maximum is set from the total only here, so the form must load before counts arrive.
            progressBar1.Maximum = totalNum;
            progressBar1.Value = 0;
        }
        #endregion


        #region helper methods

        private delegate void SetProgressValueDelegate(int value);
        private void SetProgressValue(int value)
        {
            // Worker threads re-enter this method through Invoke, so the value is set on the UI
            // thread.
            if (this.progressBar1.InvokeRequired)
            {
                this.Invoke(new SetProgressValueDelegate(SetProgressValue), value);
            }
            else
            {
                this.progressBar1.Value = value;
            }
        }

        private delegate void SetLabelValueDelegate(Label label, string value);
        private void SetLabelValue(Label label, string value)
        {
            if (label.InvokeRequired)
            {
                label.Invoke(new SetLabelValueDelegate(SetLabelValue), label, value);
            }
            else
            {
                label.Text = value;
            }
        }
        #endregion
    }
}
