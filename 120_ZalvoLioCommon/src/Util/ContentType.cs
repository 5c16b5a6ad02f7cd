/*
 * Maps a file extension to a MIME type through the MimeMapping table in System.Web.
 */
namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 按文件扩展名（如 ".gif"）取 HTTP 内容类型，未知扩展名为 application/octet-stream
    /// </summary>
    public static class ContentType
    {
        public static string GetType(string extName)
        {
            // Null, empty or blank input skips the lookup.
            if (string.IsNullOrWhiteSpace(extName))
                return "application/octet-stream";
            // A placeholder file name is built, so "gif" and ".gif" both map to image/gif.
            return System.Web.MimeMapping.GetMimeMapping("file" + (extName.StartsWith(".") ? extName : "." + extName));
        }
    }
}
