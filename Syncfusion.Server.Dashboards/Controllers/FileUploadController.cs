/*
 * Hands each upload action request to a new FileUpload model, passing the current HTTP context.
 */
using System.Web;

namespace Syncfusion.Server.Dashboards.Controllers
{	
	
	public class FileUploadController : BaseController
	{		
        public void Upload()
        {
			 new Models.FileUpload().ProcessRequest(System.Web.HttpContext.Current);
        }           
	}
}
