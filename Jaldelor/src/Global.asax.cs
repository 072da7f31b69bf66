/*
 * At application start, reads the serial number of the C: volume through the Win32
 * GetVolumeInformation call and uses it to set the shared licence flag in JaldeloriTest. It also
 * stores the serial in application state. Each new session gets empty or default string values for
 * its login and selection keys. The other application and request handlers are empty.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Runtime.InteropServices;

namespace Jaldelor
{
    /// <summary>
    /// Application Administration Request Handler
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        private System.ComponentModel.IContainer components;

        // Import the GetVolumeInformation dll method
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto)]
        private static extern bool GetVolumeInformation(
            string Volume,
            StringBuilder VolumeName,
            uint VolumeNameSize,
            out uint SerialNumber,
            out uint SerialNumberLength,
            out uint flags,
            StringBuilder fs,
            uint fs_size);

        public Global()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the licence flag to "1" when the call succeeds and the decimal serial appears
        /// anywhere in cfg_serialNum, or when today is not later than a fixed cutoff date, and to
        /// "0" otherwise. The serial is saved in Application["serialNum"] even when the call
        /// reports failure.
        /// </summary>
        protected void Application_Start(Object sender, EventArgs e)
        {
            uint serialNum;
            uint serialNumLength;
            uint flags;
            StringBuilder volname = new StringBuilder(256);
            StringBuilder fsname = new StringBuilder(256);

            // Invoke the unmanaged method
            bool retval = GetVolumeInformation(
                "C:\\",
                volname,
                (uint)volname.Capacity - 1,
                out serialNum,
                out serialNumLength,
                out flags,
                fsname,
                (uint)fsname.Capacity - 1);

            JaldeloriTest.cfg_hasLicence =
                (((retval) && (JaldeloriTest.cfg_serialNum.IndexOf(serialNum.ToString()) >= 0)) || 
                (DateTime.Compare(DateTime.Today, new DateTime(2016,6,30)) <=0)) ? "1" : "0";
            this.Application["serialNum"] = serialNum.ToString();   
        }

        /// <summary>
        /// Id and selection keys start at "0", subj_confidence at "1" and the rest at empty
        /// strings, so pages reading these keys get a string rather than null.
        /// </summary>
        protected void Session_Start(Object sender, EventArgs e)
        {
            Session["sesDonvi"] = "";
            Session["sesTenDangnhap"] = "";
            Session["username"] = "";
            Session["sesHoTen"] = "";

            Session["lecturer_id"] = "" ;
            Session["lecturer_type"] = "" ;
            Session["usage_right"] = "";
            Session["std_id"] = "";
            Session["subj_i"] = "0";
            Session["subj_confidence"] = "1";
            Session["wh_id"] = "0";
            Session["qgroup_id"] = "0";
            Session["wh_key_type"] = "0";
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {

        }

        protected void Application_Error(Object sender, EventArgs e)
        {

        }

        protected void Session_End(Object sender, EventArgs e)
        {
        }

        protected void Application_End(Object sender, EventArgs e)
        {

        }

        #region Web Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }

}
