namespace Syncfusion.Server.Dashboards
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Web.Hosting;
    using System.Web.Mvc;

    /// <summary>
    /// The Razor view engine, finding a view whatever the case of its path: routes and URLs name
    /// controllers and actions in lower case ("widgets/widgets", "/datasources/adddatasource"),
    /// and the file system is case sensitive under Mono.
    /// </summary>
    public class CaseInsensitiveRazorViewEngine : RazorViewEngine
    {
        protected override bool FileExists(ControllerContext controllerContext, string virtualPath)
        {
            return RealPath(virtualPath) != null;
        }

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath)
        {
            return base.CreateView(controllerContext, RealPath(viewPath), string.IsNullOrEmpty(masterPath) ? masterPath : RealPath(masterPath));
        }

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath)
        {
            return base.CreatePartialView(controllerContext, RealPath(partialPath));
        }

        /// <summary>The virtual path (".." goes up) as its files are named, or null when there is no such file.</summary>
        private static string RealPath(string virtualPath)
        {
            var physical = HostingEnvironment.ApplicationPhysicalPath;
            var real = "~";
            foreach (var segment in virtualPath.TrimStart('~', '/').Split('/'))
            {
                if (segment == "..")
                {
                    physical = Path.GetDirectoryName(physical.TrimEnd(Path.DirectorySeparatorChar));
                    real = real.Substring(0, real.LastIndexOf('/'));
                    continue;
                }

                var entry = Directory.Exists(physical) ? Directory.EnumerateFileSystemEntries(physical).Select(Path.GetFileName).FirstOrDefault(e => string.Equals(e, segment, StringComparison.OrdinalIgnoreCase)) : null;
                if (entry == null)
                {
                    return null;
                }

                physical = Path.Combine(physical, entry);
                real += "/" + entry;
            }

            return File.Exists(physical) ? real : null;
        }
    }
}
