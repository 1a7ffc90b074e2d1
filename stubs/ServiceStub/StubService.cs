// Stand-in for the remote service that 010 Mirorel.RPC / 011 Mirorel.Service call (no server for these calls exists
// here): a small HTTP program on 127.0.0.1 that answers POST {URL}/{Method}?culture=... with
// {"code":0,"msg":"","data":...}. Methods are static methods marked [StubMethod("Name")] in any file of this project.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using Mirorel.Enterprise;

namespace Mirorel.ServiceStub
{
    /// <summary>
    /// Marks a static method object M(StubRequest) as the handler of a remote method name, or of a path prefix
    /// when the name starts with "/".
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class StubMethodAttribute : Attribute
    {
        public string Name { get; private set; }
        public StubMethodAttribute(string name) { Name = name; }
    }

    /// <summary>
    /// A failure answered as {"code":Code,"msg":Message}.
    /// </summary>
    public class StubException : Exception
    {
        public int Code { get; private set; }
        public StubException(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>
    /// A reply written as it is (e.g. a file), not wrapped in JSON.
    /// </summary>
    public class RawReply
    {
        public byte[] Body { get; private set; }
        public string ContentType { get; private set; }
        public int Status { get; private set; }
        public RawReply(byte[] body, string contentType, int status = 200)
        {
            Body = body; ContentType = contentType; Status = status;
        }
    }

    /// <summary>
    /// One call as the handler sees it.
    /// </summary>
    public class StubRequest
    {
        public string Method { get; internal set; }
        public string Path { get; internal set; }
        public string HttpMethod { get; internal set; }
        public NameValueCollection Form { get; internal set; }
        public NameValueCollection Query { get; internal set; }
        public string Body { get; internal set; }
        public HttpListenerContext Context { get; internal set; }
        public string BaseFolder { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>
        /// A form field, else a query field.
        /// </summary>
        public string this[string key] { get { return Form[key] ?? Query[key]; } }
    }

    /// <summary>
    /// The method table: name (or "/prefix") → handler.
    /// </summary>
    public static class StubMethods
    {
        public static readonly Dictionary<string, Func<StubRequest, object>> Table =
            new Dictionary<string, Func<StubRequest, object>>(StringComparer.OrdinalIgnoreCase);

        internal static void RegisterAll()
        {
            foreach (var type in typeof(StubMethods).Assembly.GetTypes())
                foreach (var mi in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    foreach (StubMethodAttribute attr in mi.GetCustomAttributes(typeof(StubMethodAttribute), false))
                        Table[attr.Name] = (Func<StubRequest, object>)Delegate.CreateDelegate(typeof(Func<StubRequest, object>), mi);
        }

        internal static Func<StubRequest, object> Find(string method, string path)
        {
            Func<StubRequest, object> handler;
            if (!string.IsNullOrEmpty(method) && Table.TryGetValue(method, out handler)) return handler;
            var prefix = Table.Keys.Where(k => k.StartsWith("/") && path.StartsWith(k, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(k => k.Length).FirstOrDefault();
            return prefix == null ? null : Table[prefix];
        }
    }

    public static class Program
    {
        /// <summary>
        /// Mirorel.ServiceStub.exe PORT — serves http://127.0.0.1:PORT/ until killed.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Mirorel.ServiceStub.exe PORT");
                return 2;
            }
            StubMethods.RegisterAll();
            var listener = new HttpListener();
            string prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Mirorel.ServiceStub listening on " + prefix);
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
            return 0;
        }

        private static void Serve(HttpListenerContext context)
        {
            byte[] body;
            string contentType = "application/json";
            int status = 200;
            try
            {
                var req = ReadRequest(context);
                var handler = StubMethods.Find(req.Method, req.Path);
                if (handler == null) throw new StubException(404, "unknown method: " + req.Method);
                object result = handler(req);
                var raw = result as RawReply;
                if (raw != null)
                {
                    body = raw.Body ?? new byte[0];
                    contentType = raw.ContentType;
                    status = raw.Status;
                }
                else body = Encoding.UTF8.GetBytes(new RespState<object> { code = 0, msg = "", data = result }.ToString());
            }
            catch (StubException ex)
            {
                body = Encoding.UTF8.GetBytes(RespState<object>.BuildErrorRespState(ex.Code, ex.Message).ToString());
            }
            catch (Exception ex)
            {
                body = Encoding.UTF8.GetBytes(RespState<object>.BuildErrorRespState(500, ex.Message).ToString());
            }

            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType + (contentType.StartsWith("application/json") ? "; charset=utf-8" : "");
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        private static StubRequest ReadRequest(HttpListenerContext context)
        {
            string text = "";
            if (context.Request.HasEntityBody)
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            var form = (context.Request.ContentType ?? "").StartsWith("multipart/")
                ? new NameValueCollection() : HttpUtility.ParseQueryString(text, Encoding.UTF8);
            return new StubRequest
            {
                Method = path.TrimEnd('/').Split('/').Last(),
                Path = path,
                HttpMethod = context.Request.HttpMethod,
                Form = form,
                Query = HttpUtility.ParseQueryString(context.Request.Url.Query, Encoding.UTF8),
                Body = text,
                Context = context
            };
        }
    }
}
