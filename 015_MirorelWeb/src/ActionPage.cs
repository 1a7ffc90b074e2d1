/*
 * Dispatches a Web Forms page to one of its own non-public instance methods named by the request,
 * in the same way as ActionHandler but during OnLoad. The name comes from the "action" or "act"
 * parameter, or from the page's RouteData when RouteName is overridden, and an empty name selects
 * DefaultAction. Each action method takes only RouteData, and an unknown name produces a
 * bad-request response through CulturePage.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Reflection;
using System.Web.Routing;

namespace Mirorel.Web
{
    public abstract class ActionPage : CulturePage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (string.IsNullOrEmpty(this.RouteName))
            {
                var action = Request.Params["action"];
                if (string.IsNullOrEmpty(action)) action = Request.Params["act"];

                if (string.IsNullOrEmpty(action))
                    this.DoProcessRequest(null, null);
                else this.DoProcessRequest(action, null);
            } else
            {
                // Page.RouteData already holds what routing matched for this page, so no named
                // route lookup is needed.
                System.Web.Routing.RouteData data = this.RouteData;
                if (data == null || data.Values["action"] == null)
                    this.DoProcessRequest(null, data);
                else this.DoProcessRequest(data.Values["action"].ToString(), data);
            }
        }

        public virtual void DoProcessRequest(string action, RouteData data)
        {
            string innerAction = action;
            if (string.IsNullOrEmpty(innerAction))
                innerAction = "DefaultAction";

            // Exact, case-sensitive name; only protected or private instance methods are found.
            var method = this.GetType().GetMethod(innerAction, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method == null)
            {
                this.BadRequest();
                return;
            }

            try
            {
                // The action's signature must be (RouteData); a mismatch makes Invoke throw, which
                // is reported as a 500.
                method.Invoke(this, new object[] { data });
            }
            catch (Exception ex)
            {
                HttpHelper.ResponseErrorStateResult<object>(500, "Internal error:" + (ex.InnerException == null ? ex.Message : ex.InnerException.Message), Response);
            }
        }

        public virtual string RouteName { get { return null; } }
        /// <summary>
        /// Does nothing by default, so the page renders normally when no action is named.
        /// </summary>
        protected virtual void DefaultAction(RouteData data) { }
    }
}
