/*
 * Renders a panel holding a DBTextBox, a DBDropDownList and a DBCheckBox, then checks the HTML by
 * pattern. It expects a text input that carries its size as maxlength, a select that lists its
 * items as options, and a checkbox input. Render writes any control's markup into a string through
 * an HtmlTextWriter.
 */
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace ZENLEDOR.Web.Help.Tests
{
    public class ControlTests
    {
        internal static string Render(Control argControl)
        {
            StringWriter sw = new StringWriter();
            argControl.RenderControl(new HtmlTextWriter(sw));
            return sw.ToString();
        }

        [Fact]
        public void ControlsRenderAsInputSelectAndCheckbox()
        {
            Panel panel = new Panel();
            panel.Controls.Add(new DBTextBox { ID = "name", TableName = "t", DataFieldName = "name", DataFieldSize = 8 });
            DBDropDownList dd = new DBDropDownList { ID = "kind", DDListType = DropDownListTypes.Value, LoadDataID = "kinds" };
            dd.Items.Add(new ListItem("A", "1"));
            panel.Controls.Add(dd);
            panel.Controls.Add(new DBCheckBox { ID = "ok", QueryValue = CheckBoxQueryValues.XZ_1_BXZ_0 });

            string html = Render(panel);
            // The alternation accepts name and type in either order, so the test does not depend
            // on the order of attributes in the rendered tag.
            Assert.Matches("<input[^>]*name=\"name\"[^>]*type=\"text\"|<input[^>]*type=\"text\"[^>]*name=\"name\"", html);
            Assert.Matches("<input[^>]*maxlength=\"8\"", html);
            Assert.Matches("<select[^>]*name=\"kind\"[^>]*>\\s*<option value=\"1\">A</option>", html);
            Assert.Matches("<input[^>]*type=\"checkbox\"", html);
        }
    }
}
