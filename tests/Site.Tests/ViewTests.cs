/*
 * Drives whole pages the way a browser would. Each test seeds rows through site.Sql, fetches a
 * page and checks with Whole that the markup is complete. It then reads a form with Form or a
 * script link with Follow and sends the result back to the site. Last, it checks the database
 * through Col or Scalar, or the page reached. Form and Attr parse HTML with regular expressions.
 * Follow and Value evaluate only string terms joined by + to rebuild the URL a click would load.
 * Each test seeds its own id range, because all of them share one database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages that the string-resource blocks complete: each test sends a rendered page's forms, fields and
    /// script links on as a browser would, then checks the database or the page reached.
    /// </summary>
    [Collection("site")]
    public class ViewTests
    {
        readonly SiteHost site;
        public ViewTests(SiteHost site) { this.site = site; }

        /// <summary>
        /// Reads only a double-quoted attribute, ignoring case; \b stops a name such as "name" from
        /// matching the tail of a longer attribute name. Entities are decoded, so value="a
        /// &amp;amp; b" gives "a &amp; b". Null means the attribute is absent, which is how callers
        /// tell a missing action from an empty one.
        /// </summary>
        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, @"\b" + name + @"\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>A form's tag and its inputs' names and values (a submit only if it is withSubmit).</summary>
        static Dictionary<string, string> Form(string body, string formMarker, out string formTag, string withSubmit = null)
        {
            // The marker may sit anywhere inside the form. The nearest <form before it and the
            // first </form> after it bound the search.
            int at = body.IndexOf(formMarker);
            Assert.True(at >= 0, "no form " + formMarker);
            int start = body.LastIndexOf("<form", at), end = body.IndexOf("</form>", at);
            Assert.True(start >= 0 && end > start, "form not closed");
            // Only the form's opening tag is kept, for its action and method.
            formTag = Regex.Match(body.Substring(start), "<form[^>]*>").Value;
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(body.Substring(start, end - start), "<input[^>]*>"))
            {
                // An input with no type attribute counts as text.
                string name = Attr(input.Value, "name"), type = Attr(input.Value, "type") ?? "text";
                // Buttons and checkboxes are dropped; the tests fill checkbox choices themselves,
                // as with idMaSV. A submit is kept only if it is withSubmit, the one clicked,
                // because a browser sends only that one.
                if (name == null || type == "button" || type == "checkbox" || (type == "submit" && name != withSubmit)) continue;
                // A later input with the same name overwrites an earlier one, and a missing value
                // becomes empty. Only <input> tags are read, so select and textarea fields must be
                // added by the caller.
                fields[name] = Attr(input.Value, "value") ?? "";
            }
            return fields;
        }

        static string Query(Dictionary<string, string> fields)
        {
            // Names and values are both URL-encoded, so a value such as "Bộ & mới" cannot split
            // into two fields.
            return string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
        }

        /// <summary>
        /// One operand of a script concatenation. It may be a double-quoted literal with backslash
        /// escapes, an encodeURIComponent call with one level of inner parentheses, a field read by
        /// id through getElementById, or a bare name. Single-quoted literals are not recognised.
        /// </summary>
        const string Term = @"""(?:[^""\\]|\\.)*""|encodeURIComponent\((?:[^()]|\([^()]*\))*\)|document\.getElementById\(""\w+""\)\.value|\w+";

        /// <summary>
        /// A script link as a browser follows it: the string that the function `call` names (or the handler after
        /// the marker `call`) assigns to `target`, with its arguments bound; `values` are the fields (by id) and
        /// other names it reads.
        /// </summary>
        static string Follow(string body, string call, string target = "document.location.href", params string[] values)
        {
            var vars = new Dictionary<string, string>();
            // values holds pairs, a name then its value; an unpaired last entry is ignored.
            for (int k = 0; k + 1 < values.Length; k += 2) vars[values[k]] = values[k + 1];
            // A call such as Back(701, 701, 2024, 1) names a function. Anything else, such as
            // "btnaccept").onclick, is a marker whose following text holds the assignment.
            var m = Regex.Match(call, @"^(\w+)\((.*)\)$");
            int at = body.IndexOf(call);
            if (m.Success)
            {
                var def = Regex.Match(body, @"function\s+" + m.Groups[1].Value + @"\s*\(([^)]*)\)");
                Assert.True(def.Success, "no function " + call);
                string[] names = def.Groups[1].Value.Split(','), args = m.Groups[2].Value.Split(',');
                // Arguments bind to parameter names by position, trimmed of spaces and single
                // quotes. DeleteLecturerCmd(801, 'gv801') against (id, username) gives id 801 and
                // username gv801. These bindings override same-named entries from values, and an
                // empty argument list binds nothing.
                for (int k = 0; k < args.Length && args[k].Trim() != ""; k++) vars[names[k].Trim()] = args[k].Trim().Trim('\'');
                // The search for target then starts at the function's definition, not at wherever
                // the call appears in the page.
                at = def.Index;
            }
            // The first target after that point is taken, so a function that assigns target twice
            // yields its first assignment.
            int s = body.IndexOf(target, Math.Max(at, 0));
            Assert.True(at >= 0 && s >= 0, "no " + target + " in " + call);
            // The expression starts after the first '=' that follows target. It runs as long as
            // terms are joined by +, and anything else, such as a semicolon, ends it.
            var expr = Regex.Match(body.Substring(body.IndexOf('=', s) + 1), @"^\s*(?:" + Term + @")(?:\s*\+\s*(?:" + Term + "))*").Value;
            // Each term is evaluated on its own and the pieces are joined. For example,
            // "adminEdit_Lecturer.aspx?lecturer_id=" + id with id bound to 801 gives
            // adminEdit_Lecturer.aspx?lecturer_id=801.
            return string.Concat(Regex.Matches(expr, Term).Cast<Match>().Select(t => Value(t.Value, vars)));
        }

        static string Value(string term, Dictionary<string, string> vars)
        {
            Match m;
            // A literal loses its quotes, and Regex.Unescape resolves its backslash escapes.
            if (term.StartsWith("\"")) return Regex.Unescape(term.Substring(1, term.Length - 2));
            // The inner expression is evaluated first and then escaped with Uri.EscapeDataString,
            // so & becomes %26 and a space becomes %20.
            if ((m = Regex.Match(term, @"^encodeURIComponent\((.*)\)$")).Success) return Uri.EscapeDataString(Value(m.Groups[1].Value.Trim(), vars));
            // A field read through getElementById is looked up by its id, so values must name
            // fields by id.
            if ((m = Regex.Match(term, @"^document\.getElementById\(""(\w+)""\)\.value$")).Success) term = m.Groups[1].Value;
            // A name that neither a parameter nor values supplies fails here, and the message
            // names it.
            Assert.True(vars.ContainsKey(term), "the script reads " + term);
            return vars[term];
        }

        static string Local(string location) { return location.Substring(location.IndexOf("/Sites3/") + 1); }

        static List<string> Boxes(string body)
        {
            // Only tags that begin exactly <input type="checkbox" count. Their values, in page
            // order, are the ids offered for selection.
            return Regex.Matches(body, "<input type=\"checkbox\"[^>]*>").Cast<Match>().Select(b => Attr(b.Value, "value")).ToList();
        }

        /// <summary>The rows of a query, a row's values joined by " ", the rows by ",".</summary>
        string Col(string sql) { return string.Join(",", site.Rows(sql).Select(r => string.Join(" ", r.Values))); }

        /// <summary>
        /// A page counts as complete when it opens and closes with the fixed shell, and script,
        /// table and form each have as many closing tags as opening ones. A page whose output stops
        /// part way fails these counts.
        /// </summary>
        static void Whole(string body)
        {
            Assert.StartsWith("<!DOCTYPE html><html><head>", body);
            Assert.EndsWith("</body></html>", body.TrimEnd());
            Assert.Equal(Regex.Matches(body, "<script").Count, Regex.Matches(body, "</script>").Count);
            Assert.Equal(Regex.Matches(body, "<table").Count, Regex.Matches(body, "</table>").Count);
            Assert.Equal(Regex.Matches(body, "<form").Count, Regex.Matches(body, "</form>").Count);
        }

        [Fact]
        public void AddCandidatesListsTheSiteGroupsAndNewStudentsAndTheFormAddsThem()
        {
            // Only groups 701 and 704 should be offered. 702 has 1 in its third column and 703 a
            // different fourth column, while the null in 704 is kept. Student 703 is already a
            // candidate of test 701.
            site.Sql(@"insert into Class values (701, N'Nhóm 701', 0, 'HN'), (702, N'Nhóm 702', 1, 'HN'), (703, N'Nhóm 703', 0, 'HCM'), (704, N'Nhóm 704', null, 'HN');
                insert into Student values (701, 'sv701<b>', N'An', N'Lê', '', 1, '', 701), (702, 'sv702', N'Bình', N'Phạm', '', 0, '', 701),
                    (703, 'sv703', N'Chi', N'Đỗ', '', 0, '', 701), (704, 'sv704', N'Dũng', N'Vũ', '', 1, '', 703);
                insert into PaperBasedTest (pbt_id, subj_id, pbt_NOR, pbt_year, pbt_semester, pbt_ELChanged) values (701, 701, 2, 2024, 1, 0);
                insert into PBT_Tester (pbt_id, std_id) values (701, 703);");
            var browser = new Browser(site);
            const string page = "Sites3/POTestAdd_Student.aspx?class_id=701&subj_id=701&pbt_id=701&pbt_year=2024&semester=1&NOR=2";
            var body = browser.Get(page).Body;
            Whole(body);
            Assert.Contains("<option value=\"701\" selected >Nhóm 701</option>", body);
            Assert.Contains("<option value=\"704\">Nhóm 704</option>", body);
            Assert.DoesNotContain("Nhóm 702", body);
            Assert.DoesNotContain("Nhóm 703", body);
            // The username is HTML-escaped, so markup in the data cannot reach the page.
            Assert.Contains("<td>sv701&lt;b&gt;</td>", body);
            var boxes = Boxes(body);
            // 703 is already a candidate and 704 belongs to another group, which leaves 701 and
            // 702 to pick.
            Assert.Equal(new[] { "701", "702" }, boxes);
            Assert.Equal(6, Regex.Matches(body, "<th>").Count);
            Assert.Contains("var tong = 2;", body);
            // NOR is not a parameter of Back, so the test supplies the value the script reads
            // under that name.
            Assert.Equal("POTestStartDetail_Update.aspx?pbt_id=701&pbt_year=2024&semester=1&subj_id=701&NumberOfRoom=2",
                Follow(body, "Back(701, 701, 2024, 1)", values: new[] { "NOR", "2" }));
            Assert.Equal("POTestAdd_Student.aspx?pbt_year=2024&semester=1&class_id=704&pbt_id=701&NOR=2&subj_id=701",
                Follow(body, "choseSubject(704)"));

            // dosubmit(): the checked boxes' values into idMaSV, then form2 sent.
            Assert.Matches(@"getElementById\(""idMaSV""\)\.value = ids;[\s\S]*document\.form2\.submit\(\)", body);
            string formTag;
            var fields = Form(body, "name=\"form2\"", out formTag);
            Assert.Equal("Add", fields["Option"]);
            // This is what dosubmit() writes: all offered ids joined by commas, replacing the
            // hidden field's value.
            fields["idMaSV"] = string.Join(",", boxes);
            // The action is relative to Sites3, and the form is sent as a GET query.
            var reply = browser.Get("Sites3/" + Attr(formTag, "action") + "?" + Query(fields));
            Assert.EndsWith("/Sites3/POTestStartDetail_Update.aspx?pbt_id=701&pbt_year=2024&semester=1&subj_id=701&NumberOfRoom=2", reply.Location);
            // 703 was already there and appears only once. The add also sets pbt_ELChanged to 1.
            Assert.Equal("701,702,703", Col("select std_id from PBT_Tester where pbt_id = 701 order by std_id"));
            Assert.Equal("1", site.Scalar("select pbt_ELChanged from PaperBasedTest where pbt_id = 701"));
            // Reloaded, the page has nobody left in group 701 to offer.
            Assert.Empty(Boxes(browser.Get(page).Body));
        }

        [Fact]
        public void GroupPropertyShowsAndSetsWhetherTheGroupMayBeShuffled()
        {
            // A qgroup_PERM of 1 must show as the selected option.
            site.Sql("insert into QGroup (qgroup_id, qgroup_PERM) values (711, 1)");
            var browser = new Browser(site);
            // The page takes its group from the session, not from the query.
            browser.Session["qgroup_id"] = "711";
            var body = browser.Get("Sites3/QGroupProperty.aspx").Body;
            Whole(body);
            Assert.Contains("<option value=\"1\"  selected >", body);
            Assert.Equal("QuestionList.aspx?pQGroupID=711", Follow(body, "goBack()"));
            string formTag;
            // accept is the clicked submit. subQuestionsOrder is a select, not an input, so the
            // fields hold only accept until the test adds the choice.
            var fields = Form(body, "name=\"subQuestionsOrder\"", out formTag, "accept");
            // With no action the form goes back to its own page, so the test requests
            // QGroupProperty.aspx itself.
            Assert.Null(Attr(formTag, "action"));
            Assert.Equal("get", Attr(formTag, "method"));
            Assert.Equal(new[] { "accept" }, fields.Keys);
            fields["subQuestionsOrder"] = "0";
            var reply = browser.Get("Sites3/QGroupProperty.aspx?" + Query(fields));
            Assert.EndsWith("/Sites3/QuestionList.aspx?pQGroupID=711", reply.Location);
            Assert.Equal("0", site.Scalar("select qgroup_PERM from QGroup where qgroup_id = 711"));
            Assert.Contains("<option value=\"0\"  selected >", browser.Get("Sites3/QGroupProperty.aspx").Body);

            // A non-numeric choice is refused with an error text, and the stored 0 stays.
            fields["subQuestionsOrder"] = "x";
            Assert.Contains("Sai thuộc tính nhóm câu.", browser.Get("Sites3/QGroupProperty.aspx?" + Query(fields)).Body);
            Assert.Equal("0", site.Scalar("select qgroup_PERM from QGroup where qgroup_id = 711"));
        }

        [Fact]
        public void AnswerKeysSwapTheOptionColumnsStoreEssaysAndListFailures()
        {
            // Q721 and Q723 hold their option texts in the solution and three mix columns, and
            // Q722 has none. Q723 has 1 in its sixth column and must be refused, along with the
            // unknown code <i>QX.
            site.Sql(@"insert into WareHouse values (721, N'Kho 721');
                insert into Question values (721, null, 721, 'Q721', 'QT_ONEFOURTH', 0, 'sa', 'm1', 'm2', 'm3'),
                    (722, null, 721, 'Q722', 'QT_THESIS', 0, null, null, null, null), (723, null, 721, 'Q723', 'QT_ONEFOURTH', 1, 'la', 'l1', 'l2', 'l3');");
            var browser = new Browser(site);
            browser.Session["wh_id"] = "721";
            var body = browser.Get("Sites3/WareHouseQAnswerEditor.aspx").Body;
            Whole(body);
            Assert.Contains("Nhập đáp án câu hỏi cho kho Kho 721</h3>", body);
            // The script must join the code and answer lists with ##### into the two hidden
            // fields, the same separator the test uses below.
            Assert.Matches(@"question_code_list""\)\.value = \w+\.join\(""#####""\);\s*\S+""question_solution_list""\)\.value = \w+\.join\(""#####""\)", body);
            Func<string, string, string, string> send = (page, codes, answers) =>
            {
                string formTag;
                var fields = Form(page, "id=\"form1\"", out formTag);
                Assert.Null(Attr(formTag, "action"));
                // The fields come in page order. jaldelor is sent back as it stands, which the
                // stale case below relies on.
                Assert.Equal(new[] { "jaldelor", "wh_id", "question_code_list", "question_solution_list" }, fields.Keys);
                fields["question_code_list"] = codes;
                fields["question_solution_list"] = answers;
                return browser.Get("Sites3/WareHouseQAnswerEditor.aspx?" + Query(fields)).Body;
            };
            Func<string> columns = () => Col("select question_solution, question_mix1, question_mix2, question_mix3 from Question where question_id = 721");

            // Codes and answers pair by position: Q721 gets b, Q722 an essay text, Q723 A and
            // <i>QX C.
            var first = send(body, "Q721#####Q722#####Q723#####<i>QX", "b#####Bài giải#####A#####C");
            // Accepted pairs are echoed one per line with the letter upper-cased and the essay
            // text HTML-encoded.
            Assert.Contains("Q721 B\nQ722 " + HttpUtility.HtmlEncode("Bài giải") + "\n</textarea>", first);
            // Refused pairs are echoed, escaped, in the questionlist textarea.
            Assert.Contains("<textarea cols=\"100\" rows=\"10\" id=\"questionlist\">Q723 A\n&lt;i&gt;QX C\n</textarea>", first);
            Assert.Contains("không tồn tại, hoặc không ở kho này, hoặc đã bị khóa", first);
            // Answer B moves the text from the solution column into the second slot, so sa m1 m2
            // m3 becomes m1 sa m2 m3. The letter itself goes to QuestionSolution.
            Assert.Equal("m1 sa m2 m3", columns());
            // The essay answer is stored in QuestionSolution and also in Question's own solution
            // column.
            Assert.Equal("B,Bài giải", Col("select question_solution from QuestionSolution where question_id in (721, 722) order by question_id"));
            Assert.Equal("Bài giải", site.Scalar("select question_solution from Question where question_id = 722"));
            Assert.Equal("la l1 l2 l3", Col("select question_solution, question_mix1, question_mix2, question_mix3 from Question where question_id = 723"));

            // Changed again: the old swap undone first.
            var second = send(first, "Q721", "C");
            // Undoing B first restores sa m1 m2 m3; C then swaps sa into the third slot, giving m2
            // m1 sa m3.
            Assert.Equal("m2 m1 sa m3", columns());
            Assert.Equal("C", site.Scalar("select question_solution from QuestionSolution where question_id = 721"));

            // The first token is stale now: nothing changes.
            var stale = send(body, "Q721", "D");
            Assert.DoesNotContain("Đã cập nhật", stale);
            Assert.Equal("m2 m1 sa m3", columns());

            // Another key type is refused, even with a fresh token:
            browser.Session["wh_key_type"] = "5";
            var refused = send(second, "Q721", "A");
            Assert.Contains("Thầy/cô không có quyền truy cập chức năng này.</body></html>", refused);
            Assert.DoesNotContain("name=\"jaldelor\"", refused);
            Assert.Equal("m2 m1 sa m3", columns());
        }

        [Fact]
        public void TestGroupListWithAndWithoutCreateRightsAndItsNotes()
        {
            // Group 732 differs from 731 in its fourth column and must stay off the list.
            site.Sql(@"insert into TQTemplate values (731, N'Mẫu 731');
                insert into TestQuestionGroup values (731, N'Bộ 731', 731, 1, 731), (732, N'Bộ 732', 731, 2, 731);");
            var browser = new Browser(site);
            var body = browser.Get("Sites3/TQGroupList.aspx?pSubjectID=731").Body;
            Whole(body);
            Assert.Contains(">Bộ 731</a>", body);
            Assert.Contains("<td>Mẫu 731</td>", body);
            Assert.DoesNotContain("Bộ 732", body);
            Assert.Equal(6, Regex.Matches(body, "<th[ >]").Count);
            // The show link must open the group's own page.
            Assert.Contains("<h3>Bộ 731</h3>", browser.Get("Sites3/" + Follow(body, "showTQGroup(731, 731)")).Body);
            Assert.Equal("DoDeleteTQGroup.aspx?pSubjectID=731&tqg_id=731", Follow(body, "deleteTQGroup(731, 731)"));
            // title is what the rename prompt returns. The ampersand reaches the database intact,
            // so the link must carry it encoded.
            var rename = browser.Get("Sites3/" + Follow(body, "RenameTQGroup(731, 731)", values: new[] { "title", "Bộ & mới" }));
            Assert.Equal(302, rename.Status);
            Assert.Equal("Bộ & mới", site.Scalar("select tqg_title from TestQuestionGroup where tqg_id = 731"));

            Assert.Contains("Một bộ đề thi đã được xóa", browser.Get("Sites3/TQGroupList.aspx?pSubjectID=731&note=TQ_DELETED").Body);
            Assert.Contains("Một bộ đề thi đã được thêm", browser.Get("Sites3/TQGroupList.aspx?pSubjectID=731&note=TQ_ADDED").Body);

            // Without create_tq in the session, the title becomes an inert link and neither rename
            // nor delete is offered.
            browser.Session["create_tq"] = null;
            body = browser.Get("Sites3/TQGroupList.aspx?pSubjectID=731").Body;
            Whole(body);
            Assert.Contains("<a href=\"javascript:void(0);\">Bộ &amp; mới</a>", body);
            Assert.DoesNotContain("RenameTQGroup(731", body);
            Assert.DoesNotContain("deleteTQGroup(731", body);
        }

        [Fact]
        public void PrintedTestsOfAGroupWithTheirLinksAndNotes()
        {
            // Test question 751 has two printed versions, 752 and 753.
            site.Sql(@"insert into TestQuestionGroup values (751, N'Bộ 751', null, 1, 751);
                insert into TestQuestion values (751, 751); insert into PB_TQ values (752, 751), (753, 751);");
            var browser = new Browser(site);
            var body = browser.Get("Sites3/ShowTQ.aspx?tqg_id=751&pSubjectID=751&note=TQ_ADDED").Body;
            Whole(body);
            Assert.Contains("Một đề thi mới được tạo", body);
            Assert.Contains("id=\"useSingleOriginalTQ\"", body);
            // Printed ids are zero-padded to six digits.
            Assert.Contains("000752", body);
            Assert.Equal("printtq.aspx?tqg_id=751&pSubjectID=751&tq_id=751&pb_TQID=752", Follow(body, "printPBTQ(751, 752)"));
            Assert.Equal("PrintPBTQ_Answer.aspx?tqg_id=751&pSubjectID=751&pb_TQID=752&tq_id=751", Follow(body, "printPBTQ_Answer(752, 751)"));
            Assert.Equal("printotq.aspx?tqg_id=751&pSubjectID=751&tq_id=751", Follow(body, "printPreview(751)"));
            Assert.Contains("onclick=\"cmdCreatePBTQ();\"", body);
            // cmdCreatePBTQ assigns a src rather than the location. notq and useSingleOriginalTQ
            // are the ids of the fields it reads.
            Assert.Equal("CreatePBTQ.aspx?notq=3&tqg_id=751&useSingleOriginalTQ=1",
                Follow(body, "cmdCreatePBTQ()", ".src", "notq", "3", "useSingleOriginalTQ", "1"));
            Assert.Contains("Bộ 751", browser.Get("Sites3/" + Follow(body, "closeView()")).Body);
            Assert.Contains("Đề thi mới được tạo", browser.Get("Sites3/ShowTQ.aspx?tqg_id=751&pSubjectID=751&note=PBTQ_CREATED").Body);

            // Removing a printed test ends in a redirect, and Local turns its Location into the
            // next request's path.
            var removed = browser.Get("Sites3/" + Follow(body, "cmdRemovePBTQ(752)"));
            body = browser.Get(Local(removed.Location)).Body;
            Whole(body);
            Assert.Contains("Một đề thi được xóa", body);
            Assert.DoesNotContain("000752", body);
            Assert.Contains("000753", body);
        }

        [Fact]
        public void RenameFormatGroupShowsTheTitleRefusesAnEmptyNameAndSendsTheNewOne()
        {
            // Subject 761 has 1 in AccessRight's third column and 762 has 0. The title holds
            // double quotes, which the value attribute must escape and Attr decode.
            site.Sql("insert into AccessRight values (761, 1, 1), (762, 1, 0); insert into ReqFormatGroup values (761, N'Khối \"761\"');");
            var browser = new Browser(site);
            var body = browser.Get("Sites3/RenameReqFormatGroup.aspx?pSubjectID=761&pGocID=761").Body;
            Whole(body);
            string formTag;
            // agree is the clicked submit.
            var fields = Form(body, "name=\"form1\"", out formTag, "agree");
            Assert.Equal(new[] { "pSubjectID", "pGocID", "chapterName", "agree" }, fields.Keys);
            Assert.Equal("Khối \"761\"", fields["chapterName"]);
            fields["chapterName"] = "";
            // An empty name re-renders the page with an error instead of redirecting.
            body = browser.Get("Sites3/RenameReqFormatGroup.aspx?" + Query(fields)).Body;
            Whole(body);
            Assert.Contains("Tên nhóm phải khác trống", body);
            fields["chapterName"] = "Khoi & Moi";
            var reply = browser.Get("Sites3/RenameReqFormatGroup.aspx?" + Query(fields));
            // The redirect URL-encodes the new name, with a space as + and & as %26.
            Assert.EndsWith("/Sites3/ReqFormatGroup.aspx?pSubjectID=761&chapterName=Khoi+%26+Moi&pAction=RENAME_CHAPTER2&pGocID=761", reply.Location);
            // The row for subject 762 has 0 in that third column, and the page refuses access.
            Assert.Contains("Thầy/cô không có quyền truy cập dữ liệu này.", browser.Get("Sites3/RenameReqFormatGroup.aspx?pSubjectID=762&pGocID=761").Body);
        }

        /// <summary>The cells of the result row of one candidate (the name's inner table left out).</summary>
        static List<string> ResultRow(string body, string username)
        {
            // Tables of width 100% are removed first, so a nested table in the name cell cannot
            // split the outer row. This leaves that cell empty, as the expected rows show. The
            // match is non-greedy, so such a table must not contain another table.
            body = Regex.Replace(body, "<table width=\"100%\".*?</table>", "", RegexOptions.Singleline);
            foreach (Match row in Regex.Matches(body, "<tr>(.*?)</tr>", RegexOptions.Singleline))
            {
                var cells = Regex.Matches(row.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                    .Select(c => Regex.Replace(c.Groups[1].Value, "<[^>]*>", "").Trim()).ToList();
                // The username sits in the second cell. Rows with fewer cells, such as header
                // rows, are skipped.
                if (cells.Count > 1 && cells[1] == username) return cells;
            }
            throw new Exception("no row of " + username);
        }

        [Fact]
        public void ResultsByRoomWithPenaltiesConversionAndCategories()
        {
            // Subject 771 has no conversion or category rule. Subject 772 has both, which adds the
            // category column.
            site.Sql(@"insert into Subject values (771, N'Môn 771', '', ''), (772, N'Môn 772', '0:9.9:c;10:t:c;', '0:4.9:Yếu;5:t:Đạt;');
                insert into Punishment values (771, N'Trừ 20%', 0, 0, 20), (772, N'Trừ 2 điểm', 0, 1, 2);
                insert into PaperBasedTest (pbt_id, subj_id, pbt_description, pbt_NOR, pbt_date, pbt_session) values (771, 771, N'Thi 771', 2, '2024-01-05', 1),
                    (772, 772, N'Thi 772', 1, '2024-01-05', 1);
                insert into Student values (771, 'sv771', N'An', N'Hồ', '01/01/2003', 1, '', null), (772, 'sv772', N'Ba', N'Hồ', '', 0, '', null),
                    (773, 'sv773', N'Ca', N'Hồ', '', 1, '', null), (774, 'sv774', N'Da', N'Hồ', '', 1, '', null);
                insert into PBT_Tester (pbt_id, std_id, pb_TQID, orgMark, maxMark, test_room, punishment_id) values (771, 771, 11, 9, 10, 1, 771),
                    (771, 772, 12, 8, 10, 1, 772), (771, 773, 13, 5.5, 10, 2, null), (771, 774, 14, -1, 10, 2, null), (772, 771, 21, 14, 20, 1, null), (772, 772, 22, 6, 20, 1, 772);");
            var browser = new Browser(site);
            var body = browser.Get("Sites3/PBTestResult.aspx?subj_id=771&pbt_id=771&pbt_year=2024&semester=1").Body;
            Whole(body);
            // Room 1 must come first, and the room 2 heading must fall between sv772 and sv773,
            // where room 1's candidates end.
            int room1 = body.IndexOf("Phòng thi số: 1"), room2 = body.IndexOf("Phòng thi số: 2");
            Assert.True(room1 > 0 && room2 > body.IndexOf(">sv772<") && room2 < body.IndexOf(">sv773<"));
            Assert.Equal(2, Regex.Matches(body, "<th style=\"text-align:center;\">Điểm</th>").Count);
            Assert.DoesNotContain("Phân loại", body);
            // The cells are: order, username, the emptied name cell, birth date, gender for 1,
            // printed test 11, mark 7 from 9 under the 20% punishment, and the link cell.
            Assert.Equal(new[] { "1", "sv771", "", "01/01/2003", "Nam", "11", "7", "&gt;&gt;" }, ResultRow(body, "sv771"));
            // Gender 0 shows the other label, and 8 less the two-point punishment gives 6.
            Assert.Equal(new[] { "Nữ", "12", "6" }, ResultRow(body, "sv772").Skip(4).Take(3));
            Assert.Equal("5.5", ResultRow(body, "sv773")[6]);
            // A negative orgMark shows as a dash, with an empty link cell.
            Assert.Equal(new[] { "-", "" }, ResultRow(body, "sv774").Skip(6));
            Assert.Contains("MatchingTest(771, 773)", body);

            body = browser.Get("Sites3/PBTestResult.aspx?subj_id=772&pbt_id=772&pbt_year=2024&semester=1").Body;
            Whole(body);
            Assert.Contains("<th style=\"text-align:center;\">Phân loại</th>", body);
            // Marks are scaled to ten. 14 of 20 gives 7, and 6 of 20 gives 3, less 2 points for 1;
            // each mark then takes its category.
            Assert.Equal(new[] { "7", "Đạt" }, ResultRow(body, "sv771").Skip(6).Take(2));
            Assert.Equal(new[] { "1", "Yếu" }, ResultRow(body, "sv772").Skip(6).Take(2));
        }

        [Fact]
        public void RoomSettingsSaveAKeyAndMonitorNamesInsertingThenUpdating()
        {
            var browser = new Browser(site);
            // The reply starts with ok, then a script that tells the parent page which room was
            // saved.
            var body = browser.Get("Sites3/POTestRoomSettingsUpdate.aspx?p=781&r=1&k=78100000112345678901").Body;
            Whole(body);
            Assert.Contains("ok\r\n<script type=\"text/javascript\"> parent.document.getElementById(\"note\").innerHTML = \"Đã lưu mã giám sát phòng thi số 1\";", body);
            Assert.Equal("78100000112345678901", site.Scalar("select room_secretKey from TestRoomSettings where pbt_id = 781"));
            // A second key for the same room must replace the first, not add a row.
            browser.Get("Sites3/POTestRoomSettingsUpdate.aspx?p=781&r=1&k=78100000198765432109");

            body = browser.Get("Sites3/POTestRoomSettingsUpdate.aspx?p=781&r=2&m=1&v=" + HttpUtility.UrlEncode("Cô Lan")).Body;
            Assert.Contains("Đã lưu tên CBCT 1 của phòng thi số 2", body);
            browser.Get("Sites3/POTestRoomSettingsUpdate.aspx?p=781&r=2&m=2&v=" + HttpUtility.UrlEncode("Thầy Nam"));
            browser.Get("Sites3/POTestRoomSettingsUpdate.aspx?p=781&r=2&m=1&v=" + HttpUtility.UrlEncode("Cô Mai"));
            // Room 1 keeps only its latest key, with both monitor names empty. Room 2 has no key;
            // the third monitor request replaced the first as monitor 1, and the second remains
            // monitor 2. An empty column leaves two spaces side by side.
            Assert.Equal("1 78100000198765432109  ,2  Cô Mai Thầy Nam", Col("select room_sn, room_secretKey, room_monitor1, room_monitor2 from TestRoomSettings where pbt_id = 781 order by room_sn"));
        }

        [Fact]
        public void AMonitorRecordsAPunishmentWithTheRightKeyOnly()
        {
            const string key = "7910000011234567890";
            // Room 1 of test 791 holds the key. Recording punishment 791 must set forbidden to 1.
            site.Sql(@"insert into TestRoomSettings values (791, 1, '" + key + @"', null, null);
                insert into Student values (791, 'sv791', N'Giang', N'Lý', '01/01/2003', 1, 'x', null);
                insert into PBT_Tester (pbt_id, std_id, forbidden, punishment_id) values (791, 791, 0, 0);
                insert into Punishment values (791, N'Đình chỉ', 1, 1, 0);");
            var browser = new Browser(site);
            // A key that matches no room setting is refused before any candidate is shown.
            Assert.Contains("Mã giám sát không hợp lệ.", browser.Get("Sites3/POTestPunishment.aspx?key=7910000019999999999&std_id=791").Body);

            var body = browser.Get("Sites3/POTestPunishment.aspx?key=" + key + "&std_id=791").Body;
            Whole(body);
            Assert.Contains("Họ tên thí sinh: L&#253; Giang", body);
            Assert.Contains("<option value = \"791\">Đình chỉ</option>", body);
            Assert.Contains("id=\"btnaccept\"", body);
            // The back handler is found by its marker and leads to the monitor page with the same
            // key.
            Assert.Equal("POTestMonitorDirect.aspx?key=" + key, Follow(body, "\"btnback\").onclick"));
            // punishment_id and punishment_reason are the ids of the fields the accept handler
            // reads. The result is a query string appended to this page's address.
            var url = Follow(body, "\"btnaccept\").onclick", values: new[] { "punishment_id", "791", "punishment_reason", "Nhìn bài & nói" });
            var reply = browser.Get("Sites3/POTestPunishment.aspx" + url);
            Assert.EndsWith("/Sites3/POTestMonitorDirect.aspx?key=" + key, reply.Location);
            const string tester = "select punishment_id, punishment_reason, forbidden from PBT_Tester where pbt_id = 791";
            Assert.Equal("791 Nhìn bài & nói 1", Col(tester));
            body = browser.Get("Sites3/POTestPunishment.aspx?key=" + key + "&std_id=791").Body;
            Assert.Contains("<option value = \"791\" selected=selected>", body);
            Assert.Contains(">" + HttpUtility.HtmlEncode("Nhìn bài & nói") + "</textarea>", body);

            // Choosing 0 clears the punishment: the reason becomes empty and forbidden returns to
            // 0.
            browser.Get("Sites3/POTestPunishment.aspx" + Follow(body, "\"btnaccept\").onclick", values: new[] { "punishment_id", "0", "punishment_reason", "x" }));
            Assert.Equal("0  0", Col(tester));
        }

        [Fact]
        public void KeyPromptSendsTheKeyToTheMonitorPage()
        {
            var body = new Browser(site).Get("testmonitor/keypromt.aspx").Body;
            Whole(body);
            Assert.Contains("background-color:Navy;", body);
            string formTag;
            var fields = Form(body, "name=\"key\"", out formTag);
            // The form leaves testmonitor for Sites3, with key as its only field.
            Assert.Equal("../Sites3/POTestMonitorDirect.aspx", Attr(formTag, "action"));
            Assert.Equal(new[] { "key" }, fields.Keys);
        }

        [Fact]
        public void EditRefTextTellsTheParentListToRefresh()
        {
            var browser = new Browser(site);
            var body = browser.Get("Sites3/editRefText2.aspx?needref=1&maxid=42").Body;
            Whole(body);
            // needref=1 with a numeric maxid asks the parent list to refresh at that id. A
            // non-numeric maxid drops the argument, and without needref there is no call.
            Assert.Contains("<script type=\"text/javascript\">parent.back2TheList(42);</script>", body);
            Assert.Contains("parent.back2TheList();", browser.Get("Sites3/editRefText2.aspx?needref=1&maxid=x").Body);
            body = browser.Get("Sites3/editRefText2.aspx").Body;
            Whole(body);
            Assert.DoesNotContain("back2TheList", body);
        }

        [Fact]
        public void LecturersOfTheSiteWithEditAndDeleteLinks()
        {
            site.Sql(@"insert into Lecturer values (801, 'gv801', N'Cô Hạnh', N'ThS', 'S25', 'P'), (802, 'gv802', N'Thầy Quản', N'', 'S25', 'A'),
                (803, 'gv803', N'Cô Khác', N'TS', 'HN', 'P'), (804, 'gv''804', N'Cô Tư', N'', 'S25', 'P');");
            var browser = new Browser(site);
            // Only lecturers of office S25 are listed: 802 is left out by its last column and 803
            // by its site.
            browser.Session["office_site"] = "S25";
            var body = browser.Get("Sites3/adminUpdate_Lecturer.aspx").Body;
            Whole(body);
            Assert.Equal(6, Regex.Matches(body, "<th[ >]").Count);
            Assert.Contains("<tr id=\"row801\">", body);
            Assert.Contains("C&#244; Hạnh", body);
            Assert.DoesNotContain("gv802", body);
            Assert.DoesNotContain("gv803", body);
            Assert.Equal("adminEdit_Lecturer.aspx?lecturer_id=801", Follow(body, "EditLecturerCmd(801)"));
            Assert.Contains("DeleteLecturerCmd(801, 'gv801')", body);
            Assert.Contains("DeleteLecturerCmd(804, 'gv\\u0027804')", body);
            Assert.Matches(@"function DeleteLecturerCmd\(id, username\) \{\s*if \(confirm\(", body);
            // Follow binds id and username from the call before building the delete link.
            Assert.Equal("adminDelete_Lecturer.aspx?lecturer_id=801&lecturer_username=gv801", Follow(body, "DeleteLecturerCmd(801, 'gv801')"));
        }

        [Fact]
        public void AddSubjectFormHasTheSubjectFields()
        {
            var body = new Browser(site).Get("Sites3/adminAdd_Subject.aspx").Body;
            Whole(body);
            string formTag;
            var fields = Form(body, "name=\"form1\"", out formTag);
            // The add form posts to the edit page and holds the three subject fields.
            Assert.Equal("adminEdit_Subject.aspx", Attr(formTag, "action"));
            Assert.Equal(new[] { "subj_name", "subj_markConversionRule", "subj_catRule" }, fields.Keys);
            Assert.Contains("type=\"submit\"", body);
        }

        [Fact]
        public void AccessRightListsLecturersWithoutAccessAndItsSubmitGrantsIt()
        {
            site.Sql(@"insert into Subject values (811, N'Môn 811', '', '');
                insert into Lecturer values (811, 'gv811', N'Cô A', '', 'S27', 'P'), (812, 'gv812', N'Thầy B', '', 'S27', 'P'),
                    (813, 'gv813', N'Cô C', '', 'HN', 'P'), (814, 'gv814', N'Cô D', '', 'S27', 'P');
                insert into AccessRight (subj_id, lecturer_id) values (811, 814);");
            var browser = new Browser(site);
            browser.Session["office_site"] = "S27";
            var body = browser.Get("Sites3/adminAdd_AccessRight.aspx?jubj_id=811").Body;
            Whole(body);
            Assert.Contains("Thêm cán bộ có quyền sử dụng môn M&#244;n 811", body);
            var boxes = Boxes(body);
            // 813 belongs to another office and 814 already has access, which leaves 811 and 812.
            Assert.Equal(new[] { "811", "812" }, boxes);
            Assert.Contains("onclick=\"dosubmit();\"", body);
            Assert.Equal("adminUpdate_AccessRight.aspx?jubj_id=811", Follow(body, "goBack()"));

            // idMaGV is filled the way dosubmit would find it once both boxes are checked.
            var url = Follow(body, "dosubmit()", values: new[] { "idMaGV", string.Join(",", boxes) });
            // The ids are passed unencoded, and tong counts them: two.
            Assert.Equal("adminEdit_AccessRight.aspx?jubj_id=811&tong=2&idMaGV=811,812", url);
            var reply = browser.Get("Sites3/" + url);
            // The two new ids are added alongside 814.
            Assert.Equal("811,812,814", Col("select lecturer_id from AccessRight where subj_id = 811 order by lecturer_id"));

            // The redirect returns to the list, which now has nobody left to add.
            body = browser.Get(Local(reply.Location)).Body;
            Whole(body);
            Assert.Contains("Không còn cán bộ nào chưa có quyền sử dụng môn này!", body);
            Assert.DoesNotContain("type=\"checkbox\"", body);
        }
    }
}
