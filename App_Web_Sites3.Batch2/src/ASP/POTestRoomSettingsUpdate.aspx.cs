/*
 * Stores settings for one room of one test, either a digit-only room key or the name of monitor 1
 * or 2, and reports back to the page that loaded it. After the licence, session, client-date and
 * parameter checks, the query values p and r choose the TestRoomSettings row by pbt_id and
 * room_sn. Each of the two optional writes first selects that row, then updates it or inserts a
 * new one, so a row is created on first use. The output is "ok" followed by a script that places
 * the last saved message in the parent document's note element.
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
    public class sites3_potestroomsettingsupdate_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {


        /// <summary>
        /// Shared by all instances: the first constructor to run loads the string resource and
        /// dependencies and then sets this flag.
        /// </summary>
        private static bool @__initialized;

        private static object @__stringResource;

        private static object @__fileDependencies;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_potestroomsettingsupdate_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/Sites3/POTestRoomSettingsUpdate.aspx";
            if ((global::ASP.sites3_potestroomsettingsupdate_aspx.@__initialized == false)) {
                global::ASP.sites3_potestroomsettingsupdate_aspx.@__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/POTestRoomSettingsUpdate.aspx";
                global::ASP.sites3_potestroomsettingsupdate_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_potestroomsettingsupdate_aspx.@__initialized = true;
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
        private void @__BuildControlTree(global::ASP.sites3_potestroomsettingsupdate_aspx @__ctrl) {
            this.InitializeCulture();
            @__ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            // Writes a fixed block of markup, given by offset and length, from the shared string
            // resource. This needs the resource pointer that FrameworkInitialize sets.
            this.WriteUTF8ResourceString(@__w, 39676, 534, false);
            
// Only the licence flag is checked here. If it fails, the licence text is written, the markup is
// closed and the request ends.
if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1") { 
	Response.Write(Jaldelor.JaldeloriTest.licence()); Response.Write("</body></html>"); Response.End(); 
}

            
             // A lecturer id and a usage right must both be in session. If either is missing, the
             // redirect ends the response.
             if(Convert.ToString(Session["lecturer_id"])=="") { Response.Redirect("sto.aspx"); } 
            
             if(Convert.ToString(Session["usage_right"])=="") { Response.Redirect("sto.aspx"); } 
            
      
// The same date check applies: a missing cookie gives year 1, January 1 and is refused, and the
// month part counts from zero because one is added below.
string[] clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
DateTime clientDay = new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2])); DateTime now = System.DateTime.Today; 

            
 if (now.CompareTo(clientDay) != 0) { Response.Write("Ngày trên máy khách khác ngày trên máy chủ."); Response.Write("</body></html>"); Response.End(); } 
            
      
int iTmp;
// p and r must both parse as int, which keeps them numeric where they are joined into every
// statement below.
if(Request.QueryString.Get("p")==null || !int.TryParse(Request.QueryString.Get("p"), out iTmp) || Request.QueryString.Get("r")==null || !int.TryParse(Request.QueryString.Get("r"), out iTmp)) {
	Response.Write("Yêu cầu không hợp lệ."); Response.Write("</body></html>"); Response.End();
}

// This stays empty when no write happens, and then the note element is set to an empty string.
string bMess = "";
string s_pbtID = Request.QueryString.Get("p");
string s_roomSN = Request.QueryString.Get("r");
if(Request.QueryString.Get("k")!=null) {
	string sValue = Request.QueryString.Get("k");
	int iPos;
	// The loop stops at the first character that is not a single digit, so iPos equals the length
	// only when every character is a digit.
	for (iPos = 0; iPos < sValue.Length; iPos++) {
		if(!int.TryParse(sValue.Substring(iPos, 1), out iTmp)) {
			break;
		}
	}
	// Example: "12345678901234567" (17 digits) is saved, but a 16-digit key or "123a" is silently
	// ignored. An empty k passes the digit loop and fails the length test.
	if(iPos==sValue.Length && sValue.Length>16 ) {
		Jaldelor.DBCommon db = new Jaldelor.DBCommon();
		// This existence check decides between update and insert for this test and room.
		DataTable rs = db.OpenRS("select pbt_id from TestRoomSettings where pbt_id = " + s_pbtID + " and room_sn = " + s_roomSN);
		if(rs.Rows.Count>0) {
			// The key is already known to be all digits, so it is quoted as it is, without
			// DB_SafeInput.
			db.DoSQL("update TestRoomSettings set room_secretKey = '" + sValue + "' where pbt_id = " + s_pbtID + " and room_sn = " + s_roomSN);
		} else {
			db.DoSQL("insert into TestRoomSettings(pbt_id, room_sn, room_secretKey) values(" + s_pbtID + "," + s_roomSN + ",'" + sValue + "')");
		}
		rs.Clear();
		rs.Dispose();
		db.CloseConn();
		bMess = "Đã lưu mã giám sát phòng thi số " + s_roomSN;
	}
}

// m chooses the column: "1" writes room_monitor1 and "2" writes room_monitor2. Because only these
// two strings pass, the column name built from m is always one of the two.
if(Request.QueryString.Get("m")=="1" || Request.QueryString.Get("m")=="2") {
	// Without v, nothing is written and no message is set, even when m is valid.
	if(Request.QueryString.Get("v")!=null) {
		Jaldelor.DBCommon db = new Jaldelor.DBCommon();
		DataTable rs = db.OpenRS("select pbt_id from TestRoomSettings where pbt_id = " + s_pbtID + " and room_sn = " + s_roomSN);
		if(rs.Rows.Count>0) {
			db.DoSQL("update TestRoomSettings set room_monitor" + Request.QueryString.Get("m") + " = N'" + Jaldelor.JaldeloriTest.DB_SafeInput(Request.QueryString.Get("v")) + "' where pbt_id = " + s_pbtID + " and room_sn = " + s_roomSN);
		} else {
			// A new row here gets only the chosen monitor column. The key and the other monitor
			// column are not set by this statement.
			db.DoSQL("insert into TestRoomSettings(pbt_id, room_sn, room_monitor" + Request.QueryString.Get("m") + ") values(" + s_pbtID + "," + s_roomSN + ",N'" + Jaldelor.JaldeloriTest.DB_SafeInput(Request.QueryString.Get("v")) + "')");
		}
		rs.Clear();
		rs.Dispose();
		db.CloseConn();
		// If a key and a monitor name are both saved in one request, this replaces the key
		// message, so only the monitor message is reported.
		bMess = "Đã lưu tên CBCT " + Request.QueryString.Get("m") + " của phòng thi số " + s_roomSN;
	}
}


            
            @__w.Write("ok\r\n<script type=\"text/javascript\"> parent.document.getElementById(\"note\")" +
                    ".innerHTML = \"");
            
            // The message becomes the inner HTML of the parent document's note element.
            @__w.Write(bMess);
            
            @__w.Write("\"; </script>\r\n</body></html>");
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.SetStringResourcePointer(global::ASP.sites3_potestroomsettingsupdate_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_potestroomsettingsupdate_aspx.@__fileDependencies);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            // Fixed value that identifies this page type to the framework.
            return -1252864441;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
