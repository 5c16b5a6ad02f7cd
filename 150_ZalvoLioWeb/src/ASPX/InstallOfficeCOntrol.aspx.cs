/*
 * Web Forms page code-behind whose load handler is empty, so loading runs no page-specific logic.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ZalvoLio.Web.ASPX
{ 
    public class InstallOfficeCOntrol : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET assigns this from the markup's server head control with ID Head1.
        /// </summary>
        protected HtmlHead Head1;
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
