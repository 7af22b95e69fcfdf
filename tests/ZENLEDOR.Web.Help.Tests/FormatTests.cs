/*
 * Checks the static helpers of DataFormat and SCICFunction by comparing their string results with
 * fixed expected values. One test also runs an ASP.NET page through ProcessRequest to see whether
 * an unsafe query value causes a redirect. Tests that depend on the clock compute today's date and
 * the day of the week at run time, so they pass on any day.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using Xunit;

namespace ZENLEDOR.Web.Help.Tests
{
    public class FormatTests
    {
        /// <summary>
        /// Each row gives a type, a raw input and the expected output. Input that fits the type
        /// comes back normalised: "9:05:07" becomes "09:05" as a short time, and "042" becomes
        /// "42". Input that does not fit comes back empty: "4.2" for an integer, "yes" for a
        /// boolean, and a date with no time for DateTimeType. String values keep their spaces.
        /// </summary>
        [Theory]
        [InlineData(DataFieldTypes.StringType, " a b ", " a b ")]
        [InlineData(DataFieldTypes.ShortTimeType, "9:05:07", "09:05")]
        [InlineData(DataFieldTypes.LongTimeType, "9:05:07", "09:05:07")]
        [InlineData(DataFieldTypes.DateType, "2024/3/5 10:00", "2024-03-05")]
        [InlineData(DataFieldTypes.DateTimeType, "2024-3-5 9:05:07", "2024-03-05 09:05:07")]
        [InlineData(DataFieldTypes.DateTimeType, "2024-3-5", "")]
        [InlineData(DataFieldTypes.BooleanType, "true", "True")]
        [InlineData(DataFieldTypes.IntegerType, "042", "42")]
        [InlineData(DataFieldTypes.IntegerType, "4.2", "")]
        [InlineData(DataFieldTypes.DoubleType, "2.50", "2.5")]
        [InlineData(DataFieldTypes.DateType, "", "")]
        [InlineData(DataFieldTypes.BooleanType, "yes", "")]
        public void FormatDataValueNormalisesOrEmpties(DataFieldTypes argType, string argValue, string argExpected)
        {
            Assert.Equal(argExpected, DataFormat.FormatDataValue(argType, argValue));
        }

        [Fact]
        public void SpecialCharsAndWebText()
        {
            // The apostrophe and both square brackets are replaced by their full-width forms.
            Assert.Equal("O‘Neil【1】", DataFormat.FormatSpecialChar("O'Neil[1]"));
            string web = DataFormat.FormatStringToWeb("a <b>\nc");
            // Spaces become &nbsp;, the angle brackets become entities and the newline becomes
            // <br>, and converting back must give exactly the original input.
            Assert.Equal("a&nbsp;&lt;b&gt;<br>c", web);
            Assert.Equal("a <b>\nc", DataFormat.FormatWebToString(web));
        }

        [Fact]
        public void SafeRequestAndMD5()
        {
            Assert.True(DataFormat.CheckSafeRequest("12"));
            Assert.True(DataFormat.CheckSafeRequest(null));
            Assert.False(DataFormat.CheckSafeRequest("1'"));
            // The expected value is the standard MD5 digest of "abc", written as lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", DataFormat.ToMD5("abc"));
        }

        /// <summary>
        /// A page whose load step calls GotoSafePage when the id query value fails
        /// CheckSafeRequest.
        /// </summary>
        class IdPage : Page
        {
            protected override void OnLoad(EventArgs e)
            {
                if (!DataFormat.CheckSafeRequest(Request.QueryString["id"]))
                    DataFormat.GotoSafePage(this);
            }
        }

        [Theory]
        [InlineData("id=1'", "/public/BLSafePage.aspx?url=%2fDefault.aspx%3fid%3d1%27")]
        [InlineData("id=1", null)]
        public void UnsafeRequestGoesToSafePage(string argQuery, string argLocation)
        {
            // The request is built from a file name, a full URL and a query string, and the
            // response writes into a StringWriter, so the page runs without a server. For "id=1'",
            // the expected redirect carries the original path and query as its url parameter,
            // URL-encoded with lowercase hex. A safe id leaves RedirectLocation null.
            HttpContext ctx = new HttpContext(new HttpRequest("Default.aspx", "http://127.0.0.1/Default.aspx?" + argQuery, argQuery), new HttpResponse(new StringWriter()));
            new IdPage().ProcessRequest(ctx);
            Assert.Equal(argLocation, ctx.Response.RedirectLocation);
        }

        [Fact]
        public void PasswordStrengthUsesAppSettings()
        {
            // "ab1" gets one message, the two simple passwords get another, and "k7#pQ2x" gets an
            // empty string, which means it is accepted.
            Assert.Equal("密码长度至少6位", DataFormat.CheckPasswordStrong("ab1"));
            Assert.Equal("您设置的密码太简单，请重设。", DataFormat.CheckPasswordStrong("PASSWORD"));
            Assert.Equal("您设置的密码太简单，请重设。", DataFormat.CheckPasswordStrong("aaaaAAA"));
            Assert.Equal("", DataFormat.CheckPasswordStrong("k7#pQ2x"));
        }

        [Fact]
        public void ListingHelpers()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.Equal("/SITE/", SCICFunction.GetVirtualPath());
            Assert.Equal("<img src='/SITE/SiteImages/ICBM_zzbm.gif' align='absMiddle'>", SCICFunction.ShowICBMImage("True"));
            Assert.Equal("", SCICFunction.ShowICBMImage("False"));
            // With the same second argument of 3, today's date gets the new icon and a date from
            // 2000 gets nothing.
            Assert.Equal("<img src='/SITE/SiteImages/Icon_new.gif' align='absMiddle'>", SCICFunction.ShowNewImage(today, 3));
            Assert.Equal("", SCICFunction.ShowNewImage("2000-01-01", 3));

            Assert.Contains("[暂停报名]", SCICFunction.ShowBmStatus("", "", "", "", "", ""));
            Assert.Contains("[等待报名]", SCICFunction.ShowBmStatus(DateTime.Now.AddDays(2).ToString(), "", "", "", "", ""));
            Assert.Contains("[报名结束]", SCICFunction.ShowBmStatus("2000-01-01", "2000-02-01", "", "", "", ""));
            // A start date in the past and an end date of today give one status on weekdays and
            // another on Saturday or Sunday, so the expected text is chosen from the current day.
            bool weekend = DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
            Assert.Contains(weekend ? "[暂停报名]" : "[正在报名]", SCICFunction.ShowBmStatus("2000-01-01", today, "", "", "", ""));
        }
    }
}
