/*
 * Wraps one SQL Server connection per DBCommon instance and offers helpers that run plain or
 * parameterized statements, run a batch inside a transaction, or fill a query result into a
 * DataTable; the helpers catch their own errors and return 0 or null instead. JaldeloriTest holds
 * static configuration strings that application startup reads and writes, plus static helpers used
 * across pages: HTML cleanup, reversible scrambling of stored passwords, random password resets
 * for test takers, reordering of date strings, spelling numbers as Vietnamese words, MD5 hashing
 * and answer-label substitution. Each of its database helpers creates a DBCommon, runs its
 * statements and calls CloseConn before returning.
 */
using System;
using System.Configuration;
using System.Web.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;


namespace Jaldelor
{

    /// <summary>
    /// The constructor opens the connection, so every instance holds a live connection until
    /// CloseConn runs. The finalizer calls CloseConn again, and CloseConn swallows exceptions, so
    /// closing twice does not throw.
    /// </summary>
    public class DBCommon
    {
        /// <summary>
        /// DoSQL, DoSQLWithParameters, OpenRS and OpenRSWithParameters all share this connection.
        /// Each call overwrites the CommandText of m_Cmd, and any parameters added by a
        /// parameterized call stay on it until the next parameterized call clears them.
        /// </summary>
        private SqlConnection m_Conn;
        private SqlCommand m_Cmd;

        private void OpenConn()
        {
            // The connection string comes from the appSettings key connectionString. Open has no
            // try block around it, so a bad or missing setting makes new DBCommon() throw rather
            // than failing later.
            m_Conn = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["connectionString"]);
           
            m_Conn.Open();
            // A single reusable text command is bound to this connection, and every
            // non-transactional helper runs through it.
            m_Cmd = new SqlCommand();
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandType = CommandType.Text;
        }

        /// <summary>
        /// Disposes the command first, then closes and disposes the connection. Any exception is
        /// swallowed, including one from a second call made by the finalizer.
        /// </summary>
        public void CloseConn()
        {
            try
            {
                m_Cmd.Dispose();
                m_Conn.Close();
                m_Conn.Dispose();
            }
            catch { }
        }

        public DBCommon()
        {
            OpenConn();
        }

        ~DBCommon()
        {
            CloseConn();
        }


        /// <summary>
        /// Returns the rows-affected count from ExecuteNonQuery, or 0 if execution throws, so the
        /// caller cannot tell a failure from a statement that touched no rows.
        /// </summary>
        public int DoSQL(string sql)
        {
            int retVal = 0;
            try
            {
                m_Cmd.CommandText = sql;
                retVal = m_Cmd.ExecuteNonQuery();

            }
            catch { }
            return retVal;
        }


        public int DoSQLWithParameters(string sql, string[] paraNames, SqlDbType[] paraTypes, object[] paraValues)
        {
            int retVal = 0;
            try
            {
                m_Cmd.CommandText = sql;
                // m_Cmd is reused, so parameters from an earlier call must be removed before
                // adding new ones with possibly the same names.
                m_Cmd.Parameters.Clear();

                for(int i=0; i<paraNames.Length;i++)
                {
                    m_Cmd.Parameters.Add(new SqlParameter (paraNames[i],paraTypes[i]));
                    m_Cmd.Parameters[paraNames[i]].Value = paraValues[i];
                }

                retVal = m_Cmd.ExecuteNonQuery();
 
            }
            catch { }
            return retVal;
        }

        /// <summary>
        /// Each non-blank statement runs in a new SqlCommand enlisted in the transaction, not in
        /// m_Cmd. The return value is the sum of rows affected; for example, 2 and 3 give 5. Any
        /// exception, such as a null entry failing at Trim, rolls everything back and returns 0.
        /// BeginTransaction sits outside the try, so a failure there propagates to the caller.
        /// </summary>
        public int DoSQLsTransaction(string[] sqls)
        {
            int retVal = 0;
            SqlTransaction trans = m_Conn.BeginTransaction();
            try
            {
                for(int i=0; i<sqls.Length; i++)
                {
                    if(sqls[i].Trim() !="")
                        retVal += new SqlCommand(sqls[i], m_Conn, trans).ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch
            {
                trans.Rollback();
                retVal = 0;
            }
            return retVal;
        }


        /// <summary>
        /// Fills the result into a DataSet table named "dbtbl" and returns the first table, or null
        /// if anything throws.
        /// </summary>
        public DataTable OpenRS(string sql)
        {
            DataTable table = null;
            try
            {
                m_Cmd.CommandText = sql;
                SqlDataAdapter adapter = new SqlDataAdapter(m_Cmd);
                DataSet rsLV = new DataSet();
                rsLV.Clear();
                adapter.Fill(rsLV, "dbtbl");
                table = rsLV.Tables[0];

            }
            catch { }

            return table;
        }
        
    
         /// <summary>
         /// Binds parameters the same way as DoSQLWithParameters, then fills the result the same
         /// way as OpenRS. It returns null on error, and callers such as ChangeExPass read Rows
         /// from the result without checking for null.
         /// </summary>
         public DataTable OpenRSWithParameters(string sql, string[] paraNames, SqlDbType[] paraTypes, object[] paraValues)
        {
            DataTable table = null;
            try
            {
                m_Cmd.CommandText = sql;

                m_Cmd.Parameters.Clear();

                for(int i=0; i<paraNames.Length;i++)
                {
                    m_Cmd.Parameters.Add(new SqlParameter (paraNames[i],paraTypes[i]));
                    m_Cmd.Parameters[paraNames[i]].Value = paraValues[i];
                }
                
                SqlDataAdapter adapter = new SqlDataAdapter(m_Cmd);
                DataSet rsLV = new DataSet();
                rsLV.Clear();
                adapter.Fill(rsLV, "dbtbl");
                table = rsLV.Tables[0];

            }
            catch { }

            return table;
        }

    }
    
    /// <summary>
    /// Its static fields are shared across the whole process and every request, so one write from
    /// Application_Start is visible to all pages.
    /// </summary>
    public class JaldeloriTest
    {
        /// <summary>
        /// Starts at "0", and Global.Application_Start overwrites it with "1" or "0".
        /// </summary>
        static public string cfg_hasLicence = "0";
        /// <summary>
        /// Application_Start searches this whole string for the volume serial as a substring, so a
        /// match does not have to be a complete comma-separated entry.
        /// </summary>
        static public string cfg_serialNum = "947087287,715433569,888027567,2953402077,3333000044,1153354137,3868833093,2292584651,48144568,203.0.113.10,3154596196,1854160242,203.0.113.11";
        
        static public string cfg_qbManager = "1";

        static public string cfg_testOnline = "1";
       

        /// <summary>
        /// Builds an HTML message in Vietnamese saying the software is unlicensed or the licence
        /// has expired, followed by contact lines separated by &lt;br/&gt;.
        /// </summary>
        public static string licence() { 
            string result = "Quý vị chưa được cấp phép sử dụng phần mềm này hoặc giấy phép sử dụng (licence) đã hết hạn. <br/><br/>";
            result += "Vui lòng liên hệ với nhà cung cấp:<br/>";
            result += "Email: support@vendor.example <br/>";
            result += "Mobile: 0900.000.000 <br/>";
            return result;
        }
        /// <summary>
        /// Returns markup for a page head: title, charset and compatibility meta tags, viewport,
        /// favicon and the Bootstrap stylesheet, all with root-relative paths.
        /// </summary>
        public static string PageHeaders()
        { 
            string pageHeader = "<title>iTest - Giải pháp toàn diện cho tổ chức thi</title>";
            pageHeader += "<meta http-equiv=\"Content-Type\" content=\"text/html;\"/>";
            pageHeader += "<meta charset=\"utf-8\"/>";
            pageHeader += "<meta name=\"keywords\" content=\"Ngân hàng đề, thi trực tuyến, testonline, online examination\"/>";
            pageHeader += "<meta name=\"description\" content=\"Ngân hàng đề và thi trực tuyến\"/>";
            pageHeader += "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"/>";
            pageHeader += "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"/>";
            pageHeader += "<link  rel=\"Shortcut Icon\" href=\"/logos/Jaldelor.ico\"/>";
            pageHeader += "<link href=\"/bootstrap-3.1.1-dist/css/bootstrap.min.css\" rel=\"stylesheet\"/>";
            return pageHeader;
        }

        /// <summary>
        /// Works in three passes. The first removes HTML comments. The second strips trailing line
        /// breaks, non-breaking spaces and spaces. The third checks whether the plain text is a
        /// special marker, and if so returns that marker instead of the HTML.
        /// </summary>
        public static string StringSanitize(string input)
        {
            
            string result = input;
            int a = 0;
            int k = 0;
            while(true) { 
                a=result.IndexOf("<!--");
                k=result.IndexOf("-->");
                // Each loop removes everything from the first "<!--" through the first "-->", so
                // "a<!--x-->b" becomes "ab". If "-->" comes before "<!--", or either one is
                // missing, the loop stops.
                if(a<k&a>=0) { 
                    result = result.Substring(0, a)+result.Substring(k+3);
                }
                else break;
            }

            // Trailing items are removed one at a time until none is left, so "x &nbsp;<br>"
            // becomes "x &nbsp;", then "x ", then "x". Because of the strict length checks, a
            // string that is exactly "&nbsp;" or a single space is kept.
            while(true) { 
                if((result.Length>=4) && (result.Substring(result.Length-4)=="<br>")) { 
                    result = result.Substring(0, result.Length-4);
                }
                else if((result.Length>6)&&(result.Substring(result.Length-6)=="&nbsp;")) { 
                    result = result.Substring(0, result.Length-6);
                }
                else if((result.Length>1)&&(result.Substring(result.Length-1)==" ")) { 
                    result = result.Substring(0, result.Length-1);
                }
                else break;
            }
           

            // This copy has tags and &nbsp; removed, is trimmed and is lowercased. If it equals
            // "-" or "[video]", or is wrapped in braces, it replaces the result, so "<p>{Đ}</p>"
            // becomes "{đ}". Otherwise the HTML from the second pass is returned.
            string result_short = result;
            while(true) { 
                a=result_short.IndexOf("<");
                k=result_short.IndexOf(">");
                if(a<k&a>=0) { 
                    result_short = result_short.Substring(0, a)+result_short.Substring(k+1);
                }
                else break;
            }
            result_short = result_short.Replace("&nbsp;", "").Trim().ToLower();
            if((result_short=="-") || (result_short=="[video]") || ((result_short.Length>0)&&(result_short[0]=='{')&&(result_short[result_short.Length-1]=='}')))
                result = result_short;
            
            return result;
        }

        /// <summary>
        /// The id is an int and is concatenated into the SQL. DoSQL swallows any error, so a failed
        /// delete goes unnoticed.
        /// </summary>
        public static void DeleteQuestion(int pQuestionID)
        {
            DBCommon con = new DBCommon();
            con.DoSQL("Delete from Question where question_id = "+pQuestionID.ToString());
            con.CloseConn();
        }
        
        /// <summary>
        /// Deletes the group's questions before the group row. These are two separate statements
        /// with no transaction, so if the second one fails, the questions are already gone.
        /// </summary>
        public static void DeleteQGroup(int pQGroupID)
        {
            DBCommon con = new DBCommon();
            con.DoSQL("Delete from Question where qgroup_id = " + pQGroupID.ToString());
            con.DoSQL("Delete from QGroup where qgroup_id = " + pQGroupID.ToString());
            con.CloseConn();
        }
        /// <summary>
        /// Stores subQuestionsOrder in qgroup_PERM. The group id is passed as a string and bound as
        /// NVarChar.
        /// </summary>
        public static void SetQGroupProperties(string subQuestionsOrder, string pQGroupID)
        {
            DBCommon con = new DBCommon();
            con.DoSQLWithParameters("Update QGroup set qgroup_PERM = @perm where qgroup_id = @qgroup_id",
                new string[] { "@perm", "@qgroup_id" },
                new SqlDbType[] { SqlDbType.NVarChar, SqlDbType.NVarChar },
                new object[] { subQuestionsOrder, pQGroupID });
            con.CloseConn();
        }
        /// <summary>
        /// Stores the given file name in the qgroup_img column of the group.
        /// </summary>
        public static void SetQGroupVideo(string videofile, string pQGroupID)
        {
            DBCommon con = new DBCommon();
            con.DoSQLWithParameters("Update QGroup set qgroup_img = @videofile where qgroup_id = @qgroup_id",
                new string[] { "@videofile", "@qgroup_id" },
                new SqlDbType[] { SqlDbType.NVarChar, SqlDbType.NVarChar },
                new object[] { videofile, pQGroupID });
            con.CloseConn();
        }

        /// <summary>
        /// Turns a password stored in DoEncode format back into readable text.
        /// </summary>
        public static string ExposePass(string userPassword)
        {
            return DoDecode(userPassword);
        }

        /// <summary>
        /// Reverses DoEncode. Taking the characters at odd indices of "x1x3x2x4" gives "1324". The
        /// first half, "13", holds the characters from even positions and the second half, "24",
        /// those from odd positions, and interleaving them gives "1234". For an odd-length
        /// original, the "_" padding added by DoEncode stays at the end, so "123" comes back as
        /// "123_".
        /// </summary>
        public static string DoDecode(string cText)
        {
            int len = cText.Length;
            string decodedText = "";
            for(int i=1; i<len; i++)
            {
                if(i%2==1)
                {
                    decodedText += cText.Substring(i,1);
                }
            }
            len = decodedText.Length/2;
            string originalText = decodedText.Substring(0,len);             
            string junkText = decodedText.Substring(len);
            string encodedText = "";
            
            for(int i=0; i<len; i++)
            {
                encodedText += (originalText.Substring(i,1))+(junkText.Substring(i,1));
            }
            return encodedText;
        }

        /// <summary>
        /// Returns a value from minValue up to but not including maxValue. For (1000, 9999) the
        /// range is 8999, so results run from 1000 to 9998. Equal bounds cause a modulo by zero,
        /// which throws DivideByZeroException.
        /// </summary>
        private static int SecureRandomNumber(int minValue, int maxValue)
        {
            byte[] buffer = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            return minValue + (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(maxValue - minValue));
        }

        /// <summary>
        /// Gives each test taker listed for pbt_id a separate new eight-digit password: two
        /// four-digit numbers are joined and passed through DoEncode. All the UPDATE statements are
        /// concatenated into one batch and sent with a single DoSQL. The std_id values are embedded
        /// in the SQL text, so DB_SafeInput doubles any quotes in them. When no rows are found, no
        /// statement is sent.
        /// </summary>
        public static void ChangeExPass(string pbt_id)
        {
            DBCommon myDBCommon = new DBCommon();

            string SQLs = "";
            DataTable dtStudents = myDBCommon.OpenRSWithParameters("select std_id from PBT_Tester where pbt_id = @pbt_id",
                new string[] { "@pbt_id" }, new SqlDbType[] { SqlDbType.NVarChar }, new object[] { pbt_id });
            for (int k = 0; k < dtStudents.Rows.Count; k++)
            {
                SQLs += @"update Student set std_password='" + DoEncode(SecureRandomNumber(1000, 9999).ToString() + SecureRandomNumber(1000, 9999).ToString()) + @"' where std_id = '" + DB_SafeInput(dtStudents.Rows[k]["std_id"].ToString()) + @"';";
            }
            dtStudents.Clear();
            dtStudents.Dispose();
            if (SQLs.Length > 0)
                myDBCommon.DoSQL(SQLs);
            myDBCommon.CloseConn();
        }

        /// <summary>
        /// Generates one password before the loop and writes that same encoded value for every test
        /// taker listed for pbt_id.
        /// </summary>
        public static void SetTheSameExPass(string pbt_id)
        {
            string tmpPass = DoEncode(SecureRandomNumber(1000, 9999).ToString() + SecureRandomNumber(1000, 9999).ToString());
        
            DBCommon myDBCommon = new DBCommon();

            string SQLs = "";
            DataTable dtStudents = myDBCommon.OpenRSWithParameters("select std_id from PBT_Tester where pbt_id = @pbt_id",
                new string[] { "@pbt_id" }, new SqlDbType[] { SqlDbType.NVarChar }, new object[] { pbt_id });
            for (int k = 0; k < dtStudents.Rows.Count; k++)
            {
                SQLs += @"update Student set std_password='" + tmpPass + @"' where std_id = '" + DB_SafeInput(dtStudents.Rows[k]["std_id"].ToString()) + @"';";
            }
            dtStudents.Clear();
            dtStudents.Dispose();
            if (SQLs.Length > 0)
                myDBCommon.DoSQL(SQLs);
            myDBCommon.CloseConn();
        }

        /// <summary>
        /// Pads odd-length text with "_". It then writes a random digit before each character at an
        /// even index, followed by a random digit before each character at an odd index, so "123"
        /// becomes "d1d3d2d_" where each d is a random digit. The output is twice the padded
        /// length, and an empty input gives "".
        /// </summary>
        public static string DoEncode(string pText)
        {
            string junkText = "0987654321";
            string originalText = pText;
            if (originalText.Length % 2 == 1)
                originalText += "_";

            Random rd1 = new Random();
            int len = originalText.Length;
            string encodedText = "";
            
            for (int i = 0; i < len; i++)
            {
                if (i % 2 == 0)
                {
                    encodedText += junkText.Substring(rd1.Next(10), 1);
                    encodedText += (originalText.Substring(i, 1));
                }
            }
            for (int i = 1; i < len; i++)
            {
                if (i % 2 == 1)
                {
                    encodedText += junkText.Substring(rd1.Next(10), 1);
                    encodedText += (originalText.Substring(i, 1));
                }
            }
            return encodedText;
        }
        /// <summary>
        /// Trims the string and repeats the replacement of double spaces until nothing changes, so
        /// four spaces become two and then one. Only space characters are collapsed.
        /// </summary>
        public static string stdString(string str)
        {
            string result = str.Trim();

            while (true) { 
                string tmp =  result.Replace("  ", " ");
                if (result == tmp) break;
                result = tmp;
            }
            return result;
        }

        /// <summary>
        /// Formats as day/month/year with no zero padding, so day 5 of month 3 starts with "5/3/".
        /// </summary>
        public static string DateToString(DateTime myDate)
        {
            return myDate.Day.ToString()+"/"+myDate.Month.ToString()+"/"+myDate.Year.ToString();
        }

        /// <summary>
        /// Keeps only the text before the first space, then swaps the first two slash-separated
        /// parts, so "3/5/Y" becomes "5/3/Y". An empty input is returned as it is. An input with
        /// fewer than two slashes makes Substring throw.
        /// </summary>
        public static string DateToString(string edate)
        {
            edate = edate.Trim().Split(' ')[0]; //Loại bỏ phần giờ

            if (edate == "")
            {
                return edate;
            }
            string dd = "";
            string mm = "";
            string yyyy = "";
            int j1 = 0;
            int j2 = 0;
            int count = 0;
            for (int i = 0; i < edate.Length; i++)
            {
                if (edate[i] == '/')
                {
                    if (count == 0)
                    {
                        j1 = i;
                        count++;
                    }
                    else if (count == 1)
                    {
                        j2 = i;
                        count++;
                    }
                }
            }
            mm = edate.Substring(0, j1);
            dd = edate.Substring(j1 + 1, j2 - j1 - 1);
            yyyy = edate.Substring(j2 + 1, edate.Length - j2 - 1);
            return dd + "/" + mm + "/" + yyyy;
        }
        /// <summary>
        /// Uses the same slash scan but reads the parts as day, month, year and returns
        /// month/day/year. It does not trim or drop a time part, and an input with fewer than two
        /// slashes, including an empty one, makes Substring throw.
        /// </summary>
        public static string StringToDate(string myDate)
        {
            string dd = "";
            string mm = "";
            string yyyy = "";
            int j1 = 0;
            int j2 = 0;
            int count = 0;
            for (int i = 0; i < myDate.Length; i++)
            {
                if (myDate[i] == '/')
                {
                    if (count == 0)
                    {
                        j1 = i;
                        count++;
                    }
                    else if (count == 1)
                    {
                        j2 = i;
                        count++;
                    }
                }
            }
            dd = myDate.Substring(0, j1);
            mm = myDate.Substring(j1 + 1, j2 - j1 - 1);
            yyyy = myDate.Substring(j2 + 1, myDate.Length - j2 - 1);
            return mm + "/" + dd + "/" + yyyy;
        }
        /// <summary>
        /// Replaces PM with CH and AM with SA, splits on "/" and swaps the first two parts, so
        /// "3/5/Y 2:00:00 PM" becomes "5/3/Y 2:00:00 CH". An empty input, or one that does not
        /// split into exactly three parts, gives "".
        /// </summary>
        public static string time_entovn(string etime)
        {
            if (etime == "")
                return "";
            string[] result = System.Text.RegularExpressions.Regex.Split(etime.Replace("PM","CH").Replace("AM","SA"), "/");
            if (result.Length != 3)
                return "";
            else
            {
                return result[1] + "/" + result[0] + "/" + result[2];
            }

        }

        /// <summary>
        /// Returns the Vietnamese word for 0 through 8. Any other value, including negatives or
        /// values above 9, gives the word for nine.
        /// </summary>
        public static string wordADigit(int d)
        {
            if (d == 0) return "không";
            if (d == 1) return "một";
            if (d == 2) return "hai";
            if (d == 3) return "ba";
            if (d == 4) return "bốn";
            if (d == 5) return "năm";
            if (d == 6) return "sáu";
            if (d == 7) return "bảy";
            if (d == 8) return "tám";
            return "chín";
        }
        /// <summary>
        /// Splits number into hundreds n, tens b and units a. The hundreds word appears when n &gt;
        /// 0, or when lessAThoudsand is false and number &gt; 0, which makes an inner group such as
        /// 5 read "không trăm ... lẻ năm". Units after a tens digit above 1 use the forms mốt, tư
        /// and lăm, and after "mười" a 5 becomes lăm. The suffix s and ", " are added only when the
        /// group produced text, so a zero group disappears entirely.
        /// </summary>
        public static string wordASmallNumber(int number, bool lessAThoudsand, string s)
        {
            int n = number;
            int a = n % 10;
            n = n / 10;
            int b = n % 10;
            n = n / 10;
            string result = "";
            if (n > 0 || (!lessAThoudsand && number > 0))
            {
                result = result + wordADigit(n) + " trăm ";
            }
            if (b == 0)
            {
                if (a > 0)
                {
                    if (result != "")
                        result += " lẻ ";
                    result += wordADigit(a);
                }
            }
            else
                if (b > 1)
                {
                    result = result + " " + wordADigit(b) + " mươi";
                    if (a == 1)
                        result += " mốt";
                    else
                        if (a == 4)
                            result += " tư";
                        else
                            if (a == 5)
                                result += " lăm";
                            else
                                if (a > 0)
                                    result = result + " " + wordADigit(a);
                }
                else
                {
                    result += " mười";
                    if (a == 5)
                        result += " lăm";
                    else if (a > 0)
                        result = result + " " + wordADigit(a);
                }
            if (s != "" && result != "")
                result = result + " " + s + ", ";
            return result;
        }
        /// <summary>
        /// Zero returns "Không". Below 1000, one group is used with no capitalization. Otherwise
        /// the number is taken in groups of three from the lowest, and a group uses full hundreds
        /// unless it is the highest one. For 1,000,000 the two lower groups are empty and the top
        /// group gives "một triệu, ", which becomes "Một triệu". For 1005 the result is "Một nghìn,
        /// không trăm  lẻ năm".
        /// </summary>
        public static string wordANumber(int number)
        {
            string result = "";
            if (number == 0)
            {
                return "Không";
            }

            if (number < 1000)
            {
                result = wordASmallNumber(number, true, "");
            }
            else
            {
                int n = number;
                int b = n % 1000;
                n = n / 1000;
                result = wordASmallNumber(b, false, "");


                b = n % 1000;
                n = n / 1000;
                if(n>0) result = wordASmallNumber(b, false, "nghìn")+result;
                else result = wordASmallNumber(b, true, "nghìn") + result;

                if (n > 0)
                {
                    b = n % 1000;
                    n = n / 1000;
                    if (n>0) result = wordASmallNumber(b, false, "triệu") + result;
                    else result = wordASmallNumber(b, true, "triệu") + result;
                }
                if (n > 0)
                {
                    b = n % 1000;
                    n = n / 1000;
                    if (n > 0) result = wordASmallNumber(b, false, "tỷ") + result;
                    else result = wordASmallNumber(b, true, "tỷ") + result;
                }
                if (n > 0)
                {
                    result = wordASmallNumber(n, true, "tỷ") + result;
                }
                // Uppercases the first character and removes the trailing ", " left by the last
                // suffixed group.
                result = result.Substring(0, 1).ToUpper() + result.Substring(1);
                if (result.Substring(result.Length - 2) == ", ")
                    result = result.Substring(0, result.Length - 2);
            }
            return result;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, turning "a'b"
        /// into "a''b". A null input gives "".
        /// </summary>
        public static string DB_SafeInput(string sInput)
        {
            if (sInput == null) return "";
            else return sInput.Replace("'", "''");
        }

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes of input as 32 lowercase hex characters.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes two lowercase hex digits with zero padding, so byte 10 becomes "0a".
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        // Verify a hash against a string.
        public static bool VerifyMd5Hash(string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so a stored hash written in uppercase hex still
            // matches.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads permutation as four decimal digits. Each digit tells which slot (1=A, 2=B, 3=C,
        /// anything else=D) receives the letters A, B, C and D in turn. With 2143, slot B gets "A",
        /// A gets "B", D gets "C" and C gets "D", so {Đ}, {T1}, {T2} and {T3} become B, A, D and C.
        /// Slots start with their own letters, so a repeated digit overwrites one slot and leaves
        /// another unchanged.
        /// </summary>
        public static string replaceWildCard(string term, int permutation)
        {
            string A = "A";
            string B = "B";
            string C = "C";
            string D = "D";
            int digit_a = permutation / 1000;
            permutation = permutation % 1000;
            if (digit_a == 1)
                A = "A";
            else
                if (digit_a == 2)
                    B = "A";
                else
                    if (digit_a == 3)
                        C = "A";
                    else
                        D = "A";

            digit_a = permutation / 100;
            permutation = permutation % 100;
            if (digit_a == 1)
                A = "B";
            else
                if (digit_a == 2)
                    B = "B";
                else
                    if (digit_a == 3)
                        C = "B";
                    else
                        D = "B";

            digit_a = permutation / 10;
            permutation = permutation % 10;
            if (digit_a == 1)
                A = "C";
            else
                if (digit_a == 2)
                    B = "C";
                else
                    if (digit_a == 3)
                        C = "C";
                    else
                        D = "C";

            digit_a = permutation;
            if (digit_a == 1)
                A = "D";
            else
                if (digit_a == 2)
                    B = "D";
                else
                    if (digit_a == 3)
                        C = "D";
                    else
                        D = "D";

            string zterm = term.Replace("{Đ}", A);
            zterm = zterm.Replace("{T1}", B);
            zterm = zterm.Replace("{T2}", C);
            zterm = zterm.Replace("{T3}", D);

            return zterm;

        }


        /// <summary>
        /// Returns "none" when the term, with &amp;nbsp; removed and trimmed, is exactly "-", and
        /// "" otherwise, which fits a CSS display value.
        /// </summary>
        public static string displayDecision(string term)
        {
             if(term.Replace("&nbsp;","").Trim()=="-")
                return "none";
             else return "";
        }

    }
}
