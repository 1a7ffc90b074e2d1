/*
 * Defines the configuration schema for remote services: a section holding a collection of service
 * entries keyed by name. The collection creates and keys ServiceConfigElement items, and its
 * string indexer is what RPCFactory uses to find a service. Each entry carries a required name,
 * URL and method, plus an optional WCF binding and contract type.
 */
using System.Configuration;

namespace Mirorel.RPC
{
    /// <summary>
    /// 远程服务配置节（配置文件中的节名为 RPCFactory.SectionName，即 "Mirorel.RPC"）
    /// </summary>
    public class ServiceConfigSection : ConfigurationSection
    {
        /// <summary>
        /// 按名称索引的服务项
        /// </summary>
        [ConfigurationProperty("services", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ServiceConfigElementCollection))]
        public ServiceConfigElementCollection Services
        {
            // Read through the base indexer using the "services" key declared in the attribute
            // above.
            get { return (ServiceConfigElementCollection)this["services"]; }
        }
    }

    /// <summary>
    /// 服务项集合
    /// </summary>
    public class ServiceConfigElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Called by the configuration system for each entry read from the file.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceConfigElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by name, so lookups by name go through this key.
            return ((ServiceConfigElement)element).Name;
        }

        /// <summary>
        /// Hides the base indexer to return the typed element; BaseGet yields null when no entry
        /// has that name.
        /// </summary>
        public new ServiceConfigElement this[string name]
        {
            get { return (ServiceConfigElement)BaseGet(name); }
        }
    }

    /// <summary>
    /// 一个远程服务：名称、地址、方法；WCF 调用另需绑定与契约类型
    /// </summary>
    public class ServiceConfigElement : ConfigurationElement
    {
        /// <summary>
        /// The key attribute that the collection uses to identify entries.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        /// <summary>
        /// Required, so an entry missing url fails when the configuration is read.
        /// </summary>
        [ConfigurationProperty("url", IsRequired = true)]
        public string URL
        {
            get { return (string)this["url"]; }
        }

        /// <summary>
        /// Required alongside name and url.
        /// </summary>
        [ConfigurationProperty("method", IsRequired = true)]
        public string Method
        {
            get { return (string)this["method"]; }
        }

        /// <summary>
        /// WCF 绑定名（如 basicHttpBinding）；为空时按 Web 服务（HTTP POST）调用
        /// </summary>
        [ConfigurationProperty("binding")]
        public string Binding
        {
            // Optional; RPCFactory sends entries with a non-empty value to the WCF pool.
            get { return (string)this["binding"]; }
        }

        /// <summary>
        /// WCF 契约接口的类型全名（含程序集名）
        /// </summary>
        [ConfigurationProperty("prototype")]
        public string Prototype
        {
            // Optional and not read by RPCFactory itself.
            get { return (string)this["prototype"]; }
        }
    }
}
