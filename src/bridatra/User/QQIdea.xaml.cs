/*
 * Runs the member sign-in window. A username and password form posts the credentials to the site
 * and turns the returned Set-Cookie header into a stored login cookie. The registration and
 * external-login buttons instead open a Loginweb dialog and start DoWork on a background thread to
 * pick up a cookie. Shared state lives in Cache under "out", "getpcid" and Data.getcookie:
 * "getpcid" holds the per-attempt id from GetLoginid, and Data.getcookie reads "ok" when a new
 * attempt may begin. Each login handler and the close button first pass the gate in
 * GetReturnNotCookie plus that "ok" check. After a successful sign-in, ChangeTextEvent is raised
 * and the window is hidden or closed.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

namespace bridatra.User
{
    /// <summary>
    /// QQIdea.xaml 的交互逻辑

    /// </summary>
    public partial class QQIdea : Window
    {
        /// <summary>
        /// Raised on the UI thread after a successful sign-in in DoWork or Login_Click; the
        /// null-conditional invoke makes having no subscriber harmless.
        /// </summary>
        public event ChangeTextHandler ChangeTextEvent;
        /// <summary>
        /// Static, so it counts password attempts across instances; the constructor resets it,
        /// giving each new window a fresh count.
        /// </summary>
        public static int _count = 0;

        public QQIdea()
        {
            InitializeComponent();
            _count = 0;

        }

        //登录线程

        public void LoginThread()
        {
            try
            {
                string cookiesCache = Cache.GetCache("cookie");
                // DoWork is started only when the cached cookie does not pass GetCookie.IsCookie,
                // so an existing session never triggers another lookup.
                if (!GetCookie.IsCookie(cookiesCache))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Threading.Thread t = new Thread(new ThreadStart(DoWork));
                        t.SetApartmentState(System.Threading.ApartmentState.STA);
                        // A background thread lets the process exit while DoWork is still waiting.
                        t.IsBackground = true;
                        t.Start();
                    }));
                }
            }
            catch(Exception err)
            {
                Min.WriteLog(Min.GetErrLog("",err));
            }
        }
        /// <summary>
        /// Makes a single pass, not a loop: it reads a cookie via GetCookie.LogingTxt and branches
        /// three ways. A valid cookie signs the user in, "not" resets the gate flags, and a number
        /// below 300 is treated as a timeout. Any other value, such as "450" or a non-numeric
        /// non-cookie, changes nothing.
        /// </summary>
        public void DoWork()
        {
            try
            {

                string cookie = GetCookie.LogingTxt();
                string cookiesCache = Cache.GetCache("cookie");
                if (GetCookie.IsCookie(cookie) || GetCookie.IsCookie(cookiesCache))
                {
                    // User info is loaded only when Data.Mkey() is shorter than 10 characters,
                    // which avoids reloading it for a session that already has it.
                    if (Data.Mkey().Length < 10)
                    {
                        GetCookie.UserIfoArray(cookie);
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Skips the sign-in steps if the user has already closed both this window
                        // and loginwin, so a late result does not act on a dismissed dialog.
                        if (loginwin.IsVisible || IsActive)
                        {
                            Cache.UpdateContent("out","ok");
                            Cache.UpdateContent(Data.getcookie, "ok");
                            // Clearing the id ends this attempt, so the next GetReturnNotCookie
                            // call answers true without a server query.
                            Cache.UpdateContent("getpcid", "");
                            ChangeTextEvent?.Invoke();
                            loginwin.Visibility = Visibility.Hidden;
                            this.DialogResult = false;
                            this.Hide();
                        }
                    }));

                }
                else
                {
                    if (cookie == "not")
                    {
                        Cache.UpdateContent(Data.getcookie, "ok");
                        Cache.UpdateContent("getpcid", "");
                    }
                    else
                    {
                        // Example: cookie "120" is numeric and 120 < 300, so this window hides and
                        // a fresh QQIdea opens modally.
                        if (Min.IsNumeric(cookie) && Data.DataStingToint(cookie) < 300)
                        { 
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (loginwin.IsVisible || IsActive)
                                {
                                    this.DialogResult = false;
                                    this.Hide();
                                    Cache.UpdateContent("out","ok");
                                    Min.InfoMsn("登录超时，请重新发起登录，已注册成功的请在登录窗口中输入用户名和密码登录即可！");
                                    QQIdea _IdeaWindow = new QQIdea();
                                    _IdeaWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    _IdeaWindow.Title = Data.jianch + "识别会员登录";
                                    _IdeaWindow.ShowDialog();
                                }
                            }));
                            // Dispatcher.Invoke blocks until its delegate finishes, and ShowDialog
                            // blocks until the new window closes, so these flags are reset only
                            // after that replacement dialog has been dismissed.
                            Cache.UpdateContent(Data.getcookie,"ok");
                            Cache.UpdateContent("getpcid", "");
                        }
                    }
                }
                
            }

            catch (WebException err)
            {
                Min.WriteLog(Min.GetErrLog("",err));
            }
        }
        /// <summary>
        /// Posts the username and password and reads the login result from the response cookies.
        /// Only WebException is caught here.
        /// </summary>
        public void Login_Click(object sender, RoutedEventArgs e)
        {
            // "out" stays "not" while an attempt is in progress and is set back to "ok" on success
            // or close.
            Cache.UpdateContent("out", "not");
            try
            {
                string cidCahce= Cache.GetCache("getpcid");
                bool notcookie = GetReturnNotCookie(cidCahce);
                string getcookie = Cache.GetCache(Data.getcookie);
                // GetReturnNotCookie sets Data.getcookie itself, so this read reflects the call
                // just made.
                if (notcookie && getcookie == "ok")
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!IsYsok())
                        {
                            Min.InfoMsn("请先同意隐私条款！");
                            return;
                        }
                        // The counter is bumped before the empty-field check, so blank submissions
                        // also count toward the limit.
                        _count += 1;
                        Data.UpJmconfig("cookie", "");
                        // The password is copied from SecurePassword through an unmanaged BSTR,
                        // and ZeroFreeBSTR zeroes and frees that unmanaged copy right after
                        // reading it.
                        IntPtr pwd1 = Marshal.SecureStringToBSTR(userPasstxt.SecurePassword);
                        string pwd2 = Marshal.PtrToStringBSTR(pwd1);
                        Marshal.ZeroFreeBSTR(pwd1);
                        // The form body is "gourl=" followed by this string. For user "a b" and
                        // password "x" it is "gourl=&userid=a%20b&pwd=x&regnumstr=…", so the
                        // server sees userid, pwd and regnumstr as separate fields.
                        string gourl = "&userid=" + Uri.EscapeDataString(userNametxt.Text) + "&pwd=" + Uri.EscapeDataString(pwd2) + "&regnumstr=" + Http2Web.GetRegNumStr();
                        if (pwd2 == "" || userNametxt.Text == "")
                        {
                            Min.InfoMsn("用户名或密码不能为空！");
                            return;
                        }

                        // Raises the per-host connection limit from the default before the request
                        // is created.
                        ServicePointManager.DefaultConnectionLimit = 50;
                        string url = Data.siteurl + "user/index_do.php?fmdo=login&dopost=login&servername=" + Data.servername;
                        //用户名和密码放在POST正文中，不进地址
                        byte[] postdata = System.Text.Encoding.UTF8.GetBytes("gourl=" + gourl);

                        string cook = "";
                        HttpWebRequest sendcode = (HttpWebRequest)WebRequest.Create(url);
                        sendcode.Method = "POST";
                        sendcode.ContentType = "application/x-www-form-urlencoded";
                        sendcode.UserAgent = Data.userAgent;
                        // A new CookieContainer means no cookies from earlier requests are sent,
                        // and it lets the response cookies be read from the headers.
                        sendcode.CookieContainer = new CookieContainer();
                        sendcode.CookieContainer.SetCookies(new Uri(url), cook);
                        using (Stream reqStream = sendcode.GetRequestStream())
                        {
                            reqStream.Write(postdata, 0, postdata.Length);
                        }

                        HttpWebResponse response2 = (HttpWebResponse)sendcode.GetResponse();
                        string cookie = response2.Headers["Set-Cookie"];


                        // Http2Web.GetValue is applied twice: first to cut the user-id section out
                        // of the Set-Cookie header, then to take the id value up to the next ";".
                        string cookiesgt = Http2Web.GetValue(cookie, "DedeLoginTime__ckMd5", "DedeLoginTime__ckMd5=");

                        string uid = Http2Web.GetValue(cookiesgt, "DedeUserID=", ";");
                        response2.Close();
                        // An empty or missing id means the server did not accept the credentials.
                        if (uid == "" || uid == null)
                        {
                            Min.InfoMsn("用户名或密码错误！");
                            // Example: on the 11th failed attempt _count is 11 > 10, so the window
                            // closes with DialogResult true after the message.
                            if (_count > 10)
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() => { Min.InfoMsn("登录超时，如忘记用户名或密码，请点击找回！");DialogResult = true; }));
                            }
                        }
                        else
                        {
                            string uid_md5 = Http2Web.GetValue(cookiesgt, "DedeUserID__ckMd5=", ";");
                            // Rebuilds a two-part cookie from the id and its check value, and
                            // stores it in config before loading user info with it.
                            string cookies = "DedeUserID=" + uid + ";DedeUserID__ckMd5=" + uid_md5;
                            Data.UpJmconfig("cookie",cookies);
                            GetCookie.UserIfoArray(cookies);
                            if (uid != null && uid != "")
                            {
                                // BeginInvoke queues the close until after this handler returns,
                                // so the dialog result is set outside the running click.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ChangeTextEvent?.Invoke();
                                    DialogResult = true;
                                    Cache.UpdateContent("out","ok");
                                }));
                            }

                        }
                    }));
                }
            }
            catch(WebException err)
            {
                Min.WriteLog(Min.GetErrLog("",err));
            }
        }

        private void Reg_Click(object sender, RoutedEventArgs e)
        {
            Cache.UpdateContent("out", "not");
            // Unlike Login_Click, the privacy check here runs before the gate and before any
            // server call.
            if (!IsYsok())
            {
                Min.InfoMsn("请先同意隐私条款！");
                return;
            }
            try
            {
                string cidCahce = Cache.GetCache("getpcid");
                bool notcookie = GetReturnNotCookie(cidCahce);
                string getcookie = Cache.GetCache(Data.getcookie);
                if (notcookie && getcookie == "ok")
                {
                    // A fresh id is stored in "getpcid" and sent as the time parameter, so later
                    // GetReturnNotCookie and close-button calls can refer to this registration.
                    string cidInto = GetLoginid();
                    Cache.UpdateContent("getpcid", cidInto);
                    string url = Data.siteurl + "user/reg.pc.php?time=" + cidInto + "&regnumstr=" + Http2Web.GetRegNumStr() + "&servername=" + Data.servername;
                    // The dialog is only queued here, so LoginThread below runs first and starts
                    // DoWork before the modal registration window opens.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        LoginNew(url, "新用户注册", 600, 680);
                    }));
                    LoginThread();
                }
            }
            catch (Exception err)
            {
                Min.WriteLog(Min.GetErrLog("",err));
            }

        }

        private void Zhao_Click(object sender, RoutedEventArgs e)
        {
            // Opens the password-reset page in the browser with a fresh id; the cache and the gate
            // are not touched.
            string div_url = Data.siteurl + "user/resetpassword.php?time=" + GetLoginid()+"&servername="+Data.servername;
            Min.OpenUrl(div_url);
        }


        private bool IsYsok()
        {
            // IsChecked is a nullable bool. Only false prints "False"; null prints an empty string
            // and so counts as agreed.
            string t = ysok.IsChecked.ToString();
            bool isok = true;
            if (t == "False")
                isok = false;
            return isok;
        }
        /// <summary>
        /// Opens the terms page in the browser.
        /// </summary>
        private void YsOk_Click(object sender, RoutedEventArgs e)
        {
            string div_url = Data.otherLoginurl + "m/appdow/xyhw.html";
            Min.OpenUrl(div_url);
        }

        /// <summary>
        /// Shows the Loginweb dialog modally, so callers wait until it closes. Exceptions are
        /// displayed and logged, not rethrown.
        /// </summary>
        public void LoginNew(string url, string title, double width = 700, double height = 600)
        {
            Loginweb lgotheweb = null;
            try
            {
                lgotheweb = new Loginweb(url);
                lgotheweb.Title = Data.jianch + "识别" + title;
                lgotheweb.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                lgotheweb.Width = width;
                lgotheweb.Height = height;
                lgotheweb.ShowDialog();
            }
            catch (Exception err)
            {
                Min.ExMsnStr(err.ToString());
                Min.WriteLog(Min.GetErrLog("",err));
            }
        }

        private void Wxlogin_Click(object sender, RoutedEventArgs e)
        {
            Cache.UpdateContent("out", "not");
            try
            {
                string cidCahce = Cache.GetCache("getpcid");
                bool notcookie = GetReturnNotCookie(cidCahce);
                string getcookie = Cache.GetCache(Data.getcookie);
                if (notcookie && getcookie == "ok")
                {
                    // SetOtrLoginUrl(true) makes and stores a new id when the cached one is short.
                    // The "wx" URL then carries the same id that GetReturnNotCookie later queries.
                    string wxurl = SetOtrLoginUrl(true)["wx"];
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OtherLogin("微信登录", wxurl);
                    }));
                    // Called right after queuing the dialog, so DoWork starts before the modal
                    // login page opens.
                    LoginThread();
                }
            }
            catch(Exception err)
            {
                Min.WriteLog(Min.GetErrLog("",err));
            }
            
        }

        private void Qqlogin_Click(object sender, RoutedEventArgs e)
        {
            Cache.UpdateContent("out", "not");
            try
            {
                string cidCahce = Cache.GetCache("getpcid");
                bool notcookie = GetReturnNotCookie(cidCahce);
                string getcookie = Cache.GetCache(Data.getcookie);
                if (notcookie && getcookie == "ok")
                {
                    // Same flow as Wxlogin_Click, using the "qq" URL.
                    string qqurl = SetOtrLoginUrl(true)["qq"];
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OtherLogin("QQ登录", qqurl);
                    }));
                    LoginThread();
                }
            }
            catch(Exception err)
            {
                Min.WriteLog(Min.GetErrLog("",err));
            }
            
        }

        private void Zfblogin_Click(object sender, RoutedEventArgs e)
        {
            Cache.UpdateContent("out", "not");
            string cidCahce = Cache.GetCache("getpcid");
            bool notcookie = GetReturnNotCookie(cidCahce);
            string getcookie = Cache.GetCache(Data.getcookie);
            // Unlike the other external logins, a fresh id is generated and cached before the gate
            // is checked, so "getpcid" changes even when no dialog opens. The gate call above
            // still used the previous id. This handler has no try/catch.
            string cid = GetLoginid();
            Cache.UpdateContent("getpcid", cid);
            string url = "https://openauth.alipay.com/oauth2/publicAppAuthorize.htm?app_id=YOUR_ALIPAY_APP_ID&scope=auth_user&redirect_uri=" + Data.siteurl + "user/login.ali.pc.php?id=pcapp&state=" + cid;
            if (notcookie && getcookie == "ok")
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    OtherLogin("支付宝登录", url);
                }));
                LoginThread();
            }
        }



        /// <summary>
        /// 窗口事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove requires the left button to be down, which this check ensures before
                // calling it.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Swaps the caption button image to its hover version; Tag "close" picks the close image
        /// and any other tag picks the minimise image.
        /// </summary>
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                var img = sender as Image;
                if (img.Tag.ToString() == "close")
                {
                    Uri uri = new Uri(@"../Images/close1.png", UriKind.Relative);
                    BitmapImage bmi = new BitmapImage(uri);
                    //这个就是获取新的图片
                    img.Source = bmi;
                }
                else
                {
                    Uri uri = new Uri(@"../Images/mini1.png", UriKind.Relative);
                    BitmapImage bmi = new BitmapImage(uri);
                    //这个就是获取新的图片
                    img.Source = bmi;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores the normal image for the same caption buttons.
        /// </summary>
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var img = sender as Image;
                if (img.Tag.ToString() == "close")
                {
                    Uri uri = new Uri(@"../Images/close0.png", UriKind.Relative);
                    BitmapImage bmi = new BitmapImage(uri);
                    //这个就是获取新的图片
                    img.Source = bmi;
                }
                else
                {
                    Uri uri = new Uri(@"../Images/mini0.png", UriKind.Relative);
                    BitmapImage bmi = new BitmapImage(uri);
                    //这个就是获取新的图片
                    img.Source = bmi;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The close button closes the window only when the gate passes; if it fails, the click
        /// does nothing. Any other tagged image minimises the window.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var img = sender as Image;
                if (img.Tag.ToString() == "close")
                {

                    Cache.UpdateContent("out", "ok");
                    string cidCahce = Cache.GetCache("getpcid");
                    bool notcookie = GetReturnNotCookie(cidCahce);
                    string getcookie = Cache.GetCache(Data.getcookie);
                    if (notcookie && getcookie == "ok")
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // cidCahce was read before GetReturnNotCookie could clear "getpcid",
                            // so this request still names the pending attempt.
                            string url = Data.siteurl + "user/PcApp/userifo.php?cid=" + cidCahce + "&delCookieFile=ok&servername=" + Data.servername;
                            // Ids from GetLoginid are 37 characters, so a short value means no
                            // attempt exists and no delete request is sent.
                            if (cidCahce.Length > 10)
                                GetCookie.HttpReturn(url);
                            Hide();
                            Close();
                        }));
                    }          
                }
                else
                {
                    WindowState = WindowState.Minimized;
                }
            }
            catch (Exception err)
            {
                Min.WriteLog(Min.GetErrLog("", err));
            }
        }

        /// <summary>
        /// Requires the privacy box before opening the external login page in a Loginweb dialog.
        /// </summary>
        private void OtherLogin(string title, string url)
        {
            if (!IsYsok())
            {
                Min.InfoMsn("请先同意隐私条款！");
                return;
            }
            try
            {
                LoginNew(url, title);
            }
            catch (Exception)
            {
                string df = Min.GetDefaultWebBrowserFilePath();
                Min.SetCloseExe(df, true);
                System.Diagnostics.Process.Start(url);


            }
        }

        public static string GetLoginid()
        {
            // "N" formats the Guid as 32 hex digits, so the id is always 37 characters, above the
            // 8 and 10 length thresholds used elsewhere.
            return "PcApp" + Guid.NewGuid().ToString("N");
        }
        /// <summary>
        /// Decides whether a new login attempt may start. It sets Data.getcookie to "not" first, so
        /// callers see "ok" only if this call resets it. A short id falls back to the cached one,
        /// and if that is short too the answer is true with no network call. Otherwise the server
        /// is asked about that id: "notcookie" or "not" clears the id and returns true. Any other
        /// reply or an exception returns false and leaves the flag at "not".
        /// </summary>
        public static bool GetReturnNotCookie( string pcgetid = "")
        {
            bool ret = false;
            string res = "";
            Cache.UpdateContent(Data.getcookie, "not");
            try
            {
                if (pcgetid.Length < 8)
                {
                    pcgetid =  Cache.GetCache("getpcid");
                    if(pcgetid.Length<8)
                    {
                        Cache.UpdateContent(Data.getcookie,"ok");
                        return true;
                    }
                }
                string url = Data.getcookieurl + "?state=" + pcgetid + "&servername=" + Data.servername+"&return=1";
                res = GetCookie.HttpReturn(url);
                if (res == "notcookie" || res == "not")
                {
                    Cache.UpdateContent(Data.getcookie, "ok");
                    Cache.UpdateContent("getpcid", "");
                    ret = true;
                }
            }
            catch (Exception err)
            {
                Min.WriteLog(Min.GetErrLog("", err));
            }
            return ret;
        }
        /// <summary>
        /// Builds the external login URLs for the product named by MainWindow.PName. Only two names
        /// are handled; any other name leaves the "wx", "qq" and "url" values empty. With isgetpcid
        /// true and a cached id shorter than 10 characters, a new id is made and cached. Otherwise
        /// the cached id is reused as the state parameter.
        /// </summary>
        public static Dictionary<string,string> SetOtrLoginUrl(bool isgetpcid = false)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            string PName = MainWindow.PName;
            string wxurl = "";
            string qqurl = "";
            string url = "";
            string cid = "";
            string cidCahce = Cache.GetCache("getpcid");
            if (isgetpcid && cidCahce.Length < 10)
            {
                cid = GetLoginid();
                Cache.UpdateContent("getpcid", cid);
            }
            else
            {
                cid = cidCahce;
            }
            if (PName == "ocr_beldarex")
            {
                url = "https://portal-a.example/";
                wxurl = "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID_A&redirect_uri=" + url + "plus/wx_login.php?id=pcapp&response_type=code&scope=snsapi_login&state=" + cid + "#wechat_redirect";
                qqurl = url + "qqLoginPC/index.php?time=" + cid;
            }
            else if (PName == "bridatra")
            {
                url = "https://portal-b.example/";
                wxurl = "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID_B&redirect_uri=" + url + "plus/wx_login.php?id=pcapp&response_type=code&scope=snsapi_login&state=" + cid + "#wechat_redirect";
                qqurl = url + "qqLoginPC/index.php?time=" + cid;
            }
            ret.Add("wx", wxurl);
            ret.Add("qq", qqurl);
            ret.Add("url", url);
            return ret;
        }

    }
}
