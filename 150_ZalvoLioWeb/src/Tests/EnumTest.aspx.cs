/*
 * Test page that fills a label with the script form EnumConvert builds from the TEST enum type.
 */
using System;
using ZalvoLio.Frame.Const;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.ProductModules;
using System.Reflection;

namespace ZalvoLio.Web.Tests
{
    public partial class EnumTest : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Label1.Text = EnumConvert.ToJsEnumType(typeof(TEST));
        }

        public string GetEnumName(Enum e)
        {
            // Reads the static field named by the value and returns its integer value as text, not
            // its name.
            return ((int)(e.GetType().InvokeMember(e.ToString(), BindingFlags.GetField, null, null, null))).ToString();
        }
    }
}
