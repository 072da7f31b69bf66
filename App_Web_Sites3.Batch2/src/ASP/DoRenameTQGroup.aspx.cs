/*
 * Renames a question group for a lecturer and then sends the browser back to the group list for
 * the same subject. All work runs in one render delegate that checks the request in order: the
 * licence and question-bank flags, a lecturer in session, a client date cookie that matches the
 * server date, and three query parameters. A failed check writes a message and ends the request,
 * or redirects, before any database write. Only when every check passes is the title updated
 * through DBCommon and the connection closed before the redirect.
 */
namespace ASP {
    using System;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_dorenametqgroup_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {


        /// <summary>
        /// The first instance built sets this flag after loading the string resource and file
        /// dependencies, which all later instances of the page then share.
        /// </summary>
        private static bool @__initialized;

        private static object @__stringResource;

        private static object @__fileDependencies;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_dorenametqgroup_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/DoRenameTQGroup.aspx";
            if ((global::ASP.sites3_dorenametqgroup_aspx.@__initialized == false)) {
                global::ASP.sites3_dorenametqgroup_aspx.@__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/DoRenameTQGroup.aspx";
                global::ASP.sites3_dorenametqgroup_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_dorenametqgroup_aspx.@__initialized = true;
            }
            // This runs on every construction, not only inside the one-time block above.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Returning false means handlers such as Page_Load are not wired up by name, so the page's
        /// work happens only in the render delegate.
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
        private void @__BuildControlTree(global::ASP.sites3_dorenametqgroup_aspx @__ctrl) {
            this.InitializeCulture();
            // Rendering is replaced by a single delegate, so the checks and the update below run
            // during the render phase, not in page events.
            @__ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            @__w.Write("\r\n<html><head>\r\n\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" +
                    "\r\n</head><body>");
            
// Both flags must equal the string "1". Otherwise the licence text is written, the markup is
// closed and Response.End stops the request.
if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") { 
	Response.Write(Jaldelor.JaldeloriTest.licence()); Response.Write("</body></html>"); Response.End(); 
}

            
             // Response.Redirect ends the response by default, so a request with no lecturer in
             // session never reaches the update.
             if(Convert.ToString(Session["lecturer_id"])=="") { Response.Redirect("sto.aspx"); } 
            
      
// The cookie is split into year, month and day. With no cookie, the default "1/0/1" builds year 1,
// January 1, which can never equal today, so the request is refused. A part that is not a number,
// or fewer than three parts, makes the parse below throw.
string[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
// One is added to the month, so the cookie counts months from zero: a middle part of 0 means
// January and 11 means December.
DateTime clientDay = new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2])); DateTime now = System.DateTime.Today; 

            
 if (now.CompareTo(clientDay) != 0) { Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>"); Response.End(); } 
            
      
int iTmp;
// The title only has to be present, and an empty title passes. Both IDs must parse as int, which
// keeps tqg_id numeric where it is joined into the statement below.
if(Request.QueryString.Get("tqgTitle")==null || Request.QueryString.Get("pSubjectID")==null || !int.TryParse(Request.QueryString.Get("pSubjectID"), out iTmp) || Request.QueryString.Get("tqg_id")==null || !int.TryParse(Request.QueryString.Get("tqg_id"), out iTmp)) {
	Response.Write("Yêu cầu không hợp lệ."); Response.Write("</body></html>"); Response.End();
}
Jaldelor.DBCommon db = new Jaldelor.DBCommon();
// The title goes through DB_SafeInput and is written as a Unicode literal because of the N prefix.
db.DoSQL("update TestQuestionGroup set tqg_title=N'" + Jaldelor.JaldeloriTest.DB_SafeInput(Request.QueryString.Get("tqgTitle")) + "' where tqg_id=" + Request.QueryString.Get("tqg_id"));
db.CloseConn();
// The redirect ends the response here, so the closing markup below is not normally written.
Response.Redirect("BackToTQGroupList.aspx?pSubjectID=" + Request.QueryString.Get("pSubjectID"));


            
            @__w.Write("\r\n</body></html>");
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(global::ASP.sites3_dorenametqgroup_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_dorenametqgroup_aspx.@__fileDependencies);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // Fixed value that identifies this page type to the framework.
            return 909526700;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
