/*
 * Copies customers, products, employees and departments between two SQL Server databases, a CRM
 * one held in db and a V3 one held in erpdb, in whichever direction the caller picks.
 * Synchronization does the copying. It branches on the object kind and the direction, loads the
 * source rows, checks that the target parent node exists, and prepares each target command once.
 * It then walks the rows, matching each one to a target record by name and inserting or updating
 * it. Most per-row failures are appended to one StringBuilder and folded into errMsg at the end.
 * Departments are walked as a tree by two recursive helpers that pass each new parent id down, and
 * ProductVerIsOK only probes the V3 database for its sysdata table and version.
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
    /// Implements IDataSync over two Enterprise Library Database objects, and every command it
    /// builds is executed through one of them. The class opens no transaction of its own. A V3
    /// write and the CRM updateTime stamp that follows it therefore commit separately. For example,
    /// if a V3 insert succeeds and the stamp then throws, the V3 row stays and the failure only
    /// appears in the error list.
    /// </summary>
    public class V3 : IDataSync
    {
        /// <summary>
        /// Database built from the first constructor argument. Every query on a CRM_ table and
        /// every spCRM_ procedure goes through it, so all writes of the V3-to-CRM branches land
        /// here.
        /// </summary>
        Database db;
        /// <summary>
        /// Database built from the second constructor argument. The btype, ptype, employee and
        /// department tables and the Gp_ procedures are reached through it, and ProductVerIsOK
        /// probes only this one.
        /// </summary>
        Database erpdb;

        /// <summary>
        /// Only builds the two SqlDatabase objects and runs no query. A server that cannot be
        /// reached therefore shows up at the first command a method executes, not when the object
        /// is constructed.
        /// </summary>
        public V3(string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);

        }
        /// <summary>
        /// 从CRM到V3同步部门
        /// </summary>
        void CrmToV3DeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // Copies one level of CRM departments under the V3 parent destParent, then recurses
            // into every department that has CRM children. ds holds the CRM rows loaded by
            // Synchronization (TypeID, Name, ParentID). sourceParent is a CRM TypeID and
            // destParent is the V3 TypeID matched to it. For the first call sourceParent is
            // crmTypeId and destParent is erpTypeId, so only CRM rows whose ParentID equals
            // crmTypeId start the walk. Nothing is returned; every failure goes into errs.
            object obj;
            int nReturn;
            string strNewTypeID;
            // DataTable.Select filters the in-memory rows, so no recursion level reads CRM data
            // from the server again. An empty match ends this branch of the walk before any V3
            // command is built.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            if (drs.Length == 0) return;
            // A V3 department is matched to a CRM one by full name under this level's destination
            // parent, so a name may repeat under different parents.
            DbCommand cmdDeptFac = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            erpdb.AddInParameter(cmdDeptFac, "@Fullname", DbType.AnsiString);
            // The parent value is bound once here, because every row at this level shares
            // destParent. Only the name is rebound per row.
            erpdb.AddInParameter(cmdDeptFac, "@Parid", DbType.AnsiString, destParent);

            // Gp_InsertDForCrm is the procedure that Synchronization creates on the V3 database
            // when it is missing, so its parameters are declared by hand instead of being
            // discovered. The ReturnValue slot receives the procedure's RETURN code, and @Typeid
            // receives the V3 id it generated.
            DbCommand cmdDeptInfoFac = erpdb.GetStoredProcCommand("Gp_InsertDForCrm");
            erpdb.AddParameter(cmdDeptInfoFac, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
            erpdb.AddInParameter(cmdDeptInfoFac, "@Parid", DbType.AnsiString, destParent);
            // @Parid and @DbName are passed by the procedure to Gp_createId, which produces the
            // new department id together with the parent's current child counters.
            erpdb.AddInParameter(cmdDeptInfoFac, "@DbName", DbType.AnsiString, "Department");
            erpdb.AddInParameter(cmdDeptInfoFac, "@UserCode", DbType.String);
            erpdb.AddInParameter(cmdDeptInfoFac, "@FullName", DbType.AnsiString);

            // The descriptive columns go over as empty strings. Inside the procedure an empty
            // @PyCode means the value computed by fun_getPy from the full name is stored instead.
            erpdb.AddInParameter(cmdDeptInfoFac, "@SimpleName", DbType.AnsiString,string.Empty);
            erpdb.AddInParameter(cmdDeptInfoFac, "@Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdDeptInfoFac, "@LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdDeptInfoFac, "@Tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdDeptInfoFac, "@Fax", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdDeptInfoFac, "@PyCode", DbType.AnsiString, string.Empty);
            // Size 25 matches the varchar(25) output @Typeid declared by the procedure.
            erpdb.AddOutParameter(cmdDeptInfoFac, "@Typeid", System.Data.DbType.AnsiString, 25);
            foreach (DataRow dr in drs)
            {
                // The lookup binds dr["name"] while the insert reads dr["Name"]. DataRow column
                // lookup falls back to a case-insensitive match, so both reach the Name column
                // loaded by Synchronization.
                erpdb.SetParameterValue(cmdDeptFac, "@Fullname", dr["name"]);
                // ExecuteScalar yields null when no V3 department has this full name under
                // destParent, and only then is one created. A match reuses the existing V3 TypeID.
                // On a second run every department is therefore found, nothing is inserted, and
                // the recursion still walks the whole tree.
                obj = erpdb.ExecuteScalar(cmdDeptFac);
                strNewTypeID = string.Empty;
                try
                {
                    if (obj == null)//找不到进入此流程
                    {
                        // The user code comes from the hash of a fresh Guid, with a negative hash
                        // negated; for example -123456789 becomes 123456789. The code is not
                        // checked for uniqueness here. The procedure returns -303 when the user
                        // code or the full name is already taken, and that code lands in the
                        // generic non-zero branch below.
                        int hashCode = Guid.NewGuid().GetHashCode();
                        if (hashCode < 0) hashCode *= -1;
                        // Names without the @ prefix rely on SqlDatabase adding it, so "UserCode"
                        // and "FullName" set the @UserCode and @FullName parameters declared
                        // above.
                        erpdb.SetParameterValue(cmdDeptInfoFac, "UserCode", hashCode);
                        erpdb.SetParameterValue(cmdDeptInfoFac, "FullName", dr["Name"]);
                        erpdb.ExecuteNonQuery(cmdDeptInfoFac);
                        // On every failure return the procedure has only run its initial set
                        // @Typeid='', so strNewTypeID is then an empty string. It is used only on
                        // the success path, where it becomes the destination parent of this row's
                        // children.
                        nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdDeptInfoFac, "ReturnValue"));
                        strNewTypeID = (erpdb.GetParameterValue(cmdDeptInfoFac, "TypeId")).ToString();
                        // -301, -501, -502 and -511 are the procedure's refusals when the parent
                        // id already appears in Billindex or Employee, OrderIndex, LendIndex or
                        // FapiaoBillIndex. Those checks depend only on @Parid, which all rows at
                        // this level share. The loop therefore stops at the first such refusal,
                        // because every sibling would get the same code.
                        if (nReturn == -301 || nReturn == -501 || nReturn == -511 || nReturn == -502)
                        {
                            errs.AppendLine(string.Format("【{0}】指定的父节点部门已经使用，无法分类", dr["name"].ToString()));
                            break;
                        }
                        else if (nReturn != 0)
                        {
                            // Any other non-zero return, such as -303 for a taken user code or
                            // name, or -1 and -2 passed through from Gp_createId, logs the
                            // bracketed name. It then skips this row and its subtree, and the loop
                            // moves on to the next sibling.
                            errs.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                            continue;
                        }
                    }
                    else
                        strNewTypeID = obj.ToString();
                }
                catch (Exception ex)
                {
                    // The lookup at the top of this loop sits outside the try. An exception from
                    // the lookup therefore climbs through every recursion level and out of
                    // Synchronization instead of being logged for the row.
                    errs.AppendLine(string.Format("从CRM到V3同步部门【{0}】发生错误：{1}！", dr["Name"].ToString(), ex.Message));
                    continue;
                }
                // The recursion goes depth-first. The CRM TypeID of this row becomes the next
                // source parent, and the V3 TypeID just found or created becomes the next
                // destination parent. After an exception the children of this row are skipped.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", dr["Typeid"])).Length != 0) CrmToV3DeptSync(ds, dr["TypeId"].ToString(), strNewTypeID, errs);
            }
        }

        //从V3到CRM同步部门
        void V3ToCrmDeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // The V3-to-CRM counterpart of CrmToV3DeptSync. ds holds V3 departments (TypeId,
            // FullName, Parid), sourceParent is a V3 TypeId, and destParent is the CRM TypeID
            // matched to it. Rows are matched to CRM_Department by Name under Parentid, and
            // missing ones are added through spCRM_DepartmentAdd. The walk then recurses with the
            // V3 id as the next source and the CRM id as the next destination. Unlike the other
            // direction, no return code stops a whole level.
            object obj;
            string strNewTypeID;
            // V3 rows name their parent in the ParID column. Synchronization passes erpTypeId as
            // the first sourceParent, so the top level is every row whose ParID equals erpTypeId.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (drs.Length == 0) return;
            DbCommand cmdDeptFac = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(cmdDeptFac, "@Name", DbType.AnsiString);
            db.AddInParameter(cmdDeptFac, "@parenttypeID", DbType.AnsiString, destParent);

            string sSQLCrmInterunitInsert = "spCRM_DepartmentAdd";
            DbCommand cmdDeptInfoFac = db.GetStoredProcCommand(sSQLCrmInterunitInsert);
            // DiscoverParameters asks the server for the procedure's parameter list. That list
            // includes the @RETURN_VALUE slot and @chvTypeID read after execution, so the names
            // used below must match the procedure's own names exactly.
            db.DiscoverParameters(cmdDeptInfoFac);
            foreach (DbParameter parmater in cmdDeptInfoFac.Parameters)
            {
                // Every parameter whose direction is not Output, the return-value slot included,
                // gets a starting value. @chvParentID receives the destination parent and all
                // others start as DBNull, so only @chvName changes per row.
                if (parmater.Direction == ParameterDirection.Output) continue;
                string str = parmater.ParameterName.ToLower();
                switch (str)
                {
                    case "@chvparentid":
                        parmater.Value = destParent;
                        break;
                    default:
                        parmater.Value = System.DBNull.Value;
                        break;
                }
                // A case that assigns null, for example a null destParent, is turned into DBNull.
                // The parameter is then sent as SQL NULL instead of being left without a value.
                if (parmater.Value == null)
                    parmater.Value = System.DBNull.Value;
            }
            foreach (DataRow dr in drs)
            {

                db.SetParameterValue(cmdDeptFac, "@name", dr["Fullname"]);
                // A null result means CRM has no department of this name under destParent, and
                // that alone triggers an add. A found TypeID becomes the CRM parent for this row's
                // children, so reruns add nothing.
                obj = db.ExecuteScalar(cmdDeptFac);
                strNewTypeID = string.Empty;
                try
                {
                    if (obj == null)//找不到进入此流程
                    {

                        // Only the name is set per row. Every other add parameter keeps the value
                        // given before the loop, so all departments created at this level share
                        // destParent.
                        db.SetParameterValue(cmdDeptInfoFac, "@chvName", dr["FullName"]);
                        db.ExecuteNonQuery(cmdDeptInfoFac);
                        // @RETURN_VALUE is the name DiscoverParameters gives the return slot.
                        // @chvTypeID carries the CRM id of the new department and is read even
                        // when the return is non-zero, but in that case it is not used.
                        int nReturn = Convert.ToInt32(db.GetParameterValue(cmdDeptInfoFac, "@RETURN_VALUE"));
                        strNewTypeID = (db.GetParameterValue(cmdDeptInfoFac, "@chvTypeID")).ToString();
                        if (nReturn != 0)
                        {
                            errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            // A non-zero return from the CRM procedure skips this department and
                            // its subtree; later siblings at this level are still synced.
                            continue;
                        }
                    }
                    else
                        strNewTypeID = obj.ToString();
                }
                catch (Exception ex)
                {
                    // An exception from the add skips this row and its subtree, and later siblings
                    // still run. As in the other direction, the lookup above the try can still
                    // throw out of the whole walk.
                    errs.AppendLine(string.Format("从V3到CRM同步部门【{0}】发生错误：{1}！", dr["FullName"].ToString(), ex.Message));
                    continue;
                }
                // The children of this row are the V3 rows whose ParID equals its TypeId. The CRM
                // id found or created above becomes their destination parent, so the CRM tree
                // mirrors the V3 tree level by level.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", dr["Typeid"])).Length != 0) V3ToCrmDeptSync(ds, dr["TypeId"].ToString(), strNewTypeID, errs);
            }
        }


        #region IDataSync 成员

        /// <summary>
        /// direction 0 copies from CRM to V3 and 1 from V3 to CRM, and strObject chooses the kind
        /// of data. crmTypeId and erpTypeId name the CRM and V3 nodes the copy reads from or writes
        /// under. dept is the CRM department given to newly created CRM records, and a non-zero
        /// syncVip adds VIP card data when customers go to CRM. errCode ends as 0 on success, when
        /// nothing needed copying, or for an unsupported kind. It ends as -1 when a target node is
        /// missing or any row failed.
        /// </summary>
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int syncVip = 0)
        {
            errCode = 0;
            // Both texts keep a {0} slot that the last line fills with the kind's label. Any
            // direction other than 0 gets the V3-to-CRM text. Every inner switch handles only 0
            // and 1, so such a call copies nothing and still reports completion.
            if (direction == 0)
                errMsg = "从CRM到V3{0}同步完成。";
            else
                errMsg = "从V3到CRM{0}同步完成。";

            // A blank or whitespace dept becomes "001". It is read only when creating CRM
            // customers, products and employees; the CRM-to-V3 branches and the department
            // branches ignore it.
            if (string.IsNullOrWhiteSpace(dept))
                dept = "001";

            // Collects one line per failed row for the whole run. Its length at the end decides
            // between the completion text and the error text.
            StringBuilder errs = new StringBuilder();

            // These command and dataset variables are shared by all branches and hold different
            // tables in each. Every branch reassigns them before use, so their names do not tell
            // which table a variable addresses at a given point.
            DbCommand cmdBTypeFac, cmdBTypeFac1, cmdBTypeFac2, cmdBTypeInfoFac, cmdBTypeInfoFac1, cmdBTypeInfoFacByUpd, cmdBTypeInfoFac2;
            DataSet ds, ds1, ds2, ds3;

            object obj, objInterunitType, objNature, objTrade;
            int nReturn;
            DataRow drBTypeInfo;
            string strUserCodeByCrm = "";
            string sSQL = "";
            DateTime dtmTemp;
            // The kind is compared in lower case, so "Interunit" and "INTERUNIT" both reach the
            // customer branch. Any text not listed falls to default.
            switch (strObject.ToLower())
            {
                case "interunit"://往来单位
                case "isingle":
                    // This value is the label put into the {0} slot of errMsg at the very end, not
                    // a code sent to either database.
                    strUserCodeByCrm = "客户";
                    switch (direction)
                    {
                        case 0://0:deptdect变量从CRM到V3
                            {
                                // interunit passes false and isingle passes true to
                                // CrmParametersInit.CrmSyncInterunitInit together with crmTypeId.
                                // The interunit message speaks of customers under the given CRM
                                // category. An empty result returns at once with errCode 0, before
                                // the V3 node is checked.
                                if (strObject.ToLower() == "interunit")
                                {
                                    cmdBTypeFac = CrmParametersInit.CrmSyncInterunitInit(this.db, false, crmTypeId);
                                    ds3 = db.ExecuteDataSet(cmdBTypeFac);
                                    if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0)
                                    {
                                        errMsg = "指定的客户主分类下没有客户数据需要同步！";
                                        errCode = 0;
                                        return;
                                    }
                                }
                                else if (strObject.ToLower() == "isingle")
                                {
                                    cmdBTypeFac = CrmParametersInit.CrmSyncInterunitInit(this.db, true, crmTypeId);
                                    ds3 = db.ExecuteDataSet(cmdBTypeFac);
                                    if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0)
                                    {
                                        errMsg = "没有客户数据需要同步！";
                                        errCode = 0;
                                        return;
                                    }
                                }
                                else
                                    throw new Exception("无法确定同步类型。");

                                // Fetches at most two CRM contacts of one customer, highest
                                // DefaultLinkMan first, because a V3 btype row holds exactly two
                                // contact slots (LinkMan1… and LinkMan2…). A customer with three
                                // or more contacts sends only the first two in that order.
                                cmdBTypeFac2 = db.GetSqlStringCommand(@"SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                                db.AddInParameter(cmdBTypeFac2, "@InterunitTypeID", DbType.AnsiString);
                                // Stamps updateTime on a CRM customer once its V3 insert or update
                                // has returned zero. It is rebound with the customer's TypeID each
                                // time.
                                DbCommand cmdIVUpdateTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                                db.AddInParameter(cmdIVUpdateTime, "@TypeID", DbType.AnsiString);
                                // Before any write, the V3 parent node erpTypeId must exist as an
                                // undeleted btype row. Otherwise the run ends with errCode -1 and
                                // nothing written on either side.
                                cmdBTypeFac = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                                erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId);

                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的V3客户节点不存在！";
                                    errCode = -1;
                                    return;
                                }

                                // Finds an undeleted V3 customer whose full name equals the CRM
                                // name. Besides the TypeID, the columns read here are the V3
                                // values that the update resends where CRM has no counterpart.
                                cmdBTypeFac1 = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, 
                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, 
                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname");
                                erpdb.AddInParameter(cmdBTypeFac1, "@Fullname", DbType.AnsiString);

                                // Example: erpTypeId "0000100003" starts with "00001", so every
                                // customer inserted in this run gets @client true, while "00002"
                                // gives false. The value is fixed once for the whole run.
                                bool blnClient = (erpTypeId.StartsWith("00001"));//办事处指定为客户
                                sSQL = "Gp_InsertB";
                                // Gp_InsertB's discovered parameters are preset once. @parid is
                                // erpTypeId, so every new customer lands under that node, and
                                // @dbname is "btype". The listed totals, prices and flags are 0,
                                // and @createdate is the time this branch ran, shared by every
                                // row. The rest start as DBNull until filled per row.
                                cmdBTypeInfoFac = erpdb.GetStoredProcCommand(sSQL);
                                erpdb.DiscoverParameters(cmdBTypeInfoFac);
                                foreach (DbParameter parmater in cmdBTypeInfoFac.Parameters)
                                {
                                    if (parmater.Direction == ParameterDirection.Output) continue;
                                    string str = parmater.ParameterName.ToLower();
                                    switch (str)
                                    {
                                        case "@parid":
                                            parmater.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            parmater.Value = "btype";
                                            break;
                                        case "@artotal00":
                                        case "@aptotal00":
                                        case "@ifstype":
                                        case "@valeditprice":
                                        case "@backlimitday":
                                        case "@backpercent":
                                        case "@pricetrackenable":
                                        case "@price":
                                        case "@buyprice":
                                            parmater.Value = 0;
                                            break;
                                        case "@client":
                                            parmater.Value = blnClient;
                                            break;
                                        case "@createdate":
                                            parmater.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            break;
                                        default:
                                            parmater.Value = System.DBNull.Value;
                                            break;
                                    }
                                    if (parmater.Value == null)
                                        parmater.Value = System.DBNull.Value;
                                }
                                sSQL = "Gp_UpdateB";
                                // Gp_UpdateB gets the same treatment with fewer fixed values. Any
                                // column this code does not set per row reaches the procedure as
                                // DBNull. That is why the update branch below copies many values
                                // back from the existing V3 row before executing.
                                cmdBTypeInfoFac2 = erpdb.GetStoredProcCommand(sSQL);
                                erpdb.DiscoverParameters(cmdBTypeInfoFac2);
                                foreach (DbParameter parmater in cmdBTypeInfoFac2.Parameters)
                                {
                                    if (parmater.Direction == ParameterDirection.Output) continue;
                                    string str = parmater.ParameterName.ToLower();
                                    switch (str)
                                    {
                                        case "@valeditprice":
                                        case "@backlimitday":
                                        case "@backpercent":
                                        case "@ifstype":
                                        case "@pricetrackenable":
                                        case "@price":
                                        case "@buyprice":
                                            parmater.Value = 0;
                                            break;
                                        default:
                                            parmater.Value = System.DBNull.Value;
                                            break;
                                    }
                                    if (parmater.Value == null)
                                        parmater.Value = System.DBNull.Value;
                                }
                                // These hold the two contact slots of the current customer. Every
                                // path below assigns all of them before they are read, as C#
                                // definite assignment requires, because each slot is sent as a
                                // separate procedure parameter.
                                object LinkMan1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, LinkAddress1, LinkEMail1, LinkComment1;
                                object LinkMan2, LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, LinkComment2;
                                object LinkSex1, LinkSex2, LinkBirthday1, LinkBirthday2;
                                // Counts the CRM contacts found for the current customer, 0 to 2.
                                // On update it decides how many V3 contact slots CRM replaces.
                                int nSonNum;
                                foreach (DataRow dr in ds3.Tables[0].Rows)
                                {
                                    db.SetParameterValue(cmdBTypeFac2, "@InterunitTypeID", dr["TypeID"]);
                                    // The contact query and the V3 name lookup below run outside
                                    // any try. An exception from either ends the whole call with
                                    // no error text collected, instead of being logged for one
                                    // customer.
                                    ds1 = db.ExecuteDataSet(cmdBTypeFac2);
                                    if (ds1 != null && ds1.Tables.Count != 0 && ds1.Tables[0].Rows.Count != 0)
                                    {

                                        // Two contacts: the first row fills slot 1 and the second
                                        // slot 2. Sex becomes true only for the exact,
                                        // case-sensitive text "Male". Text values go through
                                        // FunCommon.GetByteString with a limit of 50, or 256 for
                                        // the description.
                                        if (ds1.Tables[0].Rows.Count > 1)
                                        {
                                            drBTypeInfo = ds1.Tables[0].Rows[0];
                                            LinkMan1 = FunCommon.GetByteString(drBTypeInfo["name"], 50);
                                            LinkSex1 = ((Utility.ConvertToStr(drBTypeInfo["Sex"]) == "Male") ? 1 : 0) == 1;
                                            LinkBirthday1 = Utility.ConvertToDateTime(drBTypeInfo["BirthDay"]);
                                            LinkJob1 = FunCommon.GetByteString(drBTypeInfo["Job"], 50);
                                            LinkPost1 = Utility.ConvertToStr(drBTypeInfo["PostalCode"]);
                                            LinkCall1 = string.Empty;
                                            LinkTel1 = FunCommon.GetByteString(drBTypeInfo["OfficePhone"], 50);
                                            LinkMobile1 = FunCommon.GetByteString(drBTypeInfo["MobilePhone"], 50);
                                            LinkEMail1 = FunCommon.GetByteString(drBTypeInfo["OfficeEMail"], 50);
                                            LinkAddress1 = FunCommon.GetByteString(drBTypeInfo["Address"], 50);
                                            LinkComment1 = FunCommon.GetByteString(drBTypeInfo["Description"], 256);

                                            DataRow drTemp = ds1.Tables[0].Rows[1];
                                            LinkMan2 = FunCommon.GetByteString(drTemp["name"], 50);
                                            LinkSex2 = ((Utility.ConvertToStr(drTemp["Sex"]) == "Male") ? 1 : 0) == 1;
                                            LinkBirthday2 = Utility.ConvertToDateTime(drTemp["BirthDay"]);
                                            LinkJob2 = FunCommon.GetByteString(drTemp["Job"], 50);
                                            LinkPost2 = Utility.ConvertToStr(drTemp["PostalCode"]);
                                            LinkCall2 = string.Empty;
                                            LinkTel2 = FunCommon.GetByteString(drTemp["OfficePhone"], 50);
                                            LinkMobile2 = FunCommon.GetByteString(drTemp["MobilePhone"], 50);
                                            LinkEMail2 = FunCommon.GetByteString(drTemp["OfficeEMail"], 50);
                                            LinkAddress2 = FunCommon.GetByteString(drTemp["Address"], 50);
                                            LinkComment2 = FunCommon.GetByteString(drTemp["Description"], 256);
                                            nSonNum = 2;
                                        }
                                        else
                                        {
                                            // One contact fills slot 1 from CRM and blanks slot 2,
                                            // with 1900-01-01 as its birthday. These blanks reach
                                            // V3 only on insert, because on update nSonNum 1 makes
                                            // slot 2 keep its V3 values.
                                            drBTypeInfo = ds1.Tables[0].Rows[0];
                                            LinkMan1 = FunCommon.GetByteString(drBTypeInfo["name"], 50);
                                            LinkSex1 = ((Utility.ConvertToStr(drBTypeInfo["Sex"]) == "Male") ? 1 : 0) == 1;
                                            LinkBirthday1 = Utility.ConvertToDateTime(drBTypeInfo["BirthDay"]);
                                            LinkJob1 = FunCommon.GetByteString(drBTypeInfo["Job"], 50);
                                            LinkPost1 = drBTypeInfo["PostalCode"];
                                            LinkCall1 = string.Empty;
                                            LinkTel1 = FunCommon.GetByteString(drBTypeInfo["OfficePhone"], 50);
                                            LinkMobile1 = FunCommon.GetByteString(drBTypeInfo["MobilePhone"], 50);
                                            LinkEMail1 = FunCommon.GetByteString(drBTypeInfo["OfficeEMail"], 50);
                                            LinkAddress1 = FunCommon.GetByteString(drBTypeInfo["Address"], 50);
                                            LinkComment1 = FunCommon.GetByteString(drBTypeInfo["Description"], 256);
                                            LinkMan2 = string.Empty;
                                            LinkSex2 = false;
                                            LinkBirthday2 = new DateTime(1900, 1, 1);
                                            LinkCall2 = string.Empty;
                                            LinkTel2 = string.Empty;
                                            LinkMobile2 = string.Empty;
                                            LinkEMail2 = string.Empty;
                                            LinkAddress2 = string.Empty;
                                            LinkComment2 = string.Empty;
                                            LinkPost2 = string.Empty;
                                            LinkJob2 = string.Empty;
                                            nSonNum = 1;
                                        }
                                    }
                                    else
                                    {
                                        // No contact blanks both slots. An inserted V3 customer
                                        // then has empty contacts. On update nSonNum 0 keeps every
                                        // V3 contact value, so a customer without CRM contacts
                                        // never clears its V3 contacts.
                                        nSonNum = 0;

                                        LinkPost1 = string.Empty;
                                        LinkJob1 = string.Empty;
                                        LinkMan1 = string.Empty;
                                        LinkSex1 = false;
                                        LinkBirthday1 = new DateTime(1900, 1, 1);
                                        LinkCall1 = string.Empty;
                                        LinkTel1 = string.Empty;
                                        LinkMobile1 = string.Empty;
                                        LinkEMail1 = string.Empty;
                                        LinkAddress1 = string.Empty;
                                        LinkComment1 = string.Empty;
                                        LinkPost2 = string.Empty;
                                        LinkJob2 = string.Empty;
                                        LinkMan2 = string.Empty;
                                        LinkSex2 = false;
                                        LinkBirthday2 = new DateTime(1900, 1, 1);
                                        LinkCall2 = string.Empty;
                                        LinkTel2 = string.Empty;
                                        LinkMobile2 = string.Empty;
                                        LinkEMail2 = string.Empty;
                                        LinkAddress2 = string.Empty;
                                        LinkComment2 = string.Empty;
                                    }
                                    erpdb.SetParameterValue(cmdBTypeFac1, "@Fullname", dr["name"]);
                                    ds2 = erpdb.ExecuteDataSet(cmdBTypeFac1);
                                    // No V3 customer with this full name means an insert, and a
                                    // match means an update of the first row returned. Matching is
                                    // by full name only, so a CRM customer whose name matches no
                                    // V3 name is always inserted as a new customer.
                                    if (ds2.Tables[0].Rows.Count == 0)
                                    {
                                        // SerialNumber becomes the V3 user code and FullAddress
                                        // the TelAndAddress column. Field3 becomes the tax number,
                                        // Field4 the web address, Field5 the post code and Field6
                                        // the bank name. Each value goes through GetByteString
                                        // with its own limit, for example 26 for the user code and
                                        // 66 for the name.
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@FullName", FunCommon.GetByteString(dr["Name"], 66));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@TelAndAddress", FunCommon.GetByteString(dr["FullAddress"], 66));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@PostCode", FunCommon.GetByteString(dr["Field5"], 10));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@TaxNumber", FunCommon.GetByteString(dr["Field3"], 20));
                                        // @Account and @bankandacount are set only when the
                                        // discovered Gp_InsertB has them. Both take CRM Field2, so
                                        // the same text fills whichever of the two exists.
                                        if (cmdBTypeInfoFac.Parameters.Contains("@Account"))
                                            erpdb.SetParameterValue(cmdBTypeInfoFac, "@Account", FunCommon.GetByteString(dr["Field2"], 66));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Comment", FunCommon.GetByteString(dr["Description"], 250));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Tel1", FunCommon.GetByteString(dr["TelePhone"], 50));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@WWW", FunCommon.GetByteString(dr["Field4"], 50));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Email", FunCommon.GetByteString(dr["Email"], 50));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Fax", FunCommon.GetByteString(dr["Fax"], 50));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@BankName", FunCommon.GetByteString(dr["Field6"], 50));
                                        if (cmdBTypeInfoFac.Parameters.Contains("@bankandacount"))
                                            erpdb.SetParameterValue(cmdBTypeInfoFac, "@bankandacount", FunCommon.GetByteString(dr["Field2"], 50));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkMan1", LinkMan1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkSex1", LinkSex1);
                                        // Birthdays are sent as "yyyy-MM-dd HH:mm:ss" text. A
                                        // blank slot sends "1900-01-01 00:00:00", taken from the
                                        // default date assigned above.
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkBirthDay1", Convert.ToDateTime(LinkBirthday1).ToString("yyyy-MM-dd HH:mm:ss"));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkJob1", LinkJob1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkCall1", LinkCall1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkTel1", LinkTel1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkMobile1", LinkMobile1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkEmail1", LinkEMail1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkPost1", LinkPost1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkAddress1", LinkAddress1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkComment1", LinkComment1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkMan2", LinkMan2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkSex2", LinkSex2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkBirthDay2", Convert.ToDateTime(LinkBirthday2).ToString("yyyy-MM-dd HH:mm:ss"));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkJob2", LinkJob2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkCall2", LinkCall2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkTel2", LinkTel2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkMobile2", LinkMobile2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkEMail2", LinkEMail2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkPost2", LinkPost2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkAddress2", LinkAddress2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@LinkComment2", LinkComment2);
                                        try
                                        {
                                            erpdb.ExecuteNonQuery(cmdBTypeInfoFac);
                                            // Only a zero return stamps updateTime in CRM. A
                                            // non-zero return logs the name and leaves the CRM row
                                            // unstamped.
                                            nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdBTypeInfoFac, "@RETURN_VALUE"));
                                            if (nReturn != 0)
                                                errs.AppendLine(string.Format("【{0}】添加失败。", dr["name"]));
                                            else
                                            {
                                                db.SetParameterValue(cmdIVUpdateTime, "TypeID", dr["TypeID"]);
                                                db.ExecuteNonQuery(cmdIVUpdateTime);
                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                            // An exception from the insert or from the stamp is
                                            // logged with its message, and the loop continues with
                                            // the next customer.
                                            errs.AppendLine(string.Format("从CRM到V3同步客户【{0}】发生try--catch错误：{1}！", dr["name"].ToString(), ex.Message));
                                        }
                                    }
                                    else
                                    {
                                        // In the update path LinkCall1 and LinkCall2 always keep
                                        // their V3 values, because the CRM side fills them only
                                        // with empty strings. The other contact fields depend on
                                        // nSonNum.
                                        drBTypeInfo = ds2.Tables[0].Rows[0];
                                        LinkCall1 = drBTypeInfo["LinkCall1"];
                                        LinkCall2 = drBTypeInfo["LinkCall2"];
                                        // Example: a CRM customer with one contact and a V3
                                        // customer with two. nSonNum is 1, so slot 1 takes the CRM
                                        // contact and slot 2 keeps the V3 LinkMan2 values. With
                                        // nSonNum 2 neither case runs and both slots come from
                                        // CRM.
                                        switch (nSonNum)
                                        {
                                            case 0:
                                                LinkMan1 = drBTypeInfo["LinkMan1"];
                                                LinkSex1 = drBTypeInfo["LinkSex1"];
                                                LinkBirthday1 = drBTypeInfo["LinkBirthDay1"];
                                                LinkJob1 = drBTypeInfo["LinkJob1"];
                                                LinkPost1 = drBTypeInfo["LinkPost1"];
                                                LinkTel1 = drBTypeInfo["LinkTel1"];
                                                LinkMobile1 = drBTypeInfo["LinkMobile1"];
                                                LinkEMail1 = drBTypeInfo["LinkEMail1"];
                                                LinkAddress1 = drBTypeInfo["LinkAddress1"];
                                                LinkComment1 = drBTypeInfo["LinkComment1"];
                                                LinkMan2 = drBTypeInfo["LinkMan2"];
                                                LinkSex2 = drBTypeInfo["LinkSex2"];
                                                LinkBirthday2 = drBTypeInfo["LinkBirthDay2"];
                                                LinkJob2 = drBTypeInfo["LinkJob2"];
                                                LinkPost2 = drBTypeInfo["LinkPost2"];
                                                LinkTel2 = drBTypeInfo["LinkTel2"];
                                                LinkMobile2 = drBTypeInfo["LinkMobile2"];
                                                LinkEMail2 = drBTypeInfo["LinkEMail2"];
                                                LinkAddress2 = drBTypeInfo["LinkAddress2"];
                                                LinkComment2 = drBTypeInfo["LinkComment2"];
                                                break;
                                            case 1:
                                                LinkMan2 = drBTypeInfo["LinkMan2"];
                                                LinkSex2 = drBTypeInfo["LinkSex2"];
                                                LinkBirthday2 = drBTypeInfo["LinkBirthDay2"];
                                                LinkJob2 = drBTypeInfo["LinkJob2"];
                                                LinkPost2 = drBTypeInfo["LinkPost2"];
                                                LinkTel2 = drBTypeInfo["LinkTel2"];
                                                LinkMobile2 = drBTypeInfo["LinkMobile2"];
                                                LinkEMail2 = drBTypeInfo["LinkEMail2"];
                                                LinkAddress2 = drBTypeInfo["LinkAddress2"];
                                                LinkComment2 = drBTypeInfo["LinkComment2"];
                                                break;
                                        }
                                        // The V3 TypeID comes from the matched row. CRM supplies
                                        // the user code, name, address, post code, tax number,
                                        // account, comment, phone, web address, e-mail, fax and
                                        // bank name. The following lines copy the remaining btype
                                        // columns from the existing row, so the update resends
                                        // them unchanged instead of as DBNull.
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@TypeID", drBTypeInfo["TypeID"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@UserCode", dr["SerialNumber"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@FullName", dr["Name"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@TelAndAddress", dr["FullAddress"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@PostCode", dr["Field5"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@TaxNumber", dr["Field3"]);
                                        if (cmdBTypeInfoFac2.Parameters.Contains("@Account"))
                                            erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Account", dr["Field2"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Comment", dr["Description"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Tel1", dr["TelePhone"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@WWW", dr["Field4"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Email", dr["Email"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Fax", dr["Fax"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@BankName", dr["Field6"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Name", drBTypeInfo["Name"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Area", drBTypeInfo["Area"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Person", drBTypeInfo["Person"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Tel2", drBTypeInfo["Tel2"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Tel3", drBTypeInfo["Tel3"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Bank", drBTypeInfo["Bank"]);
                                        // A blank V3 CreateDate becomes today's short date.
                                        // Otherwise the stored date is resent as a short date
                                        // string, which drops its time of day.
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@CreateDate", string.IsNullOrEmpty(drBTypeInfo["CreateDate"].ToString()) ? System.DateTime.Now.ToShortDateString() : Convert.ToDateTime(drBTypeInfo["CreateDate"]).ToShortDateString());
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@PyCode", drBTypeInfo["PyCode"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Price", drBTypeInfo["Price"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@AreaTypeID", drBTypeInfo["AreaTypeID"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@Client", drBTypeInfo["Client"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@ARTotal00", drBTypeInfo["ARTotal00"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@APTotal00", drBTypeInfo["APTotal00"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@ARLimit", drBTypeInfo["ARLimit"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@ARLimitTime", drBTypeInfo["ARLimitTime"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@paymentLTime", drBTypeInfo["paymentLTime"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@SaleZekou", drBTypeInfo["SaleZekou"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@BuyZekou", drBTypeInfo["BuyZekou"]);
                                        if (cmdBTypeInfoFac2.Parameters.Contains("@bankandacount"))
                                            erpdb.SetParameterValue(cmdBTypeInfoFac2, "@bankandacount", drBTypeInfo["BankAndAcount"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkMan1", LinkMan1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkSex1", LinkSex1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkBirthDay1", LinkBirthday1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkJob1", LinkJob1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkCall1", LinkCall1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkTel1", LinkTel1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkMobile1", LinkMobile1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkEMail1", LinkEMail1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkPost1", LinkPost1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkAddress1", LinkAddress1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkComment1", LinkComment1);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkMan2", LinkMan2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkSex2", LinkSex2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkBirthDay2", LinkBirthday2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkJob2", LinkJob2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkCall2", LinkCall2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkTel2", LinkTel2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkMobile2", LinkMobile2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkEMail2", LinkEMail2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkPost2", LinkPost2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkAddress2", LinkAddress2);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac2, "@LinkComment2", LinkComment2);
                                        try
                                        {
                                            erpdb.ExecuteNonQuery(cmdBTypeInfoFac2);
                                            // Same rule as for the insert: only a zero return
                                            // stamps updateTime on the CRM customer.
                                            nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdBTypeInfoFac2, "@RETURN_VALUE"));
                                            if (nReturn != 0)
                                                errs.AppendLine(string.Format("【{0}】修改失败。", dr["name"]));
                                            else
                                            {
                                                db.SetParameterValue(cmdIVUpdateTime, "TypeID", dr["TypeID"]);
                                                db.ExecuteNonQuery(cmdIVUpdateTime);
                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                            errs.AppendLine(string.Format("从CRM到V3同步客户【{0}】发生try--catch错误：{1}！", dr["name"].ToString(), ex.Message));
                                        }
                                    }
                                }
                                // This runs once after the loop, whether or not any row failed.
                                // When btype has a denominatedid column, every btype row with a
                                // NULL or empty denominatedid gets its own typeId, including rows
                                // this run never touched. The command is built by db but executed
                                // by erpdb, so the statement runs on the V3 database.
                                DbCommand denominatedidCommand = db.GetSqlStringCommand(@"
                                                                        IF EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[btype]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 AND name = 'denominatedid' ) 
                                                                        BEGIN
	                                                                        update btype set denominatedid=typeId where ISNULL(denominatedid,'') = ''
                                                                        END
                                                                    ");
                                erpdb.ExecuteNonQuery(denominatedidCommand);
                            }
                            break;
                        case 1://1:deptdect变量从V3到CRM
                            {
                                // With syncVip 0 only btype columns are read. Otherwise
                                // nVipCardSign is left-joined on btypeid, so each customer row
                                // also carries its VIP card columns, or NULLs when it has none. A
                                // customer with several cards yields one row per card.
                                if (syncVip == 0)
                                {
                                    cmdBTypeFac = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2 FROM dbo.btype where deleted = 0 and  Typeid like @Typeid and sonnum=0");
                                }
                                else
                                {
                                    cmdBTypeFac = erpdb.GetSqlStringCommand(@"
                                                      SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, a.Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2 ,b.bname,b.vipCardCode,b.bsex,bbirthday,btel,baddr,bpostcode,btrade,b.createDate,b.Comment as bcomment,b.VipCardId FROM dbo.btype a
                                                      left join nVipCardSign b on a.typeid = b.btypeid where a.deleted = 0 and  a.Typeid like @Typeid and sonnum=0");
                                }

                                // Appending % turns erpTypeId into a LIKE prefix: "00001" matches
                                // "00001" and every TypeID that starts with it. Only rows with
                                // sonnum 0 are read from that range.
                                erpTypeId = erpTypeId + "%";
                                erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId);
                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定V3节点下没有数据！";
                                    errCode = 0;
                                    return;
                                }

                                cmdBTypeFac = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                                db.AddInParameter(cmdBTypeFac, "TypeID", DbType.AnsiString, crmTypeId);
                                // The CRM category crmTypeId must exist in CRM_InterunitStyle. A
                                // null result ends the run with errCode -1 before any CRM write.
                                obj = db.ExecuteScalar(cmdBTypeFac);
                                if (obj == null)
                                {
                                    errMsg = "指定的crm主分类不存在！";
                                    errCode = -1;
                                    return;
                                }

                                // obj now holds the first contact classification id by SortOrder,
                                // or null when that table is empty. It is handed once to
                                // CrmLinkManAddInit, so every contact added in this run gets the
                                // same classification.
                                obj = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                                // CRM customers are matched by Name against the V3 FullName,
                                // contacts by customer id plus name, and VIP rows by customer id
                                // plus card code.
                                cmdBTypeFac1 = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                                db.AddInParameter(cmdBTypeFac1, "@Name", DbType.AnsiString);
                                cmdBTypeFac2 = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                                db.AddInParameter(cmdBTypeFac2, "@InterunitTypeID", DbType.AnsiString);
                                db.AddInParameter(cmdBTypeFac2, "@name", DbType.AnsiString);
                                DbCommand cmdVIFac = db.GetSqlStringCommand("select InterunitTypeID from CRM_InterunitVip where InterunitTypeID=@InterunitTypeID and cardCode=@cardcode");
                                db.AddInParameter(cmdVIFac, "@InterunitTypeID", DbType.AnsiString);
                                db.AddInParameter(cmdVIFac, "@cardcode", DbType.AnsiString);

                                // The four CRM commands come from CrmParametersInit. The add
                                // command receives dept and crmTypeId once for the whole run, and
                                // only the fields bound inside the loop change per customer.
                                cmdBTypeInfoFac = CrmParametersInit.CrmInterunitAddInit(this.db, dept, crmTypeId);
                                cmdBTypeInfoFac1 = CrmParametersInit.CrmLinkManAddInit(this.db, obj);
                                cmdBTypeInfoFacByUpd = CrmParametersInit.CrmInterunitModifyInit(this.db);
                                cmdBTypeInfoFac2 = CrmParametersInit.CrmLinkManModifyInit(this.db);
                                // The VIP insert and update are hand-written statements built once
                                // and rebound per row. The update keys on the customer id and card
                                // code, and vipCardId is written only by the insert.
                                sSQL = @"insert into CRM_InterunitVip(interunitTypeID,cardCode,cardType,name,sex,birthday,tel,[address],[postcode],trade,createDate,comment,vipCardId)
                                Values(@interunitTypeID,@cardCode,@cardType,@name,@sex,@birthday,@tel,@address,@postcode,@trade,@createDate,@comment,@vipCardId)";
                                DbCommand cmdCRM_InterunitVipIns = db.GetSqlStringCommand(sSQL);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "interunitTypeID", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "cardCode", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "cardType", DbType.DateTime);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "name", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "sex", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "birthday", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "tel", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "address", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "postcode", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "trade", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "createDate", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "comment", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipIns, "vipCardId", DbType.AnsiString);
                                string sSQLByUpd = "update CRM_InterunitVip set  cardType=@cardType,name=@name,sex=@sex,birthday=@birthday,tel=@tel,[address]=@address,[postcode]=@postcode,trade=@trade,createDate=@createDate,comment=@comment where InterunitTypeID=@interunitTypeID and cardCode=@cardCode";
                                DbCommand cmdCRM_InterunitVipUpd = db.GetSqlStringCommand(sSQLByUpd);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "interunitTypeID", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "cardCode", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "cardType", DbType.DateTime);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "name", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "sex", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "birthday", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "tel", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "address", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "postcode", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "trade", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "createDate", DbType.AnsiString);
                                db.AddInParameter(cmdCRM_InterunitVipUpd, "comment", DbType.AnsiString);
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // A V3 FullName with no CRM customer of that Name is added;
                                    // otherwise the found CRM TypeID is updated. This lookup sits
                                    // outside the try, so its exceptions end the whole call.
                                    db.SetParameterValue(cmdBTypeFac1, "Name", dr["FullName"]);
                                    objInterunitType = db.ExecuteScalar(cmdBTypeFac1);
                                    try
                                    {
                                        if (objInterunitType == null)
                                        {
                                            // Field map from V3 to CRM: UserCode to SerialNumber,
                                            // Tel1 to Telephone, Comment to Description, and
                                            // TelAndAddress to Field1. BankAndAcount goes to
                                            // Field2, TaxNumber to Field3, WWW to Field4, PostCode
                                            // to Field5 and BankName to Field6. Every value is
                                            // passed through Utility.ConvertToStr first.
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                            db.SetParameterValue(cmdBTypeInfoFac, "chvField6", Utility.ConvertToStr(dr["BankName"]));
                                            db.ExecuteNonQuery(cmdBTypeInfoFac);
                                            // chvTypeID returns the id of the new CRM customer. It
                                            // becomes the owner of the VIP row and of the contacts
                                            // added below.
                                            objInterunitType = db.GetParameterValue(cmdBTypeInfoFac, "chvTypeID");
                                            nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdBTypeInfoFac, "RETURN_VALUE"));
                                            // -101 and -102 get their own texts, customer already
                                            // exists and duplicate customer number. Any other
                                            // non-zero return is logged as unknown. In every
                                            // failure case no VIP row or contact is added for that
                                            // customer.
                                            if (nReturn != 0)
                                            {
                                                switch (nReturn)
                                                {
                                                    case -101:
                                                        errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["FullName"])));
                                                        break;
                                                    case -102:
                                                        errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                                        break;
                                                    default:
                                                        errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // For a newly added customer a VIP row is inserted
                                                // only when syncVip is non-zero and the card code is
                                                // not empty. No existence check is needed, since the
                                                // customer did not exist before.
                                                if (syncVip != 0)
                                                {
                                                    if (Utility.ConvertToStr(dr["vipCardCode"]) != string.Empty)
                                                    {
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "interunitTypeID", objInterunitType);
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "cardCode", Utility.ConvertToStr(dr["vipCardCode"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "name", Utility.ConvertToStr(dr["bname"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "sex", Utility.ConvertToStr(dr["bsex"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "birthday", Utility.ConvertToStr(dr["bbirthday"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "tel", Utility.ConvertToStr(dr["btel"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "address", Utility.ConvertToStr(dr["baddr"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "postcode", Utility.ConvertToStr(dr["bpostcode"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "trade", Utility.ConvertToStr(dr["btrade"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "createDate", Utility.ConvertToStr(dr["createDate"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "comment", Utility.ConvertToStr(dr["bcomment"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "vipCardid", Utility.ConvertToStr(dr["vipCardid"]));
                                                        db.ExecuteNonQuery(cmdCRM_InterunitVipIns);
                                                    }
                                                }
                                                // Contacts are added only for non-empty names. Both
                                                // slots reuse one add command and rebind every
                                                // field, so slot 2 cannot inherit slot 1 values. A
                                                // true sex value maps to "Male" and anything else to
                                                // the other text.
                                                if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                                {
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvInterunitTypeID", objInterunitType);
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                                    db.ExecuteNonQuery(cmdBTypeInfoFac1);
                                                }
                                                if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                                {
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvInterunitTypeID", objInterunitType);
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                                    db.ExecuteNonQuery(cmdBTypeInfoFac1);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The existing CRM customer is overwritten with the V3
                                            // values. Typeid selects the row found by name, so the
                                            // CRM TypeID itself never changes.
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "chvField6", Utility.ConvertToStr(dr["BankName"]));
                                            db.SetParameterValue(cmdBTypeInfoFacByUpd, "Typeid", objInterunitType);
                                            db.ExecuteNonQuery(cmdBTypeInfoFacByUpd);
                                            // On update the VIP row is first looked up by customer
                                            // id and card code, then inserted when missing or
                                            // updated when found. With syncVip 0 no VIP statement
                                            // runs at all.
                                            if (syncVip != 0)
                                            {
                                                if (Utility.ConvertToStr(dr["vipCardCode"]) != string.Empty)
                                                {
                                                    db.SetParameterValue(cmdVIFac, "InterunitTypeID", objInterunitType);
                                                    db.SetParameterValue(cmdVIFac, "cardcode", Utility.ConvertToStr(dr["vipCardCode"]));
                                                    if (db.ExecuteScalar(cmdVIFac) == null)
                                                    {
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "interunitTypeID", objInterunitType);
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "cardCode", Utility.ConvertToStr(dr["vipCardCode"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "name", Utility.ConvertToStr(dr["bname"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "sex", Utility.ConvertToStr(dr["bsex"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "birthday", Utility.ConvertToStr(dr["bbirthday"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "tel", Utility.ConvertToStr(dr["btel"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "address", Utility.ConvertToStr(dr["baddr"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "postcode", Utility.ConvertToStr(dr["bpostcode"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "trade", Utility.ConvertToStr(dr["btrade"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "createDate", Utility.ConvertToStr(dr["createDate"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "comment", Utility.ConvertToStr(dr["bcomment"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipIns, "vipCardid", Utility.ConvertToStr(dr["vipCardid"]));
                                                        db.ExecuteNonQuery(cmdCRM_InterunitVipIns);
                                                    }
                                                    else
                                                    {
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "interunitTypeID", objInterunitType);
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "cardCode", Utility.ConvertToStr(dr["vipCardCode"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "name", Utility.ConvertToStr(dr["bname"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "sex", Utility.ConvertToStr(dr["bsex"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "birthday", Utility.ConvertToStr(dr["bbirthday"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "tel", Utility.ConvertToStr(dr["btel"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "address", Utility.ConvertToStr(dr["baddr"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "postcode", Utility.ConvertToStr(dr["bpostcode"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "trade", Utility.ConvertToStr(dr["btrade"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "createDate", Utility.ConvertToStr(dr["createDate"]));
                                                        db.SetParameterValue(cmdCRM_InterunitVipUpd, "comment", Utility.ConvertToStr(dr["bcomment"]));
                                                        db.ExecuteNonQuery(cmdCRM_InterunitVipUpd);
                                                    }
                                                }
                                            }
                                            // Each non-empty V3 contact slot is matched to a CRM
                                            // contact of this customer by name. No match adds one,
                                            // and a match updates it by its TypeID. CRM contacts
                                            // whose names match neither slot are left as they are.
                                            if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)//联系人一
                                            {
                                                db.SetParameterValue(cmdBTypeFac2, "InterunitTypeID", objInterunitType);
                                                db.SetParameterValue(cmdBTypeFac2, "name", dr["LinkMan1"]);
                                                objNature = db.ExecuteScalar(cmdBTypeFac2);
                                                if (objNature == null)
                                                {
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvInterunitTypeID", objInterunitType);
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                                    db.ExecuteNonQuery(cmdBTypeInfoFac1);
                                                }
                                                else
                                                {
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "TypeID", objNature);
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                                    db.ExecuteNonQuery(cmdBTypeInfoFac2);
                                                }
                                            }
                                            if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)//联系人二
                                            {
                                                db.SetParameterValue(cmdBTypeFac2, "InterunitTypeID", objInterunitType);
                                                db.SetParameterValue(cmdBTypeFac2, "name", dr["LinkMan2"]);
                                                objNature = db.ExecuteScalar(cmdBTypeFac2);
                                                if (objNature == null)
                                                {
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvInterunitTypeID", objInterunitType);
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac1, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                                    db.ExecuteNonQuery(cmdBTypeInfoFac1);
                                                }
                                                else
                                                {
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "TypeID", objNature);
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                                    db.SetParameterValue(cmdBTypeInfoFac2, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                                    db.ExecuteNonQuery(cmdBTypeInfoFac2);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any exception for this customer, including one from its
                                        // VIP row or contacts, is logged. Steps already completed
                                        // for the customer stay in CRM, and the loop moves to the
                                        // next row.
                                        errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生try--catch错误：{1}！", dr["FullName"], ex.Message));
                                    }
                                }
                            }
                            break;
                    }
                    break;
                #region 商品数据
                case "commodity"://商品
                case "csingle":
                    strUserCodeByCrm = "商品";
                    switch (direction)
                    {
                        case 0:
                            {
                                // commodity reads the CRM_Commodity rows whose style is crmTypeId,
                                // and csingle reads the row whose TypeID is crmTypeId. Both keep
                                // only rows never stamped or changed after their stamp. Example: a
                                // row with updateTime 10:00 and ModifyDate 10:05 is picked, and
                                // after a successful write its updateTime becomes later, so the
                                // next run skips it.
                                if (strObject.ToLower() == "commodity")
                                {
                                    cmdBTypeFac = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                    db.AddInParameter(cmdBTypeFac, "@TypeID", DbType.AnsiString, crmTypeId);
                                    ds3 = db.ExecuteDataSet(cmdBTypeFac);
                                    if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0)
                                    {
                                        errMsg = "没有商品数据需要同步！";
                                        errCode = 0;
                                        return;
                                    }
                                }
                                else if (strObject.ToLower() == "csingle")
                                {
                                    cmdBTypeFac = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where TypeID=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                                    db.AddInParameter(cmdBTypeFac, "@TypeID", DbType.AnsiString, crmTypeId);
                                    ds3 = db.ExecuteDataSet(cmdBTypeFac);
                                    if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0)
                                    {
                                        errMsg = "没有商品数据需要同步！";
                                        errCode = 0;
                                        return;
                                    }
                                }
                                else
                                    throw new Exception("无法确定同步类型。");
                                // Stamping updateTime with getdate() after a V3 write is what
                                // removes a product from the next run's selection.
                                DbCommand cmdPInfoUpdateTime = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                                db.AddInParameter(cmdPInfoUpdateTime, "TypeID", DbType.AnsiString);
                                // The V3 parent node erpTypeId must exist as an undeleted ptype
                                // row; otherwise the run ends with errCode -1 and nothing written.
                                cmdBTypeFac = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                                erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId);

                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的V3商品节点不存在！";
                                    errCode = -1;
                                    return;
                                }
                                // A V3 product matches when its full name equals the CRM Name or
                                // its user code equals the CRM SerialNumber, among rows whose
                                // deleted is not 1. top 1 without ORDER BY returns any one of
                                // several matches.
                                DbCommand cmdInVInfoFac = erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where (Fullname=@Fullname or usercode=@usercode) and deleted <> 1");
                                erpdb.AddInParameter(cmdInVInfoFac, "Fullname", DbType.AnsiString);
                                erpdb.AddInParameter(cmdInVInfoFac, "usercode", DbType.AnsiString);

                                // QP_Gp_InsertP's discovered parameters are preset once. @parid is
                                // erpTypeId and @dbname is "ptype", and @sortid and the four unit
                                // ids are 1. The long list of prices, rates, counts and flags is
                                // 0, and everything else is DBNull until bound per row.
                                sSQL = "QP_Gp_InsertP";
                                cmdBTypeInfoFac = erpdb.GetStoredProcCommand(sSQL);
                                erpdb.DiscoverParameters(cmdBTypeInfoFac);
                                foreach (DbParameter parmater in cmdBTypeInfoFac.Parameters)
                                {
                                    if (parmater.Direction == ParameterDirection.Output) continue;
                                    string str = parmater.ParameterName.ToLower();
                                    switch (str)
                                    {
                                        case "@parid":
                                            parmater.Value = erpTypeId;
                                            break;
                                        case "@dbname":
                                            parmater.Value = "ptype";
                                            break;
                                        case "@sortid": //向erp添加商品信息相应的sortid字段
                                        case "@baseunitid":
                                        case "@stockunitid":
                                        case "@buyunitid":
                                        case "@saleunitid":
                                            parmater.Value = 1;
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
                                            parmater.Value = 0;
                                            break;
                                        default:
                                            parmater.Value = System.DBNull.Value;
                                            break;
                                    }
                                    if (parmater.Value == null)
                                        parmater.Value = System.DBNull.Value;
                                }
                                // Existing products are updated by plain SQL on six columns, keyed
                                // by the matched V3 TypeId. Every other ptype column keeps its
                                // value.
                                DbCommand cmdPInfoFac2 = erpdb.GetSqlStringCommand(@"Update Ptype set UserCode=@UserCode,FullName=@FullName,Standard=@Standard,Area=@Area,Preprice1=@Preprice1,Comment=@Comment where TypeId=@TypeID");
                                erpdb.AddInParameter(cmdPInfoFac2, "@UserCode", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "@FullName", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "@Standard", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "@Area", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "@Preprice1", DbType.Decimal);
                                erpdb.AddInParameter(cmdPInfoFac2, "@Comment", DbType.String);
                                erpdb.AddInParameter(cmdPInfoFac2, "@TypeID", DbType.String);

                                foreach (DataRow dr in ds3.Tables[0].Rows)
                                {
                                    erpdb.SetParameterValue(cmdInVInfoFac, "Fullname", dr["name"]);
                                    // The user code bound for the lookup is the same GetByteString
                                    // value that the insert and update send. A product written by
                                    // an earlier run therefore still matches by code after its CRM
                                    // name has changed.
                                    erpdb.SetParameterValue(cmdInVInfoFac, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                    ds1 = erpdb.ExecuteDataSet(cmdInVInfoFac);
                                    if (ds1.Tables[0].Rows.Count == 0)
                                    {
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@FullName", FunCommon.GetByteString(dr["Name"], 66));
                                        // @Pycode comes from Utility.GetPYString applied to the
                                        // CRM name. The CRM price feeds both @PreBuyPrice1 and
                                        // @PreSalePrice1, and an empty price is sent as "0".
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Pycode", Utility.GetPYString(dr["name"].ToString()));

                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Standard", FunCommon.GetByteString(dr["Field1"], 10));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Area", FunCommon.GetByteString(dr["Field2"], 20));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@Comment", FunCommon.GetByteString(dr["Description"], 66));
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@PreBuyPrice1", dr["Price"].ToString() == "" ? "0" : dr["Price"]);
                                        erpdb.SetParameterValue(cmdBTypeInfoFac, "@PreSalePrice1", dr["Price"].ToString() == "" ? "0" : dr["Price"]);
                                        try
                                        {
                                            erpdb.ExecuteNonQuery(cmdBTypeInfoFac);
                                            // Only a zero return stamps updateTime. A failed
                                            // insert leaves the CRM row unstamped, so the next run
                                            // selects it again.
                                            nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdBTypeInfoFac, "RETURN_VALUE"));
                                            if (nReturn != 0)
                                                errs.AppendLine(string.Format("【{0}】添加失败。",dr["name"].ToString()));
                                            else
                                            {
                                                db.SetParameterValue(cmdPInfoUpdateTime, "TypeID", dr["TypeID"]);
                                                db.ExecuteNonQuery(cmdPInfoUpdateTime);
                                            }
                                        }
                                        catch (Exception ex)
                                        {

                                            errs.AppendLine(string.Format("从CRM到V3同步商品【{0}】发生try--catch错误：{1}！", dr["name"].ToString(), ex.Message));
                                        }
                                    }
                                    else
                                    {
                                        drBTypeInfo = ds1.Tables[0].Rows[0];
                                        erpdb.SetParameterValue(cmdPInfoFac2, "TypeID", drBTypeInfo["TypeID"]);
                                        erpdb.SetParameterValue(cmdPInfoFac2, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                        erpdb.SetParameterValue(cmdPInfoFac2, "FullName", FunCommon.GetByteString(dr["Name"], 66));
                                        erpdb.SetParameterValue(cmdPInfoFac2, "Standard", FunCommon.GetByteString(dr["Field1"], 40));
                                        erpdb.SetParameterValue(cmdPInfoFac2, "Area", FunCommon.GetByteString(dr["Field2"], 30));
                                        erpdb.SetParameterValue(cmdPInfoFac2, "Preprice1", dr["Price"]);
                                        erpdb.SetParameterValue(cmdPInfoFac2, "Comment", FunCommon.GetByteString(dr["Description"], 256));
                                        try
                                        {
                                            // The update has no return check: once ExecuteNonQuery
                                            // returns, CRM is stamped even when no V3 row changed.
                                            erpdb.ExecuteNonQuery(cmdPInfoFac2);
                                            db.SetParameterValue(cmdPInfoUpdateTime, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(cmdPInfoUpdateTime);
                                        }
                                        catch (Exception ex)
                                        {

                                            errs.AppendLine(string.Format("从CRM到V3同步商品【{0}】发生try--catch错误：{1}！", dr["name"].ToString(), ex.Message));
                                        }
                                    }
                                }
                            }
                            break;
                        case 1:
                            {
                                // "00000" reads every undeleted product with sonnum 0. Any other
                                // id is used as a LIKE prefix, for example "00002" becomes
                                // "00002%".
                                if (erpTypeId == "00000")
                                {
                                    cmdBTypeFac = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where deleted=0 and sonnum=0");
                                }
                                else
                                {
                                    cmdBTypeFac = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where deleted=0 and Typeid like @Typeid and sonnum=0");
                                    erpTypeId = erpTypeId + "%";
                                    erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId);
                                }
                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定V3节点下没有数据！";
                                    errCode = 0;
                                    return;
                                }
                                //crm商品大类
                                objNature = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                                //crm商品中类
                                objTrade = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                                //crm商品小类
                                objInterunitType = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                                // An empty classification table gives 0 instead of null for that
                                // level, so the matching preset parameter below receives 0.
                                if (objNature == null) objNature = 0;
                                if (objTrade == null) objTrade = 0;
                                if (objInterunitType == null) objInterunitType = 0;
                                // A CRM product is matched to the V3 one by CRM Name equal to V3
                                // FullName; codes play no part in this direction.
                                cmdBTypeFac1 = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                                db.AddInParameter(cmdBTypeFac1, "@Name", DbType.AnsiString);

                                sSQL = "spCRM_CommodityAdd";
                                cmdBTypeInfoFac1 = db.GetStoredProcCommand(sSQL);
                                db.DiscoverParameters(cmdBTypeInfoFac1);
                                // spCRM_CommodityAdd is preset once. The creator is
                                // ConstDefined.AdminTypeID, the three classification ids go to
                                // their levels, the cost and display values are 0, and the
                                // department is dept. Everything else starts as DBNull.
                                foreach (DbParameter parmater in cmdBTypeInfoFac1.Parameters)
                                {
                                    if (parmater.Direction == ParameterDirection.Output) continue;
                                    string str = parmater.ParameterName.ToLower();
                                    switch (str)
                                    {
                                        case "@chvcreatortypeid":
                                            parmater.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                            break;
                                        case "@intclassification1":
                                            parmater.Value = objNature;
                                            break;
                                        case "@intclassification2":
                                            parmater.Value = objTrade;
                                            break;
                                        case "@intclassification3":
                                            // The object held by objInterunitType is stored in the
                                            // parameter here. Reassigning that variable inside the
                                            // loop below leaves @intclassification3 unchanged.
                                            parmater.Value = objInterunitType;
                                            break;
                                        case "@chvcostsprice":
                                        case "@chvcostround":
                                        case "@chvcostunit":
                                        case "@chvrepariround":
                                        case "@chvrepariunit":
                                        case "@intdepartmentrange":
                                        case "@intisorderformshow":
                                        case "@intisorderformpriceshow":
                                            parmater.Value = 0;
                                            break;
                                        case "@chvdepartment":
                                            parmater.Value = dept;
                                            break;
                                        default:
                                            parmater.Value = System.DBNull.Value;
                                            break;
                                    }
                                    if (parmater.Value == null)
                                        parmater.Value = System.DBNull.Value;
                                }
                                DbCommand cmdPInfoFac2 = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                                db.AddInParameter(cmdPInfoFac2, "chvSerialNumber", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "chvName", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "Price", DbType.Decimal);
                                db.AddInParameter(cmdPInfoFac2, "chvDescription", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "chvField1", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "chvField2", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "Typeid", DbType.AnsiString);
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    db.SetParameterValue(cmdBTypeFac1, "@Name", dr["FullName"]);
                                    objInterunitType = db.ExecuteScalar(cmdBTypeFac1);
                                    try
                                    {
                                        if (objInterunitType == null)
                                        {
                                            // New CRM products get style crmTypeId. preprice1
                                            // becomes the CRM price, Comment the description,
                                            // Standard Field1 and Area Field2, which is the
                                            // reverse of the CRM-to-V3 mapping.
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvStyle", crmTypeId);
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvName", Utility.ConvertToStr(dr["FullName"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@numPrice", Utility.ConvertToDec(dr["preprice1"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvField1", Utility.ConvertToStr(dr["Standard"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvField2", Utility.ConvertToStr(dr["Area"]));
                                            db.ExecuteNonQuery(cmdBTypeInfoFac1);
                                            nReturn = Convert.ToInt32(db.GetParameterValue(cmdBTypeInfoFac1, "RETURN_VALUE"));
                                            // -101 is reported as a duplicate product number and
                                            // any other non-zero return as unknown. A successful
                                            // add writes nothing further for the row.
                                            if (nReturn != 0)
                                                switch (nReturn)
                                                {
                                                    case -101:
                                                        errs.AppendLine(string.Format("从V3到CRM同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                                        break;
                                                    default:
                                                        errs.AppendLine(string.Format("从V3到CRM同步商品【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                                        break;
                                                }
                                        }
                                        else
                                        {
                                            // The update also sets ModifyDate to GETDATE(), which
                                            // makes updateTime < ModifyDate true. The next
                                            // CRM-to-V3 run therefore picks this product up again
                                            // and writes it back to V3.
                                            db.SetParameterValue(cmdPInfoFac2, "@chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvName", Utility.ConvertToStr(dr["FullName"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@Price", Utility.ConvertToDec(dr["preprice1"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvField1", Utility.ConvertToStr(dr["Standard"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvField2", Utility.ConvertToStr(dr["Area"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@Typeid", objInterunitType);
                                            db.ExecuteNonQuery(cmdPInfoFac2);
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                        errs.AppendLine(string.Format("从V3到CRM同步商品【{0}】发生try--catch错误：{1}！", dr["FullName"].ToString(), ex.Message));
                                    }
                                }
                            }
                            break;
                    }
                    break;
                #endregion
                #region 职员数据
                case "employee"://职员
                    strUserCodeByCrm = "职员";
                    switch (direction)
                    {
                        case 0:
                            {
                                // Reads active CRM employees, except TypeID '0000000000', that
                                // were never stamped or changed after their stamp. No crmTypeId
                                // filter applies in this direction.
                                cmdBTypeFac = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Gender, Birthday,Duty,Telephone,Fax,MobilePhone,Email,Description,Field1,Field2, Name from CRM_Employee where typeid<>'0000000000' and IsActive=1 and (updateTime is null or updateTime<ModifyDate)");
                                ds3 = db.ExecuteDataSet(cmdBTypeFac);
                                if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有职员数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                                DbCommand cmdPInfoUpdateTime = db.GetSqlStringCommand("update CRM_Employee set updateTime=getdate() where typeid=@TypeID");
                                db.AddInParameter(cmdPInfoUpdateTime, "@TypeID", DbType.AnsiString);

                                // The V3 node must exist, be undeleted and differ from '00000'.
                                // Apart from this check erpTypeId is not read in this direction,
                                // because new employees go under the fixed parent preset below.
                                cmdBTypeFac = erpdb.GetSqlStringCommand("select 1 from employee where typeId=@typeId and deleted=0 and typeid<>'00000'");
                                erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId);

                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的V3职员节点不存在！";
                                    errCode = -1;
                                    return;
                                }
                                // A V3 employee is matched by full name only. The CRM department
                                // is found through CRM_Employee by the same employee name and then
                                // matched by full name to a V3 department.
                                DbCommand cmdInVInfoFac = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.employee where Fullname=@Fullname");
                                erpdb.AddInParameter(cmdInVInfoFac, "@Fullname", DbType.AnsiString);
                                DbCommand cmdPInfoFac1 = db.GetSqlStringCommand("SELECT top 1 Name FROM dbo.CRM_Department WHERE TypeID in (SELECT Department FROM CRM_Employee  WHERE Name=@Name)");
                                db.AddInParameter(cmdPInfoFac1, "@Name", DbType.AnsiString);
                                DbCommand cmdInDeptInfoFac = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.Department where Fullname=@Fullname");
                                erpdb.AddInParameter(cmdInDeptInfoFac, "@Fullname", DbType.AnsiString);

                                sSQL = "Gp_InsertE";
                                cmdBTypeInfoFac = erpdb.GetStoredProcCommand(sSQL);
                                erpdb.DiscoverParameters(cmdBTypeInfoFac);
                                // Gp_InsertE is preset once. @parid and @stypeid get "00001",
                                // @btypeid "00000" and @dtypeid "00002", which is replaced per row
                                // by the matched department. @marriage is false, @jobtime is
                                // "2050-01-01", @pycode is a fixed text, @tichengrate is 0 and
                                // @maxpre a fixed number, and the rest is DBNull.
                                foreach (DbParameter parmater in cmdBTypeInfoFac.Parameters)
                                {
                                    if (parmater.Direction == ParameterDirection.Output) continue;
                                    string str = parmater.ParameterName.ToLower();
                                    switch (str)
                                    {
                                        case "@parid":
                                        case "@stypeid":
                                            parmater.Value = "00001";
                                            break;
                                        case "@dbname":
                                            parmater.Value = "employee";
                                            break;
                                        case "@btypeid":
                                            parmater.Value = "00000";
                                            break;
                                        case "@marriage":
                                            parmater.Value = false;
                                            break;
                                        case "@jobtime":
                                            parmater.Value = "2050-01-01";
                                            break;
                                        case "@dtypeid":
                                            parmater.Value = "00002";
                                            break;
                                        case "@pycode":
                                            parmater.Value = "fdsfdsfds";
                                            break;
                                        case "@tichengrate":
                                            parmater.Value = 0;
                                            break;
                                        case "@maxpre":
                                            parmater.Value = -999999999918.99;
                                            break;
                                        default:
                                            parmater.Value = System.DBNull.Value;
                                            break;
                                    }
                                    if (parmater.Value == null)
                                        parmater.Value = System.DBNull.Value;
                                }

                                DbCommand cmdPInfoFac2 = erpdb.GetSqlStringCommand(@"Update employee set UserCode=@UserCode,FullName=@FullName,Tel=@Tel,Comment=@Comment,Sex=@Sex,
                                                                    BirthDay=@BirthDay,Job=@Job,Mob=@Mob,Mail=@Mail where TypeId=@TypeID");
                                erpdb.AddInParameter(cmdPInfoFac2, "UserCode", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "FullName", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "Tel", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "Comment", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "Sex", DbType.Boolean);
                                erpdb.AddInParameter(cmdPInfoFac2, "BirthDay", DbType.DateTime);
                                erpdb.AddInParameter(cmdPInfoFac2, "Job", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "Mob", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "Mail", DbType.AnsiString);
                                erpdb.AddInParameter(cmdPInfoFac2, "TypeID", DbType.AnsiString);
                                foreach (DataRow dr in ds3.Tables[0].Rows)
                                {
                                    erpdb.SetParameterValue(cmdInVInfoFac, "@Fullname", dr["name"]);
                                    ds1 = erpdb.ExecuteDataSet(cmdInVInfoFac);
                                    db.SetParameterValue(cmdPInfoFac1, "@Name", dr["name"]);
                                    // dt1 stays null when CRM has no department for this employee
                                    // name. These two department lookups and the name lookup above
                                    // run outside the try, so their exceptions end the whole call.
                                    DataTable dt1 = null;

                                    DataTable dt2 = db.ExecuteDataSet(cmdPInfoFac1).Tables[0];
                                    if (dt2 != null && dt2.Rows.Count > 0)
                                    {
                                        DataRow dr1 = dt2.Rows[0];
                                        erpdb.SetParameterValue(cmdInDeptInfoFac, "@Fullname", dr1["name"]);
                                        dt1 = erpdb.ExecuteDataSet(cmdInDeptInfoFac).Tables[0];
                                    }
                                    try
                                    {
                                        // A new V3 employee is added only when its CRM department
                                        // name exists as a V3 department. Otherwise the row is
                                        // logged and left unstamped, so it is tried again on the
                                        // next run.
                                        if (ds1.Tables[0].Rows.Count == 0)
                                        {
                                            if (dt1 != null && dt1.Rows.Count > 0)
                                            {
                                                DataRow dr1 = dt1.Rows[0];
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@DtypeID", FunCommon.GetByteString(dr1["TypeID"], 50));
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@FullName", FunCommon.GetByteString(dr["Name"], 66));
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@Tel", FunCommon.GetByteString(dr["Telephone"], 20));
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@Comment", FunCommon.GetByteString(dr["Description"], 256));
                                                // Sex compares the lowercased Gender with "male", so
                                                // "Male" and "MALE" both give true and any other
                                                // text false.
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@Sex", (Utility.ConvertToStr(dr["Gender"]).ToLower() == "male" ? 1 : 0) == 1);
                                                // A birthday text that does not parse, or that
                                                // equals 1900-01-01, is sent as 2050-01-01. For
                                                // example, an empty Birthday goes to V3 as
                                                // 2050-01-01, and the V3-to-CRM path maps 2050-01-01
                                                // back to 1900-01-01.
                                                if (DateTime.TryParse(Utility.ConvertToStr(dr["Birthday"]), out dtmTemp))
                                                {
                                                    if (dtmTemp == new DateTime(1900, 1, 1))
                                                        dtmTemp = new DateTime(2050, 1, 1);
                                                }
                                                else
                                                    dtmTemp = new DateTime(2050, 1, 1);
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@BirthDay", dtmTemp.ToShortDateString());
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@Job", dr["Duty"]);
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@Mob", FunCommon.GetByteString(dr["MobilePhone"], 50));
                                                erpdb.SetParameterValue(cmdBTypeInfoFac, "@Mail", FunCommon.GetByteString(dr["Email"], 50));
                                                erpdb.ExecuteNonQuery(cmdBTypeInfoFac);
                                                nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdBTypeInfoFac, "@RETURN_VALUE"));
                                                // -3, -10, -31 and -101 are all reported as a
                                                // duplicate employee number or name, and other
                                                // non-zero codes by name only. Only a zero return
                                                // stamps updateTime.
                                                if (nReturn == -3 || nReturn == -10 || nReturn == -31 || nReturn == -101)
                                                {
                                                    errs.AppendLine(string.Format("【{0}】,职员编号或名称{1}重复", dr["name"], dr["SerialNumber"]));
                                                }
                                                else if (nReturn != 0)
                                                    errs.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                                else
                                                {
                                                    db.SetParameterValue(cmdPInfoUpdateTime, "TypeID", dr["TypeID"]);
                                                    db.ExecuteNonQuery(cmdPInfoUpdateTime);
                                                }
                                            }
                                            else
                                            {
                                                errs.AppendLine(string.Format("【{0}】", dr["name"].ToString() + "在V3中部门不存在"));
                                            }
                                        }
                                        else
                                        {
                                            // An existing V3 employee is updated whatever its
                                            // department, and the department is not changed.
                                            // Birthday is sent without the date mapping used on
                                            // insert, so a CRM 1900-01-01 stays 1900-01-01. CRM is
                                            // stamped without a return check.
                                            drBTypeInfo = ds1.Tables[0].Rows[0];
                                            erpdb.SetParameterValue(cmdPInfoFac2, "TypeID", drBTypeInfo["TypeID"]);
                                            erpdb.SetParameterValue(cmdPInfoFac2, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                            erpdb.SetParameterValue(cmdPInfoFac2, "FullName", FunCommon.GetByteString(dr["Name"], 66));
                                            erpdb.SetParameterValue(cmdPInfoFac2, "Tel", FunCommon.GetByteString(dr["Telephone"], 20));
                                            erpdb.SetParameterValue(cmdPInfoFac2, "Comment", FunCommon.GetByteString(dr["Description"], 256));
                                            erpdb.SetParameterValue(cmdPInfoFac2, "Sex", (Utility.ConvertToStr(dr["Gender"]).ToLower() == "male" ? 1 : 0) == 1);
                                            erpdb.SetParameterValue(cmdPInfoFac2, "BirthDay", dr["Birthday"]);
                                            erpdb.SetParameterValue(cmdPInfoFac2, "Job", dr["Duty"]);
                                            erpdb.SetParameterValue(cmdPInfoFac2, "Mob", FunCommon.GetByteString(dr["MobilePhone"], 50));//根据v3改的mob
                                            erpdb.SetParameterValue(cmdPInfoFac2, "Mail", FunCommon.GetByteString(dr["Email"], 50));
                                            erpdb.ExecuteNonQuery(cmdPInfoFac2);
                                            db.SetParameterValue(cmdPInfoUpdateTime, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(cmdPInfoUpdateTime);

                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        errs.AppendLine(string.Format("从CRM到V3同步职员【{0}】发生try--catch错误：{1}！", dr["name"].ToString(), ex.Message));
                                    }
                                }
                            }
                            break;
                        case 1:
                            {
                                // Reads undeleted V3 employees with sonnum 0 under the erpTypeId
                                // prefix. Unlike products, "00000" has no special meaning here and
                                // is used as a prefix like any other id.
                                cmdBTypeFac = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Tel, Comment, BirthDay, Job,Mob,Mail,Sex FROM dbo.employee where Typeid like @Typeid and sonnum=0 and deleted=0");
                                erpTypeId = erpTypeId + "%";
                                erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId);
                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定V3节点下没有数据！";
                                    errCode = 0;
                                    return;
                                }
                                // The default style is the first CRM_EmployeeStyle id by
                                // SortOrder, or 0 when that table is empty. It is preset once for
                                // every new CRM employee.
                                objNature = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_EmployeeStyle order by SortOrder asc");
                                if (objNature == null) objNature = 0;
                                cmdBTypeFac1 = db.GetSqlStringCommand("select typeid from CRM_Employee where Name=@Name");
                                db.AddInParameter(cmdBTypeFac1, "@Name", DbType.AnsiString);

                                sSQL = "spCRM_EmployeeAdd";
                                cmdBTypeInfoFac1 = db.GetStoredProcCommand(sSQL);
                                db.DiscoverParameters(cmdBTypeInfoFac1);
                                // spCRM_EmployeeAdd is preset once. The creator is
                                // ConstDefined.AdminTypeID, the style is the default above, the
                                // department is dept, @issl is 1, two fields are empty strings and
                                // @employeeobjectstyle is "Employee". Everything else starts as
                                // DBNull.
                                foreach (DbParameter parmater in cmdBTypeInfoFac1.Parameters)
                                {
                                    if (parmater.Direction == ParameterDirection.Output) continue;
                                    string str = parmater.ParameterName.ToLower();
                                    switch (str)
                                    {
                                        case "@chvcreatortypeid":
                                            parmater.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                            break;
                                        case "@nserviceclassification3":
                                            parmater.Value = 0;
                                            break;
                                        case "@intstyle":
                                            parmater.Value = objNature;
                                            break;
                                        case "@chvdepartment":
                                            parmater.Value = dept;
                                            break;
                                        case "@issl":
                                            parmater.Value = 1;
                                            break;
                                        case "@chvisservice":
                                        case "@leadertypeid":
                                            parmater.Value = "";
                                            break;
                                        case "@employeeobjectstyle":
                                            parmater.Value = "Employee";
                                            break;
                                        default:
                                            parmater.Value = System.DBNull.Value;
                                            break;
                                    }
                                    if (parmater.Value == null)
                                        parmater.Value = System.DBNull.Value;
                                }
                                DbCommand cmdPInfoFac2 = db.GetSqlStringCommand(@"update CRM_Employee set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Gender] = @chvGender,
	                                                                        [Birthday] = @dtmBirthday,
	                                                                        [Duty] = @chvDuty,
	                                                                        [Telephone] = @chvTelephone,
	                                                                        [MobilePhone] = @chvMobilePhone,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription
                                                                            where TypeID=@Typeid");
                                db.AddInParameter(cmdPInfoFac2, "@chvSerialNumber", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@chvName", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@chvGender", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@dtmBirthday", DbType.DateTime);
                                db.AddInParameter(cmdPInfoFac2, "@chvDuty", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@chvTelephone", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@chvMobilePhone", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@chvEmail", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@chvDescription", DbType.AnsiString);
                                db.AddInParameter(cmdPInfoFac2, "@Typeid", DbType.AnsiString);
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    db.SetParameterValue(cmdBTypeFac1, "@Name", dr["FullName"]);
                                    objInterunitType = db.ExecuteScalar(cmdBTypeFac1);
                                    try
                                    {
                                        if (objInterunitType == null)
                                        {
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvSerialNumber", dr["UserCode"].ToString());
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvName", dr["FullName"].ToString());
                                            // A true sex value gives "Male" and anything else
                                            // "Female". The birthday goes opposite to the
                                            // CRM-to-V3 mapping: 2050-01-01, or text that does not
                                            // parse, becomes 1900-01-01.
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvGender", Utility.ConvertToBool(dr["sex"]) ? "Male" : "Female");
                                            if (DateTime.TryParse(Utility.ConvertToStr(dr["Birthday"]), out dtmTemp))
                                            {
                                                if (dtmTemp == new DateTime(2050, 1, 1))
                                                    dtmTemp = new DateTime(1900, 1, 1);
                                            }
                                            else
                                                dtmTemp = new DateTime(1900, 1, 1);
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@dtmBirthday", dtmTemp);
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvDuty", Utility.ConvertToStr(dr["Job"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvTelephone", Utility.ConvertToStr(dr["Tel"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvMobilePhone", Utility.ConvertToStr(dr["Mob"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvEmail", Utility.ConvertToStr(dr["Mail"]));
                                            db.SetParameterValue(cmdBTypeInfoFac1, "@chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                            db.ExecuteNonQuery(cmdBTypeInfoFac1);
                                            nReturn = Convert.ToInt32(erpdb.GetParameterValue(cmdBTypeInfoFac1, "@RETURN_VALUE"));
                                            // -101 is reported as a duplicate code. Any other
                                            // non-zero return logs only the name.
                                            if (nReturn == -101)
                                            {
                                                errs.AppendLine(string.Format("【{0}】编号重复", dr["FullName"].ToString()));
                                            }
                                            else if (nReturn != 0)
                                                errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));

                                        }
                                        else
                                        {
                                            // The update sets ModifyDate to GETDATE(), so the next
                                            // CRM-to-V3 run sees updateTime < ModifyDate and sends
                                            // the employee back to V3. Birthday goes over unmapped
                                            // here.
                                            db.SetParameterValue(cmdPInfoFac2, "@chvSerialNumber", dr["UserCode"].ToString());
                                            db.SetParameterValue(cmdPInfoFac2, "@chvName", dr["FullName"].ToString());
                                            db.SetParameterValue(cmdPInfoFac2, "@chvGender", Utility.ConvertToBool(dr["sex"]) ? "Male" : "Female");
                                            db.SetParameterValue(cmdPInfoFac2, "@dtmBirthday", dr["Birthday"]);
                                            db.SetParameterValue(cmdPInfoFac2, "@chvDuty", Utility.ConvertToStr(dr["Job"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvTelephone", Utility.ConvertToStr(dr["Tel"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvMobilePhone", Utility.ConvertToStr(dr["Mob"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvEmail", Utility.ConvertToStr(dr["Mail"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmdPInfoFac2, "@Typeid", objInterunitType);
                                            db.ExecuteNonQuery(cmdPInfoFac2);
                                        }
                                    }
                                    catch (Exception ex)
                                    {

                                        errs.AppendLine(string.Format("从V3到CRM同步职员【{0}】发生try--catch错误：{1}！", dr["FullName"].ToString(), ex.Message));
                                    }
                                }
                            }
                            break;
                    }
                    break;
                #endregion
                #region 部门数据
                case "department"://部门
                    strUserCodeByCrm = "部门";
                    switch (direction)
                    {
                        case 0:
                            {
                                // Looks for Gp_InsertDForCrm in sysobjects on the V3 database and
                                // creates it only when absent. Later runs reuse it, and
                                // CrmToV3DeptSync calls it for every department it adds.
                                if (erpdb.ExecuteDataSet(System.Data.CommandType.Text, "select * from dbo.sysobjects where id = object_id(N'[dbo].[Gp_InsertDForCrm]') and OBJECTPROPERTY(id, N'IsProcedure') = 1").Tables[0].Rows.Count == 0)
                                {//1.6SP6版本将插入部门的过程去掉，需要重新创建

                                    // The procedure refuses a parent already referenced by
                                    // Billindex or Employee (-301), OrderIndex (-501), LendIndex
                                    // (-502) or FapiaoBillIndex (-511). It takes a new id from
                                    // Gp_createId, passing on -1 and -2, and returns -303 when the
                                    // id is taken or the user code or full name is used, crosswise
                                    // too. It then inserts the row one level below its parent and
                                    // sets XiWaMaxNumber to the table maximum plus one. Finally it
                                    // sets the parent's sonnum and soncount to the Gp_createId
                                    // values plus one, all in one transaction rolled back with -1
                                    // when that XiWaMaxNumber update touches no row.
                                    sSQL = @"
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
                                    // The whole script goes to the server as one batch. CREATE
                                    // PROCEDURE has to be alone in its batch, and the string holds
                                    // nothing else apart from SQL comments.
                                    DbCommand cmdCrtProc = erpdb.GetSqlStringCommand(sSQL);
                                    erpdb.ExecuteNonQuery(cmdCrtProc);
                                }
                                // Loads the CRM department rows whose TypeID starts with
                                // crmTypeId, skipping the root '000'. The walk then starts only
                                // from rows whose ParentID equals crmTypeId, so a loaded row is
                                // reached only through an unbroken ParentID chain back to that id.
                                cmdBTypeFac = db.GetSqlStringCommand("select TypeID,Name,ParentID from CRM_Department where TypeID<>'000' and TypeID like @Typeid order by typeid");
                                db.AddInParameter(cmdBTypeFac, "@Typeid", DbType.AnsiString, crmTypeId + "%");
                                ds3 = db.ExecuteDataSet(cmdBTypeFac);
                                if (ds3 == null || ds3.Tables.Count == 0 || ds3.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "没有部门数据需要同步！";
                                    errCode = 0;
                                    return;
                                }
                                // The V3 department erpTypeId must exist undeleted, because it
                                // becomes the parent of the top level; otherwise the run ends with
                                // errCode -1.
                                cmdBTypeFac = erpdb.GetSqlStringCommand("select 1 from department where typeId=@typeId and deleted=0");
                                erpdb.AddInParameter(cmdBTypeFac, "typeId", DbType.AnsiString, erpTypeId);

                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定的V3部门节点不存在！";
                                    errCode = -1;
                                    return;
                                }
                                // crmTypeId and erpTypeId are the two roots of the walk: CRM
                                // children of crmTypeId are created or found under V3 erpTypeId.
                                CrmToV3DeptSync(ds3, crmTypeId, erpTypeId, errs);
                            }
                            break;
                        case 1:
                            {
                                // A V3 id other than "00000" limits loading to TypeIds with that
                                // prefix. "00000" loads every undeleted department, and the walk
                                // then starts at rows whose Parid is "00000".
                                if (erpTypeId != "00000")
                                {
                                    cmdBTypeFac = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where Typeid like @Typeid and deleted=0");
                                    erpdb.AddInParameter(cmdBTypeFac, "@typeId", DbType.AnsiString, erpTypeId + "%");
                                }
                                else
                                {
                                    cmdBTypeFac = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where deleted=0");
                                }
                                ds = erpdb.ExecuteDataSet(cmdBTypeFac);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    errMsg = "指定V3节点下没有数据！";
                                    errCode = 0;
                                    return;
                                }
                                // V3 ids lead the walk, and crmTypeId becomes the CRM parent of
                                // the top level.
                                V3ToCrmDeptSync(ds, erpTypeId, crmTypeId, errs);
                            }
                            break;
                    }
                    break;
                #endregion

                default:
                    // An unsupported kind leaves errCode 0. This text has no {0}, so the final
                    // Format returns it unchanged.
                    errMsg = "不支持该类型数据同步";
                    break;
            }

            // Any logged row turns the result into the error text with errCode -1, even though the
            // rows without errors were written. Braces in the collected messages are doubled so
            // the final Format restores them instead of reading them as placeholders. For example,
            // "{x}" becomes "{{x}}" and then "{x}" again.
            if (errs.Length > 0)
            {
                if (direction == 0)
                    errMsg = "从CRM到V3同步完成，下列{0}同步发生错误：" + errs.ToString().Replace("{", "{{").Replace("}", "}}");
                else
                    errMsg = "从V3到CRM同步完成，下列{0}同步发生错误：" + errs.ToString().Replace("{", "{{").Replace("}", "}}");
                errCode = -1;
            }
            errMsg = string.Format(errMsg, strUserCodeByCrm);//要放在最后，不然{0}会与其他替换符冲突。
        }

        /// <summary>
        /// Checks that erpdb points at a V3 database: the sysdata user table must exist and hold a
        /// Version row. On success errMsg carries the version text and the result is true. A
        /// missing table or row, or an exception from the version query, gives false with a
        /// message.
        /// </summary>
        public bool ProductVerIsOK(out string errMsg)
        {
            errMsg = "";
            // This first probe sits outside the try, so a connection failure here throws to the
            // caller instead of returning false.
            object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (obj == null)
            {
                errMsg = "连接的数据库错误，请选择正确的V3数据库!";
                return false;
            }
            try
            {
                // ExecuteScalar returns null when no row has SubName 'Version', and that is
                // treated as a wrong database version.
                obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                if (obj == null)
                {
                    errMsg = "数据库版本错误，请选择正确的数据库版本。";
                    return false;
                }
                errMsg = "当前程序版本号为：" + obj.ToString();
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        #endregion
    }
}
