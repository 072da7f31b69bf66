/*
 * Checks how the site guards its pages against the shared SiteHost fixture, using a Browser and
 * each reply's Status, Location and Body. With the licence off, pages show the licence text and
 * the admin menu redirects to nolicence.aspx. Without a sign-in, or with a cleared session, every
 * listed page redirects to sto.aspx and leaves no rows or folders behind. The menu tests check
 * script calls, refusal texts and the client-date check on rendered pages. Both classes belong to
 * the "site" collection, so xUnit gives them one SiteHost and runs their tests one at a time; any
 * setting a test changes must be restored.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Site.Tests
{
    /// <summary>The site starts, the licence check stays in force, and the missing sign-in sends to sto.aspx.</summary>
    [Collection("site")]
    public class StartTests
    {
        /// <summary>
        /// The fixture shared by the whole "site" collection. Its database, files and licence
        /// setting carry over from test to test.
        /// </summary>
        readonly SiteHost site;
        public StartTests(SiteHost site) { this.site = site; }

        [Fact]
        public void UnlicensedPagesShowTheLicenceTextAndTheAdminMenuSendsToNoLicence()
        {
            // The licence is switched off for this test only. The finally block turns it back on
            // even when an assertion throws, because every later test in the collection expects a
            // licensed site.
            site.SetLicence("0");
            try
            {
                var browser = new Browser(site);
                Assert.Contains(Jaldelor.JaldeloriTest.licence(), browser.Get("testmonitor/keypromt.aspx").Body);
                Assert.Contains(Jaldelor.JaldeloriTest.licence(), browser.Get("Sites3/Menu4TQTList.aspx?pSubjectID=1").Body);
                // Unlike the two pages above, the admin menu does not show the licence text. It
                // answers with a 302 whose Location ends in nolicence.aspx.
                var menu = browser.Get("Sites3/adminMenu.aspx");
                Assert.Equal(302, menu.Status);
                Assert.EndsWith("/Sites3/nolicence.aspx", menu.Location);
            }
            finally { site.SetLicence("1"); }
        }

        [Fact]
        public void WithoutSignInTheSessionStartDefaultsSendToSto()
        {
            // A browser built with false brings no sign-in, and the request is redirected to
            // sto.aspx with a 302.
            var reply = new Browser(site, false).Get("Sites3/Menu4TQTList.aspx?pSubjectID=1");
            Assert.Equal(302, reply.Status);
            Assert.EndsWith("/Sites3/sto.aspx", reply.Location);
        }

        [Fact]
        public void AClearedSessionSendsToSto()
        {
            var browser = new Browser(site);
            // Replacing the whole session with these three keys set to null gives a session that
            // has lost its sign-in values.
            browser.Session = new Dictionary<string, string> { { "lecturer_id", null }, { "usage_right", null }, { "std_id", null } };
            // The list mixes pages that only read, pages that write to the database, and the
            // folder and upload pages. Each one must redirect before it acts.
            foreach (string page in new[] { "Sites3/Menu4TQTList.aspx?pSubjectID=1", "Sites3/Menu4TQShow.aspx?pSubjectID=1&tq_id=1&tq_used=0",
                "Sites3/POTestAll_Student.aspx?Option=Add&pbt_id=1901&idMaSV=1902", "Sites3/QGroupProperty.aspx", "Sites3/WareHouseQAnswerEditor.aspx",
                "Sites3/TQGroupList.aspx?pSubjectID=1", "Sites3/DoRenameTQGroup.aspx?tqgTitle=x&pSubjectID=1&tqg_id=1", "Sites3/ShowTQ.aspx?tqg_id=1&pSubjectID=1",
                "Sites3/RenameReqFormat.aspx?pSubjectID=1&pGocID=1", "Sites3/RenameReqFormatGroup.aspx?pSubjectID=1&pGocID=1", "Sites3/editRefText2.aspx",
                "Sites3/POTestRoomSettingsUpdate.aspx?p=1&r=1&m=1&v=x", "Sites3/SaveTextAnswer.aspx?pbt_id=1&question_sn=1&question_id=1&tq_id=1&pb_TQID=1&ta_textAnswer=x",
                "Sites3/changeNews.aspx", "Sites3/adminMenu.aspx", "Sites3/adminUpdate_Lecturer.aspx", "Sites3/adminAdd_Subject.aspx",
                "CreateFolder/Default.aspx?du=1&curdir=files/cleared", "UploadPage/Default.aspx?du=1&curdir=files/cleared" })
            {
                var reply = browser.Get(page);
                // The comparison ignores case, since Locations use both Sites3 and sites3. The
                // page is passed as the message, so a failure names it.
                Assert.True(reply.Status == 302 && reply.Location.EndsWith("/sites3/sto.aspx", StringComparison.OrdinalIgnoreCase), page);
            }
            // The add-candidate request for pbt_id 1901 and both folder requests for files/cleared
            // must have left nothing behind: no tester row and no directory.
            Assert.Equal("0", site.Scalar("select count(*) from PBT_Tester where pbt_id = 1901"));
            Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(site.Root, "files", "cleared")));
        }
    }

    /// <summary>The template menus and the admin menu, with the checks every page makes.</summary>
    [Collection("site")]
    public class MenuTests
    {
        readonly SiteHost site;
        public MenuTests(SiteHost site) { this.site = site; }

        [Fact]
        public void TemplateMenuHasBackAndCreateButtonsForTheSubject()
        {
            // Subject 7 from the query must reach each button's script call, so a missing or fixed
            // id shows up here.
            var body = new Browser(site).Get("Sites3/Menu4TQTList.aspx?pSubjectID=7").Body;
            Assert.Contains("onClick=\"javascript:goBack(7);\"", body);
            Assert.Contains("onClick=\"javascript:createTQTemplate(7);\"", body);
            Assert.Contains("Menu4TQTCreate.aspx?pSubjectID=", body);
        }

        [Fact]
        public void TemplateViewNamesTheTemplateInItsEvaluateScript()
        {
            // tq_id 42 from the query must be carried into the evaluate link.
            var body = new Browser(site).Get("Sites3/Menu4TQShow.aspx?pSubjectID=7&tq_id=42&tq_used=0").Body;
            Assert.Contains("&EvalPurpose=1&tq_id=42", body);
        }

        [Fact]
        public void BadNumbersAndAnotherClientDateAreRefused()
        {
            var browser = new Browser(site);
            // A non-numeric pSubjectID gets the invalid-request text. The second request, which
            // leaves out tq_used, is refused the same way.
            Assert.Contains("Yêu cầu không hợp lệ.", browser.Get("Sites3/Menu4TQTList.aspx?pSubjectID=x").Body);
            Assert.Contains("Yêu cầu không hợp lệ.", browser.Get("Sites3/Menu4TQShow.aspx?pSubjectID=7&tq_id=1").Body);
            // A client date that cannot match the server's date gets the date-mismatch text. The
            // page then leaves out the create button.
            browser.ClientDate = "2001/0/1";
            var body = browser.Get("Sites3/Menu4TQTList.aspx?pSubjectID=7").Body;
            Assert.Contains("Ngày trên máy khách khác ngày trên máy chủ.", body);
            Assert.DoesNotContain("createTQTemplate(7)", body);
            // A browser that sends no date is refused the same way.
            browser.ClientDate = null;
            Assert.Contains("Ngày trên máy khách khác ngày trên máy chủ.", browser.Get("Sites3/Menu4TQTList.aspx?pSubjectID=7").Body);
            Assert.Contains("Ngày trên máy khách khác ngày trên máy chủ.", browser.Get("Sites3/WareHouseQAnswerEditor.aspx").Body);
        }

        [Fact]
        public void AdminMenuShowsTheOfficeLogo()
        {
            // Licensed, the admin menu answers 200 with the logo and the punishment manager link.
            var reply = new Browser(site).Get("Sites3/adminMenu.aspx");
            Assert.Equal(200, reply.Status);
            Assert.Contains("<img src=\"/logos/logo.png\"/>", reply.Body);
            Assert.Contains("javascript:punishmentMgr();", reply.Body);
        }
    }
}
