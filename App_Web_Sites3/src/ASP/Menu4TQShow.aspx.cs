/*
 * Serves a small page with one button whose script builds a Menu4TQTDoExam.aspx URL from the
 * subject id and tq_id in the query string. All of the work happens in the render delegate that
 * __BuildControlTree installs during FrameworkInitialize. Before any markup is written, it checks
 * in turn the licence flag, the session's lecturer_id, the clientDate cookie against the server
 * date, and that pSubjectID, tq_id and tq_used parse as integers. The request ends at the first
 * check that fails. The static fields cache the string resource and file dependencies once per
 * type, and every later instance reuses them.
 */
namespace ASP {
    
    
    /// <summary>
    /// Page handler class. IRequiresSessionState gives the render code access to Session, which it
    /// reads for lecturer_id.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_menu4tqshow_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Set by the first constructor once both cached statics are filled, so later instances
        /// skip ReadStringResource and GetWrappedFileDependencies.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_menu4tqshow_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/Menu4TQShow.aspx";
            if ((global::ASP.sites3_menu4tqshow_aspx.@__initialized == false)) {
                global::ASP.sites3_menu4tqshow_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/Menu4TQShow.aspx";
                global::ASP.sites3_menu4tqshow_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_menu4tqshow_aspx.@__initialized = true;
            }
            // Raises the request timeout, measured in seconds, and does so on every instance
            // rather than only on the first.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Returning false turns off automatic wiring of Page_Load-style handlers, so the page acts
        /// only through its render delegate.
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

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.sites3_menu4tqshow_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
            // Checked before any markup is written. Response.End stops the request, so the licence
            // text is the whole reply.
            if ((global::Jaldelor.JaldeloriTest.cfg_hasLicence != "1")) {
                this.Response.Write(global::Jaldelor.JaldeloriTest.licence());
                this.Response.End();
            }
            // Convert.ToString turns a missing session value into an empty string, so an absent or
            // empty lecturer_id both redirect. Redirect ends the response, so nothing below runs.
            if ((System.Convert.ToString(this.Session["lecturer_id"]) == "")) {
                this.Response.Redirect("sto.aspx");
            }
            // The cookie is read as year/month/day with a zero-based month, hence the +1 below.
            // With no cookie, the default "1/0/1" gives 1 January of year 1, which never equals
            // today, so the check fails. A cookie with fewer than three parts or with non-numeric
            // parts makes the index or int.Parse throw.
            string[] splitDate = System.Text.RegularExpressions.Regex.Split(this.Request.Cookies.Get("clientDate")?.Value ?? "1/0/1", "/");
            System.DateTime serverDate = System.DateTime.Today;
            if ((serverDate.CompareTo(new System.DateTime(int.Parse(splitDate[0]), (int.Parse(splitDate[1]) + 1), int.Parse(splitDate[2]))) != 0)) {
                this.Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
                this.Response.End();
            }
            // The raw strings are kept for writing into the markup. The TryParse results below
            // only gate the request and are then discarded.
            string pSubjectID = this.Request.QueryString.Get("pSubjectID");
            string tq_id = this.Request.QueryString.Get("tq_id");
            int intNum;
            // Each of the three values must be present and parse as an int. A null value
            // short-circuits before TryParse is called.
            if ((((this.Request.QueryString.Get("pSubjectID") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("pSubjectID"), out intNum) == false)) 
                        || (((this.Request.QueryString.Get("tq_id") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("tq_id"), out intNum) == false)) 
                        || ((this.Request.QueryString.Get("tq_used") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("tq_used"), out intNum) == false))))) {
                this.Response.Write("Yêu cầu không hợp lệ.");
                this.Response.End();
            }
            // Page markup goes through the render writer, while the error paths above write
            // directly to Response.
            __w.Write("<!DOCTYPE html><html><head>");
            __w.Write(@"
<title> Hiển thị dề thi mẫu </title>
</head>
<body>
	<div style=""background-color:#CCE4FF; padding-top:2px; padding-bottom:2px;"">
	");
            __w.Write(@"
	<input type=""button"" name=""EvaluateTQ"" onClick=""javascript:evaluateTQ(");
            // Written as the argument of evaluateTQ. It has already passed int.TryParse, so it
            // appears in the script as a plain integer.
            __w.Write(pSubjectID);
            __w.Write(");\" \r\n\t\tvalue=\"Kiểm tra đề thi\" title=\"Kiểm tra liệu đề thi này có sẵn sàng để" +
                    " hoán đổi thành đề thi thực thụ không\" class=\"btn btn-xs btn-info\" />\r\n\t</div>\r" +
                    "\n<script language = \"javascript\">\r\n\tfunction clickParent(url){\r\n\t\tself.location.assi" +
                    "gn(url);\r\n\t}\r\n\r\n\tfunction evaluateTQ(pSubjectID){\r\n\t\turl = \"Menu4TQTDoExam.aspx?p" +
                    "SubjectID=\"+ pSubjectID + \"&EvalPurpose=1&tq_id=");
            // tq_id, also checked as an integer, ends the URL that evaluateTQ assembles after
            // EvalPurpose=1.
            __w.Write(tq_id);
            __w.Write("\";\r\n\t\t//window.open(url, 'ThongkeDiem', '');\r\n\t}\r\n</script>\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The string resource pointer is set before __BuildControlTree installs the render
            // delegate, and the file dependencies are added last.
            base.FrameworkInitialize();
			this.SetStringResourcePointer(global::ASP.sites3_menu4tqshow_aspx.@__stringResource, 0);
			this.@__BuildControlTree(this);
			this.AddWrappedFileDependencies(global::ASP.sites3_menu4tqshow_aspx.@__fileDependencies);
        }
		#endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -1252864441;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Hands the request to the base Page pipeline, which initialises the page and then
            // invokes the render delegate.
            base.ProcessRequest(context);
        }
    }
}
