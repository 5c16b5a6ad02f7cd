/*
 * Test page code-behind that declares a server form and a FileUpload control named Filedata.
 * Page_Load is empty, so this code processes no upload.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace ZalvoLio.Web.Tests
{
    public partial class UploadTest : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected FileUpload Filedata;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
