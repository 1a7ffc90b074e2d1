using System;

namespace Mirorel.Enterprise.Localization
{
    /// <summary>
    /// 本地化文本管理器（按当前线程的UI语言取文本）
    /// </summary>
    public interface ILocalizationManager : IDisposable
    {
        /// <summary>
        /// 取键对应的本地化文本，找不到时返回键本身
        /// </summary>
        string Text(string key);
    }
}
