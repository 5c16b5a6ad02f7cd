/*
 * Copies customer and product records between the CRM database db and the ERP database erpdb, in
 * one direction per call. Direction 0 writes CRM rows into the ERP and 1 writes ERP rows into the
 * CRM, while strObject chooses customers of a category, a single customer, products of a category
 * or a single product. Each branch loads its source rows and checks the target, then prepares
 * lookup, add and update commands once, with parameter lists that depend on hhver. For each row it
 * updates the matching record or adds a new one. Row failures gather in sbErr and end as ErrCode
 * -1.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Frame.DataSync;
using ZalvoLio.Frame.Common;

/// <summary>
/// 财贸双全同步数据库类
/// </summary>
public partial class CrmErpDataSync2 : IDataSync
{
    /// <summary>
    /// 数据同步
    /// </summary>
    /// <param name="Direction">1:从财贸双全到CRM，0从crm到财贸双全</param>
    /// <param name="crmTypeid">CRM主分类</param>
    /// <param name="erpTypeid">ERP主分类</param>
    /// <param name="strObject">操作对象</param>
    /// <param name="Dep">部门，为空时默认001</param>
    /// <param name="ErrMsg">返回错误消息</param>
    /// <param name="ErrCode">返回错误代码</param>
    public void Synchronization_v11(int Direction,string crmTypeid,string erpTypeid,string strObject,string Dep, out string ErrMsg,out int ErrCode)
    {
        // ErrCode starts at 0. It becomes -1 in two cases: a failed ERP node check, which returns
        // early, or, at the end, when sbErr holds at least one row error. The completion text
        // chosen here is what the caller receives when every row succeeds, so it doubles as the
        // success message.
        ErrCode = 0;
        // Any Direction other than 0 gets the ERP-to-CRM completion text here. The inner switches
        // only have cases 0 and 1, so a value such as 2 runs no branch and returns this text
        // unchanged with ErrCode 0.
        if (Direction == 0)
        {
            ErrMsg = "从CRM到财贸双全数据同步完成";
        }
        else
        {
            ErrMsg = "从财贸双全到CRM数据同步完成";
        }
        // A null or empty Dep becomes "001". Dep is only read as chvDepartment when customers or
        // products are added to the CRM (Direction 1), so it has no effect on CRM-to-ERP runs.
        if (string.IsNullOrEmpty(Dep))
        {
            Dep = "001";
        }
        // Each failed row appends a line here and the loop goes on, so one bad record never stops
        // the others. After the switch, a non-empty builder turns ErrMsg into an error report and
        // sets ErrCode to -1.
        StringBuilder sbErr = new StringBuilder(); //错误记录对象

        // Command is reassigned several times inside each branch: first for the source query, then
        // for the node check, then for the per-row lookup. The loop uses whatever Command held
        // last before it started, so moving these blocks changes which query runs for each row.
        DbCommand Command;
        DbCommand Command2;
        // Add and update commands are built once per branch and reused for every source row,
        // changing only parameter values. A parameter set for one row and left untouched for the
        // next therefore keeps the earlier value, so new per-row fields must be set on every path.
        DbCommand cCommandAdd;
        DbCommand cCommandUpdate;
        DbCommand cCommandAdd2;

        // DataExists holds the target-side match for the current row and DataExists2 holds the CRM
        // contact lookup. Both are replaced on each iteration and are never read across rows.
        DataSet tbSource;
        DataSet tbErp;
        DataSet DataExists;
        DataSet DataExists2;
        // drSource (capital S) holds a lookup result, either the contact row or the matched ERP
        // row. The loop variables drsource and drSource4 hold the source row. drSource and
        // drsource differ only in letter case, so check which one each field access reads before
        // changing a mapping.
        DataRow drSource;

        // In the customer branches these hold first-classification ids for the CRM customer
        // template, for indexes 1 to 4 and 6 to 8. In the product branches the first three are
        // reused for product classifications 1 to 3, with 0 standing in when none exists.
        object objInterunitClassification1;  //crm主分类信息
        object objInterunitClassification2;
        object objInterunitClassification3;
        object objInterunitClassification4;
        object objInterunitClassification6;
        object objInterunitClassification7;
        object objInterunitClassification8;

        // This holds the id of the first contact classification by SortOrder. Every contact added
        // in the ERP-to-CRM customer branch is given this id as Classification1.
        object objInterunitClassification5; //crm联系人分类
        // num receives the return code of a stored procedure call. Every check that reads it
        // treats 0 as success, and any other value is written to sbErr.
        int num;
        // strObjectName replaces {0} in the final message. It stays empty for an unsupported
        // strObject, which the default case handles.
        string strObjectName = string.Empty;
        // Lower-casing makes the match case-insensitive, so "InterUnit" selects the "interunit"
        // branch. A null strObject throws here, before any database work starts.
        string strObject2 = strObject.ToLower();
      

        // "interunit" and "commodity" sync every record of a category or node. "isingle" and
        // "csingle" sync, in the CRM-to-ERP direction, only the one CRM record whose TypeID equals
        // crmTypeid.
        switch (strObject2)
        {
            // Both directions of this branch go through the ERP table btype. CRM-to-ERP uses the
            // procedures P_BAS_InsertB and P_BAS_UpdateB; ERP-to-CRM uses spCRM_InterunitAdd,
            // spCRM_LinkManAdd and a plain SQL update of CRM_Interunit.
            case "interunit":
                #region
                {
                    strObjectName = "客户";
                    switch (Direction)
                    {
                        // CRM to ERP: reads changed CRM customers of category crmTypeid, writes
                        // each into the ERP under node erpTypeid, then marks the CRM row as
                        // synced.
                        case 0:
                            #region 同步crm所有数据到ect
                            {
                                //从指定crm主分类获取所有的客户
                                Command = db.GetSqlStringCommand("SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name\r\n                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID\r\n                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )\r\n                                                            ");
                                // The query above returns CRM_Interunit rows that meet four
                                // conditions. They are not deleted and belong to style crmTypeid.
                                // They are audited, or their style has IsAudit 0, in which case
                                // the CASE yields 1 for every row. Their updateTime is null or
                                // older than ModifyDate. For example, a row with updateTime 10:00
                                // and ModifyDate 10:05 is returned; once it is pushed, updateTime
                                // becomes the current time and the row drops out.
                                db.AddInParameter(Command, "Style", DbType.AnsiString, crmTypeid);
                                // ExecuteDataSet puts all matching rows into Tables[0]. The null
                                // and table-count checks guard against a result without tables
                                // before Rows is read.
                                tbSource = db.ExecuteDataSet(Command);
                                // An empty source ends the call with ErrCode 0, so "nothing to
                                // sync" counts as success rather than an error, and the ERP node
                                // is never checked.
                                if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                                {
                                    ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                                    ErrCode = 0;
                                    return;
                                }
                                    

                                //获取联系人信息
                                Command2 = db.GetSqlStringCommand("SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, \r\n                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone\r\n                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                                // The contact query is given a customer id inside the loop.
                                // Ordering by DefaultLinkMan descending puts the default contact
                                // first, so top 1 returns it when one exists. If no contact is
                                // flagged default, the row returned is whichever the database
                                // yields first.
                                db.AddInParameter(Command2, "InterunitTypeID", DbType.AnsiString);

                                //设置更新时间
                                DbCommand CommandSetUpdateTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                                // This stamp runs only after a successful ERP add or update. It is
                                // what takes the customer out of the updateTime filter on the next
                                // run. Without it, the same unchanged row would be sent again on
                                // every call.
                                db.AddInParameter(CommandSetUpdateTime, "TypeID", DbType.AnsiString);

                                //查看财贸双全对应的类型是否存在
                                Command = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                                // The node erpTypeid must exist as an undeleted btype row. Every
                                // new customer is added under it as Parid.
                                erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                                tbErp = erpdb.ExecuteDataSet(Command);
                                // A missing or deleted node stops the call before any row is
                                // touched. This is the only early exit in the branch that reports
                                // ErrCode -1.
                                if (tbErp == null || tbErp.Tables.Count == 0 || tbErp.Tables[0].Rows.Count == 0)
                                {
                                    ErrMsg = "指定的财贸双全版客户节点不存在！";
                                    ErrCode = -1;
                                    return;
                                }
                                    

                                //判断该客户是否存在
                                Command = erpdb.GetSqlStringCommand("SELECT top 1 * FROM [Btype] where Fullname=@Fullname");
                                // Customers match on Fullname alone, across deleted and undeleted
                                // btype rows. A CRM customer whose Name equals an existing ERP
                                // Fullname therefore updates that record instead of creating a new
                                // one. top 1 without ORDER BY returns one of several same-named
                                // rows.
                                erpdb.AddInParameter(Command, "Fullname", DbType.AnsiString);

                                //添加 
                                cCommandAdd = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                                // ReturnValue captures the procedure's RETURN code, which the loop
                                // reads after each call. The inputs given values here, such as
                                // Parid, dbname and the zero totals and limits, stay the same for
                                // every row.
                                erpdb.AddParameter(cCommandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                                    // Parid is erpTypeid for every add, so each new customer
                                    // becomes a child of the checked node. Name and area start
                                    // empty but are overwritten for each row.
                                    erpdb.AddInParameter(cCommandAdd, "Parid", DbType.AnsiString, erpTypeid);
                                    erpdb.AddInParameter(cCommandAdd, "dbname", DbType.AnsiString, "btype");
                                    erpdb.AddInParameter(cCommandAdd, "FullName", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "Name", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "UserCode", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "area", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "TelAndAddress", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "PostCode", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "Person", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "taxNumber", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "account", DbType.AnsiString);
                                    // Opening totals, limits, rdate and deleted are fixed at zero.
                                    // A customer created by this sync therefore starts with no
                                    // balances, whatever the CRM row holds.
                                    erpdb.AddInParameter(cCommandAdd, "Artotal00", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cCommandAdd, "Aptotal00", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cCommandAdd, "Comment", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "namePy", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "isClient", DbType.Int32);
                                    erpdb.AddInParameter(cCommandAdd, "areaTypeId", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "fax", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "preprice", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "upperlimit", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cCommandAdd, "aplimit", DbType.AnsiString, "0");
                                    // rdate and deleted are Int32 with value 0, while the totals
                                    // and limits above are passed as the AnsiString "0".
                                    erpdb.AddInParameter(cCommandAdd, "rdate", DbType.Int32, 0);
                                    erpdb.AddInParameter(cCommandAdd, "deleted", DbType.Int32, 0);
                                    erpdb.AddInParameter(cCommandAdd, "BankAcount", DbType.AnsiString);
                                    erpdb.AddInParameter(cCommandAdd, "email", DbType.AnsiString);
                                    // The following blocks add inputs by hhver. isWeiWai goes to
                                    // CMSQII1101001 and the five GJPCW versions. AttnID, TaxRegNum
                                    // and the NewTypeID output go to the five GJPCW versions.
                                    // SettleId goes to GJPCW1401001, 1451001, 1481001 and 1581001.
                                    // Mobile and comment1 to comment8 go to 1451001, 1481001 and
                                    // 1581001. SettleMode goes to 1581001 only. A version missing
                                    // from a list sends fewer parameters.
                                    if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandAdd, "isWeiWai", DbType.Int32, 0);
                                    }
                                    if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandAdd, "AttnID", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "TaxRegNum", DbType.AnsiString, String.Empty);
                                        erpdb.AddOutParameter(cCommandAdd, "NewTypeID", DbType.String, 50);
                                    }
                                    if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandAdd, "@SettleId", DbType.String, String.Empty);
                                    }
                                    // Every version except RENMETRA88 takes an operator type id, which
                                    // is fixed to "00001".
                                    if (!hhver.Equals(SoftVer.RENMETRA88))
                                    {
                                        erpdb.AddInParameter(cCommandAdd, "etypeId", DbType.AnsiString, "00001");
                                    }
                                    if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandAdd, "Mobile", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment1", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment2", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment3", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment4", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment5", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment6", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment7", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandAdd, "comment8", DbType.AnsiString, String.Empty);
                                    }
                                    // SettleMode is the only extra input for GJPCW1581001 that is
                                    // declared without a value, and the loop below never assigns
                                    // it.
                                    if (hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandAdd, "SettleMode", DbType.Int32);
                                    }
                                
                                //修改
                                cCommandUpdate = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                                // The update command carries every btype input the procedure
                                // takes. The loop copies most values back from the matched ERP
                                // row, so fields the CRM does not supply are sent with their
                                // current ERP values rather than blank ones.
                                erpdb.AddParameter(cCommandUpdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                                erpdb.AddInParameter(cCommandUpdate, "typeId", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "dbname", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "FullName", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "name", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "UserCode", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "area", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "telAndAddress", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "postcode", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "person", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "taxnumber", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "account", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "Artotal00", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "Aptotal00", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "comment", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "namepy", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "isclient", DbType.Int32);
                                erpdb.AddInParameter(cCommandUpdate, "areaTypeId", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "fax", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "preprice", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "upperlimit", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "aplimit", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "rdate", DbType.Int32);
                                erpdb.AddInParameter(cCommandUpdate, "deleted", DbType.Int32);
                                erpdb.AddInParameter(cCommandUpdate, "bankacount", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "EMail", DbType.AnsiString);
                                    // The version-dependent update inputs follow the same version
                                    // lists as the add command. The exceptions are that no
                                    // NewTypeID output is declared and that SettleId starts
                                    // without a value.
                                    if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandUpdate, "isWeiWai", DbType.Int32, 0);
                                    }
                                    if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandUpdate, "AttnID", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "TaxRegNum", DbType.AnsiString, String.Empty);
                                    }
                                    if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        // SettleId has no initial value here. The loop fills it
                                        // from the matched row's SettleBtypeId, for the same four
                                        // versions.
                                        erpdb.AddInParameter(cCommandUpdate, "SettleId", DbType.AnsiString);
                                    }
                                    if (!hhver.Equals(SoftVer.RENMETRA88))
                                    {
                                        erpdb.AddInParameter(cCommandUpdate, "ETypeID", DbType.AnsiString, "00001");
                                    }
                                    if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandUpdate, "Mobile", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment1", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment2", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment3", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment4", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment5", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment6", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment7", DbType.AnsiString, String.Empty);
                                        erpdb.AddInParameter(cCommandUpdate, "comment8", DbType.AnsiString, String.Empty);
                                    }
                                    if (hhver == SoftVer.GJPCW1581001)
                                    {
                                        erpdb.AddInParameter(cCommandUpdate, "SettleMode", DbType.Int32);
                                    }

                                
                                //遍历数据源
                                object Person;
                                // Each row goes through the same steps: contact lookup, ERP match,
                                // then add or update. Each failure is logged to sbErr, so one bad
                                // customer does not block the rest.
                                foreach (DataRow drsource in tbSource.Tables[0].Rows)
                                {
                                            //先根据联系人主键查询联系人信息
                                            db.SetParameterValue(Command2, "InterunitTypeID", drsource["TypeID"]);
                                            // The contact result only feeds Person for a new ERP
                                            // customer. A customer with no contact gets an empty
                                            // Person.
                                            DataExists2 = db.ExecuteDataSet(Command2);
                                            if (DataExists2 != null && DataExists2.Tables.Count != 0 && DataExists2.Tables[0].Rows.Count != 0)
                                            {
                                                //包含数据
                                                drSource = DataExists2.Tables[0].Rows[0];

                                                // Only the name column of the chosen contact is
                                                // used. It passes through FunCommon.GetByteString
                                                // with 50 here, and again when the Person parameter
                                                // is set.
                                                Person = FunCommon.GetByteString(drSource["name"], 50);
                                            }
                                            else
                                            {
                                                Person = string.Empty;
                                            }
                                        

                                            //查看对方数据库中是否存在
                                            int isClient = 0;
                                            // The CRM Name is compared with the ERP Fullname using
                                            // the ERP database's own string comparison.
                                            erpdb.SetParameterValue(Command, "Fullname", drsource["name"]);
                                            DataExists = erpdb.ExecuteDataSet(Command);
                                            // Zero rows means the customer is new to the ERP. This
                                            // path adds it under erpTypeid with isClient fixed to
                                            // 1.
                                            if (DataExists.Tables[0].Rows.Count == 0)
                                            {
                                                isClient = 1;
                                                // CRM columns map to ERP inputs as follows:
                                                // SerialNumber to UserCode, Name to Name and
                                                // FullName, interunitNamepy to NamePy, TelePhone to
                                                // area, Field1 to TelAndAddress, Field5 to PostCode,
                                                // Field6 to account, Field2 to bankacount, Field3 to
                                                // TaxNumber, Description to Comment and Email to
                                                // Email. Each passes through FunCommon.GetByteString
                                                // with the number shown.
                                                erpdb.SetParameterValue(cCommandAdd, "UserCode", FunCommon.GetByteString(drsource["SerialNumber"], 26));
                                                erpdb.SetParameterValue(cCommandAdd, "Name", FunCommon.GetByteString(drsource["Name"], 26));
                                                erpdb.SetParameterValue(cCommandAdd, "NamePy", FunCommon.GetByteString(drsource["interunitNamepy"], 66));
                                                // Names such as "TelePhone" and "interunitNamepy"
                                                // differ in letter case from the SELECT list.
                                                // DataRow lookup by column name falls back to a
                                                // case-insensitive match, so they still resolve to
                                                // Telephone and interunitNamePy.
                                                erpdb.SetParameterValue(cCommandAdd, "area", FunCommon.GetByteString(drsource["TelePhone"], 66));
                                                erpdb.SetParameterValue(cCommandAdd, "TelAndAddress", FunCommon.GetByteString(drsource["Field1"], 66));
                                                erpdb.SetParameterValue(cCommandAdd, "Fax", FunCommon.GetByteString(drsource["Fax"], 50));
                                                erpdb.SetParameterValue(cCommandAdd, "PostCode", FunCommon.GetByteString(drsource["Field5"], 50));
                                                erpdb.SetParameterValue(cCommandAdd, "Person", FunCommon.GetByteString(Person, 50));
                                                erpdb.SetParameterValue(cCommandAdd, "account", FunCommon.GetByteString(drsource["Field6"], 50));
                                                erpdb.SetParameterValue(cCommandAdd, "bankacount", FunCommon.GetByteString(drsource["Field2"], 50));
                                                erpdb.SetParameterValue(cCommandAdd, "TaxNumber", FunCommon.GetByteString(drsource["Field3"], 50));
                                                erpdb.SetParameterValue(cCommandAdd, "FullName", FunCommon.GetByteString(drsource["Name"], 200));
                                                erpdb.SetParameterValue(cCommandAdd, "Comment", FunCommon.GetByteString(drsource["Description"], 1000));
                                                erpdb.SetParameterValue(cCommandAdd, "Email", FunCommon.GetByteString(drsource["Email"], 100));
                                                // isClient is 1 on this path. The single-customer
                                                // branch reads it from the target node instead.
                                                erpdb.SetParameterValue(cCommandAdd, "isclient", isClient);

                                                //执行添加
                                                try
                                                {
                                                    // ExecuteNonQuery runs the procedure first. Only
                                                    // after that is the ReturnValue parameter filled, so
                                                    // it must be read afterwards.
                                                    erpdb.ExecuteNonQuery(cCommandAdd);
                                                    num = Convert.ToInt32(erpdb.GetParameterValue(cCommandAdd, "ReturnValue"));
                                                    // A nonzero code logs only the customer name in
                                                    // brackets. Code 0 goes on to stamp updateTime,
                                                    // which is the only way the row leaves the pending
                                                    // set.
                                                    if (num != 0)
                                                    {
                                                        sbErr.AppendLine(string.Format("【{0}】", drsource["name"].ToString()));
                                                    }
                                                    else
                                                    {
                                                        //设置更新时间
                                                        db.SetParameterValue(CommandSetUpdateTime, "TypeID", drsource["TypeID"]);
                                                        db.ExecuteNonQuery(CommandSetUpdateTime);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Exceptions from the ERP call or from the CRM stamp
                                                    // are caught per row and logged with their message.
                                                    // The loop then moves to the next customer.
                                                    sbErr.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", drsource["name"].ToString(), ex.Message));
                                                }
                                            }
                                            else
                                            {
                                                //执行修改
                                                drSource = DataExists.Tables[0].Rows[0];
                                                // On the update path, Person is taken from the
                                                // matched ERP row, not from the CRM contact, so the
                                                // ERP contact name is kept as it is.
                                                Person = drSource["Person"];
                                                // If reading TypeID from the matched row throws, an
                                                // empty TypeID is sent instead, and the procedure
                                                // still runs for this row.
                                                try
                                                {
                                                    erpdb.SetParameterValue(cCommandUpdate, "TypeID", drSource["TypeID"]);
                                                }
                                                catch(Exception )
                                                {
                                                    erpdb.SetParameterValue(cCommandUpdate, "TypeID", "");
                                                }
                                                // The inputs below come from two rows. drSource, the
                                                // matched ERP record, supplies FullName, UserCode,
                                                // Name, NamePy, totals, AreaTypeId, isclient,
                                                // preprice, limits, deleted and rdate. drsource, the
                                                // CRM row, supplies area, address, fax, postcode,
                                                // account, bank, tax number, Comment and EMail.
                                                erpdb.SetParameterValue(cCommandUpdate, "dbname", "btype");
                                                erpdb.SetParameterValue(cCommandUpdate, "FullName", FunCommon.GetByteString(drSource["FullName"], 200));
                                                erpdb.SetParameterValue(cCommandUpdate, "UserCode", FunCommon.GetByteString(drSource["UserCode"], 26));
                                                erpdb.SetParameterValue(cCommandUpdate, "Name", FunCommon.GetByteString(drSource["Name"], 26));
                                                erpdb.SetParameterValue(cCommandUpdate, "NamePy", FunCommon.GetByteString(drSource["NamePy"], 66));
                                                erpdb.SetParameterValue(cCommandUpdate, "area", FunCommon.GetByteString(drsource["TelePhone"], 66));
                                                erpdb.SetParameterValue(cCommandUpdate, "telAndAddress", FunCommon.GetByteString(drsource["Field1"], 66));
                                                erpdb.SetParameterValue(cCommandUpdate, "Fax", FunCommon.GetByteString(drsource["Fax"], 50));
                                                erpdb.SetParameterValue(cCommandUpdate, "PostCode", FunCommon.GetByteString(drsource["Field5"], 50));
                                                erpdb.SetParameterValue(cCommandUpdate, "Person", FunCommon.GetByteString(Person, 50));
                                                erpdb.SetParameterValue(cCommandUpdate, "account", FunCommon.GetByteString(drsource["Field6"], 50));
                                                erpdb.SetParameterValue(cCommandUpdate, "bankacount", FunCommon.GetByteString(drsource["Field2"], 50));
                                                erpdb.SetParameterValue(cCommandUpdate, "TaxNumber", FunCommon.GetByteString(drsource["Field3"], 50));
                                                erpdb.SetParameterValue(cCommandUpdate, "Artotal00", drSource["Artotal00"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "Aptotal00", drSource["Aptotal00"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "AreaTypeId", drSource["AreaTypeId"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "Comment", FunCommon.GetByteString(drsource["Description"], 1000));
                                                // EMail is passed as the raw CRM value, without
                                                // GetByteString, whereas the add path limits it with
                                                // 100.
                                                erpdb.SetParameterValue(cCommandUpdate, "EMail", drsource["EMail"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "isclient", drSource["isclient"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "preprice", drSource["preprice"]);
                                                // The procedure's upperlimit input receives the
                                                // arlimit column of the matched ERP row.
                                                erpdb.SetParameterValue(cCommandUpdate, "upperlimit", drSource["arlimit"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "deleted", drSource["deleted"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "aplimit", drSource["aplimit"]);
                                                erpdb.SetParameterValue(cCommandUpdate, "rdate", drSource["rdate"]);
                                                // SettleId exists on the update command only for
                                                // these four versions, so it is set inside the same
                                                // version test.
                                                if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                                {
                                                    erpdb.SetParameterValue(cCommandUpdate, "SettleId", FunCommon.GetByteString(drSource["SettleBtypeId"], 50));
                                                }

                                                //执行修改
                                                try
                                                {
                                                    erpdb.ExecuteNonQuery(cCommandUpdate);
                                                    num = Convert.ToInt32(erpdb.GetParameterValue(cCommandUpdate, "ReturnValue"));
                                                    // Return code -1124 is reported together with the
                                                    // UserCode from the matched ERP row, which is the
                                                    // value that was sent. Any other nonzero code logs
                                                    // only the name, and 0 stamps updateTime.
                                                    if (num == -1124)
                                                    {
                                                        sbErr.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", drsource["name"].ToString(),drSource["UserCode"]));
                                                    }
                                                    else if (num != 0)
                                                    {
                                                        sbErr.AppendLine(string.Format("【{0}】", drsource["name"].ToString()));
                                                    }
                                                    else
                                                    {
                                                        //设置更新时间
                                                        db.SetParameterValue(CommandSetUpdateTime, "TypeID", drsource["TypeID"]);
                                                        // The CRM row is stamped only after the ERP update
                                                        // returned 0, in the same way as the add path.
                                                        db.ExecuteNonQuery(CommandSetUpdateTime);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    sbErr.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", drsource["name"].ToString(), ex.Message));
                                                }
                                            }
                                }
                            }
                            break;
                            #endregion

                        // ERP to CRM: reads ERP customers under erpTypeid and adds or updates
                        // CRM_Interunit rows of style crmTypeid, adding a contact when the ERP
                        // Person is not empty. Nothing is stamped in this direction, and the CRM
                        // rows are found by name on every run.
                        case 1:
                            #region  同步ect所有数据到crm
                            {
                                //从指定erp主分类获取所有的客户
                                Command = erpdb.GetSqlStringCommand("SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], \r\n                            [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], \r\n                            [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], \r\n                            [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], \r\n                            [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], \r\n                            [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]\r\n                            FROM [Btype] where  deleted=0 and  parId like @Typeid and sonnum=0");
                                // Appending % makes erpTypeid a prefix for LIKE on parid. For
                                // example, "00001" becomes "00001%", which matches parid "00001"
                                // and also "0000100003". sonnum=0 keeps only rows without
                                // children, and deleted=0 drops removed ones. The local erpTypeid
                                // keeps the % for the rest of the call.
                                erpTypeid += "%";
                                erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                                // An empty result returns with ErrCode 0, before the CRM category
                                // is checked.
                                tbSource = erpdb.ExecuteDataSet(Command);
                                if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                                {
                                    ErrMsg = "指定财贸双全版点下没有数据！";
                                    ErrCode = 0;
                                    return;
                                }
                                    

                                //获取模板主键
                                Command = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                                // The style row's UsetempletID names the template whose
                                // classifications are read below.
                                db.AddInParameter(Command, "TypeID", DbType.AnsiString, crmTypeid);
                                object templerId = db.ExecuteScalar(Command);
                                // ExecuteScalar returns null when no style row exists, which ends
                                // the call with ErrCode 0. A style whose UsetempletID is NULL
                                // yields DBNull, which passes this check.
                                if (templerId == null)
                                    
                                {
                                    ErrMsg = "指定的crm主分类不存在！";
                                    ErrCode = 0;
                                    return;
                                }

                                //根据模板主键获取分类1
                                objInterunitClassification1 = GetFirstInterunitClassification(1, templerId);
                                //根据模板主键获取分类2
                                objInterunitClassification2 = GetFirstInterunitClassification(2, templerId);
                                //根据模板主键获取分类3
                                objInterunitClassification3 = GetFirstInterunitClassification(3, templerId);
                                //根据模板主键获取分类4
                                objInterunitClassification4 = GetFirstInterunitClassification(4, templerId);
                                //根据模板主键获取分类6
                                objInterunitClassification6 = GetFirstInterunitClassification(6, templerId);
                                //根据模板主键获取分类7
                                objInterunitClassification7 = GetFirstInterunitClassification(7, templerId);
                                //根据模板主键获取分类8
                                objInterunitClassification8 = GetFirstInterunitClassification(8, templerId);

                                //获取联系人第一个分类
                                objInterunitClassification5 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                                objInterunitClassification1 = string.Empty;
                                objInterunitClassification2 = string.Empty;
                                objInterunitClassification3 = string.Empty;
                                objInterunitClassification4 = string.Empty;
                                objInterunitClassification6 = string.Empty;
                                objInterunitClassification7 = string.Empty;
                                objInterunitClassification8 = string.Empty;

                                //判断该客户是否存在
                                Command = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                                // A CRM customer matches when its Name equals the ERP FullName.
                                // ExecuteScalar takes the first column of the first row, so if
                                // several customers share a name, the typeid of one of them is
                                // used.
                                db.AddInParameter(Command, "Name", DbType.AnsiString);

                                //根据联系人主键和联系人姓名判断是否存在联系人
                                Command2 = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                                db.AddInParameter(Command2, "InterunitTypeID", DbType.AnsiString);
                                // Contacts match on both customer id and name. The update path
                                // therefore adds a contact only when that customer has none with
                                // exactly this name.
                                db.AddInParameter(Command2, "name", DbType.AnsiString);


                                //添加客户
                                cCommandAdd = db.GetStoredProcCommand("spCRM_InterunitAdd");
                                // The add procedure reports status through ReturnValue and returns
                                // the new customer id through the chvTypeID output. The loop then
                                // uses that id to attach the contact.
                                db.AddParameter(cCommandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                                db.AddInParameter(cCommandAdd, "chvSerialNumber", DbType.AnsiString);
                                // The creator id is fixed at "0000000000" for every customer
                                // created here. The same value is sent as ManagerTypeID further
                                // down.
                                db.AddInParameter(cCommandAdd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                                db.AddInParameter(cCommandAdd, "chvName", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvTelephone", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvFax", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvEmail", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvDescription", DbType.AnsiString);
                                // chvStyle is crmTypeid for every added customer, so new CRM
                                // customers land in the category named by the caller.
                                db.AddInParameter(cCommandAdd, "chvStyle", DbType.AnsiString, crmTypeid);
                                db.AddInParameter(cCommandAdd, "c1TypeID", DbType.String, objInterunitClassification1);
                                db.AddInParameter(cCommandAdd, "c2TypeID", DbType.String, objInterunitClassification2);
                                db.AddInParameter(cCommandAdd, "c3TypeID", DbType.String, objInterunitClassification3);
                                db.AddInParameter(cCommandAdd, "c4TypeID", DbType.String, objInterunitClassification4);
                                db.AddInParameter(cCommandAdd, "c5TypeID", DbType.String);
                                db.AddInParameter(cCommandAdd, "c6TypeID", DbType.String, objInterunitClassification6);
                                db.AddInParameter(cCommandAdd, "c7TypeID", DbType.String, objInterunitClassification7);
                                db.AddInParameter(cCommandAdd, "c8TypeID", DbType.String, objInterunitClassification8);
                                // The four numeric inputs are 0. Field4 and Field7 to Field35 are
                                // empty. Per row only the serial number, name, phone, fax, email,
                                // description and Field1 to 3, 5 and 6 change.
                                db.AddInParameter(cCommandAdd, "numDbl1", DbType.Decimal, 0);
                                db.AddInParameter(cCommandAdd, "numDbl2", DbType.Decimal, 0);
                                db.AddInParameter(cCommandAdd, "numDbl3", DbType.Decimal, 0);
                                db.AddInParameter(cCommandAdd, "numDbl4", DbType.Decimal, 0);
                                db.AddInParameter(cCommandAdd, "chvField1", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvField2", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvField3", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvField4", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField5", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvField6", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd, "chvField7", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField8", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField9", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField10", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField11", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField12", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField13", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField14", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField15", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField16", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField17", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField18", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField19", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField20", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField21", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField22", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField23", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField24", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField25", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField26", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField27", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField28", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField29", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField30", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField31", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField32", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField33", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField34", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "chvField35", DbType.AnsiString, string.Empty);

                                    // Dep, which defaults to "001", is the only department filled
                                    // in. The four extra department slots are empty with range 0.
                                    db.AddInParameter(cCommandAdd, "chvDepartment", DbType.AnsiString, Dep);
                                    db.AddInParameter(cCommandAdd, "intDepartmentRange", DbType.Int32, 0);
                                    db.AddInParameter(cCommandAdd, "chvDepartment1", DbType.AnsiString, string.Empty);
                                    db.AddInParameter(cCommandAdd, "intDepartment1Range", DbType.Int32, 0);
                                    db.AddInParameter(cCommandAdd, "chvDepartment2", DbType.AnsiString, string.Empty);
                                    db.AddInParameter(cCommandAdd, "intDepartment2Range", DbType.Int32, 0);
                                    db.AddInParameter(cCommandAdd, "chvDepartment3", DbType.AnsiString, string.Empty);
                                    db.AddInParameter(cCommandAdd, "intDepartment3Range", DbType.Int32, 0);
                                    db.AddInParameter(cCommandAdd, "chvDepartment4", DbType.AnsiString, string.Empty);
                                    db.AddInParameter(cCommandAdd, "intDepartment4Range", DbType.Int32, 0);

                                // The modifier and Classification4Name_DESCRIPTION are sent empty
                                // for every customer.
                                db.AddInParameter(cCommandAdd, "chvModifyer", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);

                                    // Three of these names carry an explicit "@" prefix, unlike
                                    // the other inputs of this command.
                                    db.AddInParameter(cCommandAdd, "@ManagerTypeID", DbType.String, "0000000000");
                                    db.AddInParameter(cCommandAdd, "@UserTypeID1", DbType.String, string.Empty);
                                    db.AddInParameter(cCommandAdd, "@UserTypeID2", DbType.String, string.Empty);

                                    // Longitude and Latitude are passed as null decimals, so no
                                    // coordinates are recorded.
                                    db.AddInParameter(cCommandAdd, "@Longitude", DbType.Decimal, null);
                                    db.AddInParameter(cCommandAdd, "@Latitude", DbType.Decimal, null);

                                // chvTypeID is an output of up to 30 characters. The loop reads it
                                // back as the new customer's id.
                                db.AddOutParameter(cCommandAdd, "chvTypeID", DbType.AnsiString, 30);

                                //添加联系人

                                cCommandAdd2 = db.GetStoredProcCommand("spCRM_LinkManAdd");
                                // The contact add command is built once. Per row only
                                // chvInterunitTypeID and chvName change, and all other contact
                                // fields stay empty.
                                db.AddInParameter(cCommandAdd2, "chvInterunitTypeID", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd2,"chvCreatorTypeID",DbType.AnsiString,"0000000000");
                                db.AddInParameter(cCommandAdd2, "chvName", DbType.AnsiString);
                                db.AddInParameter(cCommandAdd2, "chvSex", DbType.AnsiString, string.Empty);
                                // Birthday is given as the string "1900-1-1" for a DateTime
                                // parameter, so every contact created here carries that date.
                                db.AddInParameter(cCommandAdd2, "dtmBirthday", DbType.DateTime, "1900-1-1");
                                db.AddInParameter(cCommandAdd2, "chvJob", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvDepartment", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvOfficePhone", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvFax", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvPersonEMail", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvMailAddress", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvAddress", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvPostalCode", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvHomePhone", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvCall", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvMobilePhone", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvMimiPhone", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvDescription", DbType.AnsiString, string.Empty);
                                // chvDefaultLinkMan is 1, so each contact this sync creates is
                                // flagged as default, even when the customer already has one.
                                db.AddInParameter(cCommandAdd2, "chvDefaultLinkMan", DbType.Int32, 1);
                                db.AddInParameter(cCommandAdd2, "QQNum", DbType.String, string.Empty);
                                db.AddInParameter(cCommandAdd2, "Instrist", DbType.String, string.Empty);
                                db.AddInParameter(cCommandAdd2, "Hometown", DbType.String, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField1", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField2", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField3", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField4", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField5", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField6", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField7", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField8", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField9", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField10", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField11", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField12", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField13", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField14", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField15", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField16", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField17", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField18", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField19", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cCommandAdd2, "chvField20", DbType.AnsiString, string.Empty);
                                // isSL is fixed at 1 for every contact created here.
                                db.AddInParameter(cCommandAdd2, "isSL", DbType.Int32, 1);
                                // chvTypeID is the contact procedure's output. No ReturnValue is
                                // declared, so contact failures only surface as exceptions.
                                db.AddOutParameter(cCommandAdd2, "chvTypeID", DbType.AnsiString, 30);
                                //默认第一个分类
                                db.AddInParameter(cCommandAdd2, "Classification1", DbType.Int32, objInterunitClassification5);

                                //更新客户
                                cCommandUpdate = db.GetSqlStringCommand("update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,\r\n                            \t                                            [Fax] = @chvFax,\r\n\t                                                                        [Email] = @chvEmail,\r\n\t                                                                        [Description] = @chvDescription,\r\n\t                                                                        [Field1] = @chvField1,\r\n\t                                                                        [Field2] = @chvField2,\r\n\t                                                                        [Field3] = @chvField3,\r\n\t                                                                        [Field5] = @chvField5,\r\n\t                                                                        [Field6] = @chvField6 where TypeID=@Typeid");

                                // The customer update is plain SQL. It overwrites SerialNumber,
                                // Name, Telephone, Fax, Email, Description and Field1 to 3, 5 and
                                // 6, and sets ModifyDate to now. Style and classifications stay as
                                // they are. Because ModifyDate moves forward, the customer then
                                // passes the updateTime filter of the CRM-to-ERP query.
                                db.AddInParameter(cCommandUpdate, "chvSerialNumber", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvName", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvTelephone", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvFax", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvEmail", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvDescription", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvField1", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvField2", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvField3", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvField5", DbType.AnsiString);
                                db.AddInParameter(cCommandUpdate, "chvField6", DbType.AnsiString);
                                // Typeid is the WHERE key and is set per row from the found CRM
                                // id.
                                db.AddInParameter(cCommandUpdate, "Typeid", DbType.AnsiString);

                                // ERP rows are processed one at a time. The lookup runs before the
                                // try, and the add or update, plus any contact insert, run inside
                                // it, so an exception there logs this row and continues.
                                foreach (DataRow drSource4 in tbSource.Tables[0].Rows)
                                {
                                        db.SetParameterValue(Command, "Name", drSource4["FullName"]);
                                        // ExecuteScalar returns null when no CRM customer has this
                                        // name, which selects the add path.
                                        object CrmardId = db.ExecuteScalar(Command);

                                        //如果客户存在则修改，不存在则添加
                                        try
                                        {
                                            // Add when the name is new, otherwise update. In both
                                            // cases the serial number is UserCode followed by
                                            // typeId, limited with 30. For example, UserCode "A01"
                                            // and typeId "00002" give "A0100002", and a DBNull
                                            // UserCode contributes nothing.
                                            if (CrmardId==null)
                                            {
                                                //添加
                                                db.SetParameterValue(cCommandAdd, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr( drSource4["UserCode"]+drSource4["typeId"].ToString()),30));
                                                // ERP columns map to CRM inputs as follows: FullName
                                                // to chvName, area to chvTelephone, fax, email,
                                                // comment to chvDescription, telAndAddress to
                                                // Field1, Bankacount to Field2, TaxNumber to Field3,
                                                // PostCode to Field5 and BankAndAcount to Field6.
                                                db.SetParameterValue(cCommandAdd, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["FullName"]),400));
                                                db.SetParameterValue(cCommandAdd, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["area"]),200));
                                                db.SetParameterValue(cCommandAdd, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["fax"]),200));
                                                db.SetParameterValue(cCommandAdd, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["email"]), 100));
                                                db.SetParameterValue(cCommandAdd, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["comment"]),8000));
                                                db.SetParameterValue(cCommandAdd, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["telAndAddress"]), 100));
                                                db.SetParameterValue(cCommandAdd, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["Bankacount"]), 100));
                                                db.SetParameterValue(cCommandAdd, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["TaxNumber"]),100));
                                                db.SetParameterValue(cCommandAdd, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["PostCode"]),100));
                                                db.SetParameterValue(cCommandAdd, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["BankAndAcount"]),100));

                                                // The output id is read right after the call.
                                                // CrmardId is replaced with it before the status is
                                                // known.
                                                db.ExecuteNonQuery(cCommandAdd);
                                                CrmardId = db.GetParameterValue(cCommandAdd, "chvTypeID");
                                                // Codes -102 and -101 are reported as "already
                                                // exists" and "duplicate serial number". Any other
                                                // nonzero code is reported as unknown. Only code 0
                                                // goes on to add a contact.
                                                num = Convert.ToInt32(erpdb.GetParameterValue(cCommandAdd, "ReturnValue"));
                                                if (num != 0)
                                                {
                                                    if(num==-102)
                                                    sbErr.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr( drSource4["FullName"])));
                                                    else if (num == -101)
                                                    {
                                                        sbErr.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(drSource4["FullName"])));
                                                    }
                                                    else
                                                    {
                                                        sbErr.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(drSource4["FullName"])));
                                                    }
                                                }
                                                else
                                                {
                                                    //添加联系人
                                                    if (Utility.ConvertToStr(drSource4["Person"]).Length > 0)
                                                    {
                                                        // A contact is added only when the ERP Person field
                                                        // is non-empty. No duplicate check is needed, since
                                                        // the customer was just created.
                                                        db.SetParameterValue(cCommandAdd2, "chvInterunitTypeID", CrmardId);
                                                        db.SetParameterValue(cCommandAdd2, "chvName", drSource4["Person"]);
                                                        db.ExecuteNonQuery(cCommandAdd2);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //修改
                                                db.SetParameterValue(cCommandUpdate, "Typeid", CrmardId);
                                                // The update uses the same field mapping and
                                                // serial-number formula as the add, keyed by the CRM
                                                // typeid that was found.
                                                db.SetParameterValue( cCommandUpdate, "chvSerialNumber", FunCommon.GetByteString( Utility.ConvertToStr( drSource4["UserCode"]+drSource4["typeId"].ToString()),30));
                                                 db.SetParameterValue(cCommandUpdate, "chvName", FunCommon.GetByteString(Utility.ConvertToStr( drSource4["FullName"]),400));
                                                 db.SetParameterValue(cCommandUpdate, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr( drSource4["area"]),200));
                                                 db.SetParameterValue(cCommandUpdate, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr( drSource4["fax"]),200));
                                                 db.SetParameterValue(cCommandUpdate, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr( drSource4["email"]),100));
                                                 db.SetParameterValue(cCommandUpdate, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["comment"]),8000));
                                                 db.SetParameterValue(cCommandUpdate, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["telAndAddress"]), 100));
                                                 db.SetParameterValue(cCommandUpdate, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["BankAcount"]), 100));
                                                 db.SetParameterValue(cCommandUpdate, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["TaxNumber"]), 100));
                                                db.SetParameterValue(cCommandUpdate, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["PostCode"]), 100));
                                                db.SetParameterValue(cCommandUpdate, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(drSource4["BankAndAcount"]), 100));
                                                // After the update, the ERP contact name is added
                                                // only if the customer has no contact of that name,
                                                // so rerunning the sync does not multiply contacts.
                                                // A changed ERP name adds a second contact; the old
                                                // one is not renamed.
                                                db.ExecuteNonQuery(cCommandUpdate);
                                                //联系人不存在时添加
                                                if (Utility.ConvertToStr(drSource4["Person"]).Length > 0)
                                                {
                                                    db.SetParameterValue(Command2, "InterunitTypeID", CrmardId);
                                                    db.SetParameterValue(Command2, "name",drSource4["Person"]);
                                                    // A null scalar means no contact with this name
                                                    // exists for the customer.
                                                    object objLMTypeId = db.ExecuteScalar(Command2);
                                                    if (objLMTypeId == null)
                                                    {
                                                        db.SetParameterValue(cCommandAdd2, "chvInterunitTypeID", CrmardId);
                                                        db.SetParameterValue(cCommandAdd2, "chvName", drSource4["Person"]);
                                                        db.ExecuteNonQuery(cCommandAdd2);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The log line names the ERP FullName and the
                                            // exception text.
                                            sbErr.AppendLine(string.Format("从财贸双全到CRM同步客户【{0}】发生错误：{1}！", drSource4["FullName"].ToString(), ex.Message));
                                        }
                                }
                            }
                            #endregion
                            break;
                    }
                    break;
                }
                #endregion
            // Single-customer variant. Only Direction 0 is handled; any other Direction leaves the
            // completion text unchanged and ErrCode 0.
            case "isingle":
                #region 
                {
                    strObjectName = "客户";
                    switch (Direction)
                    {
                        // CRM to ERP for one customer. The steps mirror the category branch, but
                        // isClient comes from the target node, and the update does not set
                        // SettleId.
                        case 0:
                            #region 同步crm所有数据到ect
                            {
                                //从指定crm主键获取客户
                                Command = db.GetSqlStringCommand("SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name\r\n                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID\r\n                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )\r\n                                                            ");
                                // The query filters on TypeID instead of Style, so crmTypeid here
                                // is a customer id. The audit and updateTime conditions still
                                // apply.
                                db.AddInParameter(Command, "typeId", DbType.AnsiString, crmTypeid);
                                tbSource = db.ExecuteDataSet(Command);
                                // If the customer is unchanged since its last sync, or is
                                // unaudited or deleted, no row comes back and the call returns
                                // with ErrCode 0.
                                if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                                {
                                    ErrMsg = "没有客户数据需要同步！";
                                    ErrCode = 0;
                                    return;
                                }


                                //获取联系人信息
                                Command2 = db.GetSqlStringCommand("SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, \r\n                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone\r\n                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                                db.AddInParameter(Command2, "InterunitTypeID", DbType.AnsiString);

                                //设置更新时间
                                DbCommand CommandSetUpdateTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                                db.AddInParameter(CommandSetUpdateTime, "TypeID", DbType.AnsiString);

                                //查看财贸双全对应的类型是否存在
                                Command = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                                // The node check is the same as in the category branch: a missing
                                // or deleted node returns ErrCode -1.
                                erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                                tbErp = erpdb.ExecuteDataSet(Command);
                                if (tbErp == null || tbErp.Tables.Count == 0 || tbErp.Tables[0].Rows.Count == 0)
                                {
                                    ErrMsg = "指定的财贸双全版客户节点不存在！";
                                    ErrCode = -1;
                                    return;
                                }


                                //判断该客户是否存在
                                Command = erpdb.GetSqlStringCommand("SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal] FROM [Btype] where Fullname=@Fullname");
                                // The column list is explicit here, but matching is still on
                                // Fullname alone, across deleted and undeleted rows.
                                erpdb.AddInParameter(Command, "Fullname", DbType.AnsiString);

                                //添加 
                                cCommandAdd = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                                // The add command is built the same way as in the category branch,
                                // with the same version-dependent inputs.
                                erpdb.AddParameter(cCommandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                                erpdb.AddInParameter(cCommandAdd, "Parid", DbType.AnsiString, erpTypeid);
                                erpdb.AddInParameter(cCommandAdd, "dbname", DbType.AnsiString, "btype");
                                erpdb.AddInParameter(cCommandAdd, "FullName", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "Name", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandAdd, "UserCode", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "area", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandAdd, "TelAndAddress", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "PostCode", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "Person", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "taxNumber", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "account", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "Artotal00", DbType.AnsiString, "0");
                                erpdb.AddInParameter(cCommandAdd, "Aptotal00", DbType.AnsiString, "0");
                                erpdb.AddInParameter(cCommandAdd, "Comment", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "namePy", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "isClient", DbType.Int32);
                                erpdb.AddInParameter(cCommandAdd, "areaTypeId", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandAdd, "fax", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "preprice", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandAdd, "upperlimit", DbType.AnsiString, "0");
                                erpdb.AddInParameter(cCommandAdd, "aplimit", DbType.AnsiString, "0");
                                erpdb.AddInParameter(cCommandAdd, "rdate", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "deleted", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "BankAcount", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandAdd, "email", DbType.AnsiString);
                                if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandAdd, "isWeiWai", DbType.Int32, 0);
                                }
                                if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandAdd, "AttnID", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "TaxRegNum", DbType.AnsiString, String.Empty);
                                    erpdb.AddOutParameter(cCommandAdd, "NewTypeID", DbType.String, 50);
                                }
                                if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandAdd, "@SettleId", DbType.String, String.Empty);
                                }
                                if (!hhver.Equals(SoftVer.RENMETRA88))
                                {
                                    erpdb.AddInParameter(cCommandAdd, "etypeId", DbType.AnsiString, "00001");
                                }
                                if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandAdd, "Mobile", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment1", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment2", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment3", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment4", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment5", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment6", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment7", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandAdd, "comment8", DbType.AnsiString, String.Empty);
                                }
                                if (hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandAdd, "SettleMode", DbType.Int32);
                                }

                                //修改
                                cCommandUpdate = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                                erpdb.AddParameter(cCommandUpdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                                erpdb.AddInParameter(cCommandUpdate, "typeId", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "dbname", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "FullName", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "name", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "UserCode", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "area", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "telAndAddress", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "postcode", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "person", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "taxnumber", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "account", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "Artotal00", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "Aptotal00", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "comment", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "namepy", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "isclient", DbType.Int32);
                                erpdb.AddInParameter(cCommandUpdate, "areaTypeId", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "fax", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "preprice", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "upperlimit", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "aplimit", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "rdate", DbType.Int32);
                                erpdb.AddInParameter(cCommandUpdate, "deleted", DbType.Int32);
                                erpdb.AddInParameter(cCommandUpdate, "bankacount", DbType.AnsiString);
                                erpdb.AddInParameter(cCommandUpdate, "EMail", DbType.AnsiString);
                                if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandUpdate, "isWeiWai", DbType.Int32, 0);
                                }
                                if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandUpdate, "AttnID", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "TaxRegNum", DbType.AnsiString, String.Empty);
                                }
                                if (!hhver.Equals(SoftVer.RENMETRA88))
                                {
                                    erpdb.AddInParameter(cCommandUpdate, "ETypeID", DbType.AnsiString, "00001");
                                }
                                if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandUpdate, "Mobile", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment1", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment2", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment3", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment4", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment5", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment6", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment7", DbType.AnsiString, String.Empty);
                                    erpdb.AddInParameter(cCommandUpdate, "comment8", DbType.AnsiString, String.Empty);
                                    // Here SettleId is declared only for these three versions and
                                    // keeps an empty value, since the loop below never sets it.
                                    erpdb.AddInParameter(cCommandUpdate, "@SettleId", DbType.String, String.Empty);
                                }
                                if (hhver == SoftVer.GJPCW1581001)
                                {
                                    erpdb.AddInParameter(cCommandUpdate, "SettleMode", DbType.Int32);
                                }

                                //获取指定节点的客户类型
                                DbCommand CommandIsClient = erpdb.GetSqlStringCommand("select isClient from btype where deleted = 0 and  typeId=@typeId");
                                // New customers copy isClient from the target node itself, instead
                                // of having it fixed to 1.
                                erpdb.AddInParameter(CommandIsClient, "typeId", DbType.AnsiString, erpTypeid);

                                //遍历数据源
                                object Person;
                                // Each row goes through a contact lookup, an ERP match, then add
                                // or update, and errors are logged per row.
                                foreach (DataRow drsource in tbSource.Tables[0].Rows)
                                {
                                    //先根据联系人主键查询联系人信息
                                    db.SetParameterValue(Command2, "InterunitTypeID", drsource["TypeID"]);
                                    DataExists2 = db.ExecuteDataSet(Command2);
                                    if (DataExists2 != null && DataExists2.Tables.Count != 0 && DataExists2.Tables[0].Rows.Count != 0)
                                    {
                                        //包含数据
                                        drSource = DataExists2.Tables[0].Rows[0];

                                        // The default contact's name becomes Person for a new ERP
                                        // customer. Without a contact, Person is empty.
                                        Person = FunCommon.GetByteString(drSource["name"], 50);
                                    }
                                    else
                                    {
                                        Person = string.Empty;
                                    }


                                    //查看对方数据库中是否存在
                                    int isClient = 0;
                                    erpdb.SetParameterValue(Command, "Fullname", drsource["name"]);
                                    DataExists = erpdb.ExecuteDataSet(Command);
                                    // No match means an add under erpTypeid. A match means an
                                    // update of that ERP record.
                                    if (DataExists.Tables[0].Rows.Count == 0)
                                    {
                                        // The scalar is unboxed to int. The cast runs before the
                                        // try, so a NULL or non-int isClient throws out of the
                                        // method instead of being logged for the row.
                                        isClient = (int)erpdb.ExecuteScalar(CommandIsClient);
                                        erpdb.SetParameterValue(cCommandAdd, "UserCode", FunCommon.GetByteString(drsource["SerialNumber"], 26));
                                        erpdb.SetParameterValue(cCommandAdd, "Name", FunCommon.GetByteString(drsource["Name"], 26));
                                        erpdb.SetParameterValue(cCommandAdd, "NamePy", FunCommon.GetByteString(drsource["interunitNamepy"], 66));
                                        erpdb.SetParameterValue(cCommandAdd, "area", FunCommon.GetByteString(drsource["TelePhone"], 66));
                                        erpdb.SetParameterValue(cCommandAdd, "TelAndAddress", FunCommon.GetByteString(drsource["Field1"], 66));
                                        erpdb.SetParameterValue(cCommandAdd, "Fax", FunCommon.GetByteString(drsource["Fax"], 50));
                                        erpdb.SetParameterValue(cCommandAdd, "PostCode", FunCommon.GetByteString(drsource["Field5"], 50));
                                        erpdb.SetParameterValue(cCommandAdd, "Person", FunCommon.GetByteString(Person, 50));
                                        erpdb.SetParameterValue(cCommandAdd, "account", FunCommon.GetByteString(drsource["Field6"], 50));
                                        erpdb.SetParameterValue(cCommandAdd, "bankacount", FunCommon.GetByteString(drsource["Field2"], 50));
                                        erpdb.SetParameterValue(cCommandAdd, "TaxNumber", FunCommon.GetByteString(drsource["Field3"], 50));
                                        erpdb.SetParameterValue(cCommandAdd, "FullName", FunCommon.GetByteString(drsource["Name"], 200));
                                        erpdb.SetParameterValue(cCommandAdd, "Comment", FunCommon.GetByteString(drsource["Description"], 1000));
                                        erpdb.SetParameterValue(cCommandAdd, "Email", FunCommon.GetByteString(drsource["Email"], 100));
                                        // isclient carries the node's value read above, so the new
                                        // customer has the same type as its parent node.
                                        erpdb.SetParameterValue(cCommandAdd, "isclient", isClient);

                                        //执行添加
                                        try
                                        {
                                            // The return code is read after execution. Zero stamps
                                            // the CRM row; anything else logs the name.
                                            erpdb.ExecuteNonQuery(cCommandAdd);
                                            num = Convert.ToInt32(erpdb.GetParameterValue(cCommandAdd, "ReturnValue"));
                                            if (num != 0)
                                            {
                                                sbErr.AppendLine(string.Format("【{0}】", drsource["name"].ToString()));
                                            }
                                            else
                                            {
                                                //设置更新时间
                                                db.SetParameterValue(CommandSetUpdateTime, "TypeID", drsource["TypeID"]);
                                                db.ExecuteNonQuery(CommandSetUpdateTime);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            sbErr.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", drsource["name"].ToString(), ex.Message));
                                        }
                                    }
                                    else
                                    {
                                        //执行修改
                                        drSource = DataExists.Tables[0].Rows[0];
                                        // The update path uses the same two-row mapping as the
                                        // category branch: identity and accounting fields from the
                                        // matched ERP row, contact and description fields from the
                                        // CRM row.
                                        Person = drSource["Person"];
                                        try
                                        {
                                            // If TypeID cannot be read, an empty value is sent
                                            // instead.
                                            erpdb.SetParameterValue(cCommandUpdate, "TypeID", drSource["TypeID"]);
                                        }
                                        catch (Exception)
                                        {
                                            erpdb.SetParameterValue(cCommandUpdate, "TypeID", "");
                                        }
                                        erpdb.SetParameterValue(cCommandUpdate, "dbname", "btype");
                                        erpdb.SetParameterValue(cCommandUpdate, "FullName", FunCommon.GetByteString(drSource["FullName"], 200));
                                        erpdb.SetParameterValue(cCommandUpdate, "UserCode", FunCommon.GetByteString(drSource["UserCode"], 26));
                                        erpdb.SetParameterValue(cCommandUpdate, "Name", FunCommon.GetByteString(drSource["Name"], 26));
                                        erpdb.SetParameterValue(cCommandUpdate, "NamePy", FunCommon.GetByteString(drSource["NamePy"], 66));
                                        erpdb.SetParameterValue(cCommandUpdate, "area", FunCommon.GetByteString(drsource["TelePhone"], 66));
                                        erpdb.SetParameterValue(cCommandUpdate, "telAndAddress", FunCommon.GetByteString(drsource["Field1"], 66));
                                        erpdb.SetParameterValue(cCommandUpdate, "Fax", FunCommon.GetByteString(drsource["Fax"], 50));
                                        erpdb.SetParameterValue(cCommandUpdate, "PostCode", FunCommon.GetByteString(drsource["Field5"], 50));
                                        erpdb.SetParameterValue(cCommandUpdate, "Person", FunCommon.GetByteString(Person, 50));
                                        erpdb.SetParameterValue(cCommandUpdate, "account", FunCommon.GetByteString(drsource["Field6"], 50));
                                        erpdb.SetParameterValue(cCommandUpdate, "bankacount", FunCommon.GetByteString(drsource["Field2"], 50));
                                        erpdb.SetParameterValue(cCommandUpdate, "TaxNumber", FunCommon.GetByteString(drsource["Field3"], 50));
                                        // Totals, AreaTypeId, isclient, preprice, limits, deleted
                                        // and rdate are copied from the ERP row, so the update
                                        // does not change them.
                                        erpdb.SetParameterValue(cCommandUpdate, "Artotal00", drSource["Artotal00"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "Aptotal00", drSource["Aptotal00"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "AreaTypeId", drSource["AreaTypeId"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "Comment", FunCommon.GetByteString(drsource["Description"], 1000));
                                        erpdb.SetParameterValue(cCommandUpdate, "EMail", drsource["EMail"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "isclient", drSource["isclient"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "preprice", drSource["preprice"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "upperlimit", drSource["arlimit"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "deleted", drSource["deleted"]);
                                        erpdb.SetParameterValue(cCommandUpdate, "aplimit", drSource["aplimit"]);
                                        // SettleId and SettleMode are not set per row here.
                                        erpdb.SetParameterValue(cCommandUpdate, "rdate", drSource["rdate"]);

                                        //执行修改
                                        try
                                        {
                                            erpdb.ExecuteNonQuery(cCommandUpdate);
                                            num = Convert.ToInt32(erpdb.GetParameterValue(cCommandUpdate, "ReturnValue"));
                                            // -1124 is reported with the ERP UserCode. Other
                                            // nonzero codes log the name, and 0 stamps updateTime.
                                            if (num == -1124)
                                            {
                                                sbErr.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", drsource["name"].ToString(), drSource["UserCode"]));
                                            }
                                            else if (num != 0)
                                            {
                                                sbErr.AppendLine(string.Format("【{0}】", drsource["name"].ToString()));
                                            }
                                            else
                                            {
                                                //设置更新时间
                                                db.SetParameterValue(CommandSetUpdateTime, "TypeID", drsource["TypeID"]);
                                                db.ExecuteNonQuery(CommandSetUpdateTime);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            sbErr.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", drsource["name"].ToString(), ex.Message));
                                        }
                                    }
                                }
                            }
                            break;
                        #endregion
                    }
                    break;
                }
                #endregion
            // The product branches use the ERP table ptype with P_BAS_InsertP and P_BAS_updateP,
            // and CRM_Commodity on the CRM side.
            case "commodity":
                #region
            {
                // The product label set here replaces {0} in the final message.
                strObjectName = "商品";
                switch (Direction)
                {
                    // CRM to ERP for products: changed products of category crmTypeid are added or
                    // updated under ERP node erpTypeid.
                    case 0:
                        #region 同步crm所有数据到ect
                        {
                            //从指定crm主分类获取所有的商品
                            Command = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@style and (updateTime is null or updateTime<ModifyDate)");
                            // Products are chosen by style and by the updateTime/ModifyDate test
                            // alone. No audit or deletion filter applies here.
                            db.AddInParameter(Command, "style", DbType.AnsiString, crmTypeid);
                            tbSource = db.ExecuteDataSet(Command);

                            // An empty result returns with ErrCode 0, before the node check.
                            if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "没有商品数据需要同步！";
                                ErrCode = 0;
                                return;
                            }


                            //设置更新时间
                            DbCommand CommandSetUpdateTime = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            // This stamp marks a CRM product as synced, which keeps it out of the
                            // next run until it is modified again.
                            db.AddInParameter(CommandSetUpdateTime, "TypeID", DbType.AnsiString);


                            //查看财贸双全对应的类型是否存在
                            Command = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                            // The product node must exist in ptype and be undeleted; otherwise the
                            // call returns with ErrCode -1.
                            erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                            tbErp = erpdb.ExecuteDataSet(Command);
                            if (tbErp == null || tbErp.Tables.Count == 0 || tbErp.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的分销商品节点不存在！";
                                ErrCode = -1;
                                return;
                            }
                            

                            //判断该商品是否存在
                            Command = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where Fullname=@Fullname or (usercode=@usercode and deleted<>1)");
                            // A product matches if either holds: Fullname equals the CRM Name,
                            // deleted or not, or usercode equals the limited SerialNumber among
                            // rows whose deleted is not 1. top 1 without ordering picks one of
                            // several matches.
                            erpdb.AddInParameter(Command, "Fullname", DbType.AnsiString);
                            erpdb.AddInParameter(Command, "usercode", DbType.AnsiString);
                            erpdb.AddInParameter(Command, "parId", DbType.AnsiString);


                            //添加
                            cCommandAdd = erpdb.GetStoredProcCommand("P_BAS_InsertP");
                            // Add inputs are fixed defaults except UserCode, FullName, Standard,
                            // Area, Preprice1, Comment and namepy, which the loop sets per row.
                            // UnitRate1 and UnitRate2 default to 1, and every other price defaults
                            // to 0.
                            erpdb.AddInParameter(cCommandAdd, "Parid", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(cCommandAdd, "DbName", DbType.AnsiString, "PType");
                            erpdb.AddInParameter(cCommandAdd, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandAdd, "BTypeID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "SafeDaycount", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "GoodsProp", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandAdd, "Standard", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Type", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Area", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Unit1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Unit2", DbType.AnsiString, string.Empty);
                            // With both unit rates at 1, a new product's extra units convert one
                            // to one.
                            erpdb.AddInParameter(cCommandAdd, "UnitRate1", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandAdd, "UnitRate2", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandAdd, "preprice1", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice2", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice3", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice4", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "LifeMonth", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "LifeDay", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "CostMode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "Comment", DbType.String, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "BarCode", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "preprice5", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice6", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "Price9", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "uselistcode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "Assist", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "Serial", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "classp2", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "BrandType", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "deleted", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandAdd, "MinSalePrice", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "IsTaxPrice", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandAdd, "Custom1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Custom2 ", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "UnitOther", DbType.AnsiString, string.Empty);
                            // CheckCustom is sent only for versions outside the five GJPCW values,
                            // which is the reverse of the other version blocks.
                            if (hhver != SoftVer.GJPCW1351001 && hhver != SoftVer.GJPCW1401001 && hhver != SoftVer.GJPCW1451001 && hhver != SoftVer.GJPCW1481001 && hhver != SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "CheckCustom", DbType.Int16, 0);
                            }
                            // PTypeID is an output of up to 50 characters. No ReturnValue is
                            // declared for this procedure, so the loop judges adds by the
                            // affected-row count.
                            erpdb.AddOutParameter(cCommandAdd, "PTypeID", DbType.AnsiString, 50);
                            erpdb.AddInParameter(cCommandAdd, "QuotePrice ", DbType.Decimal, 0);

                            // Product version blocks: PObject goes to GJPCW1351001 only. Ktypeid
                            // to ManSerialNum go to all five GJPCW versions. bPurchase to bCustom4
                            // go to 1401001, 1451001, 1481001 and 1581001. Units, comment1 to 8
                            // and BarCode1 to 2 go to 1451001, 1481001 and 1581001. ShelfLife,
                            // TakeOut and Tax go to 1581001 only.
                            if (hhver == SoftVer.GJPCW1351001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "PObject", DbType.Int32, 0);
                            }
                            if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "Ktypeid", DbType.String, String.Empty);
                                // SafeQty gets the double literal 0.000, which is sent as zero.
                                erpdb.AddInParameter(cCommandAdd, "SafeQty", DbType.Decimal, 0.000);
                                erpdb.AddInParameter(cCommandAdd, "BeforeDate", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "Custom3", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "Custom4", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "Custom5", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "Workshop", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "CostPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandAdd, "WorkPlanVchCode", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandAdd, "bBlockNo", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom1", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom2", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "RefPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandAdd, "ManSerialNum", DbType.Boolean, 0);
                            }
                            if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "bPurchase", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bProduce", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bConsign", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom3", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom4", DbType.Boolean, 0);
                            }
                            if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                // Unit3 and UnitFz are string parameters given the integer 0 as
                                // their value.
                                erpdb.AddInParameter(cCommandAdd, "@Unit3", DbType.String, 0);
                                erpdb.AddInParameter(cCommandAdd, "@UnitFz", DbType.String, 0);
                                erpdb.AddInParameter(cCommandAdd, "@DefInUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "@DefOutUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "comment1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment2", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment3", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment4", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment5", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment6", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment7", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment8", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "@BarCode1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "@BarCode2", DbType.AnsiString, String.Empty);
                            }
                            if (hhver == SoftVer.GJPCW1581001)
                            {
                                // For GJPCW1581001, ShelfLife is 0, TakeOut is null and Tax is
                                // fixed at 17.
                                erpdb.AddInParameter(cCommandAdd, "@ShelfLife", DbType.String, 0);
                                erpdb.AddInParameter(cCommandAdd, "@TakeOut", DbType.Boolean, null);
                                erpdb.AddInParameter(cCommandAdd, "@Tax", DbType.Decimal, 17);
                            }

                            //修改
                            cCommandUpdate = erpdb.GetStoredProcCommand("P_BAS_updateP");
                            // TypeId starts as erpTypeid. Before each update it is replaced with
                            // the matched product's TypeID.
                            erpdb.AddInParameter(cCommandUpdate, "TypeId", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(cCommandUpdate, "DbName", DbType.AnsiString, "PType");
                            erpdb.AddInParameter(cCommandUpdate, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandUpdate, "BTypeID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "SafeDaycount", DbType.Int32, 0);
                            // These inputs are declared in a different order than on the add
                            // command. SQL Server stored procedure calls bind parameters by name,
                            // so the order does not matter.
                            if (hhver == SoftVer.GJPCW1351001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "PObject", DbType.Int32, 0);
                            }
                            if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "Ktypeid", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "SafeQty", DbType.Decimal, 0.000);
                                erpdb.AddInParameter(cCommandUpdate, "BeforeDate", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandUpdate, "Custom3", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "Custom4", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "Custom5", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "Workshop", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "WorkPlanVchCode", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandUpdate, "CostPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bBlockNo", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom1", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom2", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "RefPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandUpdate, "ManSerialNum", DbType.Boolean, 0);
                            }
                            // Most of these inputs are never set in the loop, so every update
                            // sends these defaults, for example empty Unit1 and BarCode and a zero
                            // preprice2.
                            erpdb.AddInParameter(cCommandUpdate, "GoodsProp", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandUpdate, "Standard", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Type", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Area", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Unit1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Unit2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "UnitRate1", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandUpdate, "UnitRate2", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandUpdate, "preprice1", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice2", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice3", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice4", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "LifeMonth", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "LifeDay", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "CostMode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Comment", DbType.String, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "BarCode", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "preprice5", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice6", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Price9", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "uselistcode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Assist", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Serial", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandUpdate, "classp2", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandUpdate, "BrandType", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "deleted", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandUpdate, "MinSalePrice", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "IsTaxPrice", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandUpdate, "Custom1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Custom2 ", DbType.AnsiString, string.Empty);
                            // As on the add command, CheckCustom is only sent for non-GJPCW
                            // versions.
                            if (hhver != SoftVer.GJPCW1351001 && hhver != SoftVer.GJPCW1401001 && hhver != SoftVer.GJPCW1451001 && hhver != SoftVer.GJPCW1481001 && hhver != SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "CheckCustom", DbType.Int16, 0);
                            }
                            erpdb.AddInParameter(cCommandUpdate, "UnitOther", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "QuotePrice ", DbType.Decimal, 0);
                            if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "bPurchase", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bProduce", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bConsign", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom3", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom4", DbType.Boolean, 0);
                            }
                            if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "@Unit3", DbType.String, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@UnitFz", DbType.String, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@DefInUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@DefOutUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandUpdate, "comment1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment2", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment3", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment4", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment5", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment6", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment7", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment8", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "@BarCode1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "@BarCode2", DbType.AnsiString, String.Empty);
                            }
                            if (hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "@ShelfLife", DbType.String, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@TakeOut", DbType.Boolean, null);
                                erpdb.AddInParameter(cCommandUpdate, "@Tax", DbType.Decimal, 17);
                            }

                            // For each CRM product: look up an ERP match, add under erpTypeid if
                            // none exists, otherwise update the matched TypeID. The CRM row is
                            // stamped when the ERP call did not throw and, for an add, affected
                            // rows.
                            foreach (DataRow drSource4 in tbSource.Tables[0].Rows)
                            {
                                erpdb.SetParameterValue(Command, "Fullname", drSource4["name"]);
                                // The usercode lookup uses the same GetByteString form with 26 as
                                // the UserCode sent on add and update.
                                erpdb.SetParameterValue(Command, "UserCode", FunCommon.GetByteString(drSource4["SerialNumber"], 26));
                                erpdb.SetParameterValue(Command, "parId", erpTypeid);
                                DataExists = erpdb.ExecuteDataSet(Command);
                                // Zero rows selects the add path. Otherwise the first match is
                                // updated.
                                if (DataExists.Tables[0].Rows.Count == 0)
                                {

                                    erpdb.SetParameterValue(cCommandAdd, "UserCode", FunCommon.GetByteString(drSource4["SerialNumber"], 26));
                                    erpdb.SetParameterValue(cCommandAdd, "FullName", FunCommon.GetByteString(drSource4["Name"], 66));
                                    erpdb.SetParameterValue(cCommandAdd, "Standard", FunCommon.GetByteString(drSource4["Field1"], 40));
                                    erpdb.SetParameterValue(cCommandAdd, "Area", FunCommon.GetByteString(drSource4["Field2"], 30));
                                    // A DBNull Price has an empty string form, so it is sent as 0.
                                    // Any other value is passed unchanged.
                                    erpdb.SetParameterValue(cCommandAdd, "Preprice1", drSource4["Price"].ToString() == "" ? 0 : drSource4["Price"]);
                                    erpdb.SetParameterValue(cCommandAdd, "Comment", FunCommon.GetByteString(drSource4["Description"], 250));
                                    // namepy is built from the product name by GetPYString rather
                                    // than copied from a CRM column.
                                    erpdb.SetParameterValue(cCommandAdd, "namepy", GetPYString(drSource4["name"].ToString()));
                                    try
                                    {
                                        // ExecuteNonQuery returns the number of rows the procedure
                                        // affected. 0 counts as failure and logs the name; any
                                        // other result, including -1, stamps updateTime.
                                        int returnValue = erpdb.ExecuteNonQuery(cCommandAdd);
                                        if (returnValue == 0)
                                        {
                                            sbErr.AppendLine(string.Format("【{0}】", drSource4["name"].ToString()));
                                        }
                                        else
                                        {
                                            //设置更新时间
                                            db.SetParameterValue(CommandSetUpdateTime, "TypeID", drSource4["TypeID"]);
                                            db.ExecuteNonQuery(CommandSetUpdateTime);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        sbErr.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", drSource4["name"].ToString(), ex.Message));
                                    }
                                }
                                else
                                {
                                    // Only TypeID is taken from the match. All other update values
                                    // come from the CRM row or the fixed defaults.
                                    drSource = DataExists.Tables[0].Rows[0];
                                    try
                                    {
                                        // If the TypeID read throws, an empty TypeID is sent
                                        // instead.
                                        erpdb.SetParameterValue(cCommandUpdate, "TypeID", drSource["TypeID"]);
                                    }
                                    catch (Exception)
                                    {
                                        erpdb.SetParameterValue(cCommandUpdate, "TypeID", "");
                                    }
                                    // UserCode, FullName, Standard, Area, Preprice1 and Comment
                                    // mirror the add mapping, with Comment limited with 256 here.
                                    erpdb.SetParameterValue(cCommandUpdate, "UserCode", FunCommon.GetByteString(drSource4["SerialNumber"], 26));
                                    erpdb.SetParameterValue(cCommandUpdate, "FullName", FunCommon.GetByteString(drSource4["Name"], 66));
                                    erpdb.SetParameterValue(cCommandUpdate, "Standard", FunCommon.GetByteString(drSource4["Field1"], 40));
                                    erpdb.SetParameterValue(cCommandUpdate, "Area", FunCommon.GetByteString(drSource4["Field2"], 30));
                                    erpdb.SetParameterValue(cCommandUpdate, "Preprice1", drSource4["Price"].ToString() == "" ? 0 : drSource4["Price"]);
                                    erpdb.SetParameterValue(cCommandUpdate, "Comment", FunCommon.GetByteString(drSource4["Description"], 256));

                                    try
                                    {
                                        // An update that does not throw always stamps updateTime.
                                        // The affected-row count is not checked on this path.
                                        erpdb.ExecuteNonQuery(cCommandUpdate);
                                        
                                        //设置更新时间
                                        db.SetParameterValue(CommandSetUpdateTime, "TypeID", drSource4["TypeID"]);
                                        db.ExecuteNonQuery(CommandSetUpdateTime);
                                    }
                                    catch (Exception ex)
                                    {
                                        sbErr.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", drSource4["name"].ToString(), ex.Message));
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    // ERP to CRM for products: leaf ptype rows are read and CRM_Commodity rows of
                    // style crmTypeid are added or updated, matching by name.
                    case 1:
                        #region  同步ect所有数据到crm
                        {
                            //从指定erp主分类获取所有的商品
                            if (erpTypeid == "00000")
                            {
                                // The literal "00000" selects every leaf product (sonnum=0) with
                                // no Typeid filter.
                                Command = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where sonnum=0");
                            }
                            else
                            {
                                // Any other node becomes a prefix on Typeid itself. For example,
                                // "00002" becomes "00002%", which matches leaf rows whose Typeid
                                // starts with it, including the node itself when it has no
                                // children.
                                Command = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where Typeid like @Typeid and sonnum=0");
                                erpTypeid += "%";
                                erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                            }


                            // An empty result returns with ErrCode 0.
                            tbSource = erpdb.ExecuteDataSet(Command);
                            if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定分销节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }


                            //获取商品分类1
                            objInterunitClassification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                            //获取商品分类2
                            objInterunitClassification2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                            //获取商品分类3
                            objInterunitClassification3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");

                            // object.Equals(null, x) is true only when ExecuteScalar returned
                            // null, meaning the classification table has no rows; then 0 is sent.
                            // A DBNull id passes through unchanged.
                            if (object.Equals(null, objInterunitClassification1))
                                objInterunitClassification1 = 0;
                            if (object.Equals(null, objInterunitClassification2))
                                objInterunitClassification2 = 0;
                            if (object.Equals(null, objInterunitClassification3))
                                objInterunitClassification3 = 0;



                            //判断该商品是否存在
                            Command = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                            // Products match on CRM Name equal to the ERP FullName only. The
                            // serial number plays no part in finding them here.
                            db.AddInParameter(Command, "Name", DbType.AnsiString);


                            //添加商品
                            cCommandAdd = db.GetStoredProcCommand("spCRM_CommodityAdd");
                            // This procedure declares ReturnValue, so CRM product adds are judged
                            // by return code: -101 is reported as a duplicate number, any other
                            // nonzero code as unknown.
                            db.AddParameter(cCommandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                            db.AddInParameter(cCommandAdd, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                            db.AddInParameter(cCommandAdd, "chvName", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvUnit", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "numPrice", DbType.Decimal);
                            db.AddInParameter(cCommandAdd, "chvDescription", DbType.AnsiString);
                            // Every product added here gets the first classification of each of
                            // the three tables, or 0.
                            db.AddInParameter(cCommandAdd, "intClassification1", DbType.Int32, objInterunitClassification1);
                            db.AddInParameter(cCommandAdd, "intClassification2", DbType.Int32, objInterunitClassification2);
                            db.AddInParameter(cCommandAdd, "intClassification3", DbType.Int32, objInterunitClassification3);
                            db.AddInParameter(cCommandAdd, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvCostsPrice", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvCostRound", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvCostUnit", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvRepariRound", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvRepariUnit", DbType.Decimal, 0);
                            // Dep is the product's department, with range 0.
                            db.AddInParameter(cCommandAdd, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(cCommandAdd, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(cCommandAdd, "intIsOrderFormShow", DbType.Int32, 0);
                            db.AddInParameter(cCommandAdd, "intIsOrderFormPriceShow", DbType.Int32, 0);
                            // chvStyle is declared with the value 30. It is replaced with
                            // crmTypeid on every add before the call.
                            db.AddInParameter(cCommandAdd, "chvStyle", DbType.AnsiString, 30);
                            db.AddOutParameter(cCommandAdd, "chvTypeID", DbType.AnsiString, 30);

                            //更新商品
                            cCommandUpdate = db.GetSqlStringCommand("update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,\r\n                            \t                                            [Price] = @Price,\r\n\t                                                                        [Description] = @chvDescription,\r\n\t                                                                        [Field1] = @chvField1,\r\n\t                                                                        [Field2] = @chvField2 where TypeID=@Typeid");


                            // The product update rewrites SerialNumber, Name, Price, Description,
                            // Field1 and Field2 and sets ModifyDate. An ERP-updated product
                            // therefore passes the updateTime filter of the CRM-to-ERP direction
                            // again.
                            db.AddInParameter(cCommandUpdate, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "chvName", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "Price", DbType.Decimal);
                            db.AddInParameter(cCommandUpdate, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "Typeid", DbType.AnsiString);

                            // Each ERP product is handled on its own. Exceptions are logged per
                            // row.
                            foreach (DataRow drSource4 in tbSource.Tables[0].Rows)
                            {
                                // FullName is the lookup key, matched against the CRM Name.
                                db.SetParameterValue(Command, "Name", drSource4["FullName"]);

                                //如果商品存在则修改，不存在则添加
                                object crmardId = db.ExecuteScalar(Command);

                                // The lookup above runs before the try, so only the add or update
                                // is guarded per row.
                                try
                                {
                                    if (crmardId == null)
                                    {
                                        // The style is reset on each add, overwriting the
                                        // placeholder value.
                                        db.SetParameterValue(cCommandAdd, "chvStyle", crmTypeid);
                                        //添加
                                        db.SetParameterValue(cCommandAdd, "chvSerialNumber", Utility.ConvertToStr(drSource4["UserCode"]));
                                        // ERP columns map to CRM inputs as follows: UserCode to
                                        // SerialNumber, FullName to Name, preprice1 to Price via
                                        // Utility.ConvertToDec, Comment to Description, Standard
                                        // to Field1 and Area to Field2.
                                        db.SetParameterValue(cCommandAdd, "chvName", Utility.ConvertToStr(drSource4["FullName"]));
                                        db.SetParameterValue(cCommandAdd, "numPrice", Utility.ConvertToDec(drSource4["preprice1"]));
                                        db.SetParameterValue(cCommandAdd, "chvDescription", Utility.ConvertToStr(drSource4["Comment"]));
                                        db.SetParameterValue(cCommandAdd, "chvField1", Utility.ConvertToStr(drSource4["Standard"]));
                                        db.SetParameterValue(cCommandAdd, "chvField2", Utility.ConvertToStr(drSource4["Area"]));
                                        db.ExecuteNonQuery(cCommandAdd);
                                        // The return code is read after the call. 0 means success,
                                        // and no CRM row is stamped in this direction.
                                        num = Convert.ToInt32(db.GetParameterValue(cCommandAdd, "ReturnValue"));
                                        if (num != 0)
                                        {
                                            if (num == -101)
                                            {
                                                sbErr.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(drSource4["FullName"])));
                                            }
                                            else
                                            {
                                                sbErr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(drSource4["FullName"])));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //修改
                                        db.SetParameterValue(cCommandUpdate, "chvSerialNumber", Utility.ConvertToStr(drSource4["UserCode"]));
                                        // The update uses the same mapping as the add, keyed by
                                        // the found CRM typeid.
                                        db.SetParameterValue(cCommandUpdate, "chvName", Utility.ConvertToStr(drSource4["FullName"]));
                                        db.SetParameterValue(cCommandUpdate, "Price", Utility.ConvertToDec(drSource4["preprice1"]));
                                        db.SetParameterValue(cCommandUpdate, "chvDescription", Utility.ConvertToStr(drSource4["Comment"]));
                                        db.SetParameterValue(cCommandUpdate, "chvField1", Utility.ConvertToStr(drSource4["Standard"]));
                                        db.SetParameterValue(cCommandUpdate, "chvField2", Utility.ConvertToStr(drSource4["Area"]));
                                        db.SetParameterValue(cCommandUpdate, "Typeid", crmardId);
                                        // Update results are not checked. Only exceptions reach
                                        // sbErr.
                                        db.ExecuteNonQuery(cCommandUpdate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The log line names the ERP FullName and the exception text.
                                    sbErr.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", drSource4["FullName"].ToString(), ex.Message));
                                }
                            }
                            break;
                        }
                        #endregion
                }
                break;
            }
            #endregion
            // Single-product variant. Direction 0 syncs only the CRM product whose TypeID equals
            // crmTypeid. Direction 1 reads the whole ERP node, exactly like the commodity branch.
            case "csingle":
                #region
            {
                strObjectName = "商品";
                switch (Direction)
                {
                    case 0:
                        #region 同步crm所有数据到ect
                        {
                            //从指定crm主键获取商品
                            Command = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where typeId=@typeId and (updateTime is null or updateTime<ModifyDate)");
                            // Here crmTypeid is a product id. An unchanged product yields no row,
                            // so the call returns with ErrCode 0.
                            db.AddInParameter(Command, "typeId", DbType.AnsiString, crmTypeid);
                            tbSource = db.ExecuteDataSet(Command);

                            if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "没有商品数据需要同步！";
                                ErrCode = 0;
                                return;
                            }


                            //设置更新时间
                            DbCommand CommandSetUpdateTime = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            // This stamp is shared by both the add and update paths below.
                            db.AddInParameter(CommandSetUpdateTime, "TypeID", DbType.AnsiString);
                           

                            //查看财贸双全对应的类型是否存在
                            Command = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                            // The ERP product node must exist and be undeleted; otherwise the call
                            // returns with ErrCode -1.
                            erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                            tbErp = erpdb.ExecuteDataSet(Command);
                            if (tbErp == null || tbErp.Tables.Count == 0 || tbErp.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的分销商品节点不存在！";
                                ErrCode = -1;
                                return;
                            }


                            //判断该商品是否存在
                            Command = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where Fullname=@Fullname or (usercode=@usercode and deleted<>1)");
                            // The match rule is Fullname equal to the CRM Name, or usercode equal
                            // among rows whose deleted is not 1.
                            erpdb.AddInParameter(Command, "Fullname", DbType.AnsiString);
                            erpdb.AddInParameter(Command, "usercode", DbType.AnsiString);
                            erpdb.AddInParameter(Command, "parId", DbType.AnsiString);


                            //添加
                            cCommandAdd = erpdb.GetStoredProcCommand("P_BAS_InsertP");
                            // The add command uses the same defaults and version blocks as the
                            // commodity branch.
                            erpdb.AddInParameter(cCommandAdd, "Parid", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(cCommandAdd, "DbName", DbType.AnsiString, "PType");
                            erpdb.AddInParameter(cCommandAdd, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandAdd, "BTypeID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "SafeDaycount", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "GoodsProp", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandAdd, "Standard", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Type", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Area", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Unit1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Unit2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "UnitRate1", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandAdd, "UnitRate2", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandAdd, "preprice1", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice2", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice3", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice4", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "LifeMonth", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "LifeDay", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "CostMode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "Comment", DbType.String, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "BarCode", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "preprice5", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "preprice6", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "Price9", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "uselistcode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandAdd, "Assist", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "Serial", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "classp2", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandAdd, "BrandType", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "deleted", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandAdd, "MinSalePrice", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandAdd, "IsTaxPrice", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandAdd, "Custom1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "Custom2 ", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandAdd, "UnitOther", DbType.AnsiString, string.Empty);
                            // CheckCustom is sent only for versions outside the GJPCW list.
                            if (hhver != SoftVer.GJPCW1351001 && hhver != SoftVer.GJPCW1401001 && hhver != SoftVer.GJPCW1451001 && hhver != SoftVer.GJPCW1481001 && hhver != SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "CheckCustom", DbType.Int16, 0);
                            }
                            erpdb.AddOutParameter(cCommandAdd, "PTypeID", DbType.AnsiString, 50);
                            erpdb.AddInParameter(cCommandAdd, "QuotePrice ", DbType.Decimal, 0);

                            if (hhver == SoftVer.GJPCW1351001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "PObject", DbType.Int32, 0);
                            }
                            if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "Ktypeid", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "SafeQty", DbType.Decimal, 0.000);
                                erpdb.AddInParameter(cCommandAdd, "BeforeDate", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "Custom3", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "Custom4", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "Custom5", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "Workshop", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "CostPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandAdd, "WorkPlanVchCode", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandAdd, "bBlockNo", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom1", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom2", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "RefPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandAdd, "ManSerialNum", DbType.Boolean, 0);
                            }
                            if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "bPurchase", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bProduce", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bConsign", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom3", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandAdd, "bCustom4", DbType.Boolean, 0);
                            }
                            if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "@Unit3", DbType.String, 0);
                                erpdb.AddInParameter(cCommandAdd, "@UnitFz", DbType.String, 0);
                                erpdb.AddInParameter(cCommandAdd, "@DefInUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "@DefOutUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandAdd, "comment1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment2", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment3", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment4", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment5", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment6", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment7", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "comment8", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "@BarCode1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandAdd, "@BarCode2", DbType.AnsiString, String.Empty);
                            }
                            if (hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandAdd, "@ShelfLife", DbType.String, 0);
                                erpdb.AddInParameter(cCommandAdd, "@TakeOut", DbType.Boolean, null);
                                erpdb.AddInParameter(cCommandAdd, "@Tax", DbType.Decimal, 17);
                            }

                            //修改
                            cCommandUpdate = erpdb.GetStoredProcCommand("P_BAS_updateP");
                            // TypeId is replaced per row with the matched product's TypeID.
                            erpdb.AddInParameter(cCommandUpdate, "TypeId", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(cCommandUpdate, "DbName", DbType.AnsiString, "PType");
                            erpdb.AddInParameter(cCommandUpdate, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandUpdate, "BTypeID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "SafeDaycount", DbType.Int32, 0);
                            if (hhver == SoftVer.GJPCW1351001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "PObject", DbType.Int32, 0);
                            }
                            if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "Ktypeid", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "SafeQty", DbType.Decimal, 0.000);
                                erpdb.AddInParameter(cCommandUpdate, "BeforeDate", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandUpdate, "Custom3", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "Custom4", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "Custom5", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "Workshop", DbType.String, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "WorkPlanVchCode", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandUpdate, "CostPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bBlockNo", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom1", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom2", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "RefPrice", DbType.Decimal, 0);
                                erpdb.AddInParameter(cCommandUpdate, "ManSerialNum", DbType.Boolean, 0);
                            }
                            erpdb.AddInParameter(cCommandUpdate, "GoodsProp", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(cCommandUpdate, "Standard", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Type", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Area", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Unit1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Unit2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "UnitRate1", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandUpdate, "UnitRate2", DbType.Decimal, 1);
                            erpdb.AddInParameter(cCommandUpdate, "preprice1", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice2", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice3", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice4", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "LifeMonth", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "LifeDay", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "CostMode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Comment", DbType.String, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "BarCode", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "preprice5", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "preprice6", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Price9", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "uselistcode", DbType.Int16, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Assist", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandUpdate, "Serial", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandUpdate, "classp2", DbType.Int32, 0);
                            erpdb.AddInParameter(cCommandUpdate, "BrandType", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "deleted", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandUpdate, "MinSalePrice", DbType.Decimal, 0);
                            erpdb.AddInParameter(cCommandUpdate, "IsTaxPrice", DbType.Boolean, false);
                            erpdb.AddInParameter(cCommandUpdate, "Custom1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "Custom2 ", DbType.AnsiString, string.Empty);
                            if (hhver != SoftVer.GJPCW1351001 && hhver != SoftVer.GJPCW1401001 && hhver != SoftVer.GJPCW1451001 && hhver != SoftVer.GJPCW1481001 && hhver != SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "CheckCustom", DbType.Int16, 0);
                            }
                            erpdb.AddInParameter(cCommandUpdate, "UnitOther", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cCommandUpdate, "QuotePrice ", DbType.Decimal, 0);
                            if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "bPurchase", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bProduce", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bConsign", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom3", DbType.Boolean, 0);
                                erpdb.AddInParameter(cCommandUpdate, "bCustom4", DbType.Boolean, 0);
                            }
                            if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001 || hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "@Unit3", DbType.String, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@UnitFz", DbType.String, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@DefInUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@DefOutUnit", DbType.Int32, 0);
                                erpdb.AddInParameter(cCommandUpdate, "comment1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment2", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment3", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment4", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment5", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment6", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment7", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "comment8", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "@BarCode1", DbType.AnsiString, String.Empty);
                                erpdb.AddInParameter(cCommandUpdate, "@BarCode2", DbType.AnsiString, String.Empty);
                            }
                            if (hhver == SoftVer.GJPCW1581001)
                            {
                                erpdb.AddInParameter(cCommandUpdate, "@ShelfLife", DbType.String, 0);
                                erpdb.AddInParameter(cCommandUpdate, "@TakeOut", DbType.Boolean, null);
                                erpdb.AddInParameter(cCommandUpdate, "@Tax", DbType.Decimal, 17);
                            }

                            // One row at most is processed, since the source query filtered on a
                            // single TypeID.
                            foreach (DataRow drSource4 in tbSource.Tables[0].Rows)
                            {
                                erpdb.SetParameterValue(Command, "Fullname", drSource4["name"]);
                                // The lookup uses the limited SerialNumber, the same value sent as
                                // UserCode.
                                erpdb.SetParameterValue(Command, "UserCode", FunCommon.GetByteString(drSource4["SerialNumber"], 26));
                                erpdb.SetParameterValue(Command, "parId", erpTypeid);
                                DataExists = erpdb.ExecuteDataSet(Command);
                                // No match means an add under erpTypeid; otherwise the matched
                                // product is updated.
                                if (DataExists.Tables[0].Rows.Count == 0)
                                {

                                    erpdb.SetParameterValue(cCommandAdd, "UserCode", FunCommon.GetByteString(drSource4["SerialNumber"], 26));
                                    erpdb.SetParameterValue(cCommandAdd, "FullName", FunCommon.GetByteString(drSource4["Name"], 66));
                                    erpdb.SetParameterValue(cCommandAdd, "Standard", FunCommon.GetByteString(drSource4["Field1"], 40));
                                    erpdb.SetParameterValue(cCommandAdd, "Area", FunCommon.GetByteString(drSource4["Field2"], 30));
                                    // A DBNull price has an empty string form and is sent as 0.
                                    erpdb.SetParameterValue(cCommandAdd, "Preprice1", drSource4["Price"].ToString() == "" ? 0 : drSource4["Price"]);
                                    erpdb.SetParameterValue(cCommandAdd, "Comment", FunCommon.GetByteString(drSource4["Description"], 250));
                                    erpdb.SetParameterValue(cCommandAdd, "namepy", GetPYString(drSource4["name"].ToString()));
                                    try
                                    {
                                        // An affected-row count of 0 logs the name; any other
                                        // count stamps updateTime.
                                        int returnValue = erpdb.ExecuteNonQuery(cCommandAdd);
                                        if (returnValue == 0)
                                        {
                                            sbErr.AppendLine(string.Format("【{0}】", drSource4["name"].ToString()));
                                        }
                                        else
                                        {
                                            //设置更新时间
                                            db.SetParameterValue(CommandSetUpdateTime, "TypeID", drSource4["TypeID"]);
                                            db.ExecuteNonQuery(CommandSetUpdateTime);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        sbErr.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", drSource4["name"].ToString(), ex.Message));
                                    }
                                }
                                else
                                {
                                    // Only the match's TypeID is used. Every other value comes
                                    // from the CRM row or the defaults.
                                    drSource = DataExists.Tables[0].Rows[0];
                                    
                                    try
                                    {
                                        erpdb.SetParameterValue(cCommandUpdate, "TypeID", drSource["TypeID"]);
                                    }
                                    catch (Exception)
                                    {
                                        erpdb.SetParameterValue(cCommandUpdate, "TypeID", "");
                                    }
                                    // These are the same per-row update values as in the commodity
                                    // branch.
                                    erpdb.SetParameterValue(cCommandUpdate, "UserCode", FunCommon.GetByteString(drSource4["SerialNumber"], 26));
                                    erpdb.SetParameterValue(cCommandUpdate, "FullName", FunCommon.GetByteString(drSource4["Name"], 66));
                                    erpdb.SetParameterValue(cCommandUpdate, "Standard", FunCommon.GetByteString(drSource4["Field1"], 40));
                                    erpdb.SetParameterValue(cCommandUpdate, "Area", FunCommon.GetByteString(drSource4["Field2"], 30));
                                    erpdb.SetParameterValue(cCommandUpdate, "Preprice1", drSource4["Price"].ToString() == "" ? 0 : drSource4["Price"]);
                                    erpdb.SetParameterValue(cCommandUpdate, "Comment", FunCommon.GetByteString(drSource4["Description"], 256));

                                    try
                                    {
                                        // A successful update stamps the CRM product without
                                        // checking the count.
                                        erpdb.ExecuteNonQuery(cCommandUpdate);
                                        
                                        //设置更新时间
                                        db.SetParameterValue(CommandSetUpdateTime,"TypeID",drSource4["TypeID"]);
                                        db.ExecuteNonQuery(CommandSetUpdateTime);
                                    }
                                    catch (Exception ex)
                                    {
                                        sbErr.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", drSource4["name"].ToString(), ex.Message));
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    // ERP to CRM. crmTypeid is used only as the style of added products, not as a
                    // filter.
                    case 1:
                        #region  同步ect所有数据到crm
                        {
                            //从指定erp主分类获取所有的商品
                            if (erpTypeid == "00000")
                            {
                                // "00000" reads every leaf product.
                                Command = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where sonnum=0");
                            }
                            else
                            {
                                // Other nodes become a Typeid prefix; the local erpTypeid keeps
                                // the added %.
                                Command = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where Typeid like @Typeid and sonnum=0");
                                erpTypeid += "%";
                                erpdb.AddInParameter(Command, "typeId", DbType.AnsiString, erpTypeid);
                            }


                            // An empty result returns with ErrCode 0.
                            tbSource = erpdb.ExecuteDataSet(Command);
                            if (tbSource == null || tbSource.Tables.Count == 0 || tbSource.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定分销节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }


                            //获取商品分类1
                            objInterunitClassification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                            //获取商品分类2
                            objInterunitClassification2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                            //获取商品分类3
                            objInterunitClassification3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");

                            // A missing classification is sent as 0.
                            if (object.Equals(null, objInterunitClassification1))
                                objInterunitClassification1 = 0;
                            if (object.Equals(null, objInterunitClassification2))
                                objInterunitClassification2 = 0;
                            if (object.Equals(null, objInterunitClassification3))
                                objInterunitClassification3 = 0;



                            //判断该商品是否存在
                            Command = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                            // Matching is by CRM Name against the ERP FullName.
                            db.AddInParameter(Command, "Name", DbType.AnsiString);


                            //添加商品
                            cCommandAdd = db.GetStoredProcCommand("spCRM_CommodityAdd");
                            // ReturnValue lets the loop tell a duplicate number (-101) from other
                            // failures.
                            db.AddParameter(cCommandAdd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, "", DataRowVersion.Default, DBNull.Value);
                            db.AddInParameter(cCommandAdd, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                            db.AddInParameter(cCommandAdd, "chvName", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvUnit", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "numPrice", DbType.Decimal);
                            db.AddInParameter(cCommandAdd, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "intClassification1", DbType.Int32, objInterunitClassification1);
                            db.AddInParameter(cCommandAdd, "intClassification2", DbType.Int32, objInterunitClassification2);
                            db.AddInParameter(cCommandAdd, "intClassification3", DbType.Int32, objInterunitClassification3);
                            db.AddInParameter(cCommandAdd, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cCommandAdd, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(cCommandAdd, "chvCostsPrice", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvCostRound", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvCostUnit", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvRepariRound", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvRepariUnit", DbType.Decimal, 0);
                            db.AddInParameter(cCommandAdd, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(cCommandAdd, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(cCommandAdd, "intIsOrderFormShow", DbType.Int32, 0);
                            db.AddInParameter(cCommandAdd, "intIsOrderFormPriceShow", DbType.Int32, 0);
                            // chvStyle is a placeholder replaced with crmTypeid on each add.
                            db.AddInParameter(cCommandAdd, "chvStyle", DbType.AnsiString, 30);
                            db.AddOutParameter(cCommandAdd, "chvTypeID", DbType.AnsiString, 30);

                            //更新商品
                            cCommandUpdate = db.GetSqlStringCommand("update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,\r\n                            \t                                            [Price] = @Price,\r\n\t                                                                        [Description] = @chvDescription,\r\n\t                                                                        [Field1] = @chvField1,\r\n\t                                                                        [Field2] = @chvField2 where TypeID=@Typeid");


                            // The update sets only these fields and ModifyDate.
                            db.AddInParameter(cCommandUpdate, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "chvName", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "Price", DbType.Decimal);
                            db.AddInParameter(cCommandUpdate, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "chvField1", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "chvField2", DbType.AnsiString);
                            db.AddInParameter(cCommandUpdate, "Typeid", DbType.AnsiString);

                            // Each ERP product becomes an add or an update in the CRM, with errors
                            // logged per row.
                            foreach (DataRow drSource4 in tbSource.Tables[0].Rows)
                            {
                                db.SetParameterValue(Command, "Name", drSource4["FullName"]);

                                //如果商品存在则修改，不存在则添加
                                object crmardId = db.ExecuteScalar(Command);

                                try
                                {
                                    // A null id means no CRM product has this name.
                                    if (crmardId == null)
                                    {
                                        // New products get style crmTypeid.
                                        db.SetParameterValue(cCommandAdd, "chvStyle", crmTypeid);

                                        //添加
                                        db.SetParameterValue(cCommandAdd, "chvSerialNumber", Utility.ConvertToStr(drSource4["UserCode"]));
                                        db.SetParameterValue(cCommandAdd, "chvName", Utility.ConvertToStr(drSource4["FullName"]));
                                        db.SetParameterValue(cCommandAdd, "numPrice", Utility.ConvertToDec(drSource4["preprice1"]));
                                        db.SetParameterValue(cCommandAdd, "chvDescription", Utility.ConvertToStr(drSource4["Comment"]));
                                        db.SetParameterValue(cCommandAdd, "chvField1", Utility.ConvertToStr(drSource4["Standard"]));
                                        db.SetParameterValue(cCommandAdd, "chvField2", Utility.ConvertToStr(drSource4["Area"]));
                                        db.ExecuteNonQuery(cCommandAdd);
                                        // -101 reports a duplicate number; other nonzero codes
                                        // report an unknown error.
                                        num = Convert.ToInt32(db.GetParameterValue(cCommandAdd, "ReturnValue"));
                                        if (num != 0)
                                        {
                                            if (num == -101)
                                            {
                                                sbErr.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(drSource4["FullName"])));
                                            }
                                            else
                                            {
                                                sbErr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(drSource4["FullName"])));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //修改

                                        db.SetParameterValue(cCommandUpdate, "chvSerialNumber", Utility.ConvertToStr(drSource4["UserCode"]));
                                        // The update mapping matches the add mapping.
                                        db.SetParameterValue(cCommandUpdate, "chvName", Utility.ConvertToStr(drSource4["FullName"]));
                                        db.SetParameterValue(cCommandUpdate, "Price", Utility.ConvertToDec(drSource4["preprice1"]));
                                        db.SetParameterValue(cCommandUpdate, "chvDescription", Utility.ConvertToStr(drSource4["Comment"]));
                                        db.SetParameterValue(cCommandUpdate, "chvField1", Utility.ConvertToStr(drSource4["Standard"]));
                                        db.SetParameterValue(cCommandUpdate, "chvField2", Utility.ConvertToStr(drSource4["Area"]));
                                        // The CRM typeid found by name is the update key.
                                        db.SetParameterValue(cCommandUpdate, "Typeid", crmardId);
                                        db.ExecuteNonQuery(cCommandUpdate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The exception is logged and the loop continues.
                                    sbErr.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", drSource4["FullName"].ToString(), ex.Message));
                                }
                            }
                            break;
                        }
                        #endregion
                }
                break;
            }
            #endregion
            // Unsupported strObject values only set this message. strObjectName stays empty and
            // ErrCode stays 0.
            default :
                ErrMsg = "不支持该类型数据同步";
                break;
        }

        // sbErr is non-empty only when at least one row failed. The report is a header followed by
        // one line per failed row.
        if (sbErr.Length > 0)
        {
            // The header wording follows Direction; values other than 0 take the ERP-to-CRM
            // header.
            if (Direction == 0)
            {
                // The error text goes through string.Format below, so its braces are doubled
                // first. A row message containing "{x}" becomes "{{x}}" here and prints as "{x}".
                // Without this, a brace in a name or an exception message would make Format throw
                // FormatException.
                ErrMsg = "从CRM到财贸双全同步完成，下列{0}同步发生错误：" + sbErr.ToString().Replace("{", "{{").Replace("}", "}}");
            }
            else
            {
                ErrMsg = "从财贸双全到CRM同步完成，下列{0}同步发生错误：" + sbErr.ToString().Replace("{", "{{").Replace("}", "}}");
            }
            // Any failed row makes the whole call report -1, even when other rows succeeded.
            ErrCode = -1;
        }
        // {0} in the header becomes strObjectName, the customer or product label. Messages without
        // {0}, such as the completion texts, pass through unchanged. The early returns skip this
        // line, so their messages are never formatted.
        ErrMsg = string.Format(ErrMsg, strObjectName);
    }

    /// <summary>
    /// 根据模板主键获取指定客户分类中排序最前的分类主键
    /// </summary>
    /// <param name="index">分类序号</param>
    /// <param name="templetId">模板主键</param>
    private object GetFirstInterunitClassification(int index, object templetId)
    {
        // The table name is built from index: index 3 reads CRM_InterunitClassification3. Only
        // CoTempletID is a parameter. The row with the lowest SortOrder for the template is
        // returned.
        DbCommand command = db.GetSqlStringCommand("select top 1 typeId from CRM_InterunitClassification" + index.ToString() + " where CoTempletID=@CoTempletID order by SortOrder asc");
        // templetId.ToString() turns the scalar read from CRM_InterunitStyle into the string
        // parameter. A DBNull template becomes the empty string.
        db.AddInParameter(command, "CoTempletID", DbType.AnsiString, templetId.ToString());
        // ExecuteScalar returns null when the template has no classification with this index, and
        // that null is passed back to the caller unchanged.
        return db.ExecuteScalar(command);
    }
}
