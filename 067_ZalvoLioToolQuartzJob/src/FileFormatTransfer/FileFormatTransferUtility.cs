using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.FileFormatTransfer
{
    /// <summary>
    /// 文件格式转换工具: which uploaded files the annex-preview conversion (Annex2PreviewLogic,
    /// to PDF/SWF) takes.
    /// </summary>
    public static class FileFormatTransferUtility
    {
        /// <summary>
        /// The office documents and text files a preview is made of.
        /// </summary>
        private static readonly HashSet<string> s_legalExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt", ".rtf", ".wps"
        };

        /// <summary>
        /// 是否为可转换预览的文件格式: the extension as Path.GetExtension gives it (".docx"), any case;
        /// null or empty is not.
        /// </summary>
        public static bool isLegalFile(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }
            string ext = extension.Trim();
            if (!ext.StartsWith("."))
            {
                ext = "." + ext;
            }
            return s_legalExtensions.Contains(ext);
        }
    }
}
