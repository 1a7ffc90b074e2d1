/*
 * Describes a product configuration with the same identifying fields as Config, plus feature
 * sections Global, ECUData, ECUPic, OBD, OS, Display and VehFuncs. The static Inherit fills the
 * child's missing values from its parent in place and returns that same child. It replaces whole
 * values only. Unlike Config.Inherit it merges no name-keyed lists, so a child array or section,
 * once present, hides the parent's entirely.
 */
using System;
using MongoDB.Bson;

namespace Mirorel.Portals
{
    /// <summary>
    /// 产品配置数据
    /// </summary>
    public class Configuration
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
        /// 全局搜索配置
        /// </summary>
        public GlobalProperty Global
        {
            get;
            set;
        }
        /// <summary>
        /// ECU电脑图配置
        /// </summary>
        public ECUDataProperty ECUData
        {
            get;
            set;
        }
        /// <summary>
        /// ECU实物图配置
        /// </summary>
        public ECUPicProperty ECUPic
        {
            get;
            set;
        }
        /// <summary>
        /// OBD配置
        /// </summary>
        public OBDProperty OBD
        {
            get;
            set;
        }
        /// <summary>
        /// 指导流程配置
        /// </summary>
        public OSProperty OS
        {
            get;
            set;
        }
        /// <summary>
        /// 诊断结果配置
        /// </summary>
        public DisplayProperty Display
        {
            get;
            set;
        }
        /// <summary>
        /// 车辆功能配置
        /// </summary>
        public VehFuncsProperty VehFuncs
        {
            get;
            set;
        }
        /// <summary>
        /// 继承父配置，返回合配置的数据
        /// </summary>
        /// <param name="child">子配置</param>
        /// <param name="parent">父配置</param>
        /// <returns></returns>
        public static Configuration Inherit(Configuration child, Configuration parent)
        {
            // A null child yields null, and a null parent returns the child unchanged. Otherwise
            // the child object itself is modified and returned, not a copy.
            if (child == null)
            {
                return null;
            }
            if (parent == null)
            {
                return child;
            }
            //Product
            if (string.IsNullOrEmpty(child.Product))
            {
                // Strings count as missing when null or empty. Name, Description, Parent, Type,
                // StartTime and EndTime are not inherited.
                child.Product = parent.Product;
            }
            //Model
            if (string.IsNullOrEmpty(child.Model))
            {
                child.Model = parent.Model;
            }
            //Culture
            if (string.IsNullOrEmpty(child.Culture))
            {
                child.Culture = parent.Culture;
            }
            //Mode
            if (string.IsNullOrEmpty(child.Mode))
            {
                child.Mode = parent.Mode;
            }
            //Firmwares
            if (child.Firmwares == null)
            {
                // Reference properties are inherited only when null, so an empty Firmwares or
                // HardwareModels array in the child blocks the parent's array. Values taken from
                // the parent are shared references, not copies.
                child.Firmwares = parent.Firmwares;
            }
            //ProLineInfos
            if (child.ProLineInfos == null)
            {
                child.ProLineInfos = parent.ProLineInfos;
            }
            //HardwareModels
            if (child.HardwareModels == null)
            {
                child.HardwareModels = parent.HardwareModels;
            }
            //Markets
            if (child.Markets == null)
            {
                // Conditions are taken as whole objects: a child Markets of any type, valid or
                // not, keeps precedence over the parent's.
                child.Markets = parent.Markets;
            }
            //Dealer
            if (child.Dealer == null)
            {
                child.Dealer = parent.Dealer;
            }
            //Global
            if (child.Global == null)
            {
                // Each feature section is taken from the parent as one block when the child lacks
                // it; a partly filled child section is not completed field by field.
                child.Global = parent.Global;
            }
            //ECUData
            if (child.ECUData == null)
            {
                child.ECUData = parent.ECUData;
            }
            //ECUPic
            if (child.ECUPic == null)
            {
                child.ECUPic = parent.ECUPic;
            }
            //OBD
            if (child.OBD == null)
            {
                child.OBD = parent.OBD;
            }
            //OS
            if (child.OS == null)
            {
                child.OS = parent.OS;
            }
            //Display
            if (child.Display == null)
            {
                child.Display = parent.Display;
            }
            //VehFuncs
            if (child.VehFuncs == null)
            {
                child.VehFuncs = parent.VehFuncs;
            }
            // The return value is the same reference as child, so one call can feed the next
            // level: Inherit(Inherit(c, p), gp) fills c from p first and then from gp.
            return child;
        }
    }
}
