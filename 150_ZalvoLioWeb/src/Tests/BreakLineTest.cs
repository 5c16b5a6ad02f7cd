/*
 * Defines a Web Forms page class whose load handler is empty.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Tests
{
    public class BreakLineTest : Page
    {
        /// <summary>
        /// No code runs here when the page loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
