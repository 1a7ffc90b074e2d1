/*
 * Exposes a mail account's username and password as string attributes of a configuration element,
 * reading and writing each through the base indexer under its attribute name.
 */
using System.Configuration;

namespace Mirorel.Enterprise.Mail
{
    public class AccountElement : ConfigurationElement
    {
        /// <summary>
        /// 用户名
        /// </summary>
        [ConfigurationProperty("username")]
        public string Username
        {
            get { return (string)this["username"]; }
            set { this["username"] = value; }
        }

        /// <summary>
        /// 密码
        /// </summary>
        [ConfigurationProperty("password")]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }
    }
}
