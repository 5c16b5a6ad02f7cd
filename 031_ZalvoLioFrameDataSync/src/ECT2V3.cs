/*
 * Copies a department tree from a DataSet into one of two SQL databases reached through Enterprise
 * Library, where db is built from crmconstr and erpdb from erpconstr. recursiveECT2V3Depsync takes
 * the rows in table 0 whose ParentID equals the source parent. It looks each one up by name under
 * the mapped parent in erpdb's department table and inserts it through Gp_InsertDForCrm if it is
 * missing, then uses the id it found or created as the parent for that row's children.
 * recursiveV32ECTDepsync does the same with ParID and FullName columns against CRM_Department in
 * db. Errors go into the caller's StringBuilder instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.Common;

namespace ZalvoLio.Frame.DataSync
{
    public partial class ECT2V3 : IDataSync
    {
        Database db;  //分销版数据库链接
        Database erpdb; //erp数据库连接
        string m_erpcon;
        /// <summary>
        /// 是否是6.1以后的ECT版本
        /// </summary>
        bool is61Later;
        private string ver;

        private string Ver
        {
            get
            {
                return ver;
            }
            set
            {
                this.ver = value;
            }
        }

        /// <summary>
        /// ECT到V3的实现
        /// </summary>
        /// <param name="crmconstr">V3的连接字符串</param>
        /// <param name="erpconstr">ECT的连接字符串</param>
        public ECT2V3(string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
            m_erpcon = erpconstr;
        }
        /// <summary>
        /// 版本升级支持的版本信息
        /// </summary>
        static List<string> supportVer;

        /// <summary>
        /// Runs once, before the type is first used, so supportVer is filled before any instance or
        /// static member reads it; the entries keep the order in which they are added here.
        /// </summary>
        static ECT2V3()
        {
            supportVer = new List<string>();
            supportVer.Add("4.1");
            supportVer.Add("5.0");
            supportVer.Add("6.0");
            supportVer.Add("6.1");
            supportVer.Add("6.1-2011.07.12");
            supportVer.Add("6.2-2011.09.05");
            supportVer.Add("8.15-2012.03.10");
            supportVer.Add("9.0-2012.09.01");
            supportVer.Add("9.1-2013.04.15");
            supportVer.Add("9.2-2013.10.15");
            supportVer.Add("9.3-2014.02.15");
            supportVer.Add("9.4-2014.09.25");
            supportVer.Add("9.5-2015.01.31");
            supportVer.Add("9.7-2015.12.15");
        }

        /// <summary>
        /// 递归的ECT2V3的实现
        /// </summary>
        /// <param name="ds">待同步内容</param>
        /// <param name="sourceParent">待同步节点</param>
        /// <param name="destParent">目标父节点对应的typeid</param>
        /// <param name="Errs">同步出现的异常信息</param>
        private void recursiveECT2V3Depsync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs)
        {
            object ret;
            int errcode;
            string CRMDepID;
            // Takes only the direct children of sourceParent; returning on an empty result is what
            // ends the recursion at leaf departments.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            if (drs.Length == 0) return;
            // The name lookup matches on both name and parent, so a name may repeat under
            // different parents.
            DbCommand com = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            // Both commands are built once per tree level and reused for every sibling. Parid is
            // fixed to destParent, and only the name and code values change per row.
            erpdb.AddInParameter(com, "Fullname", DbType.AnsiString);
            erpdb.AddInParameter(com, "Parid", DbType.AnsiString, destParent);
            DbCommand ecomm = erpdb.GetStoredProcCommand("Gp_InsertDForCrm");
            erpdb.AddParameter(ecomm, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
            erpdb.AddInParameter(ecomm, "Parid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(ecomm, "DbName", DbType.AnsiString, "Department");
            erpdb.AddInParameter(ecomm, "UserCode", DbType.String);
            erpdb.AddInParameter(ecomm, "FullName", DbType.AnsiString);
            erpdb.AddInParameter(ecomm, "SimpleName", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(ecomm, "Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(ecomm, "LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(ecomm, "Tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(ecomm, "Fax", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(ecomm, "PyCode", DbType.AnsiString, string.Empty);
            erpdb.AddOutParameter(ecomm, "Typeid", DbType.AnsiString, 25);
            foreach (DataRow dr in drs)
            {
                erpdb.SetParameterValue(com, "Fullname", dr["name"]);
                // ExecuteScalar gives null when no row matches, so null means the department does
                // not exist under destParent yet; a returned TypeID is reused without inserting.
                ret = erpdb.ExecuteScalar(com);
                CRMDepID = string.Empty;
                try
                {
                    if (ret == null)
                    {
                        //使用中文name插入，没有名称编码
                        int t = Guid.NewGuid().GetHashCode();
                        if (t < 0)
                            t = t * -1;
                        erpdb.SetParameterValue(ecomm, "UserCode", t);
                        erpdb.SetParameterValue(ecomm, "FullName", dr["Name"]);
                        erpdb.ExecuteNonQuery(ecomm);
                        // The stored procedure reports success as 0 in its return value; the
                        // output Typeid is read before the code is checked.
                        errcode = Convert.ToInt32(erpdb.GetParameterValue(ecomm, "ReturnValue"));
                        CRMDepID = erpdb.GetParameterValue(ecomm, "TypeId").ToString();
                        if (errcode == -301 || errcode == -501 || errcode == -511 || errcode == -502)
                        {
                            Errs.AppendLine(string.Format("【{0}】指定的父节点部门已经使用，无法分类", dr["name"].ToString()));
                            // A parent already in use stops the remaining siblings at this level
                            // and their subtrees, but not the caller's loop one level up.
                            break;
                        }
                        else if (errcode != 0)
                        {
                            // Any other nonzero code records only the name and skips this row and
                            // its subtree, but the loop goes on with the next sibling.
                            Errs.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                            continue;
                        }
                    }
                    else
                    {
                        CRMDepID = ret.ToString();
                    }
                }
                catch (Exception e)
                {
                    // An exception is recorded and the loop goes on with the next row; the
                    // children of this row are skipped.
                    Errs.AppendLine(string.Format("从ECT到分销同步部门【{0}】发生错误：{1}！", dr["Name"].ToString(), e.Message));
                    continue;
                }
                // Children are found by matching ParentID to this row's own Typeid. Recursion
                // passes CRMDepID as the new destination parent, so a row with Typeid "0001" and
                // child rows whose ParentID is '0001' gets those children created under the id
                // just found or inserted.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", dr["Typeid"])).Length > 0)
                {
                    recursiveECT2V3Depsync(ds, dr["TypeId"].ToString(), CRMDepID, Errs);
                }
            }
        }

        /// <summary>
        /// Mirror of recursiveECT2V3Depsync that writes into db: it walks rows by ParID, matches
        /// and inserts by FullName, and maps parents through CRM_Department type ids.
        /// </summary>
        private void recursiveV32ECTDepsync(DataSet ds, string sourceParent, string destParent, StringBuilder Errs)
        {
            object ret;
            string CRMDepID;
            // Only rows directly under sourceParent are handled at this level; an empty match
            // returns at once.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (drs.Length == 0) return;
            // Like the ERP lookup, this one matches on both name and parent, so a name may
            // repeat under different parents.
            DbCommand com = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(com, "Name", DbType.AnsiString);
            db.AddInParameter(com, "parenttypeID", DbType.AnsiString, destParent);
            // spCRM_DepartmentAdd gets the parent and name, and returns the new department's type
            // id in the chvTypeID output, with status in the return value.
            DbCommand dcomm = db.GetStoredProcCommand("spCRM_DepartmentAdd");
            #region dbcmd
            db.AddParameter(dcomm, "ReturnValue", DbType.Int32,
                   ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
            db.AddInParameter(dcomm, "chvParentID", DbType.AnsiString, destParent);
            db.AddInParameter(dcomm, "chvName", DbType.AnsiString);
            db.AddOutParameter(dcomm, "chvTypeID", DbType.AnsiString, 30);
            #endregion
            foreach (DataRow dr in drs)
            {
                db.SetParameterValue(com, "name", dr["Fullname"]);
                // A null scalar means no department with this name exists under destParent, so one
                // is added; otherwise the existing typeid is used as the parent for the children.
                ret = db.ExecuteScalar(com);
                CRMDepID = string.Empty;
                try
                {
                    if (ret == null)
                    {
                        //使用v3的name插入，没有名称编码
                        db.SetParameterValue(dcomm, "chvName", dr["FullName"]);
                        db.ExecuteNonQuery(dcomm);
                        int errcode = Convert.ToInt32(db.GetParameterValue(dcomm, "ReturnValue"));
                        CRMDepID = db.GetParameterValue(dcomm, "chvTypeID").ToString();
                        if (errcode != 0) //能否插入，根据返回值判断
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            // A nonzero return from spCRM_DepartmentAdd skips this department
                            // and its subtree; later siblings at this level are still synced.
                            continue;
                        }
                    }
                    else
                    {
                        CRMDepID = ret.ToString();
                    }
                }
                catch (Exception e)
                {
                    // An exception during lookup or insert is logged with the department name, and
                    // that department's children are not synced.
                    Errs.AppendLine(string.Format("从ECT到分销同步部门【{0}】发生错误：{1}！", dr["FullName"].ToString(), e.Message));
                    continue;
                }
                // Recursion happens only when some row's ParID equals this row's Typeid, and the
                // children go under CRMDepID, the id found or created in db.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", dr["Typeid"])).Length > 0)
                {
                    recursiveV32ECTDepsync(ds, dr["TypeId"].ToString(), CRMDepID, Errs);
                }
            }
        }
    }
}
