/*
 * Copies customers, commodities and departments between CRM tables and A8 tables in either
 * direction. It returns a formatted summary in ErrMsg and a status in ErrCode. When isVer61 is
 * set, the whole call is delegated; otherwise strObject and Direction pick one branch. Each branch
 * checks its preconditions (pending data, an existing target node, the A8 admin operator),
 * prepares parameterised commands once, then loops over the rows and picks insert or update by a
 * name lookup on the other side. Per-record failures go into a shared StringBuilder instead of
 * stopping the run. CRM rows count as pending while updateTime is null or older than ModifyDate,
 * and they are stamped after a successful push. Commodity-category and department syncs hand their
 * rows to recursive helpers that share the same error builder.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Frame.Common;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Frame.DataSync
{
    public partial class ECT2A8 : IDataSync
    {
        /// <summary>
        /// Ect与A8数据交换
        /// </summary>
        /// <param name="Direction">方向，0 Ect到A8对方，1 A8对方到Ect</param>
        /// <param name="crmTypeid">Ect分类Typeid</param>
        /// <param name="erpTypeid">A8对方分类Typeid</param>
        /// <param name="strObject">交换类型(商品Commodity，客户Interunit，部门，Department)</param>
        /// <param name="Dep">部门</param>
        /// <param name="ErrMsg">错误代码描述</param>
        /// <param name="ErrCode">错误代码</param>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode,int syncvip)
        {
            // When isVer61 is set, the call goes to Synchronization61 with the same arguments
            // except syncvip, and its ErrMsg and ErrCode come back untouched, so none of the
            // message building below applies to that path.
            if (isVer61)
            {
                Synchronization61(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);
                return;
            }
            // ErrCode starts at 0 and only becomes -1 on a failed precondition or when at least
            // one record error was collected. ErrMsg starts as a success template whose {0} is
            // filled with strS at the very end. Any Direction other than 0 takes the second
            // template, including values that no inner switch handles.
            ErrCode = 0;
            if(Direction==0)
            {
                ErrMsg ="从CRM到A8{0}同步完成";
            }
            else
            {
                ErrMsg ="从A8到CRM{0}同步完成";
            }
            // A null or empty Dep falls back to "001". Dep is only consumed by the A8-to-CRM
            // customer insert (chvDepartment) and by the commodity import helper call.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }
            // Every loop appends one line per failed record here and moves on instead of aborting,
            // so one bad record never stops the rest. A non-empty builder at the end switches
            // ErrMsg to the error template and ErrCode to -1.
            StringBuilder errMsgs=new StringBuilder();
            // These locals are reused by several branches with different meanings. For example,
            // insert is an A8 stored procedure in the CRM-to-A8 branches but spCRM_InterunitAdd in
            // the A8-to-CRM customer branch, and cmd is rebound more than once inside one branch.
            DbCommand cmdType, cmd, insert, update, cmdtasktype;
            DataSet ds, ds2, dsType;
            object Usetemplet;
            object strPerson;
            DataRow drc;
            object Typeid;
            // strS holds the Chinese label of the object being synchronised and replaces {0} in
            // ErrMsg at the end. It stays empty when strObject matches no case, which leaves the
            // placeholder blank in the success message.
            string strS = string.Empty;
            string strErrorMsg;
            // Lower-casing makes the match case-insensitive, so "Interunit" and "INTERUNIT" both
            // select the customer branch; strObject therefore must not be null. "csingle" and
            // "isingle" are single-record variants that act only when Direction is 0.
            switch (strObject.ToLower())
            {
                case "interunit":
                    strS = "客户";
                    // Direction 0 pushes CRM customers into A8 and 1 pulls A8 customers into CRM.
                    // Any other value matches neither case and falls through to the final success
                    // message with ErrCode 0.
                    switch (Direction)
                    {
                        case 0:
                            //新增
                            #region 新增
                            cmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                                    FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                                    WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                                    ");
                            // The query selects customers of style crmTypeid that are not deleted
                            // and are pending, meaning updateTime is null or older than
                            // ModifyDate. The CASE makes auditing optional per style: when the
                            // style's IsAudit is 0 every customer counts, otherwise only customers
                            // with IsAudit 1. For example, a style with IsAudit 1 and a customer
                            // with IsAudit 0 gives ELSE 0, so that customer is skipped.
                            db.AddInParameter(cmd, "Style", DbType.AnsiString, crmTypeid);
                            dsType = db.ExecuteDataSet(cmd);
                            // An empty result returns ErrCode 0 before the A8 node is checked, so
                            // "nothing to sync" is reported even when erpTypeid does not exist in
                            // A8.
                            if (dsType == null || dsType.Tables.Count == 0 || dsType.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                                ErrCode = 0;
                                return;
                            }
                            cmd = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            // The linkman query takes one contact per customer, preferring the
                            // highest DefaultLinkMan value. Its InterunitTypeID is set for each
                            // customer in the loop, and the contact's name becomes the A8 Person
                            // field.
                            db.AddInParameter(cmd, "InterunitTypeID", DbType.AnsiString);

                            // Setting updateTime to getdate() after a successful push makes the
                            // row fail the updateTime < ModifyDate test until it is modified
                            // again. This is how later runs skip customers that are already synced
                            // and retry ones that failed.
                            update = db.GetSqlStringCommand(@"update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(update, "TypeID", DbType.AnsiString);


                            // The target parent must be a Pub_BType row whose btypeId equals
                            // erpTypeid and whose Flag is 0. If it is missing, the call aborts
                            // with ErrCode -1 before anything is written.
                            cmdType = erpdb.GetSqlStringCommand(@"select 1 from Pub_BType where btypeId=@typeId and Flag=0");
                            erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                            ds = erpdb.ExecuteDataSet(cmdType);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的A8客户节点不存在！";
                                ErrCode = -1;
                                return;
                            }


                            // ModeType is 1 when erpTypeid starts with "00001" and 2 otherwise.
                            // For example, "000010002" gives 1 and "00002003" gives 2. The value
                            // is fixed for every insert in this run.
                            int ModeType = erpTypeid.StartsWith("00001") ? 1 : 2;
                            DbCommand cmdAEntity;
                            // isVer34 chooses between two A8 column layouts: with it the lookup
                            // reads CreditCount, without it discount. The same flag later decides
                            // whether the add and edit procedures get decCreditCount or
                            // strDiscount, so these checks must agree or the edit reads a column
                            // the query did not select.
                            if (isVer34)
                            {
                                cmdAEntity = erpdb.GetSqlStringCommand(@"SELECT b._ID,b.FullName, b.UserCode, b.Spell, b.BTypeID, b.Flag, b.parid, b._Level, b.soncount, b.sonnum, b.abbrName, b.Comment, b.Modetype, b.CreditCount, 
                                                                                b.AlertDays, b.PriceType, b.GatheringTerm, b.PaymentTerm, a.Tel, a.Address, a.Person, a.TaxNumber, a.Bank, a.Account,b.RID,b.SID
                                                                                FROM dbo.Pub_Btype AS b LEFT OUTER JOIN
                                                                                dbo.Pub_Btype_Assist AS a ON b._id = a.BID where b.Fullname=@Fullname");
                            }
                            else
                            {
                                cmdAEntity = erpdb.GetSqlStringCommand(@"SELECT b._ID,b.FullName, b.UserCode, b.Spell, b.BTypeID, b.Flag, b.parid, b._Level, b.soncount, b.sonnum, b.abbrName, b.Comment, b.Modetype, b.discount,
                                                                                b.AlertDays, b.PriceType, b.GatheringTerm, b.PaymentTerm, a.Tel, a.Address, a.Person, a.TaxNumber, a.Bank, a.Account,b.RID,b.SID
                                                                                FROM dbo.Pub_Btype AS b LEFT OUTER JOIN
                                                                                dbo.Pub_Btype_Assist AS a ON b._id = a.BID where b.Fullname=@Fullname");                          
                            }
                            // Looks up the _id of the A8 login user named admin with Sysid 1,
                            // which every insert passes as strLoginUserID. ExecuteScalar yields
                            // null when no row matches, and that aborts with ErrCode -1 before any
                            // customer is processed.
                            DbCommand cmdLoginUser=erpdb.GetSqlStringCommand("select _id from Sys_LoginUser where FullName='admin' and Sysid=1");
                            object strLoginUserID=erpdb.ExecuteScalar(cmdLoginUser);
                            if (strLoginUserID == null)
                            {
                                ErrMsg = "无法查找A8 Admin操作员！";
                                ErrCode = -1;
                                return;
                            }
                            // cmdAEntity finds an existing A8 customer by exact FullName. Its
                            // value is set for each CRM row, and a match decides between edit and
                            // insert.
                            erpdb.AddInParameter(cmdAEntity, "Fullname", DbType.AnsiString);

                            // GP_Pub_BType_Add is prepared once and reused for every new customer.
                            // Only the per-row values are set in the loop. Spell, abbreviation,
                            // RID, SID, terms and price type keep the fixed defaults given here,
                            // and the parent is always erpTypeid.
                            insert = erpdb.GetStoredProcCommand("GP_Pub_BType_Add");
                            erpdb.AddInParameter(insert, "strFullName", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strUserCode", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strSpell", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insert, "strParid", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(insert, "strAbbrName", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insert, "strComment", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "intModeType", DbType.Int32, ModeType);
                            erpdb.AddInParameter(insert, "strRID", DbType.AnsiString, string.Empty);
                            // decCreditCount is added only for isVer34 and strDiscount only
                            // otherwise, so the parameter list matches the procedure signature the
                            // flag selects. New customers get credit 0, or a discount of 1.
                            if (isVer34)
                            {
                                erpdb.AddInParameter(insert, "decCreditCount", DbType.Decimal, 0);
                            }
                            erpdb.AddInParameter(insert, "decGatheringTerm", DbType.Decimal, 0);
                            erpdb.AddInParameter(insert, "decPaymentTerm", DbType.Decimal, 0);
                            erpdb.AddInParameter(insert, "strPriceType", DbType.AnsiString, "preprice1");
                            erpdb.AddInParameter(insert, "strTel", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strAddress", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strPerson", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strTaxNumber", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strBank", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strAccount", DbType.AnsiString);
                            erpdb.AddInParameter(insert, "strSID", DbType.AnsiString, string.Empty);
                            if (!isVer34)
                            {
                                erpdb.AddInParameter(insert, "strDiscount", DbType.Decimal, 1);
                            }
                            erpdb.AddInParameter(insert, "strLoginUserID",DbType.Guid,strLoginUserID);
                            // strReturnID and strErrMsg are outputs. The loop treats any non-empty
                            // strErrMsg as a failure for that customer even when no exception is
                            // thrown.
                            erpdb.AddOutParameter(insert, "strReturnID", DbType.Guid, 0);
                            erpdb.AddOutParameter(insert, "strErrMsg", DbType.AnsiString, 255);


                            // GP_Pub_BType_Edit is filled from two sources per row. Name, code,
                            // comment, contact and bank fields come from CRM, while abbrName, RID,
                            // credit or discount, terms, price type and SID are copied back from
                            // the existing A8 row so that the edit keeps them.
                            DbCommand cmdUpdate = erpdb.GetStoredProcCommand("GP_Pub_BType_Edit");
                            erpdb.AddInParameter(cmdUpdate, "str_ID", DbType.Guid);
                            erpdb.AddInParameter(cmdUpdate, "strFullName", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strUserCode", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strSpell", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdUpdate, "strAbbrName", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strComment", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strRID", DbType.AnsiString);
                            if (isVer34)
                            {
                                erpdb.AddInParameter(cmdUpdate, "decCreditCount", DbType.Decimal);
                            }
                            erpdb.AddInParameter(cmdUpdate, "decGatheringTerm", DbType.Decimal);
                            erpdb.AddInParameter(cmdUpdate, "decPaymentTerm", DbType.Decimal);
                            erpdb.AddInParameter(cmdUpdate, "strPriceType", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strTel", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strAddress", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strPerson", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strTaxNumber", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strBank", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strAccount", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "strSID", DbType.AnsiString);
                            if (!isVer34)
                            {
                                erpdb.AddInParameter(cmdUpdate, "strDiscount", DbType.Decimal);
                            }
                            erpdb.AddOutParameter(cmdUpdate, "strErrMsg", DbType.AnsiString, 255);
                            // Each pending CRM customer is handled on its own: fetch its top
                            // contact, look its name up in A8, then insert or edit. The commands
                            // are shared across iterations, so every per-row parameter has to be
                            // set on every pass, or a value from the previous customer would carry
                            // over.
                            foreach (DataRow dr in dsType.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd, "InterunitTypeID", dr["TypeID"]);
                                ds2 = db.ExecuteDataSet(cmd);
                                if (ds2 != null && ds2.Tables.Count != 0 && ds2.Tables[0].Rows.Count != 0)
                                {
                                    drc = ds2.Tables[0].Rows[0];
                                    // strPerson is the top contact's name, passed through
                                    // FunCommon.GetByteString with the limit 30. When the customer
                                    // has no contact it is empty, and the edit path treats that as
                                    // "keep A8's Person".
                                    strPerson = FunCommon.GetByteString(drc["name"], 30);
                                }
                                else
                                {
                                    strPerson = string.Empty;
                                }
                                // The lookup uses the raw CRM name, while the insert and edit send
                                // the name through GetByteString with the limit 100.
                                erpdb.SetParameterValue(cmdAEntity, "Fullname", dr["name"]);
                                ds2 = erpdb.ExecuteDataSet(cmdAEntity);
                                // No A8 customer with that FullName means insert. Otherwise the
                                // first row the lookup returns is edited.
                                if (ds2.Tables[0].Rows.Count == 0)
                                {
                                    // The insert sends SerialNumber, phone and the Field values as
                                    // stored, while name and description go through GetByteString
                                    // with the limits 100 and 255. CRM Field1, Field3, Field6 and
                                    // Field2 map to A8 address, tax number, bank and account.
                                    erpdb.SetParameterValue(insert, "strFullName", FunCommon.GetByteString(dr["Name"], 100));
                                    erpdb.SetParameterValue(insert, "strUserCode", dr["SerialNumber"]);
                                    erpdb.SetParameterValue(insert, "strComment", FunCommon.GetByteString(dr["Description"], 255));
                                    erpdb.SetParameterValue(insert, "strTel", dr["TelePhone"]);
                                    erpdb.SetParameterValue(insert, "strAddress", dr["Field1"]);
                                    erpdb.SetParameterValue(insert, "strPerson", strPerson);
                                    erpdb.SetParameterValue(insert, "strTaxNumber", dr["Field3"]);
                                    erpdb.SetParameterValue(insert, "strBank", dr["Field6"]);
                                    erpdb.SetParameterValue(insert, "strAccount", dr["Field2"]);
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(insert);
                                        strErrorMsg = Convert.ToString(erpdb.GetParameterValue(insert, "strErrMsg"));
                                        // Convert.ToString returns an empty string for a null or
                                        // DBNull output, so only a non-empty strErrMsg counts as a
                                        // failure. The continue skips the updateTime stamp, which
                                        // leaves the customer pending for the next run.
                                        if (strErrorMsg.Length > 0)
                                        {
                                            errMsgs.AppendLine(string.Format("【{0}】--{1}", dr["name"], strErrorMsg));
                                            continue;
                                        }
                                        // The stamp runs only after A8 has accepted the row, so
                                        // only customers that were really pushed stop being
                                        // pending.
                                        db.SetParameterValue(update, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(update);
                                    }
                                    catch (Exception err)
                                    {
                                        // An exception from the procedure or from the stamp
                                        // becomes one line naming the customer, and the loop
                                        // continues with the next row.
                                        errMsgs.AppendLine(string.Format("从CRM到A8同步客户【{0}】发生错误：{1}！", dr["name"], err.Message));
                                    }
                                }
                                else
                                {
                                    drc = ds2.Tables[0].Rows[0];

                                    // When CRM has no contact, the existing A8 Person is kept by
                                    // feeding it back into the edit.
                                    if (strPerson.ToString().Length == 0)
                                    {
                                        strPerson = drc["Person"];
                                    }
                                    // _ID identifies the A8 record to edit. Every text value is
                                    // passed through GetByteString with a per-field limit: 30 for
                                    // user code, person and abbreviation, 100 for name, phone,
                                    // address, tax number, bank, account and price type, and 255
                                    // for comment.
                                    erpdb.SetParameterValue(cmdUpdate, "str_ID", drc["_ID"]);
                                    erpdb.SetParameterValue(cmdUpdate, "strFullName", FunCommon.GetByteString(dr["Name"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strUserCode", FunCommon.GetByteString(dr["SerialNumber"], 30));
                                    erpdb.SetParameterValue(cmdUpdate, "strComment", FunCommon.GetByteString(dr["Description"], 255));
                                    erpdb.SetParameterValue(cmdUpdate, "strTel", FunCommon.GetByteString(dr["TelePhone"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strAddress", FunCommon.GetByteString(dr["Field1"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strPerson", FunCommon.GetByteString(strPerson, 30));
                                    erpdb.SetParameterValue(cmdUpdate, "strTaxNumber", FunCommon.GetByteString(dr["Field3"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strBank", FunCommon.GetByteString(dr["Field6"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strAccount", FunCommon.GetByteString(dr["Field2"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strAbbrName", FunCommon.GetByteString(drc["abbrName"], 30));
                                    // RID and SID are read back as strings and returned unchanged.
                                    // Credit count or discount come from whichever column the
                                    // isVer34 query selected.
                                    erpdb.SetParameterValue(cmdUpdate, "strRID", drc["RID"].ToString());
                                    if (isVer34)
                                    {
                                        erpdb.SetParameterValue(cmdUpdate, "decCreditCount", drc["CreditCount"]);
                                    }
                                    erpdb.SetParameterValue(cmdUpdate, "decGatheringTerm", drc["GatheringTerm"]);
                                    erpdb.SetParameterValue(cmdUpdate, "decPaymentTerm", drc["PaymentTerm"]);
                                    erpdb.SetParameterValue(cmdUpdate, "strPriceType", FunCommon.GetByteString(drc["PriceType"], 100));
                                    erpdb.SetParameterValue(cmdUpdate, "strSID", drc["SID"].ToString());
                                    if (!isVer34)
                                    {
                                        erpdb.SetParameterValue(cmdUpdate, "strDiscount", drc["Discount"]);
                                    }
                                    try
                                    {
                                        // The success rule is the same as for the insert: no
                                        // exception and an empty strErrMsg, and only then is the
                                        // CRM row stamped.
                                        erpdb.ExecuteNonQuery(cmdUpdate);
                                        strErrorMsg = Convert.ToString(erpdb.GetParameterValue(cmdUpdate, "strErrMsg"));
                                        if (strErrorMsg.Length > 0)
                                        {
                                            errMsgs.AppendLine(string.Format("【{0}】--{1}", dr["name"], strErrorMsg));
                                            continue;
                                        }
                                        db.SetParameterValue(update, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(update);
                                    }
                                    catch (Exception err)
                                    {
                                        errMsgs.AppendLine(string.Format("从CRM到A8同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), err.Message));
                                        continue;
                                    }
                                }
                            }
                            #endregion
                            break;
                        case 1:
                            #region 更新

                            // A8-to-CRM pulls only leaf customers (sonnum 0) whose BTypeID starts
                            // with erpTypeid. The join to the assist table supplies phone,
                            // address, person, tax number, bank and account.
                            cmdType = erpdb.GetSqlStringCommand(@"SELECT b._ID,b.FullName, b.UserCode, b.Spell, b.BTypeID, b.Flag, b.parid, b._Level, b.soncount, b.sonnum, b.abbrName, b.Comment, b.Modetype, 
                                                                                b.AlertDays, b.PriceType, b.GatheringTerm, b.PaymentTerm, a.Tel, a.Address, a.Person, a.TaxNumber, a.Bank, a.Account,b.RID,b.SID
                                                                                FROM dbo.Pub_Btype AS b LEFT OUTER JOIN
                                                                                dbo.Pub_Btype_Assist AS a ON b._id = a.BID where BTypeID like @Typeid and sonnum=0");
                            // Appending % turns erpTypeid into a LIKE prefix. For example, "00002"
                            // becomes "00002%" and matches "00002001". The parameter variable
                            // itself is changed, so every later use in this branch sees the
                            // suffix.
                            erpTypeid += "%";
                            erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                            ds = erpdb.ExecuteDataSet(cmdType);
                            // If there are no leaf rows under the node, the call ends with ErrCode
                            // 0.
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定A8节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }


                            // The CRM style crmTypeid must exist. Its UsetempletID decides which
                            // classification entries new customers get. A null scalar means there
                            // is no such style, and the call returns with ErrCode 0.
                            cmdType = db.GetSqlStringCommand(@"select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                            db.AddInParameter(cmdType, "TypeID", DbType.AnsiString, crmTypeid);

                            Usetemplet = db.ExecuteScalar(cmdType);
                            if (Usetemplet == null)
                            {
                                ErrMsg = "指定的crm主分类不存在！";
                                ErrCode = 0;
                                return;
                            }
                            // Returns the id of the first entry by SortOrder in table
                            // CRM_InterunitClassification plus index for the style's template; for
                            // example, index 3 reads CRM_InterunitClassification3. ExecuteScalar
                            // gives null when that table has no entry for the template. Only the
                            // table name is concatenated, because it varies by index; the template
                            // id stays a parameter.
                            Func<int, object> firstClassification = index =>
                            {
                                DbCommand cmdClassification = db.GetSqlStringCommand("select top 1 id from CRM_InterunitClassification" + index + " where CoTempletID=@CoTempletID order by SortOrder asc");
                                db.AddInParameter(cmdClassification, "CoTempletID", DbType.AnsiString, Usetemplet);
                                return db.ExecuteScalar(cmdClassification);
                            };
                            // Tables 1 to 4 feed intClassification1 to 4, and tables 6 to 8 feed
                            // chvInterunitExpField1 to 3. Index 5 is never read, and
                            // intClassification5 is passed as 0.
                            object CrmClassification1 = firstClassification(1);
                            object CrmClassification2 = firstClassification(2);
                            object CrmClassification3 = firstClassification(3);
                            object CrmClassification4 = firstClassification(4);

                            object CrmClassification6 = firstClassification(6);
                            object CrmClassification7 = firstClassification(7);
                            object CrmClassification8 = firstClassification(8);


                            // An A8 customer is matched to a CRM customer by exact Name. If
                            // several CRM rows share that name, the one ExecuteScalar returns
                            // first is the one updated.
                            cmd = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                            db.AddInParameter(cmd, "Name", DbType.AnsiString);


                            // Checks whether the CRM customer already has a contact with the A8
                            // Person name, so the update path adds that contact only once.
                            cmdtasktype = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                            db.AddInParameter(cmdtasktype, "InterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(cmdtasktype, "name", DbType.AnsiString);


                            // spCRM_InterunitAdd is prepared once, with fixed defaults for every
                            // field A8 does not supply. Only code, name, phone, description and
                            // Field1, 2, 3 and 6 change per row. chvStyle and chvDepartment come
                            // from crmTypeid and Dep.
                            insert = db.GetStoredProcCommand("spCRM_InterunitAdd");
                            // ReturnValue captures the procedure's return code. 0 is treated as
                            // success, -101 is reported as an existing customer, -102 as a
                            // duplicate customer number, and any other value as an unknown error.
                            db.AddParameter(insert,"ReturnValue",DbType.Int32,ParameterDirection.ReturnValue,string.Empty,DataRowVersion.Default,DBNull.Value);
                            db.AddInParameter(insert, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(insert, "chvCreatorTypeID", DbType.AnsiString, ZalvoLio.Common.Resources.ConstDefined.AdminTypeID);
                            db.AddInParameter(insert, "chvName", DbType.AnsiString);
                            db.AddInParameter(insert, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(insert, "chvFax", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvEmail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(insert, "chvStyle", DbType.AnsiString, crmTypeid);
                            db.AddInParameter(insert, "intClassification1", DbType.Int32, CrmClassification1);
                            db.AddInParameter(insert, "intClassification2", DbType.Int32, CrmClassification2);
                            db.AddInParameter(insert, "intClassification3", DbType.Int32, CrmClassification3);
                            db.AddInParameter(insert, "intClassification4", DbType.Int32, CrmClassification4);
                            db.AddInParameter(insert, "intClassification5", DbType.Int32, 0);
                            db.AddInParameter(insert, "numDbl1", DbType.Decimal, 0);
                            db.AddInParameter(insert, "numDbl2", DbType.Decimal, 0);
                            db.AddInParameter(insert, "numDbl3", DbType.Decimal, 0);
                            db.AddInParameter(insert, "numDbl4", DbType.Decimal, 0);
                            db.AddInParameter(insert, "chvField1", DbType.AnsiString);
                            db.AddInParameter(insert, "chvField2", DbType.AnsiString);
                            db.AddInParameter(insert, "chvField3", DbType.AnsiString);
                            db.AddInParameter(insert, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField6", DbType.AnsiString);
                            db.AddInParameter(insert, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField21", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField22", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField23", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField24", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "chvField25", DbType.AnsiString, string.Empty);
                            // Only the main department is set from Dep. The other department slots
                            // are empty with range 0.
                            db.AddInParameter(insert, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(insert, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(insert, "chvDepartment1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "intDepartment1Range", DbType.Int32, 0);
                            db.AddInParameter(insert, "chvDepartment2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "intDepartment2Range", DbType.Int32, 0);
                            db.AddInParameter(insert, "chvDepartment3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "intDepartment3Range", DbType.Int32, 0);
                            db.AddInParameter(insert, "chvDepartment4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(insert, "intDepartment4Range", DbType.Int32, 0);
                            db.AddInParameter(insert, "chvInterunitExpField1",DbType.AnsiString,CrmClassification6);
                            db.AddInParameter(insert, "chvInterunitExpField2", DbType.AnsiString,CrmClassification7);
                            db.AddInParameter(insert, "chvInterunitExpField3", DbType.AnsiString, CrmClassification8);
                            db.AddInParameter(insert, "chvModifyer", DbType.AnsiString, string.Empty);

                            // Creator and manager both use ConstDefined.AdminTypeID. Mobile, QQ,
                            // sex, birthday, holidays and coordinates are passed empty or null.
                            db.AddInParameter(insert, "@ManagerTypeID", DbType.String, ZalvoLio.Common.Resources.ConstDefined.AdminTypeID);
                            db.AddInParameter(insert, "@UserTypeID1", DbType.String, string.Empty);
                            db.AddInParameter(insert, "@UserTypeID2", DbType.String, string.Empty);
                            db.AddInParameter(insert, "@InterunitMobilePhone", DbType.String, string.Empty);
                            db.AddInParameter(insert, "@InterunitQQNum", DbType.String, string.Empty);
                            db.AddInParameter(insert, "@InterunitSex", DbType.String, string.Empty);
                            db.AddInParameter(insert, "@InterunitBirthday", DbType.DateTime, null);
                            db.AddInParameter(insert, "@Holiday1", DbType.DateTime, null);
                            db.AddInParameter(insert, "@Holiday2", DbType.DateTime, null);
                            db.AddInParameter(insert, "@Holiday3", DbType.DateTime, null);
                            db.AddInParameter(insert, "@Holiday4", DbType.DateTime, null);
                            db.AddInParameter(insert, "@Holiday5", DbType.DateTime, null);
                            db.AddInParameter(insert, "@IsEssenceCRM", DbType.Boolean, false);
                            db.AddInParameter(insert, "@Longitude", DbType.Decimal, null);
                            db.AddInParameter(insert, "@Latitude", DbType.Decimal, null);
                            // chvTypeID returns the new customer's TypeID, which is needed to
                            // attach the contact created right after it.
                            db.AddOutParameter(insert, "chvTypeID", DbType.AnsiString, 30);
                            // spCRM_LinkManAdd creates a contact from the A8 Person field, marked
                            // with chvDefaultLinkMan 1 and a fixed birthday of 1900-1-1. Every
                            // other contact field is empty, and only the customer id and the name
                            // change per row.
                            DbCommand addLinkMan = db.GetStoredProcCommand("spCRM_LinkManAdd");
                            db.AddInParameter(addLinkMan, "chvInterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(addLinkMan, "chvCreatorTypeID", DbType.AnsiString, ZalvoLio.Common.Resources.ConstDefined.AdminTypeID);
                            db.AddInParameter(addLinkMan, "chvName", DbType.AnsiString);
                            db.AddInParameter(addLinkMan, "chvSex", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "dtmBirthday", DbType.DateTime, "1900-1-1");
                            db.AddInParameter(addLinkMan, "chvJob", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvDepartment", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvOfficePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvFax", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvPersonEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvMailAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvPostalCode", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvHomePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvCall", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvMobilePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvMimiPhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvDescription", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvDefaultLinkMan", DbType.Int32, 1);
                            db.AddInParameter(addLinkMan, "QQNum", DbType.String, string.Empty);
                            db.AddInParameter(addLinkMan, "Instrist", DbType.String, string.Empty);
                            db.AddInParameter(addLinkMan, "Hometown", DbType.String, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(addLinkMan, "isSL", DbType.Int32, 1);
                            db.AddOutParameter(addLinkMan, "chvTypeID", DbType.AnsiString, 30);

                            // Overwrites only the fields A8 supplies and sets ModifyDate to now
                            // while leaving updateTime alone. As long as updateTime is earlier
                            // than now, the customer then satisfies the pending test, so the next
                            // CRM-to-A8 run sends it back to A8.
                            update = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");

                            // These parameters mirror the insert's per-row fields, so both paths
                            // write the same A8 values into the same CRM columns.
                            db.AddInParameter(update, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(update, "chvName", DbType.AnsiString);
                            db.AddInParameter(update, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(update, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(update, "chvField1", DbType.AnsiString);
                            db.AddInParameter(update, "chvField2", DbType.AnsiString);
                            db.AddInParameter(update, "chvField3", DbType.AnsiString);
                            db.AddInParameter(update, "chvField6", DbType.AnsiString);
                            db.AddInParameter(update, "Typeid", DbType.AnsiString);

                            // Each A8 leaf customer is processed inside its own try, so a failure
                            // on one record is logged and the loop continues.
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd, "Name", dr["FullName"]);
                                Typeid = db.ExecuteScalar(cmd);
                                try
                                {
                                    // A null TypeID means no CRM customer has this name, so a new
                                    // one is created. Otherwise the existing customer is updated
                                    // in place.
                                    if (Typeid == null)
                                    {
                                        // Utility.ConvertToStr is applied to every A8 column. A8
                                        // Address, Account, TaxNumber and Bank go to Field1,
                                        // Field2, Field3 and Field6, the reverse of the mapping
                                        // used for CRM to A8.
                                        db.SetParameterValue(insert, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(insert, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(insert, "chvTelephone", Utility.ConvertToStr(dr["Tel"]));
                                        db.SetParameterValue(insert, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                        db.SetParameterValue(insert, "chvField1", Utility.ConvertToStr(dr["Address"]));
                                        db.SetParameterValue(insert, "chvField2", Utility.ConvertToStr(dr["Account"]));
                                        db.SetParameterValue(insert, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(insert, "chvField6", Utility.ConvertToStr(dr["Bank"]));
                                        db.ExecuteNonQuery(insert);
                                        // The output TypeID is read before the return code is
                                        // checked, but it is used only when the code is 0.
                                        Typeid = db.GetParameterValue(insert, "chvTypeID");
                                        int res = Convert.ToInt32(erpdb.GetParameterValue(insert,"ReturnValue"));
                                        // A non-zero code is logged without throwing, and no
                                        // contact is created for that customer.
                                        if (res != 0)
                                        {
                                            if (res == -101)
                                            {
                                                errMsgs.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                            else if (res == -102)
                                            {
                                                errMsgs.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                            else
                                            {
                                                errMsgs.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                        }
                                        else
                                        {
                                            // A contact is added only when A8 has a non-empty
                                            // Person. It is linked through the TypeID the
                                            // procedure just returned.
                                            if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                            {
                                                db.SetParameterValue(addLinkMan, "chvInterunitTypeID",Typeid);
                                                db.SetParameterValue(addLinkMan, "chvName", Utility.ConvertToStr(dr["Person"]));
                                                db.ExecuteNonQuery(addLinkMan);
                                            }

                                        }

                                    }
                                    else
                                    {
                                        // For an existing customer, the same eight fields are
                                        // overwritten by TypeID. A contact is then added only if
                                        // none with that name already exists for this customer.
                                        db.SetParameterValue(update, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(update, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(update, "chvTelephone", Utility.ConvertToStr(dr["Tel"]));
                                        db.SetParameterValue(update, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                        db.SetParameterValue(update, "chvField1", Utility.ConvertToStr(dr["Address"]));
                                        db.SetParameterValue(update, "chvField2", Utility.ConvertToStr(dr["Account"]));
                                        db.SetParameterValue(update, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(update, "chvField6", Utility.ConvertToStr(dr["Bank"]));
                                        db.SetParameterValue(update, "Typeid", Typeid);
                                        db.ExecuteNonQuery(update);
                                        if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdtasktype, "InterunitTypeID", Typeid);
                                            db.SetParameterValue(cmdtasktype, "name", dr["Person"]);
                                            // ExecuteScalar returns null when no contact with that
                                            // name exists, and only then is the contact added.
                                            if (db.ExecuteScalar(cmdtasktype) == null)
                                            {
                                                db.SetParameterValue(addLinkMan, "chvInterunitTypeID", Typeid);
                                                db.SetParameterValue(addLinkMan, "chvName", Utility.ConvertToStr(dr["Person"]));
                                                db.ExecuteNonQuery(addLinkMan);
                                            }
                                        }
                                    }
                                }
                                catch (Exception err)
                                {
                                    // Any exception from the insert, update or contact creation is
                                    // logged with the A8 FullName.
                                    errMsgs.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：{1}！", dr["FullName"], err.Message));
                                }
                            }
                            #endregion
                            break;
                    }
                    break;
                // For commodities, Direction 0 pushes a CRM style's pending products to A8 through
                // recursiveECT2A8CommoditySync, and Direction 1 pulls A8 leaf products into CRM
                // through recursiveA82ECTCommoditySync.
                case "commodity":
                    strS = "商品";
                    switch (Direction)
                    {
                        case 0:
                            #region 新增
                            // Picks commodities of style crmTypeid that are pending by the same
                            // updateTime rule as customers. This query has no audit or deleted
                            // filter.
                            cmd = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where (updateTime is null or updateTime<ModifyDate) and style=@Style");
                            db.AddInParameter(cmd, "Style", DbType.AnsiString, crmTypeid);
                            ds = db.ExecuteDataSet(cmd);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "没有商品数据需要同步！";
                                ErrCode = 0;
                                return;
                            }

                            // The A8 parent must be a Pub_Ptype row with Flag 0; otherwise the
                            // call aborts with ErrCode -1.
                            cmdType = erpdb.GetSqlStringCommand(@"select 1 from Pub_Ptype where ptypeId=@typeId and Flag=0");
                            erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                            ds2 = erpdb.ExecuteDataSet(cmdType);
                            if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的A8商品节点不存在！";
                                ErrCode = -1;
                                return;
                            }
                            object strLoginUserID;
                            DbCommand cmdLoginUser;
                            cmdLoginUser = erpdb.GetSqlStringCommand("select _id from Sys_LoginUser where FullName='admin' and Sysid=1");
                            // This is the same admin lookup as in the customer branch. A missing
                            // admin aborts before the helper runs.
                            strLoginUserID = erpdb.ExecuteScalar(cmdLoginUser);
                            if (strLoginUserID == null)
                            {
                                ErrMsg = "无法查找A8 Admin操作员！";
                                ErrCode = -1;
                                return;
                            }
                            // The pending rows, both ids, the shared errMsgs and the admin id go
                            // to the helper. Anything it appends to errMsgs shows up in the final
                            // message and sets ErrCode to -1.
                            recursiveECT2A8CommoditySync(ds, crmTypeid, erpTypeid, errMsgs, strLoginUserID);
                            #endregion
                            break;
                        case 1:
                            #region 更新
                            // "00000" takes every leaf product in A8; any other id restricts the
                            // rows to ptypeId values starting with it. Both queries inner-join the
                            // price row for the base unit, so a product without such a price row
                            // is not returned.
                            if (erpTypeid == "00000")
                            {
                                cmdType = erpdb.GetSqlStringCommand(@"SELECT p.parId,p.ptypeId,p.FullName, p.UserCode, p.standard, p.Area, p.comment, p.Spell, p.abbrName, p.type, p.ifSerial, p.baseUnitID, u.FullName AS Unit,r.preprice1
                                                                     FROM  dbo.Pub_Ptype AS p INNER JOIN Pub_PType_Price r on p._id=r.pid and r.uid=p.baseUnitID inner join
                                                                     dbo.Pub_UType AS u ON p.baseUnitID = u._id where  sonnum=0");
                            }
                            else
                            {
                                cmdType = erpdb.GetSqlStringCommand(@"SELECT p.parId,p.ptypeId,p.FullName, p.UserCode, p.standard, p.Area, p.comment, p.Spell, p.abbrName, p.type, p.ifSerial, p.baseUnitID, u.FullName AS Unit,r.preprice1
                                                                    FROM  dbo.Pub_Ptype AS p INNER JOIN Pub_PType_Price r on p._id=r.pid and r.uid=p.baseUnitID inner join
                                                                    dbo.Pub_UType AS u ON p.baseUnitID = u._id where pTypeid like @Typeid and sonnum=0");
                                // Here too erpTypeid gains a trailing %, and this suffixed value
                                // is what recursiveA82ECTCommoditySync receives. With "00000" it
                                // is passed unchanged.
                                erpTypeid += "%";
                                erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                            }
                            ds = erpdb.ExecuteDataSet(cmdType);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定A8节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }
                            recursiveA82ECTCommoditySync(ds, erpTypeid, crmTypeid, errMsgs, Dep);
                            #endregion
                            break;
                    }
                    break;
                // csingle syncs one CRM commodity. Here crmTypeid is a commodity TypeID rather
                // than a style, and only Direction 0 does any work.
                case "csingle":
                    strS = "商品";
                    if (Direction == 0)
                    {
                        // Nothing comes back when the commodity is already synced, meaning
                        // updateTime is not older than ModifyDate, and that is reported with
                        // ErrCode 0.
                        cmd = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description,Unit, price,Field1,Field2, Name from CRM_Commodity where TypeID=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                        db.AddInParameter(cmd, "TypeID", DbType.AnsiString, crmTypeid);
                        ds = db.ExecuteDataSet(cmd);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "没有商品数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Stamps updateTime once the commodity and its price are in A8, so the
                        // commodity stops being pending.
                        update = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(update, "TypeID", DbType.AnsiString);

                        cmdType = erpdb.GetSqlStringCommand(@"select 1 from Pub_Ptype where ptypeId=@typeId and Flag=0");
                        erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                        ds2 = erpdb.ExecuteDataSet(cmdType);
                        if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的A8商品节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // A8 units are matched by FullName against the CRM Unit text.
                        // GP_Pub_UType_Add creates a missing unit with a fixed comment and returns
                        // its id in strReturnID.
                        DbCommand cmdUnit = erpdb.GetSqlStringCommand("SELECT _id FROM PUB_UTYPE where FullName=@FullName");
                        erpdb.AddInParameter(cmdUnit, "@FullName", DbType.AnsiString);
                        DbCommand cmdAddUnit = erpdb.GetStoredProcCommand("GP_Pub_UType_Add");
                        erpdb.AddInParameter(cmdAddUnit, "strFullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdAddUnit, "strUserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdAddUnit, "strSpell", DbType.AnsiString,string.Empty);
                        erpdb.AddInParameter(cmdAddUnit, "strAbbrName", DbType.AnsiString,string.Empty);
                        erpdb.AddInParameter(cmdAddUnit, "strComment", DbType.AnsiString,"CRM转入");
                        erpdb.AddOutParameter(cmdAddUnit, "strReturnID", DbType.Guid, 0);
                        erpdb.AddOutParameter(cmdAddUnit, "strErrMsg", DbType.AnsiString, 255);

                        // GP_Pub_PType_Price_Add creates the price row for a new product on its
                        // base unit. Only decPreprice1 carries the CRM price; every other price is
                        // 0.
                        DbCommand cmdAddPrice = erpdb.GetStoredProcCommand("GP_Pub_PType_Price_Add");
                        erpdb.AddInParameter(cmdAddPrice, "strPID", DbType.Guid);
                        erpdb.AddInParameter(cmdAddPrice, "strUID", DbType.Guid);
                        erpdb.AddInParameter(cmdAddPrice, "decPreprice1", DbType.Decimal);
                        erpdb.AddInParameter(cmdAddPrice, "decPreprice2", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decPreprice3", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decPreprice4", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decPreprice5", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decPreprice6", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decLowestprice", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decPrebuyprice", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decRetailprice", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "decMemberPrice", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdAddPrice, "strComment", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdAddPrice, "decHighestPrice", DbType.Decimal, 0);
                        erpdb.AddOutParameter(cmdAddPrice, "strReturnID", DbType.Guid, 0);
                        erpdb.AddOutParameter(cmdAddPrice, "strErrMsg", DbType.AnsiString, 255);

                        // For an existing product, only Preprice1 is updated, on the price row
                        // that matches its _ID and BaseUnitID.
                        DbCommand cmdUpdatePrice = erpdb.GetSqlStringCommand("Update Pub_PType_Price set Preprice1=@decPreprice1 where PID=@strPID and UID=@strUID");
                        erpdb.AddInParameter(cmdUpdatePrice, "decPreprice1", DbType.Decimal);
                        erpdb.AddInParameter(cmdUpdatePrice, "strPID", DbType.Guid);
                        erpdb.AddInParameter(cmdUpdatePrice, "strUID", DbType.Guid);

                        object strLoginUserID;
                        DbCommand cmdLoginUser;
                        cmdLoginUser = erpdb.GetSqlStringCommand("select _id from Sys_LoginUser where FullName='admin' and Sysid=1");
                        strLoginUserID = erpdb.ExecuteScalar(cmdLoginUser);
                        if (strLoginUserID == null)
                        {
                            ErrMsg = "无法查找A8 Admin操作员！";
                            ErrCode = -1;
                            return;
                        }
                        // Looks up an A8 product by FullName. The first row returned decides
                        // between update and insert and supplies _ID and BaseUnitID.
                        DbCommand cmdPtype = erpdb.GetSqlStringCommand(@"SELECT top 1 pTypeID,FullName, UserCode, Spell, PTypeID, Parid, _Level, AbbrName, Comment,
					                                                            Standard, Type, Area, IfSerial, BaseUnitID, CostMethod, BarCode, _ID FROM dbo.Pub_Ptype where Fullname=@Fullname");
                        erpdb.AddInParameter(cmdPtype, "Fullname", DbType.AnsiString);
                        // GP_Pub_PType_Add places the product under erpTypeid, with cost method 1,
                        // no serial tracking, no sub unit, and an empty bar code and extra fields.
                        insert = erpdb.GetStoredProcCommand("GP_Pub_PType_Add");
                        erpdb.AddInParameter(insert, "strFullName", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strUserCode", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strSpell", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strParid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(insert, "strAbbrName", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strComment", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strStandard", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strType", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strArea", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "blnIfSerial", DbType.Boolean, false);
                        erpdb.AddInParameter(insert, "strBaseUnitID", DbType.Guid);
                        erpdb.AddInParameter(insert, "strSubUnitID", DbType.Guid, null);
                        erpdb.AddInParameter(insert, "intCostMethod", DbType.Int32, 1);
                        erpdb.AddInParameter(insert, "strBarCode", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strField1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strField2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strField3", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strField4", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strField5", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strLoginUserID",DbType.Guid,strLoginUserID);
                        erpdb.AddOutParameter(insert, "strReturnID", DbType.Guid, 0);
                        erpdb.AddOutParameter(insert, "strErrMsg", DbType.AnsiString, 255);
                        // A plain update of code, name, standard, area and comment by _ID. It has
                        // no error output, so only an exception counts as a failure.
                        DbCommand cmdUpdateProduct = erpdb.GetSqlStringCommand("Update Pub_Ptype set UserCode=@UserCode,FullName=@FullName,Standard=@Standard,Area=@Area,Comment=@Comment where _ID=@TypeID");
                        erpdb.AddInParameter(cmdUpdateProduct, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdateProduct, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdateProduct, "Standard", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdateProduct, "Area", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdateProduct, "Comment", DbType.String);
                        erpdb.AddInParameter(cmdUpdateProduct, "TypeID", DbType.Guid);
                        object BaseUnitID, strReturnID;
                        int len;
                        // For each pending commodity: if A8 has no product of that name, make sure
                        // the unit exists, insert the product, then add its price; otherwise
                        // update both the product and its price.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            erpdb.SetParameterValue(cmdPtype, "Fullname", dr["name"]);
                            ds2 = erpdb.ExecuteDataSet(cmdPtype);
                            if (ds2.Tables[0].Rows.Count == 0)
                            {
                                erpdb.SetParameterValue(cmdUnit, "FullName", dr["Unit"]);
                                BaseUnitID = erpdb.ExecuteScalar(cmdUnit);
                                if (BaseUnitID == null)
                                {
                                    // A missing unit gets a numeric user code from the hash of a
                                    // new Guid, made non-negative; for example, a hash of -48213
                                    // becomes 48213. The code is random, so it differs from run to
                                    // run.
                                    len = Guid.NewGuid().GetHashCode();
                                    if (len < 0)
                                    {
                                        len *= -1;
                                    }
                                    erpdb.SetParameterValue(cmdAddUnit, "strFullName", dr["Unit"]);
                                    erpdb.SetParameterValue(cmdAddUnit, "strUserCode", len);
                                    erpdb.ExecuteNonQuery(cmdAddUnit);
                                    strErrorMsg = Convert.ToString(erpdb.GetParameterValue(cmdAddUnit, "strErrMsg"));
                                    if (strErrorMsg.Length > 0)
                                    {
                                        errMsgs.AppendLine(string.Format("新增商品【{0}】对应的计量单位【{1}】发生错误{2}", dr["name"], dr["Unit"], strErrorMsg));
                                        // If the unit cannot be created, the product is skipped
                                        // and stays pending.
                                        continue;
                                    }
                                    BaseUnitID = erpdb.GetParameterValue(cmdAddUnit, "strReturnID");
                                }
                                // Field1 and Field2 become A8 Standard and Area. SerialNumber,
                                // Name, Field1, Field2 and Description go through GetByteString
                                // with the limits 30, 100, 30, 30 and 255.
                                erpdb.SetParameterValue(insert, "strUserCode", FunCommon.GetByteString(dr["SerialNumber"], 30));
                                erpdb.SetParameterValue(insert, "strFullName",FunCommon.GetByteString(dr["Name"],100));
                                erpdb.SetParameterValue(insert, "strStandard", FunCommon.GetByteString(dr["Field1"],30));
                                erpdb.SetParameterValue(insert, "strArea", FunCommon.GetByteString(dr["Field2"], 30));
                                erpdb.SetParameterValue(insert, "strComment", FunCommon.GetByteString(dr["Description"], 255));
                                // BaseUnitID is either the existing unit's id or the id just
                                // returned by GP_Pub_UType_Add.
                                erpdb.SetParameterValue(insert, "strBaseUnitID", BaseUnitID);
                                try
                                {
                                    erpdb.ExecuteNonQuery(insert);
                                    // strReturnID is the new product's id and is needed as strPID
                                    // for its price row. It is read before the error check but
                                    // used only on success.
                                    strReturnID = erpdb.GetParameterValue(insert, "strReturnID");
                                    strErrorMsg = Convert.ToString(erpdb.GetParameterValue(insert, "strErrMsg"));
                                    if (strErrorMsg.Length > 0)
                                    {
                                        errMsgs.AppendLine(string.Format("【{0}】--{1}", dr["name"], strErrorMsg));
                                        continue;
                                    }
                                    erpdb.SetParameterValue(cmdAddPrice, "strPID",strReturnID);
                                    erpdb.SetParameterValue(cmdAddPrice, "strUID", BaseUnitID);
                                    erpdb.SetParameterValue(cmdAddPrice, "decPreprice1", dr["Price"]);
                                    erpdb.ExecuteNonQuery(cmdAddPrice);
                                    strErrorMsg = Convert.ToString(erpdb.GetParameterValue(cmdAddPrice, "strErrMsg"));
                                    if (strErrorMsg.Length > 0)
                                    {
                                        errMsgs.AppendLine(string.Format("【{0}】--新增价格发生错误：{1}", dr["name"], strErrorMsg));
                                        // A failed price add skips the stamp, so the commodity
                                        // stays pending. The product itself already exists in A8,
                                        // so the next run finds it by name and takes the update
                                        // path.
                                        continue;
                                    }
                                    db.SetParameterValue(update, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(update);
                                }
                                catch (Exception err)
                                {
                                    errMsgs.AppendLine(string.Format("从CRM到A8同步商品【{0}】发生错误：{1}！", dr["name"], err.Message));
                                }
                            }
                            else
                            {
                                // For an existing product, both updates run before the stamp, so
                                // if either throws the commodity stays pending.
                                drc = ds2.Tables[0].Rows[0];
                                erpdb.SetParameterValue(cmdUpdateProduct, "TypeID", drc["_ID"]);
                                erpdb.SetParameterValue(cmdUpdateProduct, "UserCode", dr["SerialNumber"]);
                                erpdb.SetParameterValue(cmdUpdateProduct, "FullName", FunCommon.GetByteString(dr["Name"], 100));
                                erpdb.SetParameterValue(cmdUpdateProduct, "Standard", FunCommon.GetByteString(dr["Field1"], 30));
                                erpdb.SetParameterValue(cmdUpdateProduct, "Area", FunCommon.GetByteString(dr["Field2"], 30));
                                erpdb.SetParameterValue(cmdUpdateProduct, "Comment", FunCommon.GetByteString(dr["Description"], 255));
                                erpdb.SetParameterValue(cmdUpdatePrice, "strPID", drc["_ID"]);
                                erpdb.SetParameterValue(cmdUpdatePrice, "strUID", drc["BaseUnitID"]);
                                erpdb.SetParameterValue(cmdUpdatePrice, "decPreprice1", dr["Price"]);
                                try
                                {
                                    erpdb.ExecuteNonQuery(cmdUpdateProduct);
                                    erpdb.ExecuteNonQuery(cmdUpdatePrice);
                                    db.SetParameterValue(update, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(update);
                                }
                                catch (Exception err)
                                {
                                    errMsgs.AppendLine(string.Format("从CRM到A8同步商品【{0}】发生错误：{1}！", dr["name"].ToString(), err.Message));
                                }
                            }
                        }
                    }
                    break;
                // For departments, Direction 0 sends the CRM subtree under crmTypeid to A8 through
                // recursiveECT2A8Depsync, and Direction 1 pulls A8 departments into CRM through
                // recursiveA82ECTDepsync.
                case "department":
                    strS = "部门";
                    switch (Direction)
                    {
                        case 0:
                            #region 新增
                            // The LIKE prefix selects crmTypeid and every TypeID that extends it,
                            // except "001". Ordering by TypeID puts a prefix before its
                            // extensions, for example "002" before "002001". There is no pending
                            // filter, so every matching department is sent on every run.
                            cmd = db.GetSqlStringCommand(@"select TypeID,Name,ParentID from CRM_Department where TypeID<>'001' and TypeID like @Typeid order by typeid");
                            db.AddInParameter(cmd, "Typeid", DbType.AnsiString);
                            db.SetParameterValue(cmd, "Typeid", crmTypeid + "%");
                            ds = db.ExecuteDataSet(cmd);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "没有部门数据需要同步！";
                                ErrCode = 0;
                                return;
                            }

                            // The A8 parent must be a Pub_dtype row with Flag 0; otherwise the
                            // call aborts with ErrCode -1.
                            cmdType = erpdb.GetSqlStringCommand(@"select 1 from Pub_dtype where DtypeId=@typeId and Flag=0");
                            erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                            ds2 = erpdb.ExecuteDataSet(cmdType);
                            if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的A8部门节点不存在！";
                                ErrCode = -1;
                                return;
                            }
                            object strLoginUserID;
                            DbCommand cmdLoginUser;
                            cmdLoginUser = erpdb.GetSqlStringCommand("select _id from Sys_LoginUser where FullName='admin' and Sysid=1");
                            // The department helper also needs the A8 admin id; a missing admin
                            // aborts with ErrCode -1.
                            strLoginUserID = erpdb.ExecuteScalar(cmdLoginUser);
                            if (strLoginUserID == null)
                            {
                                ErrMsg = "无法查找A8 Admin操作员！";
                                ErrCode = -1;
                                return;
                            }
                            recursiveECT2A8Depsync(ds, crmTypeid, erpTypeid, errMsgs, strLoginUserID);
                            #endregion
                            break;
                        case 1:
                            #region 更新
                            // "00000" selects every A8 department; any other id selects DTypeId
                            // values starting with it, at every level rather than only leaves. The
                            // % is added only to the parameter, so the helper receives erpTypeid
                            // unchanged.
                            if (erpTypeid != "00000")
                            {
                                cmdType = erpdb.GetSqlStringCommand(@"SELECT DTypeId,FullName,Parid FROM dbo.Pub_DType where DTypeid like @Typeid");
                                erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid + "%");
                            }
                            else
                            {
                                cmdType = erpdb.GetSqlStringCommand(@"SELECT DTypeId,FullName,Parid FROM dbo.Pub_DType");
                            }
                            ds = erpdb.ExecuteDataSet(cmdType);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定A8节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }
                            // The helper gets every level of the A8 tree together with Parid, and
                            // errors go to the shared builder.
                            recursiveA82ECTDepsync(ds, erpTypeid, crmTypeid, errMsgs);
                            #endregion
                            break;
                    }
                    break;
                // isingle repeats the customer push for a single CRM customer whose TypeID is
                // crmTypeid, with the same audit, deleted and pending filter. Only Direction 0
                // does any work.
                case "isingle":
                    strS = "客户";
                    if (Direction == 0)
                    {
                        cmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                                FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                                WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                                ");
                        db.AddInParameter(cmd, "TypeID", DbType.AnsiString, crmTypeid);
                        dsType = db.ExecuteDataSet(cmd);
                        if (dsType == null || dsType.Tables.Count == 0 || dsType.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        cmd = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(cmd, "InterunitTypeID", DbType.AnsiString);

                        update = db.GetSqlStringCommand(@"update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(update, "TypeID", DbType.AnsiString);

                        cmdType = erpdb.GetSqlStringCommand(@"select 1 from Pub_BType where btypeId=@typeId and Flag=0");
                        erpdb.AddInParameter(cmdType, "typeId", DbType.AnsiString, erpTypeid);
                        ds = erpdb.ExecuteDataSet(cmdType);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的A8客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // ModeType follows the same rule as in the category branch: 1 for an
                        // erpTypeid starting with "00001", otherwise 2.
                        int ModeType = erpTypeid.StartsWith("00001") ? 1 : 2;
                        DbCommand cmdAEntity;
                        if (isVer34)
                        {
                            cmdAEntity = erpdb.GetSqlStringCommand(@"SELECT b._ID,b.FullName, b.UserCode, b.Spell, b.BTypeID, b.Flag, b.parid, b._Level, b.soncount, b.sonnum, b.abbrName, b.Comment, b.Modetype, b.CreditCount, 
                                                                                b.AlertDays, b.PriceType, b.GatheringTerm, b.PaymentTerm, a.Tel, a.Address, a.Person, a.TaxNumber, a.Bank, a.Account,b.RID,b.SID
                                                                                FROM dbo.Pub_Btype AS b LEFT OUTER JOIN
                                                                                dbo.Pub_Btype_Assist AS a ON b._id = a.BID where b.Fullname=@Fullname");
                        }
                        else
                        {
                            cmdAEntity = erpdb.GetSqlStringCommand(@"SELECT b._ID,b.FullName, b.UserCode, b.Spell, b.BTypeID, b.Flag, b.parid, b._Level, b.soncount, b.sonnum, b.abbrName, b.Comment, b.Modetype, b.discount, 
                                                                                b.AlertDays, b.PriceType, b.GatheringTerm, b.PaymentTerm, a.Tel, a.Address, a.Person, a.TaxNumber, a.Bank, a.Account,b.RID,b.SID
                                                                                FROM dbo.Pub_Btype AS b LEFT OUTER JOIN
                                                                                dbo.Pub_Btype_Assist AS a ON b._id = a.BID where b.Fullname=@Fullname");
                        }
                        DbCommand cmdLoginUser = erpdb.GetSqlStringCommand("select _id from Sys_LoginUser where FullName='admin' and Sysid=1");
                        object strLoginUserID = erpdb.ExecuteScalar(cmdLoginUser);
                        if (strLoginUserID == null)
                        {
                            ErrMsg = "无法查找A8 Admin操作员！";
                            ErrCode = -1;
                            return;
                        }
                        erpdb.AddInParameter(cmdAEntity, "Fullname", DbType.AnsiString);

                        insert = erpdb.GetStoredProcCommand("GP_Pub_BType_Add");
                        erpdb.AddInParameter(insert, "strFullName", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strUserCode", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strSpell", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strParid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(insert, "strAbbrName", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insert, "strComment", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "intModeType", DbType.Int32, ModeType);
                        erpdb.AddInParameter(insert, "strRID", DbType.AnsiString, string.Empty);
                        if (isVer34)
                        {
                            erpdb.AddInParameter(insert, "decCreditCount", DbType.Decimal, 0);
                        }
                        erpdb.AddInParameter(insert, "decGatheringTerm", DbType.Decimal, 0);
                        erpdb.AddInParameter(insert, "decPaymentTerm", DbType.Decimal, 0);
                        erpdb.AddInParameter(insert, "strPriceType", DbType.AnsiString, "preprice1");
                        erpdb.AddInParameter(insert, "strTel", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strAddress", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strPerson", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strTaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strBank", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strAccount", DbType.AnsiString);
                        erpdb.AddInParameter(insert, "strSID", DbType.AnsiString, string.Empty);
                        if (!isVer34)
                        {
                            erpdb.AddInParameter(insert, "strDiscount", DbType.Decimal, 1);
                        }
                        erpdb.AddInParameter(insert, "strLoginUserID", DbType.Guid, strLoginUserID);
                        erpdb.AddOutParameter(insert, "strReturnID", DbType.Guid, 0);
                        erpdb.AddOutParameter(insert, "strErrMsg", DbType.AnsiString, 255);

                        DbCommand cmdUpdate = erpdb.GetStoredProcCommand("GP_Pub_BType_Edit");
                        erpdb.AddInParameter(cmdUpdate, "str_ID", DbType.Guid);
                        erpdb.AddInParameter(cmdUpdate, "strFullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strUserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strSpell", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdUpdate, "strAbbrName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strComment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strRID", DbType.AnsiString);
                        if (isVer34)
                        {
                            erpdb.AddInParameter(cmdUpdate, "decCreditCount", DbType.Decimal);
                        }
                        erpdb.AddInParameter(cmdUpdate, "decGatheringTerm", DbType.Decimal);
                        erpdb.AddInParameter(cmdUpdate, "decPaymentTerm", DbType.Decimal);
                        erpdb.AddInParameter(cmdUpdate, "strPriceType", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strTel", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strPerson", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strTaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strBank", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strAccount", DbType.AnsiString);
                        erpdb.AddInParameter(cmdUpdate, "strSID", DbType.AnsiString);
                        if (!isVer34)
                        {
                            erpdb.AddInParameter(cmdUpdate, "strDiscount", DbType.Decimal);
                        }
                        erpdb.AddOutParameter(cmdUpdate, "strErrMsg", DbType.AnsiString, 255);
                        // The dataset holds at most the rows matching one TypeID. Each row goes
                        // through the same contact, lookup, then insert-or-edit steps as in the
                        // category branch.
                        foreach (DataRow dr in dsType.Tables[0].Rows)
                        {
                            db.SetParameterValue(cmd, "InterunitTypeID", dr["TypeID"]);
                            ds2 = db.ExecuteDataSet(cmd);
                            if (ds2 != null && ds2.Tables.Count != 0 && ds2.Tables[0].Rows.Count != 0)
                            {
                                drc = ds2.Tables[0].Rows[0];
                                strPerson = FunCommon.GetByteString(drc["name"], 30);
                            }
                            else
                            {
                                strPerson = string.Empty;
                            }
                            erpdb.SetParameterValue(cmdAEntity, "Fullname", dr["name"]);
                            ds2 = erpdb.ExecuteDataSet(cmdAEntity);
                            if (ds2.Tables[0].Rows.Count == 0)
                            {
                                erpdb.SetParameterValue(insert, "strFullName", FunCommon.GetByteString(dr["Name"], 100));
                                erpdb.SetParameterValue(insert, "strUserCode", dr["SerialNumber"]);
                                erpdb.SetParameterValue(insert, "strComment", FunCommon.GetByteString(dr["Description"], 255));
                                erpdb.SetParameterValue(insert, "strTel", dr["TelePhone"]);
                                erpdb.SetParameterValue(insert, "strAddress", dr["Field1"]);
                                erpdb.SetParameterValue(insert, "strPerson", strPerson);
                                erpdb.SetParameterValue(insert, "strTaxNumber", dr["Field3"]);
                                erpdb.SetParameterValue(insert, "strBank", dr["Field6"]);
                                erpdb.SetParameterValue(insert, "strAccount", dr["Field2"]);
                                try
                                {
                                    erpdb.ExecuteNonQuery(insert);
                                    strErrorMsg = Convert.ToString(erpdb.GetParameterValue(insert, "strErrMsg"));
                                    if (strErrorMsg.Length > 0)
                                    {
                                        errMsgs.AppendLine(string.Format("【{0}】--{1}", dr["name"], strErrorMsg));
                                        continue;
                                    }
                                    db.SetParameterValue(update, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(update);
                                }
                                catch (Exception err)
                                {
                                    errMsgs.AppendLine(string.Format("从CRM到A8同步客户【{0}】发生错误：{1}！", dr["name"], err.Message));
                                }
                            }
                            else
                            {
                                drc = ds2.Tables[0].Rows[0];

                                // As in the category branch, an empty CRM contact keeps the A8
                                // Person.
                                if (strPerson.ToString().Length == 0)
                                {
                                    strPerson = drc["Person"];
                                }
                                erpdb.SetParameterValue(cmdUpdate, "str_ID", drc["_ID"]);
                                erpdb.SetParameterValue(cmdUpdate, "strFullName", FunCommon.GetByteString(dr["Name"], 100));
                                // Here the edit passes code, phone, address, person, tax number,
                                // bank, account, abbrName, RID and SID as read. Only name and
                                // description go through GetByteString.
                                erpdb.SetParameterValue(cmdUpdate, "strUserCode", dr["SerialNumber"]);
                                erpdb.SetParameterValue(cmdUpdate, "strComment", FunCommon.GetByteString(dr["Description"], 255));
                                erpdb.SetParameterValue(cmdUpdate, "strTel", dr["TelePhone"]);
                                erpdb.SetParameterValue(cmdUpdate, "strAddress", dr["Field1"]);
                                erpdb.SetParameterValue(cmdUpdate, "strPerson", strPerson);
                                erpdb.SetParameterValue(cmdUpdate, "strTaxNumber", dr["Field3"]);
                                erpdb.SetParameterValue(cmdUpdate, "strBank", dr["Field6"]);
                                erpdb.SetParameterValue(cmdUpdate, "strAccount", dr["Field2"]);
                                erpdb.SetParameterValue(cmdUpdate, "strAbbrName", drc["abbrName"]);
                                erpdb.SetParameterValue(cmdUpdate, "strRID", drc["RID"]);
                                if (isVer34)
                                {
                                    erpdb.SetParameterValue(cmdUpdate, "decCreditCount", drc["CreditCount"]);
                                }
                                erpdb.SetParameterValue(cmdUpdate, "decGatheringTerm", drc["GatheringTerm"]);
                                erpdb.SetParameterValue(cmdUpdate, "decPaymentTerm", drc["PaymentTerm"]);
                                // If assigning PriceType throws, 0 is passed instead and the edit
                                // still goes ahead.
                                try
                                {
                                    erpdb.SetParameterValue(cmdUpdate, "strPriceType", drc["PriceType"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(cmdUpdate, "strPriceType", 0);
                                }
                                erpdb.SetParameterValue(cmdUpdate, "strSID", drc["SID"]);
                                if (!isVer34)
                                {
                                    erpdb.SetParameterValue(cmdUpdate, "strDiscount", drc["Discount"]);
                                }
                                try
                                {
                                    // A non-empty strErrMsg or an exception leaves the customer
                                    // unstamped and pending.
                                    erpdb.ExecuteNonQuery(cmdUpdate);
                                    strErrorMsg = Convert.ToString(erpdb.GetParameterValue(cmdUpdate, "strErrMsg"));
                                    if (strErrorMsg.Length > 0)
                                    {
                                        errMsgs.AppendLine(string.Format("【{0}】--{1}", dr["name"], strErrorMsg));
                                        continue;
                                    }
                                    db.SetParameterValue(update, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(update);
                                }
                                catch (Exception err)
                                {
                                    errMsgs.AppendLine(string.Format("从CRM到A8同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), err.Message));
                                }
                            }
                        }
                    }
                    break;

            }
            // Any recorded error switches ErrMsg to the error template and ErrCode to -1, even
            // when other records succeeded. The collected text is escaped by doubling its braces
            // because it is appended to a string.Format template. For example, a name "A{1}"
            // becomes "A{{1}}", prints back as "A{1}", and cannot break the format call.
            if (errMsgs.Length > 0)
            {
                if (Direction == 0)
                {
                    ErrMsg = "从CRM到A8同步完成，下列{0}同步发生错误：" + errMsgs.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从A8到CRM同步完成，下列{0}同步发生错误：" + errMsgs.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                ErrCode = -1;
            }
            // Fills {0} with strS; for customers this gives "从CRM到A8客户同步完成". Early returns never
            // reach this line, and their messages contain no placeholder.
            ErrMsg = string.Format(ErrMsg, strS);
        }
    }
}
