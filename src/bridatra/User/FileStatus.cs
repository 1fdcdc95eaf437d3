/*
 * Checks, before a recognition job, whether the .xlsx, .docx or .pdf it would write is held open
 * elsewhere. FileIsOpen asks kernel32's _lopen for read/write access, treats a refusal as open and
 * closes any handle it gets at once. IsPostOpenFile builds the three names in the folder from
 * Data.OcrSavePath, checks each one, and returns a message naming a locked file or empty text.
 */
using System;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using bridatra.User;
namespace bridatra.User
{
    class FileStatus
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);
        const int OF_READWRITE = 2;
        const int OF_SHARE_DENY_NONE = 0x40;
        static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        //返回0文件已关闭
        //返回1文件打开
        //返回-1文件不存在
        //返回-2程序出错
        public static int FileIsOpen(string fileFullName)
        {
            try
            {
                if (!File.Exists(fileFullName))
                {
                    return -1;
                }

                // Any _lopen failure returns 1, whatever its cause, so an access refusal is also
                // reported as an open file.
                IntPtr ptr = _lopen(fileFullName, OF_READWRITE | OF_SHARE_DENY_NONE);
               
                if (ptr == HFILE_ERROR)
                {
                    return 1;
                }
                // The handle is closed at once so that this check does not itself keep the file
                // locked.
                CloseHandle(ptr);
                return 0;
            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
                return -2;
            }
        }

        //判 断提交识别时候文件是否已经被打开
        //当前同 文件名只针对与本软件识别的文件进行判断
        public static string IsPostOpenFile(string filename, string format, string Extension)
        {
            string filerun = "";
            string MsgS = "请在提交识别前先关闭已打开的文件：";
            string Excelfile;
            string wordfile;
            string pdffile;
            int ExcelfileS;
            int wordfileS;
            int pdffileS;
            try
            {
               

               
                // Each OcrSavePath call repeats the folder write test and may repeat its warning.
                Excelfile = Data.OcrSavePath() + filename + ".xlsx"; //表格格式文件
                wordfile = Data.OcrSavePath() + filename + ".docx";  //word格式文件
                pdffile = Data.OcrSavePath() + filename + ".pdf";    //pdf格式文件

                ExcelfileS = FileIsOpen(Excelfile); //判断是否已经打开文件
                wordfileS = FileIsOpen(wordfile);  //判断是否已经打开文件
                pdffileS = FileIsOpen(pdffile);   //判断是否已经打开文件


                //把两种情况写入变量

                bool isw1 = ((Extension == ".xlsx" && ExcelfileS == 1));

                // A .pdf extension also requires the .docx of the same name to be closed.
                bool isw2 = ((Extension == ".docx" || Extension == ".pdf")) && wordfileS == 1;

                bool isw3 = (Extension == ".pdf") && pdffileS == 1;



                // For formats containing "_hb", the check follows the format text, matched by
                // substring, rather than Extension.
                bool isw4 = (format.Contains("xls") && format.Contains("_hb") && ExcelfileS == 1);

                bool isw5 = (format.Contains("doc") && format.Contains("_hb") && wordfileS == 1);

                bool isw6 = (format.Contains("pdf") && format.Contains("_hb") && pdffileS == 1);


                // Later checks overwrite the message, so when several files are locked only one is
                // named: the .pdf beats the .docx, and the .docx beats the .xlsx.
                if (isw1 || isw4)
                {
                    filerun = MsgS + filename + ".xlsx";
                }

                if (isw2 || isw5)
                {
                    filerun = MsgS + filename + ".docx";
                }

                if (isw3 || isw6)
                {
                    filerun = MsgS + filename + ".pdf";
                }

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                Min.WriteLog(Min.GetErrLog("", ex));
                return filerun;
            }
            return filerun;
        }
    }
}
