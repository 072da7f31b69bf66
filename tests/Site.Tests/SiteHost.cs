/*
 * Hosts a fresh copy of the site in its own ASP.NET app domain for tests. SiteHost copies site/ to
 * a temporary folder and starts a TdsServer built from db/schema.sql. It then points Web.config at
 * that server's port, registers SignInModule and creates a SiteProxy inside the new domain.
 * Browser builds cookie headers and form bodies and hands them to SiteProxy.Process. Process runs
 * each request through HttpRuntime with a Worker, which captures the status, Location, body and
 * session cookie into a serializable Reply. SignInModule copies the Browser's session values into
 * the ASP.NET session, and Sql, Rows, Scalar and Call reach DBCommon and JaldeloriTest across the
 * domain boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Jaldelor;
using SqlServerStandIn;
using Xunit;

namespace Site.Tests
{
    /// <summary>What one request answered.</summary>
    [Serializable]
    public class Reply
    {
        /// <summary>
        /// Reply is serializable so that it is copied back from the site's app domain by value.
        /// </summary>
        public int Status;
        public string Location;
        public string Body;
        /// <summary>
        /// Holds only the "ASP.NET_SessionId=value" part of the Set-Cookie header.
        /// </summary>
        public string SessionCookie;
    }

    /// <summary>
    /// A temporary copy of site/ hosted in its own ASP.NET app domain, on a fresh database served by the
    /// SQL Server stand-in. The first request runs Application_Start (the licence check refuses here);
    /// then the tests go on behind the licence.
    /// </summary>
    public class SiteHost : IDisposable
    {
        public readonly string Root;
        readonly TdsServer database;
        readonly SiteProxy proxy;

        public SiteHost()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until it finds Exam.slnx. TrimEnd('/') keeps a
            // trailing slash from making GetDirectoryName return the same folder.
            while (!File.Exists(Path.Combine(repo, "Exam.slnx")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // A new GUID per run keeps separate runs from sharing a folder or database file.
            Root = Path.Combine(Path.GetTempPath(), "exam-site-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(repo, "site"), Root);
            // The test assembly goes into the site's bin folder so the new app domain can load
            // SiteProxy, Worker and SignInModule.
            File.Copy(typeof(SiteHost).Assembly.Location, Path.Combine(Root, "bin", "Site.Tests.dll"));

            database = new TdsServer(Path.Combine(Root, "exam.db"), Path.Combine(repo, "db", "schema.sql"));
            // The port that Start returns replaces the fixed 14330 in the connection address.
            int port = database.Start(0);
            string config = File.ReadAllText(Path.Combine(Root, "Web.config"))
                .Replace("127.0.0.1,14330", "127.0.0.1," + port)
                .Replace("</system.web>", "<httpModules><add name=\"SignIn\" type=\"Site.Tests.SignInModule, Site.Tests\" /></httpModules></system.web>");
            File.WriteAllText(Path.Combine(Root, "Web.config"), config);

            // Creates the app domain rooted at Root, serving virtual path "/", and returns a
            // remoting proxy to a SiteProxy living inside it.
            proxy = (SiteProxy)ApplicationHost.CreateApplicationHost(typeof(SiteProxy), "/", Root);
            // This first, signed-out request runs Application_Start. The licence value is written
            // only after that start-up has finished.
            new Browser(this, false).Get("Sites3/adminMenu.aspx");
            proxy.SetLicence("1");
        }

        /// <summary>
        /// Copies the tree recursively. It relies on Root being new, since File.Copy throws if a
        /// target file already exists.
        /// </summary>
        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public Reply Process(string method, string url, byte[] body, string contentType, string cookies, Dictionary<string, string> session)
        {
            return proxy.Process(method, url, body, contentType, cookies, session);
        }

        public void SetLicence(string value) { proxy.SetLicence(value); }

        /// <summary>Runs SQL through DBCommon inside the site: statements, or a query whose rows come back.</summary>
        public int Sql(string sql) { return proxy.Sql(sql); }

        public List<Dictionary<string, string>> Rows(string sql) { return proxy.Rows(sql); }

        public string Scalar(string sql)
        {
            var rows = Rows(sql);
            // Returns the first column of the first row, or null when there are no rows. A
            // database NULL also comes back as null.
            return rows.Count == 0 ? null : new List<string>(rows[0].Values)[0];
        }

        /// <summary>Calls a static of JaldeloriTest, or a DBCommon method on a new connection, inside the site.</summary>
        public object Call(string type, string method, params object[] args) { return proxy.Call(type, method, args); }

        public void Dispose()
        {
            // Errors from closing the runtime are ignored so that the database is still disposed.
            try { HttpRuntime.Close(); } catch { }
            database.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one SiteHost for every class marked [Collection("site")] and disposes it after
    /// the last of them.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteHost> { }

    /// <summary>One user's browser: the session cookie, the clientDate cookie and the signed-in session values.</summary>
    public class Browser
    {
        readonly SiteHost site;
        string sessionCookie;
        /// <summary>
        /// The month is written minus one: 14 December 2026 gives "2026/11/14", and January gives
        /// 0.
        /// </summary>
        public string ClientDate = DateTime.Today.Year + "/" + (DateTime.Today.Month - 1) + "/" + DateTime.Today.Day;
        /// <summary>
        /// This stays null for a signed-out browser, so SignInModule copies nothing.
        /// </summary>
        public Dictionary<string, string> Session;

        public Browser(SiteHost site, bool signedIn = true)
        {
            this.site = site;
            if (signedIn)
                Session = new Dictionary<string, string> {
                    { "lecturer_id", "1" }, { "usage_right", "1" }, { "office_site", "HN" }, { "office_logo", "logo.png" },
                    { "create_tq", "1" }, { "wh_id", "1" }, { "wh_key_type", "6" }, { "qgroup_id", "1" }, { "std_id", "1" } };
        }

        public Reply Get(string url) { return Send("GET", url, (byte[])null, null); }

        /// <summary>
        /// The fields alternate name and value and are URL-encoded. For example, ("a", "1", "b", "x
        /// y") gives "a=1&amp;b=x+y", and an odd count throws on the missing value.
        /// </summary>
        public Reply Post(string url, params string[] fields)
        {
            var body = new StringBuilder();
            for (int i = 0; i < fields.Length; i += 2)
                body.Append(i == 0 ? "" : "&").Append(HttpUtility.UrlEncode(fields[i])).Append('=').Append(HttpUtility.UrlEncode(fields[i + 1]));
            return Send("POST", url, Encoding.UTF8.GetBytes(body.ToString()), "application/x-www-form-urlencoded");
        }

        public Reply Send(string method, string url, byte[] body, string contentType)
        {
            // Joins the clientDate cookie and the stored session cookie, leaving out whichever is
            // null.
            string cookies = string.Join("; ", new[] { ClientDate == null ? null : "clientDate=" + ClientDate, sessionCookie }.Where(c => c != null));
            Reply reply = site.Process(method, url, body, contentType, cookies, Session);
            // The last session cookie is kept so that later requests reuse the same ASP.NET
            // session.
            if (reply.SessionCookie != null) sessionCookie = reply.SessionCookie;
            return reply;
        }
    }

    /// <summary>Lives in the site's app domain: runs requests through HttpRuntime and reaches the site's statics.</summary>
    public class SiteProxy : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps the remoting proxy from expiring between tests.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        public Reply Process(string method, string url, byte[] body, string contentType, string cookies, Dictionary<string, string> session)
        {
            // Splits on the first '?'. The page part has no leading slash; Worker adds one.
            int q = url.IndexOf('?');
            var worker = new Worker(q < 0 ? url : url.Substring(0, q), q < 0 ? "" : url.Substring(q + 1), method, body, contentType, cookies, session);
            HttpRuntime.ProcessRequest(worker);
            // Waits up to 60 seconds for EndOfRequest. After a timeout it returns whatever the
            // Worker has collected so far.
            worker.Done.WaitOne(TimeSpan.FromSeconds(60));
            return worker.Reply();
        }

        public void SetLicence(string value) { JaldeloriTest.cfg_hasLicence = value; }

        public int Sql(string sql)
        {
            var db = new DBCommon();
            // A new DBCommon is used per call, and its connection is closed in finally even when
            // the statement throws.
            try { return db.DoSQL(sql); } finally { db.CloseConn(); }
        }

        public List<Dictionary<string, string>> Rows(string sql)
        {
            var db = new DBCommon();
            var rows = new List<Dictionary<string, string>>();
            try
            {
                var table = db.OpenRS(sql);
                foreach (System.Data.DataRow row in table.Rows)
                {
                    var values = new Dictionary<string, string>();
                    foreach (System.Data.DataColumn column in table.Columns)
                        values[column.ColumnName] = row.IsNull(column) ? null : Convert.ToString(row[column]);
                    rows.Add(values);
                }
            }
            finally { db.CloseConn(); }
            return rows;
        }

        /// <summary>
        /// GetMethod looks up by name only, so an overloaded name throws AmbiguousMatchException.
        /// Exceptions thrown by the called method arrive wrapped in TargetInvocationException.
        /// </summary>
        public object Call(string type, string method, object[] args)
        {
            if (type == "DBCommon")
            {
                var db = new DBCommon();
                try { return typeof(DBCommon).GetMethod(method).Invoke(db, args); } finally { db.CloseConn(); }
            }
            // A null target is used because JaldeloriTest's members called here are static.
            return typeof(JaldeloriTest).GetMethod(method).Invoke(null, args);
        }
    }

    /// <summary>Test-only: puts into the session the values that the sign-in page (sto.aspx, not in this code) would set.</summary>
    public class SignInModule : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            // The session exists by PostAcquireRequestState, and the values are written again on
            // every request.
            app.PostAcquireRequestState += (sender, e) =>
            {
                var context = ((HttpApplication)sender).Context;
                // HttpContext hands out its HttpWorkerRequest as a service. The "as" cast gives
                // null for requests that were not made through Worker.
                var worker = ((IServiceProvider)context).GetService(typeof(HttpWorkerRequest)) as Worker;
                if (worker != null && worker.Session != null && context.Session != null)
                    foreach (var pair in worker.Session)
                        context.Session[pair.Key] = pair.Value;
            };
        }

        public void Dispose() { }
    }

    /// <summary>
    /// Feeds a request to HttpRuntime from memory and records the response instead of writing it to
    /// a connection.
    /// </summary>
    class Worker : SimpleWorkerRequest
    {
        readonly string path, method, contentType, cookies;
        readonly byte[] body;
        readonly MemoryStream output = new MemoryStream();
        public readonly Dictionary<string, string> Session;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        int status = 200;
        string location, sessionCookie;

        public Worker(string page, string query, string method, byte[] body, string contentType, string cookies, Dictionary<string, string> session)
            : base(page, query, TextWriter.Null)
        {
            // The base class receives TextWriter.Null because response bytes are caught by
            // SendResponseFromMemory.
            path = "/" + page; this.method = method; this.body = body; this.contentType = contentType; this.cookies = cookies; Session = session;
        }

        public Reply Reply()
        {
            return new Reply { Status = status, Location = location, SessionCookie = sessionCookie, Body = Encoding.UTF8.GetString(output.ToArray()) };
        }

        public override string GetHttpVerbName() { return method; }
        public override string GetUriPath() { return path; }
        public override string GetFilePath() { return path; }
        public override string GetPathInfo() { return ""; }
        /// <summary>
        /// Joins the application's physical folder with the path minus its leading slash.
        /// </summary>
        public override string GetFilePathTranslated() { return HttpRuntime.AppDomainAppPath + path.Substring(1); }
        public override string GetRemoteAddress() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            // The cookie, content-type and content-length headers come from the Browser; other
            // headers fall back to the base class.
            if (index == HeaderCookie) return cookies;
            if (index == HeaderContentType) return contentType;
            if (index == HeaderContentLength) return body == null ? null : body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body == null ? 0 : body.Length; }
        public override int GetTotalEntityBodyLength() { return body == null ? 0 : body.Length; }
        /// <summary>
        /// The whole body is preloaded, so ReadEntityBody never has more to give and returns 0.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { status = statusCode; }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderLocation) location = value;
            if (index == HeaderSetCookie) SetCookie(value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Location", StringComparison.OrdinalIgnoreCase)) location = value;
            if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) SetCookie(value);
        }

        void SetCookie(string value)
        {
            // Keeps only the session cookie, without attributes. For example,
            // "ASP.NET_SessionId=abc; path=/; HttpOnly" gives "ASP.NET_SessionId=abc".
            if (value.StartsWith("ASP.NET_SessionId=")) sessionCookie = value.Split(';')[0];
        }

        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
        /// <summary>
        /// Setting Done releases the wait in SiteProxy.Process.
        /// </summary>
        public override void EndOfRequest() { Done.Set(); }
    }
}
