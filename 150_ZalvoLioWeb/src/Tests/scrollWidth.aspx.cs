/*
 * Code-behind for the scrollWidth test page, whose Page_Load is empty, so requests render only the
 * page's markup with no server-side logic.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZalvoLio.Common.Resources;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;

namespace ZalvoLio.Web.Tests
{
    public class scrollWidth : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
