using System;
using System.IO;
using System.Net;
using System.Text;

namespace ZalvoLio.Frame.Http
{
    /// <summary>
    /// HTTP 请求工具：GET、POST（请求体为流）、上传文件、下载文件，返回应答文本
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// 请求超时（毫秒）
        /// </summary>
        public static int Timeout = 100000;

        private static HttpWebRequest CreateRequest(string url, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // Timeout is read when the request is created, so changing it affects only later
            // requests. 100000 ms is 100 s.
            request.Timeout = Timeout;
            // Each request closes its connection instead of reusing a pooled one.
            request.KeepAlive = false;
            return request;
        }

        private static string ReadResponse(HttpWebRequest request, Encoding encoding)
        {
            // GetResponse throws WebException on non-success status codes, so error bodies never
            // come back as a return value.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream, encoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// GET 请求
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="encoding">应答文本的编码，null 为 UTF-8</param>
        /// <returns>应答文本</returns>
        public static string HttpGet(string url, Encoding encoding = null)
        {
            var request = CreateRequest(url, "GET");
            return ReadResponse(request, encoding);
        }

        /// <summary>
        /// POST 请求，从流的当前位置读到末尾作为请求体
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="data">请求体，null 时发送空请求体</param>
        /// <param name="encoding">应答文本的编码，null 为 UTF-8</param>
        /// <returns>应答文本</returns>
        public static string HttpPost(string url, Stream data, Encoding encoding = null)
        {
            var request = CreateRequest(url, "POST");
            // The body is always labeled JSON, whatever the stream holds.
            request.ContentType = "application/json; charset=utf-8";
            byte[] body;
            if (data == null)
            {
                body = new byte[0];
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    // Copies from the current position. A stream already read to its end sends an
                    // empty body.
                    data.CopyTo(ms);
                    body = ms.ToArray();
                }
            }
            // ContentLength must be set before GetRequestStream. Buffering the whole body first is
            // what makes its length known.
            request.ContentLength = body.Length;
            using (var rs = request.GetRequestStream())
            {
                rs.Write(body, 0, body.Length);
            }
            return ReadResponse(request, encoding);
        }

        /// <summary>
        /// 以 multipart/form-data 上传一个文件
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="file">上传的文件</param>
        /// <returns>应答文本</returns>
        public static string HttpUploadFile(string url, HttpUploadingFile file)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            // The boundary comes from the clock's tick count in hex. It must not occur inside the
            // file bytes.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            var request = CreateRequest(url, "POST");
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            byte[] body = BuildMultipartBody(boundary, file);
            request.ContentLength = body.Length;
            using (var rs = request.GetRequestStream())
            {
                rs.Write(body, 0, body.Length);
            }
            return ReadResponse(request, null);
        }

        /// <summary>
        /// 组织 multipart/form-data 请求体
        /// </summary>
        internal static byte[] BuildMultipartBody(string boundary, HttpUploadingFile file)
        {
            var header = new StringBuilder();
            header.Append("--").Append(boundary).Append("\r\n");
            // file.Data must be non-null. filelength is its byte count, the same bytes written
            // after this header.
            header.AppendFormat("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"; filelength={2}\r\n", file.FieldName, file.FileName, file.Data.Length);
            header.Append("Content-Type: application/octet-stream\r\n\r\n");
            // The header is UTF-8 so non-ASCII file names keep their characters. The tail is pure
            // ASCII.
            byte[] head = Encoding.UTF8.GetBytes(header.ToString());
            // The two trailing dashes mark the closing delimiter that ends the multipart body.
            byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            using (var ms = new MemoryStream())
            {
                ms.Write(head, 0, head.Length);
                ms.Write(file.Data, 0, file.Data.Length);
                ms.Write(tail, 0, tail.Length);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 下载文件到目录
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="filePath">保存的目录</param>
        /// <param name="FileName">保存的文件名（不含目录）</param>
        /// <param name="useServerFileName">true 时用服务器给出的文件名（Content-Disposition），否则用新的唯一文件名</param>
        public static void HttpDownFile(string url, string filePath, out string FileName, bool useServerFileName)
        {
            var request = CreateRequest(url, "GET");
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // The content type is checked before anything is written, so an error reply is
                // never saved as a file.
                string contentType = response.ContentType ?? "";
                // 出错时服务器返回的是 JSON 或文本而不是文件
                if (contentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase)
                    || contentType.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase))
                {
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        // Throws with the server's text. No directory or file has been created at
                        // this point.
                        throw new WebException("下载文件失败：" + reader.ReadToEnd());
                    }
                }

                string serverName = GetFileNameFromDisposition(response.Headers["Content-Disposition"]);
                if (string.IsNullOrEmpty(serverName))
                    serverName = Path.GetFileName(response.ResponseUri.AbsolutePath);
                if (useServerFileName && !string.IsNullOrEmpty(serverName))
                    FileName = serverName;
                else
                    FileName = Guid.NewGuid().ToString("N") + Path.GetExtension(serverName ?? "");

                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);
                // FileMode.Create overwrites an existing file of the same name.
                using (var stream = response.GetResponseStream())
                using (var fs = new FileStream(Path.Combine(filePath, FileName), FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fs);
                }
            }
        }

        /// <summary>
        /// 从 Content-Disposition 取出文件名，如 attachment; filename="a.jpg" 得 a.jpg
        /// </summary>
        internal static string GetFileNameFromDisposition(string disposition)
        {
            if (string.IsNullOrEmpty(disposition))
                return null;
            // Only the first filename= part is used. filename*= does not match because the prefix
            // differs.
            foreach (var part in disposition.Split(';'))
            {
                var p = part.Trim();
                if (p.StartsWith("filename=", StringComparison.OrdinalIgnoreCase))
                {
                    var name = p.Substring("filename=".Length).Trim().Trim('"');
                    // Any directory part is dropped, so ../x.jpg is saved as x.jpg.
                    return Path.GetFileName(name);
                }
            }
            return null;
        }
    }
}
