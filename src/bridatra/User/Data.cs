/*
 * Holds the program's static settings: server endpoints, names, image size limits and the version.
 * It reads per-user values from Cache and keeps a JSON config file, jmconfig.data, under
 * MainWindow.MyDocPath. Readjson and UpJmconfig create that file through SetJsonFile when it is
 * missing, and Readjson deletes and recreates it when it cannot be read. The save-path helpers
 * prefer the folder stored in the config file if it passes WriteTextBool, else
 * MainWindow.DefaultOcrSavePath. JmOcrSavePath probes MyDocuments, then d: to g:, for a writable
 * root and ends the process when none qualifies. UpdateMoney lowers the cached balance after a
 * job.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Text.RegularExpressions;

namespace bridatra.User
{
    class Data
    {
        public static string UpUrl = "https://update.ocrvendor.example/dll/";//软件升级路径
        public static string Upname = "bridatra.zip";//升级文件文件名
        public static string siteurl = "https://service.ocrvendor.example/";  //服务端域名地址
        public static string otherLoginurl = "https://api.ocrvendor.example/";//第三方登陆域名
        public static string winTitle = "眼精星表格文字识别";//这是软件的名称
        public static string jianch = "眼精星";//软件简称
        public static string Value = "1.20.3"; //这是软件版本号
        public static string sheetname = "zaltafen.cn"; //这里是领域名
        public static string AutoUpdater = "AutoUpdater.zaltafen.exe";//自动升级文件这里是导出文件的名称
        /// <summary>
        /// Static field initializers run top to bottom, so siteurl must stay above this line and
        /// ocrpcdir above the endpoint paths that append to it. Moved below, they would still be
        /// null at this point, and concatenation would treat them as empty text.
        /// </summary>
        public static string ocrpcdir = siteurl + "user/lib/";  //系统接口路径
        public static string excelphpfile = ocrpcdir + "OcrPcXslxJson.NPOI.php";//Excel接口路径
        public static string redphpfile = ocrpcdir + "ocrPcReduction.php";//表格还原接口路径
        public static string textphpfile = ocrpcdir + "OcrPcText.php"; //字库接口路径
        public static string cardphpfile = ocrpcdir + "OcrPcCard.NPOI.php"; //名片接口路径
        public static string mfphpfile = ocrpcdir + "ocrpcmf.php"; //mf接口路径
        public static string company = "示例软件有限公司"; //公司名
        public static string getcookieurl = siteurl + "user/pcapp/login.loading.php";//获取cookie接口
        /// <summary>
        /// Built from sheetname once, when Data is first used; later assignments to sheetname do
        /// not change it.
        /// </summary>
        public static string userAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64;" + sheetname + ".exe)";
        public static string HbFolderName = @"hbfile\";//混编文件夹
        public static int picMax = 1900;//识别上传时候图片限制尺寸像素这是长边的可设置为1500-2000之间
        public static int picMin = 1900;//识别上传时候图片限制尺寸像素这是短边的可设置为1500-2000之间
        public static string MyDocuments = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public static string OcrSaveDirName = "\\ocr_jm189cn";
        public static string SqliteSaveDirName = "\\OcrData";
        /// <summary>
        /// Read from MainWindow.ExePath once, when Data is first used. IsJpgWrite copies this file
        /// as its write probe, and IsDirectoryWriteLine skips the probe when the file is missing.
        /// </summary>
        public static string sourceFacePng = MainWindow.ExePath + "/face.png";
        public static int MaxPage = 100; //这是ocr整页表格文字识别的时候的多页识别图片保留张数最大默认一百张
        public static int Mfpicwh = 3700; //这是离线模式限制尺寸像素这是长边的可设置为3000-7000之间
        public static double MinPb = 5.00; //离线模式下距离边框像素的权重，距离大于权重的会被去除
        public static double MaxPb = 38.00; //离线模式下距离边框像素的权重，距离小于权重的会被去除
        public static string JsonPwd = "YOUR_JSON_PASSWORD";//前后通信加密的密码

        /// <summary>
        /// Cache key: OutTxt sends its logout request only while this entry holds "ok".
        /// </summary>
        public static string getcookie = "getcookie";//保存cookie标识用的一个字符串
        public static string servername = "zaltafen";  //站点名称
        /// <summary>
        /// Takes the avatar name from the argument, then from the cached "ieface" entry, then from
        /// a default built from sheetname. It strips the name with
        /// Http2Web.RemoveAllChineseAndSymbol and keeps its last ten characters plus ".png" inside
        /// MyDocuments + SqliteSaveDirName. The cleaned name needs at least ten characters for
        /// Substring to succeed. Example: "abcdefghijkl" becomes "cdefghijkl.png".
        /// </summary>
        public static string SetFaceName(string ieface = "")
        {

            if (ieface == "")
            {
                ieface = Cache.GetCache("ieface");
            }
            if (ieface == "")
            {
                ieface = "ocr_" + sheetname + "face";
            }
            string name = Http2Web.RemoveAllChineseAndSymbol(ieface);
            name = name.Substring(name.Length - 10) + ".png";
            string savefile = MyDocuments + SqliteSaveDirName + "\\" + name;
            return savefile;
        }

        /// <summary>
        /// Random.Next(100, 999) returns 100 to 998, so the result is ten timestamp digits plus
        /// three random ones, thirteen in all; the year is not part of it.
        /// </summary>
        public static string Sjint()
        {
            string xx;
            xx = DateTime.Now.ToString("MMddHHmmss") + new Random().Next(100, 999);
            return xx;
        }




        /// <summary>
        /// Null or empty text gives 0. Any other text goes to int.Parse, which throws
        /// FormatException for input such as "1.5" and lets it reach the caller.
        /// </summary>
        public static int DataStingToint(string varue)
        {
            int rank = 0;
            if ("" != varue && null != varue)
            {
                rank = int.Parse(varue);
            }
            return rank;
        }

        public static int Rank()
        {
            int rank = 0;
            string varue = Cache.GetCache("rank");
            // A cached rank shorter than two characters counts as missing. A single digit such as
            // "5" is therefore re-read from the config file, while "18" is used as cached.
            if (varue.Length < 2)
            {
                varue = Readjson("rank");
            }
            rank = DataStingToint(varue);
            return rank;
        }

        public static int Money()
        {
            int Money = DataStingToint(Cache.GetCache("money"));
            return Money;
        }

        public static string Mkey()
        {
             string Mkey = Cache.GetCache("mkey");
            return Mkey;
        }

        public static string Cookie()
        {
            string cookie = Cache.GetCache("cookie");
            // IsCookie rejects values of ten characters or fewer, or without "ckMd5". The config
            // file's value then replaces it without being checked again.
            if (!GetCookie.IsCookie(cookie))
            {
                cookie = Readjson("cookie");
            }
            return cookie;
        }

        public static string Uname()
        {
            string uname = Cache.GetCache("uname");
            return uname;
        }

        public static string Email()
        {

            string value = Cache.GetCache("email");
            return value;
        }

        public static string Logintime()
        {
            string logintime = Cache.GetCache("logintime");
            return logintime;
        }

        public static string Url()
        {
            string url = Cache.GetCache("djurl");
            return url;
        }

        public static string Picpathname()
        {
            string picpathname = Cache.GetCache("picpathname");
            return picpathname;
        }

        public static string Outformat()
        {
            string value = Cache.GetCache("outformat");
            return value;
        }

        public static string NewHbFileName()
        {
            string pathfile = "";
            // The cached name is returned only while the config file exists; otherwise empty text.
            // Calling SetJmconfigFileName also creates MainWindow.MyDocPath if it is missing.
            if (File.Exists(Data.SetJmconfigFileName()))
            {
                pathfile = Cache.GetCache("NewHbFileName");
            }
            return pathfile;
        }

        public static string LanguageText()
        {

            string value = Cache.GetCache("LanguageText");
            return value;
        }

        //储存到硬盘的路径
        public static string OcrSavePath(string picname = "")
        {
            // With a picture name, the name without extension is a cache key whose value is a full
            // file path; that path's folder plus a backslash is returned. For "C:\in\scan1.jpg"
            // the key is "scan1", and a cached "D:\out\scan1.xlsx" yields "D:\out\". Without a
            // name, the folder stored in the config file is used if writable, else
            // MainWindow.DefaultOcrSavePath.
            string path = "";
            string wjname = "";
            
            bool iscanWrite = false;
            if (picname != "")
            {
                wjname = Path.GetFileNameWithoutExtension(picname);
                string namepath = Cache.GetCache(wjname);
                path = Path.GetDirectoryName(namepath) + "\\";
            }
            else
            {
                if (File.Exists(Data.SetJmconfigFileName()))
                {
                    path = Readjson("OcrSavePath");
                    iscanWrite = WriteTextBool(path);
                    if (!iscanWrite)
                    {
                        path = MainWindow.DefaultOcrSavePath;
                    }
                }
                else
                {
                    path = MainWindow.DefaultOcrSavePath;
                }
            }
            // The chosen folder is tested again. An unwritable one only triggers a message and is
            // still returned to the caller.
            iscanWrite = WriteTextBool(path);
            if (!iscanWrite)
            {
                Min.ExMsnStr("该文件夹无保存权限，请更换!");
            }
            return path;
        }

        //混编名字
        public static string HbOcrName()
        {
            string path = "";
            // The dot is added here, so the cached "Extension" value is joined as stored. With
            // rename "abc" and extension "xlsx" the result ends in hbfile\zaltafen.cn_abc.xlsx.
            string rename = Min.OcrFileName("", "", 0, true);
            string ext = Cache.GetCache("Extension");
            string appenName = HbFolderName + sheetname + "_" + rename + "." + ext;
            if (File.Exists(Data.SetJmconfigFileName()))
            {
                // OcrSavePath("") already falls back to the default folder when the stored one is
                // unwritable. The else branch uses the default directly because there is no config
                // file to read.
                path = OcrSavePath("") + appenName;
            }
            else
            {
                path = MainWindow.DefaultOcrSavePath + appenName;
            }
            return path;
        }

        //混编文件夹
        public static string HbFile()
        {
            string path = "";
            if (File.Exists(Data.SetJmconfigFileName()))
            {
                path = OcrSavePath("") + HbFolderName;
            }
            else
            {
                path = MainWindow.DefaultOcrSavePath + HbFolderName;
            }
            return path;
        }

        //混编临时文件夹
        public static string HbFileLShi()
        {
            string path = "";
            // Pic.CreateFolder runs on every call, so the temporary folder under HbFile() is made
            // on demand.
            path = HbFile() + "lingshi\\";
            Pic.CreateFolder(path);
            return path;
        }




        //混编名字
        public static string HbName()
        {
            string path = "";
            // Second-level timestamp, so two calls within the same second return the same name.
            path = sheetname + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            return path;
        }

        public static string Rankinfo()
        {
            string rankinfo = Cache.GetCache("rankinfo");
            return rankinfo;
        }
      

        //储存图片的路径
        public static string[] JmOcrSavePath()
        {
            // Element 0 is the SQLite folder and element 1 the OCR output folder, both under the
            // first root that passes IsDirectoryWriteLine. Roots are tried in the order
            // MyDocuments, d:, e:, f:, g:, and only the OCR folder is created here.
            string[] paths = null;
            try
            {
                if (IsDirectoryWriteLine(Data.MyDocuments))
                {
                    Pic.CreateFolder(MyDocuments + Data.OcrSaveDirName);
                    paths = new string[] { MyDocuments + Data.SqliteSaveDirName, MyDocuments + Data.OcrSaveDirName };
                 
                }
                else if (IsDirectoryWriteLine("d:"))
                {
                    Pic.CreateFolder("d:" + Data.OcrSaveDirName);
                    paths = new string[] { "d:" + Data.SqliteSaveDirName, "d:" + Data.OcrSaveDirName };
                   
                }
                else if (IsDirectoryWriteLine("e:"))
                {
                    Pic.CreateFolder("e:" + Data.OcrSaveDirName);
                    paths = new string[] { "e:" + Data.SqliteSaveDirName, "e:" + Data.OcrSaveDirName };
                    
                }
                else if (IsDirectoryWriteLine("f:"))
                {
                    Pic.CreateFolder("f:" + Data.OcrSaveDirName);
                    paths = new string[] { "f:" + Data.SqliteSaveDirName, "f:" + Data.OcrSaveDirName };
                    
                }
                else if (IsDirectoryWriteLine("g:"))
                {
                    Pic.CreateFolder("g:" + Data.OcrSaveDirName);
                    paths = new string[] { "g:" + Data.SqliteSaveDirName, "g:" + Data.OcrSaveDirName };
                    
                }
                else
                {
                    // With no writable root, the user is told and the process ends through
                    // Environment.Exit, so callers get no result from this branch.
                    Min.InfoMsn("创建OCR文件保存文件夹失败，程序没找到有写入权限的磁盘，或联系"+Data.sheetname+"解决！");
                    Min.WriteLog("创建OCR文件保存文件夹失败!");
                    Environment.Exit(0);
                    paths = null;
                }

            }
            catch (Exception ex)
            {
                Min.ExMsnStr(ex.ToString());
                // paths[1] is logged only when the exception came after paths was assigned;
                // otherwise the log label is empty. Null is returned either way.
                Min.WriteLog(Min.GetErrLog(paths != null ? paths[1] : "", ex));
                paths = null;
            }

            return paths;
        }

        //文件夹是否有读写权限
        public static bool IsDirectoryWriteLine(string direcory)
        {
            // This local shadows the static sourceFacePng. The bare name below is the probe target
            // inside the folder ("d:\face.png" for "d:"), while Data.sourceFacePng is the
            // application's own copy.
            string sourceFacePng = direcory + "\\face.png";
            if (!Directory.Exists(direcory))
            {
                return false;
            }
            else
            {
                try
                {
                    // Without the application's face.png there is nothing to copy, so an existing
                    // folder is reported writable untested. A face.png already in the folder also
                    // counts as proof of an earlier write.
                    if (File.Exists(Data.sourceFacePng))
                    {
                        if (!File.Exists(sourceFacePng))
                        {
                            return IsJpgWrite(sourceFacePng);
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }

                    
                }
                catch (Exception ex)
                {
                    Min.WriteLog(Min.GetErrLog(direcory + "无写权限", ex));
                    return false;
                }
            }
        }
        /// <summary>
        /// 功能描述    : Add FileSecurity
        /// 参数        : [FilePath]文件全路径
        /// </summary>
        private static void AddSecurityControll2File(string filePath)
        {
            FileInfo fInfo = new FileInfo(filePath);
            //取得安全设置，文件是File，目录是Directory
            FileSecurity fSecurity = fInfo.GetAccessControl();
            //添加ereryone用户组的访问权限规则 完全控制权限
            fSecurity.AddAccessRule(new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, AccessControlType.Allow));
            //添加Users用户组的访问权限规则 完全控制权限
            fSecurity.AddAccessRule(new FileSystemAccessRule("Users", FileSystemRights.FullControl, AccessControlType.Allow));
            //设置访问权限
            fInfo.SetAccessControl(fSecurity);
        }
        /// <summary>
        /// Tests a folder by copying the application's face.png to the target, re-saving it as JPEG
        /// beside it and deleting both. Here sourceFacePng is the static field, since no local
        /// hides it. A CopyFile or DeleteFile result of 0 counts as failure, and any exception
        /// gives false.
        /// </summary>
        public static bool IsJpgWrite(string targetFacePng)
        {

            int is2 = 0;
            int is3 = 0;

            System.Drawing.Image bitmap = null;


            try
            {
                is3 = Pic.CopyFile(sourceFacePng, targetFacePng, false);
                if (is3 == 0)
                {
                    return false;
                }
                bitmap = System.Drawing.Image.FromFile(targetFacePng);
                bitmap.Save(targetFacePng + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                // Image.FromFile keeps the file locked until the image is disposed, so disposal
                // must come before the delete below.
                bitmap.Dispose();
                bitmap = null;
                if (File.Exists(targetFacePng))
                {
                    is2 = Pic.DeleteFile(targetFacePng);
                    if (is2 == 0)
                    {
                        return false;
                    }
                    Pic.DeleteFile(targetFacePng + ".jpg");
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                bitmap?.Dispose();
                return false;
            }
        }

        public static bool WriteTextBool(string dirPath)
        {

            try
            {
                // File.Create with FileOptions.DeleteOnClose and a one-byte buffer makes a
                // random-named file that is removed when the using block disposes it. Any failure
                // gives false, such as a missing folder, denied access or a null path rejected by
                // Path.Combine.
                using (var fs = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        //是不是混编模式
        public static bool IsHb()
        {
            return Min.GetCacheLbool()["ishb"];
        }
        //初始化json文件
        public static void SetJsonFile(bool isCreate = false)
        {
            int krank = 0;
            string kcookie = "";
            // Backslashes are doubled next because the JSON below is assembled by concatenation.
            // C:\ocr\ is written as C:\\ocr\\ and parsed back by Newtonsoft as C:\ocr\.
            string myDocuments = MainWindow.DefaultOcrSavePath;


            //替换路径\为\\
            myDocuments = Regex.Replace(myDocuments, @"\\", @"\\");
            string UpFile = MainWindow.MyDocPath + "\\pdf2jpg.dll";
            // While pdf2jpg.dll sits in MyDocPath and no config file exists, values are imported
            // from the SQLite store. A stored krank above 8 also brings over the cookie and the
            // save folder. The dll is deleted afterwards, so a later call skips the import.
            if (File.Exists(UpFile))
            {
                if (!File.Exists(Data.SetJmconfigFileName()))
                {
                    string krankValue = CSQLiteHelper.SelectDB("krank");
                    if (krankValue != "" && null != krankValue)
                    {
                        krank = int.Parse(krankValue);
                    }

                    if (krank > 8)
                    {
                        kcookie = CSQLiteHelper.SelectDB("kcookie");
                        myDocuments = CSQLiteHelper.SelectDB("OcrSavePath");
                        myDocuments = Regex.Replace(myDocuments, @"\\", @"\\");
                    }
                    // Runs pending finalizers before the delete, so any file handle freed by a
                    // finalizer is released first.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Pic.DeleteFile(UpFile);
                }
            }
            try
            {

                // The keys written are rank, OcrSavePath, cookie and softvalue, the last taken
                // from Value. Without the import, the defaults are rank 0, an empty cookie and
                // MainWindow.DefaultOcrSavePath.
                string jsonstr = "{\"rank\":\"" + krank + "\",\"OcrSavePath\":\"" + myDocuments + "\",\"cookie\":\"" + kcookie + "\",\"softvalue\":\"" + Data.Value + "\"}";
                // The non-short-circuit | evaluates both sides. The file is written when missing,
                // or overwritten when isCreate is true, which Readjson passes after deleting an
                // unreadable file.
                if (!File.Exists(Data.SetJmconfigFileName()) | isCreate)
                {
                    Min.WriteTextCreate(Data.SetJmconfigFileName(), jsonstr);
                }
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));

            }

        }
        //升级json文件
        public static void UpJmconfig(string key, string v)
        {
            try
            {
                // A missing file is first created with defaults, so the key is set on top of them.
                // A key not yet present is added, each value is stored as a string, and failures
                // are only logged.
                if (!File.Exists(Data.SetJmconfigFileName()))
                {
                    Data.SetJsonFile();
                }
                string json = File.ReadAllText(Data.SetJmconfigFileName());
                dynamic jsonobj = JsonConvert.DeserializeObject(json);
                jsonobj[key] = v;
                // The whole file is rewritten indented, replacing the single-line layout
                // SetJsonFile writes.
                string output2 = JsonConvert.SerializeObject(jsonobj, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(Data.SetJmconfigFileName(), output2);
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }

       

        //获取Json文件
        public static string SetJmconfigFileName()
        {
            // Every config lookup creates MainWindow.MyDocPath if needed, so even a File.Exists
            // check on the returned path has this side effect.
            Pic.CreateFolder(MainWindow.MyDocPath);
            return MainWindow.MyDocPath + "/jmconfig.data";
        }

        //读取Ja文件
        public static string Readjson(string key)
        {
            string FileName = Data.SetJmconfigFileName();
            string v = "";
            // A missing file is recreated with defaults, but this call still returns empty text
            // rather than the new default value.
            if (!File.Exists(FileName))
            {
                Data.SetJsonFile();
                return "";
            }
            using (StreamReader file = File.OpenText(FileName))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                try
                {
                    JObject o2 = (JObject)JToken.ReadFrom(reader);
                    // A key absent from the file makes o2[key] null, so ToString throws. That
                    // lands in the catch below and resets the whole file, so every key read here
                    // must already exist in the file.
                    v = o2[key].ToString();
                    //这里要释放文件，释放文件后才可以删除
                    file.Close();
                    reader.Close();
                }
                catch (Exception ex)
                {
                    //这里要释放文件，释放文件后才可以删除
                    file.Close();
                    reader.Close();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    // Deleting the file and recreating it with SetJsonFile(true) loses the stored
                    // rank, cookie and save folder, unless the pdf2jpg.dll import applies again.
                    // The failure is then logged and empty text returned.
                    Pic.DeleteFile(FileName);
                    Data.SetJsonFile(true);
                    Min.WriteLog(Min.GetErrLog(FileName, ex));
                    return "";
                }
            }
            return v;
        }

        // 扣减余额
        public static void UpdateMoney(string TabItemName, int Rank)
        {
            // Adjusts only the cached "money" entry. With Rank below 18, every tab except "pdf"
            // returns at once, and "pdf" subtracts Rank itself. With Rank 18 or more, "pdf"
            // subtracts Rank, "ocrxlsx", "ocrtxt" and "ocrcard" subtract 2, and "ocrReduction"
            // subtracts 3 when Rank is above 18. Example: Rank 20, "ocrReduction", balance 50
            // gives 47; Rank 5, "ocrxlsx" leaves 50 untouched.
            int Ranktext = 2;
            int mmoney = 0;
            if (Rank < 18)
            {
                if (TabItemName != "pdf")
                {
                    return;
                }
            }
            try
            {
                if (TabItemName == "pdf")
                {
                    mmoney = Data.Money() - Rank;
                }

                if (TabItemName == "ocrxlsx")
                {
                    mmoney = Data.Money() - Ranktext;
                }
                if (Rank < 18)
                {
                    if (TabItemName == "ocrReduction")
                    {
                        mmoney = Data.Money() - 2;
                    }
                }
                if (Rank > 18)
                {
                    if (TabItemName == "ocrReduction")
                    {
                        mmoney = Data.Money() - 3;
                    }
                }

                if (TabItemName == "ocrtxt" || TabItemName == "ocrcard")
                {
                    mmoney = Data.Money() - Ranktext;
                }
                // A non-numeric cached balance throws inside Money, is only logged, and nothing is
                // written.
                Cache.UpdateContent("money", mmoney.ToString());

            }
            catch (Exception ex)
            {
                Min.WriteLog(Min.GetErrLog("", ex));
            }
        }



    }
}
