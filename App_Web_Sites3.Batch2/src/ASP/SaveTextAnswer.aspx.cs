/*
 * Saves a student's free-text answer to one question of a test and replies with the plain text
 * "okie". The render delegate checks the licence and online-test flags, a student id in session,
 * the client date cookie and five integer query parameters, and it ends the request at the first
 * failure. It then looks up ThesisAnswer by test, student and question number and either inserts a
 * full row or updates only the answer text. No HTML wrapper is written, so the response body is
 * just the status text or a message.
 */
namespace ASP {
    using System;
    using System.Data;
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
    public class sites3_savetextanswer_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {


        /// <summary>
        /// Shared flag: the first instance loads the resources that every instance uses, then sets
        /// this.
        /// </summary>
        private static bool @__initialized;

        private static object @__stringResource;

        private static object @__fileDependencies;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_savetextanswer_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/SaveTextAnswer.aspx";
            if ((global::ASP.sites3_savetextanswer_aspx.@__initialized == false)) {
                global::ASP.sites3_savetextanswer_aspx.@__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/SaveTextAnswer.aspx";
                global::ASP.sites3_savetextanswer_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_savetextanswer_aspx.@__initialized = true;
            }
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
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

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.sites3_savetextanswer_aspx @__ctrl) {
            this.InitializeCulture();
            @__ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        /// <summary>
        /// Only the path where the save succeeds writes "okie". Each check that fails writes a
        /// different body or redirects.
        /// </summary>
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            
// Both flags must be "1". The licence text is written without closing markup, and then the request
// ends.
if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_testOnline != "1") { 
	Response.Write(Jaldelor.JaldeloriTest.licence()); Response.End(); 
}

            
             // The session must hold std_id. This value, not a query parameter, identifies the
             // student in every statement below.
             if(Convert.ToString(Session["std_id"])=="") { Response.Redirect("sto.aspx"); } 
            
      
// A missing cookie falls back to "1/0/1", which builds year 1, January 1 and is refused. The
// middle part counts months from zero because one is added.
string[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
int iTmp;
Jaldelor.DBCommon db;
DataTable rs;
// The parse happens inside the comparison, so a malformed cookie throws here before anything is
// written.
DateTime today = System.DateTime.Today; if (today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2]))) != 0) {
	Response.Write("Ngày trên máy khách khác ngày trên máy chủ."); Response.End();
}
// Presence is checked first. ta_textAnswer is not among the required parameters.
if (Request.QueryString.Get("pbt_id") == null || Request.QueryString.Get("question_sn") == null || Request.QueryString.Get("question_id") == null || Request.QueryString.Get("tq_id") == null || Request.QueryString.Get("pb_TQID") == null) {
	Response.Write("Yêu cầu không hợp lệ."); Response.End();
}
// All five must parse as int. iTmp only receives the values, which are then discarded.
if (!int.TryParse(Request.QueryString.Get("pbt_id"), out iTmp) || !int.TryParse(Request.QueryString.Get("question_sn"), out iTmp) || !int.TryParse(Request.QueryString.Get("question_id"), out iTmp) || !int.TryParse(Request.QueryString.Get("tq_id"), out iTmp) || !int.TryParse(Request.QueryString.Get("pb_TQID"), out iTmp)) {
	Response.Write("Yêu cầu không hợp lệ."); Response.End();
}
db = new Jaldelor.DBCommon();
// The answer is keyed by test, student and question number. question_id, tq_id and pb_TQID play no
// part in the lookup.
rs = db.OpenRS("select ta_id from ThesisAnswer where  pbt_id = " + Request.QueryString.Get("pbt_id") + " and std_id = " + Session["std_id"].ToString() + " and question_sn = " + Request.QueryString.Get("question_sn"));
if(rs.Rows.Count==0) {
	// The first save for a question stores every identifier along with the answer text.
	db.DoSQL("insert into ThesisAnswer(pbt_id, std_id, question_sn, question_id, ta_textAnswer, tq_id, pb_TQID) values(" 
		+ Request.QueryString.Get("pbt_id") + "," 
		+ Session["std_id"].ToString() + "," 
		+ Request.QueryString.Get("question_sn") + "," 
		+ Request.QueryString.Get("question_id") + ",N'" 
		+ Jaldelor.JaldeloriTest.DB_SafeInput(Request.QueryString.Get("ta_textAnswer")) + "'," 
		+ Request.QueryString.Get("tq_id") + "," 
		+ Request.QueryString.Get("pb_TQID") + 
	");");
} else {
	// Later saves change only the text, so the question_id, tq_id and pb_TQID sent with those
	// requests are ignored.
	db.DoSQL("update ThesisAnswer set  ta_textAnswer=N'" + Jaldelor.JaldeloriTest.DB_SafeInput(Request.QueryString.Get("ta_textAnswer")) + "' where  pbt_id=" + Request.QueryString.Get("pbt_id") + " and std_id=" + Session["std_id"].ToString() + " and question_sn =" + Request.QueryString.Get("question_sn"));
}
rs.Clear();
rs.Dispose();
db.CloseConn();
// This is written only after the statement has run and the connection is closed.
Response.Write("okie");


            
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(global::ASP.sites3_savetextanswer_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_savetextanswer_aspx.@__fileDependencies);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // Fixed value that identifies this page type to the framework.
            return 5381;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
