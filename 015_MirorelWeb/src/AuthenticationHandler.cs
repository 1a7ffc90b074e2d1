/*
 * Builds authenticated HTTP handlers in two layers. AuthenticationHandler sets the culture, asks
 * the subclass for the user through FetchUserInfo, and either rejects the request or calls
 * OnAuthSuccess. AuthenticationActionHandler overrides OnAuthSuccess to pick an action name from
 * "action", "act" or a named route and invoke the matching non-public instance method with the
 * context and route data. UserInfo is the state both layers share, and it is set before any action
 * runs. Unknown action names, and DefaultAction unless overridden, answer through
 * CultureHandler.OnInvalidRequest.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace Mirorel.Web
{
    public abstract class AuthenticationActionHandler<TUserInfo> : AuthenticationHandler<TUserInfo> where TUserInfo : class,new() 
    {
        protected override void OnAuthSuccess(HttpContext context)
        {
            // The base implementation is empty, but calling it keeps any intermediate override in
            // the chain.
            base.OnAuthSuccess(context);
            if (string.IsNullOrEmpty(this.RouteName))
            {
                var action = context.Request["action"];
                if (string.IsNullOrEmpty(action)) action = context.Request["act"];

                if (string.IsNullOrEmpty(action))
                    this.DoProcessRequest(null, context, null);
                else this.DoProcessRequest(action, context, null);
            }
            else
            {
                var httpcontext = new HttpContextWrapper(context);
                // Matches the request against the named registered route; data is null when the
                // URL does not fit.
                RouteData data = RouteTable.Routes[this.RouteName].GetRouteData(httpcontext);
                if (data == null || data.Values["action"] == null)
                    this.DoProcessRequest(null, context, data);
                else this.DoProcessRequest(data.Values["action"].ToString(), context, data);
            }
        }

        public virtual void DoProcessRequest(string action, HttpContext context, RouteData data)
        {
            string innerAction = action;
            if (string.IsNullOrEmpty(innerAction))
                innerAction = "DefaultAction";

            // Exact, case-sensitive name; public methods are not reachable this way.
            var method = this.GetType().GetMethod(innerAction, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (method == null)
            {
                this.OnInvalidRequest(context);
                return;
            }

            try
            {
                // Actions take (HttpContext, RouteData); errors inside them arrive wrapped in
                // TargetInvocationException, hence the InnerException message.
                method.Invoke(this, new object[] { context, data });
            }
            catch (Exception ex)
            {
                HttpHelper.ResponseErrorStateResult<object>(500, "Internal error:" + (ex.InnerException == null ? ex.Message : ex.InnerException.Message), context.Response);
            }
        }

        public virtual string RouteName
        {
            get { return null; }
        }

        protected virtual void DefaultAction(HttpContext context, RouteData data)
        {
            this.OnInvalidRequest(context);
        }
    }

    public abstract class AuthenticationHandler<TUserInfo> : CultureHandler where TUserInfo : class,new() 
    {
        /// <summary>
        /// Returning null, or throwing, counts as an unauthenticated request.
        /// </summary>
        protected abstract TUserInfo FetchUserInfo(HttpContext context);
        public TUserInfo UserInfo { get; private set; }
        public override void ProcessRequest(HttpContext context)
        {
            base.ProcessRequest(context);
            // Cleared first so a value from an earlier request cannot survive a failed lookup.
            UserInfo = null;
            try
            {
                // Any exception from the lookup is discarded and leaves UserInfo null, so it is
                // handled as a failed login rather than an error.
                UserInfo = this.FetchUserInfo(context);
            }
            catch { }

            if (UserInfo == null)
            {
                // OnAuthFailed returns true unless overridden, which sends the standard
                // unauthorized response; an override returning false must write its own response.
                if (this.OnAuthFailed(context)) HttpHelper.UnAuthRequest(context.Request, context.Response);
                return;
            }

            this.OnAuthSuccess(context);
        }

        protected virtual bool OnAuthFailed(HttpContext context) { return true; }
        protected virtual void OnAuthSuccess(HttpContext context) { }
    }
}
