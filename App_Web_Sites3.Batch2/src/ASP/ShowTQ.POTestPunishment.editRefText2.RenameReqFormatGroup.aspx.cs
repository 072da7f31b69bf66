/*
 * Four page classes each build their entire HTML response in one render method. One lists a
 * question group's stored exam variants, one shows or records a penalty for one tester, one writes
 * a callback script for a parent frame, and one renames a format group. In every class the first
 * constructor loads static resources, and FrameworkInitialize points the instance at them and
 * installs the render delegate. The render method then runs its checks in order (licence flags,
 * and on some pages lecturer session, client-date cookie, query values and database rows), and
 * Response.End or Response.Redirect stops the request at the first failure. Fixed markup blocks
 * are read from the shared string resource by offset and length.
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
    using System.Web.UI.WebControls.WebParts;
    using Jaldelor;
    
    
    /// <summary>
    /// Serves ~/Sites3/ShowTQ.aspx. After its checks it shows a question group's title, a count
    /// picker, one row of links per stored variant of the group's questions, and the script
    /// functions those links call.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_showtq_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        /// <summary>
        /// Shared by every instance of this page. It is set once the first constructor has loaded
        /// the resource and dependencies, so later constructions skip that work.
        /// </summary>
        private static bool __initialized;
        
        /// <summary>
        /// Holds the page's fixed markup. Each WriteUTF8ResourceString call in the render method
        /// writes a slice of it by offset and length, so it must be loaded before any render.
        /// </summary>
        private static object __stringResource;
        
        /// <summary>
        /// The wrapped dependency list for this page's own .aspx file, attached to each instance in
        /// FrameworkInitialize.
        /// </summary>
        private static object __fileDependencies;
        
        /// <summary>
        /// Fills the static fields only on first construction, and sets this request's script
        /// timeout to 30,000,000 seconds.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_showtq_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/ShowTQ.aspx";
            if ((ASP.sites3_showtq_aspx.__initialized == false)) {
                ASP.sites3_showtq_aspx.__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/ShowTQ.aspx";
                ASP.sites3_showtq_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                ASP.sites3_showtq_aspx.__initialized = true;
            }
            this.Server.ScriptTimeout = 30000000;
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returning false keeps handlers such as Page_Load from being wired up by name, so all of
        /// this page's work happens in the render method.
        /// </summary>
        protected override bool SupportAutoEvents {
            get {
                return false;
            }
        }
        
        /// <summary>
        /// Casts the running application to Jaldelor.Global; the cast throws if the application
        /// object is of another type.
        /// </summary>
        protected global::Jaldelor.Global ApplicationInstance {
            get {
                return ((global::Jaldelor.Global)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Culture setup runs first. Setting the render delegate then makes __Render__control1
        /// produce the page's whole output in place of child controls.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(sites3_showtq_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
        }
        
        /// <summary>
        /// Writes the whole response. Each failing check ends the request, so later steps can
        /// assume that both licence flags are "1", a lecturer is in session, the client date equals
        /// the server date, both ids are integers and the group exists.
        /// </summary>
        private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {
            __w.Write("<!DOCTYPE html><html><head>");
            __w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            
            // The back button calls closeView, which the script at the end of the page defines.
            __w.Write("</head><body><div id=\"controlPanel\">\r\n        <input type=\"button\" value=\"Quay lại\"" +
                    " onclick=\"javascript:closeView();\" class=\"btn btn-sm btn-danger\" style=\"position:fix" +
                    "ed; top:5px; left:10px;\" />\r\n</div>");
            
            // Both flags must equal "1". Otherwise the licence text is written, the document is
            // closed, and Response.End stops the request so nothing below runs.
            if(Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") { 
			    Response.Write(Jaldelor.JaldeloriTest.licence());
				Response.Write("</body></html>");
				Response.End();
			}
			
			// Convert.ToString turns a missing session entry into "", so a request without a
			// lecturer is redirected to sto.aspx, and that redirect ends the request.
			if(Convert.ToString(Session["lecturer_id"]) == "") {
				Response.Redirect("sto.aspx");
			}
            // The cookie is read as year/month/day with a zero-based month, hence the +1 below.
            // Without the cookie, the fallback "1/0/1" becomes year 1, month 1, day 1, which never
            // equals today, so the page stops. Fewer than three parts or non-numeric parts make
            // the parsing throw instead of showing the message.
            String[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
			// Only whole dates are compared. A month part of 0 maps to month 1 and 11 maps to 12,
			// while 12 gives month 13 and the DateTime constructor throws.
			if(System.DateTime.Today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1])+1, int.Parse(clientDate[2]))) != 0 ) {
					    Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
					    Response.End();
				}

			// intNum only receives parse results. The check requires both tqg_id and pSubjectID to
			// be integers before either is used in the queries and script text below.
			int intNum;
			if(Request.QueryString.Get("tqg_id") == null || Request.QueryString.Get("pSubjectID") == null || 
					!int.TryParse(Request.QueryString.Get("tqg_id"), out intNum) || !int.TryParse(Request.QueryString.Get("pSubjectID"), out intNum)) {
				Response.Write("Yêu cầu không hợp lệ.");
				Response.Write("</body></html>");
				Response.End();
			}
			
			// This value never changes after this line, so the delete link is written in every
			// variant row below.
			int countPB_TQGROUP = 1;
			
				String note = Request.QueryString.Get("note");
				// note selects one of three fixed banners; any other value, or none, writes no
				// banner.
				if (note != null) {
					if (note == "TQ_ADDED") {
            __w.Write("\r\n\t\t    <table  border=\"0\" bgcolor=\"#FFCC66\" align=\"center\">\r\n\t\t\t    <tr><td a" +
                        "lign=\"center\">&nbsp;&nbsp;Một đề thi mới được tạo&nbsp;&nbsp;</td></tr></table" +
                        ">\r\n\t    ");
						}
						else
						if (note == "PBTQ_CREATED") {			
            __w.Write("\r\n\t\t    <table  border=\"0\" bgcolor=\"#FFCC66\" align=\"center\">\r\n\t\t\t    <tr><td a" +
                        "lign=\"center\">&nbsp;&nbsp;Đề thi mới được tạo&nbsp;&nbsp;</td></tr></table>\r\n" +
                        "\t\t    ");
						}
						else
						if (note == "PBTQ_DELETED") {			
            __w.Write("\r\n\t\t    <table  border=\"0\" bgcolor=\"#FFCC66\" align=\"center\">\r\n\t\t\t    <tr><td a" +
                        "lign=\"center\">&nbsp;&nbsp;Một đề thi được xóa&nbsp;&nbsp;</td></tr></table>\r\n" +
                        "\t\t    ");
						}
					}
			
			// HTML-encodes database text before it is written into the page.
			Owasp.Esapi.Codecs.HtmlCodec codec = new Owasp.Esapi.Codecs.HtmlCodec();
			Jaldelor.DBCommon db = new Jaldelor.DBCommon();
			
			// Loads the group title. An empty result releases the table and connection and ends
			// the request, so rs.Rows[0] below always exists.
			System.Data.DataTable rs = db.OpenRS("select tqg_title from TestQuestionGroup where tqg_id=" + Request.QueryString.Get("tqg_id"));
			if(rs.Rows.Count == 0) {
				rs.Dispose();
				db.CloseConn();
				Response.Write("Không tìm thấy bộ đề thi.");
				Response.Write("</body></html>");
                Response.End();
			}
            
            __w.Write("\r\n    <br />\r\n    <iframe id=\"frmNewTQ\" src=\"\" style=\"display:none;\"></iframe>\r\n\t<" +
                        "table width=\"80%\" border=\"0\" cellpadding=\"3\" cellspacing=\"3\" align=\"center\"" +
                        ">\r\n\t    <tr><td colspan=\"2\"><h3>");
            __w.Write(codec.Encode(rs.Rows[0]["tqg_title"].ToString()));
            __w.Write("</h3>");
            // The title table is emptied and released before rs is reused for the variant query.
            rs.Clear();
			rs.Dispose();
            __w.Write("</td>\r\n\t    </tr>\r\n\t\t<tr>\r\n\t\t\t<td width=\"4\"><img src=\"Images/button_plus.gif\"/></td>" +
                        "\r\n\t\t\t<td>Thêm <select id=\"notq\">\r\n\t\t\t    ");
            
				  // Writes options 1 to 1000 for the notq picker. i ends at 1001 and is reset by
				  // the variant loop.
				  int i;
				  for (i = 1; i < 1001; i++) { 
				  Response.Write("<option value=\"" + i + "\">" +
						  i + "</option>");
				   }
            
            // Fixed markup from the resource, written between the picker options and the variant
            // rows.
            this.WriteUTF8ResourceString(__w, 57878, 614, false);
            
					int j;
					// Fetches every PB_TQ row whose tq_id belongs to a question of this group;
					// each row yields one table row of links.
					rs = db.OpenRS("Select * from PB_TQ where tq_id in (select tq_id from TestQuestion where tqg_id = " + Request.QueryString.Get("tqg_id") + ")");
					for(i = 0;i < rs.Rows.Count;i++) {
					// pb_TQID parsed as int. It serves as the link label and is passed with tq_id
					// to the script functions written at the end.
					j = int.Parse(rs.Rows[i]["pb_TQID"].ToString());
            __w.Write("\r\n\t\t\t\t\t<tr>\r\n\t\t\t\t\t\t<td width=\"170\">\r\n\t\t\t\t\t\t\t<a href=\"javascript:printPBTQ(" +
                        "");
            __w.Write(rs.Rows[i]["tq_id"]);
            __w.Write(", ");
            __w.Write(j);
            __w.Write(");\">\r\n\t\t\t\t\t\t\t");
            // Left-pads to six digits. For j = 42 the five tests write "0","0","0","0","" and then
            // 42, giving 000042; values of 100000 or more are written unpadded.
            __w.Write(j < 100000 ? "0":"");
            __w.Write(j < 10000 ? "0":"");
            __w.Write(j < 1000 ? "0":"");
            __w.Write(j < 100 ? "0":"");
            __w.Write(j < 10 ? "0":"");
            __w.Write(j);
            __w.Write("\r\n\t\t\t\t\t\t\t</a>\r\n\t\t\t\t\t\t\t&nbsp;&nbsp;&nbsp;&nbsp;\r\n\t\t\t\t\t\t\t<a href=\"javasc" +
                        "ript:ExportPBTQ(");
            __w.Write(rs.Rows[i]["tq_id"]);
            __w.Write(", ");
            __w.Write(j);
            __w.Write(");\">Xuất ra word</a>\r\n\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t<td width=\"200\"><a href=\"jav" +
                        "ascript:printPBTQ_Answer(");
            // printPBTQ_Answer takes pb_TQID first, while printPBTQ and ExportPBTQ take tq_id
            // first, matching the parameter order of the script functions below.
            __w.Write(j);
            __w.Write(", ");
            __w.Write(rs.Rows[i]["tq_id"]);
            __w.Write(");\">Đáp án</a>\r\n\t\t\t\t\t\t&nbsp;&nbsp;&nbsp;&nbsp;\r\n\t\t\t\t\t\t<a href=\"javascript:pr" +
                        "intPreview(");
            __w.Write(rs.Rows[i]["tq_id"]);
            __w.Write(");\">Đề gốc ");
            __w.Write(rs.Rows[i]["tq_id"]);
            __w.Write("</a>\r\n\t\t\t\t\t\t</td>\r\n\t\t\t\t\t\t<td>\r\n\t\t\t\t\t\t\t");
            if (countPB_TQGROUP == 1){
            __w.Write("\r\n\t\t\t\t\t\t\t\t<a href=\"javascript:cmdRemovePBTQ(");
            __w.Write(j);
            __w.Write(");\">Xóa</a>\r\n\t\t\t\t\t\t\t");
            } 
            __w.Write("\r\n\t\t\t\t\t\t</td>\r\n\t\t\t\t\t</tr>\r\n\t\t\t\t\t");
            }  
            
            // Releases the variant table and closes the connection. Everything after this writes
            // only query-string values and fixed text.
            rs.Clear();
			rs.Dispose();
			db.CloseConn();
            
            // Each script function builds a URL that carries the current tqg_id and pSubjectID, so
            // the page it opens stays on the same group and subject.
            __w.Write("\r\n\t\t\t\t</table>\r\n\t\t\t</td>\r\n\t\t</tr>\r\n\t</table><br />&nbsp;\r\n<script type=\"text/javascript\"> " +
                        "\r\n\tfunction printPreview(tq_id) {\r\n\t\tdocument.location.href = \"printotq.aspx?tqg_id=");
            __w.Write(Request.QueryString.Get("tqg_id"));
            __w.Write("&pSubjectID=");
            __w.Write(Request.QueryString.Get("pSubjectID"));
            __w.Write("&tq_id=\" + tq_id;\r\n\t}\r\n\r\n\tfunction printPBTQ(tq_id, pb_TQID) {\r\n\t    document.loca" +
                        "tion.href = \"printtq.aspx?tqg_id=");
            __w.Write(Request.QueryString.Get("tqg_id"));
            __w.Write("&pSubjectID=");
            __w.Write(Request.QueryString.Get("pSubjectID"));
            __w.Write("&tq_id=\" + tq_id + \"&pb_TQID=\" + pb_TQID;\r\n\t}\r\n\r\n\tfunction ExportPBTQ(tq_id, pb_TQI" +
                        "D){\r\n\t\twindow.open(\"printtq.aspx?export=doc&tqg_id=");
            __w.Write(Request.QueryString.Get("tqg_id"));
            __w.Write("&pSubjectID=");
            __w.Write(Request.QueryString.Get("pSubjectID"));
            __w.Write("&tq_id=\" + tq_id + \"&pb_TQID=\" + pb_TQID, \'PrintPBTQ\', \'\');\r\n\t}\r\n\r\n\tfunction p" +
                        "rintPBTQ_Answer(pb_TQID, tq_id) {\r\n\t    document.location.href = \"PrintPBTQ_" +
                        "Answer.aspx?tqg_id=");
            __w.Write(Request.QueryString.Get("tqg_id"));
            __w.Write("&pSubjectID=");
            __w.Write(Request.QueryString.Get("pSubjectID"));
            // Fixed resource text placed between the answer-page URL and the next tqg_id; the
            // literal after it continues the same script.
            this.WriteUTF8ResourceString(__w, 58492, 624, false);
            __w.Write(Request.QueryString.Get("tqg_id"));
            __w.Write("&useSingleOriginalTQ=\"+document.getElementById(\"useSingleOriginalTQ\").va" +
                        "lue;\r\n\t    } else {\r\n\t        document.location.href = document.location.h" +
                        "ref;\r\n\t    }\r\n\t}\r\n\t\r\n\tfunction closeView() {\r\n\t    document.location.href = \"TQ" +
                        "GroupList.aspx?pSubjectID=");
            // closeView returns to the group list of the same subject.
            __w.Write(Request.QueryString.Get("pSubjectID"));
            // cmdRemovePBTQ navigates to RemoveBPTQ.aspx with the chosen pb_TQID only after the
            // user confirms.
            __w.Write("\";\r\n\t}\r\n\t\r\n\r\n\tfunction cmdRemovePBTQ(pb_TQID){\r\n\t\tif (confirm(\"Thầy (cô) chắc" +
                        " chắn bỏ đề này?\")){\r\n\t\t    document.location.href = \"RemoveBPTQ.aspx?tqg" +
                        "_id=");
            __w.Write(Request.QueryString.Get("tqg_id"));
            __w.Write("&pSubjectID=");
            __w.Write(Request.QueryString.Get("pSubjectID"));
            __w.Write("&pb_TQID=\" + pb_TQID;\r\n\t\t}\r\n\t}\r\n</script>\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        /// <summary>
        /// Runs after construction. The resource pointer must be set before __BuildControlTree,
        /// because the render delegate reads resource slices through it. The static dependencies
        /// are then added to this instance.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(ASP.sites3_showtq_aspx.__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(ASP.sites3_showtq_aspx.__fileDependencies);
        }
        #endregion
        
        #region Shortcut Providers
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -647610838;
        }
        #endregion
        
        
        #region Delegate Based Handler Method Invoker
        /// <summary>
        /// Hands the request to the base Page pipeline, which ends in the render delegate above.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
        #endregion
    }
    
    /// <summary>
    /// Serves ~/Sites3/POTestPunishment.aspx. A monitoring key and a student id select one tester,
    /// and the page either stores a chosen penalty or shows the penalty form.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_potestpunishment_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        /// <summary>
        /// One-time static setup as on the other pages, here for this page's own resource and file.
        /// </summary>
        private static bool __initialized;
        
        private static object __stringResource;
        
        private static object __fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_potestpunishment_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/POTestPunishment.aspx";
            if ((ASP.sites3_potestpunishment_aspx.__initialized == false)) {
                ASP.sites3_potestpunishment_aspx.__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/POTestPunishment.aspx";
                ASP.sites3_potestpunishment_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                ASP.sites3_potestpunishment_aspx.__initialized = true;
            }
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
        private void __BuildControlTree(sites3_potestpunishment_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
        }
        
        /// <summary>
        /// Checks only the cfg_hasLicence flag and no lecturer session; access depends on the key
        /// matching a room's stored secret key.
        /// </summary>
        private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {
            __w.Write("<!DOCTYPE html><html><head>");
            __w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            __w.Write("\r\n</head><body style=\"padding:20px;\" >");
            
			if(Jaldelor.JaldeloriTest.cfg_hasLicence != "1") { 
			    Response.Write(Jaldelor.JaldeloriTest.licence());
				Response.Write("</body></html>");
				Response.End();
			}
			
			// The key must be longer than 16 characters so the leading test id keeps at least one
			// character.
			if(Request.QueryString.Get("key") == null || Request.QueryString.Get("key").Length <= 16) {
					Response.Write("Yêu cầu không hợp lệ.");
					Response.Write("</body></html>");				
					Response.End();
			} 
			
			long dummy;
			String key = Request.QueryString.Get("key");
		 	// The key is split so that all but the last 16 characters form the test id, the next 6
		 	// form the room serial, and the last 10 form a numeric tail. For the 19-character key
		 	// "123"+"000005"+"9876543210", this gives id "123", serial "000005" and tail
		 	// "9876543210".
		 	String strpbtID = key.Substring(0, key.Length - 16);
			String strdefaultKey = key.Substring(key.Length - 10);
			String strsn = key.Substring(strpbtID.Length, 6);
			
			// All three parts must parse as long. The tail is only checked here; the whole key is
			// matched in the room query below.
			if(!long.TryParse(strpbtID, out dummy) ||
					!long.TryParse(strdefaultKey, out dummy) ||
					!long.TryParse(strsn, out dummy)) {
				Response.Write("Yêu cầu không hợp lệ.");
				Response.Write("</body></html>");				
				Response.End();
			} 
			
			// Six characters that passed long.TryParse always fit in int, so this parse succeeds;
			// "000005" becomes 5.
			int sn = int.Parse(strsn);
			
			if(Request.QueryString.Get("std_id") == null || !long.TryParse(Request.QueryString.Get("std_id"), out dummy)) {
					Response.Write("Yêu cầu không hợp lệ.");
					Response.Write("</body></html>");				
					Response.End();
			} 
			
			String stdID = Request.QueryString.Get("std_id");
			
			Jaldelor.DBCommon db = new Jaldelor.DBCommon();
			
			// A room row must match this test id, serial and exact full key. Otherwise the
			// monitoring-key error is shown, the table and connection are released, and the
			// request ends.
			System.Data.DataTable rs = db.OpenRS("select * from TestRoomSettings where pbt_id = " + strpbtID + " and room_sn = " + sn + " and room_secretKey = '" + key + "'");
			if(rs.Rows.Count == 0) {
				Response.Write("Mã giám sát không hợp lệ.");
				Response.Write("</body></html>");
				rs.Clear();
				rs.Dispose();
				db.CloseConn();
				Response.End();
			}
			rs.Clear();
			rs.Dispose();
			
			Owasp.Esapi.Codecs.HtmlCodec codec = new Owasp.Esapi.Codecs.HtmlCodec();
			
			// action=update stores the penalty and redirects; any other action value, or none,
			// renders the form.
			if (Request.QueryString.Get("action") == "update") {		
				String isForbidden = "0";
				int punishmentID;
				// A non-numeric punishment_id leaves punishmentID at 0.
				int.TryParse(Request.QueryString.Get("punishment_id"), out punishmentID);
				
				// For a chosen punishment, its test_forbidden value becomes the tester's forbidden
				// flag; for "0" the flag stays "0".
				if (Request.QueryString.Get("punishment_id") != "0") {
					System.Data.DataTable punishment = db.OpenRS("select * from Punishment where punishment_id = " + punishmentID );
					isForbidden = punishment.Rows[0]["test_forbidden"].ToString();
					punishment.Clear();
					punishment.Dispose();
				}
				
				// The reason passes through DB_SafeInput and is stored as an N'' string, and
				// choosing "0" stores an empty reason. The row to update is matched by test id and
				// student id.
				db.DoSQL("update PBT_Tester set punishment_id = " + punishmentID + 
				  ", punishment_reason = N'" + (Request.QueryString.Get("punishment_id") == "0"? "" : Jaldelor.JaldeloriTest.DB_SafeInput(Request.QueryString.Get("punishment_reason"))) +
				  "', forbidden = " + isForbidden + " where pbt_id = " + strpbtID + " and std_id = " + stdID);
				
				db.CloseConn();
				
				// Returns to the monitoring page for the same key, and the redirect ends the
				// request.
				Response.Redirect("POTestMonitorDirect.aspx?key=" + key);				
				return;
			}
			
			// Punishments feeds the select list. Tester adds the student's username, first name
			// and last name to the PBT_Tester row through three subqueries.
			System.Data.DataTable Punishments = db.OpenRS("select * from Punishment");
			System.Data.DataTable Tester = db.OpenRS("select *, (select std_username from Student where std_id = PBT_Tester.std_id) as std_username, " +
			        " (select std_firstname from Student where std_id = PBT_Tester.std_id) as std_firstname, " +
			        " (select std_lastname from Student where std_id = PBT_Tester.std_id) as std_lastname " +
			        " from PBT_Tester where pbt_id = " + strpbtID + "  and std_id = " + stdID);
			
            __w.Write("\r\n   <h4>Xử lý" +
                        " coi thi </h4>\r\n   Họ tên thí sinh: ");
            // Rows[0] is read directly, so a PBT_Tester row must exist for this test and student.
            __w.Write(codec.Encode(Tester.Rows[0]["std_lastname"].ToString()));
            __w.Write(" ");
            __w.Write(codec.Encode(Tester.Rows[0]["std_firstname"].ToString()));
            __w.Write(" &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;  Mã số: ");
            __w.Write(codec.Encode(Tester.Rows[0]["std_username"].ToString()));
            __w.Write("\r\n   <br /><br />\r\n   <table>\r\n        <tr>\r\n            <td>Hình thức:&nbsp;</td>\r" +
                        "\n            <td><select class=\"form-control\" id=\"punishment_id\">\r\n    " +
                        "            <option value=\"0\">Không</option>\r\n                ");
            
				int i;
			    // Writes one option per punishment type after the fixed "Không" option with value
			    // 0. The option whose id equals the tester's stored punishment_id, compared as
			    // strings, is marked selected.
			    for (i = 0; i < Punishments.Rows.Count; i++) {
				Response.Write("<option value = \"" + Punishments.Rows[i]["punishment_id"] + "\"");
				if (Tester.Rows[0]["punishment_id"] != null && Tester.Rows[0]["punishment_id"].ToString() == Punishments.Rows[i]["punishment_id"].ToString()) {
					Response.Write(" selected=selected");
				}
				Response.Write(">" + Punishments.Rows[i]["punishment_title"] + "</option>");
				 }			
            
            __w.Write("\r\n                </select>\r\n           </td>\r\n        </tr>\r\n        <tr>\r\n   " +
                        "         <td style=\"padding-top:5px;\">Lý do:</td>\r\n            <td style=\"p" +
                        "adding-top:5px;\"><textarea id=\"punishment_reason\" class=\"form-control\" cols=" +
                        "\"45\" rows=\"5\">");
            // The stored reason is HTML-encoded into the textarea so it shows as text, not markup.
            __w.Write(codec.Encode(Tester.Rows[0]["punishment_reason"].ToString()));
            this.WriteUTF8ResourceString(__w, 59116, 305, false);
            
            // Both tables and the connection are released before the script, which uses only stdID
            // and key.
            Punishments.Clear();
			Punishments.Dispose();
			
			Tester.Clear();
			Tester.Dispose();			
			
			db.CloseConn();			
			
            // After confirmation the accept handler reloads this page with std_id, key and further
            // query text from the resource block, which leads to the update branch above.
            __w.Write("\r\n<script type=\"text/javascript\">\r\n    document.getElementById(\"btnaccept\")." +
                        "onclick = function() {\r\n    if (confirm(\"Thầy (cô) chắc chắn hình thức xử" +
                        " lý này?\")) {\r\n        document.location.href = \"?std_id=");
            __w.Write(stdID);
            __w.Write("&key=");
            __w.Write(key);
            this.WriteUTF8ResourceString(__w, 59421, 307, true);
            __w.Write(key);
            __w.Write("\";\r\n    }\r\n</script>\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(ASP.sites3_potestpunishment_aspx.__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(ASP.sites3_potestpunishment_aspx.__fileDependencies);
        }
        #endregion
        
        #region Shortcut Providers
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 152256275;
        }
        #endregion
        
        
        #region Delegate Based Handler Method Invoker
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
        #endregion
    }
    
    /// <summary>
    /// Serves ~/Sites3/editRefText2.aspx. After the licence, session and client-date checks it
    /// writes a fixed markup block and, when asked, a script that calls back into the parent frame.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_editreftext2_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        private static bool __initialized;
        
        private static object __stringResource;
        
        private static object __fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_editreftext2_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/editRefText2.aspx";
            if ((ASP.sites3_editreftext2_aspx.__initialized == false)) {
                ASP.sites3_editreftext2_aspx.__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/editRefText2.aspx";
                ASP.sites3_editreftext2_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                ASP.sites3_editreftext2_aspx.__initialized = true;
            }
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
        private void __BuildControlTree(sites3_editreftext2_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
        }
        
        /// <summary>
        /// Nothing is written before the checks, so a failing check returns only its message and no
        /// HTML document around it.
        /// </summary>
        private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {
            if(Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") { 
			    Response.Write(Jaldelor.JaldeloriTest.licence());
				Response.End();
			}
			
			if(Convert.ToString(Session["lecturer_id"]) == "") {
				Response.Redirect("sto.aspx");
			}
            String[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
			if(System.DateTime.Today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1])+1, int.Parse(clientDate[2]))) != 0 ) {
					    Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
					    Response.End();
				}
			
            // The page markup comes from this resource block; the method writes no head of its
            // own.
            this.WriteUTF8ResourceString(__w, 120562, 531, true);
            
					// The callback is written only when needref is exactly "1". maxid is written
					// only if it parses as long, so maxid=57 gives parent.back2TheList(57); and a
					// missing or non-numeric maxid gives parent.back2TheList();.
					if(Request.QueryString.Get("needref") != null && Request.QueryString.Get("needref").CompareTo("1") == 0) {			    	
            long maxid;
            __w.Write("\r\n\t\t<script type=\"text/javascript\">parent.back2TheList(");
            if (long.TryParse(Request.QueryString.Get("maxid"), out maxid)) {
                __w.Write(maxid);
            }
            __w.Write(");</script>\r\n\t");
            } 
            __w.Write("\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(ASP.sites3_editreftext2_aspx.__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(ASP.sites3_editreftext2_aspx.__fileDependencies);
        }
        #endregion
        
        #region Shortcut Providers
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 369184611;
        }
        #endregion
        
        
        #region Delegate Based Handler Method Invoker
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
        #endregion
    }
    
    /// <summary>
    /// Serves ~/Sites3/RenameReqFormatGroup.aspx. It checks the lecturer's rights on the subject,
    /// then either redirects a rename or reject to ReqFormatGroup.aspx or shows the rename form
    /// with the group's current title.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_renamereqformatgroup_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        private static bool __initialized;
        
        private static object __stringResource;
        
        private static object __fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_renamereqformatgroup_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/RenameReqFormatGroup.aspx";
            if ((ASP.sites3_renamereqformatgroup_aspx.__initialized == false)) {
                ASP.sites3_renamereqformatgroup_aspx.__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/RenameReqFormatGroup.aspx";
                ASP.sites3_renamereqformatgroup_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                ASP.sites3_renamereqformatgroup_aspx.__initialized = true;
            }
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
        private void __BuildControlTree(sites3_renamereqformatgroup_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
        }
        
        /// <summary>
        /// The checks run in order, and each stops the request on failure: licence flags, session,
        /// client date, integer ids, an access row, and the format-update right. Only then are the
        /// reject and agree actions handled.
        /// </summary>
        private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {
            __w.Write("<!DOCTYPE html><html><head>");
            __w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            __w.Write("</head><body style=\"padding-left:20px;\">");
            
			if(Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") { 
			    Response.Write(Jaldelor.JaldeloriTest.licence());
				Response.Write("</body></html>");
				Response.End();
			}
			
			if(Convert.ToString(Session["lecturer_id"]) == "") {
				Response.Redirect("sto.aspx");
			}
			
			String[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
			if(System.DateTime.Today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1])+1, int.Parse(clientDate[2]))) != 0 ) {
					    Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
					    Response.End();
				}
			
			int intNum = 0;
			// Both pSubjectID and pGocID must parse as integers before they are used in the
			// queries, the redirect URL and the hidden fields.
			if(!int.TryParse(Request.QueryString.Get("pSubjectID"), out intNum) ||
					!int.TryParse(Request.QueryString.Get("pGocID"), out intNum)) {
			    Response.Write("Yêu cầu không hợp lệ.</body></html>");
				Response.End();
			}
			
			Jaldelor.DBCommon db = new Jaldelor.DBCommon();
			// The session lecturer needs an AccessRight row for this subject. Without one, the
			// request ends, so Rows[0] below exists.
			System.Data.DataTable rs = db.OpenRS("select * from AccessRight where subj_id = " + Request.QueryString.Get("pSubjectID") + " and lecturer_id = " + Session["lecturer_id"]);
			if(rs.Rows.Count == 0) {
				rs.Dispose();
				db.CloseConn();
				Response.Write("Thầy/cô không có quyền truy cập dữ liệu này.</body></html>");
				Response.End();
			}
			
			// The update_question_format right must be "1"; any other value ends the request with
			// the same access message.
			if(rs.Rows[0]["update_question_format"].ToString() != "1") {
				rs.Clear();
				rs.Dispose();
				db.CloseConn();	
				Response.Write("Thầy/cô không có quyền truy cập dữ liệu này.</body></html>");
				Response.End();
			}
			rs.Clear();
			rs.Dispose();
			
			String errorText = "";
			// Any non-empty reject value returns to the format-group list of the same subject.
			if(Request.QueryString.Get("reject") != null && Request.QueryString.Get("reject") != "") {
				db.CloseConn();
				Response.Redirect("ReqFormatGroup.aspx?pSubjectID=" + Request.QueryString.Get("pSubjectID"));
			}
			// agree with a non-empty name redirects with pAction RENAME_CHAPTER2. URL-encoding
			// keeps spaces or & in the name within one parameter. An empty name sets the error and
			// falls through to show the form again.
			if(Request.QueryString.Get("agree") != null && Request.QueryString.Get("agree") != "") {
				if(Request.QueryString.Get("chapterName") != null && Request.QueryString.Get("chapterName") != "") {
					db.CloseConn();
            		Response.Redirect("ReqFormatGroup.aspx?pSubjectID=" + Request.QueryString.Get("pSubjectID") + "&chapterName=" + System.Web.HttpUtility.UrlEncode(Request.QueryString.Get("chapterName")) + "&pAction=RENAME_CHAPTER2&pGocID=" + Request.QueryString.Get("pGocID"));
						return;
				} else { 
					errorText = "INVALID_CHAPTERNAME";
				}
			}
			
			if(errorText != "") {
            __w.Write("\r\n<br/>\r\n<table>\r\n\t<tr>\r\n\t\t<td bgcolor=\"#FF9933\" align=\"center\">\r\n\t\t\t<b>" +
                        "");
            // INVALID_CHAPTERNAME is the only error code set above, shown as the empty-name
            // message.
            __w.Write(errorText == "INVALID_CHAPTERNAME"? "Tên nhóm phải khác trống" : "");
            __w.Write("</b>\r\n\t\t</td>\r\n\t</tr>\r\n</table>\r\n<br/>\r\n");
			}
			// Loads the group being renamed by pGocID; no row ends the request.
			rs = db.OpenRS("select * from ReqFormatGroup where rfg_id = " + Request.QueryString.Get("pGocID"));
			if(rs.Rows.Count == 0) {
				rs.Dispose();
				db.CloseConn();
				Response.Write("Yêu cầu không hợp lệ.</body></html>");
				Response.End();
			}
			
            // The form has no action or method, so submitting it sends its named fields as a query
            // string back to this page. That is where pSubjectID, pGocID and chapterName are read.
            __w.Write("\t\t\t\t\t\t\r\n\t<form name=\"form1\">\r\n\t\t<input type=\"hidden\" name=\"pSubjectID\"" +
                        " value=\"");
            __w.Write(Request.QueryString.Get("pSubjectID"));
            __w.Write("\" />\r\n\t\t<input type=\"hidden\" name=\"pGocID\" value=\"");
            __w.Write(Request.QueryString.Get("pGocID"));
            __w.Write("\" />\r\n\t\t<table>\r\n\t\t\t<tr><td><br />\r\n\t\t\t\t\tĐổi tên khối thi  &nbsp;&nbsp;<input type=\"text\" " +
                        "name=\"chapterName\" size=\"70\" value=\"");
            // The current title is HTML-encoded into the input's value so quotes in it cannot end
            // the attribute.
            __w.Write(new Owasp.Esapi.Codecs.HtmlCodec().Encode(rs.Rows[0]["rfg_title"].ToString()));
            // Fixed resource markup that follows the title input and completes the form.
            this.WriteUTF8ResourceString(__w, 88835, 265, false);
            
            // The group table and connection are released only after the title has been written.
            rs.Clear();
			rs.Dispose();			
			db.CloseConn();
			
            __w.Write("\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        /// <summary>
        /// Sets this page's resource pointer before building the render delegate, then attaches the
        /// shared file dependencies.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(ASP.sites3_renamereqformatgroup_aspx.__stringResource, 0);
            this.__BuildControlTree(this);
            this.AddWrappedFileDependencies(ASP.sites3_renamereqformatgroup_aspx.__fileDependencies);
        }
        #endregion
        
        #region Shortcut Providers
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -991234705;
        }
        #endregion
        
        
        #region Delegate Based Handler Method Invoker
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
        #endregion
    }
}
