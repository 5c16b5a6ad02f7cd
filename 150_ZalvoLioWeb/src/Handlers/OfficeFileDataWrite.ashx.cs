/*
 * Receives an edited Word file posted in the EDITFILE form field, stores its bytes through
 * TypeTemplateManager, and replies with a plain-text status code. runType "1" stores by objId
 * only; runType "2" stores by object type and id together with file name details, then saves the
 * upload as a .docx under ~/UploadFolder/Html/ and converts it to HTML with DocxHtmlToPage.
 * Replies are "1" for success, "-1" for a failed store or a rejected path, "-100" for a failed
 * conversion, "-1000" for any exception and "-10000" for an unknown runType. When no EDITFILE is
 * posted, nothing is written.
 */
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace ZalvoLio.Web.Handlers
{
    public class OfficeFileDataWrite : IHttpHandler, IRequiresSessionState, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// Resolved through HttpContext.Current when the handler is constructed; since IsReusable
        /// is false, this happens once per request.
        /// </summary>
        readonly string _htmlPath = HttpContext.Current.Server.MapPath("~/UploadFolder/Html/");
        private const string FileType = ".docx";
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            string runType = string.Empty;
            string objType = string.Empty;
            string objId = string.Empty;
            string fileName = string.Empty;
            string filePathAndName = string.Empty;
            string currTypeId = string.Empty;
            if (context.Request["runType"] != null) runType = context.Request["runType"];
            if (context.Request["objType"] != null) objType = context.Request["objType"];
            if (context.Request["objId"] != null) objId = context.Request["objId"];
            if (context.Request["fileName"] != null) fileName = context.Request["fileName"];
            if (context.Request["filePathAndName"] != null) filePathAndName = context.Request["filePathAndName"];
            if (context.Request["currTypeId"] != null) currTypeId = context.Request["currTypeId"];
            LoginUserInfo currUser = ZalvoLio.Common.Web.WebCurrentUserInfo.CurrentUserInfo;
            if ("1".Equals(runType))
            {
                var t = context.ApplicationInstance.Context.Request.Files;
                try
                {
                    HttpPostedFile file = context.Request.Files["EDITFILE"];
                    if (file != null)
                    {
                        int filelength = file.ContentLength;
                        // The buffer is sized to the upload's reported ContentLength.
                        var buff = new byte[filelength];//设定一个缓冲
                        file.InputStream.Read(buff, 0, filelength);
                        context.Response.Write(new TypeTemplateManager(currUser).SetWordStream(objId, buff) ? "1" : "-1");//上传
                    }
                }
                catch (Exception ex)
                {
                    // The exception message goes only to the console; the client sees just -1000.
                    System.Console.WriteLine(ex.Message);
                    context.Response.Write("-1000");
                }
            }
            else if ("2".Equals(runType))
            {
                var t = context.ApplicationInstance.Context.Request.Files;
                try
                {
                    HttpPostedFile file = context.Request.Files["EDITFILE"];
                    if (file != null)
                    {
                        // GetFullPath resolves any ".." segments in fileName, so the check below
                        // sees the real target; e.g. fileName "..\x" resolves outside the Html
                        // folder and gets "-1" before anything is stored.
                        string htmlFilePath = Path.GetFullPath(Path.Combine(_htmlPath, fileName + FileType));
                        if (!IsInsideHtmlPath(htmlFilePath))
                        {
                            context.Response.Write("-1");
                            return;
                        }
                        int filelength = file.ContentLength;
                        var buff = new byte[filelength];//设定一个缓冲
                        file.InputStream.Read(buff, 0, filelength);
                        // A non-numeric objType makes Convert.ToInt32 throw, which the catch
                        // reports as -1000.
                        string result = (new TypeTemplateManager(currUser).SetWordStream((CrmBizObjectType)Convert.ToInt32(objType), objId, buff, fileName, filePathAndName, currTypeId)) ? "1" : "-1";//上传
                        if (result != "1")
                            context.Response.Write("-1");
                        else
                        {
                            // The docx is saved to disk only after the store succeeds, and before
                            // DocxConvertToHtml is called, following SetServerDocxToHtmlPath.
                            DocxHtmlToPage convert = new DocxHtmlToPage(fileName);
                            convert.SetServerDocxToHtmlPath();
                            file.SaveAs(htmlFilePath);
                            var convertResult = convert.DocxConvertToHtml();
                            context.Response.Write(convertResult ? "1" : "-100");
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    context.Response.Write("-1000");
                }
            }
            else
            {
                context.Response.Write("-10000");
                // Response.End stops further processing of the request after the code is written.
                context.Response.End();
            }
        }
        /// <summary>
        /// Appending the separator keeps a sibling folder sharing the prefix, such as "Html2", from
        /// passing; e.g. "...\Html2\a.docx" does not start with "...\Html\". The comparison ignores
        /// case.
        /// </summary>
        private bool IsInsideHtmlPath(string path)
        {
            string basePath = Path.GetFullPath(_htmlPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
