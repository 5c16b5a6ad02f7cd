namespace DataExport
{
    partial class FrmDataImport
    {
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 数据导入窗体的控件和布局（设计器文件不在原有文件里，按窗体代码用到的控件和事件写成）。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.BasicClass = new System.Windows.Forms.ComboBox();
            this.cbCode = new System.Windows.Forms.CheckBox();
            this.cbName = new System.Windows.Forms.CheckBox();
            this.labVison = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnLoadExcel = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.cbExcelTables = new System.Windows.Forms.ComboBox();
            this.btnCheckData = new System.Windows.Forms.Button();
            this.lbRecordCount = new System.Windows.Forms.Label();
            this.dgExcel = new System.Windows.Forms.DataGrid();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lvErrorData = new System.Windows.Forms.ListView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dgFieldMap = new System.Windows.Forms.DataGridView();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.cbInterunitStyle = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbInterunitBelongtoDep = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbCreatorList = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cbExcelFormat = new System.Windows.Forms.ComboBox();
            this.cbAutoCreateInterunitCode = new System.Windows.Forms.CheckBox();
            this.cbClassification1 = new System.Windows.Forms.CheckBox();
            this.cbClassification2 = new System.Windows.Forms.CheckBox();
            this.cbClassification3 = new System.Windows.Forms.CheckBox();
            this.cbClassification4 = new System.Windows.Forms.CheckBox();
            this.cbClassification6 = new System.Windows.Forms.CheckBox();
            this.cbClassification7 = new System.Windows.Forms.CheckBox();
            this.cbClassification8 = new System.Windows.Forms.CheckBox();
            this.cbLinkManClass = new System.Windows.Forms.CheckBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.cbCommodityStyle = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbProductBelong = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cbCreatorList1 = new System.Windows.Forms.ComboBox();
            this.cbProductCodeAutoCreate = new System.Windows.Forms.CheckBox();
            this.cbproduct1 = new System.Windows.Forms.CheckBox();
            this.cbproduct2 = new System.Windows.Forms.CheckBox();
            this.cbproduct3 = new System.Windows.Forms.CheckBox();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.label11 = new System.Windows.Forms.Label();
            this.cbEmployeeBelong = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cbCreatorList2 = new System.Windows.Forms.ComboBox();
            this.cbClassification1Auto = new System.Windows.Forms.CheckBox();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ofForExcel = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgExcel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMap)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Size = new System.Drawing.Size(900, 40);
            this.panel2.Name = "panel2";
            this.panel2.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 13);
            this.label2.Text = "基础资料类型：";
            this.label2.Name = "label2";
            this.label2.TabIndex = 1;
            // 
            // BasicClass
            // 
            this.BasicClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BasicClass.Location = new System.Drawing.Point(100, 9);
            this.BasicClass.Size = new System.Drawing.Size(140, 20);
            this.BasicClass.Name = "BasicClass";
            this.BasicClass.TabIndex = 2;
            // 
            // cbCode
            // 
            this.cbCode.AutoSize = true;
            this.cbCode.Enabled = false;
            this.cbCode.Location = new System.Drawing.Point(255, 11);
            this.cbCode.Text = "客户编号重复时继续导入";
            this.cbCode.Name = "cbCode";
            this.cbCode.TabIndex = 3;
            // 
            // cbName
            // 
            this.cbName.AutoSize = true;
            this.cbName.Enabled = false;
            this.cbName.Location = new System.Drawing.Point(420, 11);
            this.cbName.Text = "客户名称重复时继续导入";
            this.cbName.Name = "cbName";
            this.cbName.TabIndex = 4;
            // 
            // labVison
            // 
            this.labVison.AutoSize = true;
            this.labVison.Location = new System.Drawing.Point(590, 13);
            this.labVison.Name = "labVison";
            this.labVison.TabIndex = 5;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(650, 8);
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.Text = "保存映射";
            this.button1.Name = "button1";
            this.button1.TabIndex = 6;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(730, 8);
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.Text = "加载映射";
            this.button2.Name = "button2";
            this.button2.TabIndex = 7;
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(810, 8);
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.Text = "导入";
            this.btnImport.Name = "btnImport";
            this.btnImport.TabIndex = 8;
            // 
            // tabControl1
            // 
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.TabIndex = 9;
            // 
            // tabPage1
            // 
            this.tabPage1.Text = "Excel数据";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage1.Name = "tabPage1";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.SplitterDistance = 380;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.TabIndex = 10;
            // 
            // panel4
            // 
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Size = new System.Drawing.Size(880, 36);
            this.panel4.Name = "panel4";
            this.panel4.TabIndex = 11;
            // 
            // btnLoadExcel
            // 
            this.btnLoadExcel.Location = new System.Drawing.Point(8, 6);
            this.btnLoadExcel.Size = new System.Drawing.Size(100, 23);
            this.btnLoadExcel.Text = "打开Excel文件";
            this.btnLoadExcel.Name = "btnLoadExcel";
            this.btnLoadExcel.TabIndex = 12;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(120, 11);
            this.label5.Text = "工作表：";
            this.label5.Name = "label5";
            this.label5.TabIndex = 13;
            // 
            // cbExcelTables
            // 
            this.cbExcelTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExcelTables.Location = new System.Drawing.Point(170, 7);
            this.cbExcelTables.Size = new System.Drawing.Size(160, 20);
            this.cbExcelTables.Name = "cbExcelTables";
            this.cbExcelTables.TabIndex = 14;
            // 
            // btnCheckData
            // 
            this.btnCheckData.Enabled = false;
            this.btnCheckData.Location = new System.Drawing.Point(340, 6);
            this.btnCheckData.Size = new System.Drawing.Size(90, 23);
            this.btnCheckData.Text = "检查数据";
            this.btnCheckData.Name = "btnCheckData";
            this.btnCheckData.TabIndex = 15;
            // 
            // lbRecordCount
            // 
            this.lbRecordCount.AutoSize = true;
            this.lbRecordCount.Location = new System.Drawing.Point(445, 11);
            this.lbRecordCount.Name = "lbRecordCount";
            this.lbRecordCount.TabIndex = 16;
            // 
            // dgExcel
            // 
            this.dgExcel.DataMember = "";
            this.dgExcel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgExcel.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgExcel.ReadOnly = true;
            this.dgExcel.Name = "dgExcel";
            this.dgExcel.TabIndex = 17;
            // 
            // panel3
            // 
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Name = "panel3";
            this.panel3.TabIndex = 18;
            // 
            // groupBox1
            // 
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Text = "错误数据";
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabIndex = 19;
            // 
            // lvErrorData
            // 
            this.lvErrorData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvErrorData.FullRowSelect = true;
            this.lvErrorData.View = System.Windows.Forms.View.Details;
            this.lvErrorData.Name = "lvErrorData";
            this.lvErrorData.TabIndex = 20;
            // 
            // tabPage2
            // 
            this.tabPage2.Text = "字段映射及导入设置";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.Name = "tabPage2";
            // 
            // dgFieldMap
            // 
            this.dgFieldMap.AllowUserToAddRows = false;
            this.dgFieldMap.AllowUserToDeleteRows = false;
            this.dgFieldMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgFieldMap.Name = "dgFieldMap";
            this.dgFieldMap.TabIndex = 21;
            // 
            // tabControl2
            // 
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Right;
            this.tabControl2.Size = new System.Drawing.Size(360, 500);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.TabIndex = 22;
            // 
            // tabPage3
            // 
            this.tabPage3.Text = "客户";
            this.tabPage3.UseVisualStyleBackColor = true;
            this.tabPage3.Name = "tabPage3";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 12);
            this.label3.AutoSize = true;
            this.label3.Text = "客户主分类：";
            this.label3.Name = "label3";
            this.label3.TabIndex = 23;
            // 
            // cbInterunitStyle
            // 
            this.cbInterunitStyle.Location = new System.Drawing.Point(110, 12);
            this.cbInterunitStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInterunitStyle.Size = new System.Drawing.Size(200, 20);
            this.cbInterunitStyle.Name = "cbInterunitStyle";
            this.cbInterunitStyle.TabIndex = 24;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 40);
            this.label4.AutoSize = true;
            this.label4.Text = "所属部门：";
            this.label4.Name = "label4";
            this.label4.TabIndex = 25;
            // 
            // cbInterunitBelongtoDep
            // 
            this.cbInterunitBelongtoDep.Location = new System.Drawing.Point(110, 40);
            this.cbInterunitBelongtoDep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbInterunitBelongtoDep.Size = new System.Drawing.Size(200, 20);
            this.cbInterunitBelongtoDep.Name = "cbInterunitBelongtoDep";
            this.cbInterunitBelongtoDep.TabIndex = 26;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(12, 68);
            this.label6.AutoSize = true;
            this.label6.Text = "创建人：";
            this.label6.Name = "label6";
            this.label6.TabIndex = 27;
            // 
            // cbCreatorList
            // 
            this.cbCreatorList.Location = new System.Drawing.Point(110, 68);
            this.cbCreatorList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCreatorList.Size = new System.Drawing.Size(200, 20);
            this.cbCreatorList.Name = "cbCreatorList";
            this.cbCreatorList.TabIndex = 28;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(12, 96);
            this.label9.AutoSize = true;
            this.label9.Text = "Excel格式：";
            this.label9.Name = "label9";
            this.label9.TabIndex = 29;
            // 
            // cbExcelFormat
            // 
            this.cbExcelFormat.Location = new System.Drawing.Point(110, 96);
            this.cbExcelFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbExcelFormat.Size = new System.Drawing.Size(200, 20);
            this.cbExcelFormat.Name = "cbExcelFormat";
            this.cbExcelFormat.TabIndex = 30;
            // 
            // cbAutoCreateInterunitCode
            // 
            this.cbAutoCreateInterunitCode.Location = new System.Drawing.Point(12, 124);
            this.cbAutoCreateInterunitCode.AutoSize = true;
            this.cbAutoCreateInterunitCode.Text = "客户编号为空时自动生成";
            this.cbAutoCreateInterunitCode.Name = "cbAutoCreateInterunitCode";
            this.cbAutoCreateInterunitCode.TabIndex = 31;
            // 
            // cbClassification1
            // 
            this.cbClassification1.Location = new System.Drawing.Point(12, 148);
            this.cbClassification1.AutoSize = true;
            this.cbClassification1.Text = "【客户分类1】不存在时自动新增";
            this.cbClassification1.Name = "cbClassification1";
            this.cbClassification1.TabIndex = 32;
            // 
            // cbClassification2
            // 
            this.cbClassification2.Location = new System.Drawing.Point(12, 172);
            this.cbClassification2.AutoSize = true;
            this.cbClassification2.Text = "【客户分类2】不存在时自动新增";
            this.cbClassification2.Name = "cbClassification2";
            this.cbClassification2.TabIndex = 33;
            // 
            // cbClassification3
            // 
            this.cbClassification3.Location = new System.Drawing.Point(12, 196);
            this.cbClassification3.AutoSize = true;
            this.cbClassification3.Text = "【客户分类3】不存在时自动新增";
            this.cbClassification3.Name = "cbClassification3";
            this.cbClassification3.TabIndex = 34;
            // 
            // cbClassification4
            // 
            this.cbClassification4.Location = new System.Drawing.Point(12, 220);
            this.cbClassification4.AutoSize = true;
            this.cbClassification4.Text = "【客户分类4】不存在时自动新增";
            this.cbClassification4.Name = "cbClassification4";
            this.cbClassification4.TabIndex = 35;
            // 
            // cbClassification6
            // 
            this.cbClassification6.Location = new System.Drawing.Point(12, 244);
            this.cbClassification6.AutoSize = true;
            this.cbClassification6.Text = "【客户分类6】不存在时自动新增";
            this.cbClassification6.Name = "cbClassification6";
            this.cbClassification6.TabIndex = 36;
            // 
            // cbClassification7
            // 
            this.cbClassification7.Location = new System.Drawing.Point(12, 268);
            this.cbClassification7.AutoSize = true;
            this.cbClassification7.Text = "【客户分类7】不存在时自动新增";
            this.cbClassification7.Name = "cbClassification7";
            this.cbClassification7.TabIndex = 37;
            // 
            // cbClassification8
            // 
            this.cbClassification8.Location = new System.Drawing.Point(12, 292);
            this.cbClassification8.AutoSize = true;
            this.cbClassification8.Text = "【客户分类8】不存在时自动新增";
            this.cbClassification8.Name = "cbClassification8";
            this.cbClassification8.TabIndex = 38;
            // 
            // cbLinkManClass
            // 
            this.cbLinkManClass.Location = new System.Drawing.Point(12, 316);
            this.cbLinkManClass.AutoSize = true;
            this.cbLinkManClass.Text = "【联系人分类】不存在时自动新增";
            this.cbLinkManClass.Name = "cbLinkManClass";
            this.cbLinkManClass.TabIndex = 39;
            // 
            // tabPage4
            // 
            this.tabPage4.Text = "商品";
            this.tabPage4.UseVisualStyleBackColor = true;
            this.tabPage4.Name = "tabPage4";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(12, 12);
            this.label10.AutoSize = true;
            this.label10.Text = "商品主分类：";
            this.label10.Name = "label10";
            this.label10.TabIndex = 40;
            // 
            // cbCommodityStyle
            // 
            this.cbCommodityStyle.Location = new System.Drawing.Point(110, 12);
            this.cbCommodityStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCommodityStyle.Size = new System.Drawing.Size(200, 20);
            this.cbCommodityStyle.Name = "cbCommodityStyle";
            this.cbCommodityStyle.TabIndex = 41;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(12, 40);
            this.label7.AutoSize = true;
            this.label7.Text = "所属部门：";
            this.label7.Name = "label7";
            this.label7.TabIndex = 42;
            // 
            // cbProductBelong
            // 
            this.cbProductBelong.Location = new System.Drawing.Point(110, 40);
            this.cbProductBelong.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProductBelong.Size = new System.Drawing.Size(200, 20);
            this.cbProductBelong.Name = "cbProductBelong";
            this.cbProductBelong.TabIndex = 43;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(12, 68);
            this.label8.AutoSize = true;
            this.label8.Text = "创建人：";
            this.label8.Name = "label8";
            this.label8.TabIndex = 44;
            // 
            // cbCreatorList1
            // 
            this.cbCreatorList1.Location = new System.Drawing.Point(110, 68);
            this.cbCreatorList1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCreatorList1.Size = new System.Drawing.Size(200, 20);
            this.cbCreatorList1.Name = "cbCreatorList1";
            this.cbCreatorList1.TabIndex = 45;
            // 
            // cbProductCodeAutoCreate
            // 
            this.cbProductCodeAutoCreate.Location = new System.Drawing.Point(12, 96);
            this.cbProductCodeAutoCreate.AutoSize = true;
            this.cbProductCodeAutoCreate.Text = "商品编号为空时自动生成";
            this.cbProductCodeAutoCreate.Name = "cbProductCodeAutoCreate";
            this.cbProductCodeAutoCreate.TabIndex = 46;
            // 
            // cbproduct1
            // 
            this.cbproduct1.Location = new System.Drawing.Point(12, 120);
            this.cbproduct1.AutoSize = true;
            this.cbproduct1.Text = "【商品分类1】不存在时自动新增";
            this.cbproduct1.Name = "cbproduct1";
            this.cbproduct1.TabIndex = 47;
            // 
            // cbproduct2
            // 
            this.cbproduct2.Location = new System.Drawing.Point(12, 144);
            this.cbproduct2.AutoSize = true;
            this.cbproduct2.Text = "【商品分类2】不存在时自动新增";
            this.cbproduct2.Name = "cbproduct2";
            this.cbproduct2.TabIndex = 48;
            // 
            // cbproduct3
            // 
            this.cbproduct3.Location = new System.Drawing.Point(12, 168);
            this.cbproduct3.AutoSize = true;
            this.cbproduct3.Text = "【商品分类3】不存在时自动新增";
            this.cbproduct3.Name = "cbproduct3";
            this.cbproduct3.TabIndex = 49;
            // 
            // tabPage5
            // 
            this.tabPage5.Text = "职员";
            this.tabPage5.UseVisualStyleBackColor = true;
            this.tabPage5.Name = "tabPage5";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(12, 12);
            this.label11.AutoSize = true;
            this.label11.Text = "所属部门：";
            this.label11.Name = "label11";
            this.label11.TabIndex = 50;
            // 
            // cbEmployeeBelong
            // 
            this.cbEmployeeBelong.Location = new System.Drawing.Point(110, 12);
            this.cbEmployeeBelong.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEmployeeBelong.Size = new System.Drawing.Size(200, 20);
            this.cbEmployeeBelong.Name = "cbEmployeeBelong";
            this.cbEmployeeBelong.TabIndex = 51;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(12, 40);
            this.label12.AutoSize = true;
            this.label12.Text = "创建人：";
            this.label12.Name = "label12";
            this.label12.TabIndex = 52;
            // 
            // cbCreatorList2
            // 
            this.cbCreatorList2.Location = new System.Drawing.Point(110, 40);
            this.cbCreatorList2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCreatorList2.Size = new System.Drawing.Size(200, 20);
            this.cbCreatorList2.Name = "cbCreatorList2";
            this.cbCreatorList2.TabIndex = 53;
            // 
            // cbClassification1Auto
            // 
            this.cbClassification1Auto.Location = new System.Drawing.Point(12, 68);
            this.cbClassification1Auto.AutoSize = true;
            this.cbClassification1Auto.Text = "【部门】不存在时自动新增";
            this.cbClassification1Auto.Name = "cbClassification1Auto";
            this.cbClassification1Auto.TabIndex = 54;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "错误信息";
            this.columnHeader1.Width = 800;
            this.lvErrorData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            // 
            // ofForExcel
            // 
            this.ofForExcel.Filter = "Excel文件(*.xls;*.xlsx)|*.xls;*.xlsx";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "字段映射文件(*.xml)|*.xml";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "字段映射文件(*.xml)|*.xml";
            this.cbExcelFormat.Items.AddRange(new object[] {
            "格式一",
            "格式二"});
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel2);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.BasicClass);
            this.panel2.Controls.Add(this.cbCode);
            this.panel2.Controls.Add(this.cbName);
            this.panel2.Controls.Add(this.labVison);
            this.panel2.Controls.Add(this.button1);
            this.panel2.Controls.Add(this.button2);
            this.panel2.Controls.Add(this.btnImport);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabPage1.Controls.Add(this.splitContainer1);
            this.splitContainer1.Panel1.Controls.Add(this.dgExcel);
            this.splitContainer1.Panel1.Controls.Add(this.panel4);
            this.panel4.Controls.Add(this.btnLoadExcel);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.cbExcelTables);
            this.panel4.Controls.Add(this.btnCheckData);
            this.panel4.Controls.Add(this.lbRecordCount);
            this.splitContainer1.Panel2.Controls.Add(this.panel3);
            this.panel3.Controls.Add(this.groupBox1);
            this.groupBox1.Controls.Add(this.lvErrorData);
            this.tabPage2.Controls.Add(this.dgFieldMap);
            this.tabPage2.Controls.Add(this.tabControl2);
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.Controls.Add(this.tabPage4);
            this.tabControl2.Controls.Add(this.tabPage5);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.cbInterunitStyle);
            this.tabPage3.Controls.Add(this.label4);
            this.tabPage3.Controls.Add(this.cbInterunitBelongtoDep);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.cbCreatorList);
            this.tabPage3.Controls.Add(this.label9);
            this.tabPage3.Controls.Add(this.cbExcelFormat);
            this.tabPage3.Controls.Add(this.cbAutoCreateInterunitCode);
            this.tabPage3.Controls.Add(this.cbClassification1);
            this.tabPage3.Controls.Add(this.cbClassification2);
            this.tabPage3.Controls.Add(this.cbClassification3);
            this.tabPage3.Controls.Add(this.cbClassification4);
            this.tabPage3.Controls.Add(this.cbClassification6);
            this.tabPage3.Controls.Add(this.cbClassification7);
            this.tabPage3.Controls.Add(this.cbClassification8);
            this.tabPage3.Controls.Add(this.cbLinkManClass);
            this.tabPage4.Controls.Add(this.label10);
            this.tabPage4.Controls.Add(this.cbCommodityStyle);
            this.tabPage4.Controls.Add(this.label7);
            this.tabPage4.Controls.Add(this.cbProductBelong);
            this.tabPage4.Controls.Add(this.label8);
            this.tabPage4.Controls.Add(this.cbCreatorList1);
            this.tabPage4.Controls.Add(this.cbProductCodeAutoCreate);
            this.tabPage4.Controls.Add(this.cbproduct1);
            this.tabPage4.Controls.Add(this.cbproduct2);
            this.tabPage4.Controls.Add(this.cbproduct3);
            this.tabPage5.Controls.Add(this.label11);
            this.tabPage5.Controls.Add(this.cbEmployeeBelong);
            this.tabPage5.Controls.Add(this.label12);
            this.tabPage5.Controls.Add(this.cbCreatorList2);
            this.tabPage5.Controls.Add(this.cbClassification1Auto);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            this.btnLoadExcel.Click += new System.EventHandler(this.btnLoadExcel_Click);
            this.btnCheckData.Click += new System.EventHandler(this.btnCheckData_Click);
            this.BasicClass.SelectedIndexChanged += new System.EventHandler(this.BasicClass_SelectedIndexChanged);
            this.cbExcelTables.SelectedIndexChanged += new System.EventHandler(this.cbExcelTables_SelectedIndexChanged);
            this.cbInterunitStyle.SelectedIndexChanged += new System.EventHandler(this.cbInterunitStyle_SelectedIndexChanged);
            // 
            // FrmDataImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 620);
            this.Name = "FrmDataImport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "示例CRM数据导入工具(从Excel文件导入)";
            this.Load += new System.EventHandler(this.FrmDataImport_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgExcel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgFieldMap)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
