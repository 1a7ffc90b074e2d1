/*
 * Abstract source of the upgrade package list that concrete providers supply.
 */
namespace Mirorel.TP200.Upgrader
{
    /// <summary>
    /// 升级包数据来源
    /// </summary>
    public abstract class DataSourceProvider
    {
        public abstract UpgradeData[] GetDataSource();
    }
}
