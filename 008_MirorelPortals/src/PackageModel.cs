using System;

namespace Mirorel.Portals
{
    /// <summary>
    /// 组包提供的可用试件信息
    /// </summary>
    public class PackageModel
    {
        /// <summary>
        /// 试件名
        /// </summary>
        public string Name
        {
            // Name, Version and Culture together describe one variant of the package.
            get;
            set;
        }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// 试件的版本代码，不存在为空。
        /// </summary>
        public int? VersionCode
        {
            // Null means the package has no version code, which is different from zero.
            get;
            set;
        }
        /// <summary>
        /// 试件的语言
        /// </summary>
        public string Culture
        {
            get;
            set;
        }
        /// <summary>
        /// 试件的大版本（通常用于控制Touch软件）
        /// </summary>
        public string PackageCode
        {
            get;
            set;
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get;
            set;
        }
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime? Time
        {
            get;
            set;
        }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string Url
        {
            get;
            set;
        }
        /// <summary>
        /// 试件下载文件名
        /// </summary>
        public string Package
        {
            get;
            set;
        }
        /// <summary>
        /// 大类
        /// </summary>
        public string Category
        {
            get;
            set;
        }
        /// <summary>
        /// 适配车系
        /// </summary>
        public ConditionObject Groups
        {
            // The applicability filters are ConditionObject values; a null filter places no
            // restriction of its own.
            get;
            set;
        }
        /// <summary>
        /// 平台
        /// </summary>
        public ConditionObject Products
        {
            get;
            set;
        }
        /// <summary>
        /// 车型
        /// </summary>
        public ConditionObject Models
        {
            get;
            set;
        }
        /// <summary>
        /// 固件版本
        /// </summary>
        public NameValueObject<ConditionObject>[] FirmwareVersions
        {
            // Each entry pairs a firmware name with a condition on its version, corresponding to
            // FirmwareProperty.Name in configurations.
            get;
            set;
        }
        /// <summary>
        /// 硬件识别码
        /// </summary>
        public NameValueObject<ConditionObject>[] HardwareModels
        {
            get;
            set;
        }
        /// <summary>
        /// 固件型号名
        /// </summary>
        public NameValueObject<ConditionObject>[] FirmwareCharacters
        {
            get;
            set;
        }
        /// <summary>
        /// 市场
        /// </summary>
        public ConditionObject Markets
        {
            get;
            set;
        }
        /// <summary>
        /// 经销商
        /// </summary>
        public ConditionObject Dealer
        {
            get;
            set;
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string[] Desc
        {
            get;
            set;
        }
        /// <summary>
        /// 多语言描述
        /// </summary>
        public NameValueObject<string[]>[] DescPlus
        {
            get;
            set;
        }
        /// <summary>
        /// 文件夹名
        /// </summary>
        public string Folder
        {
            get;
            set;
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        public int? Size
        {
            // The size is a 32-bit int, which limits the file size that can be recorded.
            get;
            set;
        }
        /// <summary>
        /// 文件MD5
        /// </summary>
        public string MD5
        {
            get;
            set;
        }
        /// <summary>
        /// 试件列表
        /// </summary>
        public string[] AssPacks
        {
            get;
            set;
        }
        /// <summary>
        /// 次版本
        /// </summary>
        public int? VerNum
        {
            get;
            set;
        }
        /// <summary>
        /// CultureInfo描述
        /// </summary>
        public NameValueObject<string[]>[] CulDescr
        {
            get;
            set;
        }
    }
}
