/*
 * Renders a page listing the students of one account group who are not yet testers of a given
 * paper-based test, with a checkbox for each so some can be chosen and added. Render first runs
 * the licence, session and client-date checks, then requires six integer query parameters; a
 * failed check ends or redirects the response before any list is written. It then runs two queries
 * through one DBCommon connection: the active groups of the office site, for a selector, and the
 * group's students that have no PBT_Tester row for pbt_id. The query values are written into
 * script calls, hidden fields and a link query, so the form bound for POTestAll_Student.aspx keeps
 * the same test context.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jaldelor;
using Owasp.Esapi.Codecs;
using System.Text.RegularExpressions;

public partial class sites3_potestadd_student_aspx : System.Web.UI.Page
{
    protected override void Render(HtmlTextWriter writer)
    {
        writer.Write("<!DOCTYPE html><html><head>");
        writer.Write(JaldeloriTest.PageHeaders());
        writer.Write("</head><body leftmargin=\"0\" rightmargin=\"0\">\r\n");
        // Response.End stops the request here, so an unlicensed request never reaches the session
        // checks or the database.
        if (JaldeloriTest.cfg_hasLicence != "1")
        {
            Response.Write(JaldeloriTest.licence());
            Response.Write("</body></html>");
            Response.End();
        }
        // Both session values must be set; Convert.ToString gives "" for a missing entry, and that
        // sends the user to sto.aspx.
        if (Convert.ToString(Session["lecturer_id"]) == "")
        {
            Response.Redirect("sto.aspx");
        }
        if (Convert.ToString(Session["usage_right"]) == "")
        {
            Response.Redirect("sto.aspx");
        }

        // A missing clientDate cookie is read as "1/0/1" (1 January of year 1), which the check
        // below refuses; a value without three parts throws below.
        string[] clientDate = Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
        DateTime today = DateTime.Today;
        // The cookie holds year, zero-based month and day, hence the +1: a cookie "Y/0/D" builds
        // day D of January in year Y. The built date must equal today's server date exactly.
        if (today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2]))) != 0)
        {
            Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
            Response.Write("</body></html>");
            Response.End();
        }

        int number;
        // Every parameter must be present and parse as an int. The parsed value in number is
        // discarded, and the raw strings read below are what get written into the SQL and the
        // page.
        if (Request.QueryString.Get("class_id") == null || Request.QueryString.Get("subj_id") == null
            || Request.QueryString.Get("pbt_id") == null || Request.QueryString.Get("pbt_year") == null
            || Request.QueryString.Get("semester") == null || Request.QueryString.Get("NOR") == null
            || !int.TryParse(Request.QueryString.Get("class_id"), out number)
            || !int.TryParse(Request.QueryString.Get("subj_id"), out number)
            || !int.TryParse(Request.QueryString.Get("pbt_id"), out number)
            || !int.TryParse(Request.QueryString.Get("pbt_year"), out number)
            || !int.TryParse(Request.QueryString.Get("semester"), out number)
            || !int.TryParse(Request.QueryString.Get("NOR"), out number))
        {
            Response.Write("Yêu cầu không hợp lệ.");
            Response.Write("</body></html>");
            Response.End();
        }

        string classId = Request.QueryString.Get("class_id");
        string subjectId = Request.QueryString.Get("subj_id");
        string pbtId = Request.QueryString.Get("pbt_id");
        string pbtYear = Request.QueryString.Get("pbt_year");
        string semester = Request.QueryString.Get("semester");
        string nor = Request.QueryString.Get("NOR");
        HtmlCodec codec = new HtmlCodec();
        DBCommon db = new DBCommon();

        writer.Write("\r\n<div align=\"center\">\r\n    <div align=\"center\"><h4>Thêm thí sinh dự thi</h4> </div>\r\n  <form name=\"form2\" action=\"POTestAll_Student.aspx\">\r\n    <p>\r\n\t");
        // Lists only groups of the session's office site that are not terminated (class_terminated
        // 0 or null), ordered by name. The site value passes through DB_SafeInput before it is
        // joined into the SQL text.
        DataTable table = db.OpenRS("Select * From Class where (class_terminated = 0 or class_terminated is null) and office_site='"
            + JaldeloriTest.DB_SafeInput(Convert.ToString(Session["office_site"])) + "' order by class_name");
        writer.Write("\r\n\t\t Nhóm tài khoản\r\n\t\t<select name=\"select\" onchange=\"javascript:choseSubject(this.value);\">\r\n          <option value=\"0\">Chọn nhóm ...</option>\r\n\t\t  ");
        for (int i = 0; i < table.Rows.Count; i++)
        {
            writer.Write("\r\n\t\t  <option value=\"");
            writer.Write(table.Rows[i]["class_id"]);
            writer.Write("\"");
            // Compares as strings, so the group named by class_id is preselected: with class_id
            // "5", only the row whose class_id prints as "5" gets selected.
            if (table.Rows[i]["class_id"].ToString() == classId)
            {
                writer.Write(" selected ");
            }
            writer.Write(">");
            writer.Write(table.Rows[i]["Class_name"]);
            writer.Write("</option>\r\n\t\t  ");
        }
        // The table is cleared and disposed before the variable is reused for the student query.
        // The connection stays open until both queries are done.
        table.Clear();
        table.Dispose();

        // dosubmit receives subject, test, year and semester in that order, the same order that
        // Back receives below.
        writer.Write("\r\n        </select>\r\n\t\tTìm <input type=\"text\" id=\"text2search\" onkeyup=\"javascript:DoSearch();\" style=\"height:22px;\" />&nbsp;&nbsp;&nbsp;&nbsp;  \r\n\t\r\n      <input type=\"button\" value=\"Thêm thí sinh được chọn\" \r\n\t  onclick=\"dosubmit(");
        writer.Write(subjectId);
        writer.Write(", ");
        writer.Write(pbtId);
        writer.Write(", ");
        writer.Write(pbtYear);
        writer.Write(", ");
        writer.Write(semester);
        writer.Write(");\"  class=\"btn btn-xs\" />\r\n     \r\n      <input type=\"button\" value=\"Bỏ qua\" onclick=\"javascript:Back(");
        writer.Write(subjectId);
        writer.Write(", ");
        writer.Write(pbtId);
        writer.Write(", ");
        writer.Write(pbtYear);
        writer.Write(", ");
        writer.Write(semester);
        // Writes the stored static markup that follows the semester argument of Back, up to the
        // student rows.
        WriteUTF8ResourceString(writer, 37403, 403, false);

        // Leaves out students who already have a PBT_Tester row for this test. pbtId and classId
        // are joined in as text after the integer check above.
        table = db.OpenRS("SELECT * FROM Student WHERE (std_id NOT IN (SELECT std_id FROM  PBT_Tester WHERE  pbt_id="
            + pbtId + ")) AND (class_id = " + classId + ") ORDER BY std_userName, std_firstName, std_lastName");
        int row = 0;
        for (; row < table.Rows.Count; row++)
        {
            writer.Write("\r\n      <tr id=\"row");
            writer.Write(table.Rows[row]["std_id"]);
            writer.Write("\" bgcolor=\"#FFFFFF\">\r\n\t\t <td>");
            // Checkbox names and ids are numbered from 1 (checkbox1, checkbox2, ...), while each
            // checkbox value holds the student's std_id.
            writer.Write(row + 1);
            writer.Write("</td>\r\n\t\t <td><input type=\"checkbox\" name=\"checkbox");
            writer.Write(row + 1);
            writer.Write("\"  id=\"checkbox");
            writer.Write(row + 1);
            writer.Write("\" \r\n\t\t\t\t\tvalue=\"");
            writer.Write(table.Rows[row]["std_id"]);
            writer.Write("\" onclick=\"javascript:CheckOne();\" /></td>\r\n        <td>");
            // Username and name parts are HTML-encoded by the ESAPI codec; std_DOB is written in
            // its default string form.
            writer.Write(codec.Encode(table.Rows[row]["std_username"].ToString()));
            writer.Write("</td>\r\n        <td>");
            writer.Write(codec.Encode(table.Rows[row]["std_lastName"].ToString()));
            writer.Write("&nbsp;");
            writer.Write(codec.Encode(table.Rows[row]["std_firstName"].ToString()));
            writer.Write("</td>\r\n        <td>");
            writer.Write(table.Rows[row]["std_DOB"]);
            writer.Write("&nbsp;</td>\r\n        <td>\r\n        ");
            // Any gender value other than "1", including a null column that prints as "", shows
            // the label; "1" leaves the cell blank.
            if (table.Rows[row]["std_gender"].ToString() != "1")
            {
                writer.Write("Nữ ");
            }
            writer.Write("&nbsp;</td>\r\n      </tr>\r\n      ");
        }
        table.Clear();
        table.Dispose();
        db.CloseConn();

        // The hidden fields repeat pbt_id, NOR, subj_id, pbt_year and semester so the submitted
        // form keeps the test context; idMaSV starts empty.
        writer.Write("\r\n    </tbody></table>\r\n\t\r\n      <input type=\"hidden\" name=\"idMaSV\" id=\"idMaSV\"/>\r\n      <input type=\"hidden\" name=\"pbt_id\" id=\"pbt_id\" value=\"");
        writer.Write(pbtId);
        writer.Write("\">\r\n      <input type=\"hidden\" name=\"NOR\" id=\"NOR\" value=\"");
        writer.Write(nor);
        writer.Write("\">\r\n      <input type=\"hidden\" name=\"subj_id\" id=\"subj_id\" value=\"");
        writer.Write(subjectId);
        writer.Write("\">\r\n\t  <input type=\"hidden\" name=\"pbt_year\" id=\"pbt_year\" value=\"");
        writer.Write(pbtYear);
        writer.Write("\">\r\n\t  <input type=\"hidden\" name=\"semester\" id=\"semester\" value=\"");
        writer.Write(semester);
        WriteUTF8ResourceString(writer, 37806, 1061, true);
        // After the loop, row equals the number of listed students. It is written into the page
        // script as the checkbox count.
        writer.Write(row);
        WriteUTF8ResourceString(writer, 38867, 829, true);
        // These writes finish a URL query of pbt_year, semester, class_id, pbt_id, NOR and
        // subj_id. class_id is spliced in as the script variable class_id, not as the value from
        // this request.
        writer.Write(pbtYear);
        writer.Write("&semester=");
        writer.Write(semester);
        writer.Write("&class_id=\"+class_id+\"&pbt_id=");
        writer.Write(pbtId);
        writer.Write("&NOR=");
        writer.Write(nor);
        writer.Write("&subj_id=");
        writer.Write(subjectId);
        WriteUTF8ResourceString(writer, 39696, 1429, false);
    }
}
