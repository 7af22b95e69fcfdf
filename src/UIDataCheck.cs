/*
 * Validates input controls by walking a control tree depth-first and stopping at the first
 * failure. For each DBTextBox it trims and rewrites the text in place, normalises it through
 * DataFormat by the box's field type, then checks length and emptiness in that order. Each
 * DBDropDownList gets only the emptiness check. The first message, naming the control's
 * ChineseFieldName, is returned, and an empty string means every control passed. Because text is
 * rewritten in place, a call also changes what a later save reads.
 */
using System;
using System.Data;
using System.Web.UI;
using SkySword.Web.UI;

namespace ZENLEDOR.Web.Help
{
    /// <summary>
    /// UIDataCheck 的摘要说明。
    /// </summary>
    public class UIDataCheck
    {
        #region 构造函数
        public UIDataCheck()
        {
        }
        #endregion
        #region 公共函数

        #region 判断数据集是否有数据
        /// <summary>
        /// 判断数据集是否有数据
        /// </summary>
        /// <param name="argDataSet">被检查的数据集</param>
        /// <returns>返回检查结果，如果有数据表含有数据返回 True，否则 False</returns>
        public static bool bHaveData(DataSet argDataSet)
        {
            //定义返回值
            bool bReturnValue = false;
            //检查数据集是否为空或者行数为0
            foreach (DataTable dtTmp in argDataSet.Tables)
                //检查该表是否有数据
                if (dtTmp.Rows.Count > 0)
                    return true;
            //返回
            return bReturnValue;
        }
        #endregion


        #region 检查针对某个容器内所有可输入数据控件的输入的数据是否符合要求
        /// <summary>
        /// 检查指定父控件的数据是否符合填入要求
        /// </summary>
        /// <param name="argParentControl">被检查数据输入的父控件，控件类型不限</param>
        /// <returns>返回检查结果，如果检查到的第一个不符合要求的控件名称信息</returns>
        public static string CheckDataOnControl(System.Web.UI.Control argParentControl)
        {
            //初始化返回值
            string sReturnValue = string.Empty;
            // A null parent gives an empty result, the same as a tree with no failures.
            if (argParentControl != null)
            {
                //遍历控件集所有控件
                for (int i = 0; i < argParentControl.Controls.Count; i++)
                {
                    //文本框
                    switch (argParentControl.Controls[i].GetType().Name)
                    {
                        // Matching uses the exact runtime type name, so a subclass with another
                        // name is not checked as a text box, though its children are still visited
                        // below.
                        case "DBTextBox":
                            DBTextBox dBTextBox;
                            //从控件集中取出一个控件
                            dBTextBox = (DBTextBox)argParentControl.Controls[i];
                            //处理特殊字符和空格
                            DealSpecialString(dBTextBox);
                            //检查该文本框数据类型是否正确
                            sReturnValue = CheckDataTypeOnControl(dBTextBox);
                            // The type check has already replaced Text with its normalised form,
                            // so the length check measures normalised text. An empty box passes
                            // the type check and is left to the emptiness check.
                            if (sReturnValue.Trim() != string.Empty) return sReturnValue;
                            //检查该文本框数据是否超出长度
                            sReturnValue = CheckDataLengthOnControl(dBTextBox);
                            if (sReturnValue.Trim() != string.Empty) return sReturnValue;
                            //检查该文本框数据是否可以为空
                            sReturnValue = CheckIsNotNullOrEmptyDataOnControl(dBTextBox);
                            if (sReturnValue.Trim() != string.Empty) return sReturnValue;
                            break;
                        //下拉框
                        case "DBDropDownList":
                            DBDropDownList dBDropDownList;
                            //从控件集中取出一个控件
                            dBDropDownList = (DBDropDownList)argParentControl.Controls[i];
                            //检查该下拉框数据是否可以为空
                            sReturnValue = CheckIsNotNullOrEmptyDataOnControl(dBDropDownList);
                            if (sReturnValue.Trim() != string.Empty) return sReturnValue;
                            break;
                    }
                    //若递进行检查子对象是否含有可输入控件
                    if (argParentControl.Controls[i].HasControls())
                    {
                        // Children are checked after the control itself, including children of the
                        // DB controls, and a failure anywhere below ends the whole walk.
                        sReturnValue = CheckDataOnControl(argParentControl.Controls[i]);
                        if (sReturnValue.Trim() != string.Empty) return sReturnValue;
                    }
                }
            }
            return sReturnValue;
        }
        #endregion
        #endregion

        #region 函数 - 内部函数

        #region 检查指定文本框的输入数据长度是否满足要求
        /// <summary>
        /// 检查指定文本框的输入数据内容是否超出指定长度
        /// </summary>
        /// <param name="argDBTextBox">被检查的文本框</param>
        /// <returns>返回检查结果，如果超出指定长度返回描述信息，否则返回空字符串</returns>
        static string CheckDataLengthOnControl(DBTextBox argDBTextBox)
        {
            // A DataFieldSize of 0 means no limit. Example: size 10 with 11 characters returns the
            // over-length message, while exactly 10 passes.
            string sReturnValue = string.Empty;
            //若指定的字符串（DataFieldSize）对应的长度大于实际输入的长度
            if (argDBTextBox.DataFieldSize != 0 && argDBTextBox.DataFieldSize < argDBTextBox.Text.Length)
                sReturnValue = "“" + argDBTextBox.ChineseFieldName + "”超过了最大字符长度！";
            //返回值
            return sReturnValue;
        }
        #endregion

        #region 检查指定的控件是否为空
        /// <summary>
        /// 检查指定的控件是否为空，如果为空则返回描述信息
        /// </summary>
        /// <param name="argDBDropDownList">下拉框控件</param>
        /// <returns>返回检查结果，如果为空返回描述信息，否则返回空字符串</returns>
        static string CheckIsNotNullOrEmptyDataOnControl(DBDropDownList argDBDropDownList)
        {
            string sReturnValue = string.Empty;
            // The message appears only when CanBeNull is true and nothing usable is selected. Text
            // mode checks the selected item's trimmed text and Value mode its trimmed value. Any
            // other DDListType never produces a message.
            switch (argDBDropDownList.DDListType)
            {
                //检查该下拉框数据是否可以为空
                case DropDownListTypes.Text:
                    //若不允许为空且选定项的文本长度为0
                    if (argDBDropDownList.CanBeNull)
                        if (argDBDropDownList.SelectedItem == null || argDBDropDownList.SelectedItem.Text.Trim().Length <= 0)
                            sReturnValue = "“" + argDBDropDownList.ChineseFieldName + "”不能为空！";
                    break;
                case DropDownListTypes.Value:
                    //若不允许为空且选定项的数值长度为0
                    if (argDBDropDownList.CanBeNull)
                        if (argDBDropDownList.SelectedItem == null || argDBDropDownList.SelectedItem.Value.Trim().Length <= 0)
                            sReturnValue = "“" + argDBDropDownList.ChineseFieldName + "”不能为空！";
                    break;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 检查指定的控件是否为空，如果为空则返回描述信息
        /// </summary>
        /// <param name="argDBTextBox">文本框控件</param>
        /// <returns>返回检查结果，如果为空返回描述信息，否则返回空字符串</returns>
        static string CheckIsNotNullOrEmptyDataOnControl(DBTextBox argDBTextBox)
        {
            // The message is returned when CanBeNull is true and Text is empty. DealSpecialString
            // has already trimmed the text, so whitespace-only input counts as empty.
            string sReturnValue = string.Empty;
            //若不允许为空且输入数据长度为0
            if (argDBTextBox.CanBeNull && argDBTextBox.Text.Length <= 0)
                sReturnValue = "“" + argDBTextBox.ChineseFieldName + "”不能为空！";
            return sReturnValue;
        }
        #endregion

        #region 检查指定文本框的输入数据类型是否正确
        /// <summary>
        /// 检查指定文本框的输入数据类型是否正确
        /// </summary>
        /// <param name="argDBTextBox">被检查的文本框</param>
        /// <returns>返回检查结果，如果数据类型错误返回描述信息，否则返回空字符串</returns>
        static string CheckDataTypeOnControl(DBTextBox argDBTextBox)
        {
            string sReturnValue = string.Empty;
            //保证被处理的控件中有数据存在
            if (argDBTextBox.Text.Length > 0)
            {
                // Text is replaced even when parsing fails, which empties the box. Example:
                // IntegerType with "12a" leaves Text empty and returns the format-error message,
                // while "012" becomes "12".
                argDBTextBox.Text = DataFormat.FormatDataValue(argDBTextBox.DataFieldType, argDBTextBox.Text);
                if (argDBTextBox.Text == string.Empty)
                    sReturnValue = "“" + argDBTextBox.ChineseFieldName + "”数据格式错误！";
            }
            return sReturnValue;
        }
        #endregion

        #region 格式化字符串中可能存在的特殊字符
        /// <summary>
        /// 格式化字符串中可能存在的特殊字符
        /// </summary>
        /// <param name="argDBTextBox">文本框</param>
        static void DealSpecialString(DBTextBox argDBTextBox)
        {
            // Trimming comes first, so the later checks ignore surrounding spaces. The
            // special-character swap runs before the decode, so a typed apostrophe turns
            // full-width while a typed "&lt;" ends up as "<".
            argDBTextBox.Text = argDBTextBox.Text.Trim();
            argDBTextBox.Text = DataFormat.FormatSpecialChar(argDBTextBox.Text);
            argDBTextBox.Text = DataFormat.FormatWebToString(argDBTextBox.Text);
        }
        #endregion
        #endregion
    }
}
