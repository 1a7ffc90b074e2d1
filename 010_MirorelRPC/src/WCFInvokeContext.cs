/*
 * Invokes a WCF service operation by name at run time. CallMetod resolves the contract type from
 * its name and closes the generic ExecuteMetod over it by reflection. ExecuteMetod builds a
 * binding from its name through CreateBinding, opens a ChannelFactory and channel to the URI, and
 * calls the named method on the channel by reflection. It tears both down before returning or
 * rethrowing. CreateWCFServiceObject uses the same binding table to return a channel proxy instead
 * of a result. TypeInfo, GenerateAssembly and DynamicClassCodeString turn a type name into C#
 * source and compile it in memory.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Reflection;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.CodeDom.Compiler;
using System.CodeDom;
using Microsoft.CSharp;

namespace Mirorel.RPC
{
    public static class WCFInvokeContext
    {
        #region CreateWCFServiceObject

        /// <summary>
        /// 根据具体地址创建一个WCF服务调用的代理类型
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="url">URL地址</param>
        /// <returns>返回一个代理类</returns>
        internal static T CreateWCFServiceObject<T>(string url)
        {
            // Defaults to the WSHttpBinding branch of CreateBinding, which has security switched
            // off.
            return CreateWCFServiceObject<T>(url, "wsHttpBinding");
        }
        /// <summary>
        /// 根据具体地址和调用协议创建一个WCF服务调用的代理类型
        /// </summary>
        /// <typeparam name="T">代理类型</typeparam>
        /// <param name="url">URL地址</param>
        /// <param name="bindingName">调用协议 如 BasicHttpBinding, NetNamedPipeBinding, NetPeerTcpBinding, NetTcpBinding, WSDualHttpBinding, WSFederationHttpBinding, WSHttpBinding </param>
        /// <returns>返回一个代理类</returns>
        internal static T CreateWCFServiceObject<T>(string url, string bindingName)
        {
            // An empty or null URL is rejected with NotSupportedException before any WCF object is
            // built.
            if (String.IsNullOrEmpty(url))
            {
                throw new System.NotSupportedException("this url isn`t Null or Empty!");
            }

            EndpointAddress endpoint = new EndpointAddress(url);
            Binding binding = CreateBinding(bindingName);
            // An unknown name or "webhttpbinding" gives no binding. The caller then receives
            // default(T), which is null for an interface contract, rather than an exception.
            if (binding == null)
            {
                return default(T);
            }

            // The factory is not disposed here, so the returned channel stays usable.
            return new ChannelFactory<T>(binding, endpoint).CreateChannel();
        }
        /// <summary>
        /// 根据调用协议的名称字符创建一个调用协议类型对象
        /// </summary>
        /// <param name="binding">调用协议名称</param>
        /// <returns>返回一个调用协议类型对象</returns>
        private static Binding CreateBinding(string binding)
        {
            // The name is matched case-insensitively by lowering it, so "NetTcpBinding" and
            // "nettcpbinding" pick the same branch. A null name throws NullReferenceException at
            // ToLower. Every call builds a new binding object.
            Binding resultBinding;
            if (binding.ToLower() == "basichttpbinding")
            {
                // Open and close may take 20 seconds, a send 1 minute 20 seconds, and
                // ReceiveTimeout is 20 minutes 20 seconds. Messages are text in UTF-8.
                BasicHttpBinding basicHttpBinding = new BasicHttpBinding()
                {
                    CloseTimeout = new TimeSpan(0, 0, 20),
                    OpenTimeout = new TimeSpan(0, 0, 20),
                    ReceiveTimeout = new TimeSpan(0, 20, 20),
                    SendTimeout = new TimeSpan(0, 1, 20),
                    MessageEncoding = WSMessageEncoding.Text,
                    TextEncoding = Encoding.UTF8
                };

                resultBinding = basicHttpBinding;
            }
            else if (binding.ToLower() == "netnamedpipebinding")
            {
                // This branch and the ones after it raise MaxReceivedMessageSize to the same
                // 65535000 limit instead of the binding's default.
                resultBinding = new NetNamedPipeBinding() { MaxReceivedMessageSize = 65535000 };
            }
            else if (binding.ToLower() == "netpeertcpbinding")
            {
                resultBinding = new NetPeerTcpBinding() { MaxReceivedMessageSize = 65535000 };
            }
            else if (binding.ToLower() == "nettcpbinding")
            {
                // Security mode None means the TCP channel carries no credentials and no
                // encryption.
                resultBinding = new NetTcpBinding() { MaxReceivedMessageSize = 65535000, Security = { Mode = SecurityMode.None } };
            }
            else if (binding.ToLower() == "wsdualhttpbinding")
            {
                resultBinding = new WSDualHttpBinding() { MaxReceivedMessageSize = 65535000 };
            }
            else if (binding.ToLower() == "webhttpbinding")
            {
                // Yields no binding, just as an unrecognized name does.
                resultBinding = null;
            }
            else if (binding.ToLower() == "wsfederationhttpbinding")
            {
                resultBinding = new WSFederationHttpBinding() { MaxReceivedMessageSize = 65535000 };
            }
            else if (binding.ToLower() == "wshttpbinding")
            {
                // The security mode is None both in the constructor and in the initializer; the
                // Windows credential types are set alongside it.
                resultBinding = new WSHttpBinding(SecurityMode.None)
                {
                    MaxReceivedMessageSize = 65535000,
                    Security = { Message = { ClientCredentialType = MessageCredentialType.Windows }, Transport = { ClientCredentialType = HttpClientCredentialType.Windows }, Mode = SecurityMode.None },
                    MessageEncoding = WSMessageEncoding.Text,
                    TextEncoding = Encoding.UTF8
                };
            }
            else
            {
                resultBinding = null;
            }

            return resultBinding;
        }
        #endregion

        #region Execute method
        /// <summary>
        /// 执行远程方法
        /// </summary>
        /// <typeparam name="T">远程类型</typeparam>
        /// <param name="bindingName">调用协议名称</param>
        /// <param name="uri">远程方法的URL地址</param>
        /// <param name="methodName">远程方法的名称</param>
        /// <param name="args">远程方法的参数</param>
        /// <returns>返回远程方法的结果对象</returns>
        internal static object ExecuteMetod<T>(string bindingName, string uri, string methodName, params object[] args)
        {
            // Each call builds its own binding, factory and channel and tears them down before
            // returning, so nothing is reused between calls.
            Binding binding = CreateBinding(bindingName);
            EndpointAddress endpoint = new EndpointAddress(uri);
            Exception ex = null;
            object result = null;
            using (ChannelFactory<T> channelFactory = new ChannelFactory<T>(binding, endpoint))
            {
                T instance = channelFactory.CreateChannel();
                using (instance as IDisposable)
                {
                    try
                    {
                        // The operation is found on the contract type by name alone; for example,
                        // "GetUser" picks typeof(T).GetMethod("GetUser"). An overloaded name
                        // throws AmbiguousMatchException, and an unknown name leaves mi null; both
                        // end in the general catch below.
                        MethodInfo mi = typeof(T).GetMethod(methodName); 
                        // args are matched to the operation's parameters by position. On success
                        // the channel is closed gracefully.
                        result = mi.Invoke(instance, args);
                        (instance as ICommunicationObject).Close();
                    }
                    catch (TimeoutException timeoutErr)
                    {
                        (instance as ICommunicationObject).Abort();
                        // Any failure aborts the channel instead of closing it, because Close on a
                        // faulted channel can itself throw. The error is kept so it can be
                        // rethrown after cleanup.
                        ex = timeoutErr;
                    }
                    catch (CommunicationException communicationErr)
                    {
                        (instance as ICommunicationObject).Abort();
                        ex = communicationErr;
                    }
                    catch (Exception vErr)
                    {
                        (instance as ICommunicationObject).Abort();
                        ex = vErr;
                    }
                }

                // The factory is closed before the saved error is rethrown, so both the channel
                // and the factory are released before the caller sees the exception.
                channelFactory.Close();
            }

            if (ex != null)
            {
                throw ex;
            }

            return result;
        }
        #endregion

        #region Call static method

        /// <summary>
        /// 静态方法调用接口
        /// </summary>
        /// <param name="objFullType">类型的全名称</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="args">方法的参数</param>
        /// <returns>返回方法的结果</returns>
        public static object CallMetod(string bindingName, string objFullType, string uri, string methodName, params object[] args)
        {
            // For example, CallMetod("nettcpbinding", "A.IFoo, A", uri, "Ping") runs
            // ExecuteMetod<A.IFoo> with an empty argument array, because args is handed over as
            // that method's params array. Exceptions from ExecuteMetod reach the caller wrapped in
            // TargetInvocationException.
            return typeof(WCFInvokeContext).GetMethod("ExecuteMetod", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(new Type[] { Type.GetType(objFullType) }).Invoke(null, new object[] { bindingName, uri, methodName, args });
        }
        #endregion

        #region inner tool method
        /// <summary>
        /// 根据类型全名称解析其相关信息
        /// </summary>
        private class TypeInfo
        {
            public string Namespace { get; private set; }
            public string Name { get; private set; }
            public string AssemblyName { get; private set; }
            public string FullTypeName { get; private set; }

            public TypeInfo(string fullTypeName)
            {
                // Requires at least one comma, and a dot in the part before it. "A.B.IFoo, Asm"
                // gives FullTypeName "A.B.IFoo", AssemblyName " Asm" with its leading space kept,
                // Name "IFoo" and Namespace "A.B". Without a comma, buf[1] throws
                // IndexOutOfRangeException; without a dot, Substring(0, -1) throws
                // ArgumentOutOfRangeException.
                string[] buf = fullTypeName.Split(new char[1] { ',' });
                this.AssemblyName = buf[1];
                this.FullTypeName = buf[0];
                int i = this.FullTypeName.LastIndexOf('.');
                this.Name = this.FullTypeName.Substring(i + 1);
                this.Namespace = this.FullTypeName.Substring(0, i);
            }
        }

        /// <summary>
        /// 利用伴随类型动态构造一个类
        /// </summary>
        /// <param name="typeName">类型全名称</param>
        /// <returns>返回构造的类型所在的程序集</returns>
        private static Assembly GenerateAssembly(string typeName)
        {
            // Compiles the source produced by DynamicClassCodeString into an in-memory assembly
            // against the listed framework references.
            TypeInfo tinfo = new TypeInfo(typeName);

            // Create a new CodeCompileUnit to contain 
            // the program graph
            CodeCompileUnit cpUnit = new CodeCompileUnit();

            CodeNamespace nspace = new CodeNamespace();

            //set used namespace
            cpUnit.Namespaces.Add(nspace);
            nspace.Imports.Add(new CodeNamespaceImport("System"));
            nspace.Imports.Add(new CodeNamespaceImport("System.Linq"));
            nspace.Imports.Add(new CodeNamespaceImport("using System.Collections.Generic;"));
            nspace.Imports.Add(new CodeNamespaceImport("using System.Text;"));
            nspace.Imports.Add(new CodeNamespaceImport("using System.ServiceModel;"));
            nspace.Imports.Add(new CodeNamespaceImport("using System.ServiceModel.Channels;"));
            nspace.Imports.Add(new CodeNamespaceImport("using System.Reflection;"));
            nspace.Imports.Add(new CodeNamespaceImport("using System.Collections.Specialized;"));

            CSharpCodeProvider cscprovider = new CSharpCodeProvider();
            string codeStr = DynamicClassCodeString(tinfo);
            // The output assembly name is the parsed namespace plus ".dll", such as "A.B.dll".
            // Debug information is off, and warnings do not fail the build.
            CompilerResults compilerResults = cscprovider.CompileAssemblyFromSource(new CompilerParameters()
            {
                ReferencedAssemblies = { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll", "System.Configuration.dll", "System.Data.dll", "System.Data.DataSetExtensions.dll", "System.Runtime.Caching.dll", "System.ServiceModel.dll", "System.Xml.dll", "System.Xml.Linq.dll" },
                GenerateInMemory = true,
                IncludeDebugInformation = false,
                GenerateExecutable = false,
                WarningLevel = 4,
                TreatWarningsAsErrors = false,
                OutputAssembly = tinfo.Namespace + ".dll"
            }, codeStr);

            // All compiler output lines are gathered so that an error exception carries the full
            // compiler text.
            string compileMessage = "";
            foreach (string str in compilerResults.Output)
            {
                compileMessage += str + Environment.NewLine;
            }

            // Any entry in Errors makes the method throw with that text; otherwise the compiled
            // assembly is returned.
            if (compilerResults.Errors.Count > 0)
            {
                throw new Exception("error:" + Environment.NewLine + compileMessage);
            }

            return compilerResults.CompiledAssembly;
        }

        /// <summary>
        /// 生成一个类
        /// </summary>
        /// <param name="tinfo">伴随类型</param>
        /// <returns>返回类型的字符串描述 C#语言</returns>
        private static string DynamicClassCodeString(TypeInfo tinfo)
        {
            // Emits C# source text, one statement per line, for a static class in namespace
            // Mirorel.RPC. The class is named after the type's short name plus "Class", so "IFoo"
            // becomes "IFooClass".
            StringBuilder codeStr = new StringBuilder();
            codeStr.AppendLine("using System;");
            codeStr.AppendLine("using System.Collections.Generic;");
            codeStr.AppendLine("using System.Linq;");
            codeStr.AppendLine("using System.Text;");
            codeStr.AppendLine("using System.ServiceModel;");
            codeStr.AppendLine("using System.ServiceModel.Channels;");
            codeStr.AppendLine("using System.Reflection;");
            codeStr.AppendLine("using System.Collections.Specialized;");

            codeStr.AppendLine("namespace Mirorel.RPC");
            codeStr.AppendLine("{");
            codeStr.AppendLine("public static class " + tinfo.Name + "Class");
            codeStr.AppendLine("{");
            // The emitted method takes a ready Binding object rather than a binding name. It opens
            // a ChannelFactory for the full type name, calls methodName on the channel by
            // reflection, and returns the result directly from inside the using blocks.
            codeStr.AppendLine("public static object ExecuteMetod<" + tinfo.FullTypeName + ">(Binding binding, string uri, string methodName, params object[] args)");
            codeStr.AppendLine("{");

            codeStr.AppendLine("EndpointAddress endpoint = new EndpointAddress(uri);");
            codeStr.AppendLine("using (ChannelFactory<" + tinfo.FullTypeName + "> channelFactory = new ChannelFactory<" + tinfo.FullTypeName + ">(binding, endpoint))");
            codeStr.AppendLine("{");
            codeStr.AppendLine("    " + tinfo.FullTypeName + " instance = channelFactory.CreateChannel();");
            codeStr.AppendLine("    using (instance as IDisposable)");
            codeStr.AppendLine("    {");
            codeStr.AppendLine("        try");
            codeStr.AppendLine("        {");
            codeStr.AppendLine("            Type type = typeof(" + tinfo.FullTypeName + ");");
            codeStr.AppendLine("            MethodInfo mi = type.GetMethod(methodName);");
            codeStr.AppendLine("            return mi.Invoke(instance, args);");
            codeStr.AppendLine("        }");
            // On error the emitted code aborts the channel and rethrows. On success it relies only
            // on the using blocks to dispose the channel and factory.
            codeStr.AppendLine("        catch (TimeoutException)");
            codeStr.AppendLine("        {");
            codeStr.AppendLine("            (instance as ICommunicationObject).Abort();");
            codeStr.AppendLine("            throw;");
            codeStr.AppendLine("        }");
            codeStr.AppendLine("        catch (CommunicationException)");
            codeStr.AppendLine("        {");
            codeStr.AppendLine("            (instance as ICommunicationObject).Abort();");
            codeStr.AppendLine("            throw;");
            codeStr.AppendLine("        }");
            codeStr.AppendLine("        catch (Exception vErr)");
            codeStr.AppendLine("        {");
            codeStr.AppendLine("            (instance as ICommunicationObject).Abort();");
            codeStr.AppendLine("            throw vErr;");
            codeStr.AppendLine("        }");
            codeStr.AppendLine("    }");
            codeStr.AppendLine("}");
            codeStr.AppendLine("}");
            codeStr.AppendLine("}");
            codeStr.AppendLine("}");
            return codeStr.ToString();
        }
        #endregion
    }
}
