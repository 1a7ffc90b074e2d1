/*
 * Modeless wait window that can be shown and closed from any thread by marshalling the calls onto
 * the UI thread.
 */
using System.Windows.Forms;


namespace Mirorel.TP200.Upgrader
{
    public partial class frmWait : Form
    {
        public frmWait()
        {
            InitializeComponent();
        }

        public void Display()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new NonParameterDelegate(Display));
            }
            else
            {
                base.Show(this.Owner);
            }
        }

        public void Cancel()
        {
            if (this.InvokeRequired)
            {
                // Any exception from Invoke is swallowed, so Cancel does not throw when called
                // from a worker thread.
                try
                {
                    this.Invoke(new NonParameterDelegate(Cancel));
                }
                catch { }
            }
            else
            {
                // Closes and then disposes the form, so this instance cannot be shown again.
                this.Close();
                base.Dispose();
            }
        }

        
    }
}
