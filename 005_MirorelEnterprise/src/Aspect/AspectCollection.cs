/*
 * Configuration collection of AspectElement entries keyed by their Name. The configuration system
 * calls CreateNewElement for each element it reads and GetElementKey to store it, and the two
 * indexers look an element up by name or by position and cast it back.
 */
using System.Configuration;

namespace Mirorel.Enterprise.Aspect
{
    /// <summary>
    /// 切面编程的元素集
    /// </summary>
    internal class AspectCollection : ConfigurationElementCollection
    {
        public new AspectElement this[string name]
        {
            get
            {
                return (AspectElement)BaseGet(name);
            }
        }

        public new AspectElement this[int index]
        {
            get
            {
                return (AspectElement)BaseGet(index);
            }
        }

        #region ConfigurationElementCollection 成员
        protected override ConfigurationElement CreateNewElement()
        {
            return new AspectElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as AspectElement).Name;
        }
       
        #endregion
    }
}
