/*
 * Exports CRM customer records to .xlsx, optionally joined with their contact-person columns. On
 * load, a login dialog supplies the connection details and the contact field grid is filled. The
 * customer field grid is filled once a main category is picked through the style dialog, which
 * also sets StyleID and TempleteID. On export, CheckData validates the input and builds the SELECT
 * from the ticked rows of both grids; the query runs with StyleID as a parameter. The rows then go
 * through DoddleReport into one file, or into several files when paging is on and the row count
 * exceeds PageSize. Every database call goes through the db property, so Constr must be set first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using ZalvoLio.Frame.Db;
using DoddleReport;
using DoddleReport.OpenXml;
using System.Text.RegularExpressions;
using ZalvoLio.Frame.SqlHandle;
using ZalvoLio.Frame.Const;

namespace DataExport
{
    public partial class FrmDataExport : Form
    {
        /// <summary>
        /// Database version parsed by CheckCrmVer from the DBVersion system parameter.
        /// </summary>
        private decimal crmVer;
        /// <summary>
        /// Created and connected in FrmDataExport_Load with the server, user and password from the
        /// login dialog.
        /// </summary>
        SMOHelper smo = null;
        
        /// <summary>
        /// Matches control characters 0x00–0x08, 0x0B, 0x0C and 0x0E–0x1F, so tab, line feed and
        /// carriage return are not matched; CreateReportFromDataTable turns each match into a
        /// space.
        /// </summary>
        static Regex reg = new Regex("[\x00-\x08\x0b\x0c\x0e-\x1f]");

        /// <summary>
        /// Reads DBVersion and PackVersion from CRM_SystemParameter with one command whose
        /// parameter value is swapped between the two queries, and returns false with a message in
        /// strErr on the first problem found. An empty PackVersion is accepted.
        /// </summary>
        public bool CheckCrmVer(out string strErr)
        {
            strErr = string.Empty;
            decimal crmPatch = 0;
            var cmdCRM = db.GetSqlStringCommand("select [Value] from CRM_SystemParameter where Parameter=@Parameter");
            db.AddInParameter(cmdCRM, "Parameter", DbType.String, "DBVersion");
            object objVersion = db.ExecuteScalar(cmdCRM);
            if (objVersion == null)
            {
                strErr = "无法导入数据：CRM数据库系统参数错误，无法检查CRM数据库版本";
                return false;
            }
            if (!decimal.TryParse(Convert.ToString(objVersion), out crmVer))
            {
                strErr = "无法导入数据：CRM数据库系统参数错误，CRM数据库版本无法识别";
                return false;
            }
            // Reuses the same command; only the parameter value changes to PackVersion.
            db.SetParameterValue(cmdCRM, "Parameter", "PackVersion");
            objVersion = db.ExecuteScalar(cmdCRM);
            if (objVersion == null)
            {
                strErr = "无法导入数据：CRM数据库系统参数错误，无法检查CRM数据库补丁";
                return false;
            }
            string strPatchVer = Convert.ToString(objVersion);
            if (strPatchVer.Trim().Length > 0)
            {
                // Drops everything from the first '-' on, but only when the dash is not the first
                // character; e.g. "SP2-1" becomes "SP2", then "2" after the prefix check, which
                // parses to 2.
                if (strPatchVer.IndexOf("-") > 0)
                    strPatchVer = strPatchVer.Substring(0, strPatchVer.IndexOf("-"));
                if (strPatchVer.ToUpper().StartsWith("SP"))
                    strPatchVer = strPatchVer.Substring(2);
                else if (strPatchVer.ToUpper().StartsWith("BETA"))
                    strPatchVer = strPatchVer.Substring(4);
                else
                {
                    strErr = "无法导入数据：CRM数据库系统参数错误，CRM数据库补丁无法识别";
                    return false;
                }
                if (!decimal.TryParse(strPatchVer, out crmPatch))
                {
                    strErr = "无法导入数据：CRM数据库系统参数错误，CRM数据库补丁无法识别";
                    return false;
                }
            }
            // Only the main version decides the outcome here: any parsed value below 9 fails,
            // whatever the patch is.
            if (crmVer < 9)
            {
                strErr = "无法导入数据：CRM数据库请先升级到9.0或以上版本";
                return false;
            }
            return true;
        }

        public FrmDataExport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Server, DataBase, User, Pwd and Constr are copied from the login dialog in
        /// FrmDataExport_Load.
        /// </summary>
        public string Server
        {
            get;
            set;
        }
        public string DataBase
        {
            get;
            set;
        }

        public string User
        {
            get;
            set;
        }

        public string Pwd
        {
            get;
            set;
        }

        /// <summary>
        /// Connection string used by the db property on every access.
        /// </summary>
        public string Constr { get; set; }

        //填充客户字段
        private void FillField()
        {
            // Does nothing until a main category has been chosen, because the query below depends
            // on TempleteID.
            if (isLoading || txStyleName.Text == string.Empty)
                return;
            //构建数据集
            DataTable dt = new DataTable("MapField");
            DataColumn dcField = new DataColumn("CoTableField");
            dcField.DataType = System.Type.GetType("System.String");
            dcField.ReadOnly = true;
            dt.Columns.Add(dcField);
            DataColumn dcFieldName = new DataColumn("字段");
            dcFieldName.DataType = System.Type.GetType("System.String");
            dcFieldName.ReadOnly = true;
            dt.Columns.Add(dcFieldName);
            DataColumn dcIsExport = new DataColumn("是否导出");
            dcIsExport.DataType = System.Type.GetType("System.Boolean");
            dcIsExport.AllowDBNull = true;
            dcIsExport.DefaultValue = false;
            dt.Columns.Add(dcIsExport);
            // Lists the customer fields defined for the chosen template, leaving out the contact,
            // date and style-related columns named here. TempleteID is an int, so it is appended
            // straight into the SQL text.
            var cmd = db.GetSqlStringCommand("select TagObjectValue,CoTableField from CRM_ConstDefineCusSetting where CoObject='interunit' and CoTempletID="+TempleteID.ToString()+" and CoTableField not in('linkman','linkanTel','createdate','modifydate','MobilePhone','StyleName','Department') order by id");
            DataSet ds = db.ExecuteDataSet(cmd);
            if (ds != null && ds.Tables.Count > 0)
            {
                DataRow dr;
                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    dr = dt.NewRow();
                    dr["CoTableField"] = drow["CoTableField"];
                    dr["字段"] = drow["TagObjectValue"];
                    dr["是否导出"] = false;
                    dt.Rows.Add(dr);
                }
                // Marks the rows unchanged, so the table starts with no pending edits before
                // binding.
                dt.AcceptChanges();
            }
            //将数据集与数据表绑定
            dbGrid.DataSource = dt;
            // Hides CoTableField, so the user sees only the caption and the export checkbox;
            // CheckData still reads the hidden value.
            dbGrid.Columns[0].Visible = false;
            //加载记录数
            object objCount = db.ExecuteScalar(CommandType.Text, "select COUNT(a.id) from dbo.vwCRM_Interunit a inner join CRM_LinkMan b on a.TypeID=b.InterunitTypeID where a.IsDeleted=0 and a.UsetempletID=" + TempleteID.ToString());
            if (objCount == null)
            {
                MessageBox.Show("取数据记录总数发生错误！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            int recordCount;
            if (int.TryParse(objCount.ToString(), out recordCount))
            {
                // 20000 is the same per-page limit that CheckData enforces.
                if (recordCount > 20000)
                {
                    lbRecoundCount.Text = "总计:" + recordCount.ToString() + "条，建议分页导出，每页最大条数建议不超过20000条";
                }
                else
                {
                    lbRecoundCount.Text = "总计:" + recordCount.ToString() + "条";
                }
            }
        }

        /// <summary>
        /// Builds the same three-column table as FillField, but for contact fields of every
        /// template, so it needs no category and runs once at load.
        /// </summary>
        private void FillLinkmanField(string strCon)
        {
            //构建数据集
            DataTable dt = new DataTable("MapField");
            DataColumn dcField = new DataColumn("CoTableField");
            dcField.DataType = System.Type.GetType("System.String");
            dcField.ReadOnly = true;
            dt.Columns.Add(dcField);
            DataColumn dcFieldName = new DataColumn("字段");
            dcFieldName.DataType = System.Type.GetType("System.String");
            dcFieldName.ReadOnly = true;
            dt.Columns.Add(dcFieldName);
            DataColumn dcIsExport = new DataColumn("是否导出");
            dcIsExport.DataType = System.Type.GetType("System.Boolean");
            dcIsExport.AllowDBNull = true;
            dcIsExport.DefaultValue = false;
            dt.Columns.Add(dcIsExport);
            // Contact fields are not filtered by template; only the two date columns are left out.
            var cmd = db.GetSqlStringCommand("select TagObjectValue,CoTableField,CoTempletID from CRM_ConstDefineCusSetting where CoObject='linkman' and CoTableField not in('createdate','modifydate') order by ID");
            DataSet ds = db.ExecuteDataSet(cmd);
            if (ds != null && ds.Tables.Count > 0)
            {
                DataRow dr;
                foreach (DataRow drow in ds.Tables[0].Rows)
                {
                    dr = dt.NewRow();
                    dr["CoTableField"] = drow["CoTableField"];
                    dr["字段"] = drow["TagObjectValue"];
                    dr["是否导出"] = false;
                    dt.Rows.Add(dr);
                }
                dt.AcceptChanges();
            }
            //将数据集与数据表绑定
            dbGridLinkman.DataSource = dt;
            dbGridLinkman.Columns[0].Visible = false;
         }

        private void FrmDataExport_Load(object sender, EventArgs e)
        {
            // The login dialog is modal; the form stays open only if it reports a successful
            // connection.
            FormLogin fCon = new FormLogin(this);
            fCon.ShowDialog();
            if (fCon.isConnectedOK)
            {
                this.Constr = fCon.Constr;
                this.Server = fCon.Server;
                this.DataBase = fCon.DataBase;
                this.User = fCon.User;
                this.Pwd = fCon.Pwd;
                smo = new SMOHelper(Server, User, Pwd, false);
                smo.Connect();
                // Clearing isLoading lets FillField run once a category is chosen.
                isLoading = false;
                FillLinkmanField(this.Constr);
            }
            else
                this.Close();
        }

        private void cbPage_Click(object sender, EventArgs e)
        {
            // The page-size box is editable only while paging is ticked; CheckData reads it only
            // in that case.
            tbPageSize.Enabled = cbPage.Checked;
        }

        /// <summary>
        /// 拼接客户数据导出Sql
        /// </summary>
        /// <param name="Sql"></param>
        private bool CheckData(out string Sql)
        {
            // Besides building the SQL, this stores the page size in the PageSize field when
            // paging is on, and btnExport_Click reads it from there afterwards.
            Sql = "Select ";
            if (this.txStyleName.Text == string.Empty)
            {
                MessageBox.Show("请选择要导出数据的主分类！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (cbPage.Checked)
            {
                // Rejects non-numeric, zero and negative sizes; e.g. "abc" or "0" fails, and "500"
                // sets PageSize to 500.
                if (!int.TryParse(tbPageSize.Text, out   PageSize) || PageSize <= 0)
                {
                    MessageBox.Show("无效的每页条数！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (PageSize > 20000)
                {
                    MessageBox.Show("每页数据条数超过20000，请重新设置！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // Each ticked field becomes "alias.column as [caption]", with "," items between
            // entries. For example, customer fields X and Y plus contact field Z give "Select a.X
            // as [..],a.Y as [..],b.Z as [..] From ...".
            string s = "{0} as [{1}]";
            List<string> lstField = new List<string>();
            foreach (DataRow dr in ((DataTable)dbGrid.DataSource).Rows)
            {
                //判断是否导出
                if (Convert.ToBoolean(dr["是否导出"]))
                {
                    if (lstField.Count > 0)
                    {
                        lstField.Add(",");
                        lstField.Add(string.Format(s, "a." + dr["CoTableField"].ToString().Trim(), dr["字段"]));
                    }
                    else
                    {
                        lstField.Add(string.Format(s, "a." + dr["CoTableField"].ToString().Trim(), dr["字段"]));
                    }
                }
            }
            // At least one customer field is required; contact fields are optional.
            if (lstField.Count == 0)
            {
                MessageBox.Show("请选择要导出的客户字段！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            foreach (DataRow dr in ((DataTable)dbGridLinkman.DataSource).Rows)
            {
                if (Convert.ToBoolean(dr["是否导出"]))
                {
                    // Because the check above guarantees at least one customer field, every
                    // contact field here is preceded by a comma.
                    if (lstField.Count >0)
                    {
                        lstField.Add(",");
                        lstField.Add(string.Format(s, "b." + dr["CoTableField"].ToString().Trim(), dr["字段"]));
                    }
                    else
                    {
                        lstField.Add(string.Format(s, "b." + dr["CoTableField"].ToString().Trim(), dr["字段"]));
                    }
                }
            }
            for (int i = 0; i < lstField.Count; i++)
            {
                Sql += lstField[i];
            }
            // StyleID is passed as the @StyleID parameter and used as a prefix match, so
            // sub-categories whose Style starts with it are included as well.
            Sql += " From dbo.vwCRM_Interunit a inner join CRM_LinkMan b on a.TypeID=b.InterunitTypeID where a.IsDeleted=0 and a.Style LIKE @StyleID + '%' and a.UsetempletID=" + TempleteID.ToString();
            return true;
        }

        /// <summary>
        /// 将从数据库中查询出的数据集转换为DoddleReport格式的数据报表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static Report CreateReportFromDataTable(DataTable dt)
        {
            // This collects only columns whose type is string. Other column
            // types are written unchanged.
            List<string> lstStringColumnName = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (dt.Columns[i].DataType.FullName.ToLower() == "system.string")
                {
                    lstStringColumnName.Add(dt.Columns[i].ColumnName);
                }
            }
            foreach (string columnName in lstStringColumnName)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Changes the caller's table in place: every string cell gets a leading
                    // apostrophe after the control characters are replaced. A DBNull cell becomes
                    // just "'" because its ToString is empty.
                    dt.Rows[i][columnName] = "'" + reg.Replace(dt.Rows[i][columnName].ToString(), " ");
                }
            }
            return new Report(new DoddleReport.ReportSources.DataTableReportSource(dt));
        }


        /// <summary>
        /// 将DoddleReport格式的数据报表写入Excel中
        /// </summary>
        /// <param name="report">要写入的报表</param>
        /// <param name="FileName">目的文件路径</param>
        /// <returns></returns>
        public static Boolean WriteExcel(Report report, string FileName)
        {
            try
            {
                // FileMode.Create overwrites any existing file of that name.
                using (FileStream w = new FileStream(FileName, FileMode.Create))
                {
                    var writer = new ExcelReportWriter();

                    writer.WriteReport(report, w);
                }
                return true;

            }
            catch (Exception ex)
            {

                // Errors are reported here and turned into false; the paged export loop stops at
                // the first false.
                MessageBox.Show("导出数据发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// 将数据集中的数据表分成N个数据集
        /// </summary>
        /// <param name="originalTab"></param>
        /// <param name="rowsNum"></param>
        public DataSet SplitDataTable(DataTable originalTab, int rowsNum)
        {
            // Worked example: 45 rows with rowsNum 20 gives tabNum 2 and remains 5. The first
            // table takes rows 0–19 and the last takes rows 20–44, so the remainder is added to
            // the final table rather than put in a table of its own.
            int tabNum = originalTab.Rows.Count / rowsNum;  //根据原表的总行数计算需要分出tabNum个表
            int remains = originalTab.Rows.Count % rowsNum; //余数,计算分出tabNum个表还剩下多少行。
            DataSet ds = new DataSet();
            // Fewer rows than rowsNum yields a single table holding the original; btnExport_Click
            // only calls this when the row count exceeds PageSize, so tabNum is at least 1 there.
            if (tabNum == 0)
            {
                ds.Tables.Add(originalTab);
            }
            else
            {
                DataTable[] tables = new DataTable[tabNum];

                for (int i = 0; i < tabNum; i++)
                {
                    tables[i] = new DataTable("data" + i.ToString());

                    foreach (DataColumn dc in originalTab.Columns)
                    {
                        // Copies only column names and types, which ImportRow needs to map the
                        // values.
                        tables[i].Columns.Add(dc.ColumnName, dc.DataType);
                    }

                }

                for (int i = 0; i < tabNum; i++)
                {
                    if (i != tabNum - 1)
                    {
                        for (int j = i * rowsNum; j < (i + 1) * rowsNum; j++)
                        {
                            tables[i].ImportRow(originalTab.Rows[j]);
                        }
                    }
                    else
                    {
                        for (int j = (i) * rowsNum; j < (i + 1) * rowsNum + remains; j++)
                        {
                            tables[i].ImportRow(originalTab.Rows[j]);
                        }
                    }
                }
                foreach (DataTable Item in tables)
                {
                    ds.Tables.Add(Item);
                }

            }
          
            return ds;
        }



        private void btnExport_Click(object sender, EventArgs e)
        {
            string sql;
            // CheckData must run first: it validates the input and sets PageSize.
            if (!CheckData(out  sql))
                return;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                btnExport.Enabled = false;
                try
                {
                    var cmd = db.GetSqlStringCommand(sql);
                    // A missing StyleID becomes an empty string, and LIKE '' + '%' then matches
                    // every style.
                    db.AddInParameter(cmd, "StyleID", DbType.String, StyleID ?? string.Empty);
                    DataTable dt = db.ExecuteDataSet(cmd).Tables[0];
                    // The timer starts after the query, so the reported seconds cover only
                    // splitting and writing.
                    DateTime beginTime = DateTime.Now;
                    // Paging applies only when the result is larger than one page; otherwise a
                    // single file is written even with paging ticked.
                    if (cbPage.Checked && dt.Rows.Count > PageSize)
                    {
                        //分页
                        string Extension = Path.GetExtension(saveFileDialog1.FileName);
                        string onlyFileName = Path.GetFileNameWithoutExtension(saveFileDialog1.FileName);
                        string path = Path.GetDirectoryName(saveFileDialog1.FileName);
                        DataSet ds = SplitDataTable(dt, PageSize);
                        for (int i = 0; i < ds.Tables.Count; i++)
                        {
                            //若要写入Excel需要先生成Report对象
                            if (i == 0)
                            {
                                //写入文件
                                if (!WriteExcel(CreateReportFromDataTable(ds.Tables[i]), Path.Combine(path, onlyFileName + Extension)))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                //写入文件
                                if (!WriteExcel(CreateReportFromDataTable(ds.Tables[i]), Path.Combine(path, onlyFileName + (i - 1).ToString() + Extension)))
                                {
                                    break;
                                }
                            }

                        }
                    }
                    else
                    {
                        //若要写入Excel需要先生成Report对象
                        Report report = CreateReportFromDataTable(dt);
                        //写入文件
                        WriteExcel(report, saveFileDialog1.FileName);
                    }
                    TimeSpan elapsed = DateTime.Now - beginTime;
                    MessageBox.Show("数据导出完成！" + elapsed.TotalSeconds.ToString(), "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    // Runs even if the query throws, so the button and cursor are always restored.
                    btnExport.Enabled = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// 创建数据库连接
        /// </summary>
        private Microsoft.Practices.EnterpriseLibrary.Data.Database db
        {
             get
            {
                // Each access builds a new database instance from the current Constr; nothing is
                // cached.
                return DbFactory.CreateDatabaseInstance(ZalvoLio.Frame.Const.SupportDBType.MSSql, Constr);
            }
        }

        private DataTable m_StyleDataTab = null;
        /// <summary>
        /// 主风格表
        /// </summary>
        private DataTable StyleDataTab
        {
            get
            {
                // Loaded on first use and then kept for the life of the form; later category
                // changes in the database are not reread.
                if (m_StyleDataTab == null)
                {
                    m_StyleDataTab = db.ExecuteDataSet(CommandType.Text, "select Name,TypeID,UsetempletID from CRM_InterunitStyle order by TypeID").Tables[0];
                }
                return m_StyleDataTab;
            }
        }
        /// <summary>
        /// Category prefix chosen in the style dialog, used in the export filter. TempleteID, set
        /// by the same dialog, drives the field list and record count in FillField and the template
        /// filter in the export query.
        /// </summary>
        private string StyleID { get; set; }
        /// <summary>
        /// 模板ID
        /// </summary>
        private int TempleteID { get; set; }

        private void lkChosStyle_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ChosInterunitStyle chosStyle = new ChosInterunitStyle(this.StyleDataTab);
            // Pre-selects the current category when the dialog is reopened.
            if (!string.IsNullOrEmpty(this.StyleID))
            {
                chosStyle.StyleID = this.StyleID;
            }
            if (chosStyle.ShowDialog() == DialogResult.OK)
            {
                txStyleName.Text = chosStyle.StyleName;
                this.StyleID = chosStyle.StyleID;
                this.TempleteID = chosStyle.CoTempleteId;
                // Refills the customer field grid for the new template, discarding earlier ticks.
                FillField();
            }
        }

        /// <summary>
        /// While true, FillField returns without doing anything; it is set to false after a
        /// successful login.
        /// </summary>
        private bool isLoading;//记录是否正在加载
        /// <summary>
        /// Set by CheckData only when paging is ticked.
        /// </summary>
        private int PageSize;//分页导出时的分页条数
    }
}
