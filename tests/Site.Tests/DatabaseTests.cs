/*
 * Runs DBCommon's and JaldeloriTest's database methods inside the hosted site through SiteHost,
 * which reaches them by reflection in the site's app domain. DBCommon calls go through Db and
 * JaldeloriTest calls through site.Call. Rows are seeded and checked with site.Sql, site.Rows and
 * site.Scalar, which hand back every value as a string. Each test uses its own id range (3101 to
 * 3212) because all classes in the "site" collection share one database, and rows are never
 * removed between tests.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>DBCommon's calls and JaldeloriTest's database calls, run inside the site on the SQL Server stand-in.</summary>
    [Collection("site")]
    public class DatabaseTests
    {
        /// <summary>
        /// The one SiteHost that xUnit injects for the "site" collection, so rows written here are
        /// still there in later tests.
        /// </summary>
        readonly SiteHost site;
        public DatabaseTests(SiteHost site) { this.site = site; }

        /// <summary>
        /// Each call gets a new DBCommon, whose connection is closed afterwards. The method's
        /// return value comes back boxed.
        /// </summary>
        object Db(string method, params object[] args) { return site.Call("DBCommon", method, args); }

        /// <summary>
        /// Names and Types pair by index with the value arrays given to the *WithParameters
        /// methods. Both parameters are nvarchar, so ids are passed as strings such as "3202".
        /// </summary>
        static readonly string[] Names = { "@id", "@title" };
        static readonly SqlDbType[] Types = { SqlDbType.NVarChar, SqlDbType.NVarChar };

        [Fact]
        public void QueriesAndCommandsWithAndWithoutParameters()
        {
            // Two one-row inserts in one batch are expected to report 2. The N'' literals keep the
            // Vietnamese text as Unicode.
            Assert.Equal(2, Db("DoSQL", "insert into ReqFormatGroup(rfg_id, rfg_title) values (3201, N'Chương một'); insert into ReqFormatGroup(rfg_id, rfg_title) values (3202, N'x')"));
            // The quote in the title needs no doubling because it travels as a parameter value.
            Assert.Equal(1, Db("DoSQLWithParameters", "update ReqFormatGroup set rfg_title = @title where rfg_id = @id",
                Names, Types, new object[] { "3202", "Đề 'hai'" }));

            var all = (DataTable)Db("OpenRS", "select rfg_id, rfg_title from ReqFormatGroup where rfg_id in (3201, 3202) order by rfg_id");
            // Each row is joined as "id|title" so that one comparison checks both the order and
            // the values.
            Assert.Equal(new[] { "3201|Chương một", "3202|Đề 'hai'" }, all.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1]));
            // The id column keeps its int type and is not turned into text.
            Assert.Equal(typeof(int), all.Columns[0].DataType);

            // The id filter alone picks 3201; the title filter only rules out "x", which neither
            // row still holds.
            var one = (DataTable)Db("OpenRSWithParameters", "select rfg_title from ReqFormatGroup where rfg_id = @id and rfg_title <> @title",
                Names, Types, new object[] { "3201", "x" });
            Assert.Equal("Chương một", one.Rows.Cast<DataRow>().Single()[0]);
        }

        [Fact]
        public void TransactionCommitsAllOrRollsBackAll()
        {
            // The (object) cast passes the array as one argument instead of spreading it into
            // params. The blank " " entry is not counted, so the result is 2.
            Assert.Equal(2, Db("DoSQLsTransaction", (object)new[] {
                "insert into ReqFormatGroup(rfg_id, rfg_title) values (3211, N'a')", " ",
                "insert into ReqFormatGroup(rfg_id, rfg_title) values (3212, N'b')" }));
            // Scalar returns strings, so the count is compared with "2".
            Assert.Equal("2", site.Scalar("select count(*) from ReqFormatGroup where rfg_id in (3211, 3212)"));

            // The second statement breaks the key: the first is undone with it.
            Db("DoSQLsTransaction", (object)new[] {
                "update ReqFormatGroup set rfg_title = N'changed' where rfg_id = 3211",
                "insert into ReqFormatGroup(rfg_id, rfg_title) values (3212, N'again')" });
            // The title is still "a" after the batch, so the update that ran before the failed
            // insert was rolled back.
            Assert.Equal("a", site.Scalar("select rfg_title from ReqFormatGroup where rfg_id = 3211"));
            Assert.Equal("b", site.Scalar("select rfg_title from ReqFormatGroup where rfg_id = 3212"));
        }

        [Fact]
        public void BadStatementsGiveNullOrZero()
        {
            // Failing statements raise no exception here: queries are expected to give null and
            // commands to give 0.
            Assert.Null(Db("OpenRS", "select nothing from NoSuchTable"));
            Assert.Equal(0, Db("DoSQL", "update NoSuchTable set a = 1"));
            Assert.Null(Db("OpenRSWithParameters", "select * from NoSuchTable where a = @id", Names, Types, new object[] { "1", "" }));
            Assert.Equal(0, Db("DoSQLWithParameters", "insert into NoSuchTable(a, b) values (@id, @title)", Names, Types, new object[] { "1", "" }));
        }

        [Fact]
        public void DeleteQuestionAndDeleteQGroup()
        {
            // Questions 3101 and 3102 belong to group 3110, and 3103 to group 3120.
            site.Sql("insert into QGroup(qgroup_id) values (3110); insert into QGroup(qgroup_id) values (3120);"
                + "insert into Question(question_id, qgroup_id) values (3101, 3110); insert into Question(question_id, qgroup_id) values (3102, 3110);"
                + "insert into Question(question_id, qgroup_id) values (3103, 3120)");
            // Only question 3101 is removed; its group-mate 3102 stays.
            site.Call("JaldeloriTest", "DeleteQuestion", 3101);
            Assert.Equal("3102,3103", Ids("select question_id from Question where question_id between 3101 and 3103 order by 1"));

            // Deleting group 3110 takes its remaining question 3102 with it. Group 3120 and its
            // question 3103 are untouched.
            site.Call("JaldeloriTest", "DeleteQGroup", 3110);
            Assert.Equal("3103", Ids("select question_id from Question where question_id between 3101 and 3103"));
            Assert.Equal("3120", Ids("select qgroup_id from QGroup where qgroup_id in (3110, 3120)"));
        }

        [Fact]
        public void SetQGroupPropertiesAndVideo()
        {
            // Group 3131 is a control row that must keep qgroup_PERM 0.
            site.Sql("insert into QGroup(qgroup_id, qgroup_PERM, qgroup_img) values (3130, 0, 'a.png'); insert into QGroup(qgroup_id, qgroup_PERM) values (3131, 0)");
            // Arguments are strings, the value first and the group id second.
            site.Call("JaldeloriTest", "SetQGroupProperties", "1", "3130");
            // The video name is stored in qgroup_img and replaces 'a.png'.
            site.Call("JaldeloriTest", "SetQGroupVideo", "bài giảng.mp4", "3130");
            var row = site.Rows("select qgroup_PERM, qgroup_img from QGroup where qgroup_id = 3130")[0];
            Assert.Equal("1", row["qgroup_PERM"]);
            Assert.Equal("bài giảng.mp4", row["qgroup_img"]);
            Assert.Equal("0", site.Scalar("select qgroup_PERM from QGroup where qgroup_id = 3131"));
        }

        [Fact]
        public void ChangeExPassGivesEachCandidateItsOwnPassword()
        {
            // This creates candidates 3141 to 3143 and the outsider 3144.
            AddExam(3140);
            site.Call("JaldeloriTest", "ChangeExPass", "3140");
            var passwords = Passwords(3140);
            Assert.All(passwords, AssertEncodedEightDigits);
            // All three candidates must end up with different passwords.
            Assert.Equal(3, passwords.Distinct().Count());
            // A student who is not in the exam keeps the old password.
            Assert.Equal("old", site.Scalar("select std_password from Student where std_id = 3144"));
        }

        [Fact]
        public void SetTheSameExPassGivesAllCandidatesOnePassword()
        {
            AddExam(3150);
            site.Call("JaldeloriTest", "SetTheSameExPass", "3150");
            var passwords = Passwords(3150);
            Assert.All(passwords, AssertEncodedEightDigits);
            // Here all three candidates share a single password.
            Assert.Single(passwords.Distinct());
            Assert.Equal("old", site.Scalar("select std_password from Student where std_id = 3154"));
        }

        // Exam n with candidates n+1..n+3, and student n+4 who is not one of them; all with password "old".
        void AddExam(int n)
        {
            // Students are inserted before the PBT_Tester rows that refer to them.
            for (int i = 1; i <= 4; i++)
                site.Sql("insert into Student(std_id, std_password) values (" + (n + i) + ", 'old')");
            for (int i = 1; i <= 3; i++)
                site.Sql("insert into PBT_Tester(pbt_id, std_id) values (" + n + ", " + (n + i) + ")");
        }

        /// <summary>
        /// The subquery picks the exam's candidates. Row order is not fixed, so callers check only
        /// the values and their count.
        /// </summary>
        string[] Passwords(int exam)
        {
            return site.Rows("select std_password from Student where std_id in (select std_id from PBT_Tester where pbt_id = " + exam + ")")
                .Select(r => r["std_password"]).ToArray();
        }

        /// <summary>
        /// A stored password is 16 characters long, and ExposePass decodes it back to 8 digits.
        /// </summary>
        static void AssertEncodedEightDigits(string password)
        {
            Assert.Equal(16, password.Length);
            Assert.Matches("^[0-9]{8}$", (string)Jaldelor.JaldeloriTest.ExposePass(password));
        }

        /// <summary>
        /// Joins the first column of each row with commas, for example "3102,3103". It is meant for
        /// one-column queries.
        /// </summary>
        string Ids(string sql) { return string.Join(",", site.Rows(sql).Select(r => r.Values.First())); }
    }
}
