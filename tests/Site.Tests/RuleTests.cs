/*
 * Checks JaldeloriTest's static helpers called directly in the test's own app domain, with no
 * SiteHost or database. It covers password encoding, Vietnamese number words, day-first and
 * month-first date conversion, answer-letter permutation, HTML and text clean-up, and MD5 hashing.
 * The expected strings pin the exact output, including doubled spaces such as "trăm  lẻ" and where
 * capital letters fall.
 */
using System;
using Jaldelor;
using Xunit;

namespace Site.Tests
{
    /// <summary>JaldeloriTest's rules that need no database.</summary>
    public class RuleTests
    {
        [Fact]
        public void PasswordsEncodeAndDecodeBack()
        {
            // An 8-character password encodes to 16 characters, and both DoDecode and ExposePass
            // give it back.
            string encoded = JaldeloriTest.DoEncode("12345678");
            Assert.Equal(16, encoded.Length);
            Assert.Equal("12345678", JaldeloriTest.DoDecode(encoded));
            Assert.Equal("12345678", JaldeloriTest.ExposePass(encoded));
            // An odd length is padded with "_" before encoding.
            Assert.Equal("abc_", JaldeloriTest.DoDecode(JaldeloriTest.DoEncode("abc")));
        }

        [Fact]
        public void NumbersInWords()
        {
            Assert.Equal("Không", JaldeloriTest.wordANumber(0));
            // A number below one thousand starts with a space and no capital, while 0 alone gives
            // "Không".
            Assert.Equal(" hai mươi mốt", JaldeloriTest.wordANumber(21));
            Assert.Equal("một trăm  lẻ năm", JaldeloriTest.wordANumber(105));
            // Groups of three digits are joined with ", ", and only the first word is capitalised.
            Assert.Equal("Một triệu, hai trăm  ba mươi tư nghìn, năm trăm  mười lăm", JaldeloriTest.wordANumber(1234515));
            // A group after the leading one reads its empty hundreds and "lẻ".
            Assert.Equal("Một nghìn, không trăm  lẻ năm", JaldeloriTest.wordANumber(1005));
            Assert.Equal("Một nghìn, không trăm  mười lăm", JaldeloriTest.wordANumber(1015));
            Assert.Equal("Hai triệu, không trăm  lẻ năm", JaldeloriTest.wordANumber(2000005));
            // Trailing all-zero groups are left out: 1000 gives only "Một nghìn".
            Assert.Equal("Một nghìn", JaldeloriTest.wordANumber(1000));
            Assert.Equal("Ba triệu", JaldeloriTest.wordANumber(3000000));
        }

        [Fact]
        public void DatesConvertBetweenMonthFirstAndDayFirst()
        {
            Assert.Equal("14/12/2026", JaldeloriTest.DateToString(new DateTime(2026, 12, 14)));
            // A month-first string with a time gives the same day-first date, with the time
            // dropped; a blank string gives "".
            Assert.Equal("14/12/2026", JaldeloriTest.DateToString("12/14/2026 3:05:00 PM"));
            Assert.Equal("", JaldeloriTest.DateToString(" "));
            Assert.Equal("12/14/2026", JaldeloriTest.StringToDate("14/12/2026"));
            // The date is swapped to day-first and PM becomes "CH"; an ISO date is not recognised
            // and gives "".
            Assert.Equal("14/12/2026 3:05 CH", JaldeloriTest.time_entovn("12/14/2026 3:05 PM"));
            Assert.Equal("", JaldeloriTest.time_entovn("2026-12-14"));
        }

        [Fact]
        public void AnswerPermutationReplacesTheWildCards()
        {
            // The k-th digit picks the letter for the k-th placeholder. With 2143, {Đ}=B, {T1}=A,
            // {T2}=D and {T3}=C; with 1234 the letters stay in order.
            Assert.Equal("A B C D", JaldeloriTest.replaceWildCard("{Đ} {T1} {T2} {T3}", 1234));
            Assert.Equal("B A D C", JaldeloriTest.replaceWildCard("{Đ} {T1} {T2} {T3}", 2143));
        }

        [Fact]
        public void TextCleanUp()
        {
            // The HTML comment and the trailing <br>, &nbsp; and space are stripped.
            Assert.Equal("<p>Câu hỏi</p>", JaldeloriTest.StringSanitize("<!-- note --><p>Câu hỏi</p><br>&nbsp; "));
            // A paragraph holding only a non-breaking space and a dash reduces to "-".
            Assert.Equal("-", JaldeloriTest.StringSanitize("<p>&nbsp;-</p>"));
            // The bold tags go and the text inside braces is lowercased.
            Assert.Equal("{a}", JaldeloriTest.StringSanitize("<b>{A}</b>"));
            // A paragraph holding only &nbsp; is kept as it is.
            Assert.Equal("<p>&nbsp;</p>", JaldeloriTest.StringSanitize("<p>&nbsp;</p>"));
            Assert.Equal("a b", JaldeloriTest.stdString("  a   b "));
            // Quotes are doubled, and null gives "".
            Assert.Equal("O''Neil", JaldeloriTest.DB_SafeInput("O'Neil"));
            Assert.Equal("", JaldeloriTest.DB_SafeInput(null));
            // A blank dash mark reads "none", and a real answer letter gives "".
            Assert.Equal("none", JaldeloriTest.displayDecision("&nbsp;- "));
            Assert.Equal("", JaldeloriTest.displayDecision("A"));
        }

        [Fact]
        public void Md5HashesAndVerifies()
        {
            // The hash is lowercase hex, but the check ignores case.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", JaldeloriTest.GetMd5Hash("abc"));
            Assert.True(JaldeloriTest.VerifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(JaldeloriTest.VerifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
        }
    }
}
