/*
 * Reads one value from the config(key, value) table of an older SQLite data file under
 * MainWindow.MyDocPath, opened read-only. A missing file, a missing table or any other failure is
 * logged and gives an empty string. A key with no row, or a row whose value is NULL, also gives an
 * empty string.
 */
using System;
using System.Data.SQLite;

namespace bridatra.User
{
    /// <summary>
    /// 读取旧版本的SQLite数据
    /// </summary>
    class CSQLiteHelper
    {
        //旧版本数据文件 config(key, value) 表中 key 对应的值
        public static string SelectDB(string key)
        {
            string value = "";
            try
            {
                string dbfile = MainWindow.MyDocPath + "\\pdf2jpg.dll";
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbfile + ";Read Only=True"))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT value FROM config WHERE key=@key", conn))
                    {
                        // The key is bound as a parameter, so its text never becomes part of the
                        // SQL string.
                        cmd.Parameters.AddWithValue("@key", key);
                        object obj = cmd.ExecuteScalar();
                        if (obj != null && obj != DBNull.Value)
                        {
                            value = obj.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(key, ex));
            }
            //释放连接，之后才能删除文件
            SQLiteConnection.ClearAllPools();
            return value;
        }
    }
}
