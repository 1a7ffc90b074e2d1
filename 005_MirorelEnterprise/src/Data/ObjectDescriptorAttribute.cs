using System;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 对象描述特性（如枚举值的显示文字）。
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ObjectDescriptorAttribute : Attribute
    {
        /// <summary>
        /// 创建描述
        /// </summary>
        /// <param name="description">描述文字</param>
        public ObjectDescriptorAttribute(string description)
        {
            this.Description = description;
        }

        /// <summary>
        /// 描述文字
        /// </summary>
        public string Description { get; private set; }
    }
}
