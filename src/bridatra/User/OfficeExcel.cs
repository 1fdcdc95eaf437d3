/*
 * Detects the installed Excel version by starting Excel through its COM ProgID and reading its
 * Version property by late binding, then maps the number to an Office release name. GetExcelVerStr
 * relies on CheckExcelVer returning 0 when Excel cannot be found or started.
 */
using System;
using System.Reflection;
using System.Windows;
using bridatra.User;
namespace bridatra.User
{
    class OfficeExcel
    {
        #region 检查excel版本
        /// <summary>
        /// 判断Excel版本
        /// </summary>
        /// <returns>返回版本号，如果出错则返回0</returns>
        public static double CheckExcelVer()
        {
            // Null when no class is registered under this ProgID, so 0 is returned instead of
            // throwing.
            System.Type Ot = System.Type.GetTypeFromProgID("Excel.Application");
            if (Ot == null)
                //出错
                return 0;
            object Excel = System.Activator.CreateInstance(Ot);
            if (Excel == null)
                //出错
                return 0;
            object ver = Excel.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, Excel, null);
            // A Version string such as "12.0" becomes 12.
            double verValue = Convert.ToDouble(ver.ToString());
            ver = null;
            Excel = null;
            Ot = null;
            GC.Collect();
            return verValue;
        }
        /// <summary>
        /// 判断Excel版本，返回版本号
        /// </summary>
        /// <returns>返回版本号</returns>
        public static string GetExcelVerStr()
        {
            string str;
            double d;

            d = CheckExcelVer();
            str = " Office ";
            // Thresholds run from highest down, so the first match wins; for example 12 fails >=
            // 14 and yields " Office 2007".
            if (d == 0)
            {
                Min.InfoMsn("无法识别Excel版本！");
            }
            else if (d >= 14)
                str = str + "2010或以上";
            else if (d >= 12)
                str = str + "2007";
            else if (d >= 11)
                str = str + "2003";
            else if (d >= 10)
                str = str + "XP";
            else if (d >= 9)
                str = str + "2000";
            else if (d >= 8)
                str = str + "97";
            else if (d >= 7)
                str = str + "95";

            // Versions below 7, and 0, return only " Office ".
            return str;
        }
        #endregion
    }
}
