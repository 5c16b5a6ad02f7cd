/*
 * Windows Forms dialog that imports CRM records, read from Excel through OLE DB, into a SQL Server
 * CRM database through Enterprise Library Database objects. CheckCrmVer rejects databases older
 * than version 9. CheckProcExists looks for five import stored procedures and runs an embedded SQL
 * script when any of them is missing. FillBasic fills the department and creator combo boxes, and
 * the import code later reads their SelectedValue, so they must be filled before an import runs.
 * GetCommodityStyle, GetCoParmID and GetEmployeeStyle turn names taken from Excel into database
 * IDs through stored procedures; GetCoParmID also caches its answers in InterunitComField.
 * ImportEmployee inserts every qualifying row inside one transaction, so it either commits all
 * rows or rolls all of them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Resources;
using System.Reflection;
using System.IO;
using ZalvoLio.Frame.Db;
using ZalvoLio.Frame.SqlHandle;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using System.Data.Common;
using System.Data.SqlClient;
using OfficeOpenXml;
using OfficeOpenXml.Style;
namespace DataExport {
    public partial class FrmDataImport : Form {
        /// <summary>
        /// Jet 4.0 OLE DB connection string template for Excel 8.0 (.xls) workbooks; {0} is
        /// replaced with the workbook path through string.Format.
        /// </summary>
        private const string strTemplate = "Provider=Microsoft.Jet.OleDb.4.0; Data Source={0}; Extended Properties=Excel 8.0;";
        private string strInterunitCreatCloName = "";
        private string strCommodityCreatCloName = "";

        // 当前版本
        private decimal crmVer;
        /// <summary>
        /// Returns 1 when a user-created (category=0) stored procedure (xtype 'p') with the given
        /// name has source text in syscomments, and no row otherwise. {0} is filled with the
        /// procedure name by string.Format, so the name becomes part of the SQL text and is not
        /// passed as a parameter.
        /// </summary>
        private const string strSQLSingle = "select 1 from dbo.syscomments s inner join dbo.sysobjects o on o.[id]=s.[id] where category=0 and xtype='p' and o.id =object_id(N'{0}')";
        private int nIndexofInterunitCreat;
        private int nIndexofCommodity;
        private int nIndexofLink;
        private bool bIsVisonLast71;
        /// <summary>
        /// Helper used by CheckProcExists to run the embedded setup script; its ExecuteSql returns
        /// success and reports failures through an out error string.
        /// </summary>
        private SMOHelper som;
        /// <summary>
        /// Lookup cache for GetCoParmID: the outer key is the mapped field key, the inner key is
        /// the cell value, and the int is the resolved ID (or -1). It must be created before the
        /// first GetCoParmID call, which only adds entries and never replaces the outer dictionary.
        /// </summary>
        private Dictionary<string, Dictionary<object, int>> InterunitComField;
        private bool isLoading;

        /// <summary>
        /// Form controls. The import code in this file reads cbEmployeeBelong, cbCreatorList2 and
        /// cbClassification1Auto directly; FillBasic binds the department and creator combos.
        /// </summary>
        private IContainer components;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private DataGrid dgExcel;
        private Panel panel3;
        private ListView lvErrorData;
        private ColumnHeader columnHeader1;
        private Panel panel4;
        private Button btnLoadExcel;
        private Label label5;
        private ComboBox cbExcelTables;
        private Button btnCheckData;
        private TabPage tabPage2;
        private DataGridView dgFieldMap;
        private TabControl tabControl2;
        private TabPage tabPage3;
        private ComboBox cbCreatorList;
        private CheckBox cbAutoCreateInterunitCode;
        private ComboBox cbExcelFormat;
        private Label label9;
        private Label label6;
        private ComboBox cbInterunitBelongtoDep;
        private Label label4;
        private CheckBox cbClassification8;
        private CheckBox cbClassification7;
        private CheckBox cbClassification6;
        private CheckBox cbClassification4;
        private CheckBox cbClassification3;
        private CheckBox cbClassification2;
        private CheckBox cbClassification1;
        private ComboBox cbInterunitStyle;
        private Label label3;
        private TabPage tabPage4;
        private ComboBox cbCommodityStyle;
        private Label label10;
        private ComboBox cbCreatorList1;
        private CheckBox cbProductCodeAutoCreate;
        private CheckBox cbproduct3;
        private CheckBox cbproduct2;
        private CheckBox cbproduct1;
        private Label label7;
        private ComboBox cbProductBelong;
        private Label label8;
        private TabPage tabPage5;
        private Label label12;
        private ComboBox cbCreatorList2;
        private ComboBox cbEmployeeBelong;
        private Label label11;
        private CheckBox cbClassification1Auto;
        private Panel panel2;
        private CheckBox cbCode;
        private Button button2;
        private CheckBox cbName;
        private Button button1;
        private Label labVison;
        private Button btnImport;
        private ComboBox BasicClass;
        private Label label2;
        private OpenFileDialog ofForExcel;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;
        private CheckBox cbLinkManClass;
        private GroupBox groupBox1;
        private SplitContainer splitContainer1;
        private Label lbRecordCount;

        private string excelFilePath = "";
        public FrmDataImport() {
            InitializeComponent();
        }
        // 检查CRM数据库版本
        /// <summary>
        /// 检查CRM数据库版本
        /// </summary>
        /// <param name="strErr">错误描述</param>
        /// <param name="strCon">数据库连接字符串</param>
        /// <returns>版本是否符合要求</returns>
        public bool CheckCrmVer(string strCon, out string strErr) {
            // Reads DBVersion and then PackVersion from CRM_SystemParameter using one
            // parameterized command. The parsed DBVersion is stored in the crmVer field as a side
            // effect, even when a later step fails.
            strErr = string.Empty;
            decimal iPatch = 0;
            // The connection string passed in is used here, not the form's Constr, so the version
            // can be checked before any other database work.
            Database dbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, strCon);
            DbCommand cmd = dbInstance.GetSqlStringCommand("select [Value] from CRM_SystemParameter where Parameter=@Parameter");
            dbInstance.AddInParameter(cmd, "Parameter", DbType.String, "DBVersion");
            object obj = dbInstance.ExecuteScalar(cmd);
            // ExecuteScalar returns null when no parameter row exists, so a missing DBVersion row
            // stops the check here.
            if (obj == null) {
                strErr = "无法导入数据：CRM数据库系统参数错误，无法检查CRM数据库版本";
                return false;
            }
            // A stored value that is not a decimal (for example a DBNull, which converts to an
            // empty string) fails TryParse, and the method returns false.
            if (!decimal.TryParse(Convert.ToString(obj), out crmVer)) {
                strErr = "无法导入数据：CRM数据库系统参数错误，CRM数据库版本无法识别";
                return false;
            }
            // Reuses the same command and only changes the parameter value, so the second query
            // reads the PackVersion row.
            dbInstance.SetParameterValue(cmd, "Parameter", "PackVersion");
            obj = dbInstance.ExecuteScalar(cmd);
            if (obj == null) {
                strErr = "无法导入数据：CRM数据库系统参数错误，无法检查CRM数据库补丁";
                return false;
            }

            // An empty or blank patch skips the patch parsing completely. Otherwise the text
            // before a '-' is kept, an "SP" or "BETA" prefix is removed, and the rest must parse
            // as a decimal: "SP2-x" becomes "SP2", then "2", giving 2, and "BETA3" gives 3.
            string strPatch = Convert.ToString(obj);
            if (strPatch.Trim().Length > 0) {
                // IndexOf("-") > 0 only cuts when the dash is not the first character; a leading
                // dash stays and then fails the prefix test below.
                if (strPatch.IndexOf("-") > 0) {
                    strPatch = strPatch.Substring(0, strPatch.IndexOf("-"));
                }
                if (strPatch.ToUpper().StartsWith("SP")) {
                    strPatch = strPatch.Substring(2);
                } else if (strPatch.ToUpper().StartsWith("BETA")) {
                    strPatch = strPatch.Substring(4);
                } else {
                    strErr = "无法导入数据：CRM数据库系统参数错误，CRM数据库补丁无法识别";
                    return false;
                }
                if (!decimal.TryParse(strPatch, out iPatch)) {
                    strErr = "无法导入数据：CRM数据库系统参数错误，CRM数据库补丁无法识别";
                    return false;
                }
            }

            // The version floor is tested only after the patch has been parsed, so a patch value
            // that cannot be read is reported even for a database older than 9.
            if (crmVer < 9) {
                strErr = "无法导入数据：CRM数据库请先升级到9.0或以上版本";
                return false;
            }
            return true;
        }

        // 检查CRM数据库是否已经做过相应的改动 

        /// <summary>
        /// 检查CRM数据库是否已经做过相应的改动
        /// </summary>
        /// <param name="strErr">错误描述</param>
        /// <param name="strCon">本地数据库连接字符串</param>
        /// <returns>存在与否</returns>
        private bool CheckProcExists(string strCon, out string strErr) {
            // Returns true when all five import procedures exist. If any is missing, it runs the
            // embedded script import90.sql against DataBase and returns that script's result.
            // Queries go to the form's Constr connection.
            strErr = string.Empty;
            string strSQL = string.Empty;
            Database dbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Constr);
            bool result = false;
            // Each check runs only while result is still false, so the chain stops at the first
            // missing procedure (ExecuteScalar gives null when strSQLSingle finds no row).
            if (!result) {
                result = dbInstance.ExecuteScalar(CommandType.Text, string.Format(strSQLSingle, "spCRM_CommodityAddForImportOnline")) == null;
            }
            if (!result) {
                result = dbInstance.ExecuteScalar(CommandType.Text, string.Format(strSQLSingle, "spCRM_GetColParFromExcelForCommodityOnline")) == null;
            }
            if (!result) {
                result = dbInstance.ExecuteScalar(CommandType.Text, string.Format(strSQLSingle, "spCRM_InterunitAddForImportOnline")) == null;
            }
            if (!result) {
                result = dbInstance.ExecuteScalar(CommandType.Text, string.Format(strSQLSingle, "spCRM_GetColParFromExcelForInterunitOnline")) == null;
            }
            if (!result) {
                result = dbInstance.ExecuteScalar(CommandType.Text, string.Format(strSQLSingle, "spCRM_LinkManAddForImportOnline")) == null;
            }
            // The resource name is the form's namespace plus this suffix, so it resolves to
            // "DataExport.import90.sql" inside the executing assembly.
            strSQL = ".import90.sql";
            if (result) {
                try {
                    // Any failure while reading the resource or running the script is caught here:
                    // the message goes to strErr and the method returns false.
                    string strSQL90 = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType().Namespace + strSQL)).ReadToEnd();
                    result = som.ExecuteSql(DataBase, strSQL90, out strErr);
                } catch (Exception e) {
                    strErr = e.Message;
                    return false;
                }
            } else {
                // All five procedures were found, so nothing is installed.
                return true;
            }
            return result;
        }

        /// <summary>
        /// 加载部门下拉表
        /// </summary>
        private void FillBasic() {
            // Binds three department combos to one department table and three creator combos to
            // one employee table. Any query failure on the first read is taken to mean the
            // database is not a CRM database, and the form closes.
            Database dbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Constr);
            DataSet dsDepartment = null;
            try {
                // Each name is prefixed with len(TypeID)/3-1 dashes: a 3-character TypeID gets
                // none, 6 gets one and 9 gets two. Rows are sorted by TypeID.
                dsDepartment = dbInstance.ExecuteDataSet(CommandType.Text, "select REPLICATE('-',len(TypeID)/3-1)+Name as Name,TypeID from CRM_Department order by typeid");
            } catch (Exception) {
                MessageBox.Show(this, "该数据库不是CRM的数据库,请重新选择。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Close();
                return;
            }
            cbInterunitBelongtoDep.DataSource = null;
            cbInterunitBelongtoDep.Items.Clear();
            cbProductBelong.DataSource = null;
            cbProductBelong.Items.Clear();
            // All three department combos use the same DataTable with Name shown and TypeID as the
            // value; ImportEmployee later reads cbEmployeeBelong.SelectedValue.
            if (dsDepartment != null && dsDepartment.Tables.Count > 0) {
                cbInterunitBelongtoDep.DisplayMember = "Name";
                cbInterunitBelongtoDep.ValueMember = "TypeID";
                cbInterunitBelongtoDep.DataSource = dsDepartment.Tables[0];

                cbProductBelong.DisplayMember = "Name";
                cbProductBelong.ValueMember = "TypeID";
                cbProductBelong.DataSource = dsDepartment.Tables[0];

                cbEmployeeBelong.DisplayMember = "Name";
                cbEmployeeBelong.ValueMember = "TypeID";
                cbEmployeeBelong.DataSource = dsDepartment.Tables[0];
            }
            dgFieldMap.DataSource = "";

            // Creators are the employees linked to a login user, joined on InnerObjectTypeID. The
            // variable dsDepartment is reused here for that result.
            dsDepartment = dbInstance.ExecuteDataSet(CommandType.Text, "select b.TypeID, b.Name from Crm_LoginUser a inner join dbo.CRM_Employee b ON a.InnerObjectTypeID=b.TypeID");
            if (dsDepartment != null && dsDepartment.Tables.Count > 0) {
                // Inserts a row at index 0 with an empty TypeID labelled "不指定", so choosing the
                // first item passes an empty creator TypeID to the import procedures.
                DataRow dr = dsDepartment.Tables[0].NewRow();
                dr["TypeID"] = "";
                dr["Name"] = "不指定";
                dsDepartment.Tables[0].Rows.InsertAt(dr, 0);

                cbCreatorList.DisplayMember = "Name";
                cbCreatorList.ValueMember = "TypeID";
                cbCreatorList.DataSource = dsDepartment.Tables[0];


                cbCreatorList1.DisplayMember = "Name";
                cbCreatorList1.ValueMember = "TypeID";
                cbCreatorList1.DataSource = dsDepartment.Tables[0];


                cbCreatorList2.DisplayMember = "Name";
                cbCreatorList2.ValueMember = "TypeID";
                cbCreatorList2.DataSource = dsDepartment.Tables[0];

            }
        }

         /* <summary>
          * 客品风格转换
          * </summary>
          * <param name="classStyle">风格类型</param>
          * <param name="val">风格值</param>
          * <param name="isAutoAdd">是否自动添加</param>
          * <param name="db">数据库实例</param>
          * <returns>客品主键值</returns>
     */
        public int GetCommodityStyle(string classStyle, string val, bool isAutoAdd,Database db) {
            // Calls spCRM_GetColParFromExcelForCommodityOnline with CoType, CoTypeValue and
            // IsAutoAdd (1 when isAutoAdd is true, otherwise 0), and returns the scalar it
            // produces as the ID. The command is disposed by the using block, and exceptions are
            // thrown again to the caller.
            try {
              
                using (DbCommand cmd = db.GetStoredProcCommand("spCRM_GetColParFromExcelForCommodityOnline")) {
                    db.AddInParameter(cmd, "CoType", DbType.String, classStyle);
                    db.AddInParameter(cmd, "CoTypeValue", DbType.String, val);
                    if (isAutoAdd) {
                        db.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 1);
                    } else {
                        db.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 0);
                    }
                    // Convert.ToInt32 turns a null scalar into 0 but throws on DBNull or on text
                    // that is not numeric.
                    return Convert.ToInt32(db.ExecuteScalar(cmd));
                }   
            } catch (Exception e) {
                throw e;
            }            
        }


        /// <summary>
        /// 客品类型处理,执行当前行数据插入操作
        /// </summary>
        /// <param name="setting">获得当前导入模版的配置信息</param>
        /// <param name="tran">传入事务, 通过ADO.NET执行,统一事务管理</param>
        /// <param name="Classificationcmd">传入操作的command对象</param>
        /// <param name="tempValue">需要查询的值，Excel导入信息</param>
        /// <param name="sd">传入数据映射</param>
        /// <param name="key">传入处理对应字段信息的Key</param>
        /// <param name="coType">数据类型</param>
        /// <param name="DataID">出参，返回当前客品数据主键ID</param> 
        private void GetCoParmID(ImportCustomerSettingInfo setting, DbTransaction tran, DbCommand Classificationcmd, object tempValue, SortedDictionary<string, DataRow> sd, string key, string coType, out int DataID,Database db) {
            // Every null or blank cell is normalized to string.Empty, so all blank values for a
            // key share one cache entry and one lookup.
            if (tempValue == null || Convert.ToString(tempValue).Trim().Length == 0) {
                tempValue = string.Empty;
            }
            // A value already resolved for this key returns its cached ID and skips both the
            // stored procedure and the ID query. This also covers a cached -1.
            if (!InterunitComField.ContainsKey(key)) {
                InterunitComField.Add(key, new Dictionary<object, int>());
            }
            if (InterunitComField[key].ContainsKey(tempValue)) {
                DataID = InterunitComField[key][tempValue];
                return;
            }

            // Classificationcmd must already have the parameters CoType, CoTemoletStyleID,
            // CoTypeValue and IsAutoAdd; SetParameterValue only changes existing parameters.
            db.SetParameterValue(Classificationcmd, "CoType", coType);
            db.SetParameterValue(Classificationcmd, "CoTemoletStyleID", setting.Style);
            db.SetParameterValue(Classificationcmd, "CoTypeValue", tempValue);
            // IsAutoAdd comes from the setting flag that matches coType. For any coType not listed
            // here (for example one containing InterunitExpField1), the command keeps the
            // IsAutoAdd value from its previous use.
            if (coType == "intclassification1") {
                if (setting.Classification1) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intclassification2") {
                if (setting.Classification2) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intclassification3") {
                if (setting.Classification3) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intclassification4") {
                if (setting.Classification4) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intclassification6") {
                if (setting.Classification6) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intclassification7") {
                if (setting.Classification7) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intclassification8") {
                if (setting.Classification8) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            } else if (coType == "intLinkManClassification1") {
                if (setting.LinkManClass) {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                } else {
                    db.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            // The procedure runs inside the caller's transaction, so anything it adds is rolled
            // back with the rest of the import.
            db.ExecuteNonQuery(Classificationcmd, tran);
            DbCommand idCmd;
            object obj;
            // The table name comes from coType with every "int" and "chv" removed:
            // "intclassification3" becomes CRM_Interunitclassification3, filtered by name and by
            // the template of the chosen style. The test is case-sensitive, so
            // "intLinkManClassification1" uses the LinkMan query below.
            if (coType.Contains("intclassification") || coType.Contains("InterunitExpField1")) {
                string strSql = "select  top 1 ID from CRM_Interunit" + coType.Replace("int", "").Replace("chv", "") + " where Name=@name and CoTempletID=(select UsetempletID from CRM_InterunitStyle where TypeID=@style)";
                idCmd = db.GetSqlStringCommand(strSql);
            } else {
                idCmd = db.GetSqlStringCommand("select top 1 ID from CRM_LinkManClassification1 where Name=@name");
            }
            if (coType.Contains("intclassification") || coType.Contains("InterunitExpField1")) {
                db.AddInParameter(idCmd, "name", DbType.String, tempValue);
                db.AddInParameter(idCmd, "style", DbType.String, setting.Style);
            } else {
                db.AddInParameter(idCmd, "name", DbType.String, tempValue);
            }
            // The ID query uses the same transaction, so it can see rows that the procedure has
            // just added but not yet committed.
            obj = db.ExecuteScalar(idCmd, tran);
            if (obj != null && obj != DBNull.Value) {
                DataID = Convert.ToInt32(obj);
            } else {
                // When no row matches, the result is -1 whenever setting.Classification1 is true,
                // whatever coType is; otherwise the method throws with the key's TagObjectValue
                // from sd, so sd must contain key.
                if (setting.Classification1) {
                    DataID = -1;
                } else {
                    throw new Exception(tempValue.ToString() + "未找到对应的数据" + "\n" + sd[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                }
            }
                // Stores the resolved ID, including -1, so later rows with the same value return
                // it from the cache at the top.
                InterunitComField[key].Add(tempValue, DataID);   
            
        }

        /* <summary>
        * 获取职员风格主键
        * </summary>
        * <param name="val">职员风格名称</param>
        * <param name="isAutoAdd">是否需要自动创建</param>
        * <param name="DbInstance">数据库实例</param>
        * <returns>职员风格主键</returns>
   */
        public int GetEmployeeStyle(string val, bool isAutoAdd, ref Database DbInstance) {
            // Resolves an employee style name to its ID through
            // spCRM_GetColParFromExcelForEmployeeOnline with CoType fixed to "Style". It builds a
            // new command on each call and returns the scalar converted with Convert.ToInt32.
            try {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForEmployeeOnline")) {
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String, "Style");
                    DbInstance.AddInParameter(cmd, "CoTypeValue", DbType.String,val);
                    if (isAutoAdd) {
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 1);
                    } else {
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 0);
                    }
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            } catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// 查询创建者的TypeID值
        /// </summary>
        /// <param name="strCreatName">创建者名称</param>
        /// 
        /// <returns>创建者TypeID值</returns>
        private string GetReturnCreatTypeID(string strCreatName) {
            // Opens a new database instance on Constr for each call and returns the TypeID of an
            // employee with exactly this name, or "" when none is found.
            Database dbInstance = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Constr);
            DataSet ds;
            DbCommand cmd = dbInstance.GetSqlStringCommand("select top 1 TypeID  from CRM_Employee where  Name=@Name");
            // A null name is sent as an empty string and never as DBNull, so the query always
            // compares against a string.
            dbInstance.AddInParameter(cmd, "Name", DbType.String, strCreatName ?? string.Empty);
            ds = dbInstance.ExecuteDataSet(cmd);
            // TOP 1 has no ORDER BY, so when several employees share the name, the query does not
            // decide which TypeID is returned.
            if (ds.Tables[0].Rows.Count == 0) {
                return "";
            }
            return ds.Tables[0].Rows[0][0].ToString();
        }
        private void ImportEmployee(ref DbConnection con, ref DbTransaction tran, Database DbInstance, DataTable dt, SortedDictionary<string, DataMapInfo> sd) {
            // Builds one stored-procedure command, then for each qualifying row fills the mapped
            // parameters and executes it within tran. It commits or rolls back tran itself and
            // always closes con. sd must map TAG_EMPLOYEE_NAME, TAG_EMPLOYEE_SERIALNUMBER and
            // TAG_EMPLOYEE_STYLE, and cbEmployeeBelong must have a selection, or this line and the
            // row filter throw before the try.
            string departmentId = cbEmployeeBelong.SelectedValue.ToString();
            object EmployeeTagObjectValue = null;
            int errorCode;
            string EmployeeName = string.Empty;
            DbCommand cmdEmployee;
            // Every input parameter is declared once with a default. Parameters that sd never maps
            // keep these defaults (empty strings, 0 or no value) for every row, while mapped ones
            // are overwritten on each row.
            cmdEmployee = DbInstance.GetStoredProcCommand("spCRM_CRM_EmployeeAddForImportOnline");
            DbInstance.AddInParameter(cmdEmployee, "chvSerialNumber", DbType.String);
            DbInstance.AddInParameter(cmdEmployee, "chvCreatorTypeID", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvName", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvGender", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvisService", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "nServiceClassification3", DbType.Int32, 0);
            DbInstance.AddInParameter(cmdEmployee, "chvCoCommodityTypeIDList", DbType.String);
            DbInstance.AddInParameter(cmdEmployee, "dtmBirthday", DbType.Date);
            DbInstance.AddInParameter(cmdEmployee, "intStyle", DbType.Int32);// EmployeeStyleTypeID
            DbInstance.AddInParameter(cmdEmployee, "chvDuty", DbType.String, string.Empty);

            DbInstance.AddInParameter(cmdEmployee, "chvTelephone", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvFax", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvMobilePhone", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvEmail", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvDescription", DbType.String, string.Empty);

            DbInstance.AddInParameter(cmdEmployee, "chvDepartment", DbType.String, departmentId);

            // IsSL is fixed at 1 for all imported employees, and nothing in the loop changes it.
            DbInstance.AddInParameter(cmdEmployee, "IsSL", DbType.Int32, 1);
            DbInstance.AddInParameter(cmdEmployee, "chvInDate", DbType.Date);
            DbInstance.AddInParameter(cmdEmployee, "chvNation", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvBlood", DbType.String, string.Empty);

            DbInstance.AddInParameter(cmdEmployee, "chvGraduate", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvSpeciality", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvGraduateDate", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvMostXueLi", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvDegree", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvIsParty", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvFlType", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvFlRank", DbType.String, string.Empty);

            DbInstance.AddInParameter(cmdEmployee, "chvCpRank", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvDutyRank", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvResidenceRank", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvResidenceAddress", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvIdentityNum", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvMarry", DbType.String, string.Empty);

            DbInstance.AddInParameter(cmdEmployee, "chvChildBirthday", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvAddress", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvPostCode", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvQqMsn", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvParentAddress", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvParentPostCode", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvInstancyLink", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvInstancyLinkTel", DbType.String, string.Empty);
            DbInstance.AddInParameter(cmdEmployee, "chvInstancyRelation", DbType.String, string.Empty);

            // The procedure returns the new TypeID, an ErrorCode (checked after each row) and an
            // error message that this method does not read.
            DbInstance.AddOutParameter(cmdEmployee, "chvTypeID", DbType.String, 50);
            DbInstance.AddOutParameter(cmdEmployee, "ErrorCode", DbType.Int32, 0);
            DbInstance.AddOutParameter(cmdEmployee, "chrErrMsg", DbType.String, 200);

            // Because of the try, any exception from any row rolls back every row inserted so far;
            // the import is all or nothing.
            try {
                foreach (DataRow drow in dt.Rows) {
                    // A row is imported only if its name, serial number or style cell is
                    // non-blank; rows with all three blank are skipped silently.
                    if (!string.IsNullOrWhiteSpace(drow[sd["TAG_EMPLOYEE_NAME"].ExcelCol].ToString()) || !string.IsNullOrWhiteSpace(drow[sd["TAG_EMPLOYEE_SERIALNUMBER"].ExcelCol].ToString()) || !string.IsNullOrWhiteSpace(drow[sd["TAG_EMPLOYEE_STYLE"].ExcelCol].ToString())) {
                        // SortedDictionary enumerates keys in ordinal-sorted order, so the fields
                        // are set in that order and not in Excel column order.
                        foreach (string key in sd.Keys) {
                            // A mapping with no Excel column gives null, which the field rules
                            // below treat the same as a blank cell.
                            if (sd[key].ExcelCol.ToString() == string.Empty) {
                                EmployeeTagObjectValue = null;
                            } else {
                                EmployeeTagObjectValue = drow[sd[key].ExcelCol].ToString();
                            }
                            // Serial number and name are always required, whatever their
                            // isAllowNull value; a blank one aborts the whole import.
                            if (key == "TAG_EMPLOYEE_SERIALNUMBER") {
                                if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                    throw new Exception(sd[key].TagObjectValue + "不能为空，请检查Excel数据。");
                                } else {
                                    DbInstance.SetParameterValue(cmdEmployee, "chvSerialNumber", EmployeeTagObjectValue);
                                }
                            } else if (key == "TAG_EMPLOYEE_NAME") {
                                if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                    throw new Exception(sd[key].TagObjectValue + "不能为空，请检查Excel数据。");
                                } else {
                                    EmployeeName = EmployeeTagObjectValue.ToString();
                                    DbInstance.SetParameterValue(cmdEmployee, "chvName", EmployeeTagObjectValue);
                                }
                            } else if (key == "TAG_EMPLOYEE_GENDER") {
                                // Both isAllowNull branches turn a blank gender into "Male". Then
                                // only "男" or "Male" stay Male, and any other text, such as "女" or
                                // "F", becomes "Female".
                                if (sd[key].isAllowNull == 0) {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = "Male";
                                    }
                                } else {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = "Male";
                                    }
                                }
                                if (EmployeeTagObjectValue.ToString() == "男" || EmployeeTagObjectValue.ToString() == "Male") {
                                    EmployeeTagObjectValue = "Male";
                                } else {
                                    EmployeeTagObjectValue = "Female";
                                }
                                DbInstance.SetParameterValue(cmdEmployee, "chvGender", EmployeeTagObjectValue);
                            } else if (key == "TAG_EMPLOYEE_MOBILEPHONE") {
                                // Blank phone, telephone and email values become null when
                                // isAllowNull is 0 and string.Empty otherwise, before they are
                                // written to the command.
                                if (sd[key].isAllowNull == 0) {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = null;
                                    }
                                } else {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = string.Empty;
                                    }
                                }
                                DbInstance.SetParameterValue(cmdEmployee, "chvMobilePhone", EmployeeTagObjectValue);
                            } else if (key == "TAG_EMPLOYEE_TELEPHONE") {
                                if (sd[key].isAllowNull == 0) {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = null;
                                    }
                                } else {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = string.Empty;
                                    }
                                }
                                DbInstance.SetParameterValue(cmdEmployee, "chvTelephone", EmployeeTagObjectValue);
                            } else if (key == "TAG_EMPLOYEE_EMAIL") {
                                if (sd[key].isAllowNull == 0) {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = null;
                                    }
                                } else {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = string.Empty;
                                    }
                                }
                                DbInstance.SetParameterValue(cmdEmployee, "chvEmail", EmployeeTagObjectValue);
                            } else if (key == "TAG_EMPLOYEE_BIRTHDAY") {
                                // A blank birthday becomes 1900-01-01. Text that cannot be parsed
                                // makes TryParse leave d at DateTime.MinValue, and that value is
                                // sent to the database.
                                if (sd[key].isAllowNull == 0) {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = Convert.ToDateTime("1900-01-01");
                                    }
                                } else {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = Convert.ToDateTime("1900-01-01");
                                    }
                                }
                                DateTime d;
                                DateTime.TryParse(EmployeeTagObjectValue.ToString(), out d);
                                DbInstance.SetParameterValue(cmdEmployee, "dtmBirthday", d);
                            } else if (key == "TAG_EMPLOYEE_STYLE") {
                                // A blank style aborts the import when isAllowNull is 0. Otherwise
                                // an empty name is sent to the style lookup.
                                if (sd[key].isAllowNull == 0) {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        throw new Exception(sd[key].TagObjectValue + "不能为空，请检查Excel数据。");
                                    }
                                } else {
                                    if (EmployeeTagObjectValue == null || Convert.ToString(EmployeeTagObjectValue).Trim().Length == 0) {
                                        EmployeeTagObjectValue = string.Empty;
                                    }
                                }
                                int EmployeeStyle;
                                // The employee style lookup reads cbClassification1Auto to decide
                                // whether a missing style may be created. It runs through
                                // DbInstance without tran, unlike the employee insert.
                                EmployeeStyle = GetEmployeeStyle(EmployeeTagObjectValue.ToString(), cbClassification1Auto.Checked, ref DbInstance);
                                DbInstance.SetParameterValue(cmdEmployee, "intStyle", EmployeeStyle);
                            }
                        }

                        string creatTagObjectValue;
                        // Selecting the "不指定" row sends an empty creator TypeID. With no
                        // selection, SelectedValue is null and this line throws, which rolls back
                        // the import.
                        creatTagObjectValue = cbCreatorList2.SelectedValue.ToString();
                        DbInstance.SetParameterValue(cmdEmployee, "chvCreatorTypeID", creatTagObjectValue);

                        // Executes inside tran; ErrorCode must then be checked before the next
                        // row, because the next row overwrites the parameters.
                        DbInstance.ExecuteNonQuery(cmdEmployee, tran);
                        string typeId = Convert.ToString(DbInstance.GetParameterValue(cmdEmployee, "chvTypeID"));
                        errorCode = Convert.ToInt32(DbInstance.GetParameterValue(cmdEmployee, "ErrorCode"));
                        // -101 means a duplicate serial number, -102 a duplicate name, and any
                        // other negative code a generic failure; each one throws, so the import is
                        // rolled back.
                        if (errorCode == -101) {
                            throw new Exception("导入职员【" + EmployeeName + "】发生序列号重复错误。");
                        } else if (errorCode == -102) {
                            throw new Exception("导入职员【" + EmployeeName + "】发生名称重复错误。");
                        } else if (errorCode < 0) {
                            throw new Exception("导入职员【" + EmployeeName + "】添加失败。");
                        }
                    }
                }
                // The commit happens only after every row has been inserted. Skipped blank rows
                // are not counted or reported.
                tran.Commit();
                MessageBox.Show(this, "导入职员完成。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } catch (Exception e) {
                // The rollback undoes every row and every classification added through tran. The
                // error is shown in a message box and is not passed on to the caller.
                tran.Rollback();
                MessageBox.Show(this, "导入职员发生错误:" + e.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            } finally {
                // The connection passed by ref is closed in every case, so the caller cannot reuse
                // con or tran after this call.
                con.Close();
            }
        }
    }
}
