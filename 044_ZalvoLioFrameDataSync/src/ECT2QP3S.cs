/*
 * Copies customer records, each with up to two contacts, and department trees between a CRM
 * database and a distribution database, using Enterprise Library Database objects built from two
 * connection strings. ProductVerIsOK has to run first, because it stores the distribution
 * database's version string in Ver, and Synchronization reads that prefix to pick
 * Synchronization_32 or Synchronization_34. Each sync method builds parameterized commands once
 * and loops over the source rows. For each row it looks up the target by name, then inserts
 * through a stored procedure or updates. Row failures collect in a StringBuilder that becomes
 * ErrMsg with ErrCode -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Frame.DataSync;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.Common;
using System.Data;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Implements IDataSync over two databases. The instance state is the two Database objects and
    /// the version string, which ProductVerIsOK writes and every sync call reads. Because
    /// Synchronization_32 and Synchronization_34 build all their commands locally on each call, the
    /// version string is the only value that carries from one call to the next.
    /// </summary>
    public class ECT2QP3S : IDataSync
    {
        /// <summary>
        /// CRM库操作类
        /// </summary>
        private Database db;
        /// <summary>
        /// 分销库操作类
        /// </summary>
        private Database erpdb;

        private string m_erpcon;

        /// <summary>
        /// Backing field for Ver. ProductVerIsOK assigns through the property and then reads this
        /// field directly in its loop, which sees the same value; the sync methods read it through
        /// Ver with a null guard.
        /// </summary>
        private string ver;

        private bool is61Later;


        /// <summary>
        /// Holds the full version string read from sysdata. Synchronization and ProductVerIsOK
        /// both accept any value that starts with one of the supportVer entries.
        /// </summary>
        private string Ver
        {
            set { ver = value; }
            get { return ver; }
        }

        /// <summary>
        /// Ordered list of version prefixes, where the index carries meaning: Synchronization sends
        /// index 0 to Synchronization_32 and indexes 1 and 2 to Synchronization_34, and
        /// Synchronization_34 adds the Papers parameter only for index 2. Reordering or inserting
        /// entries changes that routing, and so does the error text in ProductVerIsOK, which lists
        /// the supported versions by hand.
        /// </summary>
        private static List<string> supportVer;


        /// <summary>
        /// Runs once, before the type is first used, and fills supportVer. The order of the Add
        /// calls fixes the indexes that Synchronization and Synchronization_34 test by number, so
        /// each new version has to be added with that in mind.
        /// </summary>
        static ECT2QP3S()
        {
            supportVer = new List<string>();
            // Example: a sysdata version equal to entry 1, or a longer string that begins with it,
            // matches index 1 here, passes ProductVerIsOK and is sent to Synchronization_34.
            supportVer.Add("3.2-2012.05.18");
            supportVer.Add("3.4-2013.01.18");
            supportVer.Add("4.0-2015.12.30");
        }

        /// <summary>
        /// crmconstr feeds db and erpconstr feeds erpdb, both as SQL Server databases; every later
        /// command in the class comes from one of these two objects. The constructor only creates
        /// the objects, and nothing else is prepared until a method is called.
        /// </summary>
        public ECT2QP3S(string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
            
            m_erpcon = erpconstr;
        }


        /// <summary>
        /// Copies CRM department children of sourceParent into the distribution department table
        /// under destParent, then recurses depth-first. ds must hold CRM rows with TypeId, ParentID
        /// and Name columns. Departments are matched by full name under the same parent, so equal
        /// names under different parents stay distinct.
        /// </summary>
        private void recursiveECT2V3Depsync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs)
        {
            object objTmp;

            int result;
            string newid;
            // The children of sourceParent are chosen with a DataTable.Select expression that
            // quotes the id, so ParentID is compared as text. Example: sourceParent "001" picks
            // every row whose ParentID is exactly "001". Rows whose ParentID is "0010" are not
            // picked.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            // An empty level is the base case of the recursion. It returns before any command is
            // built, so leaves cost one Select and no database round trip.
            if (drs.Length == 0)
            {
                return;
            }

            // Both commands are built on each call because destParent is bound into Parid when
            // they are created. Each recursion level therefore needs its own pair, and only
            // Fullname changes from row to row. The lookup matches Fullname under the same Parid,
            // so equal names under different parents stay separate.
            DbCommand cmdSelByFullName =
                erpdb.GetSqlStringCommand(
                    "SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            erpdb.AddInParameter(cmdSelByFullName, "Fullname", DbType.AnsiString);
            erpdb.AddInParameter(cmdSelByFullName, "Parid", DbType.AnsiString, destParent);

            // Gp_InsertDForCrm is told the target table through DbName "Department". The empty
            // strings fill descriptive columns that CRM does not supply. ReturnValue and the
            // Typeid output are read back after each execution, and only UserCode and FullName
            // change per row.
            DbCommand cmdInsert = erpdb.GetStoredProcCommand("Gp_InsertDForCrm");
            erpdb.AddParameter(cmdInsert, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                               string.Empty, DataRowVersion.Default, DBNull.Value);
            erpdb.AddInParameter(cmdInsert, "Parid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(cmdInsert, "DbName", DbType.AnsiString, "Department");
            erpdb.AddInParameter(cmdInsert, "UserCode", DbType.String);
            erpdb.AddInParameter(cmdInsert, "FullName", DbType.AnsiString);
            erpdb.AddInParameter(cmdInsert, "SimpleName", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdInsert, "Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdInsert, "LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdInsert, "Tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdInsert, "Fax", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(cmdInsert, "PyCode", DbType.AnsiString, string.Empty);
            // Typeid is the output slot of up to 25 characters for the new department's id. That
            // id becomes destParent for the department's own children on the next level of
            // recursion.
            erpdb.AddOutParameter(cmdInsert, "Typeid", DbType.AnsiString, 25);

            foreach (DataRow dr in drs)
            {
                // The lookup runs before the try block. An exception from it is not logged per
                // row: it leaves this call, and because the recursive call below is also outside a
                // try, it goes on through every caller up to the first one.
                erpdb.SetParameterValue(cmdSelByFullName, "Fullname", dr["name"]);
                objTmp = erpdb.ExecuteScalar(cmdSelByFullName);
                newid = string.Empty;
                try
                {
                    // ExecuteScalar gives null when no row matches, so null means no department
                    // with this full name exists under destParent yet. An existing match is reused
                    // instead of inserted, so running the copy again merges into the existing tree
                    // rather than duplicating it.
                    if (objTmp == null)
                    {
                        #region 如果不存在，就插入

                        // UserCode is a random number taken from a new Guid's hash code, with
                        // negative hashes flipped in sign. Example: a hash of -48213 is sent as
                        // 48213. A fresh value is made for every inserted department, so sibling
                        // inserts do not share a code.
                        int iUserCode = Guid.NewGuid().GetHashCode();
                        if (iUserCode < 0)
                        {
                            iUserCode *= -1;
                        }

                        erpdb.SetParameterValue(cmdInsert, "UserCode", iUserCode);
                        erpdb.SetParameterValue(cmdInsert, "FullName", dr["Name"]);


                        
                        // The procedure reports its outcome through ReturnValue rather than
                        // through an exception. Only 0 is treated as success, and the two checks
                        // below decide whether the failure stops this level or only this row.
                        erpdb.ExecuteNonQuery(cmdInsert);

                        result = Convert.ToInt32(erpdb.GetParameterValue(cmdInsert, "ReturnValue"));

                        // The output id is read before the return code is checked. It is used only
                        // after the code has passed as 0, because both failure branches leave the
                        // row with break or continue.
                        newid = erpdb.GetParameterValue(cmdInsert, "TypeId").ToString();

                        // These return codes all mean the chosen parent cannot take child
                        // departments, so they stop the remaining siblings at this level through
                        // the break. Any other failure skips only this department and its subtree.
                        if (result == -301 || result == -501 || result == -511 || result == -502)
                        {
                            Errs.AppendLine(string.Format("【{0}】指定的父节点部门已经使用，无法分类", dr["name"].ToString()));
                            break;
                        }
                        else if (result != 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                            continue;
                        }
                        #endregion
                    }
                    else
                    {
                        // For an existing department its distribution id becomes the parent for
                        // the children, so the CRM subtree is grafted onto that branch and matched
                        // again level by level.
                        newid = objTmp.ToString();
                    }

                }
                catch (Exception ex)
                {
                    // An exception is logged and the loop goes on with the next row; the children
                    // of this row are skipped.
                    Errs.AppendLine(string.Format("从ECT到分销同步部门【{0}】发生错误：{1}！", dr["Name"].ToString(), ex.Message));
                    continue;
                }

                // The recursion goes one level deeper only when this row has children in ds. It
                // passes the CRM id as the next source parent and newid, the distribution id, as
                // the next destination parent. Example: CRM row 005 mapped to distribution id
                // 00003 sends the children of 005 under 00003.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", dr["Typeid"])).Length > 0)
                {
                    recursiveECT2V3Depsync(ds, dr["TypeId"].ToString(), newid, Errs);
                }
            }
        }

        /// <summary>
        /// Mirror of recursiveECT2V3Depsync in the other direction. It copies distribution
        /// department rows, with columns TypeId, ParID and FullName, from under sourceParent into
        /// CRM_Department under destParent, then recurses depth-first into rows that have children.
        /// Departments match on Name plus Parentid, and existing ones are reused. A non-zero
        /// procedure result or an exception skips that row and its subtree.
        /// </summary>
        private void recursiveV32ECTDepsync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs)
        {
            object objTmp;
            string newid;
            // The children are found on the distribution column ParID, with the parent id quoted
            // as text in the Select expression. An empty result ends this branch before any
            // command is built.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (drs.Length == 0)
            {
                return;
            }

            // As in the other direction, the commands are rebuilt on each call because destParent
            // is fixed into parenttypeID and chvParentID when they are created. Only the name
            // changes per row.
            DbCommand cmdCrmSelByNameP =
                db.GetSqlStringCommand(
                    "select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(cmdCrmSelByNameP, "Name", DbType.AnsiString);
            db.AddInParameter(cmdCrmSelByNameP, "parenttypeID", DbType.AnsiString, destParent);
            DbCommand cmdCrmInsert = db.GetStoredProcCommand("spCRM_DepartmentAdd");
            db.AddParameter(cmdCrmInsert, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                            string.Empty, DataRowVersion.Default, DBNull.Value);
            db.AddInParameter(cmdCrmInsert, "chvParentID", DbType.AnsiString, destParent);
            db.AddInParameter(cmdCrmInsert, "chvName", DbType.AnsiString);
            // chvTypeID returns the new CRM department id, up to 30 characters. It becomes
            // destParent when this row's children are copied on the next level.
            db.AddOutParameter(cmdCrmInsert, "chvTypeID", DbType.AnsiString, 30);
            foreach (DataRow dr in drs)
            {
                db.SetParameterValue(cmdCrmSelByNameP, "name", dr["Fullname"]);
                // The lookup runs before the try block, so an exception here is not logged per
                // row. It leaves this call and every recursive caller above it.
                objTmp = db.ExecuteScalar(cmdCrmSelByNameP);
                newid = string.Empty;
                try
                {
                    // A null scalar means no CRM department with this name exists under destParent
                    // yet. A found id is reused, so repeated runs merge into the existing tree.
                    if (objTmp == null)
                    {
                        #region 如果不存在，就插入
                        db.SetParameterValue(cmdCrmInsert, "chvName", dr["FullName"]);
                        db.ExecuteNonQuery(cmdCrmInsert);
                        int result = Convert.ToInt32(db.GetParameterValue(cmdCrmInsert, "ReturnValue"));
                        newid = db.GetParameterValue(cmdCrmInsert, "chvTypeID").ToString();
                        // Any non-zero return code skips this department and its subtree.
                        if (result != 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            continue;
                        }
                        #endregion
                    }
                    else
                    {
                        // An existing CRM department's id is reused as the parent for the next
                        // level, so the distribution subtree is grafted onto that branch.
                        newid = objTmp.ToString();
                    }

                }
                catch (Exception e)
                {
                    // An exception during the insert is logged with its message, and the row's
                    // subtree is skipped through continue. The remaining siblings at this level
                    // are still processed.
                    Errs.AppendLine(string.Format("从ECT到分销同步部门【{0}】发生错误：{1}！", dr["FullName"].ToString(), e.Message));
                    continue;
                }

                // The recursion descends only when the row has children in ds. It passes the
                // distribution id as the next source parent and the CRM id as the next destination
                // parent.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", dr["Typeid"])).Length > 0)
                {
                    recursiveV32ECTDepsync(ds, dr["TypeId"].ToString(), newid, Errs);
                }
            }
        }

        /// <summary>
        /// Entry point of IDataSync, which only chooses the versioned method. Ver must have been
        /// set by ProductVerIsOK beforehand. When Ver is null or matches no supported prefix,
        /// neither method runs and the caller gets ErrCode 0 with the initial message text. All
        /// other arguments are passed on unchanged.
        /// </summary>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int syncvip)
        {
            // ErrMsg and ErrCode are out parameters, so they must be assigned on every path. The
            // versioned methods assign both again, so these values reach the caller only when no
            // version branch matches.
            ErrCode = 0;
            // Direction 0 is the CRM-to-distribution direction. Any other value is labelled as
            // distribution-to-CRM in this message, although the versioned methods only act on 0
            // and 1.
            if (Direction == 0)
            {
                ErrMsg = "从CRM到分销{0}同步完成";
            }
            else
            {
                ErrMsg = "从分销到CRM{0}同步完成";
            }

            
            // This is a prefix comparison, the same as in ProductVerIsOK, so a version with a
            // suffix is routed like its base version.
            if ((Ver ?? string.Empty).StartsWith(supportVer[0]))
            {
                Synchronization_32(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);

            }
            else if ((Ver ?? string.Empty).StartsWith(supportVer[1]) || (Ver ?? string.Empty).StartsWith(supportVer[2]))
            {
                Synchronization_34(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);

            }
        }

        /// <summary>
        /// Returns the typeId of the row with the smallest SortOrder in tableName for the given
        /// template. When no row exists the result is null, since ExecuteScalar returns null on an
        /// empty result set. tableName becomes part of the SQL text, so it must name a table that
        /// has typeId, CoTempletID and SortOrder columns. templetId must not be null, because
        /// ToString is called on it.
        /// </summary>
        private object GetFirstClassification(string tableName, object templetId)
        {
            DbCommand cmdClassification = db.GetSqlStringCommand("select top 1 typeId from " + tableName + " where CoTempletID=@CoTempletID order by SortOrder asc");
            db.AddInParameter(cmdClassification, "CoTempletID", DbType.AnsiString, templetId.ToString());
            return db.ExecuteScalar(cmdClassification);
        }

        /// <summary>
        /// Customer (interunit) sync for 3.2 databases in either direction. Only strObject
        /// "interunit", in any case, does work; any other value goes straight to the message step
        /// with an empty object label. A row that fails inside its try block is appended to sberr
        /// and the loop goes on. A non-empty sberr ends as ErrCode -1 with the list in ErrMsg. The
        /// early returns for missing data or nodes skip that final formatting.
        /// </summary>
        public void Synchronization_32(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode)
        {
            ErrCode = 0;
            if (Direction == 0)
            {
                ErrMsg = "从CRM到分销{0}同步完成";
            }
            else
            {
                ErrMsg = "从分销到CRM{0}同步完成";
            }

            // An empty Dep defaults to "001". In this method Dep only becomes the chvDepartment of
            // customers inserted into CRM, so the default has no effect in direction 0.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }

            StringBuilder sberr = new StringBuilder();

            DbCommand cmdsel, cmdseldup, cmdupdate;
            DataSet ds, ds2, ds3;
            object typeId, typeIdLinker, typeIdOrigin, newtypeId, Classification1, objTmp;
            int ret; DataRow fromdr;
            string strObj = string.Empty;
            // ToLower makes the object name case-insensitive. strObject must not be null, or this
            // line throws before any database work starts.
            string strTmp = strObject.ToLower();

            #region 客户同步
            if (strTmp == "interunit")
            {
                strObj = "客户";

                // Only Direction 0 and 1 have cases. Any other value leaves sberr empty and
                // reaches the final formatting with the distribution-to-CRM success message.
                switch (Direction)
                {
                    case 0:
                        #region 从CRM到ERP
                        // Selects customers of style crmTypeid that are not deleted, pass the
                        // audit rule and changed since their last sync. The CASE lets every row
                        // through when the style's IsAudit is 0, and otherwise requires the row's
                        // own IsAudit to be 1. The updateTime test takes rows never synced (NULL)
                        // or modified after their last sync. Example: updateTime 10:00 and
                        // ModifyDate 10:05 selects the row again.
                        cmdsel =
                            db.GetSqlStringCommand(@"
                                                            SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                          ");
                        db.AddInParameter(cmdsel, "Style", DbType.AnsiString, crmTypeid);

                        ds = db.ExecuteDataSet(cmdsel);

                        // No candidate rows counts as success with ErrCode 0. The method returns
                        // before the distribution node is checked, so a wrong erpTypeid is not
                        // reported in this case.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }


                        //联系人数据
                        cmdseldup =
                            db.GetSqlStringCommand(
                                @"SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        // Fetches up to two contacts per customer, ordered by DefaultLinkMan
                        // descending, so the contact with the higher DefaultLinkMan value is read
                        // first and fills slot 1 of the distribution record. Any further contacts
                        // are ignored.
                        db.AddInParameter(cmdseldup, "InterunitTypeID", DbType.AnsiString);

                        //更新同步状态
                        DbCommand cmdUpRecordTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        // Stamps the CRM row with the current time after a successful insert or
                        // update. The selection above only takes rows whose updateTime is null or
                        // older than ModifyDate, so a stamped row is skipped on later runs until
                        // it is edited again. A row that failed is not stamped and is picked up
                        // again next time.
                        db.AddInParameter(cmdUpRecordTime, "TypeID", DbType.AnsiString);

                        /*
                         * 对于分销 
                         * 先验证是否分销客户主分类存在
                        */
                        cmdsel = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        // The target parent node must exist in btype and not be deleted. Otherwise
                        // the whole run stops with ErrCode -1 before any customer is touched.
                        erpdb.AddInParameter(cmdsel, "typeId", DbType.AnsiString, erpTypeid);
                        ds2 = erpdb.ExecuteDataSet(cmdsel);
                        if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的分销客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // The Client flag for new records comes from the target node's prefix: an
                        // erpTypeid starting with "00001" marks them as clients, and any other id
                        // does not. erpTypeid must not be null here.
                        bool isClient = erpTypeid.StartsWith( "00001");

                        //验证分销里是否已经存在
                        DbCommand cmdSelByFullName =
                            erpdb.GetSqlStringCommand(
                                @"SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, 
                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, 
                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname");
                        // Existing distribution records are found by exact FullName among
                        // non-deleted rows. The many columns are read back so that the update path
                        // can send the values CRM does not supply with their stored contents.
                        erpdb.AddInParameter(cmdSelByFullName, "Fullname", DbType.AnsiString);

                        //对于分销，对应的是BType表，Btype是通过Gp_InsertB进行记录插入
                        DbCommand cmdFindByFullName = erpdb.GetStoredProcCommand("Gp_InsertB");
                        // cmdFindByFullName holds the Gp_InsertB insert, with DbName "BType" and
                        // erpTypeid as the parent. Parameters added without a value are filled per
                        // row. Those with a value here are the same for every new record: empty
                        // names, zero balances and limits, DBNull discounts and fixed price
                        // strings.
                        erpdb.AddParameter(cmdFindByFullName, "ReturnValue", DbType.Int32,
                                           ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default,
                                           DBNull.Value);
                        erpdb.AddInParameter(cmdFindByFullName, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmdFindByFullName, "DbName", DbType.AnsiString, "BType");

                        erpdb.AddInParameter(cmdFindByFullName, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "Area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Person", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "TaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "bankandacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Artotal00", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "Aptotal00", DbType.Decimal, 0);


                        erpdb.AddInParameter(cmdFindByFullName, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Client", DbType.Boolean, isClient);
                        erpdb.AddInParameter(cmdFindByFullName, "ARLimit", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "ARLimitTime", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "PaymentLTime", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "Tel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Tel2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "Tel3", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "WWW", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Email", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Bank", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "BankName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMan1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkSex1", DbType.Boolean);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkBirthDay1", DbType.DateTime);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkJob1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkCall1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkTel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMobile1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkEMail1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkPost1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkAddress1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkComment1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMan2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkSex2", DbType.Boolean);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkBirthDay2", DbType.DateTime);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkJob2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkCall2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkTel2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMobile2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkEMail2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkPost2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkAddress2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkComment2", DbType.AnsiString);
                        // CreateDate is fixed as a culture-formatted short date string when the
                        // command is built. Every record inserted in one run therefore gets the
                        // same date text, even if the run crosses midnight.
                        erpdb.AddInParameter(cmdFindByFullName, "CreateDate", DbType.AnsiString, System.DateTime.Now.ToShortDateString());
                        erpdb.AddInParameter(cmdFindByFullName, "SaleZeKou", DbType.Decimal, DBNull.Value);
                        erpdb.AddInParameter(cmdFindByFullName, "BuyZeKou", DbType.Decimal, DBNull.Value);
                        erpdb.AddInParameter(cmdFindByFullName, "PyCode", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "Price", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmdFindByFullName, "AreaTypeID", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "ifStype", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "etypeid", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "buyprice", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmdFindByFullName, "consignee", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "consigneetel", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "consigneeaddress", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "LimitDate", DbType.DateTime, null);

                        //对于分销，对应的是BType表，Btype是通过Gp_UpdateB进行记录更新
                        cmdupdate = erpdb.GetStoredProcCommand("Gp_UpdateB");
                        // Gp_UpdateB takes every column of the record. Each parameter is therefore
                        // filled per row, either from the CRM row (dr) or from the existing
                        // distribution row (fromdr), so the columns CRM does not own are sent with
                        // their stored values.
                        erpdb.AddParameter(cmdupdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                                           string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(cmdupdate, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Name", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Area", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "TaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Artotal00", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "Aptotal00", DbType.Decimal);


                        erpdb.AddInParameter(cmdupdate, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Client", DbType.Boolean);
                        erpdb.AddInParameter(cmdupdate, "ARLimit", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "ARLimitTime", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "PaymentLTime", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "Tel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Tel2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Tel3", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "WWW", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Email", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "BankName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMan1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkSex1", DbType.Boolean);
                        erpdb.AddInParameter(cmdupdate, "LinkBirthDay1", DbType.DateTime);
                        erpdb.AddInParameter(cmdupdate, "LinkJob1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkCall1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkTel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMobile1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkEMail1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkPost1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkAddress1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkComment1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMan2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkSex2", DbType.Boolean);
                        erpdb.AddInParameter(cmdupdate, "LinkBirthDay2", DbType.DateTime);
                        erpdb.AddInParameter(cmdupdate, "LinkJob2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkCall2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkTel2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMobile2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkEMail2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkPost2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkAddress2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkComment2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "CreateDate", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "SaleZeKou", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "BuyZeKou", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "PyCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Price", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "AreaTypeID", DbType.AnsiString);
                        // ifStype, etypeid, buyprice, the consignee fields and LimitDate are fixed
                        // values on both the insert and the update. The update sends these
                        // defaults, not the values stored in the existing record.
                        erpdb.AddInParameter(cmdupdate, "ifStype", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdupdate, "etypeid", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdupdate, "buyprice", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmdupdate, "bankandacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "consignee", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdupdate, "consigneetel", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdupdate, "consigneeaddress", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdupdate, "LimitDate", DbType.DateTime, null);

                        // One pass per selected CRM customer. The contact query and the FullName
                        // lookup run outside any try block, so an exception there ends the whole
                        // method. Only failures of the insert, update or stamp calls are caught
                        // and logged per row.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            #region 查询联系人
                            db.SetParameterValue(cmdseldup, "InterunitTypeID", dr["TypeID"]);
                            // ds3 holds zero, one or two contact rows. The three branches below
                            // assign all 22 contact locals in every case, which C# requires before
                            // they are passed to the commands.
                            ds3 = db.ExecuteDataSet(cmdseldup);
                            object linkManCall1, linkManComment1, linkManMobile1, linkManOfficeEMail1, linkManAddress1, linkManPostalCode1, linkManName1, linkManOfficePhone1, linkManJob1, linkManSex1, linkManBirthday1;
                            object linkManCall2, linkManComment2, linkManMobile2, linkManOfficeEMail2, linkManAddress2, linkManPostalCode2, linkManName2, linkManOfficePhone2, linkManJob2, linkManSex2, linkManBirthday2;
                            int linkManCount;
                            if (ds3 != null && ds3.Tables.Count > 0 && ds3.Tables[0].Rows.Count > 0)
                            {
                                // Two contacts: the first row fills slot 1 and the second fills
                                // slot 2. String fields go through FunCommon.GetByteString with a
                                // size of 50, or 256 for the description. Sex becomes a boolean
                                // that is true only for the exact text "Male".
                                if (ds3.Tables[0].Rows.Count > 1)
                                {
                                    fromdr = ds3.Tables[0].Rows[0];
                                    linkManPostalCode1 = Utility.ConvertToStr(fromdr["PostalCode"]);
                                    linkManJob1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                    linkManName1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                    linkManSex1 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                    linkManBirthday1 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                    // LinkCall is never taken from CRM. It stays empty for inserts
                                    // and is replaced from the stored distribution row when an
                                    // existing record is updated.
                                    linkManCall1 = string.Empty;
                                    linkManOfficePhone1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                    linkManMobile1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                    linkManOfficeEMail1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                    linkManAddress1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                    linkManComment1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);

                                    fromdr = ds3.Tables[0].Rows[1];
                                    linkManPostalCode2 = Utility.ConvertToStr(fromdr["PostalCode"]);
                                    linkManJob2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                    linkManName2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                    linkManSex2 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                    linkManBirthday2 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                    linkManCall2 = string.Empty;
                                    linkManOfficePhone2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                    linkManMobile2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                    linkManOfficeEMail2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                    linkManAddress2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                    linkManComment2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);
                                    // The count tells the update path which slots CRM supplied.
                                    // With 2, both slots are replaced; with 1, only slot 1; with
                                    // 0, both slots keep the stored contacts.
                                    linkManCount = 2;
                                }
                                else
                                {
                                    // One contact: slot 1 comes from CRM. Slot 2 gets empty
                                    // strings, false and a fixed placeholder birthday, which is
                                    // what an insert stores when there is no second contact.
                                    fromdr = ds3.Tables[0].Rows[0];
                                    linkManPostalCode1 = fromdr["PostalCode"];
                                    linkManJob1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                    linkManName1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                    linkManSex1 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                    linkManBirthday1 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                    linkManCall1 = string.Empty;
                                    linkManOfficePhone1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                    linkManMobile1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                    linkManOfficeEMail1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                    linkManAddress1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                    linkManComment1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);

                                    linkManName2 = string.Empty;
                                    linkManSex2 = false;
                                    linkManBirthday2 = new DateTime(1900, 1, 1);
                                    linkManCall2 = string.Empty;
                                    linkManOfficePhone2 = string.Empty;
                                    linkManMobile2 = string.Empty;
                                    linkManOfficeEMail2 = string.Empty;
                                    linkManAddress2 = string.Empty;
                                    linkManComment2 = string.Empty;
                                    linkManPostalCode2 = string.Empty;
                                    linkManJob2 = string.Empty;
                                    linkManCount = 1;
                                }

                            }
                            else
                            {
                                // No contacts: both slots get placeholders. An insert then creates
                                // the record with empty contacts, while an update keeps both
                                // stored contacts because the count is 0.
                                linkManCount = 0;
                                linkManPostalCode1 = string.Empty;
                                linkManJob1 = string.Empty;
                                linkManName1 = string.Empty;
                                linkManSex1 = false;
                                linkManBirthday1 = new DateTime(1900, 1, 1);

                                linkManCall1 = string.Empty;
                                linkManOfficePhone1 = string.Empty;
                                linkManMobile1 = string.Empty;
                                linkManOfficeEMail1 = string.Empty;
                                linkManAddress1 = string.Empty;
                                linkManComment1 = string.Empty;

                                linkManName2 = string.Empty;
                                linkManSex2 = false;
                                linkManBirthday2 = new DateTime(1900, 1, 1);
                                linkManCall2 = string.Empty;
                                linkManOfficePhone2 = string.Empty;
                                linkManMobile2 = string.Empty;
                                linkManOfficeEMail2 = string.Empty;
                                linkManAddress2 = string.Empty;
                                linkManComment2 = string.Empty;
                                linkManPostalCode2 = string.Empty;
                                linkManJob2 = string.Empty;
                            }
                            #endregion

                            // The CRM Name is matched against the distribution FullName. Zero rows
                            // means insert, and otherwise the first row returned is updated.
                            erpdb.SetParameterValue(cmdSelByFullName, "Fullname", dr["name"]);
                            ds2 = erpdb.ExecuteDataSet(cmdSelByFullName);

                            if (ds2.Tables[0].Rows.Count == 0)
                            {
                                // A new record takes the CRM serial number as UserCode and Name as
                                // FullName. Field1 to Field6 map to TelAndAddress, bankandacount,
                                // TaxNumber, WWW, PostCode and BankName. Each value goes through
                                // GetByteString with the size shown.
                                erpdb.SetParameterValue(cmdFindByFullName, "UserCode",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(
                                                            dr["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmdFindByFullName, "FullName",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Name"], 66));
                                erpdb.SetParameterValue(cmdFindByFullName, "TelAndAddress",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field1"], 66));
                                erpdb.SetParameterValue(cmdFindByFullName, "PostCode",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field5"], 10));
                                erpdb.SetParameterValue(cmdFindByFullName, "TaxNumber",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field3"], 20));
                                erpdb.SetParameterValue(cmdFindByFullName, "Comment",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Description"],
                                                                                                      250));
                                erpdb.SetParameterValue(cmdFindByFullName, "Tel1",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["TelePhone"],
                                                                                                      50));
                                erpdb.SetParameterValue(cmdFindByFullName, "WWW",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field4"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "Email",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Email"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "Fax",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "BankName",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field6"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "bankandacount",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field2"], 50));


                                // The contact slots go in as prepared above. For a new record, the
                                // placeholders from the zero- or one-contact cases are stored as
                                // they are.
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMan1", linkManName1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkSex1", linkManSex1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkBirthDay1", linkManBirthday1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkJob1", linkManJob1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkCall1", linkManCall1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkTel1", linkManOfficePhone1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMobile1", linkManMobile1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkEmail1", linkManOfficeEMail1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkPost1", linkManPostalCode1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkAddress1", linkManAddress1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkComment1", linkManComment1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMan2", linkManName2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkSex2", linkManSex2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkBirthDay2", linkManBirthday2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkJob2", linkManJob2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkCall2", linkManCall2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkTel2", linkManOfficePhone2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMobile2", linkManMobile2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkEMail2", linkManOfficeEMail2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkPost2", linkManPostalCode2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkAddress2", linkManAddress2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkComment2", linkManComment2);
                                #region 插入
                                try
                                {
                                    // ReturnValue 0 counts as success and stamps the CRM row. Any
                                    // other value adds only the bracketed customer name to sberr,
                                    // without the code, and leaves the row unstamped so it is
                                    // selected again next run.
                                    erpdb.ExecuteNonQuery(cmdFindByFullName);
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(cmdFindByFullName, "ReturnValue"));
                                    if (ret != 0)
                                    {
                                        sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }

                                    else
                                    {
                                        db.SetParameterValue(cmdUpRecordTime, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(cmdUpRecordTime);
                                    }

                                }
                                catch (Exception e)
                                {
                                    // An exception from the procedure or from the stamp is logged
                                    // with its message, and the loop moves on to the next
                                    // customer.
                                    sberr.AppendLine(string.Format("从ECT到分销同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), e.Message));
                                }
                                #endregion
                            }
                            else
                            {
                                // For an existing record, fromdr is the distribution row found by
                                // FullName. It supplies every value that CRM does not own.
                                fromdr = ds2.Tables[0].Rows[0];

                                // The LinkCall values are always kept from the stored row on
                                // update, whatever the contact count.
                                linkManCall1 = fromdr["LinkCall1"];
                                linkManCall2 = fromdr["LinkCall2"];
                                #region 更新被联系人
                                // Slots CRM did not supply are copied back from fromdr so the
                                // update does not blank them. Example: with one CRM contact, slot
                                // 1 takes the CRM contact and slot 2 keeps the stored LinkMan2.
                                // With none, both stored contacts are sent back unchanged.
                                if (linkManCount != 0)
                                {
                                    if (linkManCount == 1)
                                    {
                                        linkManName2 = fromdr["LinkMan2"];
                                        linkManSex2 = fromdr["LinkSex2"];
                                        linkManBirthday2 = fromdr["LinkBirthDay2"];
                                        linkManJob2 = fromdr["LinkJob2"];
                                        linkManPostalCode2 = fromdr["LinkPost2"];
                                        linkManOfficePhone2 = fromdr["LinkTel2"];
                                        linkManMobile2 = fromdr["LinkMobile2"];
                                        linkManOfficeEMail2 = fromdr["LinkEMail2"];
                                        linkManAddress2 = fromdr["LinkAddress2"];
                                        linkManComment2 = fromdr["LinkComment2"];
                                    }
                                }
                                else
                                {
                                    linkManName1 = fromdr["LinkMan1"];
                                    linkManSex1 = fromdr["LinkSex1"];
                                    linkManBirthday1 = fromdr["LinkBirthDay1"];
                                    linkManJob1 = fromdr["LinkJob1"];
                                    linkManPostalCode1 = fromdr["LinkPost1"];
                                    linkManOfficePhone1 = fromdr["LinkTel1"];
                                    linkManMobile1 = fromdr["LinkMobile1"];
                                    linkManOfficeEMail1 = fromdr["LinkEMail1"];
                                    linkManAddress1 = fromdr["LinkAddress1"];
                                    linkManComment1 = fromdr["LinkComment1"];
                                    linkManName2 = fromdr["LinkMan2"];
                                    linkManSex2 = fromdr["LinkSex2"];
                                    linkManBirthday2 = fromdr["LinkBirthDay2"];
                                    linkManJob2 = fromdr["LinkJob2"];
                                    linkManPostalCode2 = fromdr["LinkPost2"];
                                    linkManOfficePhone2 = fromdr["LinkTel2"];
                                    linkManMobile2 = fromdr["LinkMobile2"];
                                    linkManOfficeEMail2 = fromdr["LinkEMail2"];
                                    linkManAddress2 = fromdr["LinkAddress2"];
                                    linkManComment2 = fromdr["LinkComment2"];
                                }
                                #endregion
                                #region 更新分销
                                // If setting TypeID from the stored row throws, the update is sent
                                // with an empty typeId instead.
                                try
                                {
                                    erpdb.SetParameterValue(cmdupdate, "TypeID", fromdr["TypeID"]);
                                }
                                catch (Exception)
                                {

                                    erpdb.SetParameterValue(cmdupdate, "TypeID", string.Empty);
                                }




                                // The CRM-owned fields are sent here as read from the CRM row,
                                // without the GetByteString step that the insert path applies.
                                erpdb.SetParameterValue(cmdupdate, "UserCode", dr["SerialNumber"]);
                                erpdb.SetParameterValue(cmdupdate, "FullName", dr["Name"]);
                                erpdb.SetParameterValue(cmdupdate, "TelAndAddress", dr["Field1"]);
                                erpdb.SetParameterValue(cmdupdate, "PostCode", dr["Field5"]);
                                erpdb.SetParameterValue(cmdupdate, "TaxNumber", dr["Field3"]);
                                erpdb.SetParameterValue(cmdupdate, "Comment", dr["Description"]);
                                erpdb.SetParameterValue(cmdupdate, "Tel1", dr["TelePhone"]);
                                erpdb.SetParameterValue(cmdupdate, "WWW", dr["Field4"]);
                                erpdb.SetParameterValue(cmdupdate, "Email", dr["Email"]);
                                erpdb.SetParameterValue(cmdupdate, "Fax", dr["Fax"]);
                                erpdb.SetParameterValue(cmdupdate, "BankName", dr["Field6"]);


                                // The remaining columns are sent with the values just read from
                                // the distribution record, so these columns go into Gp_UpdateB
                                // with their stored contents.
                                erpdb.SetParameterValue(cmdupdate, "Name", fromdr["Name"]);
                                erpdb.SetParameterValue(cmdupdate, "Area", fromdr["Area"]);
                                erpdb.SetParameterValue(cmdupdate, "Person", fromdr["Person"]);
                                erpdb.SetParameterValue(cmdupdate, "Tel2", fromdr["Tel2"]);
                                erpdb.SetParameterValue(cmdupdate, "Tel3", fromdr["Tel3"]);
                                erpdb.SetParameterValue(cmdupdate, "Bank", fromdr["Bank"]);
                                // CreateDate sends the stored value again as a short date string,
                                // dropping any time part. Only an empty stored value falls back to
                                // today's short date.
                                var tmpdate = System.DateTime.Now.ToShortDateString();
                                if (!string.IsNullOrEmpty(fromdr["CreateDate"].ToString()))
                                {
                                    DateTime t = Convert.ToDateTime(fromdr["CreateDate"]);
                                    tmpdate = t.ToShortDateString();
                                }
                                erpdb.SetParameterValue(cmdupdate, "CreateDate", tmpdate);
                                erpdb.SetParameterValue(cmdupdate, "PyCode", fromdr["PyCode"]);
                                erpdb.SetParameterValue(cmdupdate, "Price", fromdr["Price"]);
                                erpdb.SetParameterValue(cmdupdate, "AreaTypeID", fromdr["AreaTypeID"]);
                                erpdb.SetParameterValue(cmdupdate, "Client", fromdr["Client"]);
                                erpdb.SetParameterValue(cmdupdate, "ARTotal00", fromdr["ARTotal00"]);
                                erpdb.SetParameterValue(cmdupdate, "APTotal00", fromdr["APTotal00"]);
                                erpdb.SetParameterValue(cmdupdate, "ARLimit", fromdr["ARLimit"]);
                                erpdb.SetParameterValue(cmdupdate, "ARLimitTime", fromdr["ARLimitTime"]);
                                erpdb.SetParameterValue(cmdupdate, "paymentLTime", fromdr["paymentLTime"]);
                                erpdb.SetParameterValue(cmdupdate, "SaleZekou", fromdr["SaleZekou"]);
                                erpdb.SetParameterValue(cmdupdate, "BuyZekou", fromdr["BuyZekou"]);
                                erpdb.SetParameterValue(cmdupdate, "bankandacount", fromdr["BankAndAcount"]);
                                erpdb.SetParameterValue(cmdupdate, "LinkMan1", linkManName1);
                                erpdb.SetParameterValue(cmdupdate, "LinkSex1", linkManSex1);
                                erpdb.SetParameterValue(cmdupdate, "LinkBirthDay1", linkManBirthday1);
                                erpdb.SetParameterValue(cmdupdate, "LinkJob1", linkManJob1);
                                erpdb.SetParameterValue(cmdupdate, "LinkCall1", linkManCall1);
                                erpdb.SetParameterValue(cmdupdate, "LinkTel1", linkManOfficePhone1);
                                erpdb.SetParameterValue(cmdupdate, "LinkMobile1", linkManMobile1);
                                erpdb.SetParameterValue(cmdupdate, "LinkEMail1", linkManOfficeEMail1);
                                erpdb.SetParameterValue(cmdupdate, "LinkPost1", linkManPostalCode1);
                                erpdb.SetParameterValue(cmdupdate, "LinkAddress1", linkManAddress1);
                                erpdb.SetParameterValue(cmdupdate, "LinkComment1", linkManComment1);
                                erpdb.SetParameterValue(cmdupdate, "LinkMan2", linkManName2);
                                erpdb.SetParameterValue(cmdupdate, "LinkSex2", linkManSex2);
                                erpdb.SetParameterValue(cmdupdate, "LinkBirthDay2", linkManBirthday2);
                                erpdb.SetParameterValue(cmdupdate, "LinkJob2", linkManJob2);
                                erpdb.SetParameterValue(cmdupdate, "LinkCall2", linkManCall2);
                                erpdb.SetParameterValue(cmdupdate, "LinkTel2", linkManOfficePhone2);
                                erpdb.SetParameterValue(cmdupdate, "LinkMobile2", linkManMobile2);
                                erpdb.SetParameterValue(cmdupdate, "LinkEMail2", linkManOfficeEMail2);
                                erpdb.SetParameterValue(cmdupdate, "LinkPost2", linkManPostalCode2);
                                erpdb.SetParameterValue(cmdupdate, "LinkAddress2", linkManAddress2);
                                erpdb.SetParameterValue(cmdupdate, "LinkComment2", linkManComment2);
                                try
                                {
                                    // The update follows the same rule as the insert: 0 stamps the
                                    // CRM row, and any other code logs only the customer name.
                                    erpdb.ExecuteNonQuery(cmdupdate);
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(cmdupdate, "ReturnValue"));
                                    if (ret != 0)
                                    {
                                        sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(cmdUpRecordTime, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(cmdUpRecordTime);
                                    }
                                }
                                catch (Exception e)
                                {
                                    sberr.AppendLine(string.Format("从ECT到分销同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), e.Message));
                                }

                                #endregion
                            }
                        }
                        #endregion


                        // break ends case 0. The message formatting after the if block still runs,
                        // so errors collected in sberr are reported.
                        break;
                    case 1:
                        #region 从ERP到CRM
                        // Reads every non-deleted distribution record whose TypeID starts with
                        // erpTypeid and whose sonnum is 0. Only rows with sonnum 0 under that node
                        // are copied.
                        cmdsel =
                            erpdb.GetSqlStringCommand(
                                @"SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2 FROM dbo.btype where deleted = 0 and  Typeid like @Typeid and sonnum=0");
                        // Appending % turns the id into a LIKE prefix. Example: "00001" becomes
                        // "00001%", which matches "00001" itself and any longer id that starts
                        // with it. The change stays inside this method, since the string argument
                        // was passed by value.
                        erpTypeid += "%";
                        erpdb.AddInParameter(cmdsel, "typeId", DbType.AnsiString, erpTypeid);
                        ds2 = erpdb.ExecuteDataSet(cmdsel);

                        // An empty source set is reported with ErrCode 0, like an empty CRM
                        // selection in the other direction.
                        if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定分销节点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        /*
                         * 对于CRM 
                        */

                        cmdFindByFullName =
                           db.GetSqlStringCommand(
                               @"select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        // The CRM style crmTypeid must exist. Its UsetempletID is fetched here,
                        // and a missing style stops the run with ErrCode 0 before any row is read.
                        db.AddInParameter(cmdFindByFullName, "TypeID", DbType.AnsiString, crmTypeid);
                        object templetId = db.ExecuteScalar(cmdFindByFullName);
                        if (templetId == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;

                        }

                        #region 获取crm的相关数据
                        // Each call returns the first classification by SortOrder of the style's
                        // template in the named classification table, or null when that table has
                        // nothing for the template.
                        typeId = GetFirstClassification("CRM_InterunitClassification1", templetId);
                        typeIdLinker = GetFirstClassification("CRM_InterunitClassification2", templetId);
                        typeIdOrigin = GetFirstClassification("CRM_InterunitClassification3", templetId);
                        newtypeId = GetFirstClassification("CRM_InterunitClassification4", templetId);
                        object region1 = GetFirstClassification("CRM_InterunitClassification6", templetId);
                        object region2 = GetFirstClassification("CRM_InterunitClassification7", templetId);
                        object region3 = GetFirstClassification("CRM_InterunitClassification8", templetId);
                        #endregion
                        // The first contact classification by SortOrder is used as Classification1
                        // for every contact inserted in this run. It is null when that table is
                        // empty.
                        Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        // These locals are set to empty strings before the insert command is
                        // built. Those empty strings are therefore what the c1, c2, c3, c4, c6, c7
                        // and c8 parameters receive.
                        typeId = string.Empty;
                        typeIdLinker = string.Empty;
                        typeIdOrigin = string.Empty;
                        newtypeId = string.Empty;
                        region1 = string.Empty;
                        region2 = string.Empty;
                        region3 = string.Empty;

                        #region 客户
                        // CRM customers are matched by exact Name against the distribution
                        // FullName. The other direction uses the same key, so one name links the
                        // two records.
                        cmdFindByFullName =
                            db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cmdFindByFullName, "Name", DbType.AnsiString);

                        // Contacts are matched within one customer by name. A match is updated in
                        // place; no match inserts a new contact.
                        cmdseldup =
                            db.GetSqlStringCommand(
                                @"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(cmdseldup, "InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdseldup, "name", DbType.AnsiString);

                        // spCRM_InterunitAdd creates the customer under style crmTypeid with
                        // creator id "0000000000" and department Dep. Field7 to Field35, the extra
                        // departments, their ranges and the numeric slots are empty or 0. The new
                        // CRM id comes back in chvTypeID.
                        DbCommand cmdInsertInterunit = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(cmdInsertInterunit, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                                        string.Empty, DataRowVersion.Default, DBNull.Value);
                        db.AddInParameter(cmdInsertInterunit, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmdInsertInterunit, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvStyle", DbType.AnsiString, crmTypeid);
                        db.AddInParameter(cmdInsertInterunit, "c1TypeID", DbType.String, typeId);
                        db.AddInParameter(cmdInsertInterunit, "c2TypeID", DbType.String, typeIdLinker);
                        db.AddInParameter(cmdInsertInterunit, "c3TypeID", DbType.String, typeIdOrigin);
                        db.AddInParameter(cmdInsertInterunit, "c4TypeID", DbType.String, newtypeId);
                        db.AddInParameter(cmdInsertInterunit, "c5TypeID", DbType.String);
                        db.AddInParameter(cmdInsertInterunit, "c6TypeID", DbType.String, region1);
                        db.AddInParameter(cmdInsertInterunit, "c7TypeID", DbType.String, region2);
                        db.AddInParameter(cmdInsertInterunit, "c8TypeID", DbType.String, region3);
                        db.AddInParameter(cmdInsertInterunit, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField4", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField35", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmdInsertInterunit, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "Classification4Name_DESCRIPTION", DbType.AnsiString,
                                          string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitQQNum", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitBirthday", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday1", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday2", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday3", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday4", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday5", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "IsEssenceCRM", DbType.Boolean, false);
                        db.AddInParameter(cmdInsertInterunit, "@Longitude", DbType.Decimal, null);
                        db.AddInParameter(cmdInsertInterunit, "@Latitude", DbType.Decimal, null);

                        // chvTypeID is the new customer's CRM id, up to 30 characters. It is read
                        // back and used as chvInterunitTypeID for the contacts inserted right
                        // after.
                        db.AddOutParameter(cmdInsertInterunit, "chvTypeID", DbType.AnsiString, 30);
                        //联系人
                        DbCommand cmdInsertDetail = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        // spCRM_LinkManAdd adds one contact. The same command serves slot 1 and
                        // slot 2, with only the per-contact fields set each time. Every contact it
                        // adds is flagged with chvDefaultLinkMan 1.
                        db.AddInParameter(cmdInsertDetail, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmdInsertDetail, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvSex", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "dtmBirthday", DbType.DateTime);
                        db.AddInParameter(cmdInsertDetail, "chvJob", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvOfficePhone", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvOfficeEMail", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvAddress", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvPostalCode", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvMobilePhone", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(cmdInsertDetail, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "isSL", DbType.Int32, 1);

                        db.AddOutParameter(cmdInsertDetail, "chvTypeID", DbType.AnsiString, 30);

                        db.AddInParameter(cmdInsertDetail, "Classification1", DbType.Int32, Classification1);


                        // Overwrites the CRM customer's basic fields from the distribution record
                        // and sets ModifyDate to now. Style, classifications and departments are
                        // not touched. Because ModifyDate becomes newer than any earlier
                        // updateTime, the next CRM-to-distribution run selects this customer
                        // again.
                        DbCommand cmdUpdateInterunit = db.GetSqlStringCommand(
                            @"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field4] = @chvField4,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(cmdUpdateInterunit, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField4", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "Typeid", DbType.AnsiString);

                        // Updates a contact by its TypeID with the same fields the insert sets,
                        // and stamps ModifyDate.
                        DbCommand cmdUpdateDetail = db.GetSqlStringCommand(
                            @"UPDATE CRM_LinkMan set	[ModifyDate] = GETDATE(),
	                                                            [Name] = @chvName,
	                                                            [Sex] = @chvSex,
	                                                            [BirthDay] = @dtmBirthday,
	                                                            [Job] = @chvJob,
	                                                            [OfficePhone] = @chvOfficePhone,
	                                                            [OfficeEMail] = @chvOfficeEMail,
	                                                            [Address] = @chvAddress,
	                                                            [PostalCode] = @chvPostalCode,
	                                                            [MobilePhone] = @chvMobilePhone,
	                                                            [Description] = @chvDescription where TypeID=@TypeID");
                        db.AddInParameter(cmdUpdateDetail, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvSex", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "dtmBirthday", DbType.DateTime);
                        db.AddInParameter(cmdUpdateDetail, "chvJob", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvOfficePhone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvOfficeEMail", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvAddress", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvPostalCode", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvMobilePhone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "TypeID", DbType.AnsiString);

                        #endregion

                        // Row loop. The name lookup runs before the try block, so an exception
                        // from it ends the method. Failures in the insert and update paths are
                        // caught and logged for the row.
                        foreach (DataRow dr in ds2.Tables[0].Rows)
                        {
                            #region 查询客户是否存在
                            db.SetParameterValue(cmdFindByFullName, "Name", dr["FullName"]);
                            objTmp = db.ExecuteScalar(cmdFindByFullName);
                            try
                            {
                                // A null scalar means no CRM customer has this name, so the record
                                // is created together with its contacts.
                                if (objTmp == null)
                                {
                                    #region 如果不存在
                                    db.SetParameterValue(cmdInsertInterunit, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField6", Utility.ConvertToStr(dr["BankName"]));
                                    // After the procedure runs, the new id and ReturnValue are
                                    // read from the command's own parameters. Only 0 is treated as
                                    // success.
                                    db.ExecuteNonQuery(cmdInsertInterunit);
                                    typeId = db.GetParameterValue(cmdInsertInterunit, "chvTypeID");
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(cmdInsertInterunit, "ReturnValue"));
                                    // Codes -101 and -102 get their own messages, and any other
                                    // non-zero code gets a generic one. In all three cases no
                                    // contacts are added for that customer.
                                    if (ret != 0)
                                    {
                                        if (ret == -101)
                                        {
                                            sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：该客户已经存在！", (Utility.ConvertToStr(dr["FullName"]))));
                                        }
                                        else if (ret == -102)
                                        {
                                            sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：客户编号重复！", (Utility.ConvertToStr(dr["FullName"]))));
                                        }
                                        else
                                        {
                                            sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", (Utility.ConvertToStr(dr["FullName"]))));
                                        }
                                    }
                                    else
                                    {
                                        // A contact slot is copied only when its name is
                                        // non-empty. LinkSex true becomes "Male" and anything else
                                        // "FeMale".
                                        if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", typeId);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);


                                        }
                                        // Slot 2 reuses the same command and sets every
                                        // per-contact parameter again, so no value from slot 1
                                        // carries over.
                                        if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", typeId);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);


                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region 如果客户已经存在
                                    // For an existing customer, objTmp is its CRM TypeID and keys
                                    // both the update and the contact lookups.
                                    db.SetParameterValue(cmdUpdateInterunit, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField6", Utility.ConvertToStr(dr["BankName"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "Typeid", objTmp);
                                    db.ExecuteNonQuery(cmdUpdateInterunit);

                                    //被联系人查询
                                    #region 被联系人1

                                    if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                    {
                                        // The contact is looked up by customer and name. If a
                                        // contact was renamed in the distribution record, a new
                                        // CRM contact is added and the old one is left as it is.
                                        db.SetParameterValue(cmdseldup, "InterunitTypeID", objTmp);
                                        db.SetParameterValue(cmdseldup, "name", dr["LinkMan1"]);
                                        typeIdLinker = db.ExecuteScalar(cmdseldup);
                                        if (typeIdLinker == null)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", objTmp);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);
                                        }
                                        else
                                        {
                                            // Found: the existing contact row, keyed by its
                                            // TypeID, gets the current distribution values,
                                            // including the name it was matched on.
                                            db.SetParameterValue(cmdUpdateDetail, "TypeID", typeIdLinker);
                                            db.SetParameterValue(cmdUpdateDetail, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdUpdateDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdUpdateDetail);
                                        }
                                    }
                                    #endregion
                                    #region 被联系人2
                                    // Slot 2 follows the same lookup-then-insert-or-update logic.
                                    // Two slots with the same name therefore resolve to the same
                                    // CRM contact, and the second write wins.
                                    if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                    {
                                        db.SetParameterValue(cmdseldup, "InterunitTypeID", objTmp);
                                        db.SetParameterValue(cmdseldup, "name", dr["LinkMan2"]);
                                        typeIdLinker = db.ExecuteScalar(cmdseldup);
                                        if (typeIdLinker == null)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", objTmp);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);
                                        }
                                        else
                                        {
                                            db.SetParameterValue(cmdUpdateDetail, "TypeID", typeIdLinker);
                                            db.SetParameterValue(cmdUpdateDetail, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdUpdateDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdUpdateDetail);
                                        }
                                    }
                                    #endregion
                                    #endregion
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception anywhere in this customer's insert, update or
                                // contact steps is logged with the FullName and message, and the
                                // next row is processed.
                                sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：{1}！", dr["FullName"], ex.Message));
                            }
                            #endregion
                        }
                        #endregion

                        break;
                }

            }
            #endregion
            
            // Collected row errors turn the message into a failure list and set ErrCode -1. Braces
            // in the collected text are doubled so the string.Format below prints them literally.
            // Example: a name "A{0}" is appended as "A{{0}}" and comes out as "A{0}".
            if (sberr.Length > 0)
            {
                if (Direction == 0)
                {
                    ErrMsg = "从CRM到分销同步完成，下列{0}同步发生错误：" + sberr.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从分销到CRM同步完成，下列{0}同步发生错误：" + sberr.ToString().Replace("{", "{{").Replace("}", "}}");
                }

                ErrCode = -1;
            }

            // {0} is replaced by the object label: the customer label for interunit, and an empty
            // string for any other strObject.
            ErrMsg = string.Format(ErrMsg, strObj);
        }

        /// <summary>
        /// Checks that erpdb points at a database with a sysdata table and a supported version, and
        /// stores that version in Ver for the sync methods. It returns false with a message for a
        /// missing table, a missing Version row, an unsupported version or an exception while
        /// reading. Only the table check runs outside the try block, so a failure there reaches the
        /// caller as an exception.
        /// </summary>
        public bool ProductVerIsOK(out string ErrMsg)
        {

            ErrMsg = "";
            // Looks in sysobjects for a user table named dbo.sysdata. No row means the connection
            // points at some other database.
            object objTmp = erpdb.ExecuteScalar(CommandType.Text,
                                      "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (objTmp == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                return false;
            }
            try
            {
                // The version is read from the row whose SubName is "Version". A value that is not
                // a string, such as DBNull, makes the cast below throw, and the catch turns that
                // into an error message.
                objTmp = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                if (objTmp == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                    return false;
                }
                // Ver is stored before the support check, so an unsupported version also stays in
                // it. Synchronization then matches no branch and does nothing.
                Ver = (string)objTmp;

                // Prefixes are tested in list order, and the first match returns true. A longer
                // version string that begins with a supported entry also passes.
                foreach (string str in supportVer)
                {
                    if (ver.StartsWith(str))
                        return true;
                }
                ErrMsg = "不支持的版本，现在只支持汽配汽修 3.2,3.4,4.0";
                return false;
            }
            catch (Exception ex)
            {
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }

        }

        /// <summary>
        /// 获取字符串的拼音首字母
        /// </summary>
        /// <param name="str">要处理的字符串</param>
        /// <returns>返回处理结果</returns>
        /// <remarks>调用GetPYChar(string c)返回最终结果</remarks>
        public string GetPYString(string str)
        {
            try
            {
                // Spaces, line feeds, carriage returns and backslashes are removed first, so they
                // add nothing to the result. Tabs and other whitespace are kept and go through
                // GetPYChar.
                str = str.Replace(" ", "");
                str = str.Replace("\n", "");
                str = str.Replace("\r", "");
                str = str.Replace("\\", "");
                string tempStr = "";
                foreach (char c in str)
                {
                    // Printable ASCII from '!' to '~' (codes 33 to 126) is copied as is, keeping
                    // its case. Every other character goes through GetPYChar, which gives one
                    // lowercase letter or "*". Example: "a\tB" keeps a and B and turns the tab
                    // into "*", giving "a*B".
                    if ((c >= '!' && c <= '~'))
                    {
                        tempStr += c.ToString();
                    }
                    else
                    {
                        tempStr += GetPYChar(c.ToString());
                    }
                }
                return tempStr;
            }
            catch
            {
                // Any exception, including a null str reaching Replace, gives an empty string
                // instead of an error.
                return "";
            }
        }

        /// <summary>
        /// 获取指定汉字的首字母
        /// </summary>
        /// <param name="c">要转换简拼的汉字字符</param>
        /// <returns>指定汉字的拼音区首字母，如果不是汉字，返回*</returns>
        public string GetPYChar(string c)
        {

            byte[] array;
            // Only the first two bytes are used, so for a string longer than one character only
            // the first character counts. An empty string gives no bytes and returns "*". A
            // character that GB2312 cannot encode is replaced by a single '?' byte, which also
            // returns "*".
            array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            // A character that encodes to a single byte in GB2312 has no letter and gets "*".
            if (array.Length < 2)
            {
                return "*";
            }
            // The two bytes are combined as high*256 + low. Example: bytes 200 and 10 give 200*256
            // + 10 = 51210.
            int i = array[0] * 256 + array[1];
            // The checks run in ascending order. Each letter covers the codes from the previous
            // threshold up to its own, and the first threshold larger than i decides the letter.
            // Codes below 45217 return "*".
            if (i < 45217)
            {
                return "*";
            }
            if (i < 45253)
            {
                return "a";
            }
            if (i < 45761)
            {
                return "b";
            }
            if (i < 46318)
            {
                return "c";
            }
            if (i < 46826)
            {
                return "d";
            }
            if (i < 47010)
            {
                return "e";
            }
            if (i < 47297)
            {
                return "f";
            }
            if (i < 47614)
            {
                return "g";
            }
            if (i < 48119)
            {
                return "h";
            }
            // No branch returns "i": codes from 48119 up to 49062 return "j".
            if (i < 49062)
            {
                return "j";
            }
            if (i < 49324)
            {
                return "k";
            }
            if (i < 49896)
            {
                return "l";
            }
            if (i < 50371)
            {
                return "m";
            }
            if (i < 50614)
            {
                return "n";
            }
            if (i < 50622)
            {
                return "o";
            }
            if (i < 50906)
            {
                return "p";
            }
            if (i < 51387)
            {
                return "q";
            }
            if (i < 51446)
            {
                return "r";
            }
            // Example: i = 51500 is not below 51446, so it passes the "r" test and returns "s"
            // here.
            if (i < 52218)
            {
                return "s";
            }
            if (i < 52698)
            {
                return "t";
            }
            // No branch returns "u" or "v": codes from 52698 up to 52980 return "w".
            if (i < 52980)
            {
                return "w";
            }
            if (i < 53689)
            {
                return "x";
            }
            if (i < 54481)
            {
                return "y";
            }
            if (i < 55290)
            {
                return "z";
            }
            // Codes from 55290 upward, past the last range, return "*" like codes below the first
            // range.
            return "*";


        }

        /// <summary>
        /// Counterpart of Synchronization_32 for the 3.4 and 4.0 entries. It runs the same
        /// interunit flow in both directions, adds procedure parameters for the newer schemas, and
        /// handles an "isingle" object that pushes one CRM customer, identified by crmTypeid as its
        /// TypeID. When Ver begins with supportVer[2], Gp_InsertB and Gp_UpdateB also get an empty
        /// Papers parameter. Only "interunit" and "isingle", in any case, do work.
        /// </summary>
        public void Synchronization_34(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode)
        {
            ErrCode = 0;
            if (Direction == 0)
            {
                ErrMsg = "从CRM到分销{0}同步完成";
            }
            else
            {
                ErrMsg = "从分销到CRM{0}同步完成";
            }

            // An empty Dep defaults to "001". It is only used as chvDepartment when customers are
            // inserted into CRM in direction 1.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }

            StringBuilder sberr = new StringBuilder();

            DbCommand cmdsel, cmdseldup, cmdupdate;
            DataSet ds, ds2, ds3;
            object typeId, typeIdLinker, typeIdOrigin, newtypeId, region1, region2, region3, Classification1, objTmp;
            int ret; DataRow fromdr;
            string strObj = string.Empty;
            // ToLower makes the object name case-insensitive. strObject must not be null, or this
            // throws before any database work starts.
            string strTmp = strObject.ToLower();

            #region 客户同步
            if (strTmp == "interunit")
            {
                strObj = "客户";

                // Only Direction 0 and 1 have cases. Any other value leaves sberr empty and ends
                // with the distribution-to-CRM success message.
                switch (Direction)
                {
                    case 0:
                        #region 从CRM到ERP
                        // Uses the same change-driven selection as the 3.2 path: customers of
                        // style crmTypeid that are not deleted, pass the style's audit rule, and
                        // have updateTime null or older than ModifyDate.
                        cmdsel =
                            db.GetSqlStringCommand(@"
                                                            SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                          ");
                        db.AddInParameter(cmdsel, "Style", DbType.AnsiString, crmTypeid);

                        ds = db.ExecuteDataSet(cmdsel);

                        // No changed customers counts as success with ErrCode 0, and the
                        // distribution node is not checked.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }


                        //联系人数据
                        cmdseldup =
                            db.GetSqlStringCommand(
                                @"SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        // Fetches the top two contacts, with the higher DefaultLinkMan value
                        // first, to fill slots 1 and 2 of the distribution record.
                        db.AddInParameter(cmdseldup, "InterunitTypeID", DbType.AnsiString);

                        //更新同步状态
                        DbCommand cmdUpRecordTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        // Stamps a CRM customer only after its insert or update returned 0.
                        // Unstamped rows stay in the selection for the next run.
                        db.AddInParameter(cmdUpRecordTime, "TypeID", DbType.AnsiString);

                        /*
                         * 对于分销 
                         * 先验证是否分销客户主分类存在
                        */
                        cmdsel = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        // A missing or deleted target node aborts the run with ErrCode -1 before
                        // any customer is written.
                        erpdb.AddInParameter(cmdsel, "typeId", DbType.AnsiString, erpTypeid);
                        ds2 = erpdb.ExecuteDataSet(cmdsel);
                        if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的分销客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // New records count as clients only under a node id starting with "00001";
                        // erpTypeid must not be null.
                        bool isClient = erpTypeid.StartsWith("00001");

                        //验证分销里是否已经存在
                        DbCommand cmdSelByFullName =
                            erpdb.GetSqlStringCommand(
                                @"SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, 
                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, 
                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname");
                        // Looks up an existing distribution record by exact FullName among
                        // non-deleted rows. The returned columns supply the values the update
                        // keeps.
                        erpdb.AddInParameter(cmdSelByFullName, "Fullname", DbType.AnsiString);

                        //对于分销，对应的是BType表，Btype是通过Gp_InsertB进行记录插入
                        DbCommand cmdFindByFullName = erpdb.GetStoredProcCommand("Gp_InsertB");
                        // The Gp_InsertB command is built once per run with DbName "BType" under
                        // erpTypeid. The per-row parameters are filled in the loop, and the rest
                        // keep the fixed defaults shown.
                        erpdb.AddParameter(cmdFindByFullName, "ReturnValue", DbType.Int32,
                                           ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default,
                                           DBNull.Value);
                        erpdb.AddInParameter(cmdFindByFullName, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmdFindByFullName, "DbName", DbType.AnsiString, "BType");

                        erpdb.AddInParameter(cmdFindByFullName, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "Area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Person", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "TaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "bankandacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Artotal00", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "Aptotal00", DbType.Decimal, 0);


                        erpdb.AddInParameter(cmdFindByFullName, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Client", DbType.Boolean, isClient);
                        erpdb.AddInParameter(cmdFindByFullName, "ARLimit", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "ARLimitTime", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "PaymentLTime", DbType.Decimal, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "Tel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Tel2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "Tel3", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "WWW", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Email", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "Bank", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "BankName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMan1", DbType.AnsiString);
                        // The 3.4 schema also takes contact pinyin codes. They are sent empty on
                        // both insert and update, and GetPYString is not called to fill them.
                        erpdb.AddInParameter(cmdFindByFullName, "linkmanPycode1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkManPycode2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkSex1", DbType.Boolean);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkBirthDay1", DbType.DateTime);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkJob1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkCall1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkTel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMobile1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkEMail1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkPost1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkAddress1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkComment1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMan2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkSex2", DbType.Boolean);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkBirthDay2", DbType.DateTime);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkJob2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkCall2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkTel2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkMobile2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkEMail2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkPost2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkAddress2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdFindByFullName, "LinkComment2", DbType.AnsiString);
                        // The creation date text is fixed once per run in the current culture's
                        // short format, so all inserts in the run share it.
                        erpdb.AddInParameter(cmdFindByFullName, "CreateDate", DbType.AnsiString, System.DateTime.Now.ToShortDateString());
                        erpdb.AddInParameter(cmdFindByFullName, "SaleZeKou", DbType.Decimal, DBNull.Value);
                        erpdb.AddInParameter(cmdFindByFullName, "BuyZeKou", DbType.Decimal, DBNull.Value);
                        erpdb.AddInParameter(cmdFindByFullName, "PyCode", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "Price", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmdFindByFullName, "AreaTypeID", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "ifStype", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdFindByFullName, "etypeid", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "buyprice", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmdFindByFullName, "consignee", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "consigneetel", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "consigneeaddress", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdFindByFullName, "LimitDate", DbType.DateTime, null);
                        // Papers is added only when Ver begins with supportVer[2]. For the 3.4
                        // entry the command is built without it.
                        if ((Ver ?? string.Empty).StartsWith(supportVer[2]))
                        {
                            erpdb.AddInParameter(cmdFindByFullName, "Papers", DbType.AnsiString, string.Empty);
                        }

                        //对于分销，对应的是BType表，Btype是通过Gp_UpdateB进行记录更新
                        cmdupdate = erpdb.GetStoredProcCommand("Gp_UpdateB");
                        // Gp_UpdateB takes the full column set. Each row fills it from the CRM row
                        // for CRM-owned fields and from the stored distribution row for the rest.
                        erpdb.AddParameter(cmdupdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                                           string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(cmdupdate, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Name", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Area", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "TaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Artotal00", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "Aptotal00", DbType.Decimal);


                        erpdb.AddInParameter(cmdupdate, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Client", DbType.Boolean);
                        erpdb.AddInParameter(cmdupdate, "ARLimit", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "ARLimitTime", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "PaymentLTime", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "Tel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Tel2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Tel3", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "WWW", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Email", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "BankName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMan1", DbType.AnsiString);
                        // The pinyin codes are also sent empty on update, whatever the stored
                        // record holds.
                        erpdb.AddInParameter(cmdupdate, "linkmanPycode1", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdupdate, "LinkManPycode2", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdupdate, "LinkSex1", DbType.Boolean);
                        erpdb.AddInParameter(cmdupdate, "LinkBirthDay1", DbType.DateTime);
                        erpdb.AddInParameter(cmdupdate, "LinkJob1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkCall1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkTel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMobile1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkEMail1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkPost1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkAddress1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkComment1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMan2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkSex2", DbType.Boolean);
                        erpdb.AddInParameter(cmdupdate, "LinkBirthDay2", DbType.DateTime);
                        erpdb.AddInParameter(cmdupdate, "LinkJob2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkCall2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkTel2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkMobile2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkEMail2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkPost2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkAddress2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "LinkComment2", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "CreateDate", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "SaleZeKou", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "BuyZeKou", DbType.Decimal);
                        erpdb.AddInParameter(cmdupdate, "PyCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "Price", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "AreaTypeID", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "ifStype", DbType.Int32, 0);
                        erpdb.AddInParameter(cmdupdate, "etypeid", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmdupdate, "buyprice", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmdupdate, "bankandacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmdupdate, "consignee", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdupdate, "consigneetel", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdupdate, "consigneeaddress", DbType.AnsiString, String.Empty);
                        erpdb.AddInParameter(cmdupdate, "LimitDate", DbType.DateTime, null);
                        // The update gets the same version-dependent Papers parameter as the
                        // insert, empty when present.
                        if ((Ver ?? string.Empty).StartsWith(supportVer[2]))
                        {
                            erpdb.AddInParameter(cmdupdate, "Papers", DbType.AnsiString, string.Empty);
                        }

                        // Per-customer loop. The contact query and the FullName lookup are outside
                        // any try block, so an exception there stops the method. Insert, update
                        // and stamp failures are logged per row.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            #region 查询联系人
                            db.SetParameterValue(cmdseldup, "InterunitTypeID", dr["TypeID"]);
                            // Zero, one or two contact rows drive which slots CRM will supply. All
                            // 22 contact locals are assigned in each branch below.
                            ds3 = db.ExecuteDataSet(cmdseldup);
                            object linkManCall1, linkManComment1, linkManMobile1, linkManOfficeEMail1, linkManAddress1, linkManPostalCode1, linkManName1, linkManOfficePhone1, linkManJob1, linkManSex1, linkManBirthday1;
                            object linkManCall2, linkManComment2, linkManMobile2, linkManOfficeEMail2, linkManAddress2, linkManPostalCode2, linkManName2, linkManOfficePhone2, linkManJob2, linkManSex2, linkManBirthday2;
                            int linkManCount;
                            if (ds3 != null && ds3.Tables.Count > 0 && ds3.Tables[0].Rows.Count > 0)
                            {
                                // Two contacts fill both slots from CRM. Text goes through
                                // GetByteString with size 50, or 256 for the description, and sex
                                // is true only for "Male".
                                if (ds3.Tables[0].Rows.Count > 1)
                                {
                                    fromdr = ds3.Tables[0].Rows[0];
                                    linkManPostalCode1 = Utility.ConvertToStr(fromdr["PostalCode"]);
                                    linkManJob1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                    linkManName1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                    linkManSex1 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                    linkManBirthday1 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                    // The call field is not synced from CRM. It is empty for
                                    // inserts and taken from the stored record on update.
                                    linkManCall1 = string.Empty;
                                    linkManOfficePhone1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                    linkManMobile1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                    linkManOfficeEMail1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                    linkManAddress1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                    linkManComment1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);

                                    fromdr = ds3.Tables[0].Rows[1];
                                    linkManPostalCode2 = Utility.ConvertToStr(fromdr["PostalCode"]);
                                    linkManJob2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                    linkManName2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                    linkManSex2 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                    linkManBirthday2 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                    linkManCall2 = string.Empty;
                                    linkManOfficePhone2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                    linkManMobile2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                    linkManOfficeEMail2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                    linkManAddress2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                    linkManComment2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);
                                    // A count of 2 means the update path sends both slots from CRM
                                    // and keeps nothing from the stored contacts except LinkCall.
                                    linkManCount = 2;
                                }
                                else
                                {
                                    // With a single contact, slot 2 gets empty placeholders and a
                                    // fixed birthday for inserts. On update it is replaced by the
                                    // stored second contact.
                                    fromdr = ds3.Tables[0].Rows[0];
                                    linkManPostalCode1 = fromdr["PostalCode"];
                                    linkManJob1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                    linkManName1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                    linkManSex1 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                    linkManBirthday1 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                    linkManCall1 = string.Empty;
                                    linkManOfficePhone1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                    linkManMobile1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                    linkManOfficeEMail1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                    linkManAddress1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                    linkManComment1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);

                                    linkManName2 = string.Empty;
                                    linkManSex2 = false;
                                    linkManBirthday2 = new DateTime(1900, 1, 1);
                                    linkManCall2 = string.Empty;
                                    linkManOfficePhone2 = string.Empty;
                                    linkManMobile2 = string.Empty;
                                    linkManOfficeEMail2 = string.Empty;
                                    linkManAddress2 = string.Empty;
                                    linkManComment2 = string.Empty;
                                    linkManPostalCode2 = string.Empty;
                                    linkManJob2 = string.Empty;
                                    linkManCount = 1;
                                }

                            }
                            else
                            {
                                // With no contacts, an insert stores empty slots and an update
                                // keeps both stored contacts.
                                linkManCount = 0;
                                linkManPostalCode1 = string.Empty;
                                linkManJob1 = string.Empty;
                                linkManName1 = string.Empty;
                                linkManSex1 = false;
                                linkManBirthday1 = new DateTime(1900, 1, 1);

                                linkManCall1 = string.Empty;
                                linkManOfficePhone1 = string.Empty;
                                linkManMobile1 = string.Empty;
                                linkManOfficeEMail1 = string.Empty;
                                linkManAddress1 = string.Empty;
                                linkManComment1 = string.Empty;

                                linkManName2 = string.Empty;
                                linkManSex2 = false;
                                linkManBirthday2 = new DateTime(1900, 1, 1);
                                linkManCall2 = string.Empty;
                                linkManOfficePhone2 = string.Empty;
                                linkManMobile2 = string.Empty;
                                linkManOfficeEMail2 = string.Empty;
                                linkManAddress2 = string.Empty;
                                linkManComment2 = string.Empty;
                                linkManPostalCode2 = string.Empty;
                                linkManJob2 = string.Empty;
                            }
                            #endregion

                            // Matches the CRM Name against distribution FullName. No row means
                            // insert, otherwise the first row is updated.
                            erpdb.SetParameterValue(cmdSelByFullName, "Fullname", dr["name"]);
                            ds2 = erpdb.ExecuteDataSet(cmdSelByFullName);

                            if (ds2.Tables[0].Rows.Count == 0)
                            {
                                // New records take UserCode from the serial number and FullName
                                // from Name. Field1 to Field6 map to TelAndAddress, bankandacount,
                                // TaxNumber, WWW, PostCode and BankName, each passed through
                                // GetByteString with the size shown.
                                erpdb.SetParameterValue(cmdFindByFullName, "UserCode",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(
                                                            dr["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmdFindByFullName, "FullName",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Name"], 66));
                                erpdb.SetParameterValue(cmdFindByFullName, "TelAndAddress",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field1"], 66));
                                erpdb.SetParameterValue(cmdFindByFullName, "PostCode",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field5"], 10));
                                erpdb.SetParameterValue(cmdFindByFullName, "TaxNumber",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field3"], 20));
                                erpdb.SetParameterValue(cmdFindByFullName, "Comment",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Description"],
                                                                                                      250));
                                erpdb.SetParameterValue(cmdFindByFullName, "Tel1",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["TelePhone"],
                                                                                                      50));
                                erpdb.SetParameterValue(cmdFindByFullName, "WWW",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field4"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "Email",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Email"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "Fax",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "BankName",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field6"], 50));
                                erpdb.SetParameterValue(cmdFindByFullName, "bankandacount",
                                                        ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field2"], 50));


                                // The prepared contact values go in unchanged, including the
                                // placeholders when CRM had fewer than two contacts.
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMan1", linkManName1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkSex1", linkManSex1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkBirthDay1", linkManBirthday1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkJob1", linkManJob1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkCall1", linkManCall1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkTel1", linkManOfficePhone1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMobile1", linkManMobile1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkEmail1", linkManOfficeEMail1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkPost1", linkManPostalCode1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkAddress1", linkManAddress1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkComment1", linkManComment1);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMan2", linkManName2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkSex2", linkManSex2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkBirthDay2", linkManBirthday2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkJob2", linkManJob2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkCall2", linkManCall2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkTel2", linkManOfficePhone2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkMobile2", linkManMobile2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkEMail2", linkManOfficeEMail2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkPost2", linkManPostalCode2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkAddress2", linkManAddress2);
                                erpdb.SetParameterValue(cmdFindByFullName, "LinkComment2", linkManComment2);
                                #region 插入
                                try
                                {
                                    // ReturnValue 0 stamps the CRM row. Any other value logs only
                                    // the bracketed name and leaves the row for the next run.
                                    erpdb.ExecuteNonQuery(cmdFindByFullName);
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(cmdFindByFullName, "ReturnValue"));
                                    if (ret != 0)
                                    {
                                        sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }

                                    else
                                    {
                                        db.SetParameterValue(cmdUpRecordTime, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(cmdUpRecordTime);
                                    }

                                }
                                catch (Exception e)
                                {
                                    sberr.AppendLine(string.Format("从ECT到分销同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), e.Message));
                                }
                                #endregion
                            }
                            else
                            {
                                // fromdr is the stored distribution record and supplies every
                                // column CRM does not own.
                                fromdr = ds2.Tables[0].Rows[0];

                                // LinkCall values always come from the stored record on update.
                                linkManCall1 = fromdr["LinkCall1"];
                                linkManCall2 = fromdr["LinkCall2"];
                                #region 更新被联系人
                                // Slots that CRM did not fill are copied back from the stored
                                // record. Example: with one CRM contact, slot 2 keeps the stored
                                // LinkMan2 and its details.
                                if (linkManCount != 0)
                                {
                                    if (linkManCount == 1)
                                    {
                                        linkManName2 = fromdr["LinkMan2"];
                                        linkManSex2 = fromdr["LinkSex2"];
                                        linkManBirthday2 = fromdr["LinkBirthDay2"];
                                        linkManJob2 = fromdr["LinkJob2"];
                                        linkManPostalCode2 = fromdr["LinkPost2"];
                                        linkManOfficePhone2 = fromdr["LinkTel2"];
                                        linkManMobile2 = fromdr["LinkMobile2"];
                                        linkManOfficeEMail2 = fromdr["LinkEMail2"];
                                        linkManAddress2 = fromdr["LinkAddress2"];
                                        linkManComment2 = fromdr["LinkComment2"];
                                    }
                                }
                                else
                                {
                                    linkManName1 = fromdr["LinkMan1"];
                                    linkManSex1 = fromdr["LinkSex1"];
                                    linkManBirthday1 = fromdr["LinkBirthDay1"];
                                    linkManJob1 = fromdr["LinkJob1"];
                                    linkManPostalCode1 = fromdr["LinkPost1"];
                                    linkManOfficePhone1 = fromdr["LinkTel1"];
                                    linkManMobile1 = fromdr["LinkMobile1"];
                                    linkManOfficeEMail1 = fromdr["LinkEMail1"];
                                    linkManAddress1 = fromdr["LinkAddress1"];
                                    linkManComment1 = fromdr["LinkComment1"];
                                    linkManName2 = fromdr["LinkMan2"];
                                    linkManSex2 = fromdr["LinkSex2"];
                                    linkManBirthday2 = fromdr["LinkBirthDay2"];
                                    linkManJob2 = fromdr["LinkJob2"];
                                    linkManPostalCode2 = fromdr["LinkPost2"];
                                    linkManOfficePhone2 = fromdr["LinkTel2"];
                                    linkManMobile2 = fromdr["LinkMobile2"];
                                    linkManOfficeEMail2 = fromdr["LinkEMail2"];
                                    linkManAddress2 = fromdr["LinkAddress2"];
                                    linkManComment2 = fromdr["LinkComment2"];
                                }
                                #endregion
                                #region 更新分销
                                // The update is keyed by the stored TypeID. If reading it throws,
                                // an empty typeId is sent.
                                try
                                {
                                    erpdb.SetParameterValue(cmdupdate, "TypeID", fromdr["TypeID"]);
                                }
                                catch (Exception)
                                {

                                    erpdb.SetParameterValue(cmdupdate, "TypeID", string.Empty);
                                }




                                // The CRM-owned fields are sent as read from the CRM row, without
                                // the GetByteString step used on insert.
                                erpdb.SetParameterValue(cmdupdate, "UserCode", dr["SerialNumber"]);
                                erpdb.SetParameterValue(cmdupdate, "FullName", dr["Name"]);
                                erpdb.SetParameterValue(cmdupdate, "TelAndAddress", dr["Field1"]);
                                erpdb.SetParameterValue(cmdupdate, "PostCode", dr["Field5"]);
                                erpdb.SetParameterValue(cmdupdate, "TaxNumber", dr["Field3"]);
                                erpdb.SetParameterValue(cmdupdate, "Comment", dr["Description"]);
                                erpdb.SetParameterValue(cmdupdate, "Tel1", dr["TelePhone"]);
                                erpdb.SetParameterValue(cmdupdate, "WWW", dr["Field4"]);
                                erpdb.SetParameterValue(cmdupdate, "Email", dr["Email"]);
                                erpdb.SetParameterValue(cmdupdate, "Fax", dr["Fax"]);
                                erpdb.SetParameterValue(cmdupdate, "BankName", dr["Field6"]);


                                // Columns CRM does not own are sent with the values just read from
                                // the distribution record.
                                erpdb.SetParameterValue(cmdupdate, "Name", fromdr["Name"]);
                                erpdb.SetParameterValue(cmdupdate, "Area", fromdr["Area"]);
                                erpdb.SetParameterValue(cmdupdate, "Person", fromdr["Person"]);
                                erpdb.SetParameterValue(cmdupdate, "Tel2", fromdr["Tel2"]);
                                erpdb.SetParameterValue(cmdupdate, "Tel3", fromdr["Tel3"]);
                                erpdb.SetParameterValue(cmdupdate, "Bank", fromdr["Bank"]);
                                // The stored CreateDate is sent again as a short date string
                                // without its time. An empty stored value falls back to today.
                                var tmpdate = System.DateTime.Now.ToShortDateString();
                                if (!string.IsNullOrEmpty(fromdr["CreateDate"].ToString()))
                                {
                                    DateTime t = Convert.ToDateTime(fromdr["CreateDate"]);
                                    tmpdate = t.ToShortDateString();
                                }
                                erpdb.SetParameterValue(cmdupdate, "CreateDate", tmpdate);
                                erpdb.SetParameterValue(cmdupdate, "PyCode", fromdr["PyCode"]);
                                erpdb.SetParameterValue(cmdupdate, "Price", fromdr["Price"]);
                                erpdb.SetParameterValue(cmdupdate, "AreaTypeID", fromdr["AreaTypeID"]);
                                erpdb.SetParameterValue(cmdupdate, "Client", fromdr["Client"]);
                                erpdb.SetParameterValue(cmdupdate, "ARTotal00", fromdr["ARTotal00"]);
                                erpdb.SetParameterValue(cmdupdate, "APTotal00", fromdr["APTotal00"]);
                                erpdb.SetParameterValue(cmdupdate, "ARLimit", fromdr["ARLimit"]);
                                erpdb.SetParameterValue(cmdupdate, "ARLimitTime", fromdr["ARLimitTime"]);
                                erpdb.SetParameterValue(cmdupdate, "paymentLTime", fromdr["paymentLTime"]);
                                erpdb.SetParameterValue(cmdupdate, "SaleZekou", fromdr["SaleZekou"]);
                                erpdb.SetParameterValue(cmdupdate, "BuyZekou", fromdr["BuyZekou"]);
                                erpdb.SetParameterValue(cmdupdate, "bankandacount", fromdr["BankAndAcount"]);
                                erpdb.SetParameterValue(cmdupdate, "LinkMan1", linkManName1);
                                erpdb.SetParameterValue(cmdupdate, "LinkSex1", linkManSex1);
                                erpdb.SetParameterValue(cmdupdate, "LinkBirthDay1", linkManBirthday1);
                                erpdb.SetParameterValue(cmdupdate, "LinkJob1", linkManJob1);
                                erpdb.SetParameterValue(cmdupdate, "LinkCall1", linkManCall1);
                                erpdb.SetParameterValue(cmdupdate, "LinkTel1", linkManOfficePhone1);
                                erpdb.SetParameterValue(cmdupdate, "LinkMobile1", linkManMobile1);
                                erpdb.SetParameterValue(cmdupdate, "LinkEMail1", linkManOfficeEMail1);
                                erpdb.SetParameterValue(cmdupdate, "LinkPost1", linkManPostalCode1);
                                erpdb.SetParameterValue(cmdupdate, "LinkAddress1", linkManAddress1);
                                erpdb.SetParameterValue(cmdupdate, "LinkComment1", linkManComment1);
                                erpdb.SetParameterValue(cmdupdate, "LinkMan2", linkManName2);
                                erpdb.SetParameterValue(cmdupdate, "LinkSex2", linkManSex2);
                                erpdb.SetParameterValue(cmdupdate, "LinkBirthDay2", linkManBirthday2);
                                erpdb.SetParameterValue(cmdupdate, "LinkJob2", linkManJob2);
                                erpdb.SetParameterValue(cmdupdate, "LinkCall2", linkManCall2);
                                erpdb.SetParameterValue(cmdupdate, "LinkTel2", linkManOfficePhone2);
                                erpdb.SetParameterValue(cmdupdate, "LinkMobile2", linkManMobile2);
                                erpdb.SetParameterValue(cmdupdate, "LinkEMail2", linkManOfficeEMail2);
                                erpdb.SetParameterValue(cmdupdate, "LinkPost2", linkManPostalCode2);
                                erpdb.SetParameterValue(cmdupdate, "LinkAddress2", linkManAddress2);
                                erpdb.SetParameterValue(cmdupdate, "LinkComment2", linkManComment2);
                                try
                                {
                                    // Same outcome rule as the insert: 0 stamps the CRM row, and
                                    // anything else logs the name only.
                                    erpdb.ExecuteNonQuery(cmdupdate);
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(cmdupdate, "ReturnValue"));
                                    if (ret != 0)
                                    {
                                        sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(cmdUpRecordTime, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(cmdUpRecordTime);
                                    }
                                }
                                catch (Exception e)
                                {
                                    sberr.AppendLine(string.Format("从ECT到分销同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), e.Message));
                                }

                                #endregion
                            }
                        }
                        #endregion

                        // Ends case 0; any errors collected in sberr are still formatted after the
                        // if block.
                        break;
                    case 1:
                        #region 从ERP到CRM
                        // Reads every non-deleted distribution record under erpTypeid whose sonnum
                        // is 0, using the LIKE prefix built below.
                        cmdsel =
                                erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2 FROM dbo.btype where deleted = 0 and  Typeid like @Typeid and sonnum=0");
                        // Example: erpTypeid "00001" becomes "00001%", matching that id and every
                        // longer id that starts with it.
                        erpTypeid +="%";
                        erpdb.AddInParameter(cmdsel, "typeId", DbType.AnsiString, erpTypeid);
                        ds = erpdb.ExecuteDataSet(cmdsel);

                        // An empty distribution set returns ErrCode 0 before any CRM command is
                        // built.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定分销节点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        /*
                         * 对于CRM 
                        */

                        cmdFindByFullName =
                           db.GetSqlStringCommand(
                               @"select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        // Only the style's existence is checked here. Its template id is not kept,
                        // and no classification lookups run in this version.
                        db.AddInParameter(cmdFindByFullName, "TypeID", DbType.AnsiString, crmTypeid);
                        if (db.ExecuteScalar(cmdFindByFullName) == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;

                        }
                       
                        // The first contact classification by SortOrder becomes Classification1
                        // for every contact inserted in this run. It is null when the table is
                        // empty.
                        Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        #region 获取crm的相关数据
                        // All classification and region locals are empty strings, and that is what
                        // c1 to c8, except c5, receive in the insert command below.
                        typeId = string.Empty;
                        typeIdLinker = string.Empty;
                        typeIdOrigin = string.Empty;
                        newtypeId = string.Empty;
                        region1 = string.Empty;
                        region2 = string.Empty;
                        region3 = string.Empty;
                        #endregion

                        #region 客户
                        // CRM customers are matched by exact Name against the distribution
                        // FullName, the same key the opposite direction uses.
                        cmdFindByFullName =
                            db.GetSqlStringCommand(
                                @"select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cmdFindByFullName, "Name", DbType.AnsiString);

                        // Contacts are matched within one customer by name. A hit is updated, and
                        // a miss inserts a new contact.
                        cmdseldup =
                            db.GetSqlStringCommand(
                                @"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(cmdseldup, "InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdseldup, "name", DbType.AnsiString);

                        // spCRM_InterunitAdd creates the customer under style crmTypeid with
                        // creator "0000000000" and department Dep. It returns the new id in
                        // chvTypeID and the outcome in ReturnValue.
                        DbCommand cmdInsertInterunit = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(cmdInsertInterunit, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                                        string.Empty, DataRowVersion.Default, DBNull.Value);
                        db.AddInParameter(cmdInsertInterunit, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmdInsertInterunit, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvStyle", DbType.AnsiString, crmTypeid);
                        db.AddInParameter(cmdInsertInterunit, "c1TypeID", DbType.String, typeId);
                        db.AddInParameter(cmdInsertInterunit, "c2TypeID", DbType.String, typeIdLinker);
                        db.AddInParameter(cmdInsertInterunit, "c3TypeID", DbType.String, typeIdOrigin);
                        db.AddInParameter(cmdInsertInterunit, "c4TypeID", DbType.String, newtypeId);
                        db.AddInParameter(cmdInsertInterunit, "c5TypeID", DbType.String);
                        db.AddInParameter(cmdInsertInterunit, "c6TypeID", DbType.String, region1);
                        db.AddInParameter(cmdInsertInterunit, "c7TypeID", DbType.String, region2);
                        db.AddInParameter(cmdInsertInterunit, "c8TypeID", DbType.String, region3);
                        db.AddInParameter(cmdInsertInterunit, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField4", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdInsertInterunit, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvField35", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmdInsertInterunit, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "Classification4Name_DESCRIPTION", DbType.AnsiString,
                                          string.Empty);

                        // The newer procedure also takes Region1 to Region4, all 0, plus a manager
                        // id "0000000000" and empty user ids, the same for every inserted
                        // customer.
                        db.AddInParameter(cmdInsertInterunit, "Region1", DbType.Int32, 0); 
                        db.AddInParameter(cmdInsertInterunit, "Region2", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "Region3", DbType.Int32, 0);
                        db.AddInParameter(cmdInsertInterunit, "Region4", DbType.Int32, 0); 

                        db.AddInParameter(cmdInsertInterunit, "InterunitMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitQQNum", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "InterunitBirthday", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday1", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday2", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday3", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday4", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "Holiday5", DbType.Date, null);
                        db.AddInParameter(cmdInsertInterunit, "IsEssenceCRM", DbType.Boolean, false);

                        db.AddInParameter(cmdInsertInterunit, "ManagerTypeID", DbType.String, "0000000000"); 
                        db.AddInParameter(cmdInsertInterunit, "UserTypeID1", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertInterunit, "UserTypeID2", DbType.String, string.Empty); 

                        db.AddInParameter(cmdInsertInterunit, "Longitude", DbType.Decimal, null);
                        db.AddInParameter(cmdInsertInterunit, "Latitude", DbType.Decimal, null);

                        // The new CRM customer id, up to 30 characters, is read back and used as
                        // chvInterunitTypeID for its contacts.
                        db.AddOutParameter(cmdInsertInterunit, "chvTypeID", DbType.AnsiString, 30);
                        //联系人
                        DbCommand cmdInsertDetail = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        // Each contact in slot 1 or slot 2 goes through this one command. Only the
                        // per-contact fields are reset between uses, and every inserted contact
                        // gets chvDefaultLinkMan 1.
                        db.AddInParameter(cmdInsertDetail, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(cmdInsertDetail, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvSex", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "dtmBirthday", DbType.DateTime);
                        db.AddInParameter(cmdInsertDetail, "chvJob", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvOfficePhone", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvOfficeEMail", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvAddress", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvPostalCode", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvMobilePhone", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdInsertDetail, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(cmdInsertDetail, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmdInsertDetail, "isSL", DbType.Int32, 1);

                        db.AddInParameter(cmdInsertDetail, "Classification1", DbType.Int32, Classification1);

                        // The newer contact procedure also takes AutoCreate, five holiday dates
                        // and inactive. They are sent as null or 0 for every contact.
                        db.AddInParameter(cmdInsertDetail, "AutoCreate", DbType.Boolean, null);
                        db.AddInParameter(cmdInsertDetail, "Holiday1", DbType.Date, null);
                        db.AddInParameter(cmdInsertDetail, "Holiday2", DbType.Date, null);
                        db.AddInParameter(cmdInsertDetail, "Holiday3", DbType.Date, null);
                        db.AddInParameter(cmdInsertDetail, "Holiday4", DbType.Date, null);
                        db.AddInParameter(cmdInsertDetail, "Holiday5", DbType.Date, null);
                        db.AddInParameter(cmdInsertDetail, "inactive", DbType.Int32, 0);

                        db.AddOutParameter(cmdInsertDetail, "chvTypeID", DbType.AnsiString, 30);


                        // Overwrites the customer's basic CRM fields and sets ModifyDate to now.
                        // That makes the row newer than its updateTime, so the next
                        // CRM-to-distribution run selects it again.
                        DbCommand cmdUpdateInterunit = db.GetSqlStringCommand(
                            @"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field4] = @chvField4,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(cmdUpdateInterunit, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField4", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateInterunit, "Typeid", DbType.AnsiString);

                        // The contact update is keyed by TypeID and sets the same fields the
                        // insert fills, plus ModifyDate.
                        DbCommand cmdUpdateDetail = db.GetSqlStringCommand(
                            @"UPDATE CRM_LinkMan set	[ModifyDate] = GETDATE(),
	                                                            [Name] = @chvName,
	                                                            [Sex] = @chvSex,
	                                                            [BirthDay] = @dtmBirthday,
	                                                            [Job] = @chvJob,
	                                                            [OfficePhone] = @chvOfficePhone,
	                                                            [OfficeEMail] = @chvOfficeEMail,
	                                                            [Address] = @chvAddress,
	                                                            [PostalCode] = @chvPostalCode,
	                                                            [MobilePhone] = @chvMobilePhone,
	                                                            [Description] = @chvDescription where TypeID=@TypeID");
                        db.AddInParameter(cmdUpdateDetail, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvSex", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "dtmBirthday", DbType.DateTime);
                        db.AddInParameter(cmdUpdateDetail, "chvJob", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvOfficePhone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvOfficeEMail", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvAddress", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvPostalCode", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvMobilePhone", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmdUpdateDetail, "TypeID", DbType.AnsiString);

                        #endregion

                        // The customer name lookup runs before the try block, so an exception
                        // there ends the method. Errors inside the insert and update paths are
                        // logged per row.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            #region 查询客户是否存在
                            db.SetParameterValue(cmdFindByFullName, "Name", dr["FullName"]);
                            objTmp = db.ExecuteScalar(cmdFindByFullName);
                            try
                            {
                                // A null scalar means no CRM customer has this name, so the
                                // customer and its named contacts are inserted.
                                if (objTmp == null)
                                {
                                    #region 如果不存在
                                    db.SetParameterValue(cmdInsertInterunit, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                    db.SetParameterValue(cmdInsertInterunit, "chvField6", Utility.ConvertToStr(dr["BankName"]));
                                    // After execution, the new id and the outcome are read from
                                    // the command's parameters. Only 0 leads to contact inserts.
                                    db.ExecuteNonQuery(cmdInsertInterunit);
                                    typeId = db.GetParameterValue(cmdInsertInterunit, "chvTypeID");
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(cmdInsertInterunit, "ReturnValue"));
                                    // -101 and -102 get specific messages and other codes a
                                    // generic one. In each case that customer's contacts are
                                    // skipped.
                                    if (ret != 0)
                                    {
                                        if (ret == -101)
                                        {
                                            sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：该客户已经存在！", (Utility.ConvertToStr(dr["FullName"]))));
                                        }
                                        else if (ret == -102)
                                        {
                                            sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：客户编号重复！", (Utility.ConvertToStr(dr["FullName"]))));
                                        }
                                        else
                                        {
                                            sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", (Utility.ConvertToStr(dr["FullName"]))));
                                        }
                                    }
                                    else
                                    {
                                        // A slot is copied only when its contact name is
                                        // non-empty. A true LinkSex maps to "Male" and anything
                                        // else to "FeMale".
                                        if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", typeId);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);


                                        }
                                        if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", typeId);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);


                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region 如果客户已经存在
                                    // For an existing customer, objTmp holds its CRM TypeID. It
                                    // keys the update here and the contact lookups that follow.
                                    db.SetParameterValue(cmdUpdateInterunit, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "chvField6", Utility.ConvertToStr(dr["BankName"]));
                                    db.SetParameterValue(cmdUpdateInterunit, "Typeid", objTmp);
                                    db.ExecuteNonQuery(cmdUpdateInterunit);

                                    //被联系人查询
                                    #region 被联系人1

                                    if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                    {
                                        // The contact is looked up by customer and name. A renamed
                                        // contact therefore arrives as a new CRM contact beside
                                        // the old one.
                                        db.SetParameterValue(cmdseldup, "InterunitTypeID", objTmp);
                                        db.SetParameterValue(cmdseldup, "name", dr["LinkMan1"]);
                                        typeIdLinker = db.ExecuteScalar(cmdseldup);
                                        if (typeIdLinker == null)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", objTmp);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);
                                        }
                                        else
                                        {
                                            // A found contact is updated by its TypeID with the
                                            // current distribution values.
                                            db.SetParameterValue(cmdUpdateDetail, "TypeID", typeIdLinker);
                                            db.SetParameterValue(cmdUpdateDetail, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdUpdateDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdUpdateDetail);
                                        }
                                    }
                                    #endregion
                                    #region 被联系人2
                                    // Slot 2 repeats the same lookup, insert or update. If both
                                    // slots carry the same name, the second write wins on one CRM
                                    // contact.
                                    if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                    {
                                        db.SetParameterValue(cmdseldup, "InterunitTypeID", objTmp);
                                        db.SetParameterValue(cmdseldup, "name", dr["LinkMan2"]);
                                        typeIdLinker = db.ExecuteScalar(cmdseldup);
                                        if (typeIdLinker == null)
                                        {
                                            db.SetParameterValue(cmdInsertDetail, "chvInterunitTypeID", objTmp);
                                            db.SetParameterValue(cmdInsertDetail, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdInsertDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdInsertDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdInsertDetail);
                                        }
                                        else
                                        {
                                            db.SetParameterValue(cmdUpdateDetail, "TypeID", typeIdLinker);
                                            db.SetParameterValue(cmdUpdateDetail, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdUpdateDetail, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdUpdateDetail, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdUpdateDetail);
                                        }
                                    }
                                    #endregion
                                    #endregion
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in this customer's insert, update or contact steps
                                // is logged with FullName and message, and the loop continues.
                                sberr.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：{1}！", dr["FullName"], ex.Message));
                            }
                            #endregion
                        }
                        #endregion

                        break;
                }
            }
            #endregion
            #region 单个客户同步
            else if (strTmp == "isingle")
            {
                // Pushes one CRM customer, chosen by TypeID in crmTypeid, under the distribution
                // node erpTypeid. A non-zero Direction does nothing in this branch and ends with
                // the success message.
                strObj = "客户";
                if (Direction == 0)
                {
                    // Uses the same audit and change filter as the style-based pull, but selects
                    // on a.TypeID instead of Style. A customer unchanged since its last stamp is
                    // therefore not selected.
                    cmdsel =
                            db.GetSqlStringCommand(@"
                                                            SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                         ");
                    db.AddInParameter(cmdsel, "TypeID", DbType.AnsiString, crmTypeid);

                    ds = db.ExecuteDataSet(cmdsel);

                    // An unknown or unchanged customer returns ErrCode 0 with a nothing-to-sync
                    // message, before the node check.
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "没有客户数据需要同步！";
                        ErrCode = 0;
                        return;
                    }

                    //联系人数据
                    cmdseldup =
                        db.GetSqlStringCommand(
                            @"SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                    // Up to two contacts, with the higher DefaultLinkMan value first, fill slots 1
                    // and 2 as in the style-based path.
                    db.AddInParameter(cmdseldup, "InterunitTypeID", DbType.AnsiString);

                    //更新同步状态
                    DbCommand cmdUpRecordTime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                    // The stamp runs only after a successful insert or update. It keeps the
                    // customer out of later selections until it is modified again.
                    db.AddInParameter(cmdUpRecordTime, "TypeID", DbType.AnsiString);
                    
                    /*
                     * 对于分销 
                     * 先验证是否分销客户主分类存在
                    */
                    cmdsel = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                    // A missing or deleted target node stops the run with ErrCode -1.
                    erpdb.AddInParameter(cmdsel, "typeId", DbType.AnsiString, erpTypeid);
                    ds2 = erpdb.ExecuteDataSet(cmdsel);
                    if (ds2 == null || ds2.Tables.Count == 0 || ds2.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的分销客户节点不存在！";
                        ErrCode = -1;
                        return;
                    }

                    // The Client flag for a new record depends on whether erpTypeid starts with
                    // "00001".
                    bool isClient = erpTypeid.StartsWith("00001");

                    //验证分销里是否已经存在
                    DbCommand cmdSelByFullName =
                        erpdb.GetSqlStringCommand(
                            @"SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, 
                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, 
                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname");
                    // The existing distribution record is found by exact FullName among
                    // non-deleted rows.
                    erpdb.AddInParameter(cmdSelByFullName, "Fullname", DbType.AnsiString);

                    //对于分销，对应的是BType表，Btype是通过Gp_InsertB进行记录插入
                    DbCommand cmdFindByFullName = erpdb.GetStoredProcCommand("Gp_InsertB");
                    // The Gp_InsertB command is built with the same fixed defaults as the
                    // style-based path. Unlike that path, it has no pinyin parameters here.
                    erpdb.AddParameter(cmdFindByFullName, "ReturnValue", DbType.Int32,
                                       ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default,
                                       DBNull.Value);
                    erpdb.AddInParameter(cmdFindByFullName, "Parid", DbType.AnsiString, erpTypeid);
                    erpdb.AddInParameter(cmdFindByFullName, "DbName", DbType.AnsiString, "BType");

                    erpdb.AddInParameter(cmdFindByFullName, "UserCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "FullName", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Name", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "Area", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "TelAndAddress", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "PostCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Person", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "TaxNumber", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "bankandacount", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Artotal00", DbType.Decimal, 0);
                    erpdb.AddInParameter(cmdFindByFullName, "Aptotal00", DbType.Decimal, 0);


                    erpdb.AddInParameter(cmdFindByFullName, "Comment", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Client", DbType.Boolean, isClient);
                    erpdb.AddInParameter(cmdFindByFullName, "ARLimit", DbType.Decimal, 0);
                    erpdb.AddInParameter(cmdFindByFullName, "ARLimitTime", DbType.Decimal, 0);
                    erpdb.AddInParameter(cmdFindByFullName, "PaymentLTime", DbType.Decimal, 0);
                    erpdb.AddInParameter(cmdFindByFullName, "Tel1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Tel2", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "Tel3", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "WWW", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Email", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Fax", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "Bank", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "BankName", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkMan1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkSex1", DbType.Boolean);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkBirthDay1", DbType.DateTime);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkJob1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkCall1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkTel1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkMobile1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkEMail1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkPost1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkAddress1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkComment1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkMan2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkSex2", DbType.Boolean);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkBirthDay2", DbType.DateTime);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkJob2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkCall2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkTel2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkMobile2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkEMail2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkPost2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkAddress2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "LinkComment2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdFindByFullName, "CreateDate", DbType.AnsiString, System.DateTime.Now.ToShortDateString());
                    erpdb.AddInParameter(cmdFindByFullName, "SaleZeKou", DbType.Decimal, DBNull.Value);
                    erpdb.AddInParameter(cmdFindByFullName, "BuyZeKou", DbType.Decimal, DBNull.Value);
                    erpdb.AddInParameter(cmdFindByFullName, "PyCode", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "Price", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmdFindByFullName, "AreaTypeID", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "ifStype", DbType.Int32, 0);
                    erpdb.AddInParameter(cmdFindByFullName, "etypeid", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "buyprice", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmdFindByFullName, "consignee", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "consigneetel", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "consigneeaddress", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdFindByFullName, "LimitDate", DbType.DateTime, null);
                    // Papers is added only for the version at supportVer[2].
                    if ((Ver ?? string.Empty).StartsWith(supportVer[2]))
                    {
                        erpdb.AddInParameter(cmdFindByFullName, "Papers", DbType.AnsiString, string.Empty);
                    }
                    //对于分销，对应的是BType表，Btype是通过Gp_UpdateB进行记录更新
                    cmdupdate = erpdb.GetStoredProcCommand("Gp_UpdateB");
                    // Gp_UpdateB parameters are matched by name. Declaring bankandacount earlier
                    // in this list than in the style-based path does not change the call.
                    erpdb.AddParameter(cmdupdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue,
                                       string.Empty, DataRowVersion.Default, DBNull.Value);
                    erpdb.AddInParameter(cmdupdate, "typeId", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "UserCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "FullName", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Name", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Area", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "TelAndAddress", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "PostCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Person", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "TaxNumber", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "bankandacount", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Artotal00", DbType.Decimal);
                    erpdb.AddInParameter(cmdupdate, "Aptotal00", DbType.Decimal);


                    erpdb.AddInParameter(cmdupdate, "Comment", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Client", DbType.Boolean);
                    erpdb.AddInParameter(cmdupdate, "ARLimit", DbType.Decimal);
                    erpdb.AddInParameter(cmdupdate, "ARLimitTime", DbType.Decimal);
                    erpdb.AddInParameter(cmdupdate, "PaymentLTime", DbType.Decimal);
                    erpdb.AddInParameter(cmdupdate, "Tel1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Tel2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Tel3", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "WWW", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Email", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Fax", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Bank", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "BankName", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkMan1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkSex1", DbType.Boolean);
                    erpdb.AddInParameter(cmdupdate, "LinkBirthDay1", DbType.DateTime);
                    erpdb.AddInParameter(cmdupdate, "LinkJob1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkCall1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkTel1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkMobile1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkEMail1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkPost1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkAddress1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkComment1", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkMan2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkSex2", DbType.Boolean);
                    erpdb.AddInParameter(cmdupdate, "LinkBirthDay2", DbType.DateTime);
                    erpdb.AddInParameter(cmdupdate, "LinkJob2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkCall2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkTel2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkMobile2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkEMail2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkPost2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkAddress2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "LinkComment2", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "CreateDate", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "SaleZeKou", DbType.Decimal);
                    erpdb.AddInParameter(cmdupdate, "BuyZeKou", DbType.Decimal);
                    erpdb.AddInParameter(cmdupdate, "PyCode", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "Price", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "AreaTypeID", DbType.AnsiString);
                    erpdb.AddInParameter(cmdupdate, "ifStype", DbType.Int32, 0);
                    erpdb.AddInParameter(cmdupdate, "etypeid", DbType.AnsiString, string.Empty);
                    erpdb.AddInParameter(cmdupdate, "buyprice", DbType.AnsiString, "0");
                    erpdb.AddInParameter(cmdupdate, "consignee", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdupdate, "consigneetel", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdupdate, "consigneeaddress", DbType.AnsiString, String.Empty);
                    erpdb.AddInParameter(cmdupdate, "LimitDate", DbType.DateTime, null);
                    // The update gets the same version-dependent Papers parameter as the insert.
                    if ((Ver ?? string.Empty).StartsWith(supportVer[2]))
                    {
                        erpdb.AddInParameter(cmdupdate, "Papers", DbType.AnsiString, string.Empty);
                    }
                    // The loop has the same shape as the style-based path, though the selection
                    // here is by a single TypeID. The contact query and the FullName lookup run
                    // outside any try block.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        #region 查询联系人
                        db.SetParameterValue(cmdseldup, "InterunitTypeID", dr["TypeID"]);
                        // Zero, one or two contact rows decide which slots CRM supplies. Every
                        // contact local is assigned in each branch.
                        ds3 = db.ExecuteDataSet(cmdseldup);
                        object linkManCall1, linkManComment1, linkManMobile1, linkManOfficeEMail1, linkManAddress1, linkManPostalCode1, linkManName1, linkManOfficePhone1, linkManJob1, linkManSex1, linkManBirthday1;
                        object linkManCall2, linkManComment2, linkManMobile2, linkManOfficeEMail2, linkManAddress2, linkManPostalCode2, linkManName2, linkManOfficePhone2, linkManJob2, linkManSex2, linkManBirthday2;
                        int linkManCount;
                        if (ds3 != null && ds3.Tables.Count > 0 && ds3.Tables[0].Rows.Count > 0)
                        {
                            // Two contacts fill both slots from CRM, with text passed through
                            // GetByteString and sex true only for "Male".
                            if (ds3.Tables[0].Rows.Count > 1)
                            {
                                fromdr = ds3.Tables[0].Rows[0];
                                linkManPostalCode1 = Utility.ConvertToStr(fromdr["PostalCode"]);
                                linkManJob1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                linkManName1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                linkManSex1 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                linkManBirthday1 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                linkManCall1 = string.Empty;
                                linkManOfficePhone1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                linkManMobile1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                linkManOfficeEMail1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                linkManAddress1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                linkManComment1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);

                                fromdr = ds3.Tables[0].Rows[1];
                                linkManPostalCode2 = Utility.ConvertToStr(fromdr["PostalCode"]);
                                linkManJob2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                linkManName2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                linkManSex2 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                linkManBirthday2 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                linkManCall2 = string.Empty;
                                linkManOfficePhone2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                linkManMobile2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                linkManOfficeEMail2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                linkManAddress2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                linkManComment2 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);
                                linkManCount = 2;
                            }
                            else
                            {
                                // With one contact, slot 2 gets placeholders for an insert. On
                                // update it is replaced by the stored second contact.
                                fromdr = ds3.Tables[0].Rows[0];
                                linkManPostalCode1 = fromdr["PostalCode"];
                                linkManJob1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Job"], 50);
                                linkManName1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["name"], 50);
                                linkManSex1 = (Utility.ConvertToStr(fromdr["Sex"]) == "Male");
                                linkManBirthday1 = Utility.ConvertToDateTime(fromdr["BirthDay"]);

                                linkManCall1 = string.Empty;
                                linkManOfficePhone1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficePhone"], 50);
                                linkManMobile1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["MobilePhone"], 50);
                                linkManOfficeEMail1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["OfficeEMail"], 50);
                                linkManAddress1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Address"], 50);
                                linkManComment1 = ZalvoLio.Frame.Common.FunCommon.GetByteString(fromdr["Description"], 256);

                                linkManName2 = string.Empty;
                                linkManSex2 = false;
                                linkManBirthday2 = new DateTime(1900, 1, 1);
                                linkManCall2 = string.Empty;
                                linkManOfficePhone2 = string.Empty;
                                linkManMobile2 = string.Empty;
                                linkManOfficeEMail2 = string.Empty;
                                linkManAddress2 = string.Empty;
                                linkManComment2 = string.Empty;
                                linkManPostalCode2 = string.Empty;
                                linkManJob2 = string.Empty;
                                linkManCount = 1;
                            }

                        }
                        else
                        {
                            // With no contacts, both slots are placeholders on insert and keep
                            // their stored values on update.
                            linkManCount = 0;
                            linkManPostalCode1 = string.Empty;
                            linkManJob1 = string.Empty;
                            linkManName1 = string.Empty;
                            linkManSex1 = false;
                            linkManBirthday1 = new DateTime(1900, 1, 1);

                            linkManCall1 = string.Empty;
                            linkManOfficePhone1 = string.Empty;
                            linkManMobile1 = string.Empty;
                            linkManOfficeEMail1 = string.Empty;
                            linkManAddress1 = string.Empty;
                            linkManComment1 = string.Empty;

                            linkManName2 = string.Empty;
                            linkManSex2 = false;
                            linkManBirthday2 = new DateTime(1900, 1, 1);
                            linkManCall2 = string.Empty;
                            linkManOfficePhone2 = string.Empty;
                            linkManMobile2 = string.Empty;
                            linkManOfficeEMail2 = string.Empty;
                            linkManAddress2 = string.Empty;
                            linkManComment2 = string.Empty;
                            linkManPostalCode2 = string.Empty;
                            linkManJob2 = string.Empty;
                        }
                        #endregion

                        // Matches the CRM Name against distribution FullName to choose between
                        // insert and update.
                        erpdb.SetParameterValue(cmdSelByFullName, "Fullname", dr["name"]);
                        ds2 = erpdb.ExecuteDataSet(cmdSelByFullName);

                        if (ds2.Tables[0].Rows.Count == 0)
                        {
                            // Maps the serial number, Name and Field1 to Field6 into the new
                            // record, each through GetByteString with the size shown.
                            erpdb.SetParameterValue(cmdFindByFullName, "UserCode",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(
                                                        dr["SerialNumber"], 26));
                            erpdb.SetParameterValue(cmdFindByFullName, "FullName",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Name"], 66));
                            erpdb.SetParameterValue(cmdFindByFullName, "TelAndAddress",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field1"], 66));
                            erpdb.SetParameterValue(cmdFindByFullName, "PostCode",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field5"], 10));
                            erpdb.SetParameterValue(cmdFindByFullName, "TaxNumber",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field3"], 20));
                            erpdb.SetParameterValue(cmdFindByFullName, "Comment",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Description"],
                                                                                                  250));
                            erpdb.SetParameterValue(cmdFindByFullName, "Tel1",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["TelePhone"],
                                                                                                  50));
                            erpdb.SetParameterValue(cmdFindByFullName, "WWW",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field4"], 50));
                            erpdb.SetParameterValue(cmdFindByFullName, "Email",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Email"], 50));
                            erpdb.SetParameterValue(cmdFindByFullName, "Fax",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Fax"], 50));
                            erpdb.SetParameterValue(cmdFindByFullName, "BankName",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field6"], 50));
                            erpdb.SetParameterValue(cmdFindByFullName, "bankandacount",
                                                    ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["Field2"], 50));


                            erpdb.SetParameterValue(cmdFindByFullName, "LinkMan1", linkManName1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkSex1", linkManSex1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkBirthDay1", linkManBirthday1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkJob1", linkManJob1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkCall1", linkManCall1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkTel1", linkManOfficePhone1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkMobile1", linkManMobile1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkEmail1", linkManOfficeEMail1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkPost1", linkManPostalCode1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkAddress1", linkManAddress1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkComment1", linkManComment1);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkMan2", linkManName2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkSex2", linkManSex2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkBirthDay2", linkManBirthday2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkJob2", linkManJob2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkCall2", linkManCall2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkTel2", linkManOfficePhone2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkMobile2", linkManMobile2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkEMail2", linkManOfficeEMail2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkPost2", linkManPostalCode2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkAddress2", linkManAddress2);
                            erpdb.SetParameterValue(cmdFindByFullName, "LinkComment2", linkManComment2);
                            #region 插入
                            try
                            {
                                // ReturnValue 0 stamps the CRM row. Other values log the bracketed
                                // name and leave the row selectable next run.
                                erpdb.ExecuteNonQuery(cmdFindByFullName);
                                ret = Convert.ToInt32(erpdb.GetParameterValue(cmdFindByFullName, "ReturnValue"));
                                if (ret != 0)
                                {
                                    sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                }

                                else
                                {
                                    db.SetParameterValue(cmdUpRecordTime, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(cmdUpRecordTime);
                                }

                            }
                            catch (Exception e)
                            {
                                sberr.AppendLine(string.Format("从ECT到分销同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), e.Message));
                            }
                            #endregion
                        }
                        else
                        {
                            // The stored distribution record supplies LinkCall and every column
                            // CRM does not own.
                            fromdr = ds2.Tables[0].Rows[0];

                            linkManCall1 = fromdr["LinkCall1"];
                            linkManCall2 = fromdr["LinkCall2"];
                            #region 更新被联系人
                            // Slots that CRM did not fill are copied back from the stored record,
                            // so they are sent unchanged.
                            if (linkManCount != 0)
                            {
                                if (linkManCount == 1)
                                {
                                    linkManName2 = fromdr["LinkMan2"];
                                    linkManSex2 = fromdr["LinkSex2"];
                                    linkManBirthday2 = fromdr["LinkBirthDay2"];
                                    linkManJob2 = fromdr["LinkJob2"];
                                    linkManPostalCode2 = fromdr["LinkPost2"];
                                    linkManOfficePhone2 = fromdr["LinkTel2"];
                                    linkManMobile2 = fromdr["LinkMobile2"];
                                    linkManOfficeEMail2 = fromdr["LinkEMail2"];
                                    linkManAddress2 = fromdr["LinkAddress2"];
                                    linkManComment2 = fromdr["LinkComment2"];
                                }
                            }
                            else
                            {
                                linkManName1 = fromdr["LinkMan1"];
                                linkManSex1 = fromdr["LinkSex1"];
                                linkManBirthday1 = fromdr["LinkBirthDay1"];
                                linkManJob1 = fromdr["LinkJob1"];
                                linkManPostalCode1 = fromdr["LinkPost1"];
                                linkManOfficePhone1 = fromdr["LinkTel1"];
                                linkManMobile1 = fromdr["LinkMobile1"];
                                linkManOfficeEMail1 = fromdr["LinkEMail1"];
                                linkManAddress1 = fromdr["LinkAddress1"];
                                linkManComment1 = fromdr["LinkComment1"];
                                linkManName2 = fromdr["LinkMan2"];
                                linkManSex2 = fromdr["LinkSex2"];
                                linkManBirthday2 = fromdr["LinkBirthDay2"];
                                linkManJob2 = fromdr["LinkJob2"];
                                linkManPostalCode2 = fromdr["LinkPost2"];
                                linkManOfficePhone2 = fromdr["LinkTel2"];
                                linkManMobile2 = fromdr["LinkMobile2"];
                                linkManOfficeEMail2 = fromdr["LinkEMail2"];
                                linkManAddress2 = fromdr["LinkAddress2"];
                                linkManComment2 = fromdr["LinkComment2"];
                            }
                            #endregion
                            #region 更新分销
                            // The update targets the stored TypeID. An empty typeId is sent if
                            // reading it throws.
                            try
                            {
                                erpdb.SetParameterValue(cmdupdate, "TypeID", fromdr["TypeID"]);
                            }
                            catch (Exception)
                            {

                                erpdb.SetParameterValue(cmdupdate, "TypeID", string.Empty);
                            }




                            // The CRM-owned fields are sent as read from the CRM row, without the
                            // GetByteString step used on insert.
                            erpdb.SetParameterValue(cmdupdate, "UserCode", dr["SerialNumber"]);
                            erpdb.SetParameterValue(cmdupdate, "FullName", dr["Name"]);
                            erpdb.SetParameterValue(cmdupdate, "TelAndAddress", dr["Field1"]);
                            erpdb.SetParameterValue(cmdupdate, "PostCode", dr["Field5"]);
                            erpdb.SetParameterValue(cmdupdate, "TaxNumber", dr["Field3"]);
                            erpdb.SetParameterValue(cmdupdate, "Comment", dr["Description"]);
                            erpdb.SetParameterValue(cmdupdate, "Tel1", dr["TelePhone"]);
                            erpdb.SetParameterValue(cmdupdate, "WWW", dr["Field4"]);
                            erpdb.SetParameterValue(cmdupdate, "Email", dr["Email"]);
                            erpdb.SetParameterValue(cmdupdate, "Fax", dr["Fax"]);
                            erpdb.SetParameterValue(cmdupdate, "BankName", dr["Field6"]);


                            erpdb.SetParameterValue(cmdupdate, "Name", fromdr["Name"]);
                            erpdb.SetParameterValue(cmdupdate, "Area", fromdr["Area"]);
                            erpdb.SetParameterValue(cmdupdate, "Person", fromdr["Person"]);
                            erpdb.SetParameterValue(cmdupdate, "Tel2", fromdr["Tel2"]);
                            erpdb.SetParameterValue(cmdupdate, "Tel3", fromdr["Tel3"]);
                            erpdb.SetParameterValue(cmdupdate, "Bank", fromdr["Bank"]);
                            // The stored CreateDate is sent again as a date-only short string. An
                            // empty stored value uses today.
                            var tmpdate = System.DateTime.Now.ToShortDateString();
                            if (!string.IsNullOrEmpty(fromdr["CreateDate"].ToString()))
                            {
                                DateTime t = Convert.ToDateTime(fromdr["CreateDate"]);
                                tmpdate = t.ToShortDateString();
                            }
                            erpdb.SetParameterValue(cmdupdate, "CreateDate", tmpdate);
                            erpdb.SetParameterValue(cmdupdate, "PyCode", fromdr["PyCode"]);
                            erpdb.SetParameterValue(cmdupdate, "Price", fromdr["Price"]);
                            erpdb.SetParameterValue(cmdupdate, "AreaTypeID", fromdr["AreaTypeID"]);
                            erpdb.SetParameterValue(cmdupdate, "Client", fromdr["Client"]);
                            erpdb.SetParameterValue(cmdupdate, "ARTotal00", fromdr["ARTotal00"]);
                            erpdb.SetParameterValue(cmdupdate, "APTotal00", fromdr["APTotal00"]);
                            erpdb.SetParameterValue(cmdupdate, "ARLimit", fromdr["ARLimit"]);
                            erpdb.SetParameterValue(cmdupdate, "ARLimitTime", fromdr["ARLimitTime"]);
                            erpdb.SetParameterValue(cmdupdate, "paymentLTime", fromdr["paymentLTime"]);
                            erpdb.SetParameterValue(cmdupdate, "SaleZekou", fromdr["SaleZekou"]);
                            erpdb.SetParameterValue(cmdupdate, "BuyZekou", fromdr["BuyZekou"]);
                            erpdb.SetParameterValue(cmdupdate, "bankandacount", fromdr["BankAndAcount"]);
                            erpdb.SetParameterValue(cmdupdate, "LinkMan1", linkManName1);
                            erpdb.SetParameterValue(cmdupdate, "LinkSex1", linkManSex1);
                            erpdb.SetParameterValue(cmdupdate, "LinkBirthDay1", linkManBirthday1);
                            erpdb.SetParameterValue(cmdupdate, "LinkJob1", linkManJob1);
                            erpdb.SetParameterValue(cmdupdate, "LinkCall1", linkManCall1);
                            erpdb.SetParameterValue(cmdupdate, "LinkTel1", linkManOfficePhone1);
                            erpdb.SetParameterValue(cmdupdate, "LinkMobile1", linkManMobile1);
                            erpdb.SetParameterValue(cmdupdate, "LinkEMail1", linkManOfficeEMail1);
                            erpdb.SetParameterValue(cmdupdate, "LinkPost1", linkManPostalCode1);
                            erpdb.SetParameterValue(cmdupdate, "LinkAddress1", linkManAddress1);
                            erpdb.SetParameterValue(cmdupdate, "LinkComment1", linkManComment1);
                            erpdb.SetParameterValue(cmdupdate, "LinkMan2", linkManName2);
                            erpdb.SetParameterValue(cmdupdate, "LinkSex2", linkManSex2);
                            erpdb.SetParameterValue(cmdupdate, "LinkBirthDay2", linkManBirthday2);
                            erpdb.SetParameterValue(cmdupdate, "LinkJob2", linkManJob2);
                            erpdb.SetParameterValue(cmdupdate, "LinkCall2", linkManCall2);
                            erpdb.SetParameterValue(cmdupdate, "LinkTel2", linkManOfficePhone2);
                            erpdb.SetParameterValue(cmdupdate, "LinkMobile2", linkManMobile2);
                            erpdb.SetParameterValue(cmdupdate, "LinkEMail2", linkManOfficeEMail2);
                            erpdb.SetParameterValue(cmdupdate, "LinkPost2", linkManPostalCode2);
                            erpdb.SetParameterValue(cmdupdate, "LinkAddress2", linkManAddress2);
                            erpdb.SetParameterValue(cmdupdate, "LinkComment2", linkManComment2);
                            try
                            {
                                // Same outcome rule as the insert: 0 stamps the CRM row, anything
                                // else logs the name only.
                                erpdb.ExecuteNonQuery(cmdupdate);
                                ret = Convert.ToInt32(erpdb.GetParameterValue(cmdupdate, "ReturnValue"));
                                if (ret != 0)
                                {
                                    sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                }
                                else
                                {
                                    db.SetParameterValue(cmdUpRecordTime, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(cmdUpRecordTime);
                                }
                            }
                            catch (Exception e)
                            {
                                sberr.AppendLine(string.Format("从ECT到分销同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), e.Message));
                            }

                            #endregion
                        }
                    }
                }
            }
            #endregion
            
            // Any collected errors produce the failure message and ErrCode -1. Braces are doubled
            // so the Format below prints customer names literally.
            if (sberr.Length > 0)
            {
                if (Direction == 0)
                {
                    ErrMsg = "从CRM到分销同步完成，下列{0}同步发生错误：" + sberr.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从分销到CRM同步完成，下列{0}同步发生错误：" + sberr.ToString().Replace("{", "{{").Replace("}", "}}");
                }

                ErrCode = -1;
            }

            // {0} becomes the customer label for interunit and isingle, and an empty string for
            // any other strObject.
            ErrMsg = string.Format(ErrMsg, strObj);
        }
    }
}
