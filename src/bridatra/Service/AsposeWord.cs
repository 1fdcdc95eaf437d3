/*
 * Turns PDF text into a .docx and merges one batch's PDF or Word results into a single file.
 * PdfToDocx reads each page with PdfPig, writes each extracted line as its own paragraph with a
 * page break between pages, and reports progress through a callback; PDF2Doc wraps it to move that
 * progress onto the UI thread and then opens the result. PdfHb and DocxLxHb both take their inputs
 * from HbFiles, which filters the cached "ocrfilenameList" by extension and existence. They
 * concatenate pages with PdfSharp or body elements with NPOI, and they log failures through
 * Min.WriteLog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using bridatra.User;
using NPOI.XWPF.UserModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace bridatra.Service
{
    /// <summary>
    /// PDF转Word与识别结果合并
    /// </summary>
    class AsposeWord
    {
        //PDF转Word（文字），保存在PDF旁边
        public static void PDF2Doc(string pdf, ProgressBar pb, TextBlock tb)
        {
            // ChangeExtension replaces only the last extension, so "d\\scan.pdf" becomes
            // "d\\scan.docx"; an existing file of that name is overwritten by File.Create in
            // PdfToDocx.
            string docx = Path.ChangeExtension(pdf, ".docx");
            PdfToDocx(pdf, docx, (i, count) =>
            {
                // The callback runs on the conversion thread, so controls are touched only through
                // Dispatcher.Invoke, which waits until the update is done. Page 3 of 8 gives
                // 3*100/8 = 37 by integer division.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    pb.Value = i * 100 / count;
                    tb.Text = "正在转换，已完成：" + i + "/" + count + "页";
                });
            });
            // PdfToDocx returns only after the file is written, so the opened document is
            // complete; exceptions from the conversion are not caught here and reach the caller.
            Min.ProcessStart(docx);
        }

        //PDF每页文字按行写入docx，页间分页
        internal static void PdfToDocx(string pdf, string docx, Action<int, int> progress)
        {
            // The whole document is built in memory and nothing touches disk until the end, so a
            // failure while reading pages leaves no .docx behind.
            XWPFDocument doc = new XWPFDocument();
            using (UglyToad.PdfPig.PdfDocument pdfdoc = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                // The page count is read once as the progress denominator; a PDF with zero pages
                // never enters the loop, never calls progress, and yields an empty .docx.
                int count = pdfdoc.NumberOfPages;
                int i = 0;
                foreach (UglyToad.PdfPig.Content.Page page in pdfdoc.GetPages())
                {
                    i++;
                    // A break goes in only before the second and later pages, so the output never
                    // starts with a blank page.
                    if (i > 1)
                    {
                        doc.CreateParagraph().CreateRun().AddBreak(BreakType.PAGE);
                    }
                    string text = ContentOrderTextExtractor.GetText(page);
                    // Removing '\r' first makes CRLF and LF text split the same way; blank lines
                    // become empty paragraphs.
                    foreach (string line in text.Replace("\r", "").Split('\n'))
                    {
                        doc.CreateParagraph().CreateRun().SetText(line);
                    }
                    // Progress is reported after the page's text has been appended.
                    progress(i, count);
                }
            }
            using (FileStream fs = File.Create(docx))
            {
                doc.Write(fs);
            }
        }

        //合并本批识别出的PDF
        public static void PdfHb(string hbfile)
        {
            try
            {
                // An empty list returns before any directory or file is created.
                List<string> files = HbFiles(".pdf");
                if (files.Count == 0)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(hbfile));
                using (PdfSharp.Pdf.PdfDocument hb = new PdfSharp.Pdf.PdfDocument())
                {
                    foreach (string file in files)
                    {
                        // Import mode is what lets pages from this document be added to another
                        // PdfDocument.
                        using (PdfSharp.Pdf.PdfDocument doc = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                        {
                            foreach (PdfPage page in doc.Pages)
                            {
                                // Pages keep their order within each file, and files keep the
                                // order they had in the cache.
                                hb.AddPage(page);
                            }
                        }
                    }
                    hb.Save(hbfile);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the target path and not rethrown, so callers get no
                // signal of failure.
                Min.WriteLog(Min.GetErrLog(hbfile, ex));
            }
        }

        //合并本批识别出的Word（段落和表格按顺序，文件间分页）
        public static void DocxLxHb(string hbfile)
        {
            try
            {
                List<string> files = HbFiles(".docx");
                if (files.Count == 0)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(hbfile));
                XWPFDocument hb = new XWPFDocument();
                foreach (string file in files)
                {
                    // A break is added only once the merged body already has content; if the first
                    // file is empty, the next file gets no leading break.
                    if (hb.BodyElements.Count > 0)
                    {
                        hb.CreateParagraph().CreateRun().AddBreak(BreakType.PAGE);
                    }
                    XWPFDocument doc;
                    using (FileStream fs = File.OpenRead(file))
                    {
                        // The source is fully loaded into memory, so its stream can close before
                        // its elements are copied.
                        doc = new XWPFDocument(fs);
                    }
                    foreach (IBodyElement el in doc.BodyElements)
                    {
                        if (el is XWPFParagraph p)
                        {
                            //图片数据一并复制，并指向合并文件中的新关系
                            foreach (XWPFRun run in p.Runs)
                            {
                                foreach (XWPFPicture pic in run.GetEmbeddedPictures())
                                {
                                    XWPFPictureData data = pic.GetPictureData();
                                    // Each picture's bytes are added to the merged package, and
                                    // the blip's embed id is changed to the returned relationship
                                    // id; this happens before the paragraph is copied so the copy
                                    // points at data that exists in the merged file.
                                    pic.GetCTPicture().blipFill.blip.embed = hb.AddPictureData(data.Data, data.GetPictureType());
                                }
                            }
                            hb.CreateParagraph();
                            // CreateParagraph appends an empty slot, and SetParagraph puts the
                            // source paragraph in that last slot, which keeps document order.
                            hb.SetParagraph(p, hb.Paragraphs.Count - 1);
                        }
                        else if (el is XWPFTable t)
                        {
                            hb.CreateTable();
                            // Tables use the same append-then-replace pattern; body elements that
                            // are neither paragraph nor table are skipped.
                            hb.SetTable(hb.Tables.Count - 1, t);
                        }
                    }
                }
                using (FileStream fs = File.Create(hbfile))
                {
                    hb.Write(fs);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(hbfile, ex));
            }
        }

        //本批结果中存在的某类文件
        private static List<string> HbFiles(string ext)
        {
            List<string> files = new List<string>();
            // The cached list is '|'-separated and empty entries are dropped, so "a.pdf||b.docx"
            // yields two entries.
            foreach (string file in Cache.GetCache("ocrfilenameList").Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                // The extension is lower-cased and compared with its dot, so ".PDF" matches
                // ".pdf"; listed files that no longer exist are silently skipped.
                if (Path.GetExtension(file).ToLower() == ext && File.Exists(file))
                {
                    files.Add(file);
                }
            }
            return files;
        }
    }
}
