/*
 * Renders an HTML results sheet for one paper-based test, grouped by exam room with one table per
 * room. FrameworkInitialize wires in __Render__control1 through __BuildControlTree, so all output
 * comes from that method. It checks the licence flag, the session keys, the client date cookie and
 * four integer query parameters, and ends or redirects the request on any failure. It then reads
 * the subject's mark conversion and category rules, the test row, and the candidate rows joined
 * with Student. For each candidate it writes a displayed mark, an optional category and a link
 * that opens MatchingTest in a new window.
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
public class sites3_pbtestresult_aspx : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler
{

/// <summary>
/// The first constructor call sets this flag and loads the string resource and file dependencies.
/// Every later instance of the type reuses them.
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

/// <summary>
/// Returns false, so methods such as Page_Load are not wired by name, and only the render delegate
/// produces output.
/// </summary>
protected override bool SupportAutoEvents {
    get {
        return false;
    }
}

[System.Diagnostics.DebuggerNonUserCode()]
public sites3_pbtestresult_aspx() {
    string[] dependencies;
    this.AppRelativeVirtualPath = "~/Sites3/PBTestResult.aspx";
    if ((global::ASP.sites3_pbtestresult_aspx.__initialized == false)) {
        global::ASP.sites3_pbtestresult_aspx.__stringResource = this.ReadStringResource();
        dependencies = new string[1];
        dependencies[0] = "~/Sites3/PBTestResult.aspx";
        global::ASP.sites3_pbtestresult_aspx.__fileDependencies = this.GetWrappedFileDependencies(dependencies);
        global::ASP.sites3_pbtestresult_aspx.__initialized = true;
    }
    // ScriptTimeout is measured in seconds, so this value lets a long results page run far past
    // the usual request limit.
    this.Server.ScriptTimeout = 30000000;
}

[System.Diagnostics.DebuggerNonUserCode()]
protected override void FrameworkInitialize() {
    base.FrameworkInitialize();
    // Must run before __BuildControlTree, because the render method copies slices of this shared
    // resource through WriteUTF8ResourceString.
    this.SetStringResourcePointer(global::ASP.sites3_pbtestresult_aspx.__stringResource, 0);
    this.__BuildControlTree(this);
    this.AddWrappedFileDependencies(global::ASP.sites3_pbtestresult_aspx.__fileDependencies);
}

[System.Diagnostics.DebuggerNonUserCode()]
public override int GetTypeHashCode() {
    return -1183531776;
}

[System.Diagnostics.DebuggerNonUserCode()]
public override void ProcessRequest(System.Web.HttpContext context) {
    base.ProcessRequest(context);
}

[System.Diagnostics.DebuggerNonUserCode()]
private void __BuildControlTree(sites3_pbtestresult_aspx __ctrl) {
    this.InitializeCulture();
    __ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.__Render__control1));
}

private void __Render__control1(System.Web.UI.HtmlTextWriter __w, System.Web.UI.Control parameterContainer) {
    __w.Write("<!DOCTYPE html><html><head>");
    
__w.Write(Jaldelor.JaldeloriTest.PageHeaders());

    __w.Write(@"
    <script type=""text/javascript"">
        function MatchingTest(pbt_id, std_id) {
	        window.open(""MatchingTest.aspx?pbt_id="" + pbt_id + ""&std_id="" + std_id, 'MatchingTest', '');
        }
    </script>
</head><body style=""padding:20px;"" >");
    

// Any value other than "1" writes the licence notice, closes the document and ends the response,
// so nothing below runs.
if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1") {
    Response.Write(Jaldelor.JaldeloriTest.licence());
    Response.Write("</body></html>");
    Response.End();
}

// Convert.ToString turns a missing session value into "", so a missing or empty lecturer_id
// redirects to sto.aspx. Redirect also ends this response.
if (Convert.ToString(Session["lecturer_id"]) == "") {
    //session timeout
    Response.Redirect("sto.aspx");
}

if (Convert.ToString(Session["usage_right"]) == "") {
    //session timeout
    Response.Redirect("sto.aspx");
}

// The cookie holds year/month/day with a zero-based month, hence the +1 below. Without the cookie
// the fallback "1/0/1" builds year 1, month 1, day 1, which never equals today, so the
// date-mismatch message ends the request. A non-numeric field or fewer than three fields throws
// instead.
string[] clientDate =  Regex.Split(HttpContext.Current.Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
DateTime current_date = DateTime.Today;
DateTime clientDay =  new DateTime(int.Parse(clientDate[0]),(int.Parse(clientDate[1])+1),int.Parse(clientDate[2]));
if (current_date.CompareTo(clientDay) != 0) {
    Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
    Response.End();
}
int number;
// All four parameters must be present and parse as int. Only the success of the parse counts; the
// raw strings, not the parsed numbers, are used in the queries and links below.
if (Request.QueryString.Get("subj_id") ==null || Request.QueryString.Get("pbt_id") ==null||
    Request.QueryString.Get("pbt_year") ==null|| Request.QueryString.Get("semester") ==null ||
    !int.TryParse(Request.QueryString.Get("subj_id"), out number)|| !int.TryParse(Request.QueryString.Get("pbt_id"), out number) ||
    !int.TryParse(Request.QueryString.Get("pbt_year"), out number) || !int.TryParse(Request.QueryString.Get("semester"), out number)) {

    Response.Write("Yêu cầu không hợp lệ.");
    Response.Write("</body></html>");
    Response.End();
}
string subj_id = Request.QueryString.Get("subj_id");
string pbt_id = Request.QueryString.Get("pbt_id");
string pbt_year = Request.QueryString.Get("pbt_year");
string semester = Request.QueryString.Get("semester");

string subj_markConversionRule = "";
string subj_catRule = "";
string aShow = "";
HtmlCodec codec = new HtmlCodec();
DBCommon myDB = new DBCommon();
DataTable myRS;
string aQuery;

aQuery = "select subj_markConversionRule, subj_catRule from Subject where subj_id=" + subj_id;
myRS = myDB.OpenRS(aQuery);
// If no subject row is found, both rules stay "". That selects the unconverted mark path and hides
// the category column.
if (myRS.Rows.Count > 0 && myRS.Rows[0]["subj_markConversionRule"] != null ) {
    subj_markConversionRule = myRS.Rows[0]["subj_markConversionRule"].ToString();
}
if (myRS.Rows.Count > 0 && myRS.Rows[0]["subj_catRule"] != null ) {
    subj_catRule = myRS.Rows[0]["subj_catRule"].ToString();
}
myRS.Clear();
myRS.Dispose();

aQuery = "Select * From PaperBasedTest Where pbt_id= " + pbt_id;
myRS = myDB.OpenRS(aQuery);
// A pbt_id that matches no test is refused.
if (myRS.Rows.Count == 0) {
    myDB.CloseConn();
    Response.Write("Yêu cầu không hợp lệ.</body></html>");
    Response.End();
}
int pbt_NOR = int.Parse(myRS.Rows[0]["pbt_NOR"].ToString());
string pbt_description = codec.Encode(myRS.Rows[0]["pbt_description"].ToString());
string pbt_date = Jaldelor.JaldeloriTest.DateToString(myRS.Rows[0]["pbt_date"].ToString());
string pbt_session;
if (myRS.Rows[0]["pbt_session"].ToString() == "1")
    pbt_session = "";
else if (myRS.Rows[0]["pbt_session"].ToString() == "2")
    pbt_session = "";
else if (myRS.Rows[0]["pbt_session"].ToString() == "3")
    pbt_session = "";

myRS.Clear();
myRS.Dispose();


 // The print-view button rebuilds the same four query parameters into a PBTestResultPrintView.aspx
 // address.
 __w.Write (@"
<script type=""text/javascript"">
    function printview() { document.location.href = ""PBTestResultPrintView.aspx?subj_id="+subj_id+@"&pbt_id="+pbt_id+@"&pbt_year="+pbt_year+@"&semester="+semester+@"""; }
</script>
<button class=""btn btn-sm btn-danger"" onclick=""printview();"" style=""position:fixed; top:1px; left:10px;"">Xem bản in</button><br />
  ");
 
// The two subqueries add the candidate's punishment type and amount, which are DB null when no
// Punishment row matches. When exptype is 1 and export is doc, only rows with result_printed '0'
// and orgMark other than -1 are kept. Sorting by test_room first lets the loop start a new table
// whenever the room changes.
string query2=@"SELECT *, (select mark_substractionType from Punishment where punishment_id = PBT_Tester.punishment_id) as mark_substractionType, (select mark_substractionAmount from Punishment where punishment_id = PBT_Tester.punishment_id) as mark_substractionAmount FROM (PBT_Tester INNER JOIN Student ON PBT_Tester.std_id = Student.std_id) WHERE PBT_Tester.pbt_id = " + pbt_id + (Request.QueryString.Get("exptype")=="1" && Request.QueryString.Get("export")=="doc" ? " and result_printed = '0'  and  orgMark <> '-1'": "") +  " ORDER By test_room, std_firstName, std_lastName" ;

myRS = myDB.OpenRS(query2);
string old_room_id = "";
int no_of_student_in_room = 0;
int noStudentTested = 0;
for (int n = 0; n < myRS.Rows.Count; n++) {

    // A room change writes the room number, the table header from the resource and, only when a
    // category rule exists, the category column header. This keeps the header in step with the
    // category cell written for each row.
    if (old_room_id != myRS.Rows[n]["test_room"].ToString()) {
        old_room_id = myRS.Rows[n]["test_room"].ToString();
        no_of_student_in_room = 0;
        noStudentTested = 0;

Response.Write("Phòng thi số: " + old_room_id);
this.WriteUTF8ResourceString(__w, 75219, 454, false);

     if (subj_catRule!="") {
        
__w.Write (@"
             <th style=""text-align:center;"">Phân loại</th>
        ");
 
 }

        
__w.Write (@"
		<th style=""text-align:center;"">Bài làm và<br/>phiếu chấm điểm</th>
      </tr></thead><tbody>
      ");
 
    }
    no_of_student_in_room ++;
    
__w.Write (@"
      <tr>
        <td style=""text-align:center;"">"); __w.Write( n + 1);
            __w.Write(@"</td>
		<td style=""text-align:center;"">"); __w.Write( codec.Encode(myRS.Rows[n]["std_userName"].ToString()));
            __w.Write(@"</td>
        <td>
          <table width=""100%""  border=""0"" cellspacing=""0"" cellpadding=""0"">
            <tr>
              <td width=""60%"">&nbsp;&nbsp;"); __w.Write( codec.Encode(myRS.Rows[n]["std_lastName"].ToString()));
            __w.Write(@"</td>
              <td width=""40%"">"); __w.Write( codec.Encode(myRS.Rows[n]["std_firstName"].ToString()));
            __w.Write(@"</td>
            </tr>
          </table>
        </td>
        <td style=""text-align:center;"">"); __w.Write(  myRS.Rows[n]["std_DOB"]);
            __w.Write(@"</td>
        <td style=""text-align:center;"">"); __w.Write(  myRS.Rows[n]["std_gender"].ToString() == "0" ? "Nữ" : "Nam" );
            __w.Write(@"</td>
        <td style=""text-align:center;"">"); __w.Write( myRS.Rows[n]["pb_TQID"]);
            __w.Write(@"</td>
        <td style=""text-align:center;"">");
// A null, empty or "-1" orgMark means no mark. Such a row shows "-", gets an empty category cell
// and no MatchingTest link.
if (myRS.Rows[n]["orgMark"] == null || myRS.Rows[n]["orgMark"].ToString() == "" || myRS.Rows[n]["orgMark"].ToString() == "-1") {
    aShow = "-";
} else if (subj_markConversionRule == "") {
    noStudentTested ++;
    string rawmark = myRS.Rows[n]["orgMark"].ToString();
    // Type "0" deducts a percentage: with amount 20 and raw mark 8, (100 - 20) * 8 / 100 = 6.4,
    // which rounds to 6 at zero decimals. Type "1" subtracts the amount directly, so 8 - 2 = 6.
    // Any other type shows the raw mark unchanged.
    if (myRS.Rows[n]["mark_substractionType"] != null && myRS.Rows[n]["mark_substractionType"].ToString() == "0") {
        aShow = Math.Round((( 100 - double.Parse(myRS.Rows[n]["mark_substractionAmount"].ToString()))*double.Parse(rawmark)/100),0).ToString();
    } else if (myRS.Rows[n]["mark_substractionType"] != null && myRS.Rows[n]["mark_substractionType"].ToString() == "1") {
        aShow = Math.Round((double.Parse(rawmark) - double.Parse(myRS.Rows[n]["mark_substractionAmount"].ToString())),0).ToString();
    } else {
        aShow = rawmark;
    }
} else {
    noStudentTested ++;
    string convertmark = myRS.Rows[n]["orgMark"].ToString();
    double fmark = double.Parse(myRS.Rows[n]["orgMark"].ToString());
    double fmaxMark = double.Parse(myRS.Rows[n]["maxMark"].ToString());
    // The whole rule is lowercased, then letters are replaced in this order: g by the raw mark, t
    // by the maximum mark, and a, b, c, d, e by the mark scaled to 1, 4, 10, 100 (two decimals)
    // and 1000 (no decimals). Every matching letter is replaced, including letters in the result
    // fields.
    string aList = subj_markConversionRule.ToLower();
    string[] aResult;
    string[] aTmp;
    aList = aList.Replace("g",fmark.ToString());
    aList = aList.Replace("t",fmaxMark.ToString());
    aList = aList.Replace("a",Math.Round(fmark*1/fmaxMark,2).ToString());
    aList = aList.Replace("b",Math.Round(fmark*4/fmaxMark,2).ToString());
    aList = aList.Replace("c",Math.Round(fmark*10/fmaxMark,2).ToString());
    aList = aList.Replace("d",Math.Round(fmark*100/fmaxMark,2).ToString());
    aList = aList.Replace("e",Math.Round(fmark*1000/fmaxMark,0).ToString());
    // Entries have the form "low:high:result" and are separated by ";". The loop skips the last
    // split piece, so the rule must end with ";". Example: "0:4:0;5:t:1;" with mark 7 of 10
    // becomes "0:4:0;5:10:1;"; the first range misses, 5 <= 7 <= 10 matches, and convertmark
    // becomes "1". Ranges are tested against the raw mark, and if none matches the raw mark stays.
    aResult = Regex.Split(aList, ";");
    for(int i=0;i<aResult.Length-1;i++){
        aTmp = Regex.Split(aResult[i], ":");
        if (double.Parse(aTmp[0])<=fmark && fmark <=  double.Parse(aTmp[1])) {
            convertmark = aTmp[2];
            break;
        }
    }
    // The same deduction is applied to the converted mark, here rounded to two decimals. When the
    // punishment type is 0 or 1, convertmark must therefore be numeric.
    if (myRS.Rows[n]["mark_substractionType"] != null && myRS.Rows[n]["mark_substractionType"].ToString() == "0") {
        aShow = Math.Round((( 100 - double.Parse(myRS.Rows[n]["mark_substractionAmount"].ToString()))*double.Parse(convertmark)/100),2).ToString();
    } else if (myRS.Rows[n]["mark_substractionType"] != null && myRS.Rows[n]["mark_substractionType"].ToString() == "1") {
        aShow = Math.Round((double.Parse(convertmark) - double.Parse(myRS.Rows[n]["mark_substractionAmount"].ToString())),2).ToString();
    } else {
        aShow = convertmark;
    }
}

Response.Write(aShow);
 __w.Write(@"
        </td>
        ");
 
// Category rules use the same "low:high:label;" form, but only the upper bound is lowercased and
// has t replaced by the maximum mark. Ranges are compared with aShow, the mark after conversion
// and deduction. Example: "0:4.9:weak;5:t:pass;" with aShow 6 and maxMark 10 gives "pass". If no
// range matches, the cell stays empty, and aShow must parse as a number.
if (subj_catRule!="") {
    string mark_type = "";
    if (aShow!="-") {
        double convertmark = double.Parse(aShow);
        double fmaxMark = double.Parse(myRS.Rows[n]["maxMark"].ToString());
        string aList = subj_catRule;
        string[] aResult;
        string[] aTmp;
        aResult = Regex.Split(aList, ";");
        for(int i=0;i<aResult.Length-1;i++){
            aTmp = Regex.Split(aResult[i], ":");
            if (double.Parse(aTmp[0])<=convertmark && convertmark <=  double.Parse(aTmp[1].ToLower().Replace("t",fmaxMark.ToString() ))) {
                mark_type = aTmp[2];
                break;
            }
        }
    }
    Response.Write("<td style=\"text-align:center;\">");
    Response.Write(mark_type);
    Response.Write("</td>");
}
 __w.Write(@"
        
		<td style=""text-align:center;"">
		 ");
 // Uses the same mark-present test as above and passes pbt_id and std_id to MatchingTest.
 if (myRS.Rows[n]["orgMark"] != null && myRS.Rows[n]["orgMark"].ToString() != "" && myRS.Rows[n]["orgMark"].ToString() != "-1") { 
		 __w.Write(@"
				<a  href=""javascript:MatchingTest(");
		 __w.Write(pbt_id);
		 __w.Write(", ");
		 __w.Write( myRS.Rows[n]["std_id"]);
		 __w.Write(@");""> &gt;&gt; </a>
		"); } 
		 __w.Write(@"
		</td>
      </tr>
      ");
 
        // Closes the room's table when this is the last row or the next row has another room.
        // Every table opened at a room change is therefore closed.
        if (n == (myRS.Rows.Count-1) || (n < myRS.Rows.Count-1 && old_room_id != myRS.Rows[n+1]["test_room"].ToString())) {
			Response.Write("</tbody></table>");
	}
}

myRS.Clear();
myRS.Dispose();

// One connection serves all three queries and is closed here, or earlier when pbt_id matches no
// test.
myDB.CloseConn();
 __w.Write("</body></html>");
}

}
}
