/*
 * Flashes a WPF window through the Win32 FlashWindowEx call, filling in the FLASHWINFO structure
 * it requires from the window's handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace bridatra.User
{
    /// <summary>
    /// 任务栏按钮闪烁
    /// </summary>
    class Twinkle
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        //闪烁标题栏和任务栏按钮，直到窗口回到前台
        const uint FLASHW_ALL = 3;
        const uint FLASHW_TIMERNOFG = 12;

        public static void FlashWindow(Window window, int count, int ms)
        {
            try
            {
                FLASHWINFO info = new FLASHWINFO();
                // cbSize must hold the structure's own size, which Win32 uses to check the layout.
                info.cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO));
                // Handle is zero if the window has not been created yet, and then nothing flashes.
                info.hwnd = new WindowInteropHelper(window).Handle;
                info.dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG;
                info.uCount = (uint)count;
                // ms is the flash interval; 0 uses the system cursor blink rate.
                info.dwTimeout = (uint)ms;
                FlashWindowEx(ref info);
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
    }
}
