/*
 * HTTP handler that receives a single uploaded file from the "Filedata" form field. It checks the
 * file's extension against the configured allow-list and its size against the configured maximum.
 * It then stores the file under a new GUID name in a temporary or permanent folder supplied by
 * AnnexManager. On success it writes the URL prefix plus the file name with status 200. On failure
 * it logs the error and writes the message with status 500. IsReusable returns false, so instances
 * are not shared between requests.
 */
using System;
using System.Web;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using System.Data.SqlClient;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Handlers
{
    /// <summary>
    /// 附件上传Handler，与官方的CommonUploadHandler.ashx不同的是
    /// 1、用于替换类CommonUploadHandler.cs，填写用途
    /// 2、支持大文件的上传
    /// 3、支持文件尺寸的临时存储于正式存储之分
    /// 4、支持累进Temp粘性存储
    /// </summary>
    public class AnnexUploadHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            HttpPostedFile objFile = request.Files["Filedata"];

            try
            {
                // The extension is the last dot-separated piece of the name, in lower case. For
                // example, "report.final.PDF" gives "pdf". A name with no dot uses the whole name
                // as its extension.
                string[] fileArray = objFile.FileName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string fileEXT = fileArray[fileArray.Length - 1].ToLower();
                AnnexConfigInfo annexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);
                if (!IsAllowedExtension(annexConfig.UploadFileExtType, fileEXT)) throw new Exception("不允许上传“*." + fileEXT + "”类型的文件");
                // Compares bytes with bytes. A file exactly at the limit is accepted.
                if (annexConfig.UploadFileMaxSize < objFile.ContentLength) throw new Exception("文件尺寸超出大小限制(最大允许上传" + ViewHelper.GetFileSizeString(annexConfig.UploadFileMaxSize) + "的文件");

                string storeUrlPre;
                // A missing or blank isTemp means temporary storage. A value that is neither
                // "true" nor "false" makes Convert.ToBoolean throw, and the catch turns that into
                // a 500 response.
                bool isTemp = string.IsNullOrWhiteSpace(request["isTemp"]) ? true : Convert.ToBoolean(request["isTemp"]);
                string storeAbsDir = AnnexManager.createUploadFileDir(isTemp, out storeUrlPre);
                // A GUID is used as the stored name, so the file keeps only its extension and not
                // its client-side name.
                string filename = Guid.NewGuid().ToString() + "." + fileEXT;
                objFile.SaveAs(storeAbsDir + filename);

                response.StatusCode = 200;
                response.Write(storeUrlPre + filename);
            }
            catch (Exception exp)
            {
                ViewHelper.WriteWebErrorToLogFile(context.Request, exp);
                response.StatusCode = 500;
                response.Write(exp.Message);
                response.End();
            }
            finally
            {
                //中断服务器执行线程
                response.End();
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        private static bool IsAllowedExtension(string allowedList, string fileEXT)
        {
            // An empty allow-list rejects every file.
            if (string.IsNullOrEmpty(allowedList) || string.IsNullOrEmpty(fileEXT)) return false;
            // Separators and wildcard characters are all split away, so a list like "*.jpg;*.png"
            // or "jpg, png" becomes ["jpg", "png"]. The comparison below then ignores case.
            string[] items = allowedList.Split(new char[] { ';', ',', '|', ' ', '*', '.', '/', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in items)
            {
                if (string.Equals(item.Trim(), fileEXT, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
        #endregion
    }
}
