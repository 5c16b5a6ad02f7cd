/*
 * Declares six Web Forms page classes, and every Page_Load handler is empty, so requesting any of
 * these pages renders only its markup with no code-behind logic. The protected control fields in
 * formSerialize, datetime and dataviewtest3 are filled in by the page framework from controls in
 * the markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Tests
{
    public class regextest : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
              
           
        }
    }


    public class iframeTest : System.Web.UI.Page
    {


        protected void Page_Load(object sender, EventArgs e)
        {
           
            
        }
    }


    public class formSerialize1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }

    public class formSerialize : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET assigns these fields only when a server control in the markup has the same ID; a
        /// field with no matching control stays null.
        /// </summary>
        protected HtmlForm form1;
        protected TextBox TextBox1;
        protected TextBox TextBox2;
        protected TextBox TextBox3;
        protected ListBox ListBox1;
        protected DropDownList DropDownList1;
        protected CheckBoxList CheckBoxList1;
        protected RadioButtonList RadioButtonList1;

        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }


    public class datetime : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }

    public class dataviewtest3 : System.Web.UI.Page
    {
        /// <summary>
        /// Head1 is bound only if the page's head element is marked runat="server" with this ID.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        protected void Page_Load(object sender, EventArgs e)
        {


        }
    }
}
