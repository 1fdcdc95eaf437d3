// 替代品（stub）：Aspose.Slides 需付费授权，不可获取。
// 此处只读取 .pptx 各页幻灯片的文字，另存PDF时每张幻灯片写成一页横向PDF（PDFsharp）；不渲染图形。
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf
    }
}

namespace Aspose.Slides
{
    public class Presentation
    {
        //每张幻灯片的文字，一段一行
        private readonly List<List<string>> slides = new List<List<string>>();

        public Presentation(string file)
        {
            XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(file))
                {
                    IEnumerable<ZipArchiveEntry> entries = zip.Entries
                        .Where(e => Regex.IsMatch(e.FullName, @"^ppt/slides/slide\d+\.xml$"))
                        .OrderBy(e => int.Parse(Regex.Match(e.Name, @"\d+").Value));
                    foreach (ZipArchiveEntry entry in entries)
                    {
                        using (Stream s = entry.Open())
                        {
                            XDocument xml = XDocument.Load(s);
                            slides.Add(xml.Descendants(a + "p").Select(p => string.Concat(p.Descendants(a + "t").Select(t => t.Value))).ToList());
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                //旧版二进制 .ppt 不是zip包
                throw new NotSupportedException("无法读取旧版.ppt文件，请另存为.pptx后再转换！");
            }
        }

        public void Save(string file, Aspose.Slides.Export.SaveFormat format)
        {
            // The format argument is ignored here; Aspose.Slides writes the output in whichever
            // SaveFormat is passed.
            bridatra.User.Pic.TextToPdf(slides, file, true);
        }
    }
}
