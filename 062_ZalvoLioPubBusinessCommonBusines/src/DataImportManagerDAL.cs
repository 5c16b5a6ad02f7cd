/*
 * Imports spreadsheet rows into the CRM's customer and link-man, product, customer-product and
 * employee records through stored procedures, and supplies the worksheet reads and field-mapping
 * lists that come before an import. A caller lists sheets and columns (SelectSheetList,
 * SelectSheetSchema), loads one sheet as a DataTable (SelectListExcelData) and fetches the field
 * definitions to map (the Select…MapData queries). It then hands the table and the chosen mapping
 * to an Insert…Dt method. Each Insert method builds one procedure command, reuses it for every
 * row, and walks the field map by tag name to bind parameters. Helper lookups turn category text
 * into IDs and can create missing entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.IO;
using System.Collections;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.BaseClass;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Common.Util;
using DataExport;
namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Derives from CrmDalBase, whose DbInstance supplies every command, parameter and execution
    /// call used below. The class declares no fields of its own, so all state of an import lives in
    /// the locals of each Insert method and in the command objects those methods build and reuse
    /// row after row.
    /// </summary>
    public class DataImportManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取连接2007版excel的数据库连接字符串
        /// </summary>
        /// <param name="xlsExcelFile"></param>
        /// <returns></returns>
        private string GetXlsConstr(string xlsExcelFile)
        {
            // Builds an OLE DB connection string for a workbook path from its extension, meaning
            // the text after the last dot, lower-cased. "xlsx" selects the ACE provider and "xls"
            // selects the Jet provider. Example: "book.v2.XLSX" splits into three parts and the
            // last lowers to "xlsx", so the ACE string is returned. HDR=Yes treats the first sheet
            // row as column names, and IMEX=1 reads mixed-type columns as text.
            try
            {
                // A null, empty or blank path, a name with no dot, and any other extension all end
                // at the not-supported exception below, so a return value always names one of the
                // two providers.
                if (!string.IsNullOrWhiteSpace(xlsExcelFile))
                {
                    string[] fileArray = xlsExcelFile.Split('.');
                    if (fileArray.Length > 1)
                    {
                        // Only the segment after the final dot counts. For example, "data.xls.bak"
                        // yields "bak" and is rejected, while "DATA.XLS" lowers to "xls" and is
                        // accepted.
                        string fileEx = fileArray[fileArray.Length - 1].ToLower();
                        if (fileEx == "xlsx")
                        {
                            return @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + xlsExcelFile + ";Extended Properties=\"Excel 12.0 Xml;HDR=Yes;IMEX=1\"";
                        }
                        else if (fileEx == "xls")
                        {
                            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + xlsExcelFile + ";Extended Properties=\"Excel 8.0;HDR=Yes;IMEX=1\"";
                        }
                    }
                }
                // Reached for every input that did not return above. This exception then meets the
                // same handlers as any other failure in the try block.
                throw new BusinessException(UILang.OnlineImport.FILEFORMAT_NOTSUPPORT);
            }
            catch (CrmCustomException)
            {
                // Exceptions from the CRM's own hierarchy are rethrown with the bare throw
                // statement, which keeps the original stack trace and type. Callers therefore see
                // the business message unchanged, not a wrapped one.
                throw;
            }
            catch (DbException dbEx)
            {
                // Database errors are logged with the data-access prefix and the full exception
                // text. They are then replaced by a ProgramException that carries only the
                // message. The same three-handler pattern closes every public method of this
                // class, so callers only ever receive CrmCustomException types or
                // ProgramException.
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error prefix with its full text
                // and rewrapped as a ProgramException, so the original exception type is hidden
                // from callers.
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Maps a classification column code to the matching auto-add flag of the customer import
        /// settings. Codes 2, 3, 4, 6, 7 and 8 each have their own flag. Every other code falls to
        /// Classification1, including "intclassification1" and the link-man code
        /// "intLinkManClassification1". GetCoParmID calls this only after a lookup found nothing,
        /// to decide between returning -1 and throwing.
        /// </summary>
        private static bool IsAutoAddFor(ImportCustomerSettingInfo setting, string coType)
        {
            switch (coType)
            {
                case "intclassification2": return setting.Classification2;
                case "intclassification3": return setting.Classification3;
                case "intclassification4": return setting.Classification4;
                case "intclassification6": return setting.Classification6;
                case "intclassification7": return setting.Classification7;
                case "intclassification8": return setting.Classification8;
                // The default branch is what makes link-man classification lookups follow the
                // Classification1 setting. A new code added elsewhere without a case here is
                // silently tied to Classification1 too.
                default: return setting.Classification1;
            }
        }
        /// <summary>
        /// 获取参数ID
        /// </summary>
        /// <returns></returns>
        private void GetCoParmID(ImportCustomerSettingInfo setting, DbTransaction tran, DbCommand Classificationcmd, object tempValue, Hashtable mapDict, string key,string coType, out int DataID)
        {
            // Resolves one cell's text to the numeric ID of a classification entry. It first runs
            // the shared procedure command with the type code, customer style, value and an
            // auto-add flag. It then queries the classification table for a row with that name and
            // returns its ID through DataID. If nothing is found, it yields -1 when auto-add is on
            // for the code and throws otherwise, which aborts and rolls back the whole customer
            // import. Empty input is turned into an empty string first, so neither call receives
            // null.
            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
            {
                tempValue = string.Empty;
            }
            // Classificationcmd is created once in InsertCustomerDt and shared by every call for
            // every row. These three values are therefore overwritten each time before the command
            // executes, and nothing from a previous cell leaks into them.
            DbInstance.SetParameterValue(Classificationcmd,"CoType", coType);
            DbInstance.SetParameterValue(Classificationcmd, "CoTemoletStyleID", setting.Style);
            DbInstance.SetParameterValue(Classificationcmd, "CoTypeValue", tempValue);
            // Sets IsAutoAdd to 1 or 0 from the settings flag that belongs to this code. The
            // branches cover the same seven classification codes that IsAutoAddFor names. For any
            // other code, such as the link-man one, IsAutoAdd is not touched here and keeps
            // whatever value the previous call left on this shared command.
            if (coType == "intclassification1")
            {
                if (setting.Classification1)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            else if (coType == "intclassification2")
            {
                if (setting.Classification2)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            else if (coType == "intclassification3")
            {
                if (setting.Classification3)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            else if (coType == "intclassification4")
            {
                if (setting.Classification4)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            else if (coType == "intclassification6")
            {
                if (setting.Classification6)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            else if (coType == "intclassification7")
            {
                if (setting.Classification7)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }
            else if (coType == "intclassification8")
            {
                if (setting.Classification8)
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                }
                else
                {
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
                }
            }

            // With a transaction, the procedure runs inside the import's transaction, so anything
            // it writes is undone together with the rest of the import when a later row fails.
            // InsertCustomerDt always passes its transaction, so the branch without one is not
            // taken from there.
            if (tran == null)
                DbInstance.ExecuteNonQuery(Classificationcmd);
            else
                DbInstance.ExecuteNonQuery(Classificationcmd, tran);

            DbCommand cmdTemp ;
            // The lookup table name is built from the code by removing "int" and "chv" and
            // appending the rest to CRM_Interunit. Example: "intclassification3" becomes
            // "classification3", so the query reads CRM_Interunitclassification3, limited to the
            // template used by the current customer style. The tests are case-sensitive, so
            // "intLinkManClassification1" matches neither and reads CRM_LinkManClassification1 by
            // name only.
            if (coType.Contains("intclassification") || coType.Contains("InterunitExpField1"))
                cmdTemp = DbInstance.GetSqlStringCommand(@"select  ID as tt from CRM_Interunit" + coType.Replace("int", "").Replace("chv", "") + @" where Name=@name and CoTempletID=(select UsetempletID from CRM_InterunitStyle where TypeID=@style)");
            else
                cmdTemp = DbInstance.GetSqlStringCommand(@"select ID as tt from CRM_LinkManClassification1 where Name=@name");
            
            // The parameters must match the SQL chosen above: the classification query uses both
            // @name and @style, while the link-man query uses only @name. Changing either query
            // means changing this block too.
            if (coType.Contains("intclassification") || coType.Contains("InterunitExpField1"))
            {
                DbInstance.AddInParameter(cmdTemp, "name", DbType.String, tempValue);
                DbInstance.AddInParameter(cmdTemp, "style", DbType.String, setting.Style);
            }
            else
            {
                DbInstance.AddInParameter(cmdTemp, "name", DbType.String, tempValue);
            }
            // Read through the same transaction as the procedure call above. Only the first result
            // table is used; with no result table this indexing would throw and roll back the
            // import.
            DataTable dt = DbInstance.ExecuteDataSet(cmdTemp, tran).Tables[0];
            if (dt.Rows.Count > 0)
            {
                // The ID comes from the column aliased tt. When several entries share the name,
                // the first row returned wins.
                DataID = Convert.ToInt32(dt.Rows[0]["tt"]);
            }
            else
            {
                // No entry matched the text. With auto-add enabled for this code, the caller
                // receives -1 and binds it as the classification parameter of the insert. With
                // auto-add disabled, the value is rejected.
                if (IsAutoAddFor(setting, coType))
                {
                    DataID = -1;
                }
                else
                {
                    // The message joins the unmatched value with the column label taken from the
                    // mapping entry stored under key. That entry must exist in mapDict and be a
                    // DataMapInfo; otherwise this line throws its own cast or null error instead,
                    // which still rolls back the import.
                    throw new Exception(tempValue.ToString() + "未找到对应的数据" + "\n" + ((DataMapInfo)mapDict[key]).TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                }
            }
            
        }
        /// <summary>
        /// Imports customers and their link men from one sheet table inside a single transaction.
        /// For each kept row it walks the field map twice: first to bind the customer procedure,
        /// then the link-man procedure, extending dropdown option lists along the way. It inserts
        /// the customer only when the row starts a new one, and adds the link man under the latest
        /// customer ID. Duplicate codes from the procedure are logged to a text file rather than
        /// thrown. Returns the number of customers inserted; errorLogFileName gets the log's
        /// relative path or an empty string.
        /// </summary>
        public int InsertCustomerDt(ImportCustomerSettingInfo setting, DataTable dt, List<CustomerMapInfo> fieldMap, out string errorLogFileName)
        {
            // Collects one line per customer the procedure refuses. It is turned into the error
            // log file after the commit, and it stays empty when every insert succeeds.
            StringBuilder errorList = new StringBuilder(512);
            // A Hashtable keyed by tag name. ReadStringFromDataRow uses it to find a row's cell
            // for a tag, and GetCoParmID reads a mapping entry's label from it for its error
            // message. Every tag used below must therefore be a key here, or the read yields
            // nothing for that tag.
            Hashtable mapDict = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);
            try
            {
                // Department, sub-department, manager and user type values come from the settings
                // rather than the sheet, and are the same for every customer of this import.
                // SelectCustomerMapData leaves their tags out of the mapping list.
                string BelongToDepartment = setting.BelongToDepartment;
                string d1 = setting.Department1;
                string d2 = setting.Department2;
                string d3 = setting.Department3;
                string d4 = setting.Department4;
                string ManagerTypeID = setting.ManagerTypeID;
                string UserTypeID1 = setting.UserTypeID1;
                string UserTypeID2 = setting.UserTypeID2;
                // Stays 0 and is bound as the main department range for every customer; the four
                // sub-department ranges are also fixed at 0 further down.
                int DepartmentRange = 0;
                DbConnection conn;
                DbTransaction tran = null;
                DbCommand Classificationcmd;
                // Holds the current cell while the field map is walked. Each case may replace it
                // with a normalised value, such as an empty string, null or an English sex code,
                // before binding it.
                object tempValue = null;
                int dataID;//分类的ID 
                string chvTypeID;//公司id 
                // Keeps the result code of the last customer insert across rows. The link-man step
                // reads it, so a link man on a row that inserts no customer is judged by the
                // outcome of the previous insert.
                int errorCodeFromDAL = 0;//存储过程返回码 
                string err;//错误信息 
                string Style = setting.Style;

                int importCount = 0;//插入客户数

                // 0 is the Format1 format. 1 is Format2. Any other format value
                // leaves 0.
                int formatType = 0;
                if (setting.ExcelFormat == ExcelFormatType.Format1)
                {
                    formatType = 0;
                }
                if (setting.ExcelFormat == ExcelFormatType.Format2)
                {
                    formatType = 1;
                }


                // One procedure command for classification lookups, shared by every GetCoParmID
                // call of this import. The values given here are placeholders that GetCoParmID
                // replaces before each run.
                Classificationcmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForInterunitOnline");

                DbInstance.AddInParameter(Classificationcmd, "@CoType", DbType.String, 30);
                DbInstance.AddInParameter(Classificationcmd, "@CoTemoletStyleID", DbType.String, 30);
                DbInstance.AddInParameter(Classificationcmd, "@CoTypeValue", DbType.String, 500);
                DbInstance.AddInParameter(Classificationcmd, "@IsAutoAdd", DbType.Int32);

                // The customer insert command is built once and reused for every row. A parameter
                // with a default keeps it until a mapped field overwrites it, and a value bound
                // for one row stays for the next unless that row rebinds it. Serial number, name
                // and classifications 1 to 4 have no default and receive values only from the
                // mapping.
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitAddForImportOnline");
                DbInstance.AddInParameter(cmd, "chvSerialNumber", DbType.String);
                DbInstance.AddInParameter(cmd, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvName", DbType.String);
                DbInstance.AddInParameter(cmd, "chvTelephone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvFax", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvEmail", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvDescription", DbType.String, string.Empty);
                // The customer style bound here is the same setting.Style that GetCoParmID uses to
                // choose the template for classification lookups, so all customers of one import
                // share one style.
                DbInstance.AddInParameter(cmd, "chvStyle", DbType.String, Style);

                DbInstance.AddInParameter(cmd, "intClassification1", DbType.Int32);
                DbInstance.AddInParameter(cmd, "intClassification2", DbType.Int32);
                DbInstance.AddInParameter(cmd, "intClassification3", DbType.Int32);
                DbInstance.AddInParameter(cmd, "intClassification4", DbType.Int32);
                // Classification 5 and the four decimal slots are not fed from the sheet; they
                // stay 0 for every customer of the import.
                DbInstance.AddInParameter(cmd, "intClassification5", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "numDbl1", DbType.Decimal, 0);
                DbInstance.AddInParameter(cmd, "numDbl2", DbType.Decimal, 0);
                DbInstance.AddInParameter(cmd, "numDbl3", DbType.Decimal, 0);
                DbInstance.AddInParameter(cmd, "numDbl4", DbType.Decimal, 0);

                // chvField1 to chvField35 receive TAG_INTERUNIT_FIELD1 to 6 and the extension tags
                // 扩展资料1 to 29 further down. Any slot without a mapped tag is sent as an empty
                // string.
                DbInstance.AddInParameter(cmd, "chvField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField4", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField5", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField6", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField7", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField8", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField9", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField10", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField11", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField12", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField13", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField14", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField15", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField16", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField17", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField18", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField19", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField20", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField21", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField22", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField23", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField24", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField25", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField26", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField27", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField28", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField29", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField30", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField31", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField32", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField33", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField34", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField35", DbType.String, string.Empty);
                //增加所属客户分类的详细业务范畴
                DbInstance.AddInParameter(cmd, "chvClassification4Name_DESCRIPTION", DbType.String, string.Empty);
                // Ownership department and the four sub-departments come from the settings; every
                // range, main and sub, is 0.
                DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, BelongToDepartment);
                DbInstance.AddInParameter(cmd, "intDepartmentRange", DbType.Int32, DepartmentRange);
                DbInstance.AddInParameter(cmd, "chvDepartment1", DbType.String, d1);
                DbInstance.AddInParameter(cmd, "intDepartment1Range", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "chvDepartment2", DbType.String, d2);
                DbInstance.AddInParameter(cmd, "intDepartment2Range", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "chvDepartment3", DbType.String, d3);
                DbInstance.AddInParameter(cmd, "intDepartment3Range", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "chvDepartment4", DbType.String, d4);
                DbInstance.AddInParameter(cmd, "intDepartment4Range", DbType.Int32, 0);
                //增加扩展客户分类1至3
                DbInstance.AddInParameter(cmd, "chvInterunitExpField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvInterunitExpField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvInterunitExpField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvModifyer", DbType.String, string.Empty);

                // Customer mobile, QQ and sex start empty and the birthday and holiday dates start
                // null. They keep these values unless a mapped cell supplies something.
                DbInstance.AddInParameter(cmd, "@InterunitMobilePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "@InterunitQQNum", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "@InterunitSex", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "@InterunitBirthday", DbType.DateTime, null);
                DbInstance.AddInParameter(cmd, "@Holiday1", DbType.DateTime, null);
                DbInstance.AddInParameter(cmd, "@Holiday2", DbType.DateTime, null);
                DbInstance.AddInParameter(cmd, "@Holiday3", DbType.DateTime, null);
                DbInstance.AddInParameter(cmd, "@Holiday4", DbType.DateTime, null);
                DbInstance.AddInParameter(cmd, "@Holiday5", DbType.DateTime, null);

                // Manager and the two user type IDs are taken from the settings and are the same
                // for every imported customer.
                DbInstance.AddInParameter(cmd, "ManagerTypeID", DbType.String, ManagerTypeID);
                DbInstance.AddInParameter(cmd, "UserTypeID1", DbType.String, UserTypeID1);
                DbInstance.AddInParameter(cmd, "UserTypeID2", DbType.String, UserTypeID2);
                // Filled per row, after both field passes, with the link man's mobile phone when
                // the row also carries a link man; otherwise empty.
                DbInstance.AddInParameter(cmd, "@MobilePhone", DbType.String, string.Empty);
                //增加是否允许自动生成客户编号
                if (setting.AutoCreateInterunitCode)
                    DbInstance.AddInParameter(cmd, "intAutoCreateCode", DbType.Int32, 1);
                else
                    DbInstance.AddInParameter(cmd, "intAutoCreateCode", DbType.Int32, 0);
                // Both duplicate switches are passed as 0. Rows the procedure refuses come back as
                // result code -1 (serial number exists) or -2 (customer exists) and are logged,
                // not thrown.
                DbInstance.AddInParameter(cmd, "IsAllowSamSn", DbType.Int32, 0);//允许编号重复？
                DbInstance.AddInParameter(cmd, "IsAllowSamName", DbType.Int32, 0);//允许名称重复？
                // Outputs read after each insert: the new customer's type ID, which the link man
                // is attached to; the result code; and a message that is logged for code -3.
                DbInstance.AddOutParameter(cmd, "chvTypeID", DbType.String, 30);
                DbInstance.AddOutParameter(cmd, "ErrorCode", DbType.Int32, 0);
                DbInstance.AddOutParameter(cmd, "chrErrMsg", DbType.String, 200);

                // The link-man insert command, also built once and reused for all rows. Its
                // parameters follow the same rule as the customer command: they keep their default
                // or the last bound value until a mapped field rebinds them.
                DbCommand cmdLinkman = DbInstance.GetStoredProcCommand("spCRM_LinkManAddForImportOnline");

                DbInstance.AddInParameter(cmdLinkman, "chvInterunitTypeID", DbType.String);
                DbInstance.AddInParameter(cmdLinkman, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvName", DbType.String);
                DbInstance.AddInParameter(cmdLinkman, "chvSex", DbType.String);
                // The 1900-1-1 default also stands in whenever a mapped birthday cell is empty or
                // does not parse, so this parameter always carries a date.
                DbInstance.AddInParameter(cmdLinkman, "dtmBirthday", DbType.Date, "1900-1-1");
                DbInstance.AddInParameter(cmdLinkman, "chvJob", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvDepartmentTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvDepartment", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvOfficePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvFax", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvOfficeEMail", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvPersonEMail", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvMailAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvPostalCode", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvHomePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvCall", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvMobilePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvDescription", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvMimiPhone", DbType.String, string.Empty);
                // New link men are never marked as the default link man of their customer.
                DbInstance.AddInParameter(cmdLinkman, "chvDefaultLinkMan", DbType.Int32, 0);

                DbInstance.AddInParameter(cmdLinkman, "QQNum", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "Instrist", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "Hometown", DbType.String, string.Empty);

                // Bound from LTAG_LINKMAN_CLASSIFICATION1 through GetCoParmID. When that tag is
                // not mapped it has no value.
                DbInstance.AddInParameter(cmdLinkman, "intCLASSIFICATION1", DbType.Int32);

                // Link-man chvField1 to chvField10 receive the tags L扩展资料1 to L扩展资料10 with no
                // offset.
                DbInstance.AddInParameter(cmdLinkman, "chvField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField4", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField5", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField6", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField7", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField8", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField9", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField10", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField11", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField12", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField13", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField14", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField15", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField16", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField17", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField18", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField19", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmdLinkman, "chvField20", DbType.String, string.Empty);

                DbInstance.AddInParameter(cmdLinkman, "@Holiday1", DbType.DateTime, null);
                DbInstance.AddInParameter(cmdLinkman, "@Holiday2", DbType.DateTime, null);
                DbInstance.AddInParameter(cmdLinkman, "@Holiday3", DbType.DateTime, null);
                DbInstance.AddInParameter(cmdLinkman, "@Holiday4", DbType.DateTime, null);
                DbInstance.AddInParameter(cmdLinkman, "@Holiday5", DbType.DateTime, null);

                // Only the new link man's type ID is declared as output. No result code is read
                // back for link men, so a refused link-man row is not reported in the log.
                DbInstance.AddOutParameter(cmdLinkman, "chvTypeID", DbType.String, 30);
                // Set from the settings when a customer is inserted, and reused as the creator of
                // that customer's link men on the same and later rows.
                string creatorTypeID = "";
                string InterunitName = string.Empty;
                string InterunitSN = string.Empty;
                // The serial number and name of the last customer sent to the procedure. They
                // decide whether a Format1 row starts a new customer, and whether a Format2 row
                // may leave a required serial number or name blank.
                string tempInterunitName = string.Empty;
                string tempInterunitSN = string.Empty;
                // Keeps the last inserted customer's type ID across rows, so follow-on rows attach
                // their link men to it.
                chvTypeID = string.Empty;
                // One connection and one transaction cover all rows. The inner finally closes the
                // connection on every path, and the inner catch rolls the transaction back.
                conn = DbInstance.CreateConnection();
                conn.Open();
                tran = conn.BeginTransaction();
                try
                {
                    // Option lists for dropdown, radio and checkbox fields are maintained through
                    // this object. Its calls are not given the import transaction.
                    DynamicOptionManagerDAL optionMgr = new DynamicOptionManagerDAL();
                    // Rows are processed in table order. Order matters because follow-on rows rely
                    // on the customer inserted by an earlier row.
                    foreach (DataRow row in dt.Rows)
                    {
                        // These two reads only decide whether a Format1 row is skipped; the values
                        // actually bound come from the field-map loop below.
                        var currentInterunitSN = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_INTERUNIT_SERIALNUMBER", row);
                        var currentInterunitName = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_INTERUNIT_NAME", row);

                        // Format2 processes every row. Format1 skips rows whose serial number and
                        // name cells are both blank, so a blank spacer row gives neither an error
                        // nor a link man. Example: a Format1 row with a blank serial number but
                        // name Acme is processed.
                        if ((formatType != 0) || (formatType == 0 && (!string.IsNullOrWhiteSpace(currentInterunitSN) || !string.IsNullOrWhiteSpace(currentInterunitName))))
                        {
                            // Becomes true only when the row has a non-empty link-man name. It
                            // controls both the customer's MobilePhone value and whether the link
                            // man is inserted.
                            bool isAddLinkMan = false;

                            // First pass: customer fields. The loop covers the whole field map, so
                            // link-man tags also reach the switch below but match none of its
                            // cases.
                            foreach (CustomerMapInfo item in fieldMap)
                            {
                                var tagName = item.TagObjectName;
                                // The cell for this tag, read as a string through the mapped
                                // column.
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, tagName, row);

                                //自动添加到下拉项功能
                                FormFieldShowType t = FormFieldShowType.ShortTextbox;
                                // An item without a field type is treated as a short text box and
                                // never touches option lists.
                                if (item.FieldType != null)
                                {
                                    t = (FormFieldShowType)item.FieldType;
                                }
                                // For dropdown, radio and checkbox fields, a value not yet in the
                                // option list of the item's template is added to the customer
                                // option list before the row is saved. Empty cells are skipped.
                                if (t == FormFieldShowType.DropDownList || t == FormFieldShowType.Radiobox || t == FormFieldShowType.Checkbox)
                                {
                                    if (!DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                    {
                                        //查询动态字段分类选项
                                        string list = optionMgr.SelectList(
                                            CrmBizObjectType.Customer,
                                            (int)item.TempleteID,
                                            0,
                                            tagName
                                            );
                                        // No list exists yet, so the value is stored twice,
                                        // separated by ';'. Example: "Gold" becomes "Gold;Gold".
                                        if (string.IsNullOrWhiteSpace(list))
                                        {
                                            list = tempValue + ";" + tempValue;
                                            optionMgr.UpdateOptionList(
                                                CrmBizObjectType.Customer,
                                                (int)item.TempleteID,
                                                0,
                                                tagName,
                                                list
                                                );
                                        }
                                        else
                                        {
                                            // Tokens are split on ';' or ',' and a value equal to
                                            // any token counts as present. Example: list
                                            // "Silver;Silver" with value "Gold" becomes
                                            // "Silver;Silver;Gold;Gold", while value "Silver"
                                            // leaves the list unchanged.
                                            string[] items = list.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                            if (!items.Contains(tempValue))
                                            {
                                                list = list + ";" + tempValue + ";" + tempValue;
                                                optionMgr.UpdateOptionList(
                                                    CrmBizObjectType.Customer,
                                                    (int)item.TempleteID,
                                                    0,
                                                    tagName,
                                                    list
                                                    );
                                            }
                                        }
                                    }
                                }

                                // Binds the cell to the customer parameter for its tag. Most tags
                                // share one rule: when isAllowNull is 0, an empty cell throws and
                                // rolls back the whole import; otherwise an empty cell becomes an
                                // empty string. Tags with no case here are ignored in this pass.
                                switch (tagName)
                                {
                                    case "TAG_INTERUNIT_SERIALNUMBER":
                                        // Serial number. When it is required and empty, automatic
                                        // code generation lets the row through. Without it,
                                        // Format1 throws, while Format2 throws only until a first
                                        // customer has been inserted, so later blank cells
                                        // continue the previous customer. isAllowNull is converted
                                        // with Convert.ToInt32 here and compared directly in the
                                        // other cases.
                                        if (Convert.ToInt32(item.isAllowNull) == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) && !setting.AutoCreateInterunitCode)
                                            {
                                                if (formatType == 0)
                                                {
                                                    throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                                }
                                                else
                                                {
                                                    if (tempInterunitSN == string.Empty)
                                                    {
                                                        throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        // Also kept in InterunitSN so the insert step can compare
                                        // it with the previous customer's serial number and use it
                                        // in the duplicate message.
                                        DbInstance.SetParameterValue(cmd, "chvSerialNumber", tempValue);
                                        InterunitSN = tempValue.ToString();
                                        break;
                                    case "TAG_INTERUNIT_NAME":
                                        // Name follows the serial-number rule without the
                                        // auto-code exception: Format1 throws on an empty required
                                        // name, and Format2 throws only before the first customer
                                        // is inserted.
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                if (formatType == 0)
                                                {
                                                    throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                                }
                                                else
                                                {
                                                    if (tempInterunitName == string.Empty)
                                                    {
                                                        throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        // InterunitName feeds the new-customer test and the
                                        // duplicate-name log lines.
                                        DbInstance.SetParameterValue(cmd, "chvName", tempValue);
                                        InterunitName = tempValue.ToString();
                                        break;
                                    case "TAG_INTERUNIT_TELEPHONE":
                                        // Telephone uses the plain rule: required and empty
                                        // throws, optional and empty becomes an empty string.
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvTelephone", tempValue);
                                        break;
                                    // Fax follows the same required-or-empty rule as the
                                    // telephone.
                                    case "TAG_INTERUNIT_FAX":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }

                                        DbInstance.SetParameterValue(cmd, "chvFax", tempValue);
                                        break;
                                    // E-mail follows the same rule. The cell text is not checked
                                    // for format here.
                                    case "TAG_INTERUNIT_EMAIL":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvEmail", tempValue);
                                        break;
                                    // Description follows the same rule and is bound as read.
                                    case "TAG_INTERUNIT_DESCRIPTION":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvDescription", tempValue);
                                        break;
                                    // Classification columns 1 to 4 go through GetCoParmID. It
                                    // throws for unknown text unless auto-add is on for that
                                    // column, in which case -1 is bound; it also turns empty text
                                    // into an empty string before looking it up.
                                    case "TAG_INTERUNIT_CLASSIFICATION1":
                                        GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification1", out dataID);
                                        DbInstance.SetParameterValue(cmd, "intclassification1", dataID);
                                        break;
                                    // Classification 2 uses code intclassification2, so the lookup
                                    // reads CRM_Interunitclassification2 and the auto-add flag is
                                    // setting.Classification2.
                                    case "TAG_INTERUNIT_CLASSIFICATION2":
                                        GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification2", out dataID);
                                        DbInstance.SetParameterValue(cmd, "intclassification2", dataID);
                                        break;
                                    // Classification 3 reads CRM_Interunitclassification3 under
                                    // setting.Classification3.
                                    case "TAG_INTERUNIT_CLASSIFICATION3":
                                        GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification3", out dataID);
                                        DbInstance.SetParameterValue(cmd, "intclassification3", dataID);
                                        break;
                                    // Classification 4 reads CRM_Interunitclassification4 under
                                    // setting.Classification4.
                                    case "TAG_INTERUNIT_CLASSIFICATION4":
                                        GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification4", out dataID);
                                        DbInstance.SetParameterValue(cmd, "intclassification4", dataID);
                                        break;
                                    // Detail text for classification 4, checked like the other
                                    // plain fields and bound as text, not resolved to an ID.
                                    case "TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvClassification4Name_DESCRIPTION", tempValue);
                                        break;
                                    // Extension field 1 is resolved as classification 6 only when
                                    // setting.Classification6 is on, and the found ID is bound
                                    // into a string parameter. With the flag off, the cell is
                                    // ignored and an empty string is bound. Example: flag on and
                                    // the text found with ID 12 binds 12.
                                    case "TAG_INTERUNIT_EXPANFIELD1":
                                        if (setting.Classification6 == true)
                                        {
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification6", out dataID);
                                            DbInstance.SetParameterValue(cmd, "chvInterunitExpField1", dataID);
                                        }
                                        else
                                            DbInstance.SetParameterValue(cmd, "chvInterunitExpField1", "");
                                        break;
                                    // Extension field 2 pairs with Classification7 and the table
                                    // reached by code intclassification7.
                                    case "TAG_INTERUNIT_EXPANFIELD2":
                                        if (setting.Classification7 == true)
                                        {
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification7", out dataID);
                                            DbInstance.SetParameterValue(cmd, "chvInterunitExpField2", dataID);
                                        }
                                        else
                                            DbInstance.SetParameterValue(cmd, "chvInterunitExpField2", "");
                                        break;
                                    // Extension field 3 pairs with Classification8 and the table
                                    // reached by code intclassification8.
                                    case "TAG_INTERUNIT_EXPANFIELD3":
                                        if (setting.Classification8 == true)
                                        {
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intclassification8", out dataID);
                                            DbInstance.SetParameterValue(cmd, "chvInterunitExpField3", dataID);
                                        }
                                        else
                                            DbInstance.SetParameterValue(cmd, "chvInterunitExpField3", "");
                                        break;
                                    // Custom fields 1 to 6 map one-to-one onto chvField1 to
                                    // chvField6, each with the plain required-or-empty rule.
                                    case "TAG_INTERUNIT_FIELD1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField1", tempValue);
                                        break;
                                    // TAG_INTERUNIT_FIELD2 binds chvField2.
                                    case "TAG_INTERUNIT_FIELD2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField2", tempValue);
                                        break;
                                    // TAG_INTERUNIT_FIELD3 binds chvField3.
                                    case "TAG_INTERUNIT_FIELD3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField3", tempValue);
                                        break;
                                    // TAG_INTERUNIT_FIELD4 binds chvField4.
                                    case "TAG_INTERUNIT_FIELD4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField4", tempValue);
                                        break;
                                    // TAG_INTERUNIT_FIELD5 binds chvField5.
                                    case "TAG_INTERUNIT_FIELD5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField5", tempValue);
                                        break;
                                    // TAG_INTERUNIT_FIELD6 binds chvField6, the last of the
                                    // directly numbered custom fields.
                                    case "TAG_INTERUNIT_FIELD6":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField6", tempValue);
                                        break;

                                    #region
                                    // Extension tags are numbered from 1 but land six slots
                                    // higher: 扩展资料N binds chvFieldN+6. So 扩展资料1 goes to chvField7
                                    // and 扩展资料29 to chvField35. Each uses the plain
                                    // required-or-empty rule.
                                    case "扩展资料1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField7", tempValue);
                                        break;
                                    // Offset trace: 2 plus 6 gives chvField8.
                                    case "扩展资料2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField8", tempValue);
                                        break;
                                    case "扩展资料3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField9", tempValue);
                                        break;
                                    case "扩展资料4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField10", tempValue);
                                        break;
                                    // Offset trace: 5 plus 6 gives chvField11.
                                    case "扩展资料5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField11", tempValue);
                                        break;
                                    case "扩展资料6":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField12", tempValue);
                                        break;
                                    case "扩展资料7":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField13", tempValue);
                                        break;
                                    case "扩展资料8":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField14", tempValue);
                                        break;
                                    case "扩展资料9":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField15", tempValue);
                                        break;
                                    // Offset trace: 10 plus 6 gives chvField16.
                                    case "扩展资料10":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField16", tempValue);
                                        break;
                                    case "扩展资料11":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField17", tempValue);
                                        break;
                                    case "扩展资料12":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField18", tempValue);
                                        break;
                                    case "扩展资料13":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField19", tempValue);
                                        break;
                                    case "扩展资料14":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField20", tempValue);
                                        break;
                                    // Offset trace: 15 plus 6 gives chvField21.
                                    case "扩展资料15":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField21", tempValue);
                                        break;
                                    case "扩展资料16":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField22", tempValue);
                                        break;
                                    case "扩展资料17":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField23", tempValue);
                                        break;
                                    case "扩展资料18":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField24", tempValue);
                                        break;
                                    case "扩展资料19":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField25", tempValue);
                                        break;
                                    // Offset trace: 20 plus 6 gives chvField26.
                                    case "扩展资料20":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField26", tempValue);
                                        break;
                                    case "扩展资料21":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField27", tempValue);
                                        break;
                                    case "扩展资料22":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField28", tempValue);
                                        break;
                                    case "扩展资料23":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField29", tempValue);
                                        break;
                                    case "扩展资料24":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField30", tempValue);
                                        break;
                                    // Offset trace: 25 plus 6 gives chvField31.
                                    case "扩展资料25":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField31", tempValue);
                                        break;
                                    case "扩展资料26":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField32", tempValue);
                                        break;
                                    case "扩展资料27":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField33", tempValue);
                                        break;
                                    case "扩展资料28":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField34", tempValue);
                                        break;
                                    // The last extension tag: 29 plus 6 gives chvField35, the
                                    // highest customer slot declared on the command.
                                    case "扩展资料29":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField35", tempValue);
                                        break;
                                    #endregion
                                    // Customer mobile phone uses the plain rule and binds the
                                    // parameter declared with an @ prefix.
                                    case "TAG_INTERUNIT_MOBILEPHONE":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@InterunitMobilePhone", tempValue);
                                        break;
                                    // QQ number, plain required-or-empty rule.
                                    case "TAG_INTERUNIT_QQ":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@InterunitQQNum", tempValue);
                                        break;
                                    // Sex: a required empty cell throws first. The block after it
                                    // has no else, so it always runs: empty becomes Male, 男
                                    // becomes Male, 女 becomes FeMale, and any other text is passed
                                    // through unchanged.
                                    case "TAG_INTERUNIT_SEX":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = "Male";
                                            }
                                            else
                                            {
                                                if (tempValue.ToString() == "男")
                                                {
                                                    tempValue = "Male";
                                                }
                                                else if (tempValue.ToString() == "女")
                                                {
                                                    tempValue = "FeMale";
                                                }
                                            }




                                        }
                                        DbInstance.SetParameterValue(cmd, "@InterunitSex", tempValue);
                                        break;
                                    // Birthday: an optional empty cell becomes null, so the
                                    // DateTime parameter is sent as null. A non-empty cell is
                                    // bound as the read string with no parsing here, unlike the
                                    // link-man birthday.
                                    case "TAG_INTERUNIT_BIRTHDAY":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@InterunitBirthday", tempValue);
                                        break;

                                    // Holidays 1 to 5 use the same rule as the birthday: required
                                    // and empty throws, optional and empty becomes null, otherwise
                                    // the text is bound as read.
                                    case "TAG_INTERUNIT_HOLIDAY1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@Holiday1", tempValue);
                                        break;
                                    case "TAG_INTERUNIT_HOLIDAY2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@Holiday2", tempValue);
                                        break;
                                    case "TAG_INTERUNIT_HOLIDAY3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@Holiday3", tempValue);
                                        break;
                                    case "TAG_INTERUNIT_HOLIDAY4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@Holiday4", tempValue);
                                        break;
                                    case "TAG_INTERUNIT_HOLIDAY5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "@Holiday5", tempValue);
                                        break;
                                }
                            }
                            // Second pass: link-man fields, reading the same row again. Customer
                            // tags reach this switch too but match none of its cases.
                            foreach (CustomerMapInfo item in fieldMap)
                            {
                                var tagName = item.TagObjectName;
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, tagName, row);

                                //自动添加到下拉项功能
                                FormFieldShowType t = FormFieldShowType.ShortTextbox;
                                if (item.FieldType != null)
                                {
                                    t = (FormFieldShowType)item.FieldType;
                                }
                                // Same option-list upkeep as the first pass, but against the
                                // LinkMan list. Because both passes walk the whole map, a dropdown
                                // item is checked against both the Customer and the LinkMan list
                                // under its tag name.
                                if (t == FormFieldShowType.DropDownList || t == FormFieldShowType.Radiobox || t == FormFieldShowType.Checkbox)
                                {
                                    if (!DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                    {
                                        //查询动态字段分类选项
                                        string list = optionMgr.SelectList(
                                            CrmBizObjectType.LinkMan,
                                            (int)item.TempleteID,
                                            0,
                                            tagName
                                            );
                                        if (string.IsNullOrWhiteSpace(list))
                                        {
                                            list = tempValue + ";" + tempValue;
                                            optionMgr.UpdateOptionList(
                                                CrmBizObjectType.LinkMan,
                                                (int)item.TempleteID,
                                                0,
                                                tagName,
                                                list
                                                );
                                        }
                                        else
                                        {
                                            string[] items = list.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                            if (!items.Contains(tempValue))
                                            {
                                                list = list + ";" + tempValue + ";" + tempValue;
                                                optionMgr.UpdateOptionList(
                                                    CrmBizObjectType.LinkMan,
                                                    (int)item.TempleteID,
                                                    0,
                                                    tagName,
                                                    list
                                                    );
                                            }
                                        }
                                    }
                                }


                                // Most link-man fields ignore isAllowNull and turn empty cells
                                // into empty strings. Only the L扩展资料 fields and the holidays check
                                // isAllowNull and can throw.
                                switch (tagName)
                                {
                                    // A non-empty name is what makes the row add a link man. With
                                    // a blank name, the other link-man parameters are still bound
                                    // but not used for this row.
                                    case "LTAG_LINKMAN_NAME":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        if (tempValue.ToString() != string.Empty)
                                        {
                                            isAddLinkMan = true;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvName", tempValue);
                                        break;
                                    // Empty sex defaults to Male; 男 and 女 map to Male and FeMale,
                                    // and any other text is passed unchanged.
                                    case "LTAG_LINKMAN_SEX":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = "Male";
                                        }
                                        else
                                        {
                                            if (tempValue.ToString() == "男")
                                            {
                                                tempValue = "Male";
                                            }
                                            else if (tempValue.ToString() == "女")
                                            {
                                                tempValue = "FeMale";
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvSex", tempValue);
                                        break;
                                    // The link-man birthday is parsed here. Empty or unparseable
                                    // text falls back to 1900-1-1, so the Date parameter always
                                    // receives a DateTime value.
                                    case "LTAG_LINKMAN_BIRTHDAY":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = Convert.ToDateTime("1900-1-1");
                                        }
                                        else
                                        {
                                            DateTime result;
                                            if (DateTime.TryParse(tempValue.ToString(), out result))
                                            {
                                                tempValue = Convert.ToDateTime(tempValue);
                                            }
                                            else
                                            {
                                                tempValue = Convert.ToDateTime("1900-1-1");
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "dtmBirthday", tempValue);
                                        break;
                                    // Department, job, phones, e-mails, address, postal code and
                                    // description are all optional free text; empty becomes an
                                    // empty string.
                                    case "LTAG_LINKMAN_DEPARTMENT":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvDepartment", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_JOB":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvJob", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_OFFICEPHONE":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvOfficePhone", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_FAX":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvFax", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_MOBILEPHONE":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvMobilePhone", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_CALL":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvCall", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_HOMEPHONE":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvHomePhone", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_MIMIPHONE":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvMimiPhone", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_OFFICEEMAIL":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvOfficeEMail", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_PERSONEMAIL":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvPersonEMail", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_MAILADDRESS":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvMailAddress", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_POSTALCODE":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvPostalCode", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_ADDRESS":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvAddress", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_DESCRIPTION":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvDescription", tempValue);
                                        break;
                                    // Link-man classification uses code intLinkManClassification1.
                                    // GetCoParmID therefore reads CRM_LinkManClassification1 by
                                    // name and applies the Classification1 auto-add flag.
                                    case "LTAG_LINKMAN_CLASSIFICATION1":
                                        GetCoParmID(setting, tran, Classificationcmd, tempValue, mapDict, tagName, "intLinkManClassification1", out dataID);
                                        DbInstance.SetParameterValue(cmdLinkman, "intCLASSIFICATION1", dataID);
                                        break;
                                    // QQ number, interest and hometown are optional text bound to
                                    // the QQNum, Instrist and Hometown parameters.
                                    case "LTAG_LINKMAN_QQ":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "QQNum", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_INTEREST":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "Instrist", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_HOMETOWN":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "Hometown", tempValue);
                                        break;
                                    #region
                                    // Link-man extension tags carry the L prefix added by
                                    // SelectLinkmanMapData. L扩展资料N binds link-man chvFieldN
                                    // directly, without the offset the customer pass uses, and
                                    // these do check isAllowNull.
                                    case "L扩展资料1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField1", tempValue);
                                        break;
                                    case "L扩展资料2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField2", tempValue);
                                        break;
                                    case "L扩展资料3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField3", tempValue);
                                        break;
                                    case "L扩展资料4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField4", tempValue);
                                        break;
                                    case "L扩展资料5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField5", tempValue);
                                        break;
                                    case "L扩展资料6":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField6", tempValue);
                                        break;
                                    case "L扩展资料7":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField7", tempValue);
                                        break;
                                    case "L扩展资料8":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField8", tempValue);
                                        break;
                                    case "L扩展资料9":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField9", tempValue);
                                        break;
                                    case "L扩展资料10":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "chvField10", tempValue);
                                        // L扩展资料10 binds chvField10, the last link-man custom slot.
                                        break;
                                    #endregion
                                    // Link-man holidays 1 to 5: required and empty throws,
                                    // optional and empty becomes null, otherwise the text is bound
                                    // unparsed.
                                    case "LTAG_LINKMAN_HOLIDAY1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "@Holiday1", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_HOLIDAY2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "@Holiday2", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_HOLIDAY3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "@Holiday3", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_HOLIDAY4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "@Holiday4", tempValue);
                                        break;
                                    case "LTAG_LINKMAN_HOLIDAY5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = null;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmdLinkman, "@Holiday5", tempValue);
                                        break;
                                }
                            }
                            // The customer's MobilePhone is copied from the link-man mobile phone
                            // bound in the second pass, so this line must follow that pass.
                            // Without a link man it is empty.
                            DbInstance.SetParameterValue(cmd, "MobilePhone", isAddLinkMan ? DbInstance.GetParameterValue(cmdLinkman, "chvMobilePhone") : string.Empty);
                            // Decides whether this row inserts a customer. Each insert updates the
                            // previous-customer values, the customer ID and errorCodeFromDAL. A
                            // row that inserts nothing leaves all three from the last insert.
                            switch (formatType)
                            {
                                case 0:
                                    // Format1 starts a new customer when both the serial number
                                    // and the name differ from the last ones sent, or, with
                                    // auto-code, when the name differs. Example: rows (A1, Acme),
                                    // (A1, Acme), (A2, Beta) insert twice, and the middle row only
                                    // adds its link man to Acme.
                                    if ((tempInterunitSN != InterunitSN && tempInterunitName != InterunitName && !setting.AutoCreateInterunitCode) || (setting.AutoCreateInterunitCode && tempInterunitName != InterunitName))
                                    {
                                        creatorTypeID = setting.Creator;
                                        DbInstance.SetParameterValue(cmd, "chvCreatorTypeID", creatorTypeID);
                                        // Executed inside the import transaction; the output
                                        // parameters hold this row's results only after this call.
                                        DbInstance.ExecuteNonQuery(cmd, tran);
                                        // Recorded before the result is checked, so a refused
                                        // customer still counts as the last one sent, and repeated
                                        // rows after it are not retried.
                                        tempInterunitSN = InterunitSN;
                                        tempInterunitName = InterunitName;
                                        chvTypeID = Convert.ToString((DbInstance.GetParameterValue(cmd, "chvTypeID")));//公司ID
                                        errorCodeFromDAL = Convert.ToInt32((DbInstance.GetParameterValue(cmd, "ErrorCode")));//存储过程返回码
                                        err = Convert.ToString((DbInstance.GetParameterValue(cmd, "chrErrMsg")));//错误信息
                                        // Codes -1, -2 and -3 log a line and are not counted.
                                        // Every other code counts as one imported customer.
                                        switch (errorCodeFromDAL)
                                        {
                                            case -1:
                                                errorList.AppendLine(UILang.OnlineImport.CustomerSNExists(InterunitName, InterunitSN));
                                                break;
                                            case -2:
                                                errorList.AppendLine(UILang.OnlineImport.CustomerExists(InterunitName));
                                                break;
                                            case -3:
                                                // For -3 the procedure's own message is logged as
                                                // is.
                                                errorList.AppendLine(err);
                                                break;
                                            default:
                                                importCount++;
                                                break;
                                        }
                                    }
                                    break;
                                case 1:
                                    // Format2 inserts a customer for any row with a serial number
                                    // and a name, or just a name when auto-code is on. Rows
                                    // leaving them blank insert nothing and attach their link man
                                    // to the previous customer. Example: (A1, Acme), (blank,
                                    // blank), (A2, Beta) inserts Acme and Beta, and the middle
                                    // row's link man goes to Acme.
                                    if ((InterunitSN != string.Empty && InterunitName != string.Empty && !setting.AutoCreateInterunitCode) || (setting.AutoCreateInterunitCode && InterunitName != string.Empty))
                                    {
                                        creatorTypeID = setting.Creator;
                                        //参数赋值
                                        DbInstance.SetParameterValue(cmd, "chvCreatorTypeID", creatorTypeID);
                                        DbInstance.ExecuteNonQuery(cmd, tran);
                                        tempInterunitSN = InterunitSN;
                                        tempInterunitName = InterunitName;
                                        chvTypeID = Convert.ToString((DbInstance.GetParameterValue(cmd, "chvTypeID")));//公司ID
                                        errorCodeFromDAL = Convert.ToInt32((DbInstance.GetParameterValue(cmd, "ErrorCode")));//存储过程返回码
                                        err = Convert.ToString((DbInstance.GetParameterValue(cmd, "chrErrMsg")));//错误信息
                                        // Same code handling as Format1: -1, -2 and -3 are logged,
                                        // anything else is counted.
                                        switch (errorCodeFromDAL)
                                        {
                                            case -1:
                                                errorList.AppendLine(UILang.OnlineImport.CustomerSNExists(InterunitName, InterunitSN));
                                                break;
                                            case -2:
                                                errorList.AppendLine(UILang.OnlineImport.CustomerExists(InterunitName));
                                                break;
                                            case -3:
                                                errorList.AppendLine(err);
                                                break;
                                            default:
                                                importCount++;
                                                break;
                                        }
                                    }
                                    break;
                            }
                            #region 添加联系人
                            // The link man is added only when the row has a link-man name and the
                            // latest customer insert did not return -1, -2 or -3. It is tied to
                            // chvTypeID, the most recently inserted customer's ID.
                            if (isAddLinkMan && errorCodeFromDAL != -1 && errorCodeFromDAL != -2 && errorCodeFromDAL != -3)
                            {
                                DbInstance.SetParameterValue(cmdLinkman, "chvCreatorTypeID", creatorTypeID);
                                DbInstance.SetParameterValue(cmdLinkman, "chvInterunitTypeID", chvTypeID);
                                DbInstance.ExecuteNonQuery(cmdLinkman, tran);
                            }
                            #endregion
                        }

                    }
                    // Reached only when no row threw. A thrown exception skips this and goes to
                    // the rollback below.
                    tran.Commit();
                    errorLogFileName = "";
                    // Refused customers are written to a new text file under
                    // ~/UploadFolder/ImportLog/, with a GUID in its name and the system default
                    // encoding. This uses HttpContext.Current, so when errors occur the method
                    // must run inside an ASP.NET request.
                    if (!string.IsNullOrWhiteSpace(errorList.ToString()))
                    {
                        //将错误记录写入错误文件
                        string relDirPath = "~/UploadFolder/ImportLog/";
                        string dirPath = System.Web.HttpContext.Current.Server.MapPath(relDirPath);
                        if (!System.IO.Directory.Exists(dirPath))
                        {
                            System.IO.Directory.CreateDirectory(dirPath);
                        }
                        string fileName = "ImportCustomer" + Guid.NewGuid().ToString() + ".txt";
                        // The caller receives the app-relative path, not the physical one from
                        // MapPath.
                        errorLogFileName = relDirPath + fileName;
                        System.IO.File.WriteAllText(
                            System.Web.HttpContext.Current.Server.MapPath(relDirPath + fileName),
                            errorList.ToString(),
                            System.Text.Encoding.Default
                            );
                    }
                    // Counts customers only; link men are not included.
                    return importCount;

                }
                catch (Exception ex)
                {
                    // Any exception, including the not-empty checks, undoes every row of this
                    // import. It is then logged and rethrown as a BusinessException prefixed with
                    // the customer and link-man error text.
                    tran.Rollback();
                    Logger.Write(ex);
                    throw new BusinessException(UILang.OnlineImport.CUSTOMER_LINKMAN_ERROR + ex.Message);
                }
                finally
                {
                    // Closes the connection on success and failure alike.
                    conn.Close();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Imports products from one sheet table inside a single transaction. Each kept row walks
        /// the field map to bind one reused procedure command, turning its three category texts
        /// into IDs with GetCommodityStyle, and then inserts the product. Code -1 from the
        /// procedure is logged into successButHaveErrMsg and the row is skipped; any thrown
        /// exception rolls back all rows. Returns how many rows were counted as imported.
        /// </summary>
        public int InsertCommodityDt(ImportCommoditySettingInfo setting, DataTable dt, List<CommodityMapInfo> fieldMap, out string successButHaveErrMsg)
        {
            try
            {
                // Collects one line per product the procedure refuses; it is returned through
                // successButHaveErrMsg.
                StringBuilder errorList = new StringBuilder(512);
                Hashtable mapDict = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);
                string BelongToDepartment = setting.BelongToDepartment;
                int DepartmentRange = 0;
                DbConnection conn;
                DbTransaction tran;
                object tempValue = null;
                string tagName;
                string Style = setting.Style;
                int importCount = 0;//导入产品数

                BelongToDepartment = setting.BelongToDepartment;

                // Department range comes from the settings: 0 by default and for ProductSelf, 1
                // for ProductOther. When both flags are on, ProductOther wins because it is
                // checked last.
                if (setting.ProductSelf == true)
                {
                    DepartmentRange = 0;
                }
                if (setting.ProductOther == true)
                {
                    DepartmentRange = 1;
                }

                // Built once and reused for every row. A parameter keeps the last row's value
                // unless the mapping rebinds it, and unmapped parameters keep their defaults.
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CommodityAddForImportOnline");
                DbInstance.AddInParameter(cmd, "chvSerialNumber", DbType.String);
                DbInstance.AddInParameter(cmd, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvName", DbType.String);
                DbInstance.AddInParameter(cmd, "chvUnit", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "numPrice", DbType.Decimal, 0);
                DbInstance.AddInParameter(cmd, "chvDescription", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "intClassification1", DbType.Int32);
                DbInstance.AddInParameter(cmd, "intClassification2", DbType.Int32);
                DbInstance.AddInParameter(cmd, "intClassification3", DbType.Int32);
                // chvField1 to chvField15 take TAG_COMMODITY_FIELD1 to 5 and the extension tags
                // 扩展资料1 to 10 further down.
                DbInstance.AddInParameter(cmd, "chvField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField5", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField4", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField6", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField7", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField8", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField9", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField10", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField11", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField12", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField13", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField14", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvField15", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, BelongToDepartment);
                DbInstance.AddInParameter(cmd, "intDepartmentRange", DbType.Int32, DepartmentRange);
                // Order-form display flags are not fed from the sheet and stay 0.
                DbInstance.AddInParameter(cmd, "intIsOrderFormShow", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "intIsOrderFormPriceShow", DbType.Int32, 0);
                // 1 lets the procedure generate product codes, which also relaxes the required
                // serial-number check below.
                DbInstance.AddInParameter(cmd, "intAutoCreateCode", DbType.Int32, (setting.ProductCodeAutoCreate) ? 1 : 0);
                DbInstance.AddInParameter(cmd, "CostsPrice", DbType.Decimal, 0);

                DbInstance.AddInParameter(cmd, "chvStyle", DbType.String, Style);
                DbInstance.AddOutParameter(cmd, "chvTypeID", DbType.String, 30);
                DbInstance.AddOutParameter(cmd, "ErrorCode", DbType.Int32, 0);
                DbInstance.AddOutParameter(cmd, "chrErrMsg", DbType.String, 200);
                // One connection and one transaction for all product rows; the finally below
                // closes the connection.
                conn = DbInstance.CreateConnection();
                conn.Open();
                tran = conn.BeginTransaction();
                try
                {
                    string errCoName = "";
                    string chrErrMsg;
                    string chvTypeID;
                    int errorCodeFromDAL;
                    // Rows are processed in table order; each kept row produces exactly one
                    // procedure call.
                    foreach (DataRow row in dt.Rows)
                    {
                        var productCS = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_COMMODITY_CLASSIFICATION1", row);
                        var productClass = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_COMMODITY_CLASSIFICATION2", row);
                        var productSave = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_COMMODITY_CLASSIFICATION3", row);
                        var productName = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_COMMODITY_NAME", row);
                        var productPrice = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_COMMODITY_PRICE", row);
                        var productSN = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_COMMODITY_SERIALNUMBER", row);
                        // A row is kept when any of the six key cells (three categories, name,
                        // price, serial number) has text. Fully blank rows are skipped without
                        // error.
                        if (!string.IsNullOrWhiteSpace(productCS) || !string.IsNullOrWhiteSpace(productClass) || !string.IsNullOrWhiteSpace(productSave) ||  !string.IsNullOrWhiteSpace(productName) || !string.IsNullOrWhiteSpace(productPrice) || !string.IsNullOrWhiteSpace(productSN))
                        {
                            foreach (CommodityMapInfo item in fieldMap)
                            {
                                tagName = item.TagObjectName;
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, tagName, row);
                                switch (tagName)
                                {
                                    // Serial number: required and empty throws unless product
                                    // codes are generated automatically; optional and empty
                                    // becomes an empty string.
                                    case "TAG_COMMODITY_SERIALNUMBER":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) && !setting.ProductCodeAutoCreate)
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvSerialNumber", tempValue);
                                        break;
                                    // errCoName keeps this row's name for the error line if the
                                    // procedure refuses the product.
                                    case "TAG_COMMODITY_NAME":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        errCoName = tempValue.ToString();
                                        DbInstance.SetParameterValue(cmd, "chvName", tempValue);
                                        break;
                                    // Unit uses the plain rule: required and empty throws,
                                    // optional and empty becomes an empty string.
                                    case "TAG_COMMODITY_UNIT":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvUnit", tempValue);
                                        break;
                                    // Price never throws. Empty cells become 0 whether required or
                                    // not, and text that does not parse as a decimal also becomes
                                    // 0. Example: "12.50" binds 12.50, "n/a" binds 0.
                                    case "TAG_COMMODITY_PRICE":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = 0;
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = 0;
                                            }
                                        }
                                        decimal price;
                                        if (!Decimal.TryParse(tempValue.ToString(), out price))
                                        {
                                            price = 0;
                                        }
                                        DbInstance.SetParameterValue(cmd, "numPrice", price);
                                        break;
                                    case "成本单价":
                                        if (item.isAllowNull != 0)
                                        {
                                            if (!DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                break;
                                            }
                                            throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                        }
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = 0;
                                            break;
                                        }
                                        decimal cPrice;
                                        if (!Decimal.TryParse(tempValue.ToString(), out cPrice))
                                        {
                                            price = 0;
                                        }
                                        DbInstance.SetParameterValue(cmd, "CostsPrice", cPrice);
                                        break;
                                    // Description follows the plain required-or-empty rule.
                                    case "TAG_COMMODITY_DESCRIPTION":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvDescription", tempValue);
                                        break;
                                    // Category cells: empty becomes an empty string and more than
                                    // 20 characters throws. Otherwise GetCommodityStyle turns the
                                    // text into an ID, creating the entry when setting.Product1
                                    // allows it. That lookup is not given the import transaction.
                                    case "TAG_COMMODITY_CLASSIFICATION1":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        if (tempValue.ToString().Length > 20)
                                        {
                                            throw new Exception("产品类别【" + tempValue.ToString() + "】" + UILang.OnlineImport.CharOverLength);
                                        }
                                        DbInstance.SetParameterValue(cmd, "intClassification1", GetCommodityStyle(ClassificationType.CommodityType1.ToString(), tempValue.ToString(), setting.Product1));
                                        break;
                                    // Product kind uses CommodityType2 and setting.Product2, with
                                    // the same 20-character limit.
                                    case "TAG_COMMODITY_CLASSIFICATION2":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        if (tempValue.ToString().Length > 20)
                                        {
                                            throw new Exception("产品种类【" + tempValue.ToString() + "】" + UILang.OnlineImport.CharOverLength);
                                        }
                                        DbInstance.SetParameterValue(cmd, "intClassification2", GetCommodityStyle(ClassificationType.CommodityType2.ToString(), tempValue.ToString(), setting.Product2));
                                        break;
                                    // Storage mode uses CommodityType3 and setting.Product3, with
                                    // the same 20-character limit.
                                    case "TAG_COMMODITY_CLASSIFICATION3":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                        if (tempValue.ToString().Length > 20)
                                        {
                                            throw new Exception("存货方式【" + tempValue.ToString() + "】" + UILang.OnlineImport.CharOverLength);
                                        }
                                        DbInstance.SetParameterValue(cmd, "intClassification3", GetCommodityStyle(ClassificationType.CommodityType3.ToString(), tempValue.ToString(), setting.Product3));
                                        break;
                                    // Custom fields 1 to 5 map to chvField1 to chvField5 with the
                                    // plain rule.
                                    case "TAG_COMMODITY_FIELD1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField1", tempValue);
                                        break;
                                    case "TAG_COMMODITY_FIELD2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField2", tempValue);
                                        break;
                                    case "TAG_COMMODITY_FIELD3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField3", tempValue);
                                        break;
                                    case "TAG_COMMODITY_FIELD4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField4", tempValue);
                                        break;
                                    case "TAG_COMMODITY_FIELD5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField5", tempValue);
                                        break;

                                    #region
                                    // Product extension tags are offset by five: 扩展资料N binds
                                    // chvFieldN+5. So 扩展资料1 goes to chvField6 and 扩展资料10 to
                                    // chvField15; the same tag names land in other slots in the
                                    // customer import.
                                    case "扩展资料1":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField6", tempValue);
                                        break;
                                    case "扩展资料2":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField7", tempValue);
                                        break;
                                    case "扩展资料3":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField8", tempValue);
                                        break;
                                    case "扩展资料4":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField9", tempValue);
                                        break;
                                    // Offset trace: 5 plus 5 gives chvField10.
                                    case "扩展资料5":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField10", tempValue);
                                        break;
                                    case "扩展资料6":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField11", tempValue);
                                        break;
                                    case "扩展资料7":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField12", tempValue);
                                        break;
                                    case "扩展资料8":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField13", tempValue);
                                        break;
                                    case "扩展资料9":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField14", tempValue);
                                        break;
                                    // The last product extension tag: 10 plus 5 gives chvField15,
                                    // the highest product slot.
                                    case "扩展资料10":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "chvField15", tempValue);
                                        break;

                                    #endregion
                                }
                            }
                            // Every kept row is inserted; there is no new-record test like the one
                            // in the customer import.
                            string creatorTypeID;
                            creatorTypeID = setting.Creator;
                            DbInstance.SetParameterValue(cmd, "chvCreatorTypeID", creatorTypeID);
                            // Executed inside the transaction; the output parameters are read only
                            // afterwards.
                            DbInstance.ExecuteNonQuery(cmd, tran);
                            chvTypeID = Convert.ToString(DbInstance.GetParameterValue(cmd, "chvTypeID"));//产品ID
                            errorCodeFromDAL = Convert.ToInt32((DbInstance.GetParameterValue(cmd, "ErrorCode")));//存储过程返回码
                            chrErrMsg = Convert.ToString(DbInstance.GetParameterValue(cmd, "chrErrMsg"));//错误信息
                            // Only -1 is logged as a failed product, with the name read from this
                            // row and the procedure's message. Any other code is counted.
                            if (errorCodeFromDAL == -1)
                            {
                                errorList.AppendLine(UILang.OnlineImport.ImportCommodityError(errCoName) + chrErrMsg);
                            }
                            else
                            {
                                importCount++;
                            }
                        }
                    }
                    // Reached only when no row threw; the catch below rolls back everything
                    // otherwise, including products created before the failing row.
                    tran.Commit();
                    successButHaveErrMsg = errorList.ToString();
                    return importCount;
                }
                catch (Exception ex)
                {
                    // Rollback, log, then rethrow as a BusinessException with the product error
                    // prefix.
                    tran.Rollback();
                    Logger.Write(ex);
                    throw new BusinessException(UILang.OnlineImport.COMMODITY_ERROR + ex.Message);
                }
                finally
                {
                    // Closes the connection on every path.
                    conn.Close();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Imports products owned by customers. A row is used only when both its customer-name and
        /// product-name cells have text, and the names go straight to the procedure. Other mapped
        /// cells are bound with light conversion: invalid numbers and dates become null instead of
        /// failing. Negative result codes are logged per product into successButHaveErrMsg, and
        /// thrown exceptions roll back all rows.
        /// </summary>
        public int InsertInterunitProductDt(ImportInterunitProductSettingInfo setting, DataTable dt, List<DataMapInfo> fieldMap, out string successButHaveErrMsg)
        {
            try
            {
                StringBuilder errorList = new StringBuilder(512);
                Hashtable mapDict = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);
                DbConnection conn;
                DbTransaction tran;
                object tempValue = null;
                string tagName;
                int importCount = 0;//导入客户产品数

                // One reused command. Parameters added without a value receive one only from
                // mapped cells, and a value bound for one row stays for later rows unless rebound.
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitProductAddForImportOnline");

                DbInstance.AddInParameter(cmd, "InterunitName", DbType.String);
                DbInstance.AddInParameter(cmd, "ProductName", DbType.String);

                DbInstance.AddInParameter(cmd, "ProductStandard", DbType.String);
                DbInstance.AddInParameter(cmd, "ProductSN", DbType.String);
                DbInstance.AddInParameter(cmd, "ProductCount", DbType.Decimal);
                DbInstance.AddInParameter(cmd, "BuyTime", DbType.DateTime);
                DbInstance.AddInParameter(cmd, "BuyMoney", DbType.Decimal);
                DbInstance.AddInParameter(cmd, "GuaranteeBeginTime", DbType.DateTime);
                DbInstance.AddInParameter(cmd, "ConsumptionCycle", DbType.Int32);
                DbInstance.AddInParameter(cmd, "Remark", DbType.String);
                // Creator is fixed from the settings for every row.
                DbInstance.AddInParameter(cmd, "CreatorTypeId", DbType.String, setting.Creator);



                DbInstance.AddInParameter(cmd, "ShortText1", DbType.String);
                DbInstance.AddInParameter(cmd, "ShortText2", DbType.String);
                DbInstance.AddInParameter(cmd, "ShortText3", DbType.String);
                DbInstance.AddInParameter(cmd, "ShortText4", DbType.String);
                DbInstance.AddInParameter(cmd, "ShortText5", DbType.String);

                DbInstance.AddInParameter(cmd, "LongText1", DbType.String);
                DbInstance.AddInParameter(cmd, "LongText2", DbType.String);
                DbInstance.AddInParameter(cmd, "LongText3", DbType.String);
                DbInstance.AddInParameter(cmd, "LongText4", DbType.String);
                DbInstance.AddInParameter(cmd, "LongText5", DbType.String);

                DbInstance.AddInParameter(cmd, "NumberBox1", DbType.Int32);
                DbInstance.AddInParameter(cmd, "NumberBox2", DbType.Int32);
                DbInstance.AddInParameter(cmd, "NumberBox3", DbType.Int32);
                DbInstance.AddInParameter(cmd, "NumberBox4", DbType.Int32);
                DbInstance.AddInParameter(cmd, "NumberBox5", DbType.Int32);

                DbInstance.AddInParameter(cmd, "DatetimeBox1", DbType.DateTime);
                DbInstance.AddInParameter(cmd, "DatetimeBox2", DbType.DateTime);

                DbInstance.AddInParameter(cmd, "ComBox1Name", DbType.String);
                DbInstance.AddInParameter(cmd, "ComBox2Name", DbType.String);

                DbInstance.AddInParameter(cmd, "IsAfterSales", System.Data.DbType.Boolean);

                // Outputs: the new record's ID, the result code and a message.
                DbInstance.AddOutParameter(cmd, "productID", DbType.String, 30);
                DbInstance.AddOutParameter(cmd, "ErrorCode", DbType.Int32, 4);
                DbInstance.AddOutParameter(cmd, "chrErrMsg", DbType.String, 200);

                // One connection and one transaction for all rows.
                conn = DbInstance.CreateConnection();
                conn.Open();
                tran = conn.BeginTransaction();
                try
                {
                    string InterunitName, ProductName, chrErrMsg, chvTypeID;
                    int errorCodeFromDAL;
                    // Set per row so the error line names the product that failed.
                    string failedProductName = string.Empty;
                    foreach (DataRow row in dt.Rows)
                    {
                        InterunitName = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_InterunitProduct_InterunitTypeID", row);
                        ProductName = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_InterunitProduct_ProductTypeID", row);

                        // Rows missing either name are skipped silently and are not logged.
                        if (!string.IsNullOrWhiteSpace(InterunitName) && !string.IsNullOrWhiteSpace(ProductName))
                        {
                            DbInstance.SetParameterValue(cmd, "InterunitName", InterunitName);
                            DbInstance.SetParameterValue(cmd, "ProductName", ProductName);
                            failedProductName = ProductName;
                            foreach (DataMapInfo item in fieldMap)
                            {
                                tagName = item.TagObjectName;
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, tagName, row);
                                switch (tagName)
                                {
                                    // Only the standard field checks isAllowNull; the other fields
                                    // of this import never throw.
                                    case "TAG_InterunitProduct_Standard":
                                        if (item.isAllowNull == 0)
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                            }
                                        }
                                        else
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                            {
                                                tempValue = string.Empty;
                                            }
                                        }
                                        DbInstance.SetParameterValue(cmd, "ProductStandard", tempValue);
                                        break;
                                    // Serial number, remark, text and combo fields are bound as
                                    // read, without normalisation.
                                    case "TAG_InterunitProduct_SN":
                                        DbInstance.SetParameterValue(cmd, "ProductSN", tempValue);
                                        break;
                                    // Quantity: empty, or failing both DataFormatValidate checks
                                    // for decimal and integer, becomes null. Example: "3.5" is
                                    // kept, "three" binds null.
                                    case "TAG_InterunitProduct_ProductCount":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "ProductCount", tempValue);
                                        break;
                                    // Dates go through GetDatetimeFromValue, so blank or
                                    // unparseable text binds null.
                                    case "TAG_InterunitProduct_BuyTime":
                                        DbInstance.SetParameterValue(cmd, "BuyTime", GetDatetimeFromValue(tempValue));
                                        break;
                                    case "TAG_InterunitProduct_BuyMoney":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "BuyMoney", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_GuaranteeBeginTime":
                                        DbInstance.SetParameterValue(cmd, "GuaranteeBeginTime", GetDatetimeFromValue(tempValue));
                                        break;
                                    // Only the IsNumber check applies here, not IsDecimal; a
                                    // failing or empty value binds null.
                                    case "TAG_InterunitProduct_ConsumptionCycle":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "ConsumptionCycle", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_Remark":
                                        DbInstance.SetParameterValue(cmd, "Remark", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_ShortText1":
                                        DbInstance.SetParameterValue(cmd, "ShortText1", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_ShortText2":
                                        DbInstance.SetParameterValue(cmd, "ShortText2", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_ShortText3":
                                        DbInstance.SetParameterValue(cmd, "ShortText3", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_ShortText4":
                                        DbInstance.SetParameterValue(cmd, "ShortText4", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_ShortText5":
                                        DbInstance.SetParameterValue(cmd, "ShortText5", tempValue);
                                        break;


                                    case "TAG_InterunitProduct_LongText1":
                                        DbInstance.SetParameterValue(cmd, "LongText1", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_LongText2":
                                        DbInstance.SetParameterValue(cmd, "LongText2", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_LongText3":
                                        DbInstance.SetParameterValue(cmd, "LongText3", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_LongText4":
                                        DbInstance.SetParameterValue(cmd, "LongText4", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_LongText5":
                                        DbInstance.SetParameterValue(cmd, "LongText5", tempValue);
                                        break;


                                    // Number boxes 1 to 5 use the same null-on-invalid rule as the
                                    // quantity.
                                    case "TAG_InterunitProduct_NumberBox1":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "NumberBox1", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_NumberBox2":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "NumberBox2", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_NumberBox3":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "NumberBox3", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_NumberBox4":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "NumberBox4", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_NumberBox5":
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) || (!DataFormatValidate.IsDecimal(tempValue.ToString()) && !DataFormatValidate.IsNumber(tempValue.ToString())))
                                        {
                                            tempValue = null;
                                        }
                                        DbInstance.SetParameterValue(cmd, "NumberBox5", tempValue);
                                        break;
                                    // Date boxes also go through GetDatetimeFromValue.
                                    case "TAG_InterunitProduct_DatetimeBox1":
                                        DbInstance.SetParameterValue(cmd, "DatetimeBox1", GetDatetimeFromValue(tempValue));
                                        break;
                                    case "TAG_InterunitProduct_DatetimeBox2":
                                        DbInstance.SetParameterValue(cmd, "DatetimeBox2", GetDatetimeFromValue(tempValue));
                                        break;
                                    // Combo values are sent as names; the procedure receives the
                                    // text, not an ID.
                                    case "TAG_InterunitProduct_Combox1":
                                        DbInstance.SetParameterValue(cmd, "ComBox1Name", tempValue);
                                        break;
                                    case "TAG_InterunitProduct_Combox2":
                                        DbInstance.SetParameterValue(cmd, "ComBox2Name", tempValue);
                                        break;
                                }
                            }
                            // Executed inside the transaction; the outputs are read only
                            // afterwards.
                            DbInstance.ExecuteNonQuery(cmd, tran);
                            chvTypeID = Convert.ToString(DbInstance.GetParameterValue(cmd, "productID"));//客户产品ID
                            errorCodeFromDAL = Convert.ToInt32((DbInstance.GetParameterValue(cmd, "ErrorCode")));//存储过程返回码
                            chrErrMsg = Convert.ToString(DbInstance.GetParameterValue(cmd, "chrErrMsg"));//错误信息
                            // Any negative code logs the product with the procedure's message;
                            // zero and positive codes count as imported.
                            if (errorCodeFromDAL < 0)
                            {
                                errorList.AppendLine(string.Format(@"导入产品【{0}】发生错误。", failedProductName) + chrErrMsg);
                            }
                            else
                            {
                                importCount++;
                            }
                        }
                    }
                    // Reached only when no row threw; otherwise the catch rolls back all rows.
                    tran.Commit();
                    successButHaveErrMsg = errorList.ToString();
                    return importCount;
                }
                catch (Exception ex)
                {
                    // Rollback, log, then rethrow with the customer-product error text.
                    tran.Rollback();
                    Logger.Write(ex);
                    throw new BusinessException(
                        "导入客户产品发生错误。"
                        + ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Imports employees from one sheet table. Rows with a serial number, type or name are
        /// bound field by field to one reused procedure command and inserted one at a time. Codes
        /// -101 and -102 mark duplicate serial numbers and names, and other negatives mark a
        /// generic failure; all are logged into successButHaveErrMsg. No connection or transaction
        /// is opened here, so a thrown exception leaves earlier rows in place.
        /// </summary>
        public int InsertEmployeeDt(ImportEmployeeSettingInfo setting, DataTable dt, List<EmployeeMapInfo> fieldMap, out string successButHaveErrMsg)
        {
            try
            {
                StringBuilder errorList = new StringBuilder(512);
                Hashtable mapDict = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);
                string BelongToDepartment = setting.BelongToDepartment;
                object tempValue = null;
                string employeeName = string.Empty;
                int importCount = 0;//导入员工数

                string chvTypeID;//员工id
                int errorCodeFromDAL;//存储过程返回码

                BelongToDepartment = setting.BelongToDepartment;

                // Reused command. Optional parameters default to empty strings or 0, while serial
                // number, type list, birthday, style and join date have no default.
                DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CRM_EmployeeAddForImportOnline");

                DbInstance.AddInParameter(cmd, "chvSerialNumber", DbType.String);
                DbInstance.AddInParameter(cmd, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvName", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvGender", DbType.String, string.Empty);
                // The service flags stay at their defaults; the mapping handled below never sets
                // them.
                DbInstance.AddInParameter(cmd, "chvisService", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "nServiceClassification3", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "chvCoCommodityTypeIDList", DbType.String);
                DbInstance.AddInParameter(cmd, "dtmBirthday", DbType.Date);
                DbInstance.AddInParameter(cmd, "intStyle", DbType.Int32);
                DbInstance.AddInParameter(cmd, "chvDuty", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvTelephone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvFax", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvMobilePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvEmail", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvDescription", DbType.String, string.Empty);
                // Department comes from the settings for every employee.
                DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, BelongToDepartment);
                DbInstance.AddInParameter(cmd, "IsSL", DbType.Int32, 0);
                DbInstance.AddInParameter(cmd, "chvInDate", DbType.Date);
                DbInstance.AddInParameter(cmd, "chvNation", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvBlood", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvGraduate", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvSpeciality", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvGraduateDate", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvMostXueLi", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvDegree", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvIsParty", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvFlType", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvFlRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvCpRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvDutyRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvResidenceRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvResidenceAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvIdentityNum", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvMarry", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvChildBirthday", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvPostCode", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvQqMsn", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvParentAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvParentPostCode", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvInstancyLink", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvInstancyLinkTel", DbType.String, string.Empty);
                DbInstance.AddInParameter(cmd, "chvInstancyRelation", DbType.String, string.Empty);

                DbInstance.AddOutParameter(cmd, "chvTypeID", DbType.String, 50);
                DbInstance.AddOutParameter(cmd, "ErrorCode", DbType.Int32, 0);
                DbInstance.AddOutParameter(cmd, "chrErrMsg", DbType.String, 200);

                try
                {
                    string failedEmployeeSN;
                    string failedEmployeeName;
                    string failedEmployeeType;

                    foreach (DataRow row in dt.Rows)
                    {
                        failedEmployeeSN = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_EMPLOYEE_SERIALNUMBER", row);
                        failedEmployeeType = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_EMPLOYEE_STYLE", row);
                        failedEmployeeName = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, "TAG_EMPLOYEE_NAME", row);
                        // A row is kept when any of the serial number, type or name cells has
                        // text.
                        if (!string.IsNullOrWhiteSpace(failedEmployeeSN) || !string.IsNullOrWhiteSpace(failedEmployeeType) || !string.IsNullOrWhiteSpace(failedEmployeeName))
                        {
                            // Tags are matched by an if chain, and each match continues with the
                            // next item. Tags not listed here are ignored.
                            foreach (EmployeeMapInfo item in fieldMap)
                            {
                                string tagName = item.TagObjectName;
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(mapDict, tagName, row);
                                // Serial number and name are always required, whatever isAllowNull
                                // says.
                                if (tagName == "TAG_EMPLOYEE_SERIALNUMBER")
                                {
                                    if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                    {
                                        throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                    }
                                    DbInstance.SetParameterValue(cmd, "chvSerialNumber", tempValue);
                                    continue;
                                }
                                if (tagName == "TAG_EMPLOYEE_NAME")
                                {
                                    if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                    {
                                        throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                    }
                                    // employeeName is used in the error lines for this row.
                                    employeeName = tempValue.ToString();
                                    DbInstance.SetParameterValue(cmd, "chvName", tempValue);
                                    continue;
                                }
                                // Gender is never rejected: empty becomes Male in both branches, 男
                                // becomes Male, 女 becomes Female, and other text passes through.
                                if (tagName == "TAG_EMPLOYEE_GENDER")
                                {
                                    if (item.isAllowNull == 0)
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = "Male";
                                        }
                                    }
                                    else
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = "Male";
                                        }
                                    }

                                    if (tempValue.ToString() == "男")
                                    {
                                        tempValue = "Male";
                                    }
                                    else if (tempValue.ToString() == "女")
                                    {
                                        tempValue = "Female";
                                    }
                                    DbInstance.SetParameterValue(cmd, "chvGender", tempValue);
                                    continue;
                                }
                                // Mobile phone, telephone and e-mail: an empty required cell binds
                                // null and an empty optional cell an empty string. Neither case
                                // throws.
                                if (tagName == "TAG_EMPLOYEE_MOBILEPHONE")
                                {
                                    if (item.isAllowNull == 0)
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = null;
                                        }
                                    }
                                    else
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                    }
                                    DbInstance.SetParameterValue(cmd, "chvMobilePhone", tempValue);
                                    continue;
                                }
                                if (tagName == "TAG_EMPLOYEE_TELEPHONE")
                                {
                                    if (item.isAllowNull == 0)
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = null;
                                        }
                                    }
                                    else
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                    }
                                    DbInstance.SetParameterValue(cmd, "chvTelephone", tempValue);
                                    continue;
                                }
                                if (tagName == "TAG_EMPLOYEE_EMAIL")
                                {
                                    if (item.isAllowNull == 0)
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = null;
                                        }
                                    }
                                    else
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                    }
                                    DbInstance.SetParameterValue(cmd, "chvEmail", tempValue);
                                    continue;
                                }
                                // Birthday: empty becomes 1900-01-01. The text is then parsed with
                                // TryParse, whose result flag is not checked; unparseable text
                                // leaves birthday at DateTime.MinValue, which is what gets bound.
                                if (tagName == "TAG_EMPLOYEE_BIRTHDAY")
                                {
                                    if (item.isAllowNull == 0)
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = Convert.ToDateTime("1900-01-01");
                                        }
                                    }
                                    else
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = Convert.ToDateTime("1900-01-01");
                                        }
                                    }
                                    DateTime birthday;
                                    DateTime.TryParse(tempValue.ToString(), out birthday);
                                    DbInstance.SetParameterValue(cmd, "dtmBirthday", birthday);
                                    continue;
                                }

                                // Type: required and empty throws. Otherwise the text goes to
                                // GetEmployeeStyle, which returns the type ID and may create it
                                // when setting.Classification1Auto is on.
                                if (tagName == "TAG_EMPLOYEE_STYLE")
                                {
                                    if (item.isAllowNull == 0)
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            throw new Exception(item.TagObjectValue + UILang.OnlineImport.NOT_EMPTY);
                                        }
                                    }
                                    else
                                    {
                                        if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                        {
                                            tempValue = string.Empty;
                                        }
                                    }
                                    DbInstance.SetParameterValue(cmd, "intStyle", GetEmployeeStyle(tempValue.ToString(), setting.Classification1Auto));
                                    continue;
                                }
                            }

                            // Executed without a transaction argument, so each employee insert
                            // stands alone.
                            DbInstance.SetParameterValue(cmd, "chvCreatorTypeID", setting.Creator);
                            DbInstance.ExecuteNonQuery(cmd);
                            chvTypeID = Convert.ToString(DbInstance.GetParameterValue(cmd, "chvTypeID"));//员工ID
                            errorCodeFromDAL = Convert.ToInt32((DbInstance.GetParameterValue(cmd, "ErrorCode")));//存储过程返回码
                            // -101 means a duplicate serial number, -102 a duplicate name, and
                            // other negatives a generic error. Each logs a line and the row is not
                            // counted.
                            if (errorCodeFromDAL == -101)
                            {
                                errorList.AppendLine(UILang.OnlineImport.AddEmployeeRepeatSNError(employeeName));
                            }
                            else if (errorCodeFromDAL == -102)
                            {
                                errorList.AppendLine(UILang.OnlineImport.AddEmployeeRepeatNameError(employeeName));
                            }
                            else if (errorCodeFromDAL < 0)
                            {
                                errorList.AppendLine(UILang.OnlineImport.AddEmployeeError(employeeName));
                            }
                            else
                            {
                                importCount = importCount + 1;
                            }
                        }
                    }
                    // Returned as text, empty when every row succeeded.
                    successButHaveErrMsg = errorList.ToString();
                    return importCount;
                }
                catch (Exception ex)
                {
                    // Rows inserted before the exception are not undone here.
                    Logger.Write(ex);
                    throw new BusinessException(UILang.OnlineImport.EMPLOYEE_ERROR + ex.Message);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取EXCEL所选文件数据
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <param name="basicClass"></param>
        /// <returns></returns>
        public DataTable SelectListExcelData(string xlsFilePath, string basicClass)
        {
            // Reads a worksheet into a DataTable through OpenXml.ExcelUtility, passing basicClass
            // through unchanged. The Insert methods consume this table row by row.
            try
            {
                return OpenXml.ExcelUtility.WorksheetToDataTable(xlsFilePath, basicClass);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取xls中的sheet表
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <returns></returns>
        public DataTable SelectSheetList(string xlsFilePath)
        {
            try
            {

                // Lists the workbook's worksheets as a DataTable, as returned by ExcelUtility.
                return OpenXml.ExcelUtility.GetAllWorksheet(xlsFilePath);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取sheet表中的列
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public DataTable SelectSheetSchema(string xlsFilePath, string tablename)
        {
            try
            {
                // Returns the column schema of the named worksheet from ExcelUtility.
                return OpenXml.ExcelUtility.GetSheetSchema(xlsFilePath, tablename);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取产品对应的映射关系
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCommodityMapData()
        {
            try
            {
                // Reads the product field definitions offered for mapping: every Commodity entry
                // except the date, cost-round and repair-round tags, the category group, the
                // department and the two unit fields, in SortOrder. The six columns selected are
                // the same in every mapping query of this class.
                string strSql = "select TagObjectName,TagObjectValue,CoTableField,isAllowNull,ShowType,CoTempletID from CRM_ConstDefineCusSetting where " +
                    "TagObjectName<>'TAG_COMMODITY_CREATEDATE' and TagObjectName<>'TAG_COMMODITY_MODIFYDATE' and TagObjectName<>'TAG_COMMODITY_COSTROUND' and TagObjectName<>'TAG_COMMODITY_REPAIRROUND' and tagObjectName<>'产品分类' and tagObjectName<>'归属部门' and tagObjectName<>'保修期单位' and tagObjectName<>'消费周期单位' and  CoObject='Commodity' order by SortOrder";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 获取客户产品对应的映射关系
        /// </summary>
        /// <returns></returns>
        public DataTable SelectInterunitProductMapData()
        {
            try
            {
                // Customer-product field definitions in SortOrder, without the source type.
                string strSql = "select TagObjectName,TagObjectValue,CoTableField,isAllowNull,ShowType,CoTempletID from CRM_ConstDefineCusSetting where "
                + "TagObjectName<>'TAG_InterunitProduct_SourceType' and  CoObject='InterunitProduct' order by SortOrder";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取员工对应的默认映射关系
        /// </summary>
        /// <returns></returns>
        public DataTable SelectEmployeeMapData()
        {
            try
            {
                // Selects mapping rows for the eight employee tags that InsertEmployeeDt binds,
                // ordered by id.
                string strSql = @"select TagObjectName,TagObjectValue,CoTableField,isAllowNull,ShowType,CoTempletID 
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
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 获取客户分类关系
        /// </summary>
        /// <returns></returns>
        public int SelectDefaultMapData(string typeId)
        {
            try
            {
                // Returns the template ID used by a customer style; GetCoParmID filters
                // classification lookups with the same subquery. With no matching row
                // ExecuteScalar returns null, which Convert.ToInt32 turns into 0.
                string strSql = "select UsetempletID from CRM_InterunitStyle where typeid=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, typeId);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取指定客户的默认导入映射关系
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCustomerMapData(int szInterTempletID)
        {

            // Lists the customer fields shown on the add form of one template. Style, dates,
            // link-person, department, manager and user type tags are excluded; InsertCustomerDt
            // takes those from the settings or from the link-man mapping.
            try
            {
                //动态添加加匹配关系
                string strSql = "select TagObjectName,TagObjectValue,CoTableField,isAllowNull,ShowType,CoTempletID from CRM_ConstDefineCusSetting where " +
                " CoObject='Interunit' " +
                    "and CoTempletID=@templetId and isShowInAdd=1 and  TagObjectName<>'TAG_INTERUNIT_STYLE' and TagObjectName<>'TAG_INTERUNIT_CREATEDATE' " +
                   "and TagObjectName<>'TAG_INTERUNIT_MODIFYDATE' and TagObjectName<>'TAG_INTERUNIT_LINKPERSONTEL' and TagObjectName<>'TAG_INTERUNIT_LINKPERSONMOBILE' and TagObjectName<>'TAG_INTERUNIT_LINKPERSON' and TagObjectName<>'TAG_INTERUNIT_DEPARTMENT' and TagObjectName<>'TAG_INTERUNIT_MANAGERTYPEID' and TagObjectName<>'TAG_INTERUNIT_USERTYPEID1' and TagObjectName<>'TAG_INTERUNIT_USERTYPEID2' and TagObjectName<>'TAG_INTERUNIT_DEPARTMENT1' and TagObjectName<>'TAG_INTERUNIT_DEPARTMENT2' and TagObjectName<>'TAG_INTERUNIT_DEPARTMENT3' and TagObjectName<>'TAG_INTERUNIT_DEPARTMENT4' order by SortOrder";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "templetId", DbType.Int32, szInterTempletID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 获取联系人对应的默认映射关系
        /// </summary>
        /// <returns></returns>
        public DataTable SelectLinkmanMapData()
        {
            try
            {
                // Prefixes every tag name with L, so TAG_LINKMAN_NAME arrives as LTAG_LINKMAN_NAME
                // and 扩展资料1 as L扩展资料1. This keeps link-man tags apart from customer tags in the
                // shared field map and mapDict, which is why the link-man switch in
                // InsertCustomerDt matches L-prefixed names.
                string strSql = "select TagObjectName= 'L'+TagObjectName,TagObjectValue,CoTableField,isAllowNull,ShowType,CoTempletID from CRM_ConstDefineCusSetting where "
                + "isShowInAdd=1 " +
                " and CoObject='LinkMan' "
                + " order by SortOrder";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据输入的类型值返回员工类型编号
        /// </summary>
        /// <param name="val">类型值</param>
        /// <returns></returns>
        public int GetEmployeeStyle(string val, bool isAutoAdd)
        {
            try
            {
                // Runs the employee lookup procedure for type code Style and returns its scalar as
                // the type ID. IsAutoAdd 1 lets the procedure create a missing type. A null scalar
                // becomes 0.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForEmployeeOnline"))
                {
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String, "Style");
                    DbInstance.AddInParameter(cmd, "CoTypeValue", DbType.String, val);
                    if (isAutoAdd)
                    {
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 1);
                    }
                    else
                    {
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 0);
                    }

                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据输入的类型值返回产品类型ID
        /// </summary>
        /// <param name="classStyle">类型值</param>
        /// <param name="val">类型值</param>
        /// <returns></returns>

        public int GetCommodityStyle(string classStyle, string val, bool isAutoAdd)
        {
            try
            {
                // The same lookup for product categories. classStyle is a ClassificationType name
                // such as CommodityType1, and selects which category list is searched or extended.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForCommodityOnline"))
                {
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String, classStyle);
                    DbInstance.AddInParameter(cmd, "CoTypeValue", DbType.String, val);
                    if (isAutoAdd)
                    {
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 1);
                    }
                    else
                    {
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 0);
                    }

                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据员工姓名返回员工ID
        /// </summary>
        /// <param name="strCreatName"></param>
        /// <returns></returns>
        private string GetReturnCreatTypeID(string strCreatName)
        {
            try
            {
                // Returns the TypeID of the first employee with exactly this name, or an empty
                // string when there is none. With several matches, top 1 without an order by
                // leaves the choice to the database.
                string strSql = "select top 1 TypeID  from CRM_Employee where  Name=@creatorName";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "creatorName", DbType.String, strCreatName);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    if (obj != null)
                        return obj.ToString();
                    return "";
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}",
                    UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 判断日期类型并转化为日期
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private DateTime? GetDatetimeFromValue(object value)
        {
            DateTime dt;
            // Null, blank, or text that DateTime.TryParse rejects all give null, which binds as a
            // database null. Example: "n/a" returns null, and a parseable date string returns that
            // date.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()) || !DateTime.TryParse(value.ToString(), out dt))
            {
                return null;
            }
            return dt;
        }

    }
}
