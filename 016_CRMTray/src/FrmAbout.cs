/*
 * About dialog of the tray tool that shows the application's product version below its name and
 * closes on OK.
 */
using System;
using System.Windows.Forms;

namespace CRMTray
{
    /// <summary>
    /// 关于：系统工具的名称和版本。
    /// </summary>
    public partial class FrmAbout : Form
    {
        public FrmAbout()
        {
            InitializeComponent();
            this.lblVersion.Text = "版本：" + Application.ProductVersion;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
