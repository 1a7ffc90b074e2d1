using System.Collections.Generic;
using Mirorel.Portals.NoSql;
using Mirorel.Portals.NoSql.Diagnosis;
using Mirorel.Portals.NoSql.Scan;

namespace Mirorel.Portals
{
    /// <summary>
    /// 扩展方法类
    /// </summary>
    public static class ExtendMethods
    {
        /// <summary>
        /// 转换数据为 PackageWrap 列表
        /// </summary>
        /// <param name="packages"></param>
        /// <returns>
        /// PackageWrap 列表
        /// </returns>
        public static List<PackageWrap> ToPackageWrapList(this IEnumerable<SoftPackage> packages)
        {
            // A null source yields an empty list rather than null.
            List<PackageWrap> ret = new List<PackageWrap>();
            if (packages != null)
            {
                foreach (var item in packages)
                {
                    ret.Add(PackageWrap.WrapWithId(item));
                }
            }
            return ret;
        }

        /// <summary>
        /// 转换数据为 PackageWrap 数组
        /// </summary>
        /// <param name="packages"></param>
        /// <returns>
        /// PackageWrap 数组
        /// </returns>
        public static PackageWrap[] ToPackageWrapArray(this IEnumerable<SoftPackage> packages)
        {
            // Null input gives an empty array.
            return packages.ToPackageWrapList().ToArray();
        }

        /// <summary>
        /// 转换数据为 DiagnosisRecord 列表
        /// </summary>
        /// <param name="records"></param>
        /// <returns></returns>
        public static List<DiagnosisRecord> ToDiagnosisRecordList(this IEnumerable<DbDiagnosisRecord> records)
        {
            List<DiagnosisRecord> ret = new List<DiagnosisRecord>();
            if (records != null)
            {
                foreach (var item in records)
                {
                    // This depends on DbDiagnosisRecord being assignable to DiagnosisRecord. The
                    // items are added as they are, not wrapped.
                    ret.Add(item);
                }
            }
            return ret;
        }

        /// <summary>
        /// 转换数据为 DiagnosisRecord 数组
        /// </summary>
        /// <param name="records"></param>
        /// <returns></returns>
        public static DiagnosisRecord[] ToDiagnosisRecordArray(this IEnumerable<DbDiagnosisRecord> records)
        {
            return records.ToDiagnosisRecordList().ToArray();
        }

        /// <summary>
        /// 转换数据为 DiagnosisRecordWrap 列表
        /// </summary>
        /// <param name="records"></param>
        /// <returns>
        /// DiagnosisRecordWrap 列表
        /// </returns>
        public static List<DiagnosisRecordWrap> ToDiagnosisRecordWrapList(this IEnumerable<DbDiagnosisRecord> records)
        {
            List<DiagnosisRecordWrap> ret = new List<DiagnosisRecordWrap>();
            if (records != null)
            {
                foreach (var item in records)
                {
                    ret.Add(DiagnosisRecordWrap.WrapWithId(item));
                }
            }
            return ret;
        }

        /// <summary>
        /// 转换数据为 DiagnosisRecordWrap 数组
        /// </summary>
        /// <param name="records"></param>
        /// <returns>
        /// DiagnosisRecordWrap 数组
        /// </returns>
        public static DiagnosisRecordWrap[] ToDiagnosisRecordWrapArray(this IEnumerable<DbDiagnosisRecord> records)
        {
            return records.ToDiagnosisRecordWrapList().ToArray();
        }

        /// <summary>
        /// 转换数据为 ScanRecordWrap 列表
        /// </summary>
        /// <param name="records"></param>
        /// <returns></returns>
        public static List<ScanRecordWrap> ToScanRecordWrapList(this IEnumerable<DbScanRecord> records)
        {
            List<ScanRecordWrap> ret = new List<ScanRecordWrap>();
            if (records != null)
            {
                foreach (var item in records)
                {
                    ret.Add(ScanRecordWrap.WrapWithId(item));
                }
            }
            return ret;
        }
        /// <summary>
        /// 转换数据为 ScanRecordWrap 数组
        /// </summary>
        /// <param name="records"></param>
        /// <returns></returns>
        public static ScanRecordWrap[] ToScanRecordWrapArray(this IEnumerable<DbScanRecord> records)
        {
            return records.ToScanRecordWrapList().ToArray();
        }
    }
}
