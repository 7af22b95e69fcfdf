/*
 * Copies values from input controls back into a DataSet by walking a control tree recursively.
 * Each DBTextBox, DBDropDownList and DBCheckBox writes to row 0, column DataFieldName. The table
 * is the first one, or, when argUseTableName is true, the one named by the control's TableName.
 * Missing tables or columns are skipped silently, and null or empty values are stored as
 * DBNull.Value. The target table must already hold a row.
 */
using System;
using System.Data;
using System.Web.UI;
using SkySword.Web.UI;

namespace ZENLEDOR.Web.Help
{
    /// <summary>
    /// UIDataSave 的摘要说明。
    /// </summary>
    public class UIDataSave
    {
        #region 构造函数
        public UIDataSave()
        {
        }
        #endregion

        #region 函数

        #region 依据界面空间值填入数据集的数据表2

        #region 填入单选或者复选控件值
        /// <summary>
        /// 将控件数值填充到数据集中，如果有相同的表名、字段名存在则进行替换
        /// </summary>
        /// <param name="argCheckBox">单选或者复选控件</param>
        /// <param name="argDataSet">被填充的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        static void SaveControlValueToDataSet(DBCheckBox argCheckBox, DataSet argDataSet, bool argUseTableName)
        {
            if (argCheckBox != null && argDataSet != null)
            {
                // A check box is stored as the text "True" or "False", so it never becomes DBNull.
                if (argUseTableName)
                    SaveDataValue(argCheckBox.Checked.ToString(), argCheckBox.TableName, argCheckBox.DataFieldName, argDataSet);
                else
                    SaveDataValue(argCheckBox.Checked.ToString(), argCheckBox.DataFieldName, argDataSet);
            }
        }
        #endregion

        #region 填入下拉列表控件值
        /// <summary>
        /// 将控件数值填充到数据集中，如果有相同的表名、字段名存在则进行替换
        /// </summary>
        /// <param name="argDropDownList">下拉列表控件</param>
        /// <param name="argDataSet">被填充的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        static void SaveControlValueToDataSet(DBDropDownList argDropDownList, DataSet argDataSet, bool argUseTableName)
        {
            if (argDropDownList != null && argDataSet != null)
            {
                string sText = string.Empty;
                // Text mode stores the selected item's text and Value mode its value. With no
                // selected item, or any other DDListType, the value is null or empty and is stored
                // as DBNull.
                switch (argDropDownList.DDListType)
                {
                    case DropDownListTypes.Text:
                        sText = argDropDownList.SelectedItem?.Text;
                        break;
                    case DropDownListTypes.Value:
                        sText = argDropDownList.SelectedItem?.Value;
                        break;
                }
                if (argUseTableName)
                    SaveDataValue(sText, argDropDownList.TableName, argDropDownList.DataFieldName, argDataSet);
                else
                    SaveDataValue(sText, argDropDownList.DataFieldName, argDataSet);
            }
        }
        #endregion

        #region 填入文本框控件值
        /// <summary>
        /// 将控件数值填充到数据集中，如果有相同的表名、字段名存在则进行替换
        /// </summary>
        /// <param name="argTextBox">文本框控件</param>
        /// <param name="argDataSet">被填充的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        static void SaveControlValueToDataSet(DBTextBox argTextBox, DataSet argDataSet, bool argUseTableName)
        {
            if (argTextBox != null && argDataSet != null)
            {
                if (argUseTableName)
                    SaveDataValue(argTextBox.Text, argTextBox.TableName, argTextBox.DataFieldName, argDataSet);
                else
                    SaveDataValue(argTextBox.Text, argTextBox.DataFieldName, argDataSet);
            }
        }
        #endregion

        #region 保存数据值
        /// <summary>
        /// 保存数据值到数据集中
        /// </summary>
        /// <param name="argText">控件信息</param>
        /// <param name="argFieldName">字段名字</param>
        /// <param name="argDataSet">数据集</param>
        static void SaveDataValue(string argText, string argFieldName, DataSet argDataSet)
        {
            // Writes only when the name is non-blank and the first table has that column.
            // Tables[0] and Rows[0] are read without a count check, so a set with no tables, or an
            // empty first table, throws.
            if (argFieldName != null && argDataSet != null && argFieldName.Trim().Length > 0 && argDataSet.Tables[0].Columns.Contains(argFieldName))
                if (argText == null || argText == "")
                    argDataSet.Tables[0].Rows[0][argFieldName] = System.DBNull.Value;
                else
                    argDataSet.Tables[0].Rows[0][argFieldName] = argText;
        }

        /// <summary>
        /// 保存数据值到数据集中指定的数据表中指定的字段
        /// </summary>
        /// <param name="argText">控件信息</param>
        /// <param name="argTableName">数据表名字</param>
        /// <param name="argFieldName">字段名字</param>
        /// <param name="argDataSet">数据集</param>
        static void SaveDataValue(string argText, string argTableName, string argFieldName, DataSet argDataSet)
        {
            // The named table must exist in the set and contain the column; otherwise nothing is
            // written. Example: an empty argText clears the cell to DBNull.
            if (argTableName != null && argFieldName != null && argDataSet != null && argTableName.Trim().Length > 0 && argFieldName.Trim().Length > 0 && argDataSet.Tables.Contains(argTableName) && argDataSet.Tables[argTableName].Columns.Contains(argFieldName))
                if (argText == null || argText == "")
                    argDataSet.Tables[argTableName].Rows[0][argFieldName] = System.DBNull.Value;
                else
                    argDataSet.Tables[argTableName].Rows[0][argFieldName] = argText;
        }
        #endregion
        #endregion

        #region 根据界面控件值填入数据集中的数据表
        /// <summary>
        /// 依据指定的控件集填充数据集
        /// </summary>
        /// <param name="argParentControl">指定的父级控件</param>
        /// <param name="argDataSet">被填充的数据集</param>
        /// <param name="argUseTableName">是否使用控件中具有的表名</param>
        public static void SaveControlValueToDataSet(System.Web.UI.Control argParentControl, DataSet argDataSet, bool argUseTableName)
        {
            if (argParentControl != null && argDataSet != null)
            {
                // Each control's own value is written before its children, and any control with
                // children is descended into, whatever its type.
                foreach (System.Web.UI.Control ctlTmp in argParentControl.Controls)
                {
                    // Matching uses the exact runtime type name, so subclasses with other names
                    // are not saved.
                    switch (ctlTmp.GetType().Name)
                    {
                        //文本框
                        case "DBTextBox":
                            DBTextBox DBTextBox = (DBTextBox)ctlTmp;
                            SaveControlValueToDataSet(DBTextBox, argDataSet, argUseTableName);
                            break;
                        //下拉列表
                        case "DBDropDownList":
                            DBDropDownList DBDropDownList = (DBDropDownList)ctlTmp;
                            SaveControlValueToDataSet(DBDropDownList, argDataSet, argUseTableName);
                            break;
                        //单选或者复选
                        case "DBCheckBox":
                            DBCheckBox DBCheckBox = (DBCheckBox)ctlTmp;
                            SaveControlValueToDataSet(DBCheckBox, argDataSet, argUseTableName);
                            break;
                    }
                    //若递进行检查子对象是否含有可输入控件
                    if (ctlTmp.HasControls()) SaveControlValueToDataSet(ctlTmp, argDataSet, argUseTableName);
                }
            }
        }
        #endregion
        #endregion
    }
}
