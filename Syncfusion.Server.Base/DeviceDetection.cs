using System;
using System.Web;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// What kind of device the current request comes from.
    /// </summary>
    public static class DeviceDetection
    {
        /// <summary>Gets whether the request's browser is a mobile one (its user agent says "Mobi").</summary>
        public static bool IsMobile
        {
            get
            {
                var userAgent = HttpContext.Current == null ? null : HttpContext.Current.Request.UserAgent;
                return userAgent != null && userAgent.IndexOf("Mobi", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}
