namespace Mirorel.Portals
{
    /// <summary>
    /// OBD配置
    /// </summary>
    public class OBDProperty : ECUDataProperty
    {
    }
}
