/*
 * Holds one named product or service configuration and the rules that relate it to a parent
 * configuration. Inherit fills this instance's missing values from a parent and merges the
 * name-keyed lists rather than replacing them. IsSubsetOf checks that this configuration stays
 * within a master whose Name matches its Parent, and it hands the Markets and Dealer checks to
 * ConditionObject.IsSubsetOf. ToUpdateParameters flattens the fields that are set into name/value
 * pairs, using MongoDB BsonArray values for condition operands. IsOutOfDate compares EndTime with
 * the local clock.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mirorel.Portals
{
    /// <summary>
    /// 产品配置数据
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 产品配置
        /// </summary>
        public const string CONFIG_TYPE_PRODUCT = "Product";
        /// <summary>
        /// 服务配置
        /// </summary>
        public const string CONFIG_TYPE_SERVICE = "Service";
        /// <summary>
        /// 平板电脑版
        /// </summary>
        public const string PRODUCT_ANDROIDPAD = "AndroidPad";
        /// <summary>
        /// 手机版
        /// </summary>
        public const string PRODUCT_ANDROIDAPP = "AndroidApp";
        /// <summary>
        /// 苹果客户端
        /// </summary>
        public const string PRODUCT_IOSAPP = "IOSApp";
        /// <summary>
        /// 窗口客户端
        /// </summary>
        public const string PRODUCT_WINDOWSAPP = "WindowsApp";
        /// <summary>
        /// 传统版、车载版、PCTool
        /// </summary>
        public const string PRODUCT_TRADITIONAL = "Traditional";
        /// <summary>
        /// 配置名
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 配置描述
        /// </summary>
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// 父配置名称
        /// </summary>
        public string Parent
        {
            get;
            set;
        }
        /// <summary>
        /// 类型
        /// </summary>
        /// <remarks>
        /// 可以为 Product, Service, or other defined
        /// </remarks>
        public string Type
        {
            get;
            set;
        }
        /// <summary>
        /// 产品
        /// </summary>
        /// <remarks>
        /// Product 支持 AndroidPad，AndroidApp，Traditional，IOSApp，WindowsApp
        /// </remarks>
        public string Product
        {
            get;
            set;
        }
        /// <summary>
        /// 型号
        /// </summary>
        public string Model
        {
            get;
            set;
        }
        /// <summary>
        /// 语言
        /// </summary>
        public string Culture
        {
            get;
            set;
        }
        /// <summary>
        /// 模式
        /// </summary>
        public string Mode
        {
            get;
            set;
        }
        /// <summary>
        /// 固件过滤
        /// </summary>
        public FirmwareProperty[] Firmwares
        {
            get;
            set;
        }
        /// <summary>
        /// 平台类型
        /// </summary>
        public ProLineInfosProperty ProLineInfos
        {
            get;
            set;
        }
        /// <summary>
        /// 硬件识别码
        /// </summary>
        public NameValueObject<string>[] HardwareModels
        {
            get;
            set;
        }
        /// <summary>
        /// 其他配置
        /// </summary>
        public NameValueObject<string>[] Misc
        {
            get;
            set;
        }
        /// <summary>
        /// 权限过滤
        /// </summary>
        public ConditionObject Markets
        {
            get;
            set;
        }
        /// <summary>
        /// 权限过滤
        /// </summary>
        public ConditionObject Dealer
        {
            get;
            set;
        }
        /// <summary>
        /// 配置生效时间
        /// </summary>
        public DateTime? StartTime
        {
            get;
            set;
        }
        /// <summary>
        /// 配置失效时间
        /// </summary>
        public DateTime? EndTime
        {
            get;
            set;
        }
        /// <summary>
        /// 软件、诊断试件的配置定义
        /// </summary>
        public PackageProfile Packages
        {
            get;
            set;
        }
        /// <summary>
        /// 从父级配置继承下来
        /// </summary>
        /// <remarks>
        /// 注意，这会改变当前实例。
        /// </remarks>
        /// <param name="parent"></param>
        public void Inherit(Config parent)
        {
            // Inherit mutates this instance and may leave it sharing objects with the parent, such
            // as ProLineInfos, Markets and appended list items, so later changes to those objects
            // show through on both sides.
            if (parent == null)
            {
                return;
            }
            //Type
            if (string.IsNullOrEmpty(Type))
            {
                // Scalar strings treat null and empty alike as missing. Name, Description, Parent,
                // StartTime and EndTime are never inherited.
                Type = parent.Type;
            }
            //Product
            if (string.IsNullOrEmpty(Product))
            {
                Product = parent.Product;
            }
            //Model
            if (string.IsNullOrEmpty(Model))
            {
                Model = parent.Model;
            }
            //Culture
            if (string.IsNullOrEmpty(Culture))
            {
                Culture = parent.Culture;
            }
            //Mode
            if (string.IsNullOrEmpty(Mode))
            {
                Mode = parent.Mode;
            }
            //Firmware
            List<FirmwareProperty> arr = new List<FirmwareProperty>();
            // Firmwares are merged by Name: child entries keep their position, and a parent entry
            // with a new Name is appended. A child entry with a matching Name fills its blank
            // fields from the parent entry through FirmwareProperty.Inherit.
            if (Firmwares != null && Firmwares.Length > 0)
            {
                arr.AddRange(Firmwares);
            }
            if (parent.Firmwares != null && parent.Firmwares.Length > 0)
            {
                foreach (var item in parent.Firmwares)
                {
                    // FirstOrDefault matches only the first child entry with that Name, so later
                    // child duplicates are left untouched.
                    var it = arr.Where(d => d.Name == item.Name).FirstOrDefault();
                    if (it == null)
                    {
                        arr.Add(item);
                    }
                    else
                    {
                        it.Inherit(item);
                    }
                }
            }
            // The array is replaced only when the merge produced entries; if both sides were
            // empty, a null or empty child array stays as it was.
            if (arr.Count > 0)
            {
                Firmwares = arr.ToArray();
            }
            //ProLineInfos
            if (ProLineInfos == null)
            {
                ProLineInfos = parent.ProLineInfos;
            }
            //HardwareModels
            List<NameValueObject<string>> arr1 = new List<NameValueObject<string>>();
            if (HardwareModels != null && HardwareModels.Length > 0)
            {
                arr1.AddRange(HardwareModels);
            }
            // HardwareModels entries merge by name, and a child value is replaced only when it is
            // null. An empty string in the child is therefore kept, unlike the scalar fields
            // above.
            if (parent.HardwareModels != null && parent.HardwareModels.Length > 0)
            {
                foreach (var item in parent.HardwareModels)
                {
                    var it = arr1.Where(d => d.name == item.name).FirstOrDefault();
                    if (it == null)
                    {
                        arr1.Add(item);
                    }
                    else if (it.value == null)
                    {
                        it.value = item.value;
                    }
                }
            }
            if (arr1.Count > 0)
            {
                HardwareModels = arr1.ToArray();
            }
            //Misc
            List<NameValueObject<string>> arr2 = new List<NameValueObject<string>>();
            if (Misc != null && Misc.Length > 0)
            {
                arr2.AddRange(Misc);
            }
            // Misc merges the same way: child [{x: null}] with parent [{x: "1"},{y: "2"}] becomes
            // [{x: "1"},{y: "2"}], with the child's x object mutated in place.
            if (parent.Misc != null && parent.Misc.Length > 0)
            {
                foreach (var item in parent.Misc)
                {
                    var it = arr2.Where(d => d.name == item.name).FirstOrDefault();
                    if (it == null)
                    {
                        arr2.Add(item);
                    }
                    else if (it.value == null)
                    {
                        it.value = item.value;
                    }
                }
            }
            if (arr2.Count > 0)
            {
                Misc = arr2.ToArray();
            }
            //Markets
            if (Markets == null)
            {
                // Markets and Dealer are taken whole, as shared references, only when the child
                // has none; conditions are never merged here.
                Markets = parent.Markets;
            }
            //Dealer
            if (Dealer == null)
            {
                Dealer = parent.Dealer;
            }
            if (Packages == null && parent.Packages != null)
            {
                Packages = parent.Packages;
            }
            else if (Packages != null)
            {
                // When both sides have Packages, the child's profile merges itself through
                // PackageProfile.Inherit. That call receives the parent's Packages even when it is
                // null.
                Packages.Inherit(parent.Packages);
            }
        }
        /// <summary>
        /// 转换成数据库参数
        /// </summary>
        /// <returns></returns>
        public virtual List<NameValueObject<object>> ToUpdateParameters()
        {
            // Only non-null fields are emitted, so a null property is left out of the list rather
            // than written as null. Name, Product, Firmwares, HardwareModels, Misc and Packages
            // are never included by this method.
            List<NameValueObject<object>> ret = new List<NameValueObject<object>>();
            if (Description != null)
            {
                ret.Add(new NameValueObject<object> { name = "Description", value = Description });
            }
            if (Parent != null)
            {
                ret.Add(new NameValueObject<object> { name = "Parent", value = Parent });
            }
            if (Type != null)
            {
                ret.Add(new NameValueObject<object> { name = "Type", value = Type });
            }
            if (Model != null)
            {
                ret.Add(new NameValueObject<object> { name = "Model", value = Model });
            }
            if (Culture != null)
            {
                ret.Add(new NameValueObject<object> { name = "Culture", value = Culture });
            }
            if (Mode != null)
            {
                ret.Add(new NameValueObject<object> { name = "Mode", value = Mode });
            }
            if (StartTime.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "StartTime", value = StartTime.Value });
            }
            if (EndTime.HasValue)
            {
                ret.Add(new NameValueObject<object> { name = "EndTime", value = EndTime.Value });
            }
            if (ProLineInfos != null)
            {
                if (ProLineInfos.Character != null)
                {
                    // ProLineInfos members are emitted one by one under dotted names, each only
                    // when non-null.
                    ret.Add(new NameValueObject<object> { name = "ProLineInfos.Character", value = ProLineInfos.Character });
                }
                if (ProLineInfos.Name != null)
                {
                    ret.Add(new NameValueObject<object> { name = "ProLineInfos.Name", value = ProLineInfos.Name });
                }
                if (ProLineInfos.No != null)
                {
                    ret.Add(new NameValueObject<object> { name = "ProLineInfos.No", value = ProLineInfos.No });
                }
            }
            if (Markets != null)
            {
                // Cond is emitted whenever the condition exists, but Expr only when non-null, with
                // the operands wrapped in a BsonArray.
                ret.Add(new NameValueObject<object> { name = "Markets.Cond", value = Markets.Cond });
                if (Markets.Expr != null)
                {
                    ret.Add(new NameValueObject<object> { name = "Markets.Expr", value = new BsonArray(Markets.Expr) });
                }
            }
            if (Dealer != null)
            {
                ret.Add(new NameValueObject<object> { name = "Dealer.Cond", value = Dealer.Cond });
                if (Dealer.Expr != null)
                {
                    ret.Add(new NameValueObject<object> { name = "Dealer.Expr", value = new BsonArray(Dealer.Expr) });
                }
            }
            return ret;
        }

        /// <summary>
        /// 判断是否为指定配置的子集
        /// </summary>
        /// <param name="master"></param>
        /// <returns>
        /// 如果为指定配置的子集返回 true，否则返回 false。
        /// </returns>
        public bool IsSubsetOf(Config master)
        {
            // Unlike ConditionObject.IsSubsetOf, a null master fails here.
            if (master == null)
            {
                return false;
            }
            //Parent
            if (Parent != master.Name)
            {
                // The child must name the master as its parent exactly; two null values count as
                // equal and pass.
                return false;
            }
            //Type
            if (!string.IsNullOrEmpty(Type) && Type != master.Type)
            {
                // For Type, Product, Model and Culture, a blank child value acts as a wildcard. A
                // set value must equal the master's value, so a null master value fails it.
                return false;
            }
            //Product
            if (!string.IsNullOrEmpty(Product) && Product != master.Product)
            {
                return false;
            }
            //Model
            if (!string.IsNullOrEmpty(Model) && Model != master.Model)
            {
                return false;
            }
            //Culture
            if (!string.IsNullOrEmpty(Culture) && Culture != master.Culture)
            {
                return false;
            }
            //Mode
            if (!string.IsNullOrEmpty(master.Mode) && !string.IsNullOrEmpty(Mode) && Mode != master.Mode)
            {
                // Mode is looser: a blank value on either side passes.
                return false;
            }
            //Markets
            if (Markets != null && Markets.IsValid())
            {
                // A valid child condition needs a valid master condition that contains it. An
                // absent or invalid child condition imposes nothing and passes.
                if (master.Markets != null && master.Markets.IsValid())
                {
                    if (!Markets.IsSubsetOf(master.Markets))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            //Dealer
            if (Dealer != null && Dealer.IsValid())
            {
                // Dealer follows the same rule as Markets.
                if (master.Dealer != null && master.Dealer.IsValid())
                {
                    if (!Dealer.IsSubsetOf(master.Dealer))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            //StartTime
            if (StartTime.HasValue)
            {
                if (master.StartTime.HasValue)
                {
                    // The child may start no earlier and end no later than the master. A missing
                    // time on either side skips that check, so a child with an EndTime passes
                    // against an open-ended master.
                    if (StartTime.Value < master.StartTime.Value)
                    {
                        return false;
                    }
                }
            }
            //EndTime
            if (EndTime.HasValue)
            {
                if (master.EndTime.HasValue)
                {
                    if (EndTime.Value > master.EndTime.Value)
                    {
                        return false;
                    }
                }
            }
            //软件、诊断试件的配置定义
            if (Packages != null && master.Packages != null)
            {
                // Packages are compared only when both sides have them.
                if (!Packages.IsSubsetOf(master.Packages))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 判断配置是否过期
        /// </summary>
        public bool IsOutOfDate
        {
            get
            {
                // A configuration with no EndTime never expires. DateTime.ToLocalTime treats an
                // EndTime of Kind Unspecified as UTC and leaves a Local one unchanged before the
                // comparison with DateTime.Now.
                if (!EndTime.HasValue)
                {
                    return false;
                }
                return EndTime.Value.ToLocalTime() < DateTime.Now;
            }
        }
    }
}
