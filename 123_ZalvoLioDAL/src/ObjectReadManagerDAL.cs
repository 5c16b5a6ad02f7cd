/*
 * Records and reports whether employees have read a given business object, using
 * CRM_UserReadObjectInfo rows keyed by employee, object kind and object key. The object kind is
 * always passed as the enum's name string. The write goes through a stored procedure. The reads
 * are parameterized queries that count a row only when hasRead=1, and the listing queries
 * inner-join CRM_Employee and CRM_LoginUser so that only employees with an 'Employee' login
 * appear. Every method rethrows CrmCustomException unchanged and logs and rewraps any other
 * exception as ProgramException.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL 
{
	public class ObjectReadManagerDAL : CrmDalBase
	{
        /// <summary>
        /// Passes the employee key, the kind name and the object key to spCRM_UserReadObjectInfo.
        /// Any result of the procedure is ignored.
        /// </summary>
        public void UpdateObjectRead(string EmployeeTypeID,CrmBizObjectType Cobject,string CoObjectTypeID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_UserReadObjectInfo"))
	            {
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", System.Data.DbType.String, EmployeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "@CoObject", System.Data.DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(cmd, "@CoObjectTypeID", System.Data.DbType.String, CoObjectTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Returns true only if a matching row with hasRead=1 exists. The where clause already
        /// requires hasRead=1, so any non-null scalar converts to true. When no row matches,
        /// ExecuteScalar returns null and the method returns false.
        /// </summary>
        public bool CheckObjectRead(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                string Sql = "select hasRead from CRM_UserReadObjectInfo where EmployeeTypeID=@EmployeeTypeID and coObject=@CoObject and CoObjectTypeID=@CoObjectTypeID and hasRead=1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", System.Data.DbType.String, EmployeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "@CoObject", System.Data.DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(cmd, "@CoObjectTypeID", System.Data.DbType.String, CoObjectTypeID);
                    object r = DbInstance.ExecuteScalar(cmd);
                    if (r != null)
                    {
                        return System.Convert.ToBoolean(r);
                    }
                    else
                    {
                        return false;
                    }
                    
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Uses the same filter as CheckObjectRead but returns the matching rows, adding the
        /// employee's name along with ReadDateTime and ReadCount. The inner joins drop a read row
        /// when its employee has no 'Employee' login.
        /// </summary>
        public DataTable SelectObjectReadInfo(string EmployeeTypeID, CrmBizObjectType Cobject, string CoObjectTypeID)
        {
            try
            {
                string Sql = @"
                        SELECT u.ID, u.EmployeeTypeID, u.CoObject, u.CoObjectTypeID, u.hasRead, 
                              u.ReadDateTime, u.ReadCount, e.Name AS EmployeeName
                        FROM dbo.CRM_UserReadObjectInfo u INNER JOIN
                              dbo.CRM_Employee e ON u.EmployeeTypeID = e.TypeID INNER JOIN
                              dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE (l.InnerObject = 'Employee') and EmployeeTypeID=@EmployeeTypeID and coObject=@CoObject and CoObjectTypeID=@CoObjectTypeID and hasRead=1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", System.Data.DbType.String, EmployeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "@CoObject", System.Data.DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(cmd, "@CoObjectTypeID", System.Data.DbType.String, CoObjectTypeID);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// Lists a department's read status for one object. Department matching uses LIKE: without
        /// includeSubDep, Dep is matched as written; with it, for example "D01" becomes "D01%",
        /// matching D01 and every department code that begins with D01.
        /// </summary>
        public DataTable SelectDepObjectReadInfo(string Dep, CrmBizObjectType Cobject, string CoObjectTypeID,bool includeSubDep,bool includeAll)
        {
            try
            {
                if (includeSubDep)
                {
                    Dep = Dep + '%';
                }
                StringBuilder Sql = new StringBuilder();
                Sql.Append(@"
                        SELECT u.ID, u.EmployeeTypeID, u.CoObject, u.CoObjectTypeID, u.hasRead, 
                              u.ReadDateTime, u.ReadCount, e.Name AS EmployeeName
                        FROM dbo.CRM_UserReadObjectInfo u INNER JOIN
                              dbo.CRM_Employee e ON u.EmployeeTypeID = e.TypeID INNER JOIN
                              dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE u.coObject=@CoObject and u.CoObjectTypeID=@CoObjectTypeID and u.hasRead=1 and l.InnerObject = 'Employee' and e.Department like @Department ");

                // When includeAll is set, the query also returns department employees who have no
                // read-info row for this object. Each such employee gets a placeholder row with ID
                // 0, hasRead 0, a null read time and ReadCount 0, so readers and non-readers come
                // back in one table. An employee whose row exists but has hasRead other than 1
                // appears in neither part.
                if (includeAll)
                {
                    Sql.Append(@"
                        union all
                        SELECT 0, e.TypeID, @CoObject, @CoObjectTypeID, 0, 
                              null, 0, e.Name AS EmployeeName
                        FROM 
                              dbo.CRM_Employee e  INNER JOIN
                              dbo.CRM_LoginUser l ON e.TypeID = l.InnerObjectTypeID
                        WHERE e.TypeId not in(select employeeTypeID from CRM_UserReadObjectInfo where  coObject=@CoObject and CoObjectTypeID=@CoObjectTypeID) and l.InnerObject = 'Employee' and e.Department like @Department ");
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(Sql.ToString()))
                {
                    // Both halves of the union use @Department, @CoObject and @CoObjectTypeID, so
                    // each parameter is bound once and applies to both.
                    this.DbInstance.AddInParameter(cmd, "@Department", System.Data.DbType.String, Dep);
                    
                    this.DbInstance.AddInParameter(cmd, "@CoObject", System.Data.DbType.String, Cobject.ToString());
                    this.DbInstance.AddInParameter(cmd, "@CoObjectTypeID", System.Data.DbType.String, CoObjectTypeID);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }

            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }

            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }
	}
}
