using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

public partial class _Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1")
        {
            Response.Write(Jaldelor.JaldeloriTest.licence());
            Response.End();
        }

        // check if logged in    
        if ((Convert.ToString(Session["lecturer_id"]) == "") && (Convert.ToString(Session["usage_right"]) == ""))
        {
            Response.Redirect(@"..\sites3\sto.aspx");
        }
        // store the current destination directory of uploaded files
        // into a session variable used by Upload.axd when saving the uploaded file
        Session["sesCurDir"] = Request.QueryString.Get("curdir");
        
        // register the JS file upload completion
        string jsScriptString = "function UploadComplete(){" + ClientScript.GetPostBackEventReference(LinkButton1, "") + "};";
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "FileCompleteUpload", jsScriptString, true);
        Session["temp"] = "hi";
    }

    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        
    }

}
