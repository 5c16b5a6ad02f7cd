/*
 * On first load, shows the message of the innermost exception behind the server's last error in
 * lbError, HTML-encoded, then clears that error.
 */
using System;
using ZalvoLio.BLL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.ASPX
{
    public class Error : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl lbError;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // GetBaseException follows InnerException down to the deepest cause.
                Exception lastError = Server.GetLastError();
                if (lastError != null)
                    lbError.InnerHtml = Server.HtmlEncode(lastError.GetBaseException().Message);
                Server.ClearError();
            }
        }
    }
}
