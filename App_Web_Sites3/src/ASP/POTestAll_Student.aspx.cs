/*
 * Adds students to, or removes one student from, a paper-based test's PBT_Tester list, then
 * redirects to POTestStartDetail_Update.aspx with the test context in the query string. The render
 * delegate writes no markup. After the licence, lecturer_id, usage_right and clientDate checks, it
 * branches on the Option query value. Add splits idMaSV on commas and, for each valid id, inserts
 * a PBT_Tester row and sets pbt_ELChanged to 1 on the PaperBasedTest row. Delete removes one row
 * for std_id and sets the same column. Any other Option value produces no redirect and no body.
 */
namespace ASP {
    
    
    /// <summary>
    /// Page handler class. IRequiresSessionState is needed because both lecturer_id and usage_right
    /// are read from Session.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_potestall_student_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Becomes true after the first constructor caches the string resource and file
        /// dependencies, so later instances skip that work.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_potestall_student_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/POTestAll_Student.aspx";
            if ((global::ASP.sites3_potestall_student_aspx.@__initialized == false)) {
                global::ASP.sites3_potestall_student_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/POTestAll_Student.aspx";
                global::ASP.sites3_potestall_student_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_potestall_student_aspx.@__initialized = true;
            }
            // Request timeout in seconds, set on every instance.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Automatic event wiring is off, so only the render delegate runs page logic.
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
        private void __BuildControlTree(global::ASP.sites3_potestall_student_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
            if ((global::Jaldelor.JaldeloriTest.cfg_hasLicence != "1")) {
                this.Response.Write(global::Jaldelor.JaldeloriTest.licence());
                this.Response.End();
            }
            // A missing or empty lecturer_id sends the user to sto.aspx. Redirect ends the
            // response.
            if ((System.Convert.ToString(this.Session["lecturer_id"]) == "")) {
                this.Response.Redirect("sto.aspx");
            }
            // usage_right must also be present. Either session value being empty leads to the same
            // redirect.
            if ((System.Convert.ToString(this.Session["usage_right"]) == "")) {
                this.Response.Redirect("sto.aspx");
            }
            // The cookie is year/month/day with a zero-based month. The "1/0/1" default used when
            // there is no cookie is 1 January of year 1 and never equals today.
            string[] splitDate = System.Text.RegularExpressions.Regex.Split(this.Request.Cookies.Get("clientDate")?.Value ?? "1/0/1", "/");
            System.DateTime serverDate = System.DateTime.Today;
            if ((serverDate.CompareTo(new System.DateTime(int.Parse(splitDate[0]), (int.Parse(splitDate[1]) + 1), int.Parse(splitDate[2]))) != 0)) {
                this.Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
                this.Response.End();
            }
            // One DBCommon instance serves every statement in either branch and is closed before
            // the redirect.
            Jaldelor.DBCommon cmd = new Jaldelor.DBCommon();
            string pbt_id;
            string numOfRoom;
            string yearPbt;
            string semesterPbt;
            string subjectID;
            string idMSV;
            string[] aIdMSV;
            int cLength;
            int intNum;
            int i;
            if ((this.Request.QueryString.Get("Option") == "Add")) {
                pbt_id = this.Request.QueryString.Get("pbt_id");
                numOfRoom = this.Request.QueryString.Get("NOR");
                yearPbt = this.Request.QueryString.Get("pbt_year");
                semesterPbt = this.Request.QueryString.Get("semester");
                subjectID = this.Request.QueryString.Get("subj_id");
                idMSV = this.Request.QueryString.Get("idMaSV");
                // Regex.Split with "," behaves as a plain comma split, so "12,,15" yields "12", ""
                // and "15". A missing idMaSV (null) makes Split throw.
                aIdMSV = System.Text.RegularExpressions.Regex.Split(idMSV, ",");
                cLength = aIdMSV.Length;
                for (i = 0; (i < cLength); i = (i + 1)) {
                    // pbt_id and each piece are checked inside the loop. In the "12,,15" example,
                    // the empty piece fails TryParse and is skipped while 12 and 15 are inserted.
                    // If pbt_id is not an integer, nothing is inserted but the redirect still
                    // happens.
                    if (((int.TryParse(pbt_id, out intNum) == true) 
                                && (int.TryParse(aIdMSV[i], out intNum) == true))) {
                        cmd.DoSQL((((("Insert into PBT_Tester(pbt_id, std_id) Values(" 
                                        + (pbt_id + ","))
                                        + aIdMSV[i]) 
                                        + ")")));
                        // Runs once for each inserted id. Every run sets the same column to 1, so
                        // the end state is the same however many ids are added.
                        cmd.DoSQL(("Update PaperBasedTest set pbt_ELChanged = 1 Where pbt_id=" + pbt_id));
                    }
                }
                // Closed before Redirect because Redirect ends the response and no later line
                // would run.
                cmd.CloseConn();
                // Carries the test context back. The room count arrives as NOR and is passed on as
                // NumberOfRoom. The year and semester are copied unchanged.
                this.Response.Redirect(("POTestStartDetail_Update.aspx?pbt_id=" 
                                + pbt_id + "&pbt_year="
                                + yearPbt 
                                + "&semester=" 
                                + semesterPbt + "&subj_id="
                                + subjectID + "&NumberOfRoom="
                                + numOfRoom));
            }
            else {
                // Delete branch. It is reached only when Option is exactly "Delete", because the
                // comparison is ordinal and case-sensitive.
                if ((this.Request.QueryString.Get("Option") == "Delete")) {
                    pbt_id = this.Request.QueryString.Get("pbt_id");
                    numOfRoom = this.Request.QueryString.Get("NOR");
                    subjectID = this.Request.QueryString.Get("subj_id");
                    yearPbt = this.Request.QueryString.Get("pbt_year");
                    semesterPbt = this.Request.QueryString.Get("semester");
                    // Both std_id and pbt_id must parse as integers. If either fails, nothing is
                    // deleted, but the connection is still closed and the redirect still happens.
                    if (((int.TryParse(this.Request.QueryString.Get("std_id"), out intNum) == true) 
                                && (int.TryParse(this.Request.QueryString.Get("pbt_id"), out intNum) == true))) {
                        cmd.DoSQL(("Delete from PBT_Tester Where std_id=" 
                                        + (this.Request.QueryString.Get("std_id") + (" AND pbt_id=" + pbt_id))));
                        cmd.DoSQL(("Update PaperBasedTest set pbt_ELChanged = 1 Where pbt_id=" + pbt_id));
                    }
                    cmd.CloseConn();
                    // Redirects to the same page as Add with the same values, listed in a
                    // different order.
                    this.Response.Redirect(("POTestStartDetail_Update.aspx?pbt_id=" 
                                    + pbt_id + "&subj_id="
                                    + subjectID 
                                    + "&pbt_year=" 
                                    + yearPbt + "&semester="
                                    + semesterPbt + "&NumberOfRoom="
                                    + numOfRoom));
                }
            }
        }
        
        #region Web Form Designer generated code
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
			// The string resource pointer must be in place before __BuildControlTree registers the
			// render delegate.
			this.SetStringResourcePointer(global::ASP.sites3_potestall_student_aspx.@__stringResource, 0);
			this.@__BuildControlTree(this);
			this.AddWrappedFileDependencies(global::ASP.sites3_potestall_student_aspx.@__fileDependencies);
        }
		#endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 5381;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Passes the request to the base Page pipeline, which initialises the page and then
            // calls the render delegate.
            base.ProcessRequest(context);
        }
    }
}
