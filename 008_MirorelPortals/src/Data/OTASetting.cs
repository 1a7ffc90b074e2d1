/*
 * Decides whether a device passes a set of named settings, given its serial number, its group and
 * a current count; each setting carries a string array. The instance Pass checks one setting for
 * one device. The static Pass takes one setting for each known name from an array and requires
 * every setting it takes to pass. The per-day setting compares its limit with a count the caller
 * supplies and counts nothing itself. padotaconfig adds a MongoDB ObjectId to padotaconfigModel so
 * it can be stored.
 */
using System;
using System.Linq;
using Mirorel.NoSql;
using Mirorel.Enterprise;

namespace Mirorel.Portals.Data
{
    public class OTASetting
    {
        /// <summary>
        /// These are the five setting names that the switch in Pass matches. The comparison is
        /// exact and case-sensitive, and any other name makes the instance Pass return false.
        /// </summary>
        public const string OTASETTING_PERDAY = "perday";
        public const string OTASETTING_ALLOWDEVS = "allowdevs";
        public const string OTASETTING_NALLOWDEVS = "nallowdevs";
        public const string OTASETTING_ALLOWGRPS = "allowgrps";
        public const string OTASETTING_NALLOWGRPS = "nallowgrps";

        /// <summary>
        /// 设置名
        /// 每日允许更新条数（指定的SN无限制）（ 设置类型的名称：perday ,值是数组类型，长度为1的字符串数组，只允许一个字符串，转化为数字后数值小于零表示无限制，大于0代表限制条数）
        /// 允许下载安装的设备SN(设置类型的名称：allowdevs，值就是字符串数组，表示允许安装的设备的SN写在这个数组里)
        /// 不允许下载安装的设备SN(设置类型的名称：nallowdevs，值就是字符串数组，表示不允许安装的设备的SN写在这个数组里)
        /// 允许下载安装设备的分组(设置类型的名称：allowgrps，值就是字符串数组，表示允许安装的设备组的Group写在这个数组里)
        /// 不允许下载安装设备的分组(设置类型的名称：nallowgrps，值就是字符串数组，表示不允许安装的设备组的Group写在这个数组里)
        /// </summary>
        public string name
        {
            set;
            get;
        }

        /// <summary>
        /// 设置是否有效
        /// </summary>
        public bool? valid
        {
            set;
            get;
        }

        /// <summary>
        /// 附带的值，根据设置类型会有不同的附带类型
        /// </summary>
        public string[] vals
        {
            set;
            get;
        }

        /// <summary>
        /// An empty sno or name always fails. A setting whose valid is false always passes, so
        /// disabling a setting lets every device through that check.
        /// </summary>
        public bool Pass(string sno,string group,int? curnum)
        {
            if (string.IsNullOrEmpty(sno) || string.IsNullOrEmpty(name))
                return false;

            if (valid != null)
            {
                if (!valid.Value)
                    return true;
            }

            switch (name)
            {
                case OTASETTING_PERDAY:
                    {
                        if (curnum == null || curnum < 0)
                            return true;

                        if (vals == null || vals.Length == 0)
                            return true;

                       // A value that does not parse leaves limit at 0, so the device fails
                       // whenever a non-negative count is given. Example: vals ["10"] passes
                       // curnum 9 (10 > 9) and fails curnum 10.
                       int limit = 0;
                       int.TryParse(vals[0], out limit);
                       return limit > curnum.Value;
                    };
                case OTASETTING_ALLOWDEVS:
                    {
                        // Contains uses exact, case-sensitive string equality. An empty allow list
                        // admits no device, while the deny list below treats an empty list as
                        // denying no one.
                        if (vals == null || vals.Length == 0)
                            return false;

                        return vals.Contains(sno);

                    };
                case OTASETTING_NALLOWDEVS:
                    {
                        if (vals == null || vals.Length == 0)
                            return true;

                        return !vals.Contains(sno);

                    };
                case OTASETTING_ALLOWGRPS:
                    {
                        // The group checks mirror the device checks, except that a device with no
                        // group fails the allow list and passes the deny list.
                        if (string.IsNullOrEmpty(group) || vals == null || vals.Length == 0)
                            return false;

                        return vals.Contains(group);

                    };
                case OTASETTING_NALLOWGRPS:
                    {
                        if (string.IsNullOrEmpty(group) || vals == null || vals.Length == 0)
                            return true;

                        return !vals.Contains(group);
                    };
            }

            return false;
        }

        /// <summary>
        /// All settings must pass, and no settings means allowed. Only the first setting of each
        /// name is used, and later duplicates are ignored. Both allow lists must pass, so a device
        /// needs to be listed and also be in a listed group.
        /// </summary>
        public static bool Pass(OTASetting[] settings, string sno, string group, int? curnum)
        {
            // A null element in settings throws when its name is read in the lookups below.
            // Settings whose names are not among the five constants are ignored. A failed per-day
            // check returns the same false as a denied device.
            if (settings == null || settings.Length == 0)
                return true;

            var per = settings.Where(item => (item.name == OTASetting.OTASETTING_PERDAY)).FirstOrDefault();
            var denyGroups = settings.Where(item => (item.name == OTASetting.OTASETTING_NALLOWGRPS)).FirstOrDefault();
            var denyDevs = settings.Where(item => (item.name == OTASetting.OTASETTING_NALLOWDEVS)).FirstOrDefault();
            var allowDevs = settings.Where(item => (item.name == OTASetting.OTASETTING_ALLOWDEVS)).FirstOrDefault();
            var allowGroups = settings.Where(item => (item.name == OTASetting.OTASETTING_ALLOWGRPS)).FirstOrDefault();

            if (per != null && !per.Pass(sno, group, curnum))
                return false;
            if (denyGroups != null && !denyGroups.Pass(sno, group, curnum))
                return false;
            if (denyDevs != null && !denyDevs.Pass(sno, group, curnum))
                return false;
            if (allowGroups != null && !allowGroups.Pass(sno, group, curnum))
                return false;
            if (allowDevs != null && !allowDevs.Pass(sno, group, curnum))
                return false;
            return true;
        }
    }

    public class padotaconfig : padotaconfigModel, IMongoModel
    {
        public MongoDB.Bson.ObjectId Id
        {
            get;
            set;
        }
    }
}
