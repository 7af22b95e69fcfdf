/*
 * Static helpers that build HTML fragments for pages. One reads a configured virtual path and
 * uppercases it, and the image helpers use it to build img tags. One compares the current time
 * with registration start and end values to choose a coloured status label.
 */
using System;

namespace ZENLEDOR.Web.Help
{
	/// <summary>
	/// SCICFunction 的摘要说明。
	/// </summary>
	public class SCICFunction
	{
		public SCICFunction()
		{
		}
		
		public static string GetVirtualPath()
		{
			return SparkFunction2.CheckNullToEmpty(System.Configuration.ConfigurationSettings.AppSettings["VirtualPath"]).ToUpper();
		}

		public static string ShowBmStatus(string signup_time1,string signUp_time2,string Su_timeam1,string su_timeam2,string su_timepm1,string su_timepm2)
		{
			System.DateTime t;
			t=System.DateTime.Now;
			string t2="<font style='font-size: 12px; color: #FF0000;'>[正在报名]</font>";
			// On Saturday or Sunday the default label becomes paused. This only matters when the
			// registration window is open.
			if ((t.DayOfWeek.ToString()=="Sunday")||(t.DayOfWeek.ToString()=="Saturday"))
				t2="<font style='font-size: 12px; color: #666666;'>[暂停报名]</font>";

			
			if (signup_time1.Length>0)
			{
				// DateTime.Parse uses the current culture and throws FormatException on text it
				// cannot read. An empty start value skips parsing and gives the paused label.
				System.DateTime t1=System.DateTime.Parse(signup_time1);
				if (t<t1)
				{
					return "<font style='font-size: 12px; color: #0000FF;'>[等待报名]</font>";
				}
				else
				{
					if(signUp_time2.Length>0)
					{
						System.DateTime t3=System.DateTime.Parse(signUp_time2);

					
						// Adding one day keeps the window open through the whole end day. An end
						// value at midnight stays open until midnight of the following day.
						if (t<=t3.AddDays(1))
						{
							return t2;
						}
						else
						{
							return "<font style='font-size: 12px; color: #000000;'>[报名结束]</font>";
						}
					}
					else
					{
						return t2;
					}
				}
			}
			else
			{
				
				return "<font style='font-size: 12px; color: #666666;'>[暂停报名]</font>";
			}
		}

		public static string ShowICBMImage(string zzbm_bz)
		{
			if (zzbm_bz=="True")
				return "<img src='"+GetVirtualPath()+"SiteImages/ICBM_zzbm.gif' align='absMiddle'>";
			else
				return "";
		}

		public static string ShowNewImage(string Date,int DiffDay)
		{
			System.DateTime currentDate = System.DateTime.Now;

            // Shows the icon while the current time is no later than Date plus DiffDay days. A
            // DiffDay of 0 shows it only until the exact parsed time.
            if (System.DateTime.Parse(Date).AddDays(DiffDay) >= currentDate)
                return "<img src='" + GetVirtualPath() + "SiteImages/Icon_new.gif' align='absMiddle'>";
            else
                return "";
		}
		
	}

}
