/*
 * Contract for objects that callers explicitly open and later close.
 */
namespace Mirorel.Enterprise
{
    /// <summary>
    /// 可打开/关闭的对象
    /// </summary>
    public interface IStateObject
    {
        void Open();
        void Close();
    }
}
