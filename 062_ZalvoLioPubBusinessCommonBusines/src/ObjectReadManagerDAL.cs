/*
 * Records and reads which employees have viewed a business object, identified by the object type's
 * enum name plus an object ID. UpdateObjectRead sends the employee, type and ID to a stored
 * procedure. The other methods query CRM_UserReadObjectInfo for hasRead=1 rows, and all but
 * CheckObjectRead also require the reader to be a login user whose InnerObject is 'Employee'.
 * Every method handles errors the same way: CrmCustomException passes up unchanged, while other
 * failures are logged with a localized prefix and rethrown as ProgramException carrying only the
 * message.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.TreeManage;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Takes DbInstance and Logger from CrmDalBase and holds no state of its own, so each call
    /// builds and disposes its own command.
    /// </summary>
    public class ObjectReadManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 更新对象阅读
        /// </summary>
        /// <param name="EmployeeTypeID">员工ID</param>
        /// <param name="Cobject">对象类型</param>
        /// <param name="CoObjectTypeID">对象ID</param>
        public void UpdateObjectRead(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                // All three values go to the procedure as strings; the object type is sent as its
                // enum member name through ToString, the same form the queries below compare
                // against coObject.
                using (DbCommand sqlComm = this.DbInstance.GetStoredProcCommand("spCRM_UserReadObjectInfo"))
                {
                    this.DbInstance.AddInParameter(sqlComm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    this.DbInstance.AddInParameter(sqlComm, "@CoObject", DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(sqlComm, "@CoObjectTypeID", DbType.String, CoObjectTypeID);
                    // The affected-row count from ExecuteNonQuery is discarded, so the caller
                    // learns of a failure only through an exception.
                    this.DbInstance.ExecuteNonQuery(sqlComm);
                }
            }
            catch (CrmCustomException)
            {
                // Already-classified CRM exceptions are rethrown with their type and stack trace
                // intact; this clause comes first so the general Exception clause never logs and
                // rewraps them.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception, stack trace included, goes only to the log; the
                // ProgramException thrown next keeps just the message text and no inner exception.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when this employee has a hasRead=1 row for the object type and ID;
        /// with no CRM_LoginUser join, the employee does not need to be a login user here.
        /// </summary>
        public bool CheckObjectRead(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                string sql = "select hasRead from CRM_UserReadObjectInfo where EmployeeTypeID=@EmployeeTypeID and coObject=@CoObject and CoObjectTypeID=@CoObjectTypeID and hasRead=1";
                using (DbCommand sqlComm = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(sqlComm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    this.DbInstance.AddInParameter(sqlComm, "@CoObject", DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(sqlComm, "@CoObjectTypeID", DbType.String, CoObjectTypeID);
                    object result = this.DbInstance.ExecuteScalar(sqlComm);
                    // ExecuteScalar gives null when no row matches, which yields false; a match
                    // always holds hasRead=1, so Convert.ToBoolean yields true, and several
                    // matches still read only the first cell.
                    return result != null ? Convert.ToBoolean(result) : false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sums ReadCount over the object's hasRead=1 rows from employee login users; rows with
        /// ReadCount 3 and 2 give 5, and a row whose reader has no 'Employee' login is dropped by
        /// the inner join.
        /// </summary>
        public int SelectObjectReadTotal(CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                // SUM over zero rows is NULL, so the CASE returns 0 instead and the query always
                // yields exactly one row.
                string sql = @"
                    select case when sum(u.ReadCount) is null then 0 else sum(u.ReadCount) end 
                    FROM dbo.CRM_UserReadObjectInfo u 
                    INNER JOIN dbo.CRM_LoginUser l ON u.EmployeeTypeID = l.InnerObjectTypeID
                    WHERE (l.InnerObject = 'Employee') and u.coObject=@CoObject and u.CoObjectTypeID=@CoObjectTypeID and u.hasRead=1";
                using (DbCommand sqlComm = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(sqlComm, "@CoObject", DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(sqlComm, "@CoObjectTypeID", DbType.String, CoObjectTypeID);
                    object result = this.DbInstance.ExecuteScalar(sqlComm);
                    // The unboxing cast needs the database to return an int-typed value; any other
                    // numeric type raises InvalidCastException, which the general catch turns into
                    // a ProgramException.
                    return result != null ? (int)result : 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists the object's readers with their employee names, newest ReadDateTime first; a
        /// reader appears only if both a CRM_Employee row and an 'Employee' login row match.
        /// </summary>
        public DataTable SelectObjectReadList(CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                string sql = @"
                        SELECT u.ID, u.EmployeeTypeID, u.CoObject, u.CoObjectTypeID, u.hasRead, 
                              u.ReadDateTime, u.ReadCount, e.Name AS EmployeeName
                        FROM dbo.CRM_UserReadObjectInfo u 
                        INNER JOIN dbo.CRM_Employee e ON u.EmployeeTypeID = e.TypeID 
                        INNER JOIN dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE (l.InnerObject = 'Employee') and u.coObject=@CoObject and u.CoObjectTypeID=@CoObjectTypeID and u.hasRead=1 order by  u.ReadDateTime desc";
                using (DbCommand sqlComm = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(sqlComm, "@CoObject", DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(sqlComm, "@CoObjectTypeID", DbType.String, CoObjectTypeID);
                    // The query returns one result set, so Tables[0] is the whole answer; no
                    // matches give an empty table, not null.
                    return this.DbInstance.ExecuteDataSet(sqlComm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same columns as SelectObjectReadList, but narrowed to one employee and unordered; the
        /// table is empty when that employee has no hasRead=1 row or is not an employee login user.
        /// </summary>
        public DataTable SelectObjectReadInfo(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                string sql = @"
                        SELECT u.ID, u.EmployeeTypeID, u.CoObject, u.CoObjectTypeID, u.hasRead, 
                              u.ReadDateTime, u.ReadCount, e.Name AS EmployeeName
                        FROM dbo.CRM_UserReadObjectInfo u INNER JOIN
                              dbo.CRM_Employee e ON u.EmployeeTypeID = e.TypeID INNER JOIN
                              dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE (l.InnerObject = 'Employee') and EmployeeTypeID=@EmployeeTypeID and coObject=@CoObject and CoObjectTypeID=@CoObjectTypeID and hasRead=1";
                using (DbCommand sqlComm = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(sqlComm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    this.DbInstance.AddInParameter(sqlComm, "@CoObject", DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(sqlComm, "@CoObjectTypeID", DbType.String, CoObjectTypeID);
                    return this.DbInstance.ExecuteDataSet(sqlComm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns read records for employees whose Department matches Dep through LIKE, optionally
        /// widened to sub-departments and optionally padded with employees who have no record, so
        /// readers and non-readers can share one table.
        /// </summary>
        public DataTable SelectDepObjectReadInfo(string Dep, CrmBizObjectType Cobject, string CoObjectTypeID, bool includeSubDep, bool includeAll)
        {
            try
            {
                if (includeSubDep)
                {
                    // Appending % turns the exact LIKE match into a prefix match: Dep "0102"
                    // becomes "0102%", which matches "0102" and "010203". Without includeSubDep,
                    // only the exact value matches, unless Dep itself contains LIKE wildcards.
                    Dep = Dep + "%";
                }
                StringBuilder sql = new StringBuilder();
                sql.Append(@"
                        SELECT u.ID, u.EmployeeTypeID, u.CoObject, u.CoObjectTypeID, u.hasRead, 
                              u.ReadDateTime, u.ReadCount, e.Name AS EmployeeName
                        FROM dbo.CRM_UserReadObjectInfo u INNER JOIN
                              dbo.CRM_Employee e ON u.EmployeeTypeID = e.TypeID INNER JOIN
                              dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE u.coObject=@CoObject and u.CoObjectTypeID=@CoObjectTypeID and u.hasRead=1 and l.InnerObject = 'Employee' and e.Department like @Department ");
                // This branch picks employees with no CRM_UserReadObjectInfo row at all for the
                // object, whatever its hasRead value. It fills ID 0, hasRead 0, a null
                // ReadDateTime and ReadCount 0 so its columns line up with the first branch for
                // UNION ALL. An employee whose row has a hasRead value other than 1 appears in
                // neither branch.
                if (includeAll)
                {
                    sql.Append(@"
                        union all
                        SELECT 0, e.TypeID, @CoObject, @CoObjectTypeID, 0, 
                              null, 0, e.Name AS EmployeeName
                        FROM 
                              dbo.CRM_Employee e  INNER JOIN
                              dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE e.TypeId not in(select employeeTypeID from CRM_UserReadObjectInfo where  coObject=@CoObject and CoObjectTypeID=@CoObjectTypeID) and l.InnerObject = 'Employee' and e.Department like @Department ");
                }
                // The SQL text is complete only after the optional branch; both branches use the
                // same @CoObject, @CoObjectTypeID and @Department values, bound once below.
                using (DbCommand sqlComm = this.DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    this.DbInstance.AddInParameter(sqlComm, "@Department", DbType.String, Dep);
                    this.DbInstance.AddInParameter(sqlComm, "@CoObject", DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(sqlComm, "@CoObjectTypeID", DbType.String, CoObjectTypeID);
                    return this.DbInstance.ExecuteDataSet(sqlComm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
