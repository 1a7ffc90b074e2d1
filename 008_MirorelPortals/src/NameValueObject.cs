namespace Mirorel.Portals
{
    /// <summary>
    /// 表示名值对象的泛型类
    /// </summary>
    /// <typeparam name="TValue">值的类型</typeparam>
    public class NameValueObject<TValue>
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name
        {
            // The lowercase member names are used as the keys in Config merges and as the
            // parameter names in ToUpdateParameters.
            get;
            set;
        }
        /// <summary>
        /// 值
        /// </summary>
        public TValue value
        {
            get;
            set;
        }
    }
}
