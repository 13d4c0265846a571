using System;
using System.IO;
using System.Web;
using Syncfusion.Server.Base;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// Keeps the files posted to the upload handler in the uploaded files folder, where the
    /// settings' logos and icons are read by name.
    /// </summary>
    public class FileUpload
    {
        /// <summary>
        /// Stores each posted file under a new name (a GUID and the file's extension) and answers
        /// with the stored names, one a line; without a file the answer is 400.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            if (context.Request.Files.Count == 0)
            {
                context.Response.StatusCode = 400;
                context.Response.Write("No file");
                return;
            }
            var folder = new GlobalAppSettings().GetUploadedFilesPath();
            Directory.CreateDirectory(folder);
            context.Response.ContentType = "text/plain";
            for (var i = 0; i < context.Request.Files.Count; i++)
            {
                var file = context.Request.Files[i];
                var name = Guid.NewGuid().ToString("N") + Path.GetExtension(Path.GetFileName(file.FileName));
                file.SaveAs(folder + name);
                context.Response.Write(name + "\n");
            }
        }
    }
}
