using Syncfusion.Server.Dashboards.ActionFilters;
using System.Web.Mvc;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// All controller classes should set the SslActionFilter, LocalizationUrlActionFilter and SessionFilter attributes.
    /// </summary>
    [LocalizationUrlActionFilter]
    [SslActionFilter]
    [SessionFilter]
    public class BaseController : Controller
    {
        
    }
}
