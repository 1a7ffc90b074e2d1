/*
 * Reads a configuration section of named dictionaries, each holding key/value items, through
 * nested configuration collections. The section's default collection builds dictionary elements
 * keyed by name, and each dictionary's default collection builds item elements keyed by key. A
 * lookup therefore goes from the section to a dictionary by name, then to an item by key.
 */
using System.Configuration;

namespace Mirorel.Enterprise.Dictionary
{
    /// <summary>
    /// 字典配置节（"Mirorel.Dictionary"）：
    /// &lt;Mirorel.Dictionary&gt;&lt;dictionary name="..."&gt;&lt;item key="..." value="..."/&gt;&lt;/dictionary&gt;&lt;/Mirorel.Dictionary&gt;
    /// </summary>
    public class DictionarySection : ConfigurationSection
    {
        /// <summary>
        /// The empty name together with IsDefaultCollection lets dictionary elements sit directly
        /// under the section without a wrapping element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public DictionaryConfigElementCollection Dictionaries
        {
            get { return (DictionaryConfigElementCollection)base[""]; }
        }
    }

    /// <summary>
    /// 字典集
    /// </summary>
    [ConfigurationCollection(typeof(DictionaryConfigElement), AddItemName = "dictionary")]
    public class DictionaryConfigElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// BaseGet returns null for an unknown name, so callers must check the result before
        /// reading Items.
        /// </summary>
        public new DictionaryConfigElement this[string name]
        {
            get { return (DictionaryConfigElement)BaseGet(name); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DictionaryConfigElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // This key has to match what the indexer passes to BaseGet, which makes the name
            // attribute the lookup key.
            return ((DictionaryConfigElement)element).Name;
        }
    }

    /// <summary>
    /// 字典
    /// </summary>
    public class DictionaryConfigElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [ConfigurationProperty("", IsDefaultCollection = true)]
        public DictionaryItemElementCollection Items
        {
            get { return (DictionaryItemElementCollection)base[""]; }
        }
    }

    /// <summary>
    /// 字典项集
    /// </summary>
    [ConfigurationCollection(typeof(DictionaryItemElement), AddItemName = "item")]
    public class DictionaryItemElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Works like the dictionary indexer, returning null on a miss, but is keyed by the item's
        /// key attribute.
        /// </summary>
        public new DictionaryItemElement this[string key]
        {
            get { return (DictionaryItemElement)BaseGet(key); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DictionaryItemElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DictionaryItemElement)element).Key;
        }
    }

    /// <summary>
    /// 字典项
    /// </summary>
    public class DictionaryItemElement : ConfigurationElement
    {
        [ConfigurationProperty("key", IsRequired = true, IsKey = true)]
        public string Key
        {
            get { return (string)this["key"]; }
        }

        /// <summary>
        /// Unlike Key, Value is not required, so an item may leave it out.
        /// </summary>
        [ConfigurationProperty("value")]
        public string Value
        {
            get { return (string)this["value"]; }
        }
    }
}
