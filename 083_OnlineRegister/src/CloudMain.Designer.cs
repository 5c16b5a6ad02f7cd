namespace OnlineRegister
{
    partial class CloudMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnChoose = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.tbFaMobile = new System.Windows.Forms.TextBox();
            this.tbFaEmail = new System.Windows.Forms.TextBox();
            this.tbFaTel = new System.Windows.Forms.TextBox();
            this.tbFaName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.txAuthCode = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbDutyMobile = new System.Windows.Forms.TextBox();
            this.tbDutyEmail = new System.Windows.Forms.TextBox();
            this.tbDutyTel = new System.Windows.Forms.TextBox();
            this.tbDutyName = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbHompage = new System.Windows.Forms.TextBox();
            this.cbbHangye = new System.Windows.Forms.ComboBox();
            this.tbpostCode = new System.Windows.Forms.TextBox();
            this.tbCpAddress = new System.Windows.Forms.TextBox();
            this.txtCompanyName = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.cbArea = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lkShowModules = new System.Windows.Forms.LinkLabel();
            this.tbOpCount = new System.Windows.Forms.TextBox();
            this.dtpBuyTime = new System.Windows.Forms.DateTimePicker();
            this.tbLinkman = new System.Windows.Forms.TextBox();
            this.tbBuyPrice = new System.Windows.Forms.TextBox();
            this.tbAgent = new System.Windows.Forms.TextBox();
            this.tbProduct = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.txtCompanyTel = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.txtDogNo = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.btnSendRegInfo = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnGetResult = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.txRegResult = new System.Windows.Forms.TextBox();
            this.txFile = new System.Windows.Forms.TextBox();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnChoose
            // 
            this.btnChoose.Location = new System.Drawing.Point(536, 9);
            this.btnChoose.Name = "btnChoose";
            this.btnChoose.Size = new System.Drawing.Size(32, 23);
            this.btnChoose.TabIndex = 1;
            this.btnChoose.Text = "...";
            this.btnChoose.UseVisualStyleBackColor = true;
            this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(20, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "授权文件";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.tbFaMobile);
            this.groupBox5.Controls.Add(this.tbFaEmail);
            this.groupBox5.Controls.Add(this.tbFaTel);
            this.groupBox5.Controls.Add(this.tbFaName);
            this.groupBox5.Controls.Add(this.label5);
            this.groupBox5.Controls.Add(this.label6);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.label16);
            this.groupBox5.Location = new System.Drawing.Point(22, 283);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(546, 79);
            this.groupBox5.TabIndex = 71;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "法人代表信息";
            this.groupBox5.Visible = false;
            // 
            // tbFaMobile
            // 
            this.tbFaMobile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFaMobile.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "法人手机", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbFaMobile.Location = new System.Drawing.Point(74, 47);
            this.tbFaMobile.MaxLength = 50;
            this.tbFaMobile.Name = "tbFaMobile";
            this.tbFaMobile.Size = new System.Drawing.Size(100, 21);
            this.tbFaMobile.TabIndex = 14;
            this.tbFaMobile.Tag = "法人代表手机";
            this.tbFaMobile.Text = global::OnlineRegister.Properties.Settings.Default.法人手机;
            // 
            // tbFaEmail
            // 
            this.tbFaEmail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFaEmail.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "法人邮件", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbFaEmail.Location = new System.Drawing.Point(426, 20);
            this.tbFaEmail.MaxLength = 50;
            this.tbFaEmail.Name = "tbFaEmail";
            this.tbFaEmail.Size = new System.Drawing.Size(100, 21);
            this.tbFaEmail.TabIndex = 13;
            this.tbFaEmail.Tag = "法人代表Email";
            this.tbFaEmail.Text = global::OnlineRegister.Properties.Settings.Default.法人邮件;
            // 
            // tbFaTel
            // 
            this.tbFaTel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFaTel.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "法人电话", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbFaTel.Location = new System.Drawing.Point(262, 20);
            this.tbFaTel.MaxLength = 50;
            this.tbFaTel.Name = "tbFaTel";
            this.tbFaTel.Size = new System.Drawing.Size(100, 21);
            this.tbFaTel.TabIndex = 12;
            this.tbFaTel.Tag = "法人代表电话";
            this.tbFaTel.Text = global::OnlineRegister.Properties.Settings.Default.法人电话;
            // 
            // tbFaName
            // 
            this.tbFaName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbFaName.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "法人姓名", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbFaName.Location = new System.Drawing.Point(74, 20);
            this.tbFaName.MaxLength = 50;
            this.tbFaName.Name = "tbFaName";
            this.tbFaName.Size = new System.Drawing.Size(100, 21);
            this.tbFaName.TabIndex = 11;
            this.tbFaName.Tag = "法人代表姓名";
            this.tbFaName.Text = global::OnlineRegister.Properties.Settings.Default.法人姓名;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.Color.Red;
            this.label5.Location = new System.Drawing.Point(36, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 12);
            this.label5.TabIndex = 21;
            this.label5.Text = "姓名：";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.Color.Red;
            this.label6.Location = new System.Drawing.Point(224, 26);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(41, 12);
            this.label6.TabIndex = 22;
            this.label6.Text = "电话：";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.Color.Red;
            this.label11.Location = new System.Drawing.Point(382, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(47, 12);
            this.label11.TabIndex = 23;
            this.label11.Text = "Email：";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.ForeColor = System.Drawing.Color.Red;
            this.label16.Location = new System.Drawing.Point(36, 50);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(41, 12);
            this.label16.TabIndex = 24;
            this.label16.Text = "手机：";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.txAuthCode);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Location = new System.Drawing.Point(22, 41);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(546, 45);
            this.groupBox4.TabIndex = 70;
            this.groupBox4.TabStop = false;
            this.groupBox4.Visible = false;
            // 
            // txAuthCode
            // 
            this.txAuthCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txAuthCode.Location = new System.Drawing.Point(74, 14);
            this.txAuthCode.Name = "txAuthCode";
            this.txAuthCode.ReadOnly = true;
            this.txAuthCode.Size = new System.Drawing.Size(451, 21);
            this.txAuthCode.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 19);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 12);
            this.label7.TabIndex = 7;
            this.label7.Text = "授 权 码：";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbDutyMobile);
            this.groupBox2.Controls.Add(this.tbDutyEmail);
            this.groupBox2.Controls.Add(this.tbDutyTel);
            this.groupBox2.Controls.Add(this.tbDutyName);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Location = new System.Drawing.Point(22, 198);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(546, 79);
            this.groupBox2.TabIndex = 68;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "软件负责人信息";
            this.groupBox2.Visible = false;
            // 
            // tbDutyMobile
            // 
            this.tbDutyMobile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbDutyMobile.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "负责人手机", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbDutyMobile.Location = new System.Drawing.Point(74, 47);
            this.tbDutyMobile.MaxLength = 50;
            this.tbDutyMobile.Name = "tbDutyMobile";
            this.tbDutyMobile.Size = new System.Drawing.Size(100, 21);
            this.tbDutyMobile.TabIndex = 10;
            this.tbDutyMobile.Tag = "软件负责人手机";
            this.tbDutyMobile.Text = global::OnlineRegister.Properties.Settings.Default.负责人手机;
            // 
            // tbDutyEmail
            // 
            this.tbDutyEmail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbDutyEmail.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "负责人邮件", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbDutyEmail.Location = new System.Drawing.Point(426, 20);
            this.tbDutyEmail.MaxLength = 50;
            this.tbDutyEmail.Name = "tbDutyEmail";
            this.tbDutyEmail.Size = new System.Drawing.Size(100, 21);
            this.tbDutyEmail.TabIndex = 9;
            this.tbDutyEmail.Tag = "软件负责人Email";
            this.tbDutyEmail.Text = global::OnlineRegister.Properties.Settings.Default.负责人邮件;
            // 
            // tbDutyTel
            // 
            this.tbDutyTel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbDutyTel.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "负责人电话", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbDutyTel.Location = new System.Drawing.Point(262, 20);
            this.tbDutyTel.MaxLength = 50;
            this.tbDutyTel.Name = "tbDutyTel";
            this.tbDutyTel.Size = new System.Drawing.Size(100, 21);
            this.tbDutyTel.TabIndex = 8;
            this.tbDutyTel.Tag = "软件负责人电话";
            this.tbDutyTel.Text = global::OnlineRegister.Properties.Settings.Default.负责人电话;
            // 
            // tbDutyName
            // 
            this.tbDutyName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbDutyName.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "负责人姓名", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbDutyName.Location = new System.Drawing.Point(74, 20);
            this.tbDutyName.MaxLength = 25;
            this.tbDutyName.Name = "tbDutyName";
            this.tbDutyName.Size = new System.Drawing.Size(100, 21);
            this.tbDutyName.TabIndex = 7;
            this.tbDutyName.Tag = "软件负责人姓名";
            this.tbDutyName.Text = global::OnlineRegister.Properties.Settings.Default.负责人姓名;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.ForeColor = System.Drawing.Color.Red;
            this.label12.Location = new System.Drawing.Point(36, 26);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(41, 12);
            this.label12.TabIndex = 21;
            this.label12.Text = "姓名：";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.ForeColor = System.Drawing.Color.Red;
            this.label13.Location = new System.Drawing.Point(224, 26);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(41, 12);
            this.label13.TabIndex = 22;
            this.label13.Text = "电话：";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.ForeColor = System.Drawing.Color.Red;
            this.label14.Location = new System.Drawing.Point(382, 26);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(47, 12);
            this.label14.TabIndex = 23;
            this.label14.Text = "Email：";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.Color.Red;
            this.label15.Location = new System.Drawing.Point(34, 50);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(41, 12);
            this.label15.TabIndex = 24;
            this.label15.Text = "手机：";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbHompage);
            this.groupBox1.Controls.Add(this.cbbHangye);
            this.groupBox1.Controls.Add(this.tbpostCode);
            this.groupBox1.Controls.Add(this.tbCpAddress);
            this.groupBox1.Controls.Add(this.txtCompanyName);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.cbArea);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Location = new System.Drawing.Point(22, 92);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(546, 100);
            this.groupBox1.TabIndex = 67;
            this.groupBox1.TabStop = false;
            this.groupBox1.Visible = false;
            // 
            // tbHompage
            // 
            this.tbHompage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbHompage.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "主页", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbHompage.Location = new System.Drawing.Point(425, 67);
            this.tbHompage.MaxLength = 200;
            this.tbHompage.Name = "tbHompage";
            this.tbHompage.Size = new System.Drawing.Size(100, 21);
            this.tbHompage.TabIndex = 6;
            this.tbHompage.Text = global::OnlineRegister.Properties.Settings.Default.主页;
            // 
            // cbbHangye
            // 
            this.cbbHangye.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "行业", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbbHangye.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbbHangye.FormattingEnabled = true;
            this.cbbHangye.Items.AddRange(new object[] {
            "化工",
            "电子电工及通讯",
            "电脑、网络、软件",
            "家电及家居用品",
            "建筑、装饰、房产",
            "礼品、美术、工艺",
            "机械、机电、设备",
            "工业制品及工用品",
            "纺织、皮革、印染",
            "服装、服饰",
            "食品、饮料、烟酒",
            "办公文教及光仪",
            "农林牧渔",
            "交通运输、物流",
            "玩具及儿童用品",
            "医疗、医药、保健",
            "旅游、运动、休闲",
            "安全、保安",
            "包装、印刷、纸品",
            "环保、绿化、公共",
            "影视、新闻出版",
            "能源、矿产、冶金",
            "专业服务",
            "生活服务",
            "餐饮、娱乐",
            "文化教育、培训",
            "科研、设计、监测",
            "金融、保险、投资",
            "商场、商店、市场",
            "政府及社会团体",
            "综合性企业"});
            this.cbbHangye.Location = new System.Drawing.Point(74, 68);
            this.cbbHangye.Name = "cbbHangye";
            this.cbbHangye.Size = new System.Drawing.Size(121, 20);
            this.cbbHangye.TabIndex = 4;
            this.cbbHangye.Text = global::OnlineRegister.Properties.Settings.Default.行业;
            // 
            // tbpostCode
            // 
            this.tbpostCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbpostCode.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "邮编", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbpostCode.Location = new System.Drawing.Point(424, 41);
            this.tbpostCode.MaxLength = 50;
            this.tbpostCode.Name = "tbpostCode";
            this.tbpostCode.Size = new System.Drawing.Size(102, 21);
            this.tbpostCode.TabIndex = 3;
            this.tbpostCode.Tag = "邮编";
            this.tbpostCode.Text = global::OnlineRegister.Properties.Settings.Default.邮编;
            // 
            // tbCpAddress
            // 
            this.tbCpAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbCpAddress.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "地址", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbCpAddress.Location = new System.Drawing.Point(74, 41);
            this.tbCpAddress.MaxLength = 250;
            this.tbCpAddress.Name = "tbCpAddress";
            this.tbCpAddress.Size = new System.Drawing.Size(298, 21);
            this.tbCpAddress.TabIndex = 2;
            this.tbCpAddress.Tag = "地址";
            this.tbCpAddress.Text = global::OnlineRegister.Properties.Settings.Default.地址;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCompanyName.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "公司名称", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtCompanyName.Location = new System.Drawing.Point(73, 14);
            this.txtCompanyName.MaxLength = 125;
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Size = new System.Drawing.Size(452, 21);
            this.txtCompanyName.TabIndex = 1;
            this.txtCompanyName.Tag = "公司名称";
            this.txtCompanyName.Text = global::OnlineRegister.Properties.Settings.Default.公司名称;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.Color.Red;
            this.label8.Location = new System.Drawing.Point(12, 17);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(65, 12);
            this.label8.TabIndex = 3;
            this.label8.Text = "公司名称：";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = System.Drawing.Color.Red;
            this.label9.Location = new System.Drawing.Point(36, 44);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(41, 12);
            this.label9.TabIndex = 16;
            this.label9.Text = "地址：";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.ForeColor = System.Drawing.Color.Red;
            this.label10.Location = new System.Drawing.Point(378, 44);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(41, 12);
            this.label10.TabIndex = 17;
            this.label10.Text = "邮编：";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(378, 71);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(41, 12);
            this.label17.TabIndex = 19;
            this.label17.Text = "主页：";
            // 
            // cbArea
            // 
            this.cbArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbArea.FormattingEnabled = true;
            this.cbArea.Location = new System.Drawing.Point(262, 68);
            this.cbArea.Name = "cbArea";
            this.cbArea.Size = new System.Drawing.Size(110, 20);
            this.cbArea.TabIndex = 5;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.ForeColor = System.Drawing.Color.Red;
            this.label18.Location = new System.Drawing.Point(225, 71);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(41, 12);
            this.label18.TabIndex = 5;
            this.label18.Text = "地区：";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.ForeColor = System.Drawing.Color.Red;
            this.label19.Location = new System.Drawing.Point(36, 71);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(41, 12);
            this.label19.TabIndex = 18;
            this.label19.Text = "行业：";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lkShowModules);
            this.groupBox3.Controls.Add(this.tbOpCount);
            this.groupBox3.Controls.Add(this.dtpBuyTime);
            this.groupBox3.Controls.Add(this.tbLinkman);
            this.groupBox3.Controls.Add(this.tbBuyPrice);
            this.groupBox3.Controls.Add(this.tbAgent);
            this.groupBox3.Controls.Add(this.tbProduct);
            this.groupBox3.Controls.Add(this.label20);
            this.groupBox3.Controls.Add(this.label21);
            this.groupBox3.Controls.Add(this.txtCompanyTel);
            this.groupBox3.Controls.Add(this.label22);
            this.groupBox3.Controls.Add(this.label23);
            this.groupBox3.Controls.Add(this.txtDogNo);
            this.groupBox3.Controls.Add(this.label24);
            this.groupBox3.Controls.Add(this.label25);
            this.groupBox3.Controls.Add(this.label27);
            this.groupBox3.Controls.Add(this.label28);
            this.groupBox3.Location = new System.Drawing.Point(22, 367);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(546, 109);
            this.groupBox3.TabIndex = 69;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "购买信息";
            this.groupBox3.Visible = false;
            // 
            // lkShowModules
            // 
            this.lkShowModules.AutoSize = true;
            this.lkShowModules.Location = new System.Drawing.Point(178, 21);
            this.lkShowModules.Name = "lkShowModules";
            this.lkShowModules.Size = new System.Drawing.Size(29, 12);
            this.lkShowModules.TabIndex = 36;
            this.lkShowModules.TabStop = true;
            this.lkShowModules.Text = "模块";
            this.lkShowModules.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkShowModules_LinkClicked);
            // 
            // tbOpCount
            // 
            this.tbOpCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbOpCount.Location = new System.Drawing.Point(262, 17);
            this.tbOpCount.MaxLength = 50;
            this.tbOpCount.Name = "tbOpCount";
            this.tbOpCount.ReadOnly = true;
            this.tbOpCount.Size = new System.Drawing.Size(100, 21);
            this.tbOpCount.TabIndex = 35;
            this.tbOpCount.Tag = "狗号";
            // 
            // dtpBuyTime
            // 
            this.dtpBuyTime.CustomFormat = "yyyy-MM-dd";
            this.dtpBuyTime.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::OnlineRegister.Properties.Settings.Default, "购买时间", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.dtpBuyTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpBuyTime.Location = new System.Drawing.Point(74, 44);
            this.dtpBuyTime.Name = "dtpBuyTime";
            this.dtpBuyTime.Size = new System.Drawing.Size(100, 21);
            this.dtpBuyTime.TabIndex = 17;
            this.dtpBuyTime.Value = global::OnlineRegister.Properties.Settings.Default.购买时间;
            // 
            // tbLinkman
            // 
            this.tbLinkman.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbLinkman.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "联系人", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbLinkman.Location = new System.Drawing.Point(262, 71);
            this.tbLinkman.MaxLength = 25;
            this.tbLinkman.Name = "tbLinkman";
            this.tbLinkman.Size = new System.Drawing.Size(100, 21);
            this.tbLinkman.TabIndex = 20;
            this.tbLinkman.Tag = "联系人";
            this.tbLinkman.Text = global::OnlineRegister.Properties.Settings.Default.联系人;
            // 
            // tbBuyPrice
            // 
            this.tbBuyPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbBuyPrice.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "购买价格", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbBuyPrice.Location = new System.Drawing.Point(74, 71);
            this.tbBuyPrice.Name = "tbBuyPrice";
            this.tbBuyPrice.Size = new System.Drawing.Size(100, 21);
            this.tbBuyPrice.TabIndex = 19;
            this.tbBuyPrice.Text = global::OnlineRegister.Properties.Settings.Default.购买价格;
            // 
            // tbAgent
            // 
            this.tbAgent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbAgent.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "代理商", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.tbAgent.Location = new System.Drawing.Point(262, 44);
            this.tbAgent.MaxLength = 125;
            this.tbAgent.Name = "tbAgent";
            this.tbAgent.Size = new System.Drawing.Size(264, 21);
            this.tbAgent.TabIndex = 18;
            this.tbAgent.Tag = "代理商";
            this.tbAgent.Text = global::OnlineRegister.Properties.Settings.Default.代理商;
            // 
            // tbProduct
            // 
            this.tbProduct.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbProduct.Location = new System.Drawing.Point(74, 17);
            this.tbProduct.Name = "tbProduct";
            this.tbProduct.ReadOnly = true;
            this.tbProduct.Size = new System.Drawing.Size(100, 21);
            this.tbProduct.TabIndex = 34;
            this.tbProduct.Tag = "版本";
            this.tbProduct.Text = "大众版";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.ForeColor = System.Drawing.Color.Red;
            this.label20.Location = new System.Drawing.Point(34, 22);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(41, 12);
            this.label20.TabIndex = 26;
            this.label20.Text = "版本：";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.ForeColor = System.Drawing.Color.Red;
            this.label21.Location = new System.Drawing.Point(213, 22);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(53, 12);
            this.label21.TabIndex = 27;
            this.label21.Text = "用户数：";
            // 
            // txtCompanyTel
            // 
            this.txtCompanyTel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCompanyTel.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "电话", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtCompanyTel.Location = new System.Drawing.Point(425, 71);
            this.txtCompanyTel.MaxLength = 50;
            this.txtCompanyTel.Name = "txtCompanyTel";
            this.txtCompanyTel.Size = new System.Drawing.Size(101, 21);
            this.txtCompanyTel.TabIndex = 21;
            this.txtCompanyTel.Tag = "代理商电话";
            this.txtCompanyTel.Text = global::OnlineRegister.Properties.Settings.Default.电话;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(12, 76);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(65, 12);
            this.label22.TabIndex = 31;
            this.label22.Text = "购买价格：";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.ForeColor = System.Drawing.Color.Red;
            this.label23.Location = new System.Drawing.Point(213, 76);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(53, 12);
            this.label23.TabIndex = 32;
            this.label23.Text = "联系人：";
            // 
            // txtDogNo
            // 
            this.txtDogNo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDogNo.Location = new System.Drawing.Point(425, 19);
            this.txtDogNo.MaxLength = 50;
            this.txtDogNo.Name = "txtDogNo";
            this.txtDogNo.ReadOnly = true;
            this.txtDogNo.Size = new System.Drawing.Size(100, 21);
            this.txtDogNo.TabIndex = 16;
            this.txtDogNo.Tag = "狗号";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.ForeColor = System.Drawing.Color.Red;
            this.label24.Location = new System.Drawing.Point(213, 48);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(53, 12);
            this.label24.TabIndex = 30;
            this.label24.Text = "代理商：";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(13, 48);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(65, 12);
            this.label25.TabIndex = 29;
            this.label25.Text = "购买时间：";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.ForeColor = System.Drawing.Color.Red;
            this.label27.Location = new System.Drawing.Point(385, 76);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(41, 12);
            this.label27.TabIndex = 33;
            this.label27.Text = "电话：";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.ForeColor = System.Drawing.Color.Red;
            this.label28.Location = new System.Drawing.Point(385, 22);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(41, 12);
            this.label28.TabIndex = 28;
            this.label28.Text = "狗号：";
            // 
            // btnSendRegInfo
            // 
            this.btnSendRegInfo.Location = new System.Drawing.Point(284, 537);
            this.btnSendRegInfo.Name = "btnSendRegInfo";
            this.btnSendRegInfo.Size = new System.Drawing.Size(98, 23);
            this.btnSendRegInfo.TabIndex = 72;
            this.btnSendRegInfo.Text = "发送注册信息";
            this.btnSendRegInfo.UseVisualStyleBackColor = true;
            this.btnSendRegInfo.Visible = false;
            this.btnSendRegInfo.Click += new System.EventHandler(this.btnSendRegInfo_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(493, 537);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 73;
            this.btnExit.Text = "退出";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnGetResult
            // 
            this.btnGetResult.Location = new System.Drawing.Point(389, 537);
            this.btnGetResult.Name = "btnGetResult";
            this.btnGetResult.Size = new System.Drawing.Size(98, 23);
            this.btnGetResult.TabIndex = 74;
            this.btnGetResult.Text = "获取注册结果";
            this.btnGetResult.UseVisualStyleBackColor = true;
            this.btnGetResult.Visible = false;
            this.btnGetResult.Click += new System.EventHandler(this.btnGetResult_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 75;
            this.label2.Text = "注册结果：";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.txRegResult);
            this.groupBox6.Controls.Add(this.label2);
            this.groupBox6.Location = new System.Drawing.Point(22, 482);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(546, 45);
            this.groupBox6.TabIndex = 71;
            this.groupBox6.TabStop = false;
            this.groupBox6.Visible = false;
            // 
            // txRegResult
            // 
            this.txRegResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txRegResult.Location = new System.Drawing.Point(74, 14);
            this.txRegResult.Name = "txRegResult";
            this.txRegResult.Size = new System.Drawing.Size(451, 21);
            this.txRegResult.TabIndex = 13;
            // 
            // txFile
            // 
            this.txFile.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::OnlineRegister.Properties.Settings.Default, "授权文件", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txFile.Location = new System.Drawing.Point(83, 10);
            this.txFile.Name = "txFile";
            this.txFile.ReadOnly = true;
            this.txFile.Size = new System.Drawing.Size(452, 21);
            this.txFile.TabIndex = 0;
            this.txFile.Text = global::OnlineRegister.Properties.Settings.Default.授权文件;
            // 
            // CloudMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(593, 573);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.btnGetResult);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnSendRegInfo);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnChoose);
            this.Controls.Add(this.txFile);
            this.Name = "CloudMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "云注册";
            this.Load += new System.EventHandler(this.CloudMain_Load);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txFile;
        private System.Windows.Forms.Button btnChoose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.TextBox tbFaMobile;
        private System.Windows.Forms.TextBox tbFaEmail;
        private System.Windows.Forms.TextBox tbFaTel;
        private System.Windows.Forms.TextBox tbFaName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox txAuthCode;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tbDutyMobile;
        private System.Windows.Forms.TextBox tbDutyEmail;
        private System.Windows.Forms.TextBox tbDutyTel;
        private System.Windows.Forms.TextBox tbDutyName;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox tbHompage;
        private System.Windows.Forms.ComboBox cbbHangye;
        private System.Windows.Forms.TextBox tbpostCode;
        private System.Windows.Forms.TextBox txtCompanyName;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ComboBox cbArea;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.DateTimePicker dtpBuyTime;
        private System.Windows.Forms.TextBox tbLinkman;
        private System.Windows.Forms.TextBox tbBuyPrice;
        private System.Windows.Forms.TextBox tbAgent;
        private System.Windows.Forms.TextBox tbProduct;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox txtCompanyTel;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox txtDogNo;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Button btnSendRegInfo;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.TextBox tbOpCount;
        private System.Windows.Forms.Button btnGetResult;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox txRegResult;
        private System.Windows.Forms.TextBox tbCpAddress;
        private System.Windows.Forms.LinkLabel lkShowModules;
    }
}
