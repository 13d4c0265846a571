/*
 * A route that lower-cases the path of each URL it generates while keeping the query string after
 * the first '?' as given, so parameter values keep their case.
 */
namespace Syncfusion.Server.Dashboards
{
    using System.Web.Routing;

    /// <summary>
    /// A route whose generated URLs have a lower-case path; the query string keeps its case.
    /// </summary>
    public class LowercaseRoute : Route
    {
        public LowercaseRoute(string url, RouteValueDictionary defaults, IRouteHandler routeHandler)
            : base(url, defaults, routeHandler)
        {
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            var path = base.GetVirtualPath(requestContext, values);
            // The base returns null when this route can't build a URL from the values; null is
            // passed on unchanged.
            if (path != null)
            {
                var query = path.VirtualPath.IndexOf('?');
                // For example, "/Dashboards/View?Name=Q1" has its '?' at 16 and becomes
                // "/dashboards/view?Name=Q1".
                path.VirtualPath = query < 0 ? path.VirtualPath.ToLowerInvariant() : path.VirtualPath.Substring(0, query).ToLowerInvariant() + path.VirtualPath.Substring(query);
            }
            return path;
        }
    }
}
