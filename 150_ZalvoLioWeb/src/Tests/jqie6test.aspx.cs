/*
 * Code-behind with an empty Page_Load, so the page runs no server-side logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace ZalvoLio.Web.Tests {
    public class jqie6test : System.Web.UI.Page {

        protected void Page_Load( object sender, EventArgs e ) {

        }
    }
}
