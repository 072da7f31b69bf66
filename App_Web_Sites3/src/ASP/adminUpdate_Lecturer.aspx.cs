/*
 * Lists the lecturers of type 'P' at the session's office site, ordered by username, and gives
 * each one edit and delete links. The render method writes the head. It then requires the licence
 * flag, a logged-in lecturer, a non-empty usage_right and a matching client date, and ends or
 * redirects the response otherwise. It reads the lecturers in one query and writes one row per
 * lecturer between two static blocks from the string resource. The connection is closed before the
 * last block.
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
    public class sites3_adminupdate_lecturer_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Set after the first instance has loaded the string resource and dependencies, so the
        /// loading block runs once per page type.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_adminupdate_lecturer_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/adminUpdate_Lecturer.aspx";
            if ((global::ASP.sites3_adminupdate_lecturer_aspx.@__initialized == false)) {
                global::ASP.sites3_adminupdate_lecturer_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies = new string[1];
                dependencies[0] = "~/Sites3/adminUpdate_Lecturer.aspx";
                global::ASP.sites3_adminupdate_lecturer_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_adminupdate_lecturer_aspx.@__initialized = true;
            }
            // The timeout is in seconds and is applied on every instance.
            this.Server.ScriptTimeout = 30000000;
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returns false, so the page relies only on its render delegate and wires up no automatic
        /// handlers.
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
        private void @__BuildControlTree(global::ASP.sites3_adminupdate_lecturer_aspx @__ctrl) {
            this.InitializeCulture();
            // Makes __Render__control1 the page's renderer, so the checks and the query below run
            // during rendering.
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }
        
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            @__w.Write("<!DOCTYPE html><html><head>");
            
#line 5 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            @__w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            
#line default
#line hidden
            @__w.Write("</head><body onresize=\"doresize()\" style=\"padding-left:5px;\" >\r\n");
            
#line 7 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 7 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // Only the licence flag is checked here, not the question-bank manager flag that the
            // other pages in this document also require.
            if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1") {
                
#line default
#line hidden
                
#line 8 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
                Response.Write(Jaldelor.JaldeloriTest.licence());
                Response.Write("</body></html>");
                Response.End();
                
#line default
#line hidden
            }
            
#line 12 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 12 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // Convert.ToString turns a missing lecturer_id into "", so users who are not logged in
            // are redirected.
            if (Convert.ToString(Session["lecturer_id"]) == "") {
                Response.Redirect("sto.aspx");
            }
            
#line default
#line hidden
            
#line 14 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 14 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // Any non-empty usage_right passes; this page does not look at its value.
            if (Convert.ToString(Session["usage_right"]) == "") {
                Response.Redirect("sto.aspx");
            }
            
#line default
#line hidden
            
#line 17 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 17 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // The cookie is year/month/day with a zero-based month; without it the fallback
            // "1/0/1" makes the comparison below fail.
            string[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");

            
#line default
#line hidden
            
#line 18 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // The days must match exactly, so a client whose clock is one day ahead of the server
            // gets the mismatch message. Parts that cannot form a date throw.
            if (System.DateTime.Today.CompareTo(new DateTime(Int32.Parse(clientDate[0]), Int32.Parse(clientDate[1]) + 1, Int32.Parse(clientDate[2]))) != 0) {
                Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
                Response.End();
            }
            
#line default
#line hidden
            
#line 21 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 21 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // Used to HTML-encode every text value written into the rows.
            Owasp.Esapi.Codecs.HtmlCodec encoder = new Owasp.Esapi.Codecs.HtmlCodec();
            
#line default
#line hidden
            
#line 22 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 22 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            Jaldelor.DBCommon dbcomm = new Jaldelor.DBCommon();
            // office_site must be in the session, or ToString throws. Single quotes are doubled so
            // the value stays inside its SQL string literal.
            System.Data.DataTable rs = dbcomm.OpenRS("Select * From Lecturer where office_site = '" + Session["office_site"].ToString().Replace("'", "''") + "' and lecturer_type='P' Order By lecturer_username ASC");

            
#line default
#line hidden
            this.WriteUTF8ResourceString(@__w, 7694, 985, false);
            
#line 43 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
             for (int i = 0; i < rs.Rows.Count; i++) { 
            // Each row's id is "row" followed by the lecturer id, so lecturer 42 gets row42.
            @__w.Write("\r\n\t\t\t\t<tr id=\"row");
            
#line 44 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            @__w.Write(rs.Rows[i]["lecturer_id"]);
            
#line default
#line hidden
            @__w.Write("\">\r\n\t\t\t\t  <td ><img src=\"Images/button_newcontact.gif\" width=\"16\" height=\"20\"></td>\r\n\t\t\t\t  <td >");
            
#line 46 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            @__w.Write(encoder.Encode(rs.Rows[i]["lecturer_username"].ToString()));
            
#line default
#line hidden
            @__w.Write("</td>\r\n\t\t\t\t  <td >");
            
#line 47 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            @__w.Write(encoder.Encode(rs.Rows[i]["lecturer_realName"].ToString()));
            
#line default
#line hidden
            @__w.Write("</td>\r\n\t\t\t\t  <td >");
            
#line 48 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            @__w.Write(encoder.Encode(rs.Rows[i]["lecturer_acadamic"].ToString()));
            
#line default
#line hidden
            @__w.Write("&nbsp;</td>\r\n\t\t\t\t  <td ><a href=\"javascript:EditLecturerCmd(");
            
#line 49 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // The edit and delete links pass lecturer_id unquoted, as a number.
            @__w.Write(rs.Rows[i]["lecturer_id"]);
            
#line default
#line hidden
            @__w.Write(");\">Chỉnh sửa</a></td>\r\n\t\t\t\t  <td ><a href=\"javascript:DeleteLecturerCmd(");
            
#line 50 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            @__w.Write(rs.Rows[i]["lecturer_id"]);
            
#line default
#line hidden
            @__w.Write(", \'");
            
#line 50 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // The username sits in a single-quoted JavaScript string inside an HTML attribute.
            // JavaScriptStringEncode first escapes quotes and backslashes for the script, then
            // HtmlCodec encodes the result for the attribute, which matches the browser decoding
            // the HTML before it runs the script. DataTable column lookup ignores case when no
            // other column differs only by case, so lecturer_userName reads the lecturer_username
            // column.
            @__w.Write(encoder.Encode(HttpUtility.JavaScriptStringEncode(rs.Rows[i]["lecturer_userName"].ToString())));
            
#line default
#line hidden
            @__w.Write("\');\">Xóa</a></td>\r\n\t\t\t\t</tr>\r\n\t\t\t\t\r\n\t\t\t\t");
            
#line 53 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
             } 
            
#line default
#line hidden
            @__w.Write("\t\r\n");
            
#line 54 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            
            
#line default
#line hidden
            
#line 54 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\adminUpdate_Lecturer.aspx"
            // Releases the table and closes the connection before the closing static markup.
            rs.Clear();
            rs.Dispose();
            dbcomm.CloseConn();

            
#line default
#line hidden
            // Writes the rest of the page's static markup from the string resource.
            this.WriteUTF8ResourceString(@__w, 8679, 3632, false);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The resource pointer is set before the control tree is built, because the render
            // method reads its static blocks from it.
            this.SetStringResourcePointer(global::ASP.sites3_adminupdate_lecturer_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_adminupdate_lecturer_aspx.@__fileDependencies);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 152256275;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Passes the request to the base Page pipeline, which runs the render delegate
            // installed above.
            base.ProcessRequest(context);
        }
    }
}
