using System;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Jaldelor
{
    /// <summary>
    /// Upload.axd of the upload page: saves each posted file, by its file name, into the folder that the page
    /// keeps in Session["sesCurDir"], under the site root.
    /// </summary>
    public class UploadHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            if (JaldeloriTest.cfg_hasLicence != "1")
            {
                context.Response.Write(JaldeloriTest.licence());
                return;
            }
            string curDir = context.Session["sesCurDir"] as string;
            string root = Path.GetFullPath(context.Server.MapPath("~/")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string folder = Path.GetFullPath(root + curDir);
            // no folder from the upload page, or one outside the site root
            if (string.IsNullOrEmpty(curDir) || !(folder + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 400;
                return;
            }
            for (int i = 0; i < context.Request.Files.Count; i++)
            {
                HttpPostedFile file = context.Request.Files[i];
                file.SaveAs(Path.Combine(folder, Path.GetFileName(file.FileName)));
            }
        }
    }
}
