using Mirorel.Sql;

namespace Mirorel.Portals.Data.Sql.Material
{
    /// <summary>
    /// 物料维护者
    /// </summary>
    public interface ImateMaintainer : IDataMaintainer<mate>
    {
    }

    /// <summary>
    /// 物料类别维护者
    /// </summary>
    public interface Imate_cateMaintainer : IDataMaintainer<mate_cate>
    {
    }

    /// <summary>
    /// 物料映射维护者
    /// </summary>
    public interface Imate_mapMaintainer : IDataMaintainer<mate_map>
    {
    }

    /// <summary>
    /// 物料型号维护者
    /// </summary>
    public interface Imate_typeMaintainer : IDataMaintainer<mate_type>
    {
    }

    /// <summary>
    /// 型号映射维护者
    /// </summary>
    public interface Imt_mapMaintainer : IDataMaintainer<mt_map>
    {
    }
}
