/*
 * Renders a toolbar with two buttons that go to Menu4TQT.aspx and Menu4TQTCreate.aspx for the
 * subject given in pSubjectID. Unlike pages that check first, this one writes the head (table
 * styles and two navigation scripts) and the opening body before running its licence, session,
 * date and query checks. Each failed check therefore writes its message and then closing body and
 * html tags before Response.End. The render delegate registered by __BuildControlTree in
 * FrameworkInitialize does all of this. The constructor fills the static resource and dependency
 * caches on first use.
 */
namespace ASP {
    
    
    /// <summary>
    /// Page handler class. IRequiresSessionState lets the render code read lecturer_id from
    /// Session.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class sites3_menu4tqtlist_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
        
        /// <summary>
        /// Guards the one-time fill of the two statics below. It becomes true only after both have
        /// been assigned.
        /// </summary>
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sites3_menu4tqtlist_aspx() {
            this.AppRelativeVirtualPath = "~/Sites3/Menu4TQTList.aspx";
            if ((global::ASP.sites3_menu4tqtlist_aspx.@__initialized == false)) {
                global::ASP.sites3_menu4tqtlist_aspx.@__stringResource = this.ReadStringResource();
                string[] dependencies;
                dependencies = new string[1];
                dependencies[0] = "~/Sites3/Menu4TQTList.aspx";
                global::ASP.sites3_menu4tqtlist_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.sites3_menu4tqtlist_aspx.@__initialized = true;
            }
            // Sets the request timeout in seconds for each instance.
            this.Server.ScriptTimeout = 30000000;
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// False disables automatic event wiring, leaving the render delegate as the only entry
        /// point.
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

        /// <summary>
        /// InitializeCulture runs before the render delegate is registered. No child controls are
        /// built, so rendering consists only of the delegate.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.sites3_menu4tqtlist_aspx __ctrl) {
            this.InitializeCulture();
            __ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.@__Render__control1));
        }

        private void @__Render__control1(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
            __w.Write(@"<!DOCTYPE html>
<html>
<head>
");
            // goBack and createTQTemplate both navigate with location.assign, passing the subject
            // id through as pSubjectID.
            __w.Write(@"
<style>
	.fl-table {
		    border-radius: 5px;
		    font-size: 12px;
		    font-weight: normal;
		    border: none;
		    border-collapse: collapse;
		    width: 100%;
		    max-width: 100%;
		    white-space: nowrap;
		    background-color: white;
		}

		.fl-table td, .fl-table th {
		    text-align: center;
		    padding: 4px;
		}

		.fl-table td {
		    border-right: 0px solid #f8f8f8;
		    border-left: 0px solid #f8f8f8;
		    font-size: 12px;
		}

		.fl-table thead th {
		    text-align:center;
		    color: #ffffff;
		    background: #72B9EA;
		}


		.fl-table thead th:nth-child(odd) {
		    color: #ffffff;
		    background: #72B9EA;
		}


		.fl-table tr:nth-child(even) {
		    background: #F8F8F8;
		}
</style>
<script language=""javascript"">
	function goBack(subject_id){
		location.assign(""Menu4TQT.aspx?pSubjectID="" + subject_id );
	}

	function createTQTemplate(subject_id) {
		location.assign(""Menu4TQTCreate.aspx?pSubjectID="" + subject_id );
	}
</script>

<title> Đề thi mẫu </title>
</head>
<body style=""padding-left:20px;"" >
");
            // By this point the head and opening body have already been written, so the licence
            // text is followed by the closing tags before the response ends.
            if ((global::Jaldelor.JaldeloriTest.cfg_hasLicence != "1")) {
                this.Response.Write(global::Jaldelor.JaldeloriTest.licence());
                this.Response.Write("</body></html>");
                this.Response.End();
            }
            // A null or empty lecturer_id sends the user to sto.aspx. Redirect ends the response.
            if ((System.Convert.ToString(this.Session["lecturer_id"]) == "")) {
                this.Response.Redirect("sto.aspx");
            }
            // The cookie month is zero-based and is incremented before building the date. A
            // missing cookie falls back to "1/0/1" (1 January, year 1), which never matches today,
            // so the mismatch message is written.
            string[] splitDate = System.Text.RegularExpressions.Regex.Split(this.Request.Cookies.Get("clientDate")?.Value ?? "1/0/1", "/");
            System.DateTime serverDate = System.DateTime.Today;
            if ((serverDate.CompareTo(new System.DateTime(int.Parse(splitDate[0]), (int.Parse(splitDate[1]) + 1), int.Parse(splitDate[2]))) != 0)) {
                this.Response.Write("Ngày trên máy khách khác ngày trên máy chủ.");
                this.Response.Write("</body></html>");
                this.Response.End();
            }
            int intNum;
            // Only pSubjectID is required here. A null or non-integer value ends the request with
            // the invalid-request message.
            if (((this.Request.QueryString.Get("pSubjectID") == null) 
                        || (int.TryParse(this.Request.QueryString.Get("pSubjectID"), out intNum) == false))) {
                this.Response.Write("Yêu cầu không hợp lệ.");
                this.Response.Write("</body></html>");
                this.Response.End();
            }
            // Read after validation, so it is an integer string when written into both onClick
            // handlers below.
            string pSubjectID = this.Request.QueryString.Get("pSubjectID");
            __w.Write(@"
	<div style=""background-color:#CCE4FF; padding-top:2px; padding-bottom:2px;"">
		<input type=""button"" name=""ManageTQTemplate"" onClick=""javascript:goBack(");
            // Becomes the argument of goBack, which returns to Menu4TQT.aspx for the same subject.
            __w.Write(pSubjectID);
            __w.Write(@");"" 
			value="" <<< "" title=""Quay lại danh sách đề thi""  class=""btn btn-xs btn-info"" />
		<input type=""button"" name=""CreateTQCommand"" onClick=""javascript:createTQTemplate(");
            // The same id is passed to createTQTemplate, which opens Menu4TQTCreate.aspx.
            __w.Write(pSubjectID);
            __w.Write(@");""
			value="" Tạo đề thi mẫu "" class=""btn btn-xs btn-info""/>
	</div>
	
</body></html>");
        }
        
        #region Web Form Designer generated code
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
			// The string resource pointer is set before the control tree is built, and file
			// dependencies are added afterwards.
			this.SetStringResourcePointer(global::ASP.sites3_menu4tqtlist_aspx.@__stringResource, 0);
			this.@__BuildControlTree(this);
			this.AddWrappedFileDependencies(global::ASP.sites3_menu4tqtlist_aspx.@__fileDependencies);
        }
		#endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return 369184611;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            // Defers to the base Page pipeline, which runs FrameworkInitialize and later the
            // render delegate.
            base.ProcessRequest(context);
        }
    }
}
