/*
 * Tests Min's output-format mapping, result-file naming and numeric check against the shared Cache
 * store. Each OcrFormat case writes the tab code under outformat and expects the returned
 * format/extension pair to also be stored under format and Extension. Dispose removes every key
 * the tests write so state does not leak between cases.
 */
using System;
using bridatra.User;
using Xunit;

namespace bridatra.Tests
{
    public class MinTests : IDisposable
    {
        /// <summary>
        /// Must list every cache key the tests write, or values would carry into later tests.
        /// </summary>
        private static readonly string[] keys = { "outformat", "isxlshb", "isredhb", "istexthb", "iscardhb", "format", "Extension" };

        public void Dispose()
        {
            foreach (string key in keys) Cache.Delkey(key);
        }

        [Theory]
        [InlineData("ocrxlsx0", "xlsx", "xlsx")]
        [InlineData("ocrxlsx1", "xls", "xls")]
        [InlineData("ocrReduction0", "docxReduction", "docx")]
        [InlineData("ocrReduction1", "docReduction", "doc")]
        [InlineData("ocrReduction2", "pdfReduction", "pdf")]
        [InlineData("ocrReduction3", "txtReduction", "txt")]
        [InlineData("ocrReduction4", "rtfReduction", "rtf")]
        [InlineData("ocrReduction5", "xlsxReduction", "xlsx")]
        [InlineData("ocrtxt0", "txt", "txt")]
        [InlineData("ocrtxt1", "doctxt", "docx")]
        [InlineData("ocrcard0", "xlsxcard0", "xlsx")]
        [InlineData("ocrcard2", "xlsxcard2", "xlsx")]
        [InlineData("ocrmf0", "txtmf", "txt")]
        [InlineData("", "", "")]
        public void OcrFormat_MapsTabOutputAndWritesCache(string outformat, string format, string extension)
        {
            Cache.UpdateContent("outformat", outformat);
            Assert.Equal(new[] { format, extension }, Min.OcrFormat(outformat));
            Assert.Equal(format, Cache.GetCache("format"));
            Assert.Equal(extension, Cache.GetCache("Extension"));
        }

        [Fact]
        public void OcrFormat_MergeOnlyByTheCurrentTabsBox()
        {
            // 表格页勾选合并
            Cache.UpdateContent("outformat", "ocrxlsx0");
            Cache.UpdateContent("isxlshb", "True");
            // A checked merge box for the current tab adds _hb to the format but leaves the
            // extension plain.
            Assert.Equal(new[] { "xlsx_hb", "xlsx" }, Min.OcrFormat("ocrxlsx0"));
            Assert.Equal("xlsx_hb", Cache.GetCache("format"));

            // 其它选项卡的合并框不算
            Cache.UpdateContent("outformat", "ocrtxt1");
            // isxlshb is still True from above, yet ishb stays false: only the merge flag of the
            // tab named by outformat counts.
            Assert.False(Min.GetCacheLbool()["ishb"]);
            Assert.Equal("doctxt", Min.OcrFormat("ocrtxt1")[0]);
            Cache.UpdateContent("istexthb", "True");
            Assert.True(Min.GetCacheLbool()["ishb"]);
        }

        [Fact]
        public void OcrFileName_PictureAndMergedStem()
        {
            // The _hb suffix is dropped from the format when it is added to a picture's name.
            Assert.Equal("scan1_xlsx", Min.OcrFileName("scan1", "xlsx_hb", 0, true));
            Assert.Equal("book_p3_docxReduction", Min.OcrFileName("book_p3", "docxReduction", 3, false));

            // 合并文件：格式为空时取缓存中的格式
            Cache.UpdateContent("format", "pdfReduction_hb");
            // The date is read before and after the call so the test still passes if midnight
            // falls in between.
            string before = DateTime.Now.ToString("yyyyMMdd");
            string stem = Min.OcrFileName("", "", 0, true);
            Assert.Contains(stem, new[] { "pdfReduction_hb_" + before, "pdfReduction_hb_" + DateTime.Now.ToString("yyyyMMdd") });
            // Here the result has fourteen digits after the merged format, against the date-only
            // stem above.
            Assert.Matches(@"^xls_hb_\d{14}$", Min.OcrFileName("", "xls", 0, false));
        }

        [Fact]
        public void IsNumeric_SignedDigitsOnly()
        {
            Assert.True(Min.IsNumeric("120"));
            Assert.True(Min.IsNumeric("-5"));
            Assert.False(Min.IsNumeric(""));
            Assert.False(Min.IsNumeric("12a"));
            // A decimal point is rejected; only an optional minus sign and digits pass.
            Assert.False(Min.IsNumeric("1.5"));
        }
    }
}
