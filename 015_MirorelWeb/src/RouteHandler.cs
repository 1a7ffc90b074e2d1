/*
 * Route handler bound to one virtual path; each GetHttpHandler call asks BuildManager for a new
 * instance of the page or handler at that path.
 */
using System.Web;
using System.Web.Routing;
using System.Web.Compilation;

namespace Mirorel.Web
{
    public class RouteHandler : IRouteHandler
    {
        /// <summary>
        /// Fixed at construction, so every request routed here gets the same target.
        /// </summary>
        private string _VirtualPath;
        public RouteHandler(string virtualPath)
        {
            this._VirtualPath = virtualPath;
        }
        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return BuildManager.CreateInstanceFromVirtualPath(_VirtualPath, typeof(IHttpHandler)) as IHttpHandler;
        }
    }

}
