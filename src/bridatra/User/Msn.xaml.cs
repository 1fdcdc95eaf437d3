/*
 * Builds and runs a modal prompt window whose mode string ("info", "Choice", "QQ" or "buy") sets
 * its title, left-button label, icon and layout. Message length, compared against maxtxt, shifts
 * the icon and text margins. The click handlers later work out the mode by comparing the title
 * label with the same title strings, so that label is the state shared between the constructor and
 * the handlers. A Choice prompt whose text mentions ".dll" cannot be dismissed through the cancel
 * or close controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace bridatra.User
{
    /// <summary>
    /// Msn.xaml 的交互逻辑
    /// </summary>
    public partial class Msn : Window
    {
        /// <summary>
        /// 提示框，
        /// </summary>
        /// <param name="typle">提示框类型，info：提示，Choice：选择执行，QQ：反馈异常，buy：购买</param>
        /// <param name="msntextstr">提示内容</param>
        public Msn(string typle, string msntextstr)
        {
            InitializeComponent();
            // The don't-show-again checkbox starts hidden; only info mode makes it visible again.
            notmsn.Visibility = Visibility.Hidden;
            string notmsnstr = Cache.GetCache("notmsn");
            try
            {
                //非常重要：如果不添加该行程序将无法访问UI组件，否则报错.
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        string titlestr= "";
                        string ok= "";
                        string imgpath = "";
                        // Default icon; a mode string matching none of the branches keeps it, with
                        // an empty title and an empty left-button label.
                        imgpath = imgPath + "fce.png";
                        if (typle == "buy")
                        {
                            titlestr = "请充值";
                            ok = "点击充值";
                            imgpath = imgPath + "rmb.png";
                        }
                        if (typle == "Choice")
                        {
                            titlestr = chiceMsntitle;
                            ok = "确定执行";
                            imgpath = imgPath + "confirm.png";
                        }
                        if (typle == "QQ")
                        {
                            titlestr = qqMsntitle;
                            ok = "反馈异常";
                            imgpath = imgPath + "confirm.png";
                        }
                        // Info mode hides the left button, so the right button is the only way to
                        // dismiss it and is moved to sit alone.
                        if (typle == "info")
                        {
                            notmsn.Visibility = Visibility.Visible;
                            msnl.Visibility = Visibility.Hidden;
                            msnr.Margin = new Thickness(260, 170, 0, 188);
                            msnimg.Margin = new Thickness(119, 106, 398, 235);
                            msntxt.Margin = new Thickness(173, 120, 0, 247);
                            imgpath = imgPath + "fce.png"; ;
                            titlestr = "温馨提示";
                        }
                        // Longer messages wrap, so icon and text are moved. For example, a
                        // 30-character message enters only this block, while a 50-character one
                        // also enters the next block, whose margins overwrite these.
                        if (msntextstr.Length > maxtxt)
                        {
                            if (typle == "buy" || typle == "Choice" || typle == "QQ")
                            {
                                msnimg.Margin = new Thickness(68, 86, 403, 255);
                                msntxt.Margin = new Thickness(146, 93, 0, 235);
                            }
                            if (typle == "info")
                            {
                                notmsn.Visibility = Visibility.Visible;
                                msntxt.Margin = new Thickness(173, 111, 0, 235);
                            }

                        }
                        // Runs after the previous block, so for text longer than 46 characters
                        // (twice maxtxt of 23) these margins win.
                        if (msntextstr.Length > maxtxt*2)
                        {
                            if (typle == "buy" || typle == "Choice" || typle == "QQ")
                            {
                                msnimg.Margin = new Thickness(68, 86, 403, 255);
                                msntxt.Margin = new Thickness(146, 83, 0, 235);
                            }
                            if (typle == "info")
                            {
                                notmsn.Visibility = Visibility.Visible;
                                msntxt.Margin = new Thickness(173, 106, 0, 235);
                            }

                        }
                        // Ok_Click and Not_Click branch on this title text, so the titles set
                        // above must stay equal to the strings those handlers compare.
                        msntitle.Content = titlestr;
                        msntxt.Text = msntextstr;
                        msnl.Content = ok;
                        msnr.Content = "点击取消";
                        // imgpath is imgPath joined to a file name by plain concatenation, so
                        // imgPath must already end with a path separator.
                        msnimg.Source = Pic.GetImage(imgpath);
                        GC.SuppressFinalize(msnimg.Source);
                    }
                ));
                GC.Collect();
            }
            catch (Exception e1)
            {
                Min.WriteLog(Min.GetErrLog("", e1));
            }

        }

        #region VAR
        /// <summary>
        /// 本地图像根路径
        /// </summary>
        public static string imgPath = MainWindow.ExePath;

        /// <summary>
        /// 标题-反馈异常
        /// </summary>
        public static string qqMsntitle = "是否反馈异常";
        /// <summary>
        /// 标题-选择执行
        /// </summary>
        public static string chiceMsntitle = "请选择执行";
        #endregion

        #region win
        /// <summary>
        /// Only a checked state writes the cache entry; unchecking leaves an earlier "true" in
        /// place.
        /// </summary>
        private void Notmsn_Click(object sender, EventArgs e)
        {
            if(notmsn.IsChecked==true)
            Cache.AddCache("notmsn", "true");
        }
        /// <summary>
        /// Lets the borderless window be dragged by pressing the left mouse button anywhere on it.
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //非常重要：如果不添加该行程序将无法访问UI组件，否则报错.
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    try
                    {
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            // DragMove throws if the left button is not down, hence the state
                            // check; any exception here is ignored.
                            DragMove();
                        }
                    }
                    catch (Exception e1)
                    {

                    }
                }));
        }
        /// <summary>
        /// 左按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The buy mode is recognised by its title text and hands off to Min.BuyWin,
                // passing the current DialogResult, without closing this window here.
                if (msntitle.Content.ToString() == "请充值")
                {
                    Min.BuyWin(this.DialogResult);
                    return;
                }
                // For Choice and QQ prompts, setting DialogResult to true tells the caller the
                // action was confirmed; in WPF this also closes a window opened with ShowDialog.
                if (msntitle.Content.ToString() == chiceMsntitle || msntitle.Content.ToString() == qqMsntitle)
                {
                    this.DialogResult = true;
                }
                else
                {
                    // Any other title, including info and unknown modes, closes the window with a
                    // false result.
                    Close();
                    this.DialogResult = false;
                }
            }
            catch (Exception e1)
            {
                Min.WriteLog(Min.GetErrLog("", e1));
            }
        }

        /// <summary>
        /// 右按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Not_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Choice prompt that names a DLL refuses cancellation: it shows a warning and
                // returns, leaving the prompt open so the user must confirm.
                if (msntitle.Content.ToString() == chiceMsntitle && msntxt.Text.Contains(".dll"))
                {
                    MessageBox.Show("此DLL为程序依赖组件，缺少将不能正常运行，请点击确定执行，谢谢！", "错误警告");
                    return;
                }
                Close();
            }
            catch (Exception e1)
            {
                Min.WriteLog(Min.GetErrLog("", e1));
            }
        }
        /// <summary>
        /// body生成预载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Hover effect for the title-bar images: the Tag "close" picks the close icon, and any
        /// other tag is treated as the minimise icon.
        /// </summary>
        private void Image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                //非常重要：如果不添加该行程序将无法访问UI组件，否则报错.
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        // Assumes the sender is an Image with a non-null Tag; otherwise the
                        // dereference throws and the exception is ignored.
                        Image image = sender as Image;
                        if (image.Tag.ToString() == "close")
                        {
                            Uri uri1 = new Uri("../Images/close1.png", UriKind.Relative);
                            BitmapImage bi = new BitmapImage(uri1);
                            image.Source = bi;
                        }
                        else
                        {
                            Uri uri1 = new Uri("../Images/mini1.png", UriKind.Relative);
                            BitmapImage bi = new BitmapImage(uri1);
                            image.Source = bi;
                        }

                    }));
            }
            catch (Exception e1)
            {
            }

        }
        /// <summary>
        /// Restores the normal (non-hover) icons, mirroring Image_MouseEnter with the same Tag
        /// rule.
        /// </summary>
        private void Image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                //非常重要：如果不添加该行程序将无法访问UI组件，否则报错.
                Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        Image image = sender as Image;
                        if (image.Tag.ToString() == "close")
                        {
                            Uri uri1 = new Uri("../Images/close0.png", UriKind.Relative);
                            BitmapImage bi = new BitmapImage(uri1);
                            image.Source = bi;
                        }
                        else
                        {
                            Uri uri1 = new Uri("../Images/mini0.png", UriKind.Relative);
                            BitmapImage bi = new BitmapImage(uri1);
                            image.Source = bi;
                        }

                    }));
            }
            catch (Exception e1)
            {
            }
        }
        /// <summary>
        /// The close and minimise images act as title-bar buttons, split by the same Tag test as
        /// the hover handlers.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image image = sender as Image;
                if (image.Tag.ToString() == "close")
                {
                    // The same DLL guard as Not_Click, so the close image cannot get around the
                    // required confirmation.
                    if (msntitle.Content.ToString() == chiceMsntitle && msntxt.Text.Contains(".dll"))
                    {
                        MessageBox.Show("此DLL为程序依赖组件，缺少将不能正常运行，请点击确定下载，谢谢！", "错误警告");
                        return;
                    }

                    Close();
                }
                else
                    WindowState = WindowState.Minimized;
            }
            catch (Exception e1)
            {
                Min.WriteLog(Min.GetErrLog("", e1));
            }
        }
        #endregion
        /// <summary>
        /// Length threshold, in characters, for the margin changes in the constructor; its double,
        /// 46, marks the second step.
        /// </summary>
        private int maxtxt=23;
    }
}
