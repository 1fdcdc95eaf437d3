/*
 * Tests Pic's percentage and page-number parsers and the return codes of its file helpers, which
 * callers branch on. The file test works in its own temporary folder and deletes it in finally.
 */
using System;
using System.IO;
using bridatra.User;
using Xunit;

namespace bridatra.Tests
{
    public class PicTests
    {
        [Fact]
        public void PerctangleToDecimal_ReadsPercentAndFallsBackToWhole()
        {
            Assert.Equal(0.8M, Pic.PerctangleToDecimal("80%"));
            Assert.Equal(1M, Pic.PerctangleToDecimal("100%"));
            Assert.Equal(1M, Pic.PerctangleToDecimal("abc"));
            Assert.Equal(1M, Pic.PerctangleToDecimal(""));
            // 0% parses to 0, below the 0.1 lower bound, so it falls back to 1.
            Assert.Equal(1M, Pic.PerctangleToDecimal("0%"));
        }

        [Fact]
        public void FilePage_ReadsPdfPageNumberOnly()
        {
            Assert.Equal(3, Pic.FilePage("report.pdf_p3.jpg"));
            Assert.Equal(12, Pic.FilePage("a_p12.jpg"));
            Assert.Equal(0, Pic.FilePage("abc"));
            // "_2023" has no p before the digits, so it is not read as a page.
            Assert.Equal(0, Pic.FilePage("IMG_2023.jpg"));
        }

        [Fact]
        public void FileHelpers_ReturnWhatCallersBranchOn()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pictest_" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(Pic.CreateFolder(dir));
                // A folder that already exists still reports success.
                Assert.True(Pic.CreateFolder(dir));
                string src = Path.Combine(dir, "face.png");
                string dst = Path.Combine(dir, "sub", "face.png");
                File.WriteAllText(src, "x");

                // The copy creates the missing sub folder for the target.
                Assert.Equal(1, Pic.CopyFile(src, dst, false));
                Assert.True(File.Exists(dst));
                // A missing source gives 0 even with overwrite set.
                Assert.Equal(0, Pic.CopyFile(Path.Combine(dir, "none.png"), dst, true));

                Assert.Equal(1, Pic.DeleteFile(dst));
                Assert.False(File.Exists(dst));
                // A second delete of the same file gives 0.
                Assert.Equal(0, Pic.DeleteFile(dst));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
