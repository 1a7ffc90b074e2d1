/*
 * Chooses the thread culture from a "culture" request parameter or, failing that, from a cookie
 * that remembers the last accepted choice. InitializeCulture runs early in the page lifecycle, so
 * later code in the request sees the chosen culture. The class also offers helpers for derived
 * pages: localizing a list of keys, sending a bad-request response and redirecting.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Web;
using System.Web.UI;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Localization;

namespace Mirorel.Web
{
    public  class CulturePage : Page
    {
        public string CurrentCulture { get; set; }
        /// <summary>
        /// Default cookie name; subclasses change it by overriding GetCultureCookieName.
        /// </summary>
        private string innerCookieName = "xtweb_infos";
        protected virtual void SetCultureCookieName(string name) {

            // Null or empty names are ignored so the cookie always has a name.
            if (!string.IsNullOrEmpty(name)) innerCookieName = name;
        }
        protected virtual string GetCultureCookieName() { return innerCookieName; }

        protected override void InitializeCulture()
        {
            base.InitializeCulture();

            // Passes the overridable getter into the setter so an overridden name is used both to
            // read and to write the cookie below.
            SetCultureCookieName(GetCultureCookieName());

            string requestedCulture = Request.Params["culture"];
            if (string.IsNullOrEmpty(requestedCulture))
            {
                var cookie = Request.Cookies.Get(innerCookieName);
                if(cookie!=null) requestedCulture = cookie.Values["cultureInfo"];
            }
            else if (IsKnownCulture(requestedCulture))
            {
                // A known culture from the request is saved for a month, site-wide, under the key
                // cultureInfo; an unknown one is neither saved nor applied.
                HttpCookie cook = new HttpCookie(innerCookieName);
                cook.Expires = DateTime.Now.AddMonths(1);
                cook.Path = "/";
                cook.Values.Add("cultureInfo", requestedCulture);
                Response.Cookies.Add(cook);
            }

            // Checked again so that an unusable cookie value is ignored rather than applied.
            if (!string.IsNullOrEmpty(requestedCulture) && IsKnownCulture(requestedCulture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(requestedCulture);
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(requestedCulture);
            }

            this.CurrentCulture = Thread.CurrentThread.CurrentUICulture.Name;
        }

        /// <summary>
        /// A name counts as known only if it builds both a CultureInfo and a specific culture;
        /// CultureNotFoundException and the ArgumentNullException from a null name both derive from
        /// ArgumentException, so they yield false.
        /// </summary>
        internal static bool IsKnownCulture(string name)
        {
            try
            {
                new CultureInfo(name);
                CultureInfo.CreateSpecificCulture(name);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        protected NameValuePair[] Localize(string[] source)
        {
            // The manager reads from the application's Localization folder and is disposed once
            // all keys are looked up.
            using (var localManager = LocalizationManagerFactory.CreateInstance(Server.MapPath("~/Localization")))
            {
                // One pair per key, in the same order; an empty array gives an empty result.
                NameValuePair[] res = new NameValuePair[source.Length];
                for (int i = 0; i < res.Length; i++)
                {
                    res[i] = new NameValuePair { Name = source[i], Value = localManager.Text(source[i]) };
                }
                return res;
            }
        }

        protected void BadRequest(bool endresp = false)
        {
            // Clears anything already written so only the error reaches the client; exceptions
            // from HttpHelper are discarded.
            this.Response.Clear();
            try
            {
                HttpHelper.BadRequest(this.Request, this.Response, endresp);
            }
            catch { }
        }

        protected void RedirectTo(string url)
        {
            HttpHelper.RedirectTo(url, this.Request, this.Response);
        }
    }
}
