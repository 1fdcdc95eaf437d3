/*
 * Reads and writes Excel workbooks with NPOI, choosing .xls or .xlsx by file extension.
 * TableSaveFile writes a result table as a new workbook, and ExcelHb appends one sheet beneath the
 * rows already in a merge file's first sheet, creating that file if needed. Download and merge
 * errors are logged and swallowed, while TableSaveFile's exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace bridatra.User
{
    /// <summary>
    /// Excel文件读写（NPOI）
    /// </summary>
    class NpoiClass
    {
        //下载文件（用户头像）
        public static void XlsxSaveFile(string url, string savefile)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The folder is created only after the download succeeds, so a failed download
                    // leaves nothing behind.
                    byte[] bytes = client.GetByteArrayAsync(url).Result;
                    Directory.CreateDirectory(Path.GetDirectoryName(savefile));
                    File.WriteAllBytes(savefile, bytes);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(url, ex));
            }
        }

        //把fileName的表追加到newFile第一个表的末尾
        public static void ExcelHb(string sheet, string fileName, string newFile)
        {
            try
            {
                IWorkbook src = OpenWorkbook(fileName);
                // A sheet name that does not exist gives null, and the loop below then fails into
                // the catch.
                ISheet srcSheet = sheet == "" ? src.GetSheetAt(0) : src.GetSheet(sheet);
                IWorkbook hb;
                if (File.Exists(newFile))
                {
                    hb = OpenWorkbook(newFile);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(newFile));
                    hb = NewWorkbook(newFile);
                    hb.CreateSheet("Sheet1");
                }
                ISheet hbSheet = hb.GetSheetAt(0);
                // Example: a merge sheet whose last row index is 9 receives source rows from 10
                // onward; an empty sheet starts at 0.
                int start = hbSheet.PhysicalNumberOfRows == 0 ? 0 : hbSheet.LastRowNum + 1;
                foreach (IRow row in srcSheet)
                {
                    // Subtracting FirstRowNum keeps the gaps between source rows but drops any
                    // leading blank rows.
                    IRow newRow = hbSheet.CreateRow(start + row.RowNum - srcSheet.FirstRowNum);
                    foreach (ICell cell in row)
                    {
                        ICell newCell = newRow.CreateCell(cell.ColumnIndex);
                        // Formulas are copied as their cached results and other types such as
                        // booleans as text; cell styles are not copied.
                        CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                        if (type == CellType.Numeric)
                        {
                            newCell.SetCellValue(cell.NumericCellValue);
                        }
                        else if (type == CellType.String)
                        {
                            newCell.SetCellValue(cell.StringCellValue);
                        }
                        else
                        {
                            newCell.SetCellValue(cell.ToString());
                        }
                    }
                }
                // The merge workbook is rewritten in full on each call.
                using (FileStream fs = File.Create(newFile))
                {
                    hb.Write(fs);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog(fileName, ex));
            }
        }

        //表格结果写入Excel文件
        public static void TableSaveFile(List<List<string>> rows, string savefile)
        {
            IWorkbook wb = NewWorkbook(savefile);
            ISheet sheet = wb.CreateSheet("Sheet1");
            // Each inner list becomes one row starting at column A, and rows may differ in length.
            for (int i = 0; i < rows.Count; i++)
            {
                IRow row = sheet.CreateRow(i);
                for (int j = 0; j < rows[i].Count; j++)
                {
                    row.CreateCell(j).SetCellValue(rows[i][j]);
                }
            }
            using (FileStream fs = File.Create(savefile))
            {
                wb.Write(fs);
            }
        }

        //按扩展名新建工作簿
        private static IWorkbook NewWorkbook(string file)
        {
            // Only ".xls", in any letter case, gives HSSF; every other extension, including none,
            // gets XSSF.
            if (Path.GetExtension(file).ToLower() == ".xls")
            {
                return new HSSFWorkbook();
            }
            return new XSSFWorkbook();
        }

        //读入工作簿（读完即关闭文件）
        private static IWorkbook OpenWorkbook(string file)
        {
            using (FileStream fs = File.OpenRead(file))
            {
                return WorkbookFactory.Create(fs);
            }
        }
    }
}
