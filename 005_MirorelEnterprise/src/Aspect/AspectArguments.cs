using System.Dynamic;
using System;

namespace Mirorel.Enterprise.Aspect
{
    /// <summary>
    /// 切面编程所用数据
    /// </summary>
    public class AspectArguments
    {
        #region properties
        /// <summary>
        /// 切面名称
        /// </summary>
        public string AspectName { get; internal set; }

        /// <summary>
        /// 方法名称
        /// </summary>
        public string MethodName { get; internal set; }

        /// <summary>
        /// 是否是属性请求
        /// </summary>
        public bool IsPropertyCall { get; internal set; }

        /// <summary>
        /// 是否是属性设置
        /// </summary>
        public bool IsSetPropertyCall { get; internal set; }

        /// <summary>
        /// 是否是方法请求
        /// </summary>
        public bool IsMethodCall { get; internal set; }

        /// <summary>
        /// 状态参数
        /// </summary>
        public object[] UserStates { get; internal set; }

        /// <summary>
        /// 参数数组
        /// </summary>
        public object[] Args { get; internal set; }

        /// <summary>
        /// in参数列表
        /// </summary>
        public object[] InArgs { get; internal set; }

        /// <summary>
        /// 输入的参数数量
        /// </summary>
        public int InArgCount { get; internal set; }

        /// <summary>
        /// 参数数量
        /// </summary>
        public int ArgCount { get; internal set; }

        /// <summary>
        /// 是否含有VarArgs
        /// </summary>
        public bool HasVarArgs { get; internal set; }

        /// <summary>
        /// 返回值
        /// </summary>
        public object ReturnValue { get; internal set; }

        /// <summary>
        /// 异常
        /// </summary>
        public Exception Exception { get; internal set; }

        #endregion

        #region methods
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public AspectArguments()
            : base() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aspectName">切面名称</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="isPropertyCall">是否是属性请求</param>
        /// <param name="isMethodCall">是否是方法请求</param>
        /// <param name="userStates">状态参数</param>
        /// <param name="methodArguments">参数数组</param>
        /// <param name="argumentCount">参数数量</param>
        /// <param name="ex">异常</param>
        public AspectArguments(string aspectName,
                                string methodName,
                                bool isPropertyCall,
                                bool isMethodCall,
                                object[] userStates,
                                object[] methodArguments,
                                int argumentCount,
                                Exception ex)
        {
            // IsSetPropertyCall, InArgs, InArgCount, HasVarArgs and ReturnValue are not set here
            // and keep their defaults.
            AspectName = aspectName;
            MethodName = methodName;
            IsPropertyCall = isPropertyCall;
            IsMethodCall = isMethodCall;
            UserStates = userStates;
            Args = methodArguments;
            ArgCount = argumentCount;
            Exception = ex;
        }
        #endregion
    }
}
