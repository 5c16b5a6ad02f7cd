/*
 * Gathers a server name and login, lists that server's databases through SMOHelper, then builds a
 * connection string with DbConfig for the chosen database and tests it before exposing anything.
 * Connect only fills the database drop-down. The drop-down keeps its default editable style, so a
 * name can also be typed and OK pressed without connecting first. The public properties are
 * written only after TestDBConnect passes, so callers must check isConnectedOK before reading
 * them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.SqlHandle;

namespace DataExport
{
    /// <summary>
    /// 连接CRM数据库：输入数据库服务器、登录名和密码，连接后选择CRM数据库。确定时连接选中的数据库，
    /// 连接成功 isConnectedOK 为 true，Constr 等为这次连接的信息；取消或连接不上时为 false。
    /// 数据导入和数据导出窗体打开时先显示它。
    /// </summary>
    public class FormLogin : Form
    {
        private readonly TextBox txtServer = new TextBox();
        private readonly TextBox txtUser = new TextBox();
        private readonly TextBox txtPwd = new TextBox();
        private readonly ComboBox cbDataBase = new ComboBox();
        private readonly Button btnConnect = new Button();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public FormLogin(Form owner)
        {
            this.Owner = owner;
            this.Text = "连接CRM数据库";
            this.ClientSize = new Size(330, 170);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Rows sit 28 pixels apart, from top 12 to 96; each label is drawn 4 pixels lower so
            // its text lines up with the input.
            AddRow("数据库服务器：", txtServer, 12);
            AddRow("登录名：", txtUser, 40);
            AddRow("密码：", txtPwd, 68);
            AddRow("CRM数据库：", cbDataBase, 96);
            txtUser.Text = "sa";
            txtPwd.PasswordChar = '*';
            // Overrides the 206 width set by AddRow, so the drop-down ends at x 230 (110 + 120),
            // leaving room for the Connect button at x 236.
            cbDataBase.Width = 120;
            btnConnect.Text = "连接";
            btnConnect.Location = new Point(236, 94);
            btnConnect.Size = new Size(80, 23);
            btnConnect.Click += btnConnect_Click;
            btnOK.Text = "确定";
            btnOK.Location = new Point(160, 134);
            btnOK.Click += btnOK_Click;
            btnCancel.Text = "取消";
            btnCancel.Location = new Point(241, 134);
            // Cancel closes the dialog without touching the properties, so isConnectedOK stays
            // false.
            btnCancel.DialogResult = DialogResult.Cancel;
            // Enter runs btnOK_Click. btnOK has no DialogResult of its own, so the dialog closes
            // only when that handler sets one.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.Add(btnConnect);
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
        }

        public bool isConnectedOK { get; private set; }

        public string Constr { get; private set; }

        public string Server { get; private set; }

        public string DataBase { get; private set; }

        public string User { get; private set; }

        public string Pwd { get; private set; }

        /// <summary>
        /// Places the label at x 12 and the input at x 110 with width 206, so inputs end at x 316
        /// inside the 330-wide client area.
        /// </summary>
        private void AddRow(string caption, Control input, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Location = new Point(12, top + 4);
            input.Location = new Point(110, top);
            input.Width = 206;
            this.Controls.Add(label);
            this.Controls.Add(input);
        }

        /// <summary>
        /// 连接服务器，列出服务器上的数据库。
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            // A server name of only spaces is treated as empty.
            if (txtServer.Text.Trim().Length == 0)
            {
                MessageBox.Show("请输入数据库服务器！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The password is passed untrimmed, unlike server and user; the OK path does the
                // same.
                SMOHelper sh = new SMOHelper(txtServer.Text.Trim(), txtUser.Text.Trim(), txtPwd.Text, false);
                sh.Connect();
                // On an exception this line is skipped, so the previous database list stays in the
                // drop-down.
                cbDataBase.DataSource = sh.GetDatabaseNameList();
            }
            catch (Exception ex)
            {
                MessageBox.Show("连接数据库发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// 连接选中的数据库，连接成功就关闭窗口。
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (cbDataBase.Text.Trim().Length == 0)
            {
                MessageBox.Show("请选择CRM数据库！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            string constr = DbConfig.GetConnStr(txtServer.Text.Trim(), cbDataBase.Text.Trim(), txtUser.Text.Trim(), txtPwd.Text);
            if (!DbConfig.TestDBConnect(constr))
            {
                MessageBox.Show("连接数据库失败！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // A failed attempt returns before this point, so earlier values are never partly
            // overwritten.
            Server = txtServer.Text.Trim();
            DataBase = cbDataBase.Text.Trim();
            User = txtUser.Text.Trim();
            Pwd = txtPwd.Text;
            Constr = constr;
            isConnectedOK = true;
            // Setting DialogResult on a modal form closes it and returns OK to ShowDialog.
            this.DialogResult = DialogResult.OK;
        }
    }
}
