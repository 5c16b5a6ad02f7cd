/*
 * Synchronizes customer and product records between a CRM database, reached through db, and an ERP
 * database, reached through erpdb, in the direction given by Direction: 0 pushes CRM rows into the
 * ERP, 1 pulls ERP rows into the CRM. Synchronization_net_v12 picks a branch from the lowercased
 * strObject and prepares its parameterized commands once. It then walks the source rows and, for
 * each one, looks the record up by name in the target to decide between insert and update.
 * Failures are collected per row in a StringBuilder instead of stopping the run, and at the end
 * they are folded into ErrMsg with ErrCode -1. CRM-to-ERP branches stamp updateTime on each CRM
 * row written without error, so later runs select only rows modified since;
 * GetFirstClassificationTypeID supplies classification ids for the customer import.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.DataSync;

public partial class CrmErpDataSync2:IDataSync
{
    /// <summary>
    /// Entry point for one synchronization run. crmTypeid names a CRM style, or for "isingle" a
    /// single CRM customer; erpTypeid names a node of the ERP tree; Dep fills the department of
    /// rows created in the CRM. ErrMsg and ErrCode are assigned on every path before returning:
    /// ErrCode 0 with a completion or nothing-to-do message, or -1 when the target ERP node is
    /// missing or any row failed. For a supported strObject, a Direction other than 0 or 1 runs
    /// none of the inner branches and ends with the ERP-to-CRM completion message and ErrCode 0.
    /// </summary>
    public void Synchronization_net_v12(int Direction, string crmTypeid, string erpTypeid, string strObject,string Dep, out string ErrMsg, out int ErrCode)
    {
        // Success is assumed up front. The direction-specific completion message set here is what
        // the caller receives only when no branch replaces it and no row error is collected.
        ErrCode = 0;
        if (Direction == 0)
        {
            ErrMsg = "从CRM到财贸双全数据同步完成";
        }
        else
        {
            ErrMsg = "从财贸双全到CRM数据同步完成";
        }
        // A null or empty Dep falls back to "001". The value is used only as the chvDepartment
        // argument when customers or products are created in the CRM, so CRM-to-ERP runs ignore
        // it.
        if (string.IsNullOrEmpty(Dep))
        {
            Dep = "001";
        }
        // sb gathers one line per failed row across the whole run. Its length after the switch
        // decides whether the run is reported as complete or as partly failed.
        StringBuilder sb = new StringBuilder();
        // typeName later fills the {0} placeholder of the error header. It stays empty for an
        // unsupported strObject, whose message has no placeholder, so the final string.Format
        // leaves that message unchanged.
        string typeName = string.Empty;
        // These locals are shared by every branch and reassigned inside it. cmdExist, for
        // instance, first checks that the ERP target node exists and is then replaced by the
        // per-row lookup command, so the order of assignments within a branch matters.
        DbCommand cmdExist;
        DbCommand cmdExistLinkman=null;
        DbCommand cmd;
        DbCommand cmdUpdate;
        DbCommand cmdCity;
        DbCommand cmdCrm;
        DbCommand cmdLinkman;
        DbCommand cmdCrmUpdate;
        DataSet ds;
        DataSet dss;
        DataSet dsCrm;
        object objResult;
        object objLinkManResult;
        object objResultDel;
        object objCLTypeID;
        object c1TypeID;
        object c2TypeID;
        object c3TypeID;
        object c4TypeID;
        object c6TypeID;
        object c7TypeID;
        object c8TypeID;
        object CusLevelTypeID;
        int i_returnValue;
        DataRow dr;
        // The branch is chosen case-insensitively: "InterUnit", "INTERUNIT" and "interunit" all
        // reach the same case.
        string table = strObject.ToLower();
        
        switch (table)
        {
            // Customer synchronization, either for a whole CRM style (Direction 0) or for a whole
            // ERP subtree (Direction 1).
            case "interunit":
                typeName = "客户";
                switch (Direction )
                {
                    case 0:
                        // Selects the style's customers that are not deleted and were never
                        // stamped or were modified after their stamp. Auditing is required only
                        // when the style's IsAudit is nonzero; with IsAudit 0 the CASE yields 1
                        // for every customer. Example: updateTime 10:00 and ModifyDate 10:05 is
                        // selected; a successful write sets updateTime to the current time, which
                        // excludes the row until it is edited again.
                        cmdCrm = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                        FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                        WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                        ");
                        db.AddInParameter(cmdCrm, "Style", DbType.AnsiString, crmTypeid);
                        dsCrm = db.ExecuteDataSet(cmdCrm);
                        // No pending customers is a normal outcome: the method returns with
                        // ErrCode 0 before touching the ERP database, and the final formatting
                        // step is skipped.
                        if (dsCrm == null || dsCrm.Tables.Count == 0 || dsCrm.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Reads at most one contact of a customer, taking the row with the highest
                        // DefaultLinkMan value first. Its name becomes the ERP Person when a new
                        // ERP customer is created.
                        cmdLinkman = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                            MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                            FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(cmdLinkman, "InterunitTypeID", DbType.AnsiString);
                        // Stamp command. It runs only after the ERP accepted a row, so rows that
                        // failed keep their old updateTime and are selected again on the next run.
                        cmdCrmUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(cmdCrmUpdate, "TypeID", DbType.AnsiString);
                        // The target ERP node must exist and not be deleted. Otherwise the run
                        // aborts with ErrCode -1 before any row is written, and the node-check
                        // command is then replaced below.
                        cmdExist = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(cmdExist, "typeId", DbType.AnsiString, erpTypeid);
                        ds = erpdb.ExecuteDataSet(cmdExist);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的财贸双全版客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }
                        // Per-row lookup that replaces the node check. An ERP customer matches on
                        // FullName alone, whatever its parent node. The first match supplies the
                        // values an update keeps unchanged, such as codes, balances, limits and
                        // Person.
                        cmdExist = erpdb.GetSqlStringCommand("SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal] FROM [Btype] where Fullname=@Fullname");
                        erpdb.AddInParameter(cmdExist, "Fullname", DbType.AnsiString);
                        // Insert procedure, prepared once and reused for every row. Parameters
                        // added here without a value are filled per row in the loop; the others
                        // carry fixed defaults such as zero balances, zero limits, rdate 0 and
                        // deleted 0. Parid attaches every new customer under erpTypeid.
                        cmd = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                        // ReturnValue receives the procedure's return code. Below, 0 means success
                        // and triggers the CRM stamp; any other value records the customer as
                        // failed.
                        erpdb.AddParameter(cmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(cmd, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmd, "dbname", DbType.AnsiString, "btype");
                        erpdb.AddInParameter(cmd, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "taxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "account", DbType.AnsiString);
                        // Balances and limits are passed as the string "0" to AnsiString
                        // parameters, so a new ERP customer starts with no receivable or payable
                        // amounts and no credit limits.
                        erpdb.AddInParameter(cmd, "Artotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "Aptotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "namePy", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "isClient", DbType.Int32);
                        erpdb.AddInParameter(cmd, "areaTypeId", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "preprice", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "upperlimit", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "aplimit", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "rdate", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "deleted", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "BankAcount", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "email", DbType.AnsiString);

                        // The following blocks add parameters only for certain hhver values, so
                        // the parameter list matches that ERP version's procedure signature. The
                        // same blocks are repeated for the update command here and for both
                        // commands in the isingle branch; a version added to one list has to be
                        // added to all of them in the same way.
                        if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmd, "isWeiWai", DbType.Int32, 0);
                        }
                        
                        // For these versions the insert also declares an output NewTypeID of up to
                        // 50 characters, and both inserts get an empty AttnID and TaxRegNum.
                        if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmd, "AttnID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "TaxRegNum", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(cmd, "NewTypeID", DbType.String, 50);
                        }
                        
                        if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmd, "@SettleId", DbType.String, string.Empty); 
                        }
                        // Every version except RENMETRA88 takes an operator id, which is fixed at
                        // "00001".
                        if (!hhver.Equals(SoftVer.RENMETRA88))
                        {
                            erpdb.AddInParameter(cmd, "etypeId", DbType.AnsiString, "00001"); 
                        }
                        // These two versions also take a mobile number and eight extra comment
                        // fields; all are sent empty, so no CRM data reaches them.
                        if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmd, "Mobile", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment1", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment3", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment4", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment5", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment6", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment7", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "comment8", DbType.AnsiString, string.Empty);
                        }
                        // For GJPCW1581001 the only optional parameters added are SettleMode,
                        // passed as null, and the fixed operator id from the block above.
                        if (hhver == SoftVer.GJPCW1581001)
                        {
                            erpdb.AddInParameter(cmd, "SettleMode", DbType.Int32,null);
                        }
                        // Update procedure. Unlike the insert, most of its parameters are filled
                        // per row from the matched ERP row, so values the CRM does not hold
                        // (balances, limits, flags, price level) are written back unchanged.
                        cmdUpdate = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                        erpdb.AddParameter(cmdUpdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(cmdUpdate, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "dbname", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "name", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "area", DbType.AnsiString, string.Empty);
                        // Parameters with a value here still get overwritten per row; the values
                        // only matter for parameters the loop never sets.
                        erpdb.AddInParameter(cmdUpdate, "telAndAddress", DbType.AnsiString,string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "postcode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "person", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "taxnumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "account", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "Artotal00", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "Aptotal00", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "namepy", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "isclient", DbType.Int32);
                        erpdb.AddInParameter(cmdUpdate, "areaTypeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "preprice", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "upperlimit", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "aplimit", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "rdate", DbType.Int32);
                        erpdb.AddInParameter(cmdUpdate, "deleted", DbType.Int32);
                        erpdb.AddInParameter(cmdUpdate, "bankacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "EMail", DbType.AnsiString);

                        if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmdUpdate, "isWeiWai", DbType.Int32, 0); //客户  
                        }

                        if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmdUpdate, "AttnID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "TaxRegNum", DbType.AnsiString, string.Empty);
                        }

                        if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmdUpdate, "SettleId", DbType.AnsiString);
                        }
                        // The update receives the same fixed operator id as the insert, for the
                        // same set of versions.
                        if (!hhver.Equals(SoftVer.RENMETRA88))
                        {
                            erpdb.AddInParameter(cmdUpdate, "ETypeID", DbType.AnsiString, "00001"); //客户
                        }
                        if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                        {
                            erpdb.AddInParameter(cmdUpdate, "Mobile", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment1", DbType.AnsiString,string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment3", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment4", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment5", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment6", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment7", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "comment8", DbType.AnsiString, string.Empty);
                        }

                        if (hhver == SoftVer.GJPCW1581001)
                        {
                            erpdb.AddInParameter(cmdUpdate, "SettleMode", DbType.Int32, null);
                        }

                        // Per-row loop. The commands above are reused with new values each time. A
                        // row either inserts a new ERP customer or updates the one found by
                        // FullName, and the CRM row is stamped only when the procedure returns 0.
                        foreach (DataRow row in dsCrm.Tables[0].Rows)
                        {
                            //获取联系人
                            db.SetParameterValue(cmdLinkman, "InterunitTypeID", row["TypeID"]);
                            // A customer without contacts sends an empty Person to the insert.
                            dss = db.ExecuteDataSet(cmdLinkman);
                            if (dss != null && dss.Tables.Count != 0 && dss.Tables[0].Rows.Count != 0)
                            {
                                dr = dss.Tables[0].Rows[0];
                                // The contact name is passed through FunCommon.GetByteString with
                                // a limit of 50, the same limit the Person parameter gets again
                                // below.
                                objResult = FunCommon.GetByteString(dr["name"], 50);
                            }
                            else
                            {
                                objResult = string.Empty;
                            }
                            // The variable also holds the previous row's return code, so it is
                            // reset before the branch decision.
                            i_returnValue = 0;
                            ///先看ECT里有没有同样客户，若有则更新，否则插入新客户
                            erpdb.SetParameterValue(cmdExist, "Fullname", row["name"]);
                            // The lookup uses the CRM Name as the ERP FullName.
                            dss = erpdb.ExecuteDataSet(cmdExist);
                            // An empty result means no ERP customer has this FullName yet, so a
                            // new one is inserted under erpTypeid with isclient set to 1.
                            if (dss.Tables[0].Rows.Count == 0)
                            {
                                //新客户插入
                                i_returnValue = 1;
                                
                                // Mapping from CRM to ERP: SerialNumber becomes UserCode,
                                // Telephone goes to area, Field1 to telAndAddress, Field5 to
                                // PostCode, Field6 to account, Field2 to the bank account, and
                                // Field3 to TaxNumber. Each value goes through
                                // FunCommon.GetByteString with the limit shown, such as 26 for
                                // codes and 66 for names and addresses.
                                erpdb.SetParameterValue(cmd, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmd, "Name", FunCommon.GetByteString(row["Name"], 26));
                                erpdb.SetParameterValue(cmd, "NamePy", FunCommon.GetByteString(row["interunitNamepy"], 66));
                                erpdb.SetParameterValue(cmd, "area", FunCommon.GetByteString(row["TelePhone"], 66));
                                erpdb.SetParameterValue(cmd, "telAndAddress", FunCommon.GetByteString(row["Field1"], 66));
                                erpdb.SetParameterValue(cmd, "Fax", FunCommon.GetByteString(row["Fax"], 50));
                                erpdb.SetParameterValue(cmd, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
                                erpdb.SetParameterValue(cmd, "Person", FunCommon.GetByteString(objResult, 50));
                                erpdb.SetParameterValue(cmd, "account", FunCommon.GetByteString(row["Field6"], 50));
                                erpdb.SetParameterValue(cmd, "bankacount", FunCommon.GetByteString(row["Field2"], 50));
                                erpdb.SetParameterValue(cmd, "TaxNumber", FunCommon.GetByteString(row["Field3"], 50));
                                // Both Name (limit 26) and FullName (limit 200) come from the CRM
                                // Name, so a long name is kept in full only in FullName.
                                erpdb.SetParameterValue(cmd, "FullName", FunCommon.GetByteString(row["Name"], 200));
                                erpdb.SetParameterValue(cmd, "Comment", FunCommon.GetByteString(row["Description"], 1000));
                                erpdb.SetParameterValue(cmd, "Email", FunCommon.GetByteString(row["Email"], 100));
                                // isclient carries the constant 1 set above the mapping, so every
                                // customer this branch creates is flagged as client. The isingle
                                // branch copies the flag from the target node instead.
                                erpdb.SetParameterValue(cmd, "isclient", i_returnValue);
                                try
                                {
                                    erpdb.ExecuteNonQuery(cmd);
                                    // A nonzero return code records only the customer name in sb.
                                    // The CRM row stays unstamped and is retried on the next run.
                                    i_returnValue = Convert.ToInt32(erpdb.GetParameterValue(cmd, "ReturnValue"));
                                    if (i_returnValue != 0)
                                    {
                                        sb.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                    }
                                    else
                                    {
                                        // Stamping after a successful insert removes the customer
                                        // from the next run's selection until it is modified in
                                        // the CRM again.
                                        db.SetParameterValue(cmdCrmUpdate, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(cmdCrmUpdate);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Exceptions are caught per row, so one bad customer does not
                                    // stop the loop; the message carries the CRM name and the
                                    // exception text.
                                    sb.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", row["name"].ToString(), e.Message));  
                                }
                            }
                            else
                            {
                                //客户更新
                                dr = dss.Tables[0].Rows[0];
                                
                                // An update keeps the ERP contact person instead of the CRM
                                // contact fetched above.
                                objResult = dr["person"];
                                //根据实际情况赋值
                                try
                                {
                                    // If reading or setting TypeID throws, the typeId parameter
                                    // falls back to an empty string and the update still runs.
                                    erpdb.SetParameterValue(cmdUpdate, "TypeID", dr["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(cmdUpdate, "TypeID", string.Empty);
                                }
                                // dbname must be set per row here because the update command was
                                // created without a value for it.
                                erpdb.SetParameterValue(cmdUpdate, "dbname", "btype");
                                // Identity fields (FullName, UserCode, Name, NamePy) are taken
                                // from the ERP row itself, so an update never renames or recodes
                                // the ERP customer. Contact, bank and comment fields come from the
                                // CRM row.
                                erpdb.SetParameterValue(cmdUpdate, "FullName", FunCommon.GetByteString(dr["FullName"], 200));
                                erpdb.SetParameterValue(cmdUpdate, "UserCode", FunCommon.GetByteString(dr["UserCode"], 26));
                                erpdb.SetParameterValue(cmdUpdate, "Name", FunCommon.GetByteString(dr["Name"], 26));
                                erpdb.SetParameterValue(cmdUpdate, "NamePy", FunCommon.GetByteString(dr["NamePy"], 66));
                                erpdb.SetParameterValue(cmdUpdate, "area", FunCommon.GetByteString(row["TelePhone"], 66));
                                erpdb.SetParameterValue(cmdUpdate, "telAndAddress", FunCommon.GetByteString(row["Field1"], 66));
                                erpdb.SetParameterValue(cmdUpdate, "Fax", FunCommon.GetByteString(row["Fax"], 50));
                                erpdb.SetParameterValue(cmdUpdate, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
                                erpdb.SetParameterValue(cmdUpdate, "Person", FunCommon.GetByteString(objResult, 50));
                                erpdb.SetParameterValue(cmdUpdate, "account", FunCommon.GetByteString(row["Field6"], 50));
                                erpdb.SetParameterValue(cmdUpdate, "bankacount", FunCommon.GetByteString(row["Field2"], 50));
                                erpdb.SetParameterValue(cmdUpdate, "TaxNumber", FunCommon.GetByteString(row["Field3"], 50));
                                // Balances, area type, client flag, price level, limits, deleted
                                // flag and rdate are copied back from the ERP row. upperlimit
                                // takes the ERP arlimit column.
                                erpdb.SetParameterValue(cmdUpdate, "Artotal00", dr["Artotal00"]);
                                erpdb.SetParameterValue(cmdUpdate, "Aptotal00", dr["Aptotal00"]);
                                erpdb.SetParameterValue(cmdUpdate, "AreaTypeId", dr["AreaTypeId"]);
                                erpdb.SetParameterValue(cmdUpdate, "Comment", FunCommon.GetByteString(row["Description"], 1000));
                                erpdb.SetParameterValue(cmdUpdate, "EMail", row["EMail"]);
                                erpdb.SetParameterValue(cmdUpdate, "isclient", dr["isclient"]); ;
                                erpdb.SetParameterValue(cmdUpdate, "preprice", dr["preprice"]);
                                erpdb.SetParameterValue(cmdUpdate, "upperlimit", dr["arlimit"]);
                                erpdb.SetParameterValue(cmdUpdate, "deleted", dr["deleted"]);
                                erpdb.SetParameterValue(cmdUpdate, "aplimit", dr["aplimit"]);
                                erpdb.SetParameterValue(cmdUpdate, "rdate", dr["rdate"]);
                                try
                                {
                                    // Both the execute and the return-code check sit inside the
                                    // try, so a thrown error and a nonzero code both end as a line
                                    // in sb.
                                    erpdb.ExecuteNonQuery(cmdUpdate);
                                    i_returnValue = Convert.ToInt32(erpdb.GetParameterValue(cmdUpdate, "ReturnValue"));
                                    // Return code -1124 is reported as a duplicate customer code,
                                    // quoting the ERP UserCode. Any other nonzero code records
                                    // just the name, and 0 stamps the CRM row.
                                    if (i_returnValue == -1124)
                                    {
                                        sb.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", row["name"].ToString(), dr["UserCode"]));
                                    }
                                    else if (i_returnValue != 0)
                                    {
                                        sb.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(cmdCrmUpdate, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(cmdCrmUpdate);
                                        continue;
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Same failure text as the insert path, so a message in sb
                                    // does not tell whether an insert or an update failed.
                                    sb.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", row["name"].ToString(), e.Message));  
                                }
                            }    
                        }
                        break;
                    // ERP to CRM: pulls leaf customers (sonnum=0) that are not deleted and whose
                    // parid starts with erpTypeid.
                    case 1:
                        cmdExist = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                        [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                        [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                        [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                        [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                        [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                        FROM [Btype] where deleted=0 and parId like @Typeid and sonnum=0");
                        // Appending % turns the id into a prefix pattern for LIKE: erpTypeid
                        // "00001" becomes "00001%", which matches parid "00001" as well as
                        // "0000100002", so every leaf of the subtree is taken.
                        erpTypeid += "%";
                        erpdb.AddInParameter(cmdExist, "typeId", DbType.AnsiString, erpTypeid);
                        ds = erpdb.ExecuteDataSet(cmdExist);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            // An empty subtree returns with ErrCode 0 and the message set here.
                            ErrMsg = "指定财贸双全版点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        //获取客户类型

                        cmdCity = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(cmdCity, "TypeID", DbType.AnsiString, crmTypeid);
                        // Reads the UsetempletID of the CRM style. A null scalar means no style
                        // row has this TypeID, and the run stops with ErrCode 0 before any CRM
                        // write.
                        objCLTypeID = db.ExecuteScalar(cmdCity);
                        if (objCLTypeID == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;
                        }
                        
                        // For each CRM classification table, reads the typeId of the first row by
                        // SortOrder that belongs to the style's template, using
                        // GetFirstClassificationTypeID. Each result is null when the table has no
                        // row for that template.
                        c1TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification1", objCLTypeID);
                        c2TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification2", objCLTypeID);
                        c3TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification3", objCLTypeID);
                        c4TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification4", objCLTypeID);
                        c6TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification6", objCLTypeID);
                        c7TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification7", objCLTypeID);
                        c8TypeID = GetFirstClassificationTypeID("CRM_InterunitClassification8", objCLTypeID);

                        // The first contact classification id by SortOrder is passed as
                        // Classification1 to every contact created below.
                        CusLevelTypeID = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        

                        // The classification values are replaced with empty strings before the
                        // insert command is built, so spCRM_InterunitAdd receives empty c1TypeID
                        // through c8TypeID.
                        c1TypeID = string.Empty;
                        c2TypeID = string.Empty;
                        c3TypeID = string.Empty;
                        c4TypeID = string.Empty;
                        c6TypeID = string.Empty;
                        c7TypeID = string.Empty;
                        c8TypeID = string.Empty;
                        // CRM customers are matched on Name equal to the ERP FullName. The scalar
                        // is the CRM typeid, or null when there is no match, and that null selects
                        // the insert path.
                        cmdExist = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cmdExist, "Name", DbType.AnsiString);

                        // Finds a contact with the same name under a given customer, so repeated
                        // runs do not add the same contact to an existing customer twice.
                        cmdExistLinkman = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(cmdExistLinkman, "InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdExistLinkman, "name", DbType.AnsiString);

                        // CRM customer insert procedure. Creator and manager ids are fixed to
                        // "0000000000", the style is crmTypeid, the department is Dep, and the
                        // numeric, date, holiday and extra text fields are defaults. The output
                        // chvTypeID returns the new customer's typeid, which the contact insert
                        // needs.
                        cmd = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(cmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        db.AddInParameter(cmd, "chvSerialNumber", DbType.AnsiString);//客户编号
                        db.AddInParameter(cmd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmd, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvStyle", DbType.AnsiString, crmTypeid);
                        db.AddInParameter(cmd, "c1TypeID", DbType.String, c1TypeID);
                        db.AddInParameter(cmd, "c2TypeID", DbType.String, c2TypeID);
                        db.AddInParameter(cmd, "c3TypeID", DbType.String, c3TypeID);
                        db.AddInParameter(cmd, "c4TypeID", DbType.String, c4TypeID);
                        db.AddInParameter(cmd, "c5TypeID", DbType.String);
                        db.AddInParameter(cmd, "c6TypeID", DbType.String, c6TypeID);
                        db.AddInParameter(cmd, "c7TypeID", DbType.String, c7TypeID);
                        db.AddInParameter(cmd, "c8TypeID", DbType.String, c8TypeID);
                        // The four numeric fields start at 0 and none of them is mapped from the
                        // ERP.
                        db.AddInParameter(cmd, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField35", DbType.AnsiString, string.Empty);
                        // Dep is the only department passed. The four additional department slots
                        // are empty and every range value is 0.
                        db.AddInParameter(cmd, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmd, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmd, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(cmd, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(cmd, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(cmd, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(cmd, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "@ManagerTypeID", DbType.String, "0000000000");
                        db.AddInParameter(cmd, "@UserTypeID1", DbType.String, string.Empty);
                        db.AddInParameter(cmd, "@UserTypeID2", DbType.String, string.Empty);
                        db.AddInParameter(cmd, "@InterunitMobilePhone", DbType.String, string.Empty);
                        db.AddInParameter(cmd, "@InterunitQQNum", DbType.String, string.Empty);
                        db.AddInParameter(cmd, "@InterunitSex", DbType.String, string.Empty);
                        db.AddInParameter(cmd, "@InterunitBirthday", DbType.DateTime, null);
                        db.AddInParameter(cmd, "@Holiday1", DbType.DateTime, null);
                        db.AddInParameter(cmd, "@Holiday2", DbType.DateTime, null);
                        db.AddInParameter(cmd, "@Holiday3", DbType.DateTime, null);
                        db.AddInParameter(cmd, "@Holiday4", DbType.DateTime, null);
                        db.AddInParameter(cmd, "@Holiday5", DbType.DateTime, null);
                        db.AddInParameter(cmd, "@IsEssenceCRM", DbType.Boolean, false);
                        db.AddInParameter(cmd, "@Longitude", DbType.Decimal, null);
                        db.AddInParameter(cmd, "@Latitude", DbType.Decimal, null);
                        // Output of up to 30 characters; after execution it holds the typeid that
                        // links the new customer to its contact.
                        db.AddOutParameter(cmd, "chvTypeID", DbType.AnsiString, 30);


                        // Contact insert procedure. Only chvInterunitTypeID and chvName change per
                        // row; every other field is a default, such as empty strings, birthday
                        // 1900-1-1, default-contact flag 1 and isSL 1.
                        cmdLinkman = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        db.AddInParameter(cmdLinkman, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdLinkman, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmdLinkman, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdLinkman, "chvSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "dtmBirthday", DbType.DateTime, "1900-1-1");
                        db.AddInParameter(cmdLinkman, "chvJob", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvOfficePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvPostalCode", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvDescription", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(cmdLinkman, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(cmdLinkman, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(cmdLinkman, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdLinkman, "isSL", DbType.Int32, 1);
                        db.AddOutParameter(cmdLinkman, "chvTypeID", DbType.AnsiString, 30);

                        // CusLevelTypeID is bound as Int32. A null scalar from the classification
                        // query is passed as is.
                        db.AddInParameter(cmdLinkman, "Classification1", DbType.Int32, CusLevelTypeID);

                        db.AddInParameter(cmdLinkman, "@AutoCreate", DbType.Boolean, false);
                        db.AddInParameter(cmdLinkman, "@Holiday1", DbType.DateTime, null);
                        db.AddInParameter(cmdLinkman, "@Holiday2", DbType.DateTime, null);
                        db.AddInParameter(cmdLinkman, "@Holiday3", DbType.DateTime, null);
                        db.AddInParameter(cmdLinkman, "@Holiday4", DbType.DateTime, null);
                        db.AddInParameter(cmdLinkman, "@Holiday5", DbType.DateTime, null);
                        db.AddInParameter(cmdLinkman, "@inactive", DbType.Int32, 0);
                        

                        // Plain SQL update of an existing CRM customer. It overwrites serial
                        // number, name, telephone, fax, email, description and Field1, Field2,
                        // Field3, Field5 and Field6, and sets ModifyDate to now. Style,
                        // classifications and departments stay untouched.
                        cmdUpdate = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                        	                                            [Fax] = @chvFax,
		                                                                [Email] = @chvEmail,
		                                                                [Description] = @chvDescription,
		                                                                [Field1] = @chvField1,
		                                                                [Field2] = @chvField2,
		                                                                [Field3] = @chvField3,
		                                                                [Field5] = @chvField5,
		                                                                [Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(cmdUpdate, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "Typeid", DbType.AnsiString);
                        // Per ERP row: insert when no CRM customer has this name, otherwise update
                        // the match; contact handling follows in both cases. Any exception records
                        // the ERP FullName and the loop moves on.
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            db.SetParameterValue(cmdExist, "Name", row["FullName"]);
                            // The result decides the branch: null means no CRM customer with this
                            // name exists.
                            objResultDel = db.ExecuteScalar(cmdExist);
                            try
                            {
                                if (objResultDel == null)
                                {
                                    // The CRM serial number is the ERP UserCode followed by the
                                    // ERP typeId. For example, UserCode "C01" and typeId
                                    // "0000100003" give "C010000100003", passed through
                                    // GetByteString with limit 30.
                                    db.SetParameterValue(cmd, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(row["UserCode"].ToString() + row["typeId"].ToString()), 30));//客户编号
                                    db.SetParameterValue(cmd, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(row["FullName"]), 400));//客户名称
                                    // ERP area becomes Telephone, telAndAddress Field1, Bankacount
                                    // Field2, TaxNumber Field3, PostCode Field5 and BankAndAcount
                                    // Field6, largely mirroring the CRM-to-ERP mapping. Each value
                                    // is converted with Utility.ConvertToStr before the limit is
                                    // applied.
                                    db.SetParameterValue(cmd, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(row["area"]), 200));//电话
                                    db.SetParameterValue(cmd, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(row["fax"]), 200));//传真
                                    db.SetParameterValue(cmd, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(row["email"]), 100));//Email
                                    // The description limit of 8000 is much wider than the 1000
                                    // used when comments flow the other way.
                                    db.SetParameterValue(cmd, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(row["comment"]), 8000));//备注
                                    db.SetParameterValue(cmd, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(row["telAndAddress"]), 100));//地址
                                    db.SetParameterValue(cmd, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(row["Bankacount"]), 100));//开户行
                                    db.SetParameterValue(cmd, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(row["TaxNumber"]), 100));//税号
                                    db.SetParameterValue(cmd, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(row["PostCode"]), 100));//邮编
                                    db.SetParameterValue(cmd, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(row["BankAndAcount"]), 100));//账号
                                    db.ExecuteNonQuery(cmd);
                                    // The new typeid has to be read after execution; it becomes
                                    // the customer id of the contact inserted below.
                                    objResult = db.GetParameterValue(cmd, "chvTypeID");
                                    i_returnValue =Convert.ToInt32(erpdb.GetParameterValue(cmd, "ReturnValue"));
                                    // A nonzero return code means the customer was not created:
                                    // -102 is reported as an existing customer, -101 as a
                                    // duplicate serial number, and anything else as unknown. In
                                    // each case continue skips contact creation.
                                    if (i_returnValue != 0)
                                    {
                                        if (i_returnValue == -102)
                                        {
                                            sb.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else if (i_returnValue == -101)
                                        {
                                            sb.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else
                                        {
                                            sb.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        continue;
                                    }
                                    //增加联系人
                                    if (Utility.ConvertToStr(row["Person"]).Length > 0)
                                    {
                                        // A contact is created only when the ERP Person is
                                        // non-empty. A customer just created has no contacts, so
                                        // no duplicate check is made here.
                                        db.SetParameterValue(cmdLinkman, "chvInterunitTypeID", objResult);
                                        db.SetParameterValue(cmdLinkman, "chvName", row["Person"]);
                                        db.ExecuteNonQuery(cmdLinkman);
                                    }

                                }
                                else
                                {
                                    // objResultDel holds the CRM typeid found by name and selects
                                    // the row to update.
                                    db.SetParameterValue(cmdUpdate, "Typeid", objResultDel);
                                    // The same serial-number rule as the insert: ERP UserCode plus
                                    // ERP typeId, limited to 30.
                                    db.SetParameterValue(cmdUpdate, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(row["UserCode"].ToString() + row["typeId"].ToString()), 30));//客户编号
                                    db.SetParameterValue(cmdUpdate, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(row["FullName"]), 400));//客户名称
                                    db.SetParameterValue(cmdUpdate, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(row["area"]), 200));//电话
                                    db.SetParameterValue(cmdUpdate, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(row["fax"]), 200));//传真
                                    db.SetParameterValue(cmdUpdate, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(row["email"]), 100));//Email
                                    db.SetParameterValue(cmdUpdate, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(row["comment"]), 8000));//备注
                                    db.SetParameterValue(cmdUpdate, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(row["telAndAddress"]), 100));//地址
                                    db.SetParameterValue(cmdUpdate, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(row["BankAcount"]), 100));//开户行
                                    db.SetParameterValue(cmdUpdate, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(row["TaxNumber"]), 100));//税号
                                    db.SetParameterValue(cmdUpdate, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(row["PostCode"]), 100));//邮编
                                    db.SetParameterValue(cmdUpdate, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(row["BankAndAcount"]), 100));//账号

                                    // Neither the affected-row count nor any result of the update
                                    // is checked; only an exception marks the row as failed.
                                    db.ExecuteNonQuery(cmdUpdate);
                                    if (Utility.ConvertToStr(row["Person"]).Length > 0)
                                    {
                                        //增加联系人
                                        db.SetParameterValue(cmdExistLinkman, "InterunitTypeID", objResultDel);
                                        db.SetParameterValue(cmdExistLinkman, "name", row["Person"]);
                                        // The scalar is null when this customer has no contact
                                        // with the Person name.
                                        objLinkManResult = db.ExecuteScalar(cmdExistLinkman);
                                        // The contact is added only when none with this name
                                        // exists for the customer, so repeated runs leave one
                                        // contact per name.
                                        if (objLinkManResult == null)
                                        {
                                            db.SetParameterValue(cmdLinkman, "chvInterunitTypeID", objResultDel);
                                            db.SetParameterValue(cmdLinkman, "chvName", row["Person"]);
                                            db.ExecuteNonQuery(cmdLinkman);
                                        }

                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // This catch covers the insert, the update and both contact paths
                                // of the row.
                                sb.AppendLine(string.Format("从财贸双全到CRM同步客户【{0}】发生错误：{1}！", row["FullName"].ToString(),e.Message));
                            }
                        }
                        break;
                }
                break;
            // Single-customer push. It follows the same flow as interunit with Direction 0, but
            // the CRM query is limited to the customer whose TypeID equals crmTypeid. With any
            // other Direction this case does nothing.
            case "isingle":
                typeName = "客户";
                if (Direction == 0)
                {
                    // Same filters as the style query: not deleted, audited where the style
                    // requires it, and modified since the last stamp. A customer already synced
                    // and unchanged yields no row.
                    cmdCrm = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                    FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                    WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                    ");
                    // crmTypeid is bound here as the customer id, not as a style id.
                    db.AddInParameter(cmdCrm, "typeId", DbType.AnsiString, crmTypeid);
                    dsCrm = db.ExecuteDataSet(cmdCrm);
                    if (dsCrm == null || dsCrm.Tables.Count == 0 || dsCrm.Tables[0].Rows.Count == 0)
                    {
                        // Returns with ErrCode 0 when the customer is absent, filtered out, or
                        // already up to date.
                        ErrMsg = "没有客户数据需要同步！";
                        ErrCode = 0;
                        return;
                    }
                    cmdLinkman = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                        MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                        FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                    db.AddInParameter(cmdLinkman, "InterunitTypeID", DbType.AnsiString);
                    cmdCrmUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                    db.AddInParameter(cmdCrmUpdate, "TypeID", DbType.AnsiString);
                    // The target ERP node must exist and not be deleted; otherwise the run aborts
                    // with ErrCode -1.
                    cmdExist = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                    erpdb.AddInParameter(cmdExist, "typeId", DbType.AnsiString, erpTypeid);
                    ds = erpdb.ExecuteDataSet(cmdExist);
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的财贸双全版客户节点不存在！";
                        ErrCode = -1;
                        return;
                    }
                    // Per-row lookup by FullName alone, as in the interunit branch.
                    cmdExist = erpdb.GetSqlStringCommand("SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal] FROM [Btype] where Fullname=@Fullname");
                    erpdb.AddInParameter(cmdExist, "Fullname", DbType.AnsiString);
                    // Insert procedure with the same fixed defaults and per-row parameters as the
                    // interunit branch.
                    cmd = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                    erpdb.AddParameter(cmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                    erpdb.AddInParameter(cmd, "Parid", DbType.AnsiString, erpTypeid);
                    erpdb.AddInParameter(cmd, "dbname", DbType.AnsiString, "btype");
                    erpdb.AddInParameter(cmd, "FullName", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "Name", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmd, "UserCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "area", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmd, "TelAndAddress", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "PostCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "Person", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "taxNumber", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "account", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "Artotal00", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmd, "Aptotal00", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmd, "Comment", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "namePy", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "isClient", DbType.Int32);
                    erpdb.AddInParameter(cmd, "areaTypeId", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmd, "fax", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "preprice", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmd, "upperlimit", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmd, "aplimit", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmd, "rdate", DbType.Int32, 0);
                    erpdb.AddInParameter(cmd, "deleted", DbType.Int32, 0);
                    erpdb.AddInParameter(cmd, "BankAcount", DbType.AnsiString);
                    erpdb.AddInParameter(cmd, "email", DbType.AnsiString);
                    // Version-dependent parameters identical to the interunit branch; both copies
                    // have to be changed together.
                    if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmd, "isWeiWai", DbType.Int32, 0);
                    }
                    if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmd, "AttnID", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "TaxRegNum", DbType.AnsiString, string.Empty);
                        erpdb.AddOutParameter(cmd, "NewTypeID", DbType.String, 50);
                    }
                    if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmd, "@SettleId", DbType.String, string.Empty);
                    }
                    if (!hhver.Equals(SoftVer.RENMETRA88))
                    {
                        erpdb.AddInParameter(cmd, "etypeId", DbType.AnsiString, "00001");
                    }
                    if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmd, "Mobile", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment3", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment4", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment5", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment6", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment7", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "comment8", DbType.AnsiString, string.Empty);
                    }
                    if (hhver == SoftVer.GJPCW1581001)
                    {
                        erpdb.AddInParameter(cmd, "SettleMode", DbType.Int32, null);
                    }
                    // Update procedure prepared as in the interunit branch, with values filled
                    // from the matched ERP row.
                    cmdUpdate = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                    erpdb.AddParameter(cmdUpdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                    erpdb.AddInParameter(cmdUpdate, "typeId", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "dbname", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "FullName", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "name", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "UserCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "area", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdUpdate, "telAndAddress", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdUpdate, "postcode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "person", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "taxnumber", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "account", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "Artotal00", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "Aptotal00", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "comment", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "namepy", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "isclient", DbType.Int32);
                    erpdb.AddInParameter(cmdUpdate, "areaTypeId", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "fax", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "preprice", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "upperlimit", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "aplimit", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "rdate", DbType.Int32);
                    erpdb.AddInParameter(cmdUpdate, "deleted", DbType.Int32);
                    erpdb.AddInParameter(cmdUpdate, "bankacount", DbType.AnsiString);
                    erpdb.AddInParameter(cmdUpdate, "EMail", DbType.AnsiString);
                    if (hhver == SoftVer.CMSQII1101001 || hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmdUpdate, "isWeiWai", DbType.Int32, 0); //客户  
                    }
                    if (hhver == SoftVer.GJPCW1351001 || hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmdUpdate, "AttnID", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "TaxRegNum", DbType.AnsiString, string.Empty);
                    }
                    if (hhver == SoftVer.GJPCW1401001 || hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmdUpdate, "SettleId", DbType.AnsiString);
                    }
                    if (!hhver.Equals(SoftVer.RENMETRA88))
                    {
                        erpdb.AddInParameter(cmdUpdate, "ETypeID", DbType.AnsiString, "00001");
                    }
                    if (hhver == SoftVer.GJPCW1451001 || hhver == SoftVer.GJPCW1481001)
                    {
                        erpdb.AddInParameter(cmdUpdate, "Mobile", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment3", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment4", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment5", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment6", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment7", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "comment8", DbType.AnsiString, string.Empty);
                    }
                    if (hhver == SoftVer.GJPCW1581001)
                    {
                        erpdb.AddInParameter(cmdUpdate, "SettleMode", DbType.Int32, null);
                    }

                    // The loop runs at most once per call in practice, since the query selects a
                    // single TypeID, but it keeps the same structure as the style branch.
                    foreach (DataRow row in dsCrm.Tables[0].Rows)
                    {
                        //获取联系人
                        db.SetParameterValue(cmdLinkman, "InterunitTypeID", row["TypeID"]);
                        // An empty contact result sends an empty Person.
                        dss = db.ExecuteDataSet(cmdLinkman);
                        if (dss != null && dss.Tables.Count != 0 && dss.Tables[0].Rows.Count != 0)
                        {
                            dr = dss.Tables[0].Rows[0];
                            objResult = FunCommon.GetByteString(dr["name"], 50);
                        }
                        else
                        {
                            objResult = string.Empty;
                        }
                        i_returnValue = 0;
                        ///先看ECT里有没有同样客户，若有则更新，否则插入新客户
                        erpdb.SetParameterValue(cmdExist, "Fullname", row["name"]);
                        dss = erpdb.ExecuteDataSet(cmdExist);
                        // No ERP customer with this FullName: insert under erpTypeid.
                        if (dss.Tables[0].Rows.Count == 0)
                        {
                            //新客户插入
                            DbCommand cmdIsClient = erpdb.GetSqlStringCommand("select isClient from btype where deleted = 0 and  typeId=@typeId");
                            erpdb.AddInParameter(cmdIsClient, "typeId", DbType.AnsiString, erpTypeid);
                            i_returnValue = (int)erpdb.ExecuteScalar(cmdIsClient);
                            // Field mapping and limits match the interunit insert, so both
                            // branches produce the same ERP record shape.
                            erpdb.SetParameterValue(cmd, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                            erpdb.SetParameterValue(cmd, "Name", FunCommon.GetByteString(row["Name"], 26));
                            erpdb.SetParameterValue(cmd, "NamePy", FunCommon.GetByteString(row["interunitNamepy"], 66));
                            erpdb.SetParameterValue(cmd, "area", FunCommon.GetByteString(row["TelePhone"], 66));
                            erpdb.SetParameterValue(cmd, "telAndAddress", FunCommon.GetByteString(row["Field1"], 66));
                            erpdb.SetParameterValue(cmd, "Fax", FunCommon.GetByteString(row["Fax"], 50));
                            erpdb.SetParameterValue(cmd, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
                            erpdb.SetParameterValue(cmd, "Person", FunCommon.GetByteString(objResult, 50));
                            erpdb.SetParameterValue(cmd, "account", FunCommon.GetByteString(row["Field6"], 50));
                            erpdb.SetParameterValue(cmd, "bankacount", FunCommon.GetByteString(row["Field2"], 50));
                            erpdb.SetParameterValue(cmd, "TaxNumber", FunCommon.GetByteString(row["Field3"], 50));
                            erpdb.SetParameterValue(cmd, "FullName", FunCommon.GetByteString(row["Name"], 200));
                            erpdb.SetParameterValue(cmd, "Comment", FunCommon.GetByteString(row["Description"], 1000));
                            erpdb.SetParameterValue(cmd, "Email", FunCommon.GetByteString(row["Email"], 100));
                            // i_returnValue holds the node's isClient here, not a return code.
                            erpdb.SetParameterValue(cmd, "isclient", i_returnValue);
                            try
                            {
                                erpdb.ExecuteNonQuery(cmd);
                                // After execution the same variable is reused for the procedure's
                                // return code.
                                i_returnValue = Convert.ToInt32(erpdb.GetParameterValue(cmd, "ReturnValue"));
                                if (i_returnValue != 0)
                                {
                                    // A nonzero code records just the name and leaves the CRM
                                    // customer unstamped.
                                    sb.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                }
                                else
                                {
                                    // Success stamps updateTime, so the customer is not selected
                                    // again until it is modified in the CRM.
                                    db.SetParameterValue(cmdCrmUpdate, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(cmdCrmUpdate);
                                }
                            }
                            catch (Exception e)
                            {
                                // The exception text is appended with the CRM name, and processing
                                // continues.
                                sb.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", row["name"].ToString(), e.Message));
                            }
                        }
                        else
                        {
                            //客户更新
                            dr = dss.Tables[0].Rows[0];
                            // As in the interunit branch, the ERP contact person is kept on
                            // update.
                            objResult = dr["person"];
                            //根据实际情况赋值
                            try
                            {
                                // Any exception while reading or setting TypeID leaves an empty
                                // string in the parameter.
                                erpdb.SetParameterValue(cmdUpdate, "TypeID", dr["TypeID"]);
                            }
                            catch (Exception)
                            {
                                erpdb.SetParameterValue(cmdUpdate, "TypeID", string.Empty);
                            }
                            erpdb.SetParameterValue(cmdUpdate, "dbname", "btype");
                            // Identity fields stay as in the ERP row; contact, bank and comment
                            // fields come from the CRM row.
                            erpdb.SetParameterValue(cmdUpdate, "FullName", FunCommon.GetByteString(dr["FullName"], 200));
                            erpdb.SetParameterValue(cmdUpdate, "UserCode", FunCommon.GetByteString(dr["UserCode"], 26));
                            erpdb.SetParameterValue(cmdUpdate, "Name", FunCommon.GetByteString(dr["Name"], 26));
                            erpdb.SetParameterValue(cmdUpdate, "NamePy", FunCommon.GetByteString(dr["NamePy"], 66));
                            erpdb.SetParameterValue(cmdUpdate, "area", FunCommon.GetByteString(row["TelePhone"], 66));
                            erpdb.SetParameterValue(cmdUpdate, "telAndAddress", FunCommon.GetByteString(row["Field1"], 66));
                            erpdb.SetParameterValue(cmdUpdate, "Fax", FunCommon.GetByteString(row["Fax"], 50));
                            erpdb.SetParameterValue(cmdUpdate, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
                            erpdb.SetParameterValue(cmdUpdate, "Person", FunCommon.GetByteString(objResult, 50));
                            erpdb.SetParameterValue(cmdUpdate, "account", FunCommon.GetByteString(row["Field6"], 50));
                            erpdb.SetParameterValue(cmdUpdate, "bankacount", FunCommon.GetByteString(row["Field2"], 50));
                            erpdb.SetParameterValue(cmdUpdate, "TaxNumber", FunCommon.GetByteString(row["Field3"], 50));
                            // Balances, area type, flags, limits and rdate are written back
                            // unchanged from the ERP row.
                            erpdb.SetParameterValue(cmdUpdate, "Artotal00", dr["Artotal00"]);
                            erpdb.SetParameterValue(cmdUpdate, "Aptotal00", dr["Aptotal00"]);
                            erpdb.SetParameterValue(cmdUpdate, "AreaTypeId", dr["AreaTypeId"]);
                            erpdb.SetParameterValue(cmdUpdate, "Comment", FunCommon.GetByteString(row["Description"], 1000));
                            erpdb.SetParameterValue(cmdUpdate, "EMail", row["EMail"]);
                            erpdb.SetParameterValue(cmdUpdate, "isclient", dr["isclient"]); ;
                            erpdb.SetParameterValue(cmdUpdate, "preprice", dr["preprice"]);
                            erpdb.SetParameterValue(cmdUpdate, "upperlimit", dr["arlimit"]);
                            erpdb.SetParameterValue(cmdUpdate, "deleted", dr["deleted"]);
                            erpdb.SetParameterValue(cmdUpdate, "aplimit", dr["aplimit"]);
                            erpdb.SetParameterValue(cmdUpdate, "rdate", dr["rdate"]);
                            try
                            {
                                // Execution and return-code handling mirror the interunit update.
                                erpdb.ExecuteNonQuery(cmdUpdate);
                                i_returnValue = Convert.ToInt32(erpdb.GetParameterValue(cmdUpdate, "ReturnValue"));
                                if (i_returnValue == -1124)
                                {
                                    // -1124 is reported as a duplicate customer code using the ERP
                                    // UserCode.
                                    sb.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", row["name"].ToString(), dr["UserCode"]));
                                }
                                else if (i_returnValue != 0)
                                {
                                    sb.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                }
                                else
                                {
                                    // Only a return code of 0 stamps the CRM customer.
                                    db.SetParameterValue(cmdCrmUpdate, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(cmdCrmUpdate);
                                    continue;
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed update leaves the customer unstamped, so it is retried
                                // on the next run.
                                sb.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", row["name"].ToString(), e.Message));
                            }
                        }
                    }
                }
                break;
            // Product synchronization between CRM_Commodity and the ERP ptype tree.
            case "commodity":
                typeName = "商品";
                switch (Direction )
                {
                    case 0:
                        // Selects products of the given style that were never stamped or were
                        // modified after their stamp. This query has no audit or deleted filter.
                        cmd = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@style and (updateTime is null or updateTime<ModifyDate)");
                        db.AddInParameter(cmd, "style", DbType.AnsiString, crmTypeid);
                        dsCrm = db.ExecuteDataSet(cmd);
                        if (dsCrm == null || dsCrm.Tables.Count == 0 || dsCrm.Tables[0].Rows.Count == 0)
                        {
                            // No pending products returns with ErrCode 0 before the ERP is
                            // touched.
                            ErrMsg = "没有商品数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Stamp command for products, with the same role as cmdCrmUpdate for
                        // customers.
                        DbCommand cmdCommodityUpdate = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(cmdCommodityUpdate, "TypeID", DbType.AnsiString);
                        // The target ptype node must exist and not be deleted; otherwise the run
                        // aborts with ErrCode -1.
                        cmdExist = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(cmdExist, "typeId", DbType.AnsiString, erpTypeid);
                        ds = erpdb.ExecuteDataSet(cmdExist);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的分销商品节点不存在！";
                            ErrCode = -1;
                            return;
                        }
                        // Per-row lookup: a product matches when its FullName is equal, or when
                        // its UserCode is equal on a row whose deleted is not 1. The first match
                        // decides between update and insert.
                        cmdExist = erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where Fullname=@Fullname or (usercode=@usercode and deleted<>1)");
                        erpdb.AddInParameter(cmdExist, "Fullname", DbType.AnsiString);
                        erpdb.AddInParameter(cmdExist, "usercode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdExist, "parId", DbType.AnsiString);

                        // Product insert procedure. Parid attaches the product under erpTypeid,
                        // and most pricing, unit, life and flag parameters are fixed defaults.
                        // Only UserCode, FullName, Standard, Area, preprice1, Comment and NamePy
                        // are set per row.
                        cmd = erpdb.GetStoredProcCommand("P_BAS_InsertP");
                        erpdb.AddInParameter(cmd, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmd, "DbName", DbType.AnsiString, "PType");
                        erpdb.AddInParameter(cmd, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "BTypeID", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "SafeDaycount", DbType.Int32, 0);
                        // GoodsProp is fixed to "00001" for every product inserted or updated
                        // here.
                        erpdb.AddInParameter(cmd, "GoodsProp", DbType.AnsiString, "00001");
                        erpdb.AddInParameter(cmd, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Standard", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "Type", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "Area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "Unit1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "Unit2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "UnitRate1", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "UnitRate2", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "preprice1", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "preprice2", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "preprice3", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "preprice4", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "LifeMonth", DbType.Int16, 0);
                        erpdb.AddInParameter(cmd, "LifeDay", DbType.Int16, 0);
                        erpdb.AddInParameter(cmd, "CostMode", DbType.Int16, 0);
                        erpdb.AddInParameter(cmd, "Comment", DbType.String, string.Empty);
                        erpdb.AddInParameter(cmd, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "BarCode", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "preprice5", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "preprice6", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "Price9", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "uselistcode", DbType.Int16, 0);
                        erpdb.AddInParameter(cmd, "Assist", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "Serial", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "classp2", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "BrandType", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "deleted", DbType.Boolean, false);
                        erpdb.AddInParameter(cmd, "MinSalePrice", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmd, "IsTaxPrice", DbType.Boolean, false);
                        erpdb.AddInParameter(cmd, "Custom1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "Custom2 ", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "UnitOther", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "CheckCustom", DbType.Int16, 0);
                        erpdb.AddOutParameter(cmd, "PTypeID", DbType.AnsiString, 50);
                        erpdb.AddInParameter(cmd, "QuotePrice ", DbType.Decimal, 0);

                        // Product update procedure. TypeId starts as erpTypeid but is replaced per
                        // row with the matched product's TypeID before execution.
                        cmdUpdate = erpdb.GetStoredProcCommand("P_BAS_updateP");
                        erpdb.AddInParameter(cmdUpdate, "TypeId", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmdUpdate, "DbName", DbType.AnsiString, "PType");
                        erpdb.AddInParameter(cmdUpdate, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "BTypeID", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "SafeDaycount", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdUpdate, "GoodsProp", DbType.AnsiString, "00001");
                        erpdb.AddInParameter(cmdUpdate, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "Standard", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "Type", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "Area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "Unit1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "Unit2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "UnitRate1", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "UnitRate2", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "preprice1", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "preprice2", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "preprice3", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "preprice4", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "LifeMonth", DbType.Int16, 0);
                        erpdb.AddInParameter(cmdUpdate, "LifeDay", DbType.Int16, 0);
                        erpdb.AddInParameter(cmdUpdate, "CostMode", DbType.Int16, 0);
                        erpdb.AddInParameter(cmdUpdate, "Comment", DbType.String, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "BarCode", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "preprice5", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "preprice6", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "Price9", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "uselistcode", DbType.Int16, 0);
                        erpdb.AddInParameter(cmdUpdate, "Assist", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdUpdate, "Serial", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdUpdate, "classp2", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdUpdate, "BrandType", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "deleted", DbType.Boolean, false);
                        erpdb.AddInParameter(cmdUpdate, "MinSalePrice", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdUpdate, "IsTaxPrice", DbType.Boolean, false);
                        erpdb.AddInParameter(cmdUpdate, "Custom1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "Custom2 ", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "CheckCustom", DbType.Int16, 0);
                        erpdb.AddInParameter(cmdUpdate, "UnitOther", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "QuotePrice ", DbType.Decimal, 0);

                        // Per CRM product: insert when no ERP product matches by name or code,
                        // otherwise update the first match.
                        foreach (DataRow row in dsCrm.Tables[0].Rows)
                        {
                            //先看从分销ERP里有没有同名商品，若有则更新，否则增加到从分销EERP中
                            erpdb.SetParameterValue(cmdExist, "Fullname", row["name"]);
                            // The code is limited to 26, as on insert, so the lookup compares the
                            // same value that would be stored.
                            erpdb.SetParameterValue(cmdExist, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                            erpdb.SetParameterValue(cmdExist, "parId", erpTypeid);
                            dss = erpdb.ExecuteDataSet(cmdExist);

                            // An empty lookup means no match by name or code, so a new product is
                            // inserted under erpTypeid.
                            if (dss.Tables[0].Rows.Count == 0)
                            {
                                // SerialNumber becomes UserCode with limit 26, Name becomes
                                // FullName with 66, Field1 becomes Standard with 40, and Field2
                                // becomes Area with 30.
                                erpdb.SetParameterValue(cmd, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmd, "FullName", FunCommon.GetByteString(row["Name"], 66));
                                erpdb.SetParameterValue(cmd, "Standard", FunCommon.GetByteString(row["Field1"], 40));
                                erpdb.SetParameterValue(cmd, "Area", FunCommon.GetByteString(row["Field2"], 30));
                                // An empty Price string, which is also what a database null gives
                                // through ToString, is sent as 0; any other value is passed
                                // unchanged.
                                erpdb.SetParameterValue(cmd, "Preprice1", row["Price"].ToString() == "" ? 0 : row["Price"]);
                                erpdb.SetParameterValue(cmd, "Comment", FunCommon.GetByteString(row["Description"], 250));
                                // NamePy is computed by GetPYString from the CRM name and is not
                                // taken from a CRM column.
                                erpdb.SetParameterValue(cmd, "namepy", GetPYString(row["name"].ToString()));
                                try
                                {
                                    // This result is checked against affected rows, not a return
                                    // code. Only a result of 0 counts as failed; otherwise the new
                                    // product is stamped with updateTime.
                                    if (erpdb.ExecuteNonQuery(cmd) != 0)
                                    {
                                        // A nonzero affected-row count stamps the CRM product as
                                        // synced.
                                        db.SetParameterValue(cmdCommodityUpdate, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(cmdCommodityUpdate);
                                    }
                                    else
                                    {
                                        // A zero count records just the product name, and the
                                        // product stays pending.
                                        sb.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An exception records the name with the exception text and
                                    // moves on to the next product.
                                    sb.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", row["name"].ToString(), e.Message));
                                }
                            }
                            else
                            {
                                // Update path. Unlike customers, the name, code, spec, area, price
                                // and comment are all overwritten from the CRM.
                                dr = dss.Tables[0].Rows[0];
                                try
                                {
                                    erpdb.SetParameterValue(cmdUpdate, "TypeID", dr["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    // If reading or setting TypeID throws, an empty id is passed
                                    // to the update.
                                    erpdb.SetParameterValue(cmdUpdate, "TypeID", string.Empty);
                                }
                                erpdb.SetParameterValue(cmdUpdate, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmdUpdate, "FullName", FunCommon.GetByteString(row["Name"], 66));
                                erpdb.SetParameterValue(cmdUpdate, "Standard", FunCommon.GetByteString(row["Field1"], 40));
                                erpdb.SetParameterValue(cmdUpdate, "Area", FunCommon.GetByteString(row["Field2"], 30));
                                // Same empty-to-zero rule for the price as on insert.
                                erpdb.SetParameterValue(cmdUpdate, "Preprice1", row["Price"].ToString() == "" ? 0 : row["Price"]);
                                erpdb.SetParameterValue(cmdUpdate, "Comment", FunCommon.GetByteString(row["Description"], 256));
                                try
                                {                                        
                                    // Any execution without an exception stamps the CRM product;
                                    // the procedure's result is not inspected here.
                                    erpdb.ExecuteNonQuery(cmdUpdate);
                                    db.SetParameterValue(cmdCommodityUpdate, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(cmdCommodityUpdate);
                                }
                                catch (Exception e)
                                {
                                    // A failed update leaves the product unstamped for the next
                                    // run.
                                    sb.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", row["name"].ToString(), e.Message));
                                }
                            }
                        }
                        break;
                    // ERP to CRM product import.
                    case 1:
                        // With erpTypeid "00000" the query has no id filter and takes every ptype
                        // row with sonnum=0. Any other value restricts it to rows whose TypeID
                        // starts with erpTypeid.
                        if (erpTypeid == "00000")
                        {
                            cmdExist = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where sonnum=0");
                        }
                        else
                        {
                            cmdExist = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where Typeid like @Typeid and sonnum=0");
                            // % makes the LIKE a prefix match; for example "00002" becomes
                            // "00002%". The parameter is added only on this path because the other
                            // query has no placeholder.
                            erpTypeid += "%";
                            erpdb.AddInParameter(cmdExist, "typeId", DbType.AnsiString, erpTypeid);
                        }

                        ds = erpdb.ExecuteDataSet(cmdExist);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            // No matching products returns with ErrCode 0.
                            ErrMsg = "指定分销节点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        // Reads the first id by SortOrder from each of three CRM product
                        // classification tables. A missing row gives null, which is replaced below
                        // by 0, so the Int32 classification parameters always receive a number.
                        objCLTypeID = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                        c1TypeID = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                        c2TypeID = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                        if (objCLTypeID == null)
                        {
                            objCLTypeID = 0;
                        }
                        if (c1TypeID == null)
                        {
                            c1TypeID = 0;
                        }
                        if (c2TypeID == null)
                        {
                            c2TypeID = 0;
                        }
                       
                        // Existing CRM products are matched on Name equal to the ERP FullName. The
                        // scalar is their typeid, or null when there is no match.
                        cmdExist = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                        db.AddInParameter(cmdExist, "Name", DbType.AnsiString);

                        // CRM product insert procedure. Classifications come from the lookups
                        // above, the department from Dep, and the cost and display fields are
                        // zero. Per row only the style, code, name, price, description, Field1 and
                        // Field2 change.
                        cmd = db.GetStoredProcCommand("spCRM_CommodityAdd");
                        db.AddParameter(cmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        db.AddInParameter(cmd, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmd, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvUnit", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "numPrice", DbType.Decimal);
                        db.AddInParameter(cmd, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmd, "intClassification1", DbType.Int32, objCLTypeID);
                        db.AddInParameter(cmd, "intClassification2", DbType.Int32, c1TypeID);
                        db.AddInParameter(cmd, "intClassification3", DbType.Int32, c2TypeID);
                        db.AddInParameter(cmd, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmd, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd, "chvCostsPrice", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "chvCostRound", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "chvCostUnit", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "chvRepariRound", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "chvRepariUnit", DbType.Decimal, 0);
                        db.AddInParameter(cmd, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmd, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmd, "intIsOrderFormShow", DbType.Int32, 0);
                        db.AddInParameter(cmd, "intIsOrderFormPriceShow", DbType.Int32, 0);
                        // Although it is added with 30 as its value, chvStyle is set to crmTypeid
                        // for every row before the insert runs.
                        db.AddInParameter(cmd, "chvStyle", DbType.AnsiString, 30);//类型
                        db.AddOutParameter(cmd, "chvTypeID", DbType.AnsiString, 30);

                        // SQL update of an existing CRM product. It sets ModifyDate to now and
                        // leaves style and classifications unchanged.
                        cmdUpdate = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                        	                                            [Price] = @Price,
		                                                                [Description] = @chvDescription,
		                                                                [Field1] = @chvField1,
		                                                                [Field2] = @chvField2 where TypeID=@Typeid");
                        db.AddInParameter(cmdUpdate, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "Price", DbType.Decimal);
                        db.AddInParameter(cmdUpdate, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdUpdate, "Typeid", DbType.AnsiString);
                        // Per ERP product: insert or update by name. Each path ends with continue,
                        // and errors are recorded by the ERP FullName.
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            db.SetParameterValue(cmdExist, "Name", row["FullName"]);
                            objResultDel = db.ExecuteScalar(cmdExist);
                            try
                            {
                                if (objResultDel == null)
                                {
                                    db.SetParameterValue(cmd, "chvStyle", crmTypeid);
                                    // Unlike the customer import, the serial number here is the
                                    // plain ERP UserCode and no length limit is applied.
                                    db.SetParameterValue(cmd, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));//商品编号
                                    db.SetParameterValue(cmd, "chvName", Utility.ConvertToStr(row["FullName"]));//商品名称
                                    // Utility.ConvertToDec converts preprice1 for the decimal
                                    // price parameter.
                                    db.SetParameterValue(cmd, "numPrice", Utility.ConvertToDec(row["preprice1"]));
                                    db.SetParameterValue(cmd, "chvDescription", Utility.ConvertToStr(row["Comment"]));//备注
                                    db.SetParameterValue(cmd, "chvField1", Utility.ConvertToStr(row["Standard"]));//规格
                                    db.SetParameterValue(cmd, "chvField2", Utility.ConvertToStr(row["Area"]));//产地
                                   
                                    db.ExecuteNonQuery(cmd);
                                    // -101 is reported as a duplicate serial number; any other
                                    // nonzero code as an unknown error. Products with a 0 code
                                    // need no further step.
                                    i_returnValue = Convert.ToInt32(db.GetParameterValue(cmd, "ReturnValue"));
                                    if (i_returnValue != 0)
                                    {
                                        if (i_returnValue == -101)
                                        {
                                            sb.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else
                                        {
                                            sb.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        continue;
                                    }
                                }
                                else
                                {
                                    // The update uses the same conversions as the insert and
                                    // targets the CRM typeid found by name.
                                    db.SetParameterValue(cmdUpdate, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));//商品编号
                                    db.SetParameterValue(cmdUpdate, "chvName", Utility.ConvertToStr(row["FullName"]));//商品名称
                                    db.SetParameterValue(cmdUpdate, "Price", Utility.ConvertToDec(row["preprice1"]));
                                    db.SetParameterValue(cmdUpdate, "chvDescription", Utility.ConvertToStr(row["Comment"]));//备注
                                    db.SetParameterValue(cmdUpdate, "chvField1", Utility.ConvertToStr(row["Standard"]));//规格
                                    db.SetParameterValue(cmdUpdate, "chvField2", Utility.ConvertToStr(row["Area"]));//产地
                                    db.SetParameterValue(cmdUpdate, "Typeid", objResultDel);
                                    // The update result is not checked; only an exception is
                                    // recorded.
                                    db.ExecuteNonQuery(cmdUpdate);
                                }
                                continue;
                            }
                            catch (Exception e)
                            {
                                // Records the ERP FullName and exception text, then continues with
                                // the next product.
                                sb.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", row["FullName"].ToString(), e.Message));
                                continue;
                            }
                        }
                        
                        break;
                }
                break;
            // Unsupported object type: ErrCode stays 0 and typeName stays empty.
            default:
                ErrMsg = "不支持该类型数据同步";
                break;
        }
        // Any recorded row failure turns the result into a partial failure. The header names the
        // direction and carries {0} for typeName, followed by all failure lines.
        if (sb.Length > 0)
        {
            if (Direction == 0)
            {
                // Braces in the collected text are doubled so the string.Format below treats them
                // as literal characters. For example, an error text containing "{a}" becomes
                // "{{a}}" here and "{a}" again after formatting, while the header's {0} becomes
                // typeName.
                ErrMsg = "从CRM到财贸双全同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
            }
            else
            {
                ErrMsg = "从财贸双全到CRM同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
            }
            // ErrCode is -1 even though the successful rows were already written and stamped.
            ErrCode = -1;
        }
        // Runs on every path that reaches the end of the method; messages without {0} pass through
        // unchanged. Early returns skip this step, and their messages contain no placeholder.
        ErrMsg = string.Format(ErrMsg, typeName);
    }

    /// <summary>
    /// Returns the typeId of the first row by SortOrder in classificationTable whose CoTempletID
    /// equals templetId, or null when no row matches. The table name is concatenated into the SQL
    /// text and only the template id is a parameter, so the callers here pass fixed table names.
    /// </summary>
    private object GetFirstClassificationTypeID(string classificationTable, object templetId)
    {
        DbCommand cmdClassification = db.GetSqlStringCommand("select top 1 typeId from " + classificationTable + " where CoTempletID=@CoTempletID order by SortOrder asc");
        // templetId is bound as Int32; the customer import passes the UsetempletID scalar read
        // from CRM_InterunitStyle.
        db.AddInParameter(cmdClassification, "CoTempletID", DbType.Int32, templetId);
        return db.ExecuteScalar(cmdClassification);
    }
}
