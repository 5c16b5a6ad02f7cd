/*
 * Copies master data between a CRM database and an A8 ERP database, both reached through
 * Enterprise Library SqlDatabase objects, in either direction for customers, products, employees
 * and departments. The public Synchronization method branches on the lower-cased object kind and
 * on direction (0 sends CRM rows to A8, 1 sends A8 rows to CRM). Each branch reads the source rows
 * into a DataSet, builds its parameterized commands once, then for each row looks the record up in
 * the target by name and either inserts or updates it. Failures for single rows are collected in a
 * StringBuilder and folded into errMsg at the end, with errCode set to -1. Departments form a tree
 * and are walked by two recursive private helpers that carry the matching target parent id down
 * each level. ProductVerIsOK checks that the ERP connection has the expected system table and
 * reports its stored version.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using ZalvoLio.Frame.Common;


namespace ZalvoLio.Frame.DataSync
{

    /// <summary>
    /// Holds one Database per side and builds every command from one of them. Which field a command
    /// is created on decides which server it runs against, so a command made on db must also be
    /// executed and read through db.
    /// </summary>
    public class A8 : IDataSync
    {
        /// <summary>
        /// crmDatabase
        /// </summary>
        private Database db;
        /// <summary>
        /// a8Database
        /// </summary>
        private Database erpdb;


        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="crmconstr">CRM连接</param>
        /// <param name="erpconstr">a8连接</param>
        public A8(string crmconstr, string erpconstr)
        {
            // Nothing in this constructor runs a query. The first database access happens only
            // when Synchronization or ProductVerIsOK is called, so a bad connection string shows
            // up there rather than here.
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
        }

        #region "从clm同步部门到a8"

        /// <summary>
        /// 从CLM到A8同步部门
        /// </summary>
        /// <param name="ds">源数据</param>
        /// <param name="sourceParent">从clm传来的父id</param>
        /// <param name="destParent">存到erp里的父id</param>
        /// <param name="errs">错误信息</param>
        private void CrmToA8DeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // Picks the CRM rows whose ParentID equals sourceParent, that is the direct children
            // of the current level. On the first call sourceParent is the crmTypeId the caller
            // chose. The DataSet holds that node and everything under it, so the node itself is
            // not picked (its ParentID is its own parent), but its children are.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));

            // This is where the recursion ends: a node with no children in the DataSet adds
            // nothing and returns at once.
            if (drs.Length == 0)
            {
                return;
            }

            // A department already counts as present in the ERP when a department under the same
            // parent has the same full name. A match reuses that TypeID instead of inserting a new
            // one.
            DbCommand erpCheckCommand = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            // The name is left without a value here and is set for each row in the loop. The
            // parent stays fixed at destParent, because every row in drs shares the same CRM
            // parent and so the same A8 parent.
            erpdb.AddInParameter(erpCheckCommand, "@Fullname", DbType.AnsiString);
            erpdb.AddInParameter(erpCheckCommand, "@Parid", DbType.AnsiString, destParent);

            // The department branch of Synchronization creates Gp_InsertDForCrm on the ERP server
            // when it is missing, before calling this method, so this command depends on that step
            // having run. Its parameters are declared by hand to match the procedure text rather
            // than discovered.
            DbCommand erpAddDept = erpdb.GetStoredProcCommand("Gp_InsertDForCrm");
            // Receives the procedure's return code. That code is 0 after a normal commit; negative
            // codes come from the checks on parent use, from Gp_createId (-1, -2), from the
            // duplicate checks (-303), or from a failed insert (-1).
            erpdb.AddParameter(erpAddDept, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
            erpdb.AddInParameter(erpAddDept, "@Parid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(erpAddDept, "@DbName", DbType.AnsiString, "Department");
            // UserCode is set for each row just before the insert. Both names passed to
            // SetParameterValue without "@" resolve to these parameters, because SqlDatabase adds
            // the prefix when building parameter names.
            erpdb.AddInParameter(erpAddDept, "@UserCode", DbType.String);
            erpdb.AddInParameter(erpAddDept, "@FullName", DbType.AnsiString);
            erpdb.AddInParameter(erpAddDept, "@SimpleName", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpAddDept, "@Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpAddDept, "@LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpAddDept, "@Tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpAddDept, "@Fax", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpAddDept, "@PyCode", DbType.AnsiString, string.Empty);
            // Output size 25 matches the varchar(25) out declared for @Typeid in the procedure, so
            // a full-length new id is not cut off.
            erpdb.AddOutParameter(erpAddDept, "@Typeid", DbType.AnsiString, 25);

            foreach (DataRow row in drs)
            {
                // DataRow lookups ignore case when only one column matches, so "name", "Name" and
                // "Typeid" here and below all reach the TypeID/Name/ParentID columns that the
                // department query selects.
                erpdb.SetParameterValue(erpCheckCommand, "@Fullname", row["name"]);
                
                // The result is null when no A8 department under this parent has the same full
                // name. Any returned value, even DBNull, takes the reuse branch below.
                object erpDepTypeId=erpdb.ExecuteScalar(erpCheckCommand);
                string erpDepTypeIdStr = string.Empty;
                
                try
                {
                    if (erpDepTypeId == null)
                    {
                        // The CRM row supplies no user code. A value from Utility.GetGuid is set
                        // on each insert, and the procedure's duplicate checks compare it with
                        // existing usercode and fullname values.
                        erpdb.SetParameterValue(erpAddDept, "UserCode", Utility.GetGuid());
                        erpdb.SetParameterValue(erpAddDept, "FullName", row["Name"]);
                        // The procedure refuses a parent that already appears in Billindex,
                        // Employee, OrderIndex, LendIndex or FapiaoBillIndex. Otherwise it asks
                        // Gp_createId for the new id, inserts inside a transaction and increments
                        // the parent's sonnum and soncount.
                        erpdb.ExecuteNonQuery(erpAddDept);
                        int result = Convert.ToInt32(erpdb.GetParameterValue(erpAddDept, "ReturnValue"));
                        // These four values are the procedure's "parent already in business use"
                        // returns. They are tested before the generic non-zero check, so they get
                        // the specific message instead of the numeric one.
                        if (result == -301 || result == -501 || result == -511 || result == -502)
                        {
                            errs.AppendLine(string.Format("【{0}】指定的父节点部门已经使用，无法分类", row["name"].ToString()));
                            // The siblings share this parent, so they would all be refused the
                            // same way; break stops them. The other error branch and the catch
                            // use continue, so only the failing department and its children are
                            // skipped.
                            break;
                        }

                        // Remaining non-zero codes, such as -303 for a duplicate code or name, or
                        // -1 and -2 from id creation, are logged with their number. The row's
                        // subtree is then not walked, because no A8 id exists to use as its
                        // parent.
                        if (result != 0)
                        {
                            errs.AppendLine(string.Format("【{0}】发生错误，代码【{1}】", row["name"].ToString(), result));
                            continue;
                        }

                        // The new A8 id is read only after a zero return, so a failed insert never
                        // passes a half-created id down to the recursive call.
                        erpDepTypeIdStr = erpdb.GetParameterValue(erpAddDept, "TypeId").ToString();
                    }
                    else
                    {
                        // The department already exists under this parent, so its A8 id becomes
                        // the parent for the CRM children and nothing is inserted.
                        erpDepTypeIdStr = erpDepTypeId.ToString();
                    }
                }
                catch (Exception e)
                {
                    errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生try--catch错误：{1}！", row["Name"].ToString(), e.Message));
                    continue;
                }


                // Checks whether the current row has children before recursing. The recursive call
                // would return at once on zero rows anyway, so this only saves building its
                // commands. Example: CRM tree 001 → 001001 → 001001001 with A8 parent P. The first
                // call inserts 001001 under P and gets id X, then calls itself with ("001001", X),
                // which places 001001001 under X.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", row["Typeid"])).Length != 0)
                {
                    // Each level builds its own pair of commands, because @Parid is fixed when the
                    // command is built. Recursion depth equals the depth of the department tree.
                    CrmToA8DeptSync(ds, row["TypeId"].ToString(), erpDepTypeIdStr, errs);
                }
            }
        }
        #endregion

        #region "从A8同步部门到CRM"

        /// <summary>
        /// 从A8到CRM同步部门
        /// </summary>
        /// <param name="ds">源数据</param>
        /// <param name="sourceParent">从a8传来的父id</param>
        /// <param name="destParent">存到crm里的父id</param>
        /// <param name="errs">错误信息</param>
        private void A8ToCrmDeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // Mirrors the CRM-to-A8 walk over A8 rows, whose parent column is ParID. It starts
            // from rows whose ParID equals the erpTypeId the caller passed.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));

            if (drs.Length == 0)
            {
                return;
            }

            // A CRM department counts as present when one with the same name exists under the same
            // CRM parent; that typeid is then used as the parent for its children.
            DbCommand crmCheckCommand = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(crmCheckCommand, "@Name", DbType.AnsiString);
            db.AddInParameter(crmCheckCommand, "@parenttypeID", DbType.AnsiString, destParent);
            
            string crmStorProcName = "spCRM_DepartmentAdd";
            DbCommand crmAddDept = db.GetStoredProcCommand(crmStorProcName);
            // DiscoverParameters asks the server for spCRM_DepartmentAdd's signature, so the
            // parameter set follows whatever the procedure declares. The return parameter gets the
            // name @RETURN_VALUE, which is read below.
            db.DiscoverParameters(crmAddDept);

            // Output parameters keep no input value. Every input starts as DBNull except
            // @chvParentID, and the loop later fills only @chvName, so every inserted department
            // gets only a name and this level's parent.
            foreach (DbParameter pm in crmAddDept.Parameters)
            {
                if (pm.Direction != ParameterDirection.Output)
                {
                    // Discovered names carry the server's casing, so they are lower-cased before
                    // comparison.
                    string paraName = pm.ParameterName.ToLower();
                    if (paraName == "@chvparentid")
                    {
                        pm.Value = destParent;
                    }
                    else
                    {
                        pm.Value = DBNull.Value;
                    }
                    // Catches a null destParent: a null Value would send no value at all, while
                    // DBNull sends SQL NULL.
                    if (pm.Value == null)
                    {
                        pm.Value = DBNull.Value;
                    }
                }
            }

            foreach (DataRow row in drs)
            {
                // The A8 full name is both the match key and the CRM Name that gets inserted, so a
                // department renamed in A8 is not matched and is added as a new CRM department.
                db.SetParameterValue(crmCheckCommand, "@name", row["Fullname"]);
                object crmDepTypeId = db.ExecuteScalar(crmCheckCommand);
                string crmDepTypeIdStr = string.Empty;

                try
                {
                    if (crmDepTypeId == null)
                    {
                        // Only the name changes from row to row; the parent set before the loop
                        // stays the same for every insert at this level.
                        db.SetParameterValue(crmAddDept, "@chvName", row["FullName"]);
                        db.ExecuteNonQuery(crmAddDept);
                        // The return code is read from the discovered @RETURN_VALUE parameter; 0
                        // counts as success.
                        int result = Convert.ToInt32(db.GetParameterValue(crmAddDept, "@RETURN_VALUE"));
                        // The new TypeID is read before the status code is checked, so on failure
                        // crmDepTypeIdStr may hold a value that is never used, because the loop
                        // goes on with the next sibling.
                        crmDepTypeIdStr = db.GetParameterValue(crmAddDept, "@chvTypeID").ToString();
                        if (result != 0)
                        {
                            // The failure line records only the department name, not the return
                            // code.
                            errs.AppendLine(string.Format("【{0}】", row["FullName"].ToString()));
                            continue;
                        }
                    }
                    else
                    {
                        // Existing CRM department: its typeid becomes the parent for the A8
                        // children and no update is made.
                        crmDepTypeIdStr = crmDepTypeId.ToString();
                    }
                }
                catch (Exception e)
                {
                    // Here the catch does not break. The loop goes on with the next row, and the
                    // children of this row are skipped.
                    errs.AppendLine(string.Format("从A8到CRM同步部门【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), e.Message));
                    continue;
                }

                // Same shortcut as the other direction: the recursion takes place only when at
                // least one A8 row names this row's TypeID as its ParID.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", row["Typeid"])).Length != 0)
                {
                    A8ToCrmDeptSync(ds, row["TypeId"].ToString(), crmDepTypeIdStr, errs);
                }
            }
        }
        #endregion

        #region "从crm同步数据到a8：同步客户,同步部门"

        /// <summary>
        /// 从CRM到A8同步数据
        /// </summary>
        /// <param name="direction">同步方向</param>
        /// <param name="crmTypeId">CRM部门类型更Id</param>
        /// <param name="erpTypeId">Erp代入的相应Id</param>
        /// <param name="strObject">数据类型</param>
        /// <param name="dept">责任部门Id</param>
        /// <param name="errMsg">返回的错误消息</param>
        /// <param name="errCode">返回的错误Code</param>
        /// <param name="syncVip">是否同步账户的前100</param>
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int syncVip = 0)
        {
            // errCode stays 0 unless a precondition fails (-1) or at least one row logs an error
            // (-1 at the end). An empty source returns 0 with an informative errMsg.
            errCode = 0;
            // errMsg starts as a completion template with a {0} slot. The slot is filled at the
            // end with shemaDesc, the Chinese label of the object kind, so each branch only has to
            // set shemaDesc.
            if (direction == 0)
                errMsg = "从CRM到A8{0}同步完成";
            else
                errMsg = "从A8到CRM{0}同步完成";

            // The default department code is used only by the A8-to-CRM branches, as the
            // responsible department handed to the CRM customer, product and employee inserts.
            if (string.IsNullOrEmpty(dept))
                dept = "001";


            // Collects one line per failed row across whichever branch runs. A non-empty buffer
            // turns the result into an error at the end.
            StringBuilder sb = new StringBuilder();
            // These locals are shared by the branches; each branch assigns only the ones it uses,
            // and names such as crmAddDept or erpAddInterunitCommand are reused for customer,
            // product and employee commands alike.
            DbCommand cmd;
            DbCommand crmCheckGoodsCommand;
            DbCommand erpCheckGoodsCommand;

            DbCommand crmCheckDepartCommand;
            DbCommand crmCheckCommand;
            DbCommand crmAddDept;
            DbCommand erpAddInterunitCommand;
            DbCommand erpModifyInterunitCommand;
            DbCommand erpSystemSampleCommand;
            DbCommand crmUpdateCommand;
            DbCommand erpCheckCommand;
            DbCommand crmQueryDeptCommand;
            DbCommand erpQueryDeptCommand;
            DbCommand erpModifyEmpCommand;

            DataSet ds;
            DataSet retds;
            DataSet deptDs;
            DataSet queryds;

            DataRow drow;
            DateTime d;

            object obj;
            object obj1;
            object obj2;
            object obj3;
            int result;
            string storedProcName = string.Empty;
            string shemaDesc = string.Empty;

            // Lower-casing makes the object kind case-insensitive, so "Interunit" and "interunit"
            // take the same branch. A null strObject throws here before anything is read.
            strObject = strObject.ToLower();
            switch (strObject)
            {
                // "interunit" and "isingle" share the customer branch. They differ only in the
                // flag passed to CrmSyncInterunitInit and in how the A8 client type is chosen.
                case "interunit":
                case "isingle":
                    shemaDesc="客户";
                    // Only 0 and 1 are handled. Any other direction value matches no case, syncs
                    // nothing, and ends with the completion template for the A8-to-CRM direction.
                    switch (direction)
                    {
                        case 0: //CRM==>a8
                            #region 从CRM到a8 [客户]   {direction==0}
                            //[客户档案]库中的记录检索
                            if (strObject == "interunit")
                            {
                                // The CRM command comes from CrmSyncInterunitInit with the flag
                                // false. The loop below reads TypeID, Name, SerialNumber,
                                // Description, TelePhone, FullAddress, Email, Fax and Field2 to
                                // Field6 from its result.
                                crmCheckCommand = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                                ds = db.ExecuteDataSet(crmCheckCommand);

                                // No CRM customers to send is not an error: the method returns
                                // with errCode 0 and skips the final formatting, so errMsg is the
                                // literal message.
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的客户主分类下没有客户数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else if (strObject == "isingle")
                            {
                                // Same query helper with the flag true, for the single-customer
                                // case.
                                crmCheckCommand = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                                ds = db.ExecuteDataSet(crmCheckCommand);

                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有客户数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else
                            {
                                // Reached only if strObject were neither value, which the
                                // enclosing case labels exclude.
                                throw new Exception("无法确定同步类型。");
                            }

                            // Fetches one contact per customer. Ordering by DefaultLinkMan desc
                            // puts the customer's default contact first, so that is the one whose
                            // name goes into the A8 LinkMan1.
                            DbCommand crmQueryContactCommand = db.GetSqlStringCommand("SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, \r\n                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone\r\n                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            db.AddInParameter(crmQueryContactCommand, "@InterunitTypeID", DbType.AnsiString);

                            
                            // Stamps the CRM customer after its A8 write succeeds. A row whose A8
                            // write failed keeps its old stamp.
                            DbCommand crmUpdateIntCommand = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(crmUpdateIntCommand, "@TypeID", DbType.AnsiString);

                            //首先检查用于同步的a8中的节点必须的是存在的。
                            erpCheckGoodsCommand = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                            // The target parent erpTypeId must be an existing, undeleted btype
                            // node; otherwise the run stops with errCode -1 before any customer is
                            // written.
                            erpdb.AddInParameter(erpCheckGoodsCommand, "@typeId", DbType.AnsiString, erpTypeId);

                            queryds = erpdb.ExecuteDataSet(erpCheckGoodsCommand);

                            if (queryds == null || queryds.Tables.Count == 0 || queryds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8客户节点不存在！";
                                errCode = -1;
                                return;
                            }

                            // Matching is by full name across all undeleted btype rows, not only
                            // under erpTypeId, so a customer that already sits elsewhere in the A8
                            // tree is updated in place rather than added under the chosen node.
                            DbCommand erpCheckClientCommand = erpdb.GetSqlStringCommand("SELECT * from btype where deleted = 0 and  fullname=@Fullname");
                            erpdb.AddInParameter(erpCheckClientCommand, "@Fullname", DbType.AnsiString);

                            //获得客户的类型
                            int client = 1;
                            // Example: "interunit" always gives 1. For "isingle", erpTypeId
                            // "00001002" starts with "00001" and gives 1, while "00002001" gives
                            // 2.
                            if (strObject == "interunit")
                                client = 1;
                            else if (strObject == "isingle")
                                client = erpTypeId.StartsWith("00001") ? 1 : 2;//判断是客户还是供应商

                            storedProcName = "Gp_InsertB";
                            erpAddInterunitCommand = erpdb.GetStoredProcCommand(storedProcName);
                            // Gp_InsertB's parameters are discovered from the server, and then
                            // every input gets a default below. The per-row fields are set inside
                            // the loop and replace the defaults only for the parameters named
                            // there.
                            erpdb.DiscoverParameters(erpAddInterunitCommand);
                            // The defaults are set once and shared by all inserted customers: the
                            // parent is always erpTypeId, the amounts and flags listed are 0, the
                            // two time limits are 9999, and anything unlisted is DBNull unless the
                            // loop sets it.
                            foreach (DbParameter para in erpAddInterunitCommand.Parameters)
                            {
                                if (para.Direction != ParameterDirection.Output)
                                {
                                    switch (para.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            para.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            para.Value = "btype";
                                            break;
                                        case "@artotal00"://应收账款初始金额
                                        case "@aptotal00"://应付账款初始金额
                                        case "@arlimit"://应收账款限额
                                        case "@price"://价格等级
                                        case "@buyprice"://采购价目
                                        case "@valeditprice"://调价
                                        case "@backlimitday"://保修期限
                                        case "@backpercent"://保修折扣
                                        case "@pricetrackenable"://价格跟踪
                                        case "@iscarrier"://是否承运商
                                            para.Value = 0;
                                            break;
                                        case "@arlimittime"://应收账款限期
                                        case "@paymentltime"://付款限期
                                            para.Value = 9999;
                                            break;
                                        case "@linksex1":
                                        case "@linksex2":
                                            para.Value = true; //同步时没有设置性别的才默认为男
                                            break;
                                        case "@client":
                                            para.Value = client;
                                            break;
                                        case "@createdate":
                                            // The creation date is formatted once, when the
                                            // command is prepared, so every customer inserted in
                                            // the same run carries the same timestamp.
                                            para.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            break;
                                        case "@linkbirthday1":
                                        case "@linkbirthday2":
                                            para.Value = "1980-01-01 00:00:00";
                                            break;
                                        case "@ifstype":
                                            para.Value = 1;
                                            break;
                                        default:
                                            para.Value = DBNull.Value;
                                            break;
                                    }
                                    // Guards against a null Value (for example a null erpTypeId)
                                    // by sending DBNull instead.
                                    if (para.Value == null)
                                    {
                                        para.Value = DBNull.Value;
                                    }
                                }
                            }

                            // The update rewrites only the columns listed. LinkMan1,
                            // bankandacount, Name and PyCode, which the insert sets, are left as
                            // they were when the record was created, while PostCode, WWW, Email
                            // and Fax are written only on update.
                            erpModifyInterunitCommand = erpdb.GetSqlStringCommand(@"
                                                                UPDATE [dbo].[btype] SET [usercode]  =@usercode,[FullName]  = @FullName,[TelANDAddress]  = @TelANDAddress,[PostCode]  = @PostCode,
                                                                                         [TaxNumber]  = @TaxNumber,[Comment]  = @Comment,[Tel1]=@Tel1,[WWW]=@WWW,[Email]= @Email,[Fax]= @Fax,[BankName]= @BankName
                                                                WHERE [typeId]  = @typeId
                                                                ");
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@TypeID", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@FullName", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@TelAndAddress", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@PostCode", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@TaxNumber", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Comment", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Tel1", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@WWW", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Email", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Fax", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@BankName", DbType.AnsiString);

                            // Each CRM customer is handled on its own: errors are logged and the
                            // loop goes on, so one bad row does not stop the rest.
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                db.SetParameterValue(crmQueryContactCommand, "@InterunitTypeID", row["TypeID"]);
                                queryds = db.ExecuteDataSet(crmQueryContactCommand);
                                // A customer without any CRM contact gets an empty LinkMan1 rather
                                // than DBNull.
                                if (queryds != null && queryds.Tables.Count != 0 && queryds.Tables[0].Rows.Count != 0)
                                {
                                    DataRow queryrow = queryds.Tables[0].Rows[0];

                                    // Every value written to A8 passes through
                                    // FunCommon.GetByteString with a per-column number (30 for the
                                    // contact name here, 66 for full names, 26 for user codes),
                                    // and the same numbers are used in both the insert and the
                                    // update of a column where both write it.
                                    obj = FunCommon.GetByteString(queryrow["name"], 30);
                                }
                                else
                                {
                                    obj = string.Empty;
                                }

                                erpdb.SetParameterValue(erpCheckClientCommand, "@Fullname", row["name"]);

                                // deptDs here holds the matching btype rows; the name comes from
                                // the department code and is reused across branches.
                                deptDs = erpdb.ExecuteDataSet(erpCheckClientCommand);
                                // No A8 customer with this full name leads to an insert. Otherwise
                                // the first match returned is updated.
                                if (deptDs.Tables[0].Rows.Count == 0)
                                {
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "FullName", FunCommon.GetByteString(row["Name"], 66));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "Name", FunCommon.GetByteString(row["Name"], 30));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "Comment", FunCommon.GetByteString(row["Description"], 255));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "tel1", FunCommon.GetByteString(row["TelePhone"], 50));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "TelAndAddress", FunCommon.GetByteString(row["FullAddress"], 66));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "LinkMan1", obj);
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "TaxNumber", FunCommon.GetByteString(row["Field3"], 20));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "BankName", FunCommon.GetByteString(row["Field6"], 50));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "bankandacount", FunCommon.GetByteString(row["Field2"], 66));
                                    // The pinyin code is computed from the same truncated name
                                    // that is stored as FullName, so the two stay consistent.
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "PyCode", Utility.GetPYString(FunCommon.GetByteString(row["name"], 66)));
                                    
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(erpAddInterunitCommand);
                                        // Gp_InsertB's return code decides the outcome: any value
                                        // above 0 is logged as a failure, while 0 or a negative
                                        // value counts as success and the CRM row is stamped.
                                        // Example: 0 stamps, -5 stamps, 3 logs "添加失败" with code 3.
                                        result = Convert.ToInt32(erpdb.GetParameterValue(erpAddInterunitCommand, "@RETURN_VALUE"));
                                        if (result > 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】添加失败，错误代码：【{1}】。", row["name"], result));
                                            continue;
                                        }
                                        else
                                        {
                                            // The stamp goes on the CRM TypeID of the source row,
                                            // not the new A8 id.
                                            db.SetParameterValue(crmUpdateIntCommand, "TypeID", row["TypeID"]);
                                            db.ExecuteNonQuery(crmUpdateIntCommand);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Covers exceptions from the A8 insert and from the CRM
                                        // stamp alike; in either case the row is logged and the
                                        // loop moves on.
                                        sb.AppendLine(string.Format("从CRM到A8同步客户【{0}】执行添加时发生错误：{1}！", row["name"].ToString(), e.Message));
                                        continue;
                                    }
                                }
                                else
                                {
                                    drow = deptDs.Tables[0].Rows[0];
                                    // The update targets the A8 TypeID of the matched record; the
                                    // CRM TypeID is used only for the stamp.
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@TypeID", drow["TypeID"]);
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@usercode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@fullname", FunCommon.GetByteString(row["Name"], 66));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@TelAndAddress", FunCommon.GetByteString(row["FullAddress"], 66));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@PostCode", FunCommon.GetByteString(row["Field5"], 10));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@TaxNumber", FunCommon.GetByteString(row["Field3"], 20));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@comment", FunCommon.GetByteString(row["Description"], 255));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@tel1", FunCommon.GetByteString(row["TelePhone"], 50));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@WWW",  FunCommon.GetByteString(row["Field4"],50));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@Email", FunCommon.GetByteString(row["Email"], 50));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@Fax", FunCommon.GetByteString(row["Fax"], 50));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "@BankName", FunCommon.GetByteString(row["Field6"], 50));
                                    try
                                    {
                                        // The update's affected-row count is not checked; any
                                        // execution that does not throw counts as success and
                                        // stamps the CRM row.
                                        erpdb.ExecuteNonQuery(erpModifyInterunitCommand);
                                        db.SetParameterValue(crmUpdateIntCommand, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(crmUpdateIntCommand);
                                    }
                                    catch (Exception e)
                                    {
                                        sb.AppendLine(string.Format("从CRM到A8同步客户【{0}】执行修改时发生错误：{1}！", row["name"].ToString(), e.Message));
                                        continue;
                                    }
                                }
                            }

                            // After all customers are written, fills the denominatedid column of
                            // A8 btype rows that have none with their own typeId. The IF EXISTS
                            // guard lets it run on A8 databases that lack that column.
                            DbCommand crmBelongAssistanCommand = db.GetSqlStringCommand(
                                                            @"
                                                                    IF EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[btype]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 AND name = 'denominatedid' ) 
                                                                    BEGIN
	                                                                    update btype set denominatedid=typeId where denominatedid='' OR denominatedid IS NULL
                                                                    END
                                                                ");
                            // It runs on erpdb and affects every btype row with an empty value,
                            // not only the ones synced now. It sits outside any try, so an
                            // exception here reaches the caller and the error buffer is never
                            // reported.
                            erpdb.ExecuteNonQuery(crmBelongAssistanCommand);
                            break;
                            #endregion
                        case 1://A8==>CRM
                            {
                                #region 从A8到CRM [客户]
                                // Reads only undeleted leaf nodes (sonnum=0 and soncount=0) whose
                                // TypeID starts with erpTypeId; the class nodes themselves are not
                                // copied to CRM.
                                cmd = erpdb.GetSqlStringCommand("Select * from btype where deleted=0 and  TypeID like @Typeid and sonnum=0 and soncount=0");
                                // The wildcard is appended before the parameter is added, so the
                                // LIKE sees it. Example: "00001" becomes "00001%", which matches
                                // "00001" and "00001002".
                                erpTypeId = erpTypeId + "%";
                                erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);

                                ds = erpdb.ExecuteDataSet(cmd);

                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定A8节点下没有数据！";
                                    errCode = 0;
                                    return;
                                }

                                // crmTypeId must name an existing CRM_InterunitStyle row. Its
                                // UsetempletID is only tested for presence; a missing class ends
                                // the run with errCode 0.
                                DbCommand crmQueryShemeCommand = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                                db.AddInParameter(crmQueryShemeCommand, "TypeID", DbType.AnsiString,crmTypeId);
                                obj3 = db.ExecuteScalar(crmQueryShemeCommand);
                                if (obj3 == null)
                                {
                                    errMsg = "指定的crm主分类不存在！";
                                    errCode = 0;
                                    return;
                                }

                                // The first contact classification by SortOrder is handed to
                                // CrmLinkManAddInit for the contacts created below. obj is reused
                                // for other values straight after.
                                obj = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                                // CRM customer names are matched across all classes, so an A8
                                // customer whose name already exists in any CRM class is updated
                                // there rather than added under crmTypeId.
                                crmCheckCommand = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");//客户名称不能重复
                                db.AddInParameter(crmCheckCommand, "@Name", DbType.AnsiString);
                                // Looks a contact up by name within one customer, so contacts are
                                // added only when that customer does not have one of the same
                                // name.
                                crmCheckDepartCommand = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                                db.AddInParameter(crmCheckDepartCommand, "@InterunitTypeID", DbType.AnsiString);
                                db.AddInParameter(crmCheckDepartCommand, "@name", DbType.AnsiString);

                                // The add, contact-add and modify commands come ready-made from
                                // CrmParametersInit; only the fields listed in the loop are set
                                // here, and the department and class go in once through dept and
                                // crmTypeId.
                                crmAddDept = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                                DbCommand crmAddContactCommand = CrmParametersInit.CrmLinkManAddInit(db, obj);
                                DbCommand crmModifyCommand= CrmParametersInit.CrmInterunitModifyInit(db);
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    db.SetParameterValue(crmCheckCommand, "Name", row["FullName"]);
                                    // obj now holds the existing CRM typeid, or null when the name
                                    // is new; the insert and update paths below both rely on this
                                    // value.
                                    obj = db.ExecuteScalar(crmCheckCommand);

                                    try
                                    {
                                        if (obj == null)
                                        {
                                            db.SetParameterValue(crmAddDept, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                            db.SetParameterValue(crmAddDept, "chvName", Utility.ConvertToStr(row["FullName"]));
                                            db.SetParameterValue(crmAddDept, "chvTelephone", Utility.ConvertToStr(row["Tel1"]));
                                            db.SetParameterValue(crmAddDept, "chvDescription", Utility.ConvertToStr(row["Comment"]));
                                            db.SetParameterValue(crmAddDept, "chvField1", Utility.ConvertToStr(row["telandAddress"]));
                                            db.SetParameterValue(crmAddDept, "chvField2", Utility.ConvertToStr(row["bankandAcount"]));
                                            db.SetParameterValue(crmAddDept, "chvField3", Utility.ConvertToStr(row["TaxNumber"]));
                                            db.SetParameterValue(crmAddDept, "chvField6", Utility.ConvertToStr(row["Bankname"]));

                                            db.ExecuteNonQuery(crmAddDept);
                                            // On insert obj is replaced by the new CRM typeid from
                                            // the output parameter, so the contact created below
                                            // is attached to the new customer.
                                            obj = db.GetParameterValue(crmAddDept, "chvTypeID");
                                            result = Convert.ToInt32(erpdb.GetParameterValue(crmAddDept, "RETURN_VALUE"));

                                            if (result != 0)
                                            {
                                                // -101 and -102 get their own messages, a duplicate
                                                // customer and a duplicate customer number; every
                                                // other non-zero code is reported as unknown, and no
                                                // contact is added.
                                                if (result == -101)
                                                {
                                                    sb.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(row["FullName"])));
                                                }
                                                else if (result == -102)
                                                {
                                                    sb.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(row["FullName"])));
                                                }
                                                else
                                                {
                                                    sb.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                                }
                                            }
                                            else
                                            {
                                                // A contact is created only for a successful insert
                                                // that has a non-empty Linkman1; the contact
                                                // procedure's return code is not read.
                                                if (Utility.ConvertToStr(row["Linkman1"]).Length>0)//增加联系人信息
                                                {
                                                    db.SetParameterValue(crmAddContactCommand, "chvInterunitTypeID", obj);
                                                    db.SetParameterValue(crmAddContactCommand, "chvName", Utility.ConvertToStr(row["Linkman1"]));
                                                    db.ExecuteNonQuery(crmAddContactCommand);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            db.SetParameterValue(crmModifyCommand, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                            db.SetParameterValue(crmModifyCommand, "chvName", Utility.ConvertToStr(row["FullName"]));
                                            db.SetParameterValue(crmModifyCommand, "chvTelephone", Utility.ConvertToStr(row["Tel1"]));
                                            db.SetParameterValue(crmModifyCommand, "chvDescription", Utility.ConvertToStr(row["Comment"]));
                                            db.SetParameterValue(crmModifyCommand, "chvField1", Utility.ConvertToStr(row["telandAddress"]));
                                            db.SetParameterValue(crmModifyCommand, "chvField2", Utility.ConvertToStr(row["bankAndAcount"]));
                                            db.SetParameterValue(crmModifyCommand, "chvField3", Utility.ConvertToStr(row["TaxNumber"]));
                                            db.SetParameterValue(crmModifyCommand, "chvField6", Utility.ConvertToStr(row["Bankname"]));

                                            // The update is keyed on the CRM typeid found by the
                                            // name lookup, so the CRM Name is rewritten with the
                                            // same FullName that matched it.
                                            db.SetParameterValue(crmModifyCommand, "Typeid", obj);

                                            db.ExecuteNonQuery(crmModifyCommand);
                                            //修改客户从A8到Crm的时候更新联系人的信息
                                            if (Utility.ConvertToStr(row["Linkman1"]).Length > 0)
                                            {
                                                // For existing customers only a missing contact name
                                                // is added; a contact with the same name under that
                                                // customer is left untouched.
                                                db.SetParameterValue(crmCheckDepartCommand, "InterunitTypeID", obj);
                                                db.SetParameterValue(crmCheckDepartCommand, "name", row["Linkman1"]);
                                                if (db.ExecuteScalar(crmCheckDepartCommand) == null)
                                                {
                                                    db.SetParameterValue(crmAddContactCommand, "chvInterunitTypeID", obj);
                                                    db.SetParameterValue(crmAddContactCommand, "chvName", Utility.ConvertToStr(row["Linkman1"]));
                                                    db.ExecuteNonQuery(crmAddContactCommand);
                                                }
                                            }
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        // No continue is needed, because nothing follows the try
                                        // in this loop body.
                                        sb.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生try--catch错误：{1}！", row["FullName"], e.Message));
                                    }
                                }
                                break;
                                #endregion
                            }
                    }

                    break;
                case "commodity":
                case "csingle":
                    shemaDesc="商品";
                    switch (direction)
                    {
                        case 0: //CRM==>ERP
                            #region 从CRM到erp [商品]	direction==0
                            // "commodity" selects every product of the CRM class crmTypeId (the
                            // style column); "csingle" selects one product by its own TypeID.
                            if (strObject == "commodity")
                            {
                                // Only products never synced (updateTime null) or changed since
                                // the last sync (updateTime earlier than ModifyDate) are read. The
                                // stamp written after each successful A8 write is what removes
                                // them from the next run.
                                crmCheckGoodsCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                db.AddInParameter(crmCheckGoodsCommand, "@TypeID", DbType.AnsiString, crmTypeId);
                                ds = db.ExecuteDataSet(crmCheckGoodsCommand);

                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有商品数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else if (strObject == "csingle")
                            {
                                crmCheckGoodsCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where TypeID=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                db.AddInParameter(crmCheckGoodsCommand, "@TypeID", DbType.AnsiString, crmTypeId);
                                ds = db.ExecuteDataSet(crmCheckGoodsCommand);

                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有商品数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else
                            {
                                throw new Exception("无法确定同步类型。");
                            }

                            // Sets updateTime to the current time, making updateTime no longer
                            // earlier than ModifyDate, so the product drops out of the next run
                            // until it is modified again.
                            DbCommand crmUpdateComCommand = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(crmUpdateComCommand, "TypeID", DbType.AnsiString);

                            //首先检查用于同步的a8中的节点必须的是存在的。
                            erpCheckGoodsCommand = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                            // The A8 parent product node must exist and not be deleted; otherwise
                            // the run stops with errCode -1.
                            erpdb.AddInParameter(erpCheckGoodsCommand, "@typeId", DbType.AnsiString, erpTypeId);

                            retds = erpdb.ExecuteDataSet(erpCheckGoodsCommand);

                            if (retds == null || retds.Tables.Count == 0 || retds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8商品节点不存在！";
                                errCode = -1;
                                return;
                            }
                            // Matches an A8 product by full name or by user code. Example: a CRM
                            // product renamed but keeping its SerialNumber still matches through
                            // usercode and is updated, not added twice.
                            DbCommand erpQueryGoodsCommand = erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where (Fullname=@Fullname or usercode=@usercode) and deleted=0");
                            erpdb.AddInParameter(erpQueryGoodsCommand, "Fullname", DbType.AnsiString);
                            erpdb.AddInParameter(erpQueryGoodsCommand, "usercode", DbType.AnsiString);

                            // The add procedure is discovered from the server; the defaults below
                            // cover the pricing, unit and flag parameters that the CRM row does
                            // not carry.
                            storedProcName = "QP_Gp_InsertP";
                            erpAddInterunitCommand = erpdb.GetStoredProcCommand(storedProcName);
                            erpdb.DiscoverParameters(erpAddInterunitCommand);
                            // Every listed quantity, price, rate and flag starts at 0, and the
                            // sort and unit ids start at 1. Per-row code, names, pinyin, standard,
                            // area, comment and the two first prices are set in the loop.
                            foreach (DbParameter para in erpAddInterunitCommand.Parameters)
                            {
                                if (para.Direction != ParameterDirection.Output)
                                {
                                    switch (para.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            para.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            para.Value = "ptype";
                                            break;
                                        case "@unitrate1":
                                        case "@unitrate2":
                                        case "@usefullifemonth":
                                        case "@usefullifeday":
                                        case "@colorgroupid":
                                        case "@sizegroupid":
                                        case "@ifserial":
                                        case "@serialcount":
                                        case "@validdays":
                                        case "@prebuyprice2": // '预计采购价2
                                        case "@prebuyprice3": // '预计采购价3
                                        case "@prebuyprice4": // '预计采购价4
                                        case "@prebuyprice5": // '预计采购价5
                                        case "@presaleprice2": // '预计销售价2
                                        case "@presaleprice3": // '预计销售价3
                                        case "@presaleprice4": // '预计销售价4
                                        case "@presaleprice5": // '预计销售价5
                                        case "@presaleprice6": // '预计销售价6
                                        case "@presaleprice7": // '预计销售价7
                                        case "@presaleprice8": // '预计销售价8
                                        case "@presaleprice9": // '预计销售价9
                                        case "@presaleprice10": // '预计销售价10
                                        case "@retailprice": // '零售价
                                        case "@topsaleprice": // '最高销售价
                                        case "@lowsaleprice": // '最低销售价
                                        case "@weight": // '标准重量
                                        case "@taxrate": // '税率
                                        case "@fcprice": // '国外报价
                                        case "@integral": // '积分值
                                        case "@topbuyprice": // '最高采购价
                                        case "@ifuseentrycode": // '使用批次号
                                        case "@ifusegoodsnum": // '使用保质期
                                        case "@unitstype":
                                        case "@isservice":
                                        case "@omuse":
                                        case "@iscombinationproduct":
                                        case "@isscaleweight":
                                        case "@scaleweighttype":
                                            para.Value = 0;
                                            break;
                                        case "@sortid":
                                        case "@baseunitid":
                                        case "@stockunitid":
                                        case "@buyunitid":
                                        case "@saleunitid":
                                            para.Value = 1;
                                            break;
                                        default:
                                            para.Value = DBNull.Value;
                                            break;
                                    }
                                    if (para.Value == null)
                                    {
                                        para.Value = DBNull.Value;
                                    }
                                }
                            }

                            // The update writes the code, names, standard, area, first price and
                            // comment only; unit, tax and other price columns keep their A8
                            // values.
                            erpModifyInterunitCommand = erpdb.GetSqlStringCommand("Update Ptype set UserCode=@UserCode,FullName=@FullName,Standard=@Standard,Area=@Area,Preprice1=@Preprice1,Comment=@Comment where TypeId=@TypeID");
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@FullName", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Standard", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Area", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Preprice1", DbType.Decimal);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@Comment", DbType.String);
                            erpdb.AddInParameter(erpModifyInterunitCommand, "@TypeID", DbType.String);

                            // After the loop, replaces NULLs in nine ptype columns with 0 or an
                            // empty string. It touches every ptype row, not only those written in
                            // this run.
                            erpSystemSampleCommand = erpdb.GetSqlStringCommand(@"
                                    UPDATE ptype SET CanModify=0 where CanModify is null
                                    UPDATE ptype SET Name=0 where Name is null
                                    UPDATE ptype SET type='' where type is null
                                    UPDATE ptype SET Unit1='' where Unit1 is null
                                    UPDATE ptype SET Unit2='' where Unit2 is null
                                    UPDATE ptype SET EntryCode='' where EntryCode is null
                                    UPDATE ptype SET DwgNo='' where DwgNo is null
                                    UPDATE ptype SET ImgURL='' where ImgURL is null
                                    UPDATE ptype SET OmPrice=0 where OmPrice is null
                                    ");

                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                erpdb.SetParameterValue(erpQueryGoodsCommand, "Fullname", row["name"]);
                                // The user code used for matching is cut with the same number as
                                // the one stored on insert, so a product added in an earlier run
                                // is found again by code.
                                erpdb.SetParameterValue(erpQueryGoodsCommand, "usercode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                deptDs = erpdb.ExecuteDataSet(erpQueryGoodsCommand);

                                if (deptDs.Tables[0].Rows.Count == 0)
                                {
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@FullName", FunCommon.GetByteString(row["Name"], 66));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@Name", FunCommon.GetByteString(row["Name"], 30));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@Pycode", Utility.GetPYString(row["name"].ToString()));
                                    // The insert cuts Standard, Area and Comment at 10, 20 and 66,
                                    // while the update below uses 40, 30 and 256, so the same CRM
                                    // text can be stored at different lengths depending on which
                                    // path wrote it.
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@Standard", FunCommon.GetByteString(row["Field1"], 10));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@Area", FunCommon.GetByteString(row["Field2"], 20));
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@Comment", FunCommon.GetByteString(row["Description"], 66));
                                    // An empty or NULL CRM price goes in as "0" (DBNull.ToString()
                                    // is also ""), so both the expected purchase price and the
                                    // expected sale price start at 0 instead of NULL.
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@PreBuyPrice1", row["Price"].ToString() == "" ? "0" : row["Price"]);
                                    erpdb.SetParameterValue(erpAddInterunitCommand, "@PreSalePrice1", row["Price"].ToString() == "" ? "0" : row["Price"]);
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(erpAddInterunitCommand);
                                        // Here any non-zero return is a failure, unlike the
                                        // customer insert, where only positive codes are.
                                        result = Convert.ToInt32(erpdb.GetParameterValue(erpAddInterunitCommand, "RETURN_VALUE"));
                                        if (result != 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】添加失败，错误代码：【{1}】。", row["name"], result));
                                            continue;
                                        }
                                        else
                                        {
                                            db.SetParameterValue(crmUpdateComCommand, "TypeID", row["TypeID"]);
                                            db.ExecuteNonQuery(crmUpdateComCommand);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        sb.AppendLine(string.Format("从CRM到A8同步商品【{0}】发生try--catch错误：{1}！", row["name"].ToString(), e.Message));
                                        continue;
                                    }
                                }
                                else
                                {
                                    drow = deptDs.Tables[0].Rows[0];
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "TypeID", drow["TypeID"]);
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "FullName", FunCommon.GetByteString(row["Name"], 66));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "Standard", FunCommon.GetByteString(row["Field1"], 40));
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "Area", FunCommon.GetByteString(row["Field2"], 30));
                                    // The update passes the price unchanged, so a NULL CRM price
                                    // clears Preprice1 instead of setting it to 0 as the insert
                                    // does.
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "Preprice1",  row["Price"]);
                                    erpdb.SetParameterValue(erpModifyInterunitCommand, "Comment", FunCommon.GetByteString(row["Description"], 256));

                                    try
                                    {
                                        erpdb.ExecuteNonQuery(erpModifyInterunitCommand);
                                        db.SetParameterValue(crmUpdateComCommand, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(crmUpdateComCommand);
                                    }
                                    catch (Exception e)
                                    {
                                        sb.AppendLine(string.Format("从CRM到A8同步商品【{0}】发生try--catch错误：{1}！", row["name"].ToString(), e.Message));
                                        continue;
                                    }
                                }
                            }
                            // Runs once after all products, outside any try; an exception here
                            // goes to the caller.
                            erpdb.ExecuteNonQuery(erpSystemSampleCommand);
                            break;
                            #endregion
                        case 1://ERP==>CRM
                            #region 从ERP到CLM [商品]
                            // "00000" reads every undeleted leaf product; any other value limits
                            // the rows to that TypeID prefix. The inner join with PType_Price
                            // means a product without a price row is not read at all.
                            if (erpTypeId == "00000")
                            {
                                cmd = erpdb.GetSqlStringCommand(@"SELECT p.*,r.preBuyPrice1
                                                                     FROM  Ptype AS p INNER JOIN PType_Price r on p.typeId=r.ptypeId where  p.sonnum=0 and p.deleted=0");
                            }
                            else
                            {
                                cmd = erpdb.GetSqlStringCommand(@"SELECT p.*,r.preBuyPrice1
                                                                     FROM  Ptype AS p INNER JOIN PType_Price r on p.typeId=r.ptypeId where  p.sonnum=0 and p.deleted=0 and p.Typeid like @Typeid and sonnum=0");
                                erpTypeId = erpTypeId + "%";
                                erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);
                            }

                            ds = erpdb.ExecuteDataSet(cmd);

                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定A8节点下没有数据！";
                                errCode = 0;
                                return;
                            }

                            //发送到CRM的时候由于要求必填,所以取CRM中时间最短的其余的存储为空保证要求
                            obj1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                            obj2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                            obj3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                            // A classification table with no rows gives null; 0 is sent instead so
                            // the required classification parameters still have a value.
                            if (obj1 == null) { obj1 = 0;}
                            if (obj2 == null) { obj2 = 0;}
                            if (obj3 == null) { obj3 = 0;}

                            // Matches by name only within the CRM product class crmTypeId, so a
                            // product of the same name in another class is not seen and a new one
                            // is added here.
                            crmCheckCommand = db.GetSqlStringCommand("select typeid from crm_commodity where Name=@Name and style=@parenttypeID");
                            db.AddInParameter(crmCheckCommand, "Name", DbType.AnsiString);
                            db.AddInParameter(crmCheckCommand, "parenttypeID", DbType.AnsiString, crmTypeId);

                            storedProcName = "spCRM_CommodityAdd";

                            crmAddDept = db.GetStoredProcCommand(storedProcName);
                            // The add procedure's signature is discovered; the class, creator,
                            // department and classification ids are fixed once, and every unlisted
                            // input is DBNull unless the loop sets it.
                            db.DiscoverParameters(crmAddDept);

                            foreach (DbParameter pm in crmAddDept.Parameters)
                            {
                                if (pm.Direction != ParameterDirection.Output)
                                {
                                    string paraName = pm.ParameterName.ToLower();
                                    switch (paraName)
                                    {
                                        case "@chvcreatortypeid":
                                            pm.Value = "0000000000";
                                            break;
                                        case "@intclassification1":
                                            pm.Value = obj1;
                                            break;
                                        case "@intclassification2":
                                            pm.Value = obj2;
                                            break;
                                        case "@intclassification3":
                                            pm.Value = obj3;
                                            break;
                                        case "@chvcostsprice":
                                        case "@chvcostround":
                                        case "@chvcostunit":
                                        case "@chvrepariround":
                                        case "@chvrepariunit":
                                        case "@intdepartmentrange":
                                        case "@intisorderformshow":
                                        case "@intisorderformpriceshow":
                                            pm.Value = 0;
                                            break;
                                        case "@chvdepartment":
                                            pm.Value = dept; //这里可能就使用 参数传进来的部门。
                                            break;
                                        default:
                                            pm.Value = DBNull.Value;
                                            break;

                                    }
                                    if (pm.Value == null)
                                    {
                                        pm.Value = DBNull.Value;
                                    }
                                }
                            }
                            
                            // The update also sets ModifyDate to GETDATE(). Every product it
                            // rewrites then has ModifyDate later than its updateTime, so the next
                            // CRM-to-A8 product run selects it again.
                            crmUpdateCommand = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                            db.AddInParameter(crmUpdateCommand, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "chvName", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "Price", DbType.Decimal);
                            db.AddInParameter(crmUpdateCommand, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "chvField1", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "chvField2", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "Typeid", DbType.AnsiString);
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                db.SetParameterValue(crmCheckCommand, "@Name", row["FullName"]);
                                obj = db.ExecuteScalar(crmCheckCommand);

                                try
                                {
                                    if (obj == null)
                                    {
                                        db.SetParameterValue(crmAddDept, "@chvStyle", crmTypeId);
                                        db.SetParameterValue(crmAddDept, "@chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                        db.SetParameterValue(crmAddDept, "@chvName", Utility.ConvertToStr(row["FullName"]));
                                        // The price comes from PType_Price's preBuyPrice1, joined
                                        // in by the query; Utility.ConvertToDec turns the column
                                        // value into the decimal sent as @numPrice.
                                        db.SetParameterValue(crmAddDept, "@numPrice", Utility.ConvertToDec(row["prebuyprice1"]));
                                        db.SetParameterValue(crmAddDept, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                        db.SetParameterValue(crmAddDept, "@chvField1", Utility.ConvertToStr(row["Standard"]));
                                        db.SetParameterValue(crmAddDept, "@chvField2", Utility.ConvertToStr(row["Area"]));
                                        db.ExecuteNonQuery(crmAddDept);
                                        result = Convert.ToInt32(db.GetParameterValue(crmAddDept, "RETURN_VALUE"));
                                        if (result != 0)
                                        {
                                            // -101 is reported as a duplicate product number;
                                            // every other non-zero code is reported as unknown.
                                            if (result == -101)
                                            {
                                                sb.AppendLine(string.Format("从A8到CRM同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(row["FullName"])));
                                            }
                                            else
                                            {
                                                sb.AppendLine(string.Format("从A8到CRM同步商品【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        db.SetParameterValue(crmUpdateCommand, "@chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvName", Utility.ConvertToStr(row["FullName"]));
                                        db.SetParameterValue(crmUpdateCommand, "@Price",Utility.ConvertToDec(row["prebuyprice1"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvField1", Utility.ConvertToStr(row["Standard"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvField2", Utility.ConvertToStr(row["Area"]));
                                        // The update is keyed on the CRM typeid found by the name
                                        // lookup within this class.
                                        db.SetParameterValue(crmUpdateCommand, "@Typeid", obj);
                                        db.ExecuteNonQuery(crmUpdateCommand);
                                    }
                                }
                                catch (Exception e)
                                {
                                    sb.AppendLine(string.Format("从A8到CRM同步商品【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), e.Message));
                                }
                            }
                            break;
                            #endregion
                    }

                    break;
                case "employee":
                    shemaDesc="职员";
                    switch (direction)
                    {
                        case 0:
                            #region "从CRM同步职员到A8"

                            // Reads active CRM employees of EmployeeObjectStyle 'Employee' that
                            // have changed since their last stamp, leaving out the row whose
                            // typeid is '0000000000'.
                            crmCheckCommand = db.GetSqlStringCommand("select  TypeID,SerialNumber, CreateDate, Gender, Birthday,Duty,Telephone,Fax,MobilePhone,Email,Description,Field1,Field2, Name from CRM_Employee where typeid<>'0000000000' and EmployeeObjectStyle='Employee' and IsActive=1 and (updateTime is null or updateTime<ModifyDate) ");

                            ds = db.ExecuteDataSet(crmCheckCommand);

                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有职员数据需要同步！";
                                errCode = 0;
                                return;
                            }

                            DbCommand crmUpdateEmpCommand = db.GetSqlStringCommand("update CRM_Employee set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(crmUpdateEmpCommand, "@TypeID", DbType.AnsiString);

                            //首先检查用于同步的a8中的必须的节点是存在的
                            if (string.IsNullOrWhiteSpace(erpTypeId))
                            {
                                erpTypeId = "00000";
                            }
                            erpCheckGoodsCommand = erpdb.GetSqlStringCommand("select 1 from employee where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(erpCheckGoodsCommand, "@typeId", DbType.AnsiString, erpTypeId);

                            retds = erpdb.ExecuteDataSet(erpCheckGoodsCommand);

                            if (retds == null || retds.Tables.Count == 0 || retds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8职员节点不存在！";
                                errCode = -1;
                                return;
                            }

                            // A8 employees are matched by full name alone, across the whole
                            // employee table.
                            erpCheckCommand = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.employee where Fullname=@Fullname");
                            erpdb.AddInParameter(erpCheckCommand, "@Fullname", DbType.AnsiString);

                            // Finds the CRM department of the employee by the employee's name;
                            // with several employees of one name, the top 1 department of any of
                            // them is used.
                            crmQueryDeptCommand = db.GetSqlStringCommand("SELECT top 1 Name FROM dbo.CRM_Department WHERE TypeID in (SELECT Department FROM CRM_Employee  WHERE Name=@Name)");
                            db.AddInParameter(crmQueryDeptCommand, "@Name", DbType.AnsiString);

                            // The A8 department is matched by the CRM department's name. A new
                            // employee can be added only if a department of that name already
                            // exists in A8, so the department sync has to run first.
                            erpQueryDeptCommand = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.Department where Fullname=@Fullname");
                            erpdb.AddInParameter(erpQueryDeptCommand, "@Fullname", DbType.AnsiString);

                            storedProcName = "Gp_InsertE";
                            DbCommand erpAddEmpCommand = erpdb.GetStoredProcCommand(storedProcName);
                            erpdb.DiscoverParameters(erpAddEmpCommand);
                            // Defaults shared by every inserted employee: parent erpTypeId, store
                            // and department "00001", btype "00000", marriage false and the job
                            // time shown. The department is replaced for each row with the one
                            // found by name.
                            foreach (DbParameter para in erpAddEmpCommand.Parameters)
                            {
                                if (para.Direction != ParameterDirection.Output)
                                {
                                    switch (para.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            para.Value = erpTypeId;
                                            break;
                                        case "@stypeid":
                                        case "@dtypeid":
                                            para.Value = "00001";
                                            break;
                                        case "@dbname":
                                            para.Value = "employee";
                                            break;
                                        case "@btypeid":
                                            para.Value = "00000";
                                            break;
                                        case "@marriage":
                                            para.Value = false;
                                            break;
                                        case "@jobtime":
                                            para.Value = "2050-01-01";
                                            break;
                                        case "@pycode":
                                            para.Value = "";
                                            break;
                                        case "@tichengrate":
                                            para.Value = 0;
                                            break;
                                        case "@maxpre":
                                            para.Value = -999999999918.99;
                                            break;
                                        default:
                                            para.Value = DBNull.Value;
                                            break;
                                    }
                                    if (para.Value == null)
                                    {
                                        para.Value = DBNull.Value;
                                    }
                                }
                            }

                            erpModifyEmpCommand = erpdb.GetSqlStringCommand(@"Update employee set UserCode=@UserCode,FullName=@FullName,Tel=@Tel,Comment=@Comment,Sex=@Sex,
                                                                    BirthDay=@BirthDay,Job=@Job,Mob=@Mob,Mail=@Mail where TypeId=@TypeID");

                            erpdb.AddInParameter(erpModifyEmpCommand, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "Tel", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "Sex", DbType.Boolean);
                            erpdb.AddInParameter(erpModifyEmpCommand, "BirthDay", DbType.DateTime);
                            erpdb.AddInParameter(erpModifyEmpCommand, "Job", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "Mob", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "Mail", DbType.AnsiString);
                            erpdb.AddInParameter(erpModifyEmpCommand, "TypeID", DbType.AnsiString);

                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                erpdb.SetParameterValue(erpCheckCommand, "@Fullname", row["name"]);
                                deptDs = erpdb.ExecuteDataSet(erpCheckCommand);
                                db.SetParameterValue(crmQueryDeptCommand, "@Name", row["name"]);
                                // erpDt stays null when the CRM employee has no department, or
                                // that department has no A8 counterpart, and the insert branch
                                // below then reports "部门不存在".
                                DataTable erpDt = null;//获取部门在erp中的id
                                var crmDeptDs = db.ExecuteDataSet(crmQueryDeptCommand);
                                if (crmDeptDs != null && crmDeptDs.Tables[0].Rows.Count>0)
                                {
                                    DataRow depRow = crmDeptDs.Tables[0].Rows[0];//clm部门名称
                                    erpdb.SetParameterValue(erpQueryDeptCommand, "@Fullname", depRow["name"]);
                                    // The department's A8 TypeID is taken from the first row
                                    // returned.
                                    erpDt = erpdb.ExecuteDataSet(erpQueryDeptCommand).Tables[0];
                                }
                                try
                                {
                                    // Only new employees need an A8 department; existing ones are
                                    // updated without checking or changing their department.
                                    if (deptDs.Tables[0].Rows.Count == 0)
                                    {
                                        if (erpDt != null && erpDt.Rows.Count > 0)
                                        {
                                            DataRow depRow = erpDt.Rows[0];
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@DtypeID", FunCommon.GetByteString(depRow["TypeID"], 50));
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@FullName", FunCommon.GetByteString(row["Name"], 66));
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@Tel", FunCommon.GetByteString(row["Telephone"], 20));
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@Comment", FunCommon.GetByteString(row["Description"], 256));
                                            // The sex flag is true only when Gender equals "male"
                                            // in any casing; "Female", an empty value and NULL all
                                            // give false.
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@Sex", Utility.ConvertToStr(row["Gender"]).ToLower() == "male");
                                            // Birthday mapping to A8: 1900-01-01 and unparsable
                                            // values both become 2050-01-01, and any other date is
                                            // kept. Example: "1985-03-02" stays, "1900-01-01"
                                            // becomes 2050-01-01, and an empty value becomes
                                            // 2050-01-01. The A8-to-CRM direction maps 2050-01-01
                                            // back to 1900-01-01.
                                            if (DateTime.TryParse(Utility.ConvertToStr(row["Birthday"]), out d))
                                            {
                                                if (d == new DateTime(1900, 1, 1))
                                                {
                                                    d = new DateTime(2050, 1, 1);
                                                }
                                            }
                                            else
                                            {
                                                d = new DateTime(2050, 1, 1);
                                            }
                                            // The date is sent as a short date string in the
                                            // current culture's format, so the server has to parse
                                            // that format.
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@BirthDay", d.ToShortDateString());
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@Job", FunCommon.GetByteString(row["Duty"], 50));
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@Mob", FunCommon.GetByteString(row["MobilePhone"], 50));
                                            erpdb.SetParameterValue(erpAddEmpCommand, "@Mail", FunCommon.GetByteString(row["Email"], 50));

                                            erpdb.ExecuteNonQuery(erpAddEmpCommand);
                                            result = Convert.ToInt32(erpdb.GetParameterValue(erpAddEmpCommand, "@RETURN_VALUE"));

                                            // These four codes are reported as a duplicate
                                            // employee code or name; other non-zero codes are
                                            // reported with their number, and only 0 stamps the
                                            // CRM row.
                                            if (result == -3 || result == -10 || result == -31 || result == -101)
                                            {
                                                sb.AppendLine(string.Format("【{0}】,职员编号或名称{1}重复", row["name"], row["SerialNumber"]));
                                            }
                                            else if (result != 0)
                                            {
                                                sb.AppendLine(string.Format("【{0}】添加错误，错误代码【{1}】", row["name"].ToString(), result));

                                            }
                                            else
                                            {
                                                db.SetParameterValue(crmUpdateEmpCommand, "TypeID", row["TypeID"]);
                                                db.ExecuteNonQuery(crmUpdateEmpCommand);
                                            }

                                        }
                                        else
                                        {
                                            // The employee is not created in A8 and is not
                                            // stamped, so it is read again on the next run.
                                            sb.AppendLine(string.Format("【{0}】在A8中部门不存在", row["name"].ToString()));
                                        }
                                    }
                                    else
                                    {
                                        drow = deptDs.Tables[0].Rows[0];
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "TypeID", drow["TypeID"]);
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "FullName", FunCommon.GetByteString(row["Name"], 66));
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "Tel", FunCommon.GetByteString(row["Telephone"], 20));
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "Comment", FunCommon.GetByteString(row["Description"], 256));
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "Sex", Utility.ConvertToStr(row["Gender"]).ToLower() == "male");
                                        if (DateTime.TryParse(Utility.ConvertToStr(row["Birthday"]), out d))
                                        {
                                            if (d == new DateTime(1900, 1, 1))
                                            {
                                                d = new DateTime(2050, 1, 1);
                                            }
                                        }
                                        else
                                        {
                                            d = new DateTime(2050, 1, 1);
                                        }
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "BirthDay", d.ToShortDateString());
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "Job", FunCommon.GetByteString(row["Duty"], 50));
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "Mob", FunCommon.GetByteString(row["MobilePhone"], 50));
                                        erpdb.SetParameterValue(erpModifyEmpCommand, "Mail", FunCommon.GetByteString(row["Email"], 50));

                                        // The update's result is not checked; the CRM row is
                                        // stamped whenever the statement does not throw.
                                        erpdb.ExecuteNonQuery(erpModifyEmpCommand);
                                        db.SetParameterValue(crmUpdateEmpCommand, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(crmUpdateEmpCommand);
                                    }
                                    
                                }
                                catch (Exception e)
                                {
                                    // One message per failing employee, from the department
                                    // lookups run before the try; those run outside it, so an
                                    // exception there reaches the caller instead.
                                    sb.AppendLine(string.Format("从CRM到A8同步职员【{0}】发生try--catch错误：{1}！", row["name"].ToString(), e.Message));
                                }
                            }
                            break;
                            #endregion
                        case 1:
                            #region "从A8同步职员到CRM"
                            // Deleted ERP employees are filtered out here, as customers and
                            // products are.
                            cmd = erpdb.GetSqlStringCommand("SELECT  TypeID,UserCode, FullName, Tel, Comment, BirthDay, Job,Mob,Mail,Sex FROM dbo.employee where Typeid like @Typeid and sonnum=0 and deleted=0");
                            // The wildcard is appended before the parameter is added, so every
                            // undeleted leaf employee under the prefix is read. An empty erpTypeId
                            // becomes "%" and matches all of them.
                            erpTypeId = erpTypeId + "%";
                            erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId);

                            ds = erpdb.ExecuteDataSet(cmd);

                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定A8节点下没有数据！";
                                errCode = 0;
                                return;
                            }

                            // The first employee style by SortOrder is used for every inserted
                            // employee; 0 when the table is empty.
                            obj = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_EmployeeStyle order by SortOrder asc");
                            if (obj == null)
                            {
                                obj = 0;
                            }

                            // CRM employees are matched by name alone, across the whole table.
                            crmCheckCommand = db.GetSqlStringCommand("select typeid from CRM_Employee where Name=@Name");
                            db.AddInParameter(crmCheckCommand, "@Name", DbType.AnsiString);

                            storedProcName = "spCRM_EmployeeAdd";
                            crmAddDept = db.GetStoredProcCommand(storedProcName);

                            db.DiscoverParameters(crmAddDept);
                            // Fixed values for every new CRM employee: creator id, style,
                            // department dept, the issl flag, empty service and leader fields, and
                            // object style "Employee". The loop then sets code, name, gender,
                            // birthday and contact fields.
                            foreach (DbParameter pm in crmAddDept.Parameters)
                            {
                                if (pm.Direction != ParameterDirection.Output)
                                {
                                    string paraName = pm.ParameterName.ToLower();
                                    switch (paraName)
                                    {
                                        case "@chvcreatortypeid":
                                            pm.Value = "0000000000";
                                            break;
                                        case "@nserviceclassification3":
                                            pm.Value = 0;
                                            break;
                                        case "@intstyle":
                                            pm.Value = obj;
                                            break;
                                        case "@chvdepartment":
                                            pm.Value = dept; //这里可能就使用 参数传进来的部门。
                                            break;
                                        case "@issl":
                                            pm.Value = 1;
                                            break;
                                        case "@chvisservice":
                                        case "@leadertypeid":
                                            pm.Value = "";
                                            break;
                                        case "@employeeobjectstyle":
                                            pm.Value = "Employee";
                                            break;
                                        default:
                                            pm.Value = DBNull.Value;
                                            break;

                                    }
                                    if (pm.Value == null)
                                    {
                                        pm.Value = DBNull.Value;
                                    }
                                }
                            }
                            
                            crmUpdateCommand = db.GetSqlStringCommand(@"update CRM_Employee set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Gender] = @chvGender,
	                                                                        [Birthday] = @dtmBirthday,
	                                                                        [Duty] = @chvDuty,
	                                                                        [Telephone] = @chvTelephone,
	                                                                        [MobilePhone] = @chvMobilePhone,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription
                                                                            where TypeID=@Typeid");
                            db.AddInParameter(crmUpdateCommand, "@chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@chvName", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@chvGender", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@dtmBirthday", DbType.DateTime);
                            db.AddInParameter(crmUpdateCommand, "@chvDuty", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@chvTelephone", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@chvMobilePhone", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@chvEmail", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@chvDescription", DbType.AnsiString);
                            db.AddInParameter(crmUpdateCommand, "@Typeid", DbType.AnsiString);
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                db.SetParameterValue(crmCheckCommand, "@Name", row["FullName"]);
                                obj = db.ExecuteScalar(crmCheckCommand);

                                try
                                {
                                    if (obj == null)
                                    {
                                        db.SetParameterValue(crmAddDept, "@chvSerialNumber", row["UserCode"].ToString());
                                        db.SetParameterValue(crmAddDept, "@chvName", row["FullName"].ToString());
                                        // An A8 sex of true becomes "Male" and anything else
                                        // "Female", the same strings the CRM-to-A8 path tests with
                                        // "male".
                                        db.SetParameterValue(crmAddDept, "@chvGender", Utility.ConvertToBool(row["sex"]) == true ? "Male" : "Female");
                                        // Reverse birthday mapping: 2050-01-01 or an unparsable
                                        // value becomes 1900-01-01. Example: an A8 birthday of
                                        // 2050-01-01 set by the other direction comes back to CRM
                                        // as 1900-01-01.
                                        if (DateTime.TryParse(Utility.ConvertToStr(row["Birthday"]), out d))
                                        {
                                            if (d == new DateTime(2050, 1, 1))
                                            {
                                                d = new DateTime(1900, 1, 1);
                                            }
                                        }
                                        else
                                        {
                                            d = new DateTime(1900, 1, 1);
                                        }
                                        // The CRM insert gets a DateTime value, not a string, so
                                        // no culture formatting is involved here.
                                        db.SetParameterValue(crmAddDept, "@dtmBirthday", d);
                                        db.SetParameterValue(crmAddDept, "@chvDuty", Utility.ConvertToStr(row["Job"]));
                                        db.SetParameterValue(crmAddDept, "@chvTelephone", Utility.ConvertToStr(row["Tel"]));
                                        db.SetParameterValue(crmAddDept, "@chvMobilePhone", Utility.ConvertToStr(row["Mob"]));
                                        db.SetParameterValue(crmAddDept, "@chvEmail", Utility.ConvertToStr(row["Mail"]));
                                        db.SetParameterValue(crmAddDept, "@chvDescription", Utility.ConvertToStr(row["Comment"]));

                                        db.ExecuteNonQuery(crmAddDept);
                                        result = Convert.ToInt32(erpdb.GetParameterValue(crmAddDept, "@RETURN_VALUE"));
                                        // -101 is reported as a duplicate code. Other non-zero
                                        // return codes are reported with the code.
                                        if (result == -101)
                                        {
                                            sb.AppendLine(string.Format("【{0}】编号重复", row["FullName"].ToString()));
                                        }
                                        else if (result != 0)
                                        {
                                            sb.AppendLine(string.Format("【{0}】添加错误，错误代码【{1}】", row["FullName"].ToString(), result));
                                        }
                                    }
                                    else
                                    {
                                        db.SetParameterValue(crmUpdateCommand, "@chvSerialNumber", row["UserCode"].ToString());
                                        db.SetParameterValue(crmUpdateCommand, "@chvName", row["FullName"].ToString());
                                        db.SetParameterValue(crmUpdateCommand, "@chvGender", Utility.ConvertToBool(row["sex"]) == true ? "Male" : "Female");
                                        // Unlike the insert, the update passes the A8 birthday
                                        // unmapped, so an A8 value of 2050-01-01 is written to CRM
                                        // as is.
                                        db.SetParameterValue(crmUpdateCommand, "@dtmBirthday", row["Birthday"]);
                                        db.SetParameterValue(crmUpdateCommand, "@chvDuty", Utility.ConvertToStr(row["Job"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvTelephone", Utility.ConvertToStr(row["Tel"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvMobilePhone", Utility.ConvertToStr(row["Mob"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvEmail", Utility.ConvertToStr(row["Mail"]));
                                        db.SetParameterValue(crmUpdateCommand, "@chvDescription", Utility.ConvertToStr(row["Comment"]));

                                        // The update is keyed on the CRM typeid found by name and
                                        // also sets ModifyDate, so the employee becomes eligible
                                        // again for the next CRM-to-A8 run.
                                        db.SetParameterValue(crmUpdateCommand, "@Typeid", obj);

                                        db.ExecuteNonQuery(crmUpdateCommand);
                                    }
                                }
                                catch (Exception e)
                                {
                                    sb.AppendLine(string.Format("从A8到CRM同步职员【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), e.Message));
                                }
                            }
                            break;
                            #endregion
                    }
                    break;
                case "department":
                    shemaDesc = "部门";
                    switch (direction)
                    {
                        case 0:
                            #region 从CLM到a8 [部门]
                            //ckeck is if exists procedure
                            if (erpdb.ExecuteDataSet(CommandType.Text, "select * from dbo.sysobjects where id = object_id(N'[dbo].[Gp_InsertDForCrm]') and OBJECTPROPERTY(id, N'IsProcedure') = 1").Tables[0].Rows.Count == 0)
                            {
                                // The procedure refuses a parent already used in billing, order,
                                // lending or invoice indexes, gets a new id from Gp_createId, and
                                // rejects duplicate user codes or full names among both deleted
                                // and undeleted departments with -303. It then inserts the row at
                                // the parent's level plus one and raises the parent's child
                                // counters, inside one transaction.
                                string insertDepartProc = @"
                                            CREATE PROCEDURE Gp_InsertDForCrm
                                            (
	                                            @Parid   [varchar](25),
	                                            @DbName         [varchar](30),
	                                            @UserCode  [varchar](100),
	                                            @FullName  [varchar](100),
	                                            @SimpleName [varchar](100),
	                                            @Comment  [varchar](100),
	                                            @LinkMan varchar(50),
	                                            @Tel varchar(50),
	                                            @Fax varchar(50),
	                                            @PyCode varchar(200),
	                                            @Typeid	varchar(25) out
                                            )

                                            AS
                                            begin
                                            SET NOCOUNT ON
                                            declare @nReturntype int,@EtypeId_1 [varchar](25),@nSoncount int,@nSonnum int,@leveal smallint
 

                                            set @Typeid=''

                                            -- 判断经营
                                            if exists (select DTypeID from Billindex where DTypeID=@parid ) or exists (Select typeid From Employee where DtypeID=@parid) 
                                            begin
	                                            --print '['+@FullName+']分支机构已经经营过，不能分类'
	                                            return -301
                                            end 
                                            if exists (select DTypeID from OrderIndex where DTypeID=@parid )
                                            begin
	                                            -- print '订单用过'
	                                            return -501
                                            end
                                            if exists (select DTypeID from LendIndex where DTypeID=@parid )
                                            begin
	                                            -- print '借欠用过'
	                                            return -502
                                            end
                                            if exists (select DTypeID from FapiaoBillIndex where DTypeID=@parid )
                                            begin
	                                            -- print '借欠用过'
	                                            return -511
                                            end

                                            -- 获得新的ID号
                                            exec @nReturntype=Gp_createId @ParId,@dbname,@EtypeId_1 out,@nSonnum out,@nSoncount out
                                            if @nReturntype=-1 return -1
                                            if @nReturntype=-2 return -2
                                            -- 判断重复的ID,UserCode

                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@usercode and deleted<>1) or (fullname=@fullname and deleted<>1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'

	                                            return -303
                                            end
                                            -- 判断重复的ID,UserCode
                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@fullname and deleted<>1) or (fullname=@usercode and deleted<>1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'
	                                            return -303
                                            end

                                            -- 判断重复的ID,UserCode
                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@usercode and deleted=1) or (fullname=@fullname and deleted=1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'
	                                            return -303
                                            end
                                            -- 判断重复的ID,UserCode
                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@fullname and deleted=1) or (fullname=@usercode and deleted=1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'
	                                            return -303
                                            end

                                            /*
                                            -- 判断分支机构的最大使用数量
                                            declare @nCount int
                                            select @nCount=Count(*) from DepartMent 
                                            where sonnum = 0 
                                             and deleted=0
                                            if @nCount > 10
                                            begin
                                            -- print '分支机构数量大于10'
                                             return -99
                                            end
                                            */

                                            DECLARE @returnPym varchar(1000)
                                            EXEC @returnPym = fun_getPy @FullName

                                            IF @PyCode <>'' 
                                            SET @returnPym=@PyCode

                                            set @Typeid=@EtypeId_1

                                            begin tran insertproc
                                            select @leveal=leveal from DepartMent where typeid=@Parid
                                            select @leveal=@leveal+1
                                            INSERT INTO [DepartMent] 
                                              ( [typeId],
                                              [Parid],
                                              [leveal],
                                              [soncount],
                                              [sonnum],
                                              [FullName],
                                              [Name], 
                                              [UserCode],
                                              [Comment],
                                              [LinkMan],
                                              [Tel],
                                              [Fax],
                                              [PyCode]
                                             )  
                                            VALUES 
                                             ( @EtypeId_1,
                                              @Parid,
                                              @leveal,
                                              0,
                                              0,
                                              @FullName,
                                              @simplename,
                                              @UserCode,
                                              @Comment,
                                              @LinkMan ,
                                              @Tel ,
                                              @Fax,
                                              @returnPym
                                             )

                                             --修改XiWa的XiWaMaxNumber
                                            DECLARE @XiWaMaxNumber numeric(18,0)
                                            SELECT @XiWaMaxNumber = Max(XiWaMaxNumber)+1 FROM Department
                                            UPDATE Department SET XiWaMaxNumber = @XiWaMaxNumber WHERE TypeId = @EtypeId_1

                                            if @@rowcount=0 
                                            begin
                                             rollback tran insertproc 
                                             return -1
                                            end else 
                                            begin
                                             update [DepartMent]
                                             set sonnum=@nSonnum+1,soncount=@nSoncount+1
                                             where typeid=@Parid
                                            end
 
                                            commit tran insertproc
                                            end

                                            --if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[Gp_InsertDForCrm]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)
	                                            --drop procedure [dbo].[Gp_InsertDForCrm]
                                    ";
                                DbCommand defCmd = erpdb.GetSqlStringCommand(insertDepartProc);
                                // Running the script creates the procedure once; later runs find
                                // it through the sysobjects test and skip this step.
                                erpdb.ExecuteNonQuery(defCmd);
                            }

                            // Reads the CRM node crmTypeId and all departments under it by TypeID
                            // prefix, leaving out the root '000'. Example: crmTypeId "001" gives
                            // "001%", which covers 001, 001001 and so on.
                            crmCheckDepartCommand = db.GetSqlStringCommand("select TypeID,Name,ParentID from CRM_Department where TypeID<>'000' and TypeID like @Typeid order by typeid");
                            db.AddInParameter(crmCheckDepartCommand, "@Typeid", DbType.AnsiString, crmTypeId + "%");

                            ds = db.ExecuteDataSet(crmCheckDepartCommand);

                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有部门数据需要同步！";
                                errCode = 0;
                                return;
                            }

                            // The A8 parent department erpTypeId must exist and not be deleted
                            // before anything is inserted under it.
                            cmd = erpdb.GetSqlStringCommand("select 1 from department where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(cmd, "typeId", DbType.AnsiString, erpTypeId);
                            retds = erpdb.ExecuteDataSet(cmd);

                            if (retds == null || retds.Tables.Count == 0 || retds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8部门节点不存在！";
                                errCode = -1;
                                return;
                            }

                            // Starts the walk with crmTypeId as the CRM parent and erpTypeId as
                            // the A8 parent, so the CRM node's children are placed under the
                            // chosen A8 node; the CRM node itself is not copied.
                            CrmToA8DeptSync(ds, crmTypeId, erpTypeId, sb);

                            break;
                        #endregion

                        case 1:
                            #region 从a8到CLM [部门]
                            // "00000" reads every ERP department not marked deleted. Any other value limits the rows
                            // to that prefix, and the recursion starts from rows whose ParID
                            // equals erpTypeId.
                            if (erpTypeId != "00000")
                            {
                                // The prefix limits the rows read, and the walk itself starts at
                                // the direct children of erpTypeId.
                                cmd = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where Typeid like @Typeid and deleted=0");
                                erpdb.AddInParameter(cmd, "@typeId", DbType.AnsiString, erpTypeId + "%");
                            }
                            else
                            {
                                cmd = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where deleted=0");
                            }
                            ds = erpdb.ExecuteDataSet(cmd);

                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定A8节点下没有数据！";
                                errCode = 0;
                                return;
                            }

                            // The A8 node erpTypeId is the source parent and crmTypeId the CRM
                            // parent its children are placed under.
                            A8ToCrmDeptSync(ds, erpTypeId, crmTypeId, sb);
                            break;
                        #endregion
                    }
                    break;
                default:
                    // Unsupported kinds set a message without {0}, so the final Format leaves it
                    // unchanged; errCode stays 0.
                    errMsg = "不支持该类型数据同步";
                    break;
            }
            // Any logged row error turns the run into a failure: errMsg is replaced by a header
            // plus all logged lines, and errCode becomes -1.
            if (sb.Length > 0)
            {
                if (direction == 0)//"CRM ==> ERP"
                {
                    // Braces in the logged lines, which can come from names or exception messages,
                    // are doubled so that the string.Format below keeps them as text instead of
                    // treating them as placeholders. Example: "x {y}" becomes "x {{y}}" and is
                    // formatted back to "x {y}".
                    errMsg = "从CRM到A8同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    errMsg = "从A8到CRM同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                errCode = -1;
            }

            // Fills {0} with the object label; every early return above skips this, so its message
            // is used as set.
            errMsg = string.Format(errMsg,shemaDesc);
        }

        #endregion

        /// <summary>
        /// ERP系统版本验证
        /// </summary>
        /// <param name="errMsg">返回的错误消息</param>
        /// <returns>是否是正确的版本</returns>
        public bool ProductVerIsOK(out string errMsg)
        {
            // errMsg is always reassigned before returning true, so callers can show it as the
            // version text.
            errMsg = "";
            bool doNext = true;

            // Two table names are tried in turn, first SYS_Data and then SYSData; the one found
            // decides which version query runs.
            string sysDataTableName = "SYS_Data";
            // A scalar of null means no user table of that name exists in this database.
            object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + sysDataTableName + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (obj == null)
            {
                errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                doNext = false;
            }

            // Only when SYS_Data is missing is SYSData tried. If neither exists, the connection is
            // rejected.
            if (!doNext)
            {
                sysDataTableName = "SYSData";
                obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + sysDataTableName + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }

            }

            // The version queries can fail on a database whose table shape differs; the catch
            // turns such failures into errMsg and false.
            try
            {
                //this one contrast to the legacy A8
                if (sysDataTableName == "SYS_Data")
                {
                    // With SYS_Data the version is read from the row whose SubNo is 0.
                    obj = erpdb.ExecuteScalar(CommandType.Text, "SELECT SubValue FROM " + sysDataTableName + " WHERE SubNo=0");
                }
                else if (sysDataTableName == "SYSData")
                {
                    // With SYSData the version is read from the row whose subname is 'Version'.
                    obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from " + sysDataTableName + " where subname='Version'");

                }
                // A present table without the version row is treated as a wrong database.
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }

                // On success errMsg carries the version text read from the table.
                errMsg = "当前程序版本号为：" + obj.ToString();
                return true;
            }
            catch (Exception e)
            {
                // Any exception from the version query becomes a message and false; the exception
                // is not rethrown.
                errMsg = "发生错误：" + e.Message;
                return false;
            }

        }

    }
}
