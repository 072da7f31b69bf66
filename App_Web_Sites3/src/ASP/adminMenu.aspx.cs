/*
 * Renders the administration menu: a logo taken from the session and a table of links. The links
 * call script functions by name, such as changeContent with a numeric argument, usersMgr,
 * subjectMgr, sessionsMgr and the gradeReportMgr variants. Others call confirmAction with a target
 * URL and a confirmation prompt. The cfg_qbManager flag selects rows. When it is not "1", a
 * data-loading row is shown. When it is "1", a monitoring row and an exam-bank row appear instead.
 * The checks differ from nearby pages: a missing licence redirects to nolicence.aspx, and the
 * session must hold usage_right rather than lecturer_id.
 */
namespace ASP {
    
    
    /// <summary>
    /// Page handler class. It needs session state for usage_right and office_logo.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_adminmenu_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Set once the first instance has cached the string resource and file dependencies. Later
        /// constructors skip that work.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_adminmenu_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/adminMenu.aspx";
            if ((global::ASP.sites3_adminmenu_aspx.@__initialized == false)) {
                global::ASP.sites3_adminmenu_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/adminMenu.aspx";
                global::ASP.sites3_adminmenu_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_adminmenu_aspx.@__initialized = true;
            }
            // Request timeout in seconds, applied to every instance.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Automatic event wiring is off, so the render delegate is the only code that runs page
        /// logic.
        /// </summary>
        protected override bool SupportAutoEvents {
            get {
                return false;
            }
        }

        /// <summary>
        /// Typed access to the running application object. The cast requires the application class
        /// to be the Global type named here.
        /// </summary>
        protected global::Jaldelor.Global ApplicationInstance {
            get {
                return ((global::Jaldelor.Global)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// InitializeCulture runs before the render delegate is set. No child controls are created,
        /// so output comes only from that delegate.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.sites3_adminmenu_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
            // Runs before any markup. Redirect ends the response, so an unlicensed request gets
            // only the redirect.
            if ((global::Jaldelor.JaldeloriTest.cfg_hasLicence != "1")) {
                this.Response.Redirect("nolicence.aspx");
            }
            // Only usage_right is required here. A null or empty value sends the user to sto.aspx.
            if ((System.Convert.ToString(this.Session["usage_right"]) == "")) {
                this.Response.Redirect("sto.aspx");
            }
            // The head is written before the date check, so that check's failure message also
            // closes body and html.
            __w.Write("<!DOCTYPE html><html><head>");
            __w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            __w.Write("</head><body>");
            // The cookie is year/month/day with a zero-based month. A missing cookie becomes
            // "1/0/1" (1 January, year 1), which never equals today.
            string[] splitDate = System.Text.RegularExpressions.Regex.Split(this.Request.Cookies.Get("clientDate")?.Value ?? "1/0/1", "/");
            System.DateTime serverDate = System.DateTime.Today;
            if ((serverDate.CompareTo(new System.DateTime(int.Parse(splitDate[0]), (int.Parse(splitDate[1]) + 1), int.Parse(splitDate[2]))) != 0)) {
                this.Response.Write("Ngày trên máy khách khác ngày trên máy chủ.</body></html>");
                this.Response.End();
            }
            __w.Write(@"
	<input type=""hidden"" id=""AssistImplicitLogin"" value=""GreateJaldelor"">
	<center><br/><img src=""/logos/");
            // The session's office_logo is appended to /logos/ as the image path. Writing a null
            // object writes nothing, which leaves the src as "/logos/".
            __w.Write(this.Session["office_logo"]);
            __w.Write("\"/><br/>\r\n\t\t\t<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" id=\"" +
                    "AutoNumber2\" height=\"45\">\r\n");
            // The data-loading row appears only when the qbManager flag is not "1". It calls
            // changeContent with 5.
            if ((global::Jaldelor.JaldeloriTest.cfg_qbManager != "1")) {
                __w.Write("\r\n                <tr>\r\n\t\t\t\t\t  <td ><img src=\"Images/button_arrowright.gif");
                __w.Write("\"/></td>\r\n\t\t\t\t\t  <td style=\"padding-left:5px;\">\r\n\t\t\t\t\t  <a href=\"javascript:system" +
                        "Setting(5);\">Nạp dữ liệu</a>\r\n\t\t\t\t\t  </td>\r\n\t\t\t\t  </tr>\r\n    ");
            }
            // The access-cache row is written for every request, whatever the flag.
            __w.Write("\r\n\t\t\t\t  <tr>\r\n\t\t\t\t\t  <td width=\"40\"><img src=\"Images/button_arrowright.gif");
            __w.Write("\"/></td>\r\n\t\t\t\t\t  <td style=\"padding-left:5px;\">\r\n\t\t\t\t\t  <a href=\"javascript:users" +
                    "Mgr();\">Quyền truy cập (bộ nhớ đệm)</a>\r\n\t\t\t\t\t  </td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t");
            __w.Write("\r\n\t\t\t\t  ");
            // This and the next block test the same flag. When it is "1", the monitoring row and
            // the exam-bank row (changeContent with 8) both appear.
            if ((global::Jaldelor.JaldeloriTest.cfg_qbManager == "1")) {
                __w.Write("\r\n\t\t\t\t  <tr>\r\n\t\t\t\t    <td><img src=\"Images/security.gif\" width=\"20\" height=\"20\"/");
                __w.Write("></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"><a  href=\"javascript:punishmentMgr();\">Xử" +
                        " lý coi thi</a></td>\r\n\t\t\t\t  </tr>\t\r\n\t\t\t\t  ");
            }
            if ((global::Jaldelor.JaldeloriTest.cfg_qbManager == "1")) {
                __w.Write("\r\n\t\t\t\t  <tr>\r\n\t\t\t\t\t<td ><img src=\"Images/button_newtemplate.gif\" width=\"16\" height=\"20" +
                        "\"/></td>\r\n\t\t\t\t\t<td style=\"padding-left:5px;\"><a  href=\"javascript:changeContent(8);\">" +
                        "Ngân hàng đề thi</a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t  ");
            }
            // All remaining rows are written on every request. Most call a named script function.
            // The confirmAction rows pass a URL and a confirmation question, and their tools links
            // carry aScript=adminGeneral.aspx plus note and msg values that are already
            // URL-encoded. One row navigates to getsheetimageurl.aspx directly with
            // location.assign. The table ends with a labelPrint row before the closing tags.
            __w.Write("\r\n                <tr>\r\n\t\t\t\t  \t<td><img src=\"Images/button_newtemplate.gif\" width=\"16\" heigh" +
                    "t=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\">\r\n\t\t\t\t    <a href=\"javascript:lecturerRight" +
                    "s();\">Phân quyền thao tác GV</a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t    <td><img " +
                    "src=\"Images/security.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-l" +
                    "eft:5px;\">\r\n\t\t\t\t\t\t<a  href=\"javascript:changeContent(6);\">Cấp quyền truy" +
                    " cập </a>\r\n\t\t\t\t\t</td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img src=\"Image" +
                    "s/button_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-l" +
                    "eft:5px;\"><a  href=\"javascript:subjectMgr();\">Compile dữ liệu môn học</a></td>\r\n\t\t\t\t  <" +
                    "/tr>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img src=\"Images/button_arrowdown.gif\" width=\"16\" he" +
                    "ight=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"><a href=\"javascript:sessio" +
                    "nsMgr();\">Quản lý phòng thi</a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img sr" +
                    "c=\"Images/button_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"pa" +
                    "dding-left:5px;\"><a href=\"javascript:gradeReportMgr();\">Quả</a>n lý điểm số 1</td>\r\n\t" +
                    "\t\t\t  </tr>\r\n                <tr>\r\n\t\t\t\t  \t<td><img src=\"Images/button_arrowdown.gif\"" +
                    " width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"><a href=\"javas" +
                    "cript:gradeReportMgr2();\">Quản lý điểm số 2</a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t  <tr>\r\n\t" +
                    "\t\t\t  \t<td><img src=\"Images/button_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n" +
                    "\t\t\t\t    <td style=\"padding-left:5px;\"><a href=\"javascript:changeContent(10);\">Nạp dữ" +
                    " liệu điểm số</a></td>\r\n\t\t\t  </tr>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img src=\"Images/but" +
                    "ton_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:" +
                    "5px;\"><a href=\"javascript:gradeReportMgr3();\">Quản lý điểm số 3</a></td>\r\n\t\t\t\t  </tr" +
                    ">\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"><a href=\"j" +
                    "avascript:confirmAction(\'tools/dataImport/ResetExamGroup.php?aScript=adminGeneral.aspx&" +
                    "note=CO%20SO%20DU%20LIEU%20BI%20XOA%20BO%20KHI%20DUNG%20QUY%20TRINH%20NAY%2C%20THAY%20DO" +
                    "I%20SE%20BI%20HUY%20BO.&msg=THAY%20DOI%20BI%20HUY%20BO.\',\'Xóa toàn bộ thông tin các phòng " +
                    "thi trước đây?\');\">Xóa tất cả phòng thi</a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t " +
                    " \t<td><img src=\"Images/button_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t" +
                    "\t\t<td style=\"padding-left:5px;\"><a href=\"javascript:examTestMgr();\">Quản lý phòng " +
                    "thi</a> PostMidDB</td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t<tr>\r\n\t\t\t\t  \t<td><img src=\"Images/button" +
                    "_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:5p" +
                    "x;\"><a href=\"javascript:confirmAction(\'tools/dataImport/backupRollcall.php?courseyear=" +
                    "`undefined`&semester=`undefined`&aScript=adminGeneral.aspx&note=XOA%20PHONG%20THI%20TR" +
                    "UOC%20KHI%20SAO%20LUU.&msg=HI%20C%E1%BA%AC%20B%E1%BA%A2N%20CAO%20%C4%90%E1%BA%B3NG%20C%E1%BB%" +
                    "ACA%20H%E1%BB%87%20TH%E1%BB%90NG!!!\',\'Xóa hết  phòng thi cũ và sao lưu dữ liệu hiện hà" +
                    "nh?\');\">Làm mới phòng thi còn trống</a></td>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img src=\"" +
                    "Images/button_arrowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"pad" +
                    "ding-left:5px;\"><a href=\"javascript:changeContent(7);\">Kiểm tra đánh giá chất lượng câ" +
                    "u hỏi</a> </td>\r\n\t\t\t\t  </tr>\r\n\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img src=\"Images/button_arr" +
                    "owdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"><a" +
                    " href=\"javaScript:confirmAction(\'aggregation/sendmidexamgroups.aspx\',\'Gửi liên 2 và to" +
                    "àn bộ dữ liệu phòng thi đến trường.\');\">Gửi bài thi cần chấm tự luận để chấm online đế" +
                    "n trường.</a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t\t  <tr>\r\n\t\t\t\t  \t<td><img src=\"Images/button_ar" +
                    "rowdown.gif\" width=\"16\" height=\"20\"/></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"" +
                    "><a href=\"javascript:location.assign(\'/sites3/esscoringclient/getsheetimageurl.aspx\')" +
                    ";\">Nhận bài thi cần chấm lại tự luận từ trường để chấm online.</a></td>\r\n\t\t\t\t  </tr>\r\n" +
                    "\t\t\t\t<tr>\t<td></td>\r\n\t\t\t\t    <td style=\"padding-left:5px;\"><a href=\"javascript:label" +
                    "Print();\">In Lable hỗ trợ gửi bài từ ĐH Mẫu </a></td>\r\n\t\t\t\t  </tr>\r\n\t\t\t</table></cen" +
                    "ter>\r\n</body></html>");
        }
        
        #region Web Form Designer generated code
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
			// The string resource pointer is set before the control tree is built, and the file
			// dependencies are added after it.
			this.SetStringResourcePointer(global::ASP.sites3_adminmenu_aspx.@__stringResource, 0);
			this.@__BuildControlTree(this);
			this.AddWrappedFileDependencies(global::ASP.sites3_adminmenu_aspx.@__fileDependencies);
        }
		#endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 152256275;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Passes the request to the base Page pipeline, which runs FrameworkInitialize and
            // later invokes the render delegate.
            base.ProcessRequest(context);
        }
    }
}
