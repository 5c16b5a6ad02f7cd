/*
 * Copies customer records between the CRM_ tables reached through db and the btype table reached
 * through erpdb, in the direction given by Direction. It works either for a whole CRM style
 * ("interunit") or for one CRM customer ("isingle", db to erpdb only). Some hhver values are
 * handed to Synchronization366_711 or SynchronizationHHII_10_22 before any work; for the rest,
 * hhver picks btype column names and extra stored-procedure parameters. Each branch builds its
 * parameterized commands once, loops over the source rows, looks up the target record by full
 * name, and inserts or updates it. Per-row failures go into a shared StringBuilder instead of
 * stopping the loop, and the last lines turn it into ErrMsg and ErrCode.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using ZalvoLio.Frame.Common;
namespace ZalvoLio.Frame.DataSync
{
    #region ECT与HH的同步
    /// <summary>
    /// ECT与HH的同步(辉煌4.67版本及辉煌365)
    /// </summary>
    public partial class ECT2HH : IDataSync
    {
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="Direction">0:认为主数据时CRM，从数据库为辉煌;1:认为主数据库时辉煌，从数据库为CRM</param>
        /// <param name="crmTypeid">CRM分类的类型，比如:客户 留空表示同步整个节点</param>
        /// <param name="erpTypeid">辉煌中客户的TypeID，留空表示同步所有客户</param>
        /// <param name="strObject">类型(当前支持客户同步单据同步 客户 isingle 单据)</param>
        /// <param name="ErrMsg">错误信息，如果同步成功返回的信息表示提示信息({0},成功返回：xxx同步成功)</param>
        /// <param name="ErrCode">同步结果代码，成功为0</param>
        /// <param name="Dep">CRM部门的typeid</param>
        /// <param name="syncvip">略</param>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode,int syncvip)
        {
            // These two versions are handled wholly by Synchronization366_711, which sets ErrMsg
            // and ErrCode itself. The immediate return keeps this method's default messages and
            // the Dep default from overwriting what that method produced.
            if (hhver == HHVer.HH366_711 || hhver == HHVer.HH366_711PJ)
            {
                Synchronization366_711(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);
                return;
            }
            // Every hhver in this list goes to SynchronizationHHII_10_22 instead, with the same
            // direction, ids, object kind and department. That method fills ErrMsg and ErrCode,
            // and nothing below runs for these versions.
            if (hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1022521 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
            {
                SynchronizationHHII_10_22(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);
                return;
            }
            // Starting values: ErrCode 0 and a completion message chosen by Direction. They stand
            // unless an early return replaces them or sb collects per-row errors. Any Direction
            // other than 0 gets the second message, including values that none of the branches
            // below act on.
            ErrCode = 0;
            if (Direction == 0)
            {
                ErrMsg = "从CRM到辉煌版数据同步完成";
            }
            else
            {
                ErrMsg = "从辉煌版到CRM数据同步完成";
            }
            // Dep is only used as chvDepartment when customers are created in the CRM in Direction
            // 1. An empty or null value becomes "001", so the insert procedure always receives a
            // department id.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }
            // sb gathers one line per customer that failed across the whole loop, and its length
            // at the end decides whether ErrCode becomes -1. sCName is the object label placed
            // into {0} of the final message, so it stays empty for unsupported kinds.
            StringBuilder sb = new StringBuilder();
            string sCName = string.Empty;
            // The object kind is compared in lower case, so "Interunit" and "INTERUNIT" both take
            // the first branch. A null strObject throws NullReferenceException here, before any
            // database work. Unknown names fall to default.
            switch (strObject.ToLower())
            {
                case "interunit":
                    sCName = "客户";
                    // Only Direction 0 (db to erpdb) and 1 (erpdb to db) do work. Any other value
                    // leaves this switch without touching either database, and the method reports
                    // the completion message set earlier.
                    switch (Direction)
                    {
                        case 0:
                            #region CRM到辉煌
                            // Selects the CRM customers of style crmTypeid that still need
                            // pushing. A customer qualifies when it is not deleted, is audited if
                            // its style requires auditing (a style with IsAudit 0 lets every
                            // customer through via the CASE returning 1), and was never synced
                            // (updateTime NULL) or changed after the last sync (updateTime <
                            // ModifyDate). updatecmd below stamps updateTime after a successful
                            // push, which drops the customer from this set on later runs.
                            DbCommand getcmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                                FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                                WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                                ");
                            // Customers are matched on Style equal to crmTypeid. With a null or
                            // empty crmTypeid, no style has that id, so the query returns nothing
                            // and the method takes the no-data exit below.
                            db.AddInParameter(getcmd, "Style", DbType.AnsiString, crmTypeid);

                            // The whole result is loaded into memory before the loop, so CRM rows
                            // stamped during the loop do not affect which rows are processed in
                            // this run.
                            DataSet crmCustomerDs = db.ExecuteDataSet(getcmd);
                            // No qualifying customers is not an error: ErrCode stays 0 and the
                            // message says there is nothing to sync under the given main category.
                            // This is also the answer when every customer was already synced and
                            // not modified since.
                            if (crmCustomerDs == null || crmCustomerDs.Tables.Count == 0 || crmCustomerDs.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                                ErrCode = 0;
                                return;
                            }

                            // Fetches one contact per customer. Ordering by DefaultLinkMan
                            // descending puts a contact with the higher flag value first, so a
                            // default contact is preferred over others. When several rows tie, TOP
                            // 1 takes whichever row the server returns first.
                            DbCommand linkManCommand = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            // Added without a value. The loop binds each customer's TypeID before
                            // every execution.
                            db.AddInParameter(linkManCommand, "InterunitTypeID", DbType.AnsiString);

                            // Marks a CRM customer as synced by setting updateTime to the server
                            // time. It runs only after the btype insert or update returned 0, so a
                            // customer that failed keeps its old updateTime and is selected again
                            // next run.
                            DbCommand updatecmd = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(updatecmd, "TypeID", DbType.AnsiString);

                            DbCommand findcmd;
                            // The HHII, HH366 and HHGRASP2HHJ1011322 layouts prefix btype columns
                            // with b, so their id column is btypeId; the other layouts use typeId.
                            // Both forms ignore rows with deleted set.
                            if (hhver == HHVer.HHII || hhver == HHVer.HH366 || hhver == HHVer.HHGRASP2HHJ1011322)
                                findcmd = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                            else
                                findcmd = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                            // erpTypeid is the parent node that new customers are created under
                            // (it is also Parid of inserteercmd). If no undeleted btype row has
                            // that id, the method stops with ErrCode -1 before writing anything.
                            erpdb.AddInParameter(findcmd, "typeId", DbType.AnsiString, erpTypeid);
                            DataSet fdstype = erpdb.ExecuteDataSet(findcmd);
                            if (fdstype == null || fdstype.Tables.Count == 0 || fdstype.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的辉煌版客户节点不存在！";
                                ErrCode = -1;
                                return;
                            }
                            // Reuses findcmd for the per-customer lookup, which matches btype rows
                            // by full name only, never by user code. The b-prefixed columns are
                            // aliased back to typeId, fullName, usercode and so on. DataRow column
                            // lookup falls back to a case-insensitive match, so the loop can read
                            // erpRow["TypeID"] or erpRow["UserCode"] the same way for every
                            // layout. This first query has no PriceType column.
                            if (hhver == HHVer.HHGRASP2HHJ1011322 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                                findcmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
                            else if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                findcmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
                            else
                                findcmd = erpdb.GetSqlStringCommand("SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and Fullname=@Fullname");
                            // Fullname is added without a value and is filled from each CRM row's
                            // Name before each lookup.
                            erpdb.AddInParameter(findcmd, "Fullname", DbType.AnsiString);

                            // p_hh_BasicInsertB creates a btype record under Parid. Fields the CRM
                            // does not provide get fixed values: zero opening balances and
                            // ArUp/ApUp, zero skqx and ChangeDay, ChangeRate "100", PriceType 0
                            // and Isstop 0. Only FullName, UserCode, Address, Tel, FaxNo,
                            // PostCode, Person, Comment, Email, Bank, BankAccounts and TaxNo are
                            // set per customer.
                            DbCommand inserteercmd = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                            // The procedure's return code lands here after execution. The loop
                            // treats 0 as success and any other value as a failure to list in sb.
                            erpdb.AddParameter(inserteercmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            erpdb.AddInParameter(inserteercmd, "Parid", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(inserteercmd, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "Address", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "Tel", DbType.AnsiString);
                            // These four empty inputs and the 150-character errorValue output are
                            // added only for the layouts listed. The update command below adds the
                            // same four inputs under the same test, but no errorValue output.
                            if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HHGRASP2HHJ1011322)
                            {
                                erpdb.AddInParameter(inserteercmd, "Tel2", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(inserteercmd, "moPhone", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(inserteercmd, "Person2", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(inserteercmd, "defInput", DbType.AnsiString, string.Empty);
                                erpdb.AddOutParameter(inserteercmd, "errorValue", DbType.AnsiString, 150);
                            }
                            erpdb.AddInParameter(inserteercmd, "FaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "PostCode", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "Person", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "Bank", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "BankAccounts", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "TaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "Artotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "Aptotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "YRTotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "YPTotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "AreaTypeId", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "ArUp", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "ApUp", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "skqx", DbType.Int32, 0);
                            erpdb.AddInParameter(inserteercmd, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(inserteercmd, "ChangeDay", DbType.AnsiString, "0");
                            erpdb.AddInParameter(inserteercmd, "ChangeRate", DbType.AnsiString, "100");
                            erpdb.AddInParameter(inserteercmd, "EMail", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "PriceType", DbType.Int32, 0);
                            erpdb.AddInParameter(inserteercmd, "Isstop", DbType.Int32, 0);
                            erpdb.AddOutParameter(inserteercmd, "RltTypeID", DbType.AnsiString, 25);
                            if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                            {
                                erpdb.AddInParameter(inserteercmd, "gatherBtypeid", DbType.AnsiString, string.Empty);
                            }

                            // p_hh_BasicUpdateB receives a full set of btype fields. In the loop
                            // the contact, address, bank, tax and comment fields come from the CRM
                            // row. Names, user code, balances, area, ArUp/ApUp, skqx, ChangeDay,
                            // ChangeRate, PriceType and IsStop are copied from the current btype
                            // row, so the update writes those fields back with the values btype
                            // already holds.
                            DbCommand updateerpcmd = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");
                            erpdb.AddParameter(updateerpcmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            erpdb.AddInParameter(updateerpcmd, "typeId", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "UserCode", DbType.AnsiString, Guid.Empty);
                            erpdb.AddInParameter(updateerpcmd, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateerpcmd, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateerpcmd, "Address", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "Tel", DbType.AnsiString);
                            if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HHGRASP2HHJ1011322)
                            {
                                erpdb.AddInParameter(updateerpcmd, "Tel2", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(updateerpcmd, "moPhone", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(updateerpcmd, "Person2", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(updateerpcmd, "defInput", DbType.AnsiString, string.Empty);
                            }
                            erpdb.AddInParameter(updateerpcmd, "FaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "PostCode", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "Person", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "Bank", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "BankAccounts", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "TaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "Artotal00", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "Aptotal00", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "YRTotal00", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "YPTotal00", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "AreaTypeId", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "ArUp", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "ApUp", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "skqx", DbType.Int32);
                            erpdb.AddInParameter(updateerpcmd, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "ChangeDay", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "ChangeRate", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "EMail", DbType.AnsiString);
                            erpdb.AddInParameter(updateerpcmd, "PriceType", DbType.Int32);
                            // The default 0 is only a starting value; each update replaces it with
                            // the IsStop of the matched btype row.
                            erpdb.AddInParameter(updateerpcmd, "Isstop", DbType.Int32, 0);
                            if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                            {
                                erpdb.AddInParameter(updateerpcmd, "gatherBtypeid", DbType.AnsiString, string.Empty);
                            }

                            // name carries the contact person between steps of one iteration and
                            // is reassigned on every pass. It holds the CRM default contact for an
                            // insert, or the existing btype Person for an update.
                            object name = string.Empty;
                            DataSet lookupDs;
                            int ret;
                            //循环同步客户
                            foreach (DataRow dr in crmCustomerDs.Tables[0].Rows)
                            {
                                #region 查询CRM联系人是否有默认联系人
                                // Looks up this customer's CRM default contact. Its name becomes
                                // Person only if a new btype record is created.
                                db.SetParameterValue(linkManCommand, "InterunitTypeID", dr["TypeID"]);
                                lookupDs = db.ExecuteDataSet(linkManCommand);
                                if (lookupDs != null && lookupDs.Tables.Count != 0 && lookupDs.Tables[0].Rows.Count != 0)
                                {
                                    DataRow linkManRow = lookupDs.Tables[0].Rows[0];
                                    // The contact name goes through FunCommon.GetByteString with
                                    // 50 as its limit, like the other short fields sent to btype.
                                    name = Common.FunCommon.GetByteString(linkManRow["name"], 50);
                                }
                                else
                                {
                                    // Reset explicitly so a customer without contacts does not
                                    // inherit the previous customer's contact name.
                                    name = string.Empty;
                                }
                                #endregion
                                //查询是否存在辉煌客户
                                erpdb.SetParameterValue(findcmd, "Fullname", dr["name"]);
                                // Finds an undeleted btype record whose full name equals the CRM
                                // Name. Zero rows means insert; otherwise the first match is
                                // updated. A customer renamed in the CRM therefore finds no match
                                // under its new name and gets a new btype record.
                                lookupDs = erpdb.ExecuteDataSet(findcmd);
                                if (lookupDs.Tables[0].Rows.Count == 0)
                                {
                                    #region 插入客户
                                    // CRM columns map onto btype inputs as follows: SerialNumber
                                    // to UserCode, Field1 to Address, Field5 to PostCode, Field6
                                    // to Bank, Field2 to BankAccounts and Field3 to TaxNo. Most
                                    // values go through FunCommon.GetByteString with a per-field
                                    // limit: 26 for UserCode, 200 for FullName, 66 for Tel, 1000
                                    // for Comment and 50 for the rest.
                                    erpdb.SetParameterValue(inserteercmd, "UserCode", Common.FunCommon.GetByteString(dr["SerialNumber"], 26));
                                    erpdb.SetParameterValue(inserteercmd, "FullName", Common.FunCommon.GetByteString(dr["Name"], 200));
                                    // An empty database value reaches the row as DBNull, whose
                                    // ToString() is "", so Address receives an empty string in
                                    // that case.
                                    erpdb.SetParameterValue(inserteercmd, "Address", dr["Field1"] == null ? "" : dr["Field1"].ToString());
                                    erpdb.SetParameterValue(inserteercmd, "Tel", Common.FunCommon.GetByteString(dr["TelePhone"], 66));
                                    erpdb.SetParameterValue(inserteercmd, "FaxNo", Common.FunCommon.GetByteString(dr["Fax"], 50));
                                    erpdb.SetParameterValue(inserteercmd, "PostCode", Common.FunCommon.GetByteString(dr["Field5"], 50));
                                    erpdb.SetParameterValue(inserteercmd, "Person", name);
                                    erpdb.SetParameterValue(inserteercmd, "Comment", Common.FunCommon.GetByteString(dr["Description"], 1000));
                                    // An empty email is replaced by string.Empty; otherwise the
                                    // column value is passed through as it is.
                                    erpdb.SetParameterValue(inserteercmd, "Email", dr["Email"].ToString().Length == 0 ? string.Empty : dr["Email"]);
                                    erpdb.SetParameterValue(inserteercmd, "Bank", Common.FunCommon.GetByteString(dr["Field6"], 50));
                                    erpdb.SetParameterValue(inserteercmd, "BankAccounts", Common.FunCommon.GetByteString(dr["Field2"], 50));
                                    erpdb.SetParameterValue(inserteercmd, "TaxNo", Common.FunCommon.GetByteString(dr["Field3"], 50));
                                    #region 执行客户插入
                                    // Each customer's insert runs in its own try. A thrown error
                                    // is recorded in sb with the customer name and message, and
                                    // the loop moves on. The btype write and the CRM stamp are
                                    // separate calls on two databases, with nothing tying them
                                    // together.
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(inserteercmd);
                                        ret = Convert.ToInt32(erpdb.GetParameterValue(inserteercmd, "ReturnValue"));
                                        // A nonzero return code records only the bracketed
                                        // customer name in sb. updateTime is not stamped, so the
                                        // customer is picked up again on the next run.
                                        if (ret != 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                        }
                                        else
                                        {
                                            // On success, stamps updateTime on the CRM row by its
                                            // TypeID, so the selection above skips it until it is
                                            // modified again.
                                            db.SetParameterValue(updatecmd, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(updatecmd);
                                        }
                                    }
                                    catch (Exception excror)
                                    {
                                        sb.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), excror.Message));
                                    }
                                    #endregion

                                    #endregion
                                }
                                else
                                {
                                    #region 更新客户
                                    // Update path. It takes the first btype match, and Person is
                                    // switched to that row's own Person, so an update keeps the
                                    // btype contact and discards the CRM default contact looked up
                                    // above.
                                    DataRow erpRow = lookupDs.Tables[0].Rows[0];//取其值
                                    name = erpRow["person"];
                                    try
                                    {
                                        // If setting the id from erpRow throws, the update falls
                                        // back to an empty typeId and does not abort the loop.
                                        erpdb.SetParameterValue(updateerpcmd, "TypeID", erpRow["TypeID"]);
                                    }
                                    catch (Exception ec)
                                    {
                                        erpdb.SetParameterValue(updateerpcmd, "TypeID", string.Empty);
                                    }
                                    // Full name, user code, short name and pinyin come from the
                                    // btype row, so an update leaves them as they are even if the
                                    // CRM SerialNumber has changed.
                                    erpdb.SetParameterValue(updateerpcmd, "FullName", erpRow["FullName"]);
                                    erpdb.SetParameterValue(updateerpcmd, "UserCode", erpRow["UserCode"]);
                                    erpdb.SetParameterValue(updateerpcmd, "Name", erpRow["Name"]);
                                    erpdb.SetParameterValue(updateerpcmd, "NamePy", erpRow["NamePy"]);
                                    erpdb.SetParameterValue(updateerpcmd, "Address", dr["Field1"]);
                                    erpdb.SetParameterValue(updateerpcmd, "Tel", Common.FunCommon.GetByteString(dr["TelePhone"], 66));
                                    erpdb.SetParameterValue(updateerpcmd, "FaxNo", Common.FunCommon.GetByteString(dr["Fax"], 50));
                                    erpdb.SetParameterValue(updateerpcmd, "PostCode", Common.FunCommon.GetByteString(dr["Field5"], 50));
                                    erpdb.SetParameterValue(updateerpcmd, "Person", name);
                                    erpdb.SetParameterValue(updateerpcmd, "Bank", Common.FunCommon.GetByteString(dr["Field6"], 50));
                                    erpdb.SetParameterValue(updateerpcmd, "BankAccounts", Common.FunCommon.GetByteString(dr["Field2"], 50));
                                    erpdb.SetParameterValue(updateerpcmd, "TaxNo", Common.FunCommon.GetByteString(dr["Field3"], 50));
                                    // Opening balances, AreaTypeId, the R_WarnUp and P_WarnUp
                                    // values (as ArUp and ApUp) and skqx are read from erpRow, so
                                    // a CRM push writes them back unchanged.
                                    erpdb.SetParameterValue(updateerpcmd, "Artotal00", erpRow["Artotal00"]);
                                    erpdb.SetParameterValue(updateerpcmd, "Aptotal00", erpRow["Aptotal00"]);
                                    erpdb.SetParameterValue(updateerpcmd, "YRTotal00", erpRow["YRTotal00"]);
                                    erpdb.SetParameterValue(updateerpcmd, "YPTotal00", erpRow["YPTotal00"]);
                                    erpdb.SetParameterValue(updateerpcmd, "AreaTypeId", erpRow["AreaTypeId"]);
                                    erpdb.SetParameterValue(updateerpcmd, "ArUp", erpRow["R_WarnUp"]);
                                    erpdb.SetParameterValue(updateerpcmd, "ApUp", erpRow["P_WarnUp"]);
                                    erpdb.SetParameterValue(updateerpcmd, "skqx", erpRow["skqx"]);
                                    // Comment uses the same 1000 limit as on insert, so the CRM
                                    // Description overwrites the btype comment on every update.
                                    erpdb.SetParameterValue(updateerpcmd, "Comment", Common.FunCommon.GetByteString(dr["Description"], 1000));
                                    erpdb.SetParameterValue(updateerpcmd, "ChangeDay", erpRow["ChangeDay"]);
                                    erpdb.SetParameterValue(updateerpcmd, "ChangeRate", erpRow["ChangeRate"]);
                                    // Same empty-to-string.Empty rule as the insert, here written
                                    // with the test reversed.
                                    erpdb.SetParameterValue(updateerpcmd, "EMail", dr["EMail"].ToString().Length > 0 ? dr["EMail"] : string.Empty);
                                    try
                                    {
                                        // The lookup used for HHGRASP2HHJ1011322 selects no
                                        // PriceType column, so erpRow["PriceType"] throws for that
                                        // layout and the catch sends 0 instead. Layouts whose
                                        // query includes PriceType pass the stored value through.
                                        erpdb.SetParameterValue(updateerpcmd, "PriceType", erpRow["PriceType"]);
                                    }
                                    catch
                                    {
                                        erpdb.SetParameterValue(updateerpcmd, "PriceType", 0);
                                    }
                                    // IsStop is always copied from btype, so a stopped btype
                                    // customer stays stopped after a CRM push.
                                    erpdb.SetParameterValue(updateerpcmd, "IsStop", erpRow["IsStop"]);
                                    #region 执行客户更新
                                    try
                                    {
                                        // Return code handling: -1124 gets a message naming the
                                        // duplicated user code taken from erpRow, any other
                                        // nonzero value gets only the customer name, and 0 stamps
                                        // updateTime as on the insert path.
                                        erpdb.ExecuteNonQuery(updateerpcmd);
                                        ret = Convert.ToInt32(erpdb.GetParameterValue(updateerpcmd, "ReturnValue"));
                                        if (ret == -1124)
                                        {
                                            sb.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", dr["name"].ToString(), erpRow["UserCode"]));
                                        }
                                        else if (ret != 0)
                                            sb.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                        else
                                        {
                                            db.SetParameterValue(updatecmd, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(updatecmd);
                                        }
                                    }
                                    catch(Exception excror)
                                    {
                                        sb.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), excror.Message));
                                    }
                                    #endregion

                                    #endregion
                                }
                            }

                            #endregion
                            break;
                        // Pull direction: btype rows under erpTypeid are created or updated in CRM
                        // style crmTypeid, and their Person and linker become CRM contacts.
                        case 1:
                            #region 辉煌到CRM
                            // Filter for the btype rows to pull. For the special erpTypeid "00000"
                            // it becomes 1=1, and every row with bsonnum 0 is read; otherwise only
                            // rows whose bTypeid starts with erpTypeid are read. The choice only
                            // affects the two b-prefixed layouts, because the last query always
                            // uses Typeid like @Typeid.
                            string linkMantypeIdConditon = "bTypeid like @Typeid";
                            if (erpTypeid == "00000")
                                linkMantypeIdConditon = "1=1";

                            // Reads the btype rows under the node that have a zero son count,
                            // including moPhone, linker and linkerTel for the contacts created
                            // below. These queries carry no deleted filter, unlike the lookups in
                            // Direction 0.
                            if(hhver == HHVer.HHGRASP2HHJ1011322)
                                findcmd = erpdb.GetSqlStringCommand(@"SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, 
                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where " + linkMantypeIdConditon + " and bsonnum=0");

                            else if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                findcmd = erpdb.GetSqlStringCommand(@"SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, 
                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where " + linkMantypeIdConditon + " and bsonnum=0");
                            else
                                findcmd = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                                [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where Typeid like @Typeid and sonnum=0");
                            // Turns the id into a LIKE prefix. For example, erpTypeid "00001"
                            // becomes "00001%", which matches "00001" itself and every id starting
                            // with it, such as "0000100002".
                            erpTypeid += "%";
                            erpdb.AddInParameter(findcmd, "typeId", DbType.AnsiString, erpTypeid);
                            // All matching btype rows are loaded at once; the loop below writes
                            // only to db, so this set does not change during the run.
                            DataSet dscustomer = erpdb.ExecuteDataSet(findcmd);
                            // An empty result is reported with ErrCode 0 and a message that the
                            // node has no data, as in the other direction.
                            if (dscustomer == null || dscustomer.Tables.Count == 0 || dscustomer.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定辉煌版点下没有数据！";
                                ErrCode = 0;
                                return;
                            }

                            #region 获取到客户的相关crm分类

                            //注意获取配置分类
                            DbCommand findcmdh = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                            db.AddInParameter(findcmdh, "TypeID", DbType.AnsiString, crmTypeid);
                            object usertempletid = db.ExecuteScalar(findcmdh);
                            if (usertempletid == null)
                            {
                                ErrMsg = "指定的crm主分类不存在！";
                                ErrCode = 0;
                                return;
                            }
                            object c1, c2, c3, c4, c6, c7, c8;
                            DbCommand classcmd = db.GetSqlStringCommand("select top 1 typeId from CRM_InterunitClassification1 where CoTempletID=@CoTempletID order by SortOrder asc");
                            db.AddInParameter(classcmd, "CoTempletID", DbType.AnsiString, usertempletid.ToString());
                            c1 = db.ExecuteScalar(classcmd);
                            classcmd.CommandText = "select top 1 typeId from CRM_InterunitClassification2 where CoTempletID=@CoTempletID order by SortOrder asc";
                            c2 = db.ExecuteScalar(classcmd);
                            classcmd.CommandText = "select top 1 typeId from CRM_InterunitClassification3 where CoTempletID=@CoTempletID order by SortOrder asc";
                            c3 = db.ExecuteScalar(classcmd);
                            classcmd.CommandText = "select top 1 typeId from CRM_InterunitClassification4 where CoTempletID=@CoTempletID order by SortOrder asc";
                            c4 = db.ExecuteScalar(classcmd);
                            classcmd.CommandText = "select top 1 typeId from CRM_InterunitClassification6 where CoTempletID=@CoTempletID order by SortOrder asc";
                            c6 = db.ExecuteScalar(classcmd);
                            classcmd.CommandText = "select top 1 typeId from CRM_InterunitClassification7 where CoTempletID=@CoTempletID order by SortOrder asc";
                            c7 = db.ExecuteScalar(classcmd);
                            classcmd.CommandText = "select top 1 typeId from CRM_InterunitClassification8 where CoTempletID=@CoTempletID order by SortOrder asc";
                            c8 = db.ExecuteScalar(classcmd);

                            // Takes the first contact classification by SortOrder. It is sent as
                            // Classification1 for every contact created below.
                            object linkmanclass = db.ExecuteScalar(CommandType.Text,@"select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                            c1 = string.Empty;
                            c2 = string.Empty;
                            c3 = string.Empty;
                            c4 = string.Empty;
                            c6 = string.Empty;
                            c7 = string.Empty;
                            c8 = string.Empty;
                            #endregion
                            //crm查询指令
                            DbCommand finderpcmd = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                            db.AddInParameter(finderpcmd, "Name", DbType.AnsiString);
                            // Finds a contact with a given name under a given customer, so that
                            // updates add a contact only when none with that name exists yet.
                            DbCommand findlinkManCmd = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                            db.AddInParameter(findlinkManCmd, "InterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(findlinkManCmd, "name", DbType.AnsiString);

                            #region 插入客户到CRM
                            // spCRM_InterunitAdd creates the CRM customer in style crmTypeid. It
                            // uses creator and manager id "0000000000", department Dep with range
                            // 0, no secondary departments, empty Field4 and Field7 to Field35, and
                            // null dates and coordinates. The new customer's id comes back in
                            // chvTypeID and is needed to attach contacts.
                            DbCommand custominserter = db.GetStoredProcCommand("spCRM_InterunitAdd");
                            db.AddParameter(custominserter, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            db.AddInParameter(custominserter, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                            db.AddInParameter(custominserter, "chvName", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvFax", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvEmail", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvStyle", DbType.AnsiString, crmTypeid);
                            db.AddInParameter(custominserter, "c1TypeID", DbType.String, c1);
                            db.AddInParameter(custominserter, "c2TypeID", DbType.String, c2);
                            db.AddInParameter(custominserter, "c3TypeID", DbType.String, c3);
                            db.AddInParameter(custominserter, "c4TypeID", DbType.String, c4);
                            db.AddInParameter(custominserter, "c5TypeID", DbType.String);
                            db.AddInParameter(custominserter, "c6TypeID", DbType.String, c6);
                            db.AddInParameter(custominserter, "c7TypeID", DbType.String, c7);
                            db.AddInParameter(custominserter, "c8TypeID", DbType.String, c8);
                            db.AddInParameter(custominserter, "numDbl1", DbType.Decimal, 0);
                            db.AddInParameter(custominserter, "numDbl2", DbType.Decimal, 0);
                            db.AddInParameter(custominserter, "numDbl3", DbType.Decimal, 0);
                            db.AddInParameter(custominserter, "numDbl4", DbType.Decimal, 0);
                            db.AddInParameter(custominserter, "chvField1", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvField2", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvField3", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField5", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvField6", DbType.AnsiString);
                            db.AddInParameter(custominserter, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField21", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField22", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField23", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField24", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField25", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField26", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField27", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField28", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField29", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField30", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField31", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField32", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField33", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField34", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "chvField35", DbType.AnsiString, string.Empty);

                            // The only use of Dep in this method; all four extra departments are
                            // sent empty with range 0.
                            db.AddInParameter(custominserter, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(custominserter, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(custominserter, "chvDepartment1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "intDepartment1Range", DbType.Int32, 0);
                            db.AddInParameter(custominserter, "chvDepartment2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "intDepartment2Range", DbType.Int32, 0);
                            db.AddInParameter(custominserter, "chvDepartment3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "intDepartment3Range", DbType.Int32, 0);
                            db.AddInParameter(custominserter, "chvDepartment4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "intDepartment4Range", DbType.Int32, 0);

                            db.AddInParameter(custominserter, "chvModifyer", DbType.AnsiString, string.Empty);
                            db.AddInParameter(custominserter, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);//多了个描述内容
                            db.AddInParameter(custominserter, "@ManagerTypeID", DbType.String, "0000000000");
                            db.AddInParameter(custominserter, "@UserTypeID1", DbType.String, string.Empty);
                            db.AddInParameter(custominserter, "@UserTypeID2", DbType.String, string.Empty);
                            db.AddInParameter(custominserter, "@InterunitMobilePhone", DbType.String, string.Empty);
                            db.AddInParameter(custominserter, "@InterunitQQNum", DbType.String, string.Empty);
                            db.AddInParameter(custominserter, "@InterunitSex", DbType.String, string.Empty);
                            db.AddInParameter(custominserter, "@InterunitBirthday", DbType.DateTime, null);
                            db.AddInParameter(custominserter, "@Holiday1", DbType.DateTime, null);
                            db.AddInParameter(custominserter, "@Holiday2", DbType.DateTime, null);
                            db.AddInParameter(custominserter, "@Holiday3", DbType.DateTime, null);
                            db.AddInParameter(custominserter, "@Holiday4", DbType.DateTime, null);
                            db.AddInParameter(custominserter, "@Holiday5", DbType.DateTime, null);
                            db.AddInParameter(custominserter, "@Longitude", DbType.Decimal, null);
                            db.AddInParameter(custominserter, "@Latitude", DbType.Decimal, null);
                            db.AddInParameter(custominserter, "@IsEssenceCRM", DbType.Boolean, false);
                            // Output holding the new CRM customer id, up to 30 characters, read
                            // right after the call.
                            db.AddOutParameter(custominserter, "chvTypeID", DbType.AnsiString, 30);

                            // spCRM_LinkManAdd is reused for both possible contacts of a customer,
                            // and only chvInterunitTypeID, chvName and chvMobilePhone change
                            // between calls. Every contact created here is sent with
                            // chvDefaultLinkMan 1, birthday 1900-1-1 and empty office, mail and
                            // extra fields.
                            DbCommand linkmaninserter = db.GetStoredProcCommand("spCRM_LinkManAdd");
                            db.AddInParameter(linkmaninserter, "chvInterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(linkmaninserter, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                            db.AddInParameter(linkmaninserter, "chvName", DbType.AnsiString);
                            db.AddInParameter(linkmaninserter, "chvSex", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "dtmBirthday", DbType.DateTime, "1900-1-1");
                            db.AddInParameter(linkmaninserter, "chvJob", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvDepartment", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvOfficePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvFax", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvPersonEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvMailAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvPostalCode", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvHomePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvCall", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvMobilePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvMimiPhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvDescription", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvDefaultLinkMan", DbType.Int32, 1);
                            db.AddInParameter(linkmaninserter, "QQNum", DbType.String, string.Empty);
                            db.AddInParameter(linkmaninserter, "Instrist", DbType.String, string.Empty);
                            db.AddInParameter(linkmaninserter, "Hometown", DbType.String, string.Empty);

                            db.AddInParameter(linkmaninserter, "chvField1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(linkmaninserter, "chvField20", DbType.AnsiString, string.Empty);

                            // isSL is sent as 1 for every contact created by this sync, alongside
                            // the fixed classification from linkmanclass.
                            db.AddInParameter(linkmaninserter, "isSL", DbType.Int32, 1);
                            db.AddOutParameter(linkmaninserter, "chvTypeID", DbType.AnsiString, 30);
                            db.AddInParameter(linkmaninserter, "Classification1", DbType.Int32, linkmanclass);
                            #endregion

                            // Updates an existing CRM customer in place. It sets ModifyDate to the
                            // current time but leaves updateTime alone, so afterwards updateTime
                            // is NULL or earlier than ModifyDate. The customer therefore matches
                            // the Direction 0 selection again and is sent back to btype on the
                            // next CRM-to-btype run.
                            DbCommand updateCommand = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                            db.AddInParameter(updateCommand, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvName", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvFax", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvEmail", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvField1", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvField2", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvField3", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvField5", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "chvField6", DbType.AnsiString);
                            db.AddInParameter(updateCommand, "Typeid", DbType.AnsiString);

                            // cid holds the CRM customer id for the current btype row: the found
                            // id on update, or the id returned by the insert procedure.
                            object cid;

                            // One pass per btype row. Everything after the name lookup for a row
                            // runs inside a single try, so one failing row does not stop the
                            // others.
                            foreach (DataRow dr in dscustomer.Tables[0].Rows)
                            {
                                //对其中的值进行查找
                                db.SetParameterValue(finderpcmd, "Name", dr["FullName"]);

                                // ExecuteScalar gives null when no CRM customer has this name.
                                // When several customers share the name, the typeid of the first
                                // row returned is used.
                                cid = db.ExecuteScalar(finderpcmd);

                                try
                                {
                                    #region 如果存在就更新，如果不存在就插，完成后更新默认联系人，如果没有联系人则不更新
                                    if (cid == null)
                                    {
                                        #region 插入数据:客户信息
                                        // Mapping from btype to CRM: UserCode to SerialNumber,
                                        // TelAndAddress to Telephone, Comment to Description, Area
                                        // to Field1, BankAccounts to Field2, TaxNumber to Field3,
                                        // PostCode to Field5 and BankAndAcount to Field6. Each
                                        // value goes through Utility.ConvertToStr before binding.
                                        db.SetParameterValue(custominserter, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(custominserter, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(custominserter, "chvTelephone", Utility.ConvertToStr(dr["TelAndAddress"]));
                                        db.SetParameterValue(custominserter, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                        db.SetParameterValue(custominserter, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                        db.SetParameterValue(custominserter, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                        db.SetParameterValue(custominserter, "chvField1", Utility.ConvertToStr(dr["Area"]));
                                        db.SetParameterValue(custominserter, "chvField2", Utility.ConvertToStr(dr["BankAccounts"]));
                                        db.SetParameterValue(custominserter, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(custominserter, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                        db.SetParameterValue(custominserter, "chvField6", Utility.ConvertToStr(dr["BankAndAcount"]));
                                        db.ExecuteNonQuery(custominserter);

                                        // The new CRM id is read from the output before the return
                                        // code is checked. Contacts are attached to it only when
                                        // the return code is 0.
                                        cid = db.GetParameterValue(custominserter, "chvTypeID");

                                        ret = Convert.ToInt32(erpdb.GetParameterValue(custominserter, "ReturnValue"));
                                        // Return codes from the insert procedure: -102 is reported
                                        // as a customer that already exists, -101 as a duplicate
                                        // customer number, and anything else as an unknown error.
                                        // In all three cases no contacts are inserted.
                                        if (ret != 0)
                                        {
                                            if (ret == -102)
                                            {
                                                sb.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                            else if (ret == -101)
                                            {
                                                sb.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                            else
                                            {
                                                sb.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                        }

                                        #endregion
                                        else
                                        {
                                            #region 插入数据:联系人信息
                                            // After a successful insert, the btype Person (with
                                            // moPhone) and the linker (with linkerTel) each become
                                            // a CRM contact when non-empty. There is no existence
                                            // check here, so if Person and linker carry the same
                                            // name, two contacts with that name are created.
                                            if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                            {
                                                db.SetParameterValue(linkmaninserter, "chvInterunitTypeID", cid);
                                                db.SetParameterValue(linkmaninserter, "chvName", dr["Person"]);
                                                db.SetParameterValue(linkmaninserter, "chvMobilePhone", dr["moPhone"]);
                                                db.ExecuteNonQuery(linkmaninserter);
                                            }
                                            if (Utility.ConvertToStr(dr["linker"]).Length > 0)
                                            {
                                                db.SetParameterValue(linkmaninserter, "chvInterunitTypeID", cid);
                                                db.SetParameterValue(linkmaninserter, "chvName", dr["linker"]);
                                                db.SetParameterValue(linkmaninserter, "chvMobilePhone", dr["linkerTel"]);
                                                db.ExecuteNonQuery(linkmaninserter);
                                            }
                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        #region 更新客户信息
                                        // Existing customer: the same fields the insert maps are
                                        // overwritten, keyed by the found cid.
                                        db.SetParameterValue(updateCommand, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(updateCommand, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(updateCommand, "chvTelephone", Utility.ConvertToStr(dr["TelAndAddress"]));
                                        db.SetParameterValue(updateCommand, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                        db.SetParameterValue(updateCommand, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                        db.SetParameterValue(updateCommand, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                        db.SetParameterValue(updateCommand, "chvField1", Utility.ConvertToStr(dr["Area"]));
                                        db.SetParameterValue(updateCommand, "chvField2", Utility.ConvertToStr(dr["BankAccounts"]));
                                        db.SetParameterValue(updateCommand, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(updateCommand, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                        db.SetParameterValue(updateCommand, "chvField6", Utility.ConvertToStr(dr["BankAndAcount"]));
                                        db.SetParameterValue(updateCommand, "Typeid", cid);
                                        // This only rewrites the customer row; contacts are
                                        // handled separately just below, and existing contacts are
                                        // never changed.
                                        db.ExecuteNonQuery(updateCommand);
                                        //联系人信息
                                        if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                        {
                                            db.SetParameterValue(findlinkManCmd, "InterunitTypeID", cid);
                                            db.SetParameterValue(findlinkManCmd, "name", dr["Person"]);
                                            object objlinkmanid = db.ExecuteScalar(findlinkManCmd);
                                            if (objlinkmanid == null)
                                            {
                                                db.SetParameterValue(linkmaninserter, "chvInterunitTypeID", cid);
                                                db.SetParameterValue(linkmaninserter, "chvName", dr["Person"]);
                                                db.SetParameterValue(linkmaninserter, "chvMobilePhone", dr["moPhone"]);
                                                db.ExecuteNonQuery(linkmaninserter);
                                            }
                                        }
                                        // The same check is made for linker with linkerTel. If
                                        // linker and Person carry the same name, this lookup finds
                                        // the contact the previous step just added and skips it.
                                        if (Utility.ConvertToStr(dr["linker"]).Length > 0)
                                        {
                                            db.SetParameterValue(findlinkManCmd, "InterunitTypeID", cid);
                                            db.SetParameterValue(findlinkManCmd, "name", dr["linker"]);
                                            object objlinkmanid = db.ExecuteScalar(findlinkManCmd);
                                            if (objlinkmanid == null)
                                            {
                                                db.SetParameterValue(linkmaninserter, "chvInterunitTypeID", cid);
                                                db.SetParameterValue(linkmaninserter, "chvName", dr["linker"]);
                                                db.SetParameterValue(linkmaninserter, "chvMobilePhone", dr["linkerTel"]);
                                                db.ExecuteNonQuery(linkmaninserter);
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                                catch (Exception excror)
                                {
                                    sb.AppendLine(string.Format("从辉煌到CRM同步客户【{0}】发生错误：{1}！", dr["FullName"].ToString(), excror.Message));
                                }
                            }
                            #endregion
                            break;
                    }
                    break;
                case "isingle":
                    // Single-customer mode: crmTypeid here is the TypeID of one CRM customer, and
                    // only Direction 0 is handled. Any other Direction returns the completion
                    // message without doing any work. The body follows the Direction 0 branch of
                    // "interunit", with the selection narrowed to that one customer.
                    sCName = "客户";
                    if (Direction == 0)
                    {
                        // Same filter as the category push but on a.TypeID. A customer that was
                        // already synced and not modified since yields no row, and the method
                        // answers that there is nothing to sync, with ErrCode 0.
                        DbCommand findcmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                                FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                                WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                                ");
                        db.AddInParameter(findcmd, "TypeID", DbType.AnsiString, crmTypeid);

                        DataSet crmCustomerDs = db.ExecuteDataSet(findcmd);
                        if (crmCustomerDs == null || crmCustomerDs.Tables.Count == 0 || crmCustomerDs.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }

                        // Default-contact lookup as in the category branch; its name feeds Person
                        // only when a new btype record is created.
                        DbCommand linkManCommand = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(linkManCommand, "InterunitTypeID", DbType.AnsiString);

                        // Stamps updateTime after a successful btype write, which is what stops
                        // this customer from qualifying again until it is next modified.
                        DbCommand updatecmd = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updatecmd, "TypeID", DbType.AnsiString);
                        #region 查询辉煌客户编号是否存在

                        // Checks that the target parent node erpTypeid exists and is not deleted.
                        // If it does not, the method returns ErrCode -1 before any write.
                        if (hhver == HHVer.HHII || hhver == HHVer.HH366 || hhver == HHVer.HHGRASP2HHJ1011322)
                            findcmd = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                        else
                         findcmd = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(findcmd, "typeId", DbType.AnsiString, erpTypeid);
                        DataSet dstype = erpdb.ExecuteDataSet(findcmd);
                        if (dstype == null || dstype.Tables.Count == 0 || dstype.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的辉煌版客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // Name lookup as in the category branch. Only the HHGRASP2HHJ1011322 query
                        // lacks PriceType, which is why the update below reads that column inside
                        // a try.
                        if (hhver == HHVer.HHGRASP2HHJ1011322)
                            findcmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  bFullname=@Fullname");
                        else if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                            findcmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  bFullname=@Fullname");
                        else
                            findcmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  Fullname=@Fullname");
                        erpdb.AddInParameter(findcmd, "Fullname", DbType.AnsiString);
                        #endregion

                        #region 插入辉煌的客户处理
                        // Insert procedure set up as in the category branch, with the same fixed
                        // defaults and the same version-specific extra inputs.
                        DbCommand inserteercmd = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                        erpdb.AddParameter(inserteercmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(inserteercmd, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(inserteercmd, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(inserteercmd, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(inserteercmd, "Address", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "Tel", DbType.AnsiString);
                        if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HHGRASP2HHJ1011322)
                        {
                            erpdb.AddInParameter(inserteercmd, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(inserteercmd, "defInput", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(inserteercmd, "errorValue", DbType.AnsiString, 150);
                        }
                        erpdb.AddInParameter(inserteercmd, "FaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "BankAccounts", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "TaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "Artotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "Aptotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "YRTotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "YPTotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "AreaTypeId", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(inserteercmd, "ArUp", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "ApUp", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "skqx", DbType.Int32, 0);
                        erpdb.AddInParameter(inserteercmd, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "ChangeDay", DbType.AnsiString, "0");
                        erpdb.AddInParameter(inserteercmd, "ChangeRate", DbType.AnsiString, "100");
                        erpdb.AddInParameter(inserteercmd, "EMail", DbType.AnsiString);
                        erpdb.AddInParameter(inserteercmd, "PriceType", DbType.Int32, 0);
                        erpdb.AddInParameter(inserteercmd, "Isstop", DbType.Int32, 0);
                        erpdb.AddOutParameter(inserteercmd, "RltTypeID", DbType.AnsiString, 25);

                        if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                        {
                            erpdb.AddInParameter(inserteercmd, "gatherBtypeid", DbType.AnsiString, string.Empty);
                        }

                        #endregion

                        #region 更新辉煌客户处理
                        // Update procedure set up as in the category branch; its values come
                        // partly from the CRM row and partly from the matched btype row.
                        DbCommand updateerpcmd = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");
                        erpdb.AddParameter(updateerpcmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(updateerpcmd, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "UserCode", DbType.AnsiString, Guid.Empty);
                        erpdb.AddInParameter(updateerpcmd, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateerpcmd, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateerpcmd, "Address", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "Tel", DbType.AnsiString);
                        if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HHGRASP2HHJ1011322)
                        {
                            erpdb.AddInParameter(updateerpcmd, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateerpcmd, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateerpcmd, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateerpcmd, "defInput", DbType.AnsiString, string.Empty);
                        }
                        erpdb.AddInParameter(updateerpcmd, "FaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "BankAccounts", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "TaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "Artotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "Aptotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "YRTotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "YPTotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "AreaTypeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "ArUp", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "ApUp", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "skqx", DbType.Int32);
                        erpdb.AddInParameter(updateerpcmd, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "ChangeDay", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "ChangeRate", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "EMail", DbType.AnsiString);
                        erpdb.AddInParameter(updateerpcmd, "PriceType", DbType.Int32);
                        erpdb.AddInParameter(updateerpcmd, "Isstop", DbType.Int32, 0);
                        if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                        {
                            erpdb.AddInParameter(updateerpcmd, "gatherBtypeid", DbType.AnsiString, string.Empty);
                        }
                        #endregion

                        object name;
                        DataSet lookupDs;
                        int ret;
                        //循环同步客户
                        foreach (DataRow dr in crmCustomerDs.Tables[0].Rows)
                        {
                            #region 查询CRM联系人是否有默认联系人
                            db.SetParameterValue(linkManCommand, "InterunitTypeID", dr["TypeID"]);
                            lookupDs = db.ExecuteDataSet(linkManCommand);
                            if (lookupDs != null && lookupDs.Tables.Count != 0 && lookupDs.Tables[0].Rows.Count != 0)
                            {
                                DataRow linkManRow = lookupDs.Tables[0].Rows[0];
                                // The default contact name is limited with GetByteString at 50,
                                // the same as in the category branch.
                                name = ZalvoLio.Frame.Common.FunCommon.GetByteString(linkManRow["name"], 50);
                            }
                            else
                            {
                                name = string.Empty;
                            }
                            #endregion
                            //查询是否存在辉煌客户
                            erpdb.SetParameterValue(findcmd, "Fullname", dr["name"]);
                            lookupDs = erpdb.ExecuteDataSet(findcmd);
                            // No btype record with this full name: the customer is inserted under
                            // erpTypeid, and updateTime is stamped only if the return code is 0.
                            if (lookupDs.Tables[0].Rows.Count == 0)
                            {
                                #region 插入客户
                                erpdb.SetParameterValue(inserteercmd, "UserCode", Common.FunCommon.GetByteString(dr["SerialNumber"], 26));
                                erpdb.SetParameterValue(inserteercmd, "FullName", Common.FunCommon.GetByteString(dr["Name"], 200));
                                erpdb.SetParameterValue(inserteercmd, "Address", dr["Field1"] == null ? "" : dr["Field1"].ToString());
                                erpdb.SetParameterValue(inserteercmd, "Tel", Common.FunCommon.GetByteString(dr["TelePhone"], 66));
                                erpdb.SetParameterValue(inserteercmd, "FaxNo", Common.FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(inserteercmd, "PostCode", Common.FunCommon.GetByteString(dr["Field5"], 50));
                                erpdb.SetParameterValue(inserteercmd, "Person", name);
                                erpdb.SetParameterValue(inserteercmd, "Comment", Common.FunCommon.GetByteString(dr["Description"], 1000));
                                erpdb.SetParameterValue(inserteercmd, "Email", dr["Email"].ToString().Length == 0 ? string.Empty : dr["Email"]);
                                erpdb.SetParameterValue(inserteercmd, "Bank", Common.FunCommon.GetByteString(dr["Field6"], 50));
                                erpdb.SetParameterValue(inserteercmd, "BankAccounts", Common.FunCommon.GetByteString(dr["Field2"], 50));
                                erpdb.SetParameterValue(inserteercmd, "TaxNo", Common.FunCommon.GetByteString(dr["Field3"], 50));
                                // A thrown error is logged in sb with the customer name and
                                // message instead of ending the method, so the final result still
                                // reaches ErrMsg.
                                try
                                {
                                    erpdb.ExecuteNonQuery(inserteercmd);
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(inserteercmd, "ReturnValue"));
                                    if (ret != 0)
                                    {
                                        sb.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(updatecmd, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(updatecmd);
                                    }
                                }
                                catch (Exception excror)
                                {
                                    sb.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), excror.Message));
                                }

                                #endregion
                            }
                            else
                            {
                                #region 更新客户
                                // Existing record: the btype Person and the fields kept from btype
                                // are sent back, while contact, address, bank, tax and comment
                                // fields come from the CRM row.
                                DataRow erpRow = lookupDs.Tables[0].Rows[0];//取其值
                                name = erpRow["person"];
                                try
                                {
                                    erpdb.SetParameterValue(updateerpcmd, "TypeID", erpRow["TypeID"]);
                                }
                                catch (Exception ec)
                                {
                                    erpdb.SetParameterValue(updateerpcmd, "TypeID", string.Empty);
                                }
                                erpdb.SetParameterValue(updateerpcmd, "FullName", erpRow["FullName"]);
                                erpdb.SetParameterValue(updateerpcmd, "UserCode", erpRow["UserCode"]);
                                erpdb.SetParameterValue(updateerpcmd, "Name", erpRow["Name"]);
                                erpdb.SetParameterValue(updateerpcmd, "NamePy", erpRow["NamePy"]);
                                erpdb.SetParameterValue(updateerpcmd, "Address", dr["Field1"]);
                                erpdb.SetParameterValue(updateerpcmd, "Tel", Common.FunCommon.GetByteString(dr["TelePhone"], 66));
                                erpdb.SetParameterValue(updateerpcmd, "FaxNo", Common.FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(updateerpcmd, "PostCode", Common.FunCommon.GetByteString(dr["Field5"], 50));
                                erpdb.SetParameterValue(updateerpcmd, "Person", name);
                                erpdb.SetParameterValue(updateerpcmd, "Bank", Common.FunCommon.GetByteString(dr["Field6"], 50));
                                erpdb.SetParameterValue(updateerpcmd, "BankAccounts", Common.FunCommon.GetByteString(dr["Field2"], 50));
                                erpdb.SetParameterValue(updateerpcmd, "TaxNo", Common.FunCommon.GetByteString(dr["Field3"], 50));
                                erpdb.SetParameterValue(updateerpcmd, "Artotal00", erpRow["Artotal00"]);
                                erpdb.SetParameterValue(updateerpcmd, "Aptotal00", erpRow["Aptotal00"]);
                                erpdb.SetParameterValue(updateerpcmd, "YRTotal00", erpRow["YRTotal00"]);
                                erpdb.SetParameterValue(updateerpcmd, "YPTotal00", erpRow["YPTotal00"]);
                                erpdb.SetParameterValue(updateerpcmd, "AreaTypeId", erpRow["AreaTypeId"]);
                                erpdb.SetParameterValue(updateerpcmd, "ArUp", erpRow["R_WarnUp"]);
                                erpdb.SetParameterValue(updateerpcmd, "ApUp", erpRow["P_WarnUp"]);
                                erpdb.SetParameterValue(updateerpcmd, "skqx", erpRow["skqx"]);
                                erpdb.SetParameterValue(updateerpcmd, "Comment", Common.FunCommon.GetByteString(dr["Description"], 1000));
                                erpdb.SetParameterValue(updateerpcmd, "ChangeDay", erpRow["ChangeDay"]);
                                erpdb.SetParameterValue(updateerpcmd, "ChangeRate", erpRow["ChangeRate"]);
                                erpdb.SetParameterValue(updateerpcmd, "EMail", dr["Email"].ToString().Length > 0 ? dr["Email"] : string.Empty);
                                // Sends 0 when the matched row has no PriceType column, which is
                                // the case for the HHGRASP2HHJ1011322 lookup.
                                try
                                {
                                    erpdb.SetParameterValue(updateerpcmd, "PriceType", erpRow["PriceType"]);
                                }
                                catch (Exception ec)
                                {
                                    erpdb.SetParameterValue(updateerpcmd, "PriceType", 0);
                                }
                                erpdb.SetParameterValue(updateerpcmd, "IsStop", erpRow["IsStop"]);
                                #region 执行客户更新
                                try
                                {
                                    erpdb.ExecuteNonQuery(updateerpcmd);
                                    // Same return-code rules as the category branch: -1124 reports
                                    // the duplicated user code, other nonzero values only the
                                    // name, and 0 stamps updateTime.
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(updateerpcmd, "ReturnValue"));
                                    if (ret == -1124)
                                    {
                                        sb.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", dr["name"].ToString(), erpRow["UserCode"]));
                                    }
                                    else if (ret != 0)
                                        sb.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    else
                                    {
                                        db.SetParameterValue(updatecmd, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(updatecmd);
                                    }
                                }
                                catch (Exception excror)
                                {
                                    sb.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), excror.Message));
                                }
                                #endregion
                                #endregion
                            }
                        }
                    }
                    break;
                // Unsupported strObject: ErrMsg says this kind is not supported, while ErrCode
                // keeps the 0 set earlier and sCName stays empty.
                default:
                    ErrMsg = "不支持该类型数据同步";
                    break; 

            }

            // Per-row failures change the result to ErrCode -1. The message becomes the completion
            // text followed by the collected lines, and it keeps a {0} placeholder for sCName.
            if (sb.Length > 0)
            {
                if (Direction == 0)
                {
                    // Braces in the collected text are doubled because ErrMsg is passed to
                    // string.Format below. A customer named "A{1}" becomes "A{{1}}" here and
                    // prints as "A{1}". Left unescaped, it would make Format throw FormatException
                    // for an argument that does not exist.
                    ErrMsg = "从CRM到辉煌同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从辉煌到CRM同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                ErrCode = -1;
            }
            // Fills {0} with sCName, which is "客户" for both supported kinds. The plain completion
            // and unsupported-kind messages contain no placeholder, so Format returns them
            // unchanged. The early returns above skip this line and keep their messages exactly as
            // written.
            ErrMsg = string.Format(ErrMsg, sCName);
        }
    }
    #endregion
}
