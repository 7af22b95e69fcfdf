/*
 * Static helpers that normalise text values for the form layer. FormatDataValue dispatches on a
 * DataFieldTypes value to one private parser per type. Each parser reparses the input and writes
 * it back in one fixed layout, and returns an empty string when the input is blank or cannot be
 * parsed, so callers read empty as missing or invalid. CheckPasswordStrong relies on that same
 * empty-on-failure rule for its configured minimum length. The remaining helpers hash text to MD5
 * hex, test text for listed substrings, redirect to a fixed page, and swap characters between raw
 * text and HTML-style escapes in both directions.
 */
using System;
using System.Text;
using System.Web.UI;
using SkySword.Web.UI;

namespace ZENLEDOR.Web.Help
{
	/// <summary>
	/// DataFormat 的摘要说明。
	/// </summary>
	public class DataFormat
	{
        #region 构造函数
        public DataFormat()
		{
		}
        #endregion

        #region 函数
        #region 密码强度验证

        /// <summary>
        /// 检查相应位数密码是够符合强度要求
        /// </summary>
        /// <param name="snewPwd">待检查的密码</param>
        /// <returns>返回错误信息</returns>
        public static string CheckPasswordStrong(string snewPwd)
        {
            //检查密码长度
            String minlength = System.Configuration.ConfigurationSettings.AppSettings["PasswordMinLength"];
            // A missing setting (null) comes back as "0", because Convert.ToInt32 maps a null
            // string to 0, so the length test below never fires. A non-numeric setting comes back
            // as "" and is skipped by the first condition.
            String sminlength = ZENLEDOR.Web.Help.DataFormat.FormatDataValue(DataFieldTypes.IntegerType, minlength);
            // Example: with a setting of "8", a six-character password returns the minimum-length
            // message with 8 filled in.
            if (sminlength!="" && snewPwd.Length < int.Parse(sminlength))
                return String.Format("密码长度至少{0}位", sminlength);
            String easyList = System.Configuration.ConfigurationSettings.AppSettings["EasyPassword"];
            if (easyList!=null && easyList!="")
            {
                //检查简单密码
                String[] passwordlist = easyList.Split(',');
                // Entries are trimmed and both sides are upper-cased. So a list "abc, 123456"
                // rejects "ABC" and "123456", but a password of " abc" still passes.
                foreach (String item in passwordlist)
                {
                    if (item.Trim().ToUpper() == snewPwd.ToUpper())
                    {
                        return "您设置的密码太简单，请重设。";
                    }
                }
                //检查重复单个密码
                char first = snewPwd.Length > 0 ? snewPwd[0] : ' ';
                String firstPassword = String.Empty.PadRight(snewPwd.Length, first);
                if (snewPwd.ToUpper() == firstPassword.ToUpper())
                {
                    return "您设置的密码太简单，请重设。";
                }
            }
            return "";
        }
        #endregion

		#region MD5加密

		/// <summary>
		/// MD5 的摘要说明
        /// </summary>
		public static string ToMD5(string TextToHash)
        {
            
            string MD5Result = string.Empty; 
 
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider(); 
 
            byte[] textToHash, hash; 
 
            textToHash = System.Text.Encoding.UTF8.GetBytes(TextToHash); 
            hash = md5.ComputeHash(textToHash); 
 
            // Each byte becomes two lowercase hex digits, padded so that 0x0a gives "0a" and not
            // "a". The 16-byte digest therefore yields 32 characters.
            for (int i = 0; i < hash.Length; i++)
                MD5Result += hash[i].ToString("x").PadLeft(2, '0');
            return MD5Result;
        }
        #endregion

        /// <summary>
        /// 检查请求中是否含有特殊字符串，以防止SQL注入。</summary>
        /// <param name="sText">待检查的字符请求串。</param>
        /// <returns>返回检查结果。如果含有特殊字符串，返回 false，反之为 true。</returns>
        public static bool CheckSafeRequest(string sText)
        {
            if (sText == null)
                return true;

            string[] s = { "'", ";", "delete", "update", "drop" };
            for (int i = 0; i < s.Length; i++)
            {
                // Both sides are upper-cased, so "Delete", "DROP" or an apostrophe anywhere
                // returns false. Matches inside longer words count too, e.g. "updated".
                if (sText.ToUpper().IndexOf(s[i].ToUpper()) >= 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 重定向到安全页面。</summary>
        /// <param name="page">当前页面的 Page 对象。</param>
        public static void GotoSafePage( System.Web.UI.Page page )
        {
            // The raw URL of the current request is URL-encoded into the url query value, so the
            // target page receives it intact. Single-argument Response.Redirect also ends the
            // current response.
            page.Response.Redirect("~/public/BLSafePage.aspx?url=" + page.Server.UrlEncode(page.Request.RawUrl));
        }

		#region 格式化数据值
		/// <summary>
		/// 按照指定的数据类型格式化相应的字符去值
		/// </summary>
		/// <param name="argFieldType">数据类型</param>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		public static string FormatDataValue(DataFieldTypes argFieldType , string argDataValue)
		{
			// Every branch stores its result in argDataValue, so one return serves all types.
			// StringType passes the input through unchanged, null included, and a type with no
			// case yields an empty string.
			switch(argFieldType)
			{
				case DataFieldTypes.StringType:
					argDataValue = argDataValue;
					break;
				case DataFieldTypes.ShortTimeType:
					argDataValue = FormatToShortTime(argDataValue);
					break;
				case DataFieldTypes.LongTimeType:
					argDataValue = FormatToLongTime(argDataValue);
					break;
				case DataFieldTypes.DateType:
					argDataValue = FormatToDate(argDataValue);
					break;
				case DataFieldTypes.DateTimeType:
					argDataValue = FormatToDateTime(argDataValue);
					break;
				case DataFieldTypes.BooleanType:
					argDataValue = FormatToBoolean(argDataValue);
					break;
				case DataFieldTypes.IntegerType:
					argDataValue = FormatToInt32(argDataValue);
					break;
				case DataFieldTypes.DoubleType:
					argDataValue = FormatToDouble(argDataValue);
					break;
				default:
					argDataValue = string.Empty;
					break;
			}
			return argDataValue;
		}
		#endregion

		#region 格式化特殊符号
		/// <summary>
		/// 格式化特殊符号，单引号、方括号
		/// </summary>
		/// <param name="argStr">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串</returns>
		public static string FormatSpecialChar(string argStr)
		{
			// Swaps the ASCII apostrophe and square brackets for full-width look-alikes, so those
			// ASCII characters no longer appear. Null input throws.
			argStr = argStr.Replace("'","‘");
			argStr = argStr.Replace("[","【");
			argStr = argStr.Replace("]","】");
			return argStr;
		}
		#endregion

		#region 格式化 HTML 代码
        /// <summary>
        /// 格式化 HTML 代码。</summary>
        /// <param name="argStr">待格式化 Web 格式的数据值。</param>
        /// <returns>格式化后的数据值字符串。</returns>
		public static string FormatStringToWeb(string argStr)
		{
			// Spaces are replaced before any tags exist, and angle brackets are escaped before
			// newlines become <br>, so the inserted tag is not escaped itself. Example: "a <b>\n"
			// becomes "a&nbsp;&lt;b&gt;<br>".
			argStr = argStr.Replace(" ","&nbsp;");
			argStr = argStr.Replace("<","&lt;");
			argStr = argStr.Replace(">","&gt;");
			argStr = argStr.Replace("\n","<br>");
			return argStr;
		}
		#endregion

        #region 函数 - 内部函数

        #region 将布尔型格式化为标准的数据值
        /// <summary>
        /// 格式化布尔型一种模式下的数据值
        /// </summary>
        /// <param name="argDataValue">待格式化的数据值</param>
        /// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
        static string FormatToBoolean(string argDataValue)
        {
            if (argDataValue == null || argDataValue.Trim().Length <= 0)
            {
                return string.Empty;
            }
            try
            {
                // Convert.ToBoolean accepts only true/false text in any case. "yes" or "1" throws,
                // and the catch returns empty. A valid value is rewritten as "True" or "False".
                bool boolValue = Convert.ToBoolean(argDataValue);
                argDataValue = boolValue.ToString();
            }
            catch
            {
                argDataValue = string.Empty;
            }
            return argDataValue;
        }
        #endregion		
		#region 将日期型格式化为标准的数据值
		/// <summary>
		/// 格式化日期型一种模式下的数据值
		/// </summary>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		static string FormatToDate(string argDataValue)
		{
            if (argDataValue == null || argDataValue.Trim().Length <= 0)
            {
                return string.Empty;
            }
            try
			{
				// Parsing follows the current culture. Only the date is kept, as yyyy-MM-dd, so
				// any time in the input is dropped.
				DateTime dateTime = DateTime.Parse(argDataValue);
				argDataValue = dateTime.ToString("yyyy-MM-dd");
			}
			catch
			{
				argDataValue = string.Empty; 
			}
			return argDataValue;
		}
		#endregion
        
		#region 将时间段格式化为标准的数据值
		/// <summary>
		/// 格式化时间段一种模式下的数据值
		/// </summary>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		static string FormatToDateTime(string argDataValue)
		{
            if (argDataValue == null || argDataValue.Trim().Length <= 0)
            {
                return string.Empty;
            }
            try
			{
                int iTmp;
				string strTmpTime;
                // A colon is required: without one, or with it at index 0, the result is empty.
                iTmp = argDataValue.IndexOf(":");
                if (iTmp > 0)
                {
                    // Searches for the last space before the first colon, stopping one character
                    // short of it. Example: with the colon at index 12, indices 0 to 10 are
                    // searched, and a space at index 9 makes characters 0 to 8 the date part.
                    iTmp = argDataValue.Substring(0, iTmp - 1).LastIndexOf(" ");
                    if (iTmp > 0)
                    {
                        strTmpTime = argDataValue.Substring(0, iTmp);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
                // The date part must parse on its own. If it does not, the exception reaches the
                // catch and the method returns empty.
                DateTime dateTime = DateTime.Parse(strTmpTime);
                strTmpTime = dateTime.ToString();
                
				dateTime = DateTime.Parse(argDataValue);
				// The whole input is reparsed and written on a 24-hour clock.
				argDataValue = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
			}
			catch
			{
				argDataValue = string.Empty;
			}
			return argDataValue;
		}
		#endregion

		#region 将双精度浮动点型格式化为标准的数据值
		/// <summary>
		/// 格式化双精度浮动点型一种模式下的数据值
		/// </summary>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		static string FormatToDouble(string argDataValue)
		{
            if (argDataValue == null || argDataValue.Trim().Length <= 0)
            {
                return string.Empty;
            }
            try
			{
				double doubleValue = Convert.ToDouble(argDataValue);
				// Uses the current culture's default formatting; in a culture with a period
				// separator, "1.50" comes back as "1.5".
				argDataValue = doubleValue.ToString();
			}
			catch
			{
				argDataValue = string.Empty;
			}
			return argDataValue;
		}
		#endregion
		#region 将整型格式化为标准的数据值
		/// <summary>
		/// 格式化整型一种模式下的数据值
		/// </summary>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		static string FormatToInt32(string argDataValue)
		{
			// This parser has no blank check. Null becomes "0", while "" or whitespace throws and
			// returns empty. "007" becomes "7", and values outside the Int32 range return empty.
			try
			{
                int intValue;
                intValue=Convert.ToInt32(argDataValue);
                argDataValue = intValue.ToString();
            }
			catch
			{
				argDataValue = string.Empty;
			}
			return argDataValue;
		}
		#endregion
		#region 将长时间类型格式化为标准的数据值
		/// <summary>
		/// 格式化长时间类型一种模式下的数据值
		/// </summary>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		static string FormatToLongTime(string argDataValue)
		{
            if (argDataValue == null || argDataValue.Trim().Length <= 0)
            {
                return string.Empty;
            }
            try
			{
				// A fixed date literal is prepended so that DateTime.Parse accepts a bare time;
				// only the time is kept, e.g. "9:05" becomes "09:05:00".
				string strDateTime = "2005-06-27 " + argDataValue;
				DateTime dateTime = DateTime.Parse(strDateTime);
				argDataValue = dateTime.ToString("HH:mm:ss");
			}
			catch
			{
				argDataValue = string.Empty;
			}
			return argDataValue;
		}
		#endregion

		#region 将短时间类型格式化为标准的数据值
		/// <summary>
		/// 格式化短时间类型一种模式下的数据值
		/// </summary>
		/// <param name="argDataValue">待格式化的数据值</param>
		/// <returns>格式化后的数据值字符串，如果格式化异常返回空串</returns>
		static string FormatToShortTime(string argDataValue)
		{
            if (argDataValue == null || argDataValue.Trim().Length <= 0)
            {
                return string.Empty;
            }
            try
			{
				string strDateTime = "2005-06-27 " + argDataValue;
				DateTime dateTime = DateTime.Parse(strDateTime);
				// Seconds are dropped, so "14:30:59" becomes "14:30".
				argDataValue = dateTime.ToString("HH:mm");
			}
			catch
			{
				argDataValue = string.Empty;
			}
			return argDataValue;
		}
		#endregion
		#endregion

		#region 格式化 HTML 代码
        /// <summary>
        /// 格式化 HTML 代码。</summary>
        /// <param name="argStr">待格式化字符串数据值。</param>
        /// <returns>格式化后的数据值字符串。</returns>
		public static string FormatWebToString(string argStr)
		{
			// Decodes the four sequences FormatStringToWeb produces, without telling them from
			// ones already in the text, so a typed "&lt;" also becomes "<". Null input throws.
			argStr = argStr.Replace("&nbsp;" , " ");
			argStr = argStr.Replace("&lt;" , "<");
			argStr = argStr.Replace("&gt;" , ">");
			argStr = argStr.Replace("<br>" , "\n");
			return argStr;
		}
		#endregion
        #endregion
    }
}
