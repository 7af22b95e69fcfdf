using System;

namespace ZENLEDOR.Web.Help
{
	/// <summary>
	/// SparkFunction2 的摘要说明。
	/// </summary>
	public class SparkFunction2
	{
		/// <summary>
		/// 空值转换为空串，其他值原样返回
		/// </summary>
		public static string CheckNullToEmpty(string argStr)
		{
			if (argStr == null)
				return string.Empty;
			return argStr;
		}
	}
}
