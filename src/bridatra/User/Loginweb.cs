/*
 * Shows a window whose entire content is a WebBrowser control, which starts loading the given URL
 * as soon as the window is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace bridatra.User
{
    /// <summary>
    /// 内嵌浏览器窗口
    /// </summary>
    public class Loginweb : Window
    {
        public Loginweb(string url)
        {
            WebBrowser web = new WebBrowser();
            Content = web;
            web.Navigate(url);
        }
    }
}
