/*
 * Lists, for one subject, the lecturers of the session's office site who have no AccessRight row
 * for it, each with a numbered checkbox. It also emits a dosubmit script that passes on the
 * subject id, the lecturer count and the hidden idMaGV field. __Render__control1 runs the licence,
 * session, client date and jubj_id checks and looks up the subject name. It then counts the
 * eligible lecturers and lists them with a query that uses the same filter. When none remain, a
 * message and a back button replace the list and script.
 */
namespace ASP {
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using Owasp.Esapi.Codecs;
using Jaldelor;



[System.Runtime.CompilerServices.CompilerGlobalScope()]
public class sites3_adminadd_accessright_aspx : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler
{

/// <summary>
/// The first constructor call sets this flag and loads the shared resource and dependencies; later
/// instances reuse them.
/// </summary>
private static bool __initialized;

private static object __stringResource;

private static object __fileDependencies;

protected global::Jaldelor.Global ApplicationInstance {
    get {
        return ((global::Jaldelor.Global)(this.Context.ApplicationInstance));
    }
}

protected  global::System.Web.Profile.DefaultProfile Profile
                {
        get       {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

protected override bool SupportAutoEvents {
    get {
        return false;
    }
}

[System.Diagnostics.DebuggerNonUserCode()]
public sites3_adminadd_accessright_aspx() {
    string[] dependencies;
    this.AppRelativeVirtualPath = "~/Sites3/adminAdd_AccessRight.aspx";
    if ((global::ASP.sites3_adminadd_accessright_aspx.__initialized == false)) {
        global::ASP.sites3_adminadd_accessright_aspx.__stringResource = this.ReadStringResource();
        dependencies = new string[1];
        dependencies[0] = "~/Sites3/adminAdd_AccessRight.aspx";
        global::ASP.sites3_adminadd_accessright_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
        global::ASP.sites3_adminadd_accessright_aspx.__initialized = true;
    }
    // The value is in seconds, far above the usual request limit.
    this.Server.ScriptTimeout = 30000000;
}

[System.Diagnostics.DebuggerNonUserCode()]
protected override void FrameworkInitialize() {
    base.FrameworkInitialize();
    this.SetStringResourcePointer(global::ASP.sites3_adminadd_accessright_aspx.__stringResource, 0);
    this.__BuildControlTree(this);
    this.AddWrappedFileDependencies(global::ASP.sites3_adminadd_accessright_aspx.__fileDependencies);
}

[System.Diagnostics.DebuggerNonUserCode()]
public override int GetTypeHashCode() {
    return -950543551;
}

[System.Diagnostics.DebuggerNonUserCode()]
public override void ProcessRequest(System.Web.HttpContext context) {
    base.ProcessRequest(context);
}

[System.Diagnostics.DebuggerNonUserCode()]
private void __BuildControlTree(sites3_adminadd_accessright_aspx __ctrl) {
    this.InitializeCulture();
    // Rendering skips child controls and calls __Render__control1 directly.
    __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
}

private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {
    __w.Write("<!DOCTYPE html><html><head>");
    
__w.Write(Jaldelor.JaldeloriTest.PageHeaders());

    __w.Write("\r\n</head><body  onResize=\"doresize();\" style=\"padding-left:5px;\">\r\n");
    

if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1") {
    Response.Write(Jaldelor.JaldeloriTest.licence());
    Response.Write("</body></html>");
    Response.End();
}

if (Convert.ToString(Session["lecturer_id"]) == "") {
    //session timeout
    Response.Redirect("sto.aspx");
}

if (Convert.ToString(Session["usage_right"]) == "") {
    //session timeout
    Response.Redirect("sto.aspx");
}

// The cookie's middle field is a zero-based month, so +1 is added. Without the cookie, "1/0/1"
// builds a year-1 date that never equals today, which ends the request.
string[] clientDate =  Regex.Split(HttpContext.Current.Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
DateTime current_date = DateTime.Today;
DateTime clientDay =  new DateTime(int.Parse(clientDate[0]),(int.Parse(clientDate[1])+1),int.Parse(clientDate[2]));
if (current_date.CompareTo(clientDay) != 0) {
    Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
    Response.End();
}
int number;

// The parameter is spelled jubj_id. It must parse as int, and the raw string is then used in the
// queries, the script and the trailing output.
if (Request.QueryString.Get("jubj_id") ==null || !int.TryParse(Request.QueryString.Get("jubj_id"), out number)) {
    Response.Write("Yêu cầu không hợp lệ.");
    Response.Write("</body></html>");
    Response.End();
}
string jubj_id = Request.QueryString.Get("jubj_id");

HtmlCodec codec = new HtmlCodec();
DBCommon myDB = new DBCommon();
DataTable myRS;
string aSubject;

string aQuery;
aQuery ="Select subj_name From Subject where subj_id ='" + jubj_id + @"'";
myRS = myDB.OpenRS(aQuery);
// A jubj_id that matches no subject is refused.
if (myRS.Rows.Count == 0) {
    myDB.CloseConn();
    Response.Write("Yêu cầu không hợp lệ.</body></html>");
    Response.End();
}
aSubject=myRS.Rows[0]["subj_name"].ToString();
myRS.Clear();
myRS.Dispose();

__w.Write(@"
	<br/>
	<h4>Thêm cán bộ có quyền sử dụng môn ");
// HtmlCodec encodes the subject name before output, as it does for each lecturer name below.
__w.Write(codec.Encode(aSubject));
__w.Write("</h4>\r\n\t");
 
	// nol counts lecturers in the session's office site who lack access to this subject. Single
	// quotes in office_site are doubled before the value enters the SQL text.
	int nol = 0;
	aQuery = @"Select count(*) as nol From Lecturer Where  office_site = '" + Convert.ToString(Session["office_site"]).Replace("'", "''") + "' and lecturer_id not in (Select lecturer_id From AccessRight Where subj_id = '" + jubj_id + "')";
	myRS = myDB.OpenRS(aQuery);
	nol = int.Parse(myRS.Rows[0]["nol"].ToString());
	myRS.Clear();
	myRS.Dispose();
	if (nol == 0) {
    myDB.CloseConn();

__w.Write("\r\n\t\t<p>Không còn cán bộ nào chưa có quyền sử dụng môn này! </p>\r\n\t\t<p><input type=\"button\" name=\"Button2\"   value=\"Quay lại\" onclick=\"history.go(-1);\"  class=\"btn\" />\r\n\t   </p>\r\n    ");

} else {
    // Must keep the same WHERE clause as the count query. The loop below runs n from 1 to nol and
    // reads Rows[n-1], so fewer rows than nol would throw IndexOutOfRangeException.
    aQuery = @"Select * From Lecturer Where  office_site = '" + Convert.ToString(Session["office_site"]).Replace("'", "''") + "' and lecturer_id not in (Select lecturer_id From AccessRight Where subj_id = '" + jubj_id + "') order by lecturer_realName";
	myRS = myDB.OpenRS(aQuery);

this.WriteUTF8ResourceString(__w, 86644, 562, false);

     // Checkboxes are named and identified checkbox1 to checkboxN, where N is nol, and each
     // carries its lecturer_id as its value.
     for(int n=1;n<=nol;n++){
        
__w.Write (@"
		<tr>
			<td><input type=""checkbox"" name=""checkbox"); __w.Write(n);
            __w.Write(@""" id=""checkbox"); __w.Write(n);
            __w.Write(@""" value=""");
            __w.Write(myRS.Rows[n-1]["lecturer_id"]);
            __w.Write(@"""/></td>
			<td style=""padding-left:10px;"">"); __w.Write( codec.Encode(myRS.Rows[n-1]["lecturer_realName"].ToString()));
            __w.Write(@"</td>
		</tr>
	");
 } 
    // The connection is closed on both branches: here after the list, or right after the count
    // when it is zero.
    myRS.Clear();
    myRS.Dispose();
    myDB.CloseConn();

__w.Write(@"
    </table>
	</div>
	<input type=""hidden"" id=""idMaGV"" name=""idMaGV"" value=""""/>
  </form>
  <script type=""text/javascript"">
  function dosubmit()  {
  	var tong;
	tong=");
// nol is written into the script as tong. The URL tail then follows from jubj_id, nol again as the
// tong parameter, and the idMaGV field's value read when the script runs.
__w.Write(nol);
this.WriteUTF8ResourceString(__w, 87206, 344, true);
__w.Write(jubj_id);
__w.Write("&tong=");
__w.Write(nol);
__w.Write("&idMaGV=\"+document.getElementById(\"idMaGV\").value;\r\n    \r\n  }\r\n  </script>\r\n  ");
 } 
// Written on both branches. It writes jubj_id again from the query string, the same value already
// checked as an integer.
this.WriteUTF8ResourceString(__w, 87550, 256, true);
__w.Write(Request.QueryString.Get("jubj_id"));
this.WriteUTF8ResourceString(__w, 87806, 1029, false);
}

}
}
