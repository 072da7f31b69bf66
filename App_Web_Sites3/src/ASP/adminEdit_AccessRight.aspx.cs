/*
 * Renders a bare HTML shell for the access-right edit page through a render delegate, on top of
 * the page class it derives from, _adminEdit_AccessRight. The only check in this render method
 * compares the date from a clientDate cookie with the server's date. When they differ, it writes a
 * message and ends the response. Unlike the other pages shown, it makes no licence or session test
 * here. Static fields hold the string resource and the two file dependencies; the first
 * constructor fills them and every instance shares them.
 */
namespace ASP {
	using System;
	using System.CodeDom.Compiler;
	using System.Web;
	using System.Web.Caching;
	using System.Web.Compilation;
	using System.Web.Configuration;
	using System.Web.Security;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.Handlers;
	using System.Web.Profile;
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;

		[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	public class sites3_adminedit_accessright_aspx : _adminEdit_AccessRight, System.Web.IHttpHandler {
		
				/// <summary>
				/// Guards the one-time load of the shared static fields below.
				/// </summary>
				private static bool @__initialized;
		
				private static object @__stringResource;
		
				private static object @__fileDependencies;
		
				[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public sites3_adminedit_accessright_aspx() {
						string[] dependencies;
			this.AppRelativeVirtualPath = "~/Sites3/adminEdit_AccessRight.aspx";
			if ((ASP.sites3_adminedit_accessright_aspx.@__initialized == false)) {
				ASP.sites3_adminedit_accessright_aspx.@__stringResource = this.ReadStringResource();
				// Both the markup file and its code file are registered as dependencies, so a
				// change to either invalidates the compiled page.
				dependencies = new string [2];
				dependencies[0] = "~/Sites3/adminEdit_AccessRight.aspx";
				dependencies[1] = "~/Sites3/adminEdit_AccessRight.aspx.cs";
				ASP.sites3_adminedit_accessright_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
				ASP.sites3_adminedit_accessright_aspx.@__initialized = true;
			}
			// ScriptTimeout is in seconds, so this effectively removes the request time limit.
			this.Server.ScriptTimeout = 30000000;
		}
		
				[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private void @__BuildControlTree(ASP.sites3_adminedit_accessright_aspx @__ctrl) {
			this.InitializeCulture();
			@__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
		}
		
		private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {
			@__w.Write("\r\n<html><head>\r\n  <meta http-equiv=\"content-type\" content=\"text/html;charse" +
					"t=UTF-8\" />\r\n</head>\r\n<body>");

    string[] clientDate;
    // The month in the cookie is zero-based, hence the +1. A missing cookie falls back to 1/0/1,
    // which gives DateTime.MinValue's date and always fails the comparison.
    clientDate = System.Text.RegularExpressions.Regex.Split(Request.Cookies["clientDate"]?.Value ?? "1/0/1", "/");
    // Malformed cookie text, such as a missing part, a non-numeric part or an invalid day, throws
    // here instead of reaching the message.
    if (DateTime.Today.CompareTo(new DateTime(int.Parse(clientDate[0]), int.Parse(clientDate[1]) + 1, int.Parse(clientDate[2]))) != 0)
    {
        // The message goes straight to Response, bypassing the render writer, and Response.End
        // then stops the page before the closing tags below are written.
        Response.Write("NgÃ\u00A0y trÃªn mÃ¡y khÃ¡ch khÃ¡c ngÃ\u00A0y trÃªn mÃ¡y chá»§.</body></html>");
        Response.End();
    }
    

			// Reached only when the cookie date equals the server's date.
			@__w.Write("</body></html>");

}

		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			// Setting the resource pointer before building the control tree lets the render
			// delegate read the shared resource.
			this.SetStringResourcePointer(ASP.sites3_adminedit_accessright_aspx.@__stringResource, 0);
			@__BuildControlTree(this);
			this.AddWrappedFileDependencies(ASP.sites3_adminedit_accessright_aspx.@__fileDependencies);
		}
		
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override int GetTypeHashCode() {
			return 909526700;
		}
		
				[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override void ProcessRequest(System.Web.HttpContext context) {
			base.ProcessRequest(context);
		}
	}
}
