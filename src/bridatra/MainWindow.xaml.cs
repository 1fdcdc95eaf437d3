using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Dialogs;

using bridatra.User;
using Aspose.Slides;
using bridatra.Service;





namespace bridatra
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>

    public partial class MainWindow : Window
    {

        #region 参数
        public static String ExePath = AppDomain.CurrentDomain.BaseDirectory;
        public static String MyDocPath = Data.JmOcrSavePath()[0];
        public static String JmOcrFile = MainWindow.JmOcrResultSaveFile()[0];
        public static String JmOcrFileLs = MainWindow.JmOcrResultSaveFile()[1];
        public static String DefaultOcrSavePath = MainWindow.JmOcrResultSaveFile()[2];

        public static String Value = Data.Value;

        public static String PName = Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().GetName().Name);


        #endregion


        //定义线程
        public static Thread mainThread = null;
        public MainWindow()
        {
            try
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                SplashScreen splash = new SplashScreen("Images/logo_loading.png");
                splash.Show(true);
                InitializeComponent();
                ocrvalue.Text = Data.winTitle;
                window.Title = Data.winTitle;


#if DEBUG
#else
                Min.UpdateDll();
#endif

                IsNotData();

                Pic.DeleteFolder(JmOcrFile);
                Min.UpdateSoft();
                Min.OnStartup();
                IsLoginUpUi();
            }
            catch (Exception ex)
            {

                Min.ExMsnStr("程序异常，请联系"+Data.sheetname+"解决！");
                Min.WriteLog(Min.GetErrLog("", ex));

            }
        }

        private void Test()
        {

            TEST.TestThread();
        }
        public static string Pdf2FlilePath()
        {
            String savePath = "";
            savePath = Data.OcrSavePath("");
            String savePathPdf2Jpg = savePath + "\\Pdf2Jpg";
            Pic.CreateFolder(savePathPdf2Jpg);
            if (savePath.Length < 3)
            {
                savePathPdf2Jpg = MainWindow.DefaultOcrSavePath + "\\Pdf2Jpg";
                Pic.CreateFolder(savePathPdf2Jpg);
            }
            return savePathPdf2Jpg;

        }
        #region PDF/WORD转图
        private void ConvertPic_Click(object sender, MouseButtonEventArgs e)
        {

            Test();
            Application.Current.Dispatcher.Invoke(() =>
            {
                tb.Visibility = System.Windows.Visibility.Visible;
                tb.Text = "正在打开文件...";
            });

            String huixiu = "not";

            Microsoft.Win32.OpenFileDialog dlg = null;

            string Pdf2FlilePath2 = Pdf2FlilePath();

            try
            {
                dlg = new Microsoft.Win32.OpenFileDialog();

                dlg.Multiselect = true;
                dlg.Filter = "PDF/word/幻灯片文件|*.pdf; *.doc; *.docx; *.ppt; *.pptx";
                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        tb.Visibility = System.Windows.Visibility.Visible;
                        tb.Text = "文件已打开，正在处理...";
                    });

                    foreach (var fileName in dlg.FileNames)
                    {

                        string filename = Path.GetFileName(fileName);

                        int fileok = FileStatus.FileIsOpen(fileName);
                        if (fileok == 1)
                        {
                            Min.NotVipMsn(pb, tb, filename + "已打开，请先关闭！");
                            return;
                        }
                        string path = Path.GetExtension(fileName).ToLower();

                        if (path == ".pdf")
                        {
                            Pic.PdfToImg(fileName, Pdf2FlilePath2+"\\"+filename, pb, tb, huixiu);
                        }
                        else
                        {

                            if (result == true)
                            {
                                if (path == ".doc" || path == ".docx")
                                {
                                    Pic.DocToImg(fileName, Pdf2FlilePath2 + "\\" + filename, pb, tb, huixiu);

                                }
                                else if (path == ".ppt" || path == ".pptx")
                                {
                                    Pic.PptToImg(fileName, Pdf2FlilePath2 + "\\" + filename, pb, tb, huixiu);
                                }
                            }
                        }
                    }
                    Min.ProcessStart(Pdf2FlilePath2);
                    dlg = null;
                    GC.Collect();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        pb.Visibility = System.Windows.Visibility.Hidden;

                        tb.Text = "处理完毕！";
                        double pplbValue = 3;
                        pb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(pb.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, pplbValue);

                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        pb.Visibility = System.Windows.Visibility.Hidden;
                        tb.Visibility = System.Windows.Visibility.Hidden;
                    });
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    pb.Visibility = System.Windows.Visibility.Hidden;
                    tb.Visibility = System.Windows.Visibility.Hidden;
                });
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void ConvertDoc_Click(object sender, RoutedEventArgs e)
        {


            if (!IfLogin())
            {
                return;
            }
            if (!Min.MoneyNotBuy())
            {
                pb.Visibility = System.Windows.Visibility.Hidden;

                tb.Visibility = System.Windows.Visibility.Hidden;

                return;
            }



            Application.Current.Dispatcher.Invoke(() =>
            {
                tb.Visibility = System.Windows.Visibility.Visible;
                tb.Text = "正在处理，请稍候...";
                pb.Visibility = System.Windows.Visibility.Visible;
                double pplbValue = 3;
                pb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(pb.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, pplbValue);
            });

            String savePathPdf2Jpg = Pdf2FlilePath();
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = true;
                dlg.Filter = "PDF/PPT文件|*.pdf; *.ppt; *.pptx";
                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        tb.Visibility = System.Windows.Visibility.Visible;
                        tb.Text = "正在处理，请稍候...";
                        pb.Visibility = System.Windows.Visibility.Visible;
                    });
                    foreach (var fileName in dlg.FileNames)
                    {
                        int fileok = FileStatus.FileIsOpen(fileName);
                        string path = Path.GetExtension(fileName).ToLower();
                        if (path != ".pdf" && path != ".ppt"&& path != ".pptx")
                        {
                            Min.NotVipMsn(pb, tb, "文件格式不支持！");
                            return;
                        }
                        if (fileok == 1 && path == ".pdf")
                        {
                            Min.NotVipMsn(pb, tb, "该文件已打开，请先关闭！");
                            return;
                        }

                        
                        string fileextensions = Path.GetExtension(fileName).ToLower();
                        if (fileextensions == ".ppt" || fileextensions == ".pptx") {
                            try
                            {
                                Presentation pres = new Presentation(fileName);
                                pres.Save(fileName + ".pdf", Aspose.Slides.Export.SaveFormat.Pdf);
                                AsposeWord.PDF2Doc(fileName + ".pdf", pb, tb);
                                Pic.DeleteFile(fileName + ".pdf");
                            }
                            catch (Exception ex)
                            {
                                Pic.DeleteFile(fileName + ".pdf");
                                Min.ExMsnStr(ex.ToString());
                                Min.WriteLog(Min.GetErrLog("", ex));
                            }
                        }
                        else if(fileextensions == ".pdf") {
                            try
                            {
                                AsposeWord.PDF2Doc(fileName, pb, tb);
                            }
                            catch (Exception ex)
                            {
                                Min.ExMsnStr(ex.ToString());
                                Min.WriteLog(Min.GetErrLog("", ex));
                            }
                        }
                        Application.Current.Dispatcher.Invoke(() =>
                              {
                                pb.Visibility = System.Windows.Visibility.Hidden;

                                  tb.Visibility = System.Windows.Visibility.Hidden;
                              });

                    }

                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                pb.Visibility = System.Windows.Visibility.Hidden;

                tb.Visibility = System.Windows.Visibility.Hidden;
            });
        }
        #endregion
        /// <summary>
        /// 在线升级
        /// </summary>
        #region 在线升级
        private void Upsoft_Click(object sender, EventArgs e)
        {
            if (Min.IsStopOcr()) return;
            bool upstate = Min.UpdateSoft();
            if (upstate == false)
            {
                Min.InfoMsn("已是最新版本，无需升级！");
                return;
            }
        }
        #endregion
        /// <summary>
        /// 绑定用户
        /// </summary>
        #region 绑定用户
        private void BindingUser_Click(object sender, EventArgs e)
        {
            if (!IfLogin())
            {

                return;
            }
            String hindingUser = Cache.GetCache("reg_user");
            if (hindingUser == "1")
            {
                Min.NotVipMsn(pb, tb, "您已绑定用户名，无需重复绑定！");
                return;
            }
            String url = Data.siteurl + "user/reg.addu.pc.php?mkey=" + Data.Mkey()+ "&servername=" + (Data.servername);
            String txt = "绑定用户名";
            Min.OpnWebBrowser(url, txt, 600, 680);
        }
        #endregion
        #region 文件合成Excel

        private void Csv_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                tb.Visibility = System.Windows.Visibility.Visible;
                tb.Text = "正在处理，请稍候...";
                pb.Visibility = System.Windows.Visibility.Visible;
                double pplbValue = 3;
                pb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(pb.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, pplbValue);
            });
            String newFile = Min.SetFileName(true, "xls", false);
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = true;
                dlg.Filter = "Excel2007文件|*.xlsx";

                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {
                    foreach (var fileName in dlg.FileNames)
                    {
                        int fileok = FileStatus.FileIsOpen(fileName);

                        int hbfileok = FileStatus.FileIsOpen(newFile);
                        if (fileok == 1 || hbfileok == 1)
                        {
                            Min.NotVipMsn(pb, tb, "请先关闭已打开的excel文件！");
                            return;
                        }
                        NpoiClass.ExcelHb("", fileName, newFile);
                    }
                    dlg = null;
                    GC.Collect();
                }
                if (File.Exists(newFile))
                {
                    Min.ProcessStart(newFile);

                }
                pb.Visibility = System.Windows.Visibility.Hidden;

                tb.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion
        #region 重置账户
        /// <summary>
        /// 账户重置
        /// </summary>
        public void ResetUser_Click(object sender, EventArgs e)
        {
            Min.OpenUrl(Data.siteurl + "user/resetUser.php?servername=" + Data.servername);
        }
        #endregion
        #region 配置文件
        /// <summary>
        /// 配置文件是否存在.
        /// </summary>
        private bool IsNotData()
        {
            try
            {
                if (!File.Exists(Data.SetJmconfigFileName()))
                {
                    if (!(Pic.CreateFolder(MainWindow.JmOcrFile) && Pic.CreateFolder(MainWindow.JmOcrFileLs) && Pic.CreateFolder(DefaultOcrSavePath)))
                    {
                        Min.InfoMsn("创建配置文件夹失败，请确保该磁盘有写权限！");
                        return false;
                    }
                    File.SetAttributes(MainWindow.MyDocPath, FileAttributes.Hidden);
                    Pic.CreateFolder(Data.HbFile());
                    Pic.CreateFolder(Data.HbFileLShi());
                    File.SetAttributes(Data.HbFileLShi(), FileAttributes.Hidden);
                    Data.SetJsonFile(false);
                }
                else
                {

                    return true;
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                Min.ExMsnStr(ex.ToString());
                Min.ExitExe();
                return false;
            }
            return true;
        }
        #endregion
        #region 登录注册退出模块
        private void IsLoginUpUi()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    ocrvalue.Text = Data.winTitle + Value;
                    saveFilePath.Text = Data.OcrSavePath("");
                    if (Data.Rank() < 8|| !GetCookie.IsCookie(Data.Cookie()))
                    {
                        LogReg.Text = "登录/注册";
                        
                    }
                    else if (GetCookie.IsCookie(Data.Cookie()))
                    {

                        if (Data.Mkey().Length < 10)
                        {
                            string[] MkeyArray = GetCookie.UserIfoArray(Data.Cookie());

                            if (Data.DataStingToint(MkeyArray[3]) < 8)
                            {
                                Data.UpJmconfig("cookie", "");
                                Data.UpJmconfig("rank", "");
                                Cache.UpdateContent("cookie", "");
                                Cache.UpdateContent("rank", "");
                                LogReg.Text = "登录/注册";
                            }
                            else
                            {
                                FaceSource();
                                LogReg.Text = Data.Uname();
                            }

                        }
                        else
                        {
                            FaceSource();
                            LogReg.Text = Data.Uname();
                        }
                    }

                }
                catch (Exception ex)
                {
                    Min.WriteLog(Min.GetErrLog("", ex));
                }


            });
        }

        private void Signout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Min.IsStopOcr()) return;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {

                    Data.UpJmconfig("cookie", "");
                    Data.UpJmconfig("rank", "");
                    Cache.UpdateContent("cookie", "");
                    Cache.UpdateContent("rank", "");
                    Cache.UpdateContent("mkey", "");
                    pop1.Visibility = System.Windows.Visibility.Hidden;
                    LogReg.Text = "登录/注册";
                    pop1.IsOpen = false;
                    if (File.Exists(ExePath + "face.png"))
                    {
                        face.Source = Pic.GetImage(ExePath + "face.png");
                        GC.SuppressFinalize(face.Source);
                        GC.Collect();
                    }
                });
                
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }


        }


        public void Login_aniu(object sender, MouseEventArgs e)
        {
            
            if (IfLogin())
            {
                try
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        FaceSource();
                        LogReg.Text = Data.Uname();
                        rank.Text = "您是：" + Data.Rankinfo();
                        username.Text = "昵称:" + Data.Uname();
                        if (Data.Rank() > 18)
                        {
                            money.Text = "共有:" + Data.Money().ToString() + "个金币";
                        }
                        else {

                            money.Text = Data.jianch + ",专注精准识别！";

                        }
                        signout.Text = "退出";
                    });
                    if (popuser.IsMouseOver)
                    {
                        pop1.IsOpen = true;
                    }
                    else
                    {
                        pop1.IsOpen = false;
                    }
                }
                catch (Exception ex)
                {
                    Min.ExMsnStr(ex.ToString());
                    Min.WriteLog(Min.GetErrLog("", ex));
                }
            }
            else
            {
                return;
            }

        }
        public bool IfLogin()
        {
            try
            {
                if (Data.Rank() < 8 || !GetCookie.IsCookie(Data.Cookie()))
                {
                    pb.Visibility = System.Windows.Visibility.Hidden;
                    web.Visibility = System.Windows.Visibility.Hidden;
                    tb.Visibility = System.Windows.Visibility.Hidden;
                    LogReg.Text = "登录/注册";
                    if (File.Exists(ExePath + "face.png"))
                    {
                        face.Source = Pic.GetImage(ExePath + "face.png");
                        GC.SuppressFinalize(face.Source);
                        GC.Collect();
                    }
                    QQIdea fm2 = new QQIdea();
                    fm2.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    fm2.ChangeTextEvent += new bridatra.User.ChangeTextHandler(Frm_ChangeTextEvent);
                    fm2.Title = Data.jianch + "识别会员登录";
                    fm2.ShowDialog();

                    return false;

                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
                return false;
            }
            return true;
        }

        private void Frm_ChangeTextEvent()
        {

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (LogReg.Text != "您已登录")
                {
                    FaceSource();
                    LogReg.Text = Data.Uname();
                    pop1.IsOpen = false;
                }



            });


        }
        private void FaceSource()
        {
            string downowface = "";
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    String fileFaceName = Data.SetFaceName("");
                    downowface = Pic.FaceToPng(fileFaceName);
                        if (File.Exists(downowface) )
                        {
                            face.Source = Pic.GetImage(downowface);
                            GC.SuppressFinalize(face.Source);
                            GC.Collect();
                        }
                }
                catch (Exception ex)
                {
                    Min.ExMsnStr(ex.ToString());
                    Min.WriteLog(Min.GetErrLog("", ex));
                }

            });
        }
        #endregion

        #region 窗口最大最小2X操作
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();

            }
            catch (Exception)
            {

            }

        }

        private void X_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Min.IsStopOcr()) return;
                Pic.DeleteFolder(JmOcrFile);
                Pic.DeleteFolder(Data.HbFileLShi());
                Data.UpJmconfig("rank", Data.Rank().ToString());
                Data.UpJmconfig("cookie", Data.Cookie());
                System.Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog(lvMain.ToString(), ex));
            }

        }
        private void WindowMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void WindowMax_Click(object sender, EventArgs e)
        {

            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;//最大化
            }

        }
        #endregion
        /// <summary>
        /// 窗口切换
        /// </summary>
        #region  窗口切换
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// 图片添加处理
        /// </summary>
        #region 添加文件
        /// <summary>
        /// 扫描仪
        /// </summary>
        #region 扫描仪
        public void Wia_Click(object sender, RoutedEventArgs e)
        {
            if (!IfLogin())
            {
                return;
            }
            if (Data.Rank() < 18)
            {
                Min.NotVipMsn(pb, tb, "免费用户不能使用扫描仪！");
                return;
            }
            if (Min.IsStopOcr()) return;
            Pic.CreateFolder(JmOcrFile);
            Application.Current.Dispatcher.Invoke(() =>
            {
                tb.Visibility = System.Windows.Visibility.Hidden;
                pb.Visibility = System.Windows.Visibility.Hidden;
                
                try
                {
                    Min.ScanWia(lvMain, pb, tb,popmsn);
                    String format = Min.OcrFormat(Outformat())[0];
                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);
                    string[] ffileArray = Directory.GetFiles(JmOcrFile, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
                    if (ffileArray.Length != 0)
                    {
                        tb.Visibility = System.Windows.Visibility.Visible;
                        tb.Text = "处理完毕，请“提交识别”！";
                        Twinkle.FlashWindow(this, 5, 500);

                    }

                }              
                catch (Exception ex)
                {
                    Min.ExMsnStr(ex.ToString());
                    Min.WriteLog(Min.GetErrLog("", ex));
                    pb.Visibility = System.Windows.Visibility.Hidden;
                    tb.Visibility = System.Windows.Visibility.Hidden;
                }

            });
        }
        #endregion
        /// <summary>
        /// 拖拽文件
        /// </summary>
        #region 拖拽文件
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (Min.IsStopOcr()) return;
            if (!IfLogin())
            {
                return;
            }
            Pic.CreateFolder(JmOcrFile);
            try
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Min.Drop(lvMain, pb, tb, sender, e, FileNE()[1],popmsn);
                    String format = Min.OcrFormat(Outformat())[0];
                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);
                });
                string[] ffileArray = Directory.GetFiles(JmOcrFile, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
                if (ffileArray.Length != 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        tb.Visibility = System.Windows.Visibility.Visible;
                        tb.Text = "处理完毕，请“提交识别”！";
                        Twinkle.FlashWindow(this, 5, 500);
                    });
                }

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
                Application.Current.Dispatcher.Invoke(() =>
                {
                    pb.Visibility = System.Windows.Visibility.Hidden;
                    tb.Visibility = System.Windows.Visibility.Hidden;
                });
            }
        }
        #endregion

        /// <summary>
        /// 启动文件交换对话框.
        /// </summary>
        #region 启动文件交换对话框
        public void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddFileline();
        }
        public void PopMsn_Click(object sender, MouseButtonEventArgs e)
        {
            AddFileline();
        }
        private void AddFileline()
        {

            try
            {
                if (Min.IsStopOcr()) return;
                if (!IfLogin())
                {
                    return;
                }


                Application.Current.Dispatcher.Invoke(() =>
                {
                    Pic.CreateFolder(JmOcrFile);
                    tb.Visibility = System.Windows.Visibility.Visible;
                    tb.Text = "正在处理，请稍候...";
                    pb.Visibility = System.Windows.Visibility.Visible;
                    double pplbValue = 3;
                    pb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(pb.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, pplbValue);
                    Min.OpenFile(lvMain, pb, tb, FileNE()[1],popmsn);

                    string[] ffileArray = Directory.GetFiles(JmOcrFile, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
                    if (ffileArray.Length != 0)
                    {
                        String format = Min.OcrFormat(Outformat())[0];
                        Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);

                        tb.Visibility = System.Windows.Visibility.Visible;
                        tb.Text = "处理完毕，请“提交识别”！";
                        Twinkle.FlashWindow(this, 5, 500);
                    }

                });

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion

        /// <summary>
        /// 文件夹图片
        /// </summary>
        #region 文件夹图片
        public void Files_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Min.IsStopOcr()) return;
                if (!IfLogin())
                {
                    return;
                }

                if (Data.Rank() < 20)
                {
                    Min.NotVipMsn(pb, tb, "免费用户不能使用此功能！");

                    return;
                }


                Pic.CreateFolder(JmOcrFile);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    tb.Visibility = System.Windows.Visibility.Visible;
                    tb.Text = "正在处理，请稍候...";
                    pb.Visibility = System.Windows.Visibility.Visible;
                    double pplbValue = 3;
                    pb.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(pb.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, pplbValue);

                    if (!IfLogin())
                    {
                        return;
                    }


                    Min.OpenFolder(lvMain, pb, tb, FileNE()[1],popmsn);
                    String format = Min.OcrFormat(Outformat())[0];
                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);
                    string[] ffileArray = Directory.GetFiles(JmOcrFile, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
                    if (ffileArray.Length != 0)
                    {

                       
                        tb.Visibility = System.Windows.Visibility.Visible;
                        tb.Text = "处理完毕，请“提交识别”！";
                        Twinkle.FlashWindow(this, 5, 500);
                    }

                });

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }

        }
        #endregion
        #endregion



        /// <summary>
        /// 列表操作
        /// </summary>
        #region 列表操作
        #region 删除列表
        private void BtnDelete_qinkong(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Min.IsStopOcr()) return;

                lvMain.Items.Clear();

                Pic.DeleteFolder(JmOcrFileLs);
                Pic.DeleteFolder(JmOcrFile);
                if (!Directory.Exists(JmOcrFile))
                {
                    Pic.CreateFolder(JmOcrFile);
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    countTxt.Text = "图片数量:0张";
                    tb.Visibility = System.Windows.Visibility.Hidden;
                });
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion

        #region 列表双击删除
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            string picpath = "";
            if (lvMain == null || sender == null || e == null) return;

            try
            {
                if (Min.IsStopOcr()) return;
                picpath = Min.PicPath(lvMain, sender)[1];
                if (picpath == null || picpath.Length < 6) return;
                
                Pic.DeleteFile(picpath);
                lvMain.Items.RemoveAt(lvMain.SelectedIndex);
                lvMain.Items.Refresh();
                countTxt.Text = "图片数量:" + lvMain.Items.Count.ToString() + "张";
                String format = Min.OcrFormat(Outformat())[0];
                Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);
            }
            catch (Exception ex)
            {

                Min.InfoMsn("删除太快了，也可点击清空哦！");
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion

        #region 列表双击显示图片
        /// <summary>
        /// 列表单击显示图片
        /// </summary>
        private void PicEdit_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {

                if (Min.IsStopOcr()) return;
                if (lvMain == null || sender == null) return;
                if (!IfLogin())
                {
                    return;
                }

                String picpath = Min.PicPath(lvMain, sender)[1];

                PicEdit picd = new PicEdit(picpath);

                picd.picpath = picpath;
                picd.ShowDialog();

            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }

        }
        #endregion
        /// <summary>
        /// easyocr文件保存路径
        /// </summary>
        #region 文件保存路径
        private void OcrSavePath_Click(object sender, RoutedEventArgs e)
        {
            if (Min.IsStopOcr()) return;
            if (!IfLogin())
            {
                return;
            }
            CommonOpenFileDialog dialog = null;
            try
            {
                dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                CommonFileDialogResult result = dialog.ShowDialog();
                if (result == CommonFileDialogResult.Ok)
                {

                    string savepathtext = dialog.FileName + "\\";
                    bool savepathsave = Data.IsDirectoryWriteLine(savepathtext);
                    if (savepathsave && !savepathtext.Contains("Program"))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                            {
                                saveFilePath.Text = savepathtext;
                            });

                        Data.UpJmconfig("OcrSavePath", saveFilePath.Text);
                    }
                    else
                    {
                        Min.NotVipMsn(pb, tb, "该目录无保存文件权限，请选择其它目录！");
                    }
                }


            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion

        /// <summary>
        /// easyocr打开文件夹
        /// </summary>
        #region 输出文件夹
        private void FolderPen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Min.IsStopOcr()) return;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    String outformat = Outformat();
                    String SetSaveFile = saveFilePath.Text;
                    String format = Min.OcrFormat(outformat)[0];
                    if (Data.IsHb())
                    {
                        Min.ProcessStart(SetSaveFile + Data.HbFolderName);
                    }
                    else {
                        Min.ProcessStart(SetSaveFile);
                    }
                   
                });
                
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion

        /// <summary>
        /// easyocr提交各种识别表单
        /// </summary>
        #region tabContro提交识别表单
        public void Format_Click(object sender, EventArgs e)
        {
            try
            {
                if (Min.IsStopOcr()) return;
                GetUrlParameter(true);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    String outformat = Outformat();
                    Min.SetTabMargin(outformat, ocrtab, SetPageX);
                    String format = Min.OcrFormat(outformat)[0];
                    
                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);

                });



            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        public void UpHb_Click(object sender, EventArgs e)
        {

            GetUrlParameter(false);
            Pic.DelJpgCache();
            String format = Min.OcrFormat(Outformat())[0];
            Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);
        }
        #endregion
        /// <summary>
        /// easyocr提交充值表单
        /// </summary>
        #region 充值
        public void Buy_Click(object sender, RoutedEventArgs e)
        {
            if (!IfLogin())
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
               Min.BuyWin(DialogResult);
            });

        }
        #endregion
        #region 同步
        public void TongBu_Click(object sender, RoutedEventArgs e)
        {
            if (!IfLogin())
            {
                return;
            }
            
            GetCookie.UserIfoArray(Data.Cookie());
             Application.Current.Dispatcher.Invoke(() =>
              {
            rank.Text = "您是：" + Data.Rankinfo();
            username.Text = "昵称:" + Data.Uname();
            if (Data.Rank() > 18)
            {
                money.Text = "共有:" + Data.Money().ToString() + "个金币";
            }
            else { 
            
                money.Text = Data.jianch + ",专注精准识别！";

            }
                 });
        }
        #endregion

        #region 右侧窗口
        /// <summary>
        /// 操作手册
        /// </summary>
        public void Skill_Click(object sender, EventArgs e)
        {

            Min.OpenUrl(ExePath + "/help.CHM");
        }
        /// <summary>
        /// 在线客服
        /// </summary>
        public void Effect_Click(object sender, EventArgs e)
        {

            Min.OpenUrl(Data.otherLoginurl + "a/zxkf.html");
        }



        #endregion

        #region 切换表单
        private void RedOcrXguo_Click(object sender, RoutedEventArgs e)
        {

            String Clickurl = Data.otherLoginurl + "a/newshop/2020/0203/49.html";

            Min.OpenUrl(Clickurl);


        }
        #endregion

        #region 选项操作
        /// <summary>
        /// 核选框
        /// </summary>
        #region 表格线框识别
        private void EchoTab_Click(object sender, EventArgs e)
        {
                if (table.IsChecked == true)
                {

                Min.InfoMsn("表格识别”比此模块识别出来的表格效果更好，且单价更低！");
                }
        }

        #endregion
        /// <summary>
        /// 文字减号模块
        /// </summary>
        #region 文字减号模块
        private void RedPopMsn(object sender, MouseEventArgs e)
        {
            popReduction.IsOpen = false;

            popReduction.IsOpen = true;
        }
        #endregion
        /// <summary>
        /// 区域选项卡
        /// </summary>
        #region 区域选项卡
        private void RemoveBoundary_Click(object sender, EventArgs e)
        {
            if (removeBoundary.IsChecked == true)
            {

                Min.InfoMsn("此功能适用于翻书拍照识别时去边缘的字，其它场景用之可能效果反而不好！");
            }
        }
        #endregion
        #endregion
        #region 识别处理模块
        /// <summary>
        /// 列表==>点击==>识别结果
        /// </summary>
        #region 列表显示结果
        private void OcrIfo_Click(object sender, MouseButtonEventArgs e)
        {
            if (lvMain == null || sender == null || e == null) return;

            if (Min.IsStopOcr()) return;
            if (lvMain == null || sender == null) return;
            if (!IfLogin())
            {
                return;
            }
            Pic.DelJpgCache();
            Cache.Delkey("Ocr_doubled");
            GetUrlParameter();
            try
            {
                bool ishb = Data.IsHb();

                Application.Current.Dispatcher.Invoke(() =>
                            {
                                String outformat = Outformat();
                                String format = Min.OcrFormat(outformat)[0];
                                string FileExtensions = Min.OcrFormat(outformat)[1];
                                /**
                                 * 获取文件
                                 */
                                string PicName = Min.PicPath(lvMain, sender)[0];
                                String picNameNofolder = Path.GetFileNameWithoutExtension(PicName);
                                string remark = Min.PicPath(lvMain, sender)[2];
                                string lvmFileName = Min.OcrFileName(picNameNofolder, format, Pic.FilePage(PicName), true) + "." + (FileExtensions);

                                String lvmFilePath = saveFilePath.Text + lvmFileName;
                                String hbfile = Min.SetFileName();




                                TextBlock tbiffo = (TextBlock)sender;
                                if (tbiffo == null)
                                {

                                    return;

                                }
                                else if (tbiffo.Text == "删除识别结果")
                                {
                                    if (Min.IsStopOcr()) return;

                                    if (ishb)
                                    {
                                        Pic.DeleteFile(hbfile);
                                    }
                                    else
                                    {
                                        Pic.DeleteFile(lvmFilePath);
                                    }
                                    Pic.DeleteFolder(Data.HbFileLShi());
                                    Pic.CreateFolder(Data.HbFileLShi());
                                    File.SetAttributes(Data.HbFileLShi(), FileAttributes.Hidden);
                                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1], false);
                                }
                                else if (remark == "提交识别" || tbiffo.Text == "重新识别")
                                {
                                    if (Min.IsStopOcr()) return;
                                    bool resultOcr = Ocr_doubled(format);
                                    if (resultOcr)
                                    {
                                        Pic.DeleteFile(lvmFilePath);
                                        Pic.DeleteFile(hbfile);
                                        DjUrl(sender, e);
                                        Cache.UpdateContent("Ocr_doubled", "ok");
                                    }

                                }
                                else if (ishb && !Min.IsStopOcr())
                                {
                                    Min.ProcessStart(hbfile);

                                }
                                else if (File.Exists(lvmFilePath))
                                {
                                    Min.ProcessStart(lvmFilePath);

                                }
                            });
                string Ocr_doubledcount = Cache.GetCache("Ocr_doubled");
                if (Ocr_doubledcount == "ok")
                {
                    mainThread = new Thread(Ocr1Pic);
                    mainThread.SetApartmentState(ApartmentState.STA);
                    mainThread.IsBackground = true;
                    mainThread.Start();
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        private void Ocr1Pic()
        {
            try
            {
                GetUrlParameter(false);
                GetCookie.UserIfoArray(Data.Cookie());
                string PicPath = Data.Picpathname();
                
                if (!Min.TestJpg(PicPath, pb, tb))
                {
                    return;
                }
                FileInfo nfo = new FileInfo(PicPath);
                Cache.UpdateContent("name", nfo.Name);
                string PicName = Path.GetFileNameWithoutExtension(PicPath);
                String Djzt = Http2Web.UpLoadFile(nfo.Name, lvMain);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Djzt != "识别成功！")
                    {
                        if (Djzt.Contains("金币"))
                        {
                            Min.NotVipMsn(pb, tb, Djzt);
                            Min.BuyWin(DialogResult);
                            Min.FormatListView(lvMain, countTxt, "", FileNE()[0], FileNE()[1], false);
                            return;
                        }
                        
                        else if (Djzt.Contains("版本错误"))
                        {
                            Min.NotVipMsn(pb, tb, Djzt);
                            Min.FormatListView(lvMain, countTxt, "", FileNE()[0], FileNE()[1], false);
                            Min.OpenUrl(Data.otherLoginurl + "user/dowmcount.php");

                            return;
                        }
                        else
                        {
                            Min.NotVipMsn(pb, tb, Djzt);
                            Min.FormatListView(lvMain, countTxt, "", FileNE()[0], FileNE()[1], false);
                            return;
                        }
                    }
                    else
                    {
                        tb.Visibility = System.Windows.Visibility.Visible;
                        if (Data.Rank() > 18)
                        {
                            tb.Text = "识别成功：1张图片，剩" + Data.Money() + "个金币";
                        }
                        else
                        {
                            tb.Text = "识别成功：1张图片";
                        }
                        Twinkle.FlashWindow(this, 5, 500);
                        String format1 = Min.OcrFormat(Outformat())[0];
                        Min.FormatListView(lvMain, countTxt, format1, FileNE()[0], FileNE()[1], false);
                        string lvmFilePath = saveFilePath.Text + Min.OcrFileName(PicName, format1, Pic.FilePage(PicPath), true) + "." + (FileNE()[1]);

                        if (File.Exists(lvmFilePath))
                        {
                            Min.OcrProcessStart(lvmFilePath);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(lvMain.ToString(), ex));
            }


        }

        #endregion

        


        private bool Ocr_doubled(string format)
        {
            bool isOcronejpg = true;

            try
            {

                GetUrlParameter(false);
                if (!Min.OcrRedMsn(pb, tb, format, ocrdj))
                {
                    return false;
                }
                if (Min.IsStopOcr()) return false;
                if (format == "")
                {
                    Min.NotVipMsn(pb, tb, "请点击“表格识别”或其它，选择输出格式！");
                    return false;
                }
                if (Min.IsAllOcr(pb, tb))
                {
                    return false;
                }
                Min.Language(LanguageText.Text);

            }

            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(format, ex));
                isOcronejpg = false;
            }

            return isOcronejpg;
        }


        private static int allocr = 0;

        /// <summary>
        /// 提交识别
        /// </summary>
        #region 提交识别列表中图片
        private void AllOcr_Click(object sender, RoutedEventArgs e)
        {
            if (!IfLogin())
            {
                return;
            }
            string aoicrstates = ocrdj.Content.ToString();

            try
            {
                if (aoicrstates == "识别全部")
                {
                    Pic.DelOcrOkFile();
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    //清除识别进度
                    double tbOcrValue = 0;
                    int OcrValue = (int)tbOcrValue;
                    tb.Text = ocrtxt + OcrValue.ToString() + "%";
                    web.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(web.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, tbOcrValue);
                });
                Application.Current.Dispatcher.Invoke(() =>
                {
                    int pagemsn = lvMain.Items.Count;
                    if (pagemsn > Data.MaxPage)
                    {
                        Min.NotVipMsn(pb, tb, "图片超出" + Data.MaxPage + "张！");
                        return;
                    }
                    if (pagemsn < 1)
                    {
                        Min.NotVipMsn(pb, tb, "请先添加或拖拽文件、图片进列表！");

                        return;
                    }
                    String outformat = Outformat();
                    if (outformat.Contains("ocrmf") && pagemsn > 1)
                    {
                        Min.NotVipMsn(pb, tb, "免费识别不支持批量提交！");
                        return;
                    }

                    Min.Language(LanguageText.Text);
                    string OcrFormat = Min.OcrFormat(outformat)[0];
                    DjUrl(sender, e);
                    if (Data.Url().Contains("Card") & pagemsn > 3)
                    {

                        string msgCard = "本识别适合对应证卡类型的图片,建议点击“取消”后先测试识别一张,满意后再批量识别,一旦提交识别,无论识别结果如何都将正常扣费,并不退换！";
                        bool? res = Min.ChoiceMsn(pb, tb, "Choice", msgCard);
                        if (res == false)
                        {
                            return;
                        }
                    }
                    string hbfile = Min.SetFileName();
                    if (FileStatus.FileIsOpen(Data.HbName()) == 1 || FileStatus.FileIsOpen(hbfile) == 1)
                    {
                        Min.NotVipMsn(pb, tb, "请先关闭已合并的文档！");

                        return;
                    }


                    if (OcrFormat == "")
                    {
                        Min.NotVipMsn(pb, tb, "请点击“表格识别”或其它，选择输出格式！");
                        return;
                    }

                    

                    GetCookie.UserIfoArray(Data.Cookie());
                    int rank = Data.Rank();
                    int cookieMoney = Data.Money();
                    if (pagemsn > 2 && rank < 20)
                    {
                        Min.NotVipMsn(pb, tb, "免费用户一次最多只能识别2张图片，请从列表删除多余的图片！");
                        return;
                    }
                    if (pagemsn > (cookieMoney / 2))
                    {
                        if (OcrFormat.Contains("eduction") && !OcrFormat.Contains("bdReduc") && pagemsn > (cookieMoney / 4))
                        {
                            Min.NotVipMsn(pb, tb, "本次识别共需要" + pagemsn * 3 + "个金币，您只有" + cookieMoney + "个金币，金币不足，请先充值或删除列表中的部分图片再提交识别！");
                        }
                        else
                        {
                            Min.NotVipMsn(pb, tb, "本次识别共需要" + pagemsn * 2 + "个金币，您只有" + cookieMoney + "个金币，金币不足，请先充值或删除列表中的部分图片再提交识别！");
                        }

                        return;
                    }
                    if (!Min.OcrRedMsn(pb, tb, OcrFormat, ocrdj))
                    {
                        return;
                    }
                    allocr++;
                    if (allocr == 1)
                    {
                        ocrdj.Content = "暂停识别";
                    }
                    else if (allocr == 2)
                    {
                        Cache.AddCache("stop", "ok");
                        ocrdj.Content = "继续识别";
                        allocr = 0;
                        web.Visibility = System.Windows.Visibility.Hidden;
                        tb.Visibility = System.Windows.Visibility.Hidden;
                        pb.Visibility = System.Windows.Visibility.Hidden;
                        return;
                    }
                    OcrDj();
                });
            }


            catch (System.Net.WebException ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        /// <summary>
        /// 识别开始
        /// </summary>
        public void OcrDj()
        {

            Application.Current.Dispatcher.Invoke(() =>
            {
                tb.Visibility = System.Windows.Visibility.Visible;
                tb.Text = "正在识别，勿关闭窗口,请稍候...";
                web.Visibility = System.Windows.Visibility.Visible;
            });

            try
            {
                Min.GetPicpathname(lvMain, web, tb);
                GetUrlParameter(false);
                mainThread = new Thread(OcrWork);
                mainThread.SetApartmentState(ApartmentState.STA);
                mainThread.IsBackground = true;
                mainThread.Start();
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        /// <summary>
        /// 识别线程
        /// </summary>
        public void OcrWork()
        {
            string hbfile = Min.SetFileName();
            string format = Cache.GetCache("format");
            string fileextensions = Cache.GetCache("Extension");
            bool isocrallok = OcrRetState();
            if (Data.IsHb())
            {
                if (fileextensions.Contains("pdf"))
                {
                    AsposeWord.PdfHb(hbfile);
                }
                else if (fileextensions.Contains("doc") && format != "doctxt")
                {
                    AsposeWord.DocxLxHb(hbfile);
                }
            }
            Pic.DeleteFile(hbfile + ".txt");
            Application.Current.Dispatcher.Invoke(() =>
            {
                web.Visibility = System.Windows.Visibility.Hidden;
                pb.Visibility = System.Windows.Visibility.Hidden;
                allocr = 0;
                Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],isocrallok);
            });
            if (File.Exists(hbfile))
            {
                Min.OcrProcessStart(hbfile);
            }
            Pic.DeleteFolder(Data.HbFileLShi());
        }
        /// <summary>
        /// 获取处理返回结果
        /// </summary>
        private bool OcrRetState()
        {
            string format = Cache.GetCache("format");
            string fileextensions = Cache.GetCache("Extension");
            int rank = Data.Rank();
            int OcrOkCount = 0;
            bool isocrallok = false;
            try
            {
                string Djzt = "";
                string picname = "";
                ItemCollection result = lvMain.Items;

                int lvminCount = result.Count;
                List<string> formsTemp = new List<string>();
                Cache.UpdateContent("picCount", result.Count.ToString());
                for (int i = 0; i < lvminCount; i++)
                {
                    string stop = Cache.GetCache("stop");
                    if (stop == "ok")
                    {
                        return isocrallok;
                    }
                    string conType = result[i].ToString();
                    picname = Http2Web.GetValue(conType, "Name = ", ",");
                    Cache.UpdateContent("name", picname);
                    string PicNameNofolder = Path.GetFileNameWithoutExtension(picname);
                    //识别之后 格式化Ocr文件名带页数

                    String OcrFileName = Min.OcrFileName(PicNameNofolder, format, Pic.FilePage(picname), false);
                    String lvmFilePath = Data.OcrSavePath("") + OcrFileName + "." + (fileextensions);
                    formsTemp.Add(lvmFilePath);
                    if (i > 18)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }

                    if (!Min.TestJpg(JmOcrFile + picname, pb, tb))
                    {
                        return isocrallok;
                    }

                    if (!conType.Contains("识别完成") && Data.Url().Length > 10)
                    {
                        Djzt = Http2Web.UpLoadFile(picname, lvMain);
                    }
                    else
                    {
                        Djzt = "识别成功！";
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                        {
                            double tboCRvALUE = 0;
                            string SetValue = "正在识别,勿关闭窗口,已识别：";
                            tboCRvALUE = (i + 1) * 100 / lvminCount;
                            int ValueCale = (int)tboCRvALUE;

                            tb.Text = SetValue + ValueCale.ToString() + "%";

                            web.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(web.SetValue), System.Windows.Controls.Primitives.RangeBase.ValueProperty, tboCRvALUE);

                        });


                    if (Djzt == "识别成功！")
                    {
                        OcrOkCount++;
                        Application.Current.Dispatcher.Invoke(() =>
                            {
                                Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);

                            });

                    }
                    else
                    {
                        if (Djzt.Contains("版本错误"))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Min.ErrMsn(pb, tb, Djzt, true);
                                    
                                    Min.OpenUrl(Data.otherLoginurl + "user/dowmcount.php");
                                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);

                                    web.Visibility = System.Windows.Visibility.Hidden;
                                });
                            return isocrallok;
                        }
                        else if (Djzt.Contains("识别为空"))
                        {
                            Min.ErrMsn(null, null, Djzt, false);
                            OcrOkCount++;
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);

                            });
                        }
                        else if (Djzt != "识别成功！")
                        {
                            if (Djzt.Length > 2)
                            {
                                Min.ErrMsn(null, null, Djzt, false);
                            }

                            Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Min.FormatListView(lvMain, countTxt, format, FileNE()[0], FileNE()[1],false);

                                });
                        }
                    }
                }
                Cache.UpdateList("ocrfilenameList", formsTemp);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (rank > 18)
                    {
                        tb.Text = "识别成功：" + OcrOkCount + "张图片，剩" + Data.Money() + "个金币";
                    }
                    else
                    {
                        tb.Text = "识别成功：" + OcrOkCount + "张图片";
                    }
                    Twinkle.FlashWindow(this, 5, 500);
                    //--按钮操作--
                    
                    if (result.Count > OcrOkCount)
                    {
                        ocrdj.Content = "继续识别";
                    }
                    else
                    {
                        ocrdj.Content = "识别全部";

                    }
                });
                if (OcrOkCount == 1 && !Data.IsHb())
                {
                    if (File.Exists(Min.SetFileName(false)))
                    {
                        Min.OcrProcessStart(Min.SetFileName(false));
                    }
                }
                if (OcrOkCount == result.Count)
                {
                    isocrallok = true;
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            Cache.UpdateContent("OcrOkCount", OcrOkCount.ToString());
            return isocrallok;
        }
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// 格式化获取输出格式
        /// </summary>
        #region 输出格式
        public String Outformat()
        {
            TabItem OcrQ = null;
            String outformat = "";
            try
            {

                OcrQ = (TabItem)OcrQh.SelectedItem;
                if (OcrQ.Name == "ocrxlsx")
                {
                    outformat = "ocrxlsx" + outformatXlsx.SelectedIndex.ToString();
                }
                if (OcrQ.Name == "ocrtxt")
                {
                    outformat = "ocrtxt" + outformatTxt.SelectedIndex.ToString();
                }
                if (OcrQ.Name == "ocrcard")
                {
                    outformat = "ocrcard" + outformatCard.SelectedIndex.ToString();
                }
                if (OcrQ.Name == "ocrReduction")
                {
                    outformat = "ocrReduction" + outformatReduction.SelectedIndex.ToString();
                }
                if (OcrQ.Name == "ocrmf")
                {
                    outformat = "ocrmf" + outformatmf.SelectedIndex.ToString();
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            Cache.UpdateContent("outformat", outformat);
            return outformat;
        }
        public String[] FileNE()
        {
            String[] FileNE = null;
            try
            {
                String Extension = Cache.GetCache("Extension");
                FileNE = new string[] { saveFilePath.Text, Extension };
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            return FileNE;

        }
        private String DjUrl(object sender, EventArgs e)
        {
            String DjUrl = "";
            TabItem OcrQ = (TabItem)OcrQh.SelectedItem;
            if (OcrQ.Name == "ocrxlsx")
            {
                DjUrl = Data.excelphpfile;
            }
            if (OcrQ.Name == "ocrReduction")
            {
                DjUrl = Data.redphpfile;
            }
            if (OcrQ.Name == "ocrtxt")
            {
                DjUrl = Data.textphpfile;
            }
            if (OcrQ.Name == "ocrcard")
            {
                DjUrl = Data.cardphpfile;
            }
            if (OcrQ.Name == "ocrmf")
            {
                DjUrl = Data.mfphpfile;
            }

            String Csetval = "?PicCount=" + lvMain.Items.Count + "&TabItemName=" + OcrQ.Name + "&PcTime=" + Min.GetTimeStamp() + "&PName=" + PName + "&Value=" + Value + "&servername=" + Data.servername;
            Cache.UpdateContent("djurl", DjUrl + Csetval);
            return DjUrl;
        }
        #endregion
        #region 获取URL配置参数
        private void GetUrlParameter(bool delhb=false)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {

                string table = this.table.IsChecked.ToString();
                string yunbak = this.yunbak.IsChecked.ToString();
                string noStamp = this.noStamp.IsChecked.ToString();
                string removeBoundary = this.removeBoundary.IsChecked.ToString();
                string Paragraph = "False";
                string echopic = this.echopic.IsChecked.ToString();

                int SetPage = this.SetPage.SelectedIndex;
                int SetPageX = this.SetPageX.SelectedIndex;
                int SetOut = this.SetOut.SelectedIndex;
                int redOut = this.outformatReduction.SelectedIndex;
                string tabline = "";
                string autoPic = "";
                string SetPageMsn = "";
                String Red = "False";
                String Redxlsx = "False";

                string Table = "False";
                string isnum = "False";
                string isdate = "False";



                string xlshb = "False";
                string redhb = "False";
                string texthb = "False";
                string cardhb = "False";


                autoPic = this.PicAuto.IsChecked.ToString();
                tabline = this.tabline.IsChecked.ToString();
                Table = this.isOutline.IsChecked.ToString();
                isnum = this.isnum.IsChecked.ToString();
                isdate = this.isdate.IsChecked.ToString();



                TabItem selectTi = (TabItem)OcrQh.SelectedItem;
                String getindex = selectTi.Name;
                if (getindex != "ocrcard")
                {
                    iscardhb.IsChecked = false;
                }
                if (delhb)
                {
                    isxlshb.IsChecked = false;
                    isredhb.IsChecked = false;
                    istexthb.IsChecked = false;
                    iscardhb.IsChecked = false;
                    if (getindex == "ocrcard")
                    {
                        iscardhb.IsChecked = true;
                    }
                }
                xlshb = isxlshb.IsChecked.ToString();
                redhb = isredhb.IsChecked.ToString();
                texthb = istexthb.IsChecked.ToString();
                cardhb = iscardhb.IsChecked.ToString();

                Cache.UpdateContent("isnum", isnum);
                Cache.UpdateContent("isdate", isdate);
                Cache.UpdateContent("tabline", tabline);
                Cache.UpdateContent("isOutline", Table);
                Cache.UpdateContent("isxlshb", xlshb);
                Cache.UpdateContent("isredhb", redhb);
                Cache.UpdateContent("istexthb", texthb);
                Cache.UpdateContent("iscardhb", cardhb);


                if (SetPage == 0 || SetPageX == 0)
                {
                    SetPageMsn = "Aauto";
                }
                if (SetPage == 1 || SetPageX == 1)
                {
                    SetPageMsn = "A4P";
                }
                if (SetPage == 2 || SetPageX == 2)
                {
                    SetPageMsn = "A4L";
                }
                if (SetPage == 3 || SetPageX == 3)
                {
                    SetPageMsn = "A3P";
                }
                if (SetPage == 4 || SetPageX == 4)
                {
                    SetPageMsn = "A3L";
                }





                if (SetOut == 0)
                {
                    Red = "True";
                }
                if (SetOut == 1)
                {
                    Paragraph = "True";
                }

                if (redOut == 5)
                {
                    Redxlsx = "True";
                }
                string RemarkUrl = "Tabline=" + tabline + "&IsOutline=" + Table + "&Isnum=" + isnum + "&Isdate=" + isdate + "&Yunbak=" + yunbak +

                  "&Redxlsx=" + Redxlsx + "&Reduction=" + Red + "&Table=" + table + "&RemoveBoundary=" + removeBoundary + "&Paragraph=" + Paragraph +

                  "&Echopic=" + echopic + "&ImgAuto=" + autoPic + "&NoStamp=" + noStamp + "&SetPage=" + SetPageMsn + "&rand=" + Min.GetTimeStamp() + "&";

                Cache.UpdateContent("UrlParameter", RemarkUrl);

                Cache.UpdateContent("ImgAuto", RemarkUrl);

            });
        }

        #endregion


        #region easyocr资料存储位置
        /// <summary>
        /// 我的文档\\JmOcrFile 临时保存
        /// </summary>
        public static String[] JmOcrResultSaveFile()
        {
            String JmOcrFile = "";
            String JmOcrFileLs = "";
            String DefaultOcrSavePath = "";
            String[] str = null;
            try
            {
                JmOcrFile = MainWindow.MyDocPath + "\\JmOcrFile\\";
                JmOcrFileLs = MainWindow.MyDocPath + "\\JmOcrFile\\lingshi\\";
                DefaultOcrSavePath = Data.JmOcrSavePath()[1] + "\\peltaza\\";
                str = new String[] { JmOcrFile, JmOcrFileLs, DefaultOcrSavePath };
                Pic.CreateFolder(JmOcrFile);
                Pic.CreateFolder(JmOcrFileLs);
                Pic.CreateFolder(DefaultOcrSavePath);
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            return str;
        }
        #endregion
    }
}
