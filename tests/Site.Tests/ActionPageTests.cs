/*
 * Drives each action page of Sites3 through the SiteHost fixture. Each test seeds rows with
 * site.Sql, sends requests through a Browser whose session it can preset, and then checks the 302
 * target with AssertRedirect and the rows left behind with Ids, Rows and Scalar. Each test keeps
 * to its own ids (4001, 6001, 8010 and so on), so rows from one test never meet another test's
 * queries. Bad input is shown either by the refusal text in the body or by the data staying as it
 * was.
 */
using System.Linq;
using Xunit;

namespace Site.Tests
{
    /// <summary>The action pages, which have no view block: each page's request
    /// through the site, then what the database holds and where the page sends the browser.</summary>
    [Collection("site")]
    public class ActionPageTests
    {
        /// <summary>
        /// The pages answer a missing or non-numeric parameter with this text instead of
        /// redirecting, so the tests look for it in the body.
        /// </summary>
        const string Refused = "Yêu cầu không hợp lệ.";
        readonly SiteHost site;
        public ActionPageTests(SiteHost site) { this.site = site; }

        /// <summary>
        /// Takes the first value of each row, which for a one-column select is that column; rows
        /// 4011 and 4013 give "4011,4013", and no rows give "".
        /// </summary>
        string Ids(string sql) { return string.Join(",", site.Rows(sql).Select(r => r.Values.First())); }

        /// <summary>
        /// Only the end of Location is compared, so the scheme and host before /Sites3/ may be
        /// anything, but the target's query must match exactly, including the order of its
        /// parameters.
        /// </summary>
        static void AssertRedirect(Reply reply, string to)
        {
            Assert.Equal(302, reply.Status);
            Assert.EndsWith("/Sites3/" + to, reply.Location);
        }

        [Fact]
        public void CandidatesAreAddedAndRemoved()
        {
            // The flag starts at 0, so the 1 checked afterwards shows that the add marked the
            // candidate list as changed.
            site.Sql("insert into PaperBasedTest(pbt_id, pbt_ELChanged) values (4001, 0)");
            var browser = new Browser(site);
            // NOR comes back as NumberOfRoom. Add and Delete put subj_id in different places in
            // the redirect, and each expected target keeps its page's own order.
            var reply = browser.Get("Sites3/POTestAll_Student.aspx?Option=Add&pbt_id=4001&NOR=2&pbt_year=2026&semester=1&subj_id=40&idMaSV=4011,4012,4013");
            AssertRedirect(reply, "POTestStartDetail_Update.aspx?pbt_id=4001&pbt_year=2026&semester=1&subj_id=40&NumberOfRoom=2");
            Assert.Equal("4011,4012,4013", Ids("select std_id from PBT_Tester where pbt_id = 4001 order by 1"));
            Assert.Equal("1", site.Scalar("select pbt_ELChanged from PaperBasedTest where pbt_id = 4001"));

            // The flag is cleared again so that the delete has to set it on its own.
            site.Sql("update PaperBasedTest set pbt_ELChanged = 0 where pbt_id = 4001");
            reply = browser.Get("Sites3/POTestAll_Student.aspx?Option=Delete&pbt_id=4001&std_id=4012&NOR=2&pbt_year=2026&semester=1&subj_id=40");
            AssertRedirect(reply, "POTestStartDetail_Update.aspx?pbt_id=4001&subj_id=40&pbt_year=2026&semester=1&NumberOfRoom=2");
            Assert.Equal("4011,4013", Ids("select std_id from PBT_Tester where pbt_id = 4001 order by 1"));
            Assert.Equal("1", site.Scalar("select pbt_ELChanged from PaperBasedTest where pbt_id = 4001"));
        }

        [Fact]
        public void BadIdsAndRepeatsAddNothing()
        {
            // The existing candidate 4111 with orgMark 9 shows that an add of someone already
            // listed keeps the old row instead of replacing it.
            site.Sql("insert into PaperBasedTest(pbt_id, pbt_ELChanged) values (4101, 0); insert into PBT_Tester(pbt_id, std_id, orgMark) values (4101, 4111, 9)");
            var browser = new Browser(site);
            // A candidate already there keeps its row; an id that is no number, or one that smuggles SQL, is skipped.
            browser.Get("Sites3/POTestAll_Student.aspx?Option=Add&pbt_id=4101&idMaSV=4111,x,4112);delete%20from%20PBT_Tester;--,4113");
            // Rows print as "std_id|orgMark", so "4113|" is a new row with a null mark. 4112 is
            // missing because its entry "4112);delete..." is not a number, and the delete text
            // never ran.
            Assert.Equal("4111|9,4113|", string.Join(",", site.Rows("select std_id, orgMark from PBT_Tester where pbt_id = 4101 order by 1").Select(r => r["std_id"] + "|" + r["orgMark"])));
            // A bad pbt_id adds no one and marks nothing; a delete without a numeric std_id removes no one.
            AssertRedirect(browser.Get("Sites3/POTestAll_Student.aspx?Option=Add&pbt_id=4101x&idMaSV=4114"), "POTestStartDetail_Update.aspx?pbt_id=4101x&pbt_year=&semester=&subj_id=&NumberOfRoom=");
            // "4111 or 1=1" is not a number, so nothing is deleted, and 4111 is still listed at
            // 748.
            browser.Get("Sites3/POTestAll_Student.aspx?Option=Delete&pbt_id=4101&std_id=4111%20or%201=1");
            Assert.Equal("4111,4113", Ids("select std_id from PBT_Tester where pbt_id = 4101 order by 1"));
            // The add with pbt_id "4101x" left no row for 4114 anywhere, not only under exam 4101.
            Assert.Equal("0", site.Scalar("select count(*) from PBT_Tester where std_id = 4114"));
        }

        [Fact]
        public void EachExamActionChangesItsRow()
        {
            var browser = new Browser(site);
            // The title decodes to text with a single quote and is expected back exactly, together
            // with pbt_NOR and pbt_online of 1 set by the page.
            var reply = browser.Get("Sites3/POTestAll_PBT.aspx?Option=Add&subj_id=6001&mieuta=Thi%20cu%E1%BB%91i%20k%E1%BB%B3%20'A'&pbt_year=2026&semester=2");
            AssertRedirect(reply, "POTestStart.aspx?pbt_year=2026&semester=2&Subj_ID=6001");
            var row = site.Rows("select * from PaperBasedTest where subj_id = 6001").Single();
            Assert.Equal("Thi cuối kỳ 'A'|1|1|2026|2", row["pbt_description"] + "|" + row["pbt_NOR"] + "|" + row["pbt_online"] + "|" + row["pbt_year"] + "|" + row["pbt_semester"]);
            string id = row["pbt_id"];
            // The second row, under exam 6099, lets the final delete show that only the deleted
            // exam's candidates go.
            site.Sql("insert into PBT_Tester(pbt_id, std_id) values (" + id + ", 6011); insert into PBT_Tester(pbt_id, std_id) values (6099, 6011)");

            void Act(string option) => AssertRedirect(browser.Get("Sites3/POTestAll_PBT.aspx?Option=" + option + "&pbt_id=" + id + "&subj_id=6001&pbt_year=2026&semester=2"),
                "POTestStart.aspx?pbt_year=2026&semester=2&Subj_ID=6001");
            // Gives pbt_locked, pbt_registerAllowed and pbt_free joined by commas, with null as
            // empty, so "1,," means only the lock was written.
            string Flags(string option)
            {
                Act(option);
                return string.Join(",", site.Rows("select pbt_locked, pbt_registerAllowed, pbt_free from PaperBasedTest where pbt_id = " + id).Single().Values);
            }
            Assert.Equal("1,,", Flags("Locked"));
            site.Sql("update PaperBasedTest set pbt_registerAllowed = 1 where pbt_id = " + id);
            // With registerAllowed set to 1 first, UnLocked gives "0,0,", so unlocking also clears
            // registration.
            Assert.Equal("0,0,", Flags("UnLocked"));
            site.Sql("update PaperBasedTest set pbt_registerAllowed = 1 where pbt_id = " + id);
            // Free gives "1,0,1": it locks and clears registration as well as setting free. UnFree
            // then gives "1,0,0", clearing only free.
            Assert.Equal("1,0,1", Flags("Free"));
            Assert.Equal("1,0,0", Flags("UnFree"));

            // The redirect uses the new year and semester, 2027 and 1, not the ones the exam had.
            AssertRedirect(browser.Get("Sites3/POTestAll_PBT.aspx?Option=Edit&pbt_id=" + id + "&mieuta=Thi%20l%E1%BA%A1i&subj_id=6001&pbt_year=2027&semester=1"),
                "POTestStart.aspx?pbt_year=2027&semester=1&Subj_ID=6001");
            Assert.Equal("Thi lại|2027|1", string.Join("|", site.Rows("select pbt_description, pbt_year, pbt_semester from PaperBasedTest where pbt_id = " + id).Single().Values));

            // After the delete only exam 6099 still lists candidate 6011, so the exam's PBT_Tester
            // rows went with it.
            Act("Delete");
            Assert.Equal("0", site.Scalar("select count(*) from PaperBasedTest where pbt_id = " + id));
            Assert.Equal("6099", Ids("select pbt_id from PBT_Tester where std_id = 6011"));
        }

        [Fact]
        public void UnknownOptionOrBadIdChangesNothing()
        {
            site.Sql("insert into PaperBasedTest(pbt_id, pbt_description, pbt_locked, pbt_free, pbt_year) values (6101, N'giữ', 0, 0, 2026); insert into PBT_Tester(pbt_id, std_id) values (6101, 6111)");
            // The whole row is kept as one string, so a change to any column by the requests below
            // fails the final comparison.
            string before = string.Join("|", site.Rows("select * from PaperBasedTest where pbt_id = 6101").Single().Values);
            var browser = new Browser(site);
            AssertRedirect(browser.Get("Sites3/POTestAll_PBT.aspx?Option=Archive&pbt_id=6101&pbt_year=2026&semester=1&subj_id=61"), "POTestStart.aspx?pbt_year=2026&semester=1&Subj_ID=61");
            // The lower-case "locked" is not taken as "Locked", and the row keeps pbt_locked 0.
            browser.Get("Sites3/POTestAll_PBT.aspx?Option=locked&pbt_id=6101");
            browser.Get("Sites3/POTestAll_PBT.aspx?Option=Free&pbt_id=6101%20or%201=1");
            browser.Get("Sites3/POTestAll_PBT.aspx?Option=Delete&pbt_id=x");
            Assert.Equal(before, string.Join("|", site.Rows("select * from PaperBasedTest where pbt_id = 6101").Single().Values));
            Assert.Equal("1", site.Scalar("select count(*) from PBT_Tester where pbt_id = 6101"));
        }

        [Fact]
        public void LocksOneQuestionOrTheCurrentGroup()
        {
            // Group 8010 holds questions 8001 and 8002, and group 8020 holds 8003, so a lock that
            // spills into the other group would show.
            site.Sql("insert into QGroup(qgroup_id, qgroup_locked) values (8010, 0); insert into QGroup(qgroup_id, qgroup_locked) values (8020, 0);"
                + "insert into Question(question_id, qgroup_id, question_locked) values (8001, 8010, 0); insert into Question(question_id, qgroup_id, question_locked) values (8002, 8010, 0);"
                + "insert into Question(question_id, qgroup_id, question_locked) values (8003, 8020, 0)");
            // Reads as "group locks/question locks", for example "0,0/0,1,0" when only question
            // 8002 is locked.
            string Locks() { return Ids("select qgroup_locked from QGroup where qgroup_id in (8010, 8020) order by qgroup_id") + "/" + Ids("select question_locked from Question where question_id between 8001 and 8003 order by question_id"); }
            var browser = new Browser(site);
            // The group comes from the session, not the query, and is echoed back as pQGroupID.
            browser.Session["qgroup_id"] = "8010";

            AssertRedirect(browser.Get("Sites3/updateQLocked.aspx?val=1&question_id=8002&xoffset=5&yoffset=60"), "QuestionList.aspx?pQGroupID=8010&xoffset=5&yoffset=60");
            Assert.Equal("0,0/0,1,0", Locks());
            // Without question_id, the session's group and both of its questions are locked, while
            // 8020 and 8003 stay 0.
            AssertRedirect(browser.Get("Sites3/updateQLocked.aspx?val=1&xoffset=0&yoffset=7"), "QuestionList.aspx?pQGroupID=8010&xoffset=0&yoffset=7");
            Assert.Equal("1,0/1,1,0", Locks());
            // question_id=0 counts as no question, so val=0 unlocks group 8010 and all its
            // questions.
            browser.Get("Sites3/updateQLocked.aspx?val=0&question_id=0");
            Assert.Equal("0,0/0,0,0", Locks());
        }

        [Fact]
        public void NoGroupOrBadQuestionIdChangesNothing()
        {
            site.Sql("insert into QGroup(qgroup_id, qgroup_locked) values (8110, 0); insert into Question(question_id, qgroup_id, question_locked) values (8101, 8110, 0)");
            var browser = new Browser(site);
            // Group 0 matches no group, so the request still redirects but changes nothing.
            browser.Session["qgroup_id"] = "0";
            AssertRedirect(browser.Get("Sites3/updateQLocked.aspx?val=1&question_id="), "QuestionList.aspx?pQGroupID=0&xoffset=&yoffset=");
            browser.Get("Sites3/updateQLocked.aspx?val=1&question_id=8101%20or%201=1");
            Assert.Equal("0", site.Scalar("select question_locked from Question where question_id = 8101"));
            Assert.Equal("0", site.Scalar("select qgroup_locked from QGroup where qgroup_id = 8110"));
        }

        [Fact]
        public void RenamesTheTestGroup()
        {
            // A second group is seeded to show that only tqg_id 1101 is renamed.
            site.Sql("insert into TestQuestionGroup(tqg_id, tqg_title) values (1101, N'cũ'); insert into TestQuestionGroup(tqg_id, tqg_title) values (1102, N'khác')");
            var browser = new Browser(site);
            // The title decodes to "Đề 'A'", and 836 expects it stored with its quote.
            AssertRedirect(browser.Get("Sites3/DoRenameTQGroup.aspx?tqgTitle=%C4%90%E1%BB%81%20'A'&pSubjectID=11&tqg_id=1101"), "BackToTQGroupList.aspx?pSubjectID=11");
            Assert.Equal("Đề 'A',khác", Ids("select tqg_title from TestQuestionGroup where tqg_id in (1101, 1102) order by tqg_id"));

            // An id with SQL after it, and a request without tqgTitle, are both refused, and 840
            // shows both titles unchanged.
            Assert.Contains(Refused, browser.Get("Sites3/DoRenameTQGroup.aspx?tqgTitle=x&pSubjectID=11&tqg_id=1101%20or%201=1").Body);
            Assert.Contains(Refused, browser.Get("Sites3/DoRenameTQGroup.aspx?pSubjectID=11&tqg_id=1101").Body);
            Assert.Equal("Đề 'A',khác", Ids("select tqg_title from TestQuestionGroup where tqg_id in (1101, 1102) order by tqg_id"));
        }

        [Fact]
        public void RemovesAPrintedTestWithItsRows()
        {
            // Printed tests 1310 and 1311 each get one PB_TQ row, two question rows and one group
            // row.
            foreach (int id in new[] { 1310, 1311 })
                site.Sql("insert into PB_TQ(pb_TQID, tq_id) values (" + id + ", 1300); insert into PB_TQ_Question(pb_TQID) values (" + id + "); insert into PB_TQ_Question(pb_TQID) values (" + id + "); insert into PB_TQ_QGroup(pb_TQID) values (" + id + ")");
            // Reads as "PB_TQ,questions,groups of 1310/questions of 1311", so the expected change
            // is from "1,2,1/2" to "0,0,0/2".
            string Left() { return site.Scalar("select (select count(*) from PB_TQ where pb_TQID = 1310) || ',' || (select count(*) from PB_TQ_Question where pb_TQID = 1310) || ',' || (select count(*) from PB_TQ_QGroup where pb_TQID = 1310) || '/' || (select count(*) from PB_TQ_Question where pb_TQID = 1311)"); }
            var browser = new Browser(site);

            Assert.Contains(Refused, browser.Get("Sites3/RemoveBPTQ.aspx?tqg_id=1301&pSubjectID=13&pb_TQID=1310%20or%201=1").Body);
            Assert.Equal("1,2,1/2", Left());

            AssertRedirect(browser.Get("Sites3/RemoveBPTQ.aspx?tqg_id=1301&pSubjectID=13&pb_TQID=1310"), "ShowTQ.aspx?tqg_id=1301&note=PBTQ_DELETED&pSubjectID=13");
            Assert.Equal("0,0,0/2", Left());
        }

        [Fact]
        public void RenameReqFormatAgreesOrRejects()
        {
            // The requests pass only through this row, which grants lecturer 1 the format right on
            // subject 1401.
            site.Sql("insert into AccessRight(subj_id, lecturer_id, update_question_format) values (1401, 1, 1); insert into ReqFormat(rf_id, rf_title) values (1410, N'Trắc nghiệm \"<b>1</b>\"')");
            var browser = new Browser(site);
            // The stored title's quotes and tags come back HTML-encoded inside the value attribute
            // of the input.
            Assert.Contains("name=\"chapterName\" size=\"70\" value=\"Trắc nghiệm &quot;&lt;b&gt;1&lt;/b&gt;&quot;\"", browser.Get("Sites3/RenameReqFormat.aspx?pSubjectID=1401&pGocID=1410").Body);
            // On agree, the name is passed on form-encoded, so "Essay & more" becomes
            // "Essay+%26+more".
            AssertRedirect(browser.Get("Sites3/RenameReqFormat.aspx?pSubjectID=1401&pGocID=1410&chapterName=Essay%20%26%20more&agree=OK"),
                "ReqFormatList.aspx?pSubjectID=1401&chapterName=Essay+%26+more&pAction=RENAME_CHAPTER2&pGocID=1410");
            AssertRedirect(browser.Get("Sites3/RenameReqFormat.aspx?pSubjectID=1401&pGocID=1410&chapterName=Essay&reject=1"), "ReqFormatList.aspx?pSubjectID=1401");
        }

        [Fact]
        public void RenameReqFormatRefusesWithoutTheRightOrAName()
        {
            site.Sql("insert into AccessRight(subj_id, lecturer_id, update_question_format) values (1402, 1, 0); insert into ReqFormat(rf_id, rf_title) values (1420, N'Tự luận')");
            var browser = new Browser(site);
            const string noRight = "Thầy/cô không có quyền truy cập dữ liệu này.";
            // Subject 1403 has no AccessRight row at all, and subject 1402 has the right set to 0.
            // Both get the same refusal.
            Assert.Contains(noRight, browser.Get("Sites3/RenameReqFormat.aspx?pSubjectID=1403&pGocID=1420").Body);
            Assert.Contains(noRight, browser.Get("Sites3/RenameReqFormat.aspx?pSubjectID=1402&pGocID=1420&chapterName=X&agree=OK").Body);

            site.Sql("update AccessRight set update_question_format = 1 where subj_id = 1402 and lecturer_id = 1");
            // An empty name is not redirected. The form is shown again with status 200, the error
            // text and the stored title.
            var reply = browser.Get("Sites3/RenameReqFormat.aspx?pSubjectID=1402&pGocID=1420&chapterName=&agree=OK");
            Assert.Equal(200, reply.Status);
            Assert.Contains("Tên dạng câu hỏi phải khác trống", reply.Body);
            Assert.Contains("value=\"Tự luận\"", reply.Body);
        }

        [Fact]
        public void BackupWritesAnUpdatePerCandidate()
        {
            // Candidate 1711 has every backed-up column filled, 1712 only a reason with quotes in
            // it, and exam 1702 has a row that must not appear.
            site.Sql("insert into PBT_Tester(pbt_id, std_id, pb_TQID, answerOfTester, orgMark, maxMark, time_left, forbidden, n_login, client_ip) values (1701, 1711, 1720, 'ABCD', 7.5, 10, 0, 0, 2, '10.0.0.5');"
                + "insert into PBT_Tester(pbt_id, std_id, punishment_reason) values (1701, 1712, N'Nói ''to'''); insert into PBT_Tester(pbt_id, std_id, orgMark) values (1702, 1711, 1)");
            var browser = new Browser(site);
            // One UPDATE per candidate of exam 1701, each ending in ";\n". Null columns become '',
            // and quotes inside values are doubled, as in 'Nói ''to'''.
            Assert.Equal("UPDATE PBT_Tester SET  pb_TQID = '1720', answerOfTester = 'ABCD', orgMark = '7.5', maxMark = '10', time_left = '0', test_time = '', forbidden = '0', "
                + "punishment_id = '', punishment_reason = '', test_part_id = '', test_part_time_left = '', client_ip = '10.0.0.5', last_save = '', n_login = '2', result_printed = '' WHERE pbt_id = '1701' and std_id = '1711';\n"
                + "UPDATE PBT_Tester SET  pb_TQID = '', answerOfTester = '', orgMark = '', maxMark = '', time_left = '', test_time = '', forbidden = '', "
                + "punishment_id = '', punishment_reason = 'Nói ''to''', test_part_id = '', test_part_time_left = '', client_ip = '', last_save = '', n_login = '', result_printed = '' WHERE pbt_id = '1701' and std_id = '1712';\n",
                browser.Get("Sites3/PBTestResultBackup.aspx?pbt_id=1701").Body);
            // A bad pbt_id gives only the refusal text, with no partial output.
            Assert.Equal(Refused, browser.Get("Sites3/PBTestResultBackup.aspx?pbt_id=1701'--").Body);
        }

        [Fact]
        public void SavesThenUpdatesTheEssayAnswer()
        {
            var browser = new Browser(site);
            browser.Session["std_id"] = "2150";
            const string query = "Sites3/SaveTextAnswer.aspx?pbt_id=2101&question_sn=3&question_id=2110&tq_id=2120&pb_TQID=2130&ta_textAnswer=";
            // Both saves answer "okie". The second, with the same keys, overwrites the first,
            // leaving one row that holds "sửa".
            Assert.Equal("okie", browser.Get(query + "B%C3%A0i%20'l%C3%A0m'").Body);
            Assert.Equal("okie", browser.Get(query + "s%E1%BB%ADa").Body);
            var row = site.Rows("select * from ThesisAnswer where pbt_id = 2101").Single();
            Assert.Equal("2150|3|2110|sửa|2120|2130", string.Join("|", row["std_id"], row["question_sn"], row["question_id"], row["ta_textAnswer"], row["tq_id"], row["pb_TQID"]));

            // Another candidate's answer to the same question is a row of its own; a missing or bad number saves nothing.
            browser.Session["std_id"] = "2151";
            browser.Get(query + "kh%C3%A1c");
            // Two candidates give two rows for the same question, ordered by std_id.
            Assert.Equal("sửa,khác", Ids("select ta_textAnswer from ThesisAnswer where pbt_id = 2101 order by std_id"));
            // The first request lacks pb_TQID, and the next has SQL in it. Both are refused, and
            // the count stays 2.
            Assert.Equal(Refused, browser.Get("Sites3/SaveTextAnswer.aspx?pbt_id=2101&question_sn=4&question_id=2110&tq_id=2120&ta_textAnswer=x").Body);
            Assert.Equal(Refused, browser.Get("Sites3/SaveTextAnswer.aspx?pbt_id=2101&question_sn=4&question_id=2110&tq_id=2120&pb_TQID=1)--&ta_textAnswer=x").Body);
            Assert.Equal("2", site.Scalar("select count(*) from ThesisAnswer where pbt_id = 2101"));
        }

        [Fact]
        public void AddsThenUpdatesNewsWithHtml()
        {
            var browser = new Browser(site);
            // News_id 0 adds a news item. The arguments after the path are name and value pairs of
            // the posted form.
            AssertRedirect(browser.Post("Sites3/changeNews.aspx", "news_id", "0", "news_title", "Lịch thi 'mới'", "news_content", "<p>Thi <b>ngày</b> 5</p>"), "editNews2.aspx?needref=1");
            var row = site.Rows("select * from News where news_title = N'Lịch thi ''mới'''").Single();
            Assert.Equal("<p>Thi <b>ngày</b> 5</p>", row["news_content"]);
            // The form sends no date, so a non-null news_date shows the page filled it in itself.
            Assert.NotNull(row["news_date"]);
            string news = "select news_title, news_content from News where news_id = " + row["news_id"];

            // An existing news_id updates that row, and the HTML content is stored unencoded.
            AssertRedirect(browser.Post("Sites3/changeNews.aspx", "news_id", row["news_id"], "news_title", "Đổi", "news_content", "<a href='x'>link</a>"), "editNews2.aspx?needref=1");
            Assert.Equal("Đổi|<a href='x'>link</a>", string.Join("|", site.Rows(news).Single().Values));

            // A non-numeric news_id, and a post without news_content, are both refused and save no
            // "Sai" row.
            Assert.Contains(Refused, browser.Post("Sites3/changeNews.aspx", "news_id", "x", "news_title", "Sai", "news_content", "b").Body);
            Assert.Contains(Refused, browser.Post("Sites3/changeNews.aspx", "news_id", "0", "news_title", "Sai").Body);
            Assert.Equal("0", site.Scalar("select count(*) from News where news_title = N'Sai'"));
        }

        [Fact]
        public void GrantsTheChosenLecturersAccess()
        {
            site.Sql("insert into AccessRight(subj_id, lecturer_id) values (2801, 4)");
            var browser = new Browser(site);
            // From "3,4,x,5", lecturer x is skipped. Lecturer 4, already granted, appears once in
            // the result.
            AssertRedirect(browser.Get("Sites3/adminEdit_AccessRight.aspx?jubj_id=2801&idMaGV=3,4,x,5"), "adminAdd_AccessRight.aspx?jubj_id=2801");
            Assert.Equal("3,4,5", Ids("select lecturer_id from AccessRight where subj_id = 2801 order by 1"));

            // A bad jubj_id gets the refusal body with no redirect, and no grant for lecturer 3 is
            // added under any other subject.
            var reply = browser.Get("Sites3/adminEdit_AccessRight.aspx?jubj_id=2802x&idMaGV=3");
            Assert.Contains(Refused, reply.Body);
            Assert.Null(reply.Location);
            Assert.Equal("0", site.Scalar("select count(*) from AccessRight where lecturer_id = 3 and subj_id <> 2801"));
        }
    }
}
