/*
 * Renders a form that lets a lecturer choose whether the sub-questions of one question group may
 * be shuffled, and saves that choice. The question group's id comes from the session key
 * qgroup_id. All the work happens in the render method. It writes the page head, then runs
 * licence, login, client-date and warehouse checks, and each check ends the response when it
 * fails. If the request carries an accept parameter, the chosen value is checked, saved through
 * JaldeloriTest.SetQGroupProperties, and the browser is redirected to the question list. Otherwise
 * the stored qgroup_PERM value is read and decides which of the two options starts out selected.
 */
namespace ASP {
    using System;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    public class sites3_qgroupproperty_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Set by the first instance once it has loaded the shared string resource and file
        /// dependencies, so later instances of this page type reuse them.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_qgroupproperty_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/QGroupProperty.aspx";
            if ((global::ASP.sites3_qgroupproperty_aspx.@__initialized == false)) {
                global::ASP.sites3_qgroupproperty_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies = new string[1];
                dependencies[0] = "~/Sites3/QGroupProperty.aspx";
                global::ASP.sites3_qgroupproperty_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_qgroupproperty_aspx.@__initialized = true;
            }
            // Server.ScriptTimeout is counted in seconds, so this lifts the time limit for every
            // request the page serves.
            this.Server.ScriptTimeout = 30000000;
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returns false, so no Page_Load-style handlers are wired up and everything the page does
        /// runs inside the render delegate.
        /// </summary>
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
        private void @__BuildControlTree(global::ASP.sites3_qgroupproperty_aspx @__ctrl) {
            this.InitializeCulture();
            // Installs __Render__control1 as the page's render method, so the checks and the
            // database work below run while the response is being written.
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }
        
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            @__w.Write("<!DOCTYPE html><html><head>");
            
#line 1 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            @__w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            
#line default
#line hidden
            @__w.Write("</head><body>");
            
#line 2 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            
            
#line default
#line hidden
            
#line 2 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // Both the licence flag and the question-bank manager flag must be exactly "1".
            // Otherwise the licence text is written and Response.End stops the request, so nothing
            // below runs.
            if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") {
                
#line default
#line hidden
            
#line 3 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
                Response.Write(Jaldelor.JaldeloriTest.licence());
                Response.Write("</body></html>");
                Response.End();
                
#line default
#line hidden
            
#line 7 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            }
#line default
#line hidden
            
#line 7 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            
            
#line default
#line hidden
            
#line 7 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // Convert.ToString turns a missing session value into an empty string, so an absent
            // lecturer id and an empty one are both sent to sto.aspx, and Redirect ends this
            // request.
            if (Convert.ToString(Session["lecturer_id"]) == "") {
                Response.Redirect("sto.aspx");
            }
            
#line default
#line hidden
            
#line 9 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            
            
#line default
#line hidden
            
#line 9 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // The cookie is read as year/month/day with a zero-based month, which is why 1 is
            // added below: a middle part of 5 means month 6. Without the cookie the fallback
            // "1/0/1" builds the first day of year 1, which never equals today, so the page
            // refuses to render. A non-numeric part makes Int32.Parse throw, and an impossible
            // month or day makes the DateTime constructor throw.
            string[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
			if (System.DateTime.Today.CompareTo(new DateTime(Int32.Parse(clientDate[0]), Int32.Parse(clientDate[1]) + 1, Int32.Parse(clientDate[2]))) != 0) {
                Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
                Response.Write("</body></html>");
                Response.End();
            }
			
#line default
#line hidden
            
#line 12 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            
            
#line default
#line hidden
            
#line 12 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            
		    // Stops with the unauthorised-warehouse message when the session's wh_id is null or
		    // compares equal to one of the placeholder values checked here.
		    if (Session["wh_id"] == null || Session["wh_id"] == "" || Session["wh_id"] == "0")
		    { 
                Response.Write("Truy nhập kho trái phép.");
                Response.Write("</body></html>");
                Response.End();
		    }
            int orderValue;
			// qgroup_id must already be in the session; if it is missing, ToString throws here.
			string QGrpID = Session["qgroup_id"].ToString();
			
			// A non-empty accept parameter marks a submitted form rather than a first view.
			if (Request.QueryString.Get("accept") != null && Request.QueryString.Get("accept").ToString().Length > 0) {
	        	// subQuestionsOrder must parse as an integer. The select offers only 1 and 0, but
	        	// any integer passes this check.
	        	if (!Int32.TryParse(Request.QueryString.Get("subQuestionsOrder"), out orderValue)) {
	        		@__w.Write("Sai thuộc tính nhóm câu.");
	        		Response.End();
	        	}
			    // The raw query-string text is passed on, not orderValue; it is the same string
			    // that has just been shown to parse.
			    Jaldelor.JaldeloriTest.SetQGroupProperties(Request.QueryString.Get("subQuestionsOrder"), QGrpID);
			    // Redirect ends the request, so the form below is rendered only when nothing was
			    // submitted.
			    Response.Redirect("QuestionList.aspx?pQGroupID=" + QGrpID);
			}

			// Reads the current shuffle flag. An empty result ends the request, so the Rows[0]
			// reads below always have a row to read.
			string hsql = "select qgroup_PERM from QGroup where qgroup_id = " + QGrpID;
			Jaldelor.DBCommon hcomm = new Jaldelor.DBCommon();
			System.Data.DataTable rs = hcomm.OpenRS(hsql);
			if (rs.Rows.Count == 0) {
				hcomm.CloseConn();
				Response.Write("Yêu cầu không hợp lệ.</body></html>");
				Response.End();
			}
            
#line default
#line hidden
            // The form uses GET, so the chosen value comes back through the query string that is
            // read above.
            @__w.Write("\r\n\t<br/>\r\n\t<form method=\"get\">\r\n\t<table align=\"center\" >\r\n\t\t<tr>\r\n\t\t\t<td>Thứ tự các câu thuộc nhóm:</td>\r\n\t\t\t<td style=\"padding-left:10px;\">\r\n\t\t\t\t<select name=\"subQuestionsOrder\" class=\"form-control\">\r\n\t\t\t\t\t<option value=\"1\" ");
            
#line 48 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // Option 1 is marked selected when the stored flag is "1". A stored value other than
            // "1" or "0" selects neither option, and the browser then shows the first one.
            if (rs.Rows[0]["qgroup_PERM"].ToString() == "1") {
                
#line default
#line hidden
            @__w.Write(" selected ");
            
#line 48 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            }
#line default
#line hidden
            @__w.Write(">Được phép đảo</option>\r\n\t\t\t\t\t<option value=\"0\" ");
            
#line 49 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // Option 0 is selected by the same rule when the stored flag is "0".
            if (rs.Rows[0]["qgroup_PERM"].ToString() == "0") {
                
#line default
#line hidden
            @__w.Write(" selected ");
            
#line 49 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            }
#line default
#line hidden
            @__w.Write(">Không được phép đảo</option>\r\n\t\t\t\t</select>\r\n\t\t\t</td>\r\n\t\t</tr>\r\n\t\t");
            
#line 52 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            
            
#line default
#line hidden
            
#line 52 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // The table is released and the connection closed before the remaining static markup
            // is written.
            rs.Clear();
            rs.Dispose();
            hcomm.CloseConn();
            
#line default
#line hidden
            // Writes the next block of static markup for the page from the string resource.
            this.WriteUTF8ResourceString(@__w, 33625, 421, false);
            
#line 60 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\QGroupProperty.aspx"
            // Places the group id inside the closing script, just before the quote and semicolon
            // written next.
            @__w.Write(QGrpID);
            
#line default
#line hidden
            @__w.Write("\";\r\n\t}\r\n</script>\r\n</body></html>");
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The resource pointer has to be set before the control tree is built, because the
            // render method takes its static markup from that resource.
            this.SetStringResourcePointer(global::ASP.sites3_qgroupproperty_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_qgroupproperty_aspx.@__fileDependencies);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -1343367297;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Hands the request to the base Page pipeline, which ends up calling the render method
            // installed above.
            base.ProcessRequest(context);
        }
    }
}
