/*
 * Lets the user match CRM fields to the columns of an Excel worksheet and saves or reloads those
 * matches as XML files. Choosing a worksheet loads its rows into dgExcel and clears the mapping
 * grid. Choosing a basic-data type needs that sheet to be loaded, and it sets up controls for that
 * type from CRM settings queries. For customers, choosing a customer style builds the mapping
 * table bound to dgFieldMap. The save and load handlers both work on that table, so
 * dgExcel.DataSource and dgFieldMap.DataSource are the state every step shares.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Windows.Forms;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.Const;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.SqlHandle;
namespace DataExport
{
    public partial class FrmDataImport : Form
    {
        /// <summary>
        /// Saves the current mapping as an XML file. Each row of the bound table becomes one
        /// FieldMap, kept in row order, with TagObjectName as the source and ExcelCol as the
        /// destination. The selected basic-data type is stored with them so that button2_Click can
        /// refuse a file made for another type.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)dgFieldMap.DataSource;
            // The mapping grid is unbound until a mapping table is built, and choosing a new
            // worksheet unbinds it again.
            if (dt == null)
            {
                MessageBox.Show(this, "没有列名映射", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                FieldMapSet settings = new FieldMapSet();
                // The array is sized to the row count, so index i always holds the entry for row
                // i.
                settings.FieldsMap = new FieldMap[dt.Rows.Count];
                settings.Type = BasicClass.SelectedValue.ToString();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    FieldMap fMap = new FieldMap();
                    fMap.SourceField = dt.Rows[i]["TagObjectName"].ToString();
                    // Rows left on the "not mapped" option hold an empty string, which is the
                    // ExcelCol default, so unmapped fields are saved with an empty DestField.
                    fMap.DestField = dt.Rows[i]["ExcelCol"].ToString();
                    settings.FieldsMap[i] = fMap;
                }
                XmlSerializerHelper<FieldMapSet>.SaveSettings(settings, saveFileDialog1.FileName);

                MessageBox.Show(this, "保存字段映射完成！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Applies a saved mapping file to the current grid. It needs both the mapping table and
        /// the loaded worksheet, because each saved destination column is checked against the
        /// sheet's columns.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)dgFieldMap.DataSource;
            if (dt==null)
            {
                MessageBox.Show(this, "请先选择基础资料类型！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (dgExcel.DataSource == null)
            {
                MessageBox.Show("请先加载Excel文件！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DataTable dtExcel = (DataTable)dgExcel.DataSource;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    FieldMapSet settings = XmlSerializerHelper<FieldMapSet>.GetSettings(openFileDialog1.FileName);
                    // A file saved while another type was selected is refused before any row
                    // changes. For example, a crm_interunit file is refused while crm_commodity is
                    // selected.
                    if (BasicClass.SelectedValue.ToString() != settings.Type)
                    {
                        MessageBox.Show(this, "基础资料类型与字段映射文件中基础资料类型不匹配！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    for (int i = 0; i < settings.FieldsMap.Length; i++)
                    {
                        // An empty DestField means "not mapped", so it skips the column check and
                        // clears the row's mapping. A non-empty name missing from the sheet shows
                        // one warning for that entry and leaves the row's current mapping as it
                        // is, and the loop then goes on with the remaining entries.
                        if (settings.FieldsMap[i].DestField != string.Empty && dtExcel.Columns[settings.FieldsMap[i].DestField] == null)
                        {
                            MessageBox.Show(this, "加载的映射字段【" + settings.FieldsMap[i].DestField + "】在Excel文件中不存在！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            // Every row whose TagObjectName matches receives the column. Rows that
                            // share a name, such as the two 创建人 rows, all get the same value, and
                            // an entry that matches no row changes nothing.
                            foreach (DataRow dr in dt.Select(string.Format("TagObjectName='{0}'", settings.FieldsMap[i].SourceField)))
                            {
                                dr.BeginEdit();
                                dr["ExcelCol"] = settings.FieldsMap[i].DestField;
                                dr.EndEdit();
                            }
                        }
                    }
                    // Commits the edits so that the table holds no pending row changes once the
                    // load is done.
                    dt.AcceptChanges();
                    MessageBox.Show(this, "加载字段映射完成！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    // Failures while reading or deserializing the file, or while running the row
                    // filter, end up here, and rows already updated stay updated.
                    MessageBox.Show(this, "加载字段映射文件发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Reacts to a change of basic-data type. The isLoading flag makes it ignore selection
        /// changes raised while the form is still being set up.
        /// </summary>
        private void BasicClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isLoading)
                return;
            // The check button starts out disabled and is enabled again only in the customer
            // branch.
            btnCheckData.Enabled = false;
            if (dgExcel.DataSource == null)
            {
                MessageBox.Show("请先加载Excel文件！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (BasicClass.SelectedIndex == -1) return;
            // The code and name selectors are likewise enabled again only for customers.
            cbCode.Enabled = false;
            cbName.Enabled = false;
            Database database = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Constr);
            // DataSource is cleared before Items.Clear because WinForms will not clear the items
            // of a data-bound combo box. This also keeps an old style list from surviving a switch
            // to another type.
            cbInterunitStyle.DataSource = null;
            cbInterunitStyle.Items.Clear();
            DataSet ds;
            // The value is lower-cased and matched against three table names. Any other value
            // leaves only the resets above in effect.
            switch (BasicClass.SelectedValue.ToString().ToLower())
            { 
                case "crm_commodity"://产品
                    // Each type shows its own options tab: index 1 for products, 0 for customers
                    // and 2 for employees.
                    tabControl2.SelectedIndex = 1;

                    ds = database.ExecuteDataSet(CommandType.Text, "select Name,TypeID from crm_commodityStyle order by sortorder");
                    if (ds != null && ds.Tables.Count > 0)
                    {                       
                        // DisplayMember and ValueMember are set before DataSource so that the
                        // binding uses them at once.
                        cbCommodityStyle.DisplayMember = "Name";
                        cbCommodityStyle.ValueMember = "TypeID";
                        cbCommodityStyle.DataSource = ds.Tables[0];

                    }
                    // One parameterized command serves three lookups by changing only the
                    // parameter value. Each lookup that returns a row relabels its checkbox with
                    // the configured name; if no row comes back, that checkbox keeps its old text.
                    DbCommand custCommand = database.GetSqlStringCommand("select TagObjectValue from CRM_ConstDefineCusSetting where  TagObjectName=@TagObjectName and CoObject='Commodity'");
                    database.AddInParameter(custCommand, "TagObjectName", DbType.String, "TAG_COMMODITY_CLASSIFICATION1");
                   
                    ds = database.ExecuteDataSet(custCommand);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        cbproduct1.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                    }
                    database.SetParameterValue(custCommand, "TagObjectName", "TAG_COMMODITY_CLASSIFICATION2");
                    ds = database.ExecuteDataSet(custCommand);                    
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        cbproduct2.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                    }
                    database.SetParameterValue(custCommand, "TagObjectName", "TAG_COMMODITY_CLASSIFICATION3");
                    ds = database.ExecuteDataSet(custCommand);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        cbproduct3.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                    }

                    BindDgMap(database, ds, BasicClass.SelectedValue.ToString().ToLower());
                    
                    break;
                // For customers the mapping table is not built here.
                // cbInterunitStyle_SelectedIndexChanged builds it once a customer style is
                // selected from the list loaded below.
                case "crm_interunit"://客户
                    cbCode.Enabled = true;
                    cbName.Enabled = true;
                    btnCheckData.Enabled = true;
                    tabControl2.SelectedIndex = 0;

                    // One style id is left out of the list, and the rest are listed in sort order.
                    ds = database.ExecuteDataSet(CommandType.Text, "select Name,TypeID from CRM_InterunitStyle where TypeID<>'00001' order by sortorder");
                    if (ds != null && ds.Tables.Count > 0)
                    {                        
                        cbInterunitStyle.DisplayMember = "Name";
                        cbInterunitStyle.ValueMember = "TypeID";
                        cbInterunitStyle.DataSource = ds.Tables[0];
                    }
                    break;
                case "crm_employee"://职员
                tabControl2.SelectedIndex = 2;
                    // A single lookup of the employee style label, which is shown on cbproduct1,
                    // the same checkbox the product branch uses.
                    DbCommand empCommand = database.GetSqlStringCommand("select TagObjectValue from CRM_ConstDefineCusSetting where coObject='employee' and tagObjectName='TAG_EMPLOYEE_STYLE'");
                    database.AddInParameter(empCommand, "TagObjectName", DbType.String, "TAG_EMPLOYEE_STYLE");
                    ds = database.ExecuteDataSet(empCommand);
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        cbproduct1.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                    }

                    BindDgMap(database, ds, BasicClass.SelectedValue.ToString().ToLower());
                    break;
            }
        }
        /// <summary>
        /// Loads the chosen worksheet into dgExcel. The mapping grid is unbound first so that a
        /// mapping built against the previous sheet's columns cannot be saved or applied to this
        /// one.
        /// </summary>
        private void cbExcelTables_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                dgFieldMap.DataSource = null;
                DataTable dt = ExcelUtility.WorksheetToDataTable(excelFilePath, cbExcelTables.Text);
                // The loop runs backwards so that RemoveAt never shifts a row that has not been
                // visited yet. For example, if rows 3 and 4 are both blank, removing 4 and then 3
                // works, while a forward loop would skip the row that moves into slot 3.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    // Only two named sheet layouts drop empty rows: format two drops rows with no
                    // contact, and format one drops rows where both customer name and customer
                    // code are empty. If an expected column is missing from the sheet, the column
                    // lookup throws and the catch below reports it.
                    if (cbExcelTables.Text == "客户标准格式二$")
                    {
                        if (string.IsNullOrEmpty(dt.Rows[i]["联系人"].ToString()))
                        {
                            dt.Rows.RemoveAt(i);
                        }
                    }
                    else if (cbExcelTables.Text == "客户标准格式一$")
                    {
                        if (dt.Rows[i]["客户名称"].ToString() == ""
                            && dt.Rows[i]["客户编号"].ToString() == "")
                        {
                            dt.Rows.RemoveAt(i);
                        }

                    }
                }
                dgExcel.ReadOnly = true;
                dgExcel.DataSource = dt;
                // The count is taken after filtering. Earlier error entries are cleared because
                // they refer to the old data.
                lbRecordCount.Text = "数据条数：" + dt.Rows.Count;
                lvErrorData.Items.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show("发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs when a customer style is chosen. It labels the classification and extension
        /// checkboxes from that style's template settings, then builds the mapping table and the
        /// grid columns from scratch.
        /// </summary>
        private void cbInterunitStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbInterunitStyle.SelectedIndex == -1)
                return;
            Database database = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Constr);

            // The subquery turns the style's TypeID into its template id. Parameter 0 is the tag
            // name, and only it changes between the runs below, while TypeID stays fixed.
            DbCommand custCommand = database.GetSqlStringCommand("select TagObjectValue,isShowInAdd from CRM_ConstDefineCusSetting where  TagObjectName=@TagObjectName and CoTempletID=(select UsetempletID from CRM_InterunitStyle where typeid=@TypeID)");
            database.AddInParameter(custCommand, "TagObjectName", DbType.String, "TAG_INTERUNIT_CLASSIFICATION1");
            database.AddInParameter(custCommand, "TypeID", DbType.String, cbInterunitStyle.SelectedValue);
            DataSet ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                cbClassification1.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
            }
            custCommand.Parameters[0].Value = "TAG_INTERUNIT_CLASSIFICATION2";
            ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                cbClassification2.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
            }
            custCommand.Parameters[0].Value = "TAG_INTERUNIT_CLASSIFICATION3";
            ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                cbClassification3.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
            }
            custCommand.Parameters[0].Value = "TAG_INTERUNIT_CLASSIFICATION4";
            ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                cbClassification4.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
            }

            // The three extension checkboxes are enabled again before the checks so that a
            // disabled state left by a previous style does not carry over. Each one is disabled
            // and marked as unused when its field's isShowInAdd is not 1.
            cbClassification6.Enabled = true;
            cbClassification7.Enabled = true;
            cbClassification8.Enabled = true;

            custCommand.Parameters[0].Value = "TAG_INTERUNIT_EXPANFIELD1";
            ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                if (Convert.ToInt32(ds.Tables[0].Rows[0]["isShowInAdd"]) == 1)
                {
                    cbClassification6.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                }
                else
                {
                    cbClassification6.Enabled = false;
                    cbClassification6.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】没有使用";
                }
            }
            custCommand.Parameters[0].Value = "TAG_INTERUNIT_EXPANFIELD2";
            ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                if (Convert.ToInt32(ds.Tables[0].Rows[0]["isShowInAdd"]) == 1)
                {
                    cbClassification7.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                }
                else
                {
                    cbClassification7.Enabled = false;
                    cbClassification7.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】没有使用";
                }
            }
            custCommand.Parameters[0].Value = "TAG_INTERUNIT_EXPANFIELD3";
            ds = database.ExecuteDataSet(custCommand);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                if (Convert.ToInt32(ds.Tables[0].Rows[0]["isShowInAdd"]) == 1)
                {
                    cbClassification8.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】不存在时自动新增";
                }
                else
                {
                    cbClassification8.Enabled = false;
                    cbClassification8.Text = "【" + ds.Tables[0].Rows[0]["TagObjectValue"].ToString() + "】没有使用";
                }
            }

            // Schema of the mapping table: TagObjectName is the field key, FlagField is 0 for
            // customer fields and 1 for contact fields, TagObjectValue is the label shown, and
            // ExcelCol is the chosen column, which defaults to an empty string meaning not mapped.
            DataTable dt = new DataTable("MapField");
            DataColumn sCol = new DataColumn("TagObjectName");
            sCol.DataType = typeof(string);
            dt.Columns.Add(sCol);
            DataColumn isAllowNullCol = new DataColumn("isAllowNull");
            isAllowNullCol.DataType = typeof(int);
            dt.Columns.Add(isAllowNullCol);
            DataColumn flagCol = new DataColumn("FlagField");
            flagCol.DataType = typeof(int);
            dt.Columns.Add(flagCol);
            DataColumn dCol = new DataColumn("TagObjectValue");
            dCol.DataType = typeof(string);
            dt.Columns.Add(dCol);
            DataColumn mCol = new DataColumn("ExcelCol");
            mCol.DataType = typeof(string);
            mCol.AllowDBNull = true;
            mCol.DefaultValue = string.Empty;
            dt.Columns.Add(mCol);

            // Customer fields shown on the add form for the style's template, minus a fixed list
            // of tags, in SortOrder. Their labels get the customer prefix.
            DbCommand dbCommand = database.GetSqlStringCommand("select TagObjectName,TagObjectValue,isAllowNull from CRM_ConstDefineCusSetting where TagObjectName<>'TAG_INTERUNIT_STYLE' and TagObjectName<>'TAG_INTERUNIT_CREATEDATE' and TagObjectName<>'TAG_INTERUNIT_MODIFYDATE' and TagObjectName<>'TAG_INTERUNIT_LINKPERSONTEL' and TagObjectName<>'TAG_INTERUNIT_LINKPERSONMOBILE' and TagObjectName<>'TAG_INTERUNIT_LINKPERSON' and TagObjectName<>'TAG_INTERUNIT_MANAGERTYPEID' and CoObject='Interunit' and isShowInAdd=1 and CoTempletID=(select UsetempletID from CRM_InterunitStyle where typeid=@TypeID)  order by SortOrder");
            database.AddInParameter(dbCommand, "TypeID", DbType.String, cbInterunitStyle.SelectedValue);
            ds = database.ExecuteDataSet(dbCommand);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow custDr in ds.Tables[0].Rows)
                {
                    DataRow row = dt.NewRow();
                    row["TagObjectName"] = custDr["TagObjectName"];
                    row["TagObjectValue"] = "客户－>" + custDr["TagObjectValue"];
                    row["isAllowNull"] = custDr["isAllowNull"];
                    row["FlagField"] = 0;
                    dt.Rows.Add(row);
                }
                // A creator row is added after the customer fields. nIndexofInterunitCreat becomes
                // the row count after it, one past its index: with 12 customer fields the creator
                // sits at index 12 and the field holds 13.
                DataRow cDr = dt.NewRow();
                cDr["TagObjectName"] = "创建人";
                cDr["TagObjectValue"] = "客户－>创建人";
                cDr["isAllowNull"] = "1";
                cDr["FlagField"] = 0;
                dt.Rows.Add(cDr);
                nIndexofInterunitCreat = dt.Rows.Count;
                dt.AcceptChanges();
            }


            // Contact fields do not depend on the template. Their tag gets an "L" prefix so that
            // they stay apart from customer tags, so a tag X becomes "LX", and they are flagged 1.
            dbCommand = database.GetSqlStringCommand("select TagObjectName,TagObjectValue,isAllowNull from CRM_ConstDefineCusSetting where isShowInAdd=1 and CoObject='LinkMan'  order by SortOrder");
            ds = database.ExecuteDataSet(dbCommand);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow linkManDr in ds.Tables[0].Rows)
                {
                    DataRow row = dt.NewRow();
                    row["TagObjectName"] = "L" + linkManDr["TagObjectName"];
                    row["TagObjectValue"] = "联系人－>" + linkManDr["TagObjectValue"];
                    row["isAllowNull"] = linkManDr["isAllowNull"];
                    row["FlagField"] = 1;
                    dt.Rows.Add(row);
                }
                {
                    DataRow lDr = dt.NewRow();
                    lDr["TagObjectName"] = "创建人";
                    lDr["TagObjectValue"] = "联系人－>创建人";
                    lDr["isAllowNull"] = "1";
                    lDr["FlagField"] = 1;
                    dt.Rows.Add(lDr);
                    // nIndexofLink is the total row count. For example, 12 customer fields plus 1
                    // creator plus 5 contact fields plus 1 creator gives 19.
                    nIndexofLink = dt.Rows.Count;
                    dt.AcceptChanges();
                }
            }
            dgFieldMap.DataSource = dt;

            // Builds the drop-down options. Each Excel column appears with its own name as both
            // text and value, and a final "不映射" option has an empty value that matches the
            // ExcelCol default, so unmapped rows show that option.
            NameValueCollection nv = new NameValueCollection();
            foreach (DataColumn col in ((DataTable)dgExcel.DataSource).Columns)
            {
                nv.Add(new NameValue(col.ColumnName, col.ColumnName));
            }
            nv.Add(new NameValue("不映射", string.Empty));

            // Clearing the columns removes those created automatically by the binding above, so
            // only the columns added below, in this order, are shown.
            dgFieldMap.Columns.Clear();

            DataGridViewTextBoxColumn fCol1 = new DataGridViewTextBoxColumn();
            fCol1.HeaderText = "CRM字段标志";
            fCol1.ReadOnly = true;
            fCol1.Width = 150;
            fCol1.DataPropertyName = "TagObjectName";
            dgFieldMap.Columns.Add(fCol1);
            DataGridViewTextBoxColumn fColflag = new DataGridViewTextBoxColumn();
            fColflag.HeaderText = "CRM数据标志";
            fColflag.ReadOnly = true;
            fColflag.Width = 150;
            fColflag.DataPropertyName = "FlagField";
            dgFieldMap.Columns.Add(fColflag);
            DataGridViewTextBoxColumn fCol3 = new DataGridViewTextBoxColumn();
            fCol3.HeaderText = "CRM字段名";
            fCol3.ReadOnly = true;
            fCol3.Width = 150;
            fCol3.DataPropertyName = "TagObjectValue";
            dgFieldMap.Columns.Add(fCol3);
            DataGridViewCheckBoxColumn fCol2 = new DataGridViewCheckBoxColumn();
            fCol2.HeaderText = "CRM数据允许为空";
            fCol2.ReadOnly = true;
            fCol2.Width = 150;
            // 1 and 0 match the int values stored in isAllowNull.
            fCol2.TrueValue = 1;
            fCol2.FalseValue = 0;
            fCol2.DataPropertyName = "isAllowNull";
            dgFieldMap.Columns.Add(fCol2);
            DataGridViewComboBoxColumn fCol4 = new DataGridViewComboBoxColumn();
            fCol4.HeaderText = "对应导入数据字段";
            fCol4.Width = 150;
            fCol4.DataPropertyName = "ExcelCol";
            fCol4.DataSource = nv;
            fCol4.DisplayMember = "Name";
            fCol4.ValueMember = "Value";
            dgFieldMap.Columns.Add(fCol4);

            // Columns 0 and 1, the tag key and the flag, are hidden but stay bound, so their
            // values remain in the table that button1_Click saves.
            dgFieldMap.Columns[0].Visible = false;
            dgFieldMap.Columns[1].Visible = false;
        }

        /// <summary>
        /// Disposes the designer's component container when disposing is true, then lets the base
        /// Form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
