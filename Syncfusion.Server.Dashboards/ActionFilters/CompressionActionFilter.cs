/*
 * Compresses responses to bundle and image requests, choosing gzip or deflate from the request's
 * Accept-Encoding header. OnActionExecuting calls GZipEncodePage, which uses IsGZipSupported to
 * decide whether to wrap the response output filter in a compressing stream and set
 * Content-Encoding to match.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Syncfusion.Server.Dashboards.ActionFilters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class CompressionActionFilter : ActionFilterAttribute
    {
        /// <summary>
        /// To ziped the page
        /// </summary>
        public static void GZipEncodePage()
        {
            var httpResponse = HttpContext.Current.Response;
            if (IsGZipSupported())
            {
                // Only URLs containing "bundles" or "images" are compressed, and the match is a
                // plain substring test on the full URL.
                if (HttpContext.Current.Request.Url.ToString().Contains("bundles") || HttpContext.Current.Request.Url.ToString().Contains("images"))
                {
                    // The header cannot be empty here because IsGZipSupported already required it
                    // to name gzip or deflate. If it lacks gzip, it must therefore contain
                    // deflate.
                    if (HttpContext.Current.Request.Headers["Accept-Encoding"].Contains("gzip"))
                    {
                        httpResponse.Filter = new GZipStream(httpResponse.Filter, CompressionMode.Compress);
                        // Any earlier Content-Encoding is removed first so the response carries
                        // only one value.
                        httpResponse.Headers.Remove("Content-Encoding");
                        httpResponse.AppendHeader("Content-Encoding", "gzip");
                    }
                    else
                    {
                        httpResponse.Filter = new DeflateStream(httpResponse.Filter, CompressionMode.Compress);
                        httpResponse.Headers.Remove("Content-Encoding");
                        httpResponse.AppendHeader("Content-Encoding", "deflate");
                    }
                }
            }

            // Vary is added on every call, including when nothing was compressed.
            httpResponse.AppendHeader("Vary", "Accept-Encoding");
        }

        /// <summary>
        /// To get the zip support state
        /// </summary>
        /// <returns></returns>
        public static bool IsGZipSupported()
        {
            // The Accept-Encoding header is matched by substring, so a header such as "gzip,
            // deflate" passes.
            var acceptEncoding = HttpContext.Current.Request.Headers["Accept-Encoding"];
            if (!string.IsNullOrEmpty(acceptEncoding))
            {
                if (acceptEncoding.Contains("gzip") || acceptEncoding.Contains("deflate"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// To set zip supported when an action executing
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            GZipEncodePage();
        }
    }
}
