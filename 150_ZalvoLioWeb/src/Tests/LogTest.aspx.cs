/*
 * Diagnostic page that writes a fixed message through the Enterprise Library Logger on every load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZalvoLio.Web.Tests {
    public class LogTest: System.Web.UI.Page {
        protected HtmlForm form1;

        protected void Page_Load( object sender, EventArgs e ) {
            Logger.Write( "xxxxx" );
            
        }
    }
}
