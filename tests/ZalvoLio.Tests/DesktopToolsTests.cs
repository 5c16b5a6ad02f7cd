using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using OfficeOpenXml;
using Xunit;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.SqlHandle;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The rules of the desktop tools: the install and upgrade logic (parts 050, 104), the SQL
    /// handling they share, the data import (078), PackTool (151), the dongle check (088), the
    /// online registration (083) and the upgrade-script provider (033).
    /// </summary>
    public class DesktopToolsTests : IDisposable
    {
        private readonly string dir;

        public DesktopToolsTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "desktop-tools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The install writes the web root's Setup.config with the connection string encrypted;
        /// the install logic reads it back decrypted, with its connect timeout cut to 5 seconds.
        /// </summary>
        [Fact]
        public void InstallSettingsFile_IsReadBackDecryptedWithAShortConnectTimeout()
        {
            Setting setting = new Setting();
            setting.DBConfigInfo = new DbConfig();
            string connStr = DbConfig.GetConnStr("127.0.0.1", "crm", "sa", "p@ss");
            setting.DBConfigInfo.ConStr = DbConfig.Encrypt(connStr);
            setting.ServiceConfigFile = "~/CRMServiceConfig.config";
            string settingFileName = Path.Combine(dir, "Setup.config");
            File.WriteAllText(settingFileName, "");
            XmlSerializerHelper<Setting>.SaveSettings(setting, settingFileName);

            Assert.DoesNotContain("p@ss", File.ReadAllText(settingFileName));
            string read = AutoUpLogic.DbUtility.GetDbConnectionString(dir);
            Assert.Equal(connStr.Replace("Connect Timeout=120", "Connect Timeout=5"), read);

            // A password holding ';' stays one password, and the database stays the chosen one.
            var parsed = new System.Data.SqlClient.SqlConnectionStringBuilder(DbConfig.GetConnStr("127.0.0.1", "crm", "sa", "p;ss"));
            Assert.Equal("p;ss", parsed.Password);
            Assert.Equal("crm", parsed.InitialCatalog);
        }

        /// <summary>
        /// A stored connection string without a timeout gets "Connect Timeout=5" added (upgrade
        /// logic, part 104), a keyword the SQL client accepts.
        /// </summary>
        [Fact]
        public void UpgradeSettingsFile_WithoutTimeout_GetsConnectTimeoutAdded()
        {
            Setting setting = new Setting();
            setting.DBConfigInfo.ConStr = DbConfig.Encrypt("Data Source=db1;Initial Catalog=crm;User ID=sa;Password=x");
            string settingFileName = Path.Combine(dir, "Setup.config");
            XmlSerializerHelper<Setting>.SaveSettings(setting, settingFileName);

            string read = ZalvoLio.Tool.IntallLogic.DbUtility.GetDbConnectionString(dir);
            Assert.Equal("Data Source=db1;Initial Catalog=crm;User ID=sa;Password=x;Connect Timeout=5;", read);
            Assert.Equal(5, new System.Data.SqlClient.SqlConnectionStringBuilder(read).ConnectTimeout);
        }

        /// <summary>
        /// The auto-upgrade (part 050) takes the site's database login from its Setup.config; a
        /// password holding "=" comes through whole.
        /// </summary>
        [Fact]
        public void AutoUpgrade_ReadsTheSiteDatabaseLoginFromItsSettingsFile()
        {
            Setting setting = new Setting();
            setting.DBConfigInfo.ConStr = DbConfig.Encrypt(DbConfig.GetConnStr("127.0.0.1", "crm", "sa", "pa=ss"));
            XmlSerializerHelper<Setting>.SaveSettings(setting, Path.Combine(dir, "Setup.config"));
            AutoUpLogic.InstallInfo.Target = new AutoUpLogic.CrmSiteInfo { PhysicalPath = dir };

            typeof(AutoUpLogic.ConfigCheckDownUtility).GetMethod("dbCon", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(AutoUpLogic.ConfigCheckDownUtility.New(), null);

            AutoUpLogic.DbConnectionInfo login = AutoUpLogic.InstallInfo.DbConnection;
            Assert.Equal(new[] { "127.0.0.1", "crm", "sa", "pa=ss" }, new[] { login.Server, login.DatabaseName, login.UserName, login.pwd });
        }

        /// <summary>A web root without Setup.config has no CRM database to work on.</summary>
        [Fact]
        public void InstallLogic_WithoutSettingsFile_Refuses()
        {
            Exception ex = Assert.Throws<Exception>(() => AutoUpLogic.DbUtility.GetDbConnectionString(dir));
            Assert.Equal("无法找到CRM系统的数据库配置文件。", ex.Message);
        }

        /// <summary>Scripts run in batches split at lines holding only GO (any case).</summary>
        [Fact]
        public void SqlScript_IsSplitIntoBatchesAtGoLines()
        {
            string script = "create table t(id int)\r\nGO\r\ninsert t values(1) -- GOOD\r\n  go  \r\n\r\nGO\r\nselect 'GO' from t\r\n";
            List<string> batches = SMOHelper.SplitBatches(script);

            Assert.Equal(3, batches.Count);
            Assert.Contains("create table t(id int)", batches[0]);
            Assert.Contains("insert t values(1) -- GOOD", batches[1]);
            Assert.Contains("select 'GO' from t", batches[2]);
        }

        /// <summary>
        /// The data import reads a worksheet's first row as its column names (the columns the
        /// field mapping chooses from) and every other cell as text, empty cells as "".
        /// </summary>
        [Fact]
        public void DataImport_WorksheetHeaderRowGivesTheMappableColumns()
        {
            string file = Path.Combine(dir, "import.xlsx");
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add("客户");
                sheet.Cells[1, 1].Value = "客户编号";
                sheet.Cells[1, 2].Value = "客户名称";
                sheet.Cells[1, 3].Value = "电话";
                sheet.Cells[2, 1].Value = 1001;
                sheet.Cells[2, 2].Value = "甲公司";
                package.Workbook.Worksheets.Add("空表");
                package.SaveAs(new FileInfo(file));
            }

            DataTable sheets = DataExport.ExcelUtility.GetAllWorksheet(file);
            Assert.Single(sheets.Rows);
            Assert.Equal("客户", sheets.Rows[0]["TABLE_NAME"]);

            DataTable dt = DataExport.ExcelUtility.WorksheetToDataTable(file, "客户");
            Assert.Equal(new[] { "客户编号", "客户名称", "电话" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName, dt.Columns[2].ColumnName });
            Assert.Single(dt.Rows);
            Assert.Equal("1001", dt.Rows[0]["客户编号"]);
            Assert.Equal("", dt.Rows[0]["电话"]);
            Assert.Null(DataExport.ExcelUtility.WorksheetToDataTable(file, "没有这张表"));
        }

        /// <summary>
        /// A saved field mapping keeps the record type and, per CRM field, the Excel column it
        /// maps to (an empty column means not mapped).
        /// </summary>
        [Fact]
        public void DataImport_FieldMappingFileKeepsTypeAndColumnPairs()
        {
            DataExport.FieldMapSet settings = new DataExport.FieldMapSet();
            settings.Type = "CRM_Interunit";
            settings.FieldsMap = new[]
            {
                new DataExport.FieldMap { SourceField = "TAG_INTERUNIT_NAME", DestField = "客户名称" },
                new DataExport.FieldMap { SourceField = "TAG_INTERUNIT_TEL", DestField = string.Empty }
            };
            string file = Path.Combine(dir, "map.xml");
            XmlSerializerHelper<DataExport.FieldMapSet>.SaveSettings(settings, file);

            DataExport.FieldMapSet read = XmlSerializerHelper<DataExport.FieldMapSet>.GetSettings(file);
            Assert.Equal("CRM_Interunit", read.Type);
            Assert.Equal(2, read.FieldsMap.Length);
            Assert.Equal("TAG_INTERUNIT_NAME", read.FieldsMap[0].SourceField);
            Assert.Equal("客户名称", read.FieldsMap[0].DestField);
            Assert.Equal(string.Empty, read.FieldsMap[1].DestField);
        }

        /// <summary>
        /// The import procedures' error codes are the ones the web import reads from the same
        /// procedures: -1 code exists, -2 name exists, -3 bad extended field value.
        /// </summary>
        [Fact]
        public void DataImport_ProcedureErrorCodes()
        {
            Assert.Equal(-1, (int)DataExport.DataReturnCode.KEYERROR);
            Assert.Equal(-2, (int)DataExport.DataReturnCode.NAMEERROR);
            Assert.Equal(-3, (int)DataExport.DataReturnCode.PARAMETERERROR);
        }

        /// <summary>PackTool builds its SQL Server connection string from the four values as given.</summary>
        [Fact]
        public void PackTool_ConnectionString()
        {
            Assert.Equal("Password=pw;Persist Security Info=True;User ID=sa;Initial Catalog=crm;Data Source=db1;",
                PackTool.Utility.GetConnStrForNet("db1", "crm", "sa", "pw"));
        }

        /// <summary>A connection string that does not parse fails the connection test like one that does not open.</summary>
        [Fact]
        public void ConnectionTest_OfAMalformedConnectionString_IsFalse()
        {
            // PackTool puts the user name in as given, so a ';' in it leaves a keyword with no value.
            string malformed = PackTool.Utility.GetConnStrForNet("127.0.0.1", "crm", "sa;x", "");
            Assert.False(PackTool.Utility.TestDBConnect(malformed));
            Assert.False(DbConfig.TestDBConnect(malformed));
            Assert.False(new DBConfigInfo().TestDBConnect(malformed));
        }

        /// <summary>With no dongle the dog check reads nothing: it reports that no dongle was found.</summary>
        [Fact]
        public void DogCheck_WithoutDongle_FindsNoKey()
        {
            Exception ex = Assert.Throws<Exception>(() => new AladdinDogCheck.DogInfo());
            Assert.Equal("没有发现软件狗！", ex.Message);
        }

        /// <summary>The registration server is not reachable from here: every request is refused.</summary>
        [Fact]
        public void OnlineRegister_RegistrationServerRefuses()
        {
            OnlineRegister.RegWS.RegisterInfoHandle ws = new OnlineRegister.RegWS.RegisterInfoHandle();
            ws.Timeout = 10000;
            string errMsg = null;
            Assert.ThrowsAny<Exception>(() => ws.GetActiveCodeByDog("7160000001", out errMsg));
            Assert.Null(errMsg);
        }

        /// <summary>The upgrade-script provider names itself for the execute-SQL tool.</summary>
        [Fact]
        public void UpdateSql_ProviderDescribesTheUpgradeScript()
        {
            ZalvoLio.Sql.IExecuteSQL provider = new UpdateSql.SQl();
            Assert.Equal("任我行CRM升级脚本", provider.Description);
            Assert.Equal("任我行ECT", provider.ProductName);
        }
    }
}
