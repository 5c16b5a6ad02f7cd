/*
 * Converts an uploaded .docx into an HTML page stored in a per-file folder on the web server. A
 * caller creates an instance with a base name and an optional output folder, then passes the
 * document bytes to StreamSaveToFile. That method writes <folder><name>.docx, creates <name>\word
 * and calls DocxConvertToHtml. The conversion pulls the main document and styles parts out of the
 * package, runs them through an XSLT file with a DocxTransform extension object, writes
 * <name>\word\<name>.html, extracts the media and by default deletes the .docx. HtmlFileExists
 * lets a caller skip conversion when the page is already there.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Web;
using System.Xml;
using System.Xml.Xsl;

/// <summary>
/// Docx文档转换类
/// </summary>
public class DocxHtmlToPage
{
    /// <summary>
    /// Extension added to the base name to form the temporary .docx path.
    /// </summary>
    private const string FileType = ".docx";
    /// <summary>
    /// Kept in a property so the catch in DocxConvertToHtml can close the package after a failure.
    /// </summary>
    private Package DocPackage { get; set; }

    /// <summary>
    /// 获取docx 转html XSL样式文件路径
    /// </summary>
    /// <returns></returns>
    private string XlsPath
    {
        get
        {
            // Resolved against the current request on each read, so it needs an HttpContext.
            return HttpContext.Current.Server.MapPath(@"~/Resources/Xsl/docx2html_better.xsl");
        }
    }

    private readonly string _fileName = string.Empty;

    /// <summary>
    /// Field initializers run before the constructor body, so this MapPath call runs on every
    /// construction, even when a folder argument later replaces it, and it needs
    /// HttpContext.Current to be set.
    /// </summary>
    private readonly string _htmlPath = System.Web.HttpContext.Current.Server.MapPath(@"~/UploadFolder/Html/");

    /// <summary>
    /// Docx转换为Html
    /// </summary>
    /// <param name="filename">Html文件名</param>
    /// <param name="htmlPath">Html文件目录</param>
    public DocxHtmlToPage(string filename, string htmlPath = null)
    {
        _fileName = filename;
        if (!string.IsNullOrWhiteSpace(htmlPath))
        {
            // Later paths append the name directly, so a trailing backslash is added unless the
            // folder already ends in one or in a slash; for example "C:\h" becomes "C:\h\", while
            // "C:/h/" is kept as is.
            _htmlPath = htmlPath.EndsWith(@"\") || htmlPath.EndsWith("/") ? htmlPath : htmlPath + @"\";
        }
    }

    /// <summary>
    /// 判断是否存在已转换过的HTML文件
    /// </summary>
    /// <returns></returns>
    public bool HtmlFileExists()
    {
        if (string.IsNullOrWhiteSpace(_fileName))
        {
            throw new Exception("Html文件名不能为空。");
        }

        // Looks for the HTML file inside the name's word folder, where DocxConvertToHtml writes
        // its output.
        if (System.IO.File.Exists(_htmlPath + @"\" + _fileName + @"\word\" + _fileName + ".html"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 流保存文件
    /// </summary>
    public void StreamSaveToFile(byte[] bytes)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(_fileName))
            {
                throw new Exception("Html文件名不能为空。");
            }

            // With null bytes an empty file is created at the .docx path, and conversion is still
            // attempted.
            if (bytes == null)
            {
                SetServerDocxToHtmlPath();
                // FileMode.Create truncates any existing file of that name, so each call replaces
                // an earlier upload.
                FileStream fileStream = new FileStream(_htmlPath + _fileName + FileType, FileMode.Create, FileAccess.Write);
                fileStream.Close();
                DocxConvertToHtml();
            }
            else
            {
                SetServerDocxToHtmlPath();

                //先把未创建的目录创建后，在进行文件的创建
                FileStream fileStream = new FileStream(_htmlPath + _fileName + FileType, FileMode.Create, FileAccess.Write);
                BinaryWriter objBinWriter = new BinaryWriter(fileStream);

                objBinWriter.Write(bytes);
                objBinWriter.Flush();

                fileStream.Flush();
                objBinWriter.Close();
                fileStream.Close();
                DocxConvertToHtml();
            }
        }
        catch (Exception e)
        {
            // Failures, including conversion errors that DocxConvertToHtml rethrows, are written
            // to the console and not passed to the caller.
            Console.WriteLine(e.Message);
        }
    }

    /// <summary>
    /// 获取服务器保存目录
    /// </summary>
    /// <returns></returns>
    public void SetServerDocxToHtmlPath()
    {
        try
        {
            if (string.IsNullOrWhiteSpace(_fileName))
            {
                throw new Exception("Html文件名不能为空。");
            }

            // Creates the base folder first, then <name>\word inside it, which is where the HTML
            // file is written; any error here is swallowed.
            if (!Directory.Exists(_htmlPath))
            {
                Directory.CreateDirectory(_htmlPath);
            }

            if (!Directory.Exists(_htmlPath + @"\" + _fileName + @"\word"))
            {
                Directory.CreateDirectory(_htmlPath + @"\" + _fileName + @"\word");
            }

        }
        catch { }
    }

    /// <summary>
    ///删除docx文件
    /// </summary>
    public void DeleteDocxFile()
    {
        try
        {
            if (string.IsNullOrWhiteSpace(_fileName))
            {
                throw new Exception("Html文件名不能为空。");
            }

            // Deletes only the temporary .docx, not the HTML or the extracted media; errors such
            // as a missing file are ignored.
            File.Delete(_htmlPath + _fileName + FileType);
        }
        catch { }
    }

    /// <summary>
    /// Docx转换
    /// </summary>
    /// <param name="deleteFile">是否删除源文件true/false</param>
    /// <returns></returns>
    public bool DocxConvertToHtml(bool deleteFile = true)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(_fileName))
            {
                throw new Exception("Html文件名不能为空。");
            }

            // For example, folder "C:\h\" and name "a1" give the docx "C:\h\a1.docx", the output
            // "C:\h\a1\word\a1.html" and the extraction folder "C:\h\a1".
            string docxPath = _htmlPath + _fileName + FileType;
            string outpath = _htmlPath + _fileName + @"\word\" + _fileName + ".html";
            string filepath = _htmlPath + _fileName;

            // The package is opened read-only and must be closed before the .docx can be deleted.
            DocPackage = System.IO.Packaging.Package.Open(docxPath, FileMode.Open, FileAccess.Read);
            //获取document
            System.IO.Packaging.PackagePart part = DocxTransform._getPartByType(DocPackage, @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
            // The styles part is found through the main document part's own relationships, not
            // through the package's.
            System.IO.Packaging.PackagePart sty = DocxTransform._getPartByType(DocPackage, @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles", part);

            //load wordDoc
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities that the
            // part's XML refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(part.GetStream());

            //load style.xml
            System.Xml.XmlDocument xmlSt = new System.Xml.XmlDocument();
            xmlSt.XmlResolver = null;
            xmlSt.Load(sty.GetStream());

            //move style.xml to document.xml
            System.Xml.XmlNode nd = xmlSt.DocumentElement;
            // The styles root is imported under the document root, so the stylesheet can reach
            // both the document and the styles in one tree.
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(nd, true));

            System.Xml.Xsl.XsltSettings set = new System.Xml.Xsl.XsltSettings();
            // Lets the stylesheet call document(), which the default settings turn off.
            set.EnableDocumentFunction = true;

            //Extension,引用文件
            DocxTransform dt = new DocxTransform();
            // The part must be set before the transform, because the extension object's
            // getImagePath reads this part's relationships.
            dt.part = part;
            XsltArgumentList arg = new XsltArgumentList();
            arg.AddExtensionObject(@"http://demo02.com/2007/docxtransform", dt);

            DocxTransform._Transform(xmlDoc, XlsPath, arg, set, outpath);

            //释放资源
            DocPackage.Close();

            //解压文件
            ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
            // Extracts the archive entries that match the media filter into the name folder,
            // keeping their paths inside the archive.
            fastZip.ExtractZip(docxPath, filepath, @"media/\.*");

            //删除原docx文件；
            if (deleteFile)
            {
                DeleteDocxFile();
            }

            return true;
        }
        catch (Exception e)
        {
            Console.Write(e.Message);
            // The package is closed here, since the normal close is skipped when an earlier step
            // throws.
            if (DocPackage != null)
            {
                DocPackage.Close();
            }
            throw e;
        }

    }

    /// <summary>
    /// 读取文件
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public byte[] ReadFile(string filePath)
    {
        FileStream fileStream = null;
        byte[] bytes = new byte[] { };
        try
        {
            fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader objBinReader = new BinaryReader(fileStream);

            //读取文件开始
            objBinReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            // Reads the whole file in one call, with the stream length cast to int.
            bytes = objBinReader.ReadBytes((int)objBinReader.BaseStream.Length);
            return bytes;
        }
        catch (Exception)
        {
            // Any failure to open or read returns the empty array, so the caller cannot tell an
            // unreadable file from an empty one.
            return bytes;
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Close();
            }
        }
    }
}
