/*
 * Code-behind class htmleditor, whose Page_Load is empty, so the page runs no server logic.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace ZalvoLio.Web.Tests {
    public class htmleditor : System.Web.UI.Page {
        protected void Page_Load( object sender, EventArgs e ) {

        }
    }
}
