/*
 * Sends one page image to the recognition service and turns the JSON reply into a result file.
 * UpLoadFile reads the format and extension settings from Cache, uploads a shrunk copy when the
 * image is too large, and passes the reply to OcrReply, which writes an Excel, text or
 * base64-decoded file. Only when OcrReply returns its success text does UpLoadFile call
 * Data.UpdateMoney and, for formats containing "_hb", append the result to a merge file. Failures
 * come back as message strings, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace bridatra.User
{
    /// <summary>
    /// 与识别服务通信
    /// </summary>
    class Http2Web
    {
        //取两个标记之间的文字
        public static string GetValue(string str, string start, string end)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            // Example: GetValue("a[b]c", "[", "]") finds "[" at 1, starts at 2, finds "]" at 3 and
            // returns "b"; the end marker is only sought after the start marker, and any missing
            // marker gives "".
            int i = str.IndexOf(start, StringComparison.Ordinal);
            if (i < 0)
            {
                return "";
            }
            i += start.Length;
            int j = str.IndexOf(end, i, StringComparison.Ordinal);
            if (j < 0)
            {
                return "";
            }
            return str.Substring(i, j - i);
        }

        //去掉.jpg和符号
        public static string RemoveJpgSymbol(string str)
        {
            // \W drops everything but letters, digits and underscores, and Unicode letters such as
            // Chinese count as letters here; ".jpg" is removed wherever it occurs,
            // case-sensitively.
            return Regex.Replace(str.Replace(".jpg", ""), @"\W", "");
        }

        //只留英文字母和数字
        public static string RemoveAllChineseAndSymbol(string str)
        {
            return Regex.Replace(str, "[^A-Za-z0-9]", "");
        }

        //本机注册码
        public static string GetRegNumStr()
        {
            string str = Environment.MachineName + Environment.UserName + Environment.ProcessorCount + Environment.OSVersion;
            // The MD5 of these four values gives a 32-character uppercase hex string that stays
            // the same as long as those values do.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str)));
        }

        //上传图片识别，保存结果
        public static string UpLoadFile(string picName, ListView lvMain)
        {
            string format = Cache.GetCache("format");
            string Extension = Cache.GetCache("Extension");
            string picpath = MainWindow.JmOcrFile + picName;
            // The result path is fixed before uploading so that OcrReply can write straight to it.
            string savefile = Data.OcrSavePath("") + Min.OcrFileName(Path.GetFileNameWithoutExtension(picName), format, Pic.FilePage(picName), false) + "." + Extension;
            string reply = "";
            try
            {
                //长边超过限制时上传缩小的图片
                string uppath = picpath;
                // The original stays at picpath; only the reduced copy under JmOcrFileLs is
                // uploaded.
                if (Pic.MssMaxWh(picpath, Data.picMax, false, true))
                {
                    uppath = MainWindow.JmOcrFileLs + picName;
                    Pic.GetSmallsx(picpath, Pic.Times(picpath, Data.picMax, false), uppath);
                }
                string url = Data.Url() + "&" + Cache.GetCache("UrlParameter") + "Language=" + Data.LanguageText() + "&Format=" + format;
                using (HttpClient client = new HttpClient())
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    client.Timeout = TimeSpan.FromMinutes(3);
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Cookie", Data.Cookie());
                    client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", Data.userAgent);
                    content.Add(new ByteArrayContent(File.ReadAllBytes(uppath)), "file", picName);
                    // This blocks until the reply arrives or the three-minute timeout throws; the
                    // HTTP status is not checked, so any response body goes to OcrReply.
                    reply = client.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(picName, ex));
                return "识别失败，请检查网络！";
            }
            string ret = OcrReply(reply, savefile, Extension);
            if (ret == "识别成功！")
            {
                // Trailing digits are stripped from outformat first, e.g. "excel2" becomes
                // "excel".
                Data.UpdateMoney(Regex.Replace(Cache.GetCache("outformat"), @"\d+$", ""), Data.Rank());
                //合并
                if (format.Contains("_hb"))
                {
                    try
                    {
                        // A merge failure is only logged; the page still reports success.
                        string hbfile = Min.SetFileName();
                        if (Extension == "xlsx" || Extension == "xls")
                        {
                            NpoiClass.ExcelHb("", savefile, hbfile);
                        }
                        else if (Extension == "txt")
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(hbfile));
                            // Each page's text plus a newline is appended, so pages collect in the
                            // merge file in the order they finish.
                            File.AppendAllText(hbfile, File.ReadAllText(savefile) + Environment.NewLine);
                        }
                    }
                    catch (Exception ex)
                    {
                        Min.WriteLog(Min.GetErrLog(picName, ex));
                    }
                }
            }
            return ret;
        }

        //处理识别服务的返回，保存结果文件
        public static string OcrReply(string reply, string savefile, string Extension)
        {
            if (string.IsNullOrWhiteSpace(reply))
            {
                return "识别失败，请检查网络！";
            }
            JObject jo;
            try
            {
                jo = JObject.Parse(reply);
            }
            catch (JsonException)
            {
                return reply.Trim();
            }
            // A missing state or any state other than "ok" returns the service's msg, or "" when
            // msg is absent.
            if (jo.Value<string>("state") != "ok")
            {
                return jo.Value<string>("msg") ?? "";
            }
            try
            {
                // A missing "table" or "file" field throws and becomes a save failure, while a
                // missing "text" field writes an empty file.
                Directory.CreateDirectory(Path.GetDirectoryName(savefile));
                if (Extension == "xlsx" || Extension == "xls")
                {
                    NpoiClass.TableSaveFile(jo["table"].ToObject<List<List<string>>>(), savefile);
                }
                else if (Extension == "txt")
                {
                    File.WriteAllText(savefile, jo.Value<string>("text"), Encoding.UTF8);
                }
                else
                {
                    // Any extension other than xlsx, xls or txt expects base64 file content in the
                    // reply.
                    File.WriteAllBytes(savefile, Convert.FromBase64String(jo.Value<string>("file")));
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(savefile, ex));
                return "识别结果保存失败！";
            }
            return "识别成功！";
        }
    }
}
