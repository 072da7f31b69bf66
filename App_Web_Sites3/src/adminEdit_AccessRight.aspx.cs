/*
 * Grants lecturers access to one subject. After the licence and login checks it requires a numeric
 * jubj_id. It then inserts an AccessRight row with parameters for each numeric entry of idMaGV and
 * redirects back to the grant page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Jaldelor;
using System.Text.RegularExpressions;

public partial class _adminEdit_AccessRight : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Grants each lecturer listed in idMaGV (a comma list, as adminAdd_AccessRight.aspx sends it)
    /// access to the subject jubj_id, then returns to adminAdd_AccessRight.aspx.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.End stops the request, so an unlicensed site writes only the licence text and
        // touches no data.
        if (JaldeloriTest.cfg_hasLicence != "1")
        {
            Response.Write(JaldeloriTest.licence());
            Response.Write("</body></html>");
            Response.End();
        }
        // Convert.ToString turns a missing session value into "", so a request without a login
        // also goes to sto.aspx.
        if (Convert.ToString(Session["lecturer_id"]) == "")
        {
            Response.Redirect("sto.aspx");
        }
        if (Convert.ToString(Session["usage_right"]) == "")
        {
            Response.Redirect("sto.aspx");
        }

        int number;
        string jubj_id = Request.QueryString.Get("jubj_id");
        if (jubj_id == null || !int.TryParse(jubj_id, out number))
        {
            Response.Write("Yêu cầu không hợp lệ.");
            Response.Write("</body></html>");
            Response.End();
        }

        // A missing idMaGV becomes "", which splits into one empty entry that fails TryParse, so
        // nothing is inserted. For "3,4,x,5", only 3, 4 and 5 reach the insert.
        string[] idMaGV = Regex.Split(Convert.ToString(Request.QueryString.Get("idMaGV")), ",");
        DBCommon db = new DBCommon();
        for (int i = 0; i < idMaGV.Length; i++)
        {
            if (int.TryParse(idMaGV[i], out number))
            {
                db.DoSQLWithParameters("Insert into AccessRight(subj_id, lecturer_id) Values(@subj_id, @lecturer_id)",
                    new string[] { "@subj_id", "@lecturer_id" },
                    new SqlDbType[] { SqlDbType.NVarChar, SqlDbType.NVarChar },
                    new object[] { jubj_id, idMaGV[i] });
            }
        }
        db.CloseConn();
        Response.Redirect("adminAdd_AccessRight.aspx?jubj_id=" + jubj_id);
    }
}
