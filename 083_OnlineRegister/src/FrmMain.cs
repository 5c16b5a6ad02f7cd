/*
 * Sends the typed dongle number to the registration web service and shows the message the service
 * returns in the read-only result box.
 */
using System;
using System.Windows.Forms;

namespace OnlineRegister
{
    /// <summary>
    /// 硬件注册：按软件狗号向注册服务取注册结果（RegisterInfoHandle.GetActiveCodeByDog）。
    /// </summary>
    public partial class FrmMain : Form
    {
        public FrmMain()
        {
            InitializeComponent();
        }

        private void btnGetResult_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input stops here, before any service call.
            if (this.txtDogNo.Text.Trim().Length == 0)
            {
                MessageBox.Show("狗号不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The call blocks the UI thread, and the finally block re-enables the button even when
            // the call throws.
            btnGetResult.Enabled = false;
            try
            {
                string errMsg;
                RegWS.RegisterInfoHandle ws = new RegWS.RegisterInfoHandle();
                ws.GetActiveCodeByDog(this.txtDogNo.Text.Trim(), out errMsg);
                this.txRegResult.Text = errMsg;
            }
            catch (Exception ex)
            {
                // Any exception from the call, such as a failed connection, is shown both in the
                // result box and in a message box.
                this.txRegResult.Text = ex.Message;
                MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                btnGetResult.Enabled = true;
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
