/*
 * Sends the stored answers and marks of one paper-based test as a downloadable text file of UPDATE
 * statements for PBT_Tester, one statement per candidate row. __Render__control1, wired in by
 * __BuildControlTree, runs the licence, session and client date checks and requires an integer
 * pbt_id. It then clears any buffered output and writes only the statements. The response ends
 * right after the last statement, so no page markup reaches the file.
 */
namespace ASP {
using System;
using System.Data;
using System.Linq;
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
public class sites3_pbtestresultbackup_aspx : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler
{

/// <summary>
/// Set by the first constructor call; the resource and dependency objects it guards are then reused
/// by every instance.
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
public sites3_pbtestresultbackup_aspx() {
    string[] dependencies;
    this.AppRelativeVirtualPath = "~/Sites3/PBTestResultBackup.aspx";
    if ((global::ASP.sites3_pbtestresultbackup_aspx.__initialized == false)) {
        global::ASP.sites3_pbtestresultbackup_aspx.__stringResource = this.ReadStringResource();
        dependencies = new string[1];
        dependencies[0] = "~/Sites3/PBTestResultBackup.aspx";
        global::ASP.sites3_pbtestresultbackup_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
        global::ASP.sites3_pbtestresultbackup_aspx.__initialized = true;
    }
    // ScriptTimeout is in seconds, so this large value keeps long exports from being cut off.
    this.Server.ScriptTimeout = 30000000;
}

[System.Diagnostics.DebuggerNonUserCode()]
protected override void FrameworkInitialize() {
    base.FrameworkInitialize();
    this.SetStringResourcePointer(global::ASP.sites3_pbtestresultbackup_aspx.__stringResource, 0);
    this.__BuildControlTree(this);
    this.AddWrappedFileDependencies(global::ASP.sites3_pbtestresultbackup_aspx.__fileDependencies);
}

[System.Diagnostics.DebuggerNonUserCode()]
public override int GetTypeHashCode() {
    return 5381;
}

[System.Diagnostics.DebuggerNonUserCode()]
public override void ProcessRequest(System.Web.HttpContext context) {
    base.ProcessRequest(context);
}

[System.Diagnostics.DebuggerNonUserCode()]
private void __BuildControlTree(sites3_pbtestresultbackup_aspx __ctrl) {
    this.InitializeCulture();
    // No child controls are built; output comes only from __Render__control1.
    __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
}

private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {

// Failure messages in this file add no closing tags, because no HTML has been written before them.
if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1") {
    Response.Write(Jaldelor.JaldeloriTest.licence());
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

// If the cookie is missing, "1/0/1" builds a year-1 date that never matches today, so the export
// is refused. The middle field is a zero-based month, hence the +1.
string[] clientDate =  Regex.Split(HttpContext.Current.Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
DateTime current_date = DateTime.Today;
DateTime clientDay =  new DateTime(int.Parse(clientDate[0]),(int.Parse(clientDate[1])+1),int.Parse(clientDate[2]));
if (current_date.CompareTo(clientDay) != 0) {
    Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
    Response.End();
}
int number;
// Only pbt_id is required. It must parse as int, but the raw string is what goes into the query,
// the file name and every WHERE clause.
if (Request.QueryString.Get("pbt_id") ==null || !int.TryParse(Request.QueryString.Get("pbt_id"), out number)) {
    Response.Write("Yêu cầu không hợp lệ.");
    Response.End();
}
string pbt_id = Request.QueryString.Get("pbt_id");

// ClearContent drops anything buffered so far, so the download starts with the first statement.
// The attachment header names the file itest followed by pbt_id and .result.
Response.ClearContent();
Response.Buffer = true;
Response.ContentType = "application/vnd.text";
Response.AddHeader("content-disposition", "attachment; filename = itest" + pbt_id + ".result");

DBCommon myDB = new DBCommon();
DataTable myRS;
string aQuery;

// There is no ORDER BY, so statements follow the database's row order.
aQuery = @"select * from PBT_Tester where pbt_id = '" + pbt_id + "'";
myRS = myDB.OpenRS(aQuery);
            for (int n = 0; n < myRS.Rows.Count; n++) {

             // One UPDATE statement per candidate row, keyed by pbt_id and std_id, ending with
             // ";\n". Every value is written inside single quotes as its string form (the quotes in
             // text values doubled), and a DB null becomes ''.
             Response.Write (@"UPDATE PBT_Tester SET  pb_TQID = '"+
myRS.Rows[n]["pb_TQID"].ToString() +@"', answerOfTester = '"+
JaldeloriTest.DB_SafeInput(myRS.Rows[n]["answerOfTester"].ToString()) +@"', orgMark = '"+
myRS.Rows[n]["orgMark"].ToString() +@"', maxMark = '"+
myRS.Rows[n]["maxMark"].ToString() +@"', time_left = '"+
myRS.Rows[n]["time_left"].ToString() +@"', test_time = '"+
myRS.Rows[n]["test_time"].ToString() +@"', forbidden = '"+
myRS.Rows[n]["forbidden"].ToString() +@"', punishment_id = '"+
myRS.Rows[n]["punishment_id"].ToString() +@"', punishment_reason = '"+
JaldeloriTest.DB_SafeInput(myRS.Rows[n]["punishment_reason"].ToString()) +@"', test_part_id = '"+
myRS.Rows[n]["test_part_id"].ToString() +@"', test_part_time_left = '"+
myRS.Rows[n]["test_part_time_left"].ToString() +@"', client_ip = '"+
JaldeloriTest.DB_SafeInput(myRS.Rows[n]["client_ip"].ToString()) +@"', last_save = '"+
myRS.Rows[n]["last_save"].ToString() +@"', n_login = '"+
myRS.Rows[n]["n_login"].ToString() +@"', result_printed = '"+
myRS.Rows[n]["result_printed"].ToString() +@"' WHERE pbt_id = '"+
 pbt_id +@"' and std_id = '"+ myRS.Rows[n]["std_id"].ToString() +"';\n");
 }

    // Flush sends the buffered file, and End stops the request so nothing else is appended.
    myRS.Clear();
    myRS.Dispose();
    myDB.CloseConn();

    Response.Flush();
    Response.End();

}

}
}
