/*
 * Serves the Android client package at ~/Download/CrmClient.apk as a file download through
 * FileDownResult, taking the display name from the file and the content type from its extension.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.IO;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using System.Web.UI;
using ZalvoLio.Business.UserHome;

namespace ZalvoLio.Web.Controllers
{
    public class MobileDownLoadController : Controller
    {
        [HttpGet]
        public ActionResult ApkDownload()
        {
            try
            {
                ZalvoLio.Common.Web.FileDownResult fdr = new ZalvoLio.Common.Web.FileDownResult();
                string path = Server.MapPath("~/Download/CrmClient.apk");
                // FileInfo supplies only the name and the extension here, and constructing it does
                // not require the file to exist.
                FileInfo file = new FileInfo(path);
                fdr.FileDisplayName = file.Name;
                fdr.FileFullPath = path;
                fdr.ContentType = ContentType.GetType(file.Extension);
                fdr.IsDirectOpen = false;
                fdr.IsDeleteFile = false;
                fdr.FileIsBinary = false;
                return fdr;

            }
            catch (Exception ex)
            {
                return View("Error", null, ex.Message);
            }
        }
    }
}
