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
            string Culture = context.Request.Params["culture"];

            if (!string.IsNullOrEmpty(Culture))
            {
                if (!Culture.ToLower().StartsWith("zh") || !CulturePage.IsKnownCulture(Culture)) Culture = "en-US";
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Culture);
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Culture);
            }

            this.Culture = Thread.CurrentThread.CurrentUICulture.Name;
        }

        protected virtual void OnInvalidRequest(HttpContext context)
        {
            HttpHelper.NotAcceptableRequest(context.Request, context.Response);
        }
    }
}
