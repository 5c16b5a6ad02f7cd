/*
 * A two-step wizard form that configures a SQL Server backup service by reading and writing an INI
 * file in the application's startup folder. On load it restores only the server name and the
 * decrypted login. Moving past the first step connects, lists the server's databases, and then
 * applies the other saved settings to that list. Finish validates the choices, encrypts the login
 * and password, works out the previous and next backup times and writes every key under the
 * BackupService section. The database list must be filled before saved selections are applied, or
 * the saved names find nothing to check.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

using WizardBase;
using ZalvoLio.Frame.SqlHandle;
using System.Runtime.InteropServices;
using ZalvoLio.Frame.ServerDirBrowse;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.ServiceControl
{
    public partial class FrmServiceConfig : Form
    {
        /// <summary>
        /// Win32 INI-file write and read imports; each call in this form passes the BackupService
        /// section and iniFileName.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Set in the Load handler, so every INI read or write here depends on Load having run
        /// first.
        /// </summary>
        private string iniFileName;
        public FrmServiceConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the INI path, then reads only server and credential keys, because the
        /// database-dependent keys need the list that ConnectSQL fills later.
        /// </summary>
        private void FrmPackTool_Load(object sender, EventArgs e)
        {
            this.iniFileName = Path.Combine(Application.StartupPath, ServiceConst.ServiceInfo.BackSQLServiceCongfileName);
            this.IniServiceInfo(true);
        }

        /// <summary>
        /// Checks run in order and the first failure shows its message and returns false, so the
        /// user sees one problem at a time.
        /// </summary>
        private bool CheckConfig()
        {
            if (this.drpDBList.CheckedItems.Count == 0)
            {
                MessageBox.Show("请选择要备份的数据库！");
                return false;
            }
            if (this.txtPath.Text.Trim() == "")
            {
                MessageBox.Show("请选择备份文件存放目录！");
                return false;
            }
            if (!rbtnDay.Checked && !rbtnHour.Checked)
            {
                MessageBox.Show("请设置备份频率！");
                return false;
            }
            if (rbtnHour.Checked && nudHour.Value == 0)
            {
                MessageBox.Show("请设置备份间隔时间！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mode is compared case-insensitively; any other mode returns the current time unchanged.
        /// In "days" mode the day count moves the date and strBkTime supplies the clock: days "0"
        /// with "02:30" gives today at 02:30, even if that moment has passed. In "time" mode
        /// strBkTime is an hour count and the result is cut to whole minutes: at 14:47:30 with "3"
        /// it gives 17:47.
        /// </summary>
        private DateTime GetNextBackupTime(string strBkMode, string strBkDays, string strBkTime)
        {
            DateTime curr = DateTime.Now;
            if (strBkMode.ToLower() == "days")
            {
                return Convert.ToDateTime(curr.AddDays(Convert.ToDouble(strBkDays)).ToString("yyyy-MM-dd") + " " + strBkTime);
            }
            else if (strBkMode.ToLower() == "time")
            {
                return Convert.ToDateTime(curr.AddHours(Convert.ToDouble(strBkTime)).ToString("yyyy-MM-dd HH:mm"));
            }
            return curr;
        }

        /// <summary>
        /// One 255-character buffer is reused for every read, so each read replaces the previous
        /// value. Any exception, such as a number that fails to parse, is swallowed and leaves the
        /// later fields unset.
        /// </summary>
        private void IniServiceInfo(bool getServerInfo)
        {
            try
            {
                StringBuilder sb = new StringBuilder(255);

                if (getServerInfo)
                {
                    // Only the credential branch checks that the file exists; without it the
                    // fields keep their designer defaults.
                    if (System.IO.File.Exists(this.iniFileName))
                    {
                        DataProtectionProxy myproxy = new DataProtectionProxy();

                        GetPrivateProfileString("BackupService", "DataBaseServer", "", sb, 255, this.iniFileName);
                        this.drpServer.Text = sb.ToString();
                        GetPrivateProfileString("BackupService", "DataBaseUser", "", sb, 255, this.iniFileName);
                        this.txtUser.Text = myproxy.Decrypt(sb.ToString());

                        GetPrivateProfileString("BackupService", "DataBasePwd", "", sb, 255, this.iniFileName);
                        this.txtPassword.Text = myproxy.Decrypt(sb.ToString());
                    }
                }
                else
                {
                    GetPrivateProfileString("BackupService", "DataBaseName", "", sb, 255, this.iniFileName);
                    string dbs = sb.ToString();
                    // Saved names are matched against the freshly bound list; names the server no
                    // longer reports are skipped.
                    foreach (string dbName in dbs.Split(','))
                    {
                        int index = this.drpDBList.Items.IndexOf(dbName);
                        if (index >= 0)
                        {
                            this.drpDBList.SetItemChecked(index, true);
                        }
                    }
                    GetPrivateProfileString("BackupService", "BackupPath", "", sb, 255, this.iniFileName);
                    this.txtPath.Text = sb.ToString();
                    // Defaults to "Days"; any other text, including "Time", selects the hourly
                    // button. This comparison is case-sensitive, unlike GetNextBackupTime.
                    GetPrivateProfileString("BackupService", "BackupMode", "Days", sb, 255, this.iniFileName);
                    string mode = sb.ToString();
                    if (mode == "Days")
                    {
                        this.rbtnDay.Checked = true;
                    }
                    else
                    {
                        this.rbtnHour.Checked = true;
                    }
                    // Read in both modes but applied only in days mode, since hourly mode writes
                    // "0" here.
                    GetPrivateProfileString("BackupService", "BackupDay", "1", sb, 255, this.iniFileName);
                    if (mode == "Days")
                    {
                        this.nudDay.Value = Convert.ToDecimal(sb.ToString());
                    }
                    // BackupTime holds "HH:mm" text in days mode and an hour count in hourly mode,
                    // matching what the finish handler writes.
                    if (mode == "Days")
                    {
                        GetPrivateProfileString("BackupService", "BackupTime", "00:00", sb, 255, this.iniFileName);
                        this.dtpDayTime.Value = Convert.ToDateTime(sb.ToString());
                    }
                    else
                    {
                        GetPrivateProfileString("BackupService", "BackupTime", "1", sb, 255, this.iniFileName);
                        this.nudHour.Value = Convert.ToDecimal(sb.ToString());
                    }

                    // Only the exact value "yes" ticks the box; anything else leaves it as it was.
                    GetPrivateProfileString("BackupService", "SingleFile", "", sb, 255, this.iniFileName);
                    if (sb.ToString() == "yes")
                    {
                        this.cbOverWrite.Checked = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Validates server and login, writing the trimmed login back to its box, then connects
        /// with SMOHelper. It binds the database names and calls IniServiceInfo(false) so saved
        /// selections land on the new list. Any exception is shown and yields false.
        /// </summary>
        private bool ConnectSQL()
        {
            bool res;
            if (drpServer.Text.Length == 0)
            {
                MessageBox.Show("请选择数据库服务器！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                drpServer.Focus();
                return false;
            }
            this.txtUser.Text = this.txtUser.Text.Trim();
            if (this.txtUser.Text.Length == 0)
            {
                MessageBox.Show("登录名不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtUser.Focus();
                return false;
            }
            try
            {
                SMOHelper sh = new SMOHelper(this.drpServer.Text, this.txtUser.Text, this.txtPassword.Text, false);
                sh.Connect();
                this.drpDBList.DataSource = sh.GetDatabaseNameList();
                this.IniServiceInfo(false);
                res = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("连接数据库发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                res = false;
            }
            return res;
        }

        #region 按钮处理
        /// <summary>
        /// After a successful save the button text becomes "退出", and this comparison then closes
        /// without asking.
        /// </summary>
        private void wizardControl2_CancelButtonClick(object sender, EventArgs e)
        {
            if (this.wizard.CancelButtonText == "退出")
            {
                this.Close();
                return;
            }
            if (MessageBox.Show("确认取消星联CRM备份服务配置？", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Setting e.Cancel keeps the wizard on the database step when the connection fails; the
        /// name "dbinfo" is the lowered designer name of the first step.
        /// </summary>
        private void wizard_NextButtonClick(object sender, GenericCancelEventArgs<WizardControl> e)
        {
            string currentStepName = ((Control)wizard.WizardSteps[wizard.CurrentStepIndex]).Name.ToLower();
            if (currentStepName == "dbinfo")
            {
                e.Cancel = (this.ConnectSQL() == false);
            }
        }

        /// <summary>
        /// Clearing DataSource first drops the old binding before the new server list is assigned.
        /// </summary>
        private void btnLoadServer_Click(object sender, EventArgs e)
        {
            this.drpServer.DataSource = null;
            this.Cursor = Cursors.WaitCursor;
            this.drpServer.DataSource = SMOHelper.GetAllServer(false);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Checked database names are joined with commas, for example "A,B". Days mode passes "0"
        /// days, so the next backup is today at the chosen time. Hourly mode stores "0" in
        /// BackupDay and the hour count in BackupTime.
        /// </summary>
        private void wizard_FinishButtonClick(object sender, EventArgs e)
        {
            if (this.CheckConfig() == false)
            {
                return;
            }
            DataProtectionProxy myproxy = new DataProtectionProxy();
            string dbserver, dbuser, dbpwd, dbDBName, dbPath, dbMode, dbDay, dbTime;
            dbserver = this.drpServer.Text;
            dbuser = myproxy.Encrypt(this.txtUser.Text);
            dbpwd = myproxy.Encrypt(this.txtPassword.Text);
            dbDBName = string.Empty;
            for (int i = 0; i < this.drpDBList.CheckedItems.Count; i++)
            {
                if (dbDBName != string.Empty)
                {
                    dbDBName += "," + this.drpDBList.CheckedItems[i].ToString();
                }
                else
                {
                    dbDBName = this.drpDBList.CheckedItems[i].ToString();
                }
            }
            dbPath = this.txtPath.Text;
            dbMode = null;
            dbDay = null;
            dbTime = null;
            string preTime, nextTime;
            preTime = string.Empty;
            nextTime = string.Empty;
            if (this.rbtnDay.Checked)
            {
                dbMode = "Days";
                dbDay = this.nudDay.Value.ToString();
                dbTime = this.dtpDayTime.Value.ToString("HH:mm");
                preTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                DateTime nextDate = this.GetNextBackupTime(dbMode, "0", dbTime);
                nextTime = nextDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else if (this.rbtnHour.Checked)
            {
                dbMode = "Time";
                dbDay = "0";
                dbTime = this.nudHour.Value.ToString();
                preTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                nextTime = this.GetNextBackupTime(dbMode, dbDay, dbTime).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // Server name is stored as plain text, while the login and password hold the encrypted
            // strings from above.
            WritePrivateProfileString("BackupService", "DataBaseServer", dbserver, iniFileName);
            WritePrivateProfileString("BackupService", "DataBaseName", dbDBName, iniFileName);
            WritePrivateProfileString("BackupService", "DataBaseUser", dbuser, iniFileName);
            WritePrivateProfileString("BackupService", "DataBasePwd", dbpwd, iniFileName);

            WritePrivateProfileString("BackupService", "BackupPath", dbPath, iniFileName);
            WritePrivateProfileString("BackupService", "BackupMode", dbMode, iniFileName);
            WritePrivateProfileString("BackupService", "BackupDay", dbDay, iniFileName);
            WritePrivateProfileString("BackupService", "BackupTime", dbTime, iniFileName);

            WritePrivateProfileString("BackupService", "PreBackupTime", preTime, this.iniFileName);
            WritePrivateProfileString("BackupService", "NextBackupTime", nextTime, this.iniFileName);
            WritePrivateProfileString("BackupService", "SingleFile", this.cbOverWrite.Checked?"yes":"no", this.iniFileName);
            // Changes the cancel button's text so the cancel handler closes without confirmation.
            this.wizard.CancelButtonText = "退出";
            MessageBox.Show("配置信息保存成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);


        }

        /// <summary>
        /// The folder browser receives the server and credentials, and its result replaces the path
        /// text.
        /// </summary>
        private void btnSelectFolder_Click(object sender, EventArgs e)
        {
            this.txtPath.Text = DirEx.ShowDir(false, string.Empty, this.drpServer.Text, this.txtUser.Text, this.txtPassword.Text);
        }

        private void wizard_NextButtonClick(object sender)
        {

        }
        #endregion

    }
}
