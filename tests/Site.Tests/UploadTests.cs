/*
 * Follows an uploaded file from start to finish. The folder page creates a folder under the site
 * root and redirects to the upload page. The upload page keeps that folder for the session, and
 * Upload.axd writes posted files into it. Because Upload.axd takes its folder from the session, a
 * browser must fetch the upload page first. Without a sign-in or a licence, nothing is kept or
 * written, and a folder that resolves outside the site root is refused with 400.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Site.Tests
{
    /// <summary>The folder page makes the upload folder; the upload page and Upload.axd save files into it.</summary>
    [Collection("site")]
    public class UploadTests
    {
        readonly SiteHost site;
        public UploadTests(SiteHost site) { this.site = site; }

        /// <summary>One file as the uploader posts it: multipart/form-data with a single part.</summary>
        static Reply PostFile(Browser browser, string url, string name, byte[] bytes)
        {
            // The part header names the field Filedata and carries the file name the server saves
            // under. B0undary must match the boundary in the content type passed to Send.
            string head = "--B0undary\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\"" + name
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
            // Only the header and the closing boundary go through UTF-8. The file bytes are
            // appended raw, so every byte value reaches the server unchanged.
            byte[] body = Encoding.UTF8.GetBytes(head).Concat(bytes).Concat(Encoding.UTF8.GetBytes("\r\n--B0undary--\r\n")).ToArray();
            return browser.Send("POST", url, body, "multipart/form-data; boundary=B0undary");
        }

        [Fact]
        public void UploadPageShowsTheUploaderAndUploadAxdSavesIntoTheSessionFolder()
        {
            // The target folder is made beforehand, because the upload page is reached directly
            // here, not through the folder page.
            Directory.CreateDirectory(Path.Combine(site.Root, "files", "x"));
            var browser = new Browser(site);
            // This GET must come before the post: it is what gives the session its upload folder,
            // files/x.
            var page = browser.Get("UploadPage/Default.aspx?du=1&curdir=files/x");
            Assert.Equal(200, page.Status);
            Assert.Contains("<input type=\"file\" id=\"flashUpload\" multiple=\"multiple\" accept=\".gif,.png,.jpg,.jpeg,.bmp\"", page.Body);
            Assert.Contains("flashUploadSend(this, &#39;Upload.axd&#39;, function () { UploadComplete(); });", page.Body);
            Assert.Contains("function UploadComplete(){__doPostBack(", page.Body);

            // The saved file is compared byte for byte with these bytes, so values outside the
            // ASCII range must survive the multipart transfer.
            byte[] bytes = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0xFF, 0x7F };
            var reply = PostFile(browser, "UploadPage/Upload.axd", "pic.png", bytes);
            Assert.Equal(200, reply.Status);
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(site.Root, "files", "x", "pic.png")));
        }

        [Fact]
        public void WithoutSignInTheUploadPageSendsToStoAndUploadAxdSavesNothing()
        {
            var browser = new Browser(site, false);
            var page = browser.Get("UploadPage/Default.aspx?du=1&curdir=files/y");
            Assert.Equal(302, page.Status);
            // The Location here uses lower-case sites3, so the suffix is written that way.
            Assert.EndsWith("/sites3/sto.aspx", page.Location);
            // the page stopped before keeping the folder: Upload.axd has none to save into
            Assert.Equal(400, PostFile(browser, "UploadPage/Upload.axd", "pic.png", new byte[] { 1 }).Status);
            // With no folder known, nothing may be written into the site root.
            Assert.False(File.Exists(Path.Combine(site.Root, "pic.png")));
        }

        [Fact]
        public void FolderPageMakesTheFolderAndGoesOnToTheUploadPage()
        {
            var browser = new Browser(site);
            // The folder page does its work on a GET and then redirects, keeping du and curdir in
            // the Location.
            var reply = browser.Get("CreateFolder/Default.aspx?du=1&curdir=files/new");
            Assert.Equal(302, reply.Status);
            Assert.EndsWith("/UploadPage/Default.aspx?du=1&curdir=files/new", reply.Location);
            Assert.True(Directory.Exists(Path.Combine(site.Root, "files", "new")));
        }

        [Fact]
        public void FolderOutsideTheSiteRootIsRefused()
        {
            // curdir climbs two levels above the site root, so the page must resolve the path
            // before it creates anything.
            var reply = new Browser(site).Get("CreateFolder/Default.aspx?du=1&curdir=../../outside");
            Assert.Equal(400, reply.Status);
            // Path.GetFullPath resolves both .. steps, so the assertion checks the exact folder
            // the request named.
            Assert.False(Directory.Exists(Path.GetFullPath(Path.Combine(site.Root, "..", "..", "outside"))));
        }

        [Fact]
        public void UnlicensedTheUploadPagesAndUploadAxdShowTheLicenceText()
        {
            // The licence is turned back on in finally, for the rest of the collection.
            site.SetLicence("0");
            try
            {
                var browser = new Browser(site);
                string licence = Jaldelor.JaldeloriTest.licence();
                Assert.Contains(licence, browser.Get("UploadPage/Default.aspx?du=1&curdir=files/x").Body);
                Assert.Contains(licence, browser.Get("CreateFolder/Default.aspx?du=1&curdir=files/z").Body);
                Assert.Contains(licence, PostFile(browser, "UploadPage/Upload.axd", "z.png", new byte[] { 1 }).Body);
                // The folder page must show the licence text without creating files/z first.
                Assert.False(Directory.Exists(Path.Combine(site.Root, "files", "z")));
            }
            finally { site.SetLicence("1"); }
        }
    }
}
