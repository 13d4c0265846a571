using Syncfusion.Server.Dashboards.ActionFilters;
using System.Web.Http;

namespace Syncfusion.Server.Dashboards.Controllers
{
    /// <summary>
    /// All controller classes which are action of API should set the SslActionFilter attribute..
    /// </summary>
    [SslActionFilter]
    public class BaseApiController : ApiController
    { 
        /// <summary>
        /// Parameterless, so derived API controllers can call this constructor implicitly without
        /// passing arguments.
        /// </summary>
        public BaseApiController()
        {
        }
    }
}
