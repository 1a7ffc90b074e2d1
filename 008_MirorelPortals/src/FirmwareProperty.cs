/*
 * Describes one firmware entry keyed by Name, whose File, Version and Characters values can be
 * filled from a parent entry.
 */
namespace Mirorel.Portals
{
    /// <summary>
    /// 固件通知的数据定义
    /// </summary>
    public class FirmwareProperty
    {
        /// <summary>
        /// 工具品牌
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 文件名
        /// </summary>
        public string File
        {
            get;
            set;
        }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// 固件型号名
        /// </summary>
        public string Characters
        {
            get;
            set;
        }
        /// <summary>
        /// 从父级配置继承下来
        /// </summary>
        public void Inherit(FirmwareProperty parent)
        {
            // Only blank fields are filled, and only from non-blank parent values, so Name and any
            // value the child already has stay as they are. A null parent changes nothing.
            if (parent == null)
            {
                return;
            }
            //File
            if (string.IsNullOrEmpty(File) && !string.IsNullOrEmpty(parent.File))
            {
                File = parent.File;
            }
            //Version
            if (string.IsNullOrEmpty(Version) && !string.IsNullOrEmpty(parent.Version))
            {
                Version = parent.Version;
            }
            //Character
            if (string.IsNullOrEmpty(Characters) && !string.IsNullOrEmpty(parent.Characters))
            {
                Characters = parent.Characters;
            }
        }
        /// <summary>
        /// 覆盖父级配置
        /// </summary>
        public void Overried(FirmwareProperty parent)
        {
            // Overried simply delegates to Inherit, so it also keeps the child's own values rather
            // than overwriting them with the parent's.
            Inherit(parent);
        }
    }
}
