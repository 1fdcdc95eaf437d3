/*
 * Lets the user mark up and adjust an image for recognition: draw horizontal, vertical and free
 * straight lines, drag a crop rectangle, rotate, deskew, zoom the preview, undo, and merge the
 * markup back into the source file. The picture is shown as a scaled preview file written into
 * MainWindow.JmOcrFileLs, named from the source file name plus a suffix. The scale used for that
 * preview is kept in percendec, so cropping and saving can convert preview coordinates back to
 * source pixels. Horizontal and vertical lines are WPF Line shapes added to answerCard, while free
 * lines are drawn with GDI+ into the bitmap bt, saved to a layer file and shown through img.
 * SetMouseMove attaches one press handler, one move handler and one release handler to answerCard
 * at a time; the crop handlers live on canvas2 only from CutImage_Click until the crop prompt is
 * answered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Pen = System.Drawing.Pen;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;
using Path = System.IO.Path;

namespace bridatra.User
{
    public partial class PicEdit : Window
    {

        #region 参数
        /// <summary>
        /// Source image path from which every temporary file name below is built; the crop and
        /// crop-undo steps copy files over it.
        /// </summary>
        public string picpath;
        /// <summary>
        /// Point on answerCard where the current line began; all three line modes measure from it.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Drawing layer for free lines, created once at cwh × cwh ARGB pixels; g draws into it,
        /// and undo swaps in a bitmap popped from history, so g must be rebuilt whenever bt is
        /// replaced.
        /// </summary>
        private Bitmap bt;
        /// <summary>
        /// Copy of bt taken when a line starts; every free-line move repaints from it, and the
        /// second mouse release disposes it.
        /// </summary>
        private Bitmap sbt;
        private Graphics g;
        private Pen pen;
        /// <summary>
        /// Endpoints of the free line being drawn, in answerCard coordinates truncated to int.
        /// </summary>
        private int x1;
        private int y1;
        private int x2;
        private int y2;
        /// <summary>
        /// Undo snapshots of bt, one pushed at every line start in any mode; Redo_Click pops one
        /// per call and pushes the replaced bitmap onto now.
        /// </summary>
        private Stack<Bitmap> history;
        private Stack<Bitmap> now;
        /// <summary>
        /// Handler slots filled by the mode buttons just before SetMouseMove: Main is the one to
        /// attach, History and History2 name the other two move handlers so they get detached, and
        /// SetMouseMove clears all three afterwards.
        /// </summary>
        private MouseEventHandler MouseMove_Main;
        private MouseEventHandler MouseMove_History;
        private MouseEventHandler MouseMove_History2;
        /// <summary>
        /// Win32 call returning the current cursor handle as an int; Line_MouseDown and
        /// Line_MouseUp compare it with a fixed value before starting or keeping a line.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetCursor();
        /// <summary>
        /// 获取缩放比例
        /// </summary>
        /// <param name="picname"></param>
        /// <returns></returns>
        private decimal GetTtimes(string picname)
        {
            // Pic.Times fits the picture to CangridWH; the result becomes the shared scale and is
            // shown as a percentage. Callers pass GetTtimes(...) as an argument, so the new scale
            // is stored before the preview is regenerated with it.
            decimal times = Pic.Times(picname, CangridWH, false);
            //记下新的比例，裁剪和保存按它换算
            percendec = times;
            DecimaltoText(percendec);
            return percendec;
        }
        /// <summary>
        /// 设置图片编辑界面大小
        /// </summary>
        /// <param name="picname"></param>
        private void SetGridWH(string picname)
        {
            try
            {
                // Sizes Cangrid to the pixel size of the given file; most callers pass the scaled
                // preview, so the grid follows the preview. Dispose releases the file, which
                // Image.FromFile keeps locked while the Image is alive, so later steps can
                // overwrite it.
                Image imag = Image.FromFile(picname);
                int width = imag.Width;
                int height = imag.Height;
                Cangrid.Width = width;
                Cangrid.Height = height;
                imag.Dispose();
            }
            catch (Exception e)
            {
                Min.ExMsnStr(e.ToString());
                Min.WriteLog(Min.GetErrLog("", e));
            }
        }
        public static string thumbnainame = "_thumbnail.jpg";
        /// <summary>
        /// Target edge length handed to Pic.Times: starts at cwh (1000), is set to cwh × percendec
        /// by zoom and save, and drops by 100 on each Narrow_Click.
        /// </summary>
        int CangridWH = 0;
        int cwh = 1000;
        /// <summary>
        /// Current preview scale, where preview pixels = source pixels × percendec; the plus and
        /// minus buttons change it in steps of 0.1 and GetTtimes replaces it.
        /// </summary>
        decimal percendec = 1.0M;
        List<int> linecount = new List<int>();
        /// <summary>
        /// answerCard.Children.Count recorded each time a line is finished; consecutive entries
        /// bound the children one line added, which Redo_Click removes.
        /// </summary>
        ArrayList lineArray = new ArrayList();
        /// <summary>
        /// Preview shape of the horizontal or vertical line being dragged; it is set to null at
        /// each line start, so the finished line stays on the canvas.
        /// </summary>
        Line line = null;
        Color pencolor = Color.Black;
        /// <summary>
        /// Transparent fill used to clear bt, so the free-line layer stays see-through over the
        /// picture.
        /// </summary>
        Color bgcolor = Color.Transparent;
        int penwidth = 1;
        /// <summary>
        /// Suffix of the saved free-line layer file that img displays.
        /// </summary>
        string XiaXBt = "_XiaXBt.jpg";
        /// <summary>
        /// Press and release counters: the first press or release of a pair starts or keeps
        /// drawing, the second ends it, and each counter then returns to 0.
        /// </summary>
        int iD = 0;
        int iU = 0;
        #endregion
        public PicEdit(string PicPath)
        {
            this.InitializeComponent();
            try
            {
                // The drawing bitmap and its Graphics are fixed at cwh × cwh, whatever the picture
                // size.
                this.CangridWH = cwh;
                this.pen = new Pen(pencolor, (float)penwidth);
                this.bt = new Bitmap(this.CangridWH, this.CangridWH, PixelFormat.Format32bppArgb);
                this.g = Graphics.FromImage(this.bt);
                this.history = new Stack<Bitmap>();
                this.now = new Stack<Bitmap>();
                picedit.Text = Data.jianch + "识别图片编辑器";     
                // The grid is first sized to the source picture, then the first preview is
                // generated at percendec's initial 1.0 and shown in imgjpg.
                SetGridWH(PicPath);
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(PicPath) + thumbnainame;
                Pic.GetSmallsx(PicPath, percendec, pic);
                imgjpg.Source=Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #region 画线条

        /// <summary>
        /// Line mode flags. At most one is ever true, because every mode button and every move
        /// handler clears the other two.
        /// </summary>
        private bool isMouseDown = false;
        bool iSx = false;
        bool iHx = false;
        bool XiaX = false;      
        /// <summary>
        /// Fixed corners for VarRectangle: a 400 × 300 rectangle from (100,100) to (500,400) on
        /// answerCard.
        /// </summary>
        private List<Point> GetPoints()
        {
            List<Point> points = new List<Point> {
                new Point(100,100),
                new Point(100,400),
                new Point(500,100),
                new Point(500,400),
            };
            return points;
        }
        private void HenX__Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Horizontal mode: its move handler goes into the Main slot, and the vertical and
                // free handlers are named for removal before SetMouseMove rewires answerCard.
                iHx = true;
                this.MouseMove_Main = new MouseEventHandler(this.HenX_MouseMove);
                this.MouseMove_History = new MouseEventHandler(this.ShuX_MouseMove);
                this.MouseMove_History2 = new MouseEventHandler(this.XiaX_MouseMove);
                this.SetMouseMove();
                iSx = false;
                XiaX = false;
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void XiaX__Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Free-line mode, wired like the other buttons but with XiaX_MouseMove as the
                // active handler.
                XiaX = true;
                this.MouseMove_Main = new MouseEventHandler(this.XiaX_MouseMove);
                this.MouseMove_History = new MouseEventHandler(this.HenX_MouseMove);
                this.MouseMove_History2 = new MouseEventHandler(this.ShuX_MouseMove);
                this.SetMouseMove();
                iSx = false;
                iHx = false;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void ShuX__Click(object sender, RoutedEventArgs e)
        {
            try
            {
              
                // Vertical mode is enabled only when the window cursor is not SizeNS. With SizeNS
                // the handlers are still rewired, but ShuX_MouseMove draws nothing because iSx is
                // false.
                if (this.Cursor == Cursors.SizeNS)
                {
                    iSx = false;
                }
                else
                {
                    iSx = true;
                }
                this.MouseMove_Main = new MouseEventHandler(this.ShuX_MouseMove);
                this.MouseMove_History = new MouseEventHandler(this.HenX_MouseMove);
                this.MouseMove_History2 = new MouseEventHandler(this.XiaX_MouseMove);
                this.SetMouseMove();
                iHx = false;
                XiaX = false;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        void Line_MouseDown(object sender, MouseEventArgs e)
        {
            // iD counts presses. The first press, if the cursor handle matches, starts a line: it
            // records the start, pushes a copy of bt for undo and keeps sbt as the redraw base.
            // The second press, or any press with another cursor, ends the line: the child count
            // goes into lineArray and iD returns to 0. Trace: press (iD=1) starts, moves draw,
            // press (iD=2) ends and resets.
            this.iD++;
            try
            {
                if (this.iD < 2&&GetCursor()==65539)
                {
                    this.isMouseDown = true;
                    line = null;
                    this.startPoint = e.GetPosition(this.answerCard);
                    // Two separate copies are needed: the history entry may later become bt
                    // itself, while sbt is disposed when the line ends.
                    Bitmap bmp = new Bitmap(bt);
                    history.Push(bmp);
                    sbt = new Bitmap(this.bt);
                }
                else
                {
                    // The count is taken after the line was added: if answerCard held 2 children
                    // and one line was added, 3 is recorded.
                    lineArray.Add(this.answerCard.Children.Count);
                    this.isMouseDown = false;
                    this.iD = 0;
                }
            }
            catch (Exception exp)
            {
                Min.ExMsnStr(exp.ToString());
                Min.WriteLog(Min.GetErrLog("", exp));
            }
        }       
        private void Line_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Works like Line_MouseDown. The first release after a start keeps isMouseDown
                // true, so the line follows the pointer between the two clicks. The second release
                // ends drawing, resets iU and disposes the sbt snapshot, which the next start
                // replaces.
                this.iU++;
                if (iU < 2&&GetCursor()==65539)
                {
                    this.isMouseDown = true;
                }
                else
                {
                    this.isMouseDown = false;
                    this.iU = 0;
                    this.sbt.Dispose();
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void HenX_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.isMouseDown && iHx)
                {
                    // The previous preview line is removed and a new one added on every move, so
                    // only one line follows the pointer. Y2 is pinned to the start, so a start of
                    // (50,80) with the pointer at (200,130) gives a line from (50,80) to (200,80).
                    if (this.line != null) this.answerCard.Children.Remove(this.line);
                    this.line = new Line();
                    this.line.X1 = this.startPoint.X;
                    this.line.Y1 = this.startPoint.Y;
                    this.line.X2 = e.GetPosition(this.answerCard).X;
                    this.line.Y2 = this.startPoint.Y;
                    this.line.Stroke = Brushes.Black;
                    this.line.StrokeThickness = 1;
                    this.line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    this.answerCard.Children.Add(this.line);
                    // Clearing the other flags stops another attached handler from drawing in a
                    // second mode.
                    iSx = false;
                    XiaX = false;
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void XiaX_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.isMouseDown && XiaX)
                {
                    // Each move rebuilds bt from the sbt snapshot plus one line from the start to
                    // the pointer. Earlier positions of the current line vanish, while lines
                    // already in sbt remain; bt is then written to the layer file and reloaded
                    // into img.
                    string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + XiaXBt;
                    this.x1 = (int)this.startPoint.X;
                    this.y1 = (int)startPoint.Y;
                    this.x2 = (int)e.GetPosition(this.answerCard).X;
                    this.y2 = (int)e.GetPosition(this.answerCard).Y;
                    // The clear is needed because DrawImage blends over existing pixels by
                    // default, so without it the previous segment would show through sbt's
                    // transparent areas.
                    this.g.Clear(bgcolor);
                    this.g.DrawImage(sbt, 0, 0);
                    this.g.DrawLine(pen, x1, y1, x2, y2);
                    // img is refreshed from this file, so the save must come before the GetImage
                    // call.
                    this.bt.Save(pic);
                    img.Source = Pic.GetImage(pic);
                    GC.Collect();
                    iSx = false;
                    iHx = false;
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void ShuX_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.isMouseDown && iSx)
                {
                    // Same as HenX_MouseMove with X pinned instead: a start of (50,80) with the
                    // pointer at (200,130) gives a line from (50,80) to (50,130).
                    if (this.line != null) this.answerCard.Children.Remove(this.line);
                    this.line = new Line();
                    this.line.X1 = this.startPoint.X;
                    this.line.Y1 = this.startPoint.Y;
                    this.line.X2 = this.startPoint.X;
                    this.line.Y2 = e.GetPosition(this.answerCard).Y;
                    this.line.Stroke = Brushes.Black;
                    this.line.StrokeThickness = 1;
                    this.line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    this.line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    this.answerCard.Children.Add(this.line);
                    iHx = false;
                    XiaX = false;
                }

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        /// <summary>
        /// _started is true between a crop press and its release, and _downPoint is the press
        /// position; X and Y hold the top-left corner of the latest crop rectangle in preview
        /// coordinates.
        /// </summary>
        private bool _started = false;
        private Point _downPoint;
        private float X;
        private float Y;
        Rect rect;
        Point point;
        private void SetMouseMove()
        {
            try
            {
                // Removing with new delegate instances works because delegates with the same
                // target and method compare equal. Every add here follows a remove of the same
                // handler, so repeated mode changes never stack handlers, and only the chosen move
                // handler stays attached.
                this.answerCard.MouseDown -= new MouseButtonEventHandler(this.Line_MouseDown);
                this.answerCard.MouseUp -= new MouseButtonEventHandler(this.Line_MouseUp);
                this.answerCard.MouseMove -= this.MouseMove_History;
                this.answerCard.MouseMove -= this.MouseMove_History2;
                this.answerCard.MouseMove -= this.MouseMove_Main;
                this.answerCard.MouseDown += new MouseButtonEventHandler(this.Line_MouseDown);
                this.answerCard.MouseMove += this.MouseMove_Main;
                this.answerCard.MouseUp += new MouseButtonEventHandler(this.Line_MouseUp);
                // The slots are cleared, so they only carry meaning between a mode button and this
                // call.
                this.MouseMove_Main = null;
                this.MouseMove_History = null;
                this.MouseMove_History2 = null;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        /// <summary>
        /// 矩形编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaches the crop handlers from answerCard, then lets VarRectangle add a
                // rectangle at the fixed GetPoints corners.
                this.answerCard.MouseDown -= new MouseButtonEventHandler(this.Cut_MouseDown);
                this.answerCard.MouseMove -= new MouseEventHandler(this.Cut_MouseMove);
                this.answerCard.MouseUp -= new MouseButtonEventHandler(this.Cut_MouseUp);
                VarRectangle varRectangle = new VarRectangle(this.answerCard, GetPoints());
                varRectangle.Init();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        /// <summary>
        /// 清空画布
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearCanvas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // VarRectangle.ClearCanvas is applied to answerCard. The free-line layer is then
                // wiped only if its file exists, and g is rebuilt on the cleared bt.
                VarRectangle varRectangle = new VarRectangle(this.answerCard, GetPoints());
                varRectangle.ClearCanvas();
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + XiaXBt;
                if (File.Exists(pic) && bt != null)
                {
                    this.g.Clear(bgcolor);
                    this.bt.Save(pic);
                    this.img.Source = Pic.GetImage(pic);
                    this.g.Dispose();
                    this.g = Graphics.FromImage(this.bt);
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Undoes the last finished line in two parts. Shapes: the last lineArray entry and
                // the one before it bound the children that line added, and with a single entry
                // the lower bound is 2, so children 0 and 1 are never removed. Example: [3,5]
                // removes children 3 and 4 and leaves [3]; [3] alone removes child 2. Bitmap: the
                // newest history snapshot replaces bt. An empty lineArray returns before either
                // part.
                int count = 0;
                if (lineArray.Count > 0)
                {
                    count = 0;
                    // The loop leaves count equal to lineArray.Count; the decrement below turns it
                    // into the index of the last entry.
                    foreach (object linewz in lineArray)
                    {
                        count++;
                    }
                }
                else
                {
                    return;
                }
                if (count > 0)
                {
                    count--;
                }
                else
                {
                    count = 0;
                }
                int wz = 0;
                if (count > 0)
                {
                    wz = (int)lineArray[count - 1];
                }
                else
                {
                    wz = 2;
                }
                // An entry of 2 or less removes nothing and stays in the list.
                if ((int)lineArray[count] > 2)
                {
                    answerCard.Children.RemoveRange(wz, (int)lineArray[count] - wz);
                    lineArray.RemoveAt(count);
                }

                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + XiaXBt;
                // The bitmap step runs only if the layer file exists and a snapshot is left. bt
                // and g are disposed before the swap, and g is rebuilt on the popped bitmap, which
                // later drawing then targets.
                if (File.Exists(pic) && history.Count > 0 && bt != null)
                {
                    Bitmap bmp = new Bitmap(bt);
                    now.Push(bmp);
                    g.Dispose();
                    bt.Dispose();
                    bt = history.Pop();
                    bt.Save(pic);
                    img.Source = Pic.GetImage(pic);
                    g = Graphics.FromImage(bt);
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion
        #region 最大最小化
        private void x_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any answer other than false, including null, saves before closing; only that
                // path deletes the free-line layer file, after Close.
                string Choice = "是否保存后再关闭？";
                bool? hzmb = Min.ChoiceMsn(null, null, "Choice", Choice);
                if (hzmb == false)
                {
                    this.Close();
                    return;
                }
                SaveImg_Click(sender, e);
                this.Close();            
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + XiaXBt;
                Pic.DeleteFile(pic);
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void WindowMin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void WindowMax_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
            }
            catch (Exception ex)
            {
            }
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left button held, hence the check; any exception is ignored.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region 保存图片

        private void SaveImg_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the target size from the current scale, e.g. 1000 × 0.8 = 800.
            CangridWH = Convert.ToInt32(cwh * percendec);          
            try
            {
                // Flow: render the overlays to the _sx file, then merge it into the source with
                // Pic.CombinImage at the preview scale. Next clear the overlays, regenerate the
                // _rvt preview, resize the grid to it, and show the picture again, since SaveImg
                // hid it.
                string path = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_sx.jpg";
                SaveImg(path);        
                Pic.CombinImage(picpath, path, percendec);
                ClearCanvas_Click(sender, e);               
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_rvt.jpg";
                string or = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_or.jpg";
                imgjpg.Visibility = Visibility.Visible;
                Pic.GetSmallsx(picpath, percendec, pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void SaveImg(string path)
        {
            // The picture is hidden first so it is left out of the render below; SaveImg_Click
            // makes it visible again.
            imgjpg.Visibility = Visibility.Hidden;
            try
            {
                using FileStream fs = new FileStream(path, FileMode.Create);
                // The render size is answerCard's laid-out size truncated to whole pixels, in
                // premultiplied 32-bit BGRA; the frame is written with the TIFF encoder into the
                // stream created above.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)this.answerCard.ActualWidth, (int)this.answerCard.ActualHeight, 0, 0, PixelFormats.Pbgra32);
                rtb.Render(answerCard);
                BitmapEncoder encoder = new TiffBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                encoder.Save(fs);
                fs.Close();
                fs.Dispose();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion
        #region 旋转

        private void RevPicUD_Click(object sender, EventArgs e)
        {
            try
            {
                // The rotation buttons share one flow: Pic.RotateImg gets the source path, the
                // angle and the _or path, then the preview and grid are rebuilt. GetTtimes runs as
                // an argument, so the new scale is stored and shown before Pic.GetSmallsx draws
                // the preview.
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_rvt.jpg";
                string or = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_or.jpg";
                Pic.RotateImg(picpath, 180, or);
                Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void RevPicLR_Click(object sender, EventArgs e)
        {
            try
            {
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_rvt.jpg";
                string or = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_or.jpg";
                // 270 here, against 180 for RevPicUD_Click and 90 for RotateImg_Click.
                Pic.RotateImg(picpath, 270, or);               
                Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

        private void RotateImg_Click(object sender, EventArgs e)
        {
            try
            {
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_rvt.jpg";
                string or = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_or.jpg";
                Pic.RotateImg(picpath, 90, or);
                Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void AngleMouse(object sender, EventArgs e)
        {
            try
            {
                // Opens pop1, where OKAngle_Click applies a typed angle and NotAngle_Click closes
                // it.
                pop1.IsOpen = true;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void OKAngle_Click(object sender, EventArgs e)
        {
            try
            {
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_rvt.jpg";
                string or = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_or.jpg";
                // Both boxes empty, both below 1, or both above 0 are rejected. A left angle is
                // passed negated and a right angle as typed: left 15 gives -15, right 15 gives 15.
                // A left value of 0.5 with a right of 20 counts as both set and is rejected.
                // Non-numeric text makes Convert.ToSingle throw, and the catch reports it.
                if (anglel.Text == "" && angler.Text == "")
                {
                    Min.InfoMsn("旋转角度不能为空！");
                    return;
                }
                float angler1 = 0;
                float anglel1 = 0;
                if (anglel.Text != "")
                    anglel1 = Convert.ToSingle(anglel.Text);
                if (angler.Text != "")
                    angler1 = Convert.ToSingle(angler.Text);
                if (anglel1 < 1 && angler1 < 1)
                {
                    Min.InfoMsn("旋转角度不能小于1！");
                    return;
                }

                if (anglel1 > 0 && angler1 > 0)
                {
                    Min.InfoMsn("左右不能同时旋转！");
                    anglel.Text = "";
                    angler.Text = "";
                    return;
                }
                // Each applied branch clears the box it did not use.
                if (anglel1 > 0 && angler1 < 1)
                {
                    angler.Text = "";
                    Pic.RotateImg(picpath, -anglel1, or);
                }
                if (angler1 > 0 && anglel1 < 1)
                {
                    anglel.Text = "";
                    Pic.RotateImg(picpath, angler1, or);
                }
                Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                pop1.IsOpen = false;
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void NotAngle_Click(object sender, EventArgs e)
        {
            try
            {
                pop1.IsOpen = false;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void Deskew_Click(object sender, EventArgs e)
        {
            try
            {
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_rvt.jpg";
                string or = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + "_or.jpg";
                // Same flow as the rotation buttons, with Pic.Deskew instead of RotateImg; the
                // grid is not resized here.
                Pic.Deskew(picpath, or);
                Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void Narrow_Click(object sender, EventArgs e)
        {
            try
            {
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + thumbnainame;
                // CangridWH shrinks by 100 before the check, so it stays reduced even when
                // Pic.MssMaxWh returns false and the preview is left unchanged. Example: 1000
                // becomes 900, and GetTtimes then fits the picture to 900.
                CangridWH -= 100;
                bool pdCgh = Pic.MssMaxWh(pic, 600, false, true);
                if (!pdCgh)
                {
                    return;
                }
                Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void Enlarge_Click(object sender, EventArgs e)
        {
            string perc = "";
            try
            {
                // The typed percentage is converted by Pic.PerctangleToDecimal; if that throws,
                // percendec keeps its old value and the catch reports the error.
                perc = percentage.Text;
                percendec = Pic.PerctangleToDecimal(perc);
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + thumbnainame;
                CangridWH = Convert.ToInt32(cwh * percendec);
                Pic.GetSmallsx(picpath, percendec, pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void EnlargeJia_Click(object sender, EventArgs e)
        {
            // Steps up by 0.1 and refuses any result above 1: 0.9 → 1.0 is allowed and 1.0 → 1.1
            // is not. A scale of 0.73 from GetTtimes stops at 0.93.
            decimal perctan = percendec + 0.1M;
            if(perctan>1)
            {
                return;
            }
            try
            {
                percendec = perctan;
                DecimaltoText(percendec);
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + thumbnainame;
                CangridWH = Convert.ToInt32(cwh * percendec);
                Pic.GetSmallsx(picpath, percendec, pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void EnlargeJian_Click(object sender, EventArgs e)
        {
            // Steps down by 0.1 and refuses results at or below 0.1, so 0.2 is the lowest tenth
            // reachable: 0.3 → 0.2 works and 0.2 → 0.1 does not.
            decimal perctan = percendec - 0.1M;
            if (perctan <= 0.1M)
            {
                return;
            }
            try
            {
                percendec = perctan;
                DecimaltoText(percendec);
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + thumbnainame;
                CangridWH = Convert.ToInt32(cwh * percendec);
                Pic.GetSmallsx(picpath, percendec, pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void DecimaltoText(decimal v)
        {
            try
            {
                // Convert.ToInt32 rounds halves to even: 0.725 gives 72.5 and shows 72%, while
                // 0.735 gives 73.5 and shows 74%.
                decimal x = (v * 100);
                int y = Convert.ToInt32(x);
                string perc = y.ToString();
                percentage.Text = perc + "%";
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        #endregion
        #region 裁剪

        /// <summary>
        /// True from CutImage_Click until the next crop release; it makes the crop rectangle
        /// visible while dragging and makes the release ask whether to crop.
        /// </summary>
        bool rectup = false;
        /// <summary>
        /// Suffix of the backup copy of the source taken before each crop, which RedoCut_Click
        /// restores.
        /// </summary>
        string cutimg = "_Cutimg_or.jpg";
        private void CutImage_Click(object sender, EventArgs e)
        {
            try
            {
                iHx = false;
                iSx = false;
                XiaX = false;
                // Every click adds the handlers to canvas2; the release that answers the crop
                // prompt removes them.
                rectup = true;
                canvas2.MouseDown += new MouseButtonEventHandler(Cut_MouseDown);
                canvas2.MouseMove += new MouseEventHandler(Cut_MouseMove);
                canvas2.MouseUp += new MouseButtonEventHandler(Cut_MouseUp);
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        } 
        private void RedoCut_Click(object sender, EventArgs e)
        {
            string cutimgpath = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + cutimg;
            try
            {
                // Copies the pre-crop backup back over the source and rebuilds the preview with a
                // freshly fitted scale; without a backup nothing happens.
                if (File.Exists(cutimgpath) && cutimgpath.Contains(Path.GetFileName(picpath)))
                {
                    Pic.CopyFile(cutimgpath, picpath, true);
                    string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + thumbnainame;
                    Pic.GetSmallsx(picpath, GetTtimes(picpath), pic);
                    SetGridWH(pic);
                    imgjpg.Source = Pic.GetImage(pic);
                    GC.SuppressFinalize(imgjpg.Source);
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void CutImageOk()
        {
            try
            {
                string cutimgpath = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + cutimg;
                // The source is backed up before cutting. Rectangle values are in preview pixels
                // and are divided by percendec to get source pixels: at 0.5, X = 100 and width 150
                // become 200 and 300, and the sizes are truncated to int. Pic.CutImage returns the
                // cut file's path, and that file is copied over the source.
                Pic.CopyFile(picpath, cutimgpath, true);
                float times = (float)percendec;
                string cf = Pic.CutImage(picpath, X / times, Y / times, (int)(rectangle.Width / times), (int)(rectangle.Height / times));               
                Pic.CopyFile(cf, picpath, true);
                string pic = MainWindow.JmOcrFileLs + Path.GetFileName(picpath) + thumbnainame;
                // The preview keeps the current percendec, the same scale the conversion above
                // used.
                Pic.GetSmallsx(picpath, percendec, pic);
                SetGridWH(pic);
                imgjpg.Source = Pic.GetImage(pic);
                GC.SuppressFinalize(imgjpg.Source);
                GC.Collect();
                rectangle.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void CutImageNot()
        {
            rectangle.Visibility = Visibility.Hidden;           
        }
        private void Cut_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any answer other than false, including null, performs the crop. Both outcomes
                // detach the canvas2 handlers and clear rectup, so another crop needs
                // CutImage_Click again.
                _started = false;              
                if (rectup)
                {
                    string Choice = "是否裁切？";
                    bool? hzmb = Min.ChoiceMsn(null, null, "Choice", Choice);
                    if (hzmb == false)
                    {
                        CutImageNot();
                        rectangle.Visibility = Visibility.Hidden;
                        rectup = false;
                        canvas2.MouseDown -= new MouseButtonEventHandler(Cut_MouseDown);
                        canvas2.MouseMove -= new MouseEventHandler(Cut_MouseMove);
                        canvas2.MouseUp -= new MouseButtonEventHandler(Cut_MouseUp);
                        return;
                    }
                    CutImageOk();
                    rectup = false;
                    canvas2.MouseDown -= new MouseButtonEventHandler(Cut_MouseDown);
                    canvas2.MouseMove -= new MouseEventHandler(Cut_MouseMove);
                    canvas2.MouseUp -= new MouseButtonEventHandler(Cut_MouseUp);
                }
                rectup = false;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void Cut_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Rect normalizes the two corners, so dragging up or left still gives a positive
                // size: a press at (300,200) with the pointer at (100,50) gives left 100, top 50,
                // width 200, height 150. The overlay is placed through its Margin.
                if (_started)
                {
                    if (rectup)
                    {
                        rectangle.Visibility = Visibility.Visible;
                    }
                    point = e.GetPosition(this.answerCard);
                    rect = new Rect(_downPoint, point);
                    rectangle.Margin = new Thickness(rect.Left, rect.Top, 0, 0);
                    rectangle.Width = rect.Width;
                    rectangle.Height = rect.Height;
                    int wi = Convert.ToInt32(rect.Width);
                    int he = Convert.ToInt32(rect.Height);
                    X = (float)rect.X;
                    Y = (float)rect.Y;
                }

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }
        private void Cut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The press is measured relative to answerCard, the same space used for lines and
                // for the crop conversion.
                _started = true;
                _downPoint = e.GetPosition(this.answerCard);
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));              
            }


        }


        #endregion
    }
}
