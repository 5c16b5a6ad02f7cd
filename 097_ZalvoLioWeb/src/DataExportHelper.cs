/*
 * Builds redirect URLs for the export success and failure pages by joining URL-encoded values into
 * a key=value query string, Base64-encoding it and appending it after '?', and turns such a query
 * back into a Hashtable. UrlDataWrapout reverses either wrapper: it Base64-decodes, splits on '&'
 * and URL-decodes each value.
 */
using System;
using System.Collections;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using System.Web;
namespace ZalvoLio.Web
{
    /// <summary>
    /// 数据导出帮助类。
    /// </summary>
    public static class DataExportHelper
    {
        /// <summary>
        /// 生成导出成功转向的URL地址
        /// </summary>
        /// <param name="displayFileName">用户看到的导出文件名，注意文件后缀。</param>
        /// <param name="tempFileName">服务器实际的文件名，注意文件后缀。</param>
        /// <returns></returns>
        public static string SuccessUrlWrapin(string displayFileName, string tempFileName)
        {
            string p = string.Format("displayFileName={0}&tempFileName={1}", HttpUtility.UrlEncode(displayFileName), tempFileName);
            string url = ResourceRef.Url("~/Common/DataExportSuccess/?") + p.Base64Encode();
            return url;
        }

        /// <summary>
        /// 生成导出失败时转向的URL地址
        /// </summary>
        /// <param name="message">提示信息。</param>
        /// <param name="reUrl">要进行关闭操作的URL地址。</param>
        /// <returns></returns>
        public static string FailedUrlWrapin(string message, string reUrl)
        {
            string p = string.Format("message={0}&url={1}", HttpUtility.UrlEncode(message), HttpUtility.UrlEncode(reUrl));

            string url = ResourceRef.Url("~/Common/DataExportFailed/?") + p.Base64Encode();
            return url;
        }

        /// <summary>
        /// 解析导出成功转向的URL地址中的数据
        /// </summary>
        /// <param name="queryString"></param>
        /// <returns></returns>
        public static Hashtable UrlDataWrapout(string queryString)
        {
            Hashtable ht = new Hashtable();
            if (!string.IsNullOrEmpty(queryString))
            {
                if (queryString.StartsWith("?"))
                {
                    queryString = queryString.Substring(1);
                }
                // The whole payload is Base64-decoded before splitting on '&'; empty segments,
                // such as those left by a trailing '&', are dropped.
                string[] arry = queryString.Base64Decode().Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0, size = arry.Length; i < size; i++)
                {
                    int index = arry[i].IndexOf('=');
                    // Skips segments with no '=' (index -1) or with an empty key (index 0).
                    if (index <= 0)
                    {
                        continue;
                    }
                    // Splits at the first '=' only, so 'url=a=b' gives key url and value a=b; a
                    // repeated key makes Hashtable.Add throw.
                    ht.Add(arry[i].Substring(0, index), HttpUtility.UrlDecode(arry[i].Substring(index + 1)));
                }
            }
            return ht;
        }
    }
}
