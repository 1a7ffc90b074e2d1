/*
 * Holds process-wide state for the upgrader through a single instance: the UI culture choice, the
 * login token and the current device model. The culture comes from saved settings or the system UI
 * culture; IsNeedChangeCulture compares it with the thread's culture, and Store saves it. Logout
 * sends the token to the remote service and then clears it.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using Mirorel.RPC;
using Mirorel.TP200.Upgrader.Properties;

namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 程序运行上下文: 登录令牌, 当前机型和界面语言
    /// </summary>
    class Context
    {
        /// <summary>
        /// Created eagerly once; the private constructor prevents any other instance.
        /// </summary>
        private static readonly Context innerDefault = new Context();

        public static Context Default
        {
            get { return innerDefault; }
        }

        private string innerCulture;

        private Context()
        {
            // A saved setting wins; an empty setting falls back to the current UI culture name.
            innerCulture = string.IsNullOrEmpty(Settings.Default.Culture) ? CultureInfo.CurrentUICulture.Name : Settings.Default.Culture;
            // 不变区域性(如未设置LANG的Linux)不在语言列表中, 使用英语
            if (innerCulture == "")
            {
                innerCulture = "en";
            }
        }

        /// <summary>
        /// 界面语言, 如"zh-CN", "en"
        /// </summary>
        public string Culture
        {
            get { return innerCulture; }
            // Null is stored as an empty string.
            set { innerCulture = value ?? ""; }
        }

        /// <summary>
        /// 登录返回的令牌, 调用远程服务时作为"token"传递
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// 登录设备的机型
        /// </summary>
        public Model CurrentModel { get; set; }

        /// <summary>
        /// Culture与界面当前显示的语言不同时为true
        /// </summary>
        public bool IsNeedChangeCulture
        {
            // Compares names only, so "zh-CN" against a thread culture of "en-US" gives true.
            get { return Culture != Thread.CurrentThread.CurrentUICulture.Name; }
        }

        /// <summary>
        /// 保存界面语言到用户设置
        /// </summary>
        public void Store()
        {
            Settings.Default.Culture = Culture;
            // Writes the setting to the user settings store immediately.
            Settings.Default.Save();
        }

        /// <summary>
        /// 远程注销当前令牌
        /// </summary>
        public void Logout()
        {
            NameValueCollection cols = new NameValueCollection() { { "token", AccessToken } };
            RemoteServiceHelper.CallRemoteService<object>(cols, "PCLogout", (obj) => obj);
            // Cleared only after the remote call returns; if the call throws, the token is kept.
            AccessToken = null;
        }
    }
}
