/*
 * Sends a fixed Word document as a download when the page loads, setting the MIME type and an
 * attachment filename header.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZalvoLio.Web.Tests
{
    public partial class DocDownload: System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Clear();
            Response.ContentType = "application/msword";


            string filename = "xxxxxx.doc";

            // Only IE gets the URL-path-encoded filename; other browsers receive it unchanged.
            if (Request.Browser.Browser == "IE")
            {
                filename = Server.UrlPathEncode(filename);
            }
            Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", filename));
            Response.WriteFile("xxxxxx.doc");
        }
    }
}
