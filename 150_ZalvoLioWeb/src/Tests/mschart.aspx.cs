/*
 * Code-behind for a page with a form and a chart control.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace ZalvoLio.Web.Tests
{
    public partial class mschart : System.Web.UI.Page
    {
        /// <summary>
        /// The chart is not configured or bound here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
