/*
 * Runs Mirorel.Web handlers and pages inside one in-process ASP.NET site and checks their replies.
 * SiteFixture creates the site once for the test class and tears it down afterwards; every test
 * sends requests through the shared SiteHost. Each reply comes back as a string array: the tests
 * read index 0 as the status code, 1 as the content type, 2 as the redirect target and 3 as the
 * body.
 */
using System;
using Xunit;

namespace Mirorel.Tests.Web
{
    public class SiteFixture : IDisposable
    {
        private readonly string site;
        public SiteHost Host { get; private set; }
        /// <summary>
        /// Create also outputs the site's directory, which Dispose deletes once the domain is
        /// unloaded.
        /// </summary>
        public SiteFixture() { Host = SiteHost.Create(out site); }
        /// <summary>
        /// Unloads the application first: deleting its files under a live System.Web starts an unload of its own,
        /// which can still be running when the test run ends and keep mono from exiting.
        /// </summary>
        public void Dispose()
        {
            AppDomain.Unload(Host.Domain);
            // An IOException while deleting is ignored, so leftover files cannot fail the
            // teardown.
            try { System.IO.Directory.Delete(site, true); } catch (System.IO.IOException) { }
        }
    }

    /// <summary>
    /// Mirorel.Web handlers and pages answering requests in an ASP.NET application hosted in-process
    /// (System.Web.Hosting.ApplicationHost + a worker request) under Mono's System.Web.
    /// </summary>
    public class WebHandlerTests : IClassFixture<SiteFixture>
    {
        private readonly SiteHost host;
        public WebHandlerTests(SiteFixture fixture) { host = fixture.Host; }

        /// <summary>
        /// Each header is passed as a name/value pair of strings, e.g. { "X-Requested-With",
        /// "XMLHttpRequest" }.
        /// </summary>
        private string[] Get(string page, string query, params string[][] headers)
        {
            return host.Get(page, query, headers);
        }

        /// <summary>
        /// Removes the spaces the JSON output puts after colons, so whole bodies can be compared
        /// exactly.
        /// </summary>
        private static string Compact(string s) { return s.Replace(" ", ""); }

        [Fact]
        public void ActionHandler_DispatchesOnActionActAndRouteData()
        {
            // The action, the culture and the name all reach the reply, giving "zh-CN:Ann" as the
            // data.
            Assert.Equal("{\"code\":0,\"msg\":null,\"data\":\"zh-CN:Ann\"}", Compact(Get("handler.ashx", "action=Hello&name=Ann&culture=zh-CN")[3]));
            // CultureHandler: any culture not starting with "zh" becomes en-US
            Assert.Contains("en-US:Bob", Get("handler.ashx", "act=Hello&name=Bob&culture=fr-FR")[3]);
            Assert.Contains("en-US:Eve", Get("handler.ashx", "act=Hello&name=Eve&culture=zh-bogus")[3]);
            // callback=cb wraps the JSON in cb(...), and the culture "en" resolves to en-US.
            Assert.Equal("cb({\"code\":0,\"msg\":null,\"data\":\"en-US:Cy\"})", Compact(Get("handler.ashx", "act=Hello&name=Cy&culture=en&callback=cb")[3]));
            Assert.Contains("en-US:Dee", Get("api/Hello/Dee", "culture=en-GB")[3]);
            // An unknown action and an empty query both get code 406 from the handler, while the
            // pages answer 400.
            Assert.Contains("\"code\": 406", Get("handler.ashx", "action=Nope")[3]);
            Assert.Contains("\"code\": 406", Get("handler.ashx", "")[3]);
            // An exception thrown by the action becomes code 500, and its message goes into the
            // body.
            var boom = Get("handler.ashx", "action=Boom");
            Assert.Contains("\"code\": 500", boom[3]);
            Assert.Contains("Internal error:boom", boom[3]);
        }

        [Fact]
        public void AuthenticationActionHandler_NoUserIs401()
        {
            // Without a user, a plain request gets a text/plain reply, but an AJAX request gets
            // JSON; both carry code 401.
            var denied = Get("auth.ashx", "action=Who");
            Assert.Contains("\"code\": 401", denied[3]);
            Assert.StartsWith("text/plain", denied[1]);
            var ajax = Get("auth.ashx", "action=Who", new[] { "X-Requested-With", "XMLHttpRequest" });
            Assert.StartsWith("application/json", ajax[1]);
            Assert.Contains("\"code\": 401", ajax[3]);
            Assert.Contains("\"data\": \"ann\"", Get("auth.ashx", "action=Who&user=ann")[3]);
            Assert.Contains("\"code\": 406", Get("auth.ashx", "action=Nope&user=ann")[3]);
        }

        [Fact]
        public void Pages_TextsFromLocalizationCultureCookieAndErrors()
        {
            // zh-CN picks the localized greeting, while en-GB falls back to the English text.
            var zh = Get("page.aspx", "action=Hello&culture=zh-CN");
            Assert.Contains("\"data\": \"zh-CN:你好\"", zh[3]);
            Assert.Contains("\"data\": \"en-GB:Hello there\"", Get("page.aspx", "act=Hello&culture=en-GB")[3]);
            // no ?culture=: the culture comes from the cookie an earlier page set
            Assert.Contains("\"data\": \"zh-CN:你好\"", Get("page.aspx", "action=Hello", new[] { "Cookie", "xtweb_infos=cultureInfo=zh-CN" })[3]);
            // an unknown culture is neither used nor kept in the cookie
            Assert.Contains("\"code\": 0", Get("page.aspx", "action=Hello&culture=xx-bogus")[3]);
            // A bogus culture in the cookie is ignored too, and the page still succeeds.
            Assert.Contains("\"code\": 0", Get("page.aspx", "action=Hello", new[] { "Cookie", "xtweb_infos=cultureInfo=xx-bogus" })[3]);
            Assert.Contains("\"code\": 400", Get("page.aspx", "action=Nope")[3]);
            var boom = Get("page.aspx", "action=Boom");
            Assert.Contains("\"code\": 500", boom[3]);
            Assert.Contains("page boom", boom[3]);
        }

        [Fact]
        public void AuthenticationActionPage_RedirectsToLoginWithoutUser()
        {
            Assert.Contains("\"data\": \"bea\"", Get("authpage.aspx", "action=Who&user=bea")[3]);
            var denied = Get("authpage.aspx", "action=Who");
            // A plain browser request without a user is sent to login.aspx with HTTP 302 and no
            // success body.
            Assert.Equal("302", denied[0]);
            Assert.Contains("login.aspx", denied[2]);
            Assert.DoesNotContain("\"code\": 0", denied[3]);
            // An AJAX request gets a JSON body instead: code 302 plus the login.aspx address for
            // the script to follow.
            var ajax = Get("authpage.aspx", "action=Who", new[] { "X-Requested-With", "XMLHttpRequest" });
            Assert.Contains("\"code\": 302", ajax[3]);
            Assert.Contains("login.aspx", ajax[3]);
        }
    }
}
