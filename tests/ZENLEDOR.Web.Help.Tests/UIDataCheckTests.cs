/*
 * Checks that UIDataCheck.CheckDataOnControl walks nested panels and returns either the first
 * field's fault message or an empty string. It also rewrites text box values as it goes. The last
 * test checks bHaveData on data sets.
 */
using System.Data;
using System.Web.UI.WebControls;
using Xunit;

namespace ZENLEDOR.Web.Help.Tests
{
    public class UIDataCheckTests
    {
        /// <summary>
        /// Puts the tested box inside an inner panel, so the check must recurse to reach it. A
        /// blank DBTextBox in the outer panel must not raise a fault of its own.
        /// </summary>
        static Panel Form(DBTextBox argBox)
        {
            Panel panel = new Panel();
            Panel inner = new Panel();
            inner.Controls.Add(argBox);
            panel.Controls.Add(new DBTextBox { ChineseFieldName = "备注", Text = "" });
            panel.Controls.Add(inner);
            return panel;
        }

        [Fact]
        public void GoodFormIsNormalisedAndPasses()
        {
            DBTextBox count = new DBTextBox { ChineseFieldName = "数量", DataFieldType = DataFieldTypes.IntegerType, CanBeNull = true, Text = " 007 " };
            DBTextBox name = new DBTextBox { ChineseFieldName = "名称", DataFieldSize = 6, Text = " O'N&lt;1&gt; " };
            Panel panel = Form(count);
            panel.Controls.Add(name);

            // The check passes and writes back cleaned values: " 007 " becomes "7". The name is
            // trimmed, its entities are decoded and its apostrophe is made full-width, giving six
            // characters, which fits DataFieldSize 6.
            Assert.Equal("", UIDataCheck.CheckDataOnControl(panel));
            Assert.Equal("7", count.Text);
            Assert.Equal("O‘N<1>", name.Text);
        }

        /// <summary>
        /// Each message wraps the ChineseFieldName in curly quotes. Here CanBeNull = true is what
        /// makes blank or whitespace-only text an error, and empty text passes when it is false.
        /// </summary>
        [Theory]
        [InlineData(DataFieldTypes.IntegerType, 0, false, "12a", "“数量”数据格式错误！")]
        [InlineData(DataFieldTypes.StringType, 3, false, "abcd", "“数量”超过了最大字符长度！")]
        [InlineData(DataFieldTypes.StringType, 3, true, "   ", "“数量”不能为空！")]
        [InlineData(DataFieldTypes.StringType, 3, false, "", "")]
        public void FirstFaultIsReported(DataFieldTypes argType, int argSize, bool argRequired, string argText, string argExpected)
        {
            DBTextBox box = new DBTextBox { ChineseFieldName = "数量", DataFieldType = argType, DataFieldSize = argSize, CanBeNull = argRequired, Text = argText };
            Assert.Equal(argExpected, UIDataCheck.CheckDataOnControl(Form(box)));
        }

        [Theory]
        [InlineData(DropDownListTypes.Text, "", "“kind”不能为空！")]
        [InlineData(DropDownListTypes.Value, "", "“kind”不能为空！")]
        [InlineData(DropDownListTypes.Value, "2", "")]
        public void RequiredDropDownMustBeChosen(DropDownListTypes argType, string argValue, string argExpected)
        {
            // A required drop-down fails when its blank item is selected, whether it is read by
            // text or by value.
            DBDropDownList dd = UIQueryTests.DropDown("kind", argType, argValue);
            dd.CanBeNull = true;
            Panel panel = new Panel();
            panel.Controls.Add(dd);
            Assert.Equal(argExpected, UIDataCheck.CheckDataOnControl(panel));
        }

        [Fact]
        public void HaveDataNeedsARow()
        {
            DataSet ds = new DataSet();
            // Tables without rows count as no data, and a single row in any table, here the
            // second, is enough.
            Assert.False(UIDataCheck.bHaveData(ds));
            ds.Tables.Add("a").Columns.Add("x");
            ds.Tables.Add("b").Columns.Add("y");
            Assert.False(UIDataCheck.bHaveData(ds));
            ds.Tables["b"].Rows.Add("1");
            Assert.True(UIDataCheck.bHaveData(ds));
        }
    }
}
