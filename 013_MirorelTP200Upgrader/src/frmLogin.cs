/*
 * Signs the user in through the remote PCLogin service. The constructor applies the saved culture
 * and fills in remembered credentials. The login button sends the account, password and a
 * per-install client ID, then stores the returned token in Context.Default, along with the model
 * built from the returned serial number. The remember-me settings are written and saved only after
 * the call and both assignments succeed. Any exception before that keeps the dialog open and shows
 * a warning.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Mirorel.Enterprise;
using Mirorel.RPC;
using Mirorel.TP200.Upgrader.Properties;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 登录窗体: 登录成功后填写Context(令牌, 机型)并返回OK, 取消返回Cancel
    /// </summary>
    public partial class frmLogin : MultiLanguageSupportForm
    {
        public frmLogin()
        {
            InitializeComponent();
            // 以保存的界面语言显示登录窗体, 主窗体随后也以此语言创建
            if (Context.Default.IsNeedChangeCulture)
            {
                ChangeCulture(Context.Default.Culture);
            }
            if (Settings.Default.RememberMe)
            {
                ckbRemember.Checked = true;
                txtAccount.Text = Settings.Default.Account;
                txtPassword.Text = Settings.Default.Password;
            }
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // The client ID is created once as a 32-digit hex GUID and reused on later logins;
                // it reaches disk only through the Save below, after a successful login.
                if (string.IsNullOrEmpty(Settings.Default.ClientID))
                {
                    Settings.Default.ClientID = Guid.NewGuid().ToString("N");
                }
                NameValueCollection cols = new NameValueCollection() {
                    { "account", txtAccount.Text },
                    { "password", txtPassword.Text },
                    { "clientid", Settings.Default.ClientID }
                };
                // The service's raw answer is turned into text and parsed as JSON into pclogin,
                // whose token and sno fill the context next.
                pclogin result = RemoteServiceHelper.CallRemoteService<pclogin>(
                    cols,
                    "PCLogin",
                    (obj) => HelperRoutines.DeserializeFromJSONEx<pclogin>(obj.ToString()));

                Context.Default.AccessToken = result.token;
                Context.Default.CurrentModel = Model.CreateModelFromSerialNo(result.sno);

                // With the box unchecked, the stored account and password are overwritten with
                // empty strings, so credentials from an earlier run are not kept.
                Settings.Default.RememberMe = ckbRemember.Checked;
                Settings.Default.Account = ckbRemember.Checked ? txtAccount.Text : "";
                Settings.Default.Password = ckbRemember.Checked ? txtPassword.Text : "";
                Settings.Default.Save();

                // Setting DialogResult closes the modal form and returns OK to the caller.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // 登录被拒绝或服务不可用: 显示原因, 窗体保持打开
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

    /// <summary>
    /// PCLogin返回的登录信息
    /// </summary>
    class pclogin
    {
        public string token { get; set; }
        public string sno { get; set; }
    }
}
