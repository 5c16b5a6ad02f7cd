namespace ZalvoLio.Frame.ServiceControl
{
    partial class FrmServiceConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmServiceConfig));
            this.wizard = new WizardBase.WizardControl();
            this.dbInfo = new WizardBase.StartStep();
            this.label1 = new System.Windows.Forms.Label();
            this.btnLoadServer = new System.Windows.Forms.Button();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.drpServer = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.StartUpdate = new WizardBase.FinishStep();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gbDbPath = new System.Windows.Forms.GroupBox();
            this.drpDBList = new System.Windows.Forms.CheckedListBox();
            this.btnSelectFolder = new System.Windows.Forms.Button();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.gbBackupSet = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.dtpDayTime = new System.Windows.Forms.DateTimePicker();
            this.nudDay = new System.Windows.Forms.NumericUpDown();
            this.label15 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.rbtnHour = new System.Windows.Forms.RadioButton();
            this.rbtnDay = new System.Windows.Forms.RadioButton();
            this.label20 = new System.Windows.Forms.Label();
            this.nudHour = new System.Windows.Forms.NumericUpDown();
            this.cbOverWrite = new System.Windows.Forms.CheckBox();
            this.dbInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.StartUpdate.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.gbDbPath.SuspendLayout();
            this.gbBackupSet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHour)).BeginInit();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.BackButtonEnabled = true;
            this.wizard.BackButtonText = "< 上一步";
            this.wizard.BackButtonVisible = true;
            this.wizard.CancelButtonEnabled = true;
            this.wizard.CancelButtonText = "取消";
            this.wizard.CancelButtonVisible = true;
            this.wizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizard.EulaButtonEnabled = true;
            this.wizard.EulaButtonText = "eula";
            this.wizard.EulaButtonVisible = false;
            this.wizard.FinishButtonText = "保存配置";
            this.wizard.HelpButtonEnabled = true;
            this.wizard.HelpButtonVisible = false;
            this.wizard.Location = new System.Drawing.Point(0, 0);
            this.wizard.Name = "wizard";
            this.wizard.NextButtonEnabled = true;
            this.wizard.NextButtonText = "下一步 >";
            this.wizard.NextButtonVisible = true;
            this.wizard.Size = new System.Drawing.Size(466, 385);
            this.wizard.WizardSteps.AddRange(new WizardBase.WizardStep[] {
            this.dbInfo,
            this.StartUpdate});
            this.wizard.CancelButtonClick += new System.EventHandler(this.wizardControl2_CancelButtonClick);
            this.wizard.FinishButtonClick += new System.EventHandler(this.wizard_FinishButtonClick);
            this.wizard.NextButtonClick += new WizardBase.GenericCancelEventHandler<WizardBase.WizardControl>(this.wizard_NextButtonClick);
            // 
            // dbInfo
            // 
            this.dbInfo.BindingImage = ((System.Drawing.Image)(resources.GetObject("dbInfo.BindingImage")));
            this.dbInfo.Controls.Add(this.label1);
            this.dbInfo.Controls.Add(this.btnLoadServer);
            this.dbInfo.Controls.Add(this.txtPassword);
            this.dbInfo.Controls.Add(this.txtUser);
            this.dbInfo.Controls.Add(this.label6);
            this.dbInfo.Controls.Add(this.label5);
            this.dbInfo.Controls.Add(this.label2);
            this.dbInfo.Controls.Add(this.label7);
            this.dbInfo.Controls.Add(this.drpServer);
            this.dbInfo.Controls.Add(this.pictureBox1);
            this.dbInfo.Icon = ((System.Drawing.Image)(resources.GetObject("dbInfo.Icon")));
            this.dbInfo.Name = "dbInfo";
            this.dbInfo.Subtitle = "";
            this.dbInfo.Title = "星联CRM数据库备份服务配置";
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(175, 235);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(271, 2);
            this.label1.TabIndex = 65;
            // 
            // btnLoadServer
            // 
            this.btnLoadServer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnLoadServer.Location = new System.Drawing.Point(394, 122);
            this.btnLoadServer.Name = "btnLoadServer";
            this.btnLoadServer.Size = new System.Drawing.Size(61, 23);
            this.btnLoadServer.TabIndex = 58;
            this.btnLoadServer.Text = "刷新列表";
            this.btnLoadServer.Click += new System.EventHandler(this.btnLoadServer_Click);
            // 
            // txtPassword
            // 
            this.txtPassword.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPassword.Location = new System.Drawing.Point(242, 199);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(176, 21);
            this.txtPassword.TabIndex = 64;
            // 
            // txtUser
            // 
            this.txtUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtUser.Location = new System.Drawing.Point(242, 167);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(176, 21);
            this.txtUser.TabIndex = 62;
            this.txtUser.Text = "sa";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(189, 202);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 12);
            this.label6.TabIndex = 63;
            this.label6.Text = "密  码:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(189, 170);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(47, 12);
            this.label5.TabIndex = 61;
            this.label5.Text = "登录名:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(234, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 12);
            this.label2.TabIndex = 55;
            this.label2.Text = "数据库服务器:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label7
            // 
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label7.Location = new System.Drawing.Point(172, 148);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(271, 2);
            this.label7.TabIndex = 59;
            // 
            // drpServer
            // 
            this.drpServer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.drpServer.Location = new System.Drawing.Point(242, 124);
            this.drpServer.Name = "drpServer";
            this.drpServer.Size = new System.Drawing.Size(136, 20);
            this.drpServer.TabIndex = 57;
            this.drpServer.Text = "(local)";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(170, 92);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(42, 42);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 56;
            this.pictureBox1.TabStop = false;
            // 
            // StartUpdate
            // 
            this.StartUpdate.BindingImage = ((System.Drawing.Image)(resources.GetObject("StartUpdate.BindingImage")));
            this.StartUpdate.Controls.Add(this.tableLayoutPanel1);
            this.StartUpdate.Name = "StartUpdate";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.gbDbPath, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.gbBackupSet, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 25);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 31.50685F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 68.49315F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(466, 320);
            this.tableLayoutPanel1.TabIndex = 18;
            // 
            // gbDbPath
            // 
            this.gbDbPath.Controls.Add(this.drpDBList);
            this.gbDbPath.Controls.Add(this.btnSelectFolder);
            this.gbDbPath.Controls.Add(this.txtPath);
            this.gbDbPath.Controls.Add(this.label9);
            this.gbDbPath.Controls.Add(this.label10);
            this.gbDbPath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDbPath.Location = new System.Drawing.Point(3, 103);
            this.gbDbPath.Name = "gbDbPath";
            this.gbDbPath.Size = new System.Drawing.Size(460, 214);
            this.gbDbPath.TabIndex = 16;
            this.gbDbPath.TabStop = false;
            this.gbDbPath.Text = "备份数据库";
            // 
            // drpDBList
            // 
            this.drpDBList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.drpDBList.FormattingEnabled = true;
            this.drpDBList.Location = new System.Drawing.Point(113, 26);
            this.drpDBList.Name = "drpDBList";
            this.drpDBList.Size = new System.Drawing.Size(271, 114);
            this.drpDBList.TabIndex = 14;
            // 
            // btnSelectFolder
            // 
            this.btnSelectFolder.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnSelectFolder.Image = ((System.Drawing.Image)(resources.GetObject("btnSelectFolder.Image")));
            this.btnSelectFolder.Location = new System.Drawing.Point(350, 166);
            this.btnSelectFolder.Name = "btnSelectFolder";
            this.btnSelectFolder.Size = new System.Drawing.Size(20, 20);
            this.btnSelectFolder.TabIndex = 4;
            this.btnSelectFolder.Click += new System.EventHandler(this.btnSelectFolder_Click);
            // 
            // txtPath
            // 
            this.txtPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPath.Location = new System.Drawing.Point(44, 166);
            this.txtPath.Name = "txtPath";
            this.txtPath.ReadOnly = true;
            this.txtPath.Size = new System.Drawing.Size(301, 21);
            this.txtPath.TabIndex = 3;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(17, 150);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(120, 16);
            this.label9.TabIndex = 2;
            this.label9.Text = "备份文件存放目录：";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(16, 27);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(101, 12);
            this.label10.TabIndex = 0;
            this.label10.Text = "选择备份数据库：";
            // 
            // gbBackupSet
            // 
            this.gbBackupSet.Controls.Add(this.cbOverWrite);
            this.gbBackupSet.Controls.Add(this.label11);
            this.gbBackupSet.Controls.Add(this.label14);
            this.gbBackupSet.Controls.Add(this.dtpDayTime);
            this.gbBackupSet.Controls.Add(this.nudDay);
            this.gbBackupSet.Controls.Add(this.label15);
            this.gbBackupSet.Controls.Add(this.label19);
            this.gbBackupSet.Controls.Add(this.rbtnHour);
            this.gbBackupSet.Controls.Add(this.rbtnDay);
            this.gbBackupSet.Controls.Add(this.label20);
            this.gbBackupSet.Controls.Add(this.nudHour);
            this.gbBackupSet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBackupSet.Location = new System.Drawing.Point(3, 3);
            this.gbBackupSet.Name = "gbBackupSet";
            this.gbBackupSet.Size = new System.Drawing.Size(460, 94);
            this.gbBackupSet.TabIndex = 15;
            this.gbBackupSet.TabStop = false;
            this.gbBackupSet.Text = "数据库备份频率";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(257, 29);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(29, 12);
            this.label11.TabIndex = 10;
            this.label11.Text = "备份";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(144, 61);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(96, 16);
            this.label14.TabIndex = 9;
            this.label14.Text = "小时备份";
            // 
            // dtpDayTime
            // 
            this.dtpDayTime.CustomFormat = "HH:mm";
            this.dtpDayTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDayTime.Location = new System.Drawing.Point(185, 22);
            this.dtpDayTime.Name = "dtpDayTime";
            this.dtpDayTime.ShowUpDown = true;
            this.dtpDayTime.Size = new System.Drawing.Size(64, 21);
            this.dtpDayTime.TabIndex = 8;
            this.dtpDayTime.Value = new System.DateTime(2000, 7, 20, 0, 0, 0, 0);
            // 
            // nudDay
            // 
            this.nudDay.Location = new System.Drawing.Point(96, 22);
            this.nudDay.Maximum = new decimal(new int[] {
            45,
            0,
            0,
            0});
            this.nudDay.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDay.Name = "nudDay";
            this.nudDay.Size = new System.Drawing.Size(40, 21);
            this.nudDay.TabIndex = 7;
            this.nudDay.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudDay.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(71, 29);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(24, 16);
            this.label15.TabIndex = 6;
            this.label15.Text = "每";
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(68, 61);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(32, 16);
            this.label19.TabIndex = 3;
            this.label19.Text = "间隔";
            // 
            // rbtnHour
            // 
            this.rbtnHour.Location = new System.Drawing.Point(16, 54);
            this.rbtnHour.Name = "rbtnHour";
            this.rbtnHour.Size = new System.Drawing.Size(48, 24);
            this.rbtnHour.TabIndex = 1;
            this.rbtnHour.Text = "定期";
            // 
            // rbtnDay
            // 
            this.rbtnDay.Location = new System.Drawing.Point(16, 22);
            this.rbtnDay.Name = "rbtnDay";
            this.rbtnDay.Size = new System.Drawing.Size(48, 24);
            this.rbtnDay.TabIndex = 0;
            this.rbtnDay.Text = "按天";
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(152, 29);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(32, 16);
            this.label20.TabIndex = 3;
            this.label20.Text = "天在";
            // 
            // nudHour
            // 
            this.nudHour.Location = new System.Drawing.Point(100, 56);
            this.nudHour.Maximum = new decimal(new int[] {
            72,
            0,
            0,
            0});
            this.nudHour.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudHour.Name = "nudHour";
            this.nudHour.Size = new System.Drawing.Size(40, 21);
            this.nudHour.TabIndex = 7;
            this.nudHour.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudHour.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbOverWrite
            // 
            this.cbOverWrite.AutoSize = true;
            this.cbOverWrite.Location = new System.Drawing.Point(219, 62);
            this.cbOverWrite.Name = "cbOverWrite";
            this.cbOverWrite.Size = new System.Drawing.Size(120, 16);
            this.cbOverWrite.TabIndex = 11;
            this.cbOverWrite.Text = "覆盖老的备份文件";
            this.cbOverWrite.UseVisualStyleBackColor = true;
            // 
            // FrmServiceConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(466, 385);
            this.ControlBox = false;
            this.Controls.Add(this.wizard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FrmServiceConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "星联CRM数据库备份服务配置";
            this.Load += new System.EventHandler(this.FrmPackTool_Load);
            this.dbInfo.ResumeLayout(false);
            this.dbInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.StartUpdate.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.gbDbPath.ResumeLayout(false);
            this.gbDbPath.PerformLayout();
            this.gbBackupSet.ResumeLayout(false);
            this.gbBackupSet.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHour)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private WizardBase.WizardControl wizard;
        private WizardBase.StartStep dbInfo;
        private WizardBase.FinishStep StartUpdate;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox gbDbPath;
        private System.Windows.Forms.CheckedListBox drpDBList;
        private System.Windows.Forms.Button btnSelectFolder;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.GroupBox gbBackupSet;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.DateTimePicker dtpDayTime;
        private System.Windows.Forms.NumericUpDown nudDay;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.RadioButton rbtnHour;
        private System.Windows.Forms.RadioButton rbtnDay;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown nudHour;
        private System.Windows.Forms.Button btnLoadServer;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox drpServer;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbOverWrite;
    }
}
