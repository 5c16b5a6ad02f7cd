/*
 * Synchronizes departments, customers and commodities between a CRM SQL Server database and an A8
 * ERP database, in either direction, through the public Synchronization method. The A8 class holds
 * one Enterprise Library Database for each side, created in the constructor, and each branch
 * builds its own commands on them. A branch reads the source rows and matches each one against the
 * target by name (commodities also by user code). It then inserts through a stored procedure or
 * updates the match. Failures are collected row by row in a StringBuilder instead of stopping the
 * run. Departments are copied as a tree by two recursive helpers that create a parent before
 * descending into its children, and ProductVerIsOK probes the A8 database for a system table and
 * reports its version value.
 */
using System;
using System.Data;
using System.Text;
using System.Data.Common;

using ZalvoLio.Frame.DataSync;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// A8数据同步
    /// </summary>
    public class A8 : IDataSync
    {
        /// <summary>
        /// CRM-side database, built from the first constructor argument. Every CRM_ table and CRM
        /// stored procedure in this class is reached through it.
        /// </summary>
        Database db;
        /// <summary>
        /// A8-side database, built from the second argument. The btype, ptype and department tables
        /// and the Gp_ procedures are reached through it. Both fields are set once in the
        /// constructor and shared by every method, so one A8 instance always works against the same
        /// pair of databases.
        /// </summary>
        Database erpdb;

        /// <summary>
        /// 构造函数，用于数据库连接
        /// </summary>
        /// <param name="crmconstr"></param>
        /// <param name="erpconstr"></param>
        public A8(string crmconstr,string erpconstr)
        {
            // Both sides are SqlDatabase, so both strings must be SQL Server connection strings.
            // Nothing is opened here; a connection is only made when a command executes.
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
        }

        #region 部门同步
        /// <summary>
        /// 从CRM到A8的部门同步(递归)
        /// </summary>
        /// <param name="ds">CRM源数据</param>
        /// <param name="sourceParent">当前数据的父节点编号</param>
        /// <param name="destParent">A8父节点的编号</param>
        /// <param name="errs"></param>
        private void CrmToV3DeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            Object obj;
            int returnCmd;
            string newTypeid;
            // Picks the CRM departments whose ParentID equals sourceParent, which are the children
            // of the current level. The first call passes the crmTypeId given to Synchronization,
            // so for "001" it picks rows such as "001001" whose ParentID is "001". An empty result
            // ends this branch of the recursion.
            DataRow[] drs = ds.Tables[0].Select(String.Format("ParentID='{0}'", sourceParent));
            if (drs.Length == 0)
                return;

            // An existing A8 department is matched by full name under this level's A8 parent. A
            // CRM department whose name already exists there is not inserted again, and its
            // children attach under the existing node.
            DbCommand erpCms = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            // @Fullname is declared without a value and filled for each row in the loop. @Parid is
            // fixed to destParent, so the lookup only sees departments directly under the A8 node
            // this call is filling.
            erpdb.AddInParameter(erpCms, "@Fullname", DbType.AnsiString);
            erpdb.AddInParameter(erpCms, "@Parid", DbType.AnsiString, destParent);


            // 初始化Dept插入命令
            DbCommand erpPcs = erpdb.GetStoredProcCommand("Gp_InsertDForCrm");
            // Parameters are declared by hand, so their names must match Gp_InsertDForCrm as
            // Synchronization creates it. ReturnValue carries the procedure's RETURN code: 0 on
            // success, -301, -501, -502 or -511 when the A8 parent already has records, -303 on a
            // duplicate, and -1 or -2 passed up from Gp_createId.
            erpdb.AddParameter(erpPcs, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, String.Empty, DataRowVersion.Default, DBNull.Value);
            // Every department inserted at this level goes under destParent. The constant
            // "Department" is handed to the procedure as @DbName, which it passes on to
            // Gp_createId when it obtains the new id.
            erpdb.AddInParameter(erpPcs, "@Parid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(erpPcs, "@DbName", DbType.AnsiString, "Department");
            erpdb.AddInParameter(erpPcs, "@UserCode", DbType.String);
            erpdb.AddInParameter(erpPcs, "@FullName", DbType.AnsiString);
            // SimpleName, Comment, LinkMan, Tel, Fax and PyCode stay empty. With an empty @PyCode
            // the procedure keeps the pinyin code it derived from the full name through fun_getPy.
            erpdb.AddInParameter(erpPcs, "@SimpleName", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpPcs, "@Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpPcs, "@LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpPcs, "@Tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpPcs, "@Fax", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpPcs, "@PyCode", DbType.AnsiString, string.Empty);
            // Output of size 25 that receives the new A8 typeId. The procedure sets it to an empty
            // string first, so it is still empty when the procedure returns early with an error
            // code.
            erpdb.AddOutParameter(erpPcs, "@Typeid", DbType.AnsiString, 25);


            // Each sibling is looked up before anything is inserted, so a rerun reuses departments
            // that were already synced instead of adding them again.
            foreach (DataRow row in drs)
            {
                // DataRow column lookup falls back to a case-insensitive match, so "name" and
                // "Name" read the same CRM column here and below.
                erpdb.SetParameterValue(erpCms, "@Fullname", row["name"]);
                // ExecuteScalar yields null when no A8 department of that name exists under
                // destParent, and that null is the signal to insert. A found TypeID is reused as
                // the parent of this row's children.
                obj = erpdb.ExecuteScalar(erpCms);
                newTypeid = string.Empty;
                try
                {
                    if (obj == null)
                    {
                        // A positive user code is drawn for each insert from the hash of a fresh
                        // Guid, negated when negative, so a hash of -48213 becomes 48213. If it
                        // collides with an existing code, the procedure answers -303 and the row
                        // is reported by the generic branch below.
                        int userCode = Guid.NewGuid().GetHashCode();
                        if (userCode < 0)
                            userCode *= -1;
                        erpdb.SetParameterValue(erpPcs, "UserCode", userCode);
                        erpdb.SetParameterValue(erpPcs, "FullName", row["Name"]);

                        // The return code and the output id are read only after execution. The
                        // same command serves every sibling, so UserCode and FullName are set
                        // again in each pass.
                        erpdb.ExecuteNonQuery(erpPcs);

                        returnCmd = Convert.ToInt32(erpdb.GetParameterValue(erpPcs, "ReturnValue"));
                        newTypeid = erpdb.GetParameterValue(erpPcs, "TypeId").ToString();
                        
                        // These four codes mean the A8 parent is already used in bills, employees,
                        // orders, loans or invoices and cannot be given children. The parent is
                        // the same for every sibling, so break abandons the rest of this level and
                        // their subtrees instead of failing each sibling again.
                        if (returnCmd == -301 || returnCmd == -501 || returnCmd == -511 || returnCmd == -502)
                        {
                            errs.AppendLine(String.Format("【{0}】指定的父节点部门已经使用，无法分类", row["name"].ToString()));
                            break;
                        }
                        else if (returnCmd == 0)
                        { }
                        else
                        {
                            // Any other non-zero code records only the department name and skips
                            // this department and its subtree; later siblings are still synced.
                            errs.AppendLine(String.Format("【{0}】", row["name"].ToString()));
                            continue;
                        }
  
                    }
                    else
                        newTypeid = obj.ToString();
                }
                catch (Exception ex)
                {
                    // An exception is reported for this row only. The loop goes on with the next
                    // sibling; this row's children are skipped.
                    errs.AppendLine(String.Format("从CRM到A8同步部门【{0}】发生try--catch错误：{1}！", row["Name"].ToString(), ex.Message));
                    continue;
                }
                // Recurses only when this CRM row has children. Its CRM TypeId becomes the next
                // source parent and the matched or new A8 id becomes the next destination parent.
                // For example, CRM "001002" mapped to A8 "0000100003" makes the CRM rows with
                // ParentID "001002" go under A8 "0000100003". The recursion is as deep as the CRM
                // tree.
                if (ds.Tables[0].Select(String.Format("ParentID='{0}'", row["Typeid"])).Length != 0)
                    CrmToV3DeptSync(ds, row["TypeId"].ToString(), newTypeid, errs);
            }
        }

        /// <summary>
        /// 从A8到CRM的部门同步(递归)
        /// </summary>
        /// <param name="ds">A8源数据</param>
        /// <param name="sourceParent">当前数据的父节点编号</param>
        /// <param name="destParent">Crm父节点的编号</param>
        /// <param name="errs"></param>
        private void V3ToCrmDeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            Object obj;
            string newTypeid;
            // Selects the A8 departments whose Parid equals sourceParent. The first call passes
            // erpTypeid, so "00000" takes the top-level A8 departments and a specific id takes
            // only its children, then theirs on each recursive call.
            DataRow[] drs = ds.Tables[0].Select(String.Format("ParID='{0}'", sourceParent));

            if (drs.Length == 0)
                return;

            // Matches an existing CRM department by exact name under the current CRM parent. The
            // name is set for each row; the parent is fixed for this level.
            DbCommand cms = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(cms, "@Name", DbType.AnsiString);
            db.AddInParameter(cms, "@parenttypeID", DbType.AnsiString, destParent);


            string CrmProcedure = "spCRM_DepartmentAdd";
            DbCommand pcs = db.GetStoredProcCommand(CrmProcedure);
            // DiscoverParameters asks the server for the parameter list of spCRM_DepartmentAdd, so
            // the command follows the procedure's signature without hand-written declarations. It
            // costs one extra round trip for each recursion level.
            db.DiscoverParameters(pcs);
            foreach (DbParameter p in pcs.Parameters)
            {
                // Every parameter that is not Output, including the return value and any
                // InputOutput ones, starts as DBNull, except @chvParentID, which gets destParent.
                // Names are lower-cased before comparing because discovered names keep the
                // procedure's own casing.
                if (p.Direction != ParameterDirection.Output)
                {
                    string key = p.ParameterName.ToLower();

                    if (key == "@chvparentid")
                    {
                        p.Value = destParent;
                    }
                    else
                        p.Value = DBNull.Value;

                    // Can only be null here when destParent itself is null. The null is replaced
                    // with DBNull so the parameter is sent as SQL NULL.
                    if (p.Value == null)
                        p.Value = DBNull.Value;
                }
            }


            foreach (DataRow row in drs)
            {
                // The A8 FullName serves as the CRM department name, both for this lookup and for
                // the insert below.
                db.SetParameterValue(cms, "@name", row["Fullname"]);
                obj = db.ExecuteScalar(cms);
                newTypeid = string.Empty;
                try
                {
                    if (obj == null)
                    {
                        // Only @chvName changes from row to row. @chvParentID was set once above,
                        // so every insert made in this call lands under destParent.
                        db.SetParameterValue(pcs, "@chvName", row["FullName"]);
                        db.ExecuteNonQuery(pcs);
                        // RETURN_VALUE is 0 when spCRM_DepartmentAdd succeeds. Any other code
                        // records the name and skips this department and its subtree.
                        int returnCmd = Convert.ToInt32(db.GetParameterValue(pcs, "@RETURN_VALUE"));
                        // @chvTypeID is the new CRM department id returned by the procedure. It
                        // becomes destParent for this row's A8 children, so a failed insert must
                        // not recurse; the continue below prevents that.
                        newTypeid = db.GetParameterValue(pcs, "@chvTypeID").ToString();
                        if (returnCmd == 0)
                        { }
                        else
                        {
                            errs.AppendLine(String.Format("【{0}】", row["FullName"].ToString()));
                            continue;
                        }
                    }
                    else
                        newTypeid = obj.ToString();
                }
                catch (Exception ex)
                {
                    errs.AppendLine(String.Format("从A8到CRM同步部门【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), ex.Message));
                    continue;
                }

                // Same recursion rule as the CRM-to-A8 helper, driven by A8 Parid. The A8 TypeId
                // becomes the next source parent and the CRM id the next destination parent.
                if (ds.Tables[0].Select(String.Format("ParID='{0}'", row["Typeid"])).Length != 0)
                    V3ToCrmDeptSync(ds, row["TypeId"].ToString(), newTypeid, errs);
            }

        }

        #endregion

        /// <summary>
        /// 数据同步
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="crmTypeId"></param>
        /// <param name="erpTypeid"></param>
        /// <param name="strObject"></param>
        /// <param name="dept"></param>
        /// <param name="errMsg"></param>
        /// <param name="errCode"></param>
        public void Synchronization(int direction, string crmTypeId, string erpTypeid, string strObject, string dept,out string errMsg, out int errCode,int syncVip=0)
        {
            // errCode stays 0 for success and for the early "nothing to sync" returns. It becomes
            // -1 when the A8 target node is missing or when any row error was collected.
            errCode = 0;    //0为成功，-1为失败
            
            // errMsg starts as a template whose {0} is filled with the object name at the very
            // end. Any direction other than 0 gets the A8-to-CRM wording here.
            if (direction == 0)
                errMsg = "从CRM到A8{0}同步完成";
            else
                errMsg = "从A8到CRM{0}同步完成";
            // An empty dept falls back to "001". It is only used as the CRM department assigned to
            // customers and commodities created in CRM.
            if (string.IsNullOrEmpty(dept))
            {
                dept = "001";
            }

            // err gathers one line per failed row. When it is non-empty at the end, the result
            // becomes a failure report listing those lines.
            StringBuilder err = new StringBuilder();
            string objectName = "";
            string sqlName = "";
            DbCommand myCmd, erpCms;
            DataSet dsCrmInterunit, dsErp;
            object obj;
            // strObject chooses the object and the scope, compared in lower case. "interunit" and
            // "isingle" are customers, "commodity" and "csingle" are commodities, and "department"
            // is departments. A null strObject throws a NullReferenceException from ToLower.
            switch (strObject.ToLower())
            {
                case "interunit":
                case "isingle" :  //客户
                    objectName = "客户";
                    // Only directions 0 and 1 do any work. Any other value leaves errMsg as the
                    // completion template and returns errCode 0.
                    switch (direction)
                    {
                        case 0:
                            if (strObject.ToLower() == "interunit")
                            {
                                // CrmParametersInit builds the CRM customer query for crmTypeId.
                                // This branch passes false and the isingle branch passes true. In
                                // both, an empty result returns with errCode 0 rather than an
                                // error.
                                DbCommand cms = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);

                                dsCrmInterunit = db.ExecuteDataSet(cms);
                                if (dsCrmInterunit == null || dsCrmInterunit.Tables.Count == 0 || dsCrmInterunit.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的客户主分类下没有客户数据需要同步！";
                                    errCode = 0;
                                    return;
                                }

                            }
                            else if (strObject.ToLower() == "isingle")
                            {
                                // 单独传过来了客户ID，需要同步指定客户
                                DbCommand cms = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                                dsCrmInterunit = db.ExecuteDataSet(cms);

                                if (dsCrmInterunit == null || dsCrmInterunit.Tables.Count == 0 || dsCrmInterunit.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有客户数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else
                                throw new Exception("无法确定同步类型。");



                            #region 源数据的查询预定义
                            // Reads at most one contact per customer, taking the highest
                            // DefaultLinkMan value first. That contact's name becomes A8's first
                            // contact.
                            myCmd = db.GetSqlStringCommand("SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, \r\n                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone\r\n                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            db.AddInParameter(myCmd, "@InterunitTypeID", DbType.AnsiString);



                            #endregion
                            // Stamps CRM updateTime only after A8 accepted the insert or update.
                            // Rows that A8 rejected keep their old stamp.
                            DbCommand crmCmd = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(crmCmd, "@TypeID", DbType.AnsiString);

                            // Checks that the target A8 customer node exists and is not deleted
                            // before anything is written. If it is missing, the method returns
                            // errCode -1 without touching any data.
                            erpCms = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(erpCms, "@typeId", DbType.AnsiString, erpTypeid);
                            dsErp = erpdb.ExecuteDataSet(erpCms);
                            if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8客户节点不存在！";
                                errCode = -1;
                                return;
                            }

                            // Looks up A8 customers by exact full name among non-deleted rows. The
                            // whole row is read because the update path copies many of its columns
                            // back.
                            DbCommand erpCms1 = erpdb.GetSqlStringCommand("SELECT * from btype where deleted = 0 and  fullname=@Fullname"); //存储过程需要的参数都存放在这里
                            erpdb.AddInParameter(erpCms1, "@Fullname", DbType.AnsiString);



                            #region
                            // Client flag written on insert. Category sync always uses 1. Single
                            // sync derives it from the A8 target id: "0000100002" starts with
                            // "00001" and gives 1, while "0000200001" gives 2.
                            int isClient = 1;
                            if (strObject.ToLower() == "interunit")
                            {
                                isClient = 1;
                            }
                            else if (strObject.ToLower() == "isingle")
                            {
                                isClient = erpTypeid.StartsWith("00001") ? 1 : 2;
                            }
                            #endregion


                            #region 初始化从CRM到A8的客户同步命令
                            #region 初始化插入命令
                            sqlName = "Gp_InsertB";
                            DbCommand pcsErpAdd = erpdb.GetStoredProcCommand(sqlName);
                            // The parameters of Gp_InsertB are discovered so that every input
                            // exists. The switch below seeds the fixed ones once, and the loop
                            // only overwrites the name, code, contact and bank fields for each
                            // row.
                            erpdb.DiscoverParameters(pcsErpAdd);
                            foreach (DbParameter p in pcsErpAdd.Parameters)
                            {
                                if (p.Direction != ParameterDirection.Output)
                                {
                                    // Fixed defaults for a new A8 customer: parent erpTypeid and
                                    // table btype; zero balances, limits and prices; 9999 for both
                                    // time limits; true for both contact sexes; a fixed contact
                                    // birthday; and the current time as creation date. Any
                                    // parameter not listed is sent as NULL.
                                    switch (p.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            p.Value = erpTypeid;
                                            break;
                                        case "@dbname":
                                            p.Value = "btype";
                                            break;
                                        case "@artotal00":
                                        case "@aptotal00":
                                        case "@arlimit":
                                        case "@price":
                                        case "@buyprice":
                                        case "@valeditprice":
                                        case "@backlimitday":
                                        case "@backpercent":
                                        case "@pricetrackenable":
                                            p.Value = 0;
                                            break;
                                        case "@arlimittime":
                                        case "@paymentltime":
                                            p.Value = 9999;
                                            break;
                                        case "@linksex1":
                                        case "@linksex2":
                                            p.Value = true;
                                            break;
                                        case "@client":
                                            p.Value = isClient;
                                            break;
                                        case "@createdate":
                                            // CreateDate is formatted once, while the command is
                                            // prepared, so every customer inserted in one call
                                            // shares that timestamp.
                                            p.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            break;
                                        case "@linkbirthday1":
                                        case "@linkbirthday2":
                                            p.Value = "1980-01-01 00:00:00";
                                            break;
                                        case "@ifstype":
                                            p.Value = 1;
                                            break;
                                        default:
                                            p.Value = DBNull.Value;
                                            break;
                                    }
                                    // Catches a null assigned through the switch, for example a
                                    // null erpTypeid for @parid, and sends it as SQL NULL instead.
                                    if (p.Value == null)
                                        p.Value = DBNull.Value;
                                }
                            }
                            #endregion

                            #region 初始化更新命令
                            sqlName = "Gp_UpdateB";
                            DbCommand pcsErpModify = erpdb.GetStoredProcCommand(sqlName);
                            // Gp_UpdateB's parameters are discovered too. Apart from the few
                            // constants below, every input is NULL until the loop fills it. That
                            // is why the loop copies nearly every column from the existing A8 row.
                            erpdb.DiscoverParameters(pcsErpModify);
                            foreach (DbParameter p in pcsErpModify.Parameters)
                            {
                                if (p.Direction != ParameterDirection.Output)
                                {
                                    switch (p.ParameterName.ToLower())
                                    {
                                        case "@ifstype":
                                            p.Value = 1;
                                            break;
                                        case "@valeditprice":
                                        case "@backlimitday":
                                        case "@backpercent":
                                        case "@pricetrackenable":
                                        case "@buyprice":
                                            p.Value = 0;
                                            break;
                                        default:
                                            p.Value = DBNull.Value;
                                            break;
                                    }
                                    if (p.Value == null)
                                        p.Value = DBNull.Value;
                                }
                            }
                            #endregion
                            #endregion

                            #region 执行从CRM到A8的客户同步
                            #region
                            // Each CRM customer is handled on its own: contact lookup, A8 lookup
                            // by name, then insert or update. A failure is written to err and the
                            // loop moves on.
                            foreach (DataRow crmRow in dsCrmInterunit.Tables[0].Rows)    //循环每一个客户进行添加或修改
                            {
                                db.SetParameterValue(myCmd, "@InterunitTypeID", crmRow["TypeID"]); //客户id
                                DataSet dscrm1 = db.ExecuteDataSet(myCmd);

                                object LinkMan1;
                                // Without a contact row, LinkMan1 is empty. The update path later
                                // replaces an empty value with the Person from the A8 row.
                                if (dscrm1 != null && dscrm1.Tables.Count != 0 && dscrm1.Tables[0].Rows.Count != 0)
                                {
                                    DataRow dr1 = dscrm1.Tables[0].Rows[0];
                                    // The contact name goes through FunCommon.GetByteString with
                                    // the limit 30, the same limit applied to LinkMan1 on the
                                    // update path.
                                    LinkMan1 = FunCommon.GetByteString(dr1["name"], 30);
                                }
                                else
                                {
                                    LinkMan1 = string.Empty;
                                }

                                #region 根据客户的名称判断A8中有没有这个客户
                                erpdb.SetParameterValue(erpCms1, "@Fullname", crmRow["name"]);

                                DataSet dserp1 = erpdb.ExecuteDataSet(erpCms1);
                                // No A8 row with this full name means the customer is new and goes
                                // to Gp_InsertB. The continue at the end of the block keeps it out
                                // of the update path.
                                if (dserp1.Tables[0].Rows.Count == 0)
                                {
                                    // Name and FullName both come from the CRM name with the limit
                                    // 66, and UserCode is SerialNumber as is. CRM Field3 maps to
                                    // TaxNumber, Field6 to BankName, and Field2 to bankandacount.
                                    erpdb.SetParameterValue(pcsErpAdd, "FullName", FunCommon.GetByteString(crmRow["Name"], 66));
                                    erpdb.SetParameterValue(pcsErpAdd, "Name", FunCommon.GetByteString(crmRow["Name"], 66));
                                    erpdb.SetParameterValue(pcsErpAdd, "UserCode", crmRow["SerialNumber"]);
                                    erpdb.SetParameterValue(pcsErpAdd, "Comment", FunCommon.GetByteString(crmRow["Description"],255));
                                    erpdb.SetParameterValue(pcsErpAdd, "tel1", FunCommon.GetByteString(crmRow["TelePhone"],50));
                                    erpdb.SetParameterValue(pcsErpAdd, "TelAndAddress", FunCommon.GetByteString(crmRow["FullAddress"],66));
                                    erpdb.SetParameterValue(pcsErpAdd, "LinkMan1", LinkMan1);
                                    erpdb.SetParameterValue(pcsErpAdd, "TaxNumber", FunCommon.GetByteString(crmRow["Field3"],20));
                                    erpdb.SetParameterValue(pcsErpAdd, "BankName", FunCommon.GetByteString(crmRow["Field6"], 50));
                                    erpdb.SetParameterValue(pcsErpAdd, "bankandacount", FunCommon.GetByteString(crmRow["Field2"], 66));
                                    // The pinyin code is computed by Utility.GetPYString from the
                                    // already shaped name, so it matches the FullName actually
                                    // stored.
                                    erpdb.SetParameterValue(pcsErpAdd, "PyCode", Utility.GetPYString(FunCommon.GetByteString(crmRow["name"], 66)));

                                    try
                                    {
                                        erpdb.ExecuteNonQuery(pcsErpAdd);
                                        // A positive return value from Gp_InsertB is treated as
                                        // failure. Zero or negative counts as success and stamps
                                        // updateTime in CRM.
                                        int returnCmd = Convert.ToInt32(erpdb.GetParameterValue(pcsErpAdd, "@RETURN_VALUE"));
                                        if (returnCmd > 0)
                                        {
                                            err.AppendLine(string.Format("【{0}】添加失败。", crmRow["name"]));
                                        }
                                        else
                                        {
                                            db.SetParameterValue(crmCmd, "TypeID", crmRow["TypeID"]);
                                            db.ExecuteNonQuery(crmCmd);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        err.AppendLine(String.Format("从CRM到A8同步客户【{0}】发生try--catch错误：{1}！", crmRow["name"].ToString(), ex.Message));
                                    }
                                    // Reached whether the insert succeeded, failed or threw, so a
                                    // new customer never also goes through the update in the same
                                    // pass.
                                    continue;
                                }
                                // When several A8 customers share the name, the first row returned
                                // is the one updated.
                                DataRow myRow = dserp1.Tables[0].Rows[0];
                                #endregion

                                #region 解决crm的客户如果联系人名称为null，则更新A8的客户则会把A8的主联系人的名称变成null
                                // Keeps A8's primary contact when CRM supplies none, so the update
                                // does not overwrite it with an empty name.
                                if (LinkMan1.ToString().Length == 0)
                                {
                                    LinkMan1 = myRow["Person"];
                                }
                                #endregion

                                // These fields come from CRM: name, user code, comment, phone,
                                // address, contact, tax number and bank data, each passed through
                                // FunCommon.GetByteString with its own limit.
                                erpdb.SetParameterValue(pcsErpModify, "TypeID", myRow["TypeID"]);
                                erpdb.SetParameterValue(pcsErpModify, "fullname", FunCommon.GetByteString(crmRow["Name"],66));
                                erpdb.SetParameterValue(pcsErpModify, "usercode", FunCommon.GetByteString(crmRow["SerialNumber"],30));
                                erpdb.SetParameterValue(pcsErpModify, "comment", FunCommon.GetByteString(crmRow["Description"], 255));
                                erpdb.SetParameterValue(pcsErpModify, "tel1", FunCommon.GetByteString(crmRow["TelePhone"], 50));
                                erpdb.SetParameterValue(pcsErpModify, "TelAndAddress", FunCommon.GetByteString(crmRow["FullAddress"], 66));
                                erpdb.SetParameterValue(pcsErpModify, "LinkMan1", FunCommon.GetByteString(LinkMan1,30));
                                erpdb.SetParameterValue(pcsErpModify, "TaxNumber", FunCommon.GetByteString(crmRow["Field3"], 20));
                                erpdb.SetParameterValue(pcsErpModify, "BankName", FunCommon.GetByteString(crmRow["Field6"], 50));
                                erpdb.SetParameterValue(pcsErpModify, "bankandacount", FunCommon.GetByteString(crmRow["Field2"], 66));

                                // The remaining parameters are copied from the current A8 row.
                                // Gp_UpdateB then writes back the values it already holds instead
                                // of the NULL defaults set when the command was prepared.
                                erpdb.SetParameterValue(pcsErpModify, "Name", myRow["name"]);
                                erpdb.SetParameterValue(pcsErpModify, "Area", myRow["Area"]);
                                erpdb.SetParameterValue(pcsErpModify, "PostCode", myRow["PostCode"]);
                                erpdb.SetParameterValue(pcsErpModify, "Person", myRow["Person"]);
                                erpdb.SetParameterValue(pcsErpModify, "ARTotal00", myRow["ARTotal00"]);
                                erpdb.SetParameterValue(pcsErpModify, "APTotal00", myRow["APTotal00"]);
                                erpdb.SetParameterValue(pcsErpModify, "Client", myRow["Client"]);
                                erpdb.SetParameterValue(pcsErpModify, "ARLimit", myRow["ARLimit"]);
                                erpdb.SetParameterValue(pcsErpModify, "ARLimitTime", myRow["ARLimitTime"]);
                                erpdb.SetParameterValue(pcsErpModify, "PaymentLTime", myRow["PaymentLTime"]);
                                erpdb.SetParameterValue(pcsErpModify, "Tel2", myRow["Tel2"]);
                                erpdb.SetParameterValue(pcsErpModify, "Tel3", myRow["Tel3"]);
                                erpdb.SetParameterValue(pcsErpModify, "WWW", (myRow["WWW"]));
                                erpdb.SetParameterValue(pcsErpModify, "Email", myRow["Email"]);
                                erpdb.SetParameterValue(pcsErpModify, "Fax", myRow["Fax"]);
                                erpdb.SetParameterValue(pcsErpModify, "Bank", myRow["Bank"]);
                                erpdb.SetParameterValue(pcsErpModify, "BankName", FunCommon.GetByteString(crmRow["Field6"], 50));
                                erpdb.SetParameterValue(pcsErpModify, "LinkSex1", myRow["LinkSex1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkBirthDay1", myRow["LinkBirthDay1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkJob1", myRow["LinkJob1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkCall1", myRow["LinkCall1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkTel1", myRow["LinkTel1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkMobile1", myRow["LinkMobile1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkEMail1", myRow["LinkEMail1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkPost1", myRow["LinkPost1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkAddress1", myRow["LinkAddress1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkComment1", myRow["LinkComment1"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkMan2", myRow["LinkMan2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkSex2", myRow["LinkSex2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkBirthDay2", myRow["LinkBirthDay2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkJob2", myRow["LinkJob2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkCall2", myRow["LinkCall2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkTel2", myRow["LinkTel2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkMobile2", myRow["LinkMobile2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkEMail2", myRow["LinkEMail2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkPost2", myRow["LinkPost2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkAddress2", myRow["LinkAddress2"]);
                                erpdb.SetParameterValue(pcsErpModify, "LinkComment2", myRow["LinkComment2"]);
                                erpdb.SetParameterValue(pcsErpModify, "CreateDate", myRow["CreateDate"]);
                                erpdb.SetParameterValue(pcsErpModify, "SaleZeKou", myRow["SaleZeKou"]);
                                erpdb.SetParameterValue(pcsErpModify, "BuyZeKou", myRow["BuyZeKou"]);
                                erpdb.SetParameterValue(pcsErpModify, "PyCode", myRow["PyCode"]);
                                erpdb.SetParameterValue(pcsErpModify, "Price", myRow["Price"]);
                                erpdb.SetParameterValue(pcsErpModify, "AreaTypeID", myRow["AreaTypeID"]);

                                try
                                {
                                    erpdb.ExecuteNonQuery(pcsErpModify);
                                    // Same rule as for the insert: a positive return marks the row
                                    // as failed; otherwise CRM updateTime is stamped.
                                    int returnCmd = Convert.ToInt32(erpdb.GetParameterValue(pcsErpModify, "@RETURN_VALUE"));
                                    if (returnCmd > 0)
                                    {
                                        err.AppendLine(string.Format("【{0}】修改失败。", crmRow["name"]));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(crmCmd, "TypeID", crmRow["TypeID"]);
                                        db.ExecuteNonQuery(crmCmd);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(String.Format("从CRM到A8同步客户【{0}】发生try--catch错误：{1}！", crmRow["name"].ToString(), ex.Message));
                                }

                            }
                            #endregion

                            #region 去除null值
                            // The text is executed through erpdb below, so it runs against A8. If
                            // btype has a denominatedid column, empty or NULL values there are set
                            // to the row's own typeId. It runs once after the loop, whatever
                            // happened to individual rows.
                            DbCommand cms0 = db.GetSqlStringCommand(@"
                                                                        IF EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[btype]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 AND name = 'denominatedid' ) 
                                                                        BEGIN
	                                                                        update btype set denominatedid=typeId where denominatedid='' OR denominatedid IS NULL
                                                                        END
                                                                    ");
                            erpdb.ExecuteNonQuery(cms0);
                            #endregion
                            #endregion

                            break;
                        case 1:
                            #region 从A8到CRM的客户同步
                            DbCommand erpCms3;
                            // Selects non-deleted A8 customers whose TypeID starts with the given
                            // id and whose sonnum and soncount are 0, so only leaf customers are
                            // taken and category nodes are left out.
                            erpCms3 = erpdb.GetSqlStringCommand("Select * from btype where deleted=0 and  TypeID like @Typeid and sonnum=0 and soncount=0");
                            // Appending % turns the filter into a prefix match: "00001" becomes
                            // "00001%", covering that node and everything below it.
                            erpTypeid = erpTypeid + "%";
                            erpdb.AddInParameter(erpCms3, "@typeId", DbType.AnsiString, erpTypeid);
                            dsErp = erpdb.ExecuteDataSet(erpCms3);
                            if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定A8节点下没有数据！";
                                errCode = 0;
                                return;
                            }

                            // The target CRM customer category must exist in CRM_InterunitStyle.
                            // Otherwise the method returns errCode 0 and changes nothing.
                            DbCommand crmCheckCmd = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                            db.AddInParameter(crmCheckCmd, "TypeID", DbType.AnsiString, crmTypeId);
                            if (db.ExecuteScalar(crmCheckCmd) == null)
                            {
                                errMsg = "指定的crm主分类不存在！";
                                errCode = 0;
                                return;
                            }
                            object LinkClass;
                            // Every contact created in CRM gets the first contact classification
                            // by SortOrder. When the table is empty, LinkClass is null and is
                            // passed on as it is.
                            LinkClass = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");

                            // CRM customers are matched by name alone, across all categories. A
                            // customer with the same name anywhere is updated rather than created
                            // again under crmTypeId.
                            DbCommand CrmcmdcommodityName = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                            db.AddInParameter(CrmcmdcommodityName, "@Name", DbType.AnsiString);

                            //crmLinkMan
                            DbCommand crmLinkMan = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                            db.AddInParameter(crmLinkMan, "@InterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(crmLinkMan, "@name", DbType.AnsiString);

                            #region 初始化客户的插入和更新命令
                            // Commands come from CrmParametersInit. The customer insert is given
                            // dept and crmTypeId, the contact insert is given LinkClass, and the
                            // modify command is given only the database.
                            DbCommand pcsCrm = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                            DbCommand pcsLinkManCrm = CrmParametersInit.CrmLinkManAddInit(db, LinkClass);
                            DbCommand pcsCrm1 = CrmParametersInit.CrmInterunitModifyInit(db);
                            #endregion

                            foreach (DataRow row in dsErp.Tables[0].Rows)
                            {
                                #region 更新或新增
                                db.SetParameterValue(CrmcmdcommodityName, "Name", row["FullName"]);
                                obj = db.ExecuteScalar(CrmcmdcommodityName);
                                try
                                {
                                    if (obj == null)    //Crm中没有的客户
                                    {
                                        // New CRM customer mapping: UserCode to SerialNumber,
                                        // FullName to Name, Tel1 to Telephone, Comment to
                                        // Description, and telandAddress, bankandAcount, TaxNumber
                                        // and Bankname to Field1, Field2, Field3 and Field6.
                                        // Utility.ConvertToStr is applied to every value.
                                        db.SetParameterValue(pcsCrm, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"])); // UserCode 
                                        db.SetParameterValue(pcsCrm, "chvName", Utility.ConvertToStr(row["FullName"])); //FullName
                                        db.SetParameterValue(pcsCrm, "chvTelephone", Utility.ConvertToStr(row["Tel1"])); //tel1
                                        db.SetParameterValue(pcsCrm, "chvDescription", Utility.ConvertToStr(row["Comment"])); //comment
                                        db.SetParameterValue(pcsCrm, "chvField1", Utility.ConvertToStr(row["telandAddress"])); //telandaddress
                                        db.SetParameterValue(pcsCrm, "chvField2", Utility.ConvertToStr(row["bankandAcount"])); //bankandaccount
                                        db.SetParameterValue(pcsCrm, "chvField3", Utility.ConvertToStr(row["TaxNumber"])); // TaxNumber
                                        db.SetParameterValue(pcsCrm, "chvField6", Utility.ConvertToStr(row["Bankname"])); // Bankname
                                        db.ExecuteNonQuery(pcsCrm);
                                        // chvTypeID is the new CRM customer id. It is kept in obj
                                        // so the contact below can be attached to it.
                                        obj = db.GetParameterValue(pcsCrm, "chvTypeID");
                                        int returnCmd = Convert.ToInt32(erpdb.GetParameterValue(pcsCrm, "RETURN_VALUE"));
                                        // -101 is reported as an existing customer, -102 as a
                                        // duplicate serial number, and any other non-zero code as
                                        // unknown. No contact is added when the insert failed.
                                        if (returnCmd != 0)
                                        {
                                            if (returnCmd == -101)
                                            {
                                                err.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(row["FullName"])));
                                            }
                                            else if (returnCmd == -102)
                                            {
                                                err.AppendLine(string.Format("从A8到CRM同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(row["FullName"])));
                                            }
                                            else
                                            {
                                                err.AppendLine(String.Format("从A8到CRM同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                            }
                                        }
                                        else
                                        {
                                            // A contact is created only when A8 has a non-empty
                                            // Linkman1.
                                            if (Utility.ConvertToStr(row["Linkman1"]).Length > 0) //增加联系人
                                            {
                                                db.SetParameterValue(pcsLinkManCrm, "chvInterunitTypeID", obj);
                                                db.SetParameterValue(pcsLinkManCrm, "chvName", Utility.ConvertToStr(row["Linkman1"]));
                                                db.ExecuteNonQuery(pcsLinkManCrm);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        db.SetParameterValue(pcsCrm1, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"])); // UserCode 
                                        db.SetParameterValue(pcsCrm1, "chvName", Utility.ConvertToStr(row["FullName"])); //FullName
                                        db.SetParameterValue(pcsCrm1, "chvTelephone", Utility.ConvertToStr(row["Tel1"])); //tel1
                                        db.SetParameterValue(pcsCrm1, "chvDescription", Utility.ConvertToStr(row["Comment"])); //comment
                                        db.SetParameterValue(pcsCrm1, "chvField1", Utility.ConvertToStr(row["telandAddress"])); //telandaddress
                                        db.SetParameterValue(pcsCrm1, "chvField2", Utility.ConvertToStr(row["bankAndAcount"])); //bankandaccount
                                        db.SetParameterValue(pcsCrm1, "chvField3", Utility.ConvertToStr(row["TaxNumber"])); // TaxNumber
                                        db.SetParameterValue(pcsCrm1, "chvField6", Utility.ConvertToStr(row["Bankname"])); // Bankname
                                        // obj is the CRM typeid found by the name lookup and
                                        // identifies the customer to modify. The modify call is
                                        // not checked beyond the exception handler.
                                        db.SetParameterValue(pcsCrm1, "Typeid", obj);
                                        db.ExecuteNonQuery(pcsCrm1);
                                        if (Utility.ConvertToStr(row["Linkman1"]).Length > 0)
                                        {
                                            #region 联系人
                                            db.SetParameterValue(crmLinkMan, "InterunitTypeID", obj);
                                            db.SetParameterValue(crmLinkMan, "name", row["Linkman1"]);
                                            // A contact is added on update only when the customer
                                            // has no contact of exactly that name, so repeated
                                            // runs do not add duplicates.
                                            if (db.ExecuteScalar(crmLinkMan) == null)
                                            {

                                                db.SetParameterValue(pcsLinkManCrm, "chvInterunitTypeID", obj);
                                                db.SetParameterValue(pcsLinkManCrm, "chvName", Utility.ConvertToStr(row["Linkman1"]));
                                                db.ExecuteNonQuery(pcsLinkManCrm);
                                            }
                                            #endregion
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(String.Format("从A8到CRM同步客户【{0}】发生try--catch错误：{1}！", row["FullName"], ex.Message));
                                }
                                #endregion

                            }
                            #endregion

                            break;
                    }
                    break;
                case "commodity":
                case "csingle":    //商品
                    objectName = "商品";

                    switch (direction)
                    {
                        case 0:
                            #region 从CRM到A8的商品同步
                            if (strObject.ToLower() == "commodity")
                            {
                                // Only commodities changed since their last sync are read:
                                // updateTime is NULL (never synced) or earlier than ModifyDate.
                                // This branch takes every commodity whose style is crmTypeId.
                                myCmd = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                db.AddInParameter(myCmd, "@TypeID", DbType.AnsiString, crmTypeId);
                                dsCrmInterunit = db.ExecuteDataSet(myCmd);
                                if (dsCrmInterunit == null || dsCrmInterunit.Tables.Count == 0 || dsCrmInterunit.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有商品数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                            }
                            else if (strObject.ToLower() == "csingle")
                            {
                                // Single mode applies the same changed-rows filter to the one
                                // commodity whose TypeID is crmTypeId, so an unchanged commodity
                                // reports "nothing to sync".
                                myCmd = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where TypeID=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                db.AddInParameter(myCmd, "@TypeID", DbType.AnsiString, crmTypeId);
                                dsCrmInterunit = db.ExecuteDataSet(myCmd);
                                if (dsCrmInterunit == null || dsCrmInterunit.Tables.Count == 0 || dsCrmInterunit.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有商品数据需要同步！";
                                    errCode = 0;
                                    return;
                                }

                            }
                            else
                                throw new Exception("无法确定同步类型。");

                            // Stamping updateTime after a successful write drops the row out of
                            // the changed-rows filter on the next run.
                            DbCommand crmCmd1 = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(crmCmd1, "TypeID", DbType.AnsiString);

                            // The target A8 commodity node must exist and not be deleted.
                            // Otherwise the method returns errCode -1 before any write.
                            erpCms = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(erpCms, "@typeId", DbType.AnsiString, erpTypeid);
                            dsErp = erpdb.ExecuteDataSet(erpCms);
                            if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8商品节点不存在！";
                                errCode = -1;
                                return;
                            }

                            #region 初始化从CRM到A8的商品同步命令
                            // An A8 product is matched by full name, or by user code among
                            // non-deleted rows. The TypeID of the first match decides between
                            // update and insert.
                            DbCommand erpCms1 = erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where Fullname=@Fullname or (usercode=@usercode and deleted<>1)");
                            erpdb.AddInParameter(erpCms1, "Fullname", DbType.AnsiString);
                            erpdb.AddInParameter(erpCms1, "usercode", DbType.AnsiString);

                            #region 初始化插入命令
                            sqlName = "QP_Gp_InsertP";
                            DbCommand pcsERPAdd = erpdb.GetStoredProcCommand(sqlName);
                            erpdb.DiscoverParameters(pcsERPAdd);
                            // QP_Gp_InsertP's parameters are discovered and seeded once: parent
                            // erpTypeid and table ptype; 0 for rates, prices, flags and counters;
                            // 1 for the sort id and every unit id. All others are NULL until the
                            // loop sets them.
                            foreach (DbParameter p in pcsERPAdd.Parameters)
                            {
                                if (p.Direction != ParameterDirection.Output)
                                {
                                    switch (p.ParameterName.ToLower())
                                    {
                                        case "@parid":
                                            p.Value = erpTypeid;
                                            break;
                                        case "@dbname":
                                            p.Value = "ptype";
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
                                        case "@prebuyprice2":
                                        case "@prebuyprice3":
                                        case "@prebuyprice4":
                                        case "@prebuyprice5":
                                        case "@presaleprice2":
                                        case "@presaleprice3":
                                        case "@presaleprice4":
                                        case "@presaleprice5":
                                        case "@presaleprice6":
                                        case "@presaleprice7":
                                        case "@presaleprice8":
                                        case "@presaleprice9":
                                        case "@presaleprice10":
                                        case "@retailprice":
                                        case "@topsaleprice":
                                        case "@lowsaleprice":
                                        case "@weight":
                                        case "@taxrate":
                                        case "@fcprice":
                                        case "@integral":
                                        case "@topbuyprice":
                                        case "@ifuseentrycode":
                                        case "@ifusegoodsnum":
                                        case "@unitstype":
                                        case "@isservice":
                                        case "@omuse":
                                            p.Value = 0;
                                            break;
                                        case "@sortid":
                                        case "@baseunitid":
                                        case "@stockunitid":
                                        case "@buyunitid":
                                        case "@saleunitid":
                                            p.Value = 1;
                                            break;

                                        default:
                                            p.Value = DBNull.Value;
                                            break;
                                    }
                                    if (p.Value == null)
                                        p.Value = DBNull.Value;
                                }

                            }
                            #endregion

                            #region 初始化更新命令
                            // Updates are plain SQL on Ptype and touch only user code, full name,
                            // standard, area, preprice1 and comment. Every other product column
                            // keeps its A8 value.
                            sqlName = "Update Ptype set UserCode=@UserCode,FullName=@FullName,Standard=@Standard,Area=@Area,Preprice1=@Preprice1,Comment=@Comment where TypeId=@TypeID";
                            DbCommand pcsERPModify = erpdb.GetSqlStringCommand(sqlName);
                            erpdb.AddInParameter(pcsERPModify, "@UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(pcsERPModify, "@FullName", DbType.AnsiString);
                            erpdb.AddInParameter(pcsERPModify, "@Standard", DbType.AnsiString);
                            erpdb.AddInParameter(pcsERPModify, "@Area", DbType.AnsiString);
                            erpdb.AddInParameter(pcsERPModify, "@Preprice1", DbType.Decimal);
                            erpdb.AddInParameter(pcsERPModify, "@Comment", DbType.String);
                            erpdb.AddInParameter(pcsERPModify, "@TypeID", DbType.String);
                            #endregion
                            #endregion
                            foreach (DataRow row in dsCrmInterunit.Tables[0].Rows)
                            {
                                #region 根据fullname或者usercode判断是否存在该A8商品,根据结果决定是新增还是更新
                                erpdb.SetParameterValue(erpCms1, "Fullname", row["name"]);
                                // The serial number is passed through GetByteString with the limit
                                // 26 for the lookup, the same limit used for UserCode on update.
                                erpdb.SetParameterValue(erpCms1, "usercode", FunCommon.GetByteString(row["SerialNumber"],26));
                                obj = erpdb.ExecuteScalar(erpCms1);
                                if (obj == null)    //A8中没有的商品
                                {
                                    erpdb.SetParameterValue(pcsERPAdd, "@UserCode", row["SerialNumber"]);
                                    erpdb.SetParameterValue(pcsERPAdd, "@FullName", row["Name"]);
                                    erpdb.SetParameterValue(pcsERPAdd, "@Pycode", Utility.GetPYString(row["name"].ToString()));
                                    erpdb.SetParameterValue(pcsERPAdd, "@Standard", FunCommon.GetByteString(row["Field1"],10));
                                    erpdb.SetParameterValue(pcsERPAdd, "@Area", FunCommon.GetByteString(row["Field2"],20));
                                    erpdb.SetParameterValue(pcsERPAdd, "@Comment", FunCommon.GetByteString(row["Description"],66));
                                    // An empty price, whether DBNull or an empty string, becomes
                                    // "0". The first buy price and the first sale price both take
                                    // the CRM price.
                                    erpdb.SetParameterValue(pcsERPAdd, "@PreBuyPrice1", row["Price"].ToString() == "" ? "0" : row["Price"]);
                                    erpdb.SetParameterValue(pcsERPAdd, "@PreSalePrice1", row["Price"].ToString() == "" ? "0" : row["Price"]);


                                    // 插入
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(pcsERPAdd);
                                        int returnCmd = Convert.ToInt32(erpdb.GetParameterValue(pcsERPAdd, "RETURN_VALUE"));
                                        // Any non-zero return from the insert procedure is a
                                        // failure. Only 0 stamps updateTime in CRM.
                                        if (returnCmd != 0)
                                        {
                                            err.AppendLine(string.Format("【{0}】添加失败。", row["name"].ToString()));
                                        }
                                        else
                                        {
                                            db.SetParameterValue(crmCmd1, "TypeID", row["TypeID"]);
                                            db.ExecuteNonQuery(crmCmd1);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        err.AppendLine(String.Format("从CRM到A8同步商品【{0}】发生try--catch错误：{1}！", row["name"].ToString(), ex.Message));
                                    }

                                }
                                else
                                {
                                    // obj is the A8 TypeID returned by the lookup. The update
                                    // stamps updateTime whenever it does not throw, whether or not
                                    // a row changed.
                                    erpdb.SetParameterValue(pcsERPModify, "TypeID", obj);
                                    erpdb.SetParameterValue(pcsERPModify, "UserCode", FunCommon.GetByteString(row["SerialNumber"],26));
                                    erpdb.SetParameterValue(pcsERPModify, "FullName", FunCommon.GetByteString(row["Name"],66));
                                    erpdb.SetParameterValue(pcsERPModify, "Standard", FunCommon.GetByteString(row["Field1"],40));
                                    erpdb.SetParameterValue(pcsERPModify, "Area", FunCommon.GetByteString(row["Field2"], 30));
                                    // Price is passed unchanged, so a DBNull price is written as
                                    // NULL into Preprice1.
                                    erpdb.SetParameterValue(pcsERPModify, "Preprice1", row["Price"]);
                                    erpdb.SetParameterValue(pcsERPModify, "Comment", FunCommon.GetByteString(row["Description"],256));
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(pcsERPModify);
                                        db.SetParameterValue(crmCmd1, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(crmCmd1);
                                    }
                                    catch (Exception ex)
                                    {
                                        err.AppendLine(String.Format("从CRM到V3同步商品【{0}】发生try--catch错误：{1}！", row["name"].ToString(), ex.Message));
                                    }
                                }
                                #endregion

                            }
                            #endregion
                            break;
                        case 1:
                            #region 从A8到CRM的商品同步
                            // "00000" reads every non-deleted leaf product; any other id limits
                            // the products by TypeID prefix. The inner join with PType_Price
                            // leaves out products without a price row and gives one row per
                            // matching price row.
                            if (erpTypeid == "00000")
                            {
                                erpCms = erpdb.GetSqlStringCommand(@"SELECT p.*,r.preBuyPrice1
                                                                     FROM  Ptype AS p INNER JOIN PType_Price r on p.typeId=r.ptypeId where  p.sonnum=0 and p.deleted=0");
                            }
                            else
                            {
                                erpCms = erpdb.GetSqlStringCommand(@"SELECT p.*,r.preBuyPrice1
                                                                     FROM  Ptype AS p INNER JOIN PType_Price r on p.typeId=r.ptypeId where  p.sonnum=0 and p.deleted=0 and p.Typeid like @Typeid and sonnum=0"
                                                                     );
                                // Prefix match, for example "0000100002" becomes "0000100002%".
                                erpTypeid = erpTypeid + "%";
                                erpdb.AddInParameter(erpCms, "@typeId", DbType.AnsiString, erpTypeid);
                            }

                            dsErp = erpdb.ExecuteDataSet(erpCms);
                            if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定A8节点下没有数据！";
                                errCode = 0;
                                return;
                            }


                            //获取三级分类
                            object level1;
                            object level2;
                            object level3;
                            // New CRM commodities get the first entry of each of the three
                            // classification tables by SortOrder. A level with no entries defaults
                            // to 0.
                            level1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                            level2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                            level3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");

                            if (level1 == null)
                                level1 = 0;
                            if (level2 == null)
                                level2 = 0;
                            if (level3 == null)
                                level3 = 0;

                            // An existing CRM commodity is matched by name within the style
                            // crmTypeId only. A same-named commodity in another style leads to a
                            // new insert.
                            DbCommand CrmcmdcommodityName = db.GetSqlStringCommand("select typeid from crm_commodity where Name=@Name and style=@parenttypeID");
                            db.AddInParameter(CrmcmdcommodityName, "Name", DbType.AnsiString);
                            db.AddInParameter(CrmcmdcommodityName, "parenttypeID", DbType.AnsiString, crmTypeId);

                            #region 初始化CRM添加命令
                            string CrmProcedure = "spCRM_CommodityAdd";
                            DbCommand pcsCrm = db.GetStoredProcCommand(CrmProcedure);
                            db.DiscoverParameters(pcsCrm);
                            // spCRM_CommodityAdd's parameters are discovered and seeded once:
                            // creator, the three classifications, zeros for cost and display
                            // flags, and dept for the department. Anything else is NULL until set
                            // below.
                            foreach (DbParameter p in pcsCrm.Parameters)
                            {
                                if (p.Direction != ParameterDirection.Output)
                                {
                                    switch (p.ParameterName.ToLower())
                                    {
                                        case "@chvcreatortypeid":
                                            p.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID; //admin
                                            break;
                                        case "@intclassification1":
                                            p.Value = level1;
                                            break;
                                        case "@intclassification2":
                                            p.Value = level2;
                                            break;
                                        case "@intclassification3":
                                            p.Value = level3;
                                            break;

                                        case "@chvcostsprice":
                                        case "@chvcostround":
                                        case "@chvcostunit":
                                        case "@chvrepariround":
                                        case "@chvrepariunit":
                                        case "@intdepartmentrange":
                                        case "@intisorderformshow":
                                        case "@intisorderformpriceshow":
                                            p.Value = 0;
                                            break;

                                        case "@chvdepartment":
                                            p.Value = dept;
                                            break;

                                        default:
                                            p.Value = DBNull.Value;
                                            break;
                                    }

                                    if (p.Value == null)
                                        p.Value = DBNull.Value;
                                }
                            }
                            #endregion

                            #region 初始化CRM修改命令
                            // The update sets ModifyDate to GETDATE(). While updateTime is older,
                            // the commodity then matches the changed-rows filter of the CRM-to-A8
                            // commodity sync on a later run.
                            CrmProcedure = @"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid";
                            DbCommand pcsCrm1 = db.GetSqlStringCommand(CrmProcedure);
                            db.AddInParameter(pcsCrm1, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(pcsCrm1, "chvName", DbType.AnsiString);
                            db.AddInParameter(pcsCrm1, "Price", DbType.Decimal);
                            db.AddInParameter(pcsCrm1, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(pcsCrm1, "chvField1", DbType.AnsiString);
                            db.AddInParameter(pcsCrm1, "chvField2", DbType.AnsiString);
                            db.AddInParameter(pcsCrm1, "Typeid", DbType.AnsiString);
                           #endregion


                            foreach (DataRow row in dsErp.Tables[0].Rows)
                            {
                                #region 根据fullname判断是否存在该商品
                                db.SetParameterValue(CrmcmdcommodityName, "@Name", row["FullName"]);
                                obj = db.ExecuteScalar(CrmcmdcommodityName);

                                //新增或修改商品到crm
                                try
                                {
                                    if (obj == null)
                                    {
                                        // Each insert uses crmTypeId as style. The price comes
                                        // from A8 prebuyprice1 through Utility.ConvertToDec, and
                                        // Standard and Area fill Field1 and Field2.
                                        db.SetParameterValue(pcsCrm, "@chvStyle", crmTypeId);
                                        db.SetParameterValue(pcsCrm, "@chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                        db.SetParameterValue(pcsCrm, "@chvName", Utility.ConvertToStr(row["FullName"]));
                                        db.SetParameterValue(pcsCrm, "@numPrice", Utility.ConvertToDec(row["prebuyprice1"]));
                                        db.SetParameterValue(pcsCrm, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                        db.SetParameterValue(pcsCrm, "@chvField1", Utility.ConvertToStr(row["Standard"]));
                                        db.SetParameterValue(pcsCrm, "@chvField2", Utility.ConvertToStr(row["Area"]));
                                        db.ExecuteNonQuery(pcsCrm);
                                        int returnCmd = Convert.ToInt32(db.GetParameterValue(pcsCrm, "RETURN_VALUE"));
                                        // -101 is reported as a duplicate serial number; any other
                                        // non-zero code as unknown. An existing name is caught
                                        // earlier by the lookup.
                                        if (returnCmd != 0)
                                        {
                                            if (returnCmd == -101)
                                            {
                                                err.AppendLine(string.Format("从A8到CRM同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(row["FullName"])));
                                            }
                                            else
                                            {
                                                err.AppendLine(String.Format("从A8到CRM同步商品【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                            }

                                        }
                                    }
                                    else
                                    {
                                        db.SetParameterValue(pcsCrm1, "@chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                        db.SetParameterValue(pcsCrm1, "@chvName", Utility.ConvertToStr(row["FullName"]));
                                        db.SetParameterValue(pcsCrm1, "@Price", Utility.ConvertToDec(row["prebuyprice1"]));
                                        db.SetParameterValue(pcsCrm1, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                        db.SetParameterValue(pcsCrm1, "@chvField1", Utility.ConvertToStr(row["Standard"]));
                                        db.SetParameterValue(pcsCrm1, "@chvField2", Utility.ConvertToStr(row["Area"]));
                                        // obj is the CRM typeid found by name and selects the row
                                        // the update touches.
                                        db.SetParameterValue(pcsCrm1, "@Typeid", obj);
                                        db.ExecuteNonQuery(pcsCrm1);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(String.Format("从A8到CRM同步商品【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), ex.Message));
                                }
                                #endregion
                            }
                            #endregion
                            break;
                    }
                    break;

                case "department": //部门
                    objectName = "部门";

                    switch (direction)
                    {
                        case 0:
                            #region 如果A8没有增加部门的存储过程就先增加部门的存储过程
                            // Looks up the procedure in sysobjects. When it is absent, the
                            // procedure is created in A8, so the first CRM-to-A8 department sync
                            // changes the A8 schema.
                            if (erpdb.ExecuteDataSet(CommandType.Text, "select * from dbo.sysobjects where id = object_id(N'[dbo].[Gp_InsertDForCrm]') and OBJECTPROPERTY(id, N'IsProcedure') = 1").Tables[0].Rows.Count == 0)
                            {
                                // The procedure refuses a parent already used in Billindex,
                                // Employee, OrderIndex, LendIndex or FapiaoBillIndex. It gets a
                                // new id through Gp_createId and rejects duplicates by id, user
                                // code or full name, also cross-matched and over deleted rows. In
                                // one transaction it inserts at the parent's leveal plus one, sets
                                // XiWaMaxNumber to the current maximum plus one, and bumps the
                                // parent's sonnum and soncount.
                                string CreatInsertCrmPro = @"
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
                                // The string is executed as a single batch, as CREATE PROCEDURE
                                // requires; no other statement may be added to it.
                                DbCommand cms0 = erpdb.GetSqlStringCommand(CreatInsertCrmPro);
                                erpdb.ExecuteNonQuery(cms0);
                            }
                            #endregion

                            // Reads CRM departments whose TypeID starts with crmTypeId, excluding
                            // '000', ordered by typeid. The walk starts from the rows whose
                            // ParentID equals crmTypeId, so the crmTypeId node itself is not
                            // created in A8.
                            myCmd = db.GetSqlStringCommand("select TypeID,Name,ParentID from CRM_Department where TypeID<>'000' and TypeID like @Typeid order by typeid");
                            //以crmTypeId进行过滤
                            db.AddInParameter(myCmd, "@Typeid", DbType.AnsiString, crmTypeId + "%");
                            dsCrmInterunit = db.ExecuteDataSet(myCmd);
                            if (dsCrmInterunit == null || dsCrmInterunit.Tables.Count == 0 || dsCrmInterunit.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有部门数据需要同步！";
                                errCode = 0;
                                return;
                            }

                            // The target A8 department must exist and not be deleted. Otherwise
                            // the method returns errCode -1 and the tree walk never starts.
                            erpCms = erpdb.GetSqlStringCommand("select 1 from department where typeId=@typeId and deleted=0");
                            erpdb.AddInParameter(erpCms, "typeId", DbType.AnsiString, erpTypeid);
                            dsErp = erpdb.ExecuteDataSet(erpCms);
                            if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的A8部门节点不存在！";
                                errCode = -1;
                                return;
                            }
                            // Starts the tree walk: the CRM children of crmTypeId go under A8 node
                            // erpTypeid, and their descendants follow recursively. Errors
                            // accumulate in err.
                            CrmToV3DeptSync(dsCrmInterunit, crmTypeId, erpTypeid, err);
                            break;
                        case 1:
                            // "00000" takes every A8 department not marked deleted. Any other id
                            // takes its subtree by prefix.
                            if (erpTypeid != "00000")
                            {
                                // Only TypeId, FullName and Parid are read because those are the
                                // only columns V3ToCrmDeptSync uses. Rows outside the prefix are
                                // not in the set, so the recursion cannot reach them.
                                erpCms = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where Typeid like @Typeid and deleted=0");
                                erpdb.AddInParameter(erpCms, "@typeId", DbType.AnsiString, erpTypeid + "%");
                            }
                            else
                            {
                                erpCms = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where deleted=0");
                            }

                            dsErp = erpdb.ExecuteDataSet(erpCms);
                            if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定A8节点下没有数据！";
                                errCode = 0;
                                return;
                            }
                            // Starts the reverse walk: the A8 children of erpTypeid go under CRM
                            // department crmTypeId. With "00000", the departments whose Parid is
                            // "00000" form the top level.
                            V3ToCrmDeptSync(dsErp, erpTypeid, crmTypeId, err);
                            break;
                    }

                    break;

                default:
                    // Unsupported object types leave err empty and errCode 0. This message has no
                    // placeholder, so the final Format returns it unchanged.
                    errMsg = "不支持该类型数据同步";
                    break;
            }
            #region 设置输出信息
            // Braces in the collected text, such as names or exception messages, are doubled so
            // they survive the final string.Format: "{a}" becomes "{{a}}" here and "{a}" again
            // after formatting.
            if (err.Length > 0)
            {
                if (direction == 0)
                    errMsg = "从CRM到A8同步完成，下列{0}同步发生错误："+err.ToString().Replace("{", "{{").Replace("}", "}}");
                else
                    errMsg = "从A8到CRM同步完成，下列{0}同步发生错误："+err.ToString().Replace("{", "{{").Replace("}", "}}");
                errCode = -1;
            }
            // Fills {0} with objectName, which stays an empty string when the object type was not
            // recognized.
            errMsg = string.Format(errMsg, objectName);
            #endregion
        }

        /// <summary>
        /// 检查连接的是否为A8数据库并读取版本号
        /// </summary>
        /// <param name="errMsg">输出错误信息</param>
        /// <returns>版本是否符合</returns>
        public bool ProductVerIsOK(out string errMsg)
        {
            errMsg = "";
            // TOK records whether the SYS_Data table was found and decides which version query
            // runs below.
            bool TOK = true;
            string SQL = "SYS_Data";
            // The table name is concatenated from a constant. The query returns 1 only when a user
            // table of that name exists under dbo.
            Object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + SQL + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (obj == null)
            {
                errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                TOK = false;
            }


            // Falls back to the SYSData table when SYS_Data is absent. If neither exists, the
            // method returns false.
            if (!TOK)
            {
                SQL = "SYSData";
                obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[" + SQL + "]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
            }


            #region 判断版本号的值是否正确
            try
            {
                // The version is read according to which table exists: the SubValue of the row
                // with SubNo=0 in SYS_Data, or the row whose subname is 'Version' in SYSData.
                if (SQL == "SYS_Data")
                {

                    obj = erpdb.ExecuteScalar(CommandType.Text, "SELECT SubValue FROM " + SQL + " WHERE SubNo=0");
                }
                else if (SQL == "SYSData")
                {
                    obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from " + SQL + " where subname='Version'");
                }
                // A missing value returns false. Any value that is found is accepted as it is and
                // handed back in errMsg; the method does not compare it with a required version.
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                errMsg = "当前程序版本号为：" + obj.ToString();
                return true;
            }
            catch (Exception ex)
            {
                // A failing query becomes a false result, with the exception message in errMsg.
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
            #endregion
        }
    }
}
