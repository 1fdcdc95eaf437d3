/*
 * Static helpers for files and images. The file and folder methods log failures through Min and
 * report success as true/false or 1/0. The GDI+ routines scale, rotate, deskew, crop and overlay
 * pictures and write the result as JPEG. They load pictures through OpenBitmap so the source file
 * is released before it is overwritten in place. Document conversion goes through a temporary PDF:
 * DocToImg writes paragraph text with TextToPdf, PptToImg exports with Aspose.Slides, then both
 * hand the PDF to PdfToImg for numbered per-page JPEGs and delete it. Most methods catch and log
 * exceptions and return a fallback such as null, "", 1 or the default face path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NPOI.XWPF.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Image = System.Drawing.Image;

namespace bridatra.User
{
    /// <summary>
    /// 图片与文件处理
    /// </summary>
    class Pic
    {
        #region 文件

        //创建文件夹，已存在或创建成功返回true
        public static bool CreateFolder(string path)
        {
            try
            {
                // Directory.CreateDirectory also builds missing parent folders, so a deep path
                // needs one call. An existing folder gives true without touching it, and any
                // failure (bad path, no permission) is logged and gives false.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                return false;
            }
        }

        //删除文件：1删除成功，0失败或文件不存在
        public static int DeleteFile(string file)
        {
            // 0 covers both a missing file and a failed delete, so a second delete of the same
            // path returns 0.
            if (!File.Exists(file))
            {
                return 0;
            }
            try
            {
                File.Delete(file);
                return 1;
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                return 0;
            }
        }

        //复制文件：1成功，0失败或源文件不存在
        public static int CopyFile(string source, string target, bool overwrite)
        {
            if (!File.Exists(source))
            {
                return 0;
            }
            try
            {
                // The target's folder is created first so a copy into a new subfolder works. With
                // overwrite false, an existing target makes File.Copy throw, which ends as 0.
                string dir = Path.GetDirectoryName(target);
                if (!string.IsNullOrEmpty(dir))
                {
                    CreateFolder(dir);
                }
                File.Copy(source, target, overwrite);
                return 1;
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                return 0;
            }
        }

        //删除文件夹及其内容
        public static void DeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // The recursive flag removes all contents. A missing folder is a no-op.
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //删除图片编辑器的缓存文件，保留文件夹
        public static void DelJpgCache()
        {
            try
            {
                if (Directory.Exists(MainWindow.JmOcrFileLs))
                {
                    // Only files directly in the folder are removed; subfolders and the folder
                    // itself stay. DeleteFile catches its own errors, so one locked file is logged
                    // and the loop goes on.
                    foreach (string file in Directory.GetFiles(MainWindow.JmOcrFileLs))
                    {
                        DeleteFile(file);
                    }
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //识别全部开始时：清空本批结果列表和合并临时文件夹
        public static void DelOcrOkFile()
        {
            try
            {
                // Clears the cached list of this batch's result files. The merge folder is then
                // deleted and recreated, in that order, so it exists and is empty for the new
                // batch.
                Cache.Delkey("ocrfilenameList");
                string ls = Data.HbFileLShi();
                DeleteFolder(ls);
                CreateFolder(ls);
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        #endregion

        #region 图片

        //读取图片，不锁定文件
        public static BitmapImage GetImage(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                BitmapImage bi = new BitmapImage();
                // FileShare.ReadWrite lets this open a file that other code still holds open for
                // writing.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    bi.BeginInit();
                    // OnLoad decodes the whole stream inside EndInit, so the stream can be closed
                    // right after and the file stays unlocked.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = fs;
                    bi.EndInit();
                }
                // A frozen image is read-only and can be used from threads other than the one that
                // created it.
                bi.Freeze();
                return bi;
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                return null;
            }
        }

        //打开图片为内存中的位图，随即释放文件
        private static Bitmap OpenBitmap(string path)
        {
            // Image.FromFile keeps the file locked while the image lives. Copying it into a new
            // Bitmap and disposing the original frees the file, so callers can save back over the
            // same path.
            using (Image img = Image.FromFile(path))
            {
                return new Bitmap(img);
            }
        }

        //按比例缩放保存为JPEG
        public static void GetSmallsx(string source, decimal times, string target)
        {
            try
            {
                using (Bitmap bmp = OpenBitmap(source))
                {
                    // For example, 4000×3000 at times 0.25 gives 1000×750. decimal Math.Round
                    // rounds halves to even (2.5 becomes 2), and Max keeps each side at least 1
                    // pixel.
                    int w = Math.Max(1, (int)Math.Round(bmp.Width * times));
                    int h = Math.Max(1, (int)Math.Round(bmp.Height * times));
                    using (Bitmap small = new Bitmap(w, h))
                    using (Graphics g = Graphics.FromImage(small))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(bmp, 0, 0, w, h);
                        //启动时临时文件夹已被清空
                        CreateFolder(Path.GetDirectoryName(target));
                        // The output is JPEG whatever the target's extension.
                        small.Save(target, ImageFormat.Jpeg);
                    }
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //缩放比例：wh / 长边（ismin时为短边），不大于1
        public static decimal Times(string picname, int wh, bool ismin)
        {
            try
            {
                using (Image img = Image.FromFile(picname))
                {
                    // ismin picks the short side, otherwise the long side.
                    int side = ismin ? Math.Min(img.Width, img.Height) : Math.Max(img.Width, img.Height);
                    // For example, 4000×3000 with wh 1000 gives 0.25 on the long side or 0.333… on
                    // the short side; an 800-pixel side gives 1.25, capped to 1, so images are
                    // never enlarged.
                    return Math.Min(1M, (decimal)wh / side);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                // 1 on failure means callers simply skip scaling.
                return 1M;
            }
        }

        //顺时针旋转angle度，原图先备份到orpath
        public static void RotateImg(string picpath, float angle, string orpath)
        {
            try
            {
                // The backup overwrites any earlier one at orpath. If the copy fails it returns 0
                // and the rotation still proceeds.
                CopyFile(picpath, orpath, true);
                Bitmap bmp = OpenBitmap(picpath);
                // Normalises into 0..360, so -90 becomes 270 and 450 becomes 90.
                float a = ((angle % 360) + 360) % 360;
                // Exact quarter turns use RotateFlip, which swaps width and height with no
                // resampling. Any other value, such as 89.9, takes the drawing path below.
                if (a == 90 || a == 180 || a == 270)
                {
                    bmp.RotateFlip(a == 90 ? RotateFlipType.Rotate90FlipNone : a == 180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
                }
                else if (a != 0)
                {
                    //任意角度：画在放大的白底上
                    double rad = a * Math.PI / 180;
                    double cos = Math.Abs(Math.Cos(rad));
                    double sin = Math.Abs(Math.Sin(rad));
                    // The canvas is the bounding box of the turned image. For example, 100×50 at
                    // 30° gives 86.6+25 → 112 wide and 50+43.3 → 94 high.
                    int w = (int)Math.Ceiling(bmp.Width * cos + bmp.Height * sin);
                    int h = (int)Math.Ceiling(bmp.Width * sin + bmp.Height * cos);
                    Bitmap rot = new Bitmap(w, h);
                    using (Graphics g = Graphics.FromImage(rot))
                    {
                        // The corners the turned image does not cover stay white.
                        g.Clear(Color.White);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        // Moves the origin to the canvas centre and rotates there, then shifts
                        // back by half the source size so both centres coincide. With y pointing
                        // down, a positive angle turns clockwise.
                        g.TranslateTransform(w / 2f, h / 2f);
                        g.RotateTransform(a);
                        g.TranslateTransform(-bmp.Width / 2f, -bmp.Height / 2f);
                        g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
                    }
                    bmp.Dispose();
                    bmp = rot;
                }
                // The result is written as JPEG over the original path, whatever its former
                // format.
                bmp.Save(picpath, ImageFormat.Jpeg);
                bmp.Dispose();
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //纠偏：在缩小的灰度图上试 -10..10 度（步长0.5），取行投影方差最大的角度
        public static void Deskew(string picpath, string orpath)
        {
            try
            {
                List<int> xs = new List<int>();
                List<int> ys = new List<int>();
                int w, h;
                using (Bitmap bmp = OpenBitmap(picpath))
                {
                    // Caps the longest side at 800 for speed. 4000×3000 gives k 0.2 and 800×600;
                    // smaller images keep their size.
                    double k = Math.Min(1.0, 800.0 / Math.Max(bmp.Width, bmp.Height));
                    w = Math.Max(1, (int)(bmp.Width * k));
                    h = Math.Max(1, (int)(bmp.Height * k));
                    // 24bpp gives three bytes per pixel in B, G, R order, which the index below
                    // relies on.
                    using (Bitmap small = new Bitmap(w, h, PixelFormat.Format24bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(small))
                        {
                            g.DrawImage(bmp, 0, 0, w, h);
                        }
                        BitmapData bd = small.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                        // Stride can include row padding, so the whole locked buffer is copied and
                        // rows are addressed by stride, not by width×3.
                        byte[] px = new byte[bd.Stride * h];
                        Marshal.Copy(bd.Scan0, px, 0, px.Length);
                        small.UnlockBits(bd);
                        //记录深色像素
                        for (int y = 0; y < h; y++)
                        {
                            for (int x = 0; x < w; x++)
                            {
                                int i = y * bd.Stride + x * 3;
                                // A pixel whose channel average is below 128 counts as dark; only
                                // these take part in the search.
                                if ((px[i] + px[i + 1] + px[i + 2]) / 3 < 128)
                                {
                                    xs.Add(x);
                                    ys.Add(y);
                                }
                            }
                        }
                    }
                }
                double best = 0;
                double bestScore = -1;
                // Tries 41 angles. 0.5 is exact in binary, so the loop reaches 10 exactly.
                for (double angle = -10; angle <= 10; angle += 0.5)
                {
                    double rad = angle * Math.PI / 180;
                    double cos = Math.Cos(rad);
                    double sin = Math.Sin(rad);
                    long[] rows = new long[w + h + 1];
                    for (int i = 0; i < xs.Count; i++)
                    {
                        // Each dark pixel's row coordinate in a frame turned by the angle, shifted
                        // by w so that negative values land in the array.
                        rows[(int)(ys[i] * cos - xs[i] * sin) + w]++;
                    }
                    //行数固定，平方和最大即方差最大
                    double score = 0;
                    foreach (long r in rows)
                    {
                        // When text lines line up with rows, pixels bunch into few bins and the
                        // squares grow. Ten pixels in one row score 100; spread over ten rows they
                        // score 10.
                        score += (double)r * r;
                    }
                    // Strict > keeps the first angle found on a tie, so the most negative of the
                    // tied angles wins.
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = angle;
                    }
                }
                if (best != 0)
                {
                    // Rotates by the opposite angle to undo the skew. A result of 0 leaves the
                    // file untouched and makes no backup.
                    RotateImg(picpath, (float)-best, orpath);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //裁切矩形区域（限于图片内），返回新JPEG文件路径
        public static string CutImage(string picpath, float x, float y, int width, int height)
        {
            try
            {
                // The name is built by plain concatenation, so the folder string must end with a
                // separator. The suffix follows the full file name: a.png becomes a.png_cut.jpg.
                string cut = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_cut.jpg";
                using (Bitmap bmp = OpenBitmap(picpath))
                {
                    // Clamps the request to the image. On a 100×100 image, (80,80,50,50) becomes
                    // (80,80,20,20); a request fully outside gives an empty rectangle, Clone
                    // throws, and the method returns "".
                    Rectangle rect = Rectangle.Intersect(new Rectangle((int)x, (int)y, width, height), new Rectangle(0, 0, bmp.Width, bmp.Height));
                    using (Bitmap part = bmp.Clone(rect, bmp.PixelFormat))
                    {
                        part.Save(cut, ImageFormat.Jpeg);
                    }
                }
                return cut;
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
                return "";
            }
        }

        //把画布图层（缩略图比例）按1/times放大后画到原图上
        public static void CombinImage(string picpath, string overlay, decimal times)
        {
            try
            {
                using (Bitmap bmp = OpenBitmap(picpath))
                using (Bitmap ov = OpenBitmap(overlay))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // The overlay is drawn from the top-left corner, scaled up by 1/times:
                        // 1000×750 at times 0.25 covers 4000×3000. A times of 0 throws and is
                        // logged.
                        g.DrawImage(ov, 0, 0, (float)(ov.Width / times), (float)(ov.Height / times));
                    }
                    bmp.Save(picpath, ImageFormat.Jpeg);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //长边（ismax）或短边大于wh返回true
        public static bool MssMaxWh(string picpath, int wh, bool ismsn, bool ismax)
        {
            try
            {
                int side;
                using (Image img = Image.FromFile(picpath))
                {
                    // ismax compares the long side, otherwise the short side.
                    side = ismax ? Math.Max(img.Width, img.Height) : Math.Min(img.Width, img.Height);
                }
                // A side exactly equal to wh counts as not larger. The message appears only when
                // ismsn is set, and an unreadable file gives false with no message.
                if (side > wh)
                {
                    return true;
                }
                if (ismsn)
                {
                    Min.InfoMsn("图片已是最小尺寸！");
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            return false;
        }

        //"80%" -> 0.8；无法识别或超出0.1..1时为1
        public static decimal PerctangleToDecimal(string perc)
        {
            decimal d;
            // Null becomes "", surrounding spaces and the trailing % are removed, and the
            // invariant culture fixes "." as the decimal point.
            if (decimal.TryParse((perc ?? "").Trim().TrimEnd('%'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                // "80%" gives 0.8. "5%" (0.05), "150%" (1.5) and a bare "0.8" (0.008) all fall
                // outside 0.1..1 and give 1.
                d = d / 100;
                if (d >= 0.1M && d <= 1M)
                {
                    return d;
                }
            }
            return 1M;
        }

        //PDF页图片名 "<name>_p<n>.jpg" 返回n，否则0
        public static int FilePage(string picname)
        {
            // The pattern is anchored to the end and ignores case: "book.pdf_p3.JPG" gives 3,
            // "a_p3.png" gives 0, and a digit run too long for int fails TryParse and also gives
            // 0.
            Match m = Regex.Match(picname ?? "", @"_p(\d+)\.jpg$", RegexOptions.IgnoreCase);
            int page;
            return m.Success && int.TryParse(m.Groups[1].Value, out page) ? page : 0;
        }

        //用户头像：能打开的图片（非PNG时另存为PNG），否则默认头像
        public static string FaceToPng(string facefile)
        {
            try
            {
                if (File.Exists(facefile))
                {
                    bool png;
                    Bitmap bmp;
                    using (Image img = Image.FromFile(facefile))
                    {
                        // The format is read before the copy, since the original is disposed when
                        // the using block ends.
                        png = img.RawFormat.Equals(ImageFormat.Png);
                        bmp = new Bitmap(img);
                    }
                    if (!png)
                    {
                        // Re-encoded under the same name, so the extension does not change; the
                        // copy lets the locked original be overwritten.
                        bmp.Save(facefile, ImageFormat.Png);
                    }
                    bmp.Dispose();
                    return facefile;
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            // Used when the file is missing or cannot be opened as an image.
            return MainWindow.ExePath + "face.png";
        }

        #endregion

        #region 转图

        //PDF每页转为JPEG：outname_p1.jpg、outname_p2.jpg...
        public static void PdfToImg(string pdf, string outname, ProgressBar pb, TextBlock tb, string huixiu)
        {
            try
            {
                using (FileStream fs = File.OpenRead(pdf))
                {
                    int count = PDFtoImage.Conversion.GetPageCount(fs, true);
                    for (int i = 0; i < count; i++)
                    {
                        int n = i + 1;
                        // Invoke runs on the UI thread and waits, so a worker thread can update
                        // the controls one page at a time; null controls are skipped.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (tb != null)
                            {
                                tb.Visibility = Visibility.Visible;
                                tb.Text = "正在处理第" + n + "页...";
                            }
                            if (pb != null)
                            {
                                pb.Visibility = Visibility.Visible;
                                pb.Maximum = count;
                                pb.Value = n;
                            }
                        });
                        // Rewinds the shared stream so each conversion reads the PDF from its
                        // start.
                        fs.Position = 0;
                        // Names count from 1 while the library indexes from 0: i = 0 writes
                        // outname_p1.jpg, which FilePage reads back as page 1.
                        PDFtoImage.Conversion.SaveJpeg(outname + "_p" + n + ".jpg", fs, i, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        //Word转图：.docx 段落文字写成临时PDF再转图；.doc 请用户另存
        public static void DocToImg(string doc, string outname, ProgressBar pb, TextBlock tb, string huixiu)
        {
            // The extension check is case-insensitive, so ".DOC" is also refused, with a message
            // and no output.
            if (Path.GetExtension(doc).ToLower() == ".doc")
            {
                Min.NotVipMsn(pb, tb, "请将.doc另存为.docx后再转换！");
                return;
            }
            string pdf = outname + ".pdf";
            try
            {
                List<string> lines = new List<string>();
                using (FileStream fs = File.OpenRead(doc))
                {
                    XWPFDocument word = new XWPFDocument(fs);
                    foreach (XWPFParagraph p in word.Paragraphs)
                    {
                        // Only paragraph text is kept; tables and pictures do not reach the PDF.
                        lines.Add(p.Text);
                    }
                }
                // A single group, so the document flows across pages without forced breaks.
                TextToPdf(new List<List<string>> { lines }, pdf, false);
                PdfToImg(pdf, outname, pb, tb, huixiu);
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            // The temporary PDF is removed after both success and failure.
            DeleteFile(pdf);
        }

        //幻灯片转图：经 Aspose.Slides（替代品）存为临时PDF再转图
        public static void PptToImg(string ppt, string outname, ProgressBar pb, TextBlock tb, string huixiu)
        {
            string pdf = outname + ".pdf";
            try
            {
                new Aspose.Slides.Presentation(ppt).Save(pdf, Aspose.Slides.Export.SaveFormat.Pdf);
                PdfToImg(pdf, outname, pb, tb, huixiu);
            }
            catch (NotSupportedException ex)
            {
                // This exception's message is shown to the user; every other error is only logged.
                Min.NotVipMsn(pb, tb, ex.Message);
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
            DeleteFile(pdf);
        }

        //文字写成PDF：每组文字起一页（landscape为横向），写满续页
        internal static void TextToPdf(List<List<string>> pages, string pdf, bool landscape)
        {
            // The resolver is installed once per process and later calls reuse it.
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new CjkFont();
            }
            // CjkFont answers any family name, so "CJK" only has to match its face name.
            XFont font = new XFont("CJK", 12, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
            // 595×842 points is A4 portrait; landscape swaps the two.
            double pw = landscape ? 842 : 595;
            double ph = landscape ? 595 : 842;
            // Leaves 495 points of text width in portrait and 742 in landscape.
            double margin = 50;
            using (PdfDocument document = new PdfDocument())
            {
                //新页
                Func<XGraphics> newPage = () =>
                {
                    PdfPage page = document.AddPage();
                    page.Width = XUnit.FromPoint(pw);
                    page.Height = XUnit.FromPoint(ph);
                    return XGraphics.FromPdfPage(page);
                };
                foreach (List<string> lines in pages)
                {
                    // Each group starts a new page even when the previous page has room.
                    XGraphics gfx = newPage();
                    double y = margin;
                    foreach (string line in lines)
                    {
                        //按页宽折行，段内换行符也换行
                        string cur = "";
                        // The appended "\n" flushes the last piece of each line; newlines inside a
                        // line also break it.
                        foreach (char c in (line ?? "") + "\n")
                        {
                            // A line is emitted at a newline or when the next character would pass
                            // the text width. "ab\ncd" draws "ab", then "cd" on the next line.
                            if (c == '\n' || gfx.MeasureString(cur + c, font).Width > pw - 2 * margin)
                            {
                                // The page test runs before drawing, so a line that would start
                                // below the bottom margin moves to a fresh page.
                                if (y > ph - margin)
                                {
                                    gfx.Dispose();
                                    gfx = newPage();
                                    y = margin;
                                }
                                // An empty piece is not drawn but still advances 18 points, so
                                // empty paragraphs leave a blank line.
                                if (cur != "")
                                {
                                    gfx.DrawString(cur, font, XBrushes.Black, margin, y, XStringFormats.TopLeft);
                                }
                                y += 18;
                                // The character that overflowed starts the next line rather than
                                // being lost.
                                cur = c == '\n' ? "" : c.ToString();
                            }
                            else
                            {
                                cur += c;
                            }
                        }
                    }
                    // Graphics are released before Save writes the document.
                    gfx.Dispose();
                }
                document.Save(pdf);
            }
        }

        //PDFsharp 字体：系统字体目录中的中文字体（不支持.ttc，取.ttf）
        class CjkFont : IFontResolver
        {
            /// <summary>
            /// Every family, bold or italic request maps to the single face "CJK".
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo("CJK");
            }

            public byte[] GetFont(string faceName)
            {
                string dir = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                // Returns the first of these that exists in the system font folder, in this order.
                foreach (string f in new[] { "simhei.ttf", "Deng.ttf", "arial.ttf" })
                {
                    if (File.Exists(Path.Combine(dir, f)))
                    {
                        return File.ReadAllBytes(Path.Combine(dir, f));
                    }
                }
                // null when none of the three is present.
                return null;
            }
        }

        #endregion
    }
}
