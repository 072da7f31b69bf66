/*
 * Applies one change to a paper-based test, chosen by the Option query value, then redirects to
 * POTestStart.aspx for the same year, semester and subject. Render runs the licence, session and
 * client-date checks, then runs at most one branch through a DBCommon connection, closes that
 * connection and redirects. An absent or unknown Option changes nothing. Numeric query values
 * reach the SQL through SqlInt, and the description reaches it through DB_SafeInput.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jaldelor;
using System.Text.RegularExpressions;

public partial class sites3_potestall_pbt_aspx : System.Web.UI.Page
{
    protected override void Render(HtmlTextWriter writer)
    {
        if (JaldeloriTest.cfg_hasLicence != "1")
        {
            Response.Write(JaldeloriTest.licence());
            Response.Write("</body></html>");
            Response.End();
        }
        if (Convert.ToString(Session["lecturer_id"]) == "")
        {
            Response.Redirect("sto.aspx");
        }
        if (Convert.ToString(Session["usage_right"]) == "")
        {
            Response.Redirect("sto.aspx");
        }

        // As on the other pages, the cookie month is zero-based, so one is added before the date
        // is compared with today's server date.
        string[] clientDate = Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
        DateTime today = DateTime.Today;
        if (today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2]))) != 0)
        {
            Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
            Response.Write("</body></html>");
            Response.End();
        }

        DBCommon db = new DBCommon();
        // Option is compared case-sensitively, so "add" matches no branch and only the redirect
        // happens.
        if (Request.QueryString.Get("Option") == "Add")
        {
            // A new test starts with pbt_NOR 1 and pbt_online 1; the description is sent as an N''
            // Unicode literal.
            db.DoSQL("Insert into PaperBasedTest(subj_id, pbt_description, pbt_NOR, pbt_year, pbt_semester, pbt_online) Values("
                + SqlInt(Request.QueryString.Get("subj_id")) + ", N'"
                + JaldeloriTest.DB_SafeInput(Request.QueryString.Get("mieuta")) + "', 1, "
                + SqlInt(Request.QueryString.Get("pbt_year")) + ", "
                + SqlInt(Request.QueryString.Get("semester")) + ", 1)");
        }
        else if (Request.QueryString.Get("Option") == "Edit")
        {
            db.DoSQL("Update PaperBasedTest Set pbt_description = N'"
                + JaldeloriTest.DB_SafeInput(Request.QueryString.Get("mieuta"))
                + "', pbt_year=" + SqlInt(Request.QueryString.Get("pbt_year"))
                + ", pbt_semester=" + SqlInt(Request.QueryString.Get("semester"))
                + " Where pbt_id=" + SqlInt(Request.QueryString.Get("pbt_id")));
        }
        else if (Request.QueryString.Get("Option") == "Delete")
        {
            // Tester rows are deleted first, so no PBT_Tester row is left for the test removed
            // next.
            db.DoSQL("Delete from PBT_Tester Where pbt_id = " + SqlInt(Request.QueryString.Get("pbt_id")));
            db.DoSQL("Delete from PaperBasedTest Where  pbt_id = " + SqlInt(Request.QueryString.Get("pbt_id")));
        }
        else if (Request.QueryString.Get("Option") == "Locked")
        {
            db.DoSQL("Update PaperBasedTest set pbt_locked=1 where  pbt_id=" + SqlInt(Request.QueryString.Get("pbt_id")));
        }
        else if (Request.QueryString.Get("Option") == "UnLocked")
        {
            // UnLocked also clears pbt_registerAllowed, while Locked sets only pbt_locked.
            db.DoSQL("update PaperBasedTest set pbt_registerAllowed = 0, pbt_locked = 0 where pbt_id=" + SqlInt(Request.QueryString.Get("pbt_id")));
        }
        else if (Request.QueryString.Get("Option") == "UnFree")
        {
            db.DoSQL("update PaperBasedTest set pbt_free = 0 where pbt_id=" + SqlInt(Request.QueryString.Get("pbt_id")));
        }
        else if (Request.QueryString.Get("Option") == "Free")
        {
            // Free sets three flags together: free, locked, and registration closed.
            db.DoSQL("update PaperBasedTest set pbt_free = 1, pbt_registerAllowed = 0, pbt_locked = 1 where pbt_id=" + SqlInt(Request.QueryString.Get("pbt_id")));
        }
        db.CloseConn();

        // The redirect reuses the raw query strings, not the SqlInt output, and Response.Redirect
        // ends the request.
        Response.Redirect("POTestStart.aspx?pbt_year=" + Request.QueryString.Get("pbt_year")
            + "&semester=" + Request.QueryString.Get("semester")
            + "&Subj_ID=" + Request.QueryString.Get("subj_id"));
    }

    /// <summary>
    /// Maps a query value to SQL text: "42" gives "42", while null, "" or "abc" give NULL, so bad
    /// input turns into a NULL in the statement instead of breaking its syntax.
    /// </summary>
    private static string SqlInt(string value)
    {
        int number;
        return int.TryParse(value, out number) ? number.ToString() : "NULL";
    }
}
