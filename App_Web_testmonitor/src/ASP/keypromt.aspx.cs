/*
 * Serves the page at ~/testmonitor/keypromt.aspx by writing its HTML directly through a render
 * delegate instead of child controls. The constructor loads the string resource and file
 * dependencies into static fields once per type. FrameworkInitialize then hands these to the page
 * and registers the render method. Rendering writes the head and the opening body tag, then checks
 * the licence setting, and finally writes the stored markup. If the licence flag is not "1", the
 * licence text is written and the response ends before the stored markup.
 */
namespace ASP {
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class testmonitor_keypromt_aspx : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler {
        
        private static bool @__initialized;
        
        private static object @__stringResource;
        
        private static object @__fileDependencies;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public testmonitor_keypromt_aspx() {
            string[] dependencies;
            this.AppRelativeVirtualPath = "~/testmonitor/keypromt.aspx";
            // The static fields are filled only on the first construction, and later instances
            // reuse the same resource and dependency objects.
            if ((global::ASP.testmonitor_keypromt_aspx.@__initialized == false)) {
                global::ASP.testmonitor_keypromt_aspx.@__stringResource = this.ReadStringResource();
                dependencies = new string[1];
                dependencies[0] = "~/testmonitor/keypromt.aspx";
                global::ASP.testmonitor_keypromt_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
                global::ASP.testmonitor_keypromt_aspx.@__initialized = true;
            }
            // This runs on every construction, so each request handled by a new instance gets this
            // timeout.
            this.Server.ScriptTimeout = 30000000;
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returning false means handlers such as Page_Load are not wired up automatically by name.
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
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.testmonitor_keypromt_aspx @__ctrl) {
            this.InitializeCulture();
            @__ctrl.SetRenderMethodDelegate(new System.Web.UI.RenderMethod(this.@__Render__control1));
        }
        
        private void @__Render__control1(System.Web.UI.HtmlTextWriter @__w, System.Web.UI.Control parameterContainer) {

            @__w.Write("<!DOCTYPE html><html><head>");
            @__w.Write(Jaldelor.JaldeloriTest.PageHeaders());
            @__w.Write("</head><body style=\"padding-left:20px; background-color:Navy;\">");
            // Any value other than the string "1", including null, takes this branch.
            if ((Jaldelor.JaldeloriTest.cfg_hasLicence != "1")) {
                Response.Write(Jaldelor.JaldeloriTest.licence());
                Response.Write("</body></html>");
                // Ending the response here means the resource write below is not reached when the
                // licence text is shown.
                Response.End();
            }
            // Writes 1216 bytes starting at offset 0 of the resource set by
            // SetStringResourcePointer in FrameworkInitialize.
            this.WriteUTF8ResourceString(@__w, 0, 1216, false);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The resource pointer must be set before rendering, because the render method reads
            // the page markup from it.
            this.SetStringResourcePointer(global::ASP.testmonitor_keypromt_aspx.@__stringResource, 0);
            this.@__BuildControlTree(this);
            this.AddWrappedFileDependencies(global::ASP.testmonitor_keypromt_aspx.@__fileDependencies);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetTypeHashCode() {
            return -1252864441;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void ProcessRequest(global::System.Web.HttpContext context) {
            base.ProcessRequest(context);
        }
    }
}
