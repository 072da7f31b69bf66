/*
 * Saves a news item posted from a form. When news_id is "0" it inserts a new row into News;
 * otherwise it updates the row with that id. It then redirects to editNews2.aspx with needref=1.
 * The render method does all of this after the same licence, session and client-date gates as the
 * other admin pages. It builds the SQL by string concatenation and passes it to a DBCommon
 * instance. Each gate ends the response through Response.End or Response.Redirect, and so does
 * each save branch.
 */
namespace ASP {
	using System;
	using System.CodeDom.Compiler;
	using System.Web;
	using System.Web.Caching;
	using System.Web.Compilation;
	using System.Web.Configuration;
	using System.Web.Security;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.Handlers;
	using System.Web.Profile;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;

		[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	public class sites3_changenews_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
		
				private static bool @__initialized;
		
				private static object @__stringResource;
		
				private static object @__fileDependencies;
		
				[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public sites3_changenews_aspx() {
						string[] dependencies;
			this.AppRelativeVirtualPath = "~/Sites3/changeNews.aspx";
			if ((ASP.sites3_changenews_aspx.@__initialized == false)) {
				ASP.sites3_changenews_aspx.@__stringResource = this.ReadStringResource();
				dependencies = new string [1];
				dependencies[0] = "~/Sites3/changeNews.aspx";
				ASP.sites3_changenews_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
				ASP.sites3_changenews_aspx.@__initialized = true;
			}
			// ScriptTimeout is in seconds, so this value lifts the limit far beyond any normal
			// request.
			this.Server.ScriptTimeout = 30000000;
		}
		
		protected System.Web.Profile.DefaultProfile Profile {
			get {
				return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		protected override bool SupportAutoEvents {
			get {
				return false;
			}
		}
		
		protected global::Jaldelor.Global ApplicationInstance {
			get {
				return ((global::Jaldelor.Global)(this.Context.ApplicationInstance));
			}
		}
		
				[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private void @__BuildControlTree(ASP.sites3_changenews_aspx @__ctrl) {
			this.InitializeCulture();
			@__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
		}
		
		private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
			@__w.Write("<!DOCTYPE html><html><head><title></title></head><body>");

                // Any licence flag value other than "1" shows the licence text and ends the
                // response before any form data is read.
                if(Jaldelor.JaldeloriTest.cfg_hasLicence!="1")
            {
                Response.Write(Jaldelor.JaldeloriTest.licence());
                Response.Write("</body></html>");
                Response.End();
            }
	    // A missing or empty lecturer_id or usage_right sends the user to sto.aspx.
	    if(Convert.ToString(Session["lecturer_id"])=="")
	       Response.Redirect("sto.aspx");
	    if(Convert.ToString(Session["usage_right"])=="")
	       Response.Redirect("sto.aspx");
	       string[] clientDate;
    // The cookie is year/month/day with a zero-based month, hence the +1. The fallback 1/0/1
    // yields DateTime.MinValue's date and never matches today.
    clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
    if (DateTime.Today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2]))) != 0)
    {
        Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
        Response.End();
    }


	   int value_integer;
	   
	   // All three fields must be present and news_id must parse as an int; otherwise the request
	   // is refused and Response.End stops here. A present but empty title or content still
	   // passes.
	   if (Request.Form.Get("news_id") == null || Request.Form.Get("news_title") == null || Request.Form.Get("news_content") == null
	        || int.TryParse(Request.Form.Get("news_id"), out value_integer) == false)
	    {
	        Response.Write("Yêu cầu không hợp lệ.</body></html>");
            Response.End();
	    }
	   // The raw string is kept rather than the parsed integer, so the branch below compares text:
	   // "00" parses as 0 yet takes the update path.
	   string news_id = Request.Form.Get("news_id");
       string news_title = Jaldelor.JaldeloriTest.DB_SafeInput(Request.Form.Get("news_title"));
       string news_content = Request.Form.Get("news_content");
       // Doubling each single quote keeps the content inside its N'...' literal. The null case
       // cannot arise here, because the check above has already ended the response for it.
       string news_content_sql = news_content == null ? null : news_content.Replace("'", "''");
      
       Jaldelor.DBCommon db = new Jaldelor.DBCommon();
	   if(news_id=="0")
	    {
	      // The date is stored as DateTime.Now.ToString(), so its text format follows the server's
	      // current culture.
	      db.DoSQL("insert into News(news_title, news_content, news_date) values(N'"+news_title+"', N'"+news_content_sql+"', '"+DateTime.Now.ToString() + "');");
          // The connection is closed before redirecting, because Redirect ends the response and
          // skips any later code.
          db.CloseConn();
          Response.Redirect("editNews2.aspx?needref=1");
	    }
	    else
	    {
	      // The id is quoted as text in the where clause, so it matches only rows whose news_id
	      // compares equal to that text.
	      db.DoSQL("update News set news_title=N'"+news_title+"', news_content=N'"+news_content_sql+"' where news_id='"+news_id+"';");
          db.CloseConn();
          Response.Redirect("editNews2.aspx?needref=1");
	    }
	    

			
			@__w.Write("\r\n</body></html>");

}

		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			// Setting the resource pointer before building the control tree lets the render
			// delegate read the shared resource.
			this.SetStringResourcePointer(ASP.sites3_changenews_aspx.@__stringResource, 0);
			@__BuildControlTree(this);
			this.AddWrappedFileDependencies(ASP.sites3_changenews_aspx.@__fileDependencies);
		}
		
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override int GetTypeHashCode() {
			return 909526700;
		}
		
				[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override void ProcessRequest(System.Web.HttpContext context) {
			base.ProcessRequest(context);
		}
	}
}
