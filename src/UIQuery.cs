/*
 * Builds a SQL condition string from the web controls on a page. It walks the control tree depth
 * first, and for each DBTextBox, DBDropDownList or DBCheckBox that has a field name and a
 * non-blank value it appends one fragment of the form " and field op 'value'". Controls with a
 * blank field name or value add nothing. Because every fragment starts with " and ", the result
 * must be appended after an existing WHERE condition. Only the recursive Control overload is
 * public, and the typed overloads feed the two value-level overloads that write the SQL text.
 */
using System;
using System.Web.UI.WebControls;
/// <summary>
/// UIQuery 的摘要说明。
/// 通过解释控件中的属性来实现各种查询条件。
/// </summary>
/// 
namespace ZENLEDOR.Web.Help
{
	public class UIQuery
	{
		public UIQuery()
		{
			
		}

		
		#region 私有方法

		/// <summary>
		/// 对数据进行一些特定的符号等的格式化工作，以符合出库要求。
		/// </summary>
		/// <param name="argData"></param>
		/// <returns></returns>
		private static string DealData(string argData)
		{
			argData = DataFormat.FormatSpecialChar(argData); 
			argData = DataFormat.FormatWebToString(argData);

			// Trimming runs after both DataFormat steps, so whitespace left at the ends by
			// formatting is removed too.
			argData = argData.Trim(); // 去空格


			return argData;
		}


		/// <summary>
		/// 对字段名进行一些特定的符号等的格式化工作，以符合出库要求。
		/// </summary>
		/// <param name="argFieldName"></param>
		/// <returns></returns>
		private static string DealFieldName(string argFieldName)
		{
			return argFieldName;
		}

		#endregion

		#region 用于嵌套式查询


		/// <summary>
		/// 通过递归查询各个控件中的属性值来生成查询条件
		/// </summary>
		/// <param name="argParentControl"></param>
		/// <returns></returns>
		public static string GetSearchClause(System.Web.UI.Control argParentControl)
		{
			string strResult = string.Empty;
			if( argParentControl != null )
			{
				for(int i = 0; i< argParentControl.Controls.Count; i++)
				{
					// Matches the exact runtime type name, so a class derived from these controls
					// under another name adds no fragment itself, although its children are still
					// visited.
					switch(argParentControl.Controls[i].GetType().Name)
					{
						case "DBTextBox":
							DBTextBox dbTextBox = (DBTextBox)argParentControl.Controls[i];
							strResult += GetSearchClause(dbTextBox);
							break;
						case "DBDropDownList":
							DBDropDownList dBDropDownList= (DBDropDownList)argParentControl.Controls[i];
							strResult += GetSearchClause(dBDropDownList);
							break;
						case "DBCheckBox":
							DBCheckBox dBCheckBox = (DBCheckBox)argParentControl.Controls[i];
							strResult += GetSearchClause(dBCheckBox);
							break;
					}

					// Recursion runs after the control's own fragment. Nested fields therefore
					// appear in depth-first document order, and even a matched control's children
					// are searched.
					if( argParentControl.Controls[i].HasControls() )
						strResult += GetSearchClause(argParentControl.Controls[i]);
				}

			}
			return strResult;
		}

		/// <summary>
		/// 通过查询DBCheckBox控件的属性值来生成查询条件
		/// </summary>
		/// <param name="argDBCheckBox"></param>
		/// <returns></returns>
		private static string GetSearchClause(DBCheckBox argDBCheckBox)
		{
			string strResult = string.Empty;

			if(argDBCheckBox != null)
			{
				bool selected		= argDBCheckBox.Checked;
				string fieldName	= argDBCheckBox.DataFieldName;
				CheckBoxQueryValues type	= argDBCheckBox.QueryValue;

				if( fieldName != null && fieldName.Trim().Length > 0)
					strResult += GetSearchClause(selected, fieldName, type);
			}
			return strResult;
		}

		/// <summary>
		/// 通过查询DBDropDownList控件的属性值来生成查询条件
		/// </summary>
		/// <param name="argDBDropDownList"></param>
		/// <returns></returns>
		private static string GetSearchClause(DBDropDownList argDBDropDownList)
		{
			string strResult = string.Empty;

			if(argDBDropDownList != null)
			{
				string ddListValue	= string.Empty;
				string fieldName	= argDBDropDownList.DataFieldName;
				DataAndFieldRelation queryConidition	= argDBDropDownList.QueryCondition;

				switch(argDBDropDownList.DDListType)
				{
					case DropDownListTypes.Text:
						// A list with no selection gives null, and a DDListType outside these two
						// cases leaves the value empty. The check below drops either case.
						ddListValue = argDBDropDownList.SelectedItem?.Text;
						break;
					case DropDownListTypes.Value:
						ddListValue = argDBDropDownList.SelectedItem?.Value;
						break;
				}

				if( fieldName != null && ddListValue != null && fieldName.Trim().Length > 0 && ddListValue.Trim().Length > 0 )
					strResult += GetSearchClause(ddListValue, fieldName, queryConidition);
			}
			return strResult;
		}

		/// <summary>
		/// 通过查询DBTextBox控件的属性值来生成查询条件
		/// </summary>
		/// <param name="argDBTextBox"></param>
		/// <returns></returns>
		private static string GetSearchClause(DBTextBox argDBTextBox)
		{
			string strResult = string.Empty;

			if(argDBTextBox != null)
			{
				string textBoxValue					= argDBTextBox.Text;
				string fieldName					= argDBTextBox.DataFieldName;
				DataAndFieldRelation queryConidition	= argDBTextBox.QueryCondition;

                // A null field name or null text gives an empty clause rather than throwing on
                // Trim.
                if (fieldName == null || textBoxValue == null)
                    return strResult;

				if(fieldName.Trim().Length > 0 && textBoxValue.Trim().Length > 0)
					strResult += GetSearchClause(textBoxValue, fieldName, queryConidition);
			}
			return strResult;
		}
		
		/// <summary>
		///  通过DBCheckBox中的QueryValue属性生成查询语句封装函数
		/// </summary>
		/// <param name="argData">判断值</param>
		/// <param name="argFieldName">数据表字段名称</param>
		/// <param name="argCheckBoxType">枚举类型值,比较类型值</param>
		/// <returns></returns>
		private static string GetSearchClause(bool argData, string argFieldName, CheckBoxQueryValues argCheckBoxType)
		{
			if( argFieldName == null || argFieldName.Trim().Length <= 0)
				return string.Empty;

			string result = string.Empty;
			
			argFieldName	= DealFieldName(argFieldName);

			// Maps the checked state to a clause, or to nothing. For example, XZ_1_BXZ_0 with
			// field IsTop gives " and IsTop = 1" when checked and " and IsTop = 0" when unchecked.
			// XZ_1_BXZ_01 adds " = 1" only when checked.
			switch(argCheckBoxType)
			{
				case CheckBoxQueryValues.XZ_1_BXZ_0:
					if(argData)
						return result + " and " + argFieldName + " = 1";
					else
						return result + " and " + argFieldName + " = 0";
				case CheckBoxQueryValues.XZ_1_BXZ_01:
					if(argData)
						return result + " and " + argFieldName + " = 1";
					else
						return result;
				case CheckBoxQueryValues.XZ_0_BXZ_O1:
					if(argData)
						return result + " and " + argFieldName + " = 0";
					else
						return result;
				case CheckBoxQueryValues.XZ_0_BXZ_1:
					if(argData)
						return result + " and " + argFieldName + " = 0";
					else
						return result + " and " + argFieldName + " = 1";
				case CheckBoxQueryValues.XZ_01_BXZ_0:
					if(argData)
						return result;
					else
						return result + " and " + argFieldName + " = 0";
				// Unlike the other cases, this one breaks and returns at the end. It adds " = 1"
				// only when unchecked.
				case CheckBoxQueryValues.XZ_O1_BXZ_1:
					if(!argData)
						result = result + " and " + argFieldName + " = 1";
					else
						result = result;
					break;
				default:
					return result;

			}
			return result;
		}



		
		/// <summary>
		/// 动态生成查询字段,当数为空时取用"1=1",且默认查询为模糊查询!
		/// </summary>
		/// <param name="argData">数据值</param>
		/// <param name="argFieldName">数据表中字段名</param>
		/// <param name="QueryC">生成何种运算关系的枚举值 默认:like</param>
		/// <returns></returns>
		private static string GetSearchClause(string argData,string argFieldName,DataAndFieldRelation QueryC)
		{
            // A blank field or blank value yields no clause, so an empty input leaves the query
            // unrestricted.
            if (argFieldName == null || argData == null || argFieldName.Trim().Length <= 0 || argData.Trim().Length <= 0)
                return string.Empty;

			string result = string.Empty;
			
			argFieldName	= DealFieldName(argFieldName);
			// Only the value is formatted. The field name is inserted as given.
			argData			= DealData(argData);

			// Every relation quotes the value as a text literal and leaves any conversion to the
			// database. Like wraps the value in % on both sides: field Name with value abc gives "
			// and Name like '%abc%'". An unlisted relation gives an empty clause.
			switch(QueryC)
			{
				case DataAndFieldRelation.Equal:
					return result + " and " + argFieldName + " = '" + argData +"'";
				case DataAndFieldRelation.GreaterThan:
					return result + " and " + argFieldName + " > '"+ argData +"'";
				case DataAndFieldRelation.LessThan:
					return result + " and " + argFieldName + " < '"+ argData +"'";
				case DataAndFieldRelation.GreaterThanOrEqual:
					return result + " and " + argFieldName + " >= '" + argData +"'";
				case DataAndFieldRelation.LessThanOrEqual:
					return result +" and " + argFieldName + " <= '" + argData +"'";
				case DataAndFieldRelation.Like:
					return result + " and " + argFieldName + " like '%" + argData +"%'";
				case DataAndFieldRelation.UnEqual:
					return result + " and " + argFieldName + " <> '" + argData +"'";
				default:
					return result;
			}
		}


		#endregion


	}

}
