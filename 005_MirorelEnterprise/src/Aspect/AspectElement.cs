/*
 * Binds one configuration element whose required name attribute also serves as its key within a
 * configuration collection.
 */
using System.Configuration;

namespace Mirorel.Enterprise.Aspect
{
    /// <summary>
    /// 切面编程的元素
    /// </summary>
    internal class AspectElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }
    }
}
