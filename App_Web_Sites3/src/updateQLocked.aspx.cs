/*
 * Sets the locked flag of a single question or of a whole question group, then redirects back to
 * QuestionList.aspx. A question_id in the query selects the question branch. Otherwise the group
 * id held in session is used, and the group and all its questions get the same value.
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

public partial class sites3_updateqlocked_aspx : System.Web.UI.Page
{
    protected override void Render(HtmlTextWriter writer)
    {
        // Requires the question-bank manager option as well as the licence.
        if (JaldeloriTest.cfg_hasLicence != "1" || JaldeloriTest.cfg_qbManager != "1")
        {
            Response.Write(JaldeloriTest.licence());
            Response.End();
        }
        if (Convert.ToString(Session["usage_right"]) == "")
        {
            Response.Redirect("sto.aspx");
        }

        string[] clientDate = Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
        DateTime today = DateTime.Today;
        if (today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2]))) != 0)
        {
            Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
            Response.End();
        }

        string lockedValue = SqlInt(Request.QueryString.Get("val"));
        string questionId = SqlInt(Request.QueryString.Get("question_id"));
        string xOffset = Request.QueryString.Get("xoffset");
        string yOffset = Request.QueryString.Get("yoffset");
        DBCommon db = new DBCommon();

        // A question_id that is present, non-empty and not "0" picks this branch even if it is not
        // numeric. In that case questionId is NULL, and WHERE question_id = NULL updates no row.
        if (Request.QueryString.Get("question_id") != null && Request.QueryString.Get("question_id") != "" && Request.QueryString.Get("question_id") != "0")
        {
            db.DoSQL("UPDATE Question SET question_locked = " + lockedValue + " WHERE question_id = " + questionId);
        }
        else if (int.Parse(Session["qgroup_id"].ToString()) > 0)
        {
            // Reached only when the session group id parses to more than zero. A missing qgroup_id
            // entry throws on ToString, and a non-numeric one throws in int.Parse.
            db.DoSQL("UPDATE QGroup SET qgroup_locked = " + lockedValue + " WHERE qgroup_id = " + Session["qgroup_id"]);
            // The questions of the group receive the same lock value as the group itself.
            db.DoSQL("UPDATE Question SET question_locked = " + lockedValue + " WHERE qgroup_id = " + Session["qgroup_id"]);
        }
        db.CloseConn();

        // xoffset and yoffset are passed back unchanged, along with the session group id.
        Response.Redirect("QuestionList.aspx?pQGroupID=" + Session["qgroup_id"] + "&xoffset=" + xOffset + "&yoffset=" + yOffset);
    }

    /// <summary>
    /// Returns the parsed integer as text, or NULL when the value is missing or not an int: a val
    /// of "1" stores 1, and a val of "x" stores NULL.
    /// </summary>
    private static string SqlInt(string value)
    {
        int number;
        return int.TryParse(value, out number) ? number.ToString() : "NULL";
    }
}
