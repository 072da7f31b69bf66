/*
 * Shows, and processes, a GET form for renaming a ReqFormat entry whose rf_id arrives as pGocID
 * within the subject pSubjectID. The render delegate writes the head and opening body first. It
 * then checks the licence and qbManager flags, the session, the clientDate cookie, and that both
 * ids are integers. It also requires an AccessRight row for this lecturer and subject with
 * update_question_format equal to "1". A non-empty reject, or a non-empty agree with a non-empty
 * chapterName, redirects to ReqFormatList.aspx. In the agree case, pAction=RENAME_CHAPTER2 and the
 * new name are added. Otherwise the form is shown, pre-filled with the current rf_title.
 */
namespace ASP {
    
    
    /// <summary>
    /// Page handler class. IRequiresSessionState provides the lecturer_id used in the access query.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_renamereqformat_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Marks that the cached string resource and file dependencies have been filled by an
        /// earlier instance.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_renamereqformat_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/RenameReqFormat.aspx";
            if ((global::ASP.sites3_renamereqformat_aspx.@__initialized == false)) {
                global::ASP.sites3_renamereqformat_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/RenameReqFormat.aspx";
                global::ASP.sites3_renamereqformat_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_renamereqformat_aspx.@__initialized = true;
            }
            // Request timeout in seconds for each instance.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Automatic event wiring is disabled, so all logic lives in the render delegate.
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
        private void __BuildControlTree(global::ASP.sites3_renamereqformat_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
            // Because the head and body are open before any check, every early exit below appends
            // the closing tags itself.
            __w.Write(@"<!DOCTYPE html><html><head>");
            __w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            __w.Write(@"</head><body style=""padding-left:20px;"" >");
            if ((global::Jaldelor.JaldeloriTest.cfg_hasLicence != "1") 
                        || (global::Jaldelor.JaldeloriTest.cfg_qbManager != "1")) {
                this.Response.Write(global::Jaldelor.JaldeloriTest.licence());
                this.Response.Write("</body></html>");
                this.Response.End();
            }
            // A null or empty lecturer_id redirects to sto.aspx. Redirect ends the response.
            if ((System.Convert.ToString(this.Session["lecturer_id"]) == "")) {
                this.Response.Redirect("sto.aspx");
            }
            // The cookie month is zero-based. Without a cookie, "1/0/1" gives 1 January of year 1,
            // so the mismatch message is written.
            string[] splitDate = System.Text.RegularExpressions.Regex.Split(this.Request.Cookies.Get("clientDate")?.Value ?? "1/0/1", "/");
            System.DateTime serverDate = System.DateTime.Today;
            if ((serverDate.CompareTo(new System.DateTime(int.Parse(splitDate[0]), (int.Parse(splitDate[1]) + 1), int.Parse(splitDate[2]))) != 0)) {
                this.Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
                this.Response.End();
            }
            int intNum = 0;
            // TryParse returns false for null, so a missing parameter fails the same way as a
            // non-numeric one.
            if (((int.TryParse(this.Request.QueryString.Get("pSubjectID"), out intNum) == false) 
                        || (int.TryParse(this.Request.QueryString.Get("pGocID"), out intNum) == false))) {
                this.Response.Write("Yêu cầu không hợp lệ.</body></html>");
                this.Response.End();
            }
            Jaldelor.DBCommon cmd = new Jaldelor.DBCommon();
            System.Data.DataTable rs;
            // Looks for a row for this subject and lecturer. pSubjectID has already passed the
            // integer check, and lecturer_id comes from session.
            rs = cmd.OpenRS((("select * from AccessRight where subj_id = " 
                            + (this.Request.QueryString.Get("pSubjectID") + " and lecturer_id = "))
                            + this.Session["lecturer_id"]));
            // No row means no access. The table and connection are released before the message and
            // Response.End.
            if ((rs.Rows.Count == 0)) {
                rs.Dispose();
                cmd.CloseConn();
                this.Response.Write(@"Thầy/cô không có quyền truy cập dữ liệu này.</body></html>");
                this.Response.End();
            }
            // The first row's update_question_format must be the string "1". A null column becomes
            // an empty string through DBNull.ToString and is refused.
            if ((rs.Rows[0]["update_question_format"].ToString() != "1")) {
                rs.Clear();
                rs.Dispose();
                cmd.CloseConn();
                this.Response.Write("Thầy/cô không có quyền truy cập dữ liệu này.</body></html>");
                this.Response.End();
            }
            rs.Clear();
            rs.Dispose();
            string eMsg;
            eMsg = "";
            // reject is tested before agree, so a request carrying both redirects back without a
            // new name.
            if (((this.Request.QueryString.Get("reject") != null) 
                        && (this.Request.QueryString.Get("reject") != ""))) {
                cmd.CloseConn();
                this.Response.Redirect(("ReqFormatList.aspx?pSubjectID=" + this.Request.QueryString.Get("pSubjectID")));
            }
            if (((this.Request.QueryString.Get("agree") != null) 
                        && (this.Request.QueryString.Get("agree") != ""))) {
                // chapterName is URL-encoded before it goes into the redirect, so "Part 1 & 2"
                // becomes "Part+1+%26+2" and stays inside its own parameter.
                if (((this.Request.QueryString.Get("chapterName") != null) 
                            && (this.Request.QueryString.Get("chapterName") != ""))) {
                    cmd.CloseConn();
                    this.Response.Redirect(((((("ReqFormatList.aspx?pSubjectID=" 
                                    + (this.Request.QueryString.Get("pSubjectID") + "&chapterName="))
                                    + System.Web.HttpUtility.UrlEncode(this.Request.QueryString.Get("chapterName"))) 
                                    + "&pAction=RENAME_CHAPTER2&pGocID=") 
                                    + this.Request.QueryString.Get("pGocID"))));
                }
                else {
                    // agree with an empty or missing chapterName falls through. The form is shown
                    // again under an error banner.
                    eMsg = "INVALID_CHAPTERNAME";
                }
            }
            if ((eMsg != "")) {
                __w.Write("\r\n<br/>\r\n<table>\r\n\t<tr>\r\n\t\t<td bgcolor=\"#FF9933\" align=\"center\">\r\n\t\t\t");
                 // INVALID_CHAPTERNAME is the only code eMsg can hold, so this branch always
                 // selects its message.
                 __w.Write(((eMsg == "INVALID_CHAPTERNAME") ? "Tên dạng câu hỏi phải khác trống" : ""));
                __w.Write("\r\n\t\t</td>\r\n\t</tr>\r\n</table>\r\n<br/>\r\n");
            }
            // pGocID must name an existing ReqFormat row. Otherwise the request ends as invalid.
            rs = cmd.OpenRS(("select * from ReqFormat where rf_id = " 
                            + this.Request.QueryString.Get("pGocID")));
            if ((rs.Rows.Count == 0)) {
                rs.Dispose();
                cmd.CloseConn();
                this.Response.Write("Yêu cầu không hợp lệ.</body></html>");
                this.Response.End();
            }
            // The hidden fields send pSubjectID and pGocID back on submit, so the next request
            // passes the same integer checks.
            __w.Write("\r\n\t<form name=\"form1\">\r\n\t\t<input type=\"hidden\" name=\"pSubjectID\" value=\"");
            __w.Write(this.Request.QueryString.Get("pSubjectID"));
            __w.Write("\"/>\r\n\t\t<input type=\"hidden\" name=\"pGocID\" value=\"");
            __w.Write(this.Request.QueryString.Get("pGocID"));
            __w.Write("\"/>\r\n\t\t<table><tr><td> <br />\r\n\t\t\tĐổi tên  phần thi\r\n\t\t\t<input type=\"text\" name" +
                    "=\"chapterName\" size=\"70\" value=\"");
            // The current title is HTML-encoded with HtmlCodec before it is placed inside the
            // quoted value attribute.
            __w.Write(new Owasp.Esapi.Codecs.HtmlCodec().Encode(rs.Rows[0]["rf_title"].ToString()));
            // The submit button is named agree, so pressing it adds agree to the query string and
            // drives the branch above.
            __w.Write("\" /> </td></tr></table><br/>\r\n\t<input type=\"submit\" name=\"agree\" value=\"Hoàn chỉnh cập nhật\" class=" +
                    "\"btn btn-xs btn-info\">\r\n\t</form>\r\n");
            rs.Clear();
            rs.Dispose();
            // The connection is closed only here on the normal path. Each early exit above closes
            // it itself.
            cmd.CloseConn();
            __w.Write("\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
			this.SetStringResourcePointer(global::ASP.sites3_renamereqformat_aspx.@__stringResource, 0);
			this.@__BuildControlTree(this);
			this.AddWrappedFileDependencies(global::ASP.sites3_renamereqformat_aspx.@__fileDependencies);
        }
		#endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -991234705;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Defers to the base Page pipeline, which calls FrameworkInitialize and later the
            // render delegate.
            base.ProcessRequest(context);
        }
    }
}
