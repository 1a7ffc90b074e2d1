/*
 * Makes a page require a user: in OnPreLoad it calls FatchUserInfo, and when that returns null it
 * signs the forms-authentication user out and, unless OnAuthFailed returns false, redirects to the
 * configured login URL. UserInfo keeps the result for the rest of the page lifecycle. The
 * remaining helpers write JSON responses or redirect.
 */
using System;
using System.Text;
using System.Web.Security;
using Mirorel.Enterprise;

namespace Mirorel.Web
{
    public abstract class AuthenticationPage<TUserInfo> : CulturePage where TUserInfo : class,new() 
    {
        protected abstract TUserInfo FatchUserInfo();
        public TUserInfo UserInfo { get; private set; }
        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);
            this.UserInfo = this.FatchUserInfo();
            if(this.UserInfo == null)
            {
                // Removes the forms-authentication ticket so the failed user is no longer treated
                // as logged in.
                FormsAuthentication.SignOut();
                if(this.OnAuthFailed()) this.RedirectLogin();
                return;
            }
        }

        protected virtual bool OnAuthFailed() { return true; }

        [Obsolete]
        protected void ResponseJson(string json, bool endResp = true)
        {
            this.Response.Clear();

            this.Response.ContentType = "text/json";
            this.Response.ContentEncoding = System.Text.Encoding.UTF8;
            this.Response.Write(json);
            if (endResp)
            {
                // Response.End stops the request by raising ThreadAbortException; catching it lets
                // this call return normally.
                try { this.Response.End(); }
                catch (System.Threading.ThreadAbortException) { }
            }
        }
        [Obsolete]
        protected void ResponseState<T>(RespState<T> state, bool endResp = true)
        {
            // A null state writes nothing and leaves the response untouched.
            if (state == null) return;
            this.ResponseJson(state.ToString(),endResp);
        }

        protected void RedirectLogin()
        {
            // LoginUrl comes from the forms authentication settings in configuration.
            RedirectTo(FormsAuthentication.LoginUrl);
        }
    }
}
