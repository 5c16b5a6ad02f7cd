/*
 * Form where the user picks a registration type. RegisterType starts at 0, the int default, until
 * a click or checked-change handler changes it. The OK handler closes the dialog with an OK
 * result, and the close handler exits the whole application.
 */
using System;
using System.Windows.Forms;

namespace OnlineRegister
{
    public partial class Main : Form
    {
        //用户选择的类型
        private int _RegisterType;// 0 硬件注册 1 云注册

        public Main()
        {
            InitializeComponent();
        }

        private void btnSure_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, and ShowDialog returns OK; the
            // caller reads RegisterType only after that.
            DialogResult = DialogResult.OK;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        public int RegisterType
        {
            get { return _RegisterType; }
        }

        private void radHandware_Click(object sender, EventArgs e)
        {
            _RegisterType = 0;
        }

        private void radCloud_CheckedChanged(object sender, EventArgs e)
        {
            _RegisterType = 1;
        }
    }
}
