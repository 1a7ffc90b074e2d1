/*
 * Builds a small ASP.NET site in a temp folder and runs requests through it without a web server.
 * SiteHandler, SiteRouteHandler and SiteAuthHandler derive from the Mirorel.Web handler bases and
 * SitePage and SiteAuthPage from its page bases; their protected methods are the actions the tests
 * call. SiteHost.Create writes the files that point at these classes, starts the ASP.NET
 * application domain and hands back a proxy to the SiteHost built inside it. Get then feeds one
 * request through HttpRuntime with a worker request that captures status, Content-Type, Location
 * and body.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;
using Mirorel.Web;

namespace Mirorel.Tests.Web
{
    /// <summary>
    /// The user type of the authenticated handler and page; its lowercase name is what they echo.
    /// </summary>
    public class SiteUser
    {
        public string name { get; set; }
    }

    /// <summary>?action= / ?act= handler of the test site.</summary>
    public class SiteHandler : ActionHandler
    {
        /// <summary>
        /// Reached through the "api" route, data holds the name from the URL; through handler.ashx
        /// data is null and the name comes from the request.
        /// </summary>
        protected void Hello(HttpContext context, RouteData data)
        {
            context.ResponseSuccess(this.Culture + ":" + (data == null ? context.Request["name"] : data.Values["name"]));
        }

        /// <summary>
        /// Throws so that tests can see how the base reports an action's exception.
        /// </summary>
        protected void Boom(HttpContext context, RouteData data)
        {
            throw new InvalidOperationException("boom");
        }
    }

    /// <summary>The same handler reached through the route "api".</summary>
    public class SiteRouteHandler : SiteHandler
    {
        /// <summary>
        /// Matches the route name that Create registers, so this handler reads its values from that
        /// route.
        /// </summary>
        public override string RouteName { get { return "api"; } }
    }

    public class SiteAuthHandler : AuthenticationActionHandler<SiteUser>
    {
        /// <summary>
        /// A missing or empty user parameter yields no user; any other value becomes the user's
        /// name.
        /// </summary>
        protected override SiteUser FetchUserInfo(HttpContext context)
        {
            var name = context.Request["user"];
            return string.IsNullOrEmpty(name) ? null : new SiteUser { name = name };
        }

        protected void Who(HttpContext context, RouteData data)
        {
            // Echoes the name of the user that FetchUserInfo returned.
            context.ResponseSuccess(this.UserInfo.name);
        }
    }

    public class SitePage : ActionPage
    {
        protected void Hello(RouteData data)
        {
            // Create writes a Hello entry for zh-CN and for en, so the answer shows the culture
            // and its text.
            HttpHelper.ResponseStateResult(this.CurrentCulture + ":" + this.Localize(new[] { "Hello" })[0].Value, this.Response);
        }

        protected void Boom(RouteData data)
        {
            throw new InvalidOperationException("page boom");
        }
    }

    public class SiteAuthPage : AuthenticationActionPage<SiteUser>
    {
        /// <summary>
        /// Same rule as SiteAuthHandler, read from Request.Params, which covers query string and
        /// form.
        /// </summary>
        protected override SiteUser FatchUserInfo()
        {
            var name = this.Request.Params["user"];
            return string.IsNullOrEmpty(name) ? null : new SiteUser { name = name };
        }

        protected void Who(RouteData data)
        {
            HttpHelper.ResponseStateResult(this.UserInfo.name, this.Response);
        }
    }

    /// <summary>
    /// Lives in the ASP.NET application domain; answers one request through HttpRuntime.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        /// <summary>
        /// Runs inside the ASP.NET domain, since it is called through the proxy, so the route lands
        /// in that domain's RouteTable.
        /// </summary>
        public void AddRoute(string name, string url, string virtualPath)
        {
            RouteTable.Routes.Add(name, new Route(url, new RouteHandler(virtualPath)));
        }

        /// <summary>Returns status, Content-Type, Location and body.</summary>
        public string[] Get(string page, string query, string[][] headers)
        {
            var output = new StringWriter();
            // A null headers array becomes empty, so the lookups below never meet null.
            var wr = new CaptureWorkerRequest(page, query, output, headers ?? new string[0][]);
            HttpRuntime.ProcessRequest(wr);
            // The request may end on another thread; waiting for EndOfRequest up to ten seconds
            // lets the output be read complete.
            wr.Done.WaitOne(10000);
            return new[] { wr.Status.ToString(), wr.ContentType, wr.Location, output.ToString() };
        }

        /// <summary>
        /// Null gives the proxy an unlimited lease, so it stays valid for as long as the tests use
        /// it.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        /// <summary>The ASP.NET application domain, for the fixture to unload before it deletes the site.</summary>
        public AppDomain Domain { get { return AppDomain.CurrentDomain; } }

        private class CaptureWorkerRequest : SimpleWorkerRequest
        {
            private readonly string[][] headers;
            /// <summary>
            /// Stays 200 unless ASP.NET calls SendStatus.
            /// </summary>
            public int Status = 200;
            public string ContentType, Location;
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

            public CaptureWorkerRequest(string page, string query, TextWriter output, string[][] headers) : base(page, query, output)
            {
                this.headers = headers;
            }

            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }

            /// <summary>
            /// Only Content-Type and Location are kept; other response headers are dropped.
            /// </summary>
            public override void SendKnownResponseHeader(int index, string value)
            {
                if (index == HeaderContentType) ContentType = value;
                if (index == HeaderLocation) Location = value;
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Known headers are matched by name, ignoring case, against the supplied pairs
                // before falling back to the base.
                string name = GetKnownRequestHeaderName(index);
                foreach (var h in headers) if (string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase)) return h[1];
                return base.GetKnownRequestHeader(index);
            }

            public override string[][] GetUnknownRequestHeaders()
            {
                // Pairs whose name has no known-header index; together with the lookup above each
                // supplied header is served once.
                return Array.FindAll(headers, h => GetKnownRequestHeaderIndex(h[0]) < 0);
            }

            public override string GetUnknownRequestHeader(string name)
            {
                foreach (var h in headers) if (string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase)) return h[1];
                return null;
            }

            public override void EndOfRequest()
            {
                // Done is set after the base finishes, so Get reads the writer once output ends.
                base.EndOfRequest();
                Done.Set();
            }
        }

        /// <summary>
        /// Writes the test site (web.config, pages, handlers, texts) to a temp folder, copies the test's assemblies
        /// to its bin and starts the ASP.NET application there.
        /// </summary>
        public static SiteHost Create(out string site)
        {
            site = Path.Combine(Path.GetTempPath(), "mirorel-web-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(site, "bin");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(Path.Combine(site, "Localization"));
            // Every DLL beside the test assembly goes into bin so the site can load the test
            // classes and Mirorel.Web.
            foreach (var f in Directory.GetFiles(Path.GetDirectoryName(new Uri(typeof(SiteHost).Assembly.CodeBase).LocalPath), "*.dll"))
                System.IO.File.Copy(f, Path.Combine(bin, Path.GetFileName(f)));
            // Forms authentication with a login URL gives ASP.NET a login page to send
            // unauthenticated users to.
            System.IO.File.WriteAllText(Path.Combine(site, "web.config"),
                "<?xml version=\"1.0\"?><configuration><system.web><compilation debug=\"false\" />" +
                "<authentication mode=\"Forms\"><forms loginUrl=\"~/login.aspx\" /></authentication></system.web></configuration>");
            // Each file names its class in full, so renaming or moving a class here breaks its
            // page or handler.
            System.IO.File.WriteAllText(Path.Combine(site, "handler.ashx"), "<%@ WebHandler Language=\"C#\" Class=\"Mirorel.Tests.Web.SiteHandler\" %>");
            System.IO.File.WriteAllText(Path.Combine(site, "route.ashx"), "<%@ WebHandler Language=\"C#\" Class=\"Mirorel.Tests.Web.SiteRouteHandler\" %>");
            System.IO.File.WriteAllText(Path.Combine(site, "auth.ashx"), "<%@ WebHandler Language=\"C#\" Class=\"Mirorel.Tests.Web.SiteAuthHandler\" %>");
            System.IO.File.WriteAllText(Path.Combine(site, "page.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Mirorel.Tests.Web.SitePage\" %>");
            System.IO.File.WriteAllText(Path.Combine(site, "authpage.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Mirorel.Tests.Web.SiteAuthPage\" %>");
            System.IO.File.WriteAllText(Path.Combine(site, "Localization", "zh-CN.txt"), "Hello=你好\n");
            System.IO.File.WriteAllText(Path.Combine(site, "Localization", "en.txt"), "Hello=Hello there\n");
            // Creates the application domain over the site folder, builds SiteHost in it and
            // returns a proxy to it.
            var host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            // For example "api/Hello/bob" sends action Hello and name bob to route.ashx.
            host.AddRoute("api", "api/{action}/{name}", "~/route.ashx");
            return host;
        }
    }
}
