/*
 * Integration tests for parsing server replies, saving results and merging a batch into one xlsx,
 * pdf or docx file. Each test class instance works in its own temp folder, created in the
 * constructor and deleted in Dispose, which also clears the ocrfilenameList cache key that the
 * merge tests fill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using bridatra.Service;
using bridatra.User;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XWPF.UserModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace bridatra.Tests
{
    public class ResultTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "resulttests_" + Guid.NewGuid().ToString("N"));

        public ResultTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Cache.Delkey("ocrfilenameList");
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GetValue_ParsesLoginCookieAndListRow()
        {
            // 登录回复：先清除旧cookie，再设置新cookie
            string setCookie =
                "DedeUserID=deleted; expires=Thu, 01-Jan-1970 00:00:01 GMT; Max-Age=0; path=/," +
                "DedeUserID__ckMd5=deleted; expires=Thu, 01-Jan-1970 00:00:01 GMT; Max-Age=0; path=/," +
                "DedeLoginTime=deleted; expires=Thu, 01-Jan-1970 00:00:01 GMT; Max-Age=0; path=/," +
                "DedeLoginTime__ckMd5=deleted; expires=Thu, 01-Jan-1970 00:00:01 GMT; Max-Age=0; path=/," +
                "DedeUserID=1024; expires=Sat, 06-Jul-2030 08:00:00 GMT; Max-Age=2592000; path=/," +
                "DedeUserID__ckMd5=5f2b8c1d9e0a7b36; expires=Sat, 06-Jul-2030 08:00:00 GMT; Max-Age=2592000; path=/," +
                "DedeLoginTime=1717660800; expires=Sat, 06-Jul-2030 08:00:00 GMT; Max-Age=2592000; path=/," +
                "DedeLoginTime__ckMd5=9a8b7c6d5e4f3a21; expires=Sat, 06-Jul-2030 08:00:00 GMT; Max-Age=2592000; path=/";
            // Takes the text after the first start marker, which sits in the clearing entries, up
            // to the new DedeLoginTime__ckMd5= entry, so the deleted values drop out and the new
            // ones remain.
            string cookiesgt = Http2Web.GetValue(setCookie, "DedeLoginTime__ckMd5", "DedeLoginTime__ckMd5=");
            // The first DedeUserID= in that slice is the new value; the clearing entry lies before
            // the slice.
            Assert.Equal("1024", Http2Web.GetValue(cookiesgt, "DedeUserID=", ";"));
            Assert.Equal("5f2b8c1d9e0a7b36", Http2Web.GetValue(cookiesgt, "DedeUserID__ckMd5=", ";"));

            // 密码错误：只清除cookie，没有第二个标记
            string failed = setCookie.Substring(0, setCookie.IndexOf(",DedeUserID=1024", StringComparison.Ordinal));
            // Without a second marker the end text is not found, and the result is "".
            Assert.Equal("", Http2Web.GetValue(failed, "DedeLoginTime__ckMd5", "DedeLoginTime__ckMd5="));
            // Null input also gives "".
            Assert.Equal("", Http2Web.GetValue(null, "DedeUserID=", ";"));

            // 列表行
            string row = new { Name = "x_p2.jpg", Remark = "提交识别" }.ToString();
            Assert.Equal("x_p2.jpg", Http2Web.GetValue(row, "Name = ", ","));
        }

        [Fact]
        public void OcrReply_SavesResultOrReturnsMessage()
        {
            string xlsx = Path.Combine(dir, "out", "a_xlsx.xlsx");
            // The xlsx lands in an out folder that did not exist before, with each inner array
            // written as one row.
            Assert.Equal("识别成功！", Http2Web.OcrReply("{\"state\":\"ok\",\"table\":[[\"a\",\"b\"],[\"c\",\"d\"]]}", xlsx, "xlsx"));
            using (FileStream fs = File.OpenRead(xlsx))
            {
                ISheet sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal("d", sheet.GetRow(1).GetCell(1).StringCellValue);
            }

            string txt = Path.Combine(dir, "a_txt.txt");
            // The escaped \n in the JSON reaches the file as a real newline.
            Assert.Equal("识别成功！", Http2Web.OcrReply("{\"state\":\"ok\",\"text\":\"第一行\\n第二行\"}", txt, "txt"));
            Assert.Equal("第一行\n第二行", File.ReadAllText(txt));

            string none = Path.Combine(dir, "none.xlsx");
            // For an err state the server's msg is returned as is.
            Assert.Equal("金币不足，请充值！", Http2Web.OcrReply("{\"state\":\"err\",\"msg\":\"金币不足，请充值！\"}", none, "xlsx"));
            // A non-JSON reply is returned trimmed.
            Assert.Equal("服务器维护中", Http2Web.OcrReply(" 服务器维护中\r\n", none, "xlsx"));
            // An empty reply gives the network message.
            Assert.Equal("识别失败，请检查网络！", Http2Web.OcrReply("", none, "xlsx"));
            // None of the failed replies writes a file.
            Assert.False(File.Exists(none));
        }

        [Fact]
        public void ExcelHb_AppendsRowsOfEachFile()
        {
            string a = Path.Combine(dir, "a.xlsx");
            string b = Path.Combine(dir, "b.xlsx");
            SaveXlsx(a, new object[][] { new object[] { "名称", "数量" }, new object[] { "苹果", 3 } });
            SaveXlsx(b, new object[][] { new object[] { "梨", 5 } });
            string hb = Path.Combine(dir, "hbfile", "hb.xlsx");

            // The first call creates hb.xlsx in a new hbfile folder; the second appends b's rows
            // after a's.
            NpoiClass.ExcelHb("", a, hb);
            NpoiClass.ExcelHb("", b, hb);

            using (FileStream fs = File.OpenRead(hb))
            {
                ISheet sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                // Two rows from a and one from b; numbers stay numeric cells.
                Assert.Equal(3, sheet.PhysicalNumberOfRows);
                Assert.Equal("名称", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal(3, sheet.GetRow(1).GetCell(1).NumericCellValue);
                Assert.Equal("梨", sheet.GetRow(2).GetCell(0).StringCellValue);
                Assert.Equal(5, sheet.GetRow(2).GetCell(1).NumericCellValue);
            }
        }

        [Fact]
        public void PdfHb_MergesExistingPdfsOfTheBatch()
        {
            string a = SavePdf("a_pdfReduction.pdf", 2);
            string b = SavePdf("b_pdfReduction.pdf", 1);
            string hb = Path.Combine(dir, "hbfile", "hb.pdf");
            // The listed file that does not exist is skipped: 2 + 1 pages gives 3.
            Cache.UpdateList("ocrfilenameList", new List<string> { a, Path.Combine(dir, "missing.pdf"), b });

            AsposeWord.PdfHb(hb);

            using (PdfDocument doc = PdfReader.Open(hb, PdfDocumentOpenMode.Import))
            {
                Assert.Equal(3, doc.PageCount);
            }

            string none = Path.Combine(dir, "none", "hb.pdf");
            Cache.UpdateList("ocrfilenameList", new List<string> { Path.Combine(dir, "missing.pdf") });
            // When no listed file exists, no merged file is created.
            AsposeWord.PdfHb(none);
            Assert.False(File.Exists(none));
        }

        [Fact]
        public void DocxLxHb_CopiesParagraphsAndTablesInOrder()
        {
            string a = Path.Combine(dir, "a_docxReduction.docx");
            string b = Path.Combine(dir, "b_docxReduction.docx");
            XWPFDocument da = new XWPFDocument();
            da.CreateParagraph().CreateRun().SetText("第一段");
            da.CreateParagraph().CreateRun().SetText("第二段");
            // Bytes of a PNG used as the embedded picture.
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            da.CreateParagraph().CreateRun().AddPicture(new MemoryStream(png), (int)NPOI.XWPF.UserModel.PictureType.PNG, "p.png", 9525, 9525);
            SaveDocx(da, a);
            XWPFDocument db = new XWPFDocument();
            db.CreateTable(1, 2).GetRow(0).GetCell(1).SetText("表格");
            db.CreateParagraph().CreateRun().SetText("第三段");
            SaveDocx(db, b);
            string hb = Path.Combine(dir, "hbfile", "hb.docx");
            Cache.UpdateList("ocrfilenameList", new List<string> { a, b });

            AsposeWord.DocxLxHb(hb);

            using (FileStream fs = File.OpenRead(hb))
            {
                XWPFDocument doc = new XWPFDocument(fs);
                // 文件之间有一个分页段落
                Assert.Equal(new[] { "第一段", "第二段", "", "\n", "第三段" }, doc.Paragraphs.Select(p => p.Text).ToArray());
                Assert.Equal("表格", doc.Tables.Single().GetRow(0).GetCell(1).GetText());
                // Body order is a's three paragraphs, the break, then b's table before its
                // paragraph.
                Assert.IsType<XWPFTable>(doc.BodyElements[4]);
                // 图片随段落复制，且能在合并文件中找到
                Assert.Equal(png, doc.Paragraphs[2].Runs[0].GetEmbeddedPictures()[0].GetPictureData().Data);
            }
        }

        /// <summary>
        /// Writes int values as numeric cells and everything else as strings, matching the checks
        /// in ExcelHb_AppendsRowsOfEachFile.
        /// </summary>
        private static void SaveXlsx(string file, object[][] rows)
        {
            XSSFWorkbook wb = new XSSFWorkbook();
            ISheet sheet = wb.CreateSheet("Sheet1");
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Length; j++)
                {
                    if (rows[i][j] is int n) row.CreateCell(j).SetCellValue(n);
                    else row.CreateCell(j).SetCellValue((string)rows[i][j]);
                }
            }
            using (FileStream fs = File.Create(file)) wb.Write(fs);
        }

        /// <summary>
        /// Builds a PDF of blank pages so page counts can be checked after merging.
        /// </summary>
        private string SavePdf(string name, int pages)
        {
            string file = Path.Combine(dir, name);
            using (PdfDocument doc = new PdfDocument())
            {
                for (int i = 0; i < pages; i++) doc.AddPage();
                doc.Save(file);
            }
            return file;
        }

        private static void SaveDocx(XWPFDocument doc, string file)
        {
            // Saves a test document to the given path, replacing any file already there.
            using (FileStream fs = File.Create(file)) doc.Write(fs);
        }
    }
}
