/*
 * Moves data from queries and DataSets onto web controls, the reverse of the save path. The grid
 * helpers give a PowerDataGrid a connection string, a provider kind derived from it and a query,
 * then bind it. The drop-down helpers append items from an array or from the first table.
 * LoadControlValueFromDataSet walks a control tree recursively: it reads row 0 of the first or a
 * named table through GetDataValue, normalises the value with DataFormat by field type, and writes
 * it to each DBTextBox, DBDropDownList or DBCheckBox. SetControlsReadOnlyProperty walks the same
 * tree to lock or unlock inputs.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SkySword.Web.UI;

namespace ZENLEDOR.Web.Help
{
    /// <summary>
    /// UIDataShow 的摘要说明。
    /// </summary>
    public class UIDataShow
    {
        #region 构造函数
        public UIDataShow()
        {
        }
        #endregion
        #region 函数

        #region 为DataGrid绑定数据，绑定当前页
        /// <summary>
        /// 为DataGrid绑定数据，绑定当前页
        /// </summary>
        /// <param name="argStrConn">连接字符串</param>
        /// <param name="argStrQuery">SQL语句</param>
        /// <param name="argDataGrid">要绑定的DataGrid</param>
        public static void BindDataGridWithCurrentPage(string argStrConn, string argStrQuery, PowerDataGrid argDataGrid)
        {
            argDataGrid.ConnectionString = argStrConn;
            // GetConntionType derives the kind, "SQL" or "OLEDB", from the text of the connection
            // string.
            argDataGrid.TypeOfConnection = GetConntionType(argStrConn);
            argDataGrid.QueryCommand = argStrQuery;

            try
            {
                argDataGrid.DataBind();
            }
            catch
            {
                // On any exception from the first bind, the page index moves back by one unless it
                // is already 0, and the grid is bound again. Example: a failure at index 3 retries
                // at 2, and a failure at 0 retries at 0. An exception from the retry is not
                // caught.
                int iPageIndex = argDataGrid.CurrentPageIndex;
                if (iPageIndex != 0)
                    iPageIndex--;
                argDataGrid.CurrentPageIndex = iPageIndex;
                argDataGrid.DataBind();
            }
        }
        #endregion

        #region 为DataGrid绑定数据, 并显示第一页
        /// <summary>
        /// 为DataGrid绑定数据, 并显示第一页
        /// </summary>
        /// <param name="argStrConn">连接字符串</param>
        /// <param name="argStrQuery">SQL语句</param>
        /// <param name="argDataGrid">要绑定的DataGrid</param>
        public static void BindDataGridWithZeroPage(string argStrConn, string argStrQuery, PowerDataGrid argDataGrid)
        {
            argDataGrid.ConnectionString = argStrConn;
            argDataGrid.TypeOfConnection = GetConntionType(argStrConn);
            argDataGrid.QueryCommand = argStrQuery;

            // Resets to the first page before binding, discarding the previous page index.
            argDataGrid.CurrentPageIndex = 0;
            argDataGrid.DataBind();
        }
        #endregion

        #region 绑定下拉框数据
        /// <summary>
        /// 绑定指定下拉框的数据，以数组为基础数据源
        /// </summary>
        /// <param name="argDropDownList">被绑定的下拉框</param>
        /// <param name="argSpaceItem">类型。若为真，绑定后第一项为空值，否则为添加的第一个数据</param>
        /// <param name="argItems">被绑定的数据数组</param>
        public static void DropDownListBandData(DBDropDownList argDropDownList, bool argSpaceItem, string[] argItems)
        {
            if (argDropDownList != null)
            {
                // Items are appended and not replaced, so a second call adds them again. Each item
                // uses the same string as text and value, and a null array throws in the foreach.
                foreach (string sItem in argItems)
                    argDropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(sItem, sItem));
                // The blank item is inserted after the data, at index 0, so it shows first.
                if (argSpaceItem)
                    argDropDownList.Items.Insert(0, new System.Web.UI.WebControls.ListItem("", ""));
            }
        }

        /// <summary>
        /// 绑定指定下拉框的数据，以数据集的一个数据表为基础数据源
        /// </summary>>
        /// <param name="argDropDownList">被绑定的下拉框</param>
        /// <param name="argSpaceItem">若为真，绑定后第一项为空值</param>
        /// <param name="argDataSet">被绑定的数据集</param>
        public static void DropDownListBandData(DBDropDownList argDropDownList, bool argSpaceItem, DataSet argDataSet)
        {
            //获得数据表的字段个数
            int ifieldcount = argDataSet.Tables[0].Columns.Count;
            //执行所有行
            foreach (DataRow dataRow in argDataSet.Tables[0].Rows)
                //如果只有两个字段
                if (ifieldcount == 2)
                    //以第二字段做field value 以第一字段做field text
                    argDropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(dataRow[0].ToString(), dataRow[1].ToString()));
                else
                    //以第一字段做field value 以第一字段做field text
                    argDropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(dataRow[0].ToString(), dataRow[0].ToString()));
            //若是添加初始空行
            if (argSpaceItem)
                argDropDownList.Items.Insert(0, new System.Web.UI.WebControls.ListItem("", ""));
        }
        #endregion
        #endregion

        #region 函数 - 内部函数

        #region 判断连接字符串内部格式是SQL还是OLE类型
        /// <summary>
        /// 按照连接字符串的格式判断当前连接字符串是 SQL 还是 OLE 类型
        /// </summary>
        /// <param name="argStrConn">连接字符串</param>
        /// <returns>连接字符串的类型 SQL 或 OLEDB</returns>
        internal static string GetConntionType(string argStrConn)
        {
            // Searches case-insensitively for "provider=" anywhere in the string. "Provider=X;Data
            // Source=y" gives "OLEDB" and "Server=a;Database=b" gives "SQL". A null string throws.
            if (argStrConn.ToString().Trim().ToLower().IndexOf("provider=") < 0)
                return "SQL";
            else
                return "OLEDB";
        }
        #endregion
        #region 从数据集的指定数据表中按照指定的字段读取值
        /// <summary>
        /// 从数据集的指定数据表中按照指定的字段读取值
        /// </summary>
        /// <param name="argFieldName">字段名</param>
        /// <param name="argDataSet">数据集</param>
        /// <returns>若含有相应字段并且字段值不为空，则从数据集中读取数据，否则返回空串</returns>
        static string GetDataValue(string argFieldName, DataSet argDataSet)
        {
            // Null or blank names, or a null set, return empty without touching the tables.
            if (argFieldName == null || argDataSet == null || argFieldName.Trim().Length <= 0)
                return string.Empty;
            string sDataValue = string.Empty;
            // Reads row 0 of the first table, which must have a row. A DBNull cell converts to "",
            // so a null field and a missing column look the same to callers.
            if (argDataSet.Tables[0].Columns.Contains(argFieldName))
                sDataValue = argDataSet.Tables[0].Rows[0][argFieldName].ToString();
            return sDataValue;
        }

        /// <summary>
        /// 从数据集的指定数据表中按照指定的字段读取值
        /// </summary>
        /// <param name="argTableName">数据表名</param>
        /// <param name="argFieldName">字段名</param>
        /// <param name="argDataSet">数据集</param>
        /// <returns>若含有相应字段并且字段值不为空，则从数据集中读取数据，否则返回空串</returns>
        static string GetDataValue(string argTableName, string argFieldName, DataSet argDataSet)
        {
            if (argTableName == null || argFieldName == null || argDataSet == null || argTableName.Trim().Length <= 0 || argFieldName.Trim().Length <= 0)
                return string.Empty;
            string sDataValue = string.Empty;
            // The named table must exist and contain the column; otherwise the result is empty, as
            // for a blank field.
            if (argDataSet.Tables.Contains(argTableName) && argDataSet.Tables[argTableName].Columns.Contains(argFieldName))
                sDataValue = argDataSet.Tables[argTableName].Rows[0][argFieldName].ToString();
            return sDataValue;
        }
        #endregion

        #region 设置相应控件的显示值

        #region 设置单选或者复选控件的显示值
        /// <summary>
        /// 指定的单选或者复选控件显示值，如果没有相应的数据则不显示（特殊情况下可以重写显示值）
        /// </summary>
        /// <param name="argCheckBox">单选或者复选框</param>
        /// <param name="argDataSet">被显示的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        /// <param name="argOverrideText">是否允许重写显示值</param>
        static void LoadControlValueFromDataSet(DBCheckBox argCheckBox, DataSet argDataSet, bool argUseTableName, bool argOverrideText)
        {
            if (argCheckBox != null && argDataSet != null)
            {
                // Without argOverrideText the check box is left as it is, even when it has no
                // value yet.
                if (argOverrideText)
                {
                    string sValue = string.Empty;
                    if (argUseTableName)
                        sValue = GetDataValue(argCheckBox.TableName, argCheckBox.DataFieldName, argDataSet);
                    else
                        sValue = GetDataValue(argCheckBox.DataFieldName, argDataSet);

                    // The value is normalised by the box's DataFieldType, and a blank or
                    // unparsable result counts as false. Example with BooleanType: a DBNull field
                    // gives "" and leaves the box unchecked, while "true" gives "True" and checks
                    // it.
                    sValue = DataFormat.FormatDataValue(argCheckBox.DataFieldType, sValue);
                    if (sValue == string.Empty)
                        sValue = false.ToString();
                    argCheckBox.Checked = System.Convert.ToBoolean(sValue);
                }
            }
        }
        #endregion

        #region 设置下拉列表控件的显示值
        /// <summary>
        /// 指定的下拉列表控件显示值，如果没有相应的数据则不显示（特殊情况下可以重写显示值）
        /// </summary>
        /// <param name="argDropDownList">下拉列表框</param>
        /// <param name="argDataSet">被显示的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        /// <param name="argOverrideText">是否允许重写显示值</param>
        static void LoadControlValueFromDataSet(DBDropDownList argDropDownList, DataSet argDataSet, bool argUseTableName, bool argOverrideText)
        {
            if (argDropDownList != null)
            {
                if (argDataSet == null) return;
                // Without argOverrideText, a list that already has a selected item keeps that
                // item, so the data set fills only lists with no selection.
                if ((!argOverrideText) && (argDropDownList.Items.Cast<ListItem>().Any(item => item.Selected))) return;
                string sText = string.Empty;
                if (argUseTableName)
                    sText = GetDataValue(argDropDownList.TableName, argDropDownList.DataFieldName, argDataSet);
                else
                    sText = GetDataValue(argDropDownList.DataFieldName, argDataSet);
                switch (argDropDownList.DDListType)
                {
                    case DropDownListTypes.Text:
                        if (argDropDownList.Items.FindByText(sText) != null)
                        {
                            // SelectedIndex -1 clears the old selection before the new item is
                            // flagged. A DropDownList with two selected items throws when
                            // rendered.
                            argDropDownList.SelectedIndex = -1;
                            argDropDownList.Items.FindByText(sText).Selected = true;
                        }
                        else
                        {
                            // A text not in the list is appended as a new item, with the same text
                            // and value, and selected. An empty text leaves the list unchanged.
                            if (sText != string.Empty)
                            {
                                argDropDownList.SelectedIndex = -1;
                                argDropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(sText, sText));
                                argDropDownList.Items.FindByText(sText).Selected = true;
                            }
                        }
                        break;
                    case DropDownListTypes.Value:
                        if (argDropDownList.Items.FindByValue(sText) != null)
                        {
                            argDropDownList.SelectedIndex = -1;
                            argDropDownList.Items.FindByValue(sText).Selected = true;
                        }
                        else
                        {
                            // Example: a value "7" not among the item values adds an item ("7",
                            // "7") and selects it.
                            if (sText == string.Empty) return;
                            argDropDownList.SelectedIndex = -1;
                            argDropDownList.Items.Add(new System.Web.UI.WebControls.ListItem(sText, sText));
                            argDropDownList.Items.FindByValue(sText).Selected = true;
                        }
                        break;
                }
            }
        }
        #endregion

        #region 设置文本框控件的显示值
        /// <summary>
        /// 指定的文本框控件显示值，如果没有相应的数据则不显示（特殊情况下可以重写显示值）
        /// </summary>
        /// <param name="argTextBox">文本框</param>
        /// <param name="argDataSet">被显示的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        /// <param name="argOverrideText">是否允许重写显示值</param>
        static void LoadControlValueFromDataSet(DBTextBox argTextBox, DataSet argDataSet, bool argUseTableName, bool argOverrideText)
        {
            if (argTextBox != null && argDataSet != null)
                if (argOverrideText || (argTextBox.Text.Length <= 0))
                {
                    string sText = string.Empty;
                    if (argUseTableName)
                        sText = GetDataValue(argTextBox.TableName, argTextBox.DataFieldName, argDataSet);
                    else
                        sText = GetDataValue(argTextBox.DataFieldName, argDataSet);
                    // A value that fails to parse for the field type empties the box. A DateType
                    // value, for example, is shown as yyyy-MM-dd.
                    sText = DataFormat.FormatDataValue(argTextBox.DataFieldType, sText);
                    argTextBox.Text = sText;
                }
        }
        #endregion

        #region 设置所有相应控件的显示值
        /// <summary>
        /// 从数据集而不是索引读取数据显示到界面控件上，在显示之前处理特殊字符和空格符号
        /// </summary>
        /// <param name="argParentControl">指定的父级控件</param>
        /// <param name="argDataSet">被显示的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        /// <param name="argOverrideText">是否允许重写显示值</param>
        public static void LoadControlValueFromDataSet(System.Web.UI.Control argParentControl, DataSet argDataSet, bool argUseTableName, bool argOverrideText)
        {
            // Nothing is loaded unless at least one table in the set has a row.
            if ((argParentControl != null) && (argDataSet != null) && (UIDataCheck.bHaveData(argDataSet)))
            {
                foreach (System.Web.UI.Control ctlTmp in argParentControl.Controls)
                {
                    // Matching uses the exact runtime type name, and a control's own value is set
                    // before its children are visited.
                    switch (ctlTmp.GetType().Name)
                    {
                        //文本框
                        case "DBTextBox":
                            DBTextBox DBTextBox = (DBTextBox)ctlTmp;
                            LoadControlValueFromDataSet(DBTextBox, argDataSet, argUseTableName, argOverrideText);
                            break;
                        //下拉列表
                        case "DBDropDownList":
                            DBDropDownList DBDropDownList = (DBDropDownList)ctlTmp;
                            LoadControlValueFromDataSet(DBDropDownList, argDataSet, argUseTableName, argOverrideText);
                            break;
                        //单选或者复选
                        case "DBCheckBox":
                            DBCheckBox DBCheckBox = (DBCheckBox)ctlTmp;
                            LoadControlValueFromDataSet(DBCheckBox, argDataSet, argUseTableName, argOverrideText);
                            break;
                    }
                    //若递进行检查子对象是否含有可输入控件
                    if (ctlTmp.HasControls()) LoadControlValueFromDataSet(ctlTmp, argDataSet, argUseTableName, argOverrideText);
                }
            }
        }
        #endregion

        #endregion
        #endregion

        #region 同一个控件集合中都是查询条件或者数据内容的时候需要响应调用本方法,
        #region 设置所有相应控件的输入状态，为只读或者可编辑状态

        /// <summary>
        /// 设置指定父控件内的的子控件是可读还是可编辑状态属性
        /// </summary>
        /// <param name="argParentControl">指定的父级控件</param>
        /// <param name="isReadOnly">是否为只读true:只读、false:可编辑</param>
        public static void SetControlsReadOnlyProperty(System.Web.UI.Control argParentControl, bool isReadOnly)
        {
            if (argParentControl != null)
            {
                
                foreach (System.Web.UI.Control ctlTmp in argParentControl.Controls)
                {
                    switch (ctlTmp.GetType().Name)
                    {
                        //文本框
                        case "DBTextBox":
                            DBTextBox DBTextBox = (DBTextBox)ctlTmp;
                            // Text boxes get ReadOnly set to the flag. The drop-down, check box
                            // and link button get Enabled set to its opposite, and HtmlInputFile
                            // gets Disabled.
                            DBTextBox.ReadOnly = isReadOnly;
                            break;
                        //下拉列表
                        case "DBDropDownList":
                            DBDropDownList DBDropDownList = (DBDropDownList)ctlTmp;
                            DBDropDownList.Enabled = !isReadOnly;
                            break;
                        //单选或者复选
                        case "DBCheckBox":
                            DBCheckBox DBCheckBox = (DBCheckBox)ctlTmp;
                            DBCheckBox.Enabled = !isReadOnly;
                            break;
                        // LinkButton is also matched by exact type name, so subclasses are not
                        // switched.
                        case "LinkButton":
                            LinkButton linkButton = (LinkButton)ctlTmp;
                            linkButton.Enabled = !isReadOnly;
                            break;
                        //文件上传控件类型
                        case "HtmlInputFile":
                            HtmlInputFile typeUpload = (HtmlInputFile)ctlTmp;
                            typeUpload.Disabled = isReadOnly;
                            break;
                    }
                    //若递进行检查子对象是否含有可输入控件
                    if (ctlTmp.HasControls()) SetControlsReadOnlyProperty(ctlTmp, isReadOnly);
                }
            }
        }
        #endregion
        #endregion
    }
}
