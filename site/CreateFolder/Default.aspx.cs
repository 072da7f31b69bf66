/*
 * Creates a folder named by the curdir query value under the parent of this page's directory, once
 * a licence flag and a session login are present, then redirects to the upload page with the same
 * du and curdir values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class _Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any flag value other than "1" writes the licence text and ends the response, so nothing
        // below runs.
        if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1")
        {
            Response.Write(Jaldelor.JaldeloriTest.licence());
            Response.End();
        }
        // Redirects only when both session values are empty; either one alone lets the request
        // continue.
        if (Convert.ToString(Session["lecturer_id"]) == "" && Convert.ToString(Session["usage_right"]) == "")
        {
            Response.Redirect("..\\sites3\\sto.aspx");
        }
        // The trailing separator makes the prefix test match whole directory names: with root
        // C:\site\, C:\site2 fails while C:\site\a passes.
        string root = System.IO.Path.GetFullPath(Server.MapPath("..")).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string folder = System.IO.Path.GetFullPath(Server.MapPath("..") + "/" + Request.QueryString.Get("curdir").ToString());
        // Appending a separator here lets a curdir that resolves to the root itself pass the test.
        if (!(folder + System.IO.Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
        {
            Response.StatusCode = 400;
            Response.End();
        }
        if (!System.IO.Directory.Exists(folder))
        {
            System.IO.Directory.CreateDirectory(folder);
        }

        // du and curdir are passed on exactly as received.
        Response.Redirect("../UploadPage/Default.aspx?du=" + Request.QueryString.Get("du").ToString() + "&curdir=" + Request.QueryString.Get("curdir").ToString());
    }

}
