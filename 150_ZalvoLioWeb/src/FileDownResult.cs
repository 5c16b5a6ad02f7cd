/*
 * Sends a file from disk to the HTTP response as an MVC action result. Callers set FileFullPath
 * and any optional settings before the framework calls ExecuteResult: encoding, content type,
 * display name, memory loading, inline versus attachment, and deletion after sending. If the file
 * is missing, ExecuteResult writes a localized message. Otherwise it sets the headers, writes the
 * file, and optionally deletes it.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.IO;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web
{
    public class FileDownResult : ActionResult
    {
        private string _ContentType = "application/octet-stream";
        /// <summary>
        /// Default response encoding, which the FileEncoding setter replaces.
        /// </summary>
        private Encoding _FileEncoding = Encoding.GetEncoding("GB2312");
        private bool _IsDeleteFile;
        private string _FileDisplayName;
        private bool _readIntoMemory;
        private bool _IsDirectOpen;

        /// <summary>
        /// 文件完整路径
        /// </summary>
        public string FileFullPath { get; set; }

        public Encoding FileEncoding
        {
            get
            {
                return _FileEncoding;
            }
            set
            {
                _FileEncoding = value;
            }
        }

        public string FileDisplayName
        {
            get
            {
                // Falls back to the file-name part of FileFullPath, so C:\tmp\report.xls gives
                // report.xls. The value is cached, so a later change to FileFullPath does not
                // update it.
                if (string.IsNullOrEmpty(_FileDisplayName))
                {
                    _FileDisplayName = Path.GetFileName(FileFullPath);
                }
                return _FileDisplayName;
            }
            set
            {
                _FileDisplayName = value;
            }
        }

        public string ContentType
        {
            get
            {
                return _ContentType;
            }
            set
            {
                // Null, empty or whitespace values are ignored, so the octet-stream default or the
                // previous type is kept.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _ContentType = value;
                }
            }
        }

        public bool IsDeleteFile
        {
            get
            {
                return _IsDeleteFile;
            }
            set
            {
                _IsDeleteFile = value;
            }
        }

        public bool ReadIntoMemory
        {
            get
            {
                return _readIntoMemory;
            }
            set
            {
                _readIntoMemory = value;
            }
        }

        public bool IsDirectOpen
        {
            get
            {
                return _IsDirectOpen;
            }
            set
            {
                _IsDirectOpen = value;
            }
        }

        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;
            // Output is unbuffered and expires at once, so content goes out as it is written.
            response.BufferOutput = false;
            response.Expires = 0;
            // A missing file produces only the localized not-found text as the body. No headers
            // are set and nothing is deleted.
            if (!File.Exists(FileFullPath))
            {
                response.Write(UILang.CrmCommon.FILE_NOTEXIST);
                return;
            }

            response.ClearContent();
            response.ContentEncoding = _FileEncoding;
            response.ContentType = _ContentType;

            // Reading the property here triggers the path-based fallback name. For IE the name is
            // URL-path encoded.
            string displayName = FileDisplayName;
            if (context.HttpContext.Request.Browser.Browser == "IE")
            {
                displayName = context.HttpContext.Server.UrlPathEncode(displayName);
            }
            // Any content type containing "image" (for example image/png), or IsDirectOpen, is
            // shown inline. Everything else is sent as an attachment.
            if (_ContentType.IndexOf("image") != -1 || _IsDirectOpen)
            {
                response.AddHeader("Content-Disposition", string.Format("inline;filename={0}", displayName));
            }
            else
            {
                response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", displayName));
            }

            // The second argument decides whether the file is read into memory before it is
            // written.
            response.WriteFile(FileFullPath, _readIntoMemory);

            // Deletion runs only after writing. Any failure is swallowed, so the file may remain
            // on disk.
            if (IsDeleteFile)
            {
                try
                {
                    File.Delete(FileFullPath);
                }
                catch { }
            }
        }
    }
}
