/*
 * Performs form-encoded HTTP POST calls and turns their replies into plain text or exceptions.
 * CallService is the outer layer: it runs RemoteCall, which adds a culture query to the method,
 * posts through HttpPost and unwraps an XML reply to its root text. CallService then maps null
 * replies, replies that start with ExceptionFlag, and thrown errors to a CallServiceException with
 * an error code. HttpPost joins the URL and method, writes the escaped form body and reads the
 * reply.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.Collections.Specialized;
using System.Threading;
using System.Xml.Serialization;

namespace Mirorel.RPC
{
    /// <summary>
    /// Web服务的执行上下文代理 调用前必须设定带参的POST方式即可
    /// </summary>
    public class WebServiceInvokeContext
    {
        /// <summary>
        /// Counts only at position 0 of a reply.
        /// </summary>
        public const string ExceptionFlag = "<#!Exception>";//WebService调用异常信息开头标识，以便区分正常结果输出中的<string>ArgumentError没有返回数据：无任何回收数据</string>

        /// <summary>
        /// 判断WebService返回是不是异常信息
        /// </summary>
        public static bool IsExceptionMessage(string message)
        {
            // "<#!Exception>Timeout" is an exception message, "x<#!Exception>" is not, and null or
            // empty gives false.
            return !String.IsNullOrEmpty(message) && message.IndexOf(ExceptionFlag) == 0;
        }

        /// <summary>
        /// WebService返回异常信息去掉标识符
        /// </summary>
        public static string GetExceptionMessage(string message)
        {
            // Expects a message that already passed IsExceptionMessage. It cuts off the flag's
            // length, so "<#!Exception>bad input" gives "bad input"; null throws.
            return message.Substring(ExceptionFlag.Length);
        }

        /// <summary>
        /// HTTP POST方式请求数据
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="method">WebService具体方法名.</param>
        /// <param name="postParameters">POST的参数列表.</param>
        public static string HttpPost(string url, string method, NameValueCollection postParameters, CookieCollection cookies = null)
        {
            //判断URL最后有没有 /, 拼装URL. A URL with a query (e.g. ".../handler?m=") takes the
            // method at its end, with no slash.
            string url2 = url;
            // Trailing '?' marks are stripped first. A URL with no '?' then gets a '/' so that the
            // method becomes a path segment; for example, "svc.asmx" with "Foo?culture=en-US"
            // gives "svc.asmx/Foo?culture=en-US".
            url2 = url2.TrimEnd(new char[] { '?' });
            if (!url2.EndsWith("/") && url2.IndexOf('?') < 0)
            {
                url2 += "/";
            }

            // A method that itself starts with '?' drops the slash, so "svc/" with "?op=Foo" gives
            // "svc?op=Foo".
            if (method.StartsWith("?") && url2.EndsWith("/"))
            {
                url2 = url2.Substring(0, url2.Length - 1);
            }

            // When the URL already has a query, every '?' in the method becomes '&'. For example,
            // "handler?m=" with "Foo?culture=en-US" gives "handler?m=Foo&culture=en-US".
            if (url2.LastIndexOf('?') > 0)
            {
                method = method.Replace('?', '&');
            }
            
            url2 += method;

            //创建WebRequest对象.
            HttpWebRequest objRequest = (HttpWebRequest)HttpWebRequest.Create(url2);
            //declare header.
            objRequest.Method = "POST";
            // The body is form-encoded, and the same browser-like User-Agent, Accept and
            // Accept-Language headers are sent on every request.
            objRequest.ContentType = "application/x-www-form-urlencoded";
            objRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:27.0) Gecko/20100101 Firefox/27.0";
            objRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            objRequest.Headers.Add("Accept-Language", "en-US,en;q=0.5");

            if (cookies != null)
            {
                // Cookies get a new container for each request, so it is not shared with other
                // requests.
                objRequest.CookieContainer = new CookieContainer();
                objRequest.CookieContainer.Add(cookies);
            }

            // A call without parameters is sent as a POST with an empty body.
            objRequest.ContentLength = 0;

            string str;
            if (postParameters != null && postParameters.Count != 0)
            {
                StringBuilder formBody = new StringBuilder();
                //提交form参数.
                int i = 0;

                foreach (string key in postParameters.Keys) //强制 EscapeDataString编码
                {
                    if (i > 0)
                    {
                        // Keys are written as given, and values are escaped with
                        // Uri.EscapeDataString; an empty or null value gives "key=". For example,
                        // parameters="a b" and id="3" give "parameters=a%20b&id=3".
                        formBody.AppendFormat("&{0}={1}", key, string.IsNullOrEmpty(postParameters[key]) ? "" : Uri.EscapeDataString(postParameters[key]));
                    }
                    else
                    {
                        formBody.AppendFormat("{0}={1}", key, string.IsNullOrEmpty(postParameters[key]) ? "" : Uri.EscapeDataString(postParameters[key]));
                        i++;
                    }
                }

                // ContentLength counts the UTF-8 bytes, not the characters, of the form text.
                byte[] data = Encoding.UTF8.GetBytes(formBody.ToString());
                objRequest.ContentLength = data.Length;
                // The body is written before GetResponse and outside the try below, so a failure
                // while connecting or writing reaches the caller unwrapped.
                using (Stream requestStream = objRequest.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }
            }

            try
            {
                // The reply is decoded as UTF-8, whatever charset the server declares.
                using (Stream responseStream = objRequest.GetResponse().GetResponseStream())
                {
                    //定义response对象.
                    str = new StreamReader(responseStream, Encoding.UTF8).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Network and HTTP errors are thrown, so callers do not take their text for a
                // reply.
                throw new RemoteCallException(ex, ex.Message, null);
            }
            return str;
        }

        /// <summary>
        /// 调用Web服务
        /// </summary>
        /// <param name="url">WebService具体方法全路径 不含服务名</param>
        /// <param name="apiName">WebService具体方法名</param>
        /// <param name="postParameters">参数列表键值对 键名区分大小写</param>
        /// <param name="culture">区域文化代码如：zh-CN</param>
        /// <returns>调用返回的XML文档</returns>
        public static string RemoteCall(string url, string apiName, NameValueCollection postParameters, string culture = "")
        {
            // An empty culture is replaced by the calling thread's culture name, such as "zh-CN".
            // The invariant culture's empty name leaves "culture=" with no value.
            if (string.IsNullOrEmpty(culture))
            {
                culture = Thread.CurrentThread.CurrentCulture.Name;
            }

            // HttpPost turns this "?culture=" into "&culture=" when the URL already has a query.
            string rstXml = HttpPost(url, apiName + "?culture=" + culture, postParameters);
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml resolves no external DTDs or entities.
            doc.XmlResolver = null;
            string rstRet;
            try
            {
                doc.LoadXml(rstXml);
                // Only the root element's text is kept: "<string>ok</string>" returns "ok", and
                // nested elements collapse into their joined text.
                rstRet = doc.DocumentElement.InnerText;
            }
            catch (Exception)
            {
                // A reply that is not XML, such as a JSON reply, is returned unchanged.
                return rstXml;//异常原始未解析的信息
            }

            return rstRet;
        }

        /// <summary>
        /// WebService调用的高级封装 自动判断是否调用成功 如果不成功抛异常否则返回结果字符串
        /// </summary>
        /// <param name="url">WebService URL</param>
        /// <param name="apiName">WebService 方法名</param>
        /// <param name="postParameters">WebService 参数列表</param>
        /// <param name="culture">调用的语言区域号</param>
        /// <returns>返回WebService的结果字符串</returns>
        public static string CallService(string url, string apiName, NameValueCollection postParameters, string culture = "")
        {
            // Collects one outcome as errorCode: 0 for success, -1 for a null reply or any thrown
            // error, and 10001 for a reply marked with ExceptionFlag.
            string errMessage = "";
            string result = null;
            int errorCode = 0;
            try
            {
                result = RemoteCall(url, apiName, postParameters, culture);
                if (result == null)
                {
                    errMessage = "ErrorResultNullOrEmpty";
                    errorCode = -1;
                }
                else
                {
                    if (IsExceptionMessage(result))//WebService方法抛出异常时
                    {
                        errorCode = 10001;
                        // The flag is stripped, so "<#!Exception>bad input" is thrown as a
                        // CallServiceException with the message "bad input".
                        errMessage = WebServiceInvokeContext.GetExceptionMessage(result);
                    }
                }
            }
            catch (RemoteCallException ex)
            {
                errMessage = ex.Message;
                result = ex.OrigResult;
                errorCode = -1;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                errorCode = -1;
            }

            // Any non-zero code becomes CallServiceException, so callers receive a string only on
            // success; an empty reply still counts as success.
            if (errorCode != 0)
            {
                throw new CallServiceException(errMessage, errorCode);
            }

            return result;
        }
    }
}
