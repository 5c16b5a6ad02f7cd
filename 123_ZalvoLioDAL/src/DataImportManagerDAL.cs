/*
 * Imports spreadsheet rows into CRM tables. OLE DB reads a workbook's sheets, columns and rows,
 * and mapping queries on CRM_ConstDefineCusSetting supply the tags that say which cell feeds which
 * stored-procedure parameter. Each import builds one command before its row loop and rewrites that
 * command's parameters row by row, so a value persists until a mapped tag overwrites it. The
 * customer and product imports share one transaction across all rows, commit after the last row
 * and roll back on any exception; the employee import executes rows one at a time. Classification
 * text becomes IDs through lookup procedures, and most failures are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using System.Collections;
using Resources = ZalvoLio.Common.Resources;
using DataExport;


namespace ZalvoLio.DAL
{
    /// <summary>
    /// Data-access class for spreadsheet import. DbInstance supplies the database commands used by
    /// the import, mapping and lookup methods, and Logger records failures before they are wrapped
    /// for the caller.
    /// </summary>
    public class DataImportManagerDAL : CrmDalBase
    {
        #region 基类方法

        #region 公共方法

        /// <summary>
        /// Chooses an OLE DB connection string from the file extension alone; the file is not
        /// opened here. Example: C:\in\list.XLSX splits on dots, its last part lowercases to xlsx
        /// and selects the ACE 12.0 provider, while list.xls selects Jet 4.0.
        /// </summary>
        private string GetXlsConstr(string xlsExcelFile)
        {
            // Anything raised in this try, including the unsupported-format BusinessException
            // below, is sorted by the three catch clauses that follow according to its type.
            try
            {
                // A null, empty or all-whitespace path skips both branches and ends at the
                // unsupported-format throw.
                if (!string.IsNullOrWhiteSpace(xlsExcelFile))
                {
                    // Only the last dot-separated part counts, so dots in folder names are
                    // harmless as long as the file itself has an extension. C:\in.box\list instead
                    // yields box\list as its last part and is rejected.
                    string[] fileTypeArray = xlsExcelFile.Split('.');
                    // A path without any dot gives a one-element array and falls through to the
                    // throw.
                    if (fileTypeArray.Length > 1)
                    {
                        // Lowercasing makes the check case-insensitive, so XLS, Xls and xls all
                        // take the Jet branch.
                        string fileType = fileTypeArray[fileTypeArray.Length - 1].ToLower();
                        if (fileType == "xlsx")
                        {
                            // The path is placed in Data Source as given. HDR=Yes treats the
                            // sheet's first row as column names, and IMEX=1 asks the driver to
                            // read columns that hold mixed types as text.
                            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + xlsExcelFile + ";Extended Properties=\"Excel 12.0 Xml;HDR=Yes;IMEX=1\"";
                        }
                        else if (fileType == "xls")
                        {
                            // The .xls branch uses the Jet provider, and the .xlsx branch uses the
                            // ACE provider. Both pass HDR=Yes and IMEX=1.
                            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + xlsExcelFile + ";Extended Properties=\"Excel 8.0;HDR=Yes;IMEX=1\"";
                        }
                    }
                }
                // Reached for an empty path, a path without a dot, or any other extension such as
                // csv; the message comes from the import resource strings.
                throw new BusinessException(Resources.UILang.OnlineImport.FILEFORMAT_NOTSUPPORT);
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions leave unchanged, so their type and message reach the
                // caller instead of being wrapped by the clauses below.
                throw;
            }
            catch (DbException exdb)
            {
                // Provider errors are logged with the data-access prefix and the full exception
                // text, then rethrown as ProgramException carrying only the message, so the stack
                // trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                // Every other exception is logged under the unknown-error prefix and rewrapped the
                // same way, again keeping only the message for the caller.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the setting flag that governs auto-adding for a classification code. The match
        /// is exact and case-sensitive on six explicit codes; every other code falls to
        /// Classification1.
        /// </summary>
        private static bool IsAutoAddFor(ImportCustomerSettingInfo setting, string coType)
        {
            // Example: the contact lookup passes intLinkManClassification1, which matches no case
            // and therefore uses the Classification1 flag.
            switch (coType)
            {
                // Codes 2 to 4 are customer classifications; codes 6 to 8 back the three customer
                // extension fields. No case exists for code 5.
                case "intclassification2": return setting.Classification2;
                case "intclassification3": return setting.Classification3;
                case "intclassification4": return setting.Classification4;
                case "intclassification6": return setting.Classification6;
                case "intclassification7": return setting.Classification7;
                case "intclassification8": return setting.Classification8;
                // The default covers intclassification1 itself and any code not listed, so the
                // contact classification shares the first customer classification's flag.
                default: return setting.Classification1;
            }
        }

        /// <summary>
        /// 获取客户及联系人分类数据对应的ID
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="tran"></param>
        /// <param name="Classificationcmd"></param>
        /// <param name="tempValue"></param>
        /// <param name="sd"></param>
        /// <param name="key"></param>
        /// <param name="coType"></param>
        /// <param name="DataID"></param>
        private void GetCoParmID(ImportCustomerSettingInfo setting, DbTransaction tran, DbCommand Classificationcmd, object tempValue, Hashtable sd, string key, string coType, out int DataID)
        {
            // Resolves a classification text to its row ID in two steps. First the caller's
            // Classificationcmd runs with type, template style, value and auto-add flag (in the
            // customer import this is spCRM_GetColParFromExcelForInterunitOnline). Then a select
            // looks the ID up by name. A hit yields the first matching ID; a miss yields -1 when
            // the type's auto-add flag is on and throws otherwise. An empty cell is first replaced
            // with an empty string, so the procedure and the name lookup both receive "" rather
            // than null.
            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue)) tempValue = string.Empty;
            // Classificationcmd is created once per import and shared by every lookup, so type,
            // style and value are assigned again on each call instead of relying on earlier
            // values.
            DbInstance.SetParameterValue(Classificationcmd, "CoType", coType);
            DbInstance.SetParameterValue(Classificationcmd, "CoTemoletStyleID", setting.Style);
            DbInstance.SetParameterValue(Classificationcmd, "CoTypeValue", tempValue);
            // Each branch turns one coType's setting flag into the integer 1 or 0 that the
            // procedure takes. The branch is chosen by exact string match on coType.
            if (coType == "intclassification1")
            {
                if (setting.Classification1)//行业类型是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            else if (coType == "intclassification2")
            {
                if (setting.Classification2)//客户等级是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            else if (coType == "intclassification3")
            {
                if (setting.Classification3)//客户类型是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            else if (coType == "intclassification4")
            {
                if (setting.Classification4)//客户类别是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            else if (coType == "intclassification6")
            {
                // Codes 6, 7 and 8 use the Classification6 to Classification8 flags. The customer
                // import reaches them only when that same flag is on, so from that caller these
                // branches always send 1.
                if (setting.Classification6)//扩展资料1是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            else if (coType == "intclassification7")
            {
                if (setting.Classification7)//扩展资料2是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            else if (coType == "intclassification8")
            {
                if (setting.Classification8)//扩展资料3是否自动添加
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 1);
                else
                    DbInstance.SetParameterValue(Classificationcmd, "IsAutoAdd", 0);
            }
            // Every call in this file passes the import's open transaction, so the procedure runs
            // inside it. The null branch would execute without a transaction instead.
            if (tran == null)
                DbInstance.ExecuteNonQuery(Classificationcmd);
            else
                DbInstance.ExecuteNonQuery(Classificationcmd, tran);

            string strSql;
            DbCommand cmd;
            // The table is derived from coType by stripping "int" and "chv": intclassification3
            // becomes classification3, giving CRM_Interunitclassification3. The test is
            // case-sensitive, so intLinkManClassification1, whose capital C does not match
            // "intclassification", takes the contact table CRM_LinkManClassification1 below.
            if (coType.Contains("intclassification") || coType.Contains("InterunitExpField1"))
            {
                // Names are matched within the template of the import's style. The subquery turns
                // the style TypeID into its UsetempletID, so the same name under another template
                // is not found. Only coType text is built into the SQL string; name and style
                // travel as parameters.
                strSql = "select  ID as tt from CRM_Interunit" + coType.Replace("int", "").Replace("chv", "") + " where Name=@name and CoTempletID=(select UsetempletID from CRM_InterunitStyle where TypeID=@style)";
                cmd = DbInstance.GetSqlStringCommand(strSql);
            }
            else
            {
                // Contact classifications are matched on name alone, with no template filter.
                strSql = "select ID as tt from CRM_LinkManClassification1 where Name=@name";
                cmd = DbInstance.GetSqlStringCommand(strSql);
            }
            // The same test as above picks the parameters: the customer query needs both @name and
            // @style, while the contact query needs only @name.
            if (coType.Contains("intclassification") || coType.Contains("InterunitExpField1"))
            {
                DbInstance.AddInParameter(cmd, "name", DbType.String, tempValue);
                DbInstance.AddInParameter(cmd, "style", DbType.String, setting.Style);
            }
            else
                DbInstance.AddInParameter(cmd, "name", DbType.String, tempValue);
            DataTable dt;
            // Reading through the import's transaction lets the select see rows written earlier in
            // the same uncommitted transaction, including by the procedure call above.
            dt = DbInstance.ExecuteDataSet(cmd, tran).Tables[0];
            // If several rows share the name, the first row returned supplies the ID.
            if (dt.Rows.Count > 0)
            {
                // Column tt is the ID alias used by both queries, and it is converted to int for
                // the caller's integer parameter.
                DataID = Convert.ToInt32(dt.Rows[0]["tt"]);
            }
            else
            {
                // The auto-add flag of the coType being resolved decides between returning -1 and
                // throwing.
                if (IsAutoAddFor(setting, coType))
                    DataID = -1;
                else
                {
                    // The message names the missing value, then the field label held by the
                    // mapping entry stored under key. Callers pass their current TagObjectName as
                    // key, and that entry must be a DataMapInfo for the cast to succeed. The
                    // exception ends the row loop, and the import's handler rolls back every row.
                    string errMsg = tempValue.ToString() + "未找到对应的数据";
                    throw new Exception(errMsg + "\n" + ((DataMapInfo)sd[key]).TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                }
            }
        }

        #endregion

        #region 客户
        /// <summary>
        ///  导入Excel客户数据
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="dt"></param>
        /// <param name="fieldMap"></param>
        /// <param name="successButHaveErrMsg"></param>
        /// <returns></returns>
        public int InsertCustomerDt(ImportCustomerSettingInfo setting, DataTable dt, List<CustomerMapInfo> fieldMap, out string successButHaveErrMsg)
        {
            // Imports customer rows from dt, with at most one contact per row. Each row's mapped
            // cells fill ModCommand for the customer and LinkCommand for the contact. The customer
            // procedure runs when the row counts as a new customer, and the contact procedure runs
            // whenever the row has a contact name, attaching it to the most recently inserted
            // customer. The method returns the number of customer inserts that the procedure did
            // not reject. Rejections reported through ErrorCode -1 or -2 are collected as messages
            // instead of stopping the import.
            StringBuilder sbErrMsg = new StringBuilder(512);
            // hashtb indexes the mapping for the cell readers and for GetCoParmID's error label.
            // It is built before the try, so a failure here leaves without the logging below.
            Hashtable hashtb = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);
            try
            {
                // Every new customer gets this department, with range 0; chvDepartmentRange is
                // never changed in this method.
                string department = setting.BelongToDepartment;
                // ret receives the customer procedure's ErrorCode after each insert and selects
                // the message or the count increment.
                int chvDepartmentRange = 0, ret = 0;
                // tempValue is reused for every cell and may be replaced by a default, such as an
                // empty string, before it is written.
                object tempValue = null;
                string strStyle = setting.Style;
                // Counts rows whose customer insert returned an ErrorCode other than -1 and -2.
                int InsertCount = 0;

                // Mode 0 groups rows: consecutive rows that repeat the last customer's serial or
                // name add further contacts instead of new customers. Mode 1 lets each row with a
                // serial and name insert its own customer. Any ExcelFormat other than the two
                // values checked leaves the mode at 0.
                int szExcelFormat = 0;//默认带单位
                if (setting.ExcelFormat == ExcelFormatType.带单位)
                    szExcelFormat = 0;
                if (setting.ExcelFormat == ExcelFormatType.不带单位)
                    szExcelFormat = 1;

                #region 0.创建参数
                // Lookup command shared by every GetCoParmID call in the loop. The fourth argument
                // of these AddInParameter calls is the parameter's initial value, not a size;
                // GetCoParmID overwrites type, style and value before each execution.
                DbCommand Classificationcmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForInterunitOnline");
                DbInstance.AddInParameter(Classificationcmd, "@CoType", DbType.String, 30);
                DbInstance.AddInParameter(Classificationcmd, "@CoTemoletStyleID", DbType.String, 30);
                DbInstance.AddInParameter(Classificationcmd, "@CoTypeValue", DbType.String, 500);
                DbInstance.AddInParameter(Classificationcmd, "@IsAutoAdd", DbType.Int32);

                // Customer insert command, built once and reused for every row. Parameters created
                // with a value keep that default for the whole import unless a mapped tag writes
                // them.
                DbCommand ModCommand = DbInstance.GetStoredProcCommand("spCRM_InterunitAddForImportOnline");
                DbInstance.AddInParameter(ModCommand, "chvSerialNumber", DbType.String);
                DbInstance.AddInParameter(ModCommand, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvName", DbType.String);
                DbInstance.AddInParameter(ModCommand, "chvTelephone", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvFax", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvEmail", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvDescription", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvStyle", DbType.String, strStyle);
                // The four classification IDs start without a value and are filled only by the
                // lookups for the mapped classification tags.
                DbInstance.AddInParameter(ModCommand, "intClassification1", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "intClassification2", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "intClassification3", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "intClassification4", DbType.Int32);
                // Classification5 and the four numeric fields are fixed at 0; no tag in the loop
                // writes them.
                DbInstance.AddInParameter(ModCommand, "intClassification5", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "numDbl1", DbType.Decimal, 0);
                DbInstance.AddInParameter(ModCommand, "numDbl2", DbType.Decimal, 0);
                DbInstance.AddInParameter(ModCommand, "numDbl3", DbType.Decimal, 0);
                DbInstance.AddInParameter(ModCommand, "numDbl4", DbType.Decimal, 0);
                // chvField1 to chvField35 default to empty strings. TAG_INTERUNIT_FIELD1 to FIELD6
                // fill the first six, and 扩展资料1 to 扩展资料29 fill chvField7 to chvField35.
                DbInstance.AddInParameter(ModCommand, "chvField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField4", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField5", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField6", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField7", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField8", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField9", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField10", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField11", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField12", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField13", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField14", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField15", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField16", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField17", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField18", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField19", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField20", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField21", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField22", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField23", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField24", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField25", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField26", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField27", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField28", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField29", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField30", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField31", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField32", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField33", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField34", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField35", DbType.String, string.Empty);
                // Filled only by TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION, as plain text.
                DbInstance.AddInParameter(ModCommand, "chvClassification4Name_DESCRIPTION", DbType.String, string.Empty);
                // Primary department from the settings; the four extra department slots stay empty
                // with range 0 for every row.
                DbInstance.AddInParameter(ModCommand, "chvDepartment", DbType.String, department);
                DbInstance.AddInParameter(ModCommand, "intDepartmentRange", DbType.Int32, chvDepartmentRange);
                DbInstance.AddInParameter(ModCommand, "chvDepartment1", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "intDepartment1Range", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "chvDepartment2", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "intDepartment2Range", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "chvDepartment3", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "intDepartment3Range", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "chvDepartment4", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "intDepartment4Range", DbType.Int32, 0);

                DbInstance.AddInParameter(ModCommand, "chvInterunitExpField1", DbType.String, string.Empty); //intclassification6,CRM_InterunitClassification6
                DbInstance.AddInParameter(ModCommand, "chvInterunitExpField2", DbType.String, string.Empty); //intclassification7,CRM_InterunitClassification7
                DbInstance.AddInParameter(ModCommand, "chvInterunitExpField3", DbType.String, string.Empty); //intclassification8,CRM_InterunitClassification8

                // No tag writes the modifier, so it stays empty for every row.
                DbInstance.AddInParameter(ModCommand, "chvModifyer", DbType.String, string.Empty);

                #region 是否自动产生客户编码
                // With auto-created codes, the procedure receives 1 here, and the loop accepts a
                // blank serial cell even when the column is required.
                if (setting.AutoCreateInterunitCode)//客户编码是否自动生成
                {
                    DbInstance.AddInParameter(ModCommand, "intAutoCreateCode", DbType.Int32, 1);
                }
                else
                {
                    DbInstance.AddInParameter(ModCommand, "intAutoCreateCode", DbType.Int32, 0);
                }
                #endregion

                // Both flags are fixed at 0 and no tag changes them. The loop learns of collisions
                // only through ErrorCode, where -1 and -2 select the CustomerSNExists and
                // CustomerExists messages.
                DbInstance.AddInParameter(ModCommand, "IsAllowSamSn", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "IsAllowSamName", DbType.Int32, 0);
                // Outputs read after each insert: chvTypeID becomes the parent ID for later
                // contacts, ErrorCode selects the outcome, and chrErrMsg carries the procedure's
                // text.
                DbInstance.AddOutParameter(ModCommand, "chvTypeID", DbType.String, 30);
                DbInstance.AddOutParameter(ModCommand, "ErrorCode", DbType.Int32, 0);
                DbInstance.AddOutParameter(ModCommand, "chrErrMsg", DbType.String, 200);

                //插入联系人
                DbCommand LinkCommand = DbInstance.GetStoredProcCommand("spCRM_LinkManAddForImportOnline");
                // Contact insert command. chvInterunitTypeID and chvCreatorTypeID are set just
                // before execution from the last customer insert; the rest come from the LTAG_ and
                // L扩展资料 tags.
                DbInstance.AddInParameter(LinkCommand, "chvInterunitTypeID", DbType.String);
                DbInstance.AddInParameter(LinkCommand, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvName", DbType.String);
                DbInstance.AddInParameter(LinkCommand, "chvSex", DbType.String);
                // Birthday defaults to 1900-1-1. LTAG_LINKMAN_BIRTHDAY also falls back to this
                // date for empty or unreadable cells.
                DbInstance.AddInParameter(LinkCommand, "dtmBirthday", DbType.Date, "1900-1-1");
                DbInstance.AddInParameter(LinkCommand, "chvJob", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvDepartmentTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvDepartment", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvOfficePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvFax", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvOfficeEMail", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvPersonEMail", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvMailAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvPostalCode", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvHomePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvCall", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvMobilePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvDescription", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvMimiPhone", DbType.String, string.Empty);
                // Imported contacts are added with the default-contact flag at 0; no tag sets it.
                DbInstance.AddInParameter(LinkCommand, "chvDefaultLinkMan", DbType.Int32, 0);
                DbInstance.AddInParameter(LinkCommand, "QQNum", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "Instrist", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "Hometown", DbType.String, string.Empty);
                //联系人相关者名称分类
                DbInstance.AddInParameter(LinkCommand, "intCLASSIFICATION1", DbType.Int32);
                // The contact's chvField1 to chvField20 default to empty. Only L扩展资料1 to L扩展资料10
                // write them, so chvField11 to chvField20 stay empty.
                DbInstance.AddInParameter(LinkCommand, "chvField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField4", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField5", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField6", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField7", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField8", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField9", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField10", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField11", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField12", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField13", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField14", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField15", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField16", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField17", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField18", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField19", DbType.String, string.Empty);
                DbInstance.AddInParameter(LinkCommand, "chvField20", DbType.String, string.Empty);
                DbInstance.AddOutParameter(LinkCommand, "chvTypeID", DbType.String, 30);
                #endregion

                #region 1.查询数据是否有重复判断
                // chvCreatorTypeID holds the creator of the last customer insert and is reused for
                // the row's contact; it stays empty until the first insert.
                string chvCreatorTypeID = "";
                // SerialNumbervalue and CustomerNumvalue remember the serial and name of the last
                // row that ran the customer insert. They start empty, and the mode-1 not-null
                // checks below depend on that.
                string SerialNumbervalue = string.Empty, CustomerNumvalue = string.Empty;
                // The current row's serial and name as written to ModCommand. They are declared
                // outside the loop, so a row whose mapping lacks those tags keeps the previous
                // row's values.
                string RowSerialNumbervalue = string.Empty, RowCustomerNamevalue = string.Empty;
                // TypeID returned by the last customer insert; contacts on later rows that do not
                // insert a customer are attached to it.
                string chvInterunitTypeID = string.Empty;
                #endregion

                #region 4.循环导入数据
                // One connection and transaction cover the whole sheet. Rows are written through
                // tran, and nothing is committed until the loop ends, so any exception undoes
                // every earlier row.
                DbConnection conn = DbInstance.CreateConnection();
                // Opened outside the inner try, so a failure to connect reaches the outer
                // DbException clause without a rollback attempt.
                conn.Open();
                DbTransaction tran = conn.BeginTransaction();
                try
                {
                    // Rows are processed in sheet order. Mode 0 depends on this order, because a
                    // customer's extra contacts must follow it directly.
                    foreach (DataRow dr in dt.Rows)
                    {
                        #region 删除重复点判断
                        //客户编码
                        string SzSerialNumbervalue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_INTERUNIT_SERIALNUMBER", dr);
                        // Serial and name are read before the mapping loop only to decide whether
                        // the row is processed at all.
                        string SzCustomerNumvalue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_INTERUNIT_NAME", dr);
                        #endregion

                        #region 模板集中导入客户;
                        // In mode 0, a row with blank serial and blank name is skipped entirely,
                        // contact data included. In mode 1, every row is processed, and the insert
                        // conditions after the mapping loop decide what happens.
                        if (szExcelFormat != 0 || !string.IsNullOrWhiteSpace(SzSerialNumbervalue) || !string.IsNullOrWhiteSpace(SzCustomerNumvalue))
                        {
                            // Set by a non-empty contact name; only then does the contact
                            // procedure run for this row.
                            bool haveLinkManData = false;
                            // Walks the mapping rather than the sheet columns, so a column without
                            // a mapping entry is never read.
                            foreach (CustomerMapInfo tempMapInfo in fieldMap)
                            {
                                string TagObjectName = tempMapInfo.TagObjectName;
                                // The cell is found through hashtb by tag name; the switch below
                                // then validates it and routes it to a parameter.
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, TagObjectName, dr);

                                // Tags without a case are read and then ignored. Customer tags
                                // write ModCommand, and LTAG and L扩展资料 tags write LinkCommand.
                                switch (TagObjectName)
                                {
                                    // Customer serial number. Its value also feeds the insert
                                    // decision through RowSerialNumbervalue.
                                    case "TAG_INTERUNIT_SERIALNUMBER":
                                        {
                                            // isAllowNull 0 marks a required column.
                                            if (Convert.ToInt32(tempMapInfo.isAllowNull) == 0)
                                            {
                                                // A blank required serial is tolerated when codes
                                                // are auto-created, and the blank value is sent.
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) && !setting.AutoCreateInterunitCode)//客户编码是否自动生成
                                                {
                                                    // Mode 0 always rejects the blank serial. Mode 1
                                                    // rejects it only before the first customer insert;
                                                    // after that, such a row inserts no customer,
                                                    // because its serial is empty, and its contact joins
                                                    // the previous customer. Example: row 1 has serial
                                                    // C01 and name Acme, and row 2 has only a contact
                                                    // name; row 2 adds a contact to Acme.
                                                    if (szExcelFormat == 0 || SerialNumbervalue == string.Empty)
                                                    {
                                                        throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Optional blanks are normalized to an empty string
                                                // before being sent.
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvSerialNumber", tempValue);
                                            // Kept for the insert decision after the mapping loop,
                                            // where it is compared with the last inserted serial
                                            // in mode 0 or tested for emptiness in mode 1.
                                            RowSerialNumbervalue = tempValue.ToString();
                                            break;
                                        }

                                    // Customer name. It drives the mode-0 new-customer test and,
                                    // with auto-created codes, is the only key that decides an
                                    // insert.
                                    case "TAG_INTERUNIT_NAME":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                {
                                                    // Same rule as the serial: mode 0 rejects a blank
                                                    // required name, and mode 1 rejects one only until a
                                                    // customer has been inserted.
                                                    if (szExcelFormat == 0 || CustomerNumvalue == string.Empty)
                                                    {
                                                        throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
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
                                            DbInstance.SetParameterValue(ModCommand, "chvName", tempValue);
                                            RowCustomerNamevalue = tempValue.ToString();
                                            break;
                                        }

                                    // Most customer fields from here on follow one pattern. A
                                    // required column rejects a blank cell and aborts the whole
                                    // import, an optional one turns a blank into an empty string,
                                    // and the value goes to its fixed parameter.
                                    case "TAG_INTERUNIT_TELEPHONE":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvTelephone", tempValue);
                                            break;
                                        }
                                    // Fax follows the required/optional pattern into chvFax.
                                    case "TAG_INTERUNIT_FAX":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvFax", tempValue);
                                            break;
                                        }
                                    // Email follows the same pattern into chvEmail; its format is
                                    // not checked.
                                    case "TAG_INTERUNIT_EMAIL":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvEmail", tempValue);
                                            break;
                                        }
                                    // Description follows the same pattern into chvDescription.
                                    case "TAG_INTERUNIT_DESCRIPTION":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvDescription", tempValue);
                                            break;
                                        }
                                    // Classification IDs come from GetCoParmID. A name not found
                                    // becomes -1 when the Classification1 auto-add flag is on;
                                    // otherwise the lookup throws and the whole import rolls back.
                                    case "TAG_INTERUNIT_CLASSIFICATION1":
                                        {
                                            int intclassification1;
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification1", out intclassification1);
                                            DbInstance.SetParameterValue(ModCommand, "intclassification1", intclassification1);
                                            break;
                                        }
                                    // Same lookup with code intclassification2 and the
                                    // Classification2 flag.
                                    case "TAG_INTERUNIT_CLASSIFICATION2":
                                        {
                                            int intclassification2;
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification2", out intclassification2);
                                            DbInstance.SetParameterValue(ModCommand, "intclassification2", intclassification2);
                                            break;
                                        }
                                    // Same lookup with code intclassification3 and the
                                    // Classification3 flag.
                                    case "TAG_INTERUNIT_CLASSIFICATION3":
                                        {
                                            int intclassification3;
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification3", out intclassification3);
                                            DbInstance.SetParameterValue(ModCommand, "intclassification3", intclassification3);
                                            break;
                                        }
                                    // Same lookup with code intclassification4 and the
                                    // Classification4 flag.
                                    case "TAG_INTERUNIT_CLASSIFICATION4":
                                        {
                                            int intclassification4;
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification4", out intclassification4);
                                            DbInstance.SetParameterValue(ModCommand, "intclassification4", intclassification4);
                                            break;
                                        }
                                    // Description text for classification 4, stored as text rather
                                    // than looked up.
                                    case "TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvClassification4Name_DESCRIPTION", tempValue);
                                            break;
                                        }
                                    // The extension lookup runs only when Classification6 is on.
                                    // Because the same flag is the auto-add flag, a name that is
                                    // not found then returns -1 instead of throwing. With the flag
                                    // off, the field is set to an empty string and the cell is
                                    // ignored; for example, the cell Gold sends "".
                                    case "TAG_INTERUNIT_EXPANFIELD1":
                                        {
                                            int intclassification6;
                                            if (setting.Classification6)
                                            {
                                                GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification6", out intclassification6);
                                                // The integer ID is written into
                                                // chvInterunitExpField1, a parameter declared as a
                                                // string.
                                                DbInstance.SetParameterValue(ModCommand, "chvInterunitExpField1", intclassification6);
                                            }
                                            else
                                            {
                                                DbInstance.SetParameterValue(ModCommand, "chvInterunitExpField1", "");
                                            }
                                            break;
                                        }
                                    // Extension 2 mirrors extension 1, using intclassification7
                                    // and the Classification7 flag.
                                    case "TAG_INTERUNIT_EXPANFIELD2":
                                        {
                                            int intclassification7;
                                            if (setting.Classification7)
                                            {
                                                GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification7", out intclassification7);
                                                DbInstance.SetParameterValue(ModCommand, "chvInterunitExpField2", intclassification7);
                                            }
                                            else
                                            {
                                                DbInstance.SetParameterValue(ModCommand, "chvInterunitExpField2", "");
                                            }
                                            break;
                                        }
                                    // Extension 3 mirrors extension 1, using intclassification8
                                    // and the Classification8 flag.
                                    case "TAG_INTERUNIT_EXPANFIELD3":
                                        {
                                            int intclassification8;
                                            if (setting.Classification8)
                                            {
                                                GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intclassification8", out intclassification8);
                                                DbInstance.SetParameterValue(ModCommand, "chvInterunitExpField3", intclassification8);
                                            }
                                            else
                                            {
                                                DbInstance.SetParameterValue(ModCommand, "chvInterunitExpField3", "");
                                            }
                                            break;
                                        }
                                    // TAG_INTERUNIT_FIELD1 to FIELD6 map one-to-one onto chvField1
                                    // to chvField6.
                                    case "TAG_INTERUNIT_FIELD1":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField1", tempValue);
                                            break;
                                        }
                                    // Field 2 goes to chvField2 under the required/optional rule.
                                    case "TAG_INTERUNIT_FIELD2":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField2", tempValue);
                                            break;
                                        }
                                    // Field 3 goes to chvField3.
                                    case "TAG_INTERUNIT_FIELD3":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField3", tempValue);
                                            break;
                                        }
                                    // Field 4 goes to chvField4.
                                    case "TAG_INTERUNIT_FIELD4":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField4", tempValue);
                                            break;
                                        }
                                    // Field 5 goes to chvField5.
                                    case "TAG_INTERUNIT_FIELD5":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField5", tempValue);
                                            break;
                                        }
                                    // Field 6 goes to chvField6, the last slot before the
                                    // extension tags begin.
                                    case "TAG_INTERUNIT_FIELD6":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField6", tempValue);
                                            break;
                                        }
                                    // Extension tags shift by six: 扩展资料N writes chvFieldN+6, so
                                    // 扩展资料1 lands in chvField7 and 扩展资料29 in chvField35.
                                    case "扩展资料1":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField7", tempValue);
                                            break;
                                        }
                                    // 扩展资料2 goes to chvField8, keeping the offset of six.
                                    case "扩展资料2":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField8", tempValue);
                                            break;
                                        }
                                    // 扩展资料3 goes to chvField9.
                                    case "扩展资料3":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField9", tempValue);
                                            break;
                                        }
                                    // 扩展资料4 goes to chvField10.
                                    case "扩展资料4":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField10", tempValue);
                                            break;
                                        }
                                    // 扩展资料5 goes to chvField11.
                                    case "扩展资料5":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField11", tempValue);
                                            break;
                                        }
                                    // 扩展资料6 goes to chvField12.
                                    case "扩展资料6":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField12", tempValue);
                                            break;
                                        }
                                    // 扩展资料7 goes to chvField13.
                                    case "扩展资料7":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField13", tempValue);
                                            break;
                                        }
                                    // 扩展资料8 goes to chvField14.
                                    case "扩展资料8":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField14", tempValue);
                                            break;
                                        }
                                    // 扩展资料9 goes to chvField15.
                                    case "扩展资料9":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField15", tempValue);
                                            break;
                                        }
                                    // 扩展资料10 goes to chvField16 (10 + 6).
                                    case "扩展资料10":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField16", tempValue);
                                            break;
                                        }
                                    // 扩展资料11 goes to chvField17.
                                    case "扩展资料11":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField17", tempValue);
                                            break;
                                        }
                                    // 扩展资料12 goes to chvField18.
                                    case "扩展资料12":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField18", tempValue);
                                            break;
                                        }
                                    // 扩展资料13 goes to chvField19.
                                    case "扩展资料13":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField19", tempValue);
                                            break;
                                        }
                                    // 扩展资料14 goes to chvField20.
                                    case "扩展资料14":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField20", tempValue);
                                            break;
                                        }
                                    // 扩展资料15 goes to chvField21.
                                    case "扩展资料15":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField21", tempValue);
                                            break;
                                        }
                                    // 扩展资料16 goes to chvField22.
                                    case "扩展资料16":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField22", tempValue);
                                            break;
                                        }
                                    // 扩展资料17 goes to chvField23.
                                    case "扩展资料17":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField23", tempValue);
                                            break;
                                        }
                                    // 扩展资料18 goes to chvField24.
                                    case "扩展资料18":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField24", tempValue);
                                            break;
                                        }
                                    // 扩展资料19 goes to chvField25.
                                    case "扩展资料19":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField25", tempValue);
                                            break;
                                        }
                                    // 扩展资料20 goes to chvField26.
                                    case "扩展资料20":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField26", tempValue);
                                            break;
                                        }
                                    // 扩展资料21 goes to chvField27.
                                    case "扩展资料21":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField27", tempValue);
                                            break;
                                        }
                                    // 扩展资料22 goes to chvField28.
                                    case "扩展资料22":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField28", tempValue);
                                            break;
                                        }
                                    // 扩展资料23 goes to chvField29.
                                    case "扩展资料23":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField29", tempValue);
                                            break;
                                        }
                                    // 扩展资料24 goes to chvField30.
                                    case "扩展资料24":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField30", tempValue);
                                            break;
                                        }
                                    // 扩展资料25 goes to chvField31.
                                    case "扩展资料25":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField31", tempValue);
                                            break;
                                        }
                                    // 扩展资料26 goes to chvField32.
                                    case "扩展资料26":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField32", tempValue);
                                            break;
                                        }
                                    // 扩展资料27 goes to chvField33.
                                    case "扩展资料27":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField33", tempValue);
                                            break;
                                        }
                                    // 扩展资料28 goes to chvField34.
                                    case "扩展资料28":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField34", tempValue);
                                            break;
                                        }
                                    // 扩展资料29 goes to chvField35, the last customer field
                                    // parameter; a 扩展资料30 tag would have no case.
                                    case "扩展资料29":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField35", tempValue);
                                            break;
                                        }
                                    // Contact tags ignore isAllowNull except the L扩展资料 ones, and a
                                    // blank becomes an empty string. The contact name alone
                                    // decides whether a contact is inserted for this row.
                                    case "LTAG_LINKMAN_NAME":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            // After normalization, an empty cell equals
                                            // string.Empty, so only a real name sets the flag.
                                            if (tempValue.ToString() != string.Empty)
                                            {
                                                haveLinkManData = true;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvName", tempValue);
                                            break;
                                        }
                                    // Sex defaults to Male when blank. The values 男 and 女 become
                                    // Male and FeMale, with that capitalization; any other text,
                                    // such as F, is passed on unchanged.
                                    case "LTAG_LINKMAN_SEX":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = "Male";
                                            else
                                            {
                                                if (tempValue.ToString() == "男")
                                                    tempValue = "Male";
                                                else if (tempValue.ToString() == "女")
                                                    tempValue = "FeMale";
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvSex", tempValue);
                                            break;
                                        }
                                    // A blank or unparsable birthday becomes 1900-1-1; a parsable
                                    // one is kept. For example, 1985-03-07 is sent as that date.
                                    case "LTAG_LINKMAN_BIRTHDAY":
                                        {
                                            DateTime birthday;
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = Convert.ToDateTime("1900-1-1");
                                            else
                                            {
                                                // TryParse only tests the text; Convert.ToDateTime
                                                // then repeats the conversion with the same
                                                // current-culture rules, so it cannot fail on text
                                                // that passed the test.
                                                if (DateTime.TryParse(tempValue.ToString(), out birthday))
                                                    tempValue = Convert.ToDateTime(tempValue);
                                                else
                                                    tempValue = Convert.ToDateTime("1900-1-1");
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "dtmBirthday", tempValue);
                                            break;
                                        }
                                    // Department, job and the phone, mail and address fields below
                                    // are optional text: a blank becomes empty, and nothing is
                                    // validated.
                                    case "LTAG_LINKMAN_DEPARTMENT":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvDepartment", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_JOB":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvJob", tempValue);
                                            break;
                                        }
                                    // Office phone is optional text like the fields around it.
                                    case "LTAG_LINKMAN_OFFICEPHONE":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvOfficePhone", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_FAX":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvFax", tempValue);
                                            break;
                                        }
                                    // Mobile phone is optional text; it is neither validated nor
                                    // required.
                                    case "LTAG_LINKMAN_MOBILEPHONE":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvMobilePhone", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_CALL":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvCall", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_HOMEPHONE":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvHomePhone", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_MIMIPHONE":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvMimiPhone", tempValue);
                                            break;
                                        }
                                    // Office and personal email are stored as given, with blanks
                                    // made empty.
                                    case "LTAG_LINKMAN_OFFICEEMAIL":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvOfficeEMail", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_PERSONEMAIL":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvPersonEMail", tempValue);
                                            break;
                                        }
                                    // Mail address, postal code and address are optional text.
                                    case "LTAG_LINKMAN_MAILADDRESS":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvMailAddress", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_POSTALCODE":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvPostalCode", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_ADDRESS":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvAddress", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_DESCRIPTION":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "chvDescription", tempValue);
                                            break;
                                        }
                                    // The contact classification resolves through GetCoParmID with
                                    // intLinkManClassification1. That lookup reads
                                    // CRM_LinkManClassification1 by name and uses the
                                    // Classification1 auto-add flag.
                                    case "LTAG_LINKMAN_CLASSIFICATION1":
                                        {
                                            int intLinkManClassification1;
                                            GetCoParmID(setting, tran, Classificationcmd, tempValue, hashtb, TagObjectName, "intLinkManClassification1", out intLinkManClassification1);
                                            DbInstance.SetParameterValue(LinkCommand, "intCLASSIFICATION1", intLinkManClassification1);
                                            break;
                                        }
                                    // QQ number, interest and hometown are optional text like the
                                    // other contact fields.
                                    case "LTAG_LINKMAN_QQ":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "QQNum", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_INTEREST":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "Instrist", tempValue);
                                            break;
                                        }
                                    case "LTAG_LINKMAN_HOMETOWN":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            DbInstance.SetParameterValue(LinkCommand, "Hometown", tempValue);
                                            break;
                                        }
                                    // Contact extension tags carry the L prefix added by
                                    // SelectLinkmanMapData. Unlike the other contact tags they
                                    // honour isAllowNull, and L扩展资料N writes chvFieldN without an
                                    // offset.
                                    case "L扩展资料1":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField1", tempValue);
                                            break;
                                        }
                                    // L扩展资料2 goes to the contact's chvField2.
                                    case "L扩展资料2":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField2", tempValue);
                                            break;
                                        }
                                    // L扩展资料3 goes to chvField3.
                                    case "L扩展资料3":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField3", tempValue);
                                            break;
                                        }
                                    // L扩展资料4 goes to chvField4.
                                    case "L扩展资料4":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField4", tempValue);
                                            break;
                                        }
                                    // L扩展资料5 goes to chvField5.
                                    case "L扩展资料5":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField5", tempValue);
                                            break;
                                        }
                                    // L扩展资料6 goes to chvField6.
                                    case "L扩展资料6":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField6", tempValue);
                                            break;
                                        }
                                    // L扩展资料7 goes to chvField7.
                                    case "L扩展资料7":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField7", tempValue);
                                            break;
                                        }
                                    // L扩展资料8 goes to chvField8.
                                    case "L扩展资料8":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField8", tempValue);
                                            break;
                                        }
                                    // L扩展资料9 goes to chvField9.
                                    case "L扩展资料9":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField9", tempValue);
                                            break;
                                        }
                                    // L扩展资料10 goes to chvField10, the last contact field written
                                    // by any tag.
                                    case "L扩展资料10":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(LinkCommand, "chvField10", tempValue);
                                            break;
                                        }
                                }
                            }

                            // Whether the customer procedure runs depends on the format mode
                            // chosen before the loop.
                            switch (szExcelFormat)
                            {
                                case 0:
                                    {
                                        // Mode 0 inserts when the row starts a new customer. With
                                        // manual codes, both serial and name must differ from the
                                        // last inserted customer's; with auto codes, only the name
                                        // must differ. Example: rows (C01, Acme), (C01, Acme),
                                        // (C02, Beta) insert Acme once and Beta once, and the
                                        // second row only adds its contact to Acme.
                                        if ((SerialNumbervalue != RowSerialNumbervalue && CustomerNumvalue != RowCustomerNamevalue && !setting.AutoCreateInterunitCode) || (setting.AutoCreateInterunitCode && CustomerNumvalue != RowCustomerNamevalue))
                                        {
                                            // The creator comes from the settings and is
                                            // remembered for this row's contact.
                                            chvCreatorTypeID = setting.Creator;
                                            DbInstance.SetParameterValue(ModCommand, "chvCreatorTypeID", chvCreatorTypeID);
                                            // Runs inside the import transaction; a database error
                                            // here aborts the loop and rolls back the whole sheet.
                                            DbInstance.ExecuteNonQuery(ModCommand, tran);
                                            // Recorded before ErrorCode is checked, so a rejected
                                            // customer still counts as the last one when mode 0
                                            // groups the following rows.
                                            SerialNumbervalue = RowSerialNumbervalue;
                                            CustomerNumvalue = RowCustomerNamevalue;
                                            // The returned TypeID becomes the parent of every
                                            // contact until the next customer insert.
                                            chvInterunitTypeID = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chvTypeID"));
                                            ret = Convert.ToInt32(DbInstance.GetParameterValue(ModCommand, "ErrorCode"));
                                            string szErrMsg = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chrErrMsg"));

                                            //重复客户编码出错处理
                                            switch (ret)
                                            {
                                                // ErrorCode -1 records a message naming the customer
                                                // and serial, and the loop continues with the next
                                                // row; the row is not counted.
                                                case -1:
                                                    {
                                                        sbErrMsg.AppendLine(Resources.UILang.OnlineImport.CustomerSNExists(CustomerNumvalue, SerialNumbervalue));
                                                        break;
                                                    }

                                                // ErrorCode -2 records a name-based message and
                                                // likewise continues.
                                                case -2:
                                                    {
                                                        sbErrMsg.AppendLine(Resources.UILang.OnlineImport.CustomerExists(CustomerNumvalue));
                                                        break;
                                                    }

                                                // Any other code, 0 or otherwise, counts as a
                                                // successful insert.
                                                default:
                                                    {
                                                        InsertCount++;
                                                        break;
                                                    }
                                            }
                                        }
                                        break;
                                    }
                                case 1:
                                    {
                                        // Mode 1 inserts every row that has both a serial and a
                                        // name, or just a name when codes are auto-created. There
                                        // is no comparison with the previous row, so a repeated
                                        // customer reaches the procedure again.
                                        if ((RowSerialNumbervalue != string.Empty && RowCustomerNamevalue != string.Empty && !setting.AutoCreateInterunitCode) || (setting.AutoCreateInterunitCode && RowCustomerNamevalue != string.Empty))
                                        {
                                            chvCreatorTypeID = setting.Creator;
                                            DbInstance.SetParameterValue(ModCommand, "chvCreatorTypeID", chvCreatorTypeID);
                                            DbInstance.ExecuteNonQuery(ModCommand, tran);
                                            // Kept so that mode 1's not-null checks know a
                                            // customer has already been inserted.
                                            SerialNumbervalue = RowSerialNumbervalue;
                                            CustomerNumvalue = RowCustomerNamevalue;
                                            // As in mode 0, the returned TypeID parents the
                                            // contacts of this row and of following rows that
                                            // insert no customer.
                                            chvInterunitTypeID = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chvTypeID"));
                                            ret = Convert.ToInt32(DbInstance.GetParameterValue(ModCommand, "ErrorCode"));
                                            string szErrMsg = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chrErrMsg"));
                                            //重复客户编码出错处理
                                            switch (ret)
                                            {
                                                case -1:
                                                    {
                                                        sbErrMsg.AppendLine(Resources.UILang.OnlineImport.CustomerSNExists(CustomerNumvalue, SerialNumbervalue));
                                                        break;
                                                    }

                                                case -2:
                                                    {
                                                        sbErrMsg.AppendLine(Resources.UILang.OnlineImport.CustomerExists(CustomerNumvalue));
                                                        break;
                                                    }
                                                default:
                                                    {
                                                        InsertCount++;
                                                        break;
                                                    }
                                            }
                                        }
                                        break;
                                    }
                            }
                            //联系人的东西
                            if (haveLinkManData)
                            {
                                // The contact takes the creator and parent TypeID of the most
                                // recent customer insert, which may belong to an earlier row;
                                // before any insert, both are empty strings.
                                DbInstance.SetParameterValue(LinkCommand, "chvCreatorTypeID", chvCreatorTypeID);
                                DbInstance.SetParameterValue(LinkCommand, "chvInterunitTypeID", chvInterunitTypeID);
                                // Runs inside the same transaction, so any exception it raises
                                // rolls back the sheet.
                                DbInstance.ExecuteNonQuery(LinkCommand, tran);
                            }
                        }
                        #endregion
                    }
                    // The commit happens only after every row was either inserted or rejected
                    // through ErrorCode.
                    tran.Commit();
                    // Rejection messages are returned even though the call succeeds.
                    successButHaveErrMsg = sbErrMsg.ToString();
                    return InsertCount;
                }
                catch (Exception ex)
                {
                    // Validation exceptions thrown in the loop land here as well, so a single bad
                    // cell undoes every row of the sheet.
                    tran.Rollback();
                    Logger.Write(ex);
                    // The cause's message is appended to the import error text; the full exception
                    // is logged just above.
                    throw new BusinessException(Resources.UILang.OnlineImport.CUSTOMER_LINKMAN_ERROR + ex.Message);
                }
                finally
                {
                    // The connection closes whether the import commits or rolls back.
                    conn.Close();
                }
                #endregion
            }
            catch (CrmCustomException)
            {
                // The BusinessException raised by the inner handler arrives in these clauses and
                // is sorted by type like any other exception.
                throw;
            }
            catch (DbException exdb)
            {
                // An unwrapped DbException here comes from outside the inner try, such as opening
                // the connection or beginning the transaction.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 产品
        /// <summary>
        /// 导入EXCEL产品数据
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="dt"></param>
        /// <param name="fieldMap"></param>
        /// <param name="successButHaveErrMsg"></param>
        /// <returns></returns>
        public int InsertCommodityDt(ImportCommoditySettingInfo setting, DataTable dt, List<CommodityMapInfo> fieldMap, out string successButHaveErrMsg)
        {
            // Imports product rows through spCRM_CommodityAddForImportOnline in one transaction.
            // Each non-blank row fills ModCommand from the mapped cells, resolves its three
            // classifications with GetCommodityStyle and runs the insert. The row is counted
            // unless ErrorCode is -1, in which case its message is collected instead. Unlike the
            // customer import, every processed row runs the insert; there is no grouping and no
            // contact.
            try
            {
                // Collects per-product failure messages, returned to the caller as
                // successButHaveErrMsg.
                StringBuilder sbErrMsg = new StringBuilder(512);
                Hashtable hashtb = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);

                string department = setting.BelongToDepartment;

                int chvDepartmentRange = 0; // 归属部门的范围
                object tempValue = null;
                string strStyle = setting.Style;
                int ret = 0;
                int InsertCount = 0;

                // Holds the latest product name for the -1 message. It is not reset per row, so a
                // row that has no name mapping reports the previous name.
                string szName = string.Empty;

                // Procedure error text appended to the -1 message.
                string sqlerr = "";
                department = setting.BelongToDepartment;

                // The range starts at 0. ProductOther sets it to 1 and, because it is checked
                // second, wins when both flags are on.
                if (setting.ProductSelf)
                    chvDepartmentRange = 0;

                if (setting.ProductOther)
                    chvDepartmentRange = 1;

                #region 0.创建参数
                // Product insert command, built once and reused; unmapped parameters keep the
                // defaults given here for every row.
                DbCommand ModCommand = DbInstance.GetStoredProcCommand("spCRM_CommodityAddForImportOnline");
                DbInstance.AddInParameter(ModCommand, "chvSerialNumber", DbType.String);
                DbInstance.AddInParameter(ModCommand, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvName", DbType.String);
                DbInstance.AddInParameter(ModCommand, "chvUnit", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "numPrice", DbType.Decimal, 0);
                DbInstance.AddInParameter(ModCommand, "chvDescription", DbType.String, string.Empty);
                // Classification IDs have no default and come only from the three classification
                // tags.
                DbInstance.AddInParameter(ModCommand, "intClassification1", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "intClassification2", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "intClassification3", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "chvField1", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField2", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField3", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField5", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField4", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField6", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField7", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField8", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField9", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField10", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField11", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField12", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField13", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField14", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvField15", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvDepartment", DbType.String, department);
                DbInstance.AddInParameter(ModCommand, "intDepartmentRange", DbType.Int32, chvDepartmentRange);
                // Both order-form flags are fixed at 0; no tag writes them.
                DbInstance.AddInParameter(ModCommand, "intIsOrderFormShow", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "intIsOrderFormPriceShow", DbType.Int32, 0);

                // Auto-created product codes let a required serial cell stay blank.
                DbInstance.AddInParameter(ModCommand, "intAutoCreateCode", DbType.Int32, setting.ProductCodeAutoCreate ? 1 : 0);
                // Cost price defaults to 0 and is written only by the 成本单价 tag.
                DbInstance.AddInParameter(ModCommand, "CostsPrice", DbType.Decimal, 0);
                // The style from the settings applies to every product of the import.
                DbInstance.AddInParameter(ModCommand, "chvStyle", DbType.String, strStyle);

                // chvTypeID, ErrorCode and chrErrMsg are read back after each insert; only
                // ErrorCode decides whether the row is counted.
                DbInstance.AddOutParameter(ModCommand, "chvTypeID", DbType.String, 30);
                DbInstance.AddOutParameter(ModCommand, "ErrorCode", DbType.Int32, 0);
                DbInstance.AddOutParameter(ModCommand, "chrErrMsg", DbType.String, 200);
                #endregion

                #region 4.循环导入数据
                // As with customers, one transaction covers the whole sheet, and any exception
                // undoes every row.
                DbConnection conn = DbInstance.CreateConnection();
                conn.Open();
                DbTransaction tran = conn.BeginTransaction();
                try
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        #region 删除重复点判断

                        //分类1描述
                        string TypeClass1Value = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_COMMODITY_CLASSIFICATION1", dr);
                        //分类2描述
                        string TypeClass2Value = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_COMMODITY_CLASSIFICATION2", dr);
                        //分类3描述
                        string TypeClass3Value = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_COMMODITY_CLASSIFICATION3", dr);

                        //产品名称
                        string Sz_commodity = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_COMMODITY_NAME", dr);
                        //价格
                        string Sz_Price = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_COMMODITY_PRICE", dr);
                        //产品编码
                        string Sz_PNumber = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_COMMODITY_SERIALNUMBER", dr);

                        // A row is processed when at least one of six key cells is non-blank: the
                        // three classifications, name, price or serial. Example: a row with only a
                        // unit filled is skipped even if the unit column is mapped.
                        if (!string.IsNullOrWhiteSpace(TypeClass1Value) || !string.IsNullOrWhiteSpace(TypeClass2Value) || !string.IsNullOrWhiteSpace(TypeClass3Value)
                            || !string.IsNullOrWhiteSpace(Sz_commodity) || !string.IsNullOrWhiteSpace(Sz_Price) || !string.IsNullOrWhiteSpace(Sz_PNumber))
                        #endregion
                        {
                            // Walks the mapping entries; columns without one are never read.
                            foreach (CommodityMapInfo tempMapInfo in fieldMap)
                            {
                                string TagObjectName = tempMapInfo.TagObjectName;
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, TagObjectName, dr);

                                switch (TagObjectName)
                                {
                                    // A blank required serial is accepted only with auto-created
                                    // codes, and the blank value is then sent as is.
                                    case "TAG_COMMODITY_SERIALNUMBER":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue) && !setting.ProductCodeAutoCreate)//是否自动生成编码
                                                {
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                                }
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvSerialNumber", tempValue);
                                            break;
                                        }
                                    // The name follows the required/optional rule and is
                                    // remembered in szName for the error message.
                                    case "TAG_COMMODITY_NAME":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            szName = tempValue.ToString();
                                            DbInstance.SetParameterValue(ModCommand, "chvName", tempValue);
                                            break;
                                        }
                                    // Unit follows the required/optional rule into chvUnit.
                                    case "TAG_COMMODITY_UNIT":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvUnit", tempValue);
                                            break;
                                        }
                                    // Price never fails: a blank becomes 0 in both branches, and
                                    // text that decimal.TryParse cannot read under the current
                                    // culture also becomes 0. Example, under a culture using a dot
                                    // as the decimal separator: 12.50 sends 12.50, and N/A sends
                                    // 0.
                                    case "TAG_COMMODITY_PRICE":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = 0;
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = 0;
                                            }
                                            decimal price;
                                            if (!decimal.TryParse(tempValue.ToString(), out price))
                                                price = 0;
                                            DbInstance.SetParameterValue(ModCommand, "numPrice", price);
                                            break;
                                        }
                                    // Cost price is required or optional according to isAllowNull,
                                    // yet any non-numeric text still becomes 0.
                                    case "成本单价":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = 0;
                                            }
                                            decimal costPrice;
                                            if (!decimal.TryParse(tempValue.ToString(), out costPrice))
                                                costPrice = 0;
                                            DbInstance.SetParameterValue(ModCommand, "CostsPrice", costPrice);
                                            break;
                                        }
                                    // Description follows the required/optional rule into
                                    // chvDescription.
                                    case "TAG_COMMODITY_DESCRIPTION":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvDescription", tempValue);
                                            break;
                                        }
                                    // Classification text is limited to 20 characters, and longer
                                    // text aborts the import. Blank text is still looked up, as an
                                    // empty string. The ID comes from GetCommodityStyle with the
                                    // enum name Classification1 and the Product1 auto-add flag.
                                    case "TAG_COMMODITY_CLASSIFICATION1":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            if (tempValue.ToString().Length > 20)
                                                throw new Exception("产品类别【" + tempValue.ToString() + "】" + Resources.UILang.OnlineImport.CharOverLength);
                                            // GetCommodityStyle runs without tran, so whatever its
                                            // procedure does falls outside the import's rollback.
                                            DbInstance.SetParameterValue(ModCommand, "intClassification1", GetCommodityStyle(ClassificationType.Classification1.ToString(), tempValue.ToString(), setting.Product1));
                                            break;
                                        }
                                    // Same pattern for the second classification, with Product2 as
                                    // the auto-add flag.
                                    case "TAG_COMMODITY_CLASSIFICATION2":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            if (tempValue.ToString().Length > 20)
                                                throw new Exception("产品种类【" + tempValue.ToString() + "】" + Resources.UILang.OnlineImport.CharOverLength);
                                            DbInstance.SetParameterValue(ModCommand, "intClassification2", GetCommodityStyle(ClassificationType.Classification2.ToString(), tempValue.ToString(), setting.Product2));
                                            break;
                                        }
                                    // Same pattern for the third classification, with Product3 as
                                    // the auto-add flag.
                                    case "TAG_COMMODITY_CLASSIFICATION3":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                tempValue = string.Empty;
                                            if (tempValue.ToString().Length > 20)
                                                throw new Exception("存货方式【" + tempValue.ToString() + "】" + Resources.UILang.OnlineImport.CharOverLength);
                                            DbInstance.SetParameterValue(ModCommand, "intClassification3", GetCommodityStyle(ClassificationType.Classification3.ToString(), tempValue.ToString(), setting.Product3));
                                            break;
                                        }
                                    // Product FIELD1 to FIELD5 map one-to-one onto chvField1 to
                                    // chvField5.
                                    case "TAG_COMMODITY_FIELD1":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField1", tempValue);
                                            break;
                                        }
                                    // Field 2 goes to chvField2.
                                    case "TAG_COMMODITY_FIELD2":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField2", tempValue);
                                            break;
                                        }
                                    // Field 3 goes to chvField3.
                                    case "TAG_COMMODITY_FIELD3":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField3", tempValue);
                                            break;
                                        }
                                    // Field 4 goes to chvField4.
                                    case "TAG_COMMODITY_FIELD4":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField4", tempValue);
                                            break;
                                        }
                                    // Field 5 goes to chvField5, the last slot before the
                                    // extension tags.
                                    case "TAG_COMMODITY_FIELD5":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField5", tempValue);
                                            break;
                                        }
                                    // Product extension tags shift by five: 扩展资料N writes
                                    // chvFieldN+5, so 扩展资料10 fills chvField15. The same tag names
                                    // map six places up in the customer import.
                                    case "扩展资料1":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField6", tempValue);
                                            break;
                                        }
                                    // 扩展资料2 goes to chvField7.
                                    case "扩展资料2":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField7", tempValue);
                                            break;
                                        }
                                    // 扩展资料3 goes to chvField8.
                                    case "扩展资料3":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField8", tempValue);
                                            break;
                                        }
                                    // 扩展资料4 goes to chvField9.
                                    case "扩展资料4":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField9", tempValue);
                                            break;
                                        }
                                    // 扩展资料5 goes to chvField10.
                                    case "扩展资料5":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField10", tempValue);
                                            break;
                                        }
                                    // 扩展资料6 goes to chvField11.
                                    case "扩展资料6":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField11", tempValue);
                                            break;
                                        }
                                    // 扩展资料7 goes to chvField12.
                                    case "扩展资料7":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField12", tempValue);
                                            break;
                                        }
                                    // 扩展资料8 goes to chvField13.
                                    case "扩展资料8":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField13", tempValue);
                                            break;
                                        }
                                    // 扩展资料9 goes to chvField14.
                                    case "扩展资料9":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField14", tempValue);
                                            break;
                                        }
                                    // 扩展资料10 goes to chvField15, the last product field parameter.
                                    case "扩展资料10":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvField15", tempValue);
                                            break;
                                        }
                                }
                            }

                            // Every processed row runs the insert, with the creator taken from the
                            // settings.
                            string Creator = setting.Creator;
                            DbInstance.SetParameterValue(ModCommand, "chvCreatorTypeID", Creator);
                            // Runs inside the import transaction, so a database error rolls back
                            // all products of this call.
                            DbInstance.ExecuteNonQuery(ModCommand, tran);
                            string comString = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chvTypeID"));
                            ret = Convert.ToInt32(DbInstance.GetParameterValue(ModCommand, "ErrorCode"));
                            sqlerr = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chrErrMsg"));

                            // Only -1 is treated as a failure; every other code, including other
                            // negative values, increments the count.
                            if (ret == -1)
                            {
                                sbErrMsg.AppendLine(Resources.UILang.OnlineImport.ImportCommodityError(szName) + sqlerr);
                            }
                            else
                            {
                                InsertCount++;
                            }
                        }
                    }
                    // Commit after the last row; rows rejected with -1 are reported, not rolled
                    // back.
                    tran.Commit();
                    successButHaveErrMsg = sbErrMsg.ToString();
                    return InsertCount;
                }
                catch (Exception ex)
                {
                    // The rollback undoes every product of this call, including rows inserted
                    // before the failing one.
                    tran.Rollback();
                    Logger.Write(ex);
                    throw new BusinessException(Resources.UILang.OnlineImport.COMMODITY_ERROR + ex.Message);
                }
                finally
                {
                    conn.Close();
                }
                #endregion
            }
            catch (CrmCustomException)
            {
                // The BusinessException from the inner handler passes through these clauses by
                // type.
                throw;
            }
            catch (DbException exdb)
            {
                // An unwrapped DbException can only come from outside the inner try, such as
                // opening the connection or beginning the transaction.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 客服
        /// <summary>
        /// 导入EXCEL客服数据
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="dt"></param>
        /// <param name="fieldMap"></param>
        /// <param name="successButHaveErrMsg"></param>
        /// <returns></returns>
        public int InsertEmployeeDt(ImportEmployeeSettingInfo setting, DataTable dt, List<EmployeeMapInfo> fieldMap, out string successButHaveErrMsg)
        {
            // Imports employee rows through spCRM_CRM_EmployeeAddForImportOnline. Unlike the other
            // imports, it uses no transaction: each row commits on its own, so an exception
            // partway through leaves earlier rows in place and the caller receives only the error.
            // Codes -101 and -102, and any other negative code, are collected as messages; all
            // other codes count as inserted.
            try
            {
                StringBuilder sbErrMsg = new StringBuilder(512);
                Hashtable hashtb = DataImportManagerDALHelper.ConvertDataMapInfoToDict(fieldMap);
                string department = string.Empty;

                // Every employee gets the department from the settings; it is read before the
                // command is built.
                department = setting.BelongToDepartment;
                object tempValue = null;

                int ret = 0;
                int InsertCount = 0;
                string szName = string.Empty;

                department = setting.BelongToDepartment;

                #region 0.创建参数
                // Employee insert command, reused for every row. Parameters without a default,
                // such as the birthday and style, receive a value only when their tags are mapped.
                DbCommand ModCommand = DbInstance.GetStoredProcCommand("spCRM_CRM_EmployeeAddForImportOnline");
                DbInstance.AddInParameter(ModCommand, "chvSerialNumber", DbType.String);
                DbInstance.AddInParameter(ModCommand, "chvCreatorTypeID", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvName", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvGender", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvisService", DbType.String, string.Empty);
                // Service classification, commodity list and entry date are never written by a
                // tag; they keep these initial settings for every row.
                DbInstance.AddInParameter(ModCommand, "nServiceClassification3", DbType.Int32, 0);
                DbInstance.AddInParameter(ModCommand, "chvCoCommodityTypeIDList", DbType.String);
                DbInstance.AddInParameter(ModCommand, "dtmBirthday", DbType.Date);
                DbInstance.AddInParameter(ModCommand, "intStyle", DbType.Int32);
                DbInstance.AddInParameter(ModCommand, "chvDuty", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvTelephone", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvFax", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvMobilePhone", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvEmail", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvDescription", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvDepartment", DbType.String, department);
                // IsSL is fixed at 1 for every imported employee.
                DbInstance.AddInParameter(ModCommand, "IsSL", DbType.Int32, 1);
                DbInstance.AddInParameter(ModCommand, "chvInDate", DbType.Date);
                DbInstance.AddInParameter(ModCommand, "chvNation", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvBlood", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvGraduate", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvSpeciality", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvGraduateDate", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvMostXueLi", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvDegree", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvIsParty", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvFlType", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvFlRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvCpRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvDutyRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvResidenceRank", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvResidenceAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvIdentityNum", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvMarry", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvChildBirthday", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvPostCode", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvQqMsn", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvParentAddress", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvParentPostCode", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvInstancyLink", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvInstancyLinkTel", DbType.String, string.Empty);
                DbInstance.AddInParameter(ModCommand, "chvInstancyRelation", DbType.String, string.Empty);

                // Output parameters are read after each insert; only ErrorCode decides the
                // outcome.
                DbInstance.AddOutParameter(ModCommand, "chvTypeID", DbType.String, 50);
                DbInstance.AddOutParameter(ModCommand, "ErrorCode", DbType.Int32, 0);
                DbInstance.AddOutParameter(ModCommand, "chrErrMsg", DbType.String, 200);
                #endregion

                #region 4.循环导入数据
                // This try has no transaction to roll back; it only logs and wraps failures.
                try
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        #region 删除重复点判断

                        // Serial, style and name are read up front only to decide whether the row
                        // is processed.
                        string SzSerialNumbervalue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_EMPLOYEE_SERIALNUMBER", dr);
                        string SzEmployeeTypevalue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_EMPLOYEE_STYLE", dr);
                        string SzEmployeeNamevalue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, "TAG_EMPLOYEE_NAME", dr);

                        // A row with all three cells blank is skipped; otherwise the insert runs
                        // even if the other cells are empty.
                        if (!string.IsNullOrWhiteSpace(SzSerialNumbervalue) || !string.IsNullOrWhiteSpace(SzEmployeeTypevalue) || !string.IsNullOrWhiteSpace(SzEmployeeNamevalue))
                        #endregion
                        {
                            foreach (EmployeeMapInfo tempMapInfo in fieldMap)
                            {
                                string TagObjectName = tempMapInfo.TagObjectName;
                                tempValue = DataImportManagerDALHelper.ReadStringFromDataRow(hashtb, TagObjectName, dr);

                                switch (TagObjectName)
                                {
                                    // Serial and name are required regardless of isAllowNull. A
                                    // blank one stops the import, while rows already executed stay
                                    // stored.
                                    case "TAG_EMPLOYEE_SERIALNUMBER":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            DbInstance.SetParameterValue(ModCommand, "chvSerialNumber", tempValue);
                                            break;
                                        }
                                    // The name is kept in szName for the error messages below.
                                    case "TAG_EMPLOYEE_NAME":
                                        {
                                            if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            szName = tempValue.ToString();
                                            DbInstance.SetParameterValue(ModCommand, "chvName", tempValue);
                                            break;
                                        }
                                    // Gender defaults to Male when blank. Only 男 or the exact text
                                    // Male give Male; anything else, including lowercase male,
                                    // becomes Female.
                                    case "TAG_EMPLOYEE_GENDER":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = "Male";
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = "Male";
                                            }
                                            if (tempValue.ToString() == "男" || tempValue.ToString() == "Male")
                                                tempValue = "Male";
                                            else
                                                tempValue = "Female";
                                            DbInstance.SetParameterValue(ModCommand, "chvGender", tempValue);
                                            break;
                                        }
                                    // A blank mobile number is sent as null when the column is
                                    // required and as an empty string when it is optional; neither
                                    // case throws.
                                    case "TAG_EMPLOYEE_MOBILEPHONE":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = null;
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvMobilePhone", tempValue);
                                            break;
                                        }
                                    // Telephone follows the same null-or-empty rule as the mobile
                                    // number.
                                    case "TAG_EMPLOYEE_TELEPHONE":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = null;
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvTelephone", tempValue);
                                            break;
                                        }
                                    // Email follows the same null-or-empty rule.
                                    case "TAG_EMPLOYEE_EMAIL":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = null;
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "chvEmail", tempValue);
                                            break;
                                        }
                                    // Blank birthdays become 1900-01-01. The TryParse result is
                                    // not tested, so unreadable text such as abc leaves
                                    // tempDateTime at its default of 0001-01-01, and that value is
                                    // sent.
                                    case "TAG_EMPLOYEE_BIRTHDAY":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = Convert.ToDateTime("1900-01-01");
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = Convert.ToDateTime("1900-01-01");
                                            }
                                            DateTime tempDateTime;
                                            DateTime.TryParse(tempValue.ToString(), out tempDateTime);
                                            DbInstance.SetParameterValue(ModCommand, "dtmBirthday", tempDateTime);
                                            break;
                                        }
                                    // Employee style is required or optional according to
                                    // isAllowNull. It is then resolved to an integer by
                                    // GetEmployeeStyle with the Classification1Auto flag, and a
                                    // blank optional cell is looked up as an empty string.
                                    case "TAG_EMPLOYEE_STYLE":
                                        {
                                            if (tempMapInfo.isAllowNull == 0)
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    throw new Exception(tempMapInfo.TagObjectValue + Resources.UILang.OnlineImport.NOT_EMPTY);
                                            }
                                            else
                                            {
                                                if (DataImportManagerDALHelper.ObjectIsEmpty(tempValue))
                                                    tempValue = string.Empty;
                                            }
                                            DbInstance.SetParameterValue(ModCommand, "intStyle", GetEmployeeStyle(tempValue.ToString(), setting.Classification1Auto));
                                            break;
                                        }
                                }
                            }

                            // The creator from the settings is set just before the insert.
                            DbInstance.SetParameterValue(ModCommand, "chvCreatorTypeID", setting.Creator);
                            // Executes without a transaction, so the row is committed immediately.
                            DbInstance.ExecuteNonQuery(ModCommand);
                            string comString = Convert.ToString(DbInstance.GetParameterValue(ModCommand, "chvTypeID"));
                            ret = Convert.ToInt32(DbInstance.GetParameterValue(ModCommand, "ErrorCode"));

                            // -101 and -102 select the repeated-serial and repeated-name messages,
                            // any other negative code selects a general one, and zero or a
                            // positive code counts as inserted.
                            if (ret == -101)
                                sbErrMsg.AppendLine(Resources.UILang.OnlineImport.AddEmployeeRepeatSNError(szName));
                            else if (ret == -102)
                                sbErrMsg.AppendLine(Resources.UILang.OnlineImport.AddEmployeeRepeatNameError(szName));
                            else if (ret < 0)
                                sbErrMsg.AppendLine(Resources.UILang.OnlineImport.AddEmployeeError(szName));
                            else
                                InsertCount++;
                        }
                    }
                    successButHaveErrMsg = sbErrMsg.ToString();
                    return InsertCount;
                }
                catch (Exception ex)
                {
                    // Nothing is rolled back: rows inserted before the failure stay, and the count
                    // reached so far is not returned to the caller.
                    Logger.Write(ex);
                    throw new BusinessException(Resources.UILang.OnlineImport.EMPLOYEE_ERROR + ex.Message);
                }
                #endregion
            }
            catch (CrmCustomException)
            {
                // The BusinessException from the inner handler passes through these clauses by
                // type.
                throw;
            }
            catch (DbException exdb)
            {
                // An unwrapped DbException here can only come from building the command, before
                // the inner try.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region EXCL数据通用方法（客户，客服，产品）
        /// <summary>
        /// 查询EXCEL表数据信息
        /// </summary>
        /// <param name="xlsFilePath">文件路径</param>
        /// <param name="basicClass">表名称</param>
        /// <returns></returns>
        public DataTable SelectListExcelData(string xlsFilePath, string basicClass)
        {
            // Reads one sheet into a DataTable. GetXlsConstr picks the provider, the sheet name
            // goes into a bracketed select, and the adapter fills a new DataSet. The first table
            // is returned, or null if the DataSet has none.
            try
            {
                DataSet ds = new DataSet();

                // An unsupported extension throws here, before any connection is opened.
                string strCon = GetXlsConstr(xlsFilePath);

                // Closing brackets in the name are doubled so it stays one bracketed identifier:
                // Sheet1$ gives select * from [Sheet1$], and a]b gives [a]]b]. A null name becomes
                // [].
                string strExcel = string.Format("select * from [{0}]", (basicClass ?? string.Empty).Replace("]", "]]"));
                // The using block disposes the connection even when Fill throws.
                using (OleDbConnection conn = new OleDbConnection(strCon))
                {
                    conn.Open();
                    using (OleDbDataAdapter da = new OleDbDataAdapter(strExcel, conn))
                    {
                        // With HDR=Yes, the first sheet row names the columns of the filled table.
                        da.Fill(ds);
                    }
                    // The explicit Close comes before disposal, which would close the connection
                    // as well.
                    conn.Close();
                }

                // Callers receive null instead of an empty table when the DataSet holds none.
                if (ds != null && ds.Tables.Count > 0)
                    return ds.Tables[0];
                else
                    return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                // OleDbException derives from DbException, so driver errors while reading the
                // workbook take this data-access path.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询EXCEL页表的所有数据信息
        /// </summary>
        /// <param name="xlsFilePath">文件路径</param>
        /// <returns></returns>
        public DataTable SelectSheetList(string xlsFilePath)
        {
            // Lists the workbook's tables through the OLE DB schema rowset, using the provider
            // chosen from the file extension.
            try
            {
                DataTable dt;

                string strCon = GetXlsConstr(xlsFilePath);

                using (OleDbConnection conn = new OleDbConnection(strCon))
                {
                    conn.Open();
                    // The restrictions are catalog, schema, table name and table type; only the
                    // type is fixed, to TABLE, so every table the provider reports for the
                    // workbook is returned with its TABLE_NAME.
                    dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                    conn.Close();
                }
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                // Errors from opening the workbook or reading its schema arrive here as
                // OleDbException, a DbException.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询页表的数据表结构
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public DataTable SelectSheetSchema(string xlsFilePath, string tablename)
        {
            // Returns one schema row for each column of the named sheet.
            try
            {
                DataTable dt;

                string strCon = GetXlsConstr(xlsFilePath);

                using (OleDbConnection conn = new OleDbConnection(strCon))
                {
                    conn.Open();
                    // The column restrictions are catalog, schema, table and column. Passing
                    // tablename limits the rows to that sheet, and a null tablename leaves the
                    // table unrestricted.
                    dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tablename, null });
                    conn.Close();
                }
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询需要导入产品的默认映射数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCommodityMapData()
        {
            // Loads product mapping rows (tag, label, target field and required flag) in
            // SortOrder. It excludes the creation and modification dates, the cost and repair
            // rounds, and four named tags, none of which the product import handles.
            try
            {
                string cmdText = "select TagObjectName,TagObjectValue,CoTableField,isAllowNull " +
                                 "from CRM_ConstDefineCusSetting where TagObjectName<>'TAG_COMMODITY_CREATEDATE' " +
                                "and TagObjectName<>'TAG_COMMODITY_MODIFYDATE' " +
                                "and TagObjectName<>'TAG_COMMODITY_COSTROUND' " +
                                "and TagObjectName<>'TAG_COMMODITY_REPAIRROUND' " +
                                "and tagObjectName<>'产品分类' and tagObjectName<>'归属部门' " +
                                "and tagObjectName<>'保修期单位' and tagObjectName<>'消费周期单位' "
                                + "and  CoObject='Commodity' order by SortOrder";

                // The query has no parameters, so it runs directly as text.
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                // SQL errors from the mapping query take this logged path.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询需要导入客服的默认映射数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectEmployeeMapData()
        {
            // Loads employee mapping rows, ordered by id, for the serial, name, gender, birthday,
            // telephone, mobile, email and style tags, which are the tags the employee import
            // handles.
            try
            {
                string cmdText = @"select TagObjectName,TagObjectValue,CoTableField,isAllowNull 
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
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询客户类型所用的模板ID
        /// </summary>
        /// <returns></returns>
        public int SelectDefaultMapData(string typeId)
        {
            // Returns the template ID (UsetempletID) used by the given customer style;
            // SelectCustomerMapData takes that ID.
            try
            {
                string CmdText = "select UsetempletID from CRM_InterunitStyle where typeid=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(CmdText))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, typeId);
                    // Convert.ToInt32 turns a null scalar, meaning no style row, into 0. A NULL
                    // column value would fail the conversion, and that failure is wrapped below.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询需要导入客户的默认映射数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCustomerMapData(int szInterTempletID)
        {
            // Loads the customer fields shown on the add form of the given template, in SortOrder.
            // The style, date, linked-person and department tags are left out.
            try
            {
                string cmdText = "select TagObjectName,TagObjectValue,CoTableField,isAllowNull " +
                                 "from CRM_ConstDefineCusSetting where " + " CoObject='Interunit' and CoTempletID=@templetId " +
                                 "and isShowInAdd=1 and " +
                                 " TagObjectName<>'TAG_INTERUNIT_STYLE' " +
                                 "and TagObjectName<>'TAG_INTERUNIT_CREATEDATE' and TagObjectName<>'TAG_INTERUNIT_MODIFYDATE' " +
                                 "and TagObjectName<>'TAG_INTERUNIT_LINKPERSONTEL' and TagObjectName<>'TAG_INTERUNIT_LINKPERSONMOBILE' " +
                                 "and TagObjectName<>'TAG_INTERUNIT_LINKPERSON' and TagObjectName<>'TAG_INTERUNIT_DEPARTMENT' order by SortOrder";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The template ID travels as a parameter; only fixed text forms the SQL.
                    DbInstance.AddInParameter(cmd, "templetId", DbType.Int32, szInterTempletID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询需要导入联系人的默认映射数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectLinkmanMapData()
        {
            // Loads the contact mapping rows shown on the add form, in SortOrder.
            try
            {
                // The SQL prefixes each tag with L, so TAG_LINKMAN_NAME becomes LTAG_LINKMAN_NAME.
                // This is the form the customer import's contact cases expect, and it keeps
                // contact tags apart from customer tags of the same name, such as 扩展资料1 and
                // L扩展资料1.
                string cmdText = "select TagObjectName= 'L'+TagObjectName,TagObjectValue,CoTableField,isAllowNull " +
                                  "from CRM_ConstDefineCusSetting where isShowInAdd=1  and CoObject='LinkMan'  order by SortOrder";
                return DbInstance.ExecuteDataSet(CommandType.Text, cmdText).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 产品分类匹配输入
        /// </summary>
        /// <param name="classStyle"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public int GetCommodityStyle(string classStyle, string val, bool isAutoAdd)
        {
            // Turns a product classification text into its ID by running
            // spCRM_GetColParFromExcelForCommodityOnline with the classification name, the text
            // and the auto-add flag as 1 or 0. A null scalar converts to 0. The command runs
            // without any import transaction.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForCommodityOnline"))
                {
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String, classStyle);
                    DbInstance.AddInParameter(cmd, "CoTypeValue", DbType.String, val);
                    if (isAutoAdd)
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 1);
                    else
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 0);
                    // Whatever the procedure selects first is the ID, converted to int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 客服行政区域
        /// </summary>
        /// <param name="val"></param>
        /// <param name="isAutoAdd"></param>
        /// <returns></returns>
        public int GetEmployeeStyle(string val, bool isAutoAdd)
        {
            // Same lookup pattern for employees, through spCRM_GetColParFromExcelForEmployeeOnline
            // and always with CoType Style; a null result converts to 0.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetColParFromExcelForEmployeeOnline"))
                {
                    DbInstance.AddInParameter(cmd, "CoType", DbType.String, "Style");
                    DbInstance.AddInParameter(cmd, "CoTypeValue", DbType.String, val);
                    if (isAutoAdd)
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 1);
                    else
                        DbInstance.AddInParameter(cmd, "IsAutoAdd", DbType.Int32, 0);
                    // The scalar becomes the intStyle value of the employee insert.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据员工名称获取TypeID
        /// </summary>
        /// <param name="strCreatName"></param>
        /// <returns></returns>
        private string GetReturnCreatTypeID(string strCreatName)
        {
            // Finds the TypeID of an employee by name. With several matches, top 1 without an
            // order by returns whichever row the server reads first.
            try
            {
                string sql = "select top 1 TypeID  from CRM_Employee where  Name=@creatorName";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "creatorName", DbType.String, strCreatName);
                    object obj = DbInstance.ExecuteScalar(cmd);
                    // No row gives null and so an empty string. A NULL TypeID yields DBNull, whose
                    // ToString is also empty.
                    if (obj != null)
                    {
                        return obj.ToString();
                    }
                    return "";
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exdb)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exdb));
                throw new ProgramException(exdb.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #endregion
    }
}
