/*
 * Sends a file to the browser, either from an in-memory byte array or from a file on disk, with
 * content type, encoding and Content-Disposition name taken from its properties. The byte-array
 * path skips three steps that the disk path has: the existence check, the HTML redirect and the
 * delete-after-send. Image content types and IsDirectOpen make the browser show the file inline;
 * anything else is offered as an attachment.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Hosting;
using System.IO;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Common.Web
{
    public class FileDownResult : ActionResult
    {
        bool _IsDeleteFile = false;
        string _FileDisplayName = null;
        //下载结束删除下载的文件
        public bool IsDeleteFile
        {
            get { return _IsDeleteFile; }
            set { _IsDeleteFile = value; }
        }
        public string FileFullPath { get; set; }
        //文件编码格式
        private Encoding _FileEncoding = Encoding.GetEncoding("GB2312");
        public Encoding FileEncoding
        {
            get { return _FileEncoding; }
            set { _FileEncoding = value; }
        }
        //文件下载保存时的保存名称
        public string FileDisplayName
        {
            get
            {
                // The fallback is cached in the field, so later changes to FileFullPath no longer
                // change the name; for a path ending in a.xls, the name is a.xls.
                if (string.IsNullOrEmpty(_FileDisplayName))
                    _FileDisplayName = Path.GetFileName(FileFullPath);
                return _FileDisplayName;
            }
            set { _FileDisplayName = value; }
        }
        //文件类型
        private string _ContentType = "application/octet-stream";
        public string ContentType
        {
            get
            {
                return _ContentType;
            }
            set
            {
                // Blank values are ignored and the previous type is kept.
                if (!string.IsNullOrWhiteSpace(value))
                    _ContentType = value;
            }
        }
        // 是否将文件读取到服务器内存后再发送，解决word文档打开标题变为web_
        private bool _readIntoMemory = false;
        public bool ReadIntoMemory
        {
            get { return _readIntoMemory; }
            set { _readIntoMemory = value; }
        }

        private bool _IsDirectOpen = false;
        public bool IsDirectOpen
        {
            get { return _IsDirectOpen; }
            set { _IsDirectOpen = value; }
        }

        /// <summary>
        /// 生成的HTML文件地址
        /// </summary>
        public string HtmlFilePath { get; set; }

        /// <summary>
        /// 文件类型为二进制时设为true；不需要设置FileFullPath属性
        /// </summary>
        public bool FileIsBinary { get; set; }

        public byte[] BinaryData { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;
            // Output is streamed rather than buffered, and Expires = 0 asks clients not to cache
            // the download.
            response.BufferOutput = false;
            response.Expires = 0;
            if (FileIsBinary)
            {
                response.ClearContent();
                response.ContentEncoding = _FileEncoding;
                response.ContentType = _ContentType;
                string fileName = FileDisplayName;
                // Only the IE browser gets the URL-encoded name; other browsers receive the name
                // unchanged in the header.
                if (context.HttpContext.Request.Browser.Browser == "IE")
                    fileName = context.HttpContext.Server.UrlPathEncode(fileName);
                // The match is case-sensitive, so image/png is shown inline while Image/PNG falls
                // through to attachment.
                if (_ContentType.IndexOf("image") != -1 || _IsDirectOpen)
                    response.AddHeader("Content-Disposition", string.Format("inline;filename={0}", fileName));
                else
                    response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", fileName));//附件方式下载
                response.BinaryWrite(BinaryData);
            }
            else
            {
                // A missing file produces the not-exist text in the response, with headers left as
                // they are and nothing deleted.
                if (!System.IO.File.Exists(FileFullPath))
                {
                    response.Write(CrmCommon.FILE_NOTEXIST);
                    return;
                }
                response.ClearContent();
                response.ContentEncoding = _FileEncoding;
                response.ContentType = _ContentType;
                string fileName = FileDisplayName;
                if (context.HttpContext.Request.Browser.Browser == "IE")
                    fileName = context.HttpContext.Server.UrlPathEncode(fileName);

                // 如果指定了HTML文件地址，则直接转向
                if (!string.IsNullOrWhiteSpace(HtmlFilePath))
                {
                    // The redirect happens before Content-Disposition is added and before the file
                    // is written or deleted.
                    response.Redirect(HtmlFilePath);
                    return;
                }

                if (_ContentType.IndexOf("image") != -1 || _IsDirectOpen)
                    response.AddHeader("Content-Disposition", string.Format("inline;filename={0}", fileName));
                else
                    response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", fileName));//附件方式下载

                
                // The second argument chooses whether the whole file is read into memory before it
                // is sent.
                response.WriteFile(FileFullPath, _readIntoMemory);
                if (IsDeleteFile)
                {
                    // Delete failures, such as a file still in use, are swallowed so they do not
                    // affect the download result.
                    try
                    {
                        System.IO.File.Delete(FileFullPath);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
