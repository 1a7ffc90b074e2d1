using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;
using Mirorel.Web;

namespace Mirorel.Examples.Web
{
    /// <summary>
    /// site/hello.ashx: ?action=Hello&amp;name=...&amp;culture=...
    /// </summary>
    public class HelloHandler : ActionHandler
    {
        protected void Hello(HttpContext context, RouteData data)
        {
            context.ResponseSuccess("hello " + context.Request["name"] + " (" + this.Culture + ")");
        }
    }

    /// <summary>
    /// site/hello.aspx: ?action=Hello&amp;culture=..., text from site/Localization
    /// </summary>
    public class HelloPage : ActionPage
    {
        protected void Hello(RouteData data)
        {
            HttpHelper.ResponseStateResult(this.Localize(new[] { "Hello" })[0].Value, this.Response);
        }
    }

    /// <summary>
    /// Does the web server's part in-process (xsp4 does not start under this Mono): an ASP.NET application on the
    /// site folder, each request answered by HttpRuntime through a worker request.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public string Get(string page, string query)
        {
            var output = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, output));
            return output.ToString();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string site = Path.Combine(folder, "site");
            string bin = Path.Combine(site, "bin");
            Directory.CreateDirectory(bin);
            foreach (var f in Directory.GetFiles(folder, "*.dll"))
                File.Copy(f, Path.Combine(bin, Path.GetFileName(f)), true);
            // the site's classes live in this program; ASP.NET looks for them in bin/*.dll
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(bin, "Mirorel.Examples.Web.dll"), true);

            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
            foreach (var request in new[] {
                "hello.ashx?action=Hello&name=Ann&culture=zh-CN",
                "hello.ashx?action=Nope",
                "hello.aspx?action=Hello&culture=zh-CN",
                "hello.aspx?action=Hello&culture=en-US" })
            {
                var parts = request.Split('?');
                Console.WriteLine("GET /" + request);
                Console.WriteLine("  " + host.Get(parts[0], parts[1]));
            }
        }
    }
}
