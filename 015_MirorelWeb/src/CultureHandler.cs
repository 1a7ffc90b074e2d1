/*
 * Sets the thread culture for an HTTP handler from the "culture" request value, records the result
 * in Culture, and gives subclasses a default invalid-request response. Derived handlers call
 * ProcessRequest first so the culture is in place before they run.
 */
using System;
using System.Web;
using System.Threading;
using System.Globalization;

namespace Mirorel.Web
{
    public class CultureHandler : IHttpHandler
    {
        public string Culture { get; set; }
        public virtual void ProcessRequest(HttpContext context)
        {
            this.InitializeCulture(context);
        }

        public virtual bool IsReusable
        {
            get { return false; }
        }

        private void InitializeCulture(HttpContext context)
        {
            string requestedCulture = context.Request.Params["culture"];

            if (!string.IsNullOrEmpty(requestedCulture))
            {
                // Only known cultures starting with "zh" are kept; anything else becomes en-US, so
                // zh-CN stays while fr-FR turns into en-US.
                if (!requestedCulture.ToLower().StartsWith("zh") || !CulturePage.IsKnownCulture(requestedCulture)) requestedCulture = "en-US";
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(requestedCulture);
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(requestedCulture);
            }

            // Without a culture value the thread culture is left as it was, and its name is
            // recorded.
            this.Culture = Thread.CurrentThread.CurrentUICulture.Name;
        }

        protected virtual void OnInvalidRequest(HttpContext context)
        {
            HttpHelper.NotAcceptableRequest(context.Request, context.Response);
        }
    }
}
