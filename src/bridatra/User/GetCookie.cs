/*
 * Manages the login session with the server through plain GET requests. LogingTxt trades the
 * pending id in the cache for a cookie, stores it, and calls UserIfoArray. UserIfoArray fetches
 * the profile JSON, copies its fields into Cache and saves the avatar. OutTxt queues a logout
 * request and Setuptime reports the version. All of them go through HttpReturn, which logs web
 * errors and returns empty text; IsCookie judges a cookie only by its length and the "ckMd5"
 * marker.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;

namespace bridatra.User
{
    class GetCookie
    {
        //获取cookie
        public static string LogingTxt()
        {
            string post_data = "";
            string ocrcookie = "";
            
            // The pending id under "getpcid" is sent as the state parameter and is cleared once a
            // cookie comes back.
            string Mkeys = Cache.GetCache("getpcid");

            string Url = Data.getcookieurl + "?state="
                + Mkeys
                + "&servername="
                + Data.servername
                + "&regnumstr="
                + Http2Web.GetRegNumStr()
                + "&time="
                + Min.GetTimeStamp()
                + "&delCookieFile=ok&exevalue="
                + MainWindow.Value;

            try
            {

                ocrcookie = HttpReturn(Url, post_data);
                // Only a response that passes IsCookie is cached and used to load the profile.
                // Otherwise the raw response is returned as is, and it is empty after a web error.
                if (IsCookie(ocrcookie))
                {
                    Cache.UpdateContent("cookie", ocrcookie);
                    Cache.UpdateContent("getpcid", "");
                    UserIfoArray(ocrcookie);
                }
            }
            catch (WebException ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));

            }
            return ocrcookie;
        }

        //注销COOKIE
        public static void OutTxt(bool isdelmkey = false)
        {
            string Coun = "";
            string Mkeys = Cache.GetCache("getpcid");

            string post_data = "";
            string Url = Data.siteurl + "user/PcApp/userifo.php?cid="
                                   + Mkeys
                                   + "&time=" + Min.GetTimeStamp()
                                   + "&servername=" + Data.servername;
            try
            {

                // The request goes out only when QQIdea.GetReturnNotCookie accepts the id, the
                // cached getcookie entry is "ok", and the id is longer than ten characters.
                bool IsLogin = QQIdea.GetReturnNotCookie(Mkeys);
                string getcookie = Cache.GetCache(Data.getcookie);
                if (IsLogin && getcookie == "ok")
                {
                    if (Mkeys.Length > 10)
                    {

                        // BeginInvoke queues the request on the UI dispatcher and returns at once,
                        // so this method finishes first. The request then blocks the UI thread
                        // while it runs, and Coun is never read.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Coun = HttpReturn(Url, post_data);
                        }));
                        
                    }
                }

              

                // mkey is cleared whenever asked, whether or not a logout request was queued.
                if (isdelmkey)
                {
                    Cache.UpdateContent("mkey", "");
                }
            }
            catch (WebException ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));

            }
        }

        //获取一组cookie 
        public static string[] UserIfoArray(string Usercookies)
        {
            // Returns eight strings: uname, money, rank text, numeric rank, email, login time,
            // ieface and login, the last always "0" here. A "not" login state returns empty fields
            // without touching the cache, and errors are logged and give null.
            if (!IsCookie(Usercookies))
            {
                return null;
            }
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
            string post_data = "";
            string Url = Data.siteurl + "user/appm/userifo.php?get=userifo&ocrbs=1&tim="
                                    + Min.GetTimeStamp()
                                    + "&servername=" + Data.servername;
            string[] Stringliary = null;
            string mkeys = "";
            string login = "0";
            string loginstate = "";
            string uname = "";
            string money = "";
            string rank = "";
            string intrank = "";
            string email = "";
            string logintime = "";
            string face = "";
            string ieface = "";
            string ip = "";
            string reg_user = "";

            try
            {

                // The user's cookie is handed to HttpReturn, which sends it as the Cookie header.
                string json = HttpReturn(Url, Usercookies);
                JObject jArray = (JObject)JsonConvert.DeserializeObject(json);

                loginstate = jArray["login"].ToString();

                if (loginstate == "not")
                {
                    Stringliary = new string[] { uname, money, rank, intrank, email, logintime, ieface, login };
                    return Stringliary;
                }
                // Every field is read before any cache write, so a missing field throws before the
                // cache changes.
                mkeys = jArray["mkey"].ToString();
                uname = jArray["name"].ToString();
                money = jArray["money"].ToString();
                rank = jArray["rank"].ToString();
                intrank = jArray["intrank"].ToString();
                email = jArray["email"].ToString();
                logintime = jArray["logintime"].ToString();
                face = jArray["face"].ToString();
                ip = jArray["ip"].ToString();
                ieface = jArray["ieface"].ToString();
                reg_user = jArray["reg_user"].ToString();

                Cache.UpdateContent("mkey", mkeys);
                Cache.UpdateContent("ip", ip); 
                Cache.UpdateContent("uname", uname);
                Cache.UpdateContent("money", money);
                // The server's rank text goes to "rankinfo" and its intrank to "rank", the entry
                // Data.Rank parses as a number.
                Cache.UpdateContent("rankinfo", rank);
                Cache.UpdateContent("rank", intrank);
                Cache.UpdateContent("email", email);
                Cache.UpdateContent("logintime", logintime);
                Cache.UpdateContent("reg_user", reg_user);
                Cache.UpdateContent("ieface", ieface);
                // The face value and the local path from SetFaceName are handed to
                // NpoiClass.XlsxSaveFile after the cache is updated. A failure there is logged but
                // leaves the new cache values in place.
                string savefile = Data.SetFaceName(ieface);
                NpoiClass.XlsxSaveFile(face, savefile);
                Stringliary = new string[] { uname, money, rank, intrank, email, logintime, ieface, login };
            }
            catch (Exception ex)
            {
                  Min.WriteLog(Min.GetErrLog("", ex));
            }
            return Stringliary;
        }

        //更新开机时间任务计划
        public static string Setuptime()
        {
            string Value = MainWindow.Value;
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;


            string Url = Data.siteurl + "user/PcApp/userifo.php?update=" + Min.GetTimeStamp() + "&Value=" + Value + "&servername=" + Data.servername;
  
            string getcookie = "";


            try
            {
                // "aaa" fails IsCookie, so this request carries no Cookie header.
                getcookie = HttpReturn(Url, "aaa");

            }
            catch (WebException ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
              
            }

            return getcookie;
        }

        //发送http请求，返回响应文本
        public static string HttpReturn(string url, string cookie = "")
        {
            string pageContent = "";
            string jmurl = "";
            HttpWebResponse response = null;
            Stream resStream = null;
            StreamReader readStream = null;
            Encoding encoding = null;
            // jmurl serves only as a label in log entries.
            jmurl = Http2Web.GetValue(url, "user/", "php");
            jmurl = Http2Web.RemoveJpgSymbol(jmurl);
            try
            {
                // These ServicePointManager settings are process-wide and are reset on every call,
                // overriding the limit of 50 its callers set. 200000 ms keeps idle connections for
                // 200 seconds.
                System.Net.ServicePointManager.DefaultConnectionLimit = 200;  //设置http的最大连接数
                System.Net.ServicePointManager.MaxServicePointIdleTime = 200000; //设置空闲连接的最长保持时间，这样可以解决偶发连接失败的问题
                GC.Collect();
                // WebRequest.Create throws UriFormatException for a malformed URL, and neither
                // catch here handles it.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                httpWebRequest.ContentType = "text/html;charset=UTF-8";

                httpWebRequest.UserAgent = Data.userAgent;
                //设置保持请求的连接状态
                httpWebRequest.KeepAlive = true;
                // 1000 * 60 * 3 is 180000 ms, three minutes, used for the continue wait, each read
                // or write, and the whole request.
                httpWebRequest.ContinueTimeout = 1000 * 60 * 3;

                httpWebRequest.ReadWriteTimeout = 1000 * 60 * 3;
                httpWebRequest.Timeout = 1000 * 60 * 3;
                if (IsCookie(cookie))
                {
                    httpWebRequest.Headers.Add("Cookie", cookie);
                }
                encoding = System.Text.Encoding.UTF8;
                try
                {

                    // GetResponse throws WebException for error statuses and network failures. It
                    // is logged and empty text is returned, so callers see "" for any web failure.
                    response = (HttpWebResponse)httpWebRequest.GetResponse();

                    resStream = response.GetResponseStream();
                    readStream = new StreamReader(resStream, encoding);
                    pageContent = readStream.ReadToEnd();
                    response.Close();
                    readStream.Close();
                    httpWebRequest.Abort();
                }
                catch (WebException ex)
                {
                    Min.WriteLog(Min.GetErrLog(jmurl, ex));

                }
            }
           
            catch (WebException ex)
            {
                Min.WriteLog(Min.GetErrLog(jmurl, ex));

            }
            return pageContent;
        }

        //判 断是不是cookie
        public static bool IsCookie(string cookie)
        {
            // A null cookie makes Length throw inside the try, which is logged and gives false.
            // The marker test is case-sensitive. Example: "ckMd5=ab" has eight characters and
            // fails, while "sid=1; ckMd5=abcd" passes.
            if (cookie == "")
            {
                return false;
            }
            bool value = false;
            try
            {
                if ((cookie.Length > 10) && (cookie.Contains("ckMd5")))
                {
                    value = true;
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            return value;
        }


    }
}
