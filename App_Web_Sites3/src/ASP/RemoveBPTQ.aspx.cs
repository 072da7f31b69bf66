/*
 * Deletes one PB_TQ record, given by pb_TQID, together with its rows in PB_TQ_Question and
 * PB_TQ_QGroup. It then redirects to ShowTQ.aspx with note=PBTQ_DELETED. The render delegate
 * writes no markup. It first requires both the licence and cfg_qbManager flags, a lecturer_id in
 * session, a clientDate cookie that matches the server date, and integer values for tqg_id,
 * pSubjectID and pb_TQID. Any failure ends the request before the database is touched.
 */
namespace ASP {
    
    
    /// <summary>
    /// Page handler class. IRequiresSessionState lets it check lecturer_id in Session.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_removebptq_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Flag for the one-time fill of the two cached statics. It is set only after both are
        /// assigned.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_removebptq_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/RemoveBPTQ.aspx";
            if ((global::ASP.sites3_removebptq_aspx.@__initialized == false)) {
                global::ASP.sites3_removebptq_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/RemoveBPTQ.aspx";
                global::ASP.sites3_removebptq_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_removebptq_aspx.@__initialized = true;
            }
            // Request timeout in seconds, applied per instance.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// With automatic event wiring off, the render delegate is the page's only logic.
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
        private void __BuildControlTree(global::ASP.sites3_removebptq_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
            // Both flags must be "1". If either is not, the licence text is written and the
            // request ends.
            if ((global::Jaldelor.JaldeloriTest.cfg_hasLicence != "1") 
                        || (global::Jaldelor.JaldeloriTest.cfg_qbManager != "1")) {
                this.Response.Write(global::Jaldelor.JaldeloriTest.licence());
                this.Response.End();
            }
            // A missing lecturer_id sends the user to sto.aspx. Redirect ends the response.
            if (((this.Session["lecturer_id"] == null) 
                        || (this.Session["lecturer_id"] == ""))) {
                this.Response.Redirect("sto.aspx");
            }
            // The month part is zero-based, hence the +1. With no cookie, "1/0/1" gives 1 January
            // of year 1, which never matches today.
            string[] splitDate = System.Text.RegularExpressions.Regex.Split(this.Request.Cookies.Get("clientDate")?.Value ?? "1/0/1", "/");
            System.DateTime serverDate = System.DateTime.Today;
            if ((serverDate.CompareTo(new System.DateTime(int.Parse(splitDate[0]), (int.Parse(splitDate[1]) + 1), int.Parse(splitDate[2]))) != 0)) {
                this.Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
                this.Response.End();
            }
            int intNum;
            // All three ids must be present and numeric. Because of the checks above, each value
            // concatenated into SQL below is an integer string.
            if (((((this.Request.QueryString.Get("tqg_id") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("tqg_id"), out intNum) == false)) 
                        || ((this.Request.QueryString.Get("pSubjectID") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("pSubjectID"), out intNum) == false))) 
                        || ((this.Request.QueryString.Get("pb_TQID") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("pb_TQID"), out intNum) == false)))) {
                this.Response.Write("Yêu cầu không hợp lệ.");
                this.Response.End();
            }
            Jaldelor.DBCommon cmd = new Jaldelor.DBCommon();
            // Rows in the two tables keyed by the same pb_TQID are deleted first, and the PB_TQ
            // row last.
            cmd.DoSQL(("Delete from PB_TQ_Question where pb_TQID = " 
                            + this.Request.QueryString.Get("pb_TQID")));
            cmd.DoSQL(("Delete from PB_TQ_QGroup where pb_TQID = " 
                            + this.Request.QueryString.Get("pb_TQID")));
            cmd.DoSQL(("Delete from PB_TQ where pb_TQID = " 
                            + this.Request.QueryString.Get("pb_TQID")));
            // tqg_id and pSubjectID are passed through unchanged, and note=PBTQ_DELETED tells
            // ShowTQ.aspx which outcome to report.
            this.Response.Redirect(((("ShowTQ.aspx?tqg_id=" 
                            + (this.Request.QueryString.Get("tqg_id") + "&note=PBTQ_DELETED"))
                            + "&pSubjectID=") 
                            + this.Request.QueryString.Get("pSubjectID")));
        }
        
        #region Web Form Designer generated code
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
			// The string resource pointer is set before the control tree, and dependencies are
			// added last.
			this.SetStringResourcePointer(global::ASP.sites3_removebptq_aspx.@__stringResource, 0);
			this.@__BuildControlTree(this);
			this.AddWrappedFileDependencies(global::ASP.sites3_removebptq_aspx.@__fileDependencies);
        }
		#endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 5381;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Handed to the base Page pipeline, which builds the page and then runs the render
            // delegate.
            base.ProcessRequest(context);
        }
    }
}
