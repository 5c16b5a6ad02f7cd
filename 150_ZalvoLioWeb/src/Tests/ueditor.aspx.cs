/*
 * Code-behind for another test page whose empty load handler leaves all output to its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ZalvoLio.Web.Tests {
    public partial class ueditor : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {

        }
    }
}
