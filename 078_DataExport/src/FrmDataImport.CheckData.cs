/*
 * Lets the user map columns of a loaded Excel table to CRM fields and checks the mapped rows for
 * customer records. On load the form asks for a database login, keeps the connection values in its
 * properties and fills the base-data choices; choosing a file lists the table names read from it
 * and records its path. BindDgMap builds the field-mapping grid from CRM_ConstDefineCusSetting
 * rows and offers the columns of the table bound to dgExcel as choices, so dgExcel must be bound
 * first. btnCheckData_Click reads that mapping and the Excel table, stopping on an empty required
 * customer code or name and listing duplicate codes or names in lvErrorData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.SqlHandle;
using ZalvoLio.Frame.Common;

namespace DataExport
{
    public partial class FrmDataImport : Form
    {
        #region 公共变量
        /// <summary>
        /// 服务器名称
        /// </summary>
        public string Server { get; set; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DataBase { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd { get; set; }
        /// <summary>
        /// 链接字符串
        /// </summary>
        public string Constr { get; set; }

        #endregion 公共变量

        #region 加载时绑定数据列

        /// <summary>
        /// Builds the MapField table behind dgFieldMap: one row per CRM field setting plus a
        /// trailing creator row, each with an ExcelCol cell the user fills by choosing an Excel
        /// column. type is compared case-sensitively with "crm_commodity"; any other value takes
        /// the second query.
        /// </summary>
        private void BindDgMap(Database db, DataSet ds, string type)
        {
            DataTable dt = new DataTable("MapField");
            DataColumn TagObjectName = new DataColumn("TagObjectName");
            TagObjectName.DataType = typeof(string);
            dt.Columns.Add(TagObjectName);

            DataColumn isAllowNull = new DataColumn("isAllowNull");
            isAllowNull.DataType = typeof(int);
            dt.Columns.Add(isAllowNull);

            DataColumn flagField = new DataColumn("FlagField");
            flagField.DataType = typeof(int);
            dt.Columns.Add(flagField);

            DataColumn TagObjectValue = new DataColumn("TagObjectValue");
            TagObjectValue.DataType = typeof(string);
            dt.Columns.Add(TagObjectValue);

            DataColumn ExcelCol = new DataColumn("ExcelCol");
            ExcelCol.DataType = typeof(string);
            // ExcelCol starts as an empty string, the same value as the 不映射 choice, so every field
            // begins unmapped, and btnCheckData_Click reads an empty ExcelCol as unmapped.
            ExcelCol.AllowDBNull = true;
            ExcelCol.DefaultValue = string.Empty;
           
            dt.Columns.Add(ExcelCol);

            string  sqCmd="";
            if (type == "crm_commodity")
            {
                 // Commodity settings minus the create and modify dates, the two round fields and
                 // four other named tags, kept in SortOrder.
                 sqCmd = "select TagObjectName,TagObjectValue,CoTableField,isAllowNull from CRM_ConstDefineCusSetting where TagObjectName<>'TAG_COMMODITY_CREATEDATE' and TagObjectName<>'TAG_COMMODITY_MODIFYDATE' and TagObjectName<>'TAG_COMMODITY_COSTROUND' and TagObjectName<>'TAG_COMMODITY_REPAIRROUND' and tagObjectName<>'产品分类' and tagObjectName<>'归属部门' and tagObjectName<>'保修期单位' and tagObjectName<>'消费周期单位' and  CoObject='Commodity' order by SortOrder";
            }
            else
            {
                // Settings for the listed employee tag names, ordered by id.
                sqCmd = @"select TagObjectName,TagObjectValue,CoTableField,isAllowNull 
                    from CRM_ConstDefineCusSetting where CoObject='Employee' and 
                    TagObjectName='TAG_EMPLOYEE_SERIALNUMBER' or 
                    TagObjectName='TAG_EMPLOYEE_NAME' or 
                    TagObjectName='TAG_EMPLOYEE_GENDER' or
                    TagObjectName='TAG_EMPLOYEE_BIRTHDAY' or
                    TagObjectName='TAG_EMPLOYEE_TELEPHONE' or
                    TagObjectName='TAG_EMPLOYEE_MOBILEPHONE' or
                    TagObjectName='TAG_EMPLOYEE_EMAIL' or
                    TagObjectName='TAG_EMPLOYEE_STYLE' 
                     order by id";
            }


            DbCommand dcmd = db.GetSqlStringCommand(sqCmd);
            // The query result replaces ds; the loop below reads only its first table.
            ds = db.ExecuteDataSet(dcmd);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    DataRow _dr = dt.NewRow();
                    _dr["TagObjectName"] = dr["TagObjectName"];
                    _dr["TagObjectValue"] = dr["TagObjectValue"];
                    _dr["isAllowNull"] = dr["isAllowNull"];
                    // FlagField is 0 on every row; it backs the second grid column, which is
                    // hidden at the end.
                    _dr["FlagField"] = 0;

                    dt.Rows.Add(_dr);
                }

                //添加创建人列
                DataRow _coDr = dt.NewRow();
                _coDr["TagObjectName"] = "创建人";
                _coDr["TagObjectValue"] = "创建人";
                // The string "1" is converted to the int column type on assignment, so the creator
                // row is shown as allowing empty data.
                _coDr["isAllowNull"] = "1";
                _coDr["FlagField"] = 0;
                dt.Rows.Add(_coDr);

                // Receives the row count including the creator row; it is set only when the query
                // returned a table, otherwise it keeps its earlier value.
                nIndexofCommodity = dt.Rows.Count;
                // Marks the built rows as unchanged, so later row states reflect only the user's
                // mapping edits.
                dt.AcceptChanges();
            }

            dgFieldMap.DataSource = dt;

            //绑定映射列的下拉数据
            NameValueCollection nvDataType = new NameValueCollection();

            // The choices come from the table bound to dgExcel, which the cast requires to be a
            // DataTable; each column name serves as both text and value, and btnCheckData_Click
            // later uses that value to index Excel rows.
            foreach (DataColumn dc in ((DataTable)dgExcel.DataSource).Columns)
            {
                nvDataType.Add(new NameValue(dc.ColumnName, dc.ColumnName));
            }

            // The empty-valued 不映射 entry matches ExcelCol's default, so unmapped rows display this
            // entry rather than a value missing from the list.
            nvDataType.Add(new NameValue("不映射", string.Empty));

            // Removes the columns generated from the binding so only the five columns below are
            // shown, in this order, which the index-based hiding at the end depends on.
            dgFieldMap.Columns.Clear();

            DataGridViewTextBoxColumn TagObjectNameColumn = new DataGridViewTextBoxColumn();
            TagObjectNameColumn.HeaderText = "CRM字段标志";
            TagObjectNameColumn.ReadOnly = true;
            TagObjectNameColumn.Width = 150;
            TagObjectNameColumn.DataPropertyName = "TagObjectName";
            dgFieldMap.Columns.Add(TagObjectNameColumn);

            DataGridViewTextBoxColumn allowNullColumn = new DataGridViewTextBoxColumn();
            allowNullColumn.HeaderText = "CRM数据标志";
            allowNullColumn.ReadOnly = true;
            allowNullColumn.Width = 150;
            allowNullColumn.DataPropertyName = "FlagField";
            dgFieldMap.Columns.Add(allowNullColumn);

            DataGridViewTextBoxColumn TagObjectValueColumn = new DataGridViewTextBoxColumn();
            TagObjectValueColumn.HeaderText = "CRM字段名";
            TagObjectValueColumn.ReadOnly = true;
            TagObjectValueColumn.Width = 150;
            TagObjectValueColumn.DataPropertyName = "TagObjectValue";
            dgFieldMap.Columns.Add(TagObjectValueColumn);



            DataGridViewCheckBoxColumn isAllowNullColumn = new DataGridViewCheckBoxColumn();
            isAllowNullColumn.HeaderText = "CRM数据允许为空";
            isAllowNullColumn.ReadOnly = true;
            isAllowNullColumn.Width = 150;
            // Maps the int isAllowNull values 1 and 0 to checked and unchecked.
            isAllowNullColumn.TrueValue = 1;
            isAllowNullColumn.FalseValue = 0;
            isAllowNullColumn.DataPropertyName = "isAllowNull";
            dgFieldMap.Columns.Add(isAllowNullColumn);






            DataGridViewComboBoxColumn ExcelColColumn = new DataGridViewComboBoxColumn();
            ExcelColColumn.HeaderText = "对应导入数据字段";
            ExcelColColumn.Width = 150;
            // Ties the combo to ExcelCol, where ValueMember stores the chosen Excel column name,
            // or an empty string for 不映射.
            ExcelColColumn.DataPropertyName = "ExcelCol";
            ExcelColColumn.DataSource = nvDataType;
            ExcelColColumn.DisplayMember = "Name";
            ExcelColColumn.ValueMember = "Value";
            dgFieldMap.Columns.Add(ExcelColColumn);

            // Columns 0 and 1 are TagObjectName and FlagField, added first above; reordering the
            // additions would hide different columns.
            dgFieldMap.Columns[0].Visible = false;
            dgFieldMap.Columns[1].Visible = false;
        }
        #endregion 加载时绑定数据列

        #region 加载Excel
        /// <summary>
        /// Lets the user pick a file and lists its table names in cbExcelTables. On success the
        /// title shows the path and excelFilePath holds it; on an exception the error is shown and
        /// excelFilePath keeps its previous value, though names added before the failure stay
        /// listed.
        /// </summary>
        private void btnLoadExcel_Click(object sender, EventArgs e)
        {
            if (ofForExcel.ShowDialog() == DialogResult.OK)
            {
                // 清空工作表列表
                cbExcelTables.Items.Clear();
               

                try
                {


                    DataTable dt = ExcelUtility.GetAllWorksheet(ofForExcel.FileName);
                    // Items can be added to a ComboBox only while DataSource is null.
                    cbExcelTables.DataSource = null;
                    foreach (DataRow drTable in dt.Rows)
                    {

                        cbExcelTables.Items.Add(drTable["TABLE_NAME"].ToString());
                        
                    }



                    this.Text = "示例CRM数据导入工具(从Excel文件导入)" + ofForExcel.FileName;
                    // The count shown for the previous file no longer applies, so it is cleared.
                    lbRecordCount.Text = "";
                    excelFilePath = ofForExcel.FileName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "加载Excel发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion 加载Excel

        #region 窗体加载事件
        /// <summary>
        /// Shows the login dialog modally before the form is used; if the login does not report a
        /// connection, the form closes.
        /// </summary>
        private void FrmDataImport_Load(object sender, EventArgs e)
        {
            FormLogin frmLogin = new FormLogin(this);
            frmLogin.ShowDialog();
            if (frmLogin.isConnectedOK)
            {
                Constr = frmLogin.Constr;
                Server = frmLogin.Server;
                DataBase = frmLogin.DataBase;
                User = frmLogin.User;
                Pwd = frmLogin.Pwd;
                
                // SMOHelper gets the server and credentials from the login and connects here;
                // Constr and DataBase are not passed to it.
                som = new SMOHelper(Server, User, Pwd, false);
                som.Connect();
                // isLoading stays true while BasicClass and cbExcelFormat are bound and is reset
                // before FillBasic runs.
                isLoading = true;
                NameValueCollection nvBasic = new NameValueCollection();
                // The empty first entry gives BasicClass a blank choice; the other values are CRM
                // table names, shown by Name and selected by Value.
                nvBasic.Add(new NameValue("", ""));
                nvBasic.Add(new NameValue("商品资料", "CRM_Commodity"));
                nvBasic.Add(new NameValue("客户及联系人", "CRM_Interunit"));
                nvBasic.Add(new NameValue("职员资料", "CRM_Employee"));
                BasicClass.Items.Clear();
                BasicClass.DataSource = nvBasic;
                BasicClass.DisplayMember = "Name";
                BasicClass.ValueMember = "Value";
                cbExcelFormat.SelectedIndex = 0;
                isLoading = false;
                FillBasic();
                // InterunitComField starts empty, after FillBasic has run.
                InterunitComField = new Dictionary<string, Dictionary<object, int>>();
            }
            else
            {
                this.Close();
            }
        }
        #endregion 窗体加载事件

        #region 检查数据是否有效
        /// <summary>
        /// Checks mapped Excel rows for customer records. An empty required code or name stops the
        /// check with a message; duplicate codes or names are listed and the check goes on. Only
        /// the TAG_INTERUNIT_SERIALNUMBER and TAG_INTERUNIT_NAME mappings are inspected.
        /// </summary>
        private void btnCheckData_Click(object sender, EventArgs e)
        {
            //0:格式一，客户资料与联系人资料在一张表中
            //1:格式二，客户资料与联系人资料分开的形式
            int iFormat = 0;
            if (cbExcelFormat.Text == "格式一")
                iFormat = 0;
            if (cbExcelFormat.Text == "格式二")
                iFormat = 1;

            // iflag values hold the code and name of the last row taken as a customer; niflag
            // values hold the current row's values.
            string iflagSerialNumber = string.Empty;
            string iflagName = string.Empty;
            string niflagSerialNumber = string.Empty;
            string niflagName = string.Empty;

            DataTable dt = (DataTable)dgExcel.DataSource;
            DataTable dtMap = (DataTable)dgFieldMap.DataSource;

            DataTable checkDt = new DataTable("checkData");
            DataColumn auto = new DataColumn("id", typeof(int));
            auto.AutoIncrement = true;
            auto.AutoIncrementSeed = 1;
            auto.AutoIncrementStep = 1;
            checkDt.Columns.Add(auto);

            DataColumn serNo = new DataColumn("SerialNumber", typeof(string));
            // MaxLength makes storing a code over 30 characters or a name over 400 throw when the
            // row is filled for checkDt.
            serNo.MaxLength = 30;
            checkDt.Columns.Add(serNo);

            DataColumn name = new DataColumn("Name", typeof(string));
            name.MaxLength = 400;
            checkDt.Columns.Add(name);

            // Cleared before the guards, so an early warning leaves the list empty.
            lvErrorData.Items.Clear();

            if (dt == null)
            {
                MessageBox.Show(this, "没有加载Excel数据", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (dtMap == null)
            {
                MessageBox.Show(this, "没有列名映射", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            bool isEmpty = true;
            // Commits the mapping rows' current values before ExcelCol is read.
            dtMap.AcceptChanges();
            foreach (DataRow drMap in dtMap.Rows)
            {
                // At least one field needs a chosen Excel column; 不映射 stores an empty string.
                if (drMap["ExcelCol"].ToString() != string.Empty)
                {
                    isEmpty = false;
                    break;
                }
            }

            if (isEmpty)
            {
                MessageBox.Show(this, "没有列名映射", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The button stays disabled during the check and is re-enabled before each return
            // below; DoEvents lets the disabled state paint before the loop.
            btnCheckData.Enabled = false;
            Application.DoEvents();
            object objExcelColvalue;

            // Keyed by TagObjectName, keeping the first duplicate. The keys run alphabetically, so
            // TAG_INTERUNIT_NAME is read before TAG_INTERUNIT_SERIALNUMBER; both are set before
            // the format switch either way.
            SortedDictionary<string, DataRow> FieldMap = new SortedDictionary<string, DataRow>();
            foreach (DataRow drMap in dtMap.Rows)
            {
                if (!FieldMap.ContainsKey(drMap["TagObjectName"].ToString()))
                    FieldMap.Add(drMap["TagObjectName"].ToString(), drMap);
            }

            foreach (DataRow dr in dt.Rows)
            {
                foreach (string key in FieldMap.Keys)
                {
                    // An unmapped field yields DBNull; a mapped one is read from the Excel column
                    // of that name, which must exist in dt.
                    if (FieldMap[key]["ExcelCol"].ToString() == string.Empty)
                        objExcelColvalue = DBNull.Value;
                    else
                        objExcelColvalue = dr[FieldMap[key]["ExcelCol"].ToString()];
                    switch (key)
                    {
                        case "TAG_INTERUNIT_SERIALNUMBER":
                            //客户资料
                            if (Convert.ToInt32(FieldMap[key]["isAllowNull"]) == 0)
                            {
                                // A blank required code passes when codes are auto-created. In
                                // format 1 it also passes once an earlier row set
                                // iflagSerialNumber, so only a blank before the first accepted
                                // customer stops the check.
                                if ((objExcelColvalue == DBNull.Value || Convert.ToString(objExcelColvalue).Trim().Length == 0) && !this.cbAutoCreateInterunitCode.Checked)
                                {
                                    if (iFormat == 0)
                                    {
                                        MessageBox.Show(this, FieldMap[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        btnCheckData.Enabled = true;
                                        return;
                                    }
                                    else
                                    {
                                        if (iflagSerialNumber == string.Empty)
                                        {
                                            MessageBox.Show(this, FieldMap[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            btnCheckData.Enabled = true;
                                            return;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // An optional blank value, whitespace-only text included, becomes
                                // an empty string.
                                if ((objExcelColvalue == DBNull.Value || Convert.ToString(objExcelColvalue).Trim().Length == 0))
                                    objExcelColvalue = string.Empty;
                            }
                            // DBNull.ToString() returns an empty string, so a blank required code
                            // let through above ends up empty here.
                            niflagSerialNumber = objExcelColvalue.ToString();
                            break;
                        case "TAG_INTERUNIT_NAME":
                            //客户资料
                            if (Convert.ToInt32(FieldMap[key]["isAllowNull"]) == 0)
                            {
                                if ((objExcelColvalue == DBNull.Value || Convert.ToString(objExcelColvalue).Trim().Length == 0))
                                {
                                    if (iFormat == 0)
                                    {
                                        MessageBox.Show(this, FieldMap[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        btnCheckData.Enabled = true;
                                        return;
                                    }
                                    else
                                    {
                                        // As for the code, in format 1 a blank required name stops
                                        // the check only before the first accepted customer.
                                        if (iflagName == string.Empty)
                                        {
                                            MessageBox.Show(this, FieldMap[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            btnCheckData.Enabled = true;
                                            return;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                if ((objExcelColvalue == DBNull.Value || Convert.ToString(objExcelColvalue).Trim().Length == 0))
                                    objExcelColvalue = string.Empty;
                            }
                            niflagName = objExcelColvalue.ToString();
                            break;
                    }
                }

                switch (iFormat)
                {
                    case 0:
                        // Format 0 keeps customer and contact columns in one sheet, so a
                        // customer's rows repeat its code and name; a row counts as new only when
                        // both differ from the previous customer, or just the name with auto
                        // codes. For rows (C1,A),(C1,A),(C2,B) the first and third are checked;
                        // (C1,B) after (C1,A) is not new.
                        if ((iflagSerialNumber != niflagSerialNumber && iflagName != niflagName && !this.cbAutoCreateInterunitCode.Checked) || (this.cbAutoCreateInterunitCode.Checked && iflagName != niflagName))
                        {
                            // Updated before the duplicate tests, so a duplicate row still becomes
                            // the comparison point for the next row.
                            iflagSerialNumber = niflagSerialNumber;
                            iflagName = niflagName;
                            // Quotes are doubled for the DataTable filter expression; code
                            // duplicates are not tested when codes are auto-created, nor name
                            // duplicates when cbName is checked.
                            if (!this.cbAutoCreateInterunitCode.Checked && checkDt.Select("SerialNumber='" + niflagSerialNumber.Replace("'", "''") + "'").Length != 0)
                            {
                                lvErrorData.Items.Add("编号为【" + niflagSerialNumber + "】客户重复！");
                                // Moves to the next Excel row without recording this one, so
                                // checkDt keeps only the first occurrence.
                                continue;
                            }
                            if (!this.cbName.Checked && checkDt.Select("Name='" + niflagName.Replace("'", "''") + "'").Length != 0)
                            {
                                lvErrorData.Items.Add("名称为【" + niflagName + "】客户重复！");
                                continue;
                            }
                            DataRow dr2 = checkDt.NewRow();
                            dr2["SerialNumber"] = niflagSerialNumber;
                            dr2["Name"] = niflagName;
                            checkDt.Rows.Add(dr2);
                            checkDt.AcceptChanges();

                        }
                        break;
                    case 1:
                        // Format 1 checks each row that has both a code and a name, or a name
                        // alone when codes are auto-created; && is evaluated before ||.
                        if (niflagSerialNumber != string.Empty && niflagName != string.Empty && !this.cbAutoCreateInterunitCode.Checked || (this.cbAutoCreateInterunitCode.Checked && niflagName != string.Empty))
                        {
                            iflagSerialNumber = niflagSerialNumber;
                            iflagName = niflagName;
                            if (!this.cbAutoCreateInterunitCode.Checked && checkDt.Select("SerialNumber='" + niflagSerialNumber.Replace("'", "''") + "'").Length != 0)
                            {
                                lvErrorData.Items.Add("编号为【" + niflagSerialNumber + "】客户重复！");
                                continue;
                            }
                            if (!this.cbName.Checked && checkDt.Select("Name='" + niflagName.Replace("'", "''") + "'").Length != 0)
                            {
                                lvErrorData.Items.Add("名称为【" + niflagName + "】客户重复！");
                                continue;
                            }
                            DataRow dr2 = checkDt.NewRow();
                            dr2["SerialNumber"] = niflagSerialNumber;
                            dr2["Name"] = niflagName;
                            checkDt.Rows.Add(dr2);
                            checkDt.AcceptChanges();
                        }
                        break;
                }
            }
            // The success line is added only when no duplicate was listed.
            if (lvErrorData.Items.Count == 0)
                lvErrorData.Items.Add("数据符合要求！");

            MessageBox.Show(this, "数据检查完成", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
            btnCheckData.Enabled = true;
        }
        #endregion 检查数据是否有效
    }
}
