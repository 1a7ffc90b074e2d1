namespace Mirorel.Portals
{
    /// <summary>
    /// 表示字符串的名值对象
    /// </summary>
    public class NameValueStringArray : NameValueObject<string[]>
    {
    }
}
