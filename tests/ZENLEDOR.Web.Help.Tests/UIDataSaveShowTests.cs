/*
 * Runs UIDataSave and UIDataShow against a two-table data set and a form whose controls name
 * either table. The tests show how the boolean arguments choose the table and whether loading
 * overwrites values already in the controls. They also cover how drop-downs are filled and how
 * controls are locked. Each test builds fresh data, because saving changes the rows.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Xunit;

namespace ZENLEDOR.Web.Help.Tests
{
    public class UIDataSaveShowTests
    {
        /// <summary>
        /// Table "t" holds one row with three string columns and a bool column. Table "other" holds
        /// a single name, "Bob", so each value can be traced to the table it came from.
        /// </summary>
        static DataSet Data()
        {
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add("t");
            t.Columns.Add("name");
            t.Columns.Add("born");
            t.Columns.Add("kind");
            t.Columns.Add("active", typeof(bool));
            t.Rows.Add("Ann", "2024/3/5", "2", true);
            DataTable other = ds.Tables.Add("other");
            other.Columns.Add("name");
            other.Rows.Add("Bob");
            return ds;
        }

        /// <summary>
        /// The name box is bound to "other" and the other three controls to "t". The drop-down and
        /// check box sit in an inner panel, and the check box starts unchecked.
        /// </summary>
        static Panel Form(out DBTextBox argName, out DBTextBox argBorn, out DBDropDownList argKind, out DBCheckBox argActive)
        {
            Panel panel = new Panel();
            Panel inner = new Panel();
            argName = new DBTextBox { TableName = "other", DataFieldName = "name" };
            argBorn = new DBTextBox { TableName = "t", DataFieldName = "born", DataFieldType = DataFieldTypes.DateType };
            argKind = UIQueryTests.DropDown("kind", DropDownListTypes.Value, "1");
            argKind.TableName = "t";
            argActive = new DBCheckBox { TableName = "t", DataFieldName = "active", DataFieldType = DataFieldTypes.BooleanType };
            panel.Controls.Add(argName);
            panel.Controls.Add(argBorn);
            inner.Controls.Add(argKind);
            inner.Controls.Add(argActive);
            panel.Controls.Add(inner);
            return panel;
        }

        [Fact]
        public void SaveIntoFirstTableOrNamedTables()
        {
            DBTextBox name, born; DBDropDownList kind; DBCheckBox active;
            Panel panel = Form(out name, out born, out kind, out active);
            name.Text = "Cid";
            born.Text = "";

            DataSet ds = Data();
            // With false, every control writes into the first table whatever its TableName, so t's
            // name becomes "Cid" while "Bob" stays. Empty date text is stored as DBNull, and the
            // unchecked box is stored as false.
            UIDataSave.SaveControlValueToDataSet(panel, ds, false);
            DataRow row = ds.Tables["t"].Rows[0];
            Assert.Equal("Cid", row["name"]);
            Assert.Equal(DBNull.Value, row["born"]);
            Assert.Equal("1", row["kind"]);
            Assert.Equal(false, row["active"]);
            Assert.Equal("Bob", ds.Tables["other"].Rows[0]["name"]);

            ds = Data();
            // With true, each control writes into its own TableName, so only other's name changes.
            UIDataSave.SaveControlValueToDataSet(panel, ds, true);
            Assert.Equal("Ann", ds.Tables["t"].Rows[0]["name"]);
            Assert.Equal("Cid", ds.Tables["other"].Rows[0]["name"]);
            Assert.Equal("1", ds.Tables["t"].Rows[0]["kind"]);
        }

        [Fact]
        public void LoadOverridesOrKeepsTypedValues()
        {
            DBTextBox name, born; DBDropDownList kind; DBCheckBox active;
            Panel panel = Form(out name, out born, out kind, out active);
            name.Text = "typed";

            // With (true, false), the typed name, the selected "1" and the unchecked box are left
            // alone. The empty date box gets the row's date in yyyy-MM-dd form.
            UIDataShow.LoadControlValueFromDataSet(panel, Data(), true, false);
            Assert.Equal("typed", name.Text);
            Assert.Equal("2024-03-05", born.Text);
            Assert.Equal("1", kind.SelectedValue);
            Assert.False(active.Checked);

            kind.ClearSelection();
            // After the selection is cleared, the same call fills it from the row, giving "2".
            UIDataShow.LoadControlValueFromDataSet(panel, Data(), true, false);
            Assert.Equal("2", kind.SelectedValue);

            // With false as the third argument, every control reads from the first table, as in
            // saving, so the name becomes "Ann" rather than "Bob". With true as the fourth, values
            // already shown are replaced.
            UIDataShow.LoadControlValueFromDataSet(panel, Data(), false, true);
            Assert.Equal("Ann", name.Text);
            Assert.Equal("2", kind.SelectedValue);
            Assert.True(active.Checked);

            DataSet ds = Data();
            ds.Tables["t"].Rows[0]["kind"] = "9";
            // A value that is not in the list, "9", is added as a fourth item whose text is the
            // value itself, and that item is selected.
            UIDataShow.LoadControlValueFromDataSet(panel, ds, false, true);
            Assert.Equal("9", kind.SelectedItem.Text);
            Assert.Equal(4, kind.Items.Count);
        }

        [Fact]
        public void DropDownFilledFromArrayOrDataSet()
        {
            DBDropDownList dd = new DBDropDownList();
            // With true, a blank item is put first, and each array string becomes both the text
            // and the value of an item.
            UIDataShow.DropDownListBandData(dd, true, new string[] { "a", "b" });
            Assert.Equal(3, dd.Items.Count);
            Assert.Equal("", dd.Items[0].Value);
            Assert.Equal("b", dd.Items[2].Value);

            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add("k");
            t.Columns.Add("text");
            t.Columns.Add("value");
            t.Rows.Add("Red", "1");
            dd = new DBDropDownList();
            // From a data set, the "text" and "value" columns of the first table give each item's
            // text and value. Once "value" is removed, the value also comes from the remaining
            // column.
            UIDataShow.DropDownListBandData(dd, false, ds);
            Assert.Equal(1, dd.Items.Count);
            Assert.Equal("Red", dd.Items[0].Text);
            Assert.Equal("1", dd.Items[0].Value);

            t.Columns.Remove("value");
            dd = new DBDropDownList();
            UIDataShow.DropDownListBandData(dd, true, ds);
            Assert.Equal(2, dd.Items.Count);
            Assert.Equal("Red", dd.Items[1].Value);
        }

        [Fact]
        public void ReadOnlyFormLocksEveryInput()
        {
            DBTextBox name, born; DBDropDownList kind; DBCheckBox active;
            Panel panel = Form(out name, out born, out kind, out active);
            LinkButton link = new LinkButton();
            panel.Controls.Add(link);

            // Text boxes become ReadOnly, while drop-downs, check boxes and the link button are
            // disabled, including those in the inner panel. Passing false undoes both.
            UIDataShow.SetControlsReadOnlyProperty(panel, true);
            Assert.True(name.ReadOnly);
            Assert.False(kind.Enabled);
            Assert.False(active.Enabled);
            Assert.False(link.Enabled);

            UIDataShow.SetControlsReadOnlyProperty(panel, false);
            Assert.False(born.ReadOnly);
            Assert.True(active.Enabled);
        }
    }
}
