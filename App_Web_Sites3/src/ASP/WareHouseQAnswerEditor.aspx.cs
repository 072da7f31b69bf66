/*
 * Lets a lecturer whose warehouse key type is "6" set the correct answers of many questions in the
 * session's warehouse at once. After the licence, login, warehouse, client-date and permission
 * checks, a submission is processed only if its jaldelor token and wh_id match the session.
 * Question codes and answers arrive as two lists joined by "#####" and are paired by position.
 * Single-choice questions take a letter from A to D, which also rearranges the stored option
 * columns, while essay questions take free text. Every render then issues a fresh token and lists
 * the lines that succeeded and the ones that failed.
 */
namespace ASP {
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    public class sites3_warehouseqanswereditor_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Set once the first instance has loaded the shared string resource and dependencies for
        /// this page type.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_warehouseqanswereditor_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/WareHouseQAnswerEditor.aspx";
            if ((global::ASP.sites3_warehouseqanswereditor_aspx.@__initialized == false)) {
                global::ASP.sites3_warehouseqanswereditor_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies = new string[1];
                dependencies[0] = "~/Sites3/WareHouseQAnswerEditor.aspx";
                global::ASP.sites3_warehouseqanswereditor_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_warehouseqanswereditor_aspx.@__initialized = true;
            }
            // The limit is in seconds. It covers a long answer list that is processed within a
            // single request.
            this.Server.ScriptTimeout = 30000000;
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Disables automatic event wiring; everything the page does happens in its render method.
        /// </summary>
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
        private void @__BuildControlTree(global::ASP.sites3_warehouseqanswereditor_aspx @__ctrl) {
            this.InitializeCulture();
            // All logic below runs during rendering because this delegate replaces the default
            // child rendering.
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }
        
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
            @__w.Write("<!DOCTYPE html><html><head>");
            
#line 1 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            @__w.Write(Jaldelor.JaldeloriTest.PageHeaders());

            
#line default
#line hidden
            // Writes the next static part of the page from the string resource; any check message
            // below is written after it.
            this.WriteUTF8ResourceString(@__w, 92029, 1026, true);
            
#line default
#line hidden
            
#line 2 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            
            
#line default
#line hidden
            
#line 2 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            // Both the licence flag and the question-bank manager flag must be "1", otherwise the
            // licence text is shown and the request ends.
            if (Jaldelor.JaldeloriTest.cfg_hasLicence != "1" || Jaldelor.JaldeloriTest.cfg_qbManager != "1") {
                
#line default
#line hidden
            
#line 3 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
                Response.Write(Jaldelor.JaldeloriTest.licence());
                Response.Write("</body></html>");
                Response.End();
                
#line default
#line hidden
            
#line 7 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            }


#line default
#line hidden
            
#line 8 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            
            
#line default
#line hidden
            
#line 8 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            // Convert.ToString maps a missing lecturer_id to "", so users who are not logged in
            // are redirected to sto.aspx.
            if (Convert.ToString(Session["lecturer_id"]) == "") {
                Response.Redirect("sto.aspx");
            }
            
#line default
#line hidden
            
#line 10 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            
            
#line default
#line hidden
            
#line 10 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            // Only a missing wh_id is rejected here; the value later limits every question lookup
            // to this warehouse.
            if (Session["wh_id"] == null) { 
                Response.Write("Yêu cầu không hợp lệ.</body></html>");
                Response.End();
            }
 			
#line default
#line hidden
            
#line 12 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            
            
#line default
#line hidden
            
#line 12 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            // The cookie is year/month/day with a zero-based month, so a middle part of 0 means
            // month 1. A missing cookie yields the first day of year 1 and always fails the
            // comparison, and unparsable or impossible parts throw.
            string[] ClientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
 			if (System.DateTime.Today.CompareTo(new DateTime(Int32.Parse(ClientDate[0]), Int32.Parse(ClientDate[1]) + 1, Int32.Parse(ClientDate[2]))) != 0) {
                Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
                Response.End();
            }
 			
#line default
#line hidden
            
#line 15 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            
            
#line default
#line hidden
            
#line 15 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            // Only warehouse key type "6" may edit answers. A missing wh_key_type throws on
            // ToString instead of showing this message.
            if (Session["wh_key_type"].ToString() != "6") {
                Response.Write("<br/>&nbsp; Thầy/cô không có quyền truy cập chức năng này.</body></html>");
                Response.End();
            }
 			
#line default
#line hidden
            
#line 18 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            
            
#line default
#line hidden
            
#line 18 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            // Each list collects lines of the form "code answer\n", which are shown at the end of
            // the page.
            string successedList = "";
            string failedList = "";
            
            Jaldelor.DBCommon dbcomm = new Jaldelor.DBCommon();
            System.Data.DataTable rs = null;
            System.Data.DataTable rs_solution = null;

            // Holds the previous letter of the current single-choice question; it decides which
            // column swap is undone.
            string oldSolution = "";

            
            // The submission is acted on only when the jaldelor token in the query string equals
            // the one in the session and the submitted wh_id equals the session's. A stale link,
            // or a request for another warehouse, just shows the form again.
            if (Request.QueryString.Get("jaldelor") != null && Session["jaldelor"] != null && Request.QueryString.Get("jaldelor").CompareTo(Session["jaldelor"].ToString()) == 0 && Request.QueryString.Get("wh_id") == Session["wh_id"].ToString())
            {
                // Codes and answers are paired by index: question_code_list "Q1#####Q2" with
                // question_solution_list "b#####C" gives Q1 the answer B and Q2 the answer C.
                // Extra entries in the longer list are ignored, and a missing list parameter makes
                // Regex.Split throw.
                string[] question_code_arr = Regex.Split(Request.QueryString.Get("question_code_list"), "#####");
                string[] question_solution_arr = Regex.Split(Request.QueryString.Get("question_solution_list"), "#####");

                for (int i = 0; i < question_code_arr.Length && i < question_solution_arr.Length; i++)
                {
                    question_code_arr[i] = question_code_arr[i].Trim();
                    question_solution_arr[i] = question_solution_arr[i].Trim();

                    // Blank codes, such as those left by a trailing separator, are skipped and
                    // appear in neither list.
                    if (question_code_arr[i] != "")
                    {
                        // Only an unlocked question with this code in the session's warehouse is
                        // found; otherwise the line is listed as failed.
                        rs = dbcomm.OpenRS("select * from Question where  question_code = '" + question_code_arr[i].Replace("'", "''")
                                + "' and question_locked = '0' and wh_id = '" + Session["wh_id"].ToString().Replace("'", "''") + "'");
                        if (rs.Rows.Count == 0)
                        {
                            failedList = failedList + question_code_arr[i] + " " + question_solution_arr[i] + "\n";
                        }
                        else
                        {
                            if (rs.Rows[0]["question_type"].ToString() == "QT_ONEFOURTH")
                            {
                            	// Answers are compared in upper case, so "b" is accepted and
                            	// stored as "B"; anything outside A to D is listed as failed.
                            	question_solution_arr[i] = question_solution_arr[i].ToUpper();
                                if (question_solution_arr[i] == "A" || question_solution_arr[i] == "B" || question_solution_arr[i] == "C"
                                    || question_solution_arr[i] == "D")
                                {
                                    successedList = successedList + question_code_arr[i] + " " + question_solution_arr[i] + "\n";

                                    // QuestionSolution keeps the chosen letter, and its previous
                                    // value is needed to undo the earlier rearrangement.
                                    rs_solution = dbcomm.OpenRS("select question_solution from QuestionSolution where question_id = '"
                                                + rs.Rows[0]["question_id"].ToString() + "'");
                                    if (rs_solution.Rows.Count > 0)
                                    {
                                        oldSolution = rs_solution.Rows[0]["question_solution"].ToString();

                                        dbcomm.DoSQL("update QuestionSolution set question_solution = '" + question_solution_arr[i] + "' where question_id = '"
                                                + rs.Rows[0]["question_id"].ToString() + "'");
                                    }
                                    else
                                    {
                                        // A question with no stored letter is treated as answering
                                        // A, so no swap is undone.
                                        oldSolution = "A";
                                        dbcomm.DoSQL("insert into QuestionSolution(question_id, question_solution, wh_id, question_code) values('"
                                                + rs.Rows[0]["question_id"].ToString()
                                                + "', '" + question_solution_arr[i] + "' , '" + Request.QueryString.Get("wh_id").Replace("'", "''") + "', N'" + question_code_arr[i].Replace("'", "''") + "')");
                                    }
                                    rs_solution.Clear();
                                    rs_solution.Dispose();

                                    // The swaps treat question_solution and question_mix1 to
                                    // question_mix3 as the four stored options: letter A means no
                                    // swap, and B, C or D means question_solution was exchanged
                                    // with mix1, mix2 or mix3. An SQL UPDATE reads old values on
                                    // its right side, so each statement is an exact swap. Moving
                                    // from B to C first swaps with mix1 to restore the A layout,
                                    // then swaps with mix2.
                                    if (oldSolution == "B")
                                        dbcomm.DoSQL("update Question set question_solution = question_mix1, question_mix1 = question_solution where question_id = "
                                            + rs.Rows[0]["question_id"]);
                                    else if (oldSolution == "C")
                                        dbcomm.DoSQL("update Question set question_solution = question_mix2, question_mix2 = question_solution where question_id = "
                                            + rs.Rows[0]["question_id"]);
                                    else if (oldSolution == "D")
                                        dbcomm.DoSQL("update Question set question_solution = question_mix3, question_mix3 = question_solution where question_id = "
                                            + rs.Rows[0]["question_id"]);


                                    // Applies the new letter to the restored layout; A leaves it
                                    // as it is.
                                    if (question_solution_arr[i] == "B")
                                        dbcomm.DoSQL("update Question set question_solution = question_mix1, question_mix1 = question_solution where question_id = "
                                            + rs.Rows[0]["question_id"]);
                                    else if (question_solution_arr[i] == "C")
                                        dbcomm.DoSQL("update Question set question_solution = question_mix2, question_mix2 = question_solution where question_id = "
                                            + rs.Rows[0]["question_id"]);
                                    else if (question_solution_arr[i] == "D")
                                        dbcomm.DoSQL("update Question set question_solution = question_mix3, question_mix3 = question_solution where question_id = "
                                            + rs.Rows[0]["question_id"]);

                                }
                                else
                                {
                                    failedList = failedList + question_code_arr[i] + " " + question_solution_arr[i] + "\n";
                                }
                            }
                            else if (rs.Rows[0]["question_type"].ToString() == "QT_THESIS")
                            {
                                // Essay answers are stored as text on the question and in
                                // QuestionSolution, with no letter check.
                                successedList = successedList + question_code_arr[i] + " " + question_solution_arr[i] + "\n";

                                dbcomm.DoSQL("update Question set question_solution = N'" + question_solution_arr[i].Replace("'", "''") + "' where question_id = " + rs.Rows[0]["question_id"]);

                                // When this update returns 0, no QuestionSolution row was changed,
                                // so a new row is inserted instead.
                                if (dbcomm.DoSQL("update QuestionSolution set question_solution = N'" + question_solution_arr[i].Replace("'", "''") + "' where question_id = " + rs.Rows[0]["question_id"].ToString()) == 0)
                                {
                                    dbcomm.DoSQL("insert into QuestionSolution(question_id, question_solution, wh_id, question_code) values("
                                            + rs.Rows[0]["question_id"].ToString()
                                            + ", N'" + question_solution_arr[i].Replace("'", "''") + "' , '" + Request.QueryString.Get("wh_id").Replace("'", "''") + "', N'" + question_code_arr[i].Replace("'", "''") + "')");
                                }
                            }
                            else
                            {
                                // Any question type other than QT_ONEFOURTH and QT_THESIS is
                                // listed as failed and left unchanged.
                                failedList = failedList + question_code_arr[i] + " " + question_solution_arr[i] + "\n";
                            }
                        }
                        // Releases this lookup's table before the next code reuses rs.
                        rs.Clear();
                        rs.Dispose();
                    }
                }
            }

            // The warehouse alias goes into the heading; an unknown wh_id gives an empty alias.
            rs = dbcomm.OpenRS("select wh_alias from WareHouse where wh_id = '" + Session["wh_id"].ToString().Replace("'", "''") + "'");
            string wh_alias = rs.Rows.Count > 0 ? rs.Rows[0]["wh_alias"].ToString() : "";
            rs.Clear();
            rs.Dispose();

            // The connection is closed before the token and the page markup are produced.
            dbcomm.CloseConn();
            // Four random bytes become an unsigned integer taken modulo 1000000, giving a token
            // from 0 to 999999; bytes that read as 1234567 give "234567". Because every render
            // replaces the session token, a form's token matches for one submission only.
            byte[] tokenBytes = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider()) {
                generator.GetBytes(tokenBytes);
            }
            Session["jaldelor"] = (BitConverter.ToUInt32(tokenBytes, 0) % 1000000).ToString();

             
#line default
#line hidden
            // The form sets neither method nor action, so by HTML defaults it submits by GET to
            // this page, which is why the handler above reads the query string.
            @__w.Write("\r\n\t    <form id=\"form1\">\r\n\t        <input type=\"hidden\" name=\"jaldelor\" value=\"");
            
#line 110 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            @__w.Write(Session["jaldelor"]);
            
#line default
#line hidden
            @__w.Write("\" />\r\n\t        <input type=\"hidden\" name=\"wh_id\" value=\"");
            
#line 111 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            @__w.Write(Session["wh_id"]);
            
#line default
#line hidden
            @__w.Write("\" />\r\n\t        <input type=\"hidden\" name=\"question_code_list\" id=\"question_code_list\" value=\"\" />\r\n\t        <input type=\"hidden\" name=\"question_solution_list\" id=\"question_solution_list\" value=\"\" />\r\n\r\n\t\t    <h3>Nhập đáp án câu hỏi cho kho ");
            
#line 114 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            @__w.Write(wh_alias);
            
#line default
#line hidden
            this.WriteUTF8ResourceString(@__w, 93055, 600, false);
            
#line 132 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
             // The success box appears only when at least one answer was saved, and its text is
             // HTML-encoded before it goes into the textarea.
             if (successedList != "") { 
            
#line default
#line hidden
            @__w.Write("\r\n\t\t\t<b>Đã cập nhật thành công đáp án  cho các câu hỏi dưới đây:</b><br />\r\n\t\t\t<textarea cols=\"70\" rows=\"8\" readonly=\"readonly\" style=\"background-color:Gray;\">");
            
#line 134 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            @__w.Write(HttpUtility.HtmlEncode(successedList));
            
#line default
#line hidden
            @__w.Write("</textarea>\r\n\t\t\t");
            
#line 135 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
             } 
            
#line default
#line hidden
            @__w.Write("\r\n\t\t\t<br />\r\n\t\t\t");
            
#line 137 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
             // The explanation appears only when something failed, but the textarea below is
             // always written and holds the failed lines so they can be edited and sent again.
             if (failedList != "") { 
            
#line default
#line hidden
            @__w.Write("<b>Không thể cập nhật đáp án cho các câu hỏi dưới đây do câu hỏi không tồn tại, hoặc không ở kho này, hoặc đã bị khóa.</b><br/>");
            
#line 137 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
             } 
            
#line default
#line hidden
            @__w.Write("\r\n\t\t\t<textarea cols=\"100\" rows=\"10\" id=\"questionlist\">");
            
#line 138 "Q:\\obriNex\\localserver\\htdocs\\Sites3\\WareHouseQAnswerEditor.aspx"
            @__w.Write(HttpUtility.HtmlEncode(failedList));
            
#line default
#line hidden
            // The accept button calls the client function DoAddNewAnswers.
            @__w.Write("</textarea><br />\r\n\t\t\t\r\n\t\t\t<input type=\"button\" value=\" Chấp nhận \" onclick=\"javascript:DoAddNewAnswers();\"   class=\"btn\" />");
            @__w.Write("\r\t    </form>\r\n </body></html>");
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The resource pointer is set before the control tree is built, since the render
            // method reads its static blocks from it.
            this.SetStringResourcePointer(global::ASP.sites3_warehouseqanswereditor_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.sites3_warehouseqanswereditor_aspx.@__fileDependencies);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 1074487369;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(System.Web.HttpContext context) {
            // Passes the request to the base Page pipeline, which ends up calling the render
            // delegate.
            base.ProcessRequest(context);
        }
    }
}
