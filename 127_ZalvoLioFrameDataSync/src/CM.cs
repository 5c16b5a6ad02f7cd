/*
 * Synchronizes customers, products, employees and departments in either direction between a CRM
 * SQL Server database (db) and an ERP SQL Server database (erpdb). Synchronization picks a branch
 * from the object name and the direction. Each flat branch loads the source rows and checks that
 * the target node exists. It then builds its lookup, insert and update commands once, and loops
 * over the rows, matching each by name (products also by code) to decide between insert and
 * update. Departments go through two recursive helpers that walk the parent/child ids level by
 * level. Per-record failures are collected in a StringBuilder rather than stopping the run, and
 * are folded into errMsg and errCode at the end.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Keeps one Enterprise Library database wrapper per side. Every public call runs against these
    /// two wrappers, so an instance is tied to one CRM database and one ERP database for its whole
    /// life. The Select filters and recursive helpers below work on DataSets loaded in memory,
    /// while all writes go straight to the servers with no transaction spanning rows. A failure
    /// partway through a run therefore leaves the rows already processed in place.
    /// </summary>
    public class CM : IDataSync
    {

        /// <summary>
        /// CRM side: source when direction is 0, target when direction is 1. The null initializer
        /// is overwritten by the constructor before any other member can run.
        /// </summary>
        private Database db = null;
        /// <summary>
        /// ERP side: target when direction is 0, source when direction is 1. ProductVerIsOK also
        /// queries it to check that the connected database has the expected system table.
        /// </summary>
        private Database erpdb;

        /// <summary>
        /// 初始化构造函数，需要传入CRM系统数据库连接串和财贸双全版数据库连接串
        /// </summary>
        /// <param name="crmconstr">CRM数据库连接串</param>
        /// <param name="erpconstr">财贸数据库连接串</param>
        public CM(string crmconstr, string erpconstr)
        {
            // Both wrappers are built straight from the connection strings, with no configuration
            // lookup. Building them opens no connection. The Execute calls made later by each
            // method open and close their own connections.
            db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(crmconstr);
            erpdb = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(erpconstr);
        }

        /// <summary>
        /// CRM到财贸双全的部门递归同步
        /// </summary>
        /// <param name="ds">源在该分类下的记录集</param>
        /// <param name="sourceParent">源节点ID</param>
        /// <param name="destParent">目标节点ID</param>
        /// <param name="errs">错误记录</param>
        private void CrmToCMDeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // The filter returns only the direct children of sourceParent. For sourceParent "A01"
            // the filter is ParentID='A01', so a grandchild with ParentID 'A0101' is not in rows
            // and is reached only through the recursive call at the bottom of the loop. ds holds
            // the whole subtree loaded once by Synchronization, so no query is sent to the CRM
            // database here.
            DataRow[] rows = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            // A node with no children returns before any command is built, which also ends the
            // recursion at leaves.
            if (rows.Length == 0)
            {
                return;
            }

            // Departments are matched in the ERP by full name under the same parent, so two CRM
            // departments with the same name under different parents map to different ERP
            // departments.
            DbCommand isexist = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            // The name parameter has no value yet, because each row sets its own. Parid is bound
            // once to destParent. Both commands are local to this call, so each recursion level
            // owns its own pair. The nested call made inside the loop therefore cannot overwrite
            // the Parid that the outer loop still uses for its remaining siblings.
            erpdb.AddInParameter(isexist, "@Fullname", DbType.AnsiString);
            erpdb.AddInParameter(isexist, "@Parid", DbType.AnsiString, destParent);

            string storedProcedureName = "P_BAS_insertD";
            DbCommand storedProcedure = erpdb.GetStoredProcCommand(storedProcedureName);
            // DiscoverParameters fetches the procedure signature from the server and adds the
            // matching parameters to the command. The defaults loop below can therefore set values
            // by the parameter names the server reports.
            erpdb.DiscoverParameters(storedProcedure);
            // Every parameter whose direction is not plain Output gets a starting value.
            // InputOutput and ReturnValue parameters also pass through the switch and get DBNull
            // by default. Only UserCode and FullName change per row, so the rest keep these values
            // for every department inserted at this level.
            foreach (DbParameter parameter in storedProcedure.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    // Discovered names include the "@" and may come back in any case, so they are
                    // lowercased to match the lowercase labels.
                    switch (parameter.ParameterName.ToLower())
                    {
                        case "@parid":
                            parameter.Value = destParent;
                            break;
                        case "@dbname":
                            parameter.Value = "Department";
                            break;
                        case "@comment":
                        case "@namepy":
                        case "@etypeid":
                            parameter.Value = "";
                            break;
                        case "@deleted":
                            parameter.Value = 0;
                            break;
                        default:
                            parameter.Value = DBNull.Value;
                            break;
                    }
                    // destParent is the only value in the switch that can be null. In that case it
                    // is replaced by DBNull, because SqlClient treats a parameter whose Value is
                    // null as not supplied instead of sending SQL NULL.
                    if (parameter.Value == null)
                    {
                        parameter.Value = DBNull.Value;
                    }
                }
            }

            foreach (DataRow row in rows)
            {
                // The match is by full name within destParent, so renaming a department in the CRM
                // leads to a new ERP department rather than an update of the old one.
                erpdb.SetParameterValue(isexist, "@Fullname", row["name"]);
                // ExecuteScalar yields null when the query returns no row, which is the insert
                // case below.
                object retvalue = erpdb.ExecuteScalar(isexist);
                // typeid is given a real value in one of the two branches; otherwise the loop
                // moves on before using it.
                object typeid = string.Empty;

                try
                {
                    if (retvalue == null)
                    {
                        // Each inserted department gets a fresh code from Utility.GetGuid, because
                        // the CRM rows loaded for departments carry only TypeID, Name and ParentID
                        // and have no code column to copy.
                        erpdb.SetParameterValue(storedProcedure, "UserCode", Utility.GetGuid());
                        erpdb.SetParameterValue(storedProcedure, "FullName", row["Name"]);

                        erpdb.ExecuteNonQuery(storedProcedure);
                        // Only a negative return value counts as failure here. Zero and positive
                        // values are both accepted, whereas the opposite direction accepts nothing
                        // but 0.
                        int resultCode = Convert.ToInt32(erpdb.GetParameterValue(storedProcedure, "RETURN_VALUE"));
                        if (resultCode < 0)
                        {
                            errs.AppendLine(string.Format("【{0}】部门不能添加，错误代码【{1}】", row["name"].ToString(),
                                resultCode.ToString()));
                            // continue moves on to the next sibling, so only this department and
                            // its subtree are skipped after one failed insert. The later catch
                            // behaves the same way.
                            continue;
                        }
                        // NewTypeID is the id the ERP assigned to the new department. It becomes
                        // destParent for that department's children, which keeps the ERP tree
                        // shaped like the CRM tree.
                        typeid = erpdb.GetParameterValue(storedProcedure, "NewTypeID").ToString();
                    }
                    else
                    {
                        // An existing match is only reused as the parent anchor for the children.
                        // None of its fields are changed.
                        typeid = retvalue.ToString();
                    }
                }
                catch (Exception exp)
                {
                    errs.AppendLine(string.Format("从CRM到CMSQ同步部门【{0}】发生错误：{1}！", row["Name"].ToString(),
                        exp.Message));
                    continue;
                }
                // The check skips a call that would find no children and return at once. For a row
                // with TypeID 'A0102' and no row whose ParentID is 'A0102', no call is made.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", row["Typeid"])).Length != 0)
                {
                    // The CRM id of the child becomes the next source parent and the matching ERP
                    // id the next target parent. Recursion depth equals the depth of the
                    // department tree below the starting node.
                    CrmToCMDeptSync(ds, row["TypeId"].ToString(), typeid.ToString(), errs);
                }
            }
        }

        /// <summary>
        /// 财贸到CRM部门递归同步
        /// </summary>
        /// <param name="ds">源在该节点下的记录集</param>
        /// <param name="sourceParent">源节点ID</param>
        /// <param name="destParent">目标节点ID</param>
        /// <param name="errs">错误记录</param>
        private void CMToCrmDeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // The ERP table keeps the parent id in ParID. For sourceParent "X01" the filter
            // returns only rows whose ParID is 'X01'.
            DataRow[] rows = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (rows.Length == 0)
            {
                return;
            }

            // As in the opposite direction, a department is matched by name under the same target
            // parent. Both commands are local, so each recursion level keeps its own parent
            // binding.
            DbCommand isexist = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(isexist, "@Name", DbType.AnsiString);
            db.AddInParameter(isexist, "@parenttypeID", DbType.AnsiString, destParent);

            string storedProcedureName = "spCRM_DepartmentAdd";
            DbCommand storedProcedure = db.GetStoredProcCommand(storedProcedureName);

            // The parameter list is discovered from the server, so it follows whatever signature
            // spCRM_DepartmentAdd currently has.
            db.DiscoverParameters(storedProcedure);
            // Only @chvparentid gets a real value here, and only @chvName is set per row. Every
            // other input therefore reaches the procedure as NULL, and it decides its own
            // defaults.
            foreach (DbParameter parameter in storedProcedure.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Output)
                {
                    string parameterName = parameter.ParameterName.ToLower();
                    switch (parameterName)
                    {
                        case "@chvparentid":
                            parameter.Value = destParent;
                            break;
                        default:
                            parameter.Value = DBNull.Value;
                            break;
                    }
                    // Only a null destParent can leave a null here. It is turned into DBNull so
                    // that the parameter is still sent.
                    if (parameter.Value == null)
                    {
                        parameter.Value = DBNull.Value;
                    }
                }
            }

            foreach (DataRow row in rows)
            {
                // The ERP FullName is the name looked up and inserted in the CRM.
                db.SetParameterValue(isexist, "@name", row["Fullname"]);
                object exist = db.ExecuteScalar(isexist);
                string typeid = string.Empty;

                try
                {
                    if (exist == null)
                    {
                        // The name is the only per-row input. The parent stays the destParent
                        // bound before the loop.
                        db.SetParameterValue(storedProcedure, "@chvName", row["FullName"]);

                        db.ExecuteNonQuery(storedProcedure);
                        // The return value and the new id are read back from the parameters once
                        // the procedure has run.
                        int resultCode = Convert.ToInt32(db.GetParameterValue(storedProcedure, "@RETURN_VALUE"));
                        // The output id is read before the result is checked. On failure the loop
                        // moves on and the value is not used.
                        typeid = db.GetParameterValue(storedProcedure, "@chvTypeID").ToString();
                        // Any non-zero return code is logged with only the department name and
                        // skips this department and its subtree. Later siblings are still synced.
                        if (resultCode != 0)
                        {
                            errs.AppendLine(string.Format("【{0}】", row["FullName"].ToString()));
                            continue;
                        }
                    }
                    else
                    {
                        // The existing CRM department is reused unchanged as the parent of its
                        // children.
                        typeid = exist.ToString();
                    }
                }
                catch (Exception exp)
                {
                    // Unlike the direction above, an exception here does not stop the loop. The
                    // loop goes on with the next row, and the children of this row are skipped.
                    errs.AppendLine(string.Format("从CMSQ到CRM同步部门【{0}】发生错误：{1}！", row["FullName"].ToString(), exp.Message));
                    continue;
                }
                // Children are looked up through the ERP ParID column, with this row's ERP TypeId
                // as the key.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", row["Typeid"])).Length != 0)
                {
                    // Descends with the ERP id as source parent and the CRM id, new or existing,
                    // as target parent.
                    CMToCrmDeptSync(ds, row["TypeId"].ToString(), typeid, errs);
                }
            }
        }
        /// <summary>
        /// 执行同步
        /// </summary>
        /// <param name="direction">同步方向 0:从CRM到财贸双全 1:从财贸双全到CRM</param>
        /// <param name="crmTypeId">CRM中数据的TypeID</param>
        /// <param name="erpTypeId">ERP中数据的TypeID</param>
        /// <param name="strObject">要同步的对象 Employee:职员 Commodity:商品 InterUnit:客户 Department : 部门</param>
        /// <param name="errMsg">错误信息</param>
        /// <param name="errCode">错误代码</param>
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int isSyncVip = 0)
        {
            // errCode starts at 0 and becomes -1 only when a target node is missing or when at
            // least one per-record error has been collected.
            errCode = 0;
            if (direction == 0)
            {
                // The message is a template. Its {0} is filled with the module name by the
                // string.Format at the end, unless an early return exits first with a finished
                // message.
                errMsg = "从CRM到财贸双全{0}同步完成";
            }
            else
            {
                errMsg = "从财贸双全到CRM{0}同步完成";
            }
            // A blank dept falls back to "001". dept is passed to the CRM inserts for customers,
            // products and employees. The ERP-bound branches do not use it.
            if (string.IsNullOrWhiteSpace(dept))
            {
                dept = "001";
            }

            // Collects one line per failing record. Any content at the end turns the result into
            // an error report with errCode -1.
            StringBuilder sb = new StringBuilder();

            #region 公共变量
            // recordsetcrm holds the CRM source rows. recordsetCM is reused for the ERP node
            // check, the ERP source rows and the per-row ERP lookups, so its meaning depends on
            // the branch and step.
            DataSet recordsetcrm = null;
            DataSet recordsetCM = null;
            DataSet recordset = null;
            string spName = string.Empty;
            string module = string.Empty;
            DataRow row;
            #endregion

            DbCommand cmd;
            DbCommand cmdinterunitlinkman;
            DbCommand edit;
            DbCommand update;
            DbCommand isexist;
            DbCommand storedProcedure;

            // Lowercasing lets callers pass "Employee" or "employee". A null strObject throws a
            // NullReferenceException here, before any database work.
            strObject = strObject.ToLower();
            switch (strObject)
            {
                // Both names share this branch. They differ only in the flag given to
                // CrmSyncInterunitInit when the CRM rows are loaded.
                case "interunit":
                case "isingle":
                    module = "客户";
                    // A direction other than 0 or 1 matches no case. Nothing is synced, and the
                    // method ends with the success template for the ERP-to-CRM direction.
                    switch (direction)
                    {
                        case 0:
                            #region 客户CRM到CMSQ
                            if (strObject == "interunit")
                            {
                                // CrmParametersInit builds the CRM query from the flag and
                                // crmTypeId. The columns read later (TypeID, SerialNumber, Name,
                                // TelePhone, FullAddress, Fax, Field2/3/5/6, Description, Email,
                                // interunitNamepy) must be present in its result.
                                cmd = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                                recordsetcrm = db.ExecuteDataSet(cmd);
                                // An empty result is not an error. errCode stays 0 and the fixed
                                // message is returned without going through the final Format.
                                if (recordsetcrm == null || recordsetcrm.Tables.Count == 0 || recordsetcrm.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的客户主分类下没有客户数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else if (strObject == "isingle")
                            {
                                cmd = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                                recordsetcrm = db.ExecuteDataSet(cmd);
                                if (recordsetcrm == null || recordsetcrm.Tables.Count == 0 || recordsetcrm.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有客户数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else
                            {
                                throw (new Exception("无法确定同步类型。"));
                            }
                            // Ordering by DefaultLinkMan descending puts the contact flagged as
                            // default first, so top 1 yields that contact when one is flagged and
                            // otherwise an arbitrary one.
                            cmdinterunitlinkman = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            db.AddInParameter(cmdinterunitlinkman, "InterunitTypeID", DbType.AnsiString);

                            // The CRM row is stamped with the current time only after its ERP
                            // insert or update succeeded. A failed row keeps its old stamp.
                            update = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(update, "TypeID", DbType.AnsiString);

                            #region 财务双全流程
                            // The target ERP node must exist and not be deleted. Otherwise the run
                            // stops with errCode -1 before anything is written.
                            cmd = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的财贸双全版客户节点不存在！";
                                errCode = -1;
                                return;
                            }
                            // The name lookup spans every non-deleted btype row, not just the
                            // erpTypeId subtree. A customer with the same full name elsewhere in
                            // the tree is updated where it is and is not moved under erpTypeId.
                            DbCommand isexitinterunitcm = erpdb.GetSqlStringCommand(@"SELECT top 1 * from btype where deleted = 0 and  fullname=@Fullname");
                            erpdb.AddInParameter(isexitinterunitcm, "@Fullname", DbType.AnsiString);

                            spName = "P_BAS_InsertB";
                            storedProcedure = erpdb.GetStoredProcCommand(spName);
                            // The return value parameter is added by hand under the name
                            // ReturnValue before discovery, and the result code is read back under
                            // that name after each insert.
                            erpdb.AddParameter(storedProcedure, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            erpdb.DiscoverParameters(storedProcedure);
                            // The fixed defaults are set once. The per-row fields set in the
                            // insert branch overwrite them for each customer, and all other
                            // parameters keep these values across rows.
                            foreach (DbParameter parameter in storedProcedure.Parameters)
                            {
                                if (parameter.Direction != ParameterDirection.Output)
                                {
                                    switch (parameter.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            parameter.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            parameter.Value = "btype";
                                            break;
                                        case "@name":
                                        case "@area":
                                        case "@areatypeid":
                                        case "@attnid":
                                        case "@taxregnum":
                                        case "@settleid":
                                        case "@mobile":
                                        case "@comment1":
                                        case "@comment2":
                                        case "@comment3":
                                        case "@comment4":
                                        case "@comment5":
                                        case "@comment6":
                                        case "@comment7":
                                        case "@comment8":
                                        case "@newtypeid":
                                        case "@inputno":
                                            parameter.Value = string.Empty;
                                            break;
                                        case "@artotal00":
                                        case "@aptotal00":
                                        case "@upperlimit":
                                        case "@aplimit":
                                            parameter.Value = "0";
                                            break;
                                        case "@rdate":
                                        case "@deleted":
                                        case "@isweiwai":
                                        case "@preprice":
                                        case "@settlemode":
                                        case "@bquality":
                                            parameter.Value = 0;
                                            break;
                                        case "@etypeid":
                                            parameter.Value = "00001";
                                            break;
                                        default:
                                            parameter.Value = DBNull.Value;
                                            break;
                                    }
                                    // Only erpTypeId in the @parid case can be null here. It is
                                    // replaced by DBNull so that the parameter is still sent.
                                    if (parameter.Value == null)
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                }
                            }

                            // Only these columns are rewritten on an existing customer. Its
                            // parent, isClient flag, contact person and account stay as they are
                            // in the ERP.
                            edit = erpdb.GetSqlStringCommand(@"
                                                                UPDATE [dbo].[btype] SET [usercode] = @usercode, [FullName] = @FullName,[Area] = @Area,[TelAndAddress] = @TelAndAddress,[PostCode] = @PostCode, 
                                                                                            [fax] = @fax,[TaxNumber] = @TaxNumber,[Comment] = @Comment,Email=@Email,BankAcount=@BankAcount
                                                                WHERE [typeId]  = @typeId
                                                                ");
                            erpdb.AddInParameter(edit, "@TypeID", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@FullName", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@area", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@TelAndAddress", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@PostCode", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@Fax", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@TaxNumber", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@Comment", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@Email", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@BankAcount", DbType.AnsiString);

                            // clientFlag is overwritten by the query just below, so the 1 is never used.
                            int clientFlag = 1;
                            // The isClient flag is read once from the target node and copied to
                            // every customer inserted under it, so all new rows of one run get the
                            // same flag.
                            DbCommand isclient = erpdb.GetSqlStringCommand("select isClient from btype where typeId=@typeId");
                            erpdb.AddInParameter(isclient, "@typeId", DbType.AnsiString, erpTypeId);
                            clientFlag = (int)erpdb.ExecuteScalar(isclient);

                            foreach (DataRow record in recordsetcrm.Tables[0].Rows)
                            {
                                // The contact lookup runs once per CRM customer, keyed by that
                                // customer's CRM TypeID.
                                db.SetParameterValue(cmdinterunitlinkman, "InterunitTypeID", record["TypeID"]);
                                recordset = db.ExecuteDataSet(cmdinterunitlinkman);
                                object Person;
                                // Without a contact row, Person becomes an empty string, which is
                                // still sent to the insert.
                                if (recordset != null && recordset.Tables.Count != 0 && recordset.Tables[0].Rows.Count != 0)
                                {
                                    row = recordset.Tables[0].Rows[0];
                                    Person = FunCommon.GetByteString(row["name"], 50);
                                }
                                else
                                    Person = String.Empty;
                                // The ERP match is by full name only. The CRM code (SerialNumber)
                                // is not used to find an existing customer.
                                erpdb.SetParameterValue(isexitinterunitcm, "Fullname", record["name"]);
                                recordsetCM = erpdb.ExecuteDataSet(isexitinterunitcm);
                                // No ERP row with this full name means insert. Otherwise the first
                                // match is updated.
                                if (recordsetCM.Tables[0].Rows.Count == 0)
                                {
                                    // Each value passes through FunCommon.GetByteString with its
                                    // own size argument. The same CRM Name goes to FullName with
                                    // size 66 and to Name with size 30.
                                    erpdb.SetParameterValue(storedProcedure, "UserCode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                    erpdb.SetParameterValue(storedProcedure, "FullName", FunCommon.GetByteString(record["Name"], 66));
                                    erpdb.SetParameterValue(storedProcedure, "Name", FunCommon.GetByteString(record["Name"], 30));
                                    erpdb.SetParameterValue(storedProcedure, "NamePy", FunCommon.GetByteString(record["interunitNamepy"], 66));
                                    // CRM TelePhone is stored in the ERP area column and
                                    // FullAddress in telAndAddress. The ERP-to-CRM branch reads
                                    // area back into chvTelephone and telAndAddress into
                                    // chvField1, so the two directions use the same column pairs.
                                    erpdb.SetParameterValue(storedProcedure, "area", FunCommon.GetByteString(record["TelePhone"], 66));
                                    erpdb.SetParameterValue(storedProcedure, "telAndAddress", FunCommon.GetByteString(record["FullAddress"], 66));
                                    erpdb.SetParameterValue(storedProcedure, "Fax", FunCommon.GetByteString(record["Fax"], 50));
                                    erpdb.SetParameterValue(storedProcedure, "PostCode", FunCommon.GetByteString(record["Field5"], 50));
                                    erpdb.SetParameterValue(storedProcedure, "Person", FunCommon.GetByteString(Person, 50));
                                    // On insert, Field6 goes to "account" and Field2 goes to
                                    // "bankacount". The update branch also writes Field2 into
                                    // BankAcount.
                                    erpdb.SetParameterValue(storedProcedure, "account", FunCommon.GetByteString(record["Field6"], 50));
                                    erpdb.SetParameterValue(storedProcedure, "bankacount", FunCommon.GetByteString(record["Field2"], 50));
                                    erpdb.SetParameterValue(storedProcedure, "TaxNumber", FunCommon.GetByteString(record["Field3"], 50));
                                    erpdb.SetParameterValue(storedProcedure, "Comment", FunCommon.GetByteString(record["Description"], 255));
                                    erpdb.SetParameterValue(storedProcedure, "Email", FunCommon.GetByteString(record["Email"], 100));
                                    erpdb.SetParameterValue(storedProcedure, "isclient", clientFlag);//判断客户和供应商，供应商为0，客户为1.
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(storedProcedure);
                                        // Only a return value of exactly 0 counts as success. Any
                                        // other code is logged with the customer name, and the CRM
                                        // row is not stamped.
                                        int resultCode = Convert.ToInt32(erpdb.GetParameterValue(storedProcedure, "ReturnValue"));// 获得存储过程等输出参数和返回值   
                                        if (resultCode != 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】添加失败，错误代码：【{1}】。", record["name"], resultCode));
                                        }
                                        else
                                        {
                                            // Stamping only after success means a failed customer
                                            // stays in place for the next run.
                                            db.SetParameterValue(update, "TypeID", record["TypeID"]);
                                            db.ExecuteNonQuery(update);
                                        }

                                    }
                                    catch (Exception exp)
                                    {
                                        // An exception is logged and the loop carries on with the
                                        // next customer.
                                        sb.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】执行添加时发生错误：{1}！", record["name"].ToString(), exp.Message));
                                    }
                                }
                                else
                                {
                                    // The ERP TypeID of the first name match becomes the key of
                                    // the UPDATE.
                                    row = recordsetCM.Tables[0].Rows[0];
                                    erpdb.SetParameterValue(edit, "@TypeID", row["TypeID"]);
                                    erpdb.SetParameterValue(edit, "@usercode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                    erpdb.SetParameterValue(edit, "@fullname", FunCommon.GetByteString(record["Name"], 66));
                                    erpdb.SetParameterValue(edit, "@area", FunCommon.GetByteString(record["TelePhone"], 66));
                                    erpdb.SetParameterValue(edit, "@telAndAddress", FunCommon.GetByteString(record["FullAddress"], 66));
                                    erpdb.SetParameterValue(edit, "@PostCode", FunCommon.GetByteString(record["Field5"], 50));
                                    erpdb.SetParameterValue(edit, "@Fax", FunCommon.GetByteString(record["Fax"], 50));
                                    erpdb.SetParameterValue(edit, "@TaxNumber", FunCommon.GetByteString(record["Field3"], 20));
                                    erpdb.SetParameterValue(edit, "@comment", FunCommon.GetByteString(record["Description"], 255));
                                    erpdb.SetParameterValue(edit, "@Email", FunCommon.GetByteString(record["Email"], 50));
                                    erpdb.SetParameterValue(edit, "@BankAcount", FunCommon.GetByteString(record["Field2"], 50));
                                    try
                                    {
                                        // The ERP update runs before the CRM stamp. If the update
                                        // throws, the stamp is skipped and the row stays in place
                                        // for the next run.
                                        erpdb.ExecuteNonQuery(edit);
                                        db.SetParameterValue(update, "TypeID", record["TypeID"]);
                                        db.ExecuteNonQuery(update);
                                    }
                                    catch (Exception exp)
                                    {
                                        sb.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】执行修改时发生错误：{1}！", record["name"].ToString(), exp.Message));
                                    }
                                }
                            }
                            #endregion
                            #endregion
                            break;
                        case 1:
                            #region 客户财贸双全 到 CRM
                            #region 财务双全流程
                            // Only leaf customers are read: rows with both sonnum and soncount
                            // equal to 0, not deleted, under the given prefix.
                            cmd = erpdb.GetSqlStringCommand("select * from btype where deleted=0 and  TypeID like @Typeid and sonnum=0 and soncount=0");
                            // The "%" turns the node id into a LIKE prefix. For erpTypeId "00012"
                            // the pattern "00012%" matches the node itself and every id starting
                            // with it, such as "0001200003".
                            erpTypeId = erpTypeId + "%";
                            erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);

                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定CMSQ节点下没有数据！";
                                errCode = 0;
                                return;
                            }
                            #endregion
                            #region CRM
                            // Only the presence of the CRM class is checked. The value read is not
                            // used further, and cmdinterunitlinkman is reassigned further down.
                            cmdinterunitlinkman = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                            db.AddInParameter(cmdinterunitlinkman, "TypeID", DbType.AnsiString, crmTypeId);
                            object UsetempletID = db.ExecuteScalar(cmdinterunitlinkman);
                            if (UsetempletID == null)
                            {
                                errMsg = "指定的crm主分类不存在！";
                                errCode = 0;
                                return;
                            }

                            // The contact class with the lowest SortOrder is used for every
                            // contact this run adds.
                            object LinkManClassification =
                                db.ExecuteScalar(CommandType.Text,
                                                 "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");//获取联系人分类
                            // The CRM customer is matched by name across all classes, not only
                            // within crmTypeId. A same-named customer in another class is modified
                            // rather than added again.
                            cmd = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                            db.AddInParameter(cmd, "@Name", DbType.AnsiString);

                            cmdinterunitlinkman = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name");
                            db.AddInParameter(cmdinterunitlinkman, "@InterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(cmdinterunitlinkman, "@name", DbType.AnsiString);

                            // The add command is built with dept and crmTypeId, so every new
                            // customer goes into that class and department. The contact-add and
                            // modify commands are built once and reused for every row.
                            storedProcedure = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                            DbCommand storedProcedure2 = CrmParametersInit.CrmLinkManAddInit(db, LinkManClassification);
                            DbCommand storedProcedure3 = CrmParametersInit.CrmInterunitModifyInit(db);
                            #endregion
                            // Each ERP leaf customer is processed independently. A failure is
                            // logged and does not stop the later rows.
                            foreach (DataRow record in recordsetCM.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd, "Name", record["FullName"]);
                                object typeid = db.ExecuteScalar(cmd);
                                try
                                {
                                    #region CRM
                                    if (typeid == null)
                                    {
                                        // UserCode feeds the CRM serial number, and the ERP area,
                                        // telAndAddress, Bankacount, TaxNumber, PostCode and
                                        // BankAndAcount columns feed CRM Telephone and
                                        // Field1/2/3/5/6. The modify branch below uses the same
                                        // mapping.
                                        db.SetParameterValue(storedProcedure, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(record["UserCode"].ToString()), 30));
                                        db.SetParameterValue(storedProcedure, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(record["FullName"]), 400));
                                        db.SetParameterValue(storedProcedure, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(record["area"]), 200));

                                        db.SetParameterValue(storedProcedure, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(record["fax"]), 200));

                                        db.SetParameterValue(storedProcedure, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(record["email"]), 100));

                                        db.SetParameterValue(storedProcedure, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(record["comment"]), 8000));

                                        db.SetParameterValue(storedProcedure, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(record["telAndAddress"]), 100));

                                        db.SetParameterValue(storedProcedure, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(record["Bankacount"]), 100));

                                        db.SetParameterValue(storedProcedure, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(record["TaxNumber"]), 100));

                                        db.SetParameterValue(storedProcedure, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(record["PostCode"]), 100));

                                        db.SetParameterValue(storedProcedure, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(record["BankAndAcount"]), 100));
                                        db.ExecuteNonQuery(storedProcedure);
                                        // The id of the new CRM customer is read back so that the
                                        // default contact can be linked to it.
                                        typeid = db.GetParameterValue(storedProcedure, "chvTypeID");


                                        int resultCode = Convert.ToInt32(erpdb.GetParameterValue(storedProcedure, "RETURN_VALUE"));// 获得存储过程等输出参数和返回值   
                                        // Any non-zero code counts as failure. -102 and -101 each
                                        // get their own message, and every other code shares a
                                        // generic one. No contact is added for a failed customer.
                                        if (resultCode != 0)
                                        {
                                            if (resultCode == -102)
                                            {
                                                sb.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(record["FullName"])));
                                            }
                                            else if (resultCode == -101)
                                            {
                                                sb.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(record["FullName"])));
                                            }
                                            else
                                            {
                                                sb.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(record["FullName"])));
                                            }

                                        }
                                        else
                                        {
                                            #region CRM_linkMan
                                            // A contact is added only when the ERP Person field is
                                            // non-empty, and it is linked to the customer just
                                            // created.
                                            if (Utility.ConvertToStr(record["Person"]).Length > 0)
                                            {
                                                db.SetParameterValue(storedProcedure2, "chvInterunitTypeID", typeid);
                                                db.SetParameterValue(storedProcedure2, "chvName", record["Person"]);

                                                db.ExecuteNonQuery(storedProcedure2);
                                            }
                                            #endregion
                                        }
                                    }
                                    else
                                    {
                                        // The existing CRM id from the name lookup is the key of
                                        // the modify procedure.
                                        db.SetParameterValue(storedProcedure3, "Typeid", typeid);
                                        db.SetParameterValue(storedProcedure3, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(record["UserCode"].ToString()), 30));
                                        db.SetParameterValue(storedProcedure3, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(record["FullName"]), 400));
                                        db.SetParameterValue(storedProcedure3, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(record["area"]), 200));

                                        db.SetParameterValue(storedProcedure3, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(record["fax"]), 200));

                                        db.SetParameterValue(storedProcedure3, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(record["email"]), 100));

                                        db.SetParameterValue(storedProcedure3, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(record["comment"]), 8000));

                                        db.SetParameterValue(storedProcedure3, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(record["telAndAddress"]), 100));

                                        db.SetParameterValue(storedProcedure3, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(record["BankAcount"]), 100));

                                        db.SetParameterValue(storedProcedure3, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(record["TaxNumber"]), 100));

                                        db.SetParameterValue(storedProcedure3, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(record["PostCode"]), 100));

                                        db.SetParameterValue(storedProcedure3, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(record["BankAndAcount"]), 100));
                                        db.ExecuteNonQuery(storedProcedure3);

                                        #region CRM_linkman
                                        // For an existing customer, the contact is added only when
                                        // no contact with the same name is already linked to it,
                                        // so repeated runs do not create duplicate contacts.
                                        if (Utility.ConvertToStr(record["Person"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdinterunitlinkman, "InterunitTypeID", typeid);

                                            db.SetParameterValue(cmdinterunitlinkman, "name", record["Person"]);
                                            //如果不存在此联系人则加入
                                            if (db.ExecuteScalar(cmdinterunitlinkman) == null)
                                            {
                                                db.SetParameterValue(storedProcedure2, "chvInterunitTypeID", typeid);

                                                db.SetParameterValue(storedProcedure2, "chvName", record["Person"]);

                                                db.ExecuteNonQuery(storedProcedure2);
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                                catch (Exception exp)
                                {
                                    // The error names the ERP full name. The continue moves on to
                                    // the next customer.
                                    sb.AppendLine(string.Format("从财贸双全到CRM同步客户【{0}】发生错误：{1}！", record["FullName"].ToString(), exp.Message));
                                    continue;
                                }
                            }
                            #endregion
                            break;
                    }
                    break;
                // "commodity" syncs a whole CRM category and "csingle" a single item, with a
                // separate target node check and lookup logic per direction.
                case "commodity":
                case "csingle":
                    #region 商品CRM到CM && CM到CRM
                    module = "商品";
                    switch (direction)
                    {
                        case 0:
                            #region 商品的CRM到CM
                            // The two loads differ only in the key: style=@TypeID takes every
                            // product in the category crmTypeId, while TypeID=@TypeID takes just
                            // that one product.
                            if (strObject == "commodity")
                            {
                                // A product is picked only when it has never been stamped
                                // (updateTime null) or was modified after its last stamp. For
                                // example, updateTime 10:00 and ModifyDate 11:00 selects it, while
                                // updateTime 12:00 skips it.
                                cmd = db.GetSqlStringCommand(@"select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                db.AddInParameter(cmd, "@TypeID", DbType.AnsiString, crmTypeId);
                                recordsetcrm = db.ExecuteDataSet(cmd);
                                if (recordsetcrm == null || recordsetcrm.Tables.Count == 0 || recordsetcrm.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有商品数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else if (strObject == "csingle")
                            {
                                cmd = db.GetSqlStringCommand(@"select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where TypeID=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                db.AddInParameter(cmd, "@TypeID", DbType.AnsiString, crmTypeId);
                                recordsetcrm = db.ExecuteDataSet(cmd);
                                if (recordsetcrm == null || recordsetcrm.Tables.Count == 0 || recordsetcrm.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有商品数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else
                            {
                                throw (new Exception("无法确定同步类型。"));
                            }

                            // Stamping updateTime with the current time after success drops the
                            // product from the filter above until it is modified again.
                            update = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(update, "TypeID", DbType.AnsiString);
                            #region 财务双全流程
                            // The ERP product node must exist and not be deleted. Otherwise the
                            // run stops with errCode -1 and writes nothing.
                            cmd = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的分销商品节点不存在！";
                                errCode = -1;
                                return;
                            }

                            // A product matches when either its full name or its code matches. A
                            // CRM product renamed but keeping its code is therefore updated in
                            // place rather than inserted again. With two candidates, top 1 has no
                            // ORDER BY, so the query does not fix which one is updated.
                            isexist = erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where (Fullname=@Fullname or usercode=@usercode) and deleted=0");
                            erpdb.AddInParameter(isexist, "Fullname", DbType.AnsiString);
                            erpdb.AddInParameter(isexist, "usercode", DbType.AnsiString);

                            spName = "P_BAS_InsertP";
                            storedProcedure = erpdb.GetStoredProcCommand(spName);
                            erpdb.DiscoverParameters(storedProcedure);
                            // The defaults are set once. Only UserCode, FullName, Standard, Area,
                            // Preprice1 and Comment change per row; all other parameters keep
                            // these values.
                            foreach (DbParameter parameter in storedProcedure.Parameters)
                            {
                                if (parameter.Direction != ParameterDirection.Output)
                                {
                                    switch (parameter.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            parameter.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            parameter.Value = "ptype";
                                            break;

                                        case "@btypeid":
                                        case "@name":
                                        case "@standard":
                                        case "@type":
                                        case "@area":
                                        case "@unit1":
                                        case "@unit2":

                                        case "@comment":
                                        case "@namepy":
                                        case "@barcode":
                                        case "@brandtype":
                                        case "@custom1":
                                        case "@custom2":
                                        case "@custom3":
                                        case "@custom4":
                                        case "@custom5":
                                        case "@unitother":
                                        case "@comment1":
                                        case "@comment2":
                                        case "@comment3":
                                        case "@comment4":
                                        case "@comment5":
                                        case "@comment6":
                                        case "@comment7":
                                        case "@comment8":
                                        case "@barcode1":
                                        case "@barcode2":
                                        case "@ktypeid":
                                        case "@workshop":
                                        case "@inputno":
                                        case "@modifyperson":

                                            parameter.Value = string.Empty;
                                            break;
                                        case "@safedaycount":
                                        case "@preprice1":
                                        case "@preprice2":
                                        case "@preprice3":
                                        case "@preprice4":
                                        case "@preprice5":
                                        case "@preprice6":
                                        case "@price9":
                                        case "@lifemonth":
                                        case "@lifeday":
                                        case "@costmode":
                                        case "@assist":
                                        case "@serial":
                                        case "@classp2":
                                        case "@minsaleprice":
                                        case "@quoteprice":
                                        case "@uselistcode":
                                        case "@checkcustom":
                                        case "@refprice":
                                        case "@safeqty":
                                        case "@definunit":
                                        case "@defoutunit":
                                        case "@shelflife":
                                        case "@bpurchase":
                                        case "@bproduce":
                                        case "@bconsign":
                                        case "@costprice":
                                        case "@workplanvchcode":
                                        case "@beforedate":
                                        case "@producebeforeday":
                                        case "@consignbeforeday":
                                            parameter.Value = 0;
                                            break;
                                        case "@unitrate1":
                                        case "@unitrate2":
                                            parameter.Value = 1;
                                            break;
                                        case "@deleted":
                                        case "@istaxprice":
                                        case "@bblockno":
                                        case "@bcustom1":
                                        case "@bcustom2":
                                        case "@bcustom3":
                                        case "@bcustom4":
                                        case "@manserialnum":
                                            parameter.Value = false;
                                            break;
                                        case "@goodsprop":
                                            parameter.Value = "00001";
                                            break;
                                        case "@tax":
                                            parameter.Value = 17;
                                            break;
                                        default:
                                            parameter.Value = DBNull.Value;
                                            break;
                                    }
                                    if (parameter.Value == null)
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                }
                            }

                            // The update rewrites only code, name, Standard, Area, Preprice1 and
                            // Comment. The parent node and the other price columns are left as
                            // they are.
                            edit = erpdb.GetSqlStringCommand("Update Ptype set UserCode=@UserCode,FullName=@FullName,Standard=@Standard,"
                                + "Area=@Area,Preprice1=@Preprice1,Comment=@Comment where TypeId=@TypeID");
                            erpdb.AddInParameter(edit, "@UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@FullName", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@Standard", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@Area", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "@Preprice1", DbType.Decimal);
                            erpdb.AddInParameter(edit, "@Comment", DbType.String);
                            erpdb.AddInParameter(edit, "@TypeID", DbType.String);

                            foreach (DataRow record in recordsetcrm.Tables[0].Rows)
                            {
                                // The code is passed through FunCommon.GetByteString with the same
                                // size as in the insert, so the lookup compares the same form of
                                // the code that an insert would store.
                                erpdb.SetParameterValue(isexist, "Fullname", record["name"]);
                                erpdb.SetParameterValue(isexist, "UserCode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                recordsetCM = erpdb.ExecuteDataSet(isexist);
                                if (recordsetCM.Tables[0].Rows.Count == 0)
                                {
                                    erpdb.SetParameterValue(storedProcedure, "UserCode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                    erpdb.SetParameterValue(storedProcedure, "FullName", FunCommon.GetByteString(record["Name"], 66));
                                    erpdb.SetParameterValue(storedProcedure, "Standard", FunCommon.GetByteString(record["Field1"], 40));
                                    erpdb.SetParameterValue(storedProcedure, "Area", FunCommon.GetByteString(record["Field2"], 30));
                                    // DBNull.Value.ToString() returns an empty string, so a NULL
                                    // CRM price, like an empty one, is sent as 0.
                                    erpdb.SetParameterValue(storedProcedure, "Preprice1", record["Price"].ToString() == "" ? 0 : record["Price"]);
                                    erpdb.SetParameterValue(storedProcedure, "Comment", FunCommon.GetByteString(record["Description"], 250));
                                    try
                                    {
                                        // The return value must be exactly 0 before the CRM row is
                                        // stamped.
                                        erpdb.ExecuteNonQuery(storedProcedure);
                                        int resultCode = Convert.ToInt32(erpdb.GetParameterValue(storedProcedure, "RETURN_VALUE"));// 获得存储过程等输出参数和返回值   
                                        if (resultCode != 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】添加失败，错误代码：【{1}】。", record["name"], resultCode));
                                        }
                                        else
                                        {
                                            db.SetParameterValue(update, "TypeID", record["TypeID"]);
                                            db.ExecuteNonQuery(update);
                                        }
                                        continue;
                                    }
                                    catch (Exception exp)
                                    {
                                        sb.AppendLine(string.Format("从财贸双全到分销同步商品【{0}】发生错误：{1}！", record["name"].ToString(), exp.Message));
                                        continue;
                                    }

                                }
                                else
                                {
                                    // The first row matched by name or code supplies the ERP
                                    // TypeID that the update targets.
                                    row = recordsetCM.Tables[0].Rows[0];
                                    erpdb.SetParameterValue(edit, "TypeID", row["TypeID"]);
                                    erpdb.SetParameterValue(edit, "UserCode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                    erpdb.SetParameterValue(edit, "FullName", FunCommon.GetByteString(record["Name"], 66));
                                    erpdb.SetParameterValue(edit, "Standard", FunCommon.GetByteString(record["Field1"], 40));
                                    erpdb.SetParameterValue(edit, "Area", FunCommon.GetByteString(record["Field2"], 30));
                                    erpdb.SetParameterValue(edit, "Preprice1", record["Price"].ToString() == "" ? 0 : record["Price"]);
                                    erpdb.SetParameterValue(edit, "Comment", FunCommon.GetByteString(record["Description"], 256));
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(edit);
                                        // The stamp comes after the ERP update, so a failed update
                                        // leaves the product eligible for the next run.
                                        db.SetParameterValue(update, "TypeID", record["TypeID"]);
                                        db.ExecuteNonQuery(update);
                                    }
                                    catch (Exception exp)
                                    {
                                        sb.AppendLine(string.Format("从财贸双全到分销同步商品【{0}】发生错误：{1}！", record["name"].ToString(), exp.Message));
                                    }
                                }
                            }
                            #endregion
                            #endregion
                            break;
                        case 1:
                            #region 商品的CM到CRM
                            // The id "00000" is read as "whole tree": no TypeID filter is applied,
                            // and every non-deleted leaf product is read.
                            if (erpTypeId == "00000")
                            {
                                cmd =
                                    erpdb.GetSqlStringCommand(
                                        @"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where sonnum=0 and deleted=0");
                            }
                            else
                            {
                                cmd =
                                    erpdb.GetSqlStringCommand(
                                        @"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where Typeid like @Typeid and sonnum=0 and deleted=0");
                                // Any other id becomes a LIKE prefix, so the node and all its
                                // descendants are included.
                                erpTypeId += "%";
                                erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);
                            }
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定分销节点下没有数据！";
                                errCode = 0;
                                return;
                            }

                            // The first entry by SortOrder of each of the three classification
                            // tables is used for every product added. An empty table gives 0, set
                            // just below.
                            object GoodClassification1 =
                                db.ExecuteScalar(CommandType.Text,
                                                 "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                            object GoodClassification2 =
                                db.ExecuteScalar(CommandType.Text,
                                                 "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                            object GoodClassification3 =
                                db.ExecuteScalar(CommandType.Text,
                                                 "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                            if (GoodClassification1 == null)
                            { GoodClassification1 = 0; }
                            if (GoodClassification2 == null)
                            { GoodClassification2 = 0; }
                            if (GoodClassification3 == null)
                            { GoodClassification3 = 0; }


                            // Unlike customers and employees, a product is matched by name within
                            // the target category only. The same name under another category
                            // counts as no match and is inserted.
                            cmd = db.GetSqlStringCommand("select typeid from crm_commodity where Name=@Name and style=@parenttypeID");
                            db.AddInParameter(cmd, "Name", DbType.AnsiString);
                            db.AddInParameter(cmd, "parenttypeID", DbType.AnsiString, crmTypeId);

                            spName = "spCRM_CommodityAdd";
                            storedProcedure = db.GetStoredProcCommand(spName);
                            // The result code is read back under the hand-added name ReturnValue.
                            // The other parameters come from discovery.
                            db.AddParameter(storedProcedure, "ReturnValue", DbType.Int32,
                                            ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default,
                                            DBNull.Value);
                            db.DiscoverParameters(storedProcedure);
                            // The creator, classifications and department are fixed for the run.
                            // The remaining inputs start as DBNull until the per-row values are
                            // set.
                            foreach (DbParameter parameter in storedProcedure.Parameters)
                            {
                                if (parameter.Direction != ParameterDirection.Output)
                                {
                                    switch (parameter.ParameterName.ToLower())
                                    {

                                        case "@chvcreatortypeid":
                                            parameter.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                            break;
                                        case "@intclassification1":
                                            parameter.Value = GoodClassification1;
                                            break;
                                        case "@intclassification2":
                                            parameter.Value = GoodClassification2;
                                            break;
                                        case "@intclassification3":
                                            parameter.Value = GoodClassification3;
                                            break;
                                        case "@chvcostsprice":
                                        case "@chvcostround":
                                        case "@chvcostunit":
                                        case "@chvrepariround":
                                        case "@chvrepariunit":
                                        case "@intdepartmentrange":
                                        case "@intisorderformshow":
                                        case "@intisorderformpriceshow":
                                            parameter.Value = 0;
                                            break;
                                        case "@chvdepartment":
                                            parameter.Value = dept;
                                            break;

                                        default:
                                            parameter.Value = DBNull.Value;
                                            break;
                                    }
                                    if (parameter.Value == null)
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                }
                            }
                            // The update also sets ModifyDate to the current time. Because the
                            // CRM-to-ERP filter selects rows whose updateTime is earlier than
                            // ModifyDate, a product updated here qualifies for the next CRM-to-ERP
                            // product run unless it is stamped again.
                            update =
                                db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                            db.AddInParameter(update, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(update, "chvName", DbType.AnsiString);
                            db.AddInParameter(update, "Price", DbType.Decimal);
                            db.AddInParameter(update, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(update, "chvField1", DbType.AnsiString);
                            db.AddInParameter(update, "chvField2", DbType.AnsiString);
                            db.AddInParameter(update, "Typeid", DbType.AnsiString);
                            foreach (DataRow record in recordsetCM.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd, "Name", record["FullName"]);
                                object typeid = db.ExecuteScalar(cmd);
                                try
                                {
                                    if (typeid == null)
                                    {


                                        // The style is set per row to the target category. The ERP
                                        // UserCode, FullName, preprice1, Comment, Standard and
                                        // Area map to the CRM serial number, name, price,
                                        // description, Field1 and Field2.
                                        db.SetParameterValue(storedProcedure, "chvStyle", crmTypeId);
                                        db.SetParameterValue(storedProcedure, "chvSerialNumber",
                                                             Utility.ConvertToStr(record["UserCode"]));

                                        db.SetParameterValue(storedProcedure, "chvName",
                                                             Utility.ConvertToStr(record["FullName"]));

                                        // Utility.ConvertToDec turns the ERP preprice1 value into
                                        // the decimal price the procedure takes.
                                        db.SetParameterValue(storedProcedure, "numPrice", Utility.ConvertToDec(record["preprice1"]));

                                        db.SetParameterValue(storedProcedure, "chvDescription",
                                                             Utility.ConvertToStr(record["Comment"]));

                                        db.SetParameterValue(storedProcedure, "chvField1",
                                                             Utility.ConvertToStr(record["Standard"]));

                                        db.SetParameterValue(storedProcedure, "chvField2",
                                                             Utility.ConvertToStr(record["Area"]));

                                        db.ExecuteNonQuery(storedProcedure);
                                        int resultCode =
                                            Convert.ToInt32(db.GetParameterValue(storedProcedure, "ReturnValue"));
                                        // Only 0 counts as success. -101 gets a dedicated message,
                                        // and any other code a generic one.
                                        if (resultCode != 0)
                                        {
                                            if (resultCode == -101)
                                            {
                                                sb.AppendLine(string.Format(@"从分销到ECT同步商品【{0}】发生错误：商品编号重复！",
                                                                            Utility.ConvertToStr(record["FullName"])));
                                            }
                                            else
                                            {
                                                sb.AppendLine(string.Format(@"从分销到ECT同步客户【{0}】发生错误：未知错误！",
                                                                            Utility.ConvertToStr(record["FullName"])));
                                            }
                                        }
                                    }
                                    else
                                    {


                                        db.SetParameterValue(update, "chvSerialNumber",
                                                             Utility.ConvertToStr(record["UserCode"]));

                                        db.SetParameterValue(update, "chvName",
                                                             Utility.ConvertToStr(record["FullName"]));
                                        db.SetParameterValue(update, "Price", Utility.ConvertToDec(record["preprice1"]));

                                        db.SetParameterValue(update, "chvDescription",
                                                             Utility.ConvertToStr(record["Comment"]));

                                        db.SetParameterValue(update, "chvField1",
                                                             Utility.ConvertToStr(record["Standard"]));

                                        db.SetParameterValue(update, "chvField2",
                                                             Utility.ConvertToStr(record["Area"]));
                                        // The CRM id found by the name-and-category lookup is the
                                        // key of the direct UPDATE.
                                        db.SetParameterValue(update, "Typeid", typeid);

                                        db.ExecuteNonQuery(update);
                                    }
                                }
                                catch (Exception exp)
                                {
                                    sb.AppendLine(string.Format(@"从分销到ECT同步商品【{0}】发生错误：{1}！",
                                                                record["FullName"].ToString(), exp.Message));
                                }
                            }
                            #endregion
                            break;
                    }
                    #endregion
                    break;
                case "employee":
                    module = "职员";
                    switch (direction)
                    {
                        #region 职员
                        case 0:
                            #region 职员 CRM到 CM
                            // Only active CRM employees of style 'Employee' are read, excluding
                            // TypeID '0000000000', and only when they were never stamped or were
                            // modified after their last stamp.
                            cmd = db.GetSqlStringCommand(@"select  TypeID,SerialNumber, CreateDate, Gender, Birthday,Duty,Telephone,Fax,MobilePhone,Email,Description,Field1,Field2, Name from CRM_Employee where typeid<>'0000000000' and EmployeeObjectStyle='Employee' and IsActive=1 and (updateTime is null or updateTime<ModifyDate) ");
                            recordsetcrm = db.ExecuteDataSet(cmd);
                            if (recordsetcrm == null || recordsetcrm.Tables.Count == 0 || recordsetcrm.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有职员数据需要同步！";
                                errCode = 0;
                                return;
                            }

                            // Successful rows are stamped with the current time, which drops them
                            // from the filter above until they change again.
                            update = db.GetSqlStringCommand("update CRM_Employee set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(update, "@TypeID", DbType.AnsiString);

                            // A blank ERP node id falls back to "00000" before the node check.
                            if (string.IsNullOrWhiteSpace(erpTypeId))
                            {
                                erpTypeId = "00000";
                            }
                            #region 财务双全流程
                            // The parent employee node must exist and not be deleted. Otherwise
                            // the run stops with errCode -1.
                            cmd = erpdb.GetSqlStringCommand("select 1 from employee where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的CMSQ职员节点不存在！";
                                errCode = -1;
                                return;
                            }

                            #region 职员
                            // ERP employees are matched by full name over the whole table. This
                            // lookup has no deleted filter.
                            isexist = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID FROM dbo.employee where Fullname=@Fullname");
                            erpdb.AddInParameter(isexist, "@Fullname", DbType.AnsiString);

                            // The CRM department is found through the employee's name rather than
                            // TypeID. Its name is then used to find the ERP department with the
                            // same full name.
                            DbCommand cmdCrmDeptName = db.GetSqlStringCommand(@"SELECT top 1 Name FROM dbo.CRM_Department WHERE TypeID in (SELECT Department FROM CRM_Employee  WHERE Name=@Name)");
                            db.AddInParameter(cmdCrmDeptName, "@Name", DbType.AnsiString);

                            // Departments are linked across systems by full name only. The first
                            // ERP department with that name supplies the TypeID.
                            DbCommand cmdErpDeptByName = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID FROM dbo.Department where Fullname=@Fullname");
                            erpdb.AddInParameter(cmdErpDeptByName, "@Fullname", DbType.AnsiString);

                            spName = "P_BAS_InsertE";
                            storedProcedure = erpdb.GetStoredProcCommand(spName);
                            erpdb.DiscoverParameters(storedProcedure);
                            foreach (DbParameter parameter in storedProcedure.Parameters)
                            {
                                if (parameter.Direction != ParameterDirection.Output)
                                {
                                    switch (parameter.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            parameter.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            parameter.Value = "employee";
                                            break;
                                        case "@pycode":
                                        case "@address":
                                        case "@account":
                                        case "@id":
                                        case "@education":
                                        case "@birthplace":

                                            parameter.Value = "";
                                            break;
                                        case "@birthday":
                                        case "@ondutydate":

                                            // Birthday and on-duty date default to today's date as
                                            // a yyyy-MM-dd string. The birthday is replaced for
                                            // each inserted employee.
                                            parameter.Value = DateTime.Now.ToString("yyyy-MM-dd");
                                            break;
                                        case "@upperlimit":
                                        case "@clerk":
                                        case "@deleted":

                                            parameter.Value = 0;
                                            break;
                                        default:
                                            parameter.Value = DBNull.Value;
                                            break;
                                    }
                                    if (parameter.Value == null)
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                }
                            }

                            // The update leaves the employee's department and parent node
                            // unchanged. Only code, name, phone, comment, sex and birthday are
                            // rewritten.
                            edit = erpdb.GetSqlStringCommand(@"Update employee set UserCode=@UserCode,FullName=@FullName,Tel=@Tel,Comment=@Comment,Sex=@Sex,BirthDay=@BirthDay where TypeId=@TypeID");
                            erpdb.AddInParameter(edit, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "Tel", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "Sex", DbType.AnsiString);
                            erpdb.AddInParameter(edit, "BirthDay", DbType.DateTime);
                            erpdb.AddInParameter(edit, "TypeID", DbType.AnsiString);

                            foreach (DataRow record in recordsetcrm.Tables[0].Rows)
                            {
                                erpdb.SetParameterValue(isexist, "@Fullname", record["name"]);
                                recordsetCM = erpdb.ExecuteDataSet(isexist);
                                try
                                {
                                    // No ERP employee with this name means insert, which first
                                    // needs a matching department.
                                    if (recordsetCM.Tables[0].Rows.Count == 0)
                                    {
                                        db.SetParameterValue(cmdCrmDeptName, "@Name", record["name"]);
                                        DataTable erpDeptTable = null;
                                        // The CRM department table is read straight from the first
                                        // result table, before the row check.
                                        DataTable crmDeptTable = db.ExecuteDataSet(cmdCrmDeptName).Tables[0];
                                        if (crmDeptTable != null && crmDeptTable.Rows.Count > 0)
                                        {
                                            DataRow crmDeptRow = crmDeptTable.Rows[0];
                                            erpdb.SetParameterValue(cmdErpDeptByName, "@Fullname", crmDeptRow["name"]);
                                            erpDeptTable = erpdb.ExecuteDataSet(cmdErpDeptByName).Tables[0];
                                        }
                                        // When no ERP department with the CRM department's name
                                        // exists, the employee is not inserted. The miss is
                                        // logged, and the CRM row keeps its old stamp, so it is
                                        // tried again next run.
                                        if (erpDeptTable != null && erpDeptTable.Rows.Count > 0)
                                        {
                                            DataRow erpDeptRow = erpDeptTable.Rows[0];
                                            erpdb.SetParameterValue(storedProcedure, "@Department", FunCommon.GetByteString(erpDeptRow["TypeID"], 50));
                                            erpdb.SetParameterValue(storedProcedure, "@UserCode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                            erpdb.SetParameterValue(storedProcedure, "@FullName", FunCommon.GetByteString(record["Name"], 66));
                                            erpdb.SetParameterValue(storedProcedure, "@Tel", FunCommon.GetByteString(record["Telephone"], 20));
                                            erpdb.SetParameterValue(storedProcedure, "@Comment", FunCommon.GetByteString(record["Description"], 256));
                                            // Only a gender value equal to "male", in any case,
                                            // maps to 男. Empty or any other value, such as
                                            // "Female" or "unknown", maps to 女.
                                            erpdb.SetParameterValue(storedProcedure, "@Sex", (Utility.ConvertToStr(record["Gender"]).ToLower()) == "male" ? "男" : "女");
                                            DateTime birthday;
                                            // CRM 1900-01-01 and unparsable values become
                                            // 2050-01-01. For example, "1985-03-02" passes
                                            // through, while an empty Birthday becomes 2050-01-01.
                                            // The reverse branch maps 2050-01-01 back to
                                            // 1900-01-01, so the pair survives a round trip.
                                            if (DateTime.TryParse(Utility.ConvertToStr(record["Birthday"]), out birthday))
                                            {
                                                if (birthday == new DateTime(1900, 1, 1))
                                                {
                                                    birthday = new DateTime(2050, 1, 1);
                                                }
                                            }
                                            else
                                            {
                                                birthday = new DateTime(2050, 1, 1);
                                            }
                                            // ToShortDateString uses the current thread culture,
                                            // so the string format sent depends on the culture the
                                            // process runs under.
                                            erpdb.SetParameterValue(storedProcedure, "@BirthDay", birthday.ToShortDateString());

                                            erpdb.ExecuteNonQuery(storedProcedure);
                                            int resultcode = Convert.ToInt32(erpdb.GetParameterValue(storedProcedure, "@RETURN_VALUE"));
                                            // The return codes are grouped into messages: -11 and
                                            // -13 together, -1 and -9 together, -101 alone, and
                                            // any other non-zero code with its number. Only 0
                                            // leads to the stamp.
                                            if (resultcode == -11 || resultcode == -13)
                                            {
                                                sb.AppendLine(string.Format("【{0}】的部门已分类或部门不存在", record["name"]));
                                            }
                                            else if (resultcode == -1 || resultcode == -9)
                                            {
                                                sb.AppendLine(string.Format("【{0}】的编号或名称相同", record["name"]));
                                            }
                                            else if (resultcode == -101)
                                            {
                                                sb.AppendLine(string.Format("【{0}】对应的分类被删除", record["name"]));
                                            }
                                            else if (resultcode != 0)
                                            {
                                                sb.AppendLine(string.Format("【{0}】添加错误，错误代码【{1}】", record["name"].ToString(), resultcode));
                                            }
                                            else
                                            {
                                                // Stamping only after a zero return value leaves
                                                // failed employees in place for the next run.
                                                db.SetParameterValue(update, "@TypeID", record["TypeID"]);
                                                db.ExecuteNonQuery(update);
                                            }
                                        }
                                        else
                                        {
                                            sb.AppendLine(string.Format("【{0}】在CMSQ中部门不存在", record["name"].ToString()));
                                        }
                                    }
                                    else
                                    {
                                        // An existing match is updated in place, keyed by the ERP
                                        // TypeID of the first name match.
                                        row = recordsetCM.Tables[0].Rows[0];
                                        erpdb.SetParameterValue(edit, "TypeID", row["TypeID"]);
                                        erpdb.SetParameterValue(edit, "UserCode", FunCommon.GetByteString(record["SerialNumber"], 26));
                                        erpdb.SetParameterValue(edit, "FullName", FunCommon.GetByteString(record["Name"], 66));
                                        erpdb.SetParameterValue(edit, "Tel", FunCommon.GetByteString(record["Telephone"], 20));
                                        erpdb.SetParameterValue(edit, "Comment", FunCommon.GetByteString(record["Description"], 256));
                                        erpdb.SetParameterValue(edit, "Sex", (Utility.ConvertToStr(record["Gender"]).ToLower()) == "male" ? "男" : "女");

                                        DateTime birthday;
                                        if (DateTime.TryParse(Utility.ConvertToStr(record["Birthday"]), out birthday))
                                        {
                                            if (birthday == new DateTime(1900, 1, 1))
                                            {
                                                birthday = new DateTime(2050, 1, 1);
                                            }
                                        }
                                        else
                                        {
                                            birthday = new DateTime(2050, 1, 1);
                                        }
                                        erpdb.SetParameterValue(edit, "BirthDay", birthday.ToShortDateString());

                                        erpdb.ExecuteNonQuery(edit);
                                        db.SetParameterValue(update, "TypeID", record["TypeID"]);
                                        db.ExecuteNonQuery(update);
                                    }
                                }
                                catch (Exception exp)
                                {
                                    sb.AppendLine(string.Format("从CRM到CMSQ同步职员【{0}】发生try--catch错误：{1}！", record["name"].ToString(), exp.Message));
                                }
                            }
                            #endregion
                            #endregion
                            #endregion

                            break;
                        case 1:
                            #region 职员 CM 到CRM
                            // Takes every leaf employee under the ERP node. As in the other
                            // branches, deleted ERP employees are filtered out here.
                            cmd = erpdb.GetSqlStringCommand(@"SELECT  TypeID,UserCode, FullName, Tel, Comment, BirthDay,Sex FROM dbo.employee where Typeid like @Typeid and sonnum=0 and deleted=0");
                            // The "%" makes the node id a LIKE prefix that takes the node and its
                            // descendants.
                            erpTypeId = erpTypeId + "%";
                            erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定CMSQ节点下没有数据！";
                                errCode = 0;
                                return;
                            }

                            // The employee style with the lowest SortOrder is used for every CRM
                            // employee added. An empty table gives 0.
                            object StaffClassification = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_EmployeeStyle order by SortOrder asc");
                            if (StaffClassification == null)
                            { StaffClassification = 0; }

                            #region CRM
                            // CRM employees are matched by name across the whole table.
                            cmd = db.GetSqlStringCommand("select typeid from CRM_Employee where Name=@Name");
                            db.AddInParameter(cmd, "@Name", DbType.AnsiString);

                            spName = "spCRM_EmployeeAdd";
                            storedProcedure = db.GetStoredProcCommand(spName);
                            db.DiscoverParameters(storedProcedure);
                            // The creator, style, department, object style and several flags are
                            // fixed for the run. Serial number, name, gender, birthday, telephone
                            // and description are set per row below.
                            foreach (DbParameter parameter in storedProcedure.Parameters)
                            {
                                if (parameter.Direction != ParameterDirection.Output)
                                {
                                    switch (parameter.ParameterName.ToLower())
                                    {
                                        case "@chvcreatortypeid":
                                            parameter.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                            break;
                                        case "@nserviceclassification3":
                                            parameter.Value = 0;
                                            break;
                                        case "@intstyle":
                                            parameter.Value = StaffClassification;
                                            break;
                                        case "@chvdepartment":
                                            parameter.Value = dept;
                                            break;
                                        case "@issl":
                                            parameter.Value = 1;
                                            break;
                                        case "@chvisservice":
                                        case "@leadertypeid":
                                            parameter.Value = "";
                                            break;
                                        case "@employeeobjectstyle":
                                            parameter.Value = "Employee";
                                            break;
                                        default:
                                            parameter.Value = DBNull.Value;
                                            break;
                                    }
                                    if (parameter.Value == null)
                                    {
                                        parameter.Value = DBNull.Value;
                                    }
                                }
                            }

                            // Besides the employee fields, the update sets ModifyDate to the
                            // current time. This makes the row newer than its updateTime, so the
                            // CRM-to-ERP employee filter picks it up on its next run unless it is
                            // stamped again.
                            update = db.GetSqlStringCommand(@"update CRM_Employee set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Gender] = @chvGender,
	                                                                        [Birthday] = @dtmBirthday,	                                                                        
	                                                                        [Telephone] = @chvTelephone,
	                                                                        [Description] = @chvDescription
                                                                            where TypeID=@Typeid");
                            db.AddInParameter(update, "@chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(update, "@chvName", DbType.AnsiString);
                            db.AddInParameter(update, "@chvGender", DbType.AnsiString);
                            db.AddInParameter(update, "@dtmBirthday", DbType.DateTime);
                            db.AddInParameter(update, "@chvTelephone", DbType.AnsiString);
                            db.AddInParameter(update, "@chvDescription", DbType.AnsiString);
                            db.AddInParameter(update, "@Typeid", DbType.AnsiString);

                            foreach (DataRow record in recordsetCM.Tables[0].Rows)
                            {
                                db.SetParameterValue(cmd, "@Name", record["FullName"]);
                                object typeid = db.ExecuteScalar(cmd);
                                try
                                {
                                    if (typeid == null)
                                    {
                                        db.SetParameterValue(storedProcedure, "@chvSerialNumber",
                                                             record["UserCode"].ToString());
                                        db.SetParameterValue(storedProcedure, "@chvName",
                                                             record["FullName"].ToString());
                                        // Only the exact ERP value 男 maps to Male. Any other
                                        // value, including empty, maps to Female.
                                        db.SetParameterValue(storedProcedure, "@chvGender",
                                                             ((record["sex"].ToString() == "男") ? "Male" : "Female"));
                                        DateTime birthday;
                                        // ERP 2050-01-01 and unparsable values become 1900-01-01.
                                        // This reverses the CRM-to-ERP mapping, so a date passed
                                        // through both directions keeps its value.
                                        if (DateTime.TryParse(Utility.ConvertToStr(record["Birthday"]), out birthday))
                                        {
                                            if (birthday == new DateTime(2050, 1, 1))
                                            {
                                                birthday = new DateTime(1900, 1, 1);
                                            }
                                        }
                                        else
                                        {
                                            birthday = new DateTime(1900, 1, 1);
                                        }
                                        db.SetParameterValue(storedProcedure, "@dtmBirthday", birthday);
                                        db.SetParameterValue(storedProcedure, "@chvTelephone",
                                                             Utility.ConvertToStr(record["Tel"]));

                                        db.SetParameterValue(storedProcedure, "@chvDescription",
                                                             Utility.ConvertToStr(record["Comment"]));
                                        db.ExecuteNonQuery(storedProcedure);

                                        int resultCode =
                                            Convert.ToInt32(erpdb.GetParameterValue(storedProcedure, "@RETURN_VALUE"));// 获得存储过程等输出参数和返回值   
                                        // A duplicate code (-101) gets its own message. Any other
                                        // failing return code is logged with the code.
                                        if (resultCode == -101)
                                        {
                                            sb.AppendLine(string.Format("【{0}】编号重复", record["FullName"].ToString()));
                                        }
                                        else if (resultCode != 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】添加错误，错误代码【{1}】", record["FullName"].ToString(), resultCode));
                                        }
                                    }
                                    else
                                    {
                                        db.SetParameterValue(update, "@chvSerialNumber",
                                                             record["UserCode"].ToString());
                                        db.SetParameterValue(update, "@chvName",
                                                             record["FullName"].ToString());
                                        db.SetParameterValue(update, "@chvGender",
                                                             ((record["sex"].ToString() == "男") ? "Male" : "Female"));
                                        db.SetParameterValue(update, "@dtmBirthday", record["Birthday"]);
                                        db.SetParameterValue(update, "@chvTelephone",
                                                             Utility.ConvertToStr(record["Tel"]));

                                        db.SetParameterValue(update, "@chvDescription",
                                                             Utility.ConvertToStr(record["Comment"]));
                                        db.SetParameterValue(update, "@Typeid", typeid);
                                        db.ExecuteNonQuery(update);

                                    }
                                }
                                catch (Exception exp)
                                {
                                    sb.AppendLine(string.Format("从CMSQ到CRM同步职员【{0}】发生try--catch错误：{1}！", record["FullName"].ToString(), exp.Message));
                                }
                            }
                            #endregion
                            #endregion
                            break;
                    }
                    break;
                #endregion
                case "department":
                    module = "部门";
                    switch (direction)
                    {
                        #region 部门
                        case 0:
                            #region 部门同步CRM到CMSQ
                            // The CRM root '000' is skipped, and only departments whose TypeID
                            // starts with crmTypeId are loaded. The whole subtree is read once and
                            // then walked in memory by the recursive helper.
                            cmd = db.GetSqlStringCommand(@"select TypeID,Name,ParentID from CRM_Department where TypeID<>'000' and TypeID like @Typeid order by typeid");
                            // For crmTypeId "A01" the pattern is "A01%", which matches "A01",
                            // "A0101", "A0102" and so on.
                            db.AddInParameter(cmd, "@Typeid", DbType.AnsiString, crmTypeId + "%");
                            recordsetcrm = db.ExecuteDataSet(cmd);
                            if (recordsetcrm == null || recordsetcrm.Tables.Count == 0 || recordsetcrm.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有部门数据需要同步！";
                                errCode = 0;
                                return;
                            }

                            // The ERP parent department must exist and not be deleted. Otherwise
                            // the run stops with errCode -1.
                            cmd = erpdb.GetSqlStringCommand("select 1 from department where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(cmd, "typeId", DbType.AnsiString, erpTypeId);
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的CMSQ部门节点不存在！";
                                errCode = -1;
                                return;
                            }
                            // The walk starts from the children of crmTypeId. The start node
                            // itself is not copied: its children are attached under erpTypeId,
                            // their children under the ERP ids found or created for them, and so
                            // on down the tree.
                            CrmToCMDeptSync(recordsetcrm, crmTypeId, erpTypeId, sb);
                            #endregion
                            break;
                        case 1:
                            #region 部门同步 CMSQ到CRM
                            // With "00000" every ERP department not marked deleted is loaded.
                            if (erpTypeId != "00000")
                            {
                                // Other ids load the node and every non-deleted department whose
                                // TypeId starts with it.
                                cmd = erpdb.GetSqlStringCommand(@"SELECT TypeId,FullName,Parid FROM dbo.Department where Typeid like @Typeid and deleted=0");
                                erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId + "%");
                            }
                            else
                            {
                                cmd = erpdb.GetSqlStringCommand(@"SELECT TypeId,FullName,Parid FROM dbo.Department where deleted=0");
                            }
                            recordsetCM = erpdb.ExecuteDataSet(cmd);
                            if (recordsetCM == null || recordsetCM.Tables.Count == 0 || recordsetCM.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定CMSQ节点下没有数据！";
                                errCode = 0;
                                return;
                            }
                            // The walk starts from rows whose ParID equals erpTypeId. With "00000"
                            // these are the departments directly under that id, and they are
                            // attached under crmTypeId in the CRM.
                            CMToCrmDeptSync(recordsetCM, erpTypeId, crmTypeId, sb);
                            #endregion
                            break;
                        #endregion
                    }
                    break;
                default:
                    // An unknown object name leaves module empty. errCode stays 0 and the message
                    // says the type is not supported.
                    errMsg = "不支持该类型数据同步";
                    break;
            }

            // Any collected error turns the message into an error report, even though the other
            // records in the same run were written.
            if (sb.Length > 0)
            {
                if (direction == 0)
                {
                    // The collected error lines are appended after the direction text. Their
                    // braces are doubled so that the final Format keeps them literal.
                    errMsg = "从CRM到财贸双全同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    errMsg = "从财贸双全到CRM同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }

                // errCode -1 signals that at least one record failed. It does not mean that
                // nothing was synced.
                errCode = -1;
            }

            // "{0}" becomes the module name. Braces in the collected error text are doubled above,
            // so they come out as written.
            errMsg = string.Format(errMsg, module);
        }

        /// <summary>
        /// Checks that erpdb points at the expected kind of ERP database and reports its version
        /// text through errMsg. It returns true only when the system table exists and has a
        /// versionno entry that can be read as a string, and false in every other case, with errMsg
        /// explaining why.
        /// </summary>
        public bool ProductVerIsOK(out string errMsg)
        {
            errMsg = "";
            // The existence check asks sysobjects whether T_GBL_SysdataCW is a user table. It runs
            // outside the try, so an exception here, such as a failed connection, reaches the
            // caller instead of becoming a false result.
            object udt = erpdb.ExecuteScalar(System.Data.CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (udt == null)
            {
                errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                return false;
            }
            try
            {
                // The version is read from the row whose subname is 'versionno'. A missing row
                // yields null and the same wrong-database message as a missing table.
                udt = erpdb.ExecuteScalar(System.Data.CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
                if (udt == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                    return false;
                };
                // A subValue that is not a string throws InvalidCastException on the cast. The
                // catch turns that into false with the exception message.
                string ver = (string)udt;
                ver = ver.ToUpper();
                // The version text is uppercased and returned inside errMsg, even though the call
                // succeeded.
                errMsg = "当前程序版本号为：" + ver.ToUpper();
                return true;
            }
            catch (Exception mex)
            {
                errMsg = "发生错误：" + mex.Message;
                return false;
            }
        }
    }
}
