/*
 * Code-behind whose Page_Load does nothing, so the page runs no server-side logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DoddleReport;

namespace ZalvoLio.Web.Tests {
    public class TabPanelTest: System.Web.UI.Page {
        protected void Page_Load( object sender, EventArgs e ) {

        }
    }
}
