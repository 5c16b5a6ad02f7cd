/*
 * Copies department trees and commodity records in both directions between a CRM database and an
 * A8 ERP database, using two Enterprise Library SqlDatabase objects held by each instance. Each
 * method receives source rows already loaded into a DataSet and builds its lookup and insert
 * commands once per call, with the destination parent set as a parameter default. It then walks
 * the matching rows, reusing a destination record when a name lookup finds one and otherwise
 * inserting through a stored procedure. The department methods recurse down the source tree,
 * passing each row's found or new destination ID as the parent for its children. Errors raised
 * while inserting a row are appended to a shared StringBuilder rather than thrown.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Entity;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.Common;
using System;

namespace ZalvoLio.Frame.DataSync
{
    public partial class ECT2A8 : IDataSync
    {

        /// <summary>
        /// CRM connection; the A8-to-CRM methods look up and insert departments and commodities
        /// here.
        /// </summary>
        Database db;
        /// <summary>
        /// A8 ERP connection; each CRM-to-A8 method runs its lookups and stored procedures against
        /// it.
        /// </summary>
        Database erpdb;                  //A8所在数据库
        /// <summary>
        /// Shared by all instances and filled once by the static constructor. Entries mix bare
        /// numbers with number-plus-date strings, so a version string matches an entry only if it
        /// is written in exactly the same form.
        /// </summary>
        static List<string> supportVer;//支持的版本号
        string Ver;
        bool isVer61 = false; //是否6.1版本
        bool isVer34 = false; //是否3.4版本

        #region 构造函数
        /// <summary>
        /// Only wraps the two connection strings: the first becomes the CRM database and the second
        /// the A8 database. Swapping the arguments would send every write to the other database.
        /// </summary>
        public ECT2A8(string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
        }
        #endregion

        #region 静态构造函数
        /// <summary>
        /// Runs once before the type is first used, so supportVer is filled a single time however
        /// many instances exist. Supporting a new version means adding its exact string here.
        /// </summary>
        static ECT2A8()
        {
            supportVer = new List<string>();
            supportVer.Add("3.4");
            supportVer.Add("3.6");
            supportVer.Add("3.7");
            supportVer.Add("6.1-2011.06.18");
            supportVer.Add("8.15-2012.03.10");
            supportVer.Add("9.0-2012.09.01");
            supportVer.Add("9.1-2013.04.15");
            supportVer.Add("9.2-2013.10.15");
            supportVer.Add("9.3-2014.02.15");
            supportVer.Add("9.5-2015.01.31");
            supportVer.Add("9.7-2015.12.15");
        }
        #endregion

        #region 递归实现CRM同步到A8的部门信息
        /// <summary>
        /// Copies one level of CRM departments under sourceParent into A8's Pub_dtype, then
        /// recurses into each child level. An existing A8 department is matched by full name alone,
        /// anywhere in the tree, and reused. Otherwise GP_Pub_DType_Add creates it under
        /// destParent, and the returned _id is mapped to its DTypeID. That DTypeID becomes
        /// destParent for the next level. For example, CRM TypeId 0001 found as A8 DTypeID 00002
        /// makes the rows with ParentID 0001 go under 00002.
        /// </summary>
        void recursiveECT2A8Depsync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs, object adminid)
        {
            object r;
            string destguid;
            string Message;
            // DataTable.Select filter on the CRM parent column; an empty result ends this branch
            // before any command is built.
            DataRow[] results = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            if (results.Length == 0) return;

            // Maps the Guid key returned by the add procedure to the DTypeID code that A8 uses as
            // a parent identifier.
            DbCommand ompan = erpdb.GetSqlStringCommand("SELECT DTypeID FROM dbo.Pub_dtype where _id=@ID");
            erpdb.AddInParameter(ompan, "ID", DbType.Guid);

            DbCommand selomd = erpdb.GetSqlStringCommand("SELECT top 1 DTYpeID FROM dbo.Pub_dtype where Fullname=@Fullname");
            erpdb.AddInParameter(selomd, "Fullname", DbType.AnsiString);

            // Built once per level with strParid fixed to destParent as the parameter default,
            // which is why each recursive call builds its own commands instead of sharing one set.
            DbCommand addomd = erpdb.GetStoredProcCommand("GP_Pub_DType_Add");
            erpdb.AddInParameter(addomd, "strFullName", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "strUserCode", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "strSpell", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strParid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(addomd, "strAbbrName", DbType.AnsiString, string.Empty);
            // Every inserted department carries this fixed comment, and adminid is recorded as the
            // creating user.
            erpdb.AddInParameter(addomd, "strComment", DbType.AnsiString, "CRM转入");
            erpdb.AddInParameter(addomd, "strLoginUserID", DbType.Guid, adminid);
            // strReturnID carries the new row's Guid and strErrMsg the procedure's error text,
            // with a 255-character buffer for that text.
            erpdb.AddOutParameter(addomd, "strReturnID", DbType.Guid, 0);
            erpdb.AddOutParameter(addomd, "strErrMsg", DbType.AnsiString, 255);

            foreach (DataRow dr in results)
            {

                //判断部门是否存在
                erpdb.SetParameterValue(selomd, "Fullname", dr["name"]);
                // Runs outside the try block, so a database error during the existence check
                // escapes this method instead of being logged to Errs.
                r = erpdb.ExecuteScalar(selomd);
                destguid = string.Empty;
                try
                {
                    if (r == null)
                    {
                        /***************添加部门*******************/
                        int usercode = Guid.NewGuid().GetHashCode();
                        // The user code is the hash of a fresh Guid, made positive; for example, a
                        // hash of -73150 becomes 73150.
                        if (usercode < 0)
                        {
                            usercode = usercode * (-1);
                        }
                        erpdb.SetParameterValue(addomd, "strUserCode", usercode);
                        erpdb.SetParameterValue(addomd, "strFullName", dr["Name"]);
                        erpdb.ExecuteNonQuery(addomd);
                        // Convert.ToString turns a null or DBNull output into an empty string, so
                        // failure is assumed only when the procedure actually wrote a message.
                        Message = Convert.ToString(erpdb.GetParameterValue(addomd, "strErrMsg"));
                        if (Message.Length > 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】--{1}", dr["name"], Message));
                            // A non-empty error message skips this row and its subtree; siblings
                            // after it are still synced.
                            continue;
                        }
                        // Reached only on success. The new Guid is translated through ompan so
                        // that children get the DTypeID, not the Guid, as their parent.
                        erpdb.SetParameterValue(ompan, "ID", erpdb.GetParameterValue(addomd, "strReturnID"));
                        destguid = erpdb.ExecuteScalar(ompan).ToString();
                    }
                    else
                    {
                        // For an existing department its DTypeID is reused and children are synced
                        // beneath it, so a rerun does not duplicate names that already match.
                        destguid = r.ToString();

                    }
                }
                catch (Exception e)
                {
                    // Logged with the department's name. The continue skips the recursion below,
                    // so a parent that has no destination ID never receives children.
                    Errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生错误：{1}！",
                        dr["Name"].ToString(), e.Message));
                    continue;
                }
                // Children of a parent that failed are skipped.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", dr["Typeid"])).Length != 0)
                {
                    // Recurses with the CRM TypeId as the new source parent and the A8 code as the
                    // destination parent.
                    recursiveECT2A8Depsync(ds, dr["TypeId"].ToString(), destguid, Errs, adminid);
                }
            }

        }
        #endregion
        #region 方法递归实现A8同步CRM的部门信息
        /// <summary>
        /// The A8-to-CRM counterpart of the walk above. A8 rows are grouped by ParID and keyed by
        /// DTypeid, and each is looked up in CRM_Department by name under the current CRM parent,
        /// so identical names under different parents stay separate. New departments come from
        /// spCRM_DepartmentAdd, which returns the CRM typeid through chvTypeID, and that ID becomes
        /// the parent for the next level.
        /// </summary>
        void recursiveA82ECTDepsync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs)
        {
            object r;
            string destguid;
            // Children of sourceParent in the A8 table; an empty result stops this branch.
            DataRow[] results = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (results.Length == 0) return;

            DbCommand cmd = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(cmd, "Name", DbType.AnsiString);
            // The parent filter stays fixed to destParent for this whole level; only Name changes
            // from row to row.
            db.AddInParameter(cmd, "parenttypeID", DbType.AnsiString, destParent);

            DbCommand cmdadd = db.GetStoredProcCommand("spCRM_DepartmentAdd");
            // Captures the stored procedure's RETURN status; the code treats 0 as success and
            // anything else as failure.
            db.AddParameter(cmdadd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty,
                DataRowVersion.Default, DBNull.Value);
            db.AddInParameter(cmdadd, "chvParentID", DbType.AnsiString, destParent);
            db.AddInParameter(cmdadd, "chvName", DbType.AnsiString);
            db.AddOutParameter(cmdadd, "chvTypeID", DbType.AnsiString, 30);

            foreach (DataRow dr in results)
            {

                //判断部门是否存在
                db.SetParameterValue(cmd, "name", dr["Fullname"]);
                // The lookup runs outside the try, so an error here is not collected in Errs.
                r = db.ExecuteScalar(cmd);
                destguid = string.Empty;
                try
                {
                    if (r == null)
                    {
                        /***************添加部门*******************/
                        db.SetParameterValue(cmdadd, "chvName", FunCommon.GetByteString(dr["FullName"], 40));
                        db.ExecuteNonQuery(cmdadd);
                        int iReturn = Convert.ToInt32(db.GetParameterValue(cmdadd, "ReturnValue"));
                        // Read before the status check. On failure the continue discards the value
                        // before it is used.
                        destguid = db.GetParameterValue(cmdadd, "chvTypeID").ToString();
                        // Any non-zero return value counts as failure and skips this department
                        // and its subtree.
                        if (iReturn != 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            continue;
                        }
                    }
                    else
                    {
                        // Found by name under this parent, so its typeid is reused.
                        destguid = r.ToString();

                    }
                }
                catch (Exception e)
                {
                    Errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生错误：{1}！",
                        dr["FullName"].ToString(), e.Message));
                    continue;
                }
                // Children are matched on the A8 DTypeid; their destination parent is the CRM
                // typeid just found or created.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", dr["DTypeid"])).Length != 0)
                {
                    recursiveA82ECTDepsync(ds, dr["DTypeId"].ToString(), destguid, Errs);
                }
            }
        }
        #endregion
        #region CRM同步递归A8增加新部门
        /// <summary>
        /// A CRM-to-A8 department walk that targets the department table through gp_insertD instead
        /// of Pub_dtype. The lookup is limited to the destination parent. Because gp_insertD hands
        /// back no ID, the same lookup is run again after the insert to fetch the new TypeID, which
        /// then becomes the parent for the children. adminid is only passed on to the recursive
        /// calls.
        /// </summary>
        private void DeptmentECTToA8(DataSet ds, string sourceParent, string destParent, StringBuilder Errs, object adminid)
        {
            object r;
            string destguid;
            DataRow[] results = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            if (results.Length == 0) return;

            //查询部门命令
            DbCommand selomd = erpdb.GetSqlStringCommand("SELECT top 1 TYpeID FROM department where Fullname=@Fullname and Parid=@Parid");
            // Fullname is set for each row while Parid stays at destParent, so both the existence
            // check and the re-read after insert stay within this level.
            erpdb.AddInParameter(selomd, "Fullname", DbType.AnsiString);
            erpdb.AddInParameter(selomd, "Parid", DbType.AnsiString, destParent);

            //添加部门命令
            DbCommand addomd = erpdb.GetStoredProcCommand("gp_insertD");
            erpdb.AddInParameter(addomd, "Parid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(addomd, "DbName", DbType.AnsiString, "DepartMent");
            erpdb.AddInParameter(addomd, "UserCode", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "FullName", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "name", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "Comment", DbType.AnsiString, "CRM转入");
            erpdb.AddInParameter(addomd, "LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "fax", DbType.AnsiString, string.Empty);
            // Filled for each row with GetPYString of the department name.
            erpdb.AddInParameter(addomd, "PyCode", DbType.AnsiString);
            foreach (DataRow dr in results)
            {

                //判断部门是否存在
                erpdb.SetParameterValue(selomd, "Fullname", dr["name"]);
                // Outside the try, so a lookup error propagates to the caller.
                r = erpdb.ExecuteScalar(selomd);
                destguid = string.Empty;
                try
                {
                    if (r == null)
                    {
                        /***************添加部门*******************/
                        int usercode = Guid.NewGuid().GetHashCode();
                        // Same positive-hash user code as in the Pub_dtype path; for example, -512
                        // becomes 512.
                        if (usercode < 0)
                        {
                            usercode = usercode * (-1);
                        }
                        erpdb.SetParameterValue(addomd, "UserCode", usercode);
                        erpdb.SetParameterValue(addomd, "FullName", dr["Name"]);
                        erpdb.SetParameterValue(addomd, "pycode", GetPYString(dr["Name"].ToString()));
                        // An affected-row count of 0 is treated here as the failure case; this
                        // department and its subtree are then skipped.
                        if (erpdb.ExecuteNonQuery(addomd) == 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】--{1}", dr["name"], "未能添加"));
                            continue;
                        }
                        // The new row is found again by name and parent; a null result throws on
                        // ToString and is logged by the catch below.
                        erpdb.SetParameterValue(selomd, "FullName", dr["Name"]);
                        destguid = erpdb.ExecuteScalar(selomd).ToString();
                    }
                    else
                    {
                        // Found under this parent, so its TypeID is reused as the children's
                        // parent.
                        destguid = r.ToString();

                    }
                }
                catch (Exception e)
                {
                    // Logged and skipped together with its subtree, as in the other department
                    // walks.
                    Errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生错误：{1}！",
                        dr["Name"].ToString(), e.Message));
                    continue;
                }
                // Recurses into CRM children with the A8 TypeID as their new parent.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", dr["Typeid"])).Length != 0)
                {
                    DeptmentECTToA8(ds, dr["TypeId"].ToString(), destguid, Errs, adminid);
                }
            }

        }
        #endregion
        #region 方法递归实现A8同步CRM的增加新部门
        /// <summary>
        /// Same as recursiveA82ECTDepsync, except that the child lookup and recursion read the
        /// source row's Typeid column instead of DTypeid.
        /// </summary>
        private void DeptmentA8ToECT(DataSet ds, string sourceParent, string destParent, StringBuilder Errs)
        {
            object r;
            string destguid;
            // Children of sourceParent by ParID; an empty result ends this branch.
            DataRow[] results = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (results.Length == 0) return;

            DbCommand cmd = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(cmd, "Name", DbType.AnsiString);
            // The parent is fixed per level, so names are matched only among siblings.
            db.AddInParameter(cmd, "parenttypeID", DbType.AnsiString, destParent);

            DbCommand cmdadd = db.GetStoredProcCommand("spCRM_DepartmentAdd");
            db.AddParameter(cmdadd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty,
                DataRowVersion.Default, DBNull.Value);
            db.AddInParameter(cmdadd, "chvParentID", DbType.AnsiString, destParent);
            db.AddInParameter(cmdadd, "chvName", DbType.AnsiString);
            db.AddOutParameter(cmdadd, "chvTypeID", DbType.AnsiString, 30);

            foreach (DataRow dr in results)
            {

                //判断部门是否存在
                db.SetParameterValue(cmd, "name", dr["Fullname"]);
                // Runs outside the try; an error here leaves the method.
                r = db.ExecuteScalar(cmd);
                destguid = string.Empty;
                try
                {
                    if (r == null)
                    {
                        /***************添加部门*******************/
                        db.SetParameterValue(cmdadd, "chvName", FunCommon.GetByteString(dr["FullName"], 40));
                        db.ExecuteNonQuery(cmdadd);
                        int iReturn = Convert.ToInt32(db.GetParameterValue(cmdadd, "ReturnValue"));
                        // Read before the status check, so a failed insert's value is discarded by
                        // the continue.
                        destguid = db.GetParameterValue(cmdadd, "chvTypeID").ToString();
                        if (iReturn != 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            continue;
                        }
                    }
                    else
                    {
                        // Existing CRM department under this parent; its typeid is reused.
                        destguid = r.ToString();

                    }
                }
                catch (Exception e)
                {
                    Errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生错误：{1}！",
                        dr["FullName"].ToString(), e.Message));
                    continue;
                }
                // Children are selected by this row's Typeid and placed under the CRM ID found or
                // created above.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", dr["Typeid"])).Length != 0)
                {
                    DeptmentA8ToECT(ds, dr["TypeId"].ToString(), destguid, Errs);
                }
            }
        }
        #endregion
        #region 方法递归实现CCRM同到A8到商品信息
        /// <summary>
        /// Copies every row of the CRM commodity table into A8's Pub_ptype in one pass, without
        /// recursion. A row whose name already exists in Pub_ptype is left unchanged. A new row is
        /// inserted under destParent through GP_Pub_pType_Add, with the first Pub_UType unit as its
        /// base unit, and a price record with all prices zero is then added for it.
        /// </summary>
        private void recursiveECT2A8CommoditySync(DataSet ods, string sourceParent, string destParent, StringBuilder Errs, object adminid)
        {
            object r;
            string Message;

            //Pub_pType编码
            DbCommand ompan = erpdb.GetSqlStringCommand("SELECT pTypeID FROM dbo.Pub_ptype where _id=@ID");
            erpdb.AddInParameter(ompan, "ID", DbType.Guid);
            //查询商品类型命令
            DbCommand selomd = erpdb.GetSqlStringCommand("SELECT top 1 ptypeId FROM dbo.Pub_ptype where Fullname=@Fullname");
            erpdb.AddInParameter(selomd, "Fullname", DbType.AnsiString);
            //添加商品命令
            Guid utype = (Guid)erpdb.ExecuteScalar(CommandType.Text, "select top 1 _id from Pub_UType");

            DbCommand addomd = erpdb.GetStoredProcCommand("GP_Pub_pType_Add");
            erpdb.AddInParameter(addomd, "strFullName", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "strUserCode", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "strSpell", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strParid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(addomd, "strAbbrName", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strComment", DbType.AnsiString);
            erpdb.AddInParameter(addomd, "strStandard", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strType", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strArea", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "blnIfSerial", DbType.Boolean, false);
            // Every new commodity gets the first unit as its base unit and no sub-unit.
            erpdb.AddInParameter(addomd, "strBaseUnitID", DbType.Guid, utype);
            erpdb.AddInParameter(addomd, "strSubUnitID", DbType.Guid, null);
            // Cost method is fixed to 1 for every insert.
            erpdb.AddInParameter(addomd, "intCostMethod", DbType.Int32, 1);//成本方法
            erpdb.AddInParameter(addomd, "strBarCode", DbType.AnsiString, string.Empty);//条码
            erpdb.AddInParameter(addomd, "strField1", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strField2", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strField3", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strField4", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(addomd, "strField5", DbType.AnsiString, string.Empty);
            // adminid is recorded as the creating user; strReturnID and strErrMsg behave as in the
            // department add.
            erpdb.AddInParameter(addomd, "strLoginUserID", DbType.Guid, adminid);
            erpdb.AddOutParameter(addomd, "strReturnID", DbType.Guid, 0);
            erpdb.AddOutParameter(addomd, "strErrMsg", DbType.AnsiString, 255);

            // Iterates all rows of the table, not only the children of sourceParent.
            foreach (DataRow dr in ods.Tables[0].Rows)
            {

                //判断商品类型是否存在
                erpdb.SetParameterValue(selomd, "Fullname", dr["name"]);
                // Outside the try, so a lookup error ends the whole sync.
                r = erpdb.ExecuteScalar(selomd);
                try
                {
                    if (r == null)
                    {
                        //查询单位
                        string unitid;
                        // Queried again for each new commodity to supply the unit ID for its price
                        // record.
                        object u = erpdb.ExecuteScalar(CommandType.Text, "select top 1 _id from Pub_utype");
                        if (!u.Equals(null))
                        {
                            unitid = u.ToString();
                        }
                        else
                        {
                            return;
                        }
                        /***************添加商品*******************/
                        int usercode = Guid.NewGuid().GetHashCode();
                        // The random positive user code is built the same way as for departments.
                        if (usercode < 0)
                        {
                            usercode = usercode * (-1);
                        }
                        erpdb.SetParameterValue(addomd, "strUserCode", usercode);
                        erpdb.SetParameterValue(addomd, "strFullName", dr["Name"]);
                        erpdb.ExecuteNonQuery(addomd);
                        Message = Convert.ToString(erpdb.GetParameterValue(addomd, "strErrMsg"));
                        if (Message.Length > 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】--{1}", dr["name"], Message));
                            // This is break, not continue: the first procedure error ends the loop
                            // and later rows are not processed.
                            break;
                        }
                        // Unboxes the new Guid, which feeds both the code lookup and the price
                        // record's PID.
                        Guid rid = (Guid)erpdb.GetParameterValue(addomd, "strReturnID");
                        erpdb.SetParameterValue(ompan, "ID", rid);
                        erpdb.ExecuteScalar(ompan).ToString();
                        /*************************
                         * 添加商品计价方式
                         */
                        DbCommand priceomd = erpdb.GetSqlStringCommand("GP_Pub_PType_Price_Add @strPID=@PID,@strUID=@UID,@decPreprice1=0,@decPreprice2=0,@decPreprice3=0,@decPreprice4=0,@decPreprice5=0,@decPreprice6=0,@decLowestprice=0,@decPrebuyprice=0,@decRetailprice=0,@decMemberPrice=0,@strComment='',@decHighestPrice=0,@strReturnID=@PID ,@strErrMsg=''");
                        // PID and UID are sent as strings: the text form of the Guid and of the
                        // unit ID.
                        erpdb.AddInParameter(priceomd, "PID", DbType.AnsiString, rid.ToString());
                        erpdb.AddInParameter(priceomd, "UID", DbType.AnsiString, unitid);
                        erpdb.ExecuteNonQuery(priceomd);
                    }
                    else
                    {
                        // The commodity already exists; nothing is updated.
                        string key = r.ToString();

                    }
                }
                catch (Exception e)
                {
                    // Logged with the commodity name; the loop then moves on to the next row.
                    Errs.AppendLine(string.Format("从CRM到A8同步商品【{0}】发生错误：{1}！",
                        dr["Name"].ToString(), e.Message));
                }
            }

        }
        #endregion
        #region 方法递归实现A8同步CRM的商品信息
        /// <summary>
        /// Copies all A8 commodity rows into crm_commodity in one pass, skipping rows whose name
        /// already exists with style equal to destParent. New rows go through spCRM_CommodityAdd
        /// with price, description, standard and area taken from the source row. They also get the
        /// first entry of each CRM classification table, department Dep and style destParent. The
        /// first non-zero return status stops the loop.
        /// </summary>
        private void recursiveA82ECTCommoditySync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs, string Dep)
        {
            sourceParent = sourceParent.Replace("%", "");
            // An empty source table returns before any CRM query runs.
            if (ds.Tables[0].Rows.Count == 0) return;

            object r;
            DbCommand cmd = db.GetSqlStringCommand("select typeid from crm_commodity where Name=@Name and style=@parenttypeID");
            db.AddInParameter(cmd, "Name", DbType.AnsiString);
            db.AddInParameter(cmd, "parenttypeID", DbType.AnsiString, destParent);
            // Default classifications are the lowest-SortOrder id of each table. If a table is
            // empty, ExecuteScalar returns null and Convert.ToInt32 yields 0.
            int classif1 = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc"));
            int classif2 = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc"));
            int classif3 = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc"));

            DbCommand cmdadd = db.GetStoredProcCommand("spCRM_CommodityAdd");
            db.AddParameter(cmdadd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty,
                DataRowVersion.Default, DBNull.Value);
            db.AddInParameter(cmdadd, "chvSerialNumber", DbType.AnsiString);
            // The creator is always the constant admin type ID.
            db.AddInParameter(cmdadd, "chvCreatorTypeID", DbType.AnsiString, ZalvoLio.Common.Resources.ConstDefined.AdminTypeID);
            db.AddInParameter(cmdadd, "chvName", DbType.AnsiString);
            db.AddInParameter(cmdadd, "chvUnit", DbType.AnsiString);
            db.AddInParameter(cmdadd, "numPrice", DbType.Decimal);
            db.AddInParameter(cmdadd, "chvDescription", DbType.AnsiString);
            db.AddInParameter(cmdadd, "intClassification1", DbType.Int32, classif1);
            db.AddInParameter(cmdadd, "intClassification2", DbType.Int32, classif2);
            db.AddInParameter(cmdadd, "intClassification3", DbType.Int32, classif3);
            db.AddInParameter(cmdadd, "chvField1", DbType.AnsiString);
            db.AddInParameter(cmdadd, "chvField2", DbType.AnsiString);
            db.AddInParameter(cmdadd, "chvField3", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField4", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField5", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField6", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField7", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField8", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField9", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField10", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField11", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField12", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField13", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField14", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvField15", DbType.AnsiString, string.Empty);
            db.AddInParameter(cmdadd, "chvCostsPrice", DbType.Decimal, 0);
            db.AddInParameter(cmdadd, "chvCostRound", DbType.Decimal, 0);
            db.AddInParameter(cmdadd, "chvCostUnit", DbType.Decimal, 0);
            db.AddInParameter(cmdadd, "chvRepariRound", DbType.Decimal, 0);
            db.AddInParameter(cmdadd, "chvRepariUnit", DbType.Decimal, 0);
            // Dep is applied to every inserted commodity, with a department range of 0.
            db.AddInParameter(cmdadd, "chvDepartment", DbType.AnsiString, Dep);
            db.AddInParameter(cmdadd, "intDepartmentRange", DbType.Int32, 0);
            db.AddInParameter(cmdadd, "intIsOrderFormShow", DbType.Int32, 0);
            db.AddInParameter(cmdadd, "intIsOrderFormPriceShow", DbType.Int32, 0);
            // Declared with 30 as its starting value; each row overwrites it with destParent
            // before the procedure runs.
            db.AddInParameter(cmdadd, "chvStyle", DbType.AnsiString, 30);
            // The CRM typeid of the new commodity, with a 30-character buffer.
            db.AddOutParameter(cmdadd, "chvTypeID", DbType.AnsiString, 30);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {

                //判断商品是否存在
                db.SetParameterValue(cmd, "name", dr["Fullname"]);
                // Runs outside the try; an error from the existence check leaves the method.
                r = db.ExecuteScalar(cmd);
                try
                {
                    if (r == null)
                    {
                        /***************添加商品*******************/
                        db.SetParameterValue(cmdadd, "numPrice", Utility.ConvertToDec(dr["preprice1"]));
                        db.SetParameterValue(cmdadd, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                        db.SetParameterValue(cmdadd, "chvField1", Utility.ConvertToStr(dr["Standard"]));
                        db.SetParameterValue(cmdadd, "chvField2", Utility.ConvertToStr(dr["Area"]));
                        db.SetParameterValue(cmdadd, "chvName", FunCommon.GetByteString(dr["FullName"], 40));
                        db.SetParameterValue(cmdadd, "chvSerialNumber", FunCommon.GetByteString(dr["usercode"], 26));
                        // Style ties the commodity to destParent, the same value the existence
                        // lookup filters on, so a rerun finds the row again.
                        db.SetParameterValue(cmdadd, "chvStyle", destParent);
                        db.ExecuteNonQuery(cmdadd);
                        int iReturn = Convert.ToInt32(db.GetParameterValue(cmdadd, "ReturnValue"));
                        db.GetParameterValue(cmdadd, "chvTypeID").ToString();
                        if (iReturn != 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            // The first non-zero status stops all remaining rows, not just this
                            // one.
                            break;
                        }
                    }
                    else
                    {
                        // The commodity already exists under this style, so nothing is changed.
                        r.ToString();

                    }
                }
                catch (Exception e)
                {
                    // Logged with the commodity name; the loop continues with the next row.
                    Errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生错误：{1}！",
                        dr["FullName"].ToString(), e.Message));
                }
            }
        }
        #endregion
    }
}
