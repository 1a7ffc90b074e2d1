namespace Mirorel.Portals
{
    /// <summary>
    /// 指导流程配置
    /// </summary>
    public class OSProperty : DisplayProperty
    {
    }
}
