using System;
using System.IO;

namespace ZalvoLio.Frame.Http
{
    /// <summary>
    /// 上传的文件：表单字段名、文件名和文件内容，由 HttpUtil.HttpUploadFile 以 multipart/form-data 发送
    /// </summary>
    public class HttpUploadingFile
    {
        /// <summary>
        /// 微信素材接口要求的表单字段名
        /// </summary>
        public const string DefaultFieldName = "media";

        /// <summary>
        /// 按内存中的内容上传
        /// </summary>
        /// <param name="data">文件内容</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fieldName">表单字段名</param>
        public HttpUploadingFile(byte[] data, string fileName, string fieldName)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            Data = data;
            FileName = fileName;
            FieldName = string.IsNullOrEmpty(fieldName) ? DefaultFieldName : fieldName;
        }

        /// <summary>
        /// 按本地文件上传，表单字段名为 media
        /// </summary>
        /// <param name="filePath">本地文件路径</param>
        /// <param name="fileName">上传时使用的文件名</param>
        public HttpUploadingFile(string filePath, string fileName)
            : this(File.ReadAllBytes(filePath), string.IsNullOrEmpty(fileName) ? Path.GetFileName(filePath) : fileName, DefaultFieldName)
        {
        }

        /// <summary>
        /// 表单字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件内容
        /// </summary>
        public byte[] Data { get; set; }
    }
}
