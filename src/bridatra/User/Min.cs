/*
 * Static helpers shared by the main window and the recognition flow. Dialogs are shown on the UI
 * thread through Dispatcher.Invoke. Logs are appended to My Documents\OcrData\log.txt. Images and
 * PDFs are imported into MainWindow.JmOcrFile as .jpg files, and the list view is rebuilt from
 * that folder. Output choices are mapped to a format and an extension stored in Cache, and result
 * file names are built from them. Much state passes through Cache keys: OcrFormat writes "format"
 * and "Extension", which SetFileName(false) later reads, and "stop" together with
 * MainWindow.mainThread decides whether recognition is running. Many methods catch their own
 * exceptions and log them, and WriteLog swallows its own failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace bridatra.User
{
    /// <summary>
    /// 界面与流程公用方法
    /// </summary>
    class Min
    {
        //可添加的图片格式
        private static readonly string[] picExts = { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff", ".gif" };
        /// <summary>
        /// Serializes file appends from different threads in this process so log lines don't
        /// interleave.
        /// </summary>
        private static readonly object logLock = new object();

        #region 提示框
        //提示（勾选“不再提示”后不再弹出）
        public static void InfoMsn(string msg)
        {
            try
            {
                // Only the exact cached value "true" suppresses these prompts; ExMsnStr and
                // ChoiceMsn show their dialogs regardless.
                if (Cache.GetCache("notmsn") == "true") return;
                // Invoke is synchronous, so a background caller is held until the dialog closes.
                Application.Current.Dispatcher.Invoke(new Action(() => { new Msn("info", msg).ShowDialog(); }));
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(msg, ex));
            }
        }

        //异常提示，选择反馈则打开在线客服
        public static void ExMsnStr(string msg)
        {
            try
            {
                bool? res = null;
                // res is assigned inside the delegate, and because Invoke waits, it is already set
                // when it is checked below.
                Application.Current.Dispatcher.Invoke(new Action(() => { res = new Msn("QQ", msg).ShowDialog(); }));
                // Only an explicit true opens the page; false or null, for a dialog closed without
                // choosing, does nothing.
                if (res == true)
                {
                    OpenUrl(Data.otherLoginurl + "a/zxkf.html");
                }
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(msg, ex));
            }
        }

        //隐藏进度后提示
        public static void NotVipMsn(ProgressBar pb, TextBlock tb, string msg)
        {
            HideBar(pb, tb);
            InfoMsn(msg);
        }

        //错误提示，批量识别时只记日志
        public static void ErrMsn(ProgressBar pb, TextBlock tb, string msg, bool show)
        {
            HideBar(pb, tb);
            // When show is false, such as during batch recognition, the message goes only to the
            // log, even if "notmsn" is not set.
            if (show)
            {
                InfoMsn(msg);
            }
            else
            {
                WriteLog(msg);
            }
        }

        //选择框，返回选择结果
        public static bool? ChoiceMsn(ProgressBar pb, TextBlock tb, string typle, string msg)
        {
            // Stays null if the dialog cannot be shown, and callers that compare with true then
            // treat it as a refusal.
            bool? res = null;
            try
            {
                HideBar(pb, tb);
                Application.Current.Dispatcher.Invoke(new Action(() => { res = new Msn(typle, msg).ShowDialog(); }));
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(msg, ex));
            }
            return res;
        }

        //打开充值页面
        public static void BuyWin(bool? dialogResult)
        {
            string url = Data.siteurl + "user/buy.php?mkey=" + Data.Mkey() + "&servername=" + Data.servername;
            // Opens a modal 600x680 browser window through OpnWebBrowser, which blocks until it
            // closes.
            OpnWebBrowser(url, "充值", 600, 680);
        }

        //有金币返回true，否则提示充值
        public static bool MoneyNotBuy()
        {
            // Zero or a negative balance shows the top-up dialog and returns false.
            if (Data.Money() > 0)
            {
                return true;
            }
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { new Msn("buy", "金币不足，请先充值！").ShowDialog(); }));
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
            return false;
        }

        //隐藏进度条和进度文字
        private static void HideBar(ProgressBar pb, TextBlock tb)
        {
            // Either control may be null on its own; with both null there is nothing to hide, so
            // the dispatcher is not used.
            if (pb == null && tb == null) return;
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (pb != null) pb.Visibility = Visibility.Hidden;
                    if (tb != null) tb.Visibility = Visibility.Hidden;
                }));
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
        }
        #endregion

        #region 日志
        //写日志：我的文档\OcrData\log.txt
        public static void WriteLog(string text)
        {
            // Every failure, including a bad folder or a locked file, is swallowed so logging can
            // never throw into the caller.
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "OcrData");
                Directory.CreateDirectory(dir);
                lock (logLock)
                {
                    // Each entry is a second-resolution local timestamp, a space, the text, and a
                    // newline; multi-line text from GetErrLog stays multi-line.
                    File.AppendAllText(Path.Combine(dir, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        //异常日志文本
        public static string GetErrLog(string text, Exception ex)
        {
            // Produces the caller's text, the exception message, and the stack trace on the next
            // line.
            return text + " " + ex.Message + Environment.NewLine + ex.StackTrace;
        }

        //新建（覆盖）文本文件
        public static void WriteTextCreate(string file, string text)
        {
            File.WriteAllText(file, text);
        }
        #endregion

        #region 添加图片
        //选择图片或PDF
        public static void OpenFile(ListView lvMain, ProgressBar pb, TextBlock tb, string Extension, Grid popmsn)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = true;
                dlg.Filter = "图片/PDF文件|*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff;*.gif;*.pdf";
                if (dlg.ShowDialog() == true)
                {
                    // AddPics still filters by extension, so the filter is only a convenience.
                    AddPics(dlg.FileNames, pb, tb, popmsn);
                }
                else
                {
                    // Cancelling hides the progress controls that the caller may have shown.
                    HideBar(pb, tb);
                }
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
        }

        //选择文件夹，添加其中的图片和PDF
        public static void OpenFolder(ListView lvMain, ProgressBar pb, TextBlock tb, string Extension, Grid popmsn)
        {
            try
            {
                CommonOpenFileDialog dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    // GetFiles lists only the top level, so subfolders are not imported.
                    AddPics(Directory.GetFiles(dialog.FileName), pb, tb, popmsn);
                }
                else
                {
                    HideBar(pb, tb);
                }
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
        }

        //拖拽文件或文件夹
        public static void Drop(ListView lvMain, ProgressBar pb, TextBlock tb, object sender, DragEventArgs e, string Extension, Grid popmsn)
        {
            try
            {
                string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];
                // Drags that carry no file list give null and are ignored.
                if (paths == null) return;
                List<string> files = new List<string>();
                foreach (string path in paths)
                {
                    // A dropped folder is expanded one level, and other paths pass through;
                    // AddPics then drops files it does not handle.
                    if (Directory.Exists(path))
                    {
                        files.AddRange(Directory.GetFiles(path));
                    }
                    else
                    {
                        files.Add(path);
                    }
                }
                AddPics(files.ToArray(), pb, tb, popmsn);
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
        }

        //扫描仪（WIA后期绑定）
        public static void ScanWia(ListView lvMain, ProgressBar pb, TextBlock tb, Grid popmsn)
        {
            // The ProgID is resolved at run time, so no compile-time WIA reference is needed; null
            // means it is not registered.
            Type wia = Type.GetTypeFromProgID("WIA.CommonDialog");
            if (wia == null)
            {
                InfoMsn("未找到扫描仪驱动（WIA），请先安装扫描仪！");
                return;
            }
            try
            {
                object dialog = Activator.CreateInstance(wia);
                object image = wia.InvokeMember("ShowAcquireImage", BindingFlags.InvokeMethod, null, dialog, null);
                // A null image is treated as a cancelled scan and ends without a message.
                if (image == null) return;
                string ext = image.GetType().InvokeMember("FileExtension", BindingFlags.GetProperty, null, image, null).ToString();
                // The temp name uses the extension reported by the scanned image and a timestamp
                // to the second.
                string temp = Path.Combine(Path.GetTempPath(), "scan_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + ext);
                image.GetType().InvokeMember("SaveFile", BindingFlags.InvokeMethod, null, image, new object[] { temp });
                AddPics(new string[] { temp }, pb, tb, popmsn);
                // The temp scan is deleted once AddPics has copied or converted it into the work
                // folder.
                File.Delete(temp);
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
                InfoMsn("未找到扫描仪，请检查扫描仪是否连接！");
            }
        }

        //把图片复制进JmOcrFile（非jpg转为jpg），PDF逐页转图
        private static void AddPics(string[] files, ProgressBar pb, TextBlock tb, Grid popmsn)
        {
            // Paths are built by plain concatenation, so JmOcrFile has to end with a directory
            // separator.
            string folder = MainWindow.JmOcrFile;
            int i = 0;
            foreach (string file in files)
            {
                i++;
                try
                {
                    string ext = Path.GetExtension(file).ToLower();
                    //文件名中的逗号会打乱列表行的解析
                    string name = Path.GetFileNameWithoutExtension(file).Replace(",", "_");
                    // Every image lands as name.jpg, so sources with the same base name overwrite
                    // each other; "a.png" and "a.jpg" both become "a.jpg", and the last one
                    // processed wins.
                    string target = folder + name + ".jpg";
                    if (ext == ".pdf")
                    {
                        // PDFs are handed to Pic.PdfToImg with the work folder plus base name as
                        // the output prefix.
                        Pic.PdfToImg(file, folder + name, pb, tb, "not");
                    }
                    else if (ext == ".jpg" || ext == ".jpeg")
                    {
                        File.Copy(file, target, true);
                    }
                    else if (picExts.Contains(ext))
                    {
                        // Other supported formats are re-encoded; unsupported extensions fall
                        // through and are skipped without a log entry.
                        SaveAsJpg(file, target);
                    }
                }
                catch (Exception ex)
                {
                    // Each file's error is logged and the loop continues, so one bad file does not
                    // stop the batch.
                    WriteLog(GetErrLog(file, ex));
                }
                // Controls are set directly, not through the dispatcher, so when they are passed
                // this has to run on their WPF thread. File 3 of 4 gives 75.
                if (pb != null) pb.Value = i * 100 / files.Length;
                if (tb != null) tb.Text = "正在处理：" + i + "/" + files.Length;
            }
            // The prompt is collapsed only once the folder holds at least one .jpg.
            if (Directory.GetFiles(folder, "*.jpg", SearchOption.TopDirectoryOnly).Length > 0 && popmsn != null)
            {
                popmsn.Visibility = Visibility.Collapsed;
            }
            if (pb != null) pb.Visibility = Visibility.Hidden;
        }

        //转存为jpg（透明处填白）
        private static void SaveAsJpg(string file, string target)
        {
            // The new Bitmap is filled white before drawing, so transparent pixels end up white
            // because JPEG has no alpha channel.
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(file))
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img.Width, img.Height))
            {
                // Copies the source DPI so the saved JPEG keeps its resolution.
                bmp.SetResolution(img.HorizontalResolution, img.VerticalResolution);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.Clear(System.Drawing.Color.White);
                    g.DrawImage(img, 0, 0, img.Width, img.Height);
                }
                bmp.Save(target, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }
        #endregion

        #region 列表
        //重建列表：每张图片一行，结果文件存在为“识别完成”
        public static void FormatListView(ListView lvMain, TextBlock countTxt, string format, string savePath, string Extension, bool isocrallok)
        {
            try
            {
                lvMain.Items.Clear();
                string[] files = Directory.GetFiles(MainWindow.JmOcrFile, "*.jpg", SearchOption.TopDirectoryOnly);
                // Ordinal case-insensitive sorting orders "p10.jpg" before "p2.jpg".
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    string remark = "提交识别";
                    // With an empty format no result file is looked for, and every row shows
                    // "提交识别".
                    if (format != "")
                    {
                        // For "a.jpg" with format "txt" and Extension "txt", this checks savePath
                        // + "a_txt.txt"; OcrFileName ignores the page value when a name is given.
                        string result = savePath + OcrFileName(Path.GetFileNameWithoutExtension(fileName), format, Pic.FilePage(fileName), true) + "." + Extension;
                        if (File.Exists(result))
                        {
                            remark = "识别完成";
                        }
                    }
                    // Rows are anonymous objects, which is why RowValue reads them back by
                    // reflection.
                    lvMain.Items.Add(new { Name = fileName, Remark = remark });
                }
                countTxt.Text = "图片数量:" + files.Length + "张" + (isocrallok ? "，已全部识别" : "");
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
        }

        //点击的行：图片名、完整路径、识别状态
        public static string[] PicPath(ListView lvMain, object sender)
        {
            // The clicked element's DataContext is the row object added by FormatListView.
            object row = ((FrameworkElement)sender).DataContext;
            string name = RowValue(row, "Name");
            string remark = RowValue(row, "Remark");
            string path = MainWindow.JmOcrFile + name;
            lvMain.SelectedItem = row;
            // Records the clicked image as the current picture for later steps.
            Cache.UpdateContent("picpathname", path);
            return new string[] { name, path, remark };
        }

        //读取列表行（匿名对象）的属性
        private static string RowValue(object row, string key)
        {
            if (row == null) return "";
            PropertyInfo p = row.GetType().GetProperty(key);
            // A null row, a missing property, or a null value all come back as "".
            return p == null ? "" : Convert.ToString(p.GetValue(row));
        }
        #endregion

        #region 输出格式与文件名
        //选项卡+下拉序号 => 格式、扩展名，并写入缓存
        public static string[] OcrFormat(string outformat)
        {
            string format = "";
            string Extension = "";
            // An unknown value leaves both strings empty; they are still written to the cache, and
            // the "_hb" suffix is skipped.
            switch (outformat)
            {
                case "ocrxlsx0": format = "xlsx"; Extension = "xlsx"; break;
                case "ocrxlsx1": format = "xls"; Extension = "xls"; break;
                case "ocrReduction0": format = "docxReduction"; Extension = "docx"; break;
                case "ocrReduction1": format = "docReduction"; Extension = "doc"; break;
                case "ocrReduction2": format = "pdfReduction"; Extension = "pdf"; break;
                case "ocrReduction3": format = "txtReduction"; Extension = "txt"; break;
                case "ocrReduction4": format = "rtfReduction"; Extension = "rtf"; break;
                case "ocrReduction5": format = "xlsxReduction"; Extension = "xlsx"; break;
                case "ocrtxt0": format = "txt"; Extension = "txt"; break;
                case "ocrtxt1": format = "doctxt"; Extension = "docx"; break;
                case "ocrcard0": format = "xlsxcard0"; Extension = "xlsx"; break;
                case "ocrcard1": format = "xlsxcard1"; Extension = "xlsx"; break;
                case "ocrcard2": format = "xlsxcard2"; Extension = "xlsx"; break;
                case "ocrmf0": format = "txtmf"; Extension = "txt"; break;
            }
            //合并
            if (format != "" && GetCacheLbool()["ishb"])
            {
                // Only the format gets the suffix, for example "xlsx" becomes "xlsx_hb"; Extension
                // is unchanged.
                format += "_hb";
            }
            Cache.UpdateContent("format", format);
            Cache.UpdateContent("Extension", Extension);
            return new string[] { format, Extension };
        }

        //当前选项卡的“合并”是否勾选
        public static Dictionary<string, bool> GetCacheLbool()
        {
            string outformat = Cache.GetCache("outformat");
            // Merging applies only when outformat's prefix matches a tab and that tab's flag is
            // exactly the string "True"; "ocrmf" has no flag, so it is always false.
            bool ishb = (outformat.StartsWith("ocrxlsx") && Cache.GetCache("isxlshb") == "True")
                || (outformat.StartsWith("ocrReduction") && Cache.GetCache("isredhb") == "True")
                || (outformat.StartsWith("ocrtxt") && Cache.GetCache("istexthb") == "True")
                || (outformat.StartsWith("ocrcard") && Cache.GetCache("iscardhb") == "True");
            return new Dictionary<string, bool> { { "ishb", ishb } };
        }

        //结果文件名（不含文件夹和扩展名）；picname为空时为合并文件名
        public static string OcrFileName(string picname, string format, int page, bool isdate)
        {
            if (picname != "")
            {
                // "_hb" is stripped so merged and single runs share per-image names; ("scan1",
                // "xlsx_hb") gives "scan1_xlsx", and isdate is ignored.
                return picname + "_" + format.Replace("_hb", "");
            }
            string hbformat = (format == "" ? Cache.GetCache("format") : format).Replace("_hb", "");
            // With an empty format the cached one is used; "txt_hb" gives "txt_hb_" plus yyyyMMdd,
            // so merges on the same day share a name, while isdate false adds the time to the
            // second.
            return hbformat + "_hb_" + DateTime.Now.ToString(isdate ? "yyyyMMdd" : "yyyyMMddHHmmss");
        }

        //合并文件或当前图片的结果文件（完整路径）
        public static string SetFileName(bool ishb = true, string format = "", bool isdate = true)
        {
            if (ishb)
            {
                if (format == "")
                {
                    // With no format given, the merged name comes entirely from Data.HbOcrName().
                    return Data.HbOcrName();
                }
                // The format doubles as the extension, except "xls", which is written as "xlsx",
                // so callers pass an extension-like format here.
                return Data.HbFile() + Data.sheetname + "_" + OcrFileName("", format, 0, isdate) + "." + (format == "xls" ? "xlsx" : format);
            }
            string name = Cache.GetCache("name");
            // Reads "name", "format" and "Extension" from the cache, so OcrFormat has to have
            // stored the current choice first.
            return Data.OcrSavePath("") + OcrFileName(Path.GetFileNameWithoutExtension(name), Cache.GetCache("format"), Pic.FilePage(name), false) + "." + Cache.GetCache("Extension");
        }

        //识别语言
        public static void Language(string languageText)
        {
            // Any language text other than the three matched below maps to CHN_ENG.
            string value = "CHN_ENG";
            if (languageText == "英文") value = "ENG";
            if (languageText == "日文") value = "JAP";
            if (languageText == "韩文") value = "KOR";
            Cache.UpdateContent("LanguageText", value);
        }

        //页面下拉框只用于xlsx表格
        public static void SetTabMargin(string outformat, StackPanel ocrtab, ComboBox SetPageX)
        {
            try
            {
                FrameworkElement sta = (FrameworkElement)SetPageX.Parent;
                // Only "ocrxlsx1" hides the container of the page drop-down.
                if (outformat == "ocrxlsx1")
                {
                    // Checking visibility first makes the width be measured once, so repeated
                    // calls do not keep widening the margin.
                    if (sta.Visibility == Visibility.Visible)
                    {
                        //选项栏留在原处
                        double w = sta.ActualWidth + sta.Margin.Left + sta.Margin.Right;
                        sta.Visibility = Visibility.Collapsed;
                        ocrtab.Margin = new Thickness(4 + w, 4, 4, 4);
                    }
                }
                else
                {
                    sta.Visibility = Visibility.Visible;
                    ocrtab.Margin = new Thickness(4);
                }
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(outformat, ex));
            }
        }
        #endregion

        #region 识别流程
        //批量识别开始：清除暂停，记录第一张图片，进度归零
        public static void GetPicpathname(ListView lvMain, ProgressBar web, TextBlock tb)
        {
            // Clears the pause flag so IsOcrRunning sees the new batch as running.
            Cache.Delkey("stop");
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (lvMain.Items.Count > 0)
                {
                    // The first row becomes the current picture; an empty list keeps the previous
                    // "picpathname".
                    Cache.UpdateContent("picpathname", MainWindow.JmOcrFile + RowValue(lvMain.Items[0], "Name"));
                }
                web.Value = 0;
            }));
        }

        //图片存在且不为空
        public static bool TestJpg(string picpath, ProgressBar pb, TextBlock tb)
        {
            // A zero-length file counts as missing, and the user is told to add it again.
            if (File.Exists(picpath) && new FileInfo(picpath).Length > 0)
            {
                return true;
            }
            NotVipMsn(pb, tb, "图片不存在，请重新添加！");
            return false;
        }

        //版面还原提交前确认扣费
        public static bool OcrRedMsn(ProgressBar pb, TextBlock tb, string format, Button ocrdj)
        {
            // The check is case-sensitive on "Reduction", and other formats go through without a
            // prompt.
            if (!format.Contains("Reduction"))
            {
                return true;
            }
            bool? res = ChoiceMsn(pb, tb, "Choice", "版面还原按张扣费，无论识别结果如何都将正常扣费，确定提交识别？");
            if (res == true)
            {
                return true;
            }
            // On refusal the button text is reset on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() => { ocrdj.Content = "识别全部"; }));
            return false;
        }

        //正在识别（未暂停）时提示
        public static bool IsAllOcr(ProgressBar pb, TextBlock tb)
        {
            if (IsOcrRunning())
            {
                // Hides progress before the prompt; the prompt can be suppressed by "notmsn", but
                // true is still returned.
                NotVipMsn(pb, tb, "正在识别，请先暂停识别！");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same check as IsAllOcr, but it leaves the progress controls alone.
        /// </summary>
        public static bool IsStopOcr()
        {
            if (IsOcrRunning())
            {
                InfoMsn("正在识别，请先暂停识别！");
                return true;
            }
            return false;
        }

        //识别线程运行中且未暂停
        private static bool IsOcrRunning()
        {
            Thread t = MainWindow.mainThread;
            // A paused thread, one with "stop" equal to "ok", counts as not running even while it
            // is alive.
            return t != null && t.IsAlive && Cache.GetCache("stop") != "ok";
        }
        #endregion

        #region 进程与服务
        //用默认程序打开网址或文件
        public static void OpenUrl(string url)
        {
            try
            {
                // UseShellExecute true lets the shell open URLs and documents with their default
                // handler.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(url, ex));
            }
        }

        //打开文件或文件夹（文件夹不存在先创建）
        public static void ProcessStart(string path)
        {
            try
            {
                // Any path without an extension is treated as a folder and created before opening.
                if (Path.GetExtension(path) == "" && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(path, ex));
            }
        }

        //打开识别结果（未被打开时）
        public static void OcrProcessStart(string file)
        {
            // Skipped when the file is missing or FileStatus.FileIsOpen reports 1.
            if (File.Exists(file) && FileStatus.FileIsOpen(file) != 1)
            {
                ProcessStart(file);
            }
        }

        //内嵌浏览器窗口
        public static void OpnWebBrowser(string url, string title, double width, double height)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Created inside the dispatcher call because WPF windows belong to the UI
                    // thread; ShowDialog blocks until the window closes.
                    Loginweb web = new Loginweb(url);
                    web.Title = Data.jianch + title;
                    web.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    web.Width = width;
                    web.Height = height;
                    web.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(url, ex));
            }
        }

        //默认浏览器的exe路径，找不到返回""
        public static string GetDefaultWebBrowserFilePath()
        {
            try
            {
                string progId;
                // The ProgId of the user's chosen http handler leads to its open command under
                // HKEY_CLASSES_ROOT.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
                {
                    progId = key == null ? null : key.GetValue("ProgId") as string;
                }
                if (string.IsNullOrEmpty(progId)) return "";
                string command;
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command"))
                {
                    command = key == null ? null : key.GetValue("") as string;
                }
                if (string.IsNullOrEmpty(command)) return "";
                //形如 "C:\...\browser.exe" --参数 "%1"
                command = command.Trim();
                if (command.StartsWith("\""))
                {
                    // "\"C:\\b\\x.exe\" --a \"%1\"" gives C:\b\x.exe; with no closing quote,
                    // IndexOf returns -1, Substring throws, and the catch returns "".
                    return command.Substring(1, command.IndexOf('"', 1) - 1);
                }
                int end = command.ToLower().IndexOf(".exe");
                // An unquoted command is cut after the first ".exe", ignoring case; with none, ""
                // is returned.
                return end < 0 ? "" : command.Substring(0, end + 4);
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
                return "";
            }
        }

        //关闭该程序正在运行的进程
        public static void SetCloseExe(string exePath, bool isclose)
        {
            if (!isclose || exePath == "") return;
            try
            {
                // Processes are matched only by file name without extension, so same-named
                // executables in other folders are killed too; each failed kill is logged and the
                // rest continue.
                foreach (Process p in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath)))
                {
                    try
                    {
                        p.Kill();
                    }
                    catch (Exception ex)
                    {
                        WriteLog(GetErrLog(exePath, ex));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog(exePath, ex));
            }
        }

        //有新版本时启动升级程序，返回true；已是最新返回false
        public static bool UpdateSoft()
        {
            try
            {
                string value = GetCookie.HttpReturn(Data.UpUrl + "value.txt").Trim();
                Version newValue;
                Version curValue;
                // Version compares numerically by component, so "1.10.0" is newer than "1.9.0";
                // unparsable text on either side counts as no update.
                if (Version.TryParse(value, out newValue) && Version.TryParse(Data.Value, out curValue) && newValue > curValue)
                {
                    string updater = MainWindow.ExePath + Data.AutoUpdater;
                    if (File.Exists(updater))
                    {
                        ProcessStart(updater);
                    }
                    else
                    {
                        OpenUrl(Data.UpUrl + Data.Upname);
                    }
                    // True is returned once a newer version exists, whether the local updater
                    // started or the download URL was opened.
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(GetErrLog("", ex));
            }
            return false;
        }

        //检查依赖DLL，缺少时下载
        public static void UpdateDll()
        {
            string[] dlls = { "System.Data.SQLite.dll", "NPOI.Core.dll", "PdfSharp.dll", "UglyToad.PdfPig.dll", "PDFtoImage.dll", "Newtonsoft.Json.dll" };
            foreach (string name in dlls)
            {
                string file = MainWindow.ExePath + name;
                if (File.Exists(file)) continue;
                // Passing null controls makes HideBar do nothing; refusing or failing to show the
                // dialog skips that library.
                if (ChoiceMsn(null, null, "Choice", "缺少" + name + "，是否下载？") != true) continue;
                try
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // .Result blocks until the whole download finishes, and only then is the
                        // file written.
                        File.WriteAllBytes(file, client.GetByteArrayAsync(Data.UpUrl + name).Result);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(GetErrLog(name, ex));
                }
            }
        }

        //启动时后台更新开机时间
        public static void OnStartup()
        {
            // Runs as a background thread so it never keeps the process alive on exit; its errors
            // are logged.
            Thread t = new Thread(() =>
            {
                try
                {
                    GetCookie.Setuptime();
                }
                catch (Exception ex)
                {
                    WriteLog(GetErrLog("", ex));
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        public static void ExitExe()
        {
            // Ends the process at once with code 0.
            Environment.Exit(0);
        }

        //Unix时间戳（秒）
        public static string GetTimeStamp()
        {
            // Whole seconds since the Unix epoch in UTC, as a decimal string.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }

        //是否为整数
        public static bool IsNumeric(string value)
        {
            // Accepts an optional sign followed by digits only; null, "", " 1" and "1.5" fail, and
            // there is no range check, so very long digit strings pass.
            return value != null && Regex.IsMatch(value, @"^[+-]?[0-9]+$");
        }
        #endregion
    }
}
