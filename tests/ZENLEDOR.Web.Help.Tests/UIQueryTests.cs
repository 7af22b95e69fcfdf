/*
 * Checks that UIQuery.GetSearchClause turns filled-in controls, nested or not, into a string of "
 * and field op value" conditions in control order. It also provides the drop-down builder that the
 * other test classes share.
 */
using System.Web.UI.WebControls;
using Xunit;

namespace ZENLEDOR.Web.Help.Tests
{
    public class UIQueryTests
    {
        /// <summary>
        /// Builds a drop-down with a blank item and two items whose text and value differ,
        /// "Red"/"1" and "Blue"/"2", so a test can tell which of the two a query or save uses.
        /// </summary>
        internal static DBDropDownList DropDown(string argField, DropDownListTypes argType, string argSelectedValue)
        {
            DBDropDownList dd = new DBDropDownList { DataFieldName = argField, ChineseFieldName = argField, DDListType = argType };
            dd.Items.Add(new ListItem("", ""));
            dd.Items.Add(new ListItem("Red", "1"));
            dd.Items.Add(new ListItem("Blue", "2"));
            dd.SelectedValue = argSelectedValue;
            return dd;
        }

        [Fact]
        public void SearchClauseFromNestedControls()
        {
            Panel panel = new Panel();
            panel.Controls.Add(new DBTextBox { DataFieldName = "code", Text = " A1 " });
            panel.Controls.Add(new DBTextBox { DataFieldName = "name", QueryCondition = DataAndFieldRelation.Like, Text = "O'N" });
            panel.Controls.Add(new DBTextBox { DataFieldName = "memo", Text = "" });
            Panel inner = new Panel();
            inner.Controls.Add(DropDown("color", DropDownListTypes.Text, "1"));
            DBDropDownList size = DropDown("size", DropDownListTypes.Value, "2");
            size.QueryCondition = DataAndFieldRelation.GreaterThanOrEqual;
            inner.Controls.Add(size);
            inner.Controls.Add(DropDown("shape", DropDownListTypes.Value, ""));
            inner.Controls.Add(new DBDropDownList { DataFieldName = "empty" });
            inner.Controls.Add(new DBCheckBox { DataFieldName = "active", Checked = true });
            panel.Controls.Add(inner);

            // Text is trimmed and quoted, and Like wraps it in % and makes the apostrophe
            // full-width. A Text-type drop-down uses the item text "Red", and a Value-type one
            // uses the value "2". The empty box, the blank selection and the drop-down with no
            // items add nothing, and the checked box gives an unquoted 1.
            Assert.Equal(" and code = 'A1' and name like '%O‘N%' and color = 'Red' and size >= '2' and active = 1",
                UIQuery.GetSearchClause(panel));
        }

        /// <summary>
        /// The rows pair each QueryValue with a checked and an unchecked box. Each state gives "f =
        /// 1", "f = 0", or no condition at all where the expected text is empty. For example,
        /// XZ_1_BXZ_01 filters on 1 when checked and not at all when unchecked.
        /// </summary>
        [Theory]
        [InlineData(CheckBoxQueryValues.XZ_1_BXZ_0, true, " and f = 1")]
        [InlineData(CheckBoxQueryValues.XZ_1_BXZ_0, false, " and f = 0")]
        [InlineData(CheckBoxQueryValues.XZ_1_BXZ_01, true, " and f = 1")]
        [InlineData(CheckBoxQueryValues.XZ_1_BXZ_01, false, "")]
        [InlineData(CheckBoxQueryValues.XZ_0_BXZ_O1, true, " and f = 0")]
        [InlineData(CheckBoxQueryValues.XZ_0_BXZ_O1, false, "")]
        [InlineData(CheckBoxQueryValues.XZ_0_BXZ_1, true, " and f = 0")]
        [InlineData(CheckBoxQueryValues.XZ_0_BXZ_1, false, " and f = 1")]
        [InlineData(CheckBoxQueryValues.XZ_01_BXZ_0, true, "")]
        [InlineData(CheckBoxQueryValues.XZ_01_BXZ_0, false, " and f = 0")]
        [InlineData(CheckBoxQueryValues.XZ_O1_BXZ_1, true, "")]
        [InlineData(CheckBoxQueryValues.XZ_O1_BXZ_1, false, " and f = 1")]
        public void CheckBoxQueryValueDecidesClause(CheckBoxQueryValues argQueryValue, bool argChecked, string argExpected)
        {
            Panel panel = new Panel();
            panel.Controls.Add(new DBCheckBox { DataFieldName = "f", QueryValue = argQueryValue, Checked = argChecked });
            Assert.Equal(argExpected, UIQuery.GetSearchClause(panel));
        }
    }
}
