/*
 * Lists the test question groups that the logged-in lecturer created for one subject, newest
 * first. Each group gets links to open, rename or delete it. The render method writes the head,
 * then runs the licence, login and client-date checks and requires a numeric pSubjectID, ending
 * the response when any of these fails. It loads the groups and their template titles in a single
 * query and shows an optional banner chosen by the note parameter. It then writes one table row
 * per group. The session's create_tq flag decides whether the open, rename and delete links are
 * live.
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
    public class sites3_tqgrouplist_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Lets the first instance load the string resource and dependency list once for the whole
        /// page type; later instances skip that block.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_tqgrouplist_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/TQGroupList.aspx";
            if ((global::ASP.sites3_tqgrouplist_aspx.@__initialized == false)) {
                global::ASP.sites3_tqgrouplist_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies = new string[1];
                dependencies[0] = "~/Sites3/TQGroupList.aspx";
                global::ASP.sites3_tqgrouplist_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_tqgrouplist_aspx.@__initialized = true;
            }
            // The timeout is in seconds and is set again on every instance.
            this.Server.ScriptTimeout = 30000000;
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Automatic event wiring is off, so the page does its work only in the render delegate.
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
        private void @__BuildControlTree(global::ASP.sites3_tqgrouplist_aspx @__ctrl) {
            this.InitializeCulture();
            // Rendering is handed to __Render__control1, so all checks and queries run while the
            // response is being written.
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }
        
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            
#line 1 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write("<!DOCTYPE html><html><head>");
            
#line 2 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            
#line default
#line hidden
            @__w.Write("</head><body>");
            
#line 3 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 3 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // The licence flag and the question-bank manager flag must both be "1". Otherwise the
            // licence text is shown and Response.End stops the request.
            if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") {
                
#line default
#line hidden
            
#line 4 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
                Response.Write(Jaldelor.JaldeloriTest.licence());
                Response.Write("</body></html>");
                Response.End();
                
#line default
#line hidden
            
#line 8 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            }
#line default
#line hidden
            
#line 8 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 8 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // A missing lecturer_id becomes "" through Convert.ToString, so users who are not
            // logged in are redirected to sto.aspx, which also ends this request.
            if (Convert.ToString(Session["lecturer_id"]) == "") { 
                Response.Redirect("sto.aspx");
            }

            
#line default
#line hidden
            
#line 10 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 10 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // The clientDate cookie holds year/month/day with a zero-based month, so a middle part
            // of 11 becomes month 12. Without the cookie, "1/0/1" gives the first day of year 1,
            // which never equals today, so the page stops with the date-mismatch message. Parts
            // that fail to parse, or that do not form a real date, throw instead.
            string[] ClientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
 			if (System.DateTime.Today.CompareTo(new DateTime(Int32.Parse(ClientDate[0]), Int32.Parse(ClientDate[1]) + 1, Int32.Parse(ClientDate[2]))) != 0) {
                Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
                Response.Write("</body></html>");
                Response.End();
            }                            
            
#line default
#line hidden
            
#line 14 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 14 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // pSubjectID is required. The next check also requires it to be a whole number.
            if (Request.QueryString.Get("pSubjectID") == null) {
                Response.Write("Yêu cầu không hợp lệ.");
                Response.Write("</body></html>");
                Response.End();
            }        
            
#line default
#line hidden
            
#line 17 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 17 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            string subjectID = Request.QueryString.Get("pSubjectID");
            string note = Request.QueryString.Get("note");
            // Only the exact string "1" turns on the open, rename and delete links. Any other
            // value, including a missing one, turns them off.
            string allow_create_TQ = Convert.ToString(Session["create_tq"]); 
            int subj_id = 0;
            // subj_id only proves that the value is an integer; the query below is built from the
            // original subjectID text.
            if (!Int32.TryParse(subjectID, out subj_id)) {
                Response.Write("Yêu cầu không hợp lệ.");
                Response.Write("</body></html>");
                Response.End();   
            }
            // The subquery fetches each group's template title as tqt_title. Only groups created
            // by the current lecturer for this subject come back, highest tqg_id first.
            string sql = "select *, (select tqt_title from TQTemplate where tqt_id=TestQuestionGroup.tqt_id) as tqt_title from TestQuestionGroup where tqg_creator = " + Session["lecturer_id"] + " and subj_id = " + subjectID + " order by tqg_id desc";
            Jaldelor.DBCommon dbcomm = new Jaldelor.DBCommon();
            System.Data.DataTable rs = dbcomm.OpenRS(sql);
            // Titles read from the database pass through this HTML codec before they are written
            // into the table.
            Owasp.Esapi.Codecs.HtmlCodec encoder = new Owasp.Esapi.Codecs.HtmlCodec();
            // note chooses a banner: TQ_DELETED reports a removed test set, TQ_ADDED an added one,
            // and any other value, or none, shows no banner.
            if (note != null) {
                if (note.CompareTo("TQ_DELETED") == 0) {
            
#line default
#line hidden
            @__w.Write("\r\n\t\t<table bgcolor=\"#FFCC66\" align=\"center\">\r\n\t\t\t<tr>\r\n\t\t\t\t<td align=\"center\">&nbsp;&nbsp;Một bộ đề thi đã được xóa&nbsp;&nbsp;</td>\r\n\t\t\t</tr>\r\n\t\t</table>\r\n\t\t<br/>\t\t\r\n");
            
#line 37 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
                } else if (note.CompareTo("TQ_ADDED") == 0) {
                
#line default
#line hidden
            @__w.Write("\r\n\t\t<table bgcolor=\"#FFCC66\" align=\"center\">\r\n\t\t\t<tr>\r\n\t\t\t\t<td align=\"center\">&nbsp;&nbsp;Một bộ đề thi đã được thêm&nbsp;&nbsp;</td>\r\n\t\t\t</tr>\r\n\t\t</table>\r\n\t\t<br/>\t\t\r\n");
            
#line 45 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
                }
            }

            
#line default
#line hidden
            // Writes the static table header from the string resource before any rows.
            this.WriteUTF8ResourceString(@__w, 45771, 337, false);
            
#line 73 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
             // An empty result writes no rows, so only the header appears.
             for (int i = 0; i < rs.Rows.Count; i++) { 
            @__w.Write("\r\n\t\t\t\t\t<tr>\r\n\t\t\t\t\t\t<td><img src=\"Images/button_copy.gif\" ></td>\r\n\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t<a href=");
            
#line 76 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 76 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // With creation rights the title links to showTQGroup; a row with tqg_id 12 for
            // subject 5 gets href="javascript:showTQGroup(12, 5);". Without rights the link is
            // javascript:void(0) and does nothing.
            if (allow_create_TQ == "1") {
                
#line default
#line hidden
            @__w.Write("\"javascript:showTQGroup(");
            
#line 77 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(rs.Rows[i]["tqg_id"]);
            
#line default
#line hidden
            @__w.Write(", ");
            
#line 77 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(subjectID);
            
#line default
#line hidden
            @__w.Write(");\"");
            
#line 77 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            } else {
                
#line default
#line hidden
            @__w.Write("\"javascript:void(0);\"");
            
#line 79 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            }

            
#line default
#line hidden
            @__w.Write(">");
            
#line 80 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // The group title is HTML-encoded, so markup stored in a title is shown as text.
            @__w.Write(encoder.Encode(rs.Rows[i]["tqg_title"].ToString()));
            
#line default
#line hidden
            @__w.Write("</a>&nbsp;\r\n\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t<td>");
            
#line 82 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(encoder.Encode(rs.Rows[i]["tqt_title"].ToString()));
            
#line default
#line hidden
            // Each checkbox carries its group's tqg_id, so submitting a form that contains them
            // sends every ticked id under the single name tqg_id_selected.
            @__w.Write("</td>\r\n\t\t\t\t\t\t<td style=\"text-align:center;\"><input type=\"checkbox\" name=\"tqg_id_selected\" value=\"");
            
#line 83 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(rs.Rows[i]["tqg_id"]);
            
#line default
#line hidden
            @__w.Write("\"/></td>\r\n                        ");
            
#line 84 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
                        // Rename and delete receive the subject id first and the group id second,
                        // the reverse of showTQGroup's argument order.
                        if (allow_create_TQ == "1") {
                        
#line default
#line hidden
            @__w.Write("\r\n\t\t\t\t\t\t    <td style=\"text-align:center;\">\r\n\t\t\t\t\t\t\t    <a href=\"javascript:RenameTQGroup(");
            
#line 86 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(subjectID);
            
#line default
#line hidden
            @__w.Write(", ");
            
#line 86 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(rs.Rows[i]["tqg_id"]);
            
#line default
#line hidden
            @__w.Write(");\">Sửa tên</a>\r\n\t\t\t\t\t\t    </td>\r\n\t\t\t\t\t\t    <td style=\"text-align:center;\"> \r\n\t\t\t\t\t\t\t    <a href=\"javascript:deleteTQGroup(");
            
#line 89 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(subjectID);
            
#line default
#line hidden
            @__w.Write(", ");
            
#line 89 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            @__w.Write(rs.Rows[i]["tqg_id"]);
            
#line default
#line hidden
            @__w.Write(");\">Xóa</a>&nbsp;&nbsp;\r\n\t\t\t\t\t\t    </td>\r\n\t\t\t\t\t\t");
            
#line 91 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
                        } else {
                        
#line default
#line hidden
            // Two empty cells keep the column count of rows without rights equal to that of rows
            // with rename and delete links.
            @__w.Write("\r\n                                <td >&nbsp;</td>\r\n                                <td >&nbsp;</td>\r\n                           ");
            
#line 95 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
                        }
                        
#line default
#line hidden
            @__w.Write("\r\n\t\t\t\t\t</tr>\r\n\t\t\t");
            
#line 97 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
             }

            
#line default
#line hidden
            
#line 98 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            
            
#line default
#line hidden
            
#line 98 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\TQGroupList.aspx"
            // The table is released and the connection closed only after every row has been
            // written.
            rs.Clear();
            rs.Dispose();
            dbcomm.CloseConn();

            
#line default
#line hidden
            // Writes the remaining static markup of the page from the string resource.
            this.WriteUTF8ResourceString(@__w, 46108, 989, false);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The resource pointer is set before the control tree is built, since the render
            // method draws its static blocks from it.
            this.SetStringResourcePointer(global::ASP.sites3_tqgrouplist_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_tqgrouplist_aspx.@__fileDependencies);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 1048835038;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Passes the request to the base Page pipeline, which in turn invokes the render
            // method set in __BuildControlTree.
            base.ProcessRequest(context);
        }
    }
}
